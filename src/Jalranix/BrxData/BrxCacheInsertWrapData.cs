/*
 * Holds cached values for one insert in public fields that callers fill and read directly: an
 * element id, a separate opening solid, a location point, a curve parameter, an insert height, an
 * angle correction and a list of profile curve loops. Dispose calls only the empty denit hook and
 * does not touch the held objects.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheInsertWrapData : IDisposable
    {
        public BrxCacheInsertWrapData()
        {
            mInsertId = null;
            mDistinctOpeningSolid = null;
            mLocationPoint = null;
            mCurveParameter = 0;
            mInsertHeight = 0;
            mAngleCorrection = 0;
        }

        public BrxElementId mInsertId;
        public Jalranix.BrxGeometry.BrxSolid mDistinctOpeningSolid;
        public XYZ mLocationPoint;
        public double mCurveParameter;
        public double mInsertHeight;
        public double mAngleCorrection;

        /// <summary>
        /// The list instance is fixed by readonly, so callers add and clear curve loops in place.
        /// </summary>
        public readonly List<CurveLoop> mInsertProfile = new List<CurveLoop>();

        void denit()
        {
        }

        protected virtual void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                denit();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
