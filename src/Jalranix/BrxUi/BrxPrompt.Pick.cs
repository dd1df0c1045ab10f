// The picking members of BrxPrompt.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    public partial class BrxPrompt
    {
        /// <summary>
        /// Lets the user pick a wall, model line or detail line; kTransactionAborted when the user
        /// cancels.
        /// </summary>
        public static ResultStatus selectModelLine(string statusPrompt, ref Element element)
        {
            UIDocument uiDocument = BrxContext.currentContext().uiDocument();
            if (uiDocument == null)
                return ResultStatus.kNullReference;
            try
            {
                Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, new BrxWallsLinesFilter(), statusPrompt);
                element = reference != null ? uiDocument.Document.GetElement(reference) : null;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return ResultStatus.kTransactionAborted;
            }
            return element != null ? ResultStatus.kOk : ResultStatus.kNoSelection;
        }

        /// <summary>
        /// Lets the user pick model lines one after another; each line is extended or shortened
        /// to meet the one before. The chain ends when a picked line reaches the start of the
        /// first one, or when the user ends the picking; curveArray then holds the lines and level
        /// the level of the first one. isInteriour is passed on as given by the callers and does
        /// not change the picking.
        /// </summary>
        public static ResultStatus selectModelLineChain(bool isInteriour, string statusPrompt, CurveArray curveArray, ref Level level)
        {
            if (curveArray == null || statusPrompt == null)
                return ResultStatus.kNullReference;
            Document document = BrxContext.currentContext().document();
            Line first = null;
            Line previous = null;
            while (true)
            {
                Element element = null;
                ResultStatus status = selectModelLine(statusPrompt, ref element);
                if (status == ResultStatus.kTransactionAborted)
                    break;
                if (status != ResultStatus.kOk)
                    return status;
                ModelLine modelLine = element as ModelLine;
                Line line = modelLine != null ? modelLine.GeometryCurve as Line : null;
                if (line == null)
                    return ResultStatus.kNotThatKindOfElement;
                if (first == null)
                {
                    first = line;
                    if (document != null)
                        level = document.GetElement(element.LevelId) as Level;
                }
                else
                {
                    extendLines(ref previous, ref line);
                    curveArray.set_Item(curveArray.Size - 1, previous);
                }
                curveArray.Append(line);
                previous = line;
                if (curveArray.Size > 2 && line.GetEndPoint(1).IsAlmostEqualTo(first.GetEndPoint(0)))
                    return ResultStatus.kOk;
            }
            return curveArray.Size > 0 ? ResultStatus.kOk : ResultStatus.kTransactionAborted;
        }
    
        /// <summary>
        /// Shows and selects the elements in the current view: an empty set is kError. With
        /// elementsToIsolate, the view's other elements are hidden; the elements to set transparent
        /// are drawn halftone.
        /// </summary>
        public static ResultStatus highlight(BrxHighlightContext highlightContext, ElementArray elementSet, System.Collections.Generic.IList<ElementId> elementsToIsolate, System.Collections.Generic.IList<ElementId> elementsToSetTransparency)
        {
            if (elementSet == null || elementSet.Size == 0)
                return ResultStatus.kError;
            UIDocument uiDocument = BrxContext.currentContext().uiDocument();
            if (uiDocument == null)
                return ResultStatus.kNullReference;
            System.Collections.Generic.List<ElementId> ids = new System.Collections.Generic.List<ElementId>();
            foreach (Element element in elementSet)
                if (element != null)
                    ids.Add(element.Id);
            uiDocument.ShowElements(ids);
            uiDocument.Selection.SetElementIds(ids);
            View view = BrxContext.currentContext().view();
            if (view == null)
                return ResultStatus.kOk;
            if (elementsToIsolate != null && elementsToIsolate.Count > 0)
            {
                System.Collections.Generic.List<ElementId> others = new System.Collections.Generic.List<ElementId>();
                foreach (ElementId id in new FilteredElementCollector(uiDocument.Document, view.Id).ToElementIds())
                    if (!elementsToIsolate.Contains(id) && !ids.Contains(id))
                        others.Add(id);
                if (others.Count > 0)
                    view.HideElements(others);
            }
            if (elementsToSetTransparency != null)
                foreach (ElementId id in elementsToSetTransparency)
                    view.SetElementOverrides(id, new OverrideGraphicSettings().SetHalftone(true));
            return ResultStatus.kOk;
        }
    }
}
