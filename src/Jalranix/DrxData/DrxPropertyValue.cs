/*
 * Holds one property's value in three slots (initial, current and custom) together with a set of
 * status flags indexed by PropertyStatus. Comparison and the data id use the current value only,
 * so array membership tests built on CompareTo do too, while copyFrom copies every slot plus the
 * flags. A static marker string stands for a value that differs across several items, and it is
 * recognised by reference, not by its text.
 */
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData;

public class DrxPropertyValue : DrxIData, IDisposable
{
    protected object mValueInitial;
    protected object mValueCurrent;
    protected object mValueCustom;
    /// <summary>
    /// Sized by PropertyStatus.kSize and owned by this object: it is disposed with it, and copyFrom
    /// overwrites its bits rather than replacing the instance.
    /// </summary>
    protected readonly DrxBitFlag mStatus;
    protected static string msValueMultiple = "VARIABLE";

    /// <summary>
    /// A new value holds no values; of its flags only kUiVisible is set.
    /// </summary>
    public DrxPropertyValue()
    {
        mStatus = new DrxBitFlag((uint)PropertyStatus.kSize);
        mStatus.setModified((uint)PropertyStatus.kUiVisible, true);
    }

    /// <summary>
    /// value becomes both the initial and the current value.
    /// </summary>
    public DrxPropertyValue(object value)
        : this()
    {
        mValueInitial = value;
        mValueCurrent = value;
    }

    private void cleanup()
    {

    }

    /// <summary>
    /// The context is ignored.
    /// </summary>
    public virtual int CompareTo(object obj, int context)
    {
        return CompareTo(obj);
    }

    /// <summary>
    /// Returns -10 for any case it cannot compare: null on either side, a null current value inside
    /// another DrxPropertyValue, or a pair of different types such as an int against a double. Only
    /// an object whose exact type is DrxPropertyValue is unwrapped to its current value; any other
    /// object is compared as it is.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
        object otherValue = obj;
        if (obj == null)
        {
            return -10;
        }
        if (mValueCurrent == null)
        {
            return -10;
        }
        if (obj.GetType() == typeof(DrxPropertyValue))
        {
            otherValue = ((DrxPropertyValue)obj).mValueCurrent;
            if (otherValue == null)
            {
                return -10;
            }
        }
        // When the current value is a string, the other must be a string too, or the result is
        // -10.
        if (mValueCurrent.GetType() == typeof(string))
        {
            string currentText = (string)mValueCurrent;
            string otherText = otherValue as string;
            if (currentText == null)
            {
                GC.KeepAlive(this);
                return -10;
            }
            if (otherText == null)
            {
                GC.KeepAlive(this);
                return -10;
            }
            CompareStatus result = DrxUtilDb.compare(currentText, otherText);
            GC.KeepAlive(this);
            return (int)result;
        }
        if (mValueCurrent.GetType() == typeof(int) && otherValue.GetType() == typeof(int))
        {
            int currentInt = (int)mValueCurrent;
            int otherInt = (int)otherValue;
            CompareStatus comparison = DrxUtilDb.compare(currentInt, otherInt);
            GC.KeepAlive(this);
            return (int)comparison;
        }
        if (mValueCurrent.GetType() == typeof(double) && otherValue.GetType() == typeof(double))
        {
            double currentDouble = (double)mValueCurrent;
            double otherDouble = (double)otherValue;
            CompareStatus comparison = DrxUtilDb.compare(currentDouble, otherDouble);
            GC.KeepAlive(this);
            return (int)comparison;
        }
        // Booleans use bool.CompareTo, so false against true gives a negative number and equal
        // flags give 0.
        if (mValueCurrent.GetType() == typeof(bool) && otherValue.GetType() == typeof(bool))
        {
            bool currentFlag = (bool)mValueCurrent;
            bool otherFlag = (bool)otherValue;
            int comparison = currentFlag.CompareTo(otherFlag);
            GC.KeepAlive(this);
            return comparison;
        }
        GC.KeepAlive(this);
        return -10;
    }

    public virtual object getDataId(int context)
    {
        return mValueCurrent;
    }

    public virtual object createNew()
    {
        return null;
    }

    /// <summary>
    /// Copies the slot references and the flag bits. An object that is not a DrxPropertyValue is
    /// ignored, and context is unused.
    /// </summary>
    public virtual void copyFrom(object obj, int context)
    {
        if (obj is DrxPropertyValue drxPropertyValue)
        {
            mValueInitial = drxPropertyValue.mValueInitial;
            mValueCurrent = drxPropertyValue.mValueCurrent;
            mValueCustom = drxPropertyValue.mValueCustom;
            mStatus.op_Assign(drxPropertyValue.mStatus);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Compares references, not text: the marker instance from getValueMultiple matches, but a
    /// string built at runtime with the same characters does not.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isValueMultiple(object value)
    {
        if (value == null)
        {
            return false;
        }
        return (byte)(((object)msValueMultiple == value) ? 1 : 0) != 0;
    }

    public static string getValueMultiple()
    {
        return msValueMultiple;
    }

    [IndexerName("Status")]
    public bool this[PropertyStatus status] {
        [return: MarshalAs(UnmanagedType.U1)]
        get {
            // The cast to uint turns a negative status into a large number, so only statuses 0 to
            // 9 are used. Any other status reads as false, and writes to it are ignored.
            if ((uint)(int)status <= 9u)
            {
                bool result = mStatus.isModified((uint)status);
                GC.KeepAlive(this);
                return result;
            }
            return false;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set {
            if ((uint)(int)status <= 9u)
            {
                mStatus.setModified((uint)status, value);
                GC.KeepAlive(this);
            }
        }
    }

    public object ValueInitial {
        get { return mValueInitial; }
        set { mValueInitial = value; }
    }

    public object ValueCurrent {
        get { return mValueCurrent; }
        set { mValueCurrent = value; }
    }

    public object ValueCustom {
        get { return mValueCustom; }
        set { mValueCustom = value; }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // mStatus is disposed in finally, so it is released even if cleanup throws.
            try {cleanup(); }
            finally {
                ((IDisposable)mStatus).Dispose();
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

}
