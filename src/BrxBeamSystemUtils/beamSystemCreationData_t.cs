using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace BrxBeamSystemUtils
{
    /// <summary>
    /// Copying this struct copies the numbers but shares the BeamSys, BeamSysElementType,
    /// ComponentBeams and ProfilePlane references.
    /// </summary>
    struct beamSystemCreationData_t
    {
        public double Area;   // Computed area
        public double Circumference;  // Computed circumference
        public double Height;  // The height
        public double Width;  // The width
        public int Index; // The index in the list
        public BeamSystem BeamSys; // The Revit object
        public ElementId BeamSysId; // The element id of the system
        public Element BeamSysElementType; // This is the root of the Revit system type for the system
        public ICollection<ElementId> ComponentBeams; // The underlying Revit beams
        public Plane ProfilePlane; // The plane in which the system resides
	}
}
