using System.Windows.Forms;

using Jalranix.RrxEnums;

namespace Jalranix.RrxData.RrxProperties
{
    /// <summary>
    /// This data validation class holds an integer range (a minimum, a maximum or both),
    /// optionally interpreted through a unit conversion.
    /// </summary>
    public class RrxDataValidationIntRange : RrxDataValidation
    {

      protected int mnRangeMin; // the min int for this range
      protected int mnRangeMax; // the max int for this range
      protected int mnInterpretedValue; // a multipurpose value used to remember the interpreted value when converting with unit converter
      protected bool mbUseUnitConversion; // in case you need a feet value converted to cm etc..
      protected Units mUnit; // what unit of measure
      protected ValidationRangeType mRangeType; // was it for the entire range or just the max or min

      /// <summary>
      /// With bMinimum true only the minimum is set and the maximum stays 0, and the reverse when
      /// false. mRangeType records which bound is meant.
      /// </summary>
      public RrxDataValidationIntRange(int value, ValidationRangeType rangeType, bool bMinimum, bool bUseUnitConverter, Units unitType)
      {
         try {
            if (bMinimum) {
               mnRangeMin = value;
            }
            else {
               mnRangeMax = value;
            }
            mRangeType = rangeType;
            // The interpreted value starts at 0 until a unit conversion stores one.
            mnInterpretedValue = 0;
            mbUseUnitConversion = bUseUnitConverter;
            mUnit = unitType;
         }
         catch {
            Dispose();
            throw;
         }
      }

      /// <summary>
      /// No check is made that min is at most max, so callers must supply them in order.
      /// </summary>
      public RrxDataValidationIntRange(int min, int max, ValidationRangeType rangeType, bool bUseUnitConverter, Units unitType)
      {
         try {
            mnRangeMin = min;
            mnRangeMax = max;
            mRangeType = rangeType;
            mnInterpretedValue = 0;
            mbUseUnitConversion = bUseUnitConverter;
            mUnit = unitType;
         }
         catch {
            Dispose();
            throw;
         }

      }

      public int RangeMin
      {
         get { return mnRangeMin; }
         set { mnRangeMin = value; }
      }

      public int RangeMax
      {
         get { return mnRangeMax; }
         set { mnRangeMax = value; }
      }

      public int InterpretedValue
      {
         get { return mnInterpretedValue; }
         set { mnInterpretedValue = value; }
      }

      public bool UseUnitConversion
      {
         get { return mbUseUnitConversion; }
         set { mbUseUnitConversion = value; }
      }

      public Units Unit
      {
         get { return mUnit; }
         set { mUnit = value; }
      }

      public ValidationRangeType RangeType
      {
         get { return mRangeType; }
         set { mRangeType = value; }
      }

      protected override void Dispose( bool disposing ) {
         base.Dispose(disposing);
      }

    };
}
