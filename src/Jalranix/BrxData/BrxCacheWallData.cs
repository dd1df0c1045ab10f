/*
 * Caches what is computed for one element handled as a wall within a calculation context: its
 * per-layer data, its inserts, the walls and elements that cut or join it, a solid with
 * crossing-wall cuts, and status flags. getCacheWallData finds the entry by element id, or builds
 * it from the type's cached layer data and registers it; the type entry must already exist in the
 * same context. Most members are plain storage filled by other code. The class owns its arrays and
 * solid and releases them in Dispose.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    using System.Runtime.InteropServices;

    public class BrxCacheWallData : BrxCacheLayeredElementData
    {
        /// <summary>
        /// One entry per non-null type layer, in type-layer order; because null type layers are
        /// skipped, an index here can differ from the same layer's index in
        /// ElementTypeData.TypeLayers.
        /// </summary>
        private readonly BrxCacheLayerDataArray mLayers = new BrxCacheLayerDataArray();
        private readonly BrxCacheInsertDataArray mInserts = new BrxCacheInsertDataArray();
        /// <summary>
        /// A second insert list, separate from mInserts; the add, get and remove methods below work
        /// on mInserts only.
        /// </summary>
        private readonly BrxCacheInsertDataArray mSweepRevealInsertDataArray = new BrxCacheInsertDataArray();
        /// <summary>
        /// Points at the type entry held by the calculation context; it is shared, not owned, and
        /// Dispose does not release it.
        /// </summary>
        private BrxCacheElementTypeData mElementTypeData;
        private readonly List<BrxCacheCuttingWallData> mIntersectingWalls = new List<BrxCacheCuttingWallData>();
        private readonly BrxElementIdArray mIntersectingElements = new BrxElementIdArray();
        private readonly BrxElementIdArray mEndsJoiningWallsIdsS = new BrxElementIdArray();
        private readonly BrxElementIdArray mEndsJoiningWallsIdsE = new BrxElementIdArray();
        private bool mbMembraneLayerSet;
        private bool mbComputed;
        private bool mbOriginalWithParts;
        private bool mbWallHasLocationCurve;
        private bool mbIsValid;
        private BrxElementId mHost;
        private bool mbIsInPlace;
        private bool mbIsVoidInPlace;
        /// <summary>
        /// Owned solid; setSolidWithCrossedWallsCuts assigns into it rather than replacing it, so
        /// references obtained from the property stay valid.
        /// </summary>
        private readonly BrxSolid mSolidWithCrossedWallCuts = new BrxSolid();
        private readonly CurveArray mSliceingCurves = new CurveArray();

        /// <summary>
        /// Empties the layer list and the intersecting-element ids before the owned members are
        /// disposed; Clear does not dispose the removed entries.
        /// </summary>
        private void cleanup()
        {
            mLayers.Clear();
            mIntersectingElements.Clear();
        }

        /// <summary>
        /// Returns null for a null element, a missing calculation context, or a missing entry when
        /// not creating. Creation needs the element's type to resolve to an ElementType whose
        /// BrxCacheElementTypeData is already cached. This method does not create that entry, so
        /// BrxCacheElementTypeData.getElementTypeData must run first for the type.
        /// </summary>
        public static BrxCacheWallData getCacheWallData(Element elem, [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist)
        {
            if (elem == null)
                return null;

            var cacheData = BrxBuildingBookManager.instance().CalculationContextData;
            if (cacheData == null)
                return null;

            var wallData = cacheData.getElementCacheData(elem.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;

            // Nothing is cached on the early-null paths below; the new entry is registered only
            // after it is fully built.
            if (bCreateIfNotExist && wallData == null)
            {
                var eleType = BrxElementId.getElement(elem.GetTypeId()) as ElementType;
                if (eleType == null)
                    return null;

                var elementTypeData = cacheData.getElementCacheData(eleType.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheElementTypeData;
                if (elementTypeData == null)
                    return null;

                wallData = new BrxCacheWallData();
                if (wallData == null)
                    return null;

                wallData.mElementId.setElement(elem.Id);
                // getBody runs before the in-place test because that test reads mSolid.
                wallData.getBody();

                // Only an element whose runtime type is exactly FamilyInstance is marked in-place;
                // one whose solid has zero or negative volume, for example 0.0, is also marked as
                // a void in-place element.
                if (elem.GetType() == typeof(FamilyInstance))
                {
                    wallData.mbIsInPlace = true;
                    if (wallData.mSolid.Volume <= 0.0)
                        wallData.mbIsVoidInPlace = true;
                }

                wallData.mElementTypeData = elementTypeData;

                var typeLayersCount = elementTypeData.TypeLayers.Count;
                // Each wall layer is linked to its type layer rather than copying its values, so
                // both read the same thickness, material and function.
                for (var i = 0; i < typeLayersCount; i++)
                {
                    var layerData = new BrxCacheLayerData();
                    if (layerData == null)
                        continue;

                    var typeLayer = elementTypeData.TypeLayers[i];
                    if (typeLayer == null)
                        continue;

                    layerData.TypeLayerData = typeLayer;
                    wallData.mLayers.Add(layerData);
                }

                cacheData.addElementCacheData(wallData, BrxBuildingBookCalculationContextData.ECacheDataType.kElement);
                return wallData;
            }
            return wallData;
        }

        /// <summary>
        /// Returns kFail for a null material id or a wall without type data; otherwise the index
        /// refers to ElementTypeData.TypeLayers, not to Layers.
        /// </summary>
        public ResultStatus findLayerByMaterial(ElementId materialId, ref int index)
        {
            BrxCacheElementTypeData typeData;
            if (materialId == null)
                return ResultStatus.kFail;

            typeData = this.mElementTypeData;
            if (typeData == null)
                return ResultStatus.kFail;

            return typeData.TypeLayers.findLayerByMaterial(materialId, ref index);
        }
        /// <summary>
        /// Appends without a duplicate check and accepts null, so getInsertCacheData and
        /// removeInsertCacheData act on the first matching entry.
        /// </summary>
        public ResultStatus addInsertCacheData(BrxCacheInsertData insertData)
        {
            mInserts.Add(insertData);
            return ResultStatus.kOk;
        }
        public BrxCacheInsertData getInsertCacheData(ElementId elemId)
        {
            foreach (var insert in mInserts)
            {
                if (insert != null && insert.ElementId.CompareTo(elemId) == 0)
                    return insert;
            }
            return null;
        }
        /// <summary>
        /// index is raised before each test, so on a match it equals the matched entry's position;
        /// only that first match is removed, and a missing id removes nothing.
        /// </summary>
        public BrxCacheInsertData removeInsertCacheData(ElementId elemId)
        {
            int index = -1;
            var found = false;
            foreach (var insert in mInserts)
            {
                index++;
                if (insert != null && insert.ElementId.CompareTo(elemId) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (found)
                mInserts.RemoveAt(index);
            return null;
        }
        /// <summary>
        /// Counts non-excluded parts over all layers except membrane layers, ignoring null layers
        /// and parts, and reports true when the count is zero, which includes a wall with no
        /// layers. Example: a membrane layer with one included part and a core layer with two
        /// excluded parts give a count of zero, so the result is true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isAllPartsExcluded()
        {
            var layerCount = mLayers.Count;
            var notExcludedPartCount = 0;
            for (var i = 0; i < layerCount; i++)
            {
                var layerData = mLayers[i];
                if (layerData == null)
                    continue;

                if (layerData.TypeLayerData != null && layerData.TypeLayerData.isMembraneLayer())
                    continue;

                var partCount = layerData.Parts.Count;
                for (var j = 0; j < partCount; j++)
                {
                    var partData = layerData.Parts[j];
                    if (partData != null && !partData.IsExcluded)
                        notExcludedPartCount++;
                }
            }
            return notExcludedPartCount == 0;
        }
        /// <summary>
        /// Copies pSolid into the owned solid through op_Assign and always reports kOk.
        /// </summary>
        public ResultStatus setSolidWithCrossedWallsCuts(BrxSolid pSolid)
        {
            mSolidWithCrossedWallCuts.op_Assign(pSolid);
            return ResultStatus.kOk;
        }

        public BrxSolid SolidWithCrossedWallCuts => mSolidWithCrossedWallCuts;

        public BrxCacheLayerDataArray Layers => mLayers;

        public BrxCacheInsertDataArray Inserts => mInserts;

        public BrxCacheInsertDataArray SweepRevealInsertDataArray => mSweepRevealInsertDataArray;
        public BrxCacheElementTypeData ElementTypeData
        {
            get => mElementTypeData;
            set => mElementTypeData = value;
        }
        public List<BrxCacheCuttingWallData> IntersectingWalls => mIntersectingWalls;

        public BrxElementIdArray IntersectingElements => mIntersectingElements;

        public BrxElementIdArray EndsJoiningWallsIdsS => mEndsJoiningWallsIdsS;

        public BrxElementIdArray EndsJoiningWallsIdsE => mEndsJoiningWallsIdsE;

        /// <summary>
        /// MembraneLayerSet, Computed, OriginalWithParts, WallHasLocationCurve and IsValid are
        /// plain flags set by other code; only IsInPlace and IsVoidInPlace are set in this class.
        /// </summary>
        public bool MembraneLayerSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbMembraneLayerSet;
            [param: MarshalAs(UnmanagedType.U1)] set => mbMembraneLayerSet = value;
        }

        public bool Computed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbComputed;
            [param: MarshalAs(UnmanagedType.U1)] set => mbComputed = value;
        }

        public bool OriginalWithParts
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbOriginalWithParts;
            [param: MarshalAs(UnmanagedType.U1)] set => mbOriginalWithParts = value;
        }

        public bool WallHasLocationCurve
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbWallHasLocationCurve;
            [param: MarshalAs(UnmanagedType.U1)] set => mbWallHasLocationCurve = value;
        }

        public bool IsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbIsValid;
            [param: MarshalAs(UnmanagedType.U1)] set => mbIsValid = value;
        }

        /// <summary>
        /// mHost is not set anywhere in this class, so it is null until a caller assigns it.
        /// </summary>
        public BrxElementId Host
        {
            get => mHost;
            set => mHost = value;
        }
        public bool IsInPlace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbIsInPlace;
            [param: MarshalAs(UnmanagedType.U1)] set => mbIsInPlace = value;
        }

        public bool IsVoidInPlace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mbIsVoidInPlace;
            [param: MarshalAs(UnmanagedType.U1)] set => mbIsVoidInPlace = value;
        }

        public CurveArray SliceingCurves => mSliceingCurves;

        /// <summary>
        /// Tears down in a fixed order: cleanup, base data, then the owned members from the slicing
        /// curves back to mLayers. Each step sits in a finally so every later step still runs if
        /// one throws; the non-disposing path only forwards to the base.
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
                            mSliceingCurves.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mSolidWithCrossedWallCuts.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mEndsJoiningWallsIdsE.Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        mEndsJoiningWallsIdsS.Dispose();
                                    }
                                    finally
                                    {
                                        try
                                        {
                                            mIntersectingElements.Dispose();
                                        }
                                        finally
                                        {
                                            try
                                            {
                                                mSweepRevealInsertDataArray.Dispose();
                                            }
                                            finally
                                            {
                                                try
                                                {
                                                    mInserts.Dispose();
                                                }
                                                finally
                                                {
                                                    mLayers.Dispose();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
