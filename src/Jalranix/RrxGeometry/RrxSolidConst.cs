//============================================================================//
// Additional Namespaces Required for this Document
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using System.Runtime.InteropServices;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// Wraps one RrxSolid, which may be null, and exposes boolean operations with other solids, a
    /// validity check, a bounding box, volume and centroid. Each member first checks the wrapped
    /// solid and its arguments for null, and answers null, false, 0.0 or kInvalidData instead of
    /// throwing. The boolean operations return whatever RrxSolid.boolOper produces and never
    /// reassign mSolid. Dispose does not touch the wrapped solid.
    /// </summary>
    public class RrxSolidConst : IDisposable
    {
        #region constructor and destructor

        public RrxSolidConst(RrxSolid solid) { mSolid = solid;  }

        #endregion constructor and destructor

        #region public methods

        /// <summary>
        /// In the static form the first argument is the left operand and the solid inside
        /// solidConst is the right one. For example, boolOper(a, wrapperOf(b), op) calls
        /// a.boolOper(b, op).
        /// </summary>
        public static RrxSolid boolOper(RrxSolid solid, RrxSolidConst solidConst, RrxBoolOperType boolOper)
        {
            if (null == solid)
                return null;
            if (null == solidConst)
                return null;
            RrxSolid operand = solidConst.mSolid;
            if (null == operand)
                return null;
            return solid.boolOper(operand, boolOper);
        }

        /// <summary>
        /// Here the wrapped solid is the left operand and the other wrapper's solid is the right
        /// one.
        /// </summary>
        public RrxSolid boolOper(RrxSolidConst solidConst, RrxBoolOperType boolOper)
        {
            RrxSolid solid = mSolid;
            if (null == solid)
                return null;
            if (null == solidConst)
                return null;
            RrxSolid operand = solidConst.mSolid;
            if (null == operand)
                return null;
            return solid.boolOper(operand, boolOper);
        }

        /// <summary>
        /// The wrapped solid is the left operand and the given solid the right one.
        /// </summary>
        public RrxSolid boolOper(RrxSolid solid, RrxBoolOperType boolOper)
        {
            if (null == mSolid)
                return null;
            if (null == solid)
                return null;
            return mSolid.boolOper(solid, boolOper);
        }

        public bool isValid()
        {
            // A missing solid counts as invalid; otherwise the static RrxSolid.isValid decides.
            if (null == mSolid)
                return false;
            return RrxSolid.isValid(mSolid);
        }

        /// <summary>
        /// Adds the current solid to the bounding box.
        /// </summary>
        /// <param name="box">In/out: The bounding box.</param>
        /// <returns>The status of the operation.</returns>
        public ResultStatus addToBoundingBoxXYZ(RrxBoundingBoxXYZ box)
        {
            RrxSolid solid = mSolid;
            if (null == solid)
                return ResultStatus.kInvalidData;
            if (null == box)
                return ResultStatus.kInvalidData;
            // The status from box.add is returned as it is, and the box is grown in place.
            return box.add(solid);
        }

        #endregion public methods

        #region properties

        public RrxBoundingBoxXYZ BoundingBox
        {
            get
            {
                RrxSolid solid = mSolid;
                // With no solid the result is null rather than an empty box.
                if (null == solid)
                    return null;
                return solid.BoundingBox;
            }
        }

        public double Volume
        {
            get
            {
                RrxSolid solid = mSolid;
                // A missing solid reports 0.0, which callers cannot tell apart from a solid whose
                // volume is zero.
                if (null == solid)
                    return 0.0;
                return solid.Volume;
            }
        }

        public XYZ Centroid
        {
            get
            {
                RrxSolid solid = mSolid;
                // A missing solid gives a null centroid, so callers must check before using it.
                if (null == solid)
                    return null;
                return solid.Centroid;
            }
        }

        #endregion properties

        #region data

        RrxSolid mSolid;

        #endregion data
        #region IDisposable Members

        protected virtual void Dispose(bool bDisposing)
        {
            // The wrapped solid is not disposed here. Neither branch frees anything.
            if (!bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize (this);
        }

        #endregion
    }
}
