namespace Jalranix.DrxEnums.DrxDeu
{
   // The German (DIN 277) components and parameters DrxManagerDeu answers for.
   public enum DeuComponents
   {
   }

   public enum DeuParameters
   {
      kIgnoreNiches = 0,
      kNicheHeightMin
   }
}

namespace Jalranix.DrxEnums.DrxDeu
{
   /// <summary>
   /// The German data DrxManagerDeu.createData attaches to a standard data, by the standard
   /// manager's data index (DrxAreaCalculationInternationalizationManager.DataIndexes).
   /// </summary>
   public enum DrxDeuDataType
   {
      AreaCalcOptions = 0,
      FloorDataBase,
      RoomCategoryData,
      CFAData,
      NFAData
   }
}

namespace Jalranix.DrxEnums
{
   /// <summary>
   /// What a custom data's type (DrxCustomData.Type) marks it as.
   /// </summary>
   public enum CustomDataType
   {
      kDataToMonitor = 0
   }
}
