/*
 * Groups curtain wall and curtain system quantity data into a per-level output tree, merging equal
 * entries and adding up their counts, element IDs and labels. Both methods clear the caller's
 * output array and walk the matching building-data list, skipping null and aborted entries. Each
 * entry is filed by level name and type name, and curtain walls also by a structural-usage name;
 * at each step an existing node is found by name or a new one is added. Output details are kept in
 * a BrxOutputExtraData attached to the data objects themselves: the count, host and element IDs,
 * sorted descriptions, and instance comments keyed by quantity ID, plus the same per subcomponent.
 * Quantity IDs come from the BrxBbiQuantityIdManager singleton, and both methods read fields
 * through the same index constants.
 */
namespace Jalranix.BrxDataManagers
{
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, System.IDisposable
    {
        /// <summary>
        /// Field index passed to getFieldValue to read an entry's description into a string, for
        /// both curtain wall and curtain system data.
        /// </summary>
        private const int CurtainFieldDescription = 0;
        /// <summary>
        /// Field index of the subcomponent list, read as a BrxQuantityDataArray both from the
        /// incoming entry and from an already merged output entry.
        /// </summary>
        private const int CurtainFieldSubcomponents = 1;
        /// <summary>
        /// Field index of the aborted flag, read into a bool; a true value keeps the entry out of
        /// the output entirely.
        /// </summary>
        private const int CurtainFieldIsAborted = 6;
        /// <summary>
        /// Field index of the entry's element ID array, read into a BrxIntArray and then copied
        /// into or appended to the IDs of the extra data.
        /// </summary>
        private const int CurtainFieldElementIds = 7;
        /// <summary>
        /// Field index of the host ID array, handled like the element IDs but written into HostIDs.
        /// </summary>
        private const int CurtainFieldHostIds = 8;
        /// <summary>
        /// Subcomponent field index of the description string; a null result is replaced by an
        /// empty string before it is stored.
        /// </summary>
        private const int CurtainSubcomponentFieldDescription = 0;
        /// <summary>
        /// Subcomponent field index of the element ID array, whose length is added to the
        /// subcomponent's count.
        /// </summary>
        private const int CurtainSubcomponentFieldElementIds = 1;

        /// Computes the output for curtain walls.
        /// 
        /// @param typeData The calculation type.
        /// @param curtainWallDataArr The output array to add computed data.
        /// Client owns this array, the application does not copy it.
        /// 
        /// @return BrxEnums.ResultStatus.kOk if successful, or an error value if unsuccessful.
        public Jalranix.BrxEnums.ResultStatus computeCurtainWallOutputData(Jalranix.BrxData.BrxBuildingBookCalculationTypeData typeData, Jalranix.BrxData.BrxOutputLevelDataArray curtainWallDataArr)
        {
            // The locals are declared once at the top and reused by every pass of the curtain wall
            // loop rather than scoped to one iteration.
            Jalranix.BrxData.BrxCurtainWallData cw;
            int cw_index;
            string curtainwall_name;
            bool cw_aborted;
            Jalranix.BrxData.BrxBbiQuantityIdData qid_data;
            string constmat_type;
            Jalranix.BrxData.BrxOutputItemData output_cw_ct;
            Autodesk.Revit.DB.Element celtd;
            Jalranix.BrxData.BrxQuantityDataArray sub_comps;
            Jalranix.BrxData.BrxOutputExtraData output_extra_data;
            Jalranix.BrxData.BrxOutputExtraData sub_output_extra_data;
            Autodesk.Revit.DB.Element curtainwall_elem;
            Jalranix.BrxData.BrxSubcomponentData mullions;
            Jalranix.BrxData.BrxQuantityDataArray sub_mullions;
            string level;
            Jalranix.BrxUtils.BrxIntArray ids_arr;
            Jalranix.BrxUtils.BrxIntArray hids_arr;
            int i;
            Jalranix.BrxData.BrxCurtainWallData output_cw;
            bool new_sc_ct;
            Jalranix.BrxData.BrxOutputLevelData output_data;
            string typename_text;
            Jalranix.BrxData.BrxOutputItemData output_const_mat;
            int j;
            Jalranix.BrxData.BrxSubcomponentData sub_cw;
            Autodesk.Revit.DB.Parameter paramfunc;
            string preprocessor;
            Autodesk.Revit.DB.Parameter param;
            BrxResourceManager mgr;
            BrxResourceManager radcomp_mgr;
            string description;
            string text;
            string sub_description;
            // found_index is the single out-position shared by every find and add call below
            // (level, type item, usage item and quantity entry); each call overwrites it, so it
            // must be read straight after the call that set it.
            int found_index = 0;
            curtainwall_name = null;
            typename_text = null;
            level = null;
            description = null;
            constmat_type = null;
            celtd = null;
            sub_comps = null;
            mullions = null;
            ids_arr = null;
            hids_arr = null;
            qid_data = null;
            text = null;
            sub_description = null;
            // Any missing input (typeData, its building data, the curtain wall list or the output
            // array) returns kInvalidData before the output array is touched, so the caller's
            // array keeps its old contents on these failures.
            if (typeData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            if (typeData.BuildingData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            if (typeData.BuildingData.CurtainWalls == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            if (curtainWallDataArr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            // The output is rebuilt on each call: earlier level groups are removed before grouping
            // starts, so the array holds only this run's results.
            curtainWallDataArr.removeAll();

            // retVal starts as kOk and is overwritten by many calls inside the loop; the method
            // returns whatever the last assigning call produced, so an empty curtain wall list
            // returns kOk.
            Jalranix.BrxEnums.ResultStatus retVal = Jalranix.BrxEnums.ResultStatus.kOk;

            curtainwall_name = null;
            typename_text = null;
            description = null;
            level = null;
            constmat_type = null;
            celtd = null;
            sub_comps = null;
            output_extra_data = null;
            sub_comps = null;
            mullions = null;
            sub_mullions = null;
            ids_arr = null;
            hids_arr = null;
            qid_data = null;
            cw_aborted = false;
            
            // mgr supplies the localized label used in place of a level name and type name when an
            // element can't be found. Both managers must exist, or the method returns kInvalidData
            // after the output array has already been cleared.
            mgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational_Excel);
            radcomp_mgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);

            if (mgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }
            if (radcomp_mgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }
            
            // Each curtain wall is filed into a three-level tree: level name, then type name, then
            // structural-usage name, with the curtain wall data itself as a quantity entry at the
            // bottom. Equal entries merge into one entry, whose extra data accumulates the count
            // and IDs.
            for (cw_index = 0; cw_index < typeData.BuildingData.CurtainWalls.size(); cw_index++)
            {
                // List items that are not BrxCurtainWallData are skipped without any output.
                cw = (typeData.BuildingData.CurtainWalls.getAt(cw_index)) as Jalranix.BrxData.BrxCurtainWallData;
                if (cw == null)
                {
                    continue;
                }

                // Aborted curtain walls contribute nothing: no level group, item or count is
                // created for them. The status of reading the flag lands in retVal but is not
                // checked here.
                retVal = cw.getFieldValue(CurtainFieldIsAborted, ref cw_aborted);
                if (cw_aborted == true)
                {
                    continue;
                }
                
                // A curtain wall whose element lookup returns null is still reported. The
                // deleted-element label is used for both its level name and its type name, so all
                // such walls collect in one group. For example, two unresolved walls end up under
                // a single level entry and a single type item.
                curtainwall_elem = cw.ElementId.getElement();

                if (curtainwall_elem == null)
                {
                    level = mgr.getString("FieldValue_DeletedElement");
                }
                else
                {
                    level = Jalranix.BrxUtils.BrxUtil.getLevelAsString(curtainwall_elem);
                }

                // Find-or-add by level name: the first curtain wall on a level creates its
                // BrxOutputLevelData, and later walls on that level reuse it through found_index.
                if (curtainWallDataArr.find(level, ref found_index) == true)
                {
                    output_data = curtainWallDataArr.getAt(found_index) as Jalranix.BrxData.BrxOutputLevelData;
                }
                else
                {
                    output_data = new Jalranix.BrxData.BrxOutputLevelData(level);
                    curtainWallDataArr.add(output_data);
                }

                if (output_data != null && output_data.Items != null)
                {
                    if (curtainwall_elem != null)
                    {
                        // The type element is looked up from the instance's type ID, and its Name
                        // becomes the item key, so every instance of one curtain wall type on a
                        // level shares one item.
                        celtd = Jalranix.BrxData.BrxElementId.getElement(curtainwall_elem.GetTypeId());
                        if (celtd != null)
                        {
                            typename_text = celtd.Name;
                        }
                    }
                    else
                    {
                        celtd = null;
                        typename_text = mgr.getString("FieldValue_DeletedElement");
                    }

                    // Type-level details are read only when the item is first created, so the type
                    // element of the first curtain wall seen under a type name decides the item's
                    // description and construction-material text.
                    if (output_data.Items.find(typename_text, ref found_index) == true)
                    {
                        output_cw_ct = output_data.Items.getAt(found_index) as Jalranix.BrxData.BrxOutputItemData;
                    }
                    else
                    {
                        if (celtd != null)
                        {
                            paramfunc = celtd.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FUNCTION_PARAM);

                            if (paramfunc != null)
                            {
                                // The integer function parameter is cast to WallFunction and
                                // converted into the display string written to description.
                                Jalranix.BrxUtils.BrxUtil.convertWallFunctionToString((Autodesk.Revit.DB.WallFunction)(paramfunc.AsInteger()), ref description);
                            }

                            param = celtd.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                            if (param != null)
                            {
                                constmat_type = param.AsString();
                            }
                        }
                        else
                        {
                            // Without a type element, "---" fills both the construction-material
                            // text and the description.
                            preprocessor = "---";
                            constmat_type = preprocessor;
                            description = preprocessor;
                        }

                        output_cw_ct = new Jalranix.BrxData.BrxOutputItemData(typename_text, constmat_type, description);
                        output_data.Items.add(output_cw_ct);
                    }

                    // Only elements that are Revit Wall instances get a structural-usage string;
                    // any other element, and a null element, is grouped under "---".
                    Autodesk.Revit.DB.Wall assText = curtainwall_elem as Autodesk.Revit.DB.Wall;
                    if (assText != null)
                    {
                        Jalranix.BrxUtils.BrxUtil.convertStructuralWallUsageToString(assText.StructuralUsage, ref curtainwall_name);
                    }
                    else
                    {
                        curtainwall_name = "---";
                    }

                    
                    // This is the third grouping level. Inside the type item, curtain walls are
                    // split by structural-usage name, with each usage item found or added the same
                    // way as levels and types.
                    if (output_cw_ct.QuantityDataArray.find(curtainwall_name, ref found_index) == true)
                    {
                        output_const_mat = output_cw_ct.QuantityDataArray.getAt(found_index) as Jalranix.BrxData.BrxOutputItemData;
                    }
                    else
                    {
                        output_const_mat = new Jalranix.BrxData.BrxOutputItemData(curtainwall_name);
                        output_cw_ct.QuantityDataArray.add(output_const_mat);
                    }


                    // Adding the wall decides between a new entry and a merge. The code treats a
                    // non-kOk result as meaning a matching entry already sits at found_index; that
                    // entry then receives this wall's count and IDs. A kOk result means cw itself
                    // becomes the new entry. Example: for two equal walls, the first add returns
                    // kOk and cw becomes the entry; the second returns non-kOk and merges into the
                    // first.
                    retVal = output_const_mat.QuantityDataArray.add(cw, ref found_index);
                    if (retVal != Jalranix.BrxEnums.ResultStatus.kOk)
                    {
                        output_cw = output_const_mat.QuantityDataArray.getAt(found_index) as Jalranix.BrxData.BrxCurtainWallData;
                        new_sc_ct = false;
                        output_extra_data = output_cw.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                    }
                    else
                    {
                        output_cw = null;
                        new_sc_ct = true;
                        output_extra_data = cw.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                    }

                    // An entry with no BrxOutputExtraData gets a fresh one, attached to cw itself
                    // when the entry is new and to the existing entry when merging. The extra data
                    // therefore lives on the data objects rather than in a separate table.
                    if (output_extra_data == null)
                    {
                        output_extra_data = new Jalranix.BrxData.BrxOutputExtraData();
                        if (new_sc_ct == true)
                        {
                            cw.ExtraData = output_extra_data;
                        }
                        else
                        {
                            output_cw.ExtraData = output_extra_data;
                        }

                        if (output_extra_data == null)
                        {
                            continue;
                        }
                    }
                    // A new entry's extra data is reset before use, while a merged entry keeps
                    // what it has collected. Count then goes up once per curtain wall, so three
                    // merged equal walls give Count 3.
                    if (new_sc_ct == true)
                    {
                        output_extra_data.reset();
                    }
                    output_extra_data.Count++;


                    
                    // Host and element IDs are both read before the branch, so the new and merged
                    // paths work from the same arrays.
                    cw.getFieldValue(CurtainFieldHostIds, ref hids_arr);

                    
                    cw.getFieldValue(CurtainFieldElementIds, ref ids_arr);

                    // A new entry replaces its host IDs, element IDs and description strings with
                    // this wall's values, and clears a list whose field came back null. A merged
                    // entry appends this wall's IDs to the existing lists and leaves the strings
                    // to keep accumulating.
                    if (new_sc_ct == true)
                    {
                        if(hids_arr != null)
                        {
                            output_extra_data.HostIDs.Clear();
                            output_extra_data.HostIDs.addRange(hids_arr, true);
                        }
                        else
                        {
                            output_extra_data.HostIDs.Clear();
                        }
                        
                        if (ids_arr != null)
                        {
                            output_extra_data.IDs.Clear();
                            output_extra_data.IDs.addRange(ids_arr, true);
                        }
                        else
                        {
                            output_extra_data.IDs.Clear();
                        }
                        output_extra_data.Strings.clear();
                    }
                    else
                    {
                        if (hids_arr != null)
                        {
                            output_extra_data.HostIDs.addRange(hids_arr, true);
                        }
                        if (ids_arr != null)
                        {
                            output_extra_data.IDs.addRange(ids_arr, true);
                        }
                    }

                    // The description is inserted sorted into Strings, paired with the curtain
                    // wall's quantity ID when the lookup succeeds and with a null key otherwise.
                    cw.getFieldValue(CurtainFieldDescription, ref text);

                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(cw.ElementId.ElementId, ref qid_data) != Jalranix.BrxEnums.ResultStatus.kOk
                        || qid_data == null)
                    {
                        output_extra_data.Strings.insertSorted(text, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                    }
                    else
                    {
                        output_extra_data.Strings.insertSorted(text, qid_data.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                    }

                    // The element is looked up again for the instance-comments pass. When no
                    // quantity ID data comes back, the rest of this curtain wall is skipped,
                    // including its mullions; its count, IDs and description have already been
                    // recorded above.
                    curtainwall_elem = cw.ElementId.getElement();
                    if (curtainwall_elem != null)
                    {
                        retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainwall_elem.Id, ref qid_data);
                        if (qid_data == null)
                            continue;
                        // The instance comments parameter supplies the text. A missing parameter,
                        // or one without a value, is replaced by a single space so an entry is
                        // still inserted.
                        param = curtainwall_elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if (param != null && param.HasValue)
                        {
                            text = param.AsString();
                        }
                        else
                        {
                            text = " ";
                        }
                        // Comments are stored in ExtraStrings, keyed by quantity ID, only when the
                        // lookup for this element reported kOk.
                        if (retVal == Jalranix.BrxEnums.ResultStatus.kOk && qid_data != null)
                        {
                            output_extra_data.ExtraStrings.insertSorted(text, qid_data.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                        }
                    }

                    // Mullions
                    retVal = cw.getFieldValue(CurtainFieldSubcomponents, ref sub_comps);
                    // Subcomponents are matched to a merged entry's subcomponents by position:
                    // this wall's j-th subcomponent updates the existing entry's j-th
                    // subcomponent. If the merged entry has no subcomponent list, processing moves
                    // on to the next curtain wall.
                    if (sub_comps != null)
                    {
                        /* create output rad comps if non-existent, update count if existing */
                        if(output_cw != null)
                        {
                            retVal = output_cw.getFieldValue(CurtainFieldSubcomponents, ref sub_mullions);
                            if (sub_mullions == null)
                            {
                                continue; // not found
                            }
                        }
                        else
                        {
                            sub_mullions = null;
                        }
                        for (j = 0; j < sub_comps.size(); j++)
                        {
                            mullions = (sub_comps.getAt(j)) as Jalranix.BrxData.BrxSubcomponentData;
                            if (mullions == null)
                            {
                                continue;
                            }
                            // When the existing entry has fewer subcomponents than this wall, the
                            // extra ones fall back to this wall's own subcomponent data, just as
                            // for a new entry. Example: the existing entry has 2 subcomponents and
                            // this wall has 3, so index 2 writes to this wall's own third
                            // subcomponent.
                            if (sub_mullions != null && sub_mullions.size() > j)
                            {
                                sub_cw = (sub_mullions.getAt(j)) as Jalranix.BrxData.BrxSubcomponentData;
                                if (sub_cw == null)
                                {
                                    continue;
                                }
                                sub_output_extra_data = sub_cw.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                            }
                            else
                            {
                                sub_cw = null;
                                sub_output_extra_data = mullions.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                            }

                            // The same create-and-attach as for the curtain wall: new extra data
                            // goes on the matched existing subcomponent, or otherwise on this
                            // wall's own subcomponent.
                            if (sub_output_extra_data == null)
                            {
                                sub_output_extra_data = new Jalranix.BrxData.BrxOutputExtraData();
                                if (sub_cw != null)
                                {
                                    sub_cw.ExtraData = sub_output_extra_data;
                                }
                                else
                                {
                                    mullions.ExtraData = sub_output_extra_data;
                                }

                                if (sub_output_extra_data == null)
                                {
                                    continue;
                                }
                            }
                            // Subcomponent extra data is reset only when the whole curtain wall is
                            // a new entry, so a merged wall adds onto the existing subcomponent
                            // totals.
                            if (new_sc_ct == true)
                            {
                                sub_output_extra_data.reset();
                            }

                            // Unlike the curtain wall count, the subcomponent count grows by the
                            // number of element IDs. For example, merging walls with 4 and 6
                            // mullion IDs gives Count 10. A null ID array sets Count to 0 and
                            // clears the IDs, which drops totals collected from earlier merged
                            // walls.
                            mullions.getFieldValue(CurtainSubcomponentFieldElementIds, ref ids_arr);
                            if (ids_arr != null)
                            {
                                sub_output_extra_data.Count += ids_arr.Count;

                                sub_output_extra_data.IDs.addRange(ids_arr, true);
                            }
                            else
                            {
                                sub_output_extra_data.Count = 0;
                                sub_output_extra_data.IDs.Clear();
                            }

                            // A missing subcomponent description is stored as an empty string with
                            // a null key, so each processed subcomponent inserts one description.
                            retVal = mullions.getFieldValue(CurtainSubcomponentFieldDescription, ref sub_description);
                            if (sub_description == null)
                            {
                                sub_description = "";
                            }

                            sub_output_extra_data.Strings.insertSorted(sub_description, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());

                            // Each subcomponent element that has quantity ID data contributes its
                            // instance comments to ExtraStrings, keyed by quantity ID. The
                            // IsNullOrEmpty check only rejects a comment value that came back null
                            // or empty, because a missing parameter has already become a space.
                            for (i = 0; i < mullions.ElementIds.Size; i++)
                            {
                                curtainwall_elem = mullions.ElementIds.getElementAt(i);
                                if (curtainwall_elem != null)
                                {
                                    retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainwall_elem.Id, ref qid_data);
                                    if (qid_data != null)
                                    {
                                        param = curtainwall_elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (param != null && param.HasValue)
                                        {
                                            text = param.AsString();
                                        }
                                        else
                                        {
                                            text = " ";
                                        }
                                        if (retVal == Jalranix.BrxEnums.ResultStatus.kOk && qid_data != null && !string.IsNullOrEmpty(text))
                                        {
                                            sub_output_extra_data.ExtraStrings.insertSorted(text, qid_data.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The returned status comes from the last call that assigned retVal for the last
            // processed curtain wall, for example the subcomponent read or a quantity ID lookup.
            // It is not a summary over all curtain walls, so an earlier wall's failed lookup does
            // not show here.
            return retVal;
        }

        /// Computes the output for curtain systems.
        /// 
        /// @param typeData The calculation type.
        /// @param curtainSystemDataArr The output array to add computed data.
        /// Client owns this array, the application does not copy it.
        /// 
        /// @return BrxEnums.ResultStatus.kOk if successful, or an error value if unsuccessful.
        public Jalranix.BrxEnums.ResultStatus computeCurtainSystemOutputData(Jalranix.BrxData.BrxBuildingBookCalculationTypeData typeData, Jalranix.BrxData.BrxOutputLevelDataArray curtainSystemDataArr)
        {
            Jalranix.BrxData.BrxCurtainSystemData cw;
            int cw_index;
            bool cw_aborted;
            Jalranix.BrxData.BrxBbiQuantityIdData qid_data;
            string constmat_type;
            Jalranix.BrxData.BrxOutputItemData output_cw_ct;
            Autodesk.Revit.DB.Element celtd;
            Jalranix.BrxData.BrxQuantityDataArray sub_comps;
            Jalranix.BrxData.BrxOutputExtraData output_extra_data;
            Jalranix.BrxData.BrxOutputExtraData sub_output_extra_data;
            Autodesk.Revit.DB.Element curtainwall_elem;
            Jalranix.BrxData.BrxSubcomponentData mullions;
            Jalranix.BrxData.BrxQuantityDataArray sub_mullions;
            string level;
            Jalranix.BrxUtils.BrxIntArray ids_arr;
            Jalranix.BrxUtils.BrxIntArray hids_arr;
            int i;
            Jalranix.BrxData.BrxCurtainSystemData output_cw;
            bool new_sc_ct;
            Jalranix.BrxData.BrxOutputLevelData output_data;
            string typename_text;
            int j;
            Jalranix.BrxData.BrxSubcomponentData sub_cw;
            Autodesk.Revit.DB.Parameter paramfunc;
            string preprocessor;
            Autodesk.Revit.DB.Parameter param;
            BrxResourceManager mgr;
            BrxResourceManager radcomp_mgr;
            string description;
            string text;
            string sub_description;
            // As in the curtain wall method, found_index is the shared out-position for the level,
            // type item and quantity-entry find and add calls, and is overwritten by each one.
            int found_index = 0;
            typename_text = null;
            level = null;
            description = null;
            constmat_type = null;
            celtd = null;
            sub_comps = null;
            mullions = null;
            ids_arr = null;
            hids_arr = null;
            qid_data = null;
            text = null;
            sub_description = null;
            // Missing inputs return kInvalidData before the output array is cleared, leaving the
            // caller's previous contents in place.
            if (typeData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            if (typeData.BuildingData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            if (typeData.BuildingData.CurtainSystems == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            if (curtainSystemDataArr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }

            // The output array is emptied so it holds only curtain systems from this run.
            curtainSystemDataArr.removeAll();

            Jalranix.BrxEnums.ResultStatus retVal = Jalranix.BrxEnums.ResultStatus.kOk;

            text = null;
            typename_text = null;
            description = null;
            constmat_type = null;
            celtd = null;
            sub_comps = null;
            output_extra_data = null;
            sub_comps = null;
            mullions = null;
            sub_mullions = null;
            ids_arr = null;
            hids_arr = null;
            qid_data = null;
            cw_aborted = false;
            
            // mgr provides the deleted-element label for the level and type name of an unresolved
            // system. A missing manager returns kInvalidData after the output array has already
            // been cleared.
            mgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational_Excel);
            radcomp_mgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);

            if (mgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }
            if (radcomp_mgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidData;
            }
            
            // Curtain systems are grouped on two levels only, level name and then type name. The
            // system data sits as a quantity entry directly under the type item, with no
            // structural-usage grouping as curtain walls have.
            for (cw_index = 0; cw_index < typeData.BuildingData.CurtainSystems.size(); cw_index++)
            {
                // List items that are not BrxCurtainSystemData are skipped.
                cw = (typeData.BuildingData.CurtainSystems.getAt(cw_index)) as Jalranix.BrxData.BrxCurtainSystemData;
                if (cw == null)
                {
                    continue;
                }

                // Systems whose aborted flag reads true are left out, without creating a level
                // group or item.
                retVal = cw.getFieldValue(CurtainFieldIsAborted, ref cw_aborted);
                if (cw_aborted == true)
                {
                    continue;
                }
                // A system whose element lookup returns null is grouped under the deleted-element
                // label for both its level and its type name.
                curtainwall_elem = cw.ElementId.getElement();

                if (curtainwall_elem == null)
                {
                    level = mgr.getString("FieldValue_DeletedElement");
                }
                else
                {
                    level = Jalranix.BrxUtils.BrxUtil.getLevelAsString(curtainwall_elem);
                }

                // Find-or-add by level name, sharing one BrxOutputLevelData among all systems on
                // the same level.
                if (curtainSystemDataArr.find(level, ref found_index) == true)
                {
                    output_data = curtainSystemDataArr.getAt(found_index) as Jalranix.BrxData.BrxOutputLevelData;
                }
                else
                {
                    output_data = new Jalranix.BrxData.BrxOutputLevelData(level);
                    curtainSystemDataArr.add(output_data);
                }


                if (output_data != null && output_data.Items != null)
                {
                    if (curtainwall_elem != null)
                    {
                        // The type element's Name is the item key, so systems of one type on a
                        // level share an item.
                        celtd = Jalranix.BrxData.BrxElementId.getElement(curtainwall_elem.GetTypeId());
                        if (celtd != null)
                        {
                            typename_text = celtd.Name;
                        }
                    }
                    else
                    {
                        celtd = null;
                        typename_text = mgr.getString("FieldValue_DeletedElement");
                    }

                    // The item's description and construction-material text are read only when the
                    // item is created, from the function parameter cast to WallFunction and from
                    // the type comments, exactly as for curtain walls.
                    if (output_data.Items.find(typename_text, ref found_index) == true)
                    {
                        output_cw_ct = output_data.Items.getAt(found_index) as Jalranix.BrxData.BrxOutputItemData;
                    }
                    else
                    {
                        if (celtd != null)
                        {
                            paramfunc = celtd.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FUNCTION_PARAM);

                            if (paramfunc != null)
                            {
                                Jalranix.BrxUtils.BrxUtil.convertWallFunctionToString((Autodesk.Revit.DB.WallFunction)(paramfunc.AsInteger()), ref description);
                            }

                            param = celtd.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                            if (param != null)
                            {
                                constmat_type = param.AsString();
                            }
                        }
                        else
                        {
                            // Without a type element, both texts are set to "---".
                            preprocessor = "---";
                            constmat_type = preprocessor;
                            description = preprocessor;
                        }

                        output_cw_ct = new Jalranix.BrxData.BrxOutputItemData(typename_text, constmat_type, description);
                        output_data.Items.add(output_cw_ct);
                    }
                    
                    // Merge versus new is decided on the type item's own quantity array. A non-kOk
                    // add is treated as an equal system already at found_index, and kOk makes cw
                    // the new entry.
                    retVal = output_cw_ct.QuantityDataArray.add(cw, ref found_index);
                    if (retVal != Jalranix.BrxEnums.ResultStatus.kOk)
                    {
                        output_cw = output_cw_ct.QuantityDataArray.getAt(found_index) as Jalranix.BrxData.BrxCurtainSystemData;
                        new_sc_ct = false;
                        output_extra_data = output_cw.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                    }
                    else
                    {
                        output_cw = null;
                        new_sc_ct = true;
                        output_extra_data = cw.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                    }

                    // Missing extra data is created and attached to cw for a new entry, or to the
                    // existing system entry when merging.
                    if (output_extra_data == null)
                    {
                        output_extra_data = new Jalranix.BrxData.BrxOutputExtraData();
                        if (new_sc_ct == true)
                        {
                            cw.ExtraData = output_extra_data;
                        }
                        else
                        {
                            output_cw.ExtraData = output_extra_data;
                        }

                        if (output_extra_data == null)
                        {
                            continue;
                        }
                    }
                    // New entries start from reset extra data, and Count rises by one per system,
                    // so two merged equal systems give Count 2.
                    if (new_sc_ct == true)
                    {
                        output_extra_data.reset();
                    }
                    output_extra_data.Count++;

                    cw.getFieldValue(CurtainFieldHostIds, ref hids_arr);
                    
                    cw.getFieldValue(CurtainFieldElementIds, ref ids_arr);

                    // A new entry takes this system's host and element IDs and clears its
                    // description strings; a merged entry appends the IDs instead.
                    if (new_sc_ct == true)
                    {
                        if (hids_arr != null)
                        {
                            output_extra_data.HostIDs.Clear();
                            output_extra_data.HostIDs.addRange(hids_arr, true);
                        }
                        else
                        {
                            output_extra_data.HostIDs.Clear();
                        }

                        if (ids_arr != null)
                        {
                            output_extra_data.IDs.Clear();
                            output_extra_data.IDs.addRange(ids_arr, true);
                        }
                        else
                        {
                            output_extra_data.IDs.Clear();
                        }
                        output_extra_data.Strings.clear();
                    }
                    else
                    {
                        if (hids_arr != null)
                        {
                            output_extra_data.HostIDs.addRange(hids_arr, true);
                        }
                        if (ids_arr != null)
                        {
                            output_extra_data.IDs.addRange(ids_arr, true);
                        }
                    }

                    // The system's description goes into Strings in sorted order, keyed by its
                    // quantity ID when that lookup succeeds and by null otherwise.
                    cw.getFieldValue(CurtainFieldDescription, ref text);

                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(cw.ElementId.ElementId, ref qid_data) != Jalranix.BrxEnums.ResultStatus.kOk
                        || qid_data == null)
                    {
                        output_extra_data.Strings.insertSorted(text, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                    }
                    else
                        output_extra_data.Strings.insertSorted(text, qid_data.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());

                    // With no quantity ID data for the element, the remaining steps for this
                    // system are skipped, subcomponents included.
                    curtainwall_elem = cw.ElementId.getElement();
                    if (curtainwall_elem != null)
                    {
                        retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainwall_elem.Id, ref qid_data);
                        if(qid_data == null)
                            continue;
                        // Instance comments become the text, with a single space standing in for a
                        // missing or valueless parameter.
                        param = curtainwall_elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if (param != null && param.HasValue)
                        {
                            text = param.AsString();
                        }
                        else
                        {
                            text = " ";
                        }
                        // Comments are stored in ExtraStrings, keyed by quantity ID, only after a
                        // kOk lookup.
                        if (retVal == Jalranix.BrxEnums.ResultStatus.kOk && qid_data != null)
                        {
                            output_extra_data.ExtraStrings.insertSorted(text, qid_data.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                        }
                    }

                    // Mullions
                    retVal = cw.getFieldValue(CurtainFieldSubcomponents, ref sub_comps);
                    // Subcomponents are paired by index with those of a merged system entry. If
                    // that entry has no subcomponent list, the loop moves on to the next system.
                    if (sub_comps != null)
                    {
                        /* create output rad comps if non-existent, update count if existing */
                        if (output_cw != null)
                        {
                            retVal = output_cw.getFieldValue(CurtainFieldSubcomponents, ref sub_mullions);
                            if (sub_mullions == null)
                            {
                                continue; // not found
                            }
                        }
                        else
                        {
                            sub_mullions = null;
                        }
                        for (j = 0; j < sub_comps.size(); j++)
                        {
                            mullions = (sub_comps.getAt(j)) as Jalranix.BrxData.BrxSubcomponentData;
                            if (mullions == null)
                            {
                                continue;
                            }
                            // Subcomponents beyond the existing entry's list length use this
                            // system's own subcomponent data instead.
                            if (sub_mullions != null && sub_mullions.size() > j)
                            {
                                sub_cw = (sub_mullions.getAt(j)) as Jalranix.BrxData.BrxSubcomponentData;
                                if (sub_cw == null)
                                {
                                    continue;
                                }
                                sub_output_extra_data = sub_cw.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                            }
                            else
                            {
                                sub_cw = null;
                                sub_output_extra_data = mullions.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                            }

                            // Extra data for a subcomponent is created when absent and attached to
                            // the matched subcomponent, or to this system's own.
                            if (sub_output_extra_data == null)
                            {
                                sub_output_extra_data = new Jalranix.BrxData.BrxOutputExtraData();
                                if (sub_cw != null)
                                {
                                    sub_cw.ExtraData = sub_output_extra_data;
                                }
                                else
                                {
                                    mullions.ExtraData = sub_output_extra_data;
                                }

                                if (sub_output_extra_data == null)
                                {
                                    continue;
                                }
                            }
                            // Only a new system resets its subcomponent totals; merged systems
                            // keep adding to them.
                            if (new_sc_ct == true)
                            {
                                sub_output_extra_data.reset();
                            }

                            // The subcomponent count grows by its element ID count, for example 3
                            // plus 5 gives 8 across two merged systems. A null ID array zeroes the
                            // count and clears the IDs.
                            mullions.getFieldValue(CurtainSubcomponentFieldElementIds, ref ids_arr);
                            if (ids_arr != null)
                            {
                                sub_output_extra_data.Count += ids_arr.Count;

                                sub_output_extra_data.IDs.addRange(ids_arr, true);
                            }
                            else
                            {
                                sub_output_extra_data.Count = 0;
                                sub_output_extra_data.IDs.Clear();
                            }

                            // A null subcomponent description is stored as an empty string with a
                            // null key.
                            retVal = mullions.getFieldValue(CurtainSubcomponentFieldDescription, ref sub_description);
                            if (sub_description == null)
                            {
                                sub_description = "";
                            }

                            sub_output_extra_data.Strings.insertSorted(sub_description, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());

                            // Instance comments of each subcomponent element with quantity ID data
                            // are added to ExtraStrings, keyed by quantity ID, and skipped only
                            // when the comment value is null or empty.
                            for (i = 0; i < mullions.ElementIds.Size; i++)
                            {
                                curtainwall_elem = mullions.ElementIds.getElementAt(i);
                                if (curtainwall_elem != null)
                                {
                                    retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainwall_elem.Id, ref qid_data);
                                    if (qid_data != null)
                                    {
                                        param = curtainwall_elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (param != null && param.HasValue)
                                        {
                                            text = param.AsString();
                                        }
                                        else
                                        {
                                            text = " ";
                                        }
                                        if (retVal == Jalranix.BrxEnums.ResultStatus.kOk && qid_data != null && !string.IsNullOrEmpty(text))
                                        {
                                            sub_output_extra_data.ExtraStrings.insertSorted(text, qid_data.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // As with curtain walls, the status returned is the last one assigned while processing
            // the final system, not an aggregate; an empty system list returns kOk.
            return retVal;
        }
    }
}
