/*
 * Wraps generic lists of int, Int64 and double with comma-joined text output, bulk appends that
 * can skip values already present, and repeated appends. BrxDoubleArray can also format its values
 * through the shared BrxUtilDb.unitConverter, whose base type BrxUnitBase defines the conversion
 * methods and returns kNotImplementable from each one. BrxInt64DoubleId holds an Int64/double pair
 * and, under context 10, compares and identifies itself by the double part through
 * BrxUtilDb.compare.
 */
namespace Jalranix.BrxUtils;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

////////////////////////////////////////////////////////////////////////////////////////////////////

[DefaultMember("Item")]
public class BrxIntArray : List<int> // int
{
    public BrxIntArray()
    {}

    /// <summary>
    /// Only items before the last get a trailing ", ", so [1, 2, 3] gives "1, 2, 3". An empty list
    /// returns null, not "".
    /// </summary>
    public override string ToString()
    {
        int i = 0;
        string s = null;

        for (; i < Count - 1; ++i)
            s += string.Format("{0}, ", this[i]);

        if (i < Count)
            s += string.Format("{0}", this[i]);

        return s;
    }

    /// <summary>
    /// When unique, each candidate is checked with a linear Contains against this list, including
    /// items added earlier in the same call, so duplicates inside range collapse too: [1] plus [2,
    /// 2, 1] gives [1, 2]. Both paths return kOk.
    /// </summary>
    virtual public ResultStatus addRange(BrxIntArray range, [MarshalAs(UnmanagedType.U1)] bool bOnlyUnique)
    {
        if (false == bOnlyUnique)
        {
            this.AddRange(range);
        }
        else
        {
            for (int i = 0, ilen = range.Count; i < ilen; ++i)
            {
                if (false == this.Contains(range[i]))
                    this.Add(range[i]);
            }
        }

        return ResultStatus.kOk;
    }

    /// <summary>
    /// Appends nValue nCount times, so add(7, 3) appends 7, 7, 7. Zero or negative counts add
    /// nothing.
    /// </summary>
    public void add(int nValue, int nCount)
    {
        if (0 < nCount)
        {
            for (int i = nCount; i > 0; --i)
                this.Add(nValue);
        }
    }
}

[DefaultMember("Item")]
public class BrxInt64Array : List<Int64> // long
{
    public BrxInt64Array()
    {}

    public override string ToString()
    {
        int i = 0;
        string s = null;

        for (; i < Count - 1; ++i)
            s += string.Format("{0}, ", this[i]);

        if (i < Count)
            s += string.Format("{0}", this[i]);

        return s;
    }

    /// <summary>
    /// Same rule as the int version: unique mode skips values already present, including ones added
    /// earlier in this call.
    /// </summary>
    virtual public ResultStatus addRange(BrxInt64Array range, [MarshalAs(UnmanagedType.U1)] bool bOnlyUnique)
    {
        if (false == bOnlyUnique)
        {
            this.AddRange(range);
        }
        else
        {
            for (int i = 0, ilen = range.Count; i < ilen; ++i)
            {
                if (false == this.Contains(range[i]))
                    this.Add(range[i]);
            }
        }

        return ResultStatus.kOk;
    }

    public void add(Int64 nValue, int nCount)
    {
        if (0 < nCount)
        {
            for (int i = nCount; i > 0; --i)
                this.Add(nValue);
        }
    }
}

public class BrxInt64DoubleId : BrxIData
{
    public Int64 miId1; // long
    public double mdId2;

    public BrxInt64DoubleId()
    {
        miId1 = 0;
        mdId2 = 0.0;
    }

    /// <summary>
    /// Context -1 falls back to the one-argument CompareTo, which returns -1. A null obj, an
    /// unmatched type or any context other than 10 yields -2. Context 10 compares Id2 against
    /// another instance's Id2 or against a boxed double, and casts the CompareStatus to int.
    /// </summary>
    new virtual public int CompareTo(object obj, int context)
    {
        if (-1 == context)
            return CompareTo(obj);

        if (null == obj)
            return -2;

        if (10 == context && obj is BrxInt64DoubleId)
        {
            CompareStatus result = BrxUtilDb.compare(Id2, (obj as BrxInt64DoubleId).Id2);
            GC.KeepAlive(this);
            return (int)result;
        }
        else if (10 == context && ReferenceEquals(obj.GetType(), typeof(double)))
        {
            CompareStatus result = BrxUtilDb.compare(Id2, (double)obj);
            GC.KeepAlive(this);
            return (int)result;
        }

        return -2;
    }

