/*
 * Keeps a set of Revit element ids as plain integers in a DrxIntSortedArray and converts between
 * it and ElementId lists, ElementArray, ElementSet and single elements. Most adds go through
 * add(int), which inserts in sorted order and drops duplicates, so find can binary-search and
 * intersect can merge. add(DrxElementIdArray), addAt and the List property bypass that ordering.
 * Ids are resolved back to elements with DrxElementId.getElement on each lookup; ids that do not
 * resolve are skipped on conversion or pruned by checkElements. getParameters and setParameters
 * move the ids through a persistency context's buffer as an ElementArray.
 */
namespace Jalranix.DrxData
{
	using System;
	using Jalranix.DrxEnums;
	using Jalranix.DrxUtils;
	using Jalranix.DrxParameters;
	using Autodesk.Revit.DB;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;

    #region Class
	public partial class DrxElementIdArray: IComparable, IEnumerable, DrxIPersistency, IDisposable
	{
		/// <summary>
		/// Element ids held as their IntegerValue; the only state of the array, read by the
		/// iterator through op_Subscript and Count.
		/// </summary>
		private readonly DrxIntSortedArray mIds = new DrxIntSortedArray();
		
		#region Finalizing
		private void DisposeInternal()
		{
		    
		}
		
		/// <summary>
		/// The finally block disposes mIds even if DisposeInternal throws; called with false it
		/// does nothing.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
            if (disposing)
            {
                try
                {
                    DisposeInternal();
                }
                finally
                {
                    mIds.Dispose();
                }
            }
			
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
		

		/// <summary>
		/// Get a concatenated string of Ids contained in the array.
		/// </summary>
		/// <returns>The concatenated Id list string</returns>
		public override string ToString()
		{	
			return mIds.ToString();
		}
		
		/// <summary>
		/// Enumerates elements, not ids: each read of Current resolves the id at the iterator's
		/// position.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			DrxElementIdArrayIterator iter = new DrxElementIdArrayIterator(this);
			if (iter == null)
				return null;
			return iter;
		}
		
		/// <summary>
		/// Orders first by count, then id by id in stored order. Accepts another DrxElementIdArray,
		/// a List&lt;ElementId&gt;, an ElementArray, and, when this array holds exactly one id, an
		/// Element (or subclass) or an ElementId; null and every other input give 1.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			DrxElementIdArray arr= null;
			DrxElementIdArray arr2 = null;

