using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	///<summary>
	/// This class is a map of element ids of some element type and objects associated with them. The element id keys are stored in a BrxElementIdArray and every key has its associated object at the same index in an object list.
	///</summary>
	public class BrxElementIdToObjectMap : IDisposable
	{

        private void release() {}

    		///<summary>
    		/// Outputs the current content of the collection.
    		///</summary>
    		///<returns>Element ids and their associated value.</returns>
        public override string ToString()
        {
            string strText = null;
            Autodesk.Revit.DB.ElementId pElementIdKey = null;
            object pValue = null;
            for (var nKeyIndex = 0; nKeyIndex < mElementIdArray.Size; nKeyIndex++)
            {                
                // The status is ignored, so a null value still reuses the key from the previous
                // entry.
                this.getAt(nKeyIndex, ref pElementIdKey, ref pValue);
                if (pElementIdKey != null)
                {
                    // Only values that are ElementIds are printed; other objects are skipped.
                    var elemIdValue = pValue as Autodesk.Revit.DB.ElementId;
                    if (elemIdValue != null)
                    {
                        var strTextTemp = String.Format("{0}, Id key,{1}, id pair,{2}", nKeyIndex, pElementIdKey.IntegerValue, elemIdValue.IntegerValue);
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
            return strText;
        }
        
    		///<summary>
    		/// This method creates and addes new pair (key,value) to the collection. It check the presence of the element id key previously added in the collection so each element in the collection has the unique element id.
    		///</summary>
    		///<param name="elemIdKey">Key element id.</param>
    		///<param name="objValue">The value object.</param>
    		///<returns>An enumerated constant that identifies adding status.</returns>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.ElementId elemIdKey, object objValue)
        {
            int nKeyIndex = 0;
            if (elemIdKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (objValue == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Unlike the id-array map, a key may hold only one object, and adding an existing key
            // fails with eDuplicateKey without changing its value.
            if (mElementIdArray.find(elemIdKey, ref nKeyIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            // Keys stay sorted, and the object is inserted at the same index to keep both lists
            // parallel.
            var status = mElementIdArray.addAt(elemIdKey, nKeyIndex);
            if (mObjectArray.Count == 0)
            {
                mObjectArray.Add(objValue);
            }
            else
            {
                mObjectArray.Insert(nKeyIndex, objValue);
            }
            return status;
        }
        
    		///<summary>
    		/// This method gets element id and its associated value of the key/value pair at the specified index.
    		///</summary>
    		///<param name="index">The specified index.</param>
    		///<param name="elemIdKey">Pointer to the Revit key element id.</param>
    		///<param name="objValue">The value object.</param>
    		///<returns>Status of the execution.</returns>
    		public Jalranix.BrxEnums.ResultStatus getAt(int index, ref Autodesk.Revit.DB.ElementId elemIdKey, ref object objValue)
        {
            if (index < 0 || index >= mElementIdArray.Count || index >= mObjectArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            elemIdKey = mElementIdArray.getElementIdAt(index);
            object pObject = mObjectArray[index];
            objValue = pObject;
            // A null stored object, which setAt allows, is reported as eInvalidInput, but the key
            // is still returned.
            return pObject != null ? Jalranix.BrxEnums.ResultStatus.kOk : Jalranix.BrxEnums.ResultStatus.kInvalidInput;
        }
        
    		///<summary>
    		/// This method gets value for the key/Values pair with the specified element id.
    		///</summary>
    		///<param name="elemIdKey">The specified element id.</param>
    		///<returns>Value pointer.</returns>
        public object getAt(Autodesk.Revit.DB.ElementId elemIdKey)
        {
            var nKeyIndex = 0;
            if (elemIdKey == null)
            {
                return null;
            }
            if (!mElementIdArray.find(elemIdKey, ref nKeyIndex))
            {
                return null;
            }
            if (nKeyIndex >= mObjectArray.Count)
            {
                return null;
            }
            // A null result can mean a missing key or a stored null.
            return mObjectArray[nKeyIndex];
        }

    		///<summary>
    		/// This method sets the value associated with element id at the specified index.
    		///</summary>
    		public void setAt(int index, object objValue)
        {
            // An out-of-range index is ignored without error, so setAt cannot add new entries.
            if (index < 0 || index >= mObjectArray.Count)
            {
                return;
            }
            mObjectArray[index] = objValue;
        }
        
    		///<summary>
    		/// This method removes the specified element and its associated value.
    		///</summary>
    		public Jalranix.BrxEnums.ResultStatus remove(Autodesk.Revit.DB.ElementId elemIdKey)
        {
            int nKeyIndex = 0;
            if (elemIdKey == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (!mElementIdArray.find(elemIdKey, ref nKeyIndex))
            {
                return Jalranix.BrxEnums.ResultStatus.kNotFound;
            }
            if (nKeyIndex >= mObjectArray.Count)
            {
                return Jalranix.BrxEnums.ResultStatus.kError;
            }
            // The key and its object are removed together to keep the indexes aligned.
            mElementIdArray.removeAt(nKeyIndex);
            mObjectArray.RemoveAt(nKeyIndex);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

    		///<summary>
    		/// This method removes all elements from the collection.
    		///</summary>
        public void clear()
        {
            mElementIdArray.clear();
            mObjectArray.Clear();
        }
        
    		///<summary>
    		/// Gets number of the key/value pair in the collection.
    		///</summary>
        public int Count => mElementIdArray.Count;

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

        // Element id array to store the element id keys. Every element id key corresponds to the object at the same index in mObjectArray
	readonly BrxElementIdArray mElementIdArray = new BrxElementIdArray();

	// Array of the objects. Every object corresponds to the element id key from the mElementIdArray
	readonly List<object> mObjectArray = new List<object>();
    }
}
