/*
 * Defines unit conversion and formatting hooks for derived classes to override; in this base, each
 * conversion returns ResultStatus.kNotImplementable and leaves its ref output unchanged, and both
 * string methods return an empty string.
 */
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    public class DrxUnitBase
    {
        public DrxUnitBase()
        {
            using DrxTolerance t = new(1e-12);
        }

        public virtual ResultStatus toString(
            Units unitType, double value, ref string str)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual ResultStatus fromString(
            Units unitType, string str, ref double newVal)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual ResultStatus fromDouble(
            Units unitType, double val, ref double newVal)
        {
            return ResultStatus.kNotImplementable;            
        }

        public virtual string formatDoubleForUI(
            double value, double rounding)
        {
            return "";
        }

        public virtual string getUnitSymbol(Units unitType)
        {
            return "";
        }
    }
}
