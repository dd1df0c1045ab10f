using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	///<summary>
	/// This class is a one-to-one or one-to-many map of element ids of two different element types. The two types can be, but aren't limited to, host and hosted elements. The element id keys are stored in a BrxElementIdArray and every key has an associated BrxElementIdArray of value element ids at the same index.
	///</summary>
	public class BrxElementIdToElementIdArrayMap : IDisposable
	{

        private void release() {}

    		///<summary>
    		/// Outputs the current content of the collection.
    		///</summary>
    		///<returns>Element ids and their associated value or values.</returns>
        public override string ToString()
        {
            string strText = null;
            var pElementIdArray = new BrxElementIdArray();
            BrxElementIdArray pElementIdArrayTemp = null;
            Autodesk.Revit.DB.ElementId pElementIdKey = null;
            strText = null;
            try
            {
                // The finally block disposes the temporary array through this alias on every path,
                // including exceptions.
                pElementIdArrayTemp = pElementIdArray;
                for (var nKeyIndex = 0; nKeyIndex < mElementIdArray.Size; nKeyIndex++)
                {
                    // The array is cleared before each key because getAt appends rather than
                    // replaces.
                    pElementIdArrayTemp.clear();
                    // The returned status is ignored; a failed lookup leaves the key from the
                    // previous iteration in pElementIdKey.
                    this.getAt(nKeyIndex, ref pElementIdKey, pElementIdArrayTemp);
                    if (pElementIdKey != null)
                    {
                        var strTextTemp = String.Format("{0}, Id key,{1}, ids pair", nKeyIndex, pElementIdKey.IntegerValue);
                        for (var k = 0; k < pElementIdArrayTemp.Size; k++)
                        {
                            var pElementIdValueTemp = pElementIdArrayTemp.getElementIdAt(k);
                            if (pElementIdValueTemp != null)
                            {
                                strTextTemp += String.Format(",{0},", pElementIdValueTemp.IntegerValue);
                            }
                        }
                        if (strTextTemp != null)
                        {
                            if (strText == null)
                            {
                                strText = strTextTemp;
                            }
                            else
                            {
                                strText += Environment.NewLine;
                                strText += strTextTemp;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (pElementIdArrayTemp != null)
                {
                    pElementIdArrayTemp.Dispose();
                    pElementIdArrayTemp = null;
                }
            }
            // The result is null, not an empty string, when the map has no printable keys.
            return strText;
        }
        
    		///<summary>
				/// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
    		///</summary>
    		///<param name="elemIdKey">Key element id.</param>
    		///<param name="elemIdValues">Pointer to the Revit array containing the values of type Autodesk.Revit.DB.ElementId.</param>
    		///<returns>An enumerated constant that identifies adding status.</returns>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementId elemIdKey, ICollection<Autodesk.Revit.DB.ElementId> elemIdValues)
        {
            Jalranix.BrxEnums.ResultStatus pResult = Jalranix.BrxEnums.ResultStatus.kOk;
            if (elemIdKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (elemIdValues == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Null values are skipped. The result is the status of the last add only, so earlier
            // failures are hidden, and an empty collection returns eOk without creating the key.
            using (var enumerator = elemIdValues.GetEnumerator())
            {
            	while (enumerator.MoveNext())
            	{
	                var elemIdValue = enumerator.Current;
	                if (elemIdValue == null)
	                {
	                    continue;
	                }
	                pResult = this.add(elemIdKey, elemIdValue);
            	}
            }
            return pResult;
        }
        
    		///<summary>
    		/// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
    		///</summary>
    		///<param name="elemIdKey">Key element id.</param>
    		///<param name="elemIdValues">Pointer to the collection containing the element ids representing the values.</param>
    		///<returns>An enumerated constant that identifies adding status.</returns>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementId elemIdKey, BrxElementIdArray elemIdValues)
        {
            Jalranix.BrxEnums.ResultStatus pResult = Jalranix.BrxEnums.ResultStatus.kOk;
            if (elemIdKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (elemIdValues == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Same rule as the collection overload: the last status wins, and no values means no
            // key is added.
            for (var k = 0; k < elemIdValues.Size; k++)
            {
                var elemIdValue = elemIdValues.getElementIdAt(k);
                if (elemIdValue == null)
                {
                    continue;
                }
                pResult = this.add(elemIdKey, elemIdValue);
            }
            return pResult;
        }

    		///<summary>
				/// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element.</param>
    		///<param name="elemValues">Pointer to the collection containing the elements representing the values.</param>
    		///<returns>An enumerated constant that identifies adding status.</returns>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.Element elemKey, BrxElementIdArray elemValues)
        {
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return this.add(elemKey.Id, elemValues);
        }
        
        /// <summary>
        /// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
        /// </summary>
        /// <param name="elemKey">Pointer to Revit key element.</param>
        /// <param name="elemValues">Pointer to the collection containing the elements representing the values.</param>
        /// <returns>An enumerated constant that identifies adding status.</returns>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.ElementArray elemValues)
        {
            Jalranix.BrxEnums.ResultStatus pResult = Jalranix.BrxEnums.ResultStatus.kOk;
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (elemValues == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Non-Element entries are skipped, and only the status of the last add is returned.
            foreach (var elem in elemValues)
            {
                var elemValue = elem as Autodesk.Revit.DB.Element;
                if (elemValue == null)
                {
                    continue;
                }
                pResult = this.add(elemKey, elemValue);
            }
            return pResult;
        }
        
    		///<summary>
    		/// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
    		///</summary>
    		///<param name="elemIdKey">Key element id.</param>
    		///<param name="elemIdValue">Value element id.</param>
    		///<returns>An enumerated constant that identifies adding status.</returns>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementId elemIdKey, Autodesk.Revit.DB.ElementId elemIdValue)
        {
            BrxElementIdArray pElementIdArrayTemp = null;
            int nKeyIndex = 0;
            if (elemIdKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (elemIdValue == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // find reports the sorted insertion index when the key is missing. Keys and value
            // arrays must share indexes, so both lists are updated at that same position.
            if (mElementIdArray.find(elemIdKey, ref nKeyIndex))
            {
                // A key with no matching value array means the two parallel lists are out of step.
                if (nKeyIndex >= mElementIdArrayArray.Count)
                {
                    return Jalranix.BrxEnums.ResultStatus.kError;
                }
                pElementIdArrayTemp = mElementIdArrayArray[nKeyIndex];
            }
            else
            {
                // The key is inserted first; if anything after this point fails, the key stays
                // without a value array.
                mElementIdArray.addAt(elemIdKey, nKeyIndex);
                pElementIdArrayTemp = new BrxElementIdArray();
                if (pElementIdArrayTemp == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                // Insert at index 0 on an empty list would also work; both paths keep the two
                // lists parallel.
                if (mElementIdArrayArray.Count == 0)
                {
                     mElementIdArrayArray.Add(pElementIdArrayTemp);
                }
                else
                {
                    mElementIdArrayArray.Insert(nKeyIndex, pElementIdArrayTemp);
                }
            }
            // Whether duplicate values are allowed within one key is decided by
            // BrxElementIdArray.add.
            return pElementIdArrayTemp.add(elemIdValue);
        }
        
    		///<summary>
    		/// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element.</param>
    		///<param name="elemValue">Pointer to Revit value element.</param>
    		///<returns>An enumerated constant that identifies adding status.</returns>
    		public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.Element elemValue)
        {
            BrxElementIdArray pElementIdArrayTemp = null;
            int nKeyIndex = 0;
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (elemValue == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Same steps as the ElementId overload, keyed by the element so find can use its Id.
            if (mElementIdArray.find(elemKey, ref nKeyIndex))
            {
                if (nKeyIndex >= mElementIdArrayArray.Count)
                {
                    return Jalranix.BrxEnums.ResultStatus.kError;
                }
                pElementIdArrayTemp = mElementIdArrayArray[nKeyIndex];
            }
            else
            {
                mElementIdArray.addAt(elemKey, nKeyIndex);
                pElementIdArrayTemp = new BrxElementIdArray();
                if (pElementIdArrayTemp == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                if (mElementIdArrayArray.Count == 0)
                {
                     mElementIdArrayArray.Add(pElementIdArrayTemp);
                }
                else
                {
                    mElementIdArrayArray.Insert(nKeyIndex, pElementIdArrayTemp);
                }
            }
            return pElementIdArrayTemp.add(elemValue);
        }
        
    		///<summary>
    		/// This method gets element ids of the key/Values pair at the specified index.
    		///</summary>
    		///<param name="index">The specified index.</param>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="arr">Pointer to time element id array.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(int index, ref Autodesk.Revit.DB.ElementId elemKey, BrxElementIdArray arr)
        {
            if (arr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (index < 0 || index >= mElementIdArray.Count || index >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            // The values are appended to arr, not copied over it, so callers must clear arr first
            // if they need only these values.
            elemKey = mElementIdArray.getElementIdAt(index);
            if (mElementIdArrayArray[index] == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return arr.add(mElementIdArrayArray[index]);
        }
        
    		///<summary>
    		/// This method gets element ids of the key/Values pair at the specified index.
    		///</summary>
    		///<param name="index">The specified index.</param>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="arr">Pointer to element array.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(int index, ref Autodesk.Revit.DB.Element elemKey, BrxElementIdArray arr)
        {
            var status = Jalranix.BrxEnums.ResultStatus.kOk;
            Autodesk.Revit.DB.ElementId pElementIdKey = null;
            status = this.getAt(index, ref pElementIdKey, arr);
            if (status == Jalranix.BrxEnums.ResultStatus.kOk && pElementIdKey != null)
            {
                elemKey = BrxElementId.getElement(pElementIdKey);
            }
            return status;
        }

    		///<summary>
    		/// This method gets element ids of the key/Values pair at the specified index.
    		///</summary>
    		///<param name="index">The specified index.</param>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="arr">Pointer to time element id collection.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(int index, ref Autodesk.Revit.DB.Element elemKey, ICollection<Autodesk.Revit.DB.ElementId> arr)
        {
            if (arr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (index < 0 || index >= mElementIdArray.Count || index >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            var id = mElementIdArray.op_Subscript(index);
            // A negative key id is returned as a null element instead of being looked up in the
            // document.
            elemKey = (id < 0) ? null : BrxElementId.getElement(id);
            if (mElementIdArrayArray[index] == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return mElementIdArrayArray[index].convertToElementIdList(arr);
        }
        
    		///<summary>
    		/// This method gets element ids of the key/Values pair at the specified index.
    		///</summary>
    		///<param name="index">The specified index.</param>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="arr">Pointer to Revit array element id.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(int index, ref Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.ElementArray arr)
        {
            if (arr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (index < 0 || index >= mElementIdArray.Count || index >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            var id = mElementIdArray.op_Subscript(index);
            elemKey = (id < 0) ? null : BrxElementId.getElement(id);
            if (mElementIdArrayArray[index] == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return mElementIdArrayArray[index].convertToElementArray(arr);
        }
        
    		///<summary>
    		/// This method gets element ids of the key/Values pair with the specified element id.
    		///</summary>
    		///<param name="elemKey">The specified element id.</param>
    		///<param name="arr">Pointer to element id array.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(Autodesk.Revit.DB.ElementId elemKey, BrxElementIdArray arr)
        {
            var nKeyIndex = 0;
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (arr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // A key that is not present is reported as eKeyNotFound and leaves arr unchanged.
            if (!mElementIdArray.find(elemKey, ref nKeyIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kNotFound;
            }
            if (nKeyIndex >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            if (mElementIdArrayArray[nKeyIndex] == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return arr.add(mElementIdArrayArray[nKeyIndex]);
        }

    		///<summary>
    		/// This method gets element ids of the key/Values pair with the specified element.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="arr">Pointer to element id array.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(Autodesk.Revit.DB.Element elemKey, BrxElementIdArray arr)
        {
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return this.getAt(elemKey.Id, arr);
        }

    		///<summary>
    		/// This method gets element ids of the key/Values pair with the specified element.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="arr">Pointer to Revit element array.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus getAt(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.ElementArray arr)
        {
            var nKeyIndex = 0;
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (arr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (!mElementIdArray.find(elemKey, ref nKeyIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kNotFound;
            }
            if (nKeyIndex >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            if (mElementIdArrayArray[nKeyIndex] == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return mElementIdArrayArray[nKeyIndex].convertToElementArray(arr);
        }
        
    		///<summary>
    		/// This method gets the element of the key/Values pair at the specified index.
    		///</summary>
    		///<param name="index">The specified index.</param>
    		///<returns>Pointer to the element.</returns>
        public Autodesk.Revit.DB.Element getElementAt(int index)
        {
            if (index < 0 || index >= mElementIdArray.Count)
            {
                return null;
            }
            var id = mElementIdArray.op_Subscript(index);
            return (id < 0) ? null : BrxElementId.getElement(id);
        }
        
    		///<summary>
				/// This method gets the element id of the key/Values pair at the specified index.
				///</summary>
				///<param name="index">The specified index.</param>
				///<returns>Pointer to the element id.</returns>
        public Autodesk.Revit.DB.ElementId getElementIdAt(int index)
        {
            if (index < 0 || index >= mElementIdArray.Count)
            {
                return null;
            }
            return mElementIdArray.getElementIdAt(index);
        }

    		///<summary>
    		/// This method removes the specified element id in the collection.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element id.</param>
    		///<param name="elemValue">Pointer to Revit value element id.</param>
    		///<param name="bRemoveElemKeyIfIdArrayIsEmpty">This parameter let decide to remove or not the key/Values pair if the values array after removing of the specified element id becomes empty.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.ElementId elemKey, Autodesk.Revit.DB.ElementId elemValue, [MarshalAs(UnmanagedType.U1)] bool bRemoveElemKeyIfIdArrayIsEmpty)
        {
            var nKeyIndex = 0;
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (!mElementIdArray.find(elemKey, ref nKeyIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kNotFound;
            }
            if (nKeyIndex >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            // elemValue is not checked for null here; handling is left to
            // BrxElementIdArray.remove.
            var status = mElementIdArrayArray[nKeyIndex].remove(elemValue);
            // The key and its value array are removed together so the parallel lists stay aligned.
            if (bRemoveElemKeyIfIdArrayIsEmpty && mElementIdArrayArray[nKeyIndex].Size == 0)
            {
                mElementIdArray.removeAt(nKeyIndex);
                mElementIdArrayArray.RemoveAt(nKeyIndex);
            }
            return status;
        }
        
    		///<summary>
    		/// This method removes the specified element id in the collection.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element.</param>
    		///<param name="elemValue">Pointer to Revit value element.</param>
    		///<param name="bRemoveElemKeyIfIdArrayIsEmpty">This parameter let decide to remove or not the key/Values pair if the values array after removing of the specified element becomes empty.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.Element elemKey, Autodesk.Revit.DB.Element elemValue, [MarshalAs(UnmanagedType.U1)] bool bRemoveElemKeyIfIdArrayIsEmpty)
        {
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (elemValue == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            return this.remove(elemKey.Id, elemValue.Id, bRemoveElemKeyIfIdArrayIsEmpty);
        }
        
    		///<summary>
    		/// This method removes key/Values pair.
    		///</summary>
    		///<param name="elemKey">Pointer to Revit key element.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.Element elemKey)
        {
            int nKeyIndex = 0;
            if (elemKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (!mElementIdArray.find(elemKey, ref nKeyIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kNotFound;
            }
            if (nKeyIndex >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            mElementIdArray.removeAt(nKeyIndex);
            mElementIdArrayArray.RemoveAt(nKeyIndex);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        
    		///<summary>
    		/// This method removes the specified element id in the collection.
    		///</summary>
    		///<param name="nKeyIndex">Index of the key/Values pair.</param>
    		///<param name="nValueIndex">Index of Revit values element id.</param>
    		///<param name="bRemoveElemKeyIfIdArrayIsEmpty">This parameter let decide to remove or not the key/Values pair if the values array after removing of the specified element becomes empty.</param>
    		///<returns>Status of the execution.</returns>
            public Jalranix.BrxEnums.ResultStatus removeAt(int nKeyIndex, int nValueIndex, [MarshalAs(UnmanagedType.U1)] bool bRemoveElemKeyIfIdArrayIsEmpty)
        {
            if (nKeyIndex < 0 || nKeyIndex >= mElementIdArrayArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            var pElementIdArrayTemp = mElementIdArrayArray[nKeyIndex];
            if (pElementIdArrayTemp == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Range is checked against Count while emptiness uses Size; both are properties of
            // BrxElementIdArray.
            if (nValueIndex < 0 || nValueIndex >= pElementIdArrayTemp.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            pElementIdArrayTemp.removeAt(nValueIndex);
            if (bRemoveElemKeyIfIdArrayIsEmpty && pElementIdArrayTemp.Size == 0)
            {
                mElementIdArray.removeAt(nKeyIndex);
                mElementIdArrayArray.RemoveAt(nKeyIndex);
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        
    		///<summary>
    		/// This method removes key/Values pair.
    		///</summary>
    		///<param name="index">Index of the key/Values pair.</param>
    		///<returns>Status of the execution.</returns>
        public Jalranix.BrxEnums.ResultStatus removeAt(int index)
        {
            // The index must be valid for both lists, or nothing is removed.
            if (index >= 0 && index < mElementIdArray.Count && index < mElementIdArrayArray.Count)
            {
                mElementIdArray.removeAt(index);
                mElementIdArrayArray.RemoveAt(index);
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }
            return Jalranix.BrxEnums.ResultStatus.kError;
        }

    		///<summary>
    		/// This method removes all elements from the collection.
    		///</summary>
        public void clear()
        {
            mElementIdArray.clear();
            mElementIdArrayArray.Clear();
        }

    		///<summary>
    		/// Gets number of the key/Values pair in the map.
    		///</summary>
        public int Count => mElementIdArray.Count;

    		///<summary>
    		/// Gets array of the element ids of the key/Values pair.
    		///</summary>
    		public BrxElementIdArray ElementIdArray => mElementIdArray;

        /// <summary>
        /// Corrupted-state exceptions raised during cleanup can be caught by this method.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        	if (disposing)
        	{
        		try
        		{
        			this.release();
        		}
        		finally
        		{
                		// The key array is disposed even if release throws; the value arrays in
                		// the list are not disposed here.
                		mElementIdArray.Dispose();
        		}
        	}
        }
        
    		///<summary>
    		/// Provides explicit dispose method. 
    		///</summary>
        public void Dispose()
        {
        	this.Dispose(true);
        	GC.SuppressFinalize(this);
        }

        // Element id array to store the element id keys. Every element id key corresponds to the array of value element ids at the same index in mElementIdArrayArray
	readonly BrxElementIdArray mElementIdArray = new BrxElementIdArray();

	// Array of the element id arrays. Every element id array corresponds to the element id key from the mElementIdArray
	readonly List<BrxElementIdArray> mElementIdArrayArray = new List<BrxElementIdArray>();
    }
}
