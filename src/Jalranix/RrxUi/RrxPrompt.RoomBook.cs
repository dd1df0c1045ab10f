//============================================================================//
// Members of RrxPrompt that the room book's dialogs call.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    public partial class RrxPrompt
    {
        /// <summary>
        /// Shows and selects the elements of the context's selections in the active view; with no
        /// element it reports a highlight error.
        /// </summary>
        public static ResultStatus highlight(RrxHighlightContext highlightContext)
        {
            if (highlightContext == null)
                return ResultStatus.kNullReference;
            using (ElementArray elements = new ElementArray())
            {
                foreach (RrxSelectionData selection in highlightContext.SelectionData)
                {
                    if (selection == null)
                        continue;
                    for (int i = 0; i < selection.ElementIds.Size; i++)
                    {
                        Element element = selection.ElementIds.getElementAt(i);
                        if (element != null)
                            elements.Append(element);
                    }
                }
                if (elements.Size == 0)
                    return ResultStatus.kError;
                showElements(elements);
                return runCrossSelectionForHighlight(elements);
            }
        }

        /// <summary>
        /// Selects the elements in the user interface, so they show highlighted.
        /// </summary>
        public static ResultStatus runCrossSelectionForHighlight(ElementArray elementArray)
        {
            UIDocument uiDocument = RrxContext.currentContext() != null ? RrxContext.currentContext().uiDocument() : null;
            if (uiDocument == null || elementArray == null)
                return ResultStatus.kNullReference;
            List<ElementId> ids = new List<ElementId>();
            foreach (Element element in elementArray)
            {
                if (element != null)
                    ids.Add(element.Id);
            }
            uiDocument.Selection.SetElementIds(ids);
            return (ids.Count > 0) ? ResultStatus.kOk : ResultStatus.kError;
        }
    }
}
