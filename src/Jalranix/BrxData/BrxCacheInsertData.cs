/*
 * Holds cached data for one insert in a wall: an integer LayerDataSet value and two optional
 * reveal solids, all set by callers. Element identity and disposal come from BrxCacheElementData.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxGeometry;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData;

using System.Runtime.InteropServices;

public class BrxCacheInsertData : BrxCacheElementData
{
    private int mnLayerDataSet;
    private BrxSolid mSolidExtReveal;
    private BrxSolid mSolidIntReveal;

    public BrxCacheInsertData()
    {
        // If anything inside the try throws, the flag stays false and the base part is disposed
        // before the exception leaves the constructor.
        var ok = false;
        try
        {
            mnLayerDataSet = 0;
            mSolidExtReveal = null;
            mSolidIntReveal = null;
            ok = true;
        }
        finally
        {
            if (!ok)
                base.Dispose(true);
        }
    }

    private void cleanup()
    {
    }

    public int LayerDataSet
    {
        get => mnLayerDataSet;
        set => mnLayerDataSet = value;
    }

    public BrxSolid SolidExtReveal
    {
        get => mSolidExtReveal;
        set => mSolidExtReveal = value;
    }

    public BrxSolid SolidIntReveal
    {
        get => mSolidIntReveal;
        set => mSolidIntReveal = value;
    }

    /// <summary>
    /// Disposal runs cleanup and then always reaches base.Dispose(true) through the finally; the
    /// non-disposing path only forwards to the base.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
            try
            {
                cleanup();
            }
            finally
            {
                base.Dispose(true);
            }
        else
            base.Dispose(disposing);
    }
}
