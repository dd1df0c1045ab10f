// Revit API stand-in: members part 010 calls
namespace Autodesk.Revit.DB
{
    public abstract partial class Location
    {
        /// <summary>Shifts the location by translation (a geometry change of its element).</summary>
        public bool Move(XYZ translation)
        {
            if (this is LocationPoint lp) { var old = lp.Point; mOwner?.Document?.GeometryChanged(mOwner, () => lp.Point = old); lp.Point = lp.Point + translation; }
            else if (this is LocationCurve lc) { var old = lc.Curve; mOwner?.Document?.GeometryChanged(mOwner, () => lc.Curve = old); lc.Curve = lc.Curve.CreateTransformed(Transform.CreateTranslation(translation)); }
            else return false;
            return true;
        }
    }
}
