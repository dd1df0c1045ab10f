using Jalranix.DrxEnums;
using System.Runtime.InteropServices;
namespace Jalranix.DrxUtils
{
   public class DrxIntInfoSortedArray: System.IDisposable
   {
      #region Private ctor / dtor
      /// <summary>
      /// Set to true and never changed here, so a key already present is not inserted again and its
      /// info stays as it was.
      /// </summary>
      bool mbUniqueNames;

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
      {
      }
      #endregion

      #region System.IDisposable Members

      public void Dispose()
      {
          Dispose(true);
          System.GC.SuppressFinalize(this);
      }

    #endregion

    private readonly System.Collections.Generic.List<int> mKeys = new System.Collections.Generic.List<int>();
    private readonly System.Collections.Generic.List<object> mInfos = new System.Collections.Generic.List<object>();
    

    /// <summary>
    /// Initializes a new instance of the <see cref="DrxIntInfoSortedArray"/> class.
    /// </summary>
    public DrxIntInfoSortedArray()
    {
        mbUniqueNames = true;
    }

    /// <summary>
    /// Values are sorted when inserted. Therefore all this requires is a binary search to determine
    /// where the new value needs to be placed in the array, and it inserts it there, moving adjacent values
    /// out of the way.
    /// </summary>
    /// <param name="insert"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public ResultStatus insertSorted(int insert, object info)
    {
        // An empty list takes the first key directly because find reports no position when there
        // are no keys.
        if (mKeys.Count == 0)
        {
            mKeys.Add(insert);
            mInfos.Add(info);
        }
        else
        {
            int index = 0;

            bool found = find(insert, ref index);

            // When find misses, index is the sorted insertion point, so keys stay ascending.
            if (!found || (!mbUniqueNames))
            {
                mKeys.Insert(index, insert);
                mInfos.Insert(index, info);
            }
        }
        
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Returns null both for a missing key and for a key stored with null info.
    /// </summary>
    public object getAt(int key)
    {
        int index = 0;

        bool found = find(key, ref index);

        return found ? mInfos[index] : null;
    }

    [return: MarshalAs (UnmanagedType.U1)]
    public bool find(int value, ref int index)
    {
        int count = mKeys.Count;
        int left = 0;
        int right = count - 1;

        if (count == 0)
        {
            return false;
        }

        CompareStatus comp = CompareStatus.kEquals;
        while (left <= right)
        {
            // Midpoint of two non-negative list indices; left + right cannot overflow at any list
            // size an int can index.
            index = ((left + right) / 2);
            comp = DrxUtilDb.compare(mKeys[index], value);

            if (comp == CompareStatus.kEquals)
            {
                return true;
            }
            else if (comp == CompareStatus.kBigger)
            {
                right = index - 1;
            }
            else
            {
                left = index + 1;
            }
        }

        // After a miss the last probe is either just below or just above the key; stepping past a
        // smaller probe gives the insertion point, e.g. keys 1,3 and value 4 give index 2.
        if (comp == CompareStatus.kSmaller)
        {
            index = index + 1;
        }

        return false;
    }
    

    /// <summary>
    /// Clears out the array of all stored keys and infos
    /// </summary>
    public void reset()
    {
        mInfos.Clear();
        mKeys.Clear();
    }
        
   }
}
