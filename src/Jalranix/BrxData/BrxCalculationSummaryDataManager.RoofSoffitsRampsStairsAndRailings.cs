/*
 * Builds the roof soffit, ramp, stair and railing branches of a calculation summary tree, each in
 * two copies: one under the project parent node and one under the node for the element's level.
 * Each _compute method adds a category node to the parent and records it in a numbered slot of
 * SummaryDataByProjectPt. It then walks that category's list in the building data, skipping null
 * entries, excluded entries, reserved Ids and entries whose level has no summary node. For each
 * kept element it finds or creates the level's category node and calls the matching _add method
 * twice, first for the level branch and then for the project branch. The roof soffit, ramp and
 * stair _add methods find or create child nodes keyed by display strings and add counts, areas,
 * volumes and lengths into them. When the project branch ends with a count of zero or less, its
 * slot is cleared, the node is removed from the parent and kNotFound is returned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummaryDataManager
    {
        //------------------------------------------------------------------------------               
        protected ResultStatus _computeRoofSoffitSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode,
                                                         BrxBuildingBookCalculationTypeData typeData)
        {
            // All three inputs are required. A null one returns kNullReference before any node is
            // created, so parentNode is left untouched.
            if (summaryData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (typeData == null)
            {
                return ResultStatus.kNullReference;
            }
            // An empty roof soffit list returns kNotFound before the category node exists, so no
            // empty branch is ever added to the parent.
            if (typeData.BuildingData.RoofsSoffit.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            BrxUiCmnStringResources.instance();
            // This label is also the key used later to find this category's node under each level,
            // so the project and level branches share one display string.
            string roofSoffitString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementRoofSoffit);

            // Both resource managers are requested for the same module. Either one returning null
            // aborts with kNullReference before the tree is changed.
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager2 == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // The project branch starts as three nested nodes: the category node, a family-label
            // node under it, and an all-types node under that. All three show the count column.
            BrxCalculationSummarySubData roofSoffitNode = new BrxCalculationSummarySubData(roofSoffitString, 1);
            parentNode.Components.add(roofSoffitNode);
            roofSoffitNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Slot 7 keeps a direct handle to the project category node. It is reset to null at
            // the end if no soffit was counted.
            summaryData.SummaryDataByProjectPt[7] = roofSoffitNode;
            roofSoffitNode.FilterCategory = EFilterCategory.kRoofs_Soffit;

            BrxCalculationSummarySubData roofsSoffitNode = new BrxCalculationSummarySubData(resourceManager2.getString("FamilyRoofSoffit"), 2);
            roofSoffitNode.Components.add(roofsSoffitNode);
            roofsSoffitNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            BrxCalculationSummarySubData allTypesNode = new BrxCalculationSummarySubData(resourceManager10.getString("Summary_RoofSoffit_AllTypes"), 3);
            roofsSoffitNode.Components.add(allTypesNode);
            allTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // Each pass handles one soffit. The filters below use continue, so a skipped soffit
            // leaves every node unchanged.
            int i = 0;
            List<BrxCalculationSummarySubData> dlvlSummaryData;
            for (int size1 = typeData.BuildingData.RoofsSoffit.size(); i < size1; i++)
            {
                BrxRoofSoffitData rooffSoffitData = typeData.BuildingData.RoofsSoffit.getAt(i) as BrxRoofSoffitData;
                if (rooffSoffitData == null)
                {
                    continue;
                }

                // Field 6 is read into a bool. A true value drops the whole soffit, including all
                // of its layers, from both branches.
                bool excluded = false;
                rooffSoffitData.getFieldValue(6, ref excluded);
                if (excluded)
                {
                    continue;
                }

                // Elements whose Id is at or above kFirstViewportFormsId are left out of the
                // summary.
                if (rooffSoffitData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }

                // An element with a null or empty level name is grouped under the localized
                // non-associated-level label. That label needs a matching level node in
                // RootByLevel, or the next check skips the element.
                string levelName = rooffSoffitData.getLevel();
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager10.getString("Str_Non_Associated_Level");
                }

                // With no summary node for the level, the element is skipped entirely. It is also
                // missing from the project totals, because the project-side add happens later in
                // this same iteration.
                BrxCalculationSummarySubData levelSummaryData = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                if ((levelSummaryData == null) || (levelSummaryData.Components == null))
                {
                    continue;
                }

                // The level's slot list is the per-level counterpart of SummaryDataByProjectPt.
                // Its slot 7 is set only when the level's category node is first created below.
                dlvlSummaryData = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                if (dlvlSummaryData == null)
                {
                    continue;
                }

                int index1 = 0;
                BrxCalculationSummarySubData levelRoofSoffitNode;
                // Find-or-create: the first soffit on a level creates the level category node, and
                // later soffits on that level find it by label. index1 is reused as the out index
                // for every find in this iteration.
                if (levelSummaryData.Components.find(roofSoffitString, ref index1))
                {
                    levelRoofSoffitNode = levelSummaryData.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelRoofSoffitNode = new BrxCalculationSummarySubData(roofSoffitString, 1);
                    levelSummaryData.Components.add(levelRoofSoffitNode);
                    levelRoofSoffitNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    dlvlSummaryData[7] = levelRoofSoffitNode;
                    levelRoofSoffitNode.FilterCategory = EFilterCategory.kRoofs_Soffit;
                }

                if (levelRoofSoffitNode == null)
                {
                    continue;
                }

                // Same find-or-create for the family-label node, so each level gets the same
                // three-node layout as the project branch.
                BrxCalculationSummarySubData levelsRoofSoffitNode;
                if (levelRoofSoffitNode.Components.find(resourceManager2.getString("FamilyRoofSoffit"), ref index1))
                {
                    levelsRoofSoffitNode = levelRoofSoffitNode.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelsRoofSoffitNode = new BrxCalculationSummarySubData(resourceManager2.getString("FamilyRoofSoffit"), 2);
                    levelRoofSoffitNode.Components.add(levelsRoofSoffitNode);
                    levelsRoofSoffitNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                }

                if (levelsRoofSoffitNode == null)
                {
                    continue;
                }

                // The all-types node for the level is found or created the same way, with the same
                // label and constructor integer as its project counterpart.
                BrxCalculationSummarySubData levelsAllTypesRoofSoffitNode;
                if (levelsRoofSoffitNode.Components.find(resourceManager10.getString("Summary_RoofSoffit_AllTypes"), ref index1))
                {
                    levelsAllTypesRoofSoffitNode = levelsRoofSoffitNode.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelsAllTypesRoofSoffitNode = new BrxCalculationSummarySubData(resourceManager10.getString("Summary_RoofSoffit_AllTypes"), 3);
                    levelsRoofSoffitNode.Components.add(levelsAllTypesRoofSoffitNode);
                    levelsAllTypesRoofSoffitNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                }
                // Level branch first. This raises levelsRoofSoffitNode, levelSummaryData itself
                // and the level's type and all-types nodes, and sums layer quantities under them.
                // The returned status is not checked.
                _addRoofSoffitData(levelsRoofSoffitNode, levelSummaryData, levelsAllTypesRoofSoffitNode, rooffSoffitData);

                // The category node's count is never incremented directly. It is copied from the
                // family-label node after each add, so both always show the same number.
                levelRoofSoffitNode.Count = levelsRoofSoffitNode.Count;

                // Project branch, with parentNode as the second argument. The project parent's own
                // count therefore also rises by one per soffit, just as each level node does
                // above.
                _addRoofSoffitData(roofsSoffitNode, parentNode, allTypesNode, rooffSoffitData);

                // Same copy as on the level side, which keeps the project category count equal to
                // the family-label count.
                roofSoffitNode.Count = roofsSoffitNode.Count;
            }

            // A count of zero or less means no soffit reached the counting step in
            // _addRoofSoffitData. The project category node is taken out of the parent and slot 7
            // is cleared, so callers see kNotFound and no empty branch.
            if (roofsSoffitNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[7] = null;
                parentNode.Components.remove(roofSoffitNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;
        }

        //------------------------------------------------------------------------------               
        protected ResultStatus _addRoofSoffitData(BrxCalculationSummarySubData roofsSoffitNode, BrxCalculationSummarySubData parentNode,
                                                  BrxCalculationSummarySubData allTypesNode, BrxRoofSoffitData roofSoffitData)
        {
            // Adds one roof soffit to a branch. It counts the soffit once on the family-label
            // node, on parentNode, on its type node and on the all-types node. It then sums each
            // kept layer's area, side area, volume and circumference into a material node under
            // the all-types node and into a same-named material node under the type node. A null
            // argument returns kNullReference before anything changes.
            if (roofsSoffitNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roofSoffitData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (allTypesNode == null)
            {
                return ResultStatus.kNullReference;
            }

            // A null resource manager also aborts here, before any count is raised.
            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // The type string keys the type node. Type nodes sit beside the all-types node under
            // the family-label node and use the same constructor integer. For example, types "A"
            // and "B" give two siblings of the all-types node.
            string familyAndType = roofSoffitData.getType();

            int index = 0;
            BrxCalculationSummarySubData roofSoffitTypeNode;
            if (roofsSoffitNode.Components.find(familyAndType, ref index))
            {
                roofSoffitTypeNode = roofsSoffitNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            else
            {
                roofSoffitTypeNode = new BrxCalculationSummarySubData(familyAndType, 3);
                roofsSoffitNode.Components.add(roofSoffitTypeNode);
                roofSoffitTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            }

            // If the found entry is not a BrxCalculationSummarySubData, the cast yields null and
            // the method returns before counting.
            if (roofSoffitTypeNode == null)
            {
                return ResultStatus.kNullReference;
            }

            // The four counts rise before any layer is read, so the soffit is counted even if its
            // layer array is missing or every layer is excluded. For example, two soffits of type
            // A and one of type B give the family-label node 3, A 2, B 1 and all-types 3.
            roofsSoffitNode.Count = roofsSoffitNode.Count + 1;

            parentNode.Count = parentNode.Count + 1;

            roofSoffitTypeNode.Count = roofSoffitTypeNode.Count + 1;

            allTypesNode.Count = allTypesNode.Count + 1;

            // iterate through the layers
            BrxQuantityDataArray levQuantityDataArray = null;
            // Field 1 holds the layer array. If it comes back null, the method returns
            // kNullReference, but only after the counts above were already raised.
            ResultStatus status = roofSoffitData.getFieldValue(1, ref levQuantityDataArray);
            if (levQuantityDataArray == null)
            {
                return ResultStatus.kNullReference;
            }
            int i = 0;
            int size1 = levQuantityDataArray.size();
            for (; i < size1; i++)
            {
                // Array entries that are not roof soffit layers add no quantities.
                BrxRoofSoffitLayerData roofSoffitLayerData = levQuantityDataArray.getAt(i) as BrxRoofSoffitLayerData;
                if (roofSoffitLayerData == null)
                {
                    continue;
                }

                // Layers use field 6 for their own exclusion flag. An excluded layer adds nothing,
                // but its soffit stays counted.
                bool excluded = false;
                status = roofSoffitLayerData.getFieldValue(6, ref excluded);
                if (excluded)
                {
                    continue;
                }

                // The material name comes from the element for the ElementId in field 0. When no
                // element is found, the localized "none" label is used instead, so all such layers
                // merge into one material node.
                ElementId elementId = null;
                roofSoffitLayerData.getFieldValue(0, ref elementId);
                Element material = new BrxElementId(elementId).getElement();
                string materialString;
                if (material != null)
                {
                    materialString = material.Name;
                }
                else
                {
                    BrxUiCmnStringResources.instance();
                    materialString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kNone);
                }

                // All four quantities start at zero before fields 2 to 5 are read into them. Only
                // the result of the last read is kept in status.
                double area = 0;
                double volume = 0;
                double sideArea = 0;
                double circumference = 0;
                roofSoffitLayerData.getFieldValue(2, ref area);
                roofSoffitLayerData.getFieldValue(3, ref volume);
                roofSoffitLayerData.getFieldValue(4, ref sideArea);
                status = roofSoffitLayerData.getFieldValue(5, ref circumference);

                // Material nodes are keyed by name, so layers of one material merge. For example,
                // concrete layers with areas 10 and 5 on soffits of types A and B give all-types
                // concrete 15, A concrete 10 and B concrete 5.
                int index1 = 0;
                BrxCalculationSummarySubData allRoofsMaterialNode;
                if (allTypesNode.Components.find(materialString, ref index1))
                {
                    allRoofsMaterialNode = allTypesNode.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    allRoofsMaterialNode = new BrxCalculationSummarySubData(materialString, 4);
                    allTypesNode.Components.add(allRoofsMaterialNode);

                    allRoofsMaterialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    allRoofsMaterialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    allRoofsMaterialNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                    allRoofsMaterialNode[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                }

                // The all-types material node collects every layer across all types. The per-type
                // material node is updated only inside this block, so both always receive the same
                // values.
                if (allRoofsMaterialNode != null)
                {
                    allRoofsMaterialNode.Area = allRoofsMaterialNode.Area + area;
                    allRoofsMaterialNode.SideArea = allRoofsMaterialNode.SideArea + sideArea;
                    allRoofsMaterialNode.Volume = allRoofsMaterialNode.Volume + volume;
                    allRoofsMaterialNode.Circumference = allRoofsMaterialNode.Circumference + circumference;

                    BrxCalculationSummarySubData roofsMaterialNode;
                    if (roofSoffitTypeNode.Components.find(materialString, ref index1))
                    {
                        roofsMaterialNode = roofSoffitTypeNode.Components.getAt(index1) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        roofsMaterialNode = new BrxCalculationSummarySubData(materialString, 4);
                        roofSoffitTypeNode.Components.add(roofsMaterialNode);

                        roofsMaterialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                        roofsMaterialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                        roofsMaterialNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                        roofsMaterialNode[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                    }

                    if (roofsMaterialNode != null)
                    {
                        roofsMaterialNode.Area = roofsMaterialNode.Area + area;
                        roofsMaterialNode.SideArea = roofsMaterialNode.SideArea + sideArea;
                        roofsMaterialNode.Volume = roofsMaterialNode.Volume + volume;
                        roofsMaterialNode.Circumference = roofsMaterialNode.Circumference + circumference;
                    }
                }
            }

            // status holds the result of the last getFieldValue assigned to it, not an overall
            // success flag. For example, if the last layer is excluded, status is the result of
            // its exclusion read. Callers in this class ignore it.
            return status;
        }

        //------------------------------------------------------------------------------               
        protected ResultStatus _computeRampSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode,
                                                   BrxBuildingBookCalculationTypeData typeData)
        {
            // All three inputs are required. A null one returns kNullReference before the tree
            // changes.
            if (summaryData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (typeData == null)
            {
                return ResultStatus.kNullReference;
            }
            // An empty ramp list returns kNotFound before any ramp node exists.
            if (typeData.BuildingData.Ramps.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            BrxUiCmnStringResources.instance();
            string rampString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementRamp);

            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager2 == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // The project ramp branch is a single category node. Family, type and material nodes
            // are added beneath it by _addRampData. Slot 18 holds the handle until the final
            // check.
            BrxCalculationSummarySubData rampNode = new BrxCalculationSummarySubData(rampString, 1);
            parentNode.Components.add(rampNode);
            rampNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[18] = rampNode;
            rampNode.FilterCategory = EFilterCategory.kRamps;

            int i = 0;
            List<BrxCalculationSummarySubData> dlvlSummaryData;
            // The per-ramp filters match the roof soffit loop: null entries, exclusion field 6,
            // reserved Ids and levels with no summary node are skipped.
            for (int size1 = typeData.BuildingData.Ramps.size(); i < size1; i++)
            {
                BrxRampData rampData = typeData.BuildingData.Ramps.getAt(i) as BrxRampData;
                if (rampData == null)
                {
                    continue;
                }

                bool excluded = false;
                rampData.getFieldValue(6, ref excluded);
                if (excluded)
                {
                    continue;
                }

                if (rampData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }

                // An empty level name falls back to the non-associated-level label. A missing
                // level node then skips the ramp in both branches.
                string levelName = rampData.getLevel();
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager10.getString("Str_Non_Associated_Level");
                }

                BrxCalculationSummarySubData levelSummaryData = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                if ((levelSummaryData == null) || (levelSummaryData.Components == null))
                {
                    continue;
                }

                dlvlSummaryData = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                if (dlvlSummaryData == null)
                {
                    continue;
                }

                // The first ramp on a level creates that level's ramp node and fills slot 18 of
                // the level's slot list. Later ramps on the same level find the node by label.
                int index1 = 0;
                BrxCalculationSummarySubData levelRampNode;
                if (levelSummaryData.Components.find(rampString, ref index1))
                {
                    levelRampNode = levelSummaryData.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelRampNode = new BrxCalculationSummarySubData(rampString, 1);
                    levelSummaryData.Components.add(levelRampNode);
                    levelRampNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    dlvlSummaryData[18] = levelRampNode;
                    levelRampNode.FilterCategory = EFilterCategory.kRamps;
                }

                if (levelRampNode == null)
                {
                    continue;
                }
                // The same rampData goes into the level branch and then the project branch, so its
                // quantities appear once in each tree. The returned status is not checked.
                _addRampData(levelRampNode, levelSummaryData, rampData);

                _addRampData(rampNode, parentNode, rampData);
            }

            // rampNode's count rises only inside _addRampData, by RampFlightCount per ramp. For
            // example, if every kept ramp has a flight count of 0, the total stays 0 and the ramp
            // branch is removed.
            if (rampNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[18] = null;
                parentNode.Components.remove(rampNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;

        }
        //------------------------------------------------------------------------------               
        protected ResultStatus _addRampData(BrxCalculationSummarySubData rampsNode, BrxCalculationSummarySubData parentNode, BrxRampData rampData)
        {
            // Adds one ramp under rampsNode as family, then type, then material nodes. Material
            // nodes get per-subcomponent counts, areas and volumes. Family and type nodes get
            // flight count, length and footprint area, and rampsNode gets the flight count. Unlike
            // the roof soffit add, parentNode's count is not changed here.
            if (rampsNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (rampData == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // Family and type strings are the lookup keys. Ramps of one family but different types
            // share the family node and get separate type nodes.
            string familyString = rampData.getFamily();
            string typeString = rampData.getType();

            int index = 0;
            BrxCalculationSummarySubData rampsFamilyNode;
            if (rampsNode.Components.find(familyString, ref index))
            {
                rampsFamilyNode = rampsNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            else
            {
                rampsFamilyNode = new BrxCalculationSummarySubData(familyString, 2);
                rampsNode.Components.add(rampsFamilyNode);
                rampsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                rampsFamilyNode[BrxCalculationSummarySubData.EColumns.kLength] = true;
                rampsFamilyNode[BrxCalculationSummarySubData.EColumns.kFootprintArea] = true;
            }

            // Only the family node is checked after its cast. A found entry of another type
            // returns kNullReference before anything is counted.
            if (rampsFamilyNode == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxCalculationSummarySubData rampsTypeNode;
            if (rampsFamilyNode.Components.find(typeString, ref index))
            {
                rampsTypeNode = rampsFamilyNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            else
            {
                rampsTypeNode = new BrxCalculationSummarySubData(typeString, 3);
                rampsFamilyNode.Components.add(rampsTypeNode);
                rampsTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                rampsTypeNode[BrxCalculationSummarySubData.EColumns.kLength] = true;
                rampsTypeNode[BrxCalculationSummarySubData.EColumns.kFootprintArea] = true;
            }

            // Field 5 is read as the ramp length and field 0 as the footprint area. Both are added
            // only to the type and family nodes, after the subcomponent loop.
            double footprintarea = 0;
            double rampLength = 0;
            rampData.getFieldValue(5, ref rampLength);
            rampData.getFieldValue(0, ref footprintarea);

            // Field 3 is the subcomponent list, and its entries are read as
            // BrxStairSubcomponentData.
            BrxQuantityDataArray quantityDataArray = null;
            ResultStatus status = rampData.getFieldValue(3, ref quantityDataArray);
            bool railFound = false;
            int i = 0;
            int size1 = quantityDataArray.size();
            for (; i < size1; i++)
            {
                // Entries of any other type add nothing.
                BrxStairSubcomponentData rampSubcomponentData = quantityDataArray.getAt(i) as BrxStairSubcomponentData;
                if (rampSubcomponentData == null)
                {
                    continue;
                }

                // The material name comes from the element for field 3's ElementId. When no
                // element is found, the "Str_Material_NotAvailable" label is used, so all such
                // subcomponents pool under one node.
                ElementId elementId = null;
                rampSubcomponentData.getFieldValue(3, ref elementId);
                Element element = new BrxElementId(elementId).getElement();
                string materialString;
                if (element != null)
                {
                    materialString = element.Name;
                }
                else
                {
                    materialString = resourceManager10.getString("Str_Material_NotAvailable");
                }

                // Area is read from field 4 and volume from field 0. status is overwritten here
                // for every subcomponent that gets this far, including ones then skipped as rails.
                double area = 0;
                double volume = 0;
                rampSubcomponentData.getFieldValue(4, ref area);
                status = rampSubcomponentData.getFieldValue(0, ref volume);

                // Only the first element of ElementIds decides whether the subcomponent is a rail.
                // With no ids, null is passed to isElementRail.
                Element firstElement = null;
                if ((rampSubcomponentData.ElementIds != null) && (rampSubcomponentData.ElementIds.Count > 0))
                {
                    firstElement = rampSubcomponentData.ElementIds.getElementAt(0);
                }

                // Once a rail subcomponent appears, railFound stays true and every later
                // subcomponent in the list is skipped, whatever it is. For example, the list [run,
                // rail, landing] counts only the run.
                if (BrxUtil.isElementRail(firstElement))
                {
                    railFound = true;
                    continue;
                }
                if (railFound)
                {
                    continue;
                }

                // Material nodes under the type node are found or created by material name, so
                // subcomponents of one material merge.
                int index2 = 0;
                BrxCalculationSummarySubData rampsMaterialNode;
                if (rampsTypeNode.Components.find(materialString, ref index2))
                {
                    rampsMaterialNode = rampsTypeNode.Components.getAt(index2) as BrxCalculationSummarySubData;
                }
                else
                {
                    rampsMaterialNode = new BrxCalculationSummarySubData(materialString, 4);
                    rampsTypeNode.Components.add(rampsMaterialNode);

                    rampsMaterialNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    rampsMaterialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    rampsMaterialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                }

                if (rampsMaterialNode != null)
                {
                    // The count adds ElementIds.Size times RampFlightCount, or just
                    // RampFlightCount when there is no id list. For example, 4 ids and 2 flights
                    // add 8.
                    int count;
                    if (rampSubcomponentData.ElementIds != null)
                    {
                        count = rampSubcomponentData.ElementIds.Size;
                        count = count * rampData.RampFlightCount;
                        rampsMaterialNode.Count = rampsMaterialNode.Count + count;
                    }
                    else
                    {
                        rampsMaterialNode.Count = rampsMaterialNode.Count + rampData.RampFlightCount;
                    }

                    // Area and volume are added once and are not multiplied by the flight count.
                    rampsMaterialNode.Area = rampsMaterialNode.Area + area;
                    rampsMaterialNode.Volume = rampsMaterialNode.Volume + volume;
                }
            }

            // The category, type and family counts rise by RampFlightCount, not by one, so a ramp
            // with 3 flights counts as 3. Length and footprint area go only to the type and family
            // nodes.
            rampsNode.Count = rampsNode.Count + rampData.RampFlightCount;
            rampsTypeNode.Count = rampsTypeNode.Count + rampData.RampFlightCount;
            rampsTypeNode.Length = rampsTypeNode.Length + rampLength;
            rampsTypeNode.FootprintArea = rampsTypeNode.FootprintArea + footprintarea;

            rampsFamilyNode.Count = rampsFamilyNode.Count + rampData.RampFlightCount;
            rampsFamilyNode.Length = rampsFamilyNode.Length + rampLength;
            rampsFamilyNode.FootprintArea = rampsFamilyNode.FootprintArea + footprintarea;
            // This returns the status of the last volume read, or of the field 3 read when no
            // subcomponent reached the volume read.
            return status;
        }

        //------------------------------------------------------------------------------                              
        protected ResultStatus _computeStairSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode,
                                                    BrxBuildingBookCalculationTypeData typeData)
        {
            // All three inputs are required. A null one returns kNullReference before the tree
            // changes.
            if (summaryData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (typeData == null)
            {
                return ResultStatus.kNullReference;
            }
            // An empty stair list returns kNotFound before any stair node exists.
            if (typeData.BuildingData.Stairs.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            BrxUiCmnStringResources.instance();
            string stairsString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryStairs);

            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager2 == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // The project stairs category node goes into slot 17. Family, type and material nodes
            // are added under it by _addStairData.
            BrxCalculationSummarySubData stairsRootNode = new BrxCalculationSummarySubData(stairsString, 1);
            parentNode.Components.add(stairsRootNode);
            stairsRootNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[17] = stairsRootNode;
            stairsRootNode.FilterCategory = EFilterCategory.kStairs;

            int i = 0;
            List<BrxCalculationSummarySubData> dlvlSummaryData;
            // Each stair goes through the same filters as soffits and ramps: null entries,
            // exclusion field 6, reserved Ids and levels with no summary node are skipped.
            for (int size1 = typeData.BuildingData.Stairs.size(); i < size1; i++)
            {
                BrxStairData stairData = typeData.BuildingData.Stairs.getAt(i) as BrxStairData;
                if (stairData == null)
                {
                    continue;
                }

                bool excluded = false;
                stairData.getFieldValue(6, ref excluded);
                if (excluded)
                {
                    continue;
                }

                if (stairData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }

                // An empty level name falls back to the non-associated-level label, which must
                // match an existing level node.
                string levelName = stairData.getLevel();
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager10.getString("Str_Non_Associated_Level");
                }

                BrxCalculationSummarySubData levelSummaryData = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                if ((levelSummaryData == null) || (levelSummaryData.Components == null))
                {
                    continue;
                }

                dlvlSummaryData = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                if (dlvlSummaryData == null)
                {
                    continue;
                }

                // The first stair on a level creates the level's stairs node and fills slot 17 of
                // that level's slot list. Later stairs reuse the node.
                int index1 = 0;
                BrxCalculationSummarySubData levelsStairNode;
                if (levelSummaryData.Components.find(stairsString, ref index1))
                {
                    levelsStairNode = levelSummaryData.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelsStairNode = new BrxCalculationSummarySubData(stairsString, 1);
                    levelSummaryData.Components.add(levelsStairNode);
                    levelsStairNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    dlvlSummaryData[17] = levelsStairNode;
                    levelsStairNode.FilterCategory = EFilterCategory.kStairs;
                }

                if (levelsStairNode == null)
                {
                    continue;
                }
                // Level branch first, then project, with the same stairData. The returned status
                // is not checked.
                _addStairData(levelsStairNode, levelSummaryData, stairData);

                _addStairData(stairsRootNode, parentNode, stairData);
            }

            // The project count rises by MultistoryStairFlightCount per stair. A total of zero or
            // less removes the branch and clears slot 17.
            if (stairsRootNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[17] = null;
                parentNode.Components.remove(stairsRootNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;

        }

        //------------------------------------------------------------------------------               
        protected ResultStatus _addStairData(BrxCalculationSummarySubData stairsNode, BrxCalculationSummarySubData parentNode, BrxStairData stairData)
        {
            // Adds one stair under stairsNode as family, type and material nodes. This follows the
            // ramp logic, but the counts are multiplied by MultistoryStairFlightCount, there is no
            // length column, and the footprint area is read after the subcomponent loop.
            if (stairsNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (stairData == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // Family and type strings key the child nodes, so stairs sharing both strings merge
            // into one type node.
            string familyString = stairData.getFamily();
            string typeString = stairData.getType();

            int index = 0;
            BrxCalculationSummarySubData stairsFamilyNode;
            if (stairsNode.Components.find(familyString, ref index))
            {
                stairsFamilyNode = stairsNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            else
            {
                stairsFamilyNode = new BrxCalculationSummarySubData(familyString, 2);
                stairsNode.Components.add(stairsFamilyNode);
                stairsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                stairsFamilyNode[BrxCalculationSummarySubData.EColumns.kFootprintArea] = true;
            }

            // Only the family node's cast result is checked. A non-matching entry returns
            // kNullReference with nothing counted.
            if (stairsFamilyNode == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxCalculationSummarySubData stairsTypeNode;
            if (stairsFamilyNode.Components.find(typeString, ref index))
            {
                stairsTypeNode = stairsFamilyNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            else
            {
                stairsTypeNode = new BrxCalculationSummarySubData(typeString, 3);
                stairsFamilyNode.Components.add(stairsTypeNode);
                stairsTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                stairsTypeNode[BrxCalculationSummarySubData.EColumns.kFootprintArea] = true;
            }

            BrxQuantityDataArray quantityDataArray = null;
            // Field 3 supplies the subcomponent list. This status is replaced later by the
            // footprint read.
            ResultStatus status = stairData.getFieldValue(3, ref quantityDataArray);
            bool railFound = false;
            int i = 0;
            int size1 = quantityDataArray.size();
            for (; i < size1; i++)
            {
                BrxStairSubcomponentData stairSubcomponentData = quantityDataArray.getAt(i) as BrxStairSubcomponentData;
                if (stairSubcomponentData == null)
                {
                    continue;
                }

                // The material name comes from field 3's element, or the
                // "Str_Material_NotAvailable" label when no element is found.
                ElementId elementId1 = null;
                stairSubcomponentData.getFieldValue(3, ref elementId1);
                Element element = new BrxElementId(elementId1).getElement();
                string materialString;
                if (element != null)
                {
                    materialString = element.Name;
                }
                else
                {
                    materialString = resourceManager10.getString("Str_Material_NotAvailable");
                }

                // Area is read from field 4 and volume from field 0. Unlike the ramp version,
                // these reads do not update status.
                double area = 0;
                double volume = 0;
                stairSubcomponentData.getFieldValue(4, ref area);
                stairSubcomponentData.getFieldValue(0, ref volume);

                // Only the first id's element is tested for being a rail. An empty or null id list
                // passes null.
                Element firstElement = null;
                if ((stairSubcomponentData.ElementIds != null) && (stairSubcomponentData.ElementIds.Count > 0))
                {
                    firstElement = stairSubcomponentData.ElementIds.getElementAt(0);
                }

                // As with ramps, the first rail subcomponent sets railFound and every later entry
                // in the list is skipped. For example, [flight, rail, landing] adds only the
                // flight.
                if (BrxUtil.isElementRail(firstElement))
                {
                    railFound = true;
                    continue;
                }
                if (railFound)
                {
                    continue;
                }

                BrxCalculationSummarySubData stairsMaterialNode;
                if (stairsTypeNode.Components.find(materialString, ref index))
                {
                    stairsMaterialNode = stairsTypeNode.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                else
                {
                    stairsMaterialNode = new BrxCalculationSummarySubData(materialString, 4);
                    stairsTypeNode.Components.add(stairsMaterialNode);

                    stairsMaterialNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    stairsMaterialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    stairsMaterialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                }

                if (stairsMaterialNode != null)
                {
                    // The count adds ElementIds.Size times MultistoryStairFlightCount, or just
                    // MultistoryStairFlightCount without an id list. For example, 2 ids and 3
                    // flights add 6.
                    int count;
                    if (stairSubcomponentData.ElementIds != null)
                    {
                        count = stairSubcomponentData.ElementIds.Size;
                        count = count * stairData.MultistoryStairFlightCount;
                        stairsMaterialNode.Count = stairsMaterialNode.Count + count;
                    }
                    else
                    {
                        stairsMaterialNode.Count = stairsMaterialNode.Count + stairData.MultistoryStairFlightCount;
                    }
                    // Area and volume are added once per subcomponent and are not multiplied by
                    // the flight count.
                    stairsMaterialNode.Area = stairsMaterialNode.Area + area;
                    stairsMaterialNode.Volume = stairsMaterialNode.Volume + volume;
                }
            }
            // The footprint area is read from field 0 after the loop. This read's status is the
            // one the method returns.
            double footprintarea = 0;
            status = stairData.getFieldValue(0, ref footprintarea);

            // The category, type and family counts all rise by MultistoryStairFlightCount. The
            // footprint area goes only to the type and family nodes.
            stairsNode.Count = stairsNode.Count + stairData.MultistoryStairFlightCount;
            stairsTypeNode.Count = stairsTypeNode.Count + stairData.MultistoryStairFlightCount;
            stairsTypeNode.FootprintArea = stairsTypeNode.FootprintArea + footprintarea;

            stairsFamilyNode.Count = stairsFamilyNode.Count + stairData.MultistoryStairFlightCount;
            stairsFamilyNode.FootprintArea = stairsFamilyNode.FootprintArea + footprintarea;

            return status;
        }

        //------------------------------------------------------------------------------                              
        protected ResultStatus _computeRailingSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode,
                                                 BrxBuildingBookCalculationTypeData typeData)
        {
            // All three inputs are required. A null one returns kNullReference before the tree
            // changes.
            if (summaryData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parentNode == null)
            {
                return ResultStatus.kNullReference;
            }
            if (typeData == null)
            {
                return ResultStatus.kNullReference;
            }
            // An empty railing list returns kNotFound before any railing node exists.
            if (typeData.BuildingData.Railings.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            BrxUiCmnStringResources.instance();
            string railingsString = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryRailings);

            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager2 == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxResourceManager resourceManager10 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager10 == null)
            {
                return ResultStatus.kNullReference;
            }

            // The project railings category node goes into slot 19, which is cleared again if the
            // final count is zero or less.
            BrxCalculationSummarySubData railingNode = new BrxCalculationSummarySubData(railingsString, 1);
            parentNode.Components.add(railingNode);
            railingNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[19] = railingNode;
            railingNode.FilterCategory = EFilterCategory.kRailings;

            int i = 0;
            List<BrxCalculationSummarySubData> dlvlSummaryData;
            for (int size1 = typeData.BuildingData.Railings.size(); i < size1; i++)
            {
                BrxRailingData railingData = typeData.BuildingData.Railings.getAt(i) as BrxRailingData;
                if (railingData == null)
                {
                    continue;
                }

                // Railings read their exclusion flag from field 4, not from field 6 as the other
                // three categories do.
                bool excluded = false;
                railingData.getFieldValue(4, ref excluded);
                if (excluded)
                {
                    continue;
                }

                // Railings at or above kFirstViewportFormsId are skipped, as in the other loops.
                if (railingData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }

                // An empty level name falls back to the non-associated-level label. A missing
                // level node skips the railing in both branches.
                string levelName = railingData.getLevel();
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager10.getString("Str_Non_Associated_Level");
                }

                BrxCalculationSummarySubData levelSummaryData = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                if ((levelSummaryData == null) || (levelSummaryData.Components == null))
                {
                    continue;
                }

                dlvlSummaryData = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                if (dlvlSummaryData == null)
                {
                    continue;
                }

                // The first railing on a level creates the level's railings node and fills slot 19
                // of that level's slot list. Later railings find it by label.
                int index1 = 0;
                BrxCalculationSummarySubData levelsRailingNode;
                if (levelSummaryData.Components.find(railingsString, ref index1))
                {
                    levelsRailingNode = levelSummaryData.Components.getAt(index1) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelsRailingNode = new BrxCalculationSummarySubData(railingsString, 1);
                    levelSummaryData.Components.add(levelsRailingNode);
                    levelsRailingNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    dlvlSummaryData[19] = levelsRailingNode;
                    levelsRailingNode.FilterCategory = EFilterCategory.kRailings;
                }

                if (levelsRailingNode == null)
                {
                    continue;
                }
                // _addRailingData runs for the level branch and then the project branch with the
                // same railingData. Its returned status is not checked.
                _addRailingData(levelsRailingNode, levelSummaryData, railingData);

                _addRailingData(railingNode, parentNode, railingData);
            }

            // Whether the branch stays depends only on the count _addRailingData leaves on
            // railingNode. Zero or less removes the node, clears slot 19 and returns kNotFound.
            if (railingNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[19] = null;
                parentNode.Components.remove(railingNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;

        }
    }
}
