using System;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
  /// <summary>
  /// The element handlers one import manager registered, with the data collected for each.
  /// </summary>
  public class DrxElementHandlerManagerData : IComparable, IDisposable
  {
    object mImportData = null;
    object mClonedElements = null;
    readonly DrxArray mElementHandlerArray = new DrxArray(false, false, -1);

    /// <summary>
    /// Registers an element handler and the handler that sets its family-type data (may be null).
    /// </summary>
    public void add(DrxIElementHandler elementHandler, DrxIElementHandler elementTypeSetDataHandler)
    {
      DrxElementHandlerData data = new DrxElementHandlerData();
      data.ElementHandler = elementHandler;
      data.ElementTypeSetDataHandler = elementTypeSetDataHandler;
      mElementHandlerArray.add(data);
    }

    /// <summary>
    /// Entries are found by their import manager: another entry or the manager itself compares by
    /// the manager's class name.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      DrxElementHandlerManagerData other = obj as DrxElementHandlerManagerData;
      object key = (other != null) ? other.Manager : obj;
      object mine = Manager;
      if (key == null)
        return 1;
      if (mine == null)
        return -1;
      if (ReferenceEquals(mine, key))
        return 0;
      int result = string.CompareOrdinal(mine.GetType().FullName, key.GetType().FullName);
      return (result != 0) ? result : 1;
    }

    /// <summary>
    /// The manager of the entry: its cloned-elements handler, else its import manager (the area
    /// calculation checks its cloned elements so).
    /// </summary>
    object Manager
    {
      get { return mClonedElements ?? mImportData; }
    }

    public object ClonedElements
    {
      get { return mClonedElements; }
      set { mClonedElements = value; }
    }

    public object ImportData
    {
      get { return mImportData; }
      set { mImportData = value; }
    }

    public DrxArray ElementHandlerArray
    {
      get { return mElementHandlerArray; }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        mElementHandlerArray.Dispose();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
