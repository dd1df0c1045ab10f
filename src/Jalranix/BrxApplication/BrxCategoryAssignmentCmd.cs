/*
 * Builds the Revit commands for category assignment and decides when the command's button is
 * enabled. Execute passes Revit's call data to the inherited init, tagged with the BuildingBook
 * project, and returns that result to Revit unchanged. run calls the static runCommand. runCommand
 * creates the category-assignment data, binds it to the dialog and writes parameters only when the
 * user confirms with OK. The availability class turns Revit's current category set into an enabled
 * or disabled state.
 */
using System.Windows.Forms;

using System.Runtime.InteropServices;


using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
   
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxApplication
{
  [TransactionAttribute(TransactionMode.Manual)]
  [RegenerationAttribute(RegenerationOption.Manual)]
  public class BrxCategoryAssignmentCmd : BrxExternalCommand, IExternalCommand
  {
    public BrxCategoryAssignmentCmd()
      : base()
    {
      // Each command class sets its own Commands value here, so the shared base class can tell the
      // commands apart.
      mCommand = Commands.kBuildingbook_CategoryAssignment;
    }
  
    public virtual Result Execute(
      ExternalCommandData commandData,
      ref string message,
      ElementSet elements)
    {
      return init(Projects.kBuildingBook, commandData, ref message, elements);
    }

    public override Result run()
    {
      // runCommand is public and static, so it can be called without a command instance; msMessage
      // is passed by reference, so runCommand may fill it in.
      return runCommand(ref msMessage, true);
    }

    public override string name()
    {
      return BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCategoryAssignment");
    }

    public override BrxExternalApplication externalApplication()
    {
      return BrxBuildingBookApp.getApplication();
    }

    static public Result runCommand(ref string message, bool bCheckForClonedElements)
    {
      // The using block disposes the dialog on every return path, including both early Cancelled
      // returns.
      using (var dlgDlgBbiCategoryAssignmentCopyAndPaste = new BrxUiDialogCategoryAssignment(BrxPrompt.mDefaultData, BrxUtil.getHelpExecutor()))
      {
        {
          var data = BrxBuildingbookCategoryAssignmentData.createInstance();
          // If no data instance is created, the command returns Cancelled and the dialog never
          // opens.
          if (data == null)
          {
            return Result.Cancelled;
          }
          dlgDlgBbiCategoryAssignmentCopyAndPaste.Data = data;
          var result = dlgDlgBbiCategoryAssignmentCopyAndPaste.showDialog();
          if (System.Windows.Forms.DialogResult.OK == result)
          {
            // Parameters are written only after OK.
            data.setParameters(null);
          }
          else if (System.Windows.Forms.DialogResult.Cancel == result)
          {
            return Result.Cancelled;
          }
        }
      }
      return Result.Succeeded;
    }

  } // BrxCategoryAssignmentCmd
  
  
  /// <summary>
  /// Enables the Category Assignment button when the category set is empty or when it contains walls.
  /// </summary>
  public class BrxCategoryAssignmentCmdAvailability : IExternalCommandAvailability
  {

    /// <summary>
    /// Revit reads the returned bool as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsCommandAvailable(
      UIApplication applicationData,
      CategorySet    selectedCategories)
    {
      // A null application or a null category set turns the command off.
      if (applicationData == null)
      {
        return false;
      }

      if (selectedCategories == null)
      {
        return false;
      }

      if (selectedCategories.IsEmpty)
      {
        return true;
      }

      // One wall category is enough: {Walls, Doors} returns true when Walls is reached, while
      // {Doors} alone falls through to false.
      foreach (Category cat in selectedCategories)
      {
        if (cat.BuiltInCategory == BuiltInCategory.OST_Walls)
          return true;
      }

      return false;
    }
    
  } // BrxCategoryAssignmentCmdAvailability
  

  
} // Jalranix.BrxApplication
