/*
 * Declares fixed-size value types whose native contents are hidden from managed code. Each type
 * takes its byte length from the Size in its StructLayout attribute. No member reads its single
 * private field, so the bytes can only be reached through native code or pointers. Types marked
 * UnsafeValueType are ones the runtime treats as holding a buffer that may overrun.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// Size 19 is larger than the eight-byte long field, so the attribute, not the field, sets how many
/// bytes the type spans.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 19)]
[NativeCppClass, UnsafeValueType]
internal struct NativeData19
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 22)]
[NativeCppClass, UnsafeValueType]
internal struct NativeData22
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 23)]
[NativeCppClass, UnsafeValueType]
internal struct NativeData23
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeData20
{
	private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeData12
{
	private int data;
}
/// <summary>
/// A Size of 8 equals one long, so these types span a single 64-bit value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IPropertySetStorage
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IPropertyStorage
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown
{
	private long data;
}
/// <summary>
/// At Size 16 the long field covers only the first half; the remaining bytes belong to the layout
/// but have no named field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
	private long data;
}
/// <summary>
/// Size 16 matches the 16-byte length of a GUID, although the declared field is a single int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass, UnsafeValueType]
internal struct _GUID
{
	private int data;
}
/// <summary>
/// Size 64 matches the 64-byte DOS header that begins a Windows executable image.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass, UnsafeValueType]
internal struct _IMAGE_DOS_HEADER
{
	private short data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass, UnsafeValueType]
internal struct __s_GUID
{
	private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass, UnsafeValueType]
internal struct _s__CatchableType
{
	private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
	private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 104)]
[NativeCppClass, UnsafeValueType]
internal struct arc2d
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass, UnsafeValueType]
internal struct boundingBox2d
{
	private double data;
}
/// <summary>
/// contour2d, contour2dList and curve2d are public, so code outside this assembly can name them
/// even though their contents stay hidden.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
public struct contour2d
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 128)]
[NativeCppClass, UnsafeValueType]
public struct contour2dList
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
public struct curve2d
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativePointer
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct offsetDataList
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass, UnsafeValueType]
internal struct point2d
{
	private double data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass, UnsafeValueType]
internal struct seg2d
{
	private double data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct tagPROPSPEC
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct tagPROPVARIANT
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct tagSTGOPTIONS
{
	private long data;
}
namespace CrtImplementationDetails
{
	/// <summary>
	/// Unlike the global-namespace types above, this type sits in CrtImplementationDetails, with
	/// the same eight-byte size as ICLRRuntimeHost.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct LanguageSupport
	{
		private long data;
	}
}
