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
