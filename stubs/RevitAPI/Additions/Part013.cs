// Revit API stand-in: members part 013 calls.
// Also the plain stand-in for the Excel automation variant (COleVariant, outside code) that the
// Room Book output managers keep pointers to.

/// <summary>Excel automation variant: an opaque value the output managers point to.</summary>
public struct COleVariant
{
    private long mData;
}
