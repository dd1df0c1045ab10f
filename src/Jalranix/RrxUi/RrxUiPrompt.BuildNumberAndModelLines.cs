using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    public partial class RrxPrompt
    {
        /// <summary>
        /// Shows the build number text of the module of the current project with the stored build
        /// history as details.
        /// </summary>
        public virtual ResultStatus showBuildNumber()
        {
            Modules module = Modules.kRrxBase;
            Projects project = RrxResourceManagerProvider.getCurrentProject();
            if (project == Projects.kAreaCalculation)
                module = Modules.kAreaCalculation;
            else if (project == Projects.kRoomBook)
                module = Modules.kRoomBookInternational;
            else if (project == Projects.kBuildingParts)
                module = Modules.kBuildingPartQuantities;
            string str = null;
            string strDetails = null;
            RrxBuildNumberData.getBuildNumberToStringForAllModules(module, ref str, ref strDetails);
            if (str == null)
                return ResultStatus.kNotFound;
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
            string title = resourceManager != null ? resourceManager.getString("ModuleNameBase") : null;
            RrxUiManager.instance().showTaskDialog_InstructionContentDetails(RrxUiManager.instance().getCurrentDialog(),
                title, str, "", strDetails, TaskDialogButtons.kOk);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Lets the user pick a wall, model line or detail line; kTransactionAborted when the user
        /// cancels.
        /// </summary>
        public static ResultStatus selectModelLine(string statusPrompt, ref Element element)
        {
            UIDocument uiDocument = RrxContext.currentContext().uiDocument();
            if (uiDocument == null)
                return ResultStatus.kNullReference;
            try
            {
                Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, new RrxWallsLinesFilter(), statusPrompt);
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
            Document document = RrxContext.currentContext().document();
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
    }
}
