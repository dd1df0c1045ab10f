/*
 * Switches the add-in's user interface language. Execute sends Revit's arguments through the
 * shared init with the room book project. run gets the resource manager for the base module and
 * reads a help file name and a language selection text from it by key. It then passes both strings
 * to the application manager's changeUILanguage. If a resource manager cannot be obtained, run
 * returns Failed before any language change is made.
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

/// <summary>
/// RrxChangeUILanguageRBICmd class
/// </summary>
namespace Jalranix.RrxApplication
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RrxChangeUILanguageRBICmd : RrxExternalCommand, Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// Entry function for ExternalCommand.Excute (The "invoke" method)
        /// </summary>
        /// <param name="commandData"> </param>
        /// <param name="message"> </param>
        /// <param name="elements"></param>
        /// <returns> </returns>
        public virtual Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {

            return init(Projects.kRoomBook, commandData, ref message, elements);

        }

        public override Autodesk.Revit.UI.Result run()
        {
            RrxDataManagers.RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

            // resourceManagerRes is fetched with the same kRrxBase key as resourceManager, so both
            // null checks below test results of the same lookup.
            RrxDataManagers.RrxResourceManager resourceManagerRes = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

            if (null == resourceManager)
            {
                return Result.Failed;
            }

            if (null == resourceManagerRes)
            {
                return Result.Failed;
            }

            // changeUILanguage receives the help file name first and the language selection text
            // second.
            RrxApplicationManager.instance().changeUILanguage(resourceManager.getString("Help_FileName"), resourceManagerRes.getString("Help_UILanguageSelection"));
            // Succeeded is returned once changeUILanguage has been called, because its outcome is
            // not examined here.
            return Result.Succeeded;
        }

        // command name
        public override string name()
        {
            // The transaction name is a localized string looked up by key.
            return RrxUiCmnStringResources.getTransactionName("TransactionRoombookCommandChangeUILanguage");
        }

        public override RrxExternalApplication externalApplication()
        {
            return RrxRoomBookInternationalApp.getApplication();
        }
    }
}
