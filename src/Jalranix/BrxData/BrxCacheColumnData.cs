/*
 * Per-element caches for columns, stored in the calculation context of the building book manager
 * singleton under the element kind. getCacheColumnData looks up an entry by element id and, when
 * asked to, creates one, computes its body and marks it in-place when the instance's family is an
 * in-place family, then registers it. The cache also owns an array of part records and an array of
 * intersecting element ids, and both are disposed together with the base state.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Runtime.ExceptionServices;
    using global::System.Runtime.InteropServices;
    using Autodesk.Revit.DB;

    public class BrxCacheColumnData : BrxCacheElementData
    {
        private readonly BrxCachePartDataArray mParts = new BrxCachePartDataArray();
        private bool mbOriginalWithParts;
        private bool mbIsInPlace;
        private bool mbHasExcludedParts;
        private readonly BrxElementIdArray mIntersectingElements = new BrxElementIdArray();

        private void cleanup()
        {
        }

        /// <summary>
        /// Takes an ElementId rather than an Element and performs no element-type check before
        /// creating. Returns null for a null id or when no calculation context exists. With
        /// bCreateIfNotExist false, a miss also returns null.
        /// </summary>
        public static BrxCacheColumnData getCacheColumnData(Autodesk.Revit.DB.ElementId elemId, bool bCreateIfNotExist)
        {
            if (elemId == null)
                return null;

            var data = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().CalculationContextData;
            if (data == null)
                return null;

            var cacheData = data.getElementCacheData(elemId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                                as BrxCacheColumnData;
            if (bCreateIfNotExist && cacheData == null)
            {
                cacheData = new BrxCacheColumnData();
                if (cacheData == null)
                    return null; // Failed to create

                cacheData.mElementId.setElement(elemId);
                cacheData.getBody();

                Autodesk.Revit.DB.FamilySymbol symb = null;
                Autodesk.Revit.DB.Family fam = null;

                // Walks instance, then symbol, then family, stopping at the first null. An element
                // that is not a FamilyInstance therefore stays not in-place.
                var elemFamInst = BrxElementId.getElement(elemId) as Autodesk.Revit.DB.FamilyInstance;
                if (elemFamInst != null)
                {
                    symb = elemFamInst.Symbol;
                }
                if (symb != null)
                {
                    fam = symb.Family;
                }
                // In-place is decided by the family flag alone. No volume test is made, so columns
                // have no void flag.
                if (fam != null && fam.IsInPlace)
                {
                    cacheData.mbIsInPlace = true;
                }

                data.addElementCacheData(cacheData, BrxBuildingBookCalculationContextData.ECacheDataType.kElement);
                return cacheData;
            }
            return cacheData;
        }

        public BrxCachePartDataArray Parts => mParts;

        public bool OriginalWithParts
        {
            set => mbOriginalWithParts = value;
            get => mbOriginalWithParts;
        }

        public bool IsInPlace
        {
            set => mbIsInPlace = value;
            get => mbIsInPlace;
        }

        public bool HasExcludedParts
        {
            set => mbHasExcludedParts = value;
            get => mbHasExcludedParts;
        }

        public BrxElementIdArray IntersectingElements => mIntersectingElements;

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Order: the empty cleanup, then the base disposal, then the intersecting ids,
                    // then the parts. The nested finally blocks keep a throw in one step from
                    // skipping the later ones.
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
                            mParts.Dispose();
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
