/*
 * Holds data about one curtain-grid panel: the curtain wall and panel ids, two lists of insert
 * ids, the panel's boundary loops, a bounding box and a representative point. setCurves stores the
 * loops. From the first loop only, it grows the box and averages the curves' start points into
 * Point, which stays null until such a call. The id containers and the box are created once at
 * construction and returned by reference from the getters. Dispose releases them together.
 */
using System;

using Autodesk.Revit.DB;

using Jalranix.RrxGeometry;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxData
{
    public class RrxCurtainGridPanelData : IDisposable
    {
        protected readonly RrxElementId mCurtainWallId = new RrxElementId();
        protected readonly RrxElementId mPanelId = new RrxElementId();
        protected readonly RrxElementIdArray mInsertIds = new RrxElementIdArray();
        protected readonly RrxElementIdArray mInsertWallIds = new RrxElementIdArray();
        protected CurveArrArray         mCurves;
        protected XYZ                   mPoint;
        protected readonly RrxBoundingBoxXYZ mBox = new RrxBoundingBoxXYZ();

        public void setCurves(CurveArrArray curves)
        {
            // A null or empty argument leaves mCurves, mPoint and mBox unchanged.
            if (curves != null && curves.Size > 0)
            {
                CurveArray firstLoop = curves.get_Item(0);
                mCurves = curves;
                if (firstLoop != null)
                {
                    double dX = 0.0d, dY = 0.0d, dZ = 0.0d, dCount = 0.0d;
                    XYZ endPoint;
                    foreach (Curve oCurve in firstLoop)
                    {
                        if (oCurve == null)
                            continue;

                        // mBox is not reset here, so a second call extends the box left by the
                        // first.
                        mBox.add(oCurve);
                        endPoint = oCurve.GetEndPoint(0);
                        // A curve with a null start point still grows the box but is left out of
                        // the average.
                        if (endPoint == null)
                            continue;

                        dX += endPoint.X;
                        dY += endPoint.Y;
                        dZ += endPoint.Z;
                        dCount += 1.0d;
                    }

                    // Plain mean of the start points: a square loop with corners (0,0,0),
                    // (10,0,0), (10,10,0) and (0,10,0) gives (5,5,0). Because each closed-loop
                    // curve contributes only its start, no corner is counted twice.
                    mPoint = new XYZ(dX/dCount, dY/dCount, dZ/dCount);
                }
            }
        }

        public RrxElementId PanelId
        {
            get { return mPanelId; }
        }
        public RrxElementId CurtainWallId
        {
            get { return mCurtainWallId; }
        }

        public RrxElementIdArray InsertIds
        {
            get { return mInsertIds; }
        }
        public RrxElementIdArray InsertWallIds
        {
            get { return mInsertWallIds; }
        }

        public XYZ Point
        {
            get { return mPoint; }
        }

        public RrxBoundingBoxXYZ Box
        {
            get { return mBox; }
        }

        public void Refresh() { }
        #region IDynamicDisposable

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // In .NET, code in a finally block after an empty try cannot be interrupted by a
                // thread abort, so the disposal runs to the end once it starts.
                try
                { }
                finally
                {
                    // Each nested finally makes the later Dispose calls run even if an earlier one
                    // throws. The order is box, insert wall ids, insert ids, panel id, curtain
                    // wall id.
                    try
                    {
                        mBox.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mInsertWallIds.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mInsertIds.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mPanelId.Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        mCurtainWallId.Dispose();
                                    }
                                    finally
                                    { }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Disposes the owned id containers and the box. mCurves and mPoint are not released here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
