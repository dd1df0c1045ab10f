/*
 * Holds the quantity data calculated for a building's Revit elements: one array per element
 * category, three lookup indexes (by quantity id, by order of addition, by Revit element id) and a
 * set of shared strings. addQuantityData(category, data) is the one path that puts an item into
 * both its category array and the indexes. The parameterless addQuantityData() clears the indexes
 * and feeds every stored item back through that path, also pointing each item's ParentData at this
 * object; copyFrom runs it after copying the arrays. Most lookups read the indexes, but
 * getSubareaByQuantityID walks layer and subarea data and asks the quantity-id manager for the
 * owning Revit element. update and setParameters hand work down to each category array or item,
 * reset empties all of it, and Dispose releases the shared strings and the indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
	public class BrxBuildingData : BrxIPersistency, IDisposable
	{
        /// <summary>
        /// Returns kNotImplementedYet for every context, including null, so reading parameters is
        /// not done at this level; the method is virtual, so a subclass may override it.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// The export to the schedule (kSchedule): each calculated element of each category hands
        /// its quantities on (those whose category the export leaves out write nothing); other
        /// contexts are not written here.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            // A null context gets the same kNotImplementedYet answer as any context whose type is
            // not kSchedule.
            if (context == null || context.Type != PersistencyType.kSchedule)
                return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
            foreach (BrxQuantityDataArray quantityDataArray in mQuantityDataArrayArray)
            {
                // The null test sits in the loop condition, so a null category slot runs no
                // iterations instead of being dereferenced; items that are not BrxQuantityData
                // fall out through the as cast and the null-conditional call.
                for (int i = 0; quantityDataArray != null && i < quantityDataArray.size(); i++)
                    (quantityDataArray.getAt(i) as BrxQuantityData)?.setParameters(context);
            }
            // Returns kOk even when every array is empty, and the results of the per-item
            // setParameters calls are not inspected.
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

      /// <summary>
      /// One quantity array per element category, indexed by the integer value of EElementCategory;
      /// every category accessor, the indexer and addQuantityData read slots from this list by that
      /// value.
      /// </summary>
      protected readonly List<BrxQuantityDataArray> mQuantityDataArrayArray = new List<BrxQuantityDataArray>();
		/// <summary>
		/// Index from quantity id to the item that carries it; an item carrying several quantity
		/// ids gets one entry per id.
		/// </summary>
		protected readonly BrxIntInfoSortedArray mQuantityDataArraySortByQuantityId = new BrxIntInfoSortedArray();
		/// <summary>
		/// Every item passed to addQuantityData, appended in the order the calls were made.
		/// </summary>
		protected readonly BrxArray mQuantityDataArraySortById = new BrxArray();
		/// <summary>
		/// Index keyed by the Revit ElementId's IntegerValue, filled only for items whose ElementId
		/// is not null.
		/// </summary>
		protected readonly BrxIntInfoSortedArray mQuantityDataArraySortByElementId = new BrxIntInfoSortedArray();
		/// <summary>
		/// Counter behind NextDataID; reset does not change it.
		/// </summary>
		protected int mnNextDataID;
		/// <summary>
		/// Strings shared by all of this building's data; copyFrom copies into this same instance
		/// and reset clears it, so the reference never changes.
		/// </summary>
		protected readonly BrxSharedStringsData mSharedStringsData = new BrxSharedStringsData();

		/// <summary>
		/// Has an empty body; Dispose(true) calls it first, so anything added here would run before
		/// the shared strings and the indexes are disposed.
		/// </summary>
		private void bob()
		{
		}

		/// <summary>
		/// One quantity array per element category, the slots the category accessors index.
		/// </summary>
		public BrxBuildingData()
		{
			// Adds slots in enum order from 0 up to kSize, so (int)category is always a valid
			// position for the enum values below kSize and the accessors never meet a missing
			// slot.
			for (int iElement = 0; iElement < (int)EElementCategory.kSize; iElement++)
				mQuantityDataArrayArray.Add(new BrxQuantityDataArray());
		}
	
		/// <summary>
		/// Replaces this object's quantity content with a copy of another BrxBuildingData; context
		/// is passed unchanged to each category array's copyFrom.
		/// </summary>
		public void copyFrom(object obj, int context)
		{
			// Any obj that is not a BrxBuildingData, including null, leaves this object untouched.
			BrxBuildingData obstructorBuildingData = obj as BrxBuildingData;
			if (obstructorBuildingData != null)
			{
				// Walks the first 31 category positions; a position at or past this list's count
				// is skipped, and so is a null slot on either side.
				for (int element = 0; element < 31; element++)
				{
					if (mQuantityDataArrayArray.Count > element)
					{
						BrxQuantityDataArray quantityDataArray = mQuantityDataArrayArray[element];
						if (quantityDataArray != null)
						{
							BrxQuantityDataArray obstructorQuantityDataArray = obstructorBuildingData.mQuantityDataArrayArray[element];
							if (obstructorQuantityDataArray != null)
							{
								// The copy runs into the existing array object, so references
								// handed out earlier by the category accessors still point at the
								// copied data.
								quantityDataArray.copyFrom(obstructorQuantityDataArray, context);
							}
						}
					}
				}

				// Run only after all arrays are copied, so the rebuilt indexes and each item's
				// ParentData reflect the copied content rather than this object's earlier items.
				addQuantityData();

				// Shared strings are copied last, after the quantity arrays and the index rebuild.
				mSharedStringsData.copyFrom(obstructorBuildingData.mSharedStringsData);
			}

			return;
		}

		/// <summary>
		/// Pairs each category array with the array at the same position in oldData and lets the
		/// array bring itself up to date from it, using context.
		/// </summary>
		public ResultStatus update(BrxBuildingData oldData, BrxPropertiesContext context)
		{
			// A null oldData is rejected before any array is touched.
			if (oldData == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// The same 31-position walk as copyFrom: positions past this list's count and null
			// slots on either side are skipped.
			for (int iElement = 0; iElement < 31; iElement++)
            {
				if (mQuantityDataArrayArray.Count > iElement)
				{
					BrxQuantityDataArray quantityDataArray = mQuantityDataArrayArray[iElement];
					if (quantityDataArray != null)
					{
						BrxQuantityDataArray oldQuantityDataArray = oldData.mQuantityDataArrayArray[iElement];
						if (oldQuantityDataArray != null)
						{
							quantityDataArray.update(oldQuantityDataArray, context);
						}
					}
				}
			}

			// kOk comes back once the walk ends, whatever each array's update did.
			return ResultStatus.kOk;
		}

      /// <summary>
      /// Rebuilds the three indexes from the category arrays and sets ParentData on every stored
      /// item to this object.
      /// </summary>
      protected ResultStatus addQuantityData()
		{
			// All three indexes are emptied first, so the rebuild does not leave entries for items
			// that are no longer in any array.
			mQuantityDataArraySortByQuantityId.reset();
			mQuantityDataArraySortById.removeAll();
			mQuantityDataArraySortByElementId.reset();

			// Loop over the different element types:
			for (int iElement = 0; iElement < 31; iElement++)
			{
				if (mQuantityDataArrayArray.Count > iElement)
				{
					BrxQuantityDataArray quantityDataArray = mQuantityDataArrayArray[iElement];
					if (quantityDataArray != null)
					{
						// The count is read once, before the inner loop, so only items present
						// when the loop started are visited.
						int dataCount = quantityDataArray.size();
						for (int iData = 0; iData < dataCount; iData++)
						{
							BrxQuantityElementBaseData quantityData = quantityDataArray.getAt(iData) as BrxQuantityElementBaseData;
							if (quantityData != null)
							{
								// The cast loop index is the category, so each item is indexed
								// under the category of the slot it was found in.
								addQuantityData((EElementCategory)iElement, quantityData);
								quantityData.ParentData = this;
							}
						}
					}
				}
			}

			return ResultStatus.kOk;
		}

      //!< Add a specific piece of quantity data to one of the arrays based on its element type, but ignoring whether
      //!< the new data replaces existing data with the same key.
      public ResultStatus addQuantityData(EElementCategory elementCategory, BrxQuantityElementBaseData quantityData)
		{
			// Stays null when the item reports no quantity-id field; the item is then added to the
			// arrays without any quantity-id index entry.
			BrxIntArray intArray = null;

			// A null item returns kInvalidInput before anything is changed.
			if (quantityData == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// A category outside the list's range makes the List indexer throw
			// ArgumentOutOfRangeException; a null slot returns kInvalidInput before anything is
			// changed.
			BrxQuantityDataArray quantityDataArray = mQuantityDataArrayArray[(int)elementCategory];
			if (quantityDataArray == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// The item goes into its category array before any index entry is made.
			quantityDataArray.add(quantityData);

			// Loop over all quantity ids, adding sorted strings for each:
			quantityData.getGeneralFieldValue((int)GeneralFields.kQuantityId, ref intArray);
			// Each quantity id becomes its own sorted entry: an item carrying ids 5 and 9 is found
			// by getElementByQuantityID for either value.
			if (intArray != null)
			{
				for (int iId = 0; iId < intArray.Count; iId++)
				{
					mQuantityDataArraySortByQuantityId.insertSorted(intArray[iId], quantityData);
				}
			}

			// The in-order array takes every item that gets this far, whatever ids it has.
			mQuantityDataArraySortById.add(quantityData);

			// The Revit id is taken from the item's ElementId member; when that id is null the
			// item is left out of the element-id index.
			ElementId elemId = quantityData.ElementId.ElementId;

			if (elemId != null)
			{
				// Keyed on IntegerValue, the same key getElementByElementID looks up, so items
				// added here can be found from a Revit ElementId.
				mQuantityDataArraySortByElementId.insertSorted(elemId.IntegerValue, quantityData);
			}
			return ResultStatus.kOk;
		}

      //!< Remove all data including sorted string data and reset settings to default
      public void reset()
		{
			// Each array is emptied but kept in its slot, so the category accessors still return
			// the same objects afterwards.
			for (int iElement = 0; iElement < 31; iElement++)
			{
				if (mQuantityDataArrayArray.Count > iElement)
				{
					BrxQuantityDataArray quantityDataArray = mQuantityDataArrayArray[iElement];
					if (quantityDataArray != null)
					{
						quantityDataArray.removeAll();
					}
				}
			}

			// The three indexes are cleared as well, because they hold references to the items
			// just removed from the arrays.
			mQuantityDataArraySortByQuantityId.reset();
			mQuantityDataArraySortById.removeAll();
			mQuantityDataArraySortByElementId.reset();

			// The shared strings are cleared last; the data-id counter is left as it is.
			mSharedStringsData.reset();

			return;
		}

		/// <summary>
		/// Finds the item that carries quantity id qID through the quantity-id index filled by
		/// addQuantityData.
		/// </summary>
		public ResultStatus getElementByQuantityID(int qID, ref BrxQuantityElementBaseData quantityData)
		{
			int insertIndex = 0;
			// insertIndex is only needed to satisfy getAt's signature; its value is not used after
			// the call.
			BrxQuantityElementBaseData element = mQuantityDataArraySortByQuantityId.getAt(qID, ref insertIndex) as BrxQuantityElementBaseData;

			// quantityData is written before the null test, so on kNotFound the caller's reference
			// is set to null.
			quantityData = element;
			if (element == null)
			{
				return ResultStatus.kNotFound;
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Finds the Revit element that owns a subarea with quantity id qID by scanning subarea
		/// data directly instead of using the quantity-id index; element is written only on success
		/// and left unchanged when kNotFound comes back.
		/// </summary>
		public ResultStatus getSubareaByQuantityID(int qID, ref Element element)
		{
         //foreach of the quantity that can contain sub-areas, forloop to check if the qID are the same

         BrxQuantityDataArray quantityDataArray = null;
         // These holders are reused across every loop below and passed by ref to getFieldValue, so
         // each call hands back the array or ids of the item just asked.
         BrxQuantityDataArray quantityDataArray2 = null;
         BrxIntArray intArray = null;
         Element foundElem = null;

         // Walls are read from the kFirst slot, the slot the Walls accessor also returns; for
         // layered categories the path is element, then layers, then subareas, then the subarea's
         // quantity ids.
         int wallCount = mQuantityDataArrayArray[(int)EElementCategory.kFirst].size();
         for (int i = 0; i < wallCount; i++)
         {
            BrxWallData data = mQuantityDataArrayArray[(int)EElementCategory.kFirst].getAt(i) as BrxWallData;
            if (data != null)
            {
               // An item whose layer field comes back null is passed over, and so is a layer whose
               // subarea field comes back null.
               data.getFieldValue((int)BrxWallData.EFields.kLayers, ref quantityDataArray);
               if (quantityDataArray != null)
               {
                  int iCount = quantityDataArray.size();
                  for (int iCat = 0; iCat < iCount; iCat++)
                  {
                     BrxWallLayerData subData = quantityDataArray.getAt(iCat) as BrxWallLayerData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxWallLayerData.EFields.kSubareas, ref quantityDataArray2);

                        if (quantityDataArray2 != null)
                        {
                           int jCount = quantityDataArray2.size();
                           for (int jCat = 0; jCat < jCount; jCat++)
                           {
                              BrxWallLayerSubareaData subSubData = quantityDataArray2.getAt(jCat) as BrxWallLayerSubareaData;

                              if (subSubData != null)
                              {
                                 subSubData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, ref intArray);

                                 // The subarea matches when its quantity-id list contains qID; a
                                 // subarea can carry several ids, so Contains is used rather than
                                 // a single comparison.
                                 if (intArray != null && intArray.Contains(qID))
                                 {
                                    // On a match the owning element comes from the
                                    // BbiQuantityIdManager singleton rather than from this data;
                                    // when it yields no element the scan keeps going over the
                                    // remaining subareas and categories.
                                    BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                                    if (foundElem != null)
                                    {
                                       element = foundElem;
                                       return ResultStatus.kOk;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // Curtain mullions carry subareas directly on the item, with no layer level, so this
         // search goes one level less deep than the wall search.
         int curtainMullionCount = mQuantityDataArrayArray[(int)EElementCategory.kCurtainMullions].size();

         for (int i = 0; i < curtainMullionCount; i++)
         {
            BrxCurtainMullionData data = mQuantityDataArrayArray[(int)EElementCategory.kCurtainMullions].getAt(i) as BrxCurtainMullionData;
            if (data != null)
            {
               data.getFieldValue((int)BrxCurtainMullionData.EFields.kSubareas, ref quantityDataArray2);
               if (quantityDataArray2 != null)
               {
                  int jCount = quantityDataArray2.size();
                  for (int jCat = 0; jCat < jCount; jCat++)
                  {
                     BrxCurtainMullionSubareaData subData = quantityDataArray2.getAt(jCat) as BrxCurtainMullionSubareaData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxCurtainMullionSubareaData.EFields.kQuantityId, ref intArray);

                        if (intArray != null && intArray.Contains(qID))
                        {
                           BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                           if (foundElem != null)
                           {
                              element = foundElem;
                              return ResultStatus.kOk;
                           }
                        }
                     }
                  }
               }
            }
         }

         // Curtain panels follow the same two-level path as mullions: item, then subareas, then
         // quantity ids.
         int curtainPanelCount = mQuantityDataArrayArray[(int)EElementCategory.kCurtainPanels].size();
         for (int i = 0; i < curtainPanelCount; i++)
         {
            BrxCurtainPanelData data = mQuantityDataArrayArray[(int)EElementCategory.kCurtainPanels].getAt(i) as BrxCurtainPanelData;
            if (data != null)
            {
               data.getFieldValue((int)BrxCurtainPanelData.EFields.kSubareas, ref quantityDataArray2);
               if (quantityDataArray2 != null)
               {
                  int jCount = quantityDataArray2.size();
                  for (int jCat = 0; jCat < jCount; jCat++)
                  {
                     BrxCurtainPanelSubareaData subData = quantityDataArray2.getAt(jCat) as BrxCurtainPanelSubareaData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxCurtainPanelSubareaData.EFields.kQuantityId, ref intArray);

                        if (intArray != null && intArray.Contains(qID))
                        {
                           BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                           if (foundElem != null)
                           {
                              element = foundElem;
                              return ResultStatus.kOk;
                           }
                        }
                     }
                  }
               }
            }
         }

         // Basic ceilings are also searched on the two-level path; compound ceilings are searched
         // through their layers further down.
         int basicCeilingCount = mQuantityDataArrayArray[(int)EElementCategory.kCeilingsBasic].size();
         for (int i = 0; i < basicCeilingCount; i++)
         {
            BrxBasicCeilingData data = mQuantityDataArrayArray[(int)EElementCategory.kCeilingsBasic].getAt(i) as BrxBasicCeilingData;
            if (data != null)
            {
               data.getFieldValue((int)BrxBasicCeilingData.EFields.kSubareas, ref quantityDataArray2);
               if (quantityDataArray2 != null)
               {
                  int jCount = quantityDataArray2.size();
                  for (int jCat = 0; jCat < jCount; jCat++)
                  {
                     BrxBasicCeilingSubareaData subData = quantityDataArray2.getAt(jCat) as BrxBasicCeilingSubareaData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityId, ref intArray);

                        if (intArray != null && intArray.Contains(qID))
                        {
                           BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                           if (foundElem != null)
                           {
                              element = foundElem;
                              return ResultStatus.kOk;
                           }
                        }
                     }
                  }
               }
            }
         }

         // Floors use the three-level path: floor, then layers, then layer subareas.
         int floorCount = mQuantityDataArrayArray[(int)EElementCategory.kFloors].size();
         for (int i = 0; i < floorCount; i++)
         {
            BrxFloorData data = mQuantityDataArrayArray[(int)EElementCategory.kFloors].getAt(i) as BrxFloorData;
            if (data != null)
            {
               data.getFieldValue((int)BrxFloorData.EFields.kLayers, ref quantityDataArray);
               if (quantityDataArray != null)
               {
                  int iCount = quantityDataArray.size();
                  for (int iCat = 0; iCat < iCount; iCat++)
                  {
                     BrxFloorLayerData subData = quantityDataArray.getAt(iCat) as BrxFloorLayerData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxFloorLayerData.EFields.kSubareas, ref quantityDataArray2);

                        if (quantityDataArray2 != null)
                        {
                           int jCount = quantityDataArray2.size();
                           for (int jCat = 0; jCat < jCount; jCat++)
                           {
                              BrxFloorLayerSubareaData subSubData = quantityDataArray2.getAt(jCat) as BrxFloorLayerSubareaData;

                              if (subSubData != null)
                              {
                                 subSubData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kQuantityId, ref intArray);
                                 if (intArray != null && intArray.Contains(qID))
                                 {
                                    BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                                    if (foundElem != null)
                                    {
                                       element = foundElem;
                                       return ResultStatus.kOk;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // Compound ceilings use the three-level path through layers, unlike the basic ceilings
         // above.
         int compoundCeilingCount = mQuantityDataArrayArray[(int)EElementCategory.kCeilingsCompound].size();
         for (int i = 0; i < compoundCeilingCount; i++)
         {
            BrxCeilingData data = mQuantityDataArrayArray[(int)EElementCategory.kCeilingsCompound].getAt(i) as BrxCeilingData;
            if (data != null)
            {
               data.getFieldValue((int)BrxCeilingData.EFields.kLayers, ref quantityDataArray);
               if (quantityDataArray != null)
               {
                  int iCount = quantityDataArray.size();
                  for (int iCat = 0; iCat < iCount; iCat++)
                  {
                     BrxCeilingLayerData subData = quantityDataArray.getAt(iCat) as BrxCeilingLayerData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxCeilingLayerData.EFields.kSubareas, ref quantityDataArray2);

                        if (quantityDataArray2 != null)
                        {
                           int jCount = quantityDataArray2.size();
                           for (int jCat = 0; jCat < jCount; jCat++)
                           {
                              BrxCeilingLayerSubareaData subSubData = quantityDataArray2.getAt(jCat) as BrxCeilingLayerSubareaData;

                              if (subSubData != null)
                              {
                                 subSubData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityId, ref intArray);
                                 if (intArray != null && intArray.Contains(qID))
                                 {
                                    BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                                    if (foundElem != null)
                                    {
                                       element = foundElem;
                                       return ResultStatus.kOk;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // Foundation slabs use the three-level path through layers.
         int foundationSlabCount = mQuantityDataArrayArray[(int)EElementCategory.kFoundationSlabs].size();
         for (int i = 0; i < foundationSlabCount; i++)
         {
            BrxFoundationSlabData data = mQuantityDataArrayArray[(int)EElementCategory.kFoundationSlabs].getAt(i) as BrxFoundationSlabData;
            if (data != null)
            {
               data.getFieldValue((int)BrxFoundationSlabData.EFields.kLayers, ref quantityDataArray);
               if (quantityDataArray != null)
               {
                  int iCount = quantityDataArray.size();
                  for (int iCat = 0; iCat < iCount; iCat++)
                  {
                     BrxFoundationSlabLayerData subData = quantityDataArray.getAt(iCat) as BrxFoundationSlabLayerData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref quantityDataArray2);

                        if (quantityDataArray2 != null)
                        {
                           int jCount = quantityDataArray2.size();
                           for (int jCat = 0; jCat < jCount; jCat++)
                           {
                              BrxFoundationSlabLayerSubareaData subSubData = quantityDataArray2.getAt(jCat) as BrxFoundationSlabLayerSubareaData;

                              if (subSubData != null)
                              {
                                 subSubData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityId, ref intArray);
                                 if (intArray != null && intArray.Contains(qID))
                                 {
                                    BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                                    if (foundElem != null)
                                    {
                                       element = foundElem;
                                       return ResultStatus.kOk;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // Basic roofs use the three-level path through layers.
         int roofCount = mQuantityDataArrayArray[(int)EElementCategory.kRoofsBasic].size();
         for (int i = 0; i < roofCount; i++)
         {
            BrxRoofData data = mQuantityDataArrayArray[(int)EElementCategory.kRoofsBasic].getAt(i) as BrxRoofData;
            if (data != null)
            {
               data.getFieldValue((int)BrxRoofData.EFields.kLayers, ref quantityDataArray);
               if (quantityDataArray != null)
               {
                  int iCount = quantityDataArray.size();
                  for (int iCat = 0; iCat < iCount; iCat++)
                  {
                     BrxRoofLayerData subData = quantityDataArray.getAt(iCat) as BrxRoofLayerData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxRoofLayerData.EFields.kSubareas, ref quantityDataArray2);

                        if (quantityDataArray2 != null)
                        {
                           int jCount = quantityDataArray2.size();
                           for (int jCat = 0; jCat < jCount; jCat++)
                           {
                              BrxRoofLayerSubareaData subSubData = quantityDataArray2.getAt(jCat) as BrxRoofLayerSubareaData;

                              if (subSubData != null)
                              {
                                 subSubData.getFieldValue((int)BrxRoofLayerSubareaData.EFields.kQuantityId, ref intArray);
                                 if (intArray != null && intArray.Contains(qID))
                                 {
                                    BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                                    if (foundElem != null)
                                    {
                                       element = foundElem;
                                       return ResultStatus.kOk;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // Soffits are the last category searched, again on the three-level path.
         int roofSoffitCount = mQuantityDataArrayArray[(int)EElementCategory.kRoofsSoffit].size();
         for (int i = 0; i < roofSoffitCount; i++)
         {
            BrxRoofSoffitData data = mQuantityDataArrayArray[(int)EElementCategory.kRoofsSoffit].getAt(i) as BrxRoofSoffitData;
            if (data != null)
            {
               data.getFieldValue((int)BrxRoofSoffitData.EFields.kLayers, ref quantityDataArray);
               if (quantityDataArray != null)
               {
                  int iCount = quantityDataArray.size();
                  for (int iCat = 0; iCat < iCount; iCat++)
                  {
                     BrxRoofSoffitLayerData subData = quantityDataArray.getAt(iCat) as BrxRoofSoffitLayerData;
                     if (subData != null)
                     {
                        subData.getFieldValue((int)BrxRoofSoffitLayerData.EFields.kSubareas, ref quantityDataArray2);

                        if (quantityDataArray2 != null)
                        {
                           int jCount = quantityDataArray2.size();
                           for (int jCat = 0; jCat < jCount; jCat++)
                           {
                              BrxRoofSoffitLayerSubareaData subSubData = quantityDataArray2.getAt(jCat) as BrxRoofSoffitLayerSubareaData;

                              if (subSubData != null)
                              {
                                 subSubData.getFieldValue((int)BrxRoofSoffitLayerSubareaData.EFields.kQuantityId, ref intArray);
                                 if (intArray != null && intArray.Contains(qID))
                                 {
                                    BrxBbiQuantityIdManager.instance().getOwningElementFromId(qID, ref foundElem);
                                    if (foundElem != null)
                                    {
                                       element = foundElem;
                                       return ResultStatus.kOk;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // Reached when no subarea in the searched categories carries qID, or when the manager
         // returned no owning element for every match.
         return ResultStatus.kNotFound;
		}

      //!< Get the quantity data with the given Id from the appropriate array
      public ResultStatus getElementByID(int nId, ref BrxQuantityElementBaseData quantityData)
		{
			// Looks nId up in the array that addQuantityData appends every item to; a null or
			// mistyped result becomes kNotFound.
			BrxQuantityElementBaseData element = mQuantityDataArraySortById.get(nId) as BrxQuantityElementBaseData;

			// quantityData is overwritten before the test, so it is null on kNotFound.
			quantityData = element;
			if (element == null)
			{
				return ResultStatus.kNotFound;
			}

			return ResultStatus.kOk;
		}

      //!< Get whether or not a specific quantity data object is stored for the given Revit element
      public ResultStatus getElementByElementID(ElementId elemId, ref BrxQuantityElementBaseData quantityData)
		{
			int insertIndex = 0;

			// A null id returns kInvalidInput and leaves quantityData untouched.
			if (elemId == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// Uses IntegerValue, the same key addQuantityData stores, so an item added while its
			// ElementId was null cannot be found here.
			BrxQuantityElementBaseData element = mQuantityDataArraySortByElementId.getAt(elemId.IntegerValue, ref insertIndex) as BrxQuantityElementBaseData;

			// Set before the null test, so the caller's reference is null on kNotFound.
			quantityData = element;
			if (element == null)
			{
				return ResultStatus.kNotFound;
			}

			return ResultStatus.kOk;
		}

      //!< Get the data array of wall types
      public BrxQuantityDataArray Walls
		{
			get
			{
				// Walls live in the kFirst slot, the same slot getSubareaByQuantityID scans for
				// wall layers and subareas.
				return mQuantityDataArrayArray[(int)EElementCategory.kFirst];
			}
		}

      //!< Get the data array of multi element part types
      public BrxQuantityDataArray MultiElementParts
      {
         get
         {
            return mQuantityDataArrayArray[(int)EElementCategory.kMultiElementParts];
         }
      }

      //!< Get the data array of window types
      public BrxQuantityDataArray Windows
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kWindows];
			}
		}

      //!< Get the data array of door types
      public BrxQuantityDataArray Doors
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kDoors];
			}
		}

      //!< Get the data array of opening types
      public BrxQuantityDataArray Openings
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kOpenings];
			}
		}

      //!< Get the data array of curtain wall types
      public BrxQuantityDataArray CurtainWalls
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kCurtainWalls];
			}
		}

      //!< Get the data array of curtain mullion types
      public BrxQuantityDataArray CurtainMullions
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kCurtainMullions];
			}
		}

      //!< Get the data array of curtain wall system types
      public BrxQuantityDataArray CurtainSystems
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kCurtainSystems];
			}
		}

      //!< Get the data array of curtain panel types
      public BrxQuantityDataArray CurtainPanels
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kCurtainPanels];
			}
		}

      //!< Get the data array of stacked walls
      public BrxQuantityDataArray StackedWalls
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kStackedWalls];
			}
		}

      //!< Get the data array of floor types
      public BrxQuantityDataArray Floors
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kFloors];
			}
		}

      //!< Get the data array of column types
      public BrxQuantityDataArray Columns
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kColumns];
			}
		}

      //!< Get the data array of structural column types
      public BrxQuantityDataArray StructuralColumns
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kStructuralColumns];
			}
		}

      //!< Get the data array of structural framing types
      public BrxQuantityDataArray StructuralFramings
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kStructuralFramings];
			}
		}

      //!< Get the data array of truss types
      public BrxQuantityDataArray Trusses
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kTrusses];
			}
		}

      //!< Get the data array of beam system types
      public BrxQuantityDataArray BeamSystems
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kBeamSystems];
			}
		}

      //!< Get the data array of basic ceiling types
      public BrxQuantityDataArray CeilingsBasic
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kCeilingsBasic];
			}
		}

      //!< Get the data array of advanced ceiling types
      public BrxQuantityDataArray CeilingsCompound
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kCeilingsCompound];
			}
		}

      //!< Get the data array of basic roof types
      public BrxQuantityDataArray RoofsBasic
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kRoofsBasic];
			}
		}

      //!< Get the data array of glazed roof types
      public BrxQuantityDataArray RoofsGlazing
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kRoofsGlazing];
			}
		}

      //!< Get the data array of eave types
      public BrxQuantityDataArray RoofsSoffit
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kRoofsSoffit];
			}
		}

      //!< Get the data array of foundation slab types
      public BrxQuantityDataArray FoundationSlabs
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kFoundationSlabs];
			}
		}

      //!< Get the data array of foundation types
      public BrxQuantityDataArray IsolatedFoundations
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kIsolatedFoundations];
			}
		}

      //!< Get the data array of stairs
      public BrxQuantityDataArray Stairs
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kStairs];
			}
		}

      //!< Get the data array of ramp types
      public BrxQuantityDataArray Ramps
		{
			get
			{
				return mQuantityDataArrayArray[(int)EElementCategory.kRamps];
			}
		}

      //!< Get the data array of railing types
      public BrxQuantityDataArray Railings
      {
         get
         {
            return mQuantityDataArrayArray[(int)EElementCategory.kRailings];
         }
      }

      //!< Number data sequentially as they come in
      public int NextDataID
		{
			get
			{
				// Each read hands out the current value and then increments it: starting from 0,
				// two reads return 0 and then 1, so reading the property changes state.
				return mnNextDataID++;
			}
		}

		//!< allows access to the elements of the instance array data
		[IndexerName("QuantityDataArray")]
		public BrxQuantityDataArray this[EElementCategory at]
		{
			// IndexerName makes the compiled indexer property carry the name QuantityDataArray; a
			// value at or above the list's count throws ArgumentOutOfRangeException from the List.
			get
			{
				return mQuantityDataArrayArray[(int)at];
			}
		}

      //!< Get the total number of calculated elements - used at the start of a mesh update operation.
      public int TotalCalculatedElements
		{
			get
			{
				// Counts only the top-level items in each category array; layers and subareas held
				// inside those items are not added.
				int iCount = 0;
				foreach (BrxQuantityDataArray iter in mQuantityDataArrayArray)
				{
					if (iter != null)
					{
						// Null slots are skipped, so with 3 walls, 2 doors and every other array
						// empty the total is 5.
						iCount += iter.size();
					}
				}

				return iCount;
			}
		}

      //!< Shared string data PER BUILDINGBOOK
      public BrxSharedStringsData SharedStringsData
		{
			get
			{
				// Returns the same instance for the object's lifetime, since copyFrom and reset
				// work on it in place.
				return mSharedStringsData;
			}
		}

		//!<	handle process corrupted exceptions dispose for MSDN C++ 2005 destruction semantics
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			// With disposing false nothing is released.
			if (disposing)
			{
				// Each release sits in the finally of the one before, so an exception from bob or
				// an earlier Dispose still lets the later ones run, in the order bob, shared
				// strings, element-id index, in-order array, quantity-id index.
				try
				{
					bob();
				}
				finally
				{
					try
					{
						mSharedStringsData.Dispose();
					}
					finally
					{
						try
						{
							mQuantityDataArraySortByElementId.Dispose();
						}
						finally
						{
							try
							{
								mQuantityDataArraySortById.Dispose();
							}
							finally
							{
								try
								{
									mQuantityDataArraySortByQuantityId.Dispose();
								}
								finally
								{
								}
							}
						}
					}
				}
			}
		}

		//!< IDispose
		public void Dispose()
		{
			// Runs the full release path through Dispose(true).
			Dispose(true);
			// Tells the garbage collector not to run a finalizer for this object, since Dispose
			// has already done the release.
			GC.SuppressFinalize(this);
		}
	}
}
