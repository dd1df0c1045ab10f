/*
 * Holds the length, height, perimeter and area of a truss geometry as plain public fields with no
 * behavior.
 */
using System;
using System.Windows;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Jalranix.BrxGeometry;

using Type = System.Type;


namespace BrxTrussGeometryUtils {
    class trussGeometryData_t {
        public double Length;
        public double Height;
        public double Perimeter;
        public double Area;
    }
}
