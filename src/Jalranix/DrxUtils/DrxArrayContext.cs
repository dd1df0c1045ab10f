/*
 * Holds the same items in several DrxArray instances, one per context. The base array serves the
 * first context, and a list holds one more array for each further context. add, remove, removeAll
 * and deleteAll act on the base array first and then on each secondary array in turn. Lookups by
 * context pick the matching array through the protected indexer. The secondary arrays are created
 * only in the constructors, in the order their contexts are given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// A sorted array that indexes the same items under up to three contexts. This instance
    /// serves the first context, and each further context has its own DrxArray in mArrays.
    /// </summary>
    public class DrxArrayContext : DrxArray
    {
        /// <summary>
        /// Holds one or two arrays, depending on which constructor was used.
        /// </summary>
        private readonly List<DrxArray> mArrays = new List<DrxArray>();

        public DrxArrayContext([MarshalAs(UnmanagedType.U1)] bool bUniqueNames1, int context1, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames2, int context2,
            [MarshalAs(UnmanagedType.U1)] bool bUniqueNames3, int context3)
            : base(true, bUniqueNames1, context1)
        {
            addArray(bUniqueNames2, context2);
            addArray(bUniqueNames3, context3);
        }

        public DrxArrayContext([MarshalAs(UnmanagedType.U1)] bool bUniqueNames1, int context1, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames2, int context2)
            : base(true, bUniqueNames1, context1)
        {
            addArray(bUniqueNames2, context2);
        }

        /// <summary>
        /// The key goes into this array and into each secondary array, each at its own position.
        /// </summary>
        public override ResultStatus add(IComparable key)
        {
            // The same iIndex variable is passed by reference to every add call, so whatever one
            // call leaves in it is what the next call receives.
            int iIndex = 0;
            base.add(key, ref iIndex);
            foreach (DrxArray array in mArrays)
            {
                array.add(key, ref iIndex);
            }
            // kOk is returned whatever the individual add calls did.
            return ResultStatus.kOk;
        }

        public IComparable get(object obj, int context)
        {
            // A null object or an unknown context yields null without any lookup.
            if (obj == null) return null;
            DrxArray pArray = this[context];
            if (pArray == null) return null;
            return pArray.get(obj);
        }

        public IComparable getAt(int index, int context)
        {
            DrxArray pArray = this[context];
            if (pArray == null) return null;
            return pArray.getAt(index);
        }

        public override ResultStatus remove(object key)
        {
            int iIndex = 0;
            // No overload with a ref index is declared here, so this calls the inherited one on
            // the base array.
            remove(key, ref iIndex);
            foreach (DrxArray array in mArrays)
            {
                array.remove(key, ref iIndex);
            }
            return ResultStatus.kOk;
        }

        public override void removeAll()
        {
            base.removeAll();
            foreach (DrxArray array in mArrays)
            {
                array.removeAll();
            }
        }

        /// <summary>
        /// The secondary arrays are only emptied with removeAll, because add puts each key into
        /// every array and so they hold the same items as the base array.
        /// </summary>
        public override void deleteAll()
        {
            base.deleteAll();
            foreach (DrxArray array in mArrays)
            {
                array.removeAll();
            }
        }

        protected DrxArray this[int context]
        {
            get
            {
                // The base context is checked first, so a secondary array whose context repeats
                // the first one is never returned. An unknown context gives null.
                if (mnContext == context) return this;
                foreach (DrxArray array in mArrays)
                {
                    if (array.Context == context)
                        return array;
                }
                return null;
            }
        }

        private void addArray([MarshalAs(UnmanagedType.U1)] bool bUniqueNames, int context)
        {
            mArrays.Add(new DrxArray(true, bUniqueNames, context));
        }
    }
}
