#region Namespaces

using System;
using Autodesk.Revit.DB;

#endregion

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Caches scale factors from the document's internal units (feet, square feet, cubic feet) to
    /// the display units. Each factor is read once and kept until reset.
    /// </summary>
    public class RrxUnits : IDisposable
    {
        private double mScaleLength;
        private double mScaleArea;
        private double mScaleVolume; 
        private readonly RrxBitFlag mScaleInit = new RrxBitFlag(32);

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                mScaleInit.Dispose();
            }
        }

        /// <summary>
        /// Sets every factor back to 1 and clears the init flags, so the next getter call reads the
        /// document units again.
        /// </summary>
        public void reset()
        {
            mScaleLength = 1.0f;
            mScaleArea = 1.0f;
            mScaleVolume = 1.0f;
            mScaleInit.setAllFlags(false);
        }

        // Return the scale factor that needs to be used to convert measured 
        // lengths stored in the project to schedule units.
        public double getScaleLength()
        {
            // Flag bit 0 marks length as resolved. It is set before the document is read, so a
            // missing document or missing format options fixes the factor at its current value
            // until reset.
            if (!mScaleInit.isModified(0u))
            {
                mScaleInit.setModified(0u, true);
                if (RrxContext.currentContext().document() == null)
                    return mScaleLength;

                FormatOptions opts =
                    RrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Length);
                if (opts == null)
                    return mScaleLength;

                DisplayUnitType type = opts.DisplayUnits;

                //Scale from internal feet to the display units.
                switch (type)
                {
                    case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    case DisplayUnitType.DUT_DECIMAL_FEET:
                        break;
                    case DisplayUnitType.DUT_METERS:
                    case DisplayUnitType.DUT_METERS_CENTIMETERS:
                        mScaleLength = 0.3048;
                        break;
                    case DisplayUnitType.DUT_CENTIMETERS:
                        mScaleLength = 30.48;
                        break;
                    case DisplayUnitType.DUT_MILLIMETERS:
                        mScaleLength = 304.8;
                        break;
                    case DisplayUnitType.DUT_DECIMAL_INCHES:
                    case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                        mScaleLength = 12.0;
                        break;
                    default:
                        break;
                }
            }
            return mScaleLength;
        }

        /// <summary>
        /// Converts the value from meters to internal units: feet.
        /// </summary>
        public double convertMeterToFeetLength(double val)
        {
            // One foot is 0.3048 m, so 1 m gives 1 / 0.3048 ≈ 3.2808 ft.
            return val / 0.3048;
        }

        /// <summary>
        /// Converts the value from meters to internal units: feet.
        /// </summary>
        public double convertMeterToFeetArea(double val)
        {
            // 0.09290304 is 0.3048 squared, the area of one square foot in square meters.
            return val / 0.09290304;
        }

        /// <summary>
        /// Converts the value from meters to internal units: feet.
        /// </summary>
        public double convertMeterToFeetVolume(double val)
        {
            // 0.028316846592 is 0.3048 cubed, the volume of one cubic foot in cubic meters.
            return val / 0.028316846592;
        }

        /// <summary>
        /// Converts the value from internal units: feet to meters.
        /// </summary>
        public double convertFeetToMeterLength(double val)
        {
            return val * 0.3048;
        }

        /// <summary>
        /// Converts the value from internal units: feet to meters.
        /// </summary>
        public double convertFeetToMeterArea(double val)
        {
            return val * 0.09290304;
        }

        /// <summary>
        /// Converts the value from internal units: feet to meters.
        /// </summary>
        public double convertFeetToMeterVolume(double val)
        {
            return val * 0.028316846592;
        }

        // Return the scale factor that needs to be used to convert measured 
        // areas stored in the project to schedule units.
        public double getScaleArea()
        {
            // Area uses flag bit 1. As with length, the flag is set before the lookup, so a failed
            // lookup is not retried.
            if (!mScaleInit.isModified(1u))
            {
                mScaleInit.setModified(1u, true);
                if (RrxContext.currentContext().document() == null)
                    return mScaleArea;

                FormatOptions opts =
                    RrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Area);
                if (opts == null)
                    return mScaleArea;

                DisplayUnitType type = opts.DisplayUnits;

                //Scale from internal square feet to the display units.
                switch (type)
                {
                    default:
                        break;
                    case DisplayUnitType.DUT_SQUARE_FEET:
                        break;
                    case DisplayUnitType.DUT_SQUARE_INCHES:
                        // 144 is 12 * 12 square inches per square foot. Centimeters and
                        // millimeters square the length factors, giving 929.0304 and 92903.04.
                        mScaleArea = 144.0;
                        break;
                    case DisplayUnitType.DUT_SQUARE_METERS:
                        mScaleArea = 0.09290304;
                        break;
                    case DisplayUnitType.DUT_SQUARE_CENTIMETERS:
                        mScaleArea = 30.48 * 30.48;
                        break;
                    case DisplayUnitType.DUT_SQUARE_MILLIMETERS:
                        mScaleArea = 304.8 * 304.8;
                        break;
                }
            }
            return mScaleArea;
        }

        // Return the scale factor that needs to be used to convert measured 
        // volume stored in the project to schedule units.
        public double getScaleVolume()
        {
            // Volume uses flag bit 3, not bit 2. Any new cached factor must pick a bit that is not
            // already in use.
            if (!mScaleInit.isModified(3u))
            {
                mScaleInit.setModified(3u, true);
                if (RrxContext.currentContext().document() == null)
                    return mScaleVolume;

                FormatOptions opts =
                    RrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Volume);
                if (opts == null)
                    return mScaleVolume;

                DisplayUnitType type = opts.DisplayUnits;

                //Scale from internal cubic feet to the display units.
                switch (type)
                {
                    default:
                        break;
                    case DisplayUnitType.DUT_CUBIC_FEET:
                        break;
                    case DisplayUnitType.DUT_CUBIC_INCHES:
                        // 1728 is 12 cubed. The cubic centimeter and cubic millimeter factors are
                        // 0.3048 cubed times 1e6 and 1e9.
                        mScaleVolume = 1728.0;
                        break;
                    case DisplayUnitType.DUT_CUBIC_METERS:
                        mScaleVolume = 0.028316846592;
                        break;
                    case DisplayUnitType.DUT_CUBIC_CENTIMETERS:
                        mScaleVolume = 28316.846592;
                        break;
                    case DisplayUnitType.DUT_CUBIC_MILLIMETERS:
                        mScaleVolume = 2.8316846592e+07;
                        break;
                }
            }
            return mScaleVolume;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}//namespace end
