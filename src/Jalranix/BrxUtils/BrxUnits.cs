/*
 * Turns the document's display unit settings into scale factors from feet for length, area and
 * volume, and offers fixed conversions between metres and feet. Each getter reads the document
 * through BrxContext.currentContext(). It maps the display unit type to a factor, stores it in its
 * own field and marks one bit of mScaleInit so later calls return the stored value. The reset
 * method is what makes the getters read the document again. The metre and feet conversions use
 * fixed constants and never touch the cached state.
 */
using System;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Converts the model's internal values, which are in feet, into the document's display units.
    /// Each scale is worked out once and cached through a bit flag until reset.
    /// </summary>
    public class BrxUnits : IDisposable
    {
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // The finally block disposes the bit flag even if releaseResources throws.
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    ((IDisposable)this.mScaleInit).Dispose();
                }
            }
        }

        private void releaseResources()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Display units per foot, valid once bit 0 of mScaleInit is set. With millimetres it is
        /// 304.8, so 2 ft shows as 609.6 mm.
        /// </summary>
        private double mScaleLength;

        /// <summary>
        /// Display units per square foot, cached under bit 1.
        /// </summary>
        private double mScaleArea;

        /// <summary>
        /// Display units per cubic foot, cached under bit 3.
        /// </summary>
        private double mScaleVolume;

        /// <summary>
        /// Holds one bit per cached scale: bit 0 for length, bit 1 for area and bit 3 for volume.
        /// </summary>
        private readonly BrxBitFlag mScaleInit = new BrxBitFlag(4);

        /// <summary>
        /// Reset clears the cache so the next get rereads the document's units. The scales start at
        /// 1.0, which means feet.
        /// </summary>
        public void reset()
        {
            this.mScaleLength = 1.0;
            this.mScaleArea = 1.0;
            this.mScaleVolume = 1.0;
            // The flags are cleared after the scales are set, so the next getter call starts from
            // 1.0 and overwrites it only for a unit it recognises.
            this.mScaleInit.setAllFlags(false);
        }

        public double getScaleLength()
        {
            if (!this.mScaleInit.isModified(0U))
            {
                // The flag is set before the document is read, so when no document or format is
                // available, 1.0 stays cached until reset.
                this.mScaleInit.setModified(0U, true);
                if (BrxContext.currentContext().document() == null)
                {
                    return this.mScaleLength;
                }

                if (BrxContext.currentContext().document().GetUnits() == null)
                {
                    return this.mScaleLength;
                }

                DisplayUnitType displayUnits;
                FormatOptions formatOptions;
                // The assignment inside the condition keeps the format options for the switch
                // below.
                if ((formatOptions = BrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Length)) == null)
                {
                    return this.mScaleLength;
                }

                displayUnits = formatOptions.DisplayUnits;
                switch (displayUnits)
                {
                    case DisplayUnitType.DUT_DECIMAL_FEET:
                    // Feet in any form, and any unit not listed, keep a scale of 1.0.
                    case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                        break;
                    // There are 12 inches per foot, so 2.5 ft shows as 30 in.
                    case DisplayUnitType.DUT_DECIMAL_INCHES:
                    case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                        {
                            this.mScaleLength = 12.0;
                            break;
                        }
                    case DisplayUnitType.DUT_METERS:
                    case DisplayUnitType.DUT_METERS_CENTIMETERS:
                        {
                            // 1 ft = 0.3048 m, so 10 ft shows as 3.048 m.
                            this.mScaleLength = 0.3048;
                            break;
                        }

                    default:
                        {
                            // Only centimetres and millimetres match here. Any other unit leaves
                            // the current value in place.
                            if (displayUnits != DisplayUnitType.DUT_CENTIMETERS)
                            {
                                if (displayUnits == DisplayUnitType.DUT_MILLIMETERS)
                                {
                                    this.mScaleLength = 304.8;
                                }
                            }
                            else
                            {
                                // 1 ft = 30.48 cm, so 2 ft shows as 60.96 cm.
                                this.mScaleLength = 30.48;
                            }

                            break;
                        }
                }
            }

            // After the first call only this return runs, so a change to the document's units is
            // seen only after reset.
            return this.mScaleLength;
        }

        /// <summary>
        /// Input is in metres. For example, 3.048 / 0.3048 gives 10 ft. Area and volume use the
        /// squared factor (0.3048² = 0.09290304) and the cubed factor (0.028316846592).
        /// </summary>
        public double convertMeterToFeetLength(double val)
        {
            return val / 0.3048;
        }

        /// <summary>
        /// For example, 9.290304 m² / 0.09290304 gives 100 ft².
        /// </summary>
        public double convertMeterToFeetArea(double val)
        {
            return val / 0.09290304;
        }

        public double convertMeterToFeetVolume(double val)
        {
            return val / 0.028316846592;
        }

        /// <summary>
        /// For example, 10 ft * 0.3048 gives 3.048 m.
        /// </summary>
        public double convertFeetToMeterLength(double val)
        {
            return val * 0.3048;
        }

        public double convertFeetToMeterArea(double val)
        {
            // For example, 100 ft² * 0.09290304 gives 9.290304 m².
            return val * 0.09290304;
        }

        public double convertFeetToMeterVolume(double val)
        {
            // For example, 10 ft³ * 0.028316846592 gives 0.28316846592 m³.
            return val * 0.028316846592;
        }

        public double getScaleArea()
        {
            if (!this.mScaleInit.isModified(1U))
            {
                this.mScaleInit.setModified(1U, true);
                if (BrxContext.currentContext().document() == null)
                {
                    return this.mScaleArea;
                }

                if (BrxContext.currentContext().document().GetUnits() == null)
                {
                    return this.mScaleArea;
                }

                DisplayUnitType displayUnits;
                FormatOptions formatOptions;
                if ((formatOptions = BrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Area)) == null)
                {
                    return this.mScaleArea;
                }

                displayUnits = formatOptions.DisplayUnits;
                // Square feet and any unit not tested below leave the current scale unchanged.
                if (displayUnits != DisplayUnitType.DUT_SQUARE_FEET)
                {
                    if (displayUnits == DisplayUnitType.DUT_SQUARE_INCHES)
                    {
                        // 12² = 144 square inches per square foot.
                        this.mScaleArea = 144.0;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_SQUARE_METERS)
                    {
                        // 1 ft² = 0.09290304 m². Square centimetres and square millimetres
                        // multiply this by 10⁴ and 10⁶.
                        this.mScaleArea = 0.09290304;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_SQUARE_CENTIMETERS)
                    {
                        // This is 30.48² = 929.0304. The trailing digits come from floating point.
                        this.mScaleArea = 929.0304000000001;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_SQUARE_MILLIMETERS)
                    {
                        // This is 304.8² = 92903.04 square millimetres per square foot.
                        this.mScaleArea = 92903.04000000001;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_ACRES)
                    {
                        // An acre is 43560 ft², so 1 ft² is 1/43560 ≈ 2.29568411E-05 acres.
                        this.mScaleArea = 2.29568411E-05;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_HECTARES)
                    {
                        // A hectare is 10000 m², so 0.09290304 / 10000 gives 9.290304E-06.
                        this.mScaleArea = 9.290304E-06;
                    }
                }
            }

            return this.mScaleArea;
        }

        public double getScaleVolume()
        {
            // Volume uses flag bit 3, not 2. Bits 0 and 1 are used by length and area.
            if (!this.mScaleInit.isModified(3U))
            {

                this.mScaleInit.setModified(3U, true);
                if (BrxContext.currentContext().document() == null)
                {
                    return this.mScaleVolume;
                }

                if (BrxContext.currentContext().document().GetUnits() == null)
                {
                    return this.mScaleVolume;
                }

                DisplayUnitType displayUnits;
                FormatOptions formatOptions;
                if ((formatOptions = BrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Volume)) == null)
                {
                    return this.mScaleVolume;
                }

                displayUnits = formatOptions.DisplayUnits;
                // Cubic feet and any unit not tested below leave the current scale unchanged.
                if (displayUnits != DisplayUnitType.DUT_CUBIC_FEET)
                {
                    if (displayUnits == DisplayUnitType.DUT_CUBIC_INCHES)
                    {
                        // 12³ = 1728 cubic inches per cubic foot.
                        this.mScaleVolume = 1728.0;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_CUBIC_YARDS)
                    {
                        // 1 ft³ is 1/27 of a cubic yard.
                        this.mScaleVolume = 0.037037037037037;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_CUBIC_METERS)
                    {
                        // This is 0.3048³, the same factor that convertFeetToMeterVolume uses.
                        this.mScaleVolume = 0.028316846592;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_CUBIC_CENTIMETERS)
                    {
                        // This is 30.48³ = 28316.846592 cubic centimetres per cubic foot.
                        this.mScaleVolume = 28316.846592;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_CUBIC_MILLIMETERS)
                    {
                        // This is 304.8³ = 28316846.592 cubic millimetres per cubic foot.
                        this.mScaleVolume = 28316846.592;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_LITERS)
                    {
                        // 1 ft³ = 0.028316846592 m³, which is 28.316846592 litres.
                        this.mScaleVolume = 28.316846592;
                    }
                    else if (displayUnits == DisplayUnitType.DUT_GALLONS_US)
                    {
                        // A US gallon is 231 in³, so 1728 / 231 ≈ 7.48051948 gallons per cubic
                        // foot.
                        this.mScaleVolume = 7.48051948;
                    }
                }
            }

            return this.mScaleVolume;
        }
    }
}
