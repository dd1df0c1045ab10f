/*
 * Builds the grouped output tables for floors and columns from a building's calculation data, as
 * two methods of the partial BrxOutputManager class. Each method empties its output array and
 * walks the stored element data in order. It skips entries whose exclusion field is set and files
 * each remaining element under a level node, then a type or family node, then a third grouping
 * node. When adding an element to the leaf array does not return kOk, the element is merged into
 * the entry at the returned index: counts are summed and ID and string lists are appended, for the
 * element and for its layers or subareas. The two methods share no state, and each returns the
 * status of the last call it made.
 */
using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
  {
    /**
     * Method goes through all the floor data of the building.
     * 
     * \param [in]   typeData           Calculation data of the current project
     * \param [out]  floorDataArr       Entire calculation data by floors
     * 
     * \return              Calculation status
     */
    public Jalranix.BrxEnums.ResultStatus computeFloorOutputData(
      BrxBuildingBookCalculationTypeData typeData,
      BrxOutputLevelDataArray floorDataArr
    )
    {
      // Any missing input, including the resource managers checked below, returns before the
      // output array is touched, so a failed call leaves floorDataArr as it was.
      if (typeData == null)
        return BrxEnums.ResultStatus.kInvalidData;

      if (typeData.BuildingData == null)
        return BrxEnums.ResultStatus.kInvalidData;

      if (typeData.BuildingData.Floors == null)
        return BrxEnums.ResultStatus.kInvalidData;

      if (floorDataArr == null)
        return BrxEnums.ResultStatus.kInvalidData;

      // Stays kOk only when the floor list is empty; otherwise later calls overwrite it, so the
      // value returned is the status of the last call made, not a summary over all floors.
      BrxEnums.ResultStatus lStatus = BrxEnums.ResultStatus.kOk;

      // Resource manager
      BrxResourceManager lResourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
      // This manager supplies the localized placeholder used as the level and type name of floors
      // whose element can no longer be found.
      if (lResourceManager == null)
      {
        return BrxEnums.ResultStatus.kInvalidData;
      }
      // Resource manager for Revit strings
      BrxResourceManager lResMgrRevit = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
      // A null result here also aborts before the output array is cleared.
      if (lResMgrRevit == null)
      {
        return BrxEnums.ResultStatus.kInvalidData;
      }
      //Clear Output data.
      floorDataArr.removeAll();

      // Declared once outside the loop, so each keeps the value from the previous floor until a
      // branch below assigns it again.
      Element lElementType = null;
      string lFloorTypeString = null;
      string lFunctionString = null;
      string lStructuralUsage = null;

      //Go through stored Floor Data.
      for (int i = 0; i < typeData.BuildingData.Floors.size(); i++)
      {
        // Entries that are not BrxFloorData cast to null and are skipped.
        BrxFloorData lFloorData = typeData.BuildingData.Floors.getAt(i) as Jalranix.BrxData.BrxFloorData;
        if (lFloorData != null)
        {

          // Check if this element is excluded
          bool boolValue = false;
          // Only entries whose field 6 reads false go on; the status of this read is stored but
          // not tested.
          lStatus = lFloorData.getFieldValue(6, ref boolValue);
          if (!boolValue)
          {
            // A null element means the stored ID no longer resolves to an element in the model.
            Element lElement = lFloorData.ElementId.getElement();
            string l_FloorLevelString;
            if (lElement != null)
            {
              // The level string is the key of the first tree level, so all floors on one level
              // share one BrxOutputLevelData.
              l_FloorLevelString = BrxUtil.getLevelAsString(lElement);
              lElementType = BrxElementId.getElement(lElement.GetTypeId());
              if (lElementType != null)
                lFloorTypeString = lElementType.Name;
            }
            else
            {
              // Both keys use the same placeholder, so every floor whose element is gone is
              // grouped under one level node and one type node, and later under usage "---".
              l_FloorLevelString = lResourceManager.getString("FieldValue_DeletedElement");
              lFloorTypeString = lResourceManager.getString("FieldValue_DeletedElement");
            }
            //First node by Level
            int index = 0;
            BrxOutputLevelData lLevelData;
            // find returns whether a node with this key exists and, if so, sets index to its
            // position; a new level node is appended only when it is absent. index is then reused
            // as the output of every later find and add for this floor.
            if (floorDataArr.find(l_FloorLevelString, ref index) == false)
            {
              lLevelData = new BrxOutputLevelData(l_FloorLevelString);
              floorDataArr.add(lLevelData);
            }
            else
            {
              lLevelData = floorDataArr.getAt(index) as Jalranix.BrxData.BrxOutputLevelData;
            }

            // A failed cast at index skips the rest of the work for this floor.
            if (lLevelData != null)
            {
              //Second node by type family
              if (lLevelData.Items != null)
              {
                BrxOutputItemData lFloorFamilyData;
                // The type node is created once per distinct type name under a level; its type
                // mark and function are read only at that moment, from the type of the floor that
                // creates it.
                if (lLevelData.Items.find(lFloorTypeString, ref index) == false)
                {
                  //Parameters
                  string l_TypeMark = "";

                  // Get function and type mark of the type
                  if (lElementType != null)
                  {
                    // The function is stored as an integer and converted through the WallFunction
                    // enum; a parameter with no value gives an empty string, a missing parameter
                    // gives "---".
                    Parameter lFunctionParam = lElementType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                    if (lFunctionParam != null)
                    {
                      if (lFunctionParam.HasValue)
                        BrxUtil.convertWallFunctionToString((WallFunction)lFunctionParam.AsInteger(), ref lFunctionString);
                      else
                        lFunctionString = "";
                    }
                    else
                    {
                      lFunctionString = "---";
                    }
                    //Get type mark if it is available and put as additional data
                    Parameter lTypeMarkParam = lElementType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                    // A type without the type mark parameter shows "---" in that column.
                    if (lTypeMarkParam != null)
                    {
                      l_TypeMark = lTypeMarkParam.AsString();
                    }
                    else
                    {
                      l_TypeMark = "---";
                    }
                  }
                  else
                  {
                    // Without a type element both extra columns show "---".
                    l_TypeMark = "---";
                    lFunctionString = "---";
                  }

                  // The node is keyed by the type name, with type mark and function as its two
                  // extra columns.
                  lFloorFamilyData = new BrxOutputItemData(lFloorTypeString, l_TypeMark, lFunctionString);
                  lLevelData.Items.add(lFloorFamilyData);
                }
                else
                {
                  lFloorFamilyData = lLevelData.Items.getAt(index) as Jalranix.BrxData.BrxOutputItemData;
                }

                if (lFloorFamilyData != null)
                {
                  //  Third node by structural usage
                  if (lElement is Floor)
                  {
                    // Only Floor instances read FLOOR_PARAM_IS_STRUCTURAL, whose integer is turned
                    // into display text by the slab converter; a null element or any other element
                    // class falls to "---".
                    Parameter lParameter = lElement.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                    if (lParameter != null)
                    {
                      BrxUtil.convertSlabStructuralToString(lParameter.AsInteger(), ref lStructuralUsage);
                    }
                  }
                  else
                  {
                    lStructuralUsage = "---";
                  }

                  BrxOutputItemData lFloorTypeData;
                  // Third level: one node per structural usage string under each type node, found
                  // or appended like the levels above.
                  if (lFloorFamilyData.QuantityDataArray.find(lStructuralUsage, ref index) == false)
                  {
                    lFloorTypeData = new BrxOutputItemData(lStructuralUsage);
                    lFloorFamilyData.QuantityDataArray.add(lFloorTypeData);
                  }
                  else
                  {
                    lFloorTypeData = lFloorFamilyData.QuantityDataArray.getAt(index) as Jalranix.BrxData.BrxOutputItemData;
                  }

                  if (lFloorTypeData != null)
                  {
                    //  Filling BrxOutputItemData from BrxFloorData

                    BrxFloorData lFloorClone;
                    bool lNewitem;
                    Jalranix.BrxData.BrxOutputExtraData lExtraData;
                    // add returns kOk when the floor data is appended as a new entry; any other
                    // status is taken to mean an equal entry already sits at index, and this floor
                    // is merged into it. For example, three matching floors on one level, type and
                    // usage leave one entry whose Count is incremented three times.
                    lStatus = lFloorTypeData.QuantityDataArray.add(lFloorData, ref index);
                    if (lStatus != BrxEnums.ResultStatus.kOk)
                    {
                      // The existing entry holds the ExtraData into which this floor's values are
                      // merged.
                      lFloorClone = lFloorTypeData.QuantityDataArray.getAt(index) as BrxFloorData;
                      lExtraData = lFloorClone.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                      lNewitem = false;
                    }
                    else
                    {
                      lFloorClone = null;
                      lNewitem = true;
                      // A newly appended entry keeps the totals on its own ExtraData.
                      lExtraData = lFloorData.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                    }

                    if (lExtraData == null)
                    {
                      // Missing ExtraData is created and attached to whichever entry holds the
                      // totals.
                      lExtraData = new Jalranix.BrxData.BrxOutputExtraData();
                      if (lNewitem)
                      {
                        lFloorData.ExtraData = lExtraData;
                      }
                      else
                      {
                        lFloorClone.ExtraData = lExtraData;
                      }
                      if (lExtraData == null)
                      {
                        continue;
                      }
                    }

                    if (lNewitem == true)
                    {
                      // Only a new entry is reset; a merge keeps the totals already gathered.
                      lExtraData.reset();
                    }
                    // One increment per floor that reaches this entry, so Count tracks how many
                    // floors were merged into it.
                    lExtraData.Count = lExtraData.Count + 1;

                    BrxIntArray llHostIDs = null;
                    BrxIntArray llIDs = null;
                    // Field 8 is read into the host-ID list and field 7 into the ID list; either
                    // may come back null.
                    lFloorData.getFieldValue(8, ref llHostIDs);
                    lFloorData.getFieldValue(7, ref llIDs);
                    // A new entry replaces both ID lists and empties its nomenclature strings; a
                    // merged floor appends to the lists of the existing entry.
                    if (lNewitem == true)
                    {
                      if (llHostIDs != null)
                      {
                        lExtraData.HostIDs.Clear();
                        lExtraData.HostIDs.addRange(llHostIDs, true);
                      }
                      else
                      {
                        lExtraData.HostIDs.Clear();
                      }

                      if (llIDs != null)
                      {
                        lExtraData.IDs.Clear();
                        lExtraData.IDs.addRange(llIDs, true);
                      }
                      else
                      {
                        lExtraData.IDs.Clear();
                      }

                      lExtraData.Strings.clear();
                    }
                    else
                    {
                      // On a merge a null array clears the list, dropping IDs gathered from
                      // earlier floors of this entry.
                      if (llHostIDs != null)
                        lExtraData.HostIDs.addRange(llHostIDs, true);
                      else
                        lExtraData.HostIDs.Clear();

                      if (llIDs != null)
                        lExtraData.IDs.addRange(llIDs, true);
                      else
                        lExtraData.IDs.Clear();
                    }
                    string LNomenclature = null;
                    Jalranix.BrxData.BrxBbiQuantityIdData lBrxBbiQuantityIdData = null;
                    // Field 0 gives the nomenclature string stored with the quantity ID of the
                    // floor element.
                    lFloorData.getFieldValue(0, ref LNomenclature);
                    // The two checks below test this lookup status, so the instance-comment entry
                    // is stored only when a quantity ID was found.
                    lStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lFloorData.ElementId.ElementId, ref lBrxBbiQuantityIdData);

                    if (lStatus == BrxEnums.ResultStatus.kOk && lBrxBbiQuantityIdData != null)
                    {
                      // insertSorted keeps Strings ordered by the shared string comparer; without
                      // an ID the nomenclature is still inserted, with a null ID.
                      lExtraData.Strings.insertSorted(LNomenclature, lBrxBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                    }
                    else
                    {
                      lExtraData.Strings.insertSorted(LNomenclature, null, BrxStringArray.getStringComparer());
                    }

                    // The floor's instance comments, or a single space when there are none or the
                    // element is gone, go into ExtraStrings under the same quantity ID.
                    LNomenclature = " ";
                    if (lElement != null)
                    {
                      Parameter lMarkParameter = lElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                      if (lMarkParameter != null && lMarkParameter.HasValue)
                      {
                        LNomenclature = lMarkParameter.AsString();
                      }
                    }
                    if (lStatus == BrxEnums.ResultStatus.kOk && lBrxBbiQuantityIdData != null)
                    {
                      lExtraData.ExtraStrings.insertSorted(LNomenclature, lBrxBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                    }

                    //Go through the extra data.

                    BrxQuantityDataArray lQuantityDataArray = null;
                    // Field 1 of the floor holds its layers; on a merge the layers of the existing
                    // entry are read too, so the two can be paired by position.
                    lStatus = lFloorData.getFieldValue(1, ref lQuantityDataArray);
                    if (lQuantityDataArray != null)
                    {
                      BrxQuantityDataArray lQuantityDataArray2 = null;
                      if (lFloorClone != null)
                      {
                        lStatus = lFloorClone.getFieldValue(1, ref lQuantityDataArray2);
                        // This continue belongs to the floor loop, so a merged floor whose
                        // existing entry has no layer array gets no layer or subarea totals.
                        if (lQuantityDataArray2 == null)
                          continue;
                      }
                      else
                      {
                        lQuantityDataArray2 = null;
                      }
                      for (int j = 0; j < lQuantityDataArray.size(); j++)
                      {
                        BrxFloorLayerData lFloorLayerData = lQuantityDataArray.getAt(j) as Jalranix.BrxData.BrxFloorLayerData;
                        if (lFloorLayerData != null)
                        {
                          BrxFloorLayerData lFloorLayerClone;
                          // Layer j of this floor is paired with layer j of the existing entry;
                          // when the existing entry has fewer layers, no clone is used and this
                          // layer's own data holds the totals.
                          if (lQuantityDataArray2 != null && lQuantityDataArray2.size() > j)
                          {
                            lFloorLayerClone = lQuantityDataArray2.getAt(j) as BrxFloorLayerData;
                            // A layer of another type at that position skips only this layer.
                            if (lFloorLayerClone == null)
                              continue;
                          }
                          else
                          {
                            lFloorLayerClone = null;
                          }

                          BrxQuantityDataArray lQuantityDataArray3 = null;
                          // Field 1 of a layer holds its subareas, paired by position k with those
                          // of the matching existing layer in the same way.
                          lStatus = lFloorLayerData.getFieldValue(1, ref lQuantityDataArray3);
                          if (lQuantityDataArray3 != null)
                          {
                            BrxQuantityDataArray lQuantityDataArray4 = null;
                            if (lFloorLayerClone != null)
                            {
                              lStatus = lFloorLayerClone.getFieldValue(1, ref lQuantityDataArray4);
                              if (lQuantityDataArray4 == null)
                                continue;
                            }
                            else
                            {
                              lQuantityDataArray4 = null;
                            }
                            for (int k = 0; k < lQuantityDataArray3.size(); k++)
                            {
                              Jalranix.BrxData.BrxFloorLayerSubareaData lFloorLayerSubareaData = lQuantityDataArray3.getAt(k) as Jalranix.BrxData.BrxFloorLayerSubareaData;
                              if (lFloorLayerSubareaData != null)
                              {
                                Jalranix.BrxData.BrxFloorLayerSubareaData lFloorLayerSubareaClone = null;
                                if (lQuantityDataArray4 != null && lQuantityDataArray4.size() > k)
                                {
                                  lFloorLayerSubareaClone = lQuantityDataArray4.getAt(k) as BrxFloorLayerSubareaData;
                                  if (lFloorLayerSubareaClone == null)
                                    continue;
                                }
                                // From here lExtraData refers to the subarea, not the floor; the
                                // floor's ExtraData was finished above.
                                if (lNewitem)
                                {
                                  lExtraData = new Jalranix.BrxData.BrxOutputExtraData();
                                  // A new entry's subarea gets fresh ExtraData whose Count is the
                                  // number of IDs in its field 8, e.g. 4 IDs give Count 4, and no
                                  // array gives Count 0.
                                  lFloorLayerSubareaData.getFieldValue(8, ref llIDs);
                                  if (llIDs != null)
                                  {
                                    lExtraData.Count = llIDs.Count;
                                    lExtraData.IDs.Clear();
                                    lExtraData.IDs.addRange(llIDs, true);
                                  }
                                  else
                                  {
                                    lExtraData.Count = 0;
                                    lExtraData.IDs.Clear();
                                  }

                                  lFloorLayerSubareaData.ExtraData = lExtraData;
                                }
                                else
                                {
                                  if (lFloorLayerSubareaClone != null)
                                  {
                                    // On a merge the totals live on the paired existing subarea
                                    // when there is one, otherwise on this subarea's own
                                    // ExtraData; when that is missing the subarea is skipped.
                                    lExtraData = lFloorLayerSubareaClone.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                                  }
                                  else
                                  {
                                    lExtraData = lFloorLayerSubareaData.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                                  }
                                  if (lExtraData == null)
                                    continue;

                                  lFloorLayerSubareaData.getFieldValue(8, ref llIDs);
                                  if (llIDs != null)
                                  {
                                    // Counts add up, e.g. 2 IDs already counted plus 3 new ones
                                    // give Count 5; a null ID array instead resets Count to 0 and
                                    // clears the list.
                                    lExtraData.Count = llIDs.Count + lExtraData.Count;
                                    lExtraData.IDs.addRange(llIDs, true);
                                  }
                                  else
                                  {
                                    lExtraData.Count = 0;
                                    lExtraData.IDs.Clear();
                                  }
                                }

                                int lCtWallRole = -1;
                                // Field 10 decides how the subarea's strings are filled: when it
                                // reads 3, a single "---" entry with ID -1 is inserted instead of
                                // per-element strings.
                                lStatus = lFloorLayerSubareaData.getFieldValue(10, ref lCtWallRole);
                                if (lCtWallRole == 3)
                                {
                                  lExtraData.Strings.insertSorted("---", -1, BrxStringArray.getStringComparer());
                                }
                                else
                                {
                                  // Each element of the subarea adds its instance comments, or a
                                  // space, under its own quantity ID; elements whose lookup fails
                                  // add nothing.
                                  for (int z = 0; z < lFloorLayerSubareaData.ElementIds.Size; z++)
                                  {
                                    Element lElement1 = lFloorLayerSubareaData.ElementIds.getElementAt(z);
                                    if (lElement1 != null)
                                    {
                                      Parameter lMarkParameter = lElement1.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                      if (lMarkParameter != null && lMarkParameter.HasValue)
                                      {
                                        LNomenclature = lMarkParameter.AsString();
                                      }
                                      else
                                      {
                                        LNomenclature = " ";
                                      }
                                      lStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lElement1.Id, ref lBrxBbiQuantityIdData);
                                      if (lStatus == BrxEnums.ResultStatus.kOk && lBrxBbiQuantityIdData != null)
                                      {
                                        lExtraData.Strings.insertSorted(LNomenclature, lBrxBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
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
                  }
                }
              }
            }
          }
        }
      }
      // The returned status is whatever the last field read or quantity-ID lookup gave, or kOk for
      // an empty floor list.
      return lStatus;
    }


    /**
    * Method goes through all the column data of the building.
    * 
    * \param [in]   typeData            Calculation data of the current project
    * \param [in]   bStructuralColumn   True to use the structural columns
    * \param [out]  columnDataArr       Entire calculation data by Columns
    * 
    * \return              Calculation status
    */
    public Jalranix.BrxEnums.ResultStatus computeColumnOutputData(
      BrxBuildingBookCalculationTypeData typeData,
      bool bStructuralColumn,
      BrxOutputLevelDataArray columnDataArr
    )
    {
      // Only the list selected by bStructuralColumn must exist; the other list may be null.
      if (bStructuralColumn){
        if (typeData.BuildingData.StructuralColumns == null){
          return BrxEnums.ResultStatus.kInvalidData;
        }
      }
      else{
        if (typeData.BuildingData.Columns == null){
          return BrxEnums.ResultStatus.kInvalidData;
        }
      }

      // As in the floor method, all checks run before columnDataArr is cleared.
      if (columnDataArr == null)
        return BrxEnums.ResultStatus.kInvalidData;

      BrxEnums.ResultStatus lStatus = BrxEnums.ResultStatus.kOk;

      // Resource manager
      BrxResourceManager lResourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
      // The localized deleted-element placeholder is taken from this manager.
      if (lResourceManager == null)
      {
        return BrxEnums.ResultStatus.kInvalidData;
      }
      // Resource manager for Revit strings
      BrxResourceManager lResMgrRevit = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
      if (lResMgrRevit == null)
      {
        return BrxEnums.ResultStatus.kInvalidData;
      }
      //Clear Output data.
      columnDataArr.removeAll();
      // The tree building below runs on either the structural or the non-structural column list,
      // chosen once here.
      BrxQuantityDataArray lBrxOutputData;
      if (bStructuralColumn)
        lBrxOutputData = typeData.BuildingData.StructuralColumns;
      else
        lBrxOutputData = typeData.BuildingData.Columns;

      // Declared outside the loop, so each keeps the value from the previous column until a branch
      // below assigns it again.
      Element lElementType = null;
      string lColumnTypeString = null;

      //Go through stored column Data.
      for (int i = 0; i < lBrxOutputData.size(); i++)
      {
        BrxColumnData lColumnData = lBrxOutputData.getAt(i) as Jalranix.BrxData.BrxColumnData;
        if (lColumnData != null)
        {
          // Check if this element is excluded
          bool boolValue = false;
          // For columns the exclusion flag is field 2, not 6 as for floors; only entries where it
          // reads false are processed.
          lStatus = lColumnData.getFieldValue(2, ref boolValue);
          if (!boolValue)
          {
            Element lElement = lColumnData.ElementId.getElement();
            string l_ColumnLevelString;
            string l_ColumnFamily;
            if (lElement != null)
            {
              l_ColumnLevelString = BrxUtil.getLevelAsString(lElement);
              lElementType = BrxElementId.getElement(lElement.GetTypeId());
              if (lElementType != null)
                lColumnTypeString = lElementType.Name;
              // The family name from the column data is the key of the second tree level, so
              // columns group by level, then family, then type.
              l_ColumnFamily = lColumnData.getFamily();
            }
            else
            {
              // All three keys share one placeholder, so columns whose element is gone collect
              // under a single level, family and type path.
              l_ColumnLevelString = lResourceManager.getString("FieldValue_DeletedElement");
              lColumnTypeString = lResourceManager.getString("FieldValue_DeletedElement");
              l_ColumnFamily = lResourceManager.getString("FieldValue_DeletedElement");
            }
            //First node by Level
            int index = 0;
            BrxOutputLevelData lLevelData;
            // Level nodes are found or appended exactly as for floors.
            if (columnDataArr.find(l_ColumnLevelString, ref index) == false)
            {
              lLevelData = new BrxOutputLevelData(l_ColumnLevelString);
              columnDataArr.add(lLevelData);
            }
            else
            {
              lLevelData = columnDataArr.getAt(index) as Jalranix.BrxData.BrxOutputLevelData;
            }

            if (lLevelData != null)
            {
              //Second node by column family
              if (lLevelData.Items != null)
              {
                BrxOutputItemData lFamilyItemData;
                // Family nodes carry no type mark or function, so both extra columns are empty
                // strings.
                if (lLevelData.Items.find(l_ColumnFamily, ref index) == false)
                {
                  string l_Empty = "";
                  lFamilyItemData = new BrxOutputItemData(l_ColumnFamily, l_Empty, l_Empty);
                  lLevelData.Items.add(lFamilyItemData);
                }
                else
                {
                  lFamilyItemData = lLevelData.Items.getAt(index) as Jalranix.BrxData.BrxOutputItemData;
                }

                if (lFamilyItemData != null)
                {
                  //  Third node by column type
                  BrxOutputItemData lColumnFamilyData;
                  // The third level is the type name; its type mark is read only when the node is
                  // first created, and its function column stays empty.
                  if (lFamilyItemData.QuantityDataArray.find(lColumnTypeString, ref index) == false)
                  {
                    //Parameters
                    string l_TypeMark;

                    // Get type mark
                    if (lElementType != null)
                    {
                      Parameter lTypeMarkParam = lElementType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);
                      if (lTypeMarkParam != null)
                      {
                        l_TypeMark = lTypeMarkParam.AsString();
                      }
                      else
                      {
                        l_TypeMark = "---";
                      }
                    }
                    else
                    {
                      l_TypeMark = "---";
                    }

                    lColumnFamilyData = new BrxOutputItemData(lColumnTypeString, l_TypeMark, "");
                    lFamilyItemData.QuantityDataArray.add(lColumnFamilyData);
                  }
                  else
                  {
                    lColumnFamilyData = lFamilyItemData.QuantityDataArray.getAt(index) as Jalranix.BrxData.BrxOutputItemData;
                  }

                  if (lColumnFamilyData != null)
                  {
                    //  Filling BrxOutputItemData from BrxColumnData

                    BrxColumnData lColumnClone;
                    bool lNewitem;
                    Jalranix.BrxData.BrxOutputExtraData lExtraData;
                    // Same merge rule as for floors: kOk appends a new entry, and any other status
                    // merges this column into the entry at index, whose ExtraData gathers the
                    // totals.
                    lStatus = lColumnFamilyData.QuantityDataArray.add(lColumnData, ref index);
                    if (lStatus != BrxEnums.ResultStatus.kOk)
                    {
                      lColumnClone = lColumnFamilyData.QuantityDataArray.getAt(index) as BrxColumnData;
                      lExtraData = lColumnClone.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                      lNewitem = false;
                    }
                    else
                    {
                      lColumnClone = null;
                      lNewitem = true;
                      lExtraData = lColumnData.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                    }

                    // Missing ExtraData is created on the entry that holds the totals.
                    if (lExtraData == null)
                    {
                      lExtraData = new Jalranix.BrxData.BrxOutputExtraData();
                      if (lNewitem)
                      {
                        lColumnData.ExtraData = lExtraData;
                      }
                      else
                      {
                        lColumnClone.ExtraData = lExtraData;
                      }
                      if (lExtraData == null)
                      {
                        continue;
                      }
                    }

                    // Only a new entry is reset; every column that reaches the entry adds one to
                    // Count.
                    if (lNewitem == true)
                    {
                      lExtraData.reset();
                    }
                    lExtraData.Count = lExtraData.Count + 1;

                    BrxIntArray llHostIDs = null;
                    BrxIntArray llIDs = null;
                    // Field 8 feeds the host-ID list and field 7 the ID list; they are replaced on
                    // a new entry and appended on a merge, where a null array clears the list.
                    lColumnData.getFieldValue(8, ref llHostIDs);
                    lColumnData.getFieldValue(7, ref llIDs);
                    if (lNewitem == true)
                    {
                      if (llHostIDs != null)
                      {
                        lExtraData.HostIDs.Clear();
                        lExtraData.HostIDs.addRange(llHostIDs, true);
                      }
                      else
                      {
                        lExtraData.HostIDs.Clear();
                      }

                      if (llIDs != null)
                      {
                        lExtraData.IDs.Clear();
                        lExtraData.IDs.addRange(llIDs, true);
                      }
                      else
                      {
                        lExtraData.IDs.Clear();
                      }

                      lExtraData.Strings.clear();
                    }
                    else
                    {
                      if (llHostIDs != null)
                        lExtraData.HostIDs.addRange(llHostIDs, true);
                      else
                        lExtraData.HostIDs.Clear();

                      if (llIDs != null)
                        lExtraData.IDs.addRange(llIDs, true);
                      else
                        lExtraData.IDs.Clear();
                    }
                    string LNomenclature = null;
                    Jalranix.BrxData.BrxBbiQuantityIdData lBrxBbiQuantityIdData = null;
                    // The nomenclature from field 0 is stored with the column's quantity ID, or
                    // with a null ID when the lookup fails; instance comments go to ExtraStrings
                    // only when an ID was found.
                    lColumnData.getFieldValue(0, ref LNomenclature);
                    lStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lColumnData.ElementId.ElementId, ref lBrxBbiQuantityIdData);

                    if (lStatus == BrxEnums.ResultStatus.kOk && lBrxBbiQuantityIdData != null){
                      lExtraData.Strings.insertSorted(LNomenclature, lBrxBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                    }
                    else{
                      lExtraData.Strings.insertSorted(LNomenclature, null, BrxStringArray.getStringComparer());
                    }

                    LNomenclature = " ";
                    if (lElement != null){
                      Parameter lMarkParameter = lElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                      if (lMarkParameter != null && lMarkParameter.HasValue){
                        LNomenclature = lMarkParameter.AsString();
                      }
                    }
                    if (lStatus == BrxEnums.ResultStatus.kOk && lBrxBbiQuantityIdData != null){
                      lExtraData.ExtraStrings.insertSorted(LNomenclature, lBrxBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                    }

                    //Go through the extra data.

                    BrxQuantityDataArray lQuantityDataArray = null;
                    // The column's layers come from field 3 as BrxStructuralFramingLayerData; on a
                    // merge the existing entry's layers are paired by position as for floors.
                    lStatus = lColumnData.getFieldValue(3, ref lQuantityDataArray);
                    if (lQuantityDataArray != null){
                      BrxQuantityDataArray lQuantityDataArray2 = null;
                      if (lColumnClone != null){
                        lStatus = lColumnClone.getFieldValue(3, ref lQuantityDataArray2);
                        // This continue moves on to the next column, skipping layer totals for
                        // this one.
                        if (lQuantityDataArray2 == null)
                          continue;
                      }
                      else{
                        lQuantityDataArray2 = null;
                      }
                      for (int j = 0; j < lQuantityDataArray.size(); j++){
                        BrxStructuralFramingLayerData lLayerData = lQuantityDataArray.getAt(j) as Jalranix.BrxData.BrxStructuralFramingLayerData;
                        if (lLayerData != null){
                          BrxStructuralFramingLayerData lLayerClone;
                          // Layer j pairs with layer j of the existing entry when it has that many
                          // layers; a layer of another type at that position is skipped.
                          if (lQuantityDataArray2 != null && lQuantityDataArray2.size() > j){
                            lLayerClone = lQuantityDataArray2.getAt(j) as BrxStructuralFramingLayerData;
                            if (lLayerClone == null)
                              continue;
                          }
                          else{
                            lLayerClone = null;
                          }

                          // Columns have no subarea level: each layer gets fresh ExtraData whose
                          // Count comes from layer field 5 and whose IDs come from field 7 of the
                          // column, not of the layer.
                          if (lNewitem){
                            lExtraData = new Jalranix.BrxData.BrxOutputExtraData();
                            lColumnData.getFieldValue(7, ref llIDs);
                            int LCount = 0;
                            lStatus = lLayerData.getFieldValue(5, ref LCount);
                            lExtraData.Count = LCount;
                            if (llIDs != null){
                              lExtraData.IDs.Clear();
                              lExtraData.IDs.addRange(llIDs, true);
                            }
                            else{
                              lExtraData.IDs.Clear();
                            }
                            lLayerData.ExtraData = lExtraData;
                          }
                          else{
                            // On a merge the totals sit on the paired existing layer or on this
                            // layer's own ExtraData; when neither exists the layer is skipped
                            // without creating one.
                            if (lLayerClone != null){
                              lExtraData = lLayerClone.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                            }
                            else{
                              lExtraData = lLayerData.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                            }
                            if (lExtraData != null){
                              lColumnData.getFieldValue(7, ref llIDs);
                              int LCount = 0;
                              lStatus = lLayerData.getFieldValue(5, ref LCount);
                              // Layer counts add up, e.g. 2 already stored plus 1 from this layer
                              // give 3; the column's ID list is appended once per layer, and a
                              // null list clears it.
                              lExtraData.Count = lExtraData.Count + LCount;
                              if (llIDs != null){
                                lExtraData.IDs.addRange(llIDs, true);
                              }
                              else{
                                lExtraData.IDs.Clear();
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
          }
        }
      }
      // Returns the status of the last call made, as in the floor method, or kOk for an empty
      // column list.
      return lStatus;
    }


  }
}
