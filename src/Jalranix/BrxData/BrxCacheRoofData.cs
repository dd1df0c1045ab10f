/*
 * Caches per-roof calculation data inside the building book calculation context: a layer list
 * built from the roof's cached type layers, inserts, intersecting element ids, two extra solids
 * and a set of state flags. The creating lookup returns an existing entry by element id or, when
 * the element's type is already cached, builds one, computes its body, copies the type layers into
 * roof layers and registers it with the context. Later callers add and find inserts by element id,
 * find layers by material through the cached type data, and test whether any non-membrane part is
 * left. setRoofLevelOffset keeps the first offset it reads, so repeated calls apply against that
 * base. Dispose clears and then releases the collections in a fixed nested order.
 */
using System;
using Jalranix.BrxDataManagers;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace Jalranix.BrxData
{
    /// <summary>
    /// mElementId, mSolid and getBody are used here but declared in the base class.
    /// </summary>
    public class BrxCacheRoofData : BrxCacheLayeredElementData
    {
        /// <summary>
        /// Holds one entry per non-null type layer, in TypeLayers order; when a type layer is null
        /// it is skipped, so an index here can differ from the same index in TypeLayers.
        /// </summary>
        readonly BrxCacheRoofLayerDataArray mLayers = new BrxCacheRoofLayerDataArray();
        readonly BrxCacheInsertDataArray mInserts = new BrxCacheInsertDataArray();
        BrxCacheElementTypeData mElementTypeData;
        /// <summary>
        /// Filled by callers; this class only clears it in releaseContents and disposes it in
        /// Dispose.
        /// </summary>
        readonly BrxElementIdArray mIntersectingElements = new BrxElementIdArray();
        bool mbMembraneLayerSet;
        bool mbComputed;
        bool mbOriginalWithParts;
        bool mbIsValid;
        BrxElementId mHost;
        bool mbIsInPlace;
        bool mbIsVoidInPlace;
        /// <summary>
        /// Base level offset read from the roof parameter on the first setRoofLevelOffset call;
        /// mbIsLevelOffsetSet keeps it from being read again.
        /// </summary>
        double mdLevelOffset;
        bool mbIsLevelOffsetSet;
        BrxSolid mSolidFromModifiedParts;
        BrxSolid mSolidLayers;

        /// <summary>
        /// Clears the layers and the intersecting ids but not the inserts; Dispose runs it before
        /// any collection is disposed.
        /// </summary>
        private void releaseContents()
        {
            mLayers.Clear();
            mIntersectingElements.Clear();
        }

        /// <summary>
        /// Lookup only: returns null for a null id, when no calculation context exists, or when the
        /// cached entry is not a roof entry.
        /// </summary>
        static public BrxCacheRoofData getCacheRoofData(ElementId elemId)
        {
            if (elemId == null)
            {
                return null;
            }

            BrxBuildingBookCalculationContextData data =
                BrxBuildingBookManager.instance().CalculationContextData;

            if (data == null)
            {
                return null;
            }

            return (data.getElementCacheData(elemId,
                BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData);
        }

        static public BrxCacheRoofData getCacheRoofData(Element elem, [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist)
        {
            if (elem == null)
            {
                return null;
            }

            BrxBuildingBookCalculationContextData data =
                BrxBuildingBookManager.instance().CalculationContextData;

            if (data == null)
            {
                return null;
            }

            BrxCacheRoofData roofData =
                (data.getElementCacheData(elem.Id,
                BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData);

            // A new entry is built only when asked for and none is cached; otherwise the cached
            // entry, or null, is returned.
            if (bCreateIfNotExist && roofData == null)
            {
                // The element's type must already be cached as type data; if it is not, null is
                // returned and nothing is added to the cache.
                ElementType type = (BrxElementId.getElement(elem.GetTypeId()) as ElementType);
                if (type == null)
                {
                    return null;
                }

                BrxCacheElementTypeData typeData =
                (data.getElementCacheData(type.Id,
                BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheElementTypeData);

                if (typeData == null)
                {
                    return null;
                }

                roofData = new BrxCacheRoofData();

                if (roofData == null)
                {
                    return null;
                }

                // The id is assigned first; getBody runs next, and mSolid is read right after, so
                // the volume test below depends on the body computed here.
                roofData.mElementId.setElement(elem.Id);
                roofData.getBody();

                //cache in-place roof
                if (elem.GetType() == typeof(FamilyInstance))
                {
                    roofData.mbIsInPlace = true;
                    if (roofData.mSolid.Volume <= 0.0)
                    {
                        roofData.mbIsVoidInPlace = true;
                    }
                }

                roofData.mElementTypeData = typeData;
                int n = 0;
                int iCount = typeData.TypeLayers.Count;
                // The do-while is guarded by the count, so a type with no layers gives a roof with
                // an empty layer list.
                if (0 < iCount)
                {
                    do
                    {
                        BrxCacheRoofLayerData layerData = new BrxCacheRoofLayerData();
                        if (layerData != null)
                        {
                            BrxCacheTypeLayerData typeLayerData = typeData.TypeLayers[n];
                            if (typeLayerData != null)
                            {
                                layerData.TypeLayerData = typeLayerData;
                                roofData.mLayers.Add(layerData);
                            }
                        }
                        ++n;
                    } while (n < iCount);
                }

                // The entry is registered only after its layers are filled; an early null return
                // leaves the cache unchanged.
                data.addElementCacheData(roofData,
                        BrxBuildingBookCalculationContextData.ECacheDataType.kElement);

                return roofData;
            }

            return roofData;
        }

        //--------------------------- layer ----------------------------------
        public BrxEnums.ResultStatus findLayerByMaterial(ElementId elemId, ref int index)
        {
            if (elemId == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            BrxCacheElementTypeData typeData = mElementTypeData;
            if (typeData == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            return typeData.TypeLayers.findLayerByMaterial(elemId, ref index);
        }


        //--------------------------- insert  --------------------------------
        public BrxEnums.ResultStatus addInsertCacheData(BrxCacheInsertData insertData)
        {
            mInserts.Add(insertData);
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Linear search in insertion order; null entries are skipped and the first entry whose id
        /// compares equal is returned.
        /// </summary>
        public BrxCacheInsertData getInsertCacheData(ElementId elemId)
        {
            foreach (BrxCacheInsertData insertData in mInserts)
            {
                if (insertData != null && insertData.ElementId.CompareTo(elemId) == 0)
                {
                    return insertData;
                }
            }
            return null;
        }

        public BrxCacheInsertData removeInsertCacheData(ElementId elemId)
        {
            // n tracks the position of the current entry so the matching one can be removed after
            // the loop ends.
            int n = -1;
            bool bFound = false;
            foreach (BrxCacheInsertData insertData in mInserts)
            {
                ++n;
                if (insertData != null && insertData.ElementId.CompareTo(elemId) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound && 0 <= n)
            {
                mInserts.RemoveAt(n);
            }

            // Callers get null whether or not an entry was removed.
            return null;
        }

        //--------------------------- other functions ---------------------
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isAllPartsExcluded()
        {
            int n = 0;
            int nP = 0, nI = 0;
            int nCount = mLayers.Count;

            nI = 0;
            nP = 0;

            if (0 < nCount)
            {
                do
                {
                    BrxCacheRoofLayerData layerData = mLayers[n];
                    if (layerData != null)
                    {
                        // A layer with no type layer data is treated as non-membrane and its parts
                        // are counted.
                        if (layerData.TypeLayerData == null ||
                            !layerData.TypeLayerData.isMembraneLayer())
                        {
                            //not membrane layer
                            int k = 0;
                            int iCount = layerData.Parts.Count;
                            if (0 < iCount)
                            {
                                do
                                {
                                    BrxCachePartData partData = layerData.Parts[k];
                                    if (partData != null)
                                    {
                                        if (!partData.IsExcluded)
                                        {
                                            ++nP;
                                        }

                                        ++nI;
                                    }
                                    ++k;
                                } while (k < iCount);
                            }
                        }
                    }
                    ++n;
                } while (n < nCount);

                // When layers exist but none holds a counted part, the roof is marked invalid and
                // its solid reset before returning true.
                if (nI == 0 && nCount > 0)
                {
                    mbIsValid = false;
                    mSolid.reset();
                }

                if (nP != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// dOffset is a delta added to the base offset captured on the first call for this roof.
        /// Example: parameter 1.0 and dOffset 0.5 sets 1.5; a later call with 0.2 sets 1.2, not
        /// 1.7. getCacheRoofData may create the cache entry here.
        /// </summary>
        static public void setRoofLevelOffset(Element elem, double dOffset)
        {
            if (elem != null)
            {
                BrxCacheRoofData roofData = getCacheRoofData(elem, true);
                Parameter param = elem.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);

                if (param != null)
                {
                    // If no roof entry could be found or created, dOffset is written as an
                    // absolute value with no base added.
                    if (roofData != null)
                    {
                        if (!roofData.mbIsLevelOffsetSet)
                        {
                            roofData.mdLevelOffset = param.AsDouble();
                            roofData.mbIsLevelOffsetSet = true;
                        }

                        dOffset = roofData.mdLevelOffset + dOffset;
                    }

                    param.Set(dOffset);
                }
            }
        }

        /// <summary>
        /// Returns the live collection, so changes made by callers affect this cache entry.
        /// </summary>
        public BrxCacheRoofLayerDataArray Layers
        {
            get
            {
                return mLayers;
            }
        }

        public BrxCacheInsertDataArray Inserts
        {
            get
            {
                return mInserts;
            }
        }

        public BrxCacheElementTypeData ElementTypeData
        {
            get
            {
                return mElementTypeData;
            }
            set
            {
                mElementTypeData = value;
            }
        }

        public BrxElementIdArray IntersectingElements
        {
            get
            {
                return mIntersectingElements;
            }
        }

        public bool MembraneLayerSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbMembraneLayerSet;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbMembraneLayerSet = value;
            }
        }

        public bool Computed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbComputed;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbComputed = value;
            }
        }

        public bool OriginalWithParts
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbOriginalWithParts;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbOriginalWithParts = value;
            }
        }

        /// <summary>
        /// Also cleared by isAllPartsExcluded when no non-membrane part exists.
        /// </summary>
        public bool IsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbIsValid;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbIsValid = value;
            }
        }

        public BrxElementId Host
        {
            get
            {
                return mHost;
            }
            set
            {
                mHost = value;
            }
        }

        public bool IsInPlace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbIsInPlace;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbIsInPlace = value;
            }
        }

        public bool IsVoidInPlace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbIsVoidInPlace;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbIsVoidInPlace = value;
            }
        }

        public BrxSolid SolidFromModifiedParts
        {
            get
            {
                return mSolidFromModifiedParts;
            }
            set
            {
                mSolidFromModifiedParts = value;
            }
        }

        public BrxSolid SolidLayers
        {
            get
            {
                return mSolidLayers;
            }
            set
            {
                mSolidLayers = value;
            }
        }

        /// <summary>
        /// With disposing true, each step runs in a finally of the one before, so a throw in one
        /// step still lets the rest release: contents are cleared, the base is disposed, then the
        /// intersecting ids, inserts and layers. With false, only the base is disposed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseContents();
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
                                try
                                {
                                    mLayers.Dispose();
                                }
                                finally
                                {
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
