using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxData;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// Standard algorithm that runs its own step first and then a list of custom sub-algorithms
    /// held in mAlgorithmCustomArray.
    /// </summary>
    public class RrxAlgorithmStandard : RrxAlgorithmArray
    {
        #region RrxAlgorithmStandard Constructors and methods

        /// <summary>
        /// Initializes the algorithm by initializing variables and searching for additional information to load.
        /// </summary>
        public override ResultStatus init()
        {
            // The status from base.init() and from each custom init() is ignored, so this method
            // always reports success.
            base.init();

            for (int i = 0; i < mAlgorithmCustomArray.Size; ++i)
            {
                RrxAlgorithmCustom algorithmCustom = mAlgorithmCustomArray[i] as RrxAlgorithmCustom;
                if (algorithmCustom != null)
                {
                    algorithmCustom.init();
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Run the algorithm, based on the various Input Arguments.
        /// </summary>
        public override ResultStatus run()
        {
            // Order matters: the base run, then the standard step, then the custom algorithms, so
            // custom algorithms see results of the standard step. Their statuses are discarded.
            base.run();

            runAlgorithmStandard();

            mAlgorithmCustomArray.run();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// End the algorithm by deleting the variables that shall be deleted before the end of the program.
        /// </summary>
        public override ResultStatus end()
        {
            base.end();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Run the standard algorithm provided by the app.
        /// </summary>
        public virtual ResultStatus runAlgorithmStandard()
        {
            // Override point for the algorithm's own work; by default it does nothing and
            // succeeds.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets the RrxAlgorithmStandard object identified with the 'id' data member.
        /// </summary>
        ///
        /// <param name="id">The Id in the mIdAlgorithm data member.</param>
        /// <param name="algorithmStandard">The found RrxAlgorithmStandard object</param>
        public ResultStatus getSubAlgorithmById(int id, ref RrxAlgorithmStandard algorithmStandard)
        {
            ResultStatus eReturn = ResultStatus.kOk;
            int i;
            // Returns the first entry whose mnId equals id. Entries that are not
            // RrxAlgorithmStandard are skipped, but the ref argument is still overwritten while
            // scanning.
            for (i = 0; i < mAlgorithms.Count; ++i)
            {
                algorithmStandard = mAlgorithms[i] as RrxAlgorithmStandard;
                if (algorithmStandard != null)
                {
                    if (algorithmStandard.mnId == id)
                    {
                        break;
                    }
                }
            }

            // The loop only ends with i equal to Count when nothing matched, including the
            // empty-list case; the ref argument is then reset to null.
            if (i == mAlgorithms.Count)
            {
                algorithmStandard = null;

                eReturn = ResultStatus.kNotFound;
            }

            return eReturn;
        }

        #endregion //RrxAlgorithmStandard Constructors and methods

        #region Private methods

        #region Disposable Methods

        /// <summary>
        /// Actual Dispose definition method
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    try
                    {
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        // Disposed in a finally so it still runs if the base disposal throws.
                        mAlgorithmCustomArray.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #endregion //Disposable methods

        #endregion //Private methods

        #region Member variables and accessors

        /// <summary>
        /// The custom algorithm array content.
        /// </summary>
        public RrxAlgorithmArray AlgorithmCustomArray
        {
            get { return mAlgorithmCustomArray; }
        }

        /// <summary>
        /// Gets and sets the Id associated with the algorithm (mnId data member).
        /// </summary>
        public int Id
        {
            get { return mnId; }
            set { mnId = value; }
        }

        /// <summary>
        /// The custom algorithm array content.
        /// </summary>
        protected readonly RrxAlgorithmArray mAlgorithmCustomArray = new RrxAlgorithmArray();

        /// <summary>
        /// The Id associated with the algorithm.
        /// </summary>
        protected int mnId;

        #endregion //Member variables and accessors
    }
}
