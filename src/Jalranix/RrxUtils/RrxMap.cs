using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

namespace Jalranix.RrxUtils {
    /// <summary>
    /// RrxMap class representing the <see href="topic://_rm_ref/class_rrx_map.md">
    /// RrxMap</see> class.
    /// </summary>
    public class RrxMap : Jalranix.RrxUtils.RrxArray
    {
        /// <summary>
        /// Dispose - must be overridden.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The early return inside the try means base Dispose(false) is reached only on the
            // finalizer path; the finally block still runs base Dispose(true) when disposing.
            if (disposing) {
                try {
                    disposeManaged();
                    return;
                }
                finally {
                    base.Dispose(true);
                }
            }
            // Release unmanaged resources
            base.Dispose(false);
        }
        /// <summary>
        /// Values parallel to the base keys: the value at index i belongs to key i. Every add and
        /// remove must change both lists at the same position, or lookups return the wrong value.
        /// </summary>
        private readonly List<object> mValues = new List<object>();
    
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bSorted">Boolean value indicating whether the array should be sorted. If true, items are sorted in ascending order.</param>
        /// <param name="bUniqueNames">Boolean variable indicating whether to keep unique keys in the array. If true, each item has a unique key.</param>
        /// <param name="context">whether the context (optional argument)</param>
        public RrxMap([MarshalAs(UnmanagedType.U1)] bool bSorted, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames, int 
        context) : 
                base(bSorted, bUniqueNames, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bUniqueNames">Boolean variable indicating whether to keep unique keys in the array. If true, each item has a unique key.</param>
        public RrxMap([MarshalAs(UnmanagedType.U1)] bool bUniqueNames) : 
                this(true, bUniqueNames, -1)
        {
        }

        public RrxMap()
        {
        }

        private void disposeManaged()
        {
        }

        /// <summary>
        /// Adds a new item to the array.
        /// </summary>
        /// <param name="key">a key to add.</param>
        /// <param name="value">an object to add.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus @add(System.IComparable key, object value)
        {
            Jalranix.RrxEnums.ResultStatus ResultStatus;
            int nInsertAt = 0;
            // The base array reports where the key was placed, and the value is inserted at the
            // same spot to keep both lists aligned. If the base add fails, for example on a
            // duplicate key, no value is stored.
            ResultStatus = base.add(key, ref nInsertAt);
            if ((ResultStatus == Jalranix.RrxEnums.ResultStatus.kOk)) 
            {
                this.mValues.Insert(nInsertAt, value);
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Adds a new item to the array at the specified index.
        /// </summary>
        /// <param name="index">an index at which the item is added.</param>
        /// <param name="key">a key to add.</param>
        /// <param name="value">a value to add.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus addAt(int index, System.IComparable key, object value)
        {
            if ((key == null)) 
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // Inserts directly into both lists without any sorting or uniqueness check, so in a
            // sorted or unique map the caller must choose a position that keeps those rules. An
            // out-of-range index returns kNullReference.
            if (((index >= 0) 
                        && (index <= this.mValues.Count))) 
            {
                this.mKeys.Insert(index, key);
                this.mValues.Insert(index, value);
                System.GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }

            System.GC.KeepAlive(this);
            return Jalranix.RrxEnums.ResultStatus.kNullReference;
        }

        /// <summary>
        /// Adds a new item to the array or sets a value if an item with the key exists.
        /// </summary>
        /// <param name="key">a key to add.</param>
        /// <param name="value">a value to add.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus setValue(System.IComparable key, object value)
        {
            Jalranix.RrxEnums.ResultStatus ResultStatus;
            int nIndex = 0;
            // A kFound status means the key already exists at nIndex, so only its value is
            // replaced and the key count stays the same.
            ResultStatus = base.add(key, ref nIndex);
            if ((ResultStatus == Jalranix.RrxEnums.ResultStatus.kOk)) 
            {
                this.mValues.Insert(nIndex, value);
            }
            else 
            {
                if ((ResultStatus == Jalranix.RrxEnums.ResultStatus.kFound)) 
                {
                    this.mValues[nIndex] = value;
                }
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Sets the value for an item with the specified index.
        /// </summary>
        /// <param name="index">an index at which the item should be.</param>
        /// <param name="value">a value to set.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus setValueAt(int index, object value)
        {
            // An index is taken as valid when the base has a non-null key there.
            if ((base.getAt(index) != null)) 
            {
                this.mValues[index] = value;
                System.GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }

            return Jalranix.RrxEnums.ResultStatus.kFail;
        }

        /// <summary>
        /// Gets a key and a value for an item with the specified index.
        /// </summary>
        /// <param name="index">an index at which the item should be.</param>
        /// <param name="key">a reference to a key to receive.</param>
        /// <param name="value">a reference to a value to receive.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public Jalranix.RrxEnums.ResultStatus getAt(int index, ref System.IComparable key, ref object value)
        {
            key = base.getAt(index);
            if ((key == null)) 
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // Returns the key through the ref parameter even if the value index is out of range.
            if (((index >= 0) 
                        && (index < this.mValues.Count))) 
            {
                value = this.mValues[index];
                System.GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }

            System.GC.KeepAlive(this);
            return Jalranix.RrxEnums.ResultStatus.kNullReference;
        }

        /// <summary>
        /// Gets a value that corresponds to the specified key.
        /// </summary>
        /// <param name="key">a key; cannot be null.</param>
        /// <returns>an object that is a value for an specified key; null if the key is not found.</returns>
        public object getValue(object key)
        {
            int nIndex = 0;
            if ((this.find(key, ref nIndex) == false)) 
            {
                return null;
            }

            // This guard returns null rather than throwing if the two lists ever differ in length.
            if (((nIndex >= 0) 
                        && (nIndex < this.mValues.Count))) 
            {
                object value = this.mValues[nIndex];
                System.GC.KeepAlive(this);
                return value;
            }

            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Searches for a key. If the key is found, returns true, otherwise returns false.
        /// </summary>
        /// <param name="key">a key to search for; cannot be null.</param>
        /// <param name="index">a reference to an index to receive an index at which the key is found if a key matches; otherwise a value at which the function
        /// stopped the search.</param>
        /// <returns>boolean value; if key is found returns true, otherwise false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key, ref int index)
        {
            return base.find(key, ref index);
        }

        /// <summary>
        /// Searches for a key. If the key is found, returns true, otherwise returns false.
        /// </summary>
        /// <param name="key">a key to search for; cannot be null.</param>
        /// <returns>boolean value; if key is found returns true, otherwise false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key)
        {
            int nDummyIndex = 0;
            return base.find(key, ref nDummyIndex);
        }

        /// <summary>
        /// Removes an item with a key 'key'.
        /// </summary>
        /// <param name="key">a key to remove (should not be null).</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public override Jalranix.RrxEnums.ResultStatus @remove(object key)
        {
            Jalranix.RrxEnums.ResultStatus ResultStatus;
            int nPos = 0;
            // The base reports the position of the removed key, so the value at the same position
            // is removed to keep the lists aligned.
            ResultStatus = this.remove(key, ref nPos);
            if ((ResultStatus == Jalranix.RrxEnums.ResultStatus.kOk)) 
            {
                this.mValues.RemoveAt(nPos);
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Removes an item at the index.
        /// </summary>
        /// <param name="index">an index of the item to remove.</param>
        /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
        public override Jalranix.RrxEnums.ResultStatus removeAt(int index)
        {
            Jalranix.RrxEnums.ResultStatus ResultStatus = base.removeAt(index);
            if ((ResultStatus == Jalranix.RrxEnums.ResultStatus.kOk)) 
            {
                this.mValues.RemoveAt(index);
            }

            System.GC.KeepAlive(this);
            return ResultStatus;
        }

        /// <summary>
        /// Removes all items from the array.
        /// </summary>
        public override void removeAll()
        {
            base.removeAll();
            this.mValues.Clear();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///Removes all items from the array and deletes the internal structure.
        /// </summary>
        public override void deleteAll()
        {
            base.deleteAll();
            this.mValues.Clear();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///Stores the RrxMap to the 'arr'.
        /// </summary>
        /// <param name="arr">an RrxMap to store to</param>
        [global::System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(RrxMap arr)
        {
            // A null source leaves this map unchanged. Otherwise the map is cleared and refilled,
            // with entries that have null keys skipped. Each entry is added through add, so its
            // value is stored at the same position as its key, or not at all if the key is rejected.
            if ((arr != null)) 
            {
                int nIndex, nSize;
                System.IComparable key = null;
                object value = null;
                nSize = arr.size();
                // The size is read before clearing, so assigning a map to itself would copy
                // nothing.
                this.removeAll();
                for (nIndex = 0; (nIndex < nSize); nIndex = (nIndex + 1)) 
                {
                    arr.getAt(nIndex, ref key, ref value);
                    if ((key != null)) 
                    {
                        this.add(key, value);
                    }
                }

                System.GC.KeepAlive(this);
            }
        }

        public List<object> Values
        {
            get
            {
                return this.mValues;
            }
        }
    }
}
