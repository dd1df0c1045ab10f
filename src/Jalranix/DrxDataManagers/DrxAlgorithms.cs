using System;
using System.Collections.Generic;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Autodesk.Revit.DB;


namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// This class represents a basic algorithm, for progress tracking
    /// </summary>
    public class DrxAlgorithm : IDisposable
    {
        /// <summary>
        /// This is the number of total steps of the operation. Can remain 0 if the operation is unknown in size. 
        /// </summary>
        protected int mStepNumber;
        /// <summary>
        /// current step number
        /// </summary>
        protected int mnActualStepNumber;
        /// <summary>
        /// step that should be performed ~ in general is 1 but for big operations ( like 10 times the operation ) 
        /// can be different ( the param must be set to 10 )
        /// </summary>
        protected double mdActualStep;
        /// <summary>
        /// step that should be preformed ~ in general is 1 but for big operations ( like 10 times the operation ) 
        /// can be different ( the param must be set to 10 ); represents the <see cref="Step"/>.
        /// </summary>
        protected double mdStep;

        /// <summary>
        /// same as <see cref="mStepNumber"/> but for the sub-operation.
        /// </summary>
        protected int mStepNumber2;
        /// <summary>
        /// same as <see cref="mnActualStepNumber"/> but for the sub-operation.
        /// </summary>
        protected int mnActualStepNumber2;
        /// <summary>
        /// same as <see cref="mdActualStep"/> but for the sub-operation.
        /// </summary>
        protected double mdActualStep2;
        /// <summary>
        /// same as <see cref="mdStep"/> but for the sub-operation
        /// </summary>
        protected double mdStep2;

        public DrxAlgorithm()
        {
            mStepNumber = 0;
            mnActualStepNumber = 0;
            mdStep = 1;
            mdActualStep = 0;
            mStepNumber2 = 0;
            mnActualStepNumber2 = 0;
            mdStep2 = 1;
            mdActualStep2 = 0;
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// The initialization step of an algorithm. 
        /// </summary>
        /// <returns>A Jalranix.DrxEnums.ResultStatus containing the result of the algorithm or an error if it's the case.</returns>
        public virtual ResultStatus init()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Function that runs one step of the algorithm, used for performing long, non linear operations, in which progress can be monitored.
        /// </summary>
        /// <returns> Jalranix.DrxEnums.ResultStatus succeded or other form, depending on success of operation </returns>
        public virtual ResultStatus run()
        {
            // Without a known step count the base run reports NotApplicable; derived algorithms
            // override run to do the work.
            if (mStepNumber == 0) //nu am un numar de pasi
            {
                return ResultStatus.kNotImplementable; //not implemented
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// End the algorithm
        /// </summary>
        /// <returns>A Jalranix.DrxEnums.ResultStatus flag specifing how the algorithm output was.</returns>
        public virtual ResultStatus end()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the retrieved number of steps for an operation. 
        /// </summary>
        /// <returns>An Integer contianing the number of steps.</returns>
        public int getStepNumber()
        {
            return mStepNumber;
        }

        /// <summary>
        /// Advances the current step of the operation
        /// </summary>
        public void makeStep()
        {
            // The step is added to a running fractional total, so a Step below 1 needs several
            // calls before the counter moves. The 0.01 tolerance absorbs floating drift: with Step
            // 0.1, ten calls can sum to 0.9999999, which the tolerance floors to 1 instead of 0.
            double bckup = mdStep + mdActualStep;
            mdActualStep = bckup;

            int x;
            x=(int)Math.Floor(bckup+0.01);
            // The dialog is told to advance only when a new whole step is reached, so it gets at
            // most one main-bar step per call even if Step is 2 or more.
            if (x>mnActualStepNumber)
            {
                mnActualStepNumber = x;
                DrxUiManager.instance().ProgressDialogPerfomStep(false);
            }
        }

        /// <summary>
        /// Advances the progress of the sub-operation by the given number of steps. 
        /// </summary>
        /// <param name="stepNumber">An int containing the number of steps to advance by.</param>
        public void makeStep2(int stepNumber)
        {
            // Each call adds mdStep2 times stepNumber. With mdStep2 0.25 (set by
            // resetProgressBar2) and stepNumber 3, the total goes from 0 to 0.75, which floors to
            // 0, so no bar step is shown yet.
            double bckup = mdStep2 * stepNumber + mdActualStep2;
            mdActualStep2 = bckup; 
            int x;
            x = (int)Math.Floor(bckup+0.01);
            
            if (x > mnActualStepNumber2)
            {
                DrxUiProgressTaskDialog crtDialog = DrxUiManager.instance().getCurrentProgressDialog() as DrxUiProgressTaskDialog;
                if (crtDialog!=null)
                {
                    crtDialog.setDebugText(String.Format("step {0} din {1}; dialog step {2} ", mnActualStepNumber2,mStepNumber2,crtDialog.getSecondaryPosition()));
                    // One secondary step is performed for every whole unit crossed since the last
                    // update. Going from 1 to 3 performs two steps, so the bar stays in line with
                    // the counter when several units are crossed at once.
                    for (int i= mnActualStepNumber2;i < x;i++)
                        crtDialog.performSecondaryStep();
                }
                // The counter moves even when no progress dialog is current, so it stays in line
                // with the accumulated total.
                mnActualStepNumber2 = x;
            }
        }

        /// <summary>
        /// Advances the progress of the sub-operation by one step. 
        /// </summary>
        public void makeStep2()
        {
            makeStep2(1);
        }

        /// <summary>
        /// Passing 100 as a percentage makes the dialog fill the secondary bar by resetting its
        /// range to 0..1. Nothing happens when no progress dialog is current.
        /// </summary>
        public void completeProgressBar2()
        {
            DrxUiProgressTaskDialog crtDialog = DrxUiManager.instance().getCurrentProgressDialog() as DrxUiProgressTaskDialog;
            if (crtDialog != null)
                crtDialog.setSecondaryPosition(100, true);
        }

        /// <summary>
        /// Resets all the progress trackers for a sub-operation progress
        /// </summary>
        /// <param name="stepNumber">The number of steps of the sub-operation</param>
        /// <param name="str">The message shown for the sub-operation</param>
        public void resetProgressBar2(int stepNumber, string str)
        {
            DrxUiProgressTaskDialog crtDialog = DrxUiManager.instance().getCurrentProgressDialog() as DrxUiProgressTaskDialog;
            if (crtDialog != null)
            {
                // The bar's pixel width caps the step count, so the bar never has to show more
                // steps than it has pixels.
                int valoare = crtDialog.getSecondaryProgressBarLength();
                if (stepNumber > valoare)//normal ar trebui sa fie acceptabile
                {
                    // Worked example: a bar 300 pixels wide and 1200 steps give mdStep2 0.25 and a
                    // maximum of 300, so every 4 calls to makeStep2 move the bar by one.
                    mdStep2 = (double)valoare / (double)stepNumber;
                    stepNumber = valoare;
                }
                else mdStep2 = 1;
                // Counters are reset only together with the dialog. With no current dialog all
                // sub-operation state is left as it was.
                mnActualStepNumber2 = 0;
                mdActualStep2 = 0;
                mStepNumber2 = stepNumber;
                crtDialog.refreshSecondaryData(str, 0, stepNumber, 0);
            }
        }

        public double Step
        {
            get
            {
                return mdStep;
            }
            set
            {
                mdStep = value;
            }
        }

        /// <summary>
        /// Gets the current step number. 
        /// </summary>
        public int ActualStepNumber
        {
            get
            {
                return mnActualStepNumber;
            }
        }



        #region Standard Dispose implementation

        /// <summary>
        /// Perform needed cleanup before memory is reclaimed
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Dispose(true)
                releaseResources();
            }
        }

        /// <summary>
        /// Implements the IDisposable.Dispose interface
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }

    public class DrxAlgorithmArray:DrxAlgorithm
    {
        /// <summary>
        /// Array with all algorithms
        /// </summary>
        protected readonly List<DrxAlgorithm> mAlgorithms = new List<DrxAlgorithm>();

        public DrxAlgorithmArray()
        {
        }

        /// <summary>
        /// Releases the list of algorithms
        /// </summary>
        private void releaseAlgorithms()
        {
            object algorithms = mAlgorithms;
            DrxUtil.clearObject(ref algorithms);
        }

        /// <summary>
        /// Performs setup of all the methods
        /// </summary> 
        /// <returns>DrxEnums.ResultStatus SUccess if works</returns>
        public override ResultStatus init()
        {
            foreach (DrxAlgorithm algorithm in mAlgorithms)
            {
                if (algorithm != null)
                {
                    algorithm.init();
                    // The children's step counts are added to the current total, which is not
                    // reset here. Each child must be initialised before its count is read.
                    mStepNumber += algorithm.getStepNumber();//iau numarul total de pasi
                }
            }
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Step up the action on all the added algorithms
        /// </summary>
        /// <returns>DrxEnums.ResultStatus According to the status</returns>
        public override ResultStatus run()
        {
            foreach (DrxAlgorithm algorithm in mAlgorithms)
            {
                if (algorithm != null)
                {
                    // The first child that cancels stops the loop, so later children are never run
                    // and their steps are not counted.
                    if (algorithm.run() == ResultStatus.kTransactionAborted)
                        return ResultStatus.kTransactionAborted;
                    // The steps each child has completed are added to this array's count once that
                    // child's run returns.
                    mnActualStepNumber += algorithm.ActualStepNumber; //iau pasii trecuti
                }
            }
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Ends all the algorithms
        /// </summary>
        /// <returns>DrxEnums.ResultStatus Success if works</returns>
        public override ResultStatus end()
        {
            foreach (DrxAlgorithm algorithm in mAlgorithms)
            {
                if (algorithm != null)
                {
                    algorithm.end();
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds an algorithm to the list
        /// </summary>
        /// <param name="algorithm">DrxAlgorithm representing the algorithm in the list</param>
        public void addAlgorithm(DrxAlgorithm algorithm)
        {
            // Null algorithms are silently ignored, so Size counts only non-null entries.
            if (algorithm != null)
                mAlgorithms.Add(algorithm);
        }

        /// <summary>
        /// Returns the algorithm at the given index, or null if the index is out of range
        /// </summary>
        /// <param name="index">The position of the algorithm in the list</param>
        public DrxAlgorithm op_Subscript(int index)
        {
            // An index out of range returns null instead of throwing.
            if (index >= 0 && index < mAlgorithms.Count)
                return mAlgorithms[index];
            else return null;
        }

        /// <summary>
        /// Empties the list of algorithms. 
        /// </summary>
        public void clear()
        {
            mAlgorithms.Clear();
        }

        /// <summary>
        /// Returns the size of the array
        /// </summary>
        public int Size
        {
            get
            {
                return mAlgorithms.Count;
            }
        }

        #region Standardized Dispose implementation

        /// <summary>
        /// Perform needed cleanup before memory is reclaimed
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    //Dispose(true) logic goes here
                    releaseAlgorithms();
                }
                finally
                {
                    // The base cleanup runs in finally, so it still happens if releasing the child
                    // algorithms throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);//nu fac nimic
            }
        }

        #endregion

    }
}
