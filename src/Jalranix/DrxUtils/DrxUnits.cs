using Autodesk.Revit.DB;
using System;

namespace Jalranix.DrxUtils
{
  public class DrxUnits : IDisposable
  {
    // scale of length in session of current document
    private double mScaleLength;
    // scale of area in session of current document
    private double mScaleArea;
    // scale of volume in session of current document
    private double mScaleVolume;
    // set init flag of each scale above of current document
    private readonly DrxBitFlag mScaleInit = new DrxBitFlag(4);

    private void _dispose()
    {
    }

    #region IDisposable

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          _dispose();
        }
        finally
        {
          mScaleInit.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable

    public void reset()
    {
      mScaleLength = 1.0;
      mScaleArea = 1.0;
      mScaleVolume = 1.0;
      mScaleInit.setAllFlags(false);
    }

    /// <summary>
    /// Gets the scale object for converting length
    /// </summary>
    /// <returns>Scale for length in current document.</returns>
    public double getScaleLength()
    {
      // Each scale is read from the document once and then cached. The flag is set before the
      // reads, so if there is no document or no settings the default of 1.0 stays until reset is
      // called.
      const uint kScaleUnitLength = 0;

      if (!mScaleInit.isModified(kScaleUnitLength))
      {
        mScaleInit.setModified(kScaleUnitLength, true);

        if (DrxContext.currentContext().document() == null)
          return mScaleLength;

        Autodesk.Revit.DB.Units unitsSetting = DrxContext.currentContext().document().GetUnits();
        if (unitsSetting == null)
          return mScaleLength;

        FormatOptions formatOption = unitsSetting.GetFormatOptions(UnitType.UT_Length);
        if (formatOption == null)
          return mScaleLength;

        DisplayUnitType dutLenght = formatOption.DisplayUnits;
        // Values are the display amount per internal foot, for example 304.8 millimetres per foot.
        // Feet and any unit not listed keep the scale at 1.0.
        switch (dutLenght)
        {
          // foot
          case DisplayUnitType.DUT_DECIMAL_FEET:
          case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
            break;
          // inch
          case DisplayUnitType.DUT_DECIMAL_INCHES:
          case DisplayUnitType.DUT_FRACTIONAL_INCHES:
            mScaleLength = 12.0;
            break;
          // meter
          case DisplayUnitType.DUT_METERS:
          case DisplayUnitType.DUT_METERS_CENTIMETERS:
            mScaleLength = 0.3048;
            break;
          // centimeter
          case DisplayUnitType.DUT_CENTIMETERS:
            mScaleLength = 30.48;
            break;
          // millimeter
          case DisplayUnitType.DUT_MILLIMETERS:
            mScaleLength = 304.8;
            break;
        }
      }

      return mScaleLength;
    }

    #region member functions
    /// <summary>
    /// Transform a value in meter to a value in feet.
    /// </summary>
    /// <param name="val">A reference to the value in meters to be transform.</param>
    /// <returns>Transformed value in feet.</returns>
    public double convertMeterToFeetLength(double val)
    {
      // 1 foot is 0.3048 m, so 3.048 m gives 10 ft.
      return val / 0.3048;
    }

    /// <summary>
    /// Transform a value in meter to a value in feet.
    /// </summary>
    /// <param name="val">A reference to the value in meters to be transform.</param>
    /// <returns>Transformed value in feet.</returns>
    public double convertMeterToFeetArea(double val)
    {
      // 0.09290304 is 0.3048 squared, the square metres in one square foot.
      return val / 0.09290304;
    }

    /// <summary>
    /// Transform a value in meter to a value in feet.
    /// </summary>
    /// <param name="val">A reference to the value in meters to be transform.</param>
    /// <returns>Transformed value in feet.</returns>
    public double convertMeterToFeetVolume(double val)
    {
      // 0.028316846592 is 0.3048 cubed, the cubic metres in one cubic foot.
      return val / 0.028316846592;
    }

    /// <summary>
    /// Transform a value in feet to a value in meter.
    /// </summary>
    /// <param name="val">A reference to the value in feet to be transform.</param>
    /// <returns>Transformed value in meter.</returns>
    public double convertFeetToMeterLength(double val)
    {
      return val * 0.3048;
    }

    /// <summary>
    /// Transform a value in feet to a value in meter.
    /// </summary>
    /// <param name="val">A reference to the value in feet to be transform.</param>
    /// <returns>Transformed value in meter.</returns>
    public double convertFeetToMeterArea(double val)
    {
      return val * 0.09290304;
    }

    /// <summary>
    /// Transform a value in feet to a value in meter.
    /// </summary>
    /// <param name="val">A reference to the value in feet to be transform.</param>
    /// <returns>Transformed value in meter.</returns>
    public double convertFeetToMeterVolume(double val)
    {
      return val * 0.028316846592;
    }

    /// <summary>
    /// Gets the scale object for converting area
    /// </summary>
    /// <returns>Scale for area in current document.</returns>
    public double getScaleArea()
    {
      // Area uses flag index 1 and volume uses index 3, so the three scales are cached separately.
      const uint kScaleUnitArea = 1;

      if (!mScaleInit.isModified(kScaleUnitArea))
      {
        mScaleInit.setModified(kScaleUnitArea, true);

        if (DrxContext.currentContext().document() == null)
          return mScaleArea;

        Autodesk.Revit.DB.Units unitsSetting = DrxContext.currentContext().document().GetUnits();
        if (unitsSetting == null)
          return mScaleArea;

        FormatOptions formatOption = unitsSetting.GetFormatOptions(UnitType.UT_Area);
        if (formatOption == null)
          return mScaleArea;

        DisplayUnitType dutLenght = formatOption.DisplayUnits;
        if (dutLenght == DisplayUnitType.DUT_SQUARE_INCHES)
        {
          // Each factor is the amount of the display unit in one square foot, for example 144
          // square inches, or 929.0304 square centimetres (30.48 squared).
          mScaleArea = 12.0 * 12.0;
        }
        else if (dutLenght == DisplayUnitType.DUT_SQUARE_METERS)
        {
          mScaleArea = 0.09290304;
        }
        else if (dutLenght == DisplayUnitType.DUT_SQUARE_CENTIMETERS)
        {
          mScaleArea = 929.0304000000001;
        }
        else if (dutLenght == DisplayUnitType.DUT_SQUARE_MILLIMETERS)
        {
          mScaleArea = 92903.04000000001;
        }
        else if (dutLenght == DisplayUnitType.DUT_ACRES)
        {
          mScaleArea = 2.29568411e-05;
        }
        else if (dutLenght == DisplayUnitType.DUT_HECTARES)
        {
          mScaleArea = 9.290304e-06;
        }
      }

      return mScaleArea;
    }

    /// <summary>
    /// Gets the scale object for converting volume
    /// </summary>
    /// <returns>Scale for volume in current document.</returns>
    public double getScaleVolume()
    {
      const uint kScaleUnitVolume = 3;

      if (!mScaleInit.isModified(kScaleUnitVolume))
      {
        mScaleInit.setModified(kScaleUnitVolume, true);

        if (DrxContext.currentContext().document() == null)
          return mScaleVolume;

        Autodesk.Revit.DB.Units unitsSetting = DrxContext.currentContext().document().GetUnits();
        if (unitsSetting == null)
          return mScaleVolume;

        FormatOptions formatOption = unitsSetting.GetFormatOptions(UnitType.UT_Volume);
        if (formatOption == null)
          return mScaleVolume;

        DisplayUnitType dutLenght = formatOption.DisplayUnits;
        if (dutLenght == DisplayUnitType.DUT_CUBIC_INCHES)
        {
          // Each factor is the amount of the display unit in one cubic foot, for example 1728
          // cubic inches, or about 28.3 litres.
          mScaleVolume = 12.0 * 12.0 * 12.0;
        }
        else if (dutLenght == DisplayUnitType.DUT_CUBIC_METERS)
        {
          mScaleVolume = 0.028316846592;
        }
        else if (dutLenght == DisplayUnitType.DUT_CUBIC_CENTIMETERS)
        {
          mScaleVolume = 28316.846592;
        }
        else if (dutLenght == DisplayUnitType.DUT_CUBIC_MILLIMETERS)
        {
          mScaleVolume = 2.8316846592e+07;
        }
        else if (dutLenght == DisplayUnitType.DUT_LITERS)
        {
          mScaleVolume = 0.028316846592 * 1000.0;
        }
        else if (dutLenght == DisplayUnitType.DUT_GALLONS_US)
        {
          mScaleVolume = 7.48051948;
        }
      }

      return mScaleVolume;
    }
    #endregion member functions
  }
}
