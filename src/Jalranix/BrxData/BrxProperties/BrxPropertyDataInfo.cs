/*
 * Keeps the details for one entry shown in a grid: an identifier, its depth in a tree, the data
 * object and the DataGridViewRow that displays it. The tree level stays -1 until it is set, and
 * only level 0 counts as the first level. CompareTo orders entries by identifier, so an entry can
 * be matched against another entry or against a raw identifier value.
 */
using System;
using System.Windows.Forms;

namespace Jalranix.BrxData.BrxProperties
{
  public partial class BrxPropertyDataInfo : IComparable, IDisposable
  {

    /// <summary>
    /// This must implement IComparable for CompareTo to order entries, otherwise every comparison
    /// returns -1.
    /// </summary>
    protected object mDataId;
    protected int mnTreeLevel;
    protected BrxIData mData;
    protected DataGridViewRow mGridRow;

    public BrxPropertyDataInfo()

    {
      mDataId = null;
      // -1 marks a level that has not been set, so IsOnFirstTreeLevel is false until it is set to
      // 0.
      mnTreeLevel = -1;
      mData = null;
      mGridRow = null;
    }

    private void Destroyer()
    {
    }

    /// <summary>
    /// Another info is compared by its DataId, anything else directly against DataId; -1 when
    /// DataId is not comparable or obj is null.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      IComparable cmp = mDataId as IComparable;
      if (cmp == null || obj == null)
        return -1;
      BrxPropertyDataInfo pdItem = obj as BrxPropertyDataInfo;
      return cmp.CompareTo(pdItem != null ? pdItem.mDataId : obj);
    }

    public object DataId

    {
      get
      {
        return mDataId;
      }
      set
      {
        mDataId = value;
      }
    }

    public int TreeLevel

    {
      get
      {
        return mnTreeLevel;
      }
      set
      {
        mnTreeLevel = value;
      }
    }

    public BrxIData Data

    {

      get
      {
        return mData;
      }
      set
      {
        mData = value;
      }
    }

    public bool IsOnFirstTreeLevel

    {
      get
      {
        return mnTreeLevel == 0;
      }
    }

    public DataGridViewRow GridRow
    {
      get
      {
        return mGridRow;
      }

      set
      {
        mGridRow = value;
      }
    }



    /// <summary>
    /// When disposing is false, nothing is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)

    {
      if (disposing)
      {
        Destroyer();
      }
    }
    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }

}
