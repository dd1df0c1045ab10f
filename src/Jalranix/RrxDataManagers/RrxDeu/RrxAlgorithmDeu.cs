using System;

using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxDataManagers.RrxDeu
{
    /*
     * Main DACH algorithm
     */
    public class RrxAlgorithmDeu : RrxAlgorithmCustom
    {
        public RrxAlgorithmDeu(RrxAlgorithmStandard algorithmStandard)
        {
            bool bSuccess = false;
            try
            {
                mAlgorithmStandard = algorithmStandard;
                // Registered as a custom algorithm even though it is the main DACH one; its
                // children attach to the standard algorithm's sub algorithms.
                mnType = -1;  // the custom algorithms' default type: the DACH one answers for no option record
                bSuccess = true;
            }
            finally
            {
                if (!bSuccess)
                {
                    Dispose(true);
                }
            }
        }

        private void releaseResources()
        {
        }

        /*
         * Dispose resources
         */
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /*
         * Init the algorithm
         */
        public override ResultStatus init()
        {
            RrxAlgorithmStandard standard = null;
            // Without a standard algorithm none of the children can be attached, so init stops
            // before creating any.
            if (null == mAlgorithmStandard)
            {
                return ResultStatus.kNullReference;
            }

            // Makes the DACH manager exist before the children are created, since it is used again
            // at the end of init.
            RrxManagerDeu.instance();

            RrxAlgorithmDeuVOB VOBAlgo;

            /*
             * First custom child of the standard algo is a VOB to calculate the wall quantities
             */
            VOBAlgo = new RrxAlgorithmDeuVOB();
            if (null == VOBAlgo)
            {
                return ResultStatus.kNullReference;
            }
            VOBAlgo.Type = 0;
            /*
             * Add the algorithm as a child of the standard algorithm
             */
            addAlgorithm(VOBAlgo);



            /*
             * Second custom child is a VOB to calculate the bandu surface quantities
             */
            RrxAlgorithmDeuVOB bandusurfaceVOBAlgo;
            bandusurfaceVOBAlgo = new RrxAlgorithmDeuVOB();
            if (null == bandusurfaceVOBAlgo)
            {
                return ResultStatus.kNullReference;
            }
            // Bandu surface and floor children both use Type 1; only the wall child uses Type 0.
            bandusurfaceVOBAlgo.Type = 1;
            addAlgorithm(bandusurfaceVOBAlgo);



            /*
             * Third custom child is a VOB to calculate the floor quantities
             */
            RrxAlgorithmDeuVOB floorVOBAlgo;
            floorVOBAlgo = new RrxAlgorithmDeuVOB();
            if (null == floorVOBAlgo)
            {
                return ResultStatus.kNullReference;
            }
            floorVOBAlgo.Type = 1;
            /*
             * Add the algorithm as a child of the standard algorithm
             */
            addAlgorithm(floorVOBAlgo);

            // Base init runs after all three children are added, so they are initialised with it.
            base.init();

            /*
             * Attach the wall custom algorithm to its standard sub algorithm
             */
            if (mAlgorithmStandard.getSubAlgorithmById(1, ref standard) == ResultStatus.kOk && null != standard)
            {
                standard.AlgorithmCustomArray.addAlgorithm(VOBAlgo);
            }


            if (mAlgorithmStandard.getSubAlgorithmById(2, ref standard) == ResultStatus.kOk && null != standard)
            {
                standard.AlgorithmCustomArray.addAlgorithm(bandusurfaceVOBAlgo);
                bandusurfaceVOBAlgo.AlgorithmStandard = standard;
            }

            /*
             * Floor custom algorithm
             */
            if (mAlgorithmStandard.getSubAlgorithmById(3, ref standard) == ResultStatus.kOk && null != standard)
            {
                standard.AlgorithmCustomArray.addAlgorithm(floorVOBAlgo);
                floorVOBAlgo.AlgorithmStandard = standard;
            }

            // Custom data dependencies are checked only once every child is attached.
            RrxManagerDeu.instance().checkCustomDataDependencies();

            return ResultStatus.kOk;
        }

        /*
         * Run the algorithm
         */
        public override ResultStatus run()
        {
            ResultStatus status = base.run();
            // An ignored algorithm is reported as success so callers do not treat it as a failure.
            return (status == ResultStatus.kIgnoreElement) ? ResultStatus.kOk : status;
        }

        /*
         * End the algorithm
         */
        public override ResultStatus end()
        {
            // The base end result is dropped; end always reports Ok.
            base.end();

            return ResultStatus.kOk;
        }
    }
}
