/*
 * Totals floor areas per room enclosure in two buckets: areas whose height is computable (kYes)
 * and everything else. Adds, reads and area checks pick a bucket from the YesNo flag. Two static
 * helpers work on a DrxStringArray whose entries pair a string key with one of these totals
 * objects. One finds or creates the totals for a key. The other scans all entries for a bucket
 * that has area.
 */
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxDeu
{
  public class DrxDeuFlaNFATotalsDataDIN277_2016
  {
    /// <summary>
    /// mLow receives every area whose flag is not kYes, and mHigh receives only kYes areas. The
    /// constructor creates both, so neither is null on a constructed instance.
    /// </summary>
    DrxDeuFloorDataBaseDIN277_2016 mLow = null;
    DrxDeuFloorDataBaseDIN277_2016 mHigh = null;

    //	Constructor.
    public DrxDeuFlaNFATotalsDataDIN277_2016()
    {
      mLow = new DrxDeuFloorDataBaseDIN277_2016();
      mHigh = new DrxDeuFloorDataBaseDIN277_2016();
      reset();
    }

    //	Resets all totals.
    public void reset()
    {
      mLow.reset();
      mHigh.reset();
    }

    //	Adds the area to the correct total height.
    public void addAreaByEnclosureAndHeightComputable(double area, RoomEnclosure enclosure, YesNo heightComputable)
    {
      // Anything other than kYes falls to the low bucket, including kNo and any other enum value.
      if (heightComputable == YesNo.kYes)
      {
        mHigh.addAreaByEnclosure(area, enclosure);
      }
      else
      {
        mLow.addAreaByEnclosure(area, enclosure);
      }
    }

    //	Returns the total area corresponding to the given total height.
    public double getAreaByEnclosureAndHeightComputable(RoomEnclosure enclosure, YesNo heightComputable)
    {
      if (heightComputable == YesNo.kYes)
      {
        return mHigh.getAreaByEnclosure(enclosure);
      }
      else
      {
        return mLow.getAreaByEnclosure(enclosure);
      }
    }

    //	Check if the given total height contains values.
    public static bool hasAreaByHeightComputable(YesNo heightComputable, DrxStringArray arr)
    {
      object lObj = null;

      // Entries with a null string or an object of another type are skipped. The first matching
      // bucket with area ends the scan with true, and an empty array gives false.
      for (int i = 0; i < arr.Count; i++)
      {
        string myString = null;
        arr.getAt(i, ref myString, ref lObj);
        if (myString != null)
        {
          DrxDeuFlaNFATotalsDataDIN277_2016 lInfo = lObj as DrxDeuFlaNFATotalsDataDIN277_2016;
          if (lInfo != null)
          {
            if ((heightComputable == YesNo.kYes) ? lInfo.mHigh.hasArea() :
                lInfo.mLow.hasArea())
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    //	Check if the given total height contains values.
    public bool hasAreaByHeightComputable(YesNo heightComputable)
    {
      return (heightComputable == YesNo.kYes) ? mHigh.hasArea() : mLow.hasArea();
    }

    //	Static method which gets from given array directly.
    public static DrxDeuFlaNFATotalsDataDIN277_2016 getFromStringArrayAsInfo(string str, DrxStringArray arr)
    {
      // A null key returns null without looking in or changing the array.
      if (str == null)
        return null;

      DrxDeuFlaNFATotalsDataDIN277_2016 lTotals;

      object lObj = arr.getAt(str);
      // When the key has no object, a new empty totals object is inserted in string-comparer
      // order. Later calls with the same key then return that same instance, so areas added to it
      // accumulate.
      if (lObj == null)
      {
        lTotals = new DrxDeuFlaNFATotalsDataDIN277_2016();
        arr.insertSorted(str, lTotals, DrxStringArray.getStringComparer());
      }
      else
      {
        // If the stored object is of another type, the as-cast yields null and that null is
        // returned.
        lTotals = lObj as DrxDeuFlaNFATotalsDataDIN277_2016;
      }
      return lTotals;
    }
  }
}
