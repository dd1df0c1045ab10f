using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxUtils;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Jalranix.RrxData
{
	/// <summary>
	/// Custom Implementation of an int array that can store elements
	/// You can put any int in here (revit element ids or your own)
	/// Just to be consistent you should have failures in with -1  - you will have to test for this when accessing
	/// either use indices or iterate with RrxElementIdArrayIterator
	/// </summary>
	public partial class RrxElementIdArray : System.IComparable, IEnumerable, RrxIPersistency, IDisposable
	{
		///<summary> Default constructor </summary>
      /// <returns> void </returns>
      ///
      public RrxElementIdArray()
		{
		}

      /// <summary> Constructor ***IgnoreInLibReference*** </summary>
      /// <returns> void </returns>
      ///
		public RrxElementIdArray(RrxElementIdArray data)
		{
			copyFrom(data);
		}

		/// <summary> Get an iterator for this collection </summary>
      /// <returns>IEnumerator </returns>
      ///
		public virtual IEnumerator GetEnumerator()
		{
			RrxElementIdArrayIterator iterator = new RrxElementIdArrayIterator(this);
			if (iterator == null)
			{
				return null;
			}
			return iterator;
		}

		/// <summary> Standard IComparable method </summary>
      /// <returns>Returns an integer indicating equality </returns>
      /// <param name="obj">Object to compare to</param>
      ///
		public virtual int CompareTo(object obj)
		{
			RrxElementIdArray compareArray = null;
			RrxElementIdArray copyCompareArray = null;

			if (obj == null)
			{
				return 1;
			}

			// An exact type test is used here, so a subclass of RrxElementIdArray falls through
			// the later branches and ends at the final return of 1.
			if (obj.GetType() == (typeof(RrxElementIdArray)))
			{
				// Arrays are ordered first by size, then item by item. For example, [3,5] is less
				// than [1,2,4] because 2 is less than 3, and [3,5] is less than [3,7].
				if (mIds.Count != ((RrxElementIdArray)(obj)).mIds.Count)
				{
					return mIds.Count.CompareTo(((RrxElementIdArray)(obj)).mIds.Count);
				}
				for (int i = 0; i < mIds.Count; ++i)
				{
					int comp = mIds[i].CompareTo(((RrxElementIdArray)(obj)).mIds[i]);
					if (comp != 0)
					{
						return comp;
					}
				}

				//equal
				return 0;
			}

			if (obj is List<ElementId>)
			{
				if (mIds.Count != ((List<ElementId>)(obj)).Count)
				{
					return mIds.Count.CompareTo(((List<ElementId>)(obj)).Count);
				}
				// The list is copied into a temporary array so both sides are compared through the
				// same int index; the copy is disposed of when the block ends.
				using (copyCompareArray = new RrxElementIdArray())
				{
					copyCompareArray.add(((List<ElementId>)(obj)));
					for (int i = 0; i < mIds.Count; ++i)
					{
						int comp = mIds[i].CompareTo(copyCompareArray.op_Subscript(i));
						if (comp != 0)
						{
							return comp;
						}
					}
					//equal
					return 0;
				}
			}

			else if (obj.GetType() == (typeof(ElementArray)))
			{
				if (mIds.Count != ((ElementArray)(obj)).Size)
				{
					return mIds.Count.CompareTo(((ElementArray)(obj)).Size);
				}
				using (compareArray = new RrxElementIdArray())
				{
					compareArray.add(((ElementArray)(obj)));
					for (int i = 0; i < mIds.Count; ++i)
					{
						int comp = mIds[i].CompareTo(compareArray.op_Subscript(i));
						if (comp != 0)
						{
							return comp;
						}
					}
					//equal
					return 0;
				}
			}

			else if (mIds.Count == 1)
			{
				if ((obj.GetType() == (typeof(Element))) || (obj.GetType()).IsSubclassOf((typeof(Element))))
				{
					if (((Element)(obj)).Id == null)
					{
						return 1;
					}
					return mIds[0].CompareTo(((Element)(obj)).Id.IntegerValue);
				}
				else if ((obj.GetType() == (typeof(ElementId))))
				{
					if (((ElementId)(obj)) == null)
					{
						return 1;
					}
					return mIds[0].CompareTo(((ElementId)(obj)).IntegerValue);
				}
			}
			return 1;
		}

		/// <summary> retrieve permanent values from a XML representation in persistent memory.					<para>
		/// Needs a valid RrxPersitencyContext to retrieve the data from.											<para>*/
      /// <param name="context">context structure</param>
      /// <returns> Returns the error status</returns>
      ///
		public virtual ResultStatus getParameters(RrxPersistencyContext context)
		{
			using (ElementArray array = new ElementArray())
			{
				if (context == null)
				{
					return RrxEnums.ResultStatus.kInvalidInput;
				}
				RrxParameterBufferData parameters = context.BufferData;
				if (parameters == null)
				{
					return RrxEnums.ResultStatus.kInvalidInput;
				}
				ElementArray parameterArray = array;
				// The buffer fills the given array in place, and its elements are then appended to
				// the ids already held, not used to replace them.
				parameters.getParameter(ref parameterArray);
				return add(array);
			}
		}

		/// <summary> put permanent values to a XML representation in persistent memory.							<para>
		/// Needs a valid RrxPersitencyContext to retrieve the data from.											<para>*/
      /// <param name="context">context structure</param>
      /// <returns> Returns the error status</returns>
      ///
		public virtual ResultStatus setParameters(RrxPersistencyContext context)
		{
			using (ElementArray array = new ElementArray())
			{
				if (context == null)
				{
					return RrxEnums.ResultStatus.kInvalidInput;
				}
				RrxParameterBufferData parameters = context.BufferData;
				if (parameters == null)
				{
					return RrxEnums.ResultStatus.kInvalidInput;
				}
				// Only ids that still resolve to an element are written, so ids of deleted
				// elements are lost from the buffer.
				convertToElementArray(array);
				return parameters.addParameter(array);
			}
		}

		/// <summary> Fill out an extensible storage schema from persistency data. This method is
		/// necessary for the case that the persistency data gets saved to a different
		/// extensible storage entity because entities cannot be part of other entities!</summary>
		/// <param name="entity">Extensible storage entity to fill the definition into</param>
		/// <returns>void</returns>
		public virtual void fillOutSchema(ref Entity entity)
		{
			Schema schema = getPersistencySchema();
			entity = new Entity(schema);

			Field fVersion = schema.GetField("Version");
			entity.Set<int>(fVersion, 100, DisplayUnitType.DUT_UNDEFINED);

			List<string> idList = new List<string>();
			idList.Clear();
			for (int i = 0; i < mIds.Count; i ++)
			{
				Element element = RrxElementId.getElement(mIds[i]);
				if (element != null)
				{
					idList.Add(element.UniqueId);
				}
				else
				{
					// A zero placeholder keeps one slot per id, so position i in the stored list
					// still lines up with position i in this array when an element can no longer
					// be resolved.
					idList.Add("00000000-0000-0000-0000-000000000000-00000000");
				}
			}
			// An empty array is still written with one placeholder entry, so the stored field is
			// never an empty list; fillInSchema skips the placeholder, so reading it back gives an
			// empty array.
			if (idList.Count == 0)
			{
				idList.Add("00000000-0000-0000-0000-000000000000-00000000");
			}

			Field fElementIDArray = schema.GetField("ElementIDArray");
			entity.Clear(fElementIDArray);
			entity.Set<IList<string>>(fElementIDArray, idList);
		}
		
		/// <summary> Fill in the persistency data from an extensible storage schema. This method is
		/// necessary for the case that the persistency data gets saved to a different
		/// extensible storage entity because entities cannot be part of other entities!</summary>
		/// <param name="entity">Extensible storage entity to fill the definition into</param>
		/// <returns>void</returns>
		public virtual void fillInSchema(Entity entity)
		{
			Schema schema = getPersistencySchema();

			Field fVersion = schema.GetField("Version");
			// The version is read, but the code shown does not branch on it; fillOutSchema always
			// writes 100.
			int iVersion = entity.Get<int>(fVersion);

			Field fElementIDArray = schema.GetField("ElementIDArray");
			IList<string> idList = entity.Get<IList<string>>(fElementIDArray);
			if (idList != null)
			{
				List<ElementId> elementIdList = new List<ElementId>();
				foreach (string guid in idList)
				{
					// Placeholder entries are dropped here, and ids whose UniqueId no longer
					// resolves are dropped as well, so the loaded array can be shorter than the
					// stored list and positions no longer line up.
					if (guid.CompareTo("00000000-0000-0000-0000-000000000000-00000000") != 0)
					{
						Element element = RrxElementId.getElement(guid);
						if (element != null)
						{
							// The id is taken from the element found now, not from the stored
							// value, because integer ids can differ between sessions while
							// UniqueId stays stable.
							ElementId id = new ElementId(element.Id.IntegerValue);
							elementIdList.Add(id);
						}
					}
				}
				// Loading appends to whatever is already held; callers that want a fresh load must
				// clear first.
				if (elementIdList.Count > 0)
				{
					add(elementIdList);
				}
			}
		}

		///<summary> Retrieve the Persistency e.g. the extensible Storage Schema for this class
      /// </summary>
      /// <returns> the Schema </returns>
      ///
		public static Schema getPersistencySchema()
		{
			Guid schemaGUID = new Guid("F09A21BE-18C0-48db-8C17-EED5B2AC09EC");
			// The schema is registered once per session; a later lookup returns the existing
			// definition, so changing fields below has no effect while an older schema with the
			// same GUID is loaded.
			Schema schemaToCheck = Schema.Lookup(schemaGUID);
			if (schemaToCheck != null)
			{
				return schemaToCheck;
			}

			SchemaBuilder sb = new SchemaBuilder(schemaGUID);
			sb.SetSchemaName("RrxElementIdArray");
			sb.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
			// Writing is limited to the vendor set below, while any add-in can read.
			sb.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);
			sb.SetVendorId("JALRANIX");
			Guid applicationGUID = new Guid("01E82898-A3DA-4491-B71F-2A60AB9D3FAB");
			sb.SetApplicationGUID(applicationGUID);

			FieldBuilder fb = sb.AddSimpleField("Version", typeof(System.Int32));
			fb.SetDocumentation("Version of the structure");

			fb = sb.AddArrayField("ElementIDArray", typeof(System.String));
			fb.SetDocumentation("Array of ID's");

			return sb.Finish();
		}

		///<summary> Retrieve the Schema GUID for this class
      /// </summary>
      /// <returns> the Schema GUId </returns>
      ///
		public static Guid getSchemaGUID()
		{
			// This must match the GUID in getPersistencySchema; if one changes without the other,
			// the schema that is looked up and the one that is built will differ.
			Guid schemaGUID = new Guid("F09A21BE-18C0-48db-8C17-EED5B2AC09EC");
			return schemaGUID;
		}

		/// <summary> Access an item at the specified index. The index is checked for
		/// legal values.
		/// </summary>
		/// <param name="item">Index to <code>RrxElementIdArray</code></param>
		///
		public int op_Subscript(int item)
		{
			if ((item >= 0) && (item < mIds.Count))
			{
				return mIds[item];
			}
			// A -1 return stands for an out-of-range index. Callers test for a negative value, so
			// stored negative ids cannot be told apart from a miss.
			return -1;
		}

		///<summary> copy the data from a specified RrxElementIdArray. Any previous data is erased.
      /// </summary>
      /// <param name="data">array object to copy from</param>
      /// <returns> void </returns>
      ///
      public void copyFrom(RrxElementIdArray data)
		{
			// A null source leaves the current contents unchanged instead of clearing them.
			if (data != null)
			{
				mIds.Clear();
				mIds.AddRange(data.mIds);
			}
		}

		/// <summary> Append another array of ElementIds to this class									<para>
		/// The array is packed, no gaps appear within!</summary>
		/// <param name="item">array of element ids to insert</param>
		/// 
		public ResultStatus add(RrxElementIdArray item)
		{
			ResultStatus result = ResultStatus.kOk;
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Only the status of the last item added is returned, so an earlier failure is hidden
			// when a later add succeeds. The same holds for the other bulk add and remove
			// overloads.
			for (int i = 0; i < item.mIds.Count; ++i)
			{
				result = add(item.mIds[i]);
			}
			return result;
		}

		/// <summary> Append a c# List of ElementIds to this class												<para>
		/// The array is packed, no gaps appear within!</summary>
		/// <param name="item">List of element ids to insert</param>
		/// 
		public ResultStatus add(ICollection<ElementId> item)
		{
			ResultStatus result = ResultStatus.kOk;
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Null ids are skipped silently, and the status is unaffected by them.
			foreach (ElementId id in item)
			{
				if (id == null)
				{
					continue;
				}
				result = add(id.IntegerValue);
			}
			return result;
		}

      /// <summary> Append all elements from an ElementArray to this class							<para>
		/// The array is packed, no gaps appear within!</summary>
		/// <param name="item">ElementArray to insert</param>
		/// 
		public ResultStatus add(ElementArray item) 
		{
			ResultStatus result = ResultStatus.kOk;
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			foreach (Element element in item)
			{
				if (element == null)
				{
					continue;
				}
				if (element.Id == null)
				{
					continue;
				}

				result = add(element.Id.IntegerValue);
			}
			return result;
		}

		/// <summary> Removes an element id number; kNotFound when it is not held.</summary>
		public ResultStatus remove(int item)
		{
			int index = 0;
			if (!mIds.find(item, ref index))
			{
				return ResultStatus.kNotFound;
			}
			mIds.RemoveAt(index);
			return ResultStatus.kOk;
		}

		/// <summary> Adds an element id number at its sorted place; a number already held is not
		/// added again and gives kAlreadyInList.</summary>
		public ResultStatus add(int item)
		{
			return (mIds.addSorted(item) < 0) ? ResultStatus.kAlreadyInList : ResultStatus.kOk;
		}

		/// <summary> Append an element id	to this class														<para>
		/// The array is packed, no gaps appear within!</summary>
		/// <param name="item">The element id to insert</param>
		/// 
		public ResultStatus add(ElementId item) 
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			return add(item.IntegerValue);
		}

		/// <summary> Append an element to this class															<para>
		/// The array is packed, no gaps appear within!</summary>
		/// <param name="item">The element to insert</param>
		/// 
		public ResultStatus add(Element item) 
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (item.Id == null)
			{
				return ResultStatus.kInvalidInput;
			}
			return add(item.Id.IntegerValue);
		}

		/// <summary> Append an element to this class as an ADD to the existing one							<para>
		/// The array is packed, no gaps appear within!</summary>
		/// <param name="item">The element to insert</param>
		/// <returns> Returns the error status</returns>
		public ResultStatus Append(Element item)
		{
			return add(item);
		}

		/// <summary> Add an element id at the specifies Index in this class									<para>*/
      /// <param name="item">The element id to add</param>
      /// <param name="index">Index to add the esd at</param>
      /// <returns> Returns the error status</returns>
      /// 
      public ResultStatus addAt(ElementId item, int index) 
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}

			if (index >= 0 && index <= mIds.Count)
			{
				// Insert at an index equal to Count appends, so this branch gives the same result
				// as Insert at index 0 on an empty list.
				if (mIds.Count == 0)
				{
					mIds.Add(item.IntegerValue);
				}
				else
				{
					mIds.Insert(index, item.IntegerValue);
				}
				return ResultStatus.kOk;
			}
			return ResultStatus.kOutOfRange;
		}

		/// <summary> Add an element at the specifies Index in this class										<para>*/
      /// <param name="item">The element to add</param>
      /// <param name="index">Index to add the element at</param>
      /// <returns> Returns the error status</returns>
      /// 
      public ResultStatus addAt(Element item, int index) 
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// A null Id on the element is passed on and rejected by the ElementId overload.
			return addAt(item.Id, index);
		}

		/// <summary> Add an element to a map of element lists using the specified key							<para>
		/// A new list will be created if not already existing, e.g. the first time for a specified key				<para>*/
      /// <param name="elem">The element to add</param>
      /// <param name="key">Key to add the element at</param>
      /// <param name="map"> Map of the esd</param>
      /// <returns> Returns the error status</returns>
      /// 
      public static ResultStatus addElementInMap(Element elem, IComparable key, RrxMap map) 
		{
			if (elem == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (key == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (map == null)
			{
				return ResultStatus.kInvalidInput;
			}

			RrxElementIdArray list = null;
			object value = map.getValue(key);
			// The first element for a key creates and stores a new array; a value of another type
			// under that key is treated as an error and left untouched.
			if (value == null)
			{
				list = new RrxElementIdArray();
				if (list == null)
				{
					return ResultStatus.kInvalidInput;
				}
				map.add(key, list);
			}
			else
			{
				list = value as RrxElementIdArray;
				if (list == null)
				{
					return ResultStatus.kInvalidInput;
				}
			}

			list.add(elem);

			return ResultStatus.kOk;
		}

		/// <summary> retrieve the indexed element object from this class</summary>
		/// <param name="item">Index in the class</param>
		/// <returns>the element to retrieve</returns>
		public Element getElementAt(int item) 
		{
			int iDelementID = op_Subscript(item);
			if (iDelementID < 0)
			{
				return null;
			}
			return RrxElementId.getElement(iDelementID);
		}

		/// <summary> retrieve the indexed element id object from this class</summary>
		/// <param name="item">Index in the class</param>
		/// <returns>the element id to retrieve</returns>
		public ElementId getElementIdAt(int item)
		{
			int iDelementID = op_Subscript(item);
			if (iDelementID < 0)
			{
				return null;
			}
			ElementId id = new ElementId(iDelementID);
			if (id == null)
			{
				return null;
			}
			return id;
		}

		/// <summary> remove a C# List of element ids from this class. The remover will always					<para>
		/// leave a packed array(no gaps)
      /// </summary>
      /// <param name="item">List of element ids to remove </param>
      /// <returns> Returns the error status such as status_OK, status_NoSuchIndex, status_InvalidIndex</returns>
      ///
		public ResultStatus remove(ICollection<ElementId> item) 
		{
			ResultStatus result = ResultStatus.kOk;
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			} 
			foreach (ElementId id in item)
			{
				if (id == null)
				{
					continue;
				}
				result = remove(id.IntegerValue);
			}
			return result;
		}

		/// <summary> remove all elements from a class from this class. The remover will always					<para>
		/// leave a packed array(no gaps)
      /// </summary>
      /// <param name="item">array of elements to remove</param>
      /// <returns> Returns the error status such as status_OK, status_NoSuchIndex, status_InvalidIndex</returns>
      ///
		public ResultStatus remove(RrxElementIdArray item) 
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			int index = -1;
			// The loop walks backwards so that RemoveAt does not shift the items not yet visited.
			// Every copy of a matching value is removed, not only the first.
			for (int i = mIds.Count - 1; i >= 0; --i)
			{
				int iDelementID = mIds[i];
				if (item.mIds.find(iDelementID, ref index) == true)
				{
					mIds.RemoveAt(i);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary> remove all elements from a class from this class. The remover will always					<para>
		/// leave a packed array(no gaps)
      /// </summary>
      /// <param name="item">class of elements to remove</param>
      /// <returns> Returns the error status such as status_OK, status_NoSuchIndex, status_InvalidIndex</returns>
      ///
		public ResultStatus remove(ElementArray item) 
		{
			ResultStatus result = ResultStatus.kOk;
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			} 
			foreach (Element element in item)
			{
				if (element == null)
				{
					continue;
				}
				if (element.Id == null)
				{
					continue;
				}
				result = remove(element.Id.IntegerValue);
			}
			return result;
		}

		/// <summary> remove element at index. The remover will always leave a packed								<para>
		/// </summary>
		/// <param name="index">place of the element to remove</param>
		/// <returns>Returns the error status such as status_OK, status_NoSuchIndex, status_InvalidIndex</returns>
		public ResultStatus removeAt(int index) 
		{
			if (index >= 0 && index < mIds.Count)
			{
				mIds.RemoveAt(index);
				return ResultStatus.kOk;
			}
			return ResultStatus.kOutOfRange;
		}

		///<summary> Clears all the data.</summary>
      /// <returns> void </returns>
      ///
		public void clear ()
		{
			mIds.Clear();
			return;
		} 

		///<summary> Clears all data. </summary>
      /// <returns> void </returns>
      ///
		public void Clear()
		{
			mIds.Clear();
			return;
		}

		/// <summary> The index operator is replaced by a method to allow better checking				<para>
		/// Returns true if the value is found then piSelementID contains the index; otherwise false.
		/// </summary>
		/// <param name="item">The value to look for</param>
		/// <param name="index">The place where the value was found</param>
		/// <returns>if the value was found </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(int item, ref int index) 
		{
			return mIds.find(item, ref index);
		} 

		/// <summary> The index operator is replaced by a method to allow better checking				<para>
		/// Returns true if the value is found then piSelementID contains the index; otherwise false.
		/// </summary>
		/// <param name="item">The element id to look for</param>
		/// <param name="index">The place where the element id was found</param>
		/// <returns>if the element id was found </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(ElementId item, ref int index)
		{
			if (item == null)
			{
				return false;
			}
			int iDelementID = item.IntegerValue;
			return mIds.find(iDelementID, ref index);
		} 

		/// <summary> The index operator is replaced by a method to allow better checking				<para>
		/// Returns true if the value is found then piSelementID contains the index; otherwise false.
		/// </summary>
		/// <param name="item">The element to look for</param>
		/// <param name="index">The place where the element was found</param>
		/// <returns>if the element was found </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(Element item, ref int index) 
		{
			if (item == null)
			{
				return false;
			}
			if (item.Id == null)
			{
				return false;
			}
			int iDelementID = item.Id.IntegerValue;
			return mIds.find(iDelementID, ref index);
		} 

		///<summary> Converts the class to an standard C# Element Array							<para>*/
      /// <param name="item">ElementArray to retrieve the elements in</param>
      /// <returns> Returns the error status</returns>
      /// 
      public ResultStatus convertToElementArray(ElementArray item)
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// The target is cleared first, and unresolved ids are skipped, so the result can hold
			// fewer items than Count.
			item.Clear();
			for (int i= 0; i < mIds.Count; ++i)
			{
				Element element = RrxElementId.getElement(mIds[i]);
				if (element != null)
				{
					item.Append(element);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary> Converts the class to an standard List<ElementId>											
		/// <param name="item">List<ElementId> to retrieve the ids in</param>
		/// <returns> Returns the error status</returns>
		/// 
		public ResultStatus convertToElementIdList(ICollection<ElementId> item)
		{
			if (item == null)
			{
				return ResultStatus.kInvalidInput;
			}
			item.Clear();
			for (int i = 0; i < mIds.Count; ++i)
			{
				ElementId id = new ElementId(mIds[i]);
				if (id != null)
				{
					item.Add(id);
				}
			}
			return ResultStatus.kOk;
		}

      /// <summary> check the elements in here for validity - NOTE:
		/// if an Element is-not any longer in the document then it will be removed FROM HERE
		/// </summary>
		/// <returns> Returns the error status</returns>
		public ResultStatus checkElements()
		{
			// The backward walk keeps indices valid while items are removed. Negative ids are
			// treated as missing and are pruned as well.
			for (int i = mIds.Count - 1; i >= 0; --i)
			{
				int iDelementId = op_Subscript(i);
				Element element;
				if (iDelementId < 0)
				{
					element = null;
				}
				else
				{
					element = RrxElementId.getElement(iDelementId);
				}
				if (element == null)
				{
					mIds.RemoveAt(i);
				}
			}
			return ResultStatus.kOk;
		}

		///<summary> Debug utility getting the array content as a readable string
      /// </summary>
      /// <returns> string </returns>
      ///
      public string toString()
		{
			// The text comes from the resolved elements, so ids that no longer resolve do not
			// appear in it.
			using (ElementArray array = new ElementArray ())
			{
				string str = null;

				str = string.Empty;
				convertToElementArray(array);
				RrxUtil.convert(array, ref str, true);
				return str;
			}
		}

		///<summary> List the content of the data in this class for trace/debug purposes. The output will be made directly
		/// into a stream depending on the stream implementation
      /// </summary>
      /// <param name="stream">stream to list the data in</param>
      /// <returns> void </returns>
      ///
      public void listAllParameters(RrxStreamWriterText stream)
		{
			if (stream != null)
			{
				stream.writeBlockStart("RrxElementIdArray");

				stream.writeLine("Size: ", mIds.Count);
				for (int i = 0; i < mIds.Count; i ++)
				{
					stream.writeLine("item[" + i + "]: " + mIds[i]);
				}

				stream.writeBlockEnd("RrxElementIdArray");
			}
		}

		/// <summary> Access the number of items contained in the class</summary>
		public int Count
		{
			get
			{
				return mIds.Count;
			}
		}

		/// <summary> Access the number of items contained in the class</summary>
		public int Size
		{
			get
			{
				return mIds.Count;
			}
		}

		/// <summary> Access the class as a .NET List of ints
		/// <para> Do not use this to add or remove values - it is used internally for speed reasons
		/// otherwise the record of the CollectorFilter will be wrong!</para>
		/// </summary>
		public List<int> List
		{
			get
			{
				return mIds;
			}
		}

		/// <summary> Allow or disallow duplicates in the class. Note: if you change this to
		/// allow duplicates, then previous behavior is maintained (e.g. to, add/remove). So
		/// Set this to false to make sure the class doesn't contain any duplicates.
		/// </summary>
		/// <value>Set to <code>true</code> to allow duplicates</value>
		public bool AllowDuplicates
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbAllowDuplicates;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbAllowDuplicates = value;
			}
		}

		/// <summary> Access the element at the specified index</summary>
		/// <param name="index">Index in the class</param>
		public Element this[int index]
		{
			get
			{
				return getElementAt(index);
			}
		}

		/// <summary> Release the resources held by this class</summary>
		/// <param name="disposing">true when called from Dispose</param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Disposal is forwarded to the backing store; after this the instance should not be
			// used.
			if (disposing)
			{
				((IDisposable)mIds).Dispose();
			}
		}

		/// <summary> Release the resources held by this class</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The backing store is an RrxIntSortedArray whose add, find and remove run through helpers
		/// not shown here; the List property hands it out directly, so edits through that property
		/// bypass the checks made by the add and remove overloads.
		/// </summary>
		private readonly RrxIntSortedArray mIds = new RrxIntSortedArray();
		/// <summary>
		/// This flag is only stored and read here; its effect, if any, depends on the add and
		/// remove paths of the backing store.
		/// </summary>
		private bool mbAllowDuplicates = false;
		private static Schema msPersistencySchema = null;
	}
}
