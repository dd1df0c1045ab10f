/*
 * Shows a range error for a property that failed validation. showError reads the unit type and the
 * lower and upper bounds from the validator and formats both bounds in that unit. It then lets
 * RrxTaskDlgResult compose the title, instruction and content for a closed range, and opens an
 * OK-only task dialog over the current dialog. instance hands out one lazily created shared
 * provider.
 */
#region Namespaces

using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;

#endregion

namespace Jalranix.RrxData.RrxProperties
{
    public class RrxErrorProvider : RrxErrorProviderBase
    {
        private static RrxErrorProvider mInstance = null;

        public RrxErrorProvider()
        {
        }

        /// <summary>
        /// Returns kError for a null property, or for a null validator when res reports a failure.
        /// In every other case the result is kInvalidData, even when res is kOk and no dialog is
        /// shown.
        /// </summary>
        public override ResultStatus showError(RrxIDataValidation validator, RrxPropertyBase _property, ResultStatus res)
        {
            RrxTaskDlgResult taskResult = null;
            Units unitType = 0;
            string errorText = null;
            string extraDetailText = null;
 
            if (_property == null)
                return ResultStatus.kError;

            if (res != ResultStatus.kOk)
            {
                taskResult = new RrxTaskDlgResult();

                if (validator == null)
                    return ResultStatus.kError;

                double minValue = 0; double maxValue = 0;
                unitType = 0;
                errorText = null;
                extraDetailText = null;

                // Unit type and both bounds come back through ref and start at zero. The formatted
                // minimum becomes errorText and the maximum extraDetailText, and both ends count
                // as inside the range.
                getValidatorData(validator, ref unitType, ref minValue, ref maxValue);

                taskResult.UnitType = unitType;

                RrxUtilDb.unitConverter.toString(unitType, minValue, ref errorText);
                RrxUtilDb.unitConverter.toString(unitType, maxValue, ref extraDetailText);

                taskResult.toString(res, errorText, extraDetailText, ValidationRangeType.kLeftClosedRightClosed);

                RrxUiManager.instance().showTaskDialog_InstructionContent(
                    RrxUiManager.instance().getCurrentDialog(),
                    taskResult.Title,
                    taskResult.MainInstruction,
                    taskResult.ContentText,
                    TaskDialogButtons.kOk);
            }

            return ResultStatus.kInvalidData;
        }

        public static RrxErrorProvider instance()
        {
            if (mInstance == null)
            {
                mInstance = new RrxErrorProvider();
                if (mInstance == null)
                    return null;
            }
            return mInstance;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

}//namespace end
