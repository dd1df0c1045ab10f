// Revit API stand-in: members part 010 calls
using System;

namespace Autodesk.Revit.DB
{
    public partial class SpatialElementBoundaryOptions : IDisposable
    {
        public void Dispose() { }
    }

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

    public static partial class ElementTransformUtils
    {
        /// <summary>Turns the element's location about the (bound) line by angle radians.</summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element elem = document.GetElement(elementToRotate);
            Transform t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            if (elem?.Location is LocationPoint lp) { lp.Point = t.OfPoint(lp.Point); lp.Rotation += angle; }
            else if (elem?.Location is LocationCurve lc) lc.Curve = lc.Curve.CreateTransformed(t);
        }
    }
}
