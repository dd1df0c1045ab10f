// Revit API stand-in: members part 002 calls.
namespace Autodesk.Revit.DB
{
    // Revit's ElementArray has virtual Append/Insert; part 002's
    // BrxElementSortedArray overrides them to keep the elements sorted.
    public partial class ElementArray
    {
        public new virtual void Append(Element item) => base.Append(item);
        public new virtual void Insert(Element item, int index) => base.Insert(item, index);
    }
}

namespace Autodesk.Revit.DB
{
    public static partial class SolidUtils
    {
        public static Solid Clone(Solid solid) => solid.CreateTransformed(Transform.Identity);
    }
}
