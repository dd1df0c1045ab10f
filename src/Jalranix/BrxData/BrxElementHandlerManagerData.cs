using System;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
  /// <summary>
  /// Per-manager storage: the cloned-elements or import-data manager and the element handlers
  /// it fills through getWorkingElementData. Found in an array by the manager it holds.
  /// </summary>
  public class BrxElementHandlerManagerData : IComparable, IDisposable
  {
    object mClonedElements = null;
    object mImportData = null;
    readonly BrxArray mElementHandlerArray = new BrxArray();

    public virtual int CompareTo(object obj)
    {
      BrxElementHandlerManagerData other = obj as BrxElementHandlerManagerData;
      object key = (other != null) ? other.Manager : obj;
      object mine = Manager;
      if (ReferenceEquals(mine, key))
        return 0;
      return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(mine).CompareTo(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(key));
    }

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

    public BrxArray ElementHandlerArray
    {
      get { return mElementHandlerArray; }
    }

    public void Dispose()
    {
      mElementHandlerArray.Dispose();
    }
  }
}
