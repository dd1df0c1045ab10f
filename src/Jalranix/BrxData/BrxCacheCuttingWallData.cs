/*
 * Holds one cached pairing of a cutting wall's BrxElementId with a BrxSolid, and owns that solid:
 * disposing this object disposes the solid and clears the field.
 */
using Jalranix.BrxDataManagers;
using Autodesk.Revit.DB;
using System;

namespace Jalranix.BrxData;

using Jalranix.BrxGeometry;
using System.Runtime.InteropServices;

public class BrxCacheCuttingWallData : IDisposable
{
    private BrxElementId mCuttingWallId;
    private BrxSolid mSolid;

    public BrxCacheCuttingWallData()
    {
        mSolid = null;
    }

    public BrxElementId CuttingWallId
    {
        get => mCuttingWallId;
        set => mCuttingWallId = value;
    }

    public BrxSolid Solid
    {
        get => mSolid;
        set => mSolid = value;
    }

    /// <summary>
    /// A second call finds mSolid null and does nothing for it; the Solid setter replaces the field
    /// without disposing the solid it held before.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            var solid = mSolid;
            if (solid != null)
            {
                solid.Dispose();
                mSolid = null;
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
