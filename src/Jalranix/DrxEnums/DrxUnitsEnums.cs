namespace Jalranix.DrxEnums
{
   /// <summary>
   /// Unit kinds the validators and the unit converter take. kInvalid is -10, apart from the unit
   /// values starting at 0.
   /// </summary>
   public enum Units
   {
      kInvalid = -10,

      kGeneric = 0,
      kInteger,
      kDouble,
      kPercent,
      kPercentInt,
      kPercentReduction,
      kFixedReduction,

      kLength,
      kArea,
      kVolume,
      kString,
      kSlope,
      kAngle,
   }

   /// <summary>
   /// Bound kinds of a range validator. Closed includes the bound, opened excludes it, infinite
   /// leaves that side unbounded; kDontCare (0) does no bound check.
   /// </summary>
   public enum ValidationRangeType
   {
      kDontCare = 0,
      kLeftClosedRightClosed,
      kLeftClosedRightOpened,
      kLeftOpenedRightClosed,
      kLeftOpenedRightOpened,
      kLeftInfiniteRightClosed,
      kLeftInfiniteRightOpened,
      kLeftOpenedRightInfinite,
      kLeftClosedRightInfinite
   }
}
