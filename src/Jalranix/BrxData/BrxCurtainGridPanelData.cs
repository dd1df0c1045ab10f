/*
 * Holds one curtain grid panel's identifiers, the ids of elements inserted into it and of the
 * walls those inserts sit in, and a bounding box and centre point derived from its boundary
 * curves. setCurves fills the box and point from the first curve loop. The id containers are
 * created once, with the object, and handed out by reference through read-only properties. Dispose
 * releases the owned wrapper objects in a fixed chain.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{
    public class BrxCurtainGridPanelData : IDisposable
    {
        protected readonly BrxElementId mCurtainWallId = new BrxElementId();
        protected readonly BrxElementId mPanelId = new BrxElementId();
        protected readonly BrxElementIdArray mInsertIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mInsertWallIds = new BrxElementIdArray();
        protected CurveArrArray mCurves;
        protected XYZ mPoint;
        protected readonly BrxBoundingBoxXYZ mBox = new BrxBoundingBoxXYZ();
        /// <summary>
        /// Stores the whole array but measures only its first loop. Each non-null curve widens
        /// mBox, and the start points of those curves are averaged into mPoint. Null or empty input
        /// leaves all state unchanged. A null first loop stores the curves but leaves the box and
        /// point as they were.
        /// </summary>
        public void setCurves(CurveArrArray curves)
        {
            if (curves != null && curves.Size != 0)
            {
                double count = 0;
                double Z = 0, Y = 0, X = 0;
                CurveArray at0 = curves[0];
                this.mCurves = curves;
                if (at0 != null)
                {
                    foreach (Autodesk.Revit.DB.Curve itor in at0)
                    {
                        if (itor == null)
                            continue;
                        // The box grows even when the endpoint below turns out null, so the box
                        // and the average can cover different sets of curves.
                        this.mBox.add(itor);
                        XYZ xyz = itor.GetEndPoint(0);
                        if (xyz == null)
                            continue;
                        X = xyz.X + X;
                        Y = xyz.Y + Y;
                        Z = xyz.Z + Z;
                        count = count + 1;
                    }
                    // This is the mean of the counted start points; for example, (0,0,0) and
                    // (2,4,6) give (1,2,3). If no endpoint was counted, 0/0 makes every coordinate
                    // NaN.
                    this.mPoint = new XYZ(X / count, Y / count, Z / count);

                }

            }
        }
        public BrxElementId PanelId
        {
            get { return mPanelId; }
        }
        /// <summary>
        /// 幕墙的ID
        /// </summary>
        public BrxElementId CurtainWallId
        {
            get { return mCurtainWallId; }
        }
        /// <summary>
        /// 插入幕墙的图元的ID列表
        /// </summary>
        public BrxElementIdArray InsertIds
        {
            get { return mInsertIds; }
        }
        /// <summary>
        /// 门窗所插入的墙的id列表
        /// </summary>
        public BrxElementIdArray InsertWallIds
        {
            get { return mInsertWallIds; }
        }
        /// <summary>
        /// 三维点
        /// </summary>
        public XYZ Point
        {
            get { return mPoint; }
        }
        /// <summary>
        /// 三维包围盒表示的幕墙板块的区域
        /// 需要判断自己传入的curve在不在当前的包围盒中
        /// </summary>
        public BrxBoundingBoxXYZ Box
        {
            get { return mBox; }
        }

        public void pi()
        {

        }
        /// <summary>
        /// 对资源的清理
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool finalizing)
        {
            // Only a true flag releases anything; with false the method returns without touching
            // the members.
            if (finalizing)
            {
                try
                {
                }
                finally
                {
                    // Each nested finally runs even when the Dispose before it throws, so all five
                    // members get disposed, in the order box, wall ids, insert ids, panel id,
                    // curtain wall id.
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
                                    mCurtainWallId.Dispose();
                                }
                            }
                        }
                    }
                }

            }
        }
        public void Dispose()
        {
            // Suppressing finalization before disposing means the finalizer will not run for this
            // instance.
            GC.SuppressFinalize(this);
            Dispose(true);
        }
    }
}
