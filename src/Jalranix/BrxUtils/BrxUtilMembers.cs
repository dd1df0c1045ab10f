namespace Jalranix.BrxUtils
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Jalranix.BrxData;
    using Jalranix.BrxEnums;

    public partial class BrxUtil
    {
        /// <summary>
        /// Empties a list or Revit array and drops the reference.
        /// </summary>
        public static void clearObject(ref object obj)
        {
            if (obj is IList list)
                list.Clear();
            else if (obj is CurveArray curveArray)
                curveArray.Clear();
            else if (obj is CurveArrArray curveArrArray)
                curveArrArray.Clear();
            else if (obj is ElementArray elementArray)
                elementArray.Clear();
            obj = null;
        }

        /// <summary>
        /// The element's parameter of that name; kNotFound when it has none.
        /// </summary>
        public static ResultStatus getParameterByName(Element element, string name, ref Parameter parameter)
        {
            parameter = null;
            if (element == null || string.IsNullOrEmpty(name))
                return ResultStatus.kInvalidInput;
            parameter = element.LookupParameter(name);
            return (parameter != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        public static bool isValidElement(Element element)
        {
            return element != null && element.IsValidObject;
        }

        public static ResultStatus deleteElement(Element element)
        {
            if (element == null)
                return ResultStatus.kInvalidInput;
            return deleteElement(element.Id);
        }

        public static ResultStatus deleteElement(ElementId elementId)
        {
            if (elementId == null)
                return ResultStatus.kInvalidInput;
            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
                return ResultStatus.kNullReference;
            document.Delete(elementId);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The view the element is owned by, else the current view.
        /// </summary>
        public static ResultStatus getView(Element element, Modules module, ref View view)
        {
            view = null;
            if (element != null && element.OwnerViewId != null && element.OwnerViewId != ElementId.InvalidElementId)
                view = BrxElementId.getElement(element.OwnerViewId) as View;
            if (view == null && BrxContext.currentContext() != null)
                view = BrxContext.currentContext().view();
            return (view != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// The number format for a display accuracy: as many decimals as the accuracy has, e.g.
        /// 0.01 gives "0.00". An accuracy that is no power of ten (0.5, 0.25) is special: values
        /// are rounded to it first.
        /// </summary>
        public static unsafe string getFormatString(double accuracy, bool* isSpecialFormat)
        {
            int decimals = 0;
            bool bSpecial = false;
            if (accuracy > 0.0 && accuracy < 1.0)
            {
                double exponent = -Math.Log10(accuracy);
                decimals = (int)Math.Ceiling(exponent - 1e-9);
                bSpecial = Math.Abs(exponent - Math.Round(exponent)) > 1e-9;
            }
            else if (accuracy > 1.0)
            {
                double exponent = Math.Log10(accuracy);
                bSpecial = Math.Abs(exponent - Math.Round(exponent)) > 1e-9;
            }
            if (isSpecialFormat != null)
                *isSpecialFormat = bSpecial;
            return (decimals > 0) ? "0." + new string('0', decimals) : "0";
        }

        public static bool isElementRail(Element element)
        {
            if (element == null)
                return false;
            if (element is Railing)
                return true;
            return element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StairsRailing;
        }

        /// <summary>
        /// The reference level of a structural framing, beam system or truss.
        /// </summary>
        public static Level getLevelStructures(Element element)
        {
            if (element == null)
                return null;
            Parameter param = element.get_Parameter(BuiltInParameter.LEVEL_PARAM);
            if (param == null)
                return null;
            return BrxElementId.getElement(param.AsElementId()) as Level;
        }

        /// <summary>
        /// The stairs a run or landing belongs to.
        /// </summary>
        public static Element findHostForStairComponent(Element element)
        {
            if (element == null || element.Document == null)
                return null;
            FilteredElementCollector collector = new FilteredElementCollector(element.Document);
            foreach (Element candidate in collector.OfClass(typeof(Stairs)))
            {
                Stairs stairs = candidate as Stairs;
                if (stairs == null)
                    continue;
                if (stairs.GetStairsRuns().Contains(element.Id) || stairs.GetStairsLandings().Contains(element.Id))
                    return stairs;
            }
            return null;
        }

        /// <summary>
        /// Adds the elements the panel's adaptive placement points lie on (each once): those whose
        /// extents hold a point, other than the panel and the points themselves.
        /// </summary>
        public static ResultStatus getPanelHostsFromReferencePoints(Panel panel, BrxElementIdArray hosts)
        {
            if (panel == null || hosts == null)
                return ResultStatus.kInvalidInput;
            int nCount = hosts.Count;
            foreach (ElementId pointId in AdaptiveComponentInstanceUtils.GetInstancePointElementRefIds(panel))
            {
                ReferencePoint point = panel.Document.GetElement(pointId) as ReferencePoint;
                if (point == null)
                    continue;
                Outline outline = new Outline(point.Position, point.Position);
                foreach (Element host in new FilteredElementCollector(panel.Document).WhereElementIsNotElementType().WherePasses(new BoundingBoxIntersectsFilter(outline, 1e-6)))
                {
                    int index = -1;
                    if (host.Id == panel.Id || host is ReferencePoint || host is Panel || hosts.find(host.Id, ref index))
                        continue;
                    hosts.add(host.Id);
                }
            }
            return hosts.Count > nCount ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
        /// <summary>
        /// arrTo gets the elements of arrFrom appended.
        /// </summary>
        public static ResultStatus copy(ElementArray arrTo, ElementArray arrFrom)
        {
            if (arrTo == null || arrFrom == null)
                return ResultStatus.kInvalidInput;
            foreach (Element element in arrFrom)
                arrTo.Append(element);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Loads the family file into the current document.
        /// </summary>
        public static ResultStatus loadFamily(string file, ref Family family)
        {
            family = null;
            if (string.IsNullOrEmpty(file))
                return ResultStatus.kInvalidInput;
            if (!System.IO.File.Exists(file))
                return ResultStatus.kFileNotFound;
            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
                return ResultStatus.kNullReference;
            return document.LoadFamily(file, out family) && family != null ? ResultStatus.kOk : ResultStatus.kFamilyNotFound;
        }

        /// <summary>
        /// The element of the unique id; kNotFound, element null, when the document has none and
        /// null references are not allowed.
        /// </summary>
        public static ResultStatus convert(string elemUniqueId, Document document, ref Element element, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
        {
            element = null;
            if (elemUniqueId == null || document == null)
                return ResultStatus.kInvalidInput;
            element = document.GetElement(elemUniqueId);
            if (element == null && !bAllowNullReferences)
                return ResultStatus.kNotFound;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The element's level; with bSearchFurther, an element without a level of its own gets
        /// the level found through its type, host or location.
        /// </summary>
        public static ResultStatus getLevel(Element elem, bool bSearchFurther, ref Level level)
        {
            level = null;
            if (elem == null)
                return ResultStatus.kInvalidInput;
            getElementLevel(elem, ref level);
            if (level == null && bSearchFurther)
                level = getLevelForElement(elem);
            return (level != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// The loaded family of that name; kFamilyNotFound when the document has none.
        /// </summary>
        public static ResultStatus isFamilyLoaded(string familyName, ref Family family)
        {
            family = null;
            if (string.IsNullOrEmpty(familyName))
                return ResultStatus.kInvalidInput;
            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
                return ResultStatus.kNullReference;
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Family)))
            {
                if (element.Name == familyName)
                {
                    family = element as Family;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kFamilyNotFound;
        }

        /// <summary>
        /// Collects the valid solids of a geometry object, going into geometry elements and
        /// instances (their symbol geometry with bSymbolGeometry, else their placed geometry).
        /// </summary>
        public static ResultStatus getSolids(GeometryObject pGeoObj, bool bSymbolGeometry, System.Collections.Generic.List<Solid> solids)
        {
            if (pGeoObj == null || solids == null)
                return ResultStatus.kInvalidInput;
            Solid solid = pGeoObj as Solid;
            if (solid != null)
            {
                if (solid.isValid())
                    solids.Add(solid);
                return ResultStatus.kOk;
            }
            GeometryElement geometryElement = pGeoObj as GeometryElement;
            if (geometryElement != null)
            {
                foreach (GeometryObject geometryObject in geometryElement)
                    getSolids(geometryObject, bSymbolGeometry, solids);
                return ResultStatus.kOk;
            }
            GeometryInstance instance = pGeoObj as GeometryInstance;
            if (instance != null)
            {
                GeometryElement instanceGeometry = bSymbolGeometry ? instance.GetSymbolGeometry() : instance.GetInstanceGeometry();
                if (instanceGeometry != null)
                    getSolids(instanceGeometry, bSymbolGeometry, solids);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds a line from point1 to point2 in the color: a detail line in planView when detail
        /// is set, else a model line. With bTemporary the line is kept among the context's
        /// temporary elements, to be removed later.
        /// </summary>
        public static ResultStatus addLineToProject(XYZ point1, XYZ point2, Colors color, View planView, bool detail, bool bTemporary, ref Element curve)
        {
            curve = null;
            if (point1 == null || point2 == null)
                return ResultStatus.kNullReference;
            if (point1.IsAlmostEqualTo(point2))
                return ResultStatus.kInvalidInput;
            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
                return ResultStatus.kNullReference;

            Line line = Line.CreateBound(point1, point2);
            if (detail && planView != null)
            {
                curve = document.Create.NewDetailCurve(planView, line);
            }
            else
            {
                XYZ direction = (point2 - point1).Normalize();
                XYZ normal = direction.CrossProduct(XYZ.BasisZ);
                if (normal.IsZeroLength())
                    normal = direction.CrossProduct(XYZ.BasisX);
                SketchPlane sketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(normal.Normalize(), point1));
                curve = document.Create.NewModelCurve(line, sketchPlane);
            }
            if (curve == null)
                return ResultStatus.kFail;

            if (planView != null)
            {
                uint rgba = (uint)color;
                OverrideGraphicSettings settings = new OverrideGraphicSettings();
                settings.SetProjectionLineColor(new Color((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8)));
                planView.SetElementOverrides(curve.Id, settings);
            }
            if (bTemporary)
                context.TemporaryElements.Add(curve.Id);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds each curve as a line in the color (see addLineToProject); the ids of the lines
        /// made are added to elemIdList.
        /// </summary>
        public static ResultStatus addCurvesToProject(CurveArray curves, Colors color, View view, System.Collections.Generic.List<ElementId> elemIdList)
        {
            if (curves == null)
                return ResultStatus.kNullReference;
            ResultStatus result = ResultStatus.kOk;
            foreach (Curve c in curves)
            {
                Element element = null;
                ResultStatus status = addLineToProject(c.GetEndPoint(0), c.GetEndPoint(1), color, view, false, false, ref element);
                if (status != ResultStatus.kOk)
                    result = status;
                else if (elemIdList != null)
                    elemIdList.Add(element.Id);
            }
            return result;
        }
    }

    /// <summary>
    /// Checks on Revit solids the BrxUtil parts call as solid.isValid().
    /// </summary>
    public static class BrxSolidExtensions
    {
        /// <summary>
        /// A solid that is there and has volume.
        /// </summary>
        public static bool isValid(this Solid solid)
        {
            return solid != null && solid.Volume > 0.0;
        }
    }
}
