/*
 * Cache entry tied to a host element id, holding two lists of solids (with and without cuts) and a
 * Computed flag. CompareTo orders entries of this type by their own element id and then by host
 * id. An entry can also be compared with other cache data, a Revit element, an element id or a
 * plain integer, and then only the element id counts.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheWDOWindowDoorOpeningData : BrxCacheWDOElementData
    {
        void denit()
        {
            mOpeningBodies.Clear();
        }

        public override int CompareTo(object obj)
        {
            // Null sorts before any entry, since a non-null entry compares greater.
            if (obj == null)
                return 1;

            // For the same type or a subclass, element ids are compared first and host ids only on
            // a tie, so one element under two hosts gives two distinct entries. For example, ids 5
            // with host 10 against 5 with host 12 give -1.
            if (obj.GetType() == typeof(Jalranix.BrxData.BrxCacheWDOWindowDoorOpeningData) ||
               obj.GetType().IsSubclassOf(typeof(Jalranix.BrxData.BrxCacheWDOWindowDoorOpeningData)))
            {
                int res = mElementId.ElementId.IntegerValue.CompareTo(((BrxCacheWDOWindowDoorOpeningData)obj).mElementId.ElementId.IntegerValue);
                if (res != 0)
                    return res;

                return mHost.ElementId.IntegerValue.CompareTo(((BrxCacheWDOWindowDoorOpeningData)obj).mHost.ElementId.IntegerValue);
            }

            int elementIdInt = 0;

            // For other kinds only the element id is compared, taken from cache data, a Revit
            // Element, an ElementId or a boxed int; any other type returns 1.
            if (obj.GetType() == typeof(BrxCacheElementData) ||
               obj.GetType().IsSubclassOf(typeof(BrxCacheElementData)))
            {
                elementIdInt = ((BrxCacheElementData)obj).ElementId.ElementId.IntegerValue;
            }
            else if (obj.GetType() == typeof(Element) ||
                     obj.GetType().IsSubclassOf(typeof(Element)))
            {
                elementIdInt = ((Element)obj).Id.IntegerValue;
            }
            else if (obj.GetType() == typeof(ElementId))
            {
                if ((ElementId)obj == null)
                    return 1;

                elementIdInt = ((ElementId)obj).IntegerValue;
            }
            else if (obj.GetType() == typeof(int))
            {
                // For example, an entry with id 7 against the int 9 gives 7.CompareTo(9), which is
                // -1.
                elementIdInt = (int)obj;
            }
            else
            {
                return 1;
            }

            return mElementId.ElementId.IntegerValue.CompareTo(elementIdInt);
        }

        public BrxElementId Host { get { return mHost; } }

        public List<Jalranix.BrxGeometry.BrxSolid> OpeningBodies { get { return mOpeningBodies; } }

        public List<Jalranix.BrxGeometry.BrxSolid> OpeningBodiesWithoutCuts { get { return mOpeningBodiesWithoutCuts; } }

        public bool_t Computed { get { return mComputed; } set { mComputed = value; } }

        protected override void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                try
                {
                    denit();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        mHost.Dispose();
                    }    
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private readonly BrxElementId mHost = new BrxElementId();

        private readonly List<Jalranix.BrxGeometry.BrxSolid> mOpeningBodies = new List<Jalranix.BrxGeometry.BrxSolid>();

        private readonly List<Jalranix.BrxGeometry.BrxSolid> mOpeningBodiesWithoutCuts = new List<Jalranix.BrxGeometry.BrxSolid>();

        private bool_t mComputed;
    }
}
