/*
 * Extends layer cache data with two owned face arrays for a roof layer's exterior and interior
 * faces, exposed read-only so callers fill the same instances.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData;

using System.Runtime.InteropServices;

public class BrxCacheRoofLayerData : BrxCacheLayerData
{
    /// <summary>
    /// Both arrays are created with the object and released only on the Dispose(true) path.
    /// </summary>
    private readonly FaceArray mExteriorFacesWS = new FaceArray();
    private readonly FaceArray mInteriorFacesWS = new FaceArray();

    private void cleanup()
    {
    }

    public ResultStatus getExteriorInteriorFaces()
    {
        return ResultStatus.kOk;
    }

    public FaceArray ExteriorFacesWS => mExteriorFacesWS;
    public FaceArray InteriorFacesWS => mInteriorFacesWS;

    /// <summary>
    /// Teardown order is cleanup, base, interior faces, then exterior faces; each step sits in a
    /// finally so later ones run even when an earlier one throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
                cleanup();
            }
            finally
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        mInteriorFacesWS.Dispose();
                    }
                    finally
                    {
                        mExteriorFacesWS.Dispose();
                    }
                }
            }
        }
        else
        {
            base.Dispose(disposing);
        }
    }
}
