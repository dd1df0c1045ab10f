/*
 * Runs a Revit external command that opens the material style properties dialog with the default
 * prompt data and turns how it closed into a Revit result. Execute passes the room book project
 * and Revit's arguments to the inherited init. run, name and externalApplication override the base
 * command's hooks for the dialog, the transaction name and the owning application.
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

namespace Jalranix.RrxApplication
{
    /// <summary>
    /// Edit material type command
    /// </summary>
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RrxMaterialStyleCmd : RrxExternalCommand, Autodesk.Revit.UI.IExternalCommand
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
            return init(Projects.kRoomBook, commandData, ref message, elements);
        }

        public override Result run()
        {
            Result status = Result.Failed;

            // The using block disposes the dialog once it closes, however it was closed. Unlike
            // the calculation style command, no geometry manager init or dictionary reset runs
            // around it.
            using (RrxUiDialogPropertiesMaterialStyle dialog = new RrxUiDialogPropertiesMaterialStyle(Jalranix.RrxUi.RrxPrompt.mDefaultData))
            {
                // Any dialog result other than Cancel counts as success.
                if (DialogResult.Cancel != dialog.showDialog())                                    
                {
                    status = Result.Succeeded;
                }
                else
                {
                    // Only DialogResult.Cancel reaches here. A dialog closed with No, for example,
                    // still counts as Succeeded above.
                    status = Result.Cancelled;
                }
            }

            return status;            
        }

        public override string name()
        {
            return RrxUiCmnStringResources.getTransactionName("TransactionRoombookCommandEditMaterialType");
        }

        public override RrxExternalApplication externalApplication()
        {
            return RrxRoomBookInternationalApp.getApplication();
        }
    }
}
