/*
 * Holds a named, indexed and collapsible collection of property objects that belongs to a parent
 * array of arrays. Only BrxPropertyBase items can be added, and add links each new item back to
 * this array. Ordering works on the name, matched against another array or a plain string, or on
 * the numeric index when the context is 0. connectToControl and removeValueAt pass the same call
 * to each property in turn and report the status of the last one.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Jalranix.BrxData.BrxProperties
{


  public class BrxPropertyArray : BrxArrayContext
  {

    protected string msName;
    protected int mnIndex;
    protected BrxPropertyArrayArray mParent;
    protected bool mbCollapsed;


    /// <summary>
    /// If setting the fields throws, the base part is disposed before the exception is rethrown.
    /// </summary>
    public BrxPropertyArray() : base(true, -1, true, 0)
    {
      try
      {

        msName = null;
        mnIndex = 0;
        mbCollapsed = true;
      }
      catch
      {
        base.Dispose(true);
        throw;
      }
    }

    private void Destroyer()
    {
    }


    /// <summary>
    /// Context -1 falls back to comparing by name, and context 0 compares by Index, so indices 3
    /// and 5 give a negative result. Context 0 returns -2 when obj is not a BrxPropertyArray, and
    /// any other context returns -1.
    /// </summary>
    public override int CompareTo(object obj, int context)

    {
      BrxPropertyArray pPropertiesArray;

      pPropertiesArray = obj as BrxPropertyArray;

      if (context == -1)
      {
        return CompareTo(obj);
      }

      if (context == 0)
      {
        if (pPropertiesArray == null)
        {
          return -2;
        }
        var t = mnIndex.CompareTo(pPropertiesArray.mnIndex);
        GC.KeepAlive(this);
        return t;
      }
      GC.KeepAlive(this);
      return -1;

    }

    /// <summary>
    /// The result is the CompareStatus from BrxUtilDb.compare cast to int. Null or any type other
    /// than this class or string gives -1.
    /// </summary>
    public override int CompareTo(object obj)

    {
      BrxPropertyArray pPropertiesArray;

      string psString;

      pPropertiesArray = obj as BrxPropertyArray;
      if (pPropertiesArray != null)
      {
        CompareStatus t = BrxUtilDb.compare(msName, pPropertiesArray.msName);
        GC.KeepAlive(this);
        return (int)t;
      }

      psString = obj as string;

      if (psString != null)
      {
        CompareStatus t = BrxUtilDb.compare(msName, psString);
        GC.KeepAlive(this);
        return (int)t;
      }
      GC.KeepAlive(this);
      return -1;
    }

    /// <summary>
    /// The name serves as the data id, in line with the name-based CompareTo.
    /// </summary>
    public override object getDataId(int context)

    {
      return msName;
    }

    public override object createNew(NewDataType newDataType)

    {

      return null;
    }

    public override void copyFrom(object obj, int context)

    {
      base.copyFrom(obj, context);
    }

    /// <summary>
    /// A key that is not a property is rejected before anything is stored. A nonzero base status is
    /// returned as is, and the item's parent is then not set. A negative Index becomes size() - 1
    /// after the add, so a third item gets 2.
    /// </summary>
    public override ResultStatus add(System.IComparable key)

    {
      BrxPropertyBase pProp;
      ResultStatus t;

      pProp = key as BrxPropertyBase;

      if (pProp == null)
      {
        return ResultStatus.kNullReference;
      }

      t = base.add(key);

      if (t != 0)
      {
        return t;
      }

      pProp.Parent = this;

      if (pProp.Index < 0)
      {
        pProp.Index = size() - 1;
      }
      GC.KeepAlive(this);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Each status overwrites the previous one, so an earlier failure is lost if a later property
    /// succeeds. An empty array returns kOk.
    /// </summary>
    public ResultStatus connectToControl(Control parentControl, BrxPropertiesContext context)

    {

      int i;
      int n;

      ResultStatus eRetStat;
      BrxPropertyBase pProp;

      eRetStat = ResultStatus.kOk;

      if (parentControl == null)
      {
        return ResultStatus.kNullReference;
      }

      i = 0;
      n = this.size();
      for (; i < n; i++)
      {
        pProp = this.getAt(i) as BrxPropertyBase;

        if (pProp != null)
        {
          eRetStat = pProp.connectToControl(parentControl, context);
        }
      }

      GC.KeepAlive(this);
      return eRetStat;
    }

    /// <summary>
    /// Returns the Index of the element that getAt with context 0 gives for the last position. It
    /// returns 0 when the array is empty or that element is not a property.
    /// </summary>
    public int getPropertyMaxIndex()

    {
      int nRetVal;
      BrxPropertyBase pProp;

      nRetVal = 0;

      if (this.size() == 0)
      {
        return 0;
      }

      pProp = this.getAt(this.size() - 1, 0) as BrxPropertyBase;

      if (pProp == null)
      {
        return 0;
      }
      else
      {
        nRetVal = pProp.Index;
      }
      GC.KeepAlive(this);
      return nRetVal;

    }

    /// <summary>
    /// Removes the entry at the same value position from every property, and only the last
    /// property's status is returned.
    /// </summary>
    public ResultStatus removeValueAt(int index)

    {

      int i;
      int n;
      ResultStatus eRetStat;
      BrxPropertyBase pProp;

      eRetStat = ResultStatus.kOk;

      i = 0;
      n = this.size();
      for (; i < n; i++)
      {
        pProp = this.getAt(i) as BrxPropertyBase;
        if (pProp != null)
        {
          eRetStat = pProp.Values.removeAt(index);
        }
      }
      GC.KeepAlive(this);
      return eRetStat;


    }

    public string Name

    {
      get
      {
        return msName;
      }
      set
      {
        msName = value;
      }

    }

    public int Index

    {
      get

      {
        return mnIndex;
      }

      set

      {
        mnIndex = value;
      }

    }

    public BrxPropertyArrayArray Parent

    {

      get
      {
        return mParent;
      }

      set
      {
        mParent = value;
      }

    }

    public bool Collapsed

    {
      get
      {
        return mbCollapsed;
      }

      set
      {
        mbCollapsed = value;
      }

    }


    /// <summary>
    /// The finally block runs base.Dispose(true) even if Destroyer throws.
    /// </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          Destroyer();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

}
