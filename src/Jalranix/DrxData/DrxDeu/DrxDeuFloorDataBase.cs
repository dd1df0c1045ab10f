using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxDeu
{
  /// <summary>
  /// German floor area data before DIN 277 (2016): the floor area split by the ranges A, B and C
  /// of DIN 277; the total Area lives on the parent standard data (DrxFloorDataBase).
  /// DrxDeuFloorDataBaseDIN277_2016 splits by enclosure instead.
  /// </summary>
  public class DrxDeuFloorDataBase : DrxCustomData
  {
    public static DrxDeuFloorDataBase mDefaultData = new DrxDeuFloorDataBase(); // can be overwritten

    private double mdAreaRangeA;
    private double mdAreaRangeB;
    private double mdAreaRangeC;

    public DrxDeuFloorDataBase() : base()
    {
    }

    public override object createNew()
    {
      return new DrxDeuFloorDataBase();
    }

    public override void copyFrom(object obj, int context)
    {
      DrxDeuFloorDataBase data = obj as DrxDeuFloorDataBase;
      base.copyFrom(obj, context);
      if (data != null)
      {
        mdAreaRangeA = data.mdAreaRangeA;
        mdAreaRangeB = data.mdAreaRangeB;
        mdAreaRangeC = data.mdAreaRangeC;
      }
    }

    public void reset()
    {
      mdAreaRangeA = 0.0;
      mdAreaRangeB = 0.0;
      mdAreaRangeC = 0.0;
    }

    /// <summary>
    /// Areas of any range other than A, B or C are dropped.
    /// </summary>
    public void addAreaByRange(double area, RoomAreaRange range)
    {
      if (range == RoomAreaRange.kRangeA)
        mdAreaRangeA += area;
      else if (range == RoomAreaRange.kRangeB)
        mdAreaRangeB += area;
      else if (range == RoomAreaRange.kRangeC)
        mdAreaRangeC += area;
    }

    /// <summary>
    /// Sets this = data1 ± data2, the parent's total Area as well; with addAllToRangeA the whole
    /// new total goes to range A.
    /// </summary>
    public void addAreas(DrxDeuFloorDataBase data1, DrxDeuFloorDataBase data2, bool bAdd, bool addAllToRangeA)
    {
      if (data1 != null && data2 != null)
      {
        DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase;
        if (lDEUData != null)
        {
          double lSignFactor = bAdd ? 1.0 : -1.0;
          lDEUData.Area = data1.Area + data2.Area * lSignFactor;
          if (addAllToRangeA)
          {
            mdAreaRangeA = lDEUData.Area;
            mdAreaRangeB = 0.0;
            mdAreaRangeC = 0.0;
          }
          else
          {
            mdAreaRangeA = data1.AreaRangeA + data2.AreaRangeA * lSignFactor;
            mdAreaRangeB = data1.AreaRangeB + data2.AreaRangeB * lSignFactor;
            mdAreaRangeC = data1.AreaRangeC + data2.AreaRangeC * lSignFactor;
          }
        }
      }
    }

    /// <summary>
    /// Assigns the whole parent Area to one range; for any other value all ranges stay zero.
    /// </summary>
    public void updateRangeArea(RoomAreaRange range)
    {
      DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase;
      if (lDEUData != null)
      {
        reset();
        addAreaByRange(lDEUData.Area, range);
      }
    }

    public double getAreaByRange(RoomAreaRange range)
    {
      switch (range)
      {
        case RoomAreaRange.kRangeA: return mdAreaRangeA;
        case RoomAreaRange.kRangeB: return mdAreaRangeB;
        case RoomAreaRange.kRangeC: return mdAreaRangeC;
        case RoomAreaRange.kTotal: return mdAreaRangeA + mdAreaRangeB + mdAreaRangeC;
        default: return 0.0;
      }
    }

    public bool hasArea()
    {
      return DrxUtilDb.compare(mdAreaRangeA, 0.0) != CompareStatus.kEquals
          || DrxUtilDb.compare(mdAreaRangeB, 0.0) != CompareStatus.kEquals
          || DrxUtilDb.compare(mdAreaRangeC, 0.0) != CompareStatus.kEquals;
    }

    public double AreaRangeA
    {
      get { return mdAreaRangeA; }
      set { mdAreaRangeA = value; }
    }
    public double AreaRangeB
    {
      get { return mdAreaRangeB; }
      set { mdAreaRangeB = value; }
    }
    public double AreaRangeC
    {
      get { return mdAreaRangeC; }
      set { mdAreaRangeC = value; }
    }
    public double Area
    {
      get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? 0.0 : lDEUData.Area; }
      set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.Area = value; }
    }
    public double Percent
    {
      get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? 0.0 : lDEUData.Percent; }
      set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.Percent = value; }
    }
    public YesNo UseSelection
    {
      get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? YesNo.kNone : lDEUData.UseSelection; }
      set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.UseSelection = value; }
    }
  }
}
