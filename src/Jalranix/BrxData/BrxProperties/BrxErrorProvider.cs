/*
 * Shows a task dialog explaining why a property value was rejected. For any status other than Ok,
 * it reads the unit, bounds and range type from the inherited validator. When a float or int range
 * validator asks for unit conversion, it converts the bounds first. It then formats the bounds as
 * strings into the dialog text and appends an instruction naming the property and, inside a grid,
 * the row. It returns Ok after showing the dialog, or when the status is already Ok.
 */
using System;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData.BrxProperties
{
    public class BrxErrorProvider : BrxErrorProviderBase
    {
        public override ResultStatus showError(BrxPropertyBase _property, ResultStatus res, BrxPropertiesContext context)
        {
            if(_property == null) return ResultStatus.kInvalidInput;
            if (context == null) return ResultStatus.kInvalidInput;
            if (res != ResultStatus.kOk)
            {
                BrxTaskDlgResult result = new BrxTaskDlgResult();

                Jalranix.BrxEnums.Units unitType = Units.kInvalid;

                double min = 0;
                double max = 0;

                ValidationRangeType validationType = ValidationRangeType.kDontCare;
                string minString = null;
                string maxString = null;

                // Without a validator, both bounds stay 0 and the range type stays kDontCare, so
                // the text shows no real limits.
                if (mValidator == null)
                    unitType = Units.kInvalid;
                else
                    getValidatorData(mValidator, ref unitType, ref min, ref max, ref validationType);

                // Exact type checks, so a subclass of either range validator skips unit
                // conversion.
                if (mValidator != null && mValidator.GetType() == typeof(BrxDataValidationFloatRange))
                {
                    BrxDataValidationFloatRange fvalidator = mValidator as BrxDataValidationFloatRange;
                    // fromDouble writes each converted bound back through ref, replacing the raw
                    // validator value before it is formatted.
                    if (fvalidator != null && fvalidator.UseUnitConversion)
                    {
                        //NOT TESTED
                        // If this provider handle float or int range we should get the type in the validator as to convert correctly the min and max value.
                        BrxUtilDb.unitConverter.fromDouble(unitType, min, ref min);
                        BrxUtilDb.unitConverter.fromDouble(unitType, max, ref max);
                    }
                }
                else if (mValidator != null && mValidator.GetType() == typeof(BrxDataValidationIntRange))
                {
                    BrxDataValidationIntRange ivalidator = (mValidator as BrxDataValidationIntRange);
                    if (ivalidator != null && ivalidator.UseUnitConversion)
                    {
                        //NOT TESTED
                        BrxUtilDb.unitConverter.fromDouble(unitType, min, ref min);
                        BrxUtilDb.unitConverter.fromDouble(unitType, max, ref max);
                    }
                }

                result.UnitType = unitType;
                // Bounds are turned into strings in the validator's unit. The null-forgiving
                // operators only silence the nullable warning, so a null string still reaches
                // result.toString.
                BrxUtilDb.unitConverter.toString(unitType, min, ref minString);
                BrxUtilDb.unitConverter.toString(unitType, max, ref maxString);

#pragma warning disable CS8604
                result.toString(res, minString!, maxString!, validationType);
#pragma warning restore CS8604

                //	just keep this simple stupid
                string instruction;

                BrxResourceManager? rmo = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                if (rmo == null) return ResultStatus.kInvalidInput;

                // Grid wording needs a grandparent with a grid view, a non-negative row index in
                // IntData and IgnoreData false; otherwise the plain message is used.
                if (_property.Parent.Parent != null && _property.Parent.Parent.DataGridView != null &&
                    context.IntData >= 0 && context.IgnoreData == false)
                {
                    // Default row label is one-based. Example: CurrentRow 2 gives "3", unless the
                    // grid supplies a display name for the row in IntData.
                    int rowIndex = (_property.Parent.Parent.CurrentRow) + 1;
                    string rowName = rowIndex.ToString();

                    BrxIPropertyGrid? datagridview = _property.Parent.Parent.DataGridView as BrxIPropertyGrid;
                    if (datagridview != null)
                    {
                        rowName = datagridview.getRowDisplayName(context.IntData);
                    }

                    instruction = string.Format(rmo.getString("ERROR_InvalidValue_InGrid"), _property.Name, rowName);
                }
                else
                {
                    instruction = string.Format(rmo.getString("ERROR_InvalidValue"), _property.Name);
                }

                // Two line breaks separate the instruction from the text built by result.toString.
                result.ContentText += Environment.NewLine + Environment.NewLine + instruction;

                BrxUiManager.instance().showTaskDialog_InstructionContent(BrxUiManager.instance().getCurrentDialog(),
                                                                       result.Title,
                                                                       result.MainInstruction,
                                                                       result.ContentText,
                                                                       TaskDialogButtons.kOk);
            }
            return ResultStatus.kOk;
        }
    }
}
