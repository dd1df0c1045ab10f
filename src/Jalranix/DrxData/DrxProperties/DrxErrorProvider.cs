/*
 * Shows a task dialog that explains a failed property validation, with the validator's upper and
 * lower bounds formatted in its unit. Disposal hands cleanup to the base class.
 */
using Jalranix.DrxUtils;
using Jalranix.DrxUi;
using Jalranix.DrxEnums;
using System;

namespace Jalranix.DrxData.DrxProperties
{
  public class DrxErrorProvider : DrxErrorProviderBase
  {
    private void _dispose()
    {
    }

    /// <summary>
    /// Returns kTransactionAborted whenever res is kOk or a dialog was shown. It returns
    /// kInvalidInput only when res is an error and mValidator is null, and then no dialog appears.
    /// </summary>
    public override ResultStatus showError(DrxPropertyBase _property, ResultStatus res)
    {
      if (res != ResultStatus.kOk)
      {
       DrxTaskDlgResult taskDlgRet = new DrxTaskDlgResult();

        DrxIDataValidation validator = mValidator;
        if (validator == null)
          return ResultStatus.kInvalidInput;

        Units unit = default(Units);
        double upper = 0.0;
        double lower = 0.0;
        ValidationRangeType type = ValidationRangeType.kDontCare;
        string strUpper = null;
        string strLower = null;
        // getValidatorData fills in the unit, bounds and range type; the defaults set above remain
        // if it leaves them unchanged.
        getValidatorData(validator, ref unit, ref upper, ref lower, ref type);
        if (mValidator.GetType() == typeof(DrxDataValidationFloatRange) ||
          mValidator.GetType() == typeof(DrxDataValidationIntRange))
        { 
          // Only float or int range validators with UseUnitConversion set pass their bounds
          // through fromDouble. The type check above matches exact types, so subclasses are
          // formatted as read.
          if ((mValidator as DrxDataValidationFloatRange != null && 
              (mValidator as DrxDataValidationFloatRange).UseUnitConversion) ||
              (mValidator as DrxDataValidationIntRange != null && 
              (mValidator as DrxDataValidationIntRange).UseUnitConversion))
          {
            DrxUtilDb.unitConverter.fromDouble(unit, upper, ref upper);
            DrxUtilDb.unitConverter.fromDouble(unit, lower, ref lower);
          }
        }

        taskDlgRet.UnitType = unit;
        DrxUtilDb.unitConverter.toString(unit, upper, ref strUpper);
        DrxUtilDb.unitConverter.toString(unit, lower, ref strLower);
        // The bounds and range type become the title, instruction and content text, shown over the
        // current dialog with one OK button.
        taskDlgRet.toString(res, strUpper, strLower, type);
        DrxUiManager.instance().showTaskDialog_InstructionContent(
            DrxUiManager.instance().getCurrentDialog(),
            taskDlgRet.Title, taskDlgRet.MainInstruction, taskDlgRet.ContentText,
            TaskDialogButtons.kOk);
      }

      return ResultStatus.kTransactionAborted;
    }

    #region IDisposable

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // The finally block disposes the base class even if _dispose throws.
      if (disposing)
        try
        {
          _dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      else
        base.Dispose(false);
    }
    #endregion IDisposable
  }
}
