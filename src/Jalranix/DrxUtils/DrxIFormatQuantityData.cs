namespace Jalranix.DrxUtils
{
   /// <summary>
   /// What dialogs are handed to format quantities (the Drx callers call none of its members).
   /// </summary>
   public interface DrxIFormatQuantityData
   {
   }
}
