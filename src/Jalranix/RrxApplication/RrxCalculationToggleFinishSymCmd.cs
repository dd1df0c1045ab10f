using System.Xml.Serialization;

using System.Windows.Forms;
using System.Security.AccessControl;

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
    /// RrxCalculationToggleFinishSymCmd class
    /// </summary>
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RrxCalculationToggleFinishSymCmd : RrxExternalCommand, Autodesk.Revit.UI.IExternalCommand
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

        public override Autodesk.Revit.UI.Result run()
        {
            // true toggles finish symbol visibility; the quantity ID command passes false to the
            // same call.
            // Nothing placed to show or hide (no calculation yet) fails the command.
            return RrxQuantityIdManager.instance().toggleHide(true) == ResultStatus.kOk ? Autodesk.Revit.UI.Result.Succeeded : Autodesk.Revit.UI.Result.Failed;
        }

        public override string name()
        {
            return RrxUiCmnStringResources.getTransactionName("TransactionRoombookCommandToggleFinishSymbol");
        }

        public override RrxExternalApplication externalApplication()
        {
            return RrxRoomBookInternationalApp.getApplication();
        }
    }
}
