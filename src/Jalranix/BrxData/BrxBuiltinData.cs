/*
 * Defines the data passed to registration callbacks and a base algorithm with init, run and end
 * hooks that drives two progress bars. makeStep adds the fractional Step to a running total and
 * issues one dialog step for each whole unit crossed. Secondary progress works the same way
 * through makeStep2, after resetProgressBar2 scales the increment so that a large count fits the
 * bar length. BrxAlgorithmArray composes child algorithms: init sums their step counts, run runs
 * them in order and adds their actual steps, and end ends each one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
    [System.Reflection.DefaultMember("Item")]
    public class BrxRegisterDataArray : System.Collections.Generic.List<BrxIRegisterData>
    {
    }

    /// <summary>
    /// Carries the phase (Type), the priority band and the internationalization manager that are
    /// handed to registerData.
    /// </summary>
    public class BrxRegisterContextData
    {
        public enum EType
        {
            kGetRegistrationPriority,
            kRegisterData,
        }

        public enum EPriority
        {
            kSubelementData,
            kLayerData,
            kElementData,
            kAlgorithm,
            kManager,
            /// <summary>
            /// kSize is 5, the count of the members declared before it.
            /// </summary>
            kSize
        };

        /// <summary>
        /// The defaults describe the priority-query phase at element-data priority, with no
        /// internationalization manager.
        /// </summary>
        public BrxRegisterContextData()
        {
            mInternationalizationManager = null;
            mType = EType.kGetRegistrationPriority;
            mPriority = EPriority.kElementData;
        }

        public BrxInternationalizationManager InternationalizationManager
        {
            get { return mInternationalizationManager; }
            set { mInternationalizationManager = value; }
        }
        public BrxRegisterContextData.EType Type
        {
            get { return mType; }
            set { mType = value; }
        }
        public BrxRegisterContextData.EPriority Priority
        {
            get { return mPriority; }
            set { mPriority = value; }
        }

        protected BrxInternationalizationManager mInternationalizationManager;
        protected EType mType;
        protected EPriority mPriority;
    }
}

namespace Jalranix.BrxDataManagers
{
        public class BrxAlgorithm :
          Jalranix.BrxData.BrxICreate,
          Jalranix.BrxData.BrxIRegisterData,
          System.IDisposable
        {
            /// <summary>
            /// Primary counters: mStepNumber is the count getStepNumber reports, mnActualStepNumber
            /// the whole dialog steps already issued, mdActualStep the fractional running total and
            /// mdStep the increment per makeStep call.
            /// </summary>
            protected int mStepNumber;
            protected int mnActualStepNumber;
            protected double mdActualStep;
            protected double mdStep;

            /// <summary>
            /// Secondary-bar counterparts of the fields above; resetProgressBar2 rescales and
            /// zeroes them.
            /// </summary>
            protected int mStepNumber2;
            protected int mnActualStepNumber2;
            protected double mdActualStep2;
            protected double mdStep2;

            public BrxAlgorithm()
            {
                mStepNumber = 0;
                mnActualStepNumber = 0;
                mdStep = 1.0;
                mdActualStep = 0.0;

                mStepNumber2 = 0;
                mnActualStepNumber2 = 0;
                mdStep2 = 1.0;
                mdActualStep2 = 0.0;
            }

            private void destroy()
            {
            }

            public virtual object createNew(NewDataType newDataType)
            {
                return null;
            }
            public virtual void registerData(Jalranix.BrxData.BrxRegisterContextData registerContextData)
            {
            }

            public virtual ResultStatus init()
            {
                return ResultStatus.kOk;
            }

            public virtual ResultStatus run()
            {
                // mStepNumber stays 0 unless a subclass or BrxAlgorithmArray.init sets it, so the
                // base run reports kTransactionAborted by default.
                if (mStepNumber == 0)
                {
                    return ResultStatus.kTransactionAborted;
                }
                return ResultStatus.kOk;
            }

            public virtual ResultStatus end()
            {
                return ResultStatus.kOk;
            }

            public int getStepNumber()
            {
                return mStepNumber;
            }

            /// <summary>
            /// Example with Step 0.5: the first call gives a total of 0.5 and floor(0.51)=0, so no
            /// step; the second gives 1.0 and floor(1.01)=1, so one dialog step. With Step 2.5 the
            /// first call issues 2 steps and the second 3. The +.01 keeps a total such as
            /// 0.9999999, produced by rounding, from counting as 0.
            /// </summary>
            public void makeStep()
            {
                double dSteps = mdStep + mdActualStep;
                mdActualStep = dSteps;

                int nSteps = (int)Math.Floor(dSteps + .01);
                int nCurrSteps = mnActualStepNumber;
                if (nSteps > nCurrSteps)
                {
                    int nDSteps = nCurrSteps;

                    if (nDSteps < nSteps)
                    {
                        int steps = nSteps - nDSteps;

                        while (steps-- > 0)
                            BrxUiManager.instance().ProgressDialogPerfomStep(false);
                    }
                    mnActualStepNumber = nSteps;
                }
            }

            /// <summary>
            /// Callers keep dStep and both totals in their own variables. A dStep below 0.000001
            /// marks first use: dStep becomes nEstimatedStepNumber / nStepNumber and both totals
            /// reset. When nStepNumber is 0, dStep is instead set to the estimate and the call
            /// returns without stepping.
            /// </summary>
            public void makeStep2(
              int nEstimatedStepNumber,
              int nStepNumber,
              ref double dStep,
              ref double dSteps1,
              ref double dSteps2
            )
            {
                if (dStep < 0.000001)
                {
                    double d = nEstimatedStepNumber;
                    dStep = d;
                    if (nStepNumber == 0)
                        return;
                    dStep = d / nStepNumber;
                    dSteps1 = 0.0;
                    dSteps2 = 0.0;
                }
                // dSteps2 grows by dStep on each call. The whole part of its lead over dSteps1 is
                // forwarded to makeStep2(int), and dSteps1 then advances by that count times
                // dStep.
                double dSteps = dStep + dSteps2;
                dSteps2 = dSteps;

                int nSteps = ((int)(dSteps - dSteps1));
                if (nSteps > 0)
                {
                    makeStep2(nSteps);
                    dSteps1 = nSteps * dStep + dSteps1;
                }
            }

            public void makeStep2(int stepNumber)
            {
                double dSteps = mdStep2 * stepNumber + mdActualStep2;
                mdActualStep2 = dSteps;

                int nSteps = (int)Math.Floor(dSteps + .01);
                // The counter advances even when no task dialog is current, so those steps are
                // dropped rather than shown later.
                if (nSteps > mnActualStepNumber2)
                {
                    BrxUi.BrxUiProgressTaskDialog dlg = BrxUiManager.instance()
                      .getCurrentProgressDialog() as BrxUi.BrxUiProgressTaskDialog;

                    if (dlg != null)
                    {
                        int nCurrSteps = mnActualStepNumber2;
                        if (nCurrSteps < nSteps)
                        {
                            int steps = nSteps - nCurrSteps;
                            while (steps-- > 0)
                                dlg.performSecondaryStep();
                        }
                    }
                    mnActualStepNumber2 = nSteps;
                }
            }

            public void makeStep2()
            {
                makeStep2(1);
            }

            public void completeProgressBar2()
            {
                BrxUi.BrxUiProgressTaskDialog dlg = BrxUiManager.instance()
                  .getCurrentProgressDialog() as BrxUi.BrxUiProgressTaskDialog;

                // Jumps the secondary bar to position 100 directly; the step counters are left
                // unchanged.
                if (dlg != null)
                    dlg.setSecondaryPosition(100, true);
            }

            /// <summary>
            /// Does nothing when the current dialog is not a BrxUiProgressTaskDialog, which keeps
            /// the previous scale and counters. Example: a bar length of 100 with stepNumber 400
            /// gives mdStep2 0.25 and a range of 100, so every fourth makeStep2() moves the bar
            /// once. A stepNumber of 100 or less maps one call to one step.
            /// </summary>
            public void resetProgressBar2(int stepNumber, string str)
            {
                BrxUi.BrxUiProgressTaskDialog dlg = BrxUiManager.instance()
                  .getCurrentProgressDialog() as BrxUi.BrxUiProgressTaskDialog;

                if (dlg != null)
                {
                    int nProgressBarLength = dlg.getSecondaryProgressBarLength();
                    if (stepNumber <= nProgressBarLength)
                        mdStep2 = 1.0;
                    else
                    {
                        mdStep2 = (nProgressBarLength / (double)stepNumber);
                        stepNumber = nProgressBarLength;
                    }
                    mnActualStepNumber2 = 0;
                    mdActualStep2 = 0.0;
                    mStepNumber2 = stepNumber;
                    dlg.refreshSecondaryData(str, 0, stepNumber, 0);
                }
            }

            public double Step
            {
                get { return mdStep; }
                set { mdStep = value; }
            }
            public int ActualStepNumber
            {
                get { return mnActualStepNumber; }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    destroy();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }

        public class BrxAlgorithmArray : BrxAlgorithm
        {
            protected readonly List<BrxAlgorithm> mAlgorithms = new List<BrxAlgorithm>();

            public BrxAlgorithmArray()
            {
            }

            private void destroy()
            {
                object algorithms = mAlgorithms;
                BrxUtil.clearObject(ref algorithms);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // The finally block makes the base disposal run even if clearing the list
                    // throws.
                    try
                    {
                        destroy();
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

            /// <summary>
            /// Step counts are added onto mStepNumber without resetting it, so a second init call
            /// doubles the total. Child init results are ignored.
            /// </summary>
            public override ResultStatus init()
            {
                foreach (BrxAlgorithm algorithm in mAlgorithms)
                {
                    if (algorithm != null)
                    {
                        algorithm.init();
                        mStepNumber += algorithm.getStepNumber();
                    }
                }
                return ResultStatus.kOk;
            }
            public override ResultStatus run()
            {
                foreach (BrxAlgorithm algorithm in mAlgorithms)
                {
                    if (algorithm != null)
                    {
                        // Only kNotCompatible stops the loop; any other child result,
                        // kTransactionAborted included, lets the remaining children run.
                        if (algorithm.run() == ResultStatus.kNotCompatible)
                        {
                            return ResultStatus.kNotCompatible;
                        }
                        // Adds each child's issued step count, and this also accumulates across
                        // repeated run calls.
                        mnActualStepNumber += algorithm.ActualStepNumber;
                    }
                }
                return ResultStatus.kOk;
            }
            public override ResultStatus end()
            {
                foreach (BrxAlgorithm algorithm in mAlgorithms)
                {
                    if (algorithm != null)
                    {
                        algorithm.end();
                    }
                }
                return ResultStatus.kOk;
            }

            /// <summary>
            /// Nulls are ignored. The same algorithm may be added more than once and then runs more
            /// than once.
            /// </summary>
            public void addAlgorithm(BrxAlgorithm algorithm)
            {
                if (algorithm != null)
                {
                    mAlgorithms.Add(algorithm);
                }
            }

            /// <summary>
            /// Out-of-range indexes return null instead of throwing.
            /// </summary>
            public BrxAlgorithm this[int index]
            {
                get
                {
                    if (index >= 0 && index < mAlgorithms.Count)
                    {
                        return mAlgorithms[index];
                    }
                    return null;
                }
            }

            public void clear()
            {
                mAlgorithms.Clear();
            }

            public int Size
            {
                get
                {
                    return mAlgorithms.Count;;
                }
            }
        }
}
