/*
 * Defines the conversions between strings, doubles and units. Every base method returns
 * kNotImplementable or an empty string and leaves its ref argument unchanged, so subclasses must
 * override the ones they support.
 */
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    // base class of classes that convert between string and double for different Units
    public class RrxUnitBase
    {
        public RrxUnitBase()
        {
            // The tolerance object is created and disposed straight away, with nothing run inside
            // the block.
            using (RrxTolerance tol = new RrxTolerance(1e-12))
            {
            }
        }
        public virtual ResultStatus toString(Units unitType, double value, ref string str)
        {
            return ResultStatus.kNotImplementable;
        }
        public virtual ResultStatus fromString(Units unitType, string str, ref double newVal)
        {
            return ResultStatus.kNotImplementable;
        }
        public virtual ResultStatus fromDouble(Units unitType, double val, ref double newVal)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual string formatDoubleForUI(double value, double rounding)
        { return ""; }

        public virtual string getUnitSymbol(Units unitType)
        { return ""; }
    }
}
