// Revit API stand-in: Autodesk.Revit.DB.Structure (structural enums, beam systems, trusses).
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }
    public enum StructuralWallUsage { NonBearing = 0, Bearing = 1, Shear = 2, Combined = 3 }
    public enum StructuralInstanceUsage { Undefined = 0, Wall = 1, Column = 2, Girder = 3, Joist = 4, Purlin = 5, Brace = 6, HorizontalBracing = 7, KickerBracing = 8, Other = 9, TrussChord = 10, TrussWeb = 11, Automatic = 12 }
    public partial class Truss : Element
    {
        /// <summary>
        /// Always an empty list here, whereas Revit returns the ids of the truss's members.
        /// </summary>
        public ICollection<ElementId> Members => new List<ElementId>();
        public CurveArray Curves { get; internal set; } = new CurveArray();
    }
}

namespace Autodesk.Revit.DB
{
    public partial class BeamSystem : Element
    {
        public IList<ElementId> GetBeamIds() => new List<ElementId>();
        public CurveArray Profile { get; internal set; } = new CurveArray();
        public double Elevation { get; set; }
        public XYZ Direction { get; set; } = XYZ.BasisX;
    }
}
