// Revit API stand-in: members part 010 calls
namespace Autodesk.Revit.DB
{
    public abstract partial class Location
    {
        /// <summary>Shifts the location by translation.</summary>
        public bool Move(XYZ translation)
        {
            if (this is LocationPoint lp) lp.Point = lp.Point + translation;
            else if (this is LocationCurve lc) lc.Curve = lc.Curve.CreateTransformed(Transform.CreateTranslation(translation));
            else return false;
            return true;
        }
    }
}
