namespace Jalranix.BrxUtils
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Jalranix.BrxData;
    using Jalranix.BrxEnums;

    /// <summary>
    /// The BrxUtil members the other parts of BrxUtil call and no part declares, written from
    /// their callers.
    /// </summary>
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
        /// Adds the elements the panel's adaptive placement points lie on. The Revit stand-in
        /// places panels by their host only, so none are added (kNotFound).
        /// </summary>
        public static ResultStatus getPanelHostsFromReferencePoints(Panel panel, BrxElementIdArray hosts)
        {
            if (panel == null || hosts == null)
                return ResultStatus.kInvalidInput;
            return ResultStatus.kNotFound;
        }
    }
}
