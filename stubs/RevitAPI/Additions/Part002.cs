// Revit API stand-in: members part 002 calls.
namespace Autodesk.Revit.DB
{
    public static partial class SolidUtils
    {
        public static Solid Clone(Solid solid) => solid.CreateTransformed(Transform.Identity);
    }
}