			if (obj == null)
				return 1;
			else
			{
				// Exact type test, so a class derived from DrxElementIdArray falls through to the
				// final return 1.
				if (obj.GetType() == typeof(DrxElementIdArray))
				{
					if (mIds.Count != ((DrxElementIdArray)obj).mIds.Count)
						return mIds.Count.CompareTo(((DrxElementIdArray)obj).mIds.Count);
					else
					{
						int i = 0;
						int nSize = mIds.Count;
						if ( 0 < nSize)
						{
							do 
							{
								int lhs  = mIds[i];
								int retDiff = lhs.CompareTo(((DrxElementIdArray)obj).mIds[i]);
								if (retDiff != 0)
									return retDiff;

								i = i + 1;
							}
							while (i < nSize);
						}
						
						return 0;
					}
				}
				else
				{
					System.Collections.Generic.List<ElementId> idList = obj as System.Collections.Generic.List<ElementId>;
					if (idList != null)
					{
						if (mIds.Count != idList.Count)
							return mIds.Count.CompareTo(idList.Count);
						else
						{ 
							// The list is copied into a temporary array through add, which sorts
							// it, so list order does not matter: {3, 5} against a list [5, 3]
							// gives equal counts, a temporary {3, 5} and 0. The using block
							// disposes the copy on every return.
							arr2 = new DrxElementIdArray();
							using (arr2)
							{
								arr = arr2;
								arr.add(idList);
	                            int i = 0;
								int nSize = mIds.Count;
								if ( 0 < nSize)
								{
									do 
									{
										int lhs = mIds[i];
										int retDiff = lhs.CompareTo(arr.op_Subscript(i));
										if (retDiff != 0)
											return retDiff;

										i = i + 1;
									}
									while (i < nSize);
								}

								return 0;
							}
						}
					}
					else
					{
						if (obj.GetType() == typeof(ElementArray))
						{
							if (mIds.Count != ((ElementArray)obj).Size)
								return mIds.Count.CompareTo(((ElementArray)obj).Size);
							else
							{
								arr2 = new DrxElementIdArray();
								using (arr2)
								{
									arr = arr2;
									arr.add((Autodesk.Revit.DB.ElementArray)obj);
									int i = 0;
									int nSize = mIds.Count;
									if (0 < nSize)
									{
										do 
										{
											int lhs =  mIds[i];
											int retDiff = lhs.CompareTo(arr.op_Subscript(i));
											if (retDiff != 0)
												return retDiff;
											
											i = i + 1;
										}
										while (i < nSize);
									}

									return 0;
								}
							}
						}
						else
						{
							if (mIds.Count == 1)
							{
								// A single-id array compares with one element by its id, so {7}
								// against an element with id 9 gives -1.
								if (obj.GetType() == typeof(Element) || obj.GetType().IsSubclassOf(typeof(Element)))
								{
									if (((Element)obj).Id == null)
										return 1;
									return mIds[0].CompareTo(((Element)obj).Id.IntegerValue);
								}
								else
								{
									if (obj.GetType() == typeof(ElementId))
									{
										if (((Autodesk.Revit.DB.ElementId)obj) == null)
											return 1;
										else
											return mIds[0].CompareTo(((Autodesk.Revit.DB.ElementId)obj).IntegerValue);
									}
								}
							}
						}
					}
				}
			}
			return 1;
		}
		
		#region Methods
		/// <summary>
		/// Reads an ElementArray from the context's buffer and merges its element ids in through
		/// add(ElementArray), so they arrive sorted without duplicates and existing ids stay. A
		/// null context or buffer returns kNullReference before anything is read; the using block
		/// disposes the temporary ElementArray on each path.
		/// </summary>
		public virtual ResultStatus getParameters(DrxPersistencyContext context)
		{
			ElementArray t = null;
			DrxParameterBufferData parameterData;

		    using (t = new ElementArray())
			{
				if (context == null)
					return ResultStatus.kNullReference;

				parameterData = context.BufferData;
				if (parameterData == null)
					return ResultStatus.kNullReference;

				ElementArray buffer = t;
                parameterData.getParameter(ref buffer);
								
				return add(t);				
			}
        }
		
		/// <summary>
		/// Writes the ids as an ElementArray of resolved elements, so ids that do not resolve are
		/// left out. The buffer is cast to DrxBufferData, and a buffer of another type makes that
		/// cast throw.
		/// </summary>
		public virtual ResultStatus setParameters(DrxPersistencyContext context)
		{
			ElementArray t = null;
			DrxParameterBufferData parameterData;
            
			using (t = new ElementArray())
			{
				if (context == null)
					return ResultStatus.kNullReference;

				parameterData = context.BufferData;
				if (parameterData == null)
					return ResultStatus.kNullReference;

				convertToElementArray(t);
				return ((DrxBufferData)parameterData).addParameter(t);				
			}
        }

		/// <summary>
		/// Returns the id at a position, or -1 when the position is outside 0..Count-1;
		/// getElementAt, getElementIdAt and the iterator treat any negative result as no id.
		/// </summary>
		public int op_Subscript(int item)
		{
			if (item >= 0 && item < mIds.Count)
				return mIds[item];
			return -1;
		}

		/// <summary>
		/// Appends item's ids in their own order with List.Add, without the sorted insert or
		/// duplicate check of add(int); addSorted(DrxElementIdArray) is the variant that keeps
		/// order.
		/// </summary>
		public ResultStatus add(DrxElementIdArray item)
		{
			if (item == null)
				return ResultStatus.kNullReference;

			int nSize = item.mIds.Count;
			for (int i = 0; i < nSize; i++)
				mIds.Add(item.mIds[i]);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Null ids are skipped; the result is the status of the last add, which add(int) always
		/// sets to kOk, and an empty collection also gives kOk.
		/// </summary>
		public ResultStatus add(ICollection<ElementId> item)
		{
			ResultStatus status = ResultStatus.kOk;
			if (item == null)
				return ResultStatus.kNullReference;

			foreach (ElementId id in item)
			{
				if (id == null)
					continue;
				status = add(id.IntegerValue);
			}
			return status;
		}

		/// <summary>
		/// Elements that are null or have a null Id are skipped without changing the status.
		/// </summary>
		public ResultStatus add(ElementArray item)
		{
			ResultStatus status = ResultStatus.kOk;
			if (item == null)
				return ResultStatus.kNullReference;

			foreach (Element elem in item)
			{
				if (elem == null)
					continue;
				if (elem.Id == null)
					continue;
				status = add(elem.Id.IntegerValue);
			}
			return status;
		}

		/// <summary>
		/// Adds the id in sorted order, as find and intersect need; an id already present is not
		/// added again.
		/// </summary>
		public ResultStatus add(int item)
		{
			mIds.addSorted(item);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Single-item overloads report null input as kInvalidInput, whereas the collection
		/// overloads use kNullReference.
		/// </summary>
		public ResultStatus add(ElementId item)
		{
			if (item == null)
				return ResultStatus.kInvalidInput;
			return add(item.IntegerValue);
		}

		public ResultStatus add(Element item)
		{
			if (item == null)
				return ResultStatus.kInvalidInput;
			if (item.Id == null)
				return ResultStatus.kInvalidInput;
			return add(item.Id.IntegerValue);
		}

		/// <summary>
		/// Removes the id; an id not in the array leaves it unchanged.
		/// </summary>
		public ResultStatus remove(int item)
		{
			mIds.remove(item);
			return ResultStatus.kOk;
		}

		public ResultStatus remove(ElementId item)
		{
			if (item == null)
				return ResultStatus.kInvalidInput;
			return remove(item.IntegerValue);
		}

		public ResultStatus remove(Element item)
		{
			if (item == null || item.Id == null)
				return ResultStatus.kInvalidInput;
			return remove(item.Id.IntegerValue);
		}

		/// <summary>
		/// Goes through the sorted add, so the element lands at its id's sorted position, not at
		/// the end, and an id already present is not added twice.
		/// </summary>
		public ResultStatus Append(Element item)
		{
			return add(item);
		}

		/// <summary>
		/// Inserts each of item's ids at its sorted position, skipping ids already present.
		/// </summary>
		public ResultStatus addSorted(DrxElementIdArray item)
		{
			if (item == null)
				return ResultStatus.kNullReference;

			int nSize = item.mIds.Count;
			for (int i = 0; i < nSize; i++)
				mIds.addSorted(item.mIds[i]);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Places the id at index without sorting or duplicate check; index may equal Count to
		/// append. find and intersect assume ascending order, so the caller must pick an index that
		/// keeps it.
		/// </summary>
		public ResultStatus addAt(Element item, int index)
		{
			if (item == null)
				return ResultStatus.kNullReference;
			if (item.Id == null)
				return ResultStatus.kNullReference;

			if (index < 0 || index > mIds.Count)
				return ResultStatus.kOutOfRange;

			// With an empty list the range check has already limited index to 0.
			if (mIds.Count == 0)
				mIds.Add(item.Id.IntegerValue);
			else
				mIds.Insert(index, item.Id.IntegerValue);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Groups elements by key in a DrxMap whose values are DrxElementIdArray: the first element
		/// for a key creates and stores a new array, later ones are added to it. A stored value of
		/// another type returns kNullReference and adds nothing.
		/// </summary>
		public static ResultStatus addElementInMap(Element elem, IComparable key, DrxMap map)
		{
			if (elem == null)
				return ResultStatus.kNullReference;
			if (key == null)
				return ResultStatus.kNullReference;
			if (map == null)
				return ResultStatus.kNullReference;

			DrxElementIdArray ids;
			object value = map.getValue(key);
			if (value == null)
			{
				ids = new DrxElementIdArray();
				if (ids == null)
					return ResultStatus.kNullReference;
				map.add(key, ids);
			}
			else
			{
				ids = value as DrxElementIdArray;
				if (ids == null)
					return ResultStatus.kNullReference;
			}
			ids.add(elem);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Resolves the id at position item to its element; out-of-range positions give null.
		/// </summary>
		public Element getElementAt(int item)
		{
			int nId = op_Subscript(item);
			if (nId < 0)
				return null;
			return DrxElementId.getElement(nId);
		}

		/// <summary>
		/// Builds a new ElementId from the stored integer, or returns null for an out-of-range
		/// position.
		/// </summary>
		public ElementId getElementIdAt(int item)
		{
			int nId = op_Subscript(item);
			if (nId < 0)
				return null;

			ElementId id = new ElementId(nId);
			if (id == null)
				return null;
			return id;
		}

		public ResultStatus remove(ICollection<ElementId> item)
		{
			ResultStatus status = ResultStatus.kOk;
			if (item == null)
				return ResultStatus.kNullReference;

			foreach (ElementId id in item)
			{
				if (id == null)
					continue;
				status = remove(id.IntegerValue);
			}
			return status;
		}

		/// <summary>
		/// Walks from the end so RemoveAt does not shift positions not yet visited. Each id is
		/// looked up in item by binary search, so item must be in ascending order; every copy of a
		/// matching id is removed.
		/// </summary>
		public ResultStatus remove(DrxElementIdArray item)
		{
			if (item == null)
				return ResultStatus.kNullReference;

			int nIndex = -1;
			for (int i = mIds.Count - 1; i >= 0; i--)
			{
				int nId = mIds[i];
				if (item.mIds.find(nId, 0, ref nIndex))
					mIds.RemoveAt(i);
			}
			return ResultStatus.kOk;
		}

		public ResultStatus remove(ElementArray item)
		{
			ResultStatus status = ResultStatus.kOk;
			if (item == null)
				return ResultStatus.kNullReference;

			foreach (Element elem in item)
			{
				if (elem == null)
					continue;
				if (elem.Id == null)
					continue;
				status = remove(elem.Id.IntegerValue);
			}
			return status;
		}

		/// <summary>
		/// Removes by position; kOutOfRange when index is outside 0..Count-1.
		/// </summary>
		public ResultStatus removeAt(int index)
		{
			if (index < 0 || index >= mIds.Count)
				return ResultStatus.kOutOfRange;

			mIds.RemoveAt(index);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// clear and Clear both empty the id list.
		/// </summary>
		public void clear()
		{
			mIds.Clear();
		}

		public void Clear()
		{
			mIds.Clear();
		}

		/// <summary>
		/// On a miss index receives the position where item would be inserted; the return value is
		/// marshaled as a one-byte bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(int item, ref int index)
		{
			return mIds.find(item, 0, ref index);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(ElementId item, ref int index)
		{
			if (item == null)
				return false;
			return mIds.find(item.IntegerValue, 0, ref index);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(Element item, ref int index)
		{
			if (item == null)
				return false;
			if (item.Id == null)
				return false;
			return mIds.find(item.Id.IntegerValue, 0, ref index);
		}

		/// <summary>
		/// Clears item first, then appends the element for each id in order; ids that getElement
		/// does not resolve to an element are left out, so item can end up shorter than Count.
		/// </summary>
		public ResultStatus convertToElementArray(ElementArray item)
		{
			if (item == null)
				return ResultStatus.kNullReference;

			item.Clear();
			int nSize = mIds.Count;
			for (int i = 0; i < nSize; i++)
			{
				Element elem = DrxElementId.getElement(mIds[i]);
				if (elem != null)
					item.Append(elem);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Clears item, then adds one new ElementId per stored id, in stored order.
		/// </summary>
		public ResultStatus convertToElementIdList(ICollection<ElementId> item)
		{
			if (item == null)
				return ResultStatus.kNullReference;

			item.Clear();
			int nSize = mIds.Count;
			for (int i = 0; i < nSize; i++)
			{
				ElementId id = new ElementId(mIds[i]);
				if (id != null)
					item.Add(id);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Same as convertToElementArray but fills an ElementSet.
		/// </summary>
		public ResultStatus convertToElementSet(ElementSet item)
		{
			if (item == null)
				return ResultStatus.kNullReference;

			item.Clear();
			int nSize = mIds.Count;
			for (int i = 0; i < nSize; i++)
			{
				Element elem = DrxElementId.getElement(mIds[i]);
				if (elem != null)
					item.Insert(elem);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Drops ids whose element no longer resolves, walking backwards so removals do not shift
		/// unvisited positions; always returns kOk.
		/// </summary>
		public ResultStatus checkElements()
		{
			for (int i = mIds.Count - 1; i >= 0; i--)
			{
				Element elem = getElementAt(i);
				if (elem == null)
					mIds.RemoveAt(i);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Puts the ids found in both arrays into result through DrxIntSortedArray.intersect; both
		/// arrays must be in ascending order. When idArray is empty, result is returned as it was,
		/// without being cleared.
		/// </summary>
		public ResultStatus intersect(DrxElementIdArray idArray, DrxElementIdArray result)
		{
			if (idArray == null)
				return ResultStatus.kNullReference;
			if (result == null)
				return ResultStatus.kNullReference;

			return mIds.intersect(idArray.mIds, result.mIds);
		}
		#endregion

		#region Properties
		public int Count
		{
			get
			{
				return mIds.Count;
			}
		}

		public int Size
		{
			get
			{
				return mIds.Count;
			}
		}

		/// <summary>
		/// Returns the internal list itself, so changes through it bypass the sorted insert and
		/// affect find and intersect.
		/// </summary>
		public System.Collections.Generic.List<int> List
		{
			get
			{
				return mIds;
			}
		}

		/// <summary>
		/// Indexes elements, not ids: the getter resolves the id through getElementAt and gives
		/// null outside the range.
		/// </summary>
		public Element this[int index]
		{
			get
			{
				return getElementAt(index);
			}
		}
		#endregion
    }
    #endregion
}
