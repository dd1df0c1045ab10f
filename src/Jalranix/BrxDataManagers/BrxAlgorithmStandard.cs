using Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Standard algorithm that runs its own step first and then a list of custom sub-algorithms
    /// held in mAlgorithmCustomArray.
    /// </summary>
    public class BrxAlgorithmStandard : BrxAlgorithmArray
    {
        /// <summary>
        /// Initializes the algorithm and its custom sub-algorithms; their statuses are ignored.
        /// </summary>
        public override ResultStatus init()
        {
            base.init();

            for (int i = 0; i < mAlgorithmCustomArray.Size; ++i)
            {
                BrxAlgorithmCustom algorithmCustom = mAlgorithmCustomArray[i] as BrxAlgorithmCustom;
                if (algorithmCustom != null)
                {
                    algorithmCustom.init();
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The base run, then the standard step, then the custom algorithms, so custom algorithms
        /// see results of the standard step. Their statuses are discarded.
        /// </summary>
        public override ResultStatus run()
        {
            base.run();

            runAlgorithmStandard();

            mAlgorithmCustomArray.run();

            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            base.end();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Run the standard algorithm provided by the app; by default it does nothing.
        /// </summary>
        public virtual ResultStatus runAlgorithmStandard()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets the first sub-algorithm whose Id is id; null and kNotFound when none matches.
        /// </summary>
        public ResultStatus getSubAlgorithmById(int id, ref BrxAlgorithmStandard algorithmStandard)
        {
            ResultStatus eReturn = ResultStatus.kOk;
            int i;
            for (i = 0; i < mAlgorithms.Count; ++i)
            {
                algorithmStandard = mAlgorithms[i] as BrxAlgorithmStandard;
                if (algorithmStandard != null)
                {
                    if (algorithmStandard.mnId == id)
                    {
                        break;
                    }
                }
            }

            if (i == mAlgorithms.Count)
            {
                algorithmStandard = null;

                eReturn = ResultStatus.kNotFound;
            }

            return eReturn;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(disposing);
                }
                finally
                {
                    mAlgorithmCustomArray.Dispose();
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The custom algorithm array content.
        /// </summary>
        public BrxAlgorithmArray AlgorithmCustomArray
        {
            get { return mAlgorithmCustomArray; }
        }

        /// <summary>
        /// Gets and sets the Id associated with the algorithm.
        /// </summary>
        public int Id
        {
            get { return mnId; }
            set { mnId = value; }
        }

        protected readonly BrxAlgorithmArray mAlgorithmCustomArray = new BrxAlgorithmArray();

        protected int mnId;
    }
}
