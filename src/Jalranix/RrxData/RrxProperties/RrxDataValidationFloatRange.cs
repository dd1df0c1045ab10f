using System.Windows.Forms;

using Jalranix.RrxEnums;

namespace Jalranix.RrxData.RrxProperties {
   ///<summary>
   ///The RrxDataValidationFloatRange class is intended to contain the data necessary to create a floating point
   /// value range, optionally interpreted through a unit conversion.
   ///</summary>
   public class RrxDataValidationFloatRange : RrxDataValidation {

      protected double mdRangeMin; // the min value for this range
      protected double mdRangeMax; // the max value for this range
      protected double mdInterpretedValue; // a multipurpose value used to remember the interpreted value when converting with unit converter
      protected bool mbUseUnitConversion; // in case you need a feet value converted to cm etc..
      protected Units mUnit; // what unit of measure
      protected ValidationRangeType mRangeType; // was it for the entire range or just the max or min

      /// <summary>
      /// Here bMinimum comes before rangeType, which is the reverse of the integer class. Callers
      /// must match this order. The bound that is not set stays 0.0.
      /// </summary>
      public RrxDataValidationFloatRange(double value, bool bMinimum, ValidationRangeType rangeType, bool
            bUseUnitConverter, Units unitType) {
         try {
            if (bMinimum) {
               mdRangeMin = value;
            }
            else {
               mdRangeMax = value;
            }
            mRangeType = rangeType;
            // Starts at 0.0 until a unit conversion stores an interpreted value.
            mdInterpretedValue = 0.0;
            mbUseUnitConversion = bUseUnitConverter;
            mUnit = unitType;
         }
         catch {
            Dispose();
            throw;
         }
      }

      /// <summary>
      /// min and max are stored as given. Nothing enforces min &lt;= max or rejects NaN.
      /// </summary>
      public RrxDataValidationFloatRange(double min, double max, ValidationRangeType rangeType, bool bUseUnitConverter, Units unitType) {
         try {
            mdRangeMin = min;
            mdRangeMax = max;
            mRangeType = rangeType;
            mdInterpretedValue = 0.0;
            mbUseUnitConversion = bUseUnitConverter;
            mUnit = unitType;
         }
         catch {
            Dispose();
            throw;
         }
      }

      public double RangeMin {
         get { return mdRangeMin; }
         set { mdRangeMin = value; }
      }

      public double RangeMax {
         get { return mdRangeMax; }
         set { mdRangeMax = value; }
      }

      public double InterpretedValue {
         get { return mdInterpretedValue; }
         set { mdInterpretedValue = value; }
      }

      public ValidationRangeType RangeType {
         get { return mRangeType; }
         set { mRangeType = value; }
      }

      public Units Unit {
         get { return mUnit; }
         set { mUnit = value; }
      }

      public bool UseUnitConversion {
         get { return mbUseUnitConversion; }
         set { mbUseUnitConversion = value; }
      }

      /// <summary>
      /// Takes a number, or a text read through the unit converter in this range's unit, and
      /// checks it against the range's bounds (an infinite side is not checked). The number is
      /// handed back as interpretedValue and kept in InterpretedValue; a number outside the range
      /// gives kOutOfRange, whose message (the error provider's) names the range, a value that
      /// is no number kInvalidInput.
      /// </summary>
      public override ResultStatus validate(object value, ref object interpretedValue) {
         double dValue = 0.0;
         string text = value as string;
         if (text != null) {
            if (Jalranix.RrxUtils.RrxUtilDb.unitConverter == null
                || Jalranix.RrxUtils.RrxUtilDb.unitConverter.fromString(mUnit, text, ref dValue) != ResultStatus.kOk)
               return ResultStatus.kInvalidInput;
         }
         else if (value is double || value is float || value is int) {
            dValue = System.Convert.ToDouble(value);
         }
         else {
            return ResultStatus.kInvalidInput;
         }

         bool leftOpen = mRangeType == ValidationRangeType.kLeftOpenedRightClosed || mRangeType == ValidationRangeType.kLeftOpenedRightOpened
                         || mRangeType == ValidationRangeType.kLeftOpenedRightInfinite;
         bool leftClosed = mRangeType == ValidationRangeType.kLeftClosedRightClosed || mRangeType == ValidationRangeType.kLeftClosedRightOpened
                           || mRangeType == ValidationRangeType.kLeftClosedRightInfinite;
         bool rightOpen = mRangeType == ValidationRangeType.kLeftClosedRightOpened || mRangeType == ValidationRangeType.kLeftOpenedRightOpened
                          || mRangeType == ValidationRangeType.kLeftInfiniteRightOpened;
         bool rightClosed = mRangeType == ValidationRangeType.kLeftClosedRightClosed || mRangeType == ValidationRangeType.kLeftOpenedRightClosed
                            || mRangeType == ValidationRangeType.kLeftInfiniteRightClosed;

         CompareStatus toMin = Jalranix.RrxUtils.RrxUtilDb.compare(dValue, mdRangeMin);
         CompareStatus toMax = Jalranix.RrxUtils.RrxUtilDb.compare(dValue, mdRangeMax);
         if ((leftClosed && toMin == CompareStatus.kSmaller) || (leftOpen && toMin != CompareStatus.kBigger)
             || (rightClosed && toMax == CompareStatus.kBigger) || (rightOpen && toMax != CompareStatus.kSmaller))
            return ResultStatus.kOutOfRange;

         mdInterpretedValue = dValue;
         interpretedValue = dValue;
         return ResultStatus.kOk;
      }

      protected override void Dispose( bool disposing ) {
         base.Dispose(disposing);
      }

   };
}
