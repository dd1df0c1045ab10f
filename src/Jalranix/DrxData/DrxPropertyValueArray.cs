/*
 * A DrxArray that holds DrxPropertyValue items only, with a linear membership test that matches by
 * the values' own comparison.
 */
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData;

public class DrxPropertyValueArray : DrxArray
{
    public DrxPropertyValueArray()
        : base(false, false, -1)
    {
    }

    private void cleanup()
    {

    }

    /// <summary>
    /// Anything that is not a DrxPropertyValue, null included, is refused with kNullReference
    /// before it reaches the base add.
    /// </summary>
    public override ResultStatus add(IComparable key)
    {
        if (!(key is DrxPropertyValue))
        {
            return ResultStatus.kNullReference;
        }
        return base.add(key);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool contains(DrxPropertyValue propertyValue)
    {
        // Scans every item and matches when propertyValue.CompareTo gives 0, so items match by
        // current value, not by reference; propertyValue must not be null. An item with an
        // unsupported type gives -10 and does not match.
        int count = size();
        for (int index = 0; index < count; index++)
        {
            if (propertyValue.CompareTo(getAt(index)) == 0)
            {
                return true;
            }
        }
        GC.KeepAlive(this);
        return false;
    }

    public DrxPropertyValue getValueAt(int index)
    {
        // Gives null for an item that is not a DrxPropertyValue.
        return getAt(index) as DrxPropertyValue;
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try {cleanup(); }
            finally {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        };
    }

}
