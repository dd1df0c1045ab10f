/*
 * Per-element caches for basic ceilings, kept in the calculation context that the building book
 * manager singleton holds. getCacheBasicCeilingData is the entry point: it looks up an entry by
 * element id and, when asked to, builds one, computes its body, sets the in-place flags and
 * registers it in the context. A ceiling also keeps a list of insert records, each holding an
 * element id and a list of opening solids, which can be added, found or removed by element id.
 * Both classes release their owned id objects through the dispose pattern.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Runtime.ExceptionServices;

    /// <summary>
    /// Records one insert on a ceiling. It holds the insert's element id, allocated here and
    /// disposed with this object, and a list of opening solids that callers fill.
    /// </summary>
    public class BrxCacheBasicCeilingInsertData : IDisposable
    {
        private readonly BrxElementId mElementId = new BrxElementId();
        private readonly List<Jalranix.BrxGeometry.BrxSolid> mOpeningBodies = new List<Jalranix.BrxGeometry.BrxSolid>();

        private void cleanup()
        {
        }

        public BrxElementId ElementId => mElementId;

        public List<Jalranix.BrxGeometry.BrxSolid> OpeningBodies => mOpeningBodies;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // The finally disposes the element id even if cleanup throws. When disposing is false
            // nothing is released.
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    mElementId.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class BrxCacheBasicCeilingData : BrxCacheLayeredElementData
    {
        /// <summary>
        /// Searched with a linear scan by element id. Null entries are allowed and are skipped by
        /// the lookups.
        /// </summary>
        private readonly List<BrxCacheBasicCeilingInsertData> mInserts = new List<BrxCacheBasicCeilingInsertData>();
        private readonly BrxElementIdArray mIntersectingElements = new BrxElementIdArray();
        private bool mbComputed;
        private bool mbIsValid;
        /// <summary>
        /// Null until assigned through Host.
        /// </summary>
        private BrxElementId mHost;
        private bool mbIsInPlace;
        private bool mbIsVoidInPlace;

        private void cleanup()
        {
            mInserts.Clear();
            mIntersectingElements.Clear();
        }

        /// <summary>
        /// Returns null for a null element, when no calculation context exists, or when the
        /// element's type id does not resolve to an ElementType; in those cases nothing is cached.
        /// The lookup uses "as", so an entry of another cache class under the same id counts as a
        /// miss.
        /// </summary>
        public static BrxCacheBasicCeilingData getCacheBasicCeilingData(Autodesk.Revit.DB.Element elem, bool bCreateIfNotExist)
        {
            if (elem == null)
                return null;

            var data = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().CalculationContextData;
            if (data == null)
                return null;

            var cacheData = data.getElementCacheData(elem.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                                as BrxCacheBasicCeilingData;
            if (bCreateIfNotExist && cacheData == null)
            {
                // The type is only checked for existence. A ceiling whose type cannot be resolved
                // is never cached, and repeated calls keep returning null.
                var elemType = BrxElementId.getElement(elem.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                if (elemType == null)
                    return null;

                cacheData = new BrxCacheBasicCeilingData();
                if (cacheData == null)
                    return null; // Failed to create

                cacheData.mElementId.setElement(elem.Id);
                // Called before the in-place test, which reads the volume of the inherited mSolid.
                cacheData.getBody();

                // This is an exact runtime-type match, so subclasses of FamilyInstance do not
                // qualify. Example: a FamilyInstance whose solid volume is 0.0 sets both IsInPlace
                // and IsVoidInPlace, while a volume of 2.5 sets only IsInPlace.
                if (elem.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
                {
                    cacheData.mbIsInPlace = true;

                    if (cacheData.mSolid.Volume <= 0.0)
                    {
                        cacheData.mbIsVoidInPlace = true;
                    }
                }

                data.addElementCacheData(cacheData, BrxBuildingBookCalculationContextData.ECacheDataType.kElement);
                return cacheData;
            }
            // An entry that is found is returned as it is, without recomputing it. With
            // bCreateIfNotExist false, a miss returns null.
            return cacheData;
        }

        public Jalranix.BrxEnums.ResultStatus addInsertCacheData(BrxCacheBasicCeilingInsertData insertData)
        {
            mInserts.Add(insertData);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the first entry whose id compares equal to elemId, or null if there is none.
        /// </summary>
        public BrxCacheBasicCeilingInsertData getInsertCacheData(Autodesk.Revit.DB.ElementId elemId)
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

        public BrxCacheBasicCeilingInsertData removeInsertCacheData(Autodesk.Revit.DB.ElementId elemId)
        {
            int index = -1;
            bool bFound = false;

            foreach (var insertCache in mInserts)
            {
                // index also advances over null entries, so it stays equal to the list position
                // passed to RemoveAt.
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
            // Returns null whether or not an entry was removed. Only the first matching entry is
            // taken out.
            return null;
        }

        public List<BrxCacheBasicCeilingInsertData> Inserts => mInserts;

        public BrxElementIdArray IntersectingElements => mIntersectingElements;

        public bool Computed
        {
            set => mbComputed = value;
            get => mbComputed;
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

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Each step runs in its own finally block. First the insert list and intersecting ids
            // are cleared, then the base disposal runs, then the intersecting-id array is
            // disposed. A throw in one step does not skip the later steps.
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
                        mIntersectingElements.Dispose();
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
