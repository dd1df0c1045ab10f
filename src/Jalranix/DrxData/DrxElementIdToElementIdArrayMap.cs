/*
 * Maps a key element id to a list of value ids using two parallel lists. The key at position i in
 * mElementIdArray owns the value array at position i in mElementIdArrayArray. Every add and remove
 * changes both lists at the same index so they stay aligned. find supplies either the match or,
 * for a missing key, the index where add inserts it. Keys are read back as Elements resolved in
 * the current document, and values either as ids or, through convertToElementArray, as Elements.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxData
{
    public class DrxElementIdToElementIdArrayMap : IDisposable
    {
        /// <summary>
        /// Keys; their order defines the index of each value list.
        /// </summary>
        private readonly DrxElementIdArray mElementIdArray = new DrxElementIdArray();
        /// <summary>
        /// Value lists, one per key at the same index.
        /// </summary>
        private readonly List<DrxElementIdArray> mElementIdArrayArray = new List<DrxElementIdArray>();

        private void disposeManaged()
        {
        }

        public ResultStatus add(Autodesk.Revit.DB.Element elemKey, DrxElementIdArray elemValues)
        {
            if (elemKey == null)
                return ResultStatus.kNullReference;
            if (elemValues == null)
                return ResultStatus.kNullReference;

            ResultStatus rtStatus = ResultStatus.kOk;
            // Each non-null value goes through the single-element add. Only the last add's status
            // is returned, and an empty input gives kOk.
            foreach (Autodesk.Revit.DB.Element currentElement in elemValues)
            {
                if (currentElement == null)
                    continue;
                rtStatus = add(elemKey, currentElement);
            }
            return rtStatus;
        }
        public ResultStatus add(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.ElementArray elemValues)
        {
            if (elemKey == null)
                return ResultStatus.kNullReference;
            if (elemValues == null)
                return ResultStatus.kNullReference;

            ResultStatus rtStatus = ResultStatus.kOk;
            // Same per-element loop as the DrxElementIdArray overload, over a Revit ElementArray.
            foreach (Autodesk.Revit.DB.Element currentElement in elemValues)
            {
                if (currentElement == null)
                    continue;
                rtStatus = add(elemKey, currentElement);
            }
            return rtStatus;
        }

        /// <summary>
        /// Adds an element
        /// </summary>
        /// <param name="elemKey"> The data key element</param>
        /// <param name="elemValue">The value element</param>
        /// <returns>
        /// Success or reason of fail
        /// </returns>
        public ResultStatus add(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.Element elemValue)
        {
            if (elemKey == null)
                return ResultStatus.kNullReference;
            if (elemValue == null)
                return ResultStatus.kNullReference;

            int i = 0;
            DrxElementIdArray elemIdArray;
            // When found, i is the key's position; otherwise it is where the key is inserted, and
            // the new value list goes in at the same position.
            if (this.mElementIdArray.find(elemKey, ref i))
            {
                // Guards against the two lists being out of step before indexing the value lists.
                if (i >= this.mElementIdArrayArray.Count)
                    return ResultStatus.kOutOfRange;

                elemIdArray = this.mElementIdArrayArray[i];
            }
            else
            {
                this.mElementIdArray.addAt(elemKey, i);
                elemIdArray = new DrxElementIdArray();
                if (elemIdArray == null)
                    return ResultStatus.kNullReference;

                if (this.mElementIdArrayArray.Count == 0)
                {
                    this.mElementIdArrayArray.Add(elemIdArray);
                }
                else
                {
                    this.mElementIdArrayArray.Insert(i, elemIdArray);
                }
            }
            // The value is appended to the key's list, whether that list already existed or was
            // just created.
            return elemIdArray.add(elemValue);
        }

        /// <summary>
        /// Reads the key at a position and appends, not replaces, its values to arr. A stored key
        /// id below zero comes back as a null element. An out-of-range index gives kOutOfRange with
        /// elemKey untouched.
        /// </summary>
        public ResultStatus getAt(int index, ref Autodesk.Revit.DB.Element elemKey, DrxElementIdArray arr)
        {
            if (arr == null)
                return ResultStatus.kNullReference;

            if(index >= 0 && index < this.mElementIdArray.Count && index < mElementIdArrayArray.Count)
            {
                int iFamElementId = this.mElementIdArray.op_Subscript(index);
                Autodesk.Revit.DB.Element elem;
                if (iFamElementId < 0)
                {
                    elem = null;
                }
                else
                {
                    elem = DrxElementId.getElement(iFamElementId); 
                }
                elemKey = elem;

                if(mElementIdArrayArray[index] == null)
                    return ResultStatus.kNullReference;
                
                return arr.add(mElementIdArrayArray[index]);
            }

            return ResultStatus.kOutOfRange;
        }
        /// <summary>
        /// Same as the previous overload, but the values are resolved into Elements through
        /// convertToElementArray.
        /// </summary>
        public ResultStatus getAt(int index, ref Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.ElementArray arr)
        {
            if(arr == null)
                return ResultStatus.kNullReference;

            if (index >= 0 && index < this.mElementIdArray.Count && index < mElementIdArrayArray.Count)
            {
                int iFamElementId = this.mElementIdArray.op_Subscript(index);
                Autodesk.Revit.DB.Element elem;
                if (iFamElementId < 0)
                {
                    elem = null;
                }
                else
                {
                    elem = DrxElementId.getElement(iFamElementId);
                }
                elemKey = elem;

                if (mElementIdArrayArray[index] == null)
                    return ResultStatus.kNullReference;

                return mElementIdArrayArray[index].convertToElementArray(arr);
            }

            return ResultStatus.kOutOfRange;
        }

        /// <summary>
        /// Looks up by key id and returns kNotFound for an unknown key; otherwise the values are
        /// appended to arr.
        /// </summary>
        public ResultStatus getAt(Autodesk.Revit.DB.ElementId elemKey, DrxElementIdArray arr)
        {
            int i = 0;
            if(elemKey == null)
                return ResultStatus.kNullReference;
            if(arr == null)
                return ResultStatus.kNullReference;

            if(this.mElementIdArray.find(elemKey, ref i) == false)
                return ResultStatus.kNotFound;

            if (i >= this.mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            if(mElementIdArrayArray[i] == null)
                return ResultStatus.kNullReference;

            return arr.add(mElementIdArrayArray[i]);
        }
        public ResultStatus getAt(Autodesk.Revit.DB.Element elemKey, DrxElementIdArray arr)
        {
            if(elemKey == null)
                return ResultStatus.kNullReference;

            return getAt(elemKey.Id, arr);
        }
        public ResultStatus getAt(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.ElementArray arr)
        {
            int i = 0;
            if(elemKey == null)
                return ResultStatus.kNullReference;
            if(arr == null)
                return ResultStatus.kNullReference;

            if(this.mElementIdArray.find(elemKey, ref i) == false)
                return ResultStatus.kNotFound;

            if (i >= this.mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            if(mElementIdArrayArray[i] == null)
                return ResultStatus.kNullReference;

            return mElementIdArrayArray[i].convertToElementArray(arr);
        }

        /// <summary>
        /// Returns the key at a position as an Element, or null when the index is out of range, the
        /// id is negative or it does not resolve.
        /// </summary>
        public Autodesk.Revit.DB.Element getElementAt(int index)
        {
            if(index >= 0 && index < this.mElementIdArray.Count)
            {
                int iFamElementId = this.mElementIdArray.op_Subscript(index);
                Autodesk.Revit.DB.Element elem;
                if (iFamElementId < 0)
                {
                    elem = null;
                }
                else
                {
                    elem = DrxElementId.getElement(iFamElementId);
                }
                return elem;
            }
            return null;            
        }
        /// <summary>
        /// Same bounds check, but returns the stored id without resolving it.
        /// </summary>
        public Autodesk.Revit.DB.ElementId getElementIdAt(int index)
        {
            if (index >= 0 && index < this.mElementIdArray.Count)
            {
                return this.mElementIdArray.getElementIdAt(index);
            }
            return null;
        }

        /// <summary>
        /// Removes value element from the keyElement
        /// Invalidates idx
        /// </summary>
        public ResultStatus remove(Autodesk.Revit.DB.ElementId elemKey, Autodesk.Revit.DB.ElementId elemValue, bool bRemoveElemKeyIfIdArrayIsEmpty)
        {
            // The status of removing the value is returned even when the key is then dropped. With
            // the flag set, a list left empty removes its key and its list together at index i, so
            // the two lists stay aligned.
            int i = 0;
            if (elemKey == null)
                return ResultStatus.kNullReference;

            if (!this.mElementIdArray.find(elemKey, ref i))
                return ResultStatus.kNotFound;
            
            if (i >= this.mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            ResultStatus stat = this.mElementIdArrayArray[i].remove(elemValue);
            if (bRemoveElemKeyIfIdArrayIsEmpty && this.mElementIdArrayArray[i].Size == 0)
            {
                this.mElementIdArray.removeAt(i);
                this.mElementIdArrayArray.RemoveAt(i);
            }
            return stat;
        }
        public ResultStatus remove(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.Element elemValue, bool bRemoveElemKeyIfIdArrayIsEmpty)
        {
            if (elemKey == null)
                return ResultStatus.kNullReference;
            if (elemValue == null)
                return ResultStatus.kNullReference;

            return remove(elemKey.Id, elemValue.Id, bRemoveElemKeyIfIdArrayIsEmpty);
        }

        /// <summary>
        /// Drops the key and its whole value list at once, with no flag needed.
        /// </summary>
        public ResultStatus remove(Autodesk.Revit.DB.Element elemKey)
        {
            int i = 0;
            if (elemKey == null)
                return ResultStatus.kNullReference;

            if (!this.mElementIdArray.find(elemKey, ref i))
                return ResultStatus.kNotFound;

            if (i >= this.mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            this.mElementIdArray.removeAt(i);
            this.mElementIdArrayArray.RemoveAt(i);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Both lists are cleared together to keep them aligned.
        /// </summary>
        public void clear()
        {
            this.mElementIdArray.clear();
            this.mElementIdArrayArray.Clear();
        }

        #region Properties

        /// <summary>
        /// Number of keys, not of values.
        /// </summary>
        public int Count { get { return this.mElementIdArray.Count; } }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// The finally makes the key array's Dispose run even if disposeManaged throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.disposeManaged();
                }
                finally
                {
                    this.mElementIdArray.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
