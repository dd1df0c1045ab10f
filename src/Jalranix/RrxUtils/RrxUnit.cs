using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Units = Jalranix.RrxEnums.Units;

namespace Jalranix.RrxUtils
{
  //-----------------------------------------------------------------------
  // Converter between internal length, area and volume values and
  // display strings, using the unit settings of the current document.
  //
  public class RrxUnit : RrxUnitBase
  {
    //-- Constructors
    public RrxUnit()
    {
      // The tolerance object is created and disposed at once, so it has no lasting effect.
      using ( var eps = new RrxTolerance(1.0e-12) )
      {
      } 
    }

    // METHOD: toString
    // convert a value in internal units to a display string for the specified unit type
    public override ResultStatus toString(Units unitType, double value, ref string str)
    {
      Units typ = unitType;
      // Every call reads the unit settings of the current document, so a document has to be open.
      Autodesk.Revit.DB.Units db = RrxContext.currentContext().document().GetUnits();
      // AutoLength, Null and any type not listed below leave str unchanged, yet still return Ok.
      if (Units.kGeneric != typ && Units.kInvalid != typ)
      {
        if (Units.kString == typ)
        {
          // cast to integer, truncates
          int hndl = (int)value;
          // _toString convert a double to a localized string
          str = formatDoubleForUI(hndl, db.GetFormatOptions( UnitType.UT_Length ).Accuracy);
        }
        else if (Units.kDouble == typ)
        {
          value = RrxContext.currentContext().units().getScaleLength()*value;
          // _toString convert a double to a localized string
          str = formatDoubleForUI(value, db.GetFormatOptions( UnitType.UT_Length ).Accuracy);
        }
        else if (Units.kInteger == typ)
        {
          int nValue = (int)value;
          // The value is truncated first, so this format only prints digits.
          str = nValue.ToString("0.");
        }
        else if (Units.kPercent == typ)
        {
          // _toString convert a double to a localized string
          str = formatDoubleForUI(value*100.0, db.GetFormatOptions( UnitType.UT_Area ).Accuracy);
        }
        else if (Units.kPercentReduction == typ)
        {
          double dValue = value;
          // Fixed three decimals with no unit rounding and no scaling.
          str = dValue.ToString("0.000");
        }
        else if (Units.kFixedReduction == typ)
        {
          // internal to user units conversion
          double dValue = RrxContext.currentContext().units().getScaleLength()*value;
          str = dValue.ToString("0.000");
        }
        else if (Units.kLength == typ)
        {
          double round = db.GetFormatOptions( UnitType.UT_Length ).Accuracy;
          value = RrxContext.currentContext().units().getScaleLength()*value;
          // _toString convert a double to a localized string
          str = _toString(value, Units.kLength, round);
        }
        else if (Units.kArea == typ)
        {
          double round = db.GetFormatOptions( UnitType.UT_Area ).Accuracy;
          value = RrxContext.currentContext().units().getScaleArea()*value;
          // _toString convert a double to a localized string
          str = _toString(value, Units.kArea, round);
        }
        else if (Units.kVolume == typ)
        {
          double round = db.GetFormatOptions( UnitType.UT_Volume ).Accuracy;
          value = RrxContext.currentContext().units().getScaleVolume()*value;
          // _toString convert a double to a localized string
          str = _toString(value, Units.kVolume, round);
        }
      }
      return ResultStatus.kOk;
    }

