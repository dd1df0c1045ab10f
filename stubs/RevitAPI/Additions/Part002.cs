// Revit API stand-in: members part 002 calls.
namespace Autodesk.Revit.DB
{
    public static partial class SolidUtils
    {
        public static Solid Clone(Solid solid) => solid.CreateTransformed(Transform.Identity);
    }
}



namespace Autodesk.Revit.DB
{
    public partial class Solid
    {
        /// <summary>The middle of the solid's bounding box (exact for the box solids the stand-in builds).</summary>
        public XYZ ComputeCentroid()
        {
            BoundingBoxXYZ box = GetBoundingBox();
            if (box == null) return XYZ.Zero;
            XYZ middle = (box.Min + box.Max) / 2.0;
            return box.Transform != null ? box.Transform.OfPoint(middle) : middle;
        }
    }
}
