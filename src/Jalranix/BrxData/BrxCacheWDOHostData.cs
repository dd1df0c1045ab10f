/*
 * Collects the doors, windows and openings hosted by one element into three id arrays, and splits
 * a solid intersection into distinct bodies. addHostedElement sorts each incoming element by
 * category. computeOpeningBodies intersects the solid stored without windows, doors and openings
 * with the inherited mSolid and splits the result into separate bodies. It does this once per
 * object unless OpeningBodyInitialised is reset. Disposal releases the opening bodies, that solid
 * and the three arrays after the base class.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheWDOHostData : BrxCacheWDOElementData
    {

        /// <summary>
        /// Runs deleteAll on the body array before Dispose later disposes the array itself.
        /// </summary>
        void denit()
        {
            mOpeningBodies.deleteAll();
        }

        public ResultStatus addHostedElement(Element elem)
        {
            // A null element, or one without a category, gives kInvalidInput; an element that is
            // none of door, window or opening is not stored but still returns kOk.
            if (null == elem)
            {
                return ResultStatus.kInvalidInput;
            }

            if (null == elem.Category)
            {
                return ResultStatus.kInvalidInput;
            }
            // The checks run door, window, opening in that order, so an element matching several
            // lands only in the first matching array.
            if (Jalranix.BrxUtils.BrxUtil.isDoor(elem))
            {
                mDoors.add(elem);
            }
            else if (Jalranix.BrxUtils.BrxUtil.isWindow(elem))
            {
                mWindows.add(elem);
            }
            else if (Jalranix.BrxUtils.BrxUtil.isOpening(elem))
            {
                mOpenings.add(elem);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus computeOpeningBodies()
        {
            // Later calls return kOk at once. The flag is set before the work, so a rebuild needs
            // the caller to reset OpeningBodyInitialised.
            if (mbOpeningBodyInitialised)
            {
                return ResultStatus.kOk;
            }
            mbOpeningBodyInitialised = true;

            ResultStatus status = ResultStatus.kOk;

            using (Jalranix.BrxGeometry.BrxSolid tempSolid = mSolidWithoutWindowsDoorsOpenings.boolOper(mSolid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperIntersect))
            {
                // An invalid intersection splits nothing and the method returns kOk; the using
                // block disposes the temporary solid in either case.
                if (Jalranix.BrxGeometry.BrxSolid.isValid(tempSolid))
                {
                    // The status of the split becomes the method's result.
                    status = tempSolid.splitInDistinctBodyArray(mOpeningBodies);
                }
            }

            return status;
        }

        public BrxElementIdArray Windows { get { return mWindows; } }

        public BrxElementIdArray Doors { get { return mDoors; } }

        public BrxElementIdArray Openings { get { return mOpenings; } }

        public Jalranix.BrxGeometry.BrxSolid SolidWithoutWindowsDoorsOpenings { get { return mSolidWithoutWindowsDoorsOpenings; } }

        public Jalranix.BrxUtils.BrxArray OpeningBodies { get { return mOpeningBodies; } }

        public bool_t OpeningBodyInitialised { get { return mbOpeningBodyInitialised; } set { mbOpeningBodyInitialised = value; } }

        /// <summary>
        /// Each release sits in the finally of the one before, so a throwing step skips none of the
        /// rest: denit, base, opening bodies, the solid, then the openings, doors and windows
        /// arrays.
        /// </summary>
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
                        try
                        {
                            mOpeningBodies.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mSolidWithoutWindowsDoorsOpenings.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mOpenings.Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        mDoors.Dispose();
                                    }
                                    finally
                                    {
                                        try
                                        {
                                            mWindows.Dispose();
                                        }
                                        finally
                                        {

                                        }                                 
                                    }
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

        private readonly BrxElementIdArray mWindows = new BrxElementIdArray();
        private readonly BrxElementIdArray mDoors = new BrxElementIdArray();
        private readonly BrxElementIdArray mOpenings = new BrxElementIdArray();

        private readonly Jalranix.BrxGeometry.BrxSolid mSolidWithoutWindowsDoorsOpenings = new Jalranix.BrxGeometry.BrxSolid();
        private readonly Jalranix.BrxUtils.BrxArray mOpeningBodies = new Jalranix.BrxUtils.BrxArray();

        private bool_t mbOpeningBodyInitialised;
    }
}
