using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Jalranix.BrxCommon;
using Jalranix.BrxGeometry;
using Jalranix.BrxInterops;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Internal.InfoCenter;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using BrxGeometry;
using Quantities;
using StructureBuildingModelList;
using CalcAPI;

using Type = System.Type;


namespace k {
    /// <summary>
    /// Plain holder for truss measurements; every field starts at zero.
    /// </summary>
    class trussGeometryData_t {
        public double Length;
        public double Height;
        public double Perimeter;
        public double Area;
    }
}
