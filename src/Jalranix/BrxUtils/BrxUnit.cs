/*
 * Converts numbers between internal values and text in the document's display units for the Units
 * kinds. toString scales by the current context's length, area or volume factor, or by 100 for
 * percentages, and formats with the accuracy in the document's FormatOptions. fromString and
 * fromDouble do the reverse, dividing by the same factors. formatDoubleForUI and _toString turn an
 * accuracy step into a .NET format string with the matching number of decimals. Each call reads
 * the document and scales from BrxContext.currentContext(), so a context must be current.
 */
#region namespaces
using System;
using System.Resources;
using Microsoft.Win32;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxEnums;
using Units = Jalranix.BrxEnums.Units;
#endregion

namespace Jalranix.BrxUtils
{
    public class BrxUnit : BrxUnitBase
    {
        public BrxUnit()
        {
            using (BrxTolerance tolerance = new BrxTolerance(1E-12))
            {
            }
        }

        override public ResultStatus toString(Units unitType, double value, ref string str)
        {
            Autodesk.Revit.DB.Units units = BrxContext.currentContext().document().GetUnits();
            if (Units.kGeneric != unitType && Units.kGeneric != unitType)
            {
                if (Units.kInteger == unitType)
                {
                    // Integers are cast first, truncating toward zero (2.9 becomes 2), then
                    // formatted with the length accuracy.
                    str = formatDoubleForUI((int)value, BrxContext.currentContext().document().GetUnits().GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).Accuracy);
                }
                else if (Units.kLength == unitType)
                {
                    // Length is scaled to display units before formatting; with a scale of 2.0, an
                    // internal 1.3 becomes 2.6.
                    value = BrxContext.currentContext().units().getScaleLength() * value;
                    str = formatDoubleForUI(value, BrxContext.currentContext().document().GetUnits().GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).Accuracy);
                }
                else if (Units.kPercent == unitType)
                {
                    // Fractions are shown as percentages, so 0.25 becomes 25, formatted with the
                    // area accuracy.
                    str = formatDoubleForUI(value * 100.0, BrxContext.currentContext().document().GetUnits().GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Area).Accuracy);
                }
                else if (Units.kInteger == unitType)
                {
                    Int32 intValue = (Int32)value;
                    str = intValue.ToString("0.");
                }
                else if (Units.kDouble == unitType)
                {
                    double doubleValue = value;
                    // Plain doubles always get three decimals regardless of document settings, so
                    // 2.5 gives "2.500".
                    str = doubleValue.ToString("0.000");
                }
                else if (Units.kLength == unitType)
                {
                    double doubleValue = BrxContext.currentContext().units().getScaleLength() * value;
                    str = doubleValue.ToString("0.000");
                }
                else if (Units.kLength == unitType)
                {
                    double round = units.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).Accuracy;
                    value = BrxContext.currentContext().units().getScaleLength() * value;
                    str = _toString(value, Units.kLength, round);
                }
                else if (Units.kArea == unitType)
                {
                    // Area and volume use their own scale factor and accuracy and go through
                    // _toString, which builds its format the same way formatDoubleForUI does.
                    double round = units.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Area).Accuracy;
                    value = BrxContext.currentContext().units().getScaleArea() * value;
                    str = _toString(value, Units.kArea, round);
                }
                else if (Units.kVolume == unitType)
                {
                    double round = units.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Volume).Accuracy;
                    value = BrxContext.currentContext().units().getScaleVolume() * value;
                    str = _toString(value, Units.kVolume, round);
                }
                else if (Units.kString == unitType)
                {
                    // Formatted by the Revit API as a plain number using the document's number
                    // format options.
                    str = Autodesk.Revit.DB.UnitFormatUtils.Format(units, Autodesk.Revit.DB.UnitType.UT_Number, value, false, false);
                }

            }
            // Unit kinds with no branch, kGeneric among them, leave str unchanged and still return
            // kOk.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A text in user units (as toString writes it, with its unit symbol after the number) to
        /// internal units: the number it starts with, scaled back through fromDouble;
        /// kConversionFailed when it starts with no number.
        /// </summary>
        override public ResultStatus fromString(Units unitType, string str, ref double newVal)
        {
            if (str == null)
                return ResultStatus.kNullReference;
            // Only the leading number is read, so a unit symbol after it is ignored. A comma is
            // accepted as the decimal separator and the text is parsed with the invariant culture.
            // Example: " 12,5 m" trims to "12,5 m", matches "12,5" and parses as 12.5.
            System.Text.RegularExpressions.Match number = System.Text.RegularExpressions.Regex.Match(str.Trim(), @"^[-+]?[0-9]*[.,]?[0-9]+([eE][-+]?[0-9]+)?");
            double value;
            if (!number.Success || !double.TryParse(number.Value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                return ResultStatus.kConversionFailed;
            return fromDouble(unitType, value, ref newVal);
        }

        override public ResultStatus fromDouble(Units unitType, double val, ref double newVal)
        {
            // Divides by the factors toString multiplies by, so a formatted value read back
            // returns to internal units up to rounding. Example: kPercent 25 gives 0.25; kInteger,
            // kDouble and the other kinds pass through unchanged.
            if (Units.kLength == unitType || Units.kLength == unitType)
            {
                val = val / BrxContext.currentContext().units().getScaleLength();
            }
            else if (Units.kArea == unitType)
            {
                val = val / BrxContext.currentContext().units().getScaleArea();
            }
            else if (Units.kVolume == unitType)
            {
                val = val / BrxContext.currentContext().units().getScaleVolume();
            }
            else if (Units.kPercent == unitType)
            {
                val = val / 100.0;
            }

            newVal = val;
            return ResultStatus.kOk;

        }

        /// <summary>
        /// Kinds without a branch here, such as kInteger, kDouble and kPercent, map to UT_Custom.
        /// </summary>
        public Autodesk.Revit.DB.UnitType BrxUnit2UnitType(Units unit)
        {
            if (unit == Units.kLength)
            {
                return Autodesk.Revit.DB.UnitType.UT_Length;
            }
            else if (unit == Units.kArea)
            {
                return Autodesk.Revit.DB.UnitType.UT_Area;
            }
            else if (unit == Units.kVolume)
            {
                return Autodesk.Revit.DB.UnitType.UT_Volume;
            }
            else if (unit == Units.kString)
            {
                return Autodesk.Revit.DB.UnitType.UT_Number;
            }
            else if (unit == Units.kAngle)
            {
                return Autodesk.Revit.DB.UnitType.UT_Angle;
            }
            else
            {
                return Autodesk.Revit.DB.UnitType.UT_Custom;
            }
        }

        override public string formatDoubleForUI(double value, double rounding)
        {
            string format = "0";
            using (BrxTolerance tolerance = new BrxTolerance(1E-12))
            {
                // A zero step means no rounding step: the value is printed with format "0", a
                // whole number.
                if (Jalranix.BrxUtils.BrxUtilDb.compare(rounding, 0.0) == CompareStatus.kEquals)
                {
                    double tmpValue = value;
                    return tmpValue.ToString(format);
                }

                value = BrxUtil.RoundNumber(value, rounding, false);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
                {
                    format = format + ".";
                }

                // One decimal is added per multiplication by ten until the step reaches 1.
                // Example: step 0.01 goes 0.01, 0.1, 1.0, giving "0.00". A step of 1 or more keeps
                // "0" with no decimal point.
                if (Jalranix.BrxUtils.BrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
                {
                    do
                    {
                        format = format + "0";
                        rounding = rounding * 10.0;
                    }
                    while (Jalranix.BrxUtils.BrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller);
                }
                return value.ToString(format);
            }
        }

        override public string getUnitSymbol(Units unitType)
        {
            Autodesk.Revit.DB.FormatOptions fo;
            Autodesk.Revit.DB.UnitType type;
            type = this.BrxUnit2UnitType(unitType);

            fo = BrxContext.currentContext().document().GetUnits().GetFormatOptions(type);
            if (fo == null)
            {
                return "";
            }

            // Returns Revit's label for the symbol set on that unit kind, or an empty string when
            // the document has no format options for it.
            return LabelUtils.GetLabelFor(fo.UnitSymbol);
        }

        protected String _toString(double val, Units typ, double rounding)
        {

            String format = "0";
            String name = ".";

            using (BrxTolerance tolerance = new BrxTolerance(1E-12))
            {
                if (BrxUtilDb.compare(rounding, 0.0) == CompareStatus.kEquals)
                {
                    return val.ToString(format);
                }
                val = BrxUtil.RoundNumber(val, rounding, false);
                if (BrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
                {
                    format = format + name;
                }

                // Uses a while loop where formatDoubleForUI uses a do-while, but both give the
                // same format; a step of 1 or more gets no decimals.
                while (Jalranix.BrxUtils.BrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
                {
                    format = format + "0";
                    rounding = rounding * 10;
                }

                return val.ToString(format);
            }
        }
    }
}
