/*
 * Composite algorithm that runs a list of child algorithms as one. init, run and end each walk the
 * children in list order and skip null entries. init adds the child step totals to this object's
 * total, and run adds the whole steps the children showed. A child's kNotExecutable stops run at
 * once and leaves the later children unrun. Disposing passes the child list to RrxUtil.clearObject
 * before base disposal.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.RrxDataManagers
{
    public class RrxAlgorithmArray : RrxAlgorithm
    {
        /// <summary>
        /// Child algorithms in the order they are run; addAlgorithm never stores null.
        /// </summary>
        protected readonly List<RrxAlgorithm> mAlgorithms;

        public int Size
        {
            get
            {
                return this.mAlgorithms.Count;
            }
        }

        public RrxAlgorithm this[int index]
        {
            get
            {
                return this.mAlgorithms[index];
            }
        }

        public RrxAlgorithmArray()
        {
            this.mAlgorithms = new List<RrxAlgorithm>();
        }

        private void releaseAlgorithms()
        {
            // The list is passed as an object variable because clearObject takes a ref object.
            object objs = this.mAlgorithms;
            RrxUtil.clearObject(ref objs);
        }

        public override ResultStatus init()
        {
            RrxAlgorithm item;
            foreach (RrxAlgorithm mAlgorithm in this.mAlgorithms)
            {
                item = mAlgorithm;
                if (item == null)
                {
                    continue;
                }
                item.init();
                // Adds to the current total, which starts at 0, so StepNumber becomes the sum over
                // all children.
                this.mStepNumber = item.StepNumber + this.mStepNumber;
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus run()
        {
            RrxAlgorithm item;
            foreach (RrxAlgorithm mAlgorithm in this.mAlgorithms)
            {
                item = mAlgorithm;
                if (item == null)
                {
                    continue;
                }
                // Return values other than kNotExecutable are ignored, and the loop continues.
                if (item.run() == ResultStatus.kNotExecutable)
                {
                    return ResultStatus.kNotExecutable;
                }
                // The shown-step count sums each child's ActualStepNumber after that child has
                // run.
                this.mnActualStepNumber = item.ActualStepNumber + this.mnActualStepNumber;
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            RrxAlgorithm item;
            foreach (RrxAlgorithm mAlgorithm in this.mAlgorithms)
            {
                item = mAlgorithm;
                if (item == null)
                {
                    continue;
                }
                // The result of each child's end is ignored; the composite always reports kOk.
                item.end();
            }
            return ResultStatus.kOk;
        }

        public void addAlgorithm(RrxAlgorithm algorithm)
        {
            if (algorithm != null)
            {
                this.mAlgorithms.Add(algorithm);
            }
        }

        [SpecialName]
        public RrxAlgorithm op_Subscript(int index)
        {
            // Unlike the indexer, which throws on an out-of-range index, this returns null.
            if (index >= 0 && index < this.mAlgorithms.Count)
            {
                return this.mAlgorithms[index];
            }
            return null;
        }

        public void clear()
        {
            this.mAlgorithms.Clear();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure base disposal still runs if releasing the children
                // throws.
                try
                {
                    this.releaseAlgorithms();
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
    }
}