    new virtual public int CompareTo(object obj)
    {
        return -1;
    }

    /// <summary>
    /// Context 10 returns Id2 boxed as the key, matching the field CompareTo uses in that context.
    /// Any other context returns null.
    /// </summary>
    new virtual public object getDataId(int context)
    {
        if (10 == context)
            return Id2;

        return null;
    }

    new virtual public object createNew(NewDataType newDataType)
    {
        return new BrxInt64DoubleId();
    }

    /// <summary>
    /// Copies both ids only when obj is a BrxInt64DoubleId. Otherwise this object stays unchanged.
    /// </summary>
    new virtual public void copyFrom(object obj, int context)
    {
        BrxInt64DoubleId srcData = obj as BrxInt64DoubleId;
        if (null != srcData)
        {
            miId1 = srcData.miId1;
            mdId2 = srcData.mdId2;
        }
    }

    public Int64 Id1 // long
    {
        get { return miId1; }
        set { miId1 = value; }
    }
    public double Id2
    {
        get { return mdId2; }
        set { mdId2 = value; }
    }
}

[DefaultMember("Item")]
public class BrxDoubleArray : List<double>
{
    public BrxDoubleArray()
    {}

    public override string ToString()
    {
        int i = 0;
        string s = null;

        for (; i < Count - 1; ++i)
            s += string.Format("{0}, ", this[i]);

        if (i < Count)
            s += string.Format("{0}", this[i]);

        return s;
    }

    virtual public ResultStatus addRange(BrxDoubleArray range, [MarshalAs(UnmanagedType.U1)] bool bOnlyUnique)
    {
        if (false == bOnlyUnique)
        {
            this.AddRange(range);
        }
        else
        {
            for (int i = 0, ilen = range.Count; i < ilen; ++i)
            {
                if (false == this.Contains(range[i]))
                    this.Add(range[i]);
            }
        }

        return ResultStatus.kOk;
    }

    /// <summary>
    /// Returns "" when no converter is set. Otherwise each value's text is joined with "; ", so two
    /// values give "a; b".
    /// </summary>
    public string formatText(Units unit)
    {
        string ret = "";
        string sVal = null;
        if (null == BrxUtilDb.unitConverter)
            return ret;

        int ilen = Count;
        for (int i = 0; i < ilen; i++)
        {
            double val = this[i];
            // sVal is declared outside the loop and passed by ref, so it carries over between
            // iterations.
            BrxUtilDb.unitConverter.toString(unit, val, ref sVal);
            if (i > 0) {
                ret += "; ";
            }
            ret += sVal;
        }

        return ret;
    }
};

/////////////////////////////////////////////////////////////////////////////

public class BrxUnitBase
{
    public BrxUnitBase()
    {
        using (var tolerance = new BrxTolerance(1e-12))
        {
        }
    }

    /// <summary>
    /// The default conversions leave their ref arguments untouched and report kNotImplementable, so
    /// a converter has to override them to produce output.
    /// </summary>
    virtual public ResultStatus toString(Units unitType, double value, ref string str)
    {
        return ResultStatus.kNotImplementable;
    }

    virtual public ResultStatus fromString(Units unitType, string str, ref double newVal)
    {
        return ResultStatus.kNotImplementable;
    }

    virtual public ResultStatus fromDouble(Units unitType, double val, ref double newVal)
    {
        return ResultStatus.kNotImplementable;
    }

    /// <summary>
    /// The default returns an empty string whatever the value and rounding.
    /// </summary>
    virtual public string formatDoubleForUI(double value, double rounding)
    {
        return "";
    }

    virtual public string getUnitSymbol(Units unitType) {
        return "";
    }
};
