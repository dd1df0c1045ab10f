/*
 * Keeps one key set in several sorted arrays at once, each reached by an integer context. The
 * instance itself serves the first context, and a list of child RrxArray objects serves the
 * others. add and remove apply the key to the instance first and then to every non-null child. get
 * and getAt pick the array by context through the protected indexer and delegate to it. The
 * constructors create the children, so the set of contexts is fixed once construction ends.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Jalranix.RrxUtils
{
    public class RrxArrayContext : RrxArray
    {
        // --------------------------------------------------------------------
        public RrxArrayContext([MarshalAs(UnmanagedType.I1)] bool bUniqueNames1, int context1, [MarshalAs(UnmanagedType.I1)] bool bUniqueNames2, int context2,
            [MarshalAs(UnmanagedType.I1)] bool bUniqueNames3, int context3)
        {
            // The list must exist before addArray runs inside the try block below.
            mArrays = new List<RrxArray>();

            bool bSuccess = false;
            try
            {
                // These base fields describe the array reached through context1: keys are not
                // doubles, they are kept sorted, and bUniqueNames1 alone decides uniqueness for
                // it, while the other flags go to the children.
                mbUniqueNames = bUniqueNames1;
                mbKeyIsDouble = false;
                mbIsSorted = true;

                mnContext = context1;
                addArray(bUniqueNames2, context2);
                addArray(bUniqueNames3, context3);

                bSuccess = true;
            }
            finally
            {
                // If any step above throws, bSuccess stays false and the partly built instance is
                // disposed before the exception leaves the constructor.
                if (bSuccess == false) Dispose(true);
            }
        }
        public RrxArrayContext([MarshalAs(UnmanagedType.I1)] bool bUniqueNames1, int context1, [MarshalAs(UnmanagedType.I1)] bool bUniqueNames2, int context2)
        {
            mArrays = new List<RrxArray>();

            bool bSuccess = false;
            try
            {
                mbUniqueNames = bUniqueNames1;
                mbKeyIsDouble = false;
                mbIsSorted = true;

                mnContext = context1;
                addArray(bUniqueNames2, context2);

                bSuccess = true;
            }
            finally
            {
                if (bSuccess == false) Dispose(true);
            }
        }

        private void dt()
        {
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I4)]
        public override ResultStatus add(System.IComparable key)
        {
            int iIndex = 0;

            // The base array receives the key first, and the same iIndex variable, passed by
            // reference, then goes through each child add in turn. The method returns kOk whatever
            // the individual adds report.
            base.add(key, ref iIndex);

            foreach (RrxArray array in mArrays)
            {
                if (array != null)
                {
                    array.add(key, ref iIndex);
                }
            }
            // GC.KeepAlive keeps this instance reachable until all the calls above have finished.
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        // --------------------------------------------------------------------
        public IComparable get(object obj, int context)
        {
            // A null key, or a context that no array answers to, yields null rather than an
            // exception; get(key, 99) returns null when neither the instance nor any child has
            // context 99.
            if (obj == null) return null;
            RrxArray pArray = this[context];
            if (pArray == null) return null;
            IComparable result = pArray.get(obj);
            GC.KeepAlive(this);

            return result;
        }

        // --------------------------------------------------------------------
        public IComparable getAt(int index, int context)
        {
            RrxArray pArray = this[context];
            if (pArray == null) return null;

            IComparable result = pArray.getAt(index);
            GC.KeepAlive(this);

            return result;
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I4)]
        public override ResultStatus remove(object key)
        {
            int iIndex = 0;

            // This overload removes the key from the instance itself, and the children then follow
            // with the same iIndex variable.
            remove(key, ref iIndex);

            foreach (RrxArray array in mArrays)
            {
                if (array != null)
                {
                    array.remove(key, ref iIndex);
                }
            }
            GC.KeepAlive(this);

            return ResultStatus.kOk;
        }

        // --------------------------------------------------------------------
        public override void removeAll()
        {
            base.removeAll();

            foreach (RrxArray array in mArrays)
            {
                if (array != null)
                {
                    array.removeAll();
                }
            }
            GC.KeepAlive(this);
        }

        // --------------------------------------------------------------------
        public override void deleteAll()
        {
            base.deleteAll();

            foreach (RrxArray array in mArrays)
            {
                if (array != null)
                {
                    array.removeAll();
                }
            }
            GC.KeepAlive(this);
        }

        // --------------------------------------------------------------------
        [IndexerName("ArrayByContext")]
        protected RrxArray this[int context]
        {
            get
            {
                // The instance's own context is checked before the children, so a child sharing
                // that context is never returned; among the children, the first match in
                // construction order wins.
                if (mnContext == context) return this;

                foreach (RrxArray array in mArrays)
                {
                    if (array != null)
                    {
                        if (array.Context == context)
                        {
                            GC.KeepAlive(this);
                            return array;
                        }
                    }
                }
                return null;
            }
        }

        private void addArray([MarshalAs(UnmanagedType.I1)] bool bUniqueNames, int context)
        {
            // Each child gets its own context and uniqueness flag, and is later found through the
            // indexer by that context.
            RrxArray newArray = new RrxArray(true, bUniqueNames, context);
            if (newArray != null)
            {
                mArrays.Add(newArray);
                GC.KeepAlive(this);
            }
        }

        // --------------------------------------------------------------------
        protected override void Dispose([MarshalAs(UnmanagedType.I1)] bool bDisposing)
        {
            // Both branches forward the flag to the base class's Dispose.
            if (bDisposing)
            {
                try
                {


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

        // --------------------------------------------------------------------
        private readonly List<RrxArray> mArrays;
    }
}
