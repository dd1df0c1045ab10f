/*
 * Keeps long values in ascending order without duplicates, built on a binary search (find) that
 * reports either a match or the position where the value would be inserted. addSorted, remove and
 * intersect all rely on that position. The order holds only while values are added through
 * addSorted, since the inherited List methods stay usable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils;

[DefaultMember("Item")]
public class DrxInt64SortedArray : List<long>, IDisposable
{
    private void releaseResources()
    {
    }

    public DrxInt64SortedArray()
    {
    }

    /// <summary>
    /// Joins the items with ", " and gives an empty string for an empty list.
    /// </summary>
    public override string ToString()
    {
        var text = string.Empty;
        var num = Count - 1;
        for (var i = 0; i <= num; i++)
        {
            text += this[i];
            if (i < num)
            {
                text += ", ";
            }
        }

        return text;
    }

    /// <summary>
    /// Returns the index where the value was inserted, or -1 if it was already present and nothing
    /// was added.
    /// </summary>
    public virtual int addSorted(long value)
    {
        if (Count == 0)
        {
            Add(value);
            return 0;
        }

        var index = 0;

        if (!find(value, 0, ref index))
        {
            Insert(index, value);
        }
        else
        {
            index = -1;
        }

        return index;
    }

    /// <summary>
    /// Returns the removed item's index, or the insertion point when the value is absent and
    /// nothing is removed.
    /// </summary>
    public virtual int remove(long value)
    {
        var index = 0;

        if (find(value, 0, ref index) == true)
        {
            RemoveAt(index);
        }

        return index;
    }

    /// <summary>
    /// Binary search from nStartIndex to the end, where endIndex is the low bound and startIndex
    /// the high bound. For example, in [10,20,30], searching for 25 probes 20 and then 30, and
    /// returns false with index 2.
    /// </summary>
    public bool find(long value, int nStartIndex, ref int index)
    {
        int startIndex;
        int endIndex;
        int num;
        var count = Count;
        endIndex = nStartIndex;
        startIndex = count - 1;

        if (count == 0)
        {
            return false;
        }
        else if (nStartIndex <= startIndex)
        {
            do
            {
                num = (startIndex + endIndex) / 2;
                index = num;
                if (this[num] == value)
                {
                    return true;
                }
                else if (this[index] > value)
                {
                    startIndex = index - 1;
                }
                else
                {
                    endIndex = index + 1;
                }
            } while (endIndex <= startIndex);
        }

        // On a miss, index is the last probe, moved one step past it if that item is smaller,
        // which gives the insertion point.
        if (this[index] < value)
        {
            index++;
        }

        return false;
    }

    /// <summary>
    /// An empty intArray returns kOk and leaves result uncleared.
    /// </summary>
    public ResultStatus intersect(List<long> intArray, List<long> result)
    {
        var k = 0;
        var i = 0;
        int nStartIndex = 0;
        int num;
        if (intArray == null)
        {
            return ResultStatus.kNullReference;
        }
        else if (result == null)
        {
            return ResultStatus.kNullReference;
        }

        num = intArray.Count;
        if (num == 0)
        {
            return ResultStatus.kOk;
        }

        result.Clear();
        var count = Count;
        // Each search starts at the previous match or insertion point, so later values are only
        // looked for at or after it.
        do
        {
            if (find(intArray[k], nStartIndex, ref i))
            {
                result.Add(intArray[k]);
                nStartIndex = i + 1;
            }
            else
            {
                nStartIndex = i;
            }

            k++;
        } while (nStartIndex < count && k < num);

        return ResultStatus.kOk;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            releaseResources();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
