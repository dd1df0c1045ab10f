/*
 * Runs the command that edits calculation styles. Execute passes the room book project and Revit's
 * arguments to the shared init, and run does the actual work. run reinitializes the full geometry
 * manager, turns off the temporary 3D view section box and shows the calculation style properties
 * dialog. After the dialog closes it resets the RBI calculation style dictionary and reinitializes
 * the geometry manager again, whatever the user chose. The result is Succeeded only when the
 * dialog closed with OK, and Cancelled otherwise.
 */
using System.Xml.Serialization;

using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxGeometry;
using Jalranix.RrxData;
using Jalranix.RrxApplication;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers.RrxDeu;

namespace Jalranix.RrxApplication
{
    /// <summary>
    /// Edit calculation type command
    /// </summary>
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RrxCalculationStyleCmd : RrxExternalCommand, Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// Entry function
        /// </summary>
        /// <param name="commandData">class data</param>
        /// <param name="message">Revit fill in</param>
        /// <param name="elements">Revit fill in</param>
        /// <returns></returns>
        public virtual Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // The value returned by the shared init is what Revit receives as the command result.
            return init(Projects.kRoomBook, commandData, ref message, elements);
        }

        public override Autodesk.Revit.UI.Result run()
        {
            Jalranix.RrxGeometry.RrxFullGeometryManager.instance().init();
            RrxViewsManager.instance().setTemporary3DViewSectionBoxEnable(false);

            // Failed is only a starting value, because both dialog outcomes below overwrite it.
            Autodesk.Revit.UI.Result status = Autodesk.Revit.UI.Result.Failed;

            using (RrxUiDialogPropertiesCalculationStyle dialog = new RrxUiDialogPropertiesCalculationStyle(Jalranix.RrxUi.RrxPrompt.mDefaultData))
            {
                DialogResult bSelectCancelStatus = dialog.showDialog();

                // The dictionary is reset after the dialog whether it was accepted or cancelled,
                // and a missing dictionary is skipped.
                RrxDictionaryBaseData rrxDictionaryData = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RBI_CALCULATION_STYLE");
                if (null != rrxDictionaryData)
                {
                    rrxDictionaryData.reset();
                }

                // This second geometry reinitialization comes after the dialog, matching the one
                // at the start of run.
                Jalranix.RrxGeometry.RrxFullGeometryManager.instance().init();

                // Any result other than OK, such as Cancel or closing the window, maps to
                // Cancelled.
                if (DialogResult.OK != bSelectCancelStatus)
                {
                    status = Autodesk.Revit.UI.Result.Cancelled;
                }
                else
                {
                    status = Autodesk.Revit.UI.Result.Succeeded;
                }
            }

            return status;
        }

        public override string name()
        {
            return RrxUiCmnStringResources.getTransactionName("TransactionRoombookCommandEditCalculationType");
        }

        public override RrxExternalApplication externalApplication()
        {
            return RrxRoomBookInternationalApp.getApplication();
        }
    }
}
