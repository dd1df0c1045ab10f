/*
 * Holds running totals of a count, area, volume, circumference, two reveal values, five general
 * doubles and two strings, stored in a BrxMap under string keys. getTotalFromMap fetches or
 * creates the entry for a key, and the add overloads accumulate into it while setting AddUsed.
 * addSubTotalToTotal walks a subtotal map, adds each entry into the matching entry of a total map,
 * and sums the element counts when both maps are BrxOutputTotals.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
  public class BrxOutputTotalsData
  {
    public BrxOutputTotalsData(int count, double area, double volume, double circumference, double innerReveal, double outerReveal)
    {
      // reset runs first so the fields these arguments don't cover, including AddUsed, start at
      // zero, false or null.
      reset();
      mnCount = count;
      mdArea = area;
      mdVolume = volume;
      mdCircumference = circumference;
      mdInnerReveal = innerReveal;
      mdOutterReveal = outerReveal;
    }

    public BrxOutputTotalsData(int count, double area, double volume, double circumference)
    {
      // Both reveal values stay at zero from reset.
      reset();
      mnCount = count;
      mdArea = area;
      mdVolume = volume;
      mdCircumference = circumference;
    }

    public BrxOutputTotalsData()
    {
      reset();
    }

    /// <summary>
    /// Returns every field to its start value: zeros, AddUsed false and both strings null; each
    /// constructor runs it.
    /// </summary>
    public void reset()
    {
      mbAddUsed = false;
      mnCount = 0;
      mdArea = 0;
      mdVolume = 0;
      mdCircumference = 0;
      mdInnerReveal = 0;
      mdOutterReveal = 0;
      mdDouble1 = 0;
      mdDouble2 = 0;
      mdDouble3 = 0;
      mdDouble4 = 0;
      mdDouble5 = 0;
      msExtraString = null;
      msExtraString2 = null;
    }

    /// <summary>
    /// Returns null only when the key or the map is null; otherwise, when no BrxOutputTotalsData is
    /// stored under the key, adds a fresh zeroed one so later adds accumulate into the map's own
    /// entry.
    /// </summary>
    static public BrxOutputTotalsData getTotalFromMap(string str, BrxMap map)
    {
      if(str == null)
        return null;
      if(map == null)
        return null;
      BrxOutputTotalsData outputData = map.getValue(str) as BrxOutputTotalsData;
      if(null == outputData)
      {
        outputData = new BrxOutputTotalsData();
        map.add(str, outputData);
      }
      return outputData;
    }

    /// <summary>
    /// Sums every numeric field of data into this one, e.g. count 3, area 2.0 plus count 2, area
    /// 1.5 gives count 5, area 3.5; a null data changes nothing, not even AddUsed.
    /// </summary>
    public void add(BrxOutputTotalsData data)
    {
      if(data != null)
      {
        mbAddUsed = true;
        mnCount = data.mnCount + mnCount;
        mdArea = data.mdArea + mdArea;
        mdVolume = data.mdVolume + mdVolume;
        mdCircumference = data.mdCircumference + mdCircumference;
        mdInnerReveal = data.mdInnerReveal + mdInnerReveal;
        mdOutterReveal = data.mdOutterReveal + mdOutterReveal;
        mdDouble1 = data.mdDouble1 + mdDouble1;
        mdDouble2 = data.mdDouble2 + mdDouble2;
        mdDouble3 = data.mdDouble3 + mdDouble3;
        mdDouble4 = data.mdDouble4 + mdDouble4;
        mdDouble5 = data.mdDouble5 + mdDouble5;
        // The strings are replaced, not joined, so the last added entry wins, even when its
        // strings are null.
        msExtraString = data.msExtraString;
        msExtraString2 = data.msExtraString2;
      }
    }

    /// <summary>
    /// Leaves Double1 to Double5 and both strings untouched.
    /// </summary>
    public void add(int count, double area, double volume, double circumference, double innerReveal, double outerReveal)
    {
      mbAddUsed = true;
      mnCount = mnCount + count;
      mdArea = mdArea + area;
      mdVolume = mdVolume + volume;
      mdCircumference = mdCircumference + circumference;
      mdInnerReveal = mdInnerReveal + innerReveal;
      mdOutterReveal = mdOutterReveal + outerReveal;
    }

    public void add(int count, double area, double volume, double circumference)
    {
      add(count, area, volume, circumference, 0, 0);
    }

    /// <summary>
    /// Subtracts from the count, area, volume and circumference only; the reveals, the Double
    /// fields and AddUsed stay as they are, and results can go negative.
    /// </summary>
    public void substract(int count, double area, double volume, double circumference)
    {
      mnCount = mnCount - count;
      mdArea = mdArea - area;
      mdVolume = mdVolume - volume;
      mdCircumference = mdCircumference - circumference;
    }

    public bool AddUsed
    {
      // Marshaled as a one-byte value when passed to unmanaged code.
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return mbAddUsed;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        mbAddUsed = value;
      }
    }

    public int Count
    {
      get 
      { 
        return mnCount; 
      }
      set
      {
        mnCount = value;
      }
    }

    public double Area
    {
      get
      {
        return mdArea;
      }
      set 
      {
        mdArea = value;
      }
    }

    public double Volume
    {
      get 
      {
        return mdVolume;
      }
      set 
      {
        mdVolume = value;
      }
    }

    public double Circumference
    {
      get 
      {
        return mdCircumference; 
      }
      set
      {
        mdCircumference = value;
      }
    }

    public double InnerReveal
    {
      get
      {
        return mdInnerReveal;
      }
      set
      {
        mdInnerReveal = value;
      }
    }

    public double OutterReveal
    {
      get
      {
        return mdOutterReveal;
      }
      set
      {
        mdOutterReveal = value;
      }
    }

    public double Double1
    {
      get
      {
        return mdDouble1;
      }
      set
      {
        mdDouble1 = value;
      }
    }

    public double Double2
    {
      get
      {
        return mdDouble2;
      }
      set
      {
        mdDouble2 = value;
      }
    }

    public double Double3
    {
      get
      {
        return mdDouble3;
      }
      set
      {
        mdDouble3 = value;
      }
    }

    public double Double4
    {
      get
      {
        return mdDouble4;
      }
      set
      {
        mdDouble4 = value;
      }
    }

    public double Double5
    {
      get
      {
        return mdDouble5;
      }
      set
      {
        mdDouble5 = value;
      }
    }

    public string ExtraString
    {
      get
      {
        return msExtraString;
      }
      set
      {
        msExtraString = value;
      }
    }

    public string ExtraString2
    {
      get 
      { 
        return msExtraString2;
      }
      set
      {
        msExtraString2 = value;
      }
    }

    static public void addSubTotalToTotal(BrxMap subTotalMap, BrxMap totalMap)
    {
      if ((subTotalMap != null) && (totalMap != null))
      {
        int index;
        System.IComparable key = null;
        object val = null;
        // Entries are read by position; one whose key isn't a string or whose value isn't a
        // BrxOutputTotalsData is skipped.
        for (index = 0; index < subTotalMap.size(); index++)
        {
          subTotalMap.getAt(index, ref key, ref val);
          BrxOutputTotalsData value = val as BrxOutputTotalsData;
          string str = key as string;
          if ((value != null) && (str != null))
          {
            // Creates the total's entry on first sight of a key, so keys found only in the
            // subtotal appear in the total afterwards.
            BrxOutputTotalsData data = BrxOutputTotalsData.getTotalFromMap(str, totalMap);
            if (data != null)
              data.add(value);
          }
        }

        // Element counts are summed only when both maps are BrxOutputTotals, since a plain BrxMap
        // has no count.
        BrxOutputTotals outputTotalSubTotalMap = subTotalMap as BrxOutputTotals;
        BrxOutputTotals outputTotalTotalMap = totalMap as BrxOutputTotals;
        if ((outputTotalSubTotalMap != null) && (outputTotalTotalMap != null))
          outputTotalTotalMap.ElementCount = outputTotalTotalMap.ElementCount + outputTotalSubTotalMap.ElementCount;
      }
    }

    protected int mnCount;
    protected double mdArea;
    protected double mdVolume;
    protected double mdCircumference;
    protected double mdInnerReveal;
    protected double mdOutterReveal;
    protected double mdDouble1;
    protected double mdDouble2;
    protected double mdDouble3;
    protected double mdDouble4;
    protected double mdDouble5;
    /// <summary>
    /// Set by the add overloads and the AddUsed setter, cleared by reset.
    /// </summary>
    protected bool mbAddUsed;
    protected string msExtraString;
    protected string msExtraString2;
  }
}
