// Revit API stand-in: members part 002 calls.
namespace Autodesk.Revit.DB
{
    // Revit's ElementArray has virtual Append/Insert and the disposing pattern; part 002's
    // BrxElementSortedArray overrides them to keep the elements sorted.
    public partial class ElementArray
    {
        public new virtual void Append(Element item) => base.Append(item);
        public new virtual void Insert(Element item, int index) => base.Insert(item, index);
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Autodesk.Revit.DB
{
    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Elevation, Section, Schedule, Legend, Drafting }

    // The view types of a document; part 002's views manager looks for the 3D one.
    public partial class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }
}

namespace Autodesk.Revit.DB
{
    public static partial class SolidUtils
    {
        public static Solid Clone(Solid solid) => solid.CreateTransformed(Transform.Identity);
    }
}
