/*
 * Groups the measurements, index, beam system handles, component beam ids and profile plane for
 * one beam system into a single record of public fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxGeometry;

namespace BrxBeamSystemCreation {
    /// <summary>
    /// A copy of this struct shares the same BeamSys object and ComponentBeams collection, because
    /// both are references.
    /// </summary>
    internal struct beamSystemCreationData_t {
        public double Area;
        public double Circumference;
        public double Height;
        public double Width;
        public int Index;
        public BeamSystem BeamSys;
        public ElementId BeamSysId;
        public Autodesk.Revit.DB.Element BeamSysElementType;
        public ICollection<ElementId> ComponentBeams;
        public Plane ProfilePlane;
    }
}
