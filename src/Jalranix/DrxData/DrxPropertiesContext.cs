/*
 * Carries the state for a property operation: the property array set being worked on, an add flag,
 * an integer type that starts at -1, and caller-defined extra data. op_Assign copies all four
 * fields from another context, and cleanup on dispose has nothing to release.
 */
using Jalranix.DrxData.DrxProperties;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData;

public class DrxPropertiesContext : IDisposable
{
    protected DrxPropertyArrayArray mProperties;
    protected bool mAdd;
    protected int mType;
    protected object mExtraData;

    public DrxPropertiesContext(DrxPropertyArrayArray properties)
    {
        mProperties = properties;
        mAdd = false;
        mType = -1;
        mExtraData = null;
    }

    private void cleanup()
    {

    }

    [SpecialName]
    public void op_Assign(DrxPropertiesContext data)
    {
        if (data != null)
        {
            mProperties = data.mProperties;
            mAdd = data.mAdd;
            mType = data.mType;
            mExtraData = data.mExtraData;
        }
    }

    public DrxPropertyArrayArray Properties {
        get { return mProperties; }
        set { mProperties = value; }
    }

    public bool Add {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return mAdd; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { mAdd = value; }
    }

    public int Type {
        get { return mType; }
        set { mType = value; }
    }

    public object ExtraData {
        get { return mExtraData; }
        set { mExtraData = value; }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            cleanup();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

}
