/*
 * Wraps one BrxSolid so callers can run Boolean operations, bounding-box updates, drawing and
 * property reads without checking it first. Each member returns kFail, null or 0.0 when the
 * wrapped solid or an argument is null, and otherwise forwards the call to the BrxSolid. Disposing
 * the wrapper only runs an empty method and does not dispose the wrapped solid, so the solid's
 * lifetime stays with whoever created it.
 */
using System;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;

namespace Jalranix.BrxGeometry
{
    public class BrxSolidConst : IDisposable
    {
        BrxSolid mSolid;

        public BrxSolidConst(BrxSolid solid)
        {
            mSolid = solid;
        }

        // Destructor
        void ADESK_NO_CLONE()
        {
        }

        /// <summary>
        /// Unwraps the other wrapper and calls the wrapped solid's boolOper with the unwrapped
        /// solid as operand. A null wrapper or a null inner solid on either side gives null.
        /// </summary>
        public BrxSolid boolOper(BrxSolidConst solidConst, BrxBoolOperType boolOper) // return solid; NULL for fail
        {
            BrxSolid solid;
            
            BrxSolid output = mSolid;
            if (output == null)
                return null;

            if (solidConst == null)
                return null;

            solid = solidConst.mSolid;
            if (solid == null)
                return null;

            return output.boolOper(solid, boolOper);
        }

        public BrxSolid boolOper(BrxSolid solid, BrxBoolOperType boolOper) // return solid; NULL for fail
        {
            BrxSolid output = mSolid;
            if (output == null)
                return null;

            if (solid == null)
                return null;

            return output.boolOper(solid, boolOper);
        }

        public ResultStatus boolOperModifyingParameterSolid(
          BrxSolid solid,
          BrxBoolOperType boolOper)
        {
            BrxSolid output = mSolid;
            if (output == null)
                return ResultStatus.kFail;

            if (solid == null)
                return ResultStatus.kFail;

            // Receiver and operand are swapped compared with boolOper: boolOper2 is called on the
            // passed solid, with the wrapped solid as the operand, and its status is returned
            // unchanged.
            return solid.boolOper2(output, boolOper);
        }

        static public bool isValid(BrxSolidConst solid)
        {
            if (solid == null)
                return false;

            // A wrapper with no solid counts as invalid without calling BrxSolid.isValid.
            return (solid.mSolid != null) ? BrxSolid.isValid(solid.mSolid) : false;
        }

        public bool isValid()
        {
            BrxSolid solid = mSolid;
            if (solid == null)
                return false;

            return BrxSolid.isValid(solid);
        }

        public ResultStatus addToBoundingBoxXYZ(BrxBoundingBoxXYZ box)
        {
            BrxSolid solid = mSolid;
            if (solid == null)
                return ResultStatus.kFail;

            // if box is NULL no changes
            if (box == null)
                return ResultStatus.kFail;

            return box.add(solid);
        }

        /// <summary>
        /// Like the other members this checks for a null solid.
        /// </summary>
        public ResultStatus drawSolid(Jalranix.BrxUtils.Colors color)
        {
            BrxSolid solid = mSolid;
            if (solid == null)
                return ResultStatus.kFail;

            return solid.drawSolid(color);
        }

        public BrxBoundingBoxXYZ BoundingBox
        {
            get
            {
                BrxSolid solid = mSolid;
                if (solid == null)
                    return null;

                return solid.BoundingBox;
            }
        }
        public double Volume
        {
            get
            {
                BrxSolid solid = mSolid;
                // A missing solid reads as zero volume, the same as a solid whose Volume is zero,
                // so check isValid when the difference matters.
                if (solid == null)
                    return 0.0;

                return solid.Volume;
            }
        }
        public XYZ Centroid
        {
            get
            {
                BrxSolid solid = mSolid;
                if (solid == null)
                    return null;

                return solid.Centroid;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Only the empty ADESK_NO_CLONE runs here; mSolid is neither disposed nor cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ADESK_NO_CLONE();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
