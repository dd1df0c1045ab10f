/*
 * Holds cached geometry, materials, flags and quantities for a group of parts identified by
 * mPartIds. computeGeometryForMembraneLayer fills the sliced-geometry fields for a membrane layer.
 * It borrows solids from the nearest sufficiently thick neighbouring layer of the wall, decides
 * which side to keep, slices the neighbour's solid along an offset of the wall location curve, and
 * collects the faces lying on top of the final slice curve. The remaining fields are set from
 * outside through plain properties, and Dispose releases the containers created by the field
 * initializers.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Location = Jalranix.BrxEnums.Location;

namespace Jalranix.BrxData
{
  public class BrxCachePartData : IDisposable
  {
    /// <summary>
    /// Created here and disposed in Dispose together with the two face arrays.
    /// </summary>
    private readonly BrxElementIdArray mPartIds = new BrxElementIdArray();
    private BrxSolid mSolid;
    private BrxSolid mSolidWithoutWrap;
    private BrxSolid mSolidWithoutSubstraction;
    private BrxSolid mSolidWithoutSubstractionSliced;
    private BrxSolid mSolidSliced;
    private BrxSolid mSolidSlicedWithoutWrap;
    private BrxSolid mSolidOfExcludedPart;
    /// <summary>
    /// Filled by computeGeometryForMembraneLayer from the kept sliced piece; exposed read-only, so
    /// callers cannot swap the instance.
    /// </summary>
    private readonly FaceArray mFacesWithoutSubstractionSliced = new FaceArray();
    private readonly FaceArray mFacesSliced = new FaceArray();
    /// <summary>
    /// Written through ref by the offset helpers, so after a successful
    /// computeGeometryForMembraneLayer it holds the final, re-offset slice curve.
    /// </summary>
    private Curve mSliceCurve;
    private XYZ mSliceNormal;

    private BrxElementId mMaterial;
    private BrxElementId mMaterialByLayer;

    private bool mbIsMembraneLayer;
    private bool mbIsStructuralDeck;
    private bool mbIsExcluded;
    private bool mbIsModified;
    private bool mbIsPartFromWallSweep;

    private double mdArea;
    private double mdVolume;

    private BrxElementId mMaterialFromOriginalPart;
    private string msConstruction;

    private short mComponentCount;

    /// <summary>
    /// nLayerIndex indexes both cacheWallData.Layers and the compound structure's layers. Returns
    /// kFail when cacheWallData is null, when no neighbouring layer supplies a solid, or when a
    /// curve offset yields null. A failure after slicing starts can leave mSliceCurve and
    /// mSolidWithoutSubstractionSliced already changed.
    /// </summary>
    public ResultStatus computeGeometryForMembraneLayer(BrxCacheWallData cacheWallData, Curve wallLocationCurve, CompoundStructure structure, int nLayerIndex)
    {
      BrxSolid solidLayer0 = null;
      BrxSolid solidLayer1 = null;
      BrxSolid solidWrapLayerToKeep;
      BrxSolid solidLayerSliced0;

      Location locationToKeep;

      BrxSolid solidWithoutSubstractionSliced2 = null;
      BrxSolid internalSolid = null;

      // The length 0.001 m converted to feet. Layers not thicker than this are skipped as
      // neighbours, and the first curve offset uses it as its distance.
      double dTolerance = BrxContext.currentContext().units().convertMeterToFeetLength(0.001);
      
      if (cacheWallData == null)
      {
        return ResultStatus.kFail; 
      }
      
      int nCount = cacheWallData.Layers.Count;

      // Set before the later failure checks, so a kFail past this point still leaves the part
      // marked as a membrane layer.
      mbIsMembraneLayer = true;

      solidWrapLayerToKeep = null;
      locationToKeep = Location.kFull;

      // Searches upward for the first layer after nLayerIndex whose thickness exceeds the
      // tolerance, passing over null entries and layers without type data.
      BrxCacheLayerData upperLayerData = null;
      int i = nLayerIndex + 1; 
      while (i < nCount)
      {
        upperLayerData = cacheWallData.Layers[i];
        if (upperLayerData != null && upperLayerData.TypeLayerData != null && BrxUtilDb.isBigger(upperLayerData.TypeLayerData.Thickness, dTolerance))
        {
          break;
        }
        ++i;
      }
      // computeSolids must run before the three solids are read; the locals hold references to
      // that layer's own solids.
      if (i < nCount)
      {
        upperLayerData.computeSolids();
        solidLayer0 = upperLayerData.SolidWithoutSubstraction;
        solidWrapLayerToKeep = upperLayerData.SolidWithoutWrap;
        solidLayer1 = upperLayerData.Solid;
      }

      // Falls back to the nearest thick layer below only when the upper search gave no valid
      // solid, and the kept side then starts as kInside instead of kFull. If an upper layer was
      // found but no lower one qualifies, the upper layer's solids stay in use.
      if (!BrxSolid.isValid(solidLayer0))
      {
        locationToKeep = Location.kInside;

        BrxCacheLayerData lowerLayerData = null;
        i = nLayerIndex - 1;
        while (i >= 0)
        {
          lowerLayerData = cacheWallData.Layers[i];
          if (lowerLayerData != null && lowerLayerData.TypeLayerData != null && BrxUtilDb.isBigger(lowerLayerData.TypeLayerData.Thickness, dTolerance))
          {
            break;
          }
          --i;
        }
        if (i >= 0)
        {
          lowerLayerData.computeSolids();
          solidLayer0 = lowerLayerData.SolidWithoutSubstraction;
          solidWrapLayerToKeep = lowerLayerData.SolidWithoutWrap;
          solidLayer1 = lowerLayerData.Solid;
        }
      }
      // Only null is rejected here; a non-null solid that failed the validity check continues.
      if (solidLayer0 == null)
      {
        return ResultStatus.kFail; 
      }

      // Sums widths of compound layers 0 through nLayerIndex + 1, clamped to the layer count. If
      // the sum exceeds half the total width plus 1E-06, the kept side flips: kFull becomes
      // kInside and anything else becomes kFull. For example, widths 0.2, 0.01, 0.3, 0.1 with
      // nLayerIndex 1 sum to 0.51, which exceeds 0.305 (half of 0.61), so the side flips.
      if (structure != null)
      {
        double dWidthSum = 0.0;
        IList<CompoundStructureLayer> compoundStructureLayers = structure.GetLayers();
        int j = 0;
        int nIndexEnd;
        if (nLayerIndex + 2 < compoundStructureLayers.Count)
          nIndexEnd = nLayerIndex + 2;
        else
          nIndexEnd = compoundStructureLayers.Count;
        // The guard makes the do-while act as a plain loop that does nothing when nIndexEnd is 0.
        if (j < nIndexEnd)
        {
          do
          {
            if (compoundStructureLayers[j] != null)
              dWidthSum = compoundStructureLayers[j].Width + dWidthSum;
            ++j;
          }
          while (j < nIndexEnd);
        }
        if (dWidthSum > (double) (structure.GetWidth() * 0.5) + 1E-06)
          locationToKeep = locationToKeep != Location.kFull ? Location.kFull : Location.kInside;
      }

      if (wallLocationCurve != null)
      {
        // Offsets by the tolerance against the neighbour's wrap solid when there is one, otherwise
        // against solidLayer0.
        Jalranix.BrxUtils.BrxGeometryUtils.getLocationCurveOffset(wallLocationCurve, solidWrapLayerToKeep != null ? solidWrapLayerToKeep : solidLayer0, locationToKeep, dTolerance, true, ref mSliceCurve);

        if (mSliceCurve == null) 
        {
          return ResultStatus.kFail; 
        }

        mSolidWithoutSubstractionSliced = null;
        solidLayerSliced0 = null;
        internalSolid = null;

        // The slice can yield two pieces, and the valid one with the smaller volume is kept. For
        // example, volumes 2.0 and 5.0 keep the 2.0 piece. When neither piece is valid, the
        // unsliced solidLayer0 is used.
        solidLayer0.slice(mSliceCurve, XYZ.BasisZ, true, ref solidLayerSliced0, ref internalSolid);

        if (BrxSolid.isValid(solidLayerSliced0) && BrxSolid.isValid(internalSolid))
        {
          mSolidWithoutSubstractionSliced = solidLayerSliced0.Volume < internalSolid.Volume ? solidLayerSliced0 : internalSolid;
        }
        else
        {
          mSolidWithoutSubstractionSliced = BrxSolid.isValid(solidLayerSliced0) ? solidLayerSliced0 : internalSolid;
        }
        if (!BrxSolid.isValid(mSolidWithoutSubstractionSliced))
          mSolidWithoutSubstractionSliced = solidLayer0;

        if (mSolidWithoutSubstractionSliced == null)
        {
          return ResultStatus.kFail; 
        }

        // This second offset uses zero distance and replaces the tolerance-shifted curve that was
        // used for slicing.
        BrxGeometryUtils.getLocationCurveOffset(wallLocationCurve, solidWrapLayerToKeep != null ? solidWrapLayerToKeep : solidLayer0, locationToKeep, 0.0, true, ref mSliceCurve);

        if (mSliceCurve == null) 
        {
          return ResultStatus.kFail; 
        }

        // Takes the slice curve's midpoint at normalized parameter 0.5 and projects it onto the
        // wall location curve. The difference between the two points, with the wall curve's own
        // midpoint, goes to getCurveOffset, which rewrites mSliceCurve. If the projection returns
        // null, the zero-offset curve is kept.
        XYZ vec = mSliceCurve.Evaluate(0.5, true);
        IntersectionResult intersectionResult = wallLocationCurve.Project(vec);
        if (intersectionResult != null)
          BrxGeometryUtils.getCurveOffset(wallLocationCurve, vec - intersectionResult.XYZPoint, wallLocationCurve.Evaluate(0.5, true), ref mSliceCurve);

        if (mSliceCurve == null) 
        {
          return ResultStatus.kFail; 
        }

        // Collects the faces of the kept piece that lie on top of the slice curve along Z.
        mSolidWithoutSubstractionSliced.getFacesOnTopOfCurve(mSliceCurve, XYZ.BasisZ, true, false, mFacesWithoutSubstractionSliced);

        // Slices the neighbour's full solid along the same curve, falling back to the unsliced
        // full solid when the slice is invalid. mFacesSliced gets nothing when the full solid
        // itself is invalid.
        if (BrxSolid.isValid(solidLayer1))
        {
          solidLayer1.slice(mSliceCurve, XYZ.BasisZ, ref solidWithoutSubstractionSliced2);

          if (BrxSolid.isValid(solidWithoutSubstractionSliced2))
            solidWithoutSubstractionSliced2.getFacesOnTopOfCurve(mSliceCurve, XYZ.BasisZ, true, false, mFacesSliced);
          else
            solidLayer1.getFacesOnTopOfCurve(mSliceCurve, XYZ.BasisZ, true, false, mFacesSliced);
        }
      }
      else
      {
        // Without a wall location curve nothing is sliced: the neighbour's solid is kept whole,
        // and mSliceCurve and both face arrays are left unchanged.
        mSolidWithoutSubstractionSliced = solidLayer0;
      }

      return ResultStatus.kOk;
    }

    public BrxElementIdArray PartIds
    {
      get { 
        return mPartIds;
      }
    }

    /// <summary>
    /// Swaps the reference without disposing the previous solid, like the other solid setters here.
    /// </summary>
    public BrxSolid Solid
    {
      get {
        return mSolid;
      }
      
      set {
        mSolid = value;
      }
    }

    public BrxSolid SolidWithoutWrap
    {
      get {
        return mSolidWithoutWrap;
      }
      
      set {
        mSolidWithoutWrap = value;
      }
    }

    public BrxSolid SolidWithoutSubstraction
    {
      get {
        return mSolidWithoutSubstraction;
      }
      
      set {
        mSolidWithoutSubstraction = value;
      }
    }

    /// <summary>
    /// Also written by computeGeometryForMembraneLayer, where it can be the very object owned by a
    /// neighbouring layer.
    /// </summary>
    public BrxSolid SolidWithoutSubstractionSliced
    {
      get {
        return mSolidWithoutSubstractionSliced;
      }
      
      set {
        mSolidWithoutSubstractionSliced = value;
      }
    }

    public BrxSolid SolidSliced
    {
      get {
        return mSolidSliced;
      }
      
      set {
        mSolidSliced = value;
      }
    }

    public BrxSolid SolidSlicedWithoutWrap
    {
      get {
        return mSolidSlicedWithoutWrap;
      }
      
      set {
        mSolidSlicedWithoutWrap = value;
      }
    }

    public BrxSolid SolidOfExcludedPart
    {
      get {
        return mSolidOfExcludedPart;
      }
      
      set {
        mSolidOfExcludedPart = value;
      }
    }

    public FaceArray FacesWithoutSubstractionSliced
    {
      get {
        return mFacesWithoutSubstractionSliced;
      }
    }

    public FaceArray FacesSliced
    {
      get {
        return mFacesSliced;
      }
    }

    public Curve SliceCurve
    {
      get {
        return mSliceCurve;
      }
      
      set {
        mSliceCurve = value;
      }
    }

    public XYZ SliceNormal
    {
      get {
        return mSliceNormal;
      }
      
      set {
        mSliceNormal = value;
      }
    }

    /// <summary>
    /// Compared with ElementIds by BrxCachePartDataArray when looking up and grouping parts.
    /// </summary>
    public BrxElementId Material
    {
      get {
        return mMaterial;
      }
      
      set {
        mMaterial = value;
      }
    }

    public BrxElementId MaterialByLayer
    {
      get {
        return mMaterialByLayer;
      }
      
      set {
        mMaterialByLayer = value;
      }
    }

    public bool IsMembraneLayer
    {
      // Marshals the flag as a single byte, as on the other bool properties.
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return mbIsMembraneLayer;
      }
      
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set {
        mbIsMembraneLayer = value;
      }
    }

    public bool IsStructuralDeck
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return mbIsStructuralDeck;
      }
      
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set {
        mbIsStructuralDeck = value;
      }
    }

    public bool IsExcluded
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return mbIsExcluded;
      }
      
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set {
        mbIsExcluded = value;
      }
    }

    public bool IsModified
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return mbIsModified;
      }
      
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set {
        mbIsModified = value;
      }
    }

    public bool IsPartFromWallSweep
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        return mbIsPartFromWallSweep;
      }
      
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set {
        mbIsPartFromWallSweep = value;
      }
    }


    public double Area
    {
      get {
        return mdArea;
      }
      
      set {
        mdArea = value;
      }
    }

    public double Volume
    {
      get {
        return mdVolume;
      }
      
      set {
        mdVolume = value;
      }
    }

    public BrxElementId MaterialFromOriginalPart
    {
      get {
        return mMaterialFromOriginalPart;
      }
      
      set {
        mMaterialFromOriginalPart = value;
      }
    }

    public string Construction
    {
      get {
        return msConstruction;
      }
      
      set {
        msConstruction = value;
      }
    }

    public short ComponentCount
    {
      get {
        return mComponentCount;
      }
      
      set {
        mComponentCount = value;
      }
    }

    /// <summary>
    /// Disposes only the objects created by the field initializers. Solids and curves assigned from
    /// outside or borrowed from neighbouring layers are not released here.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          mFacesSliced.Dispose();
          mFacesWithoutSubstractionSliced.Dispose();
          mPartIds?.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
