/*
 * Per-element caches for floors, stored in the calculation context of the building book manager
 * singleton. getCacheFloorData needs the floor type's own cache entry to exist already. From it,
 * the method builds one layer record per non-null type layer and keeps a reference to the type
 * data for material lookups. Insert records can be added, found and removed by element id.
 * isAllPartsExcluded counts parts on non-membrane layers and can invalidate the entry as a side
 * effect. Dispose clears the layers and intersecting ids, runs the base disposal, then disposes
 * the intersecting ids, inserts and layers in that order.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Runtime.ExceptionServices;
    using Autodesk.Revit.DB;

    public class BrxCacheFloorData : BrxCacheLayeredElementData
    {
        private readonly BrxCacheLayerDataArray mLayers = new BrxCacheLayerDataArray();
        private readonly BrxCacheInsertDataArray mInserts = new BrxCacheInsertDataArray();
        /// <summary>
        /// Points at the type's entry in the same context. This class's Dispose does not dispose
        /// it.
        /// </summary>
        private BrxCacheElementTypeData mElementTypeData;
        private readonly BrxElementIdArray mIntersectingElements = new BrxElementIdArray();
        private bool mbMembraneLayerSet;
        private bool mbComputed;
        private bool mbOriginalWithParts;
        private bool mbIsValid;
        private BrxElementId mHost;
        private bool mbIsInPlace;
        private bool mbIsVoidInPlace;
        private Jalranix.BrxGeometry.BrxSolid mSolidFromModifiedParts;

        /// <summary>
        /// Clears the layers and intersecting ids but not the inserts, which are released only by
        /// the Dispose that follows.
        /// </summary>
        private void cleanup()
        {
            mLayers.Clear();
            mIntersectingElements.Clear();
        }

        /// <summary>
        /// Returns null for a null element, a missing context, a type id that does not resolve to
        /// an ElementType, or a type that has no BrxCacheElementTypeData entry yet; in these cases
        /// nothing is cached. Type entries must therefore be registered before any floor of that
        /// type is requested.
        /// </summary>
        public static BrxCacheFloorData getCacheFloorData(Autodesk.Revit.DB.Element elem, bool bCreateIfNotExist)
        {
            if (elem == null)
                return null;

            var data = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().CalculationContextData;
            if (data == null)
                return null;

            var cacheData = data.getElementCacheData(elem.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) 
                               as BrxCacheFloorData;
            if (bCreateIfNotExist && cacheData == null)
            {
                var elemType = BrxElementId.getElement(elem.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                if (elemType == null)
                    return null;

                var typeCacheData = data.getElementCacheData(
                                        elemType.Id,
                                        BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                                    as BrxCacheElementTypeData;
                if (typeCacheData == null)
                    return null;

                // Both branches set the element id and compute the body, but only an exact
                // FamilyInstance gets the in-place flags. Example: a FamilyInstance with volume
                // 0.0 is marked as both in-place and void.
                if (elem.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
                {
                    cacheData = new BrxCacheFloorData();
                    if (cacheData == null)
                        return null; // Failed to create

                    cacheData.mElementId.setElement(elem.Id);
                    cacheData.getBody();
                    cacheData.mbIsInPlace = true;

                    if (cacheData.mSolid.Volume <= 0.0)
                    {
                        cacheData.mbIsVoidInPlace = true;
                    }
                }
                else
                {
                    cacheData = new BrxCacheFloorData();
                    if (cacheData == null)
                        return null; // Failed to create

                    cacheData.mElementId.setElement(elem.Id);
                    cacheData.getBody();
                }

                cacheData.mElementTypeData = typeCacheData;
                // Null type layers are skipped, so mLayers can be shorter than TypeLayers and the
                // positions can shift. Example: type layers [A, null, B] give mLayers two entries,
                // with B at index 1 rather than 2.
                int i = 0;
                var typeLayerSize = typeCacheData.TypeLayers.Count;
                for (; i < typeLayerSize; ++i)
                {
                    var layerData = new BrxCacheLayerData();
                    if (layerData != null)
                    {
                        var typeLayerData = typeCacheData.TypeLayers[i];
                        if (typeLayerData != null)
                        {
                            layerData.TypeLayerData = typeLayerData;
                            cacheData.mLayers.Add(layerData);
                        }
                    }
                }

                data.addElementCacheData(cacheData, BrxBuildingBookCalculationContextData.ECacheDataType.kElement);
                return cacheData;
            }
            return cacheData;
        }

        /// <summary>
        /// Delegates to the type layers. The index it fills refers to TypeLayers, which can differ
        /// from the index in Layers when null type layers were skipped. Returns kInvalidInput for a
        /// null id or when no type data is attached.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus findLayerByMaterial(Autodesk.Revit.DB.ElementId elemId, ref int index)
        {
            if (elemId == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            var dataTM = mElementTypeData; // type
            if (dataTM == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return dataTM.TypeLayers.findLayerByMaterial(elemId, ref index);
        }

        public Jalranix.BrxEnums.ResultStatus addInsertCacheData(BrxCacheInsertData insertData)
        {
            mInserts.Add(insertData);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the first entry whose id compares equal to elemId, or null if there is none.
        /// </summary>
        public BrxCacheInsertData getInsertCacheData(Autodesk.Revit.DB.ElementId elemId)
        {
            foreach (var insertCache in mInserts)
            {
                if (insertCache != null && insertCache.ElementId.CompareTo(elemId) == 0)
                {
                    return insertCache;
                }
            }
            return null;
        }

        public BrxCacheInsertData removeInsertCacheData(Autodesk.Revit.DB.ElementId elemId)
        {
            int index = -1;
            bool bFound = false;

            foreach (var insertCache in mInserts)
            {
                // Counts null entries too, so index matches the position used by RemoveAt.
                ++index;
                if (insertCache != null && insertCache.ElementId.CompareTo(elemId) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound && index >= 0)
            {
                mInserts.RemoveAt(index);
            }
            // Returns null whether or not an entry was removed. Only the first match is removed.
            return null;
        }

        /// <summary>
        /// Returns true when no non-excluded part exists on non-membrane layers. With no layers at
        /// all this is also true, and nothing is reset.
        /// </summary>
        public bool isAllPartsExcluded()
        {
            BrxCacheLayerData layerData;
            int ipart;
            int i = 0, countInc = 0, countAll = 0;
            int countLayers = mLayers.Count;
            for (; i < countLayers; ++i)
            {
                layerData = mLayers[i];
                if (layerData != null)
                {
                    // A layer without type data is treated as non-membrane and its parts are
                    // counted.
                    if (layerData.TypeLayerData == null || !layerData.TypeLayerData.isMembraneLayer())
                    {
                        ipart = 0;
                        BrxCachePartData part;
                        int countParts = layerData.Parts.Count;
                        for (; ipart < countParts; ++ipart)
                        {
                            part = layerData.Parts[ipart];
                            if (part != null)
                            {
                                if (!part.IsExcluded)
                                {
                                    ++countInc;
                                }
                                ++countAll; // Include only opaque layers
                            }
                        }
                    }
                }
            }
            // Side effect: if layers exist but none of the non-membrane layers has a non-null
            // part, the entry is marked invalid and its solid is reset. Example: a membrane layer
            // with 3 parts plus a structure layer with 0 parts gives countAll 0 and countLayers 2,
            // so the entry is reset. If the structure layer instead had 2 excluded parts, the
            // method returns true without a reset.
            if (countAll == 0 && countLayers > 0)
            {
                mbIsValid = false;
                mSolid.reset();
            }
            return countInc == 0;
        }

        public BrxCacheLayerDataArray Layers => mLayers;

        public BrxCacheInsertDataArray Inserts => mInserts;

        public BrxCacheElementTypeData ElementTypeData
        {
            set => mElementTypeData = value;
            get => mElementTypeData;
        }

        public BrxElementIdArray IntersectingElements => mIntersectingElements;

        public bool MembraneLayerSet
        {
            set => mbMembraneLayerSet = value;
            get => mbMembraneLayerSet;
        }

        public bool Computed
        {
            set => mbComputed = value;
            get => mbComputed;
        }

        public bool OriginalWithParts
        {
            set => mbOriginalWithParts = value;
            get => mbOriginalWithParts;
        }

        public bool IsValid
        {
            set => mbIsValid = value;
            get => mbIsValid;
        }

        public BrxElementId Host
        {
            get => mHost;
            set => mHost = value;
        }

        public bool IsInPlace
        {
            set => mbIsInPlace = value;
            get => mbIsInPlace;
        }

        public bool IsVoidInPlace
        {
            set => mbIsVoidInPlace = value;
            get => mbIsVoidInPlace;
        }

        public Jalranix.BrxGeometry.BrxSolid SolidFromModifiedParts
        {
            set => mSolidFromModifiedParts = value;
            get => mSolidFromModifiedParts;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The nested finally blocks run cleanup, base disposal, intersecting ids,
                    // inserts and layers in order, so a throw in one step does not skip the
                    // others.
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
                            mIntersectingElements.Dispose();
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
            else
            {
                // On the finalizer path only the base is called, with false.
                base.Dispose(false);
            }
        }
    }
}