    // METHOD: fromDouble
    // convert from internal units (assumed to be floating point) to user units
    public override ResultStatus fromDouble(Units unitType, double val, ref double newVal)
    {
      // internal to user units conversion
      if (Units.kLength == unitType || Units.kFixedReduction == unitType)
      {
        // Divides by the scale that toString multiplies by, so a length round-trips. Length and
        // RealLengthUser share this branch.
        newVal = (val/RrxContext.currentContext().units().getScaleLength());
      }
      else if (Units.kArea == unitType)
      {
        newVal = (val/RrxContext.currentContext().units().getScaleArea());
      }
      else if (Units.kVolume == unitType)
      {
        newVal = (val/RrxContext.currentContext().units().getScaleVolume());
      }
      else if (Units.kPercent == unitType)
      {
        // Inverse of the *100 that toString uses for Percent.
        newVal = (val/100.0);
      }
      else
      {
          newVal = val;
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// A text in user units (as toString writes it, with its unit symbol after the number) to
    /// internal units: the number it starts with, scaled back through fromDouble; kConversionFailed
    /// when it starts with no number.
    /// </summary>
    public override ResultStatus fromString(Units unitType, string str, ref double newVal)
    {
      if (str == null)
        return ResultStatus.kNullReference;
      System.Text.RegularExpressions.Match number = System.Text.RegularExpressions.Regex.Match(str.Trim(), @"^[-+]?[0-9]*[.,]?[0-9]+([eE][-+]?[0-9]+)?");
      double value;
      if (!number.Success || !double.TryParse(number.Value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
        return ResultStatus.kConversionFailed;
      return fromDouble(unitType, value, ref newVal);
    }

    public UnitType RrxUnit2UnitType(Units unit)
    {
      if (unit == Units.kLength)
        return UnitType.UT_Length;
      else if (unit == Units.kArea)
        return UnitType.UT_Area;
      else if (unit == Units.kVolume)
        return UnitType.UT_Volume;
      // Any other unit falls back to UT_Custom, and getUnitSymbol then looks up that format.
      return UnitType.UT_Custom;  // unused enumerator
    }

    // convert a double to a localized string, rounding is how many decimal places to display
    // eg round = 0.01 results in "2.36"  "2.00"
    // round = 1                          "2"
    // round = 0.5                        "2.0"   "2.5"
    public override string formatDoubleForUI(double value, double rounding)
    {
        string res;
        using (var eps = new RrxTolerance(1.0e-12))
        {
            string strFormat = "0";

            // A rounding of zero means the value is printed as a whole number with no
            // pre-rounding.
            if (RrxUtilDb.compare(rounding, 0.0) == CompareStatus.kEquals)
            {
                res = value.ToString(strFormat);
            }
            else
            {
                value = RrxUtil.RoundNumber(value, rounding, false);
                // if not integer, then add a "."
                const string strPoint = ".";
                if (RrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
                {
                    // The point and the zero loop use the same test; rounding values of 1 or more
                    // give an integer format.
                    strFormat += strPoint;
                }
                // trailing zeros
                if (RrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
                {
                    // Adds one decimal place for each power of ten needed to bring rounding up to
                    // 1. Example: 0.01 gives "0.00" and 0.5 gives "0.0".
                    do
                    {
                        strFormat += "0";
                        rounding *= 10.0;
                    } while (RrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller);
                }
                double dValue = value;
                res = dValue.ToString(strFormat);
            }
        }
        return res;
    }

    // convert unit type to strings
    public override string getUnitSymbol(Units unitType)
    {
      UnitType val = RrxUnit2UnitType(unitType);
      var format = RrxContext.currentContext().document().GetUnits().GetFormatOptions(val);
      if (format == null)
      {
        return "";
      }
      else
      {
        return LabelUtils.GetLabelFor(format.UnitSymbol);
      }
    }

    //--------------------------------------------------
    // PROTECTED
    //--------------------------------------------------

    //-- conversion to localized strings
    protected string _toString(double val, Units typ, double rounding)
    {
      // Same formatting as formatDoubleForUI; typ is not used.
      string res;
      using ( var eps = new RrxTolerance(1.0e-12) )
      {
        string strFormat = "0";

        if (RrxUtilDb.compare(rounding, 0.0) == CompareStatus.kEquals)
        {
          res = val.ToString(strFormat);
        }
        else
        {
          val = RrxUtil.RoundNumber(val, rounding, false);
          // if not integer, then add a "."
          const string strPoint = ".";
          if (RrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
          {
            strFormat += strPoint;
          }
          // trailing zeros
          if (RrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller)
          {
            do
            {
              strFormat += "0";
              rounding *= 10.0;
            } while (RrxUtilDb.compare(rounding, 1.0) == CompareStatus.kSmaller);
          }
          double dValue = val;
          res = dValue.ToString(strFormat);
        }
      }
      return res;
    }
  }
}
