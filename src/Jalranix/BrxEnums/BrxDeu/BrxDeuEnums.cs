namespace Jalranix.BrxEnums.BrxDeu
{
   // The German components and parameters BrxManagerDeu answers for.
   public enum DeuComponents
   {
      unknown = 0,
      buildingBook
   }

   public enum DeuParameters
   {
   }
}
