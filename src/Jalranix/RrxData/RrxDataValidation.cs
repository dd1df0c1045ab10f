using System;
using System.Windows.Forms;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData
{
    public partial class RrxDataValidation : IDisposable
    {

        /// <summary>
        /// Read by both public validators after a failed check; the constructor leaves it false, so
        /// no dialog appears until ShowErrors is set to true.
        /// </summary>
        private bool mShowErrors;
        /// <summary>
        /// Only stored and exposed through Parent; the error dialogs here take their owner from
        /// RrxUiManager.getCurrentDialog instead.
        /// </summary>
        private Form mParent;

        public RrxDataValidation(System.Windows.Forms.Form parent)
        {
            mParent = parent;
        }

        /// <summary>
        /// Checks an Int32, Double or String value against the closed range 0 to 100, with intOnly
        /// also requiring a whole number. Example: 50.5 with intOnly true gives kErrorNotPercent,
        /// and 150 gives kError.
        /// </summary>
        public Jalranix.RrxEnums.ValidationStatus validatePercent(object value, bool intOnly, string errorTitle, string errorMessage)
        {
            // A null value returns here before any dialog, even when ShowErrors is true.
            if (null == value)
            {
                return ValidationStatus.kInvalidEntry;
            }

            ValidationStatus retStatus;

            Units format = Units.kPercent;

            Units vtemp;
            // kPercentInt makes the private check reject fractional values, while kPercent accepts
            // any number.
            if (intOnly)
            {
                vtemp = Units.kPercentInt;
            }
            else
            {
                vtemp = Units.kPercent;
            }
            format = vtemp;

            // The exact runtime type picks the type of the bounds; other numeric types such as
            // long, float or decimal fall to kInvalidEntry below.
            Type retype = value.GetType();
            if (retype == typeof(System.Int32))
            {
                retStatus = validateRange(value, 0, 100, ValidationRangeType.kLeftClosedRightClosed, format);
            }
            else
                if (retype == typeof(System.Double))
                {
                    retStatus = validateRange(value, 0.0, 100.0, ValidationRangeType.kLeftClosedRightClosed, format);
                }
                else
                    if (retype == typeof(System.String))
                    {
                        // Strings still take the numeric path because the format is a percent
                        // unit, so "50" is parsed in the current culture and compared as 50.
                        retStatus = validateRange(value, "0", "100", ValidationRangeType.kLeftClosedRightClosed, format);
                    }
                    else
                    {
                        // getErrorMessage maps kInvalidEntry to the generic invalid-entry text.
                        retStatus = ValidationStatus.kInvalidEntry;
                    }


            if (ValidationStatus.kNoError != retStatus)
            {
                if (mShowErrors == true)
                {
                    // For a kError result the text shows 0 and 100 formatted with Units.kInteger
                    // as a closed range, whichever percent format was used; the type errors use
                    // their own fixed text.
                    string err = getErrorMessage(retStatus, Units.kInteger, ValidationRangeType.kLeftClosedRightClosed, 0, 100);
                    RrxUi.RrxUiManager.instance().showTaskDialog_InstructionContent(
                        RrxUi.RrxUiManager.instance().getCurrentDialog(),
                        errorTitle,
                        errorMessage,
                        err,
                        Jalranix.RrxEnums.TaskDialogButtons.kOk
                        );
                }
            }

            return retStatus;
        }


        /// <summary>
        /// Shared outcome of the three private range checks. kEquals means the value
        /// passed both bound checks, not that it equals a bound. kSmaller means it failed
        /// the lower check, and kBigger means it failed the upper check.
        /// </summary>
        private Jalranix.RrxEnums.CompareStatus validateRange(string value, string valueMin, string valueMax, ValidationRangeType rangeType)
        {
            // Any null argument gives kInvalid, a status none of the bound checks
            // produce.
            if (value == null)
                return CompareStatus.kInvalid;
            if (valueMin == null)
                return CompareStatus.kInvalid;
            if (valueMax == null)
                return CompareStatus.kInvalid;

            Jalranix.RrxEnums.CompareStatus retStatus3;
            Jalranix.RrxEnums.CompareStatus retStatus2;

            // Ordering comes from the string overload of RrxUtilDb.compare; this method only
            // combines its two results with the open or closed ends. It is reached only for the
            // kString format.
            retStatus3 = Jalranix.RrxUtils.RrxUtilDb.compare(value, valueMin);
            if (Jalranix.RrxEnums.CompareStatus.kSmaller != retStatus3)
            {
                // A value equal to the minimum goes on to the upper check only when the lower end
                // is closed; any rangeType other than the two left-open ones counts as closed.
                // Example: min 0 with kLeftOpenedRightOpened and value 0 gives kSmaller.
                if ((Jalranix.RrxEnums.CompareStatus.kEquals != retStatus3) ||
                    ((Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightClosed != rangeType) && (Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightOpened != rangeType))
                   )
                {
                    retStatus3 = Jalranix.RrxUtils.RrxUtilDb.compare(value, valueMax);
                    if (Jalranix.RrxEnums.CompareStatus.kBigger != retStatus3)
                    {
                        // A value equal to the maximum passes only when the upper end is closed.
                        // Example: for 0 to 100 with krtClosedOpened, 0 passes and 100 gives
                        // kBigger.
                        if ((Jalranix.RrxEnums.CompareStatus.kEquals != retStatus3) ||
                            ((Jalranix.RrxEnums.ValidationRangeType.kLeftClosedRightOpened != rangeType) && (Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightOpened != rangeType))
                           )
                        {
                            retStatus2 = Jalranix.RrxEnums.CompareStatus.kEquals;

                        }
                        else
                        {
                            retStatus2 = Jalranix.RrxEnums.CompareStatus.kBigger;
                        }
                    }
                    else
                    {
                        retStatus2 = Jalranix.RrxEnums.CompareStatus.kBigger;
                    }
                }
                else
                {
                    // The value equals the minimum of a left-open range, so it counts as below it.
                    retStatus2 = Jalranix.RrxEnums.CompareStatus.kSmaller;
                }

            }
            else
            {
                retStatus2 = Jalranix.RrxEnums.CompareStatus.kSmaller;
            }

            return retStatus2;
        }


        /// <summary>
        /// Same decision tree as the string overload, applied to the doubles the object-level
        /// validateRange has already converted, so int bounds 0 and 100 arrive here as 0.0 and
        /// 100.0. Equality is whatever RrxUtilDb.compare reports for doubles.
        /// </summary>
        private Jalranix.RrxEnums.CompareStatus validateRange(double value, double valueMin, double valueMax, ValidationRangeType rangeType)
        {
            Jalranix.RrxEnums.CompareStatus retStatus3;
            Jalranix.RrxEnums.CompareStatus retStatus2;

            retStatus3 = Jalranix.RrxUtils.RrxUtilDb.compare(value, valueMin);
            if (Jalranix.RrxEnums.CompareStatus.kSmaller != retStatus3)
            {
                if ((Jalranix.RrxEnums.CompareStatus.kEquals != retStatus3) ||
                    ((Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightClosed != rangeType) && (Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightOpened != rangeType))
                   )
                {
                    retStatus3 = Jalranix.RrxUtils.RrxUtilDb.compare(value, valueMax);
                    if (Jalranix.RrxEnums.CompareStatus.kBigger != retStatus3)
                    {
                        if ((Jalranix.RrxEnums.CompareStatus.kEquals != retStatus3) ||
                            ((Jalranix.RrxEnums.ValidationRangeType.kLeftClosedRightOpened != rangeType) && (Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightOpened != rangeType))
                           )
                        {
                            retStatus2 = Jalranix.RrxEnums.CompareStatus.kEquals;

                        }
                        else
                        {
                            retStatus2 = Jalranix.RrxEnums.CompareStatus.kBigger;
                        }
                    }
                    else
                    {
                        retStatus2 = Jalranix.RrxEnums.CompareStatus.kBigger;
                    }
                }
                else
                {
                    retStatus2 = Jalranix.RrxEnums.CompareStatus.kSmaller;
                }

            }
            else
            {
                retStatus2 = Jalranix.RrxEnums.CompareStatus.kSmaller;
            }

            return retStatus2;
        }
        /// <summary>
        /// Same decision tree again for int arguments, using the int overload of RrxUtilDb.compare.
        /// </summary>
        private Jalranix.RrxEnums.CompareStatus validateRange(int value, int valueMin, int valueMax, ValidationRangeType rangeType)
        {
            Jalranix.RrxEnums.CompareStatus retStatus3;
            Jalranix.RrxEnums.CompareStatus retStatus2;

            retStatus3 = Jalranix.RrxUtils.RrxUtilDb.compare(value, valueMin);
            if (Jalranix.RrxEnums.CompareStatus.kSmaller != retStatus3)
            {
                if ((Jalranix.RrxEnums.CompareStatus.kEquals != retStatus3) ||
                    ((Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightClosed != rangeType) && (Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightOpened != rangeType))
                   )
                {
                    retStatus3 = Jalranix.RrxUtils.RrxUtilDb.compare(value, valueMax);
                    if (Jalranix.RrxEnums.CompareStatus.kBigger != retStatus3)
                    {
                        if ((Jalranix.RrxEnums.CompareStatus.kEquals != retStatus3) ||
                            ((Jalranix.RrxEnums.ValidationRangeType.kLeftClosedRightOpened != rangeType) && (Jalranix.RrxEnums.ValidationRangeType.kLeftOpenedRightOpened != rangeType))
                           )
                        {
                            retStatus2 = Jalranix.RrxEnums.CompareStatus.kEquals;

                        }
                        else
                        {
                            retStatus2 = Jalranix.RrxEnums.CompareStatus.kBigger;
                        }
                    }
                    else
                    {
                        retStatus2 = Jalranix.RrxEnums.CompareStatus.kBigger;
                    }
                }
                else
                {
                    retStatus2 = Jalranix.RrxEnums.CompareStatus.kSmaller;
                }

            }
            else
            {
                retStatus2 = Jalranix.RrxEnums.CompareStatus.kSmaller;

            }
            return retStatus2;
        }


        /// <summary>
        /// Checks value against the bounds. Text formats compare as text; every other format reads
        /// value and bounds as numbers, whole numbers for kInteger and kPercentInt. A value that
        /// cannot be read so gives kErrorNotInteger, kErrorNotPercent or kErrorNotNumber, a value
        /// outside the bounds kError.
        /// </summary>
        private Jalranix.RrxEnums.ValidationStatus validateRange(object value, object valueMin, object valueMax, ValidationRangeType rangeType, Units format)
        {
            // A null value or bound gives kInvalidEntry before the format is looked at.
            if (null == value || null == valueMin || null == valueMax)
            {
                return ValidationStatus.kInvalidEntry;
            }

            Jalranix.RrxEnums.CompareStatus compareStatus;
            if (format == Units.kString)
            {
                // The ToString forms are compared, so numbers passed with kString are ordered as
                // text by RrxUtilDb.compare.
                compareStatus = validateRange(value.ToString(), valueMin.ToString(), valueMax.ToString(), rangeType);
            }
            else
            {
                // Every format other than kString is read as a number; only kInteger and
                // kPercentInt also require a whole value.
                bool bInteger = (format == Units.kInteger || format == Units.kPercentInt);
                double dValue, dMin, dMax;
                // Type is checked before range, so an out-of-range fraction under kInteger reports
                // kErrorNotInteger, not kError. Example: 12.5 under kPercentInt floors to 12,
                // which differs, so the result is kErrorNotPercent.
                if (!toDouble(value, out dValue) || (bInteger && System.Math.Floor(dValue) != dValue))
                {
                    // bInteger is already true whenever the format is kInteger, so this test
                    // selects kErrorNotInteger for kInteger alone.
                    if (bInteger && format == Units.kInteger)
                        return ValidationStatus.kErrorNotInteger;
                    // kPercent reaches this point only when conversion failed.
                    if (format == Units.kPercent || format == Units.kPercentInt)
                        return ValidationStatus.kErrorNotPercent;
                    // Any other format, such as kDouble or kLength, reports a failed conversion as
                    // kErrorNotNumber.
                    return ValidationStatus.kErrorNotNumber;
                }
                // Bounds that cannot be converted give kInvalidEntry; unlike the value, they need
                // not be whole numbers under kInteger or kPercentInt.
                if (!toDouble(valueMin, out dMin) || !toDouble(valueMax, out dMax))
                {
                    return ValidationStatus.kInvalidEntry;
                }
                compareStatus = validateRange(dValue, dMin, dMax, rangeType);
            }
            // Only kEquals, meaning inside both bounds, maps to kNoError; kSmaller and kBigger
            // both become kError, so the caller cannot tell which bound failed.
            return (compareStatus == CompareStatus.kEquals) ? ValidationStatus.kNoError : ValidationStatus.kError;
        }

        /// <summary>
        /// Numbers as they are; text in the current culture's number format.
        /// </summary>
        private static bool toDouble(object value, out double result)
        {
            // Assigned first because an out parameter must be set on every return path; on failure
            // the result stays 0.0.
            result = 0.0;
            string text = value as string;
            if (text != null)
            {
                // NumberStyles.Float allows surrounding white space, a leading sign, a decimal
                // point and an exponent but no group separators, so "1e2" gives 100 and a number
                // written with thousands grouping fails. The decimal separator follows the user's
                // culture.
                return double.TryParse(text.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out result);
            }
            try
            {
                // Boxed numbers and other IConvertible values convert directly; strings never
                // reach this line, having been handled above.
                result = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (System.Exception)
            {
                // Catching every exception turns an InvalidCastException, for a type without a
                // numeric conversion, into a plain false.
                return false;
            }
        }

        /// <summary>
        /// Caller-facing check for any format and range type; unlike validatePercent, a range
        /// message uses the caller's own format, range type and bounds. Example: value 5 with
        /// bounds 0 and 5 and kLeftClosedRightOpened returns kError and, with ShowErrors on, shows
        /// the closed-open range text filled with 0 and 5.
        /// </summary>
        public Jalranix.RrxEnums.ValidationStatus validateRange(object value, object valueMin, object valueMax, ValidationRangeType rangeType, Units format, string errorTitle, string errorMessage)
        {
            if (null == value)
            {
                return ValidationStatus.kInvalidEntry;
            }

            if (null == valueMin)
            {
                return ValidationStatus.kInvalidEntry;
            }

            if (null == valueMax)
            {
                return ValidationStatus.kInvalidEntry;
            }

            Jalranix.RrxEnums.ValidationStatus retStatus = validateRange(value, valueMin, valueMax, rangeType, format);
            if (ValidationStatus.kNoError != retStatus)
            {
                if (mShowErrors == true)
                {
                    // The text follows retStatus, so kErrorNotNumber gives the not-number text
                    // instead of the range text, and the bounds then go unused.
                    string err = getErrorMessage(retStatus, format, rangeType, valueMin, valueMax);
                    RrxUi.RrxUiManager.instance().showTaskDialog_InstructionContent(
                        RrxUi.RrxUiManager.instance().getCurrentDialog(),
                        errorTitle,
                        errorMessage,
                       err,
                      Jalranix.RrxEnums.TaskDialogButtons.kOk
                      );
                }
            }
            return retStatus;
        }

        /// <summary>
        /// flag for showing error message
        /// </summary>
        public bool ShowErrors
        {
            get { return mShowErrors; }
            set { mShowErrors = value; }
        }

        public Form Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }
        /// <summary>
        /// Builds the text for a status from the kBaseUi resources; the unit, range type and bounds
        /// matter only for kError.
        /// </summary>
        public string getErrorMessage(Jalranix.RrxEnums.ValidationStatus errStatus, Units unit, ValidationRangeType rangeType, object minValue, object maxValue)
        {
            Jalranix.RrxDataManagers.RrxResourceManager rrxResMgr = Jalranix.RrxDataManagers.RrxResourceManagerProvider.getResourceManager(Jalranix.RrxEnums.Modules.kBaseUi);
            // Without the resource manager the result is null, which the validators pass on to the
            // dialog as its content.
            if (null == rrxResMgr)
            {
                return null;
            }

            string errMessage;
            // kNoError gives an empty string rather than null.
            if (ValidationStatus.kNoError == errStatus)
            {
                errMessage = "";
            }
            else if (ValidationStatus.kErrorNotInteger == errStatus)
            {
                errMessage = rrxResMgr.getString("TaskDialog_Validate_NotInteger");
            }
            else
                if (ValidationStatus.kErrorNotNumber == errStatus)
                {
                    errMessage = rrxResMgr.getString("TaskDialog_Validate_NotNumber");
                }
                else
                    if (ValidationStatus.kErrorNotPercent == errStatus)
                    {
                        errMessage = rrxResMgr.getString("TaskDialog_Validate_NotPercent");
                    }
                    else
                        if (ValidationStatus.kError == errStatus)
                        {
                            string instruction;
                            // RrxUiManager turns the bounds into text in the given unit without
                            // scaling.
                            string valueMinString = RrxUi.RrxUiManager.instance().convertObjectToStringNoScaling(minValue, unit);
                            string valueMaxString = RrxUi.RrxUiManager.instance().convertObjectToStringNoScaling(maxValue, unit);
                            // Each of the four range types has its own template, and any other
                            // rangeType value falls to the generic ERROR_NotInRange text.
                            if (ValidationRangeType.kLeftClosedRightClosed == rangeType)
                            {
                                instruction = rrxResMgr.getString("ERROR_NotInRange_LeftClosedRightClosed");
                            }
                            else

                                if (ValidationRangeType.kLeftClosedRightOpened == rangeType)
                                {
                                    instruction = rrxResMgr.getString("ERROR_NotInRange_LeftClosedRightOpened");
                                }
                                else
                                    if (ValidationRangeType.kLeftOpenedRightClosed == rangeType)
                                    {
                                        instruction = rrxResMgr.getString("ERROR_NotInRange_LeftOpenedRightClosed");
                                    }
                                    else
                                        if (ValidationRangeType.kLeftOpenedRightOpened == rangeType)
                                        {
                                            instruction = rrxResMgr.getString("ERROR_NotInRange_LeftOpenedRightOpened");
                                        }
                                        else
                                        {
                                            instruction = rrxResMgr.getString("ERROR_NotInRange");
                                        }

                            // Each template receives the minimum as {0} and the maximum as {1}; a
                            // template that used a higher index would make String.Format throw
                            // FormatException.
                            errMessage = String.Format(instruction, valueMinString, valueMaxString);
                        }
                        else
                            if (ValidationStatus.kInvalidEntry == errStatus)
                            {
                                errMessage = rrxResMgr.getString("TaskDialog_Validate_Invalid");
                            }
                            else
                            {
                                // Statuses not tested above share the invalid-entry text with
                                // kInvalidEntry.
                                errMessage = rrxResMgr.getString("TaskDialog_Validate_Invalid");
                            }


            return errMessage;
        }

        /// <summary>
        /// Checks a double against a unit alone, with no caller bounds. Integer units give
        /// kErrorNotInteger without looking at the value, percent units need 0 to 100 inclusive,
        /// kLength and kDouble accept any value, and every other unit keeps kInvalidEntry.
        /// </summary>
        private Jalranix.RrxEnums.ValidationStatus validateValue(double value, Units format)
        {
            Jalranix.RrxEnums.ValidationStatus retStatus = Jalranix.RrxEnums.ValidationStatus.kInvalidEntry;
            if ((Jalranix.RrxEnums.Units.kInteger == format) || (Jalranix.RrxEnums.Units.kPercentInt == format))
            {
                retStatus = ValidationStatus.kErrorNotInteger;
            }
            else
                if (Jalranix.RrxEnums.Units.kPercent == format || Jalranix.RrxEnums.Units.kPercentReduction == format)
                {
                    // Both ends are closed, so compare may report kEquals at 0 or 100 and the
                    // value still passes. Example: 100.0 with kPercent gives kNoError, while 100.5
                    // keeps kInvalidEntry.
                    if (CompareStatus.kSmaller != Jalranix.RrxUtils.RrxUtilDb.compare(value, 0.0) &&
                        CompareStatus.kBigger != Jalranix.RrxUtils.RrxUtilDb.compare(value, 100.0))
                    {
                        retStatus = ValidationStatus.kNoError;
                    }
                }
                else
                    if (Jalranix.RrxEnums.Units.kLength == format ||
                        Jalranix.RrxEnums.Units.kDouble == format ||
                        Jalranix.RrxEnums.Units.kLength == format ||
                        Jalranix.RrxEnums.Units.kLength == format ||
                        Jalranix.RrxEnums.Units.kLength == format
                        )
                    {
                        retStatus = ValidationStatus.kNoError;
                    }
            return retStatus;

        }

        /// <summary>
        /// Int counterpart: kInteger and kLength accept any value, the three percent units need 0
        /// to 100 inclusive, and other units give kInvalidEntry. Example: 150 with kPercentInt
        /// keeps kInvalidEntry.
        /// </summary>
        private Jalranix.RrxEnums.ValidationStatus validateValue(int value, Units format)
        {
            Jalranix.RrxEnums.ValidationStatus retStatus = Jalranix.RrxEnums.ValidationStatus.kInvalidEntry;
            if ((Jalranix.RrxEnums.Units.kInteger == format) ||
                (Jalranix.RrxEnums.Units.kLength == format) ||
                (Jalranix.RrxEnums.Units.kLength == format) ||
                (Jalranix.RrxEnums.Units.kLength == format) ||
                (Jalranix.RrxEnums.Units.kLength == format)
                )
            {
                retStatus = ValidationStatus.kNoError;
            }
            else
                if (Jalranix.RrxEnums.Units.kPercent == format || Jalranix.RrxEnums.Units.kPercentInt == format || Jalranix.RrxEnums.Units.kPercentReduction == format)
                {
                    if (CompareStatus.kSmaller != Jalranix.RrxUtils.RrxUtilDb.compare(value, 0) &&
                        CompareStatus.kBigger != Jalranix.RrxUtils.RrxUtilDb.compare(value, 100))
                    {
                        retStatus = ValidationStatus.kNoError;
                    }
                }
            return retStatus;

        }
        /// <summary>
        /// show error information for input value
        /// </summary>
        private void showTaskDialog(Jalranix.RrxEnums.ValidationStatus errStatus,
            string errorTitle,
            string errMessage,
            Units unit, ValidationRangeType rangeType, object minValue, object maxValue)
        {
            // Unlike the public validators, this shows the dialog without checking ShowErrors.
            string instruction = getErrorMessage(errStatus, unit, rangeType, minValue, maxValue);

            RrxUi.RrxUiManager.instance().showTaskDialog_InstructionContent(
                RrxUi.RrxUiManager.instance().getCurrentDialog(),
                errorTitle,
                errMessage,
                instruction,
                Jalranix.RrxEnums.TaskDialogButtons.kOk
                );
        }

        #region IDisposable 成员

        /// <summary>
        /// releaseResources runs only when called with true from Dispose(); a call with false does
        /// nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.releaseResources();
            }
        }

        /// <summary>
        /// GC.SuppressFinalize keeps the runtime from finalizing an object whose clean-up has
        /// already run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        private void releaseResources()
        {
        }


    }

    #endregion
}
