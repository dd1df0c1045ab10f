namespace Jalranix.DrxData
{
   /// <summary>
   /// The II. BV output rows (DrxFla2BVData) the output managers fill, one per room or room group.
   /// </summary>
   public class DrxFla2BVDataArray : System.Collections.Generic.List<DrxFla2BVData>
   {
   }
}
