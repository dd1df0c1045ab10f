using System;
using System.Globalization;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// The standard unit of each type is the one whose Multiply is 1.0: feet, square feet, cubic
    /// feet.
    /// </summary>
    public partial class RrxUnitConverter
    {
        /// <summary>
        /// Reads the number in str as a value in unit and writes it to val in the standard unit.
        /// </summary>
        public unsafe ResultStatus parseStringToStandard(string str, double* val, string unit, Units unitType)
        {
            RrxUnitData lpUnit = getUnit(unit);
            if (null == lpUnit)
            {
                return ResultStatus.kInvalidInput;
            }
            if (lpUnit.Type != unitType)
            {
                return ResultStatus.kConvertWrongUnitType;
            }
            double value;
            if (null == str || !double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return ResultStatus.kNotNumeric;
            }
            *val = value * lpUnit.Multiply;
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes val, given in the standard unit, to result in toUnit.
        /// </summary>
        public unsafe ResultStatus convertFromStandard(double val, string toUnit, double* result)
        {
            RrxUnitData lpUnit = getUnit(toUnit);
            if (null == lpUnit)
            {
                return ResultStatus.kInvalidInput;
            }
            *result = val / lpUnit.Multiply;
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }
    }
}
