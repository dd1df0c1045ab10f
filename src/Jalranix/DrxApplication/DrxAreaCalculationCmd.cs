/*
 * Starts the area calculation as a Revit external command. Execute hands the command data to the
 * base init with the area-calculation project. run passes a DIN 277 check and then calls
 * runCommand. runCommand needs three resource managers and the shared parameters, optionally asks
 * about cloned elements, and finally shows the area calculation dialog. A failed check ends the
 * command with Failed or Cancelled before the dialog opens.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;

using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxApplication
{
   /// <summary>
   /// Manual transaction mode means Revit opens no transaction around the command, so any model
   /// change has to start its own.
   /// </summary>
   [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
   public class DrxAreaCalculationCmd : DrxExternalCommand, IExternalCommand
   {
      public DrxAreaCalculationCmd() : base()
      {
         // The command id stays kNone; the area calculation is selected by the project id that
         // Execute passes to init.
         mCommand = Jalranix.DrxEnums.Commands.kNone;
      }


      public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
      {
         return init(Jalranix.DrxEnums.Projects.kAreaCalculation, commandData, ref message, elements);
      }

      public override Result run()
      {
         Result vResult = Result.Succeeded;
         // A false return stops the command with whatever vResult the check left, which is still
         // Succeeded if the check did not change it.
         if (!Jalranix.DrxUi.DrxAreasPrompt.checkAreaCalculationOnDIN277_2016(ref vResult))
         {
            return vResult;
         }

         // Runs with the cloned-elements check switched on; msMessage is passed by reference so
         // runCommand can fill it.
         vResult = runCommand(ref msMessage, true);
         return vResult;
      }

      public override string name()
      {
         return Jalranix.DrxUi.DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculation");
      }

      public override DrxExternalApplication externalApplication()
      {
         return DrxAreaCalculationApp.getApplication();
      }

      /// <summary>
      /// Static so other callers can run the same steps; passing false skips the cloned-elements
      /// question.
      /// </summary>
      public static Result runCommand(ref string message, [MarshalAs(UnmanagedType.U1)] bool bCheckForClonedElements)
      {
         Autodesk.Revit.DB.Parameter vParam = null;
         DrxResourceManager vAreaCalculationResMgr = DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kAreaCalculationInternational);
         DrxResourceManager vResMgr = DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kDrxBase);
         DrxResourceManager vCmnResMgr = DrxResourceManagerProvider.getProjectResourceManager(Jalranix.DrxEnums.Modules.kDrxBase_Project, Jalranix.DrxUtils.DrxUtil.getCommonAssembly());
         // Any missing resource manager fails the command before any dialog or message is shown.
         if (vAreaCalculationResMgr == null)
            return Result.Failed;
         if (vResMgr == null)
            return Result.Failed;
         if (vCmnResMgr == null)
            return Result.Failed;


         vParam = null;
         // Fails only when both hold: the shared parameters file is not found and the project
         // information has no AreaCalculationProjectVars parameter. A project that already carries
         // that parameter goes on without the file.
         if ((Jalranix.DrxParameters.DrxParametersManager.instance().getSharedParametersFile() == Jalranix.DrxEnums.ResultStatus.kSharedParameterFileNotfound) &&
            (Jalranix.DrxUtils.DrxUtil.getParameterByName(Jalranix.DrxUtils.DrxContext.currentContext().document().ProjectInformation, "AreaCalculationProjectVars", ref vParam) == Jalranix.DrxEnums.ResultStatus.kNotFound))
         {
            string lFile = Jalranix.DrxUtils.DrxUtilDb.getRevitExtendedApplicationPath();
            // The resource string is appended directly, so the path shown is the extended
            // application path followed by it, with no separator added.
            lFile = lFile + vCmnResMgr.getString("FileTxtSharedParameters");
            Jalranix.DrxUi.DrxUiManager.instance().showTaskDialog_Error(Jalranix.DrxUi.DrxUiManager.instance().getCurrentDialog(), vResMgr.getString("TaskDialog_Error"), vResMgr.getString("ERROR_Shared_Parameter_File_Not_Found"), lFile);
            return Result.Failed;
         }

         if (bCheckForClonedElements == true)
         {
            using (Jalranix.DrxDataManagers.DrxClonedElementsInstance clonedElements = new Jalranix.DrxDataManagers.DrxClonedElementsInstance())
            {
               Jalranix.DrxEnums.TaskDialogButtons button = Jalranix.DrxEnums.TaskDialogButtons.kInvalid;
               // A No to the repair of cloned elements (given back as Cancel) cancels the command
               // before the dialog opens; without clones no question is asked (kInvalid). The
               // cloned-elements instance is disposed before returning.
               Jalranix.DrxUi.DrxAreasPrompt.checkForClonedElements(true, vAreaCalculationResMgr.getString("Command_Name_AreaCalculation"), ref button);
               if (button == Jalranix.DrxEnums.TaskDialogButtons.kCancel)
               {
                  return Result.Cancelled;
               }
            }
         }

         Jalranix.DrxUi.DrxUiAreaCalculation vAreaCalculationDialog = new Jalranix.DrxUi.DrxUiAreaCalculation(Jalranix.DrxUi.DrxPrompt.mDefaultData);
         if (vAreaCalculationDialog == null)
         {
            return Result.Failed;
         }
                  
         // Every dialog result other than Cancel counts as Succeeded.
         return (vAreaCalculationDialog.showDialog() == System.Windows.Forms.DialogResult.Cancel) ? Result.Cancelled : Result.Succeeded;
      }
   }
}
