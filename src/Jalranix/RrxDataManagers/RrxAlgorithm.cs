/*
 * Base class for step-driven algorithms that report their progress to the current progress dialog.
 * The static run calls init, run and end in that order, and a subclass sets step counts and calls
 * makeStep or makeStep2 while it works. Both methods add up fractional steps and move a bar only
 * by whole steps. resetProgressBar2 scales the secondary bar so that more work items than bar
 * positions still fit. The stopwatch is restarted by resetProgressBar2 and stopped by
 * completeProgressBar2.
 */
using Jalranix.RrxEnums;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.RrxDataManagers
{
    public class RrxAlgorithm : IDisposable
    {
        /// <summary>
        /// Total step count; the base run treats zero as not implemented.
        /// </summary>
        protected int mStepNumber;

        /// <summary>
        /// Whole steps already pushed to the main progress bar.
        /// </summary>
        protected int mnActualStepNumber;

        /// <summary>
        /// Running sum of the fractional steps added by makeStep.
        /// </summary>
        protected double mdActualStep;

        protected double mdStep;

        /// <summary>
        /// The fields ending in 2 mirror the main-bar fields for the secondary bar.
        /// </summary>
        protected int mStepNumber2;

        protected int mnActualStepNumber2;

        protected double mdActualStep2;

        protected double mdStep2;

        /// <summary>
        /// Times the secondary phase from resetProgressBar2 to completeProgressBar2.
        /// </summary>
        protected readonly Stopwatch mStopWatch;

        public double Step
        {
            get
            {
                return this.mdStep;
            }
            set
            {
                this.mdStep = value;
            }
        }

        public int StepNumber
        {
            get
            {
                return this.mStepNumber;
            }
        }

        public int ActualStepNumber
        {
            get
            {
                return this.mnActualStepNumber;
            }
        }

        public RrxAlgorithm()
        {
            this.mStopWatch = new Stopwatch();
            this.mStepNumber = 0;
            this.mnActualStepNumber = 0;
            this.mdStep = 1;
            this.mdActualStep = 0;
            this.mStepNumber2 = 0;
            this.mnActualStepNumber2 = 0;
            this.mdStep2 = 1;
            this.mdActualStep2 = 0;
        }

        private void releaseResources()
        {
        }

        public virtual ResultStatus init()
        {
            return ResultStatus.kOk;
        }

        public static ResultStatus run(RrxAlgorithm algorithm)
        {
            if (algorithm == null)
            {
                return ResultStatus.kNullReference;
            }
            // The result of init is ignored; only kNotExecutable from run keeps end from running.
            algorithm.init();
            if (algorithm.run() == ResultStatus.kNotExecutable)
            {
                return ResultStatus.kNotExecutable;
            }
            return algorithm.end();
        }

        public virtual ResultStatus run()
        {
            return (this.mStepNumber != 0) ? ResultStatus.kOk : ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus end()
        {
            return ResultStatus.kOk;
        }

        public int getStepNumber()
        {
            return this.mStepNumber;
        }

        public void makeStep()
        {
            double actualStep = this.mdStep + this.mdActualStep;
            this.mdActualStep = actualStep;
            // The 0.01 tolerance absorbs rounding, so ten steps of 0.1, which sum to
            // 0.9999999999999999, still count as one whole step.
            int wholeSteps = (int)Math.Floor(actualStep + 0.01);
            int stepsShown = this.mnActualStepNumber;
            if (wholeSteps > stepsShown)
            {
                // One UI step for each newly completed whole step; with a Step of 0.5, the bar
                // moves on every second call.
                for (int i = stepsShown; i < wholeSteps; i++)
                {
                    RrxUi.RrxUiManager.instance().ProgressDialogPerfomStep(false);
                }
                this.mnActualStepNumber = wholeSteps;
            }
        }

        public void makeStep2(int stepNumber)
        {
            // Advances by stepNumber times the scale; with 250 items on a 100-long bar, mdStep2 is
            // 0.4, so each call adds 0.4.
            double actualStep = stepNumber * this.mdStep2 + this.mdActualStep2;
            this.mdActualStep2 = actualStep;
            int wholeSteps = (int)Math.Floor(actualStep + 0.01);
            if (wholeSteps > this.mnActualStepNumber2)
            {
                RrxUi.RrxUiProgressTaskDialog rrxUiProgressTaskDialog = RrxUi.RrxUiManager.instance().getCurrentProgressDialog() as RrxUi.RrxUiProgressTaskDialog;
                if (rrxUiProgressTaskDialog != null)
                {
                    rrxUiProgressTaskDialog.setDebugText(string.Format("step {0} din {1}; dialog step {2} ", this.mnActualStepNumber2, this.mStepNumber2, rrxUiProgressTaskDialog.getSecondaryPosition()));
                    for (int i = this.mnActualStepNumber2; i < wholeSteps; i++)
                    {
                        rrxUiProgressTaskDialog.performSecondaryStep();
                    }
                }
                // The counter advances even when no dialog is present, so those steps are not
                // replayed later.
                this.mnActualStepNumber2 = wholeSteps;
            }
        }

        public void makeStep2()
        {
            this.makeStep2(1);
        }

        public void completeProgressBar2()
        {
            if (RrxUi.RrxUiManager.instance().getCurrentProgressDialog() is RrxUi.RrxUiProgressTaskDialog rrxUiProgressTaskDialog)
            {
                // Sets the secondary position to 100.
                rrxUiProgressTaskDialog.setSecondaryPosition(100, true);
            }
            this.mStopWatch.Stop();
        }

        public void resetProgressBar2(int stepNumber, string str)
        {
            if (RrxUi.RrxUiManager.instance().getCurrentProgressDialog() is RrxUi.RrxUiProgressTaskDialog rrxUiProgressTaskDialog)
            {
                int secondaryProgressBarLength = rrxUiProgressTaskDialog.getSecondaryProgressBarLength();
                // With more items than bar positions, each item becomes a fraction of a position;
                // for example, 250 items on a bar of length 100 gives mdStep2 = 100 / 250 = 0.4
                // and a step count of 100.
                if (stepNumber > secondaryProgressBarLength)
                {
                    this.mdStep2 = (double)secondaryProgressBarLength / stepNumber;
                    stepNumber = secondaryProgressBarLength;
                }
                else
                {
                    this.mdStep2 = 1;
                }
                // The counters reset only when a secondary-capable dialog exists; otherwise the
                // earlier state and the stopwatch are left unchanged.
                this.mnActualStepNumber2 = 0;
                this.mdActualStep2 = 0;
                this.mStepNumber2 = stepNumber;
                rrxUiProgressTaskDialog.refreshSecondaryData(str, 0, stepNumber, 0);
                this.mStopWatch.Reset();
                this.mStopWatch.Start();
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The base releaseResources does nothing; managed cleanup runs only on the disposing
            // path.
            if (disposing)
            {
                this.releaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
