/*
 * Keeps RrxQuantityIdData entries in a list and also in an index keyed by each entry's
 * OwningElementId integer value. Callers can reach entries by position or fetch all entries for
 * one element. Add, Remove and RemoveAt update both structures, while the indexer and Count read
 * only the list. Dispose releases the index, and the two persistency methods return a status
 * without reading or writing the context.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;

namespace Jalranix.RrxData {
    public class RrxQuantityIdDataList : RrxIPersistency, IDisposable
    {
        //--------------------------------------------------------------------------------------------
        //
        // Fields
        //
        //--------------------------------------------------------------------------------------------

        private readonly List<RrxQuantityIdData> mIdsCache = new List<RrxQuantityIdData>();

        /// <summary>
        /// Maps OwningElementId.IntegerValue to an RrxArray of the entries with that id; every
        /// lookup casts its result to RrxArray.
        /// </summary>
        private readonly Jalranix.RrxUtils.RrxIntInfoSortedArray mIdsByOwningElementId = new Jalranix.RrxUtils.RrxIntInfoSortedArray();

        //--------------------------------------------------------------------------------------------
        //
        // Operators
        //
        //--------------------------------------------------------------------------------------------

        public RrxQuantityIdData this[int index] => this.mIdsCache[index];

        //--------------------------------------------------------------------------------------------
        //
        // Methods
        //
        //--------------------------------------------------------------------------------------------

        public void Add(RrxQuantityIdData data)
        {
            this.mIdsCache.Add(data);
            // Both structures must receive the entry so that later removals can find it in each; a
            // null data is already appended to the list when this line throws on OwningElementId.
            this.mIdsByOwningElementId.insertSorted_ObjectArray(data.OwningElementId.IntegerValue, data);
        }

        public void Remove(RrxQuantityIdData data)
        {
            // List.Remove drops only the first equal entry and does nothing if none is found; the
            // index is searched on its own afterwards.
            this.mIdsCache.Remove(data);
            this.@remove(data);
        }

        public void RemoveAt(int index)
        {
            // The entry is read before the list shrinks, since after RemoveAt the same position
            // holds the next entry; an out-of-range index throws here before either structure
            // changes.
            this.@remove(this.mIdsCache[index]);
            this.mIdsCache.RemoveAt(index);
        }

        /// <summary>
        /// Returns the index's group for this owning element id, or null when the id has no group.
        /// </summary>
        public Jalranix.RrxUtils.RrxArray getByOwningElementId(int id)
        {
            int num = -1;
            return this.mIdsByOwningElementId.getAt(id, ref num) as Jalranix.RrxUtils.RrxArray;
        }

        public int Count => this.mIdsCache.Count;

        /// <summary>
        /// Removes one matching entry from its owner's group in the index and leaves the list
        /// alone.
        /// </summary>
        private void @remove(RrxQuantityIdData data)
        {
            if (data != null)
            {
                int num = -1;
                Jalranix.RrxUtils.RrxArray xarray = this.mIdsByOwningElementId.getAt(data.OwningElementId.IntegerValue, ref num) as Jalranix.RrxUtils.RrxArray;
                if (xarray != null)
                {
                    // Scans from the end and stops at the first match, so with a group [a, b, a]
                    // removing a takes position 2 and leaves [a, b].
                    num = xarray.size() - 1;
                    while (num >= 0)
                    {
                        RrxQuantityIdData rrxQuantityIdData = xarray.getAt(num) as RrxQuantityIdData;
                        // object.Equals applies data's own Equals, so an equal but distinct object
                        // also matches.
                        if (rrxQuantityIdData != null && object.Equals(data, rrxQuantityIdData))
                        {
                            xarray.removeAt(num);
                            break;
                        }
                        num--;
                    }
                }
            }
        }

        public void cleanUp()
        {
        }

        public virtual Jalranix.RrxEnums.ResultStatus getParameters(RrxPersistencyContext context)
        {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.RrxEnums.ResultStatus setParameters(RrxPersistencyContext context)
        {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Only the index is released here, and a call with disposing false releases
                    // nothing.
                    this.mIdsByOwningElementId.Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
