/*
 * Keeps NFA area totals in two range-keyed DrxDeuFloorDataBase buckets, chosen by whether a room's
 * height is computable. A kYes flag always selects the high bucket, and any other value selects
 * the low one. Instances are stored in a DrxStringArray under a string key:
 * getFromStringArrayAsInfo finds or creates one there, the add methods fill it, and the static
 * check scans every entry for area in one bucket.
 */
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxDeu
{
   public class DrxDeuFlaNFATotalsData
   {
      public DrxDeuFlaNFATotalsData()
      {
         mLow = new DrxDeuFloorDataBase();
         mHigh = new DrxDeuFloorDataBase();
         reset();
      }
      public void reset()
      {
         mLow.reset();
         mHigh.reset();
      }

      /// <summary>
      /// Reads must pass the same flag as the write, or they query the other bucket and miss this
      /// area.
      /// </summary>
      public void addAreaByRangeAndHeightComputable(double area, RoomAreaRange range, YesNo heightComputable)
      {
         if (heightComputable == YesNo.kYes)
         {
            mHigh.addAreaByRange(area, range);
         }
         else
         {
            mLow.addAreaByRange(area, range);
         }
      }

      public double getAreaByRangeAndHeightComputable(RoomAreaRange range, YesNo heightComputable)
      {
         if (heightComputable == YesNo.kYes)
         {
            return mHigh.getAreaByRange(range);
         }
         return mLow.getAreaByRange(range);
      }

      /// <summary>
      /// Skips entries with a null key or of another type, and returns true on the first match with
      /// area in the chosen bucket. An empty array gives false.
      /// </summary>
      public static bool hasAreaByHeightComputable(YesNo heightComputable, DrxStringArray arr)
      {
         for (int i = 0; i < arr.Count; i++)
         {
            object value = null;
            string text = null;
            arr.getAt(i, ref text, ref value);
            if (text != null && value is DrxDeuFlaNFATotalsData drxDeuFlaNFATotalsData && ((heightComputable == YesNo.kYes) ? drxDeuFlaNFATotalsData.mHigh.hasArea() : drxDeuFlaNFATotalsData.mLow.hasArea()))
            {
               return true;
            }
         }
         return false;
      }

      public bool hasAreaByHeightComputable(YesNo heightComputable)
      {
         if (heightComputable == YesNo.kYes)
         {
            return mHigh.hasArea();
         }
         return mLow.hasArea();
      }

      /// <summary>
      /// A null key returns null without touching arr. A missing key creates and inserts an empty
      /// entry, so arr grows on lookup. An existing entry of another type comes back as null from
      /// the as cast.
      /// </summary>
      public static DrxDeuFlaNFATotalsData getFromStringArrayAsInfo(string str, DrxStringArray arr)
      {
         if (str == null)
         {
            return null;
         }
         DrxDeuFlaNFATotalsData result;
         object at = arr.getAt(str);
         if (at == null)
         {
            result = new DrxDeuFlaNFATotalsData();
            arr.insertSorted(str, result, DrxStringArray.getStringComparer());
         }
         else
         {
            result = (at as DrxDeuFlaNFATotalsData);
         }
         return result;
      }

      private DrxDeuFloorDataBase mLow;
      private DrxDeuFloorDataBase mHigh;
   }
}
