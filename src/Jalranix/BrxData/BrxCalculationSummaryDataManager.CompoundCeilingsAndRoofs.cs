using System;
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Calculation summary data manager.
    /// </summary>
    public partial class BrxCalculationSummaryDataManager
    {
        /// <summary>
        /// Builds the compound-ceiling branch twice: a project-wide node added under parentNode,
        /// and, for each qualifying ceiling, a node under that ceiling's level. Returns
        /// kInvalidInput for any null argument or missing resource manager, kNotFound when the
        /// building has no compound ceilings or none of them is counted, and kOk otherwise.
        /// </summary>
        protected ResultStatus _computeCeilingCompoundSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kInvalidInput;

            if (parentNode == null)
                return ResultStatus.kInvalidInput;

            if (typeData == null)
                return ResultStatus.kInvalidInput;

            // An empty list stops here, before any node is created, so nothing has to be undone.
            if (typeData.BuildingData.CeilingsCompound.size() <= 0)
                return ResultStatus.kNotFound;

            // instance() is called ahead of the static getString lookup; the ceilings category
            // label read here is the text later used to find each level's ceilings node.
            BrxUi.BrxUiCmnStringResources.instance();

            string summaryText = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryCeilings);
            // Both resource managers come from the same module; this one supplies the family
            // label, the second one the all-types and non-associated-level labels.
            Jalranix.BrxDataManagers.BrxResourceManager catFacesResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catFacesResMgr == null)
                return ResultStatus.kInvalidInput;

            Jalranix.BrxDataManagers.BrxResourceManager catDialogResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catDialogResMgr == null)
                return ResultStatus.kInvalidInput;

            // create tree node per family type.
            BrxCalculationSummarySubData ceilingCompoundsNode = new BrxCalculationSummarySubData(catFacesResMgr.getString("FamilyCeilingCompound"), 2);
            // The node is attached and registered before the loop so the per-ceiling adds can
            // accumulate into it; if nothing is counted, the block at the end detaches and
            // unregisters it again.
            parentNode.Components.add(ceilingCompoundsNode);
            ceilingCompoundsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // SummaryDataByProjectPt is indexed by the EFilterCategory value, giving direct access
            // to the project-wide compound node without walking the tree.
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kCeilings_Compound] = ceilingCompoundsNode;
            ceilingCompoundsNode.FilterCategory = EFilterCategory.kCeilings_Compound;

            // Child that groups all compound-ceiling types; the second constructor argument rises
            // from 1 to 4 as nodes nest deeper throughout this file.
            BrxCalculationSummarySubData allCeilingCompoundsNode = new BrxCalculationSummarySubData(catDialogResMgr.getString("Summary_CeilingCompound_AllTypes"), 3);
            ceilingCompoundsNode.Components.add(allCeilingCompoundsNode);
            allCeilingCompoundsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // fill tree with context  data
            for (int index = 0; index < typeData.BuildingData.CeilingsCompound.size(); index++)
            {
                // Entries that are not BrxCeilingData give null from the as-cast and are skipped
                // without touching any count.
                object pCeilingData = typeData.BuildingData.CeilingsCompound.getAt(index);
                BrxCeilingData data = pCeilingData as BrxCeilingData;
                if (data != null)
                {
                    bool isComponent = false;
                    data.getFieldValue((int)BrxCeilingData.EFields.kIsAComponent, ref isComponent);

                    //fields tagged as "isAComponent" should be ignored (walls and floors created automatically through Interior Fields)
                    if (!isComponent && data.Id < (int)ReservedId.kFirstViewportFormsId)
                    {
                        // Ceilings without a level name are looked up under the one
                        // non-associated-level label, so they all share one level node.
                        string strLevel = data.getLevel();
                        if (string.IsNullOrEmpty(strLevel))
                            strLevel = catDialogResMgr.getString("Str_Non_Associated_Level");

                        // If the level node, its Components or its filter-pointer list is null,
                        // the ceiling is skipped entirely, including the project-wide add further
                        // down, so it is counted nowhere.
                        BrxCalculationSummarySubData levelData = summaryData.RootByLevel.getSummaryDataForLevel(strLevel);
                        if (levelData != null && levelData.Components != null)
                        {

                            List<BrxCalculationSummarySubData> levelDataPt = summaryData.RootByLevel.getSummaryDataPtForLevel(strLevel);
                            if (levelDataPt != null)
                            {

                                BrxCalculationSummarySubData catNode;
                                int index2 = 0;
                                // Child nodes are looked up by their display text. A level's
                                // ceilings node is shared with the basic ceilings and only created
                                // on first use.
                                if (levelData.Components.find(summaryText, ref index2))
                                    catNode = levelData.Components.getAt(index2) as BrxCalculationSummarySubData;
                                else
                                {
                                    // A new level category node is registered in the level's
                                    // pointer list under kCeilings_Result; one found by its text
                                    // keeps the registration it already has.
                                    catNode = new BrxCalculationSummarySubData(summaryText, 1);
                                    levelData.Components.add(catNode);
                                    catNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                    levelDataPt[(int)EFilterCategory.kCeilings_Result] = catNode;
                                    catNode.FilterCategory = EFilterCategory.kCeilings_Result;
                                }

                                // A found child whose as-cast gives null makes the ceiling be
                                // skipped for both the level and the project branch.
                                if (catNode != null)
                                {
                                    BrxCalculationSummarySubData parentCeilingCompoundsNode;
                                    // index2 is reused as the out index of every find, so each
                                    // getAt must read it straight after its own find.
                                    if (catNode.Components.find(catFacesResMgr.getString("FamilyCeilingCompound"), ref index2))
                                        parentCeilingCompoundsNode = catNode.Components.getAt(index2) as BrxCalculationSummarySubData;
                                    else
                                    {
                                        // The per-level compound node is created under the level's
                                        // ceilings node and registered in levelDataPt under
                                        // kCeilings_Compound, mirroring the project-wide
                                        // registration.
                                        parentCeilingCompoundsNode = new BrxCalculationSummarySubData(catFacesResMgr.getString("FamilyCeilingCompound"), 2);
                                        catNode.Components.add(parentCeilingCompoundsNode);
                                        parentCeilingCompoundsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                        levelDataPt[(int)EFilterCategory.kCeilings_Compound] = parentCeilingCompoundsNode;
                                        parentCeilingCompoundsNode.FilterCategory = EFilterCategory.kCeilings_Compound;
                                    }

                                    if (parentCeilingCompoundsNode != null)
                                    {
                                        BrxCalculationSummarySubData allParentCeilingCompoundNode;
                                        // Found by the same dialog string used to create it below,
                                        // so repeated ceilings on one level reuse a single
                                        // all-types node.
                                        if (parentCeilingCompoundsNode.Components.find(catDialogResMgr.getString("Summary_CeilingCompound_AllTypes"), ref index2))
                                            allParentCeilingCompoundNode = parentCeilingCompoundsNode.Components.getAt(index2) as BrxCalculationSummarySubData;
                                        else
                                        {
                                            allParentCeilingCompoundNode = new BrxCalculationSummarySubData(catDialogResMgr.getString("Summary_CeilingCompound_AllTypes"), 3);
                                            parentCeilingCompoundsNode.Components.add(allParentCeilingCompoundNode);
                                            allParentCeilingCompoundNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                        }

                                        // The level branch is filled first, with levelData as its
                                        // parent, then the project branch with parentNode. catNode
                                        // itself is not passed to the add call, so its count is
                                        // raised here, one per ceiling.
                                        _addCeilingCompoundData(parentCeilingCompoundsNode, levelData, allParentCeilingCompoundNode, data);
                                        catNode.Count++;

                                        _addCeilingCompoundData(ceilingCompoundsNode, parentNode, allCeilingCompoundsNode, data);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This method never increments ceilingCompoundsNode.Count itself, so the check
            // reflects what the project-branch add calls recorded; a zero count clears the
            // registration and detaches both project nodes.
            if (ceilingCompoundsNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kCeilings_Compound] = null;
                ceilingCompoundsNode.Components.remove(allCeilingCompoundsNode);
                parentNode.Components.remove(ceilingCompoundsNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Groups basic and glazing roofs under one level-1 roofs node attached to parentNode and
        /// registered under kRoofs_Result, filling it by calling computeSummary with the two roof
        /// filter categories in turn. Returns kNotFound, after removing the node, only when both
        /// calls return something other than kOk, or earlier when the building has neither kind of
        /// roof.
        /// </summary>
        protected ResultStatus _computeRoofSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kInvalidInput;

            if (parentNode == null)
                return ResultStatus.kInvalidInput;

            if (typeData == null)
                return ResultStatus.kInvalidInput;

            // kNotFound only when both lists are empty; one non-empty list is enough to build the
            // node.
            if (typeData.BuildingData.RoofsBasic.size() <= 0 && typeData.BuildingData.RoofsGlazing.size() <= 0)
                return ResultStatus.kNotFound;

            Jalranix.BrxDataManagers.BrxResourceManager catDialogResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catDialogResMgr == null)
                return ResultStatus.kInvalidInput;

            // create tree node per family type. 
            BrxUi.BrxUiCmnStringResources.instance();

            // Uses the roofs category label, the same text the per-level roofs nodes carry, but
            // this node hangs off parentNode rather than a level.
            BrxCalculationSummarySubData roofsNode = new BrxCalculationSummarySubData(BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryRoofs), 1);
            parentNode.Components.add(roofsNode);
            roofsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kRoofs_Result] = roofsNode;
            roofsNode.FilterCategory = EFilterCategory.kRoofs_Result;

            bool hasData = true;
            // Sorting is switched off on the roofs node's children before the basic and glazing
            // branches are added.
            roofsNode.Components.IsSorted = false;

            // Any status other than kOk counts as no data, kInvalidInput included. Both kOk, or
            // either one kOk, give kOk; only both failing removes the roofs node and returns
            // kNotFound.
            if (computeSummary(summaryData, roofsNode, typeData, EFilterCategory.kRoofs_Basic) != ResultStatus.kOk)
                hasData = false;

            if (computeSummary(summaryData, roofsNode, typeData, EFilterCategory.kRoofs_Glazing) != ResultStatus.kOk)
            {
                if (!hasData)
                {
                    // The registration slot is cleared along with detaching the node, so the slot
                    // does not point at a node that is no longer in the tree.
                    summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kRoofs_Result] = null;
                    parentNode.Components.remove(roofsNode);
                    return ResultStatus.kNotFound;
                }
            }
            return ResultStatus.kOk;

        }
        /// <summary>
        /// Adds one basic roof to a family-type node under roofsNode (named by the roof's type,
        /// created on first use) and to allTypesNode: first the five edge lengths and counts, then
        /// per-layer volume and surfaces grouped by material name. Returns kInvalidInput for null
        /// arguments, a missing resource manager, a failed family-node cast or a null layer array,
        /// otherwise the status of the last field read that set res.
        /// </summary>
        protected ResultStatus _addRoofBasicData(BrxCalculationSummarySubData roofsNode, BrxCalculationSummarySubData parentNode,
            BrxCalculationSummarySubData allTypesNode, BrxRoofData roofData)
        {
            if (roofsNode == null)
                return ResultStatus.kInvalidInput;

            if (parentNode == null)
                return ResultStatus.kInvalidInput;

            if (allTypesNode == null)
                return ResultStatus.kInvalidInput;

            if (roofData == null)
                return ResultStatus.kInvalidInput;

            Jalranix.BrxDataManagers.BrxResourceManager bbCalcResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (bbCalcResMgr == null)
                return ResultStatus.kInvalidInput;

            string strType = roofData.getType();
            int index = 0;
            BrxCalculationSummarySubData roofsFamilyNode;
            // Family nodes are keyed by the type text from getType, so roofs of the same type
            // share one node; a new one enables count and the five length columns.
            if (!roofsNode.Components.find(strType, ref index))
            {
                roofsFamilyNode = new BrxCalculationSummarySubData(strType, 3);
                roofsNode.Components.add(roofsFamilyNode);
                roofsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                roofsFamilyNode[BrxCalculationSummarySubData.EColumns.kGableLength] = true;
                roofsFamilyNode[BrxCalculationSummarySubData.EColumns.kEaveLength] = true;
                roofsFamilyNode[BrxCalculationSummarySubData.EColumns.kRidgeLength] = true;
                roofsFamilyNode[BrxCalculationSummarySubData.EColumns.kHipRafterLength] = true;
                roofsFamilyNode[BrxCalculationSummarySubData.EColumns.kValleyLength] = true;
            }
            else
                roofsFamilyNode = roofsNode.Components.getAt(index) as BrxCalculationSummarySubData;

            if (roofsFamilyNode == null)
                return ResultStatus.kInvalidInput;

            // area is reused for all five lengths, and each read is added to both the family node
            // and allTypesNode. E.g. gable lengths 4.0 on a type A roof and 6.0 on a type B roof
            // give family nodes of 4.0 and 6.0 and an all-types total of 10.0.
            double area = 0;
            roofData.getFieldValue((int)BrxRoofData.EFields.kGableLength, ref area);
            roofsFamilyNode.GableLength += area;
            allTypesNode.GableLength += area;
            roofData.getFieldValue((int)BrxRoofData.EFields.kEaveLength, ref area);
            roofsFamilyNode.EaveLength += area;
            allTypesNode.EaveLength += area;
            roofData.getFieldValue((int)BrxRoofData.EFields.kRidgeLength, ref area);
            roofsFamilyNode.RidgeLength += area;
            allTypesNode.RidgeLength += area;
            roofData.getFieldValue((int)BrxRoofData.EFields.kHipRafterLength, ref area);
            roofsFamilyNode.HipRafterLength += area;
            allTypesNode.HipRafterLength += area;
            roofData.getFieldValue((int)BrxRoofData.EFields.kValleyLength, ref area);
            roofsFamilyNode.ValleyLength += area;
            allTypesNode.ValleyLength += area;
            // Each of the four nodes gains exactly one per roof; when a caller passes a level node
            // as parentNode, that level's own count rises too.
            roofsNode.Count++;
            parentNode.Count++;
            allTypesNode.Count++;
            roofsFamilyNode.Count++;

            // The lengths and counts above are already added when the layer array is read, so a
            // null array returns kInvalidInput with those totals left in place.
            BrxQuantityDataArray entryListArray = null;
            ResultStatus res = roofData.getFieldValue((int)BrxRoofData.EFields.kLayers, ref entryListArray);
            if (entryListArray == null) return ResultStatus.kInvalidInput;

            // These are declared outside the loop and overwritten by each layer's reads.
            Autodesk.Revit.DB.ElementId layerTypeId = null;
            double volume = 0;
            double interiorSurface = 0;
            double exteriorSurface = 0;

            // Layers are merged by material name: two layers whose materials resolve to the same
            // name, with volumes 0.3 and 0.5, add up to 0.8 in one node. Entries that are not
            // BrxRoofLayerData, or that have kVoidValue set, add nothing.
            for (int index2 = 0; index2 < entryListArray.size(); index2++)
            {

                object pLayerData = entryListArray.getAt(index2);
                BrxRoofLayerData roofLayerData = pLayerData as BrxRoofLayerData;
                if (roofLayerData != null)
                {
                    bool hasError = false;
                    // A true kVoidValue flag skips the layer, yet res still takes this read's
                    // status, so it can become the method's return value.
                    res = roofLayerData.getFieldValue((int)BrxRoofLayerData.EFields.kVoidValue, ref hasError);

                    if (hasError == false)
                    {
                        roofLayerData.getFieldValue((int)BrxRoofLayerData.EFields.kMaterial, ref layerTypeId);
                        // The material id is resolved to a model element through BrxElementId;
                        // when no element comes back, the layer is filed under the common
                        // not-available label, so all such layers share one node.
                        Autodesk.Revit.DB.Element layerType = new BrxElementId(layerTypeId).getElement();
                        string layerTypeName;
                        if (layerType != null)
                            layerTypeName = layerType.Name;
                        else
                        {
                            BrxUi.BrxUiCmnStringResources.instance();
                            layerTypeName = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kNotAvailable3D);
                        }

                        roofLayerData.getFieldValue((int)BrxRoofLayerData.EFields.kVolume, ref volume);
                        roofLayerData.getFieldValue((int)BrxRoofLayerData.EFields.kInteriorSurface, ref interiorSurface);
                        // Only this last read's status is kept in res; the volume and
                        // interior-surface statuses are not checked.
                        res = roofLayerData.getFieldValue((int)BrxRoofLayerData.EFields.kExteriorSurface, ref exteriorSurface);


                        BrxCalculationSummarySubData layerTypeNode;
                        // index, last set by the family lookup, is reused here as the out index of
                        // this find.
                        if (!allTypesNode.Components.find(layerTypeName, ref index))
                        {
                            // Layer nodes nest at 4 with the volume and both surface columns; they
                            // get no count column.
                            layerTypeNode = new BrxCalculationSummarySubData(layerTypeName, 4);
                            allTypesNode.Components.add(layerTypeNode);
                            layerTypeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                            layerTypeNode[BrxCalculationSummarySubData.EColumns.kInteriorSurface] = true;
                            layerTypeNode[BrxCalculationSummarySubData.EColumns.kExteriorSurface] = true;
                        }
                        else
                            layerTypeNode = allTypesNode.Components.getAt(index) as BrxCalculationSummarySubData;

                        // The family node's copy of the layer is updated only inside this block,
                        // after the all-types copy has been obtained and updated.
                        if (layerTypeNode != null)
                        {
                            layerTypeNode.Volume += volume;
                            layerTypeNode.InteriorSurfaces += interiorSurface;
                            layerTypeNode.ExteriorSurfaces += exteriorSurface;

                            if (!roofsFamilyNode.Components.find(layerTypeName, ref index))
                            {
                                // The same material name gets a separate node under the family
                                // node, holding that family's share of the layer totals.
                                layerTypeNode = new BrxCalculationSummarySubData(layerTypeName, 4);
                                roofsFamilyNode.Components.add(layerTypeNode);
                                layerTypeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                                layerTypeNode[BrxCalculationSummarySubData.EColumns.kInteriorSurface] = true;
                                layerTypeNode[BrxCalculationSummarySubData.EColumns.kExteriorSurface] = true;
                            }
                            else
                                layerTypeNode = roofsFamilyNode.Components.getAt(index) as BrxCalculationSummarySubData;

                            if (layerTypeNode != null)
                            {
                                layerTypeNode.Volume += volume;
                                layerTypeNode.InteriorSurfaces += interiorSurface;
                                layerTypeNode.ExteriorSurfaces += exteriorSurface;
                            }
                        }
                    }
                }
            }
            // res holds the last assignment: the kExteriorSurface read of the last processed
            // BrxRoofLayerData entry, its kVoidValue read if that entry was void, or the kLayers
            // read when there are no such entries. The callers in this file ignore it.
            return res;
        }

        /// <summary>
        /// Builds the basic-roof branch: a project-wide FamilyRoofBasic node with an all-types
        /// child under parentNode, and, for each qualifying roof, a level path of roofs category,
        /// FamilyRoofBasic and all-types nodes, each created on first use. Returns kInvalidInput
        /// for null arguments or resource managers, kNotFound when there are no basic roofs or none
        /// is counted, otherwise kOk.
        /// </summary>
        protected ResultStatus _computeRoofBasicSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kInvalidInput;

            if (parentNode == null)
                return ResultStatus.kInvalidInput;

            if (typeData == null)
                return ResultStatus.kInvalidInput;

            if (typeData.BuildingData.RoofsBasic.size() <= 0)
                return ResultStatus.kNotFound;

            BrxUi.BrxUiCmnStringResources.instance();

            // The glazing pass uses this same roofs category label to find the level roofs node,
            // so basic and glazing roofs on one level share that node.
            string summaryText = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryRoofs);

            Jalranix.BrxDataManagers.BrxResourceManager catFacesResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catFacesResMgr == null)
                return ResultStatus.kInvalidInput;

            Jalranix.BrxDataManagers.BrxResourceManager catDialogResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catDialogResMgr == null)
                return ResultStatus.kInvalidInput;

            // create tree node per family type. 
            BrxCalculationSummarySubData roofsNode = new BrxCalculationSummarySubData(catFacesResMgr.getString("FamilyRoofBasic"), 2);
            parentNode.Components.add(roofsNode);
            roofsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kRoofs_Basic] = roofsNode;
            roofsNode.FilterCategory = EFilterCategory.kRoofs_Basic;

            // The all-types node enables the same five length columns that _addRoofBasicData
            // enables on family nodes, since it receives the same length sums.
            BrxCalculationSummarySubData allRoofsBasicNode = new BrxCalculationSummarySubData(catDialogResMgr.getString("Summary_RoofBasic_AllTypes"), 3);
            roofsNode.Components.add(allRoofsBasicNode);
            allRoofsBasicNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            allRoofsBasicNode[BrxCalculationSummarySubData.EColumns.kGableLength] = true;
            allRoofsBasicNode[BrxCalculationSummarySubData.EColumns.kEaveLength] = true;
            allRoofsBasicNode[BrxCalculationSummarySubData.EColumns.kRidgeLength] = true;
            allRoofsBasicNode[BrxCalculationSummarySubData.EColumns.kHipRafterLength] = true;
            allRoofsBasicNode[BrxCalculationSummarySubData.EColumns.kValleyLength] = true;

            // fill tree with context  data
            for (int index = 0; index < typeData.BuildingData.RoofsBasic.size(); index++)
            {
                object pRoofData = typeData.BuildingData.RoofsBasic.getAt(index);
                BrxRoofData data = pRoofData as BrxRoofData;
                if (data != null)
                {
                    bool isComponent = false;
                    data.getFieldValue((int)BrxRoofData.EFields.kIsAComponent, ref isComponent);

                    //fields tagged as "isAComponent" should be ignored (walls and floors created automatically through Interior Fields)
                    if (!isComponent && data.Id < (int)ReservedId.kFirstViewportFormsId)
                    {
                        string strLevel = data.getLevel();
                        if (string.IsNullOrEmpty(strLevel))
                            strLevel = catDialogResMgr.getString("Str_Non_Associated_Level");

                        // As in the ceiling pass, a missing level node or pointer list skips the
                        // roof for both branches.
                        BrxCalculationSummarySubData levelData = summaryData.RootByLevel.getSummaryDataForLevel(strLevel);
                        if (levelData != null && levelData.Components != null)
                        {
                            List<BrxCalculationSummarySubData> levelDataPt = summaryData.RootByLevel.getSummaryDataPtForLevel(strLevel);
                            if (levelDataPt != null)
                            {
                                BrxCalculationSummarySubData roofLevelNode;
                                int index2 = 0;
                                if (levelData.Components.find(summaryText, ref index2))
                                    roofLevelNode = levelData.Components.getAt(index2) as BrxCalculationSummarySubData;
                                else
                                {
                                    // A new level roofs node is registered under kRoofs_Result in
                                    // the level's pointer list.
                                    roofLevelNode = new BrxCalculationSummarySubData(summaryText, 1);
                                    levelData.Components.add(roofLevelNode);
                                    roofLevelNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                    levelDataPt[(int)EFilterCategory.kRoofs_Result] = roofLevelNode;
                                    roofLevelNode.FilterCategory = EFilterCategory.kRoofs_Result;
                                }
                                if (roofLevelNode != null)
                                {
                                    BrxCalculationSummarySubData roofsParentNode;
                                    if (roofLevelNode.Components.find(catFacesResMgr.getString("FamilyRoofBasic"), ref index2))
                                        roofsParentNode = roofLevelNode.Components.getAt(index2) as BrxCalculationSummarySubData;
                                    else
                                    {
                                        roofsParentNode = new BrxCalculationSummarySubData(catFacesResMgr.getString("FamilyRoofBasic"), 2);
                                        roofLevelNode.Components.add(roofsParentNode);
                                        roofsParentNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                        // The per-level basic node is registered under
                                        // kRoofs_Basic in the level's list, mirroring the
                                        // project-wide slot.
                                        levelDataPt[(int)EFilterCategory.kRoofs_Basic] = roofsParentNode;
                                        roofsParentNode.FilterCategory = EFilterCategory.kRoofs_Basic;
                                    }

                                    if (roofsParentNode != null)
                                    {
                                        BrxCalculationSummarySubData allParentRoofsNode;
                                        if (roofsParentNode.Components.find(catDialogResMgr.getString("Summary_RoofBasic_AllTypes"), ref index2))
                                            allParentRoofsNode = roofsParentNode.Components.getAt(index2) as BrxCalculationSummarySubData;
                                        else
                                        {
                                            allParentRoofsNode = new BrxCalculationSummarySubData(catDialogResMgr.getString("Summary_RoofBasic_AllTypes"), 3);
                                            roofsParentNode.Components.add(allParentRoofsNode);
                                            allParentRoofsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                            allParentRoofsNode[BrxCalculationSummarySubData.EColumns.kGableLength] = true;
                                            allParentRoofsNode[BrxCalculationSummarySubData.EColumns.kEaveLength] = true;
                                            allParentRoofsNode[BrxCalculationSummarySubData.EColumns.kRidgeLength] = true;
                                            allParentRoofsNode[BrxCalculationSummarySubData.EColumns.kHipRafterLength] = true;
                                            allParentRoofsNode[BrxCalculationSummarySubData.EColumns.kValleyLength] = true;
                                        }

                                        // Passing levelData as parentNode makes _addRoofBasicData
                                        // raise the level node's own count by one per roof.
                                        _addRoofBasicData(roofsParentNode, levelData, allParentRoofsNode, data);

                                        // The level roofs node is not passed to the add call, so
                                        // its count is copied from the level basic node rather
                                        // than incremented. Because this is an assignment, glazing
                                        // roofs counted on the same node before it would be
                                        // overwritten, while increments made after it build on it.
                                        roofLevelNode.Count = roofsParentNode.Count;
                                        _addRoofBasicData(roofsNode, parentNode, allRoofsBasicNode, data);

                                        // parentNode's count is replaced, not added to: after the
                                        // add's own increment it is set to the basic count, e.g. 3
                                        // after three roofs whatever it held before.
                                        parentNode.Count = roofsNode.Count;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every counted roof raises roofsNode.Count through _addRoofBasicData, so zero means
            // no basic roof passed the filters and lookups; the project nodes are then
            // unregistered and detached.
            if (roofsNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kRoofs_Basic] = null;
                roofsNode.Components.remove(allRoofsBasicNode);
                parentNode.Components.remove(roofsNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the glazing-roof branch: a project-wide FamilyRoofGlazing node under parentNode
        /// with no all-types child, and, for each qualifying roof, a level path of the shared roofs
        /// category node and a FamilyRoofGlazing node. Returns kInvalidInput for null arguments or
        /// resource managers, kNotFound when there are no glazing roofs or none is counted,
        /// otherwise kOk.
        /// </summary>
        protected ResultStatus _computeRoofGlazingSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kInvalidInput;

            if (parentNode == null)
                return ResultStatus.kInvalidInput;

            if (typeData == null)
                return ResultStatus.kInvalidInput;

            if (typeData.BuildingData.RoofsGlazing.size() <= 0)
                return ResultStatus.kNotFound;

            Jalranix.BrxDataManagers.BrxResourceManager catFacesResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catFacesResMgr == null)
                return ResultStatus.kInvalidInput;

            Jalranix.BrxDataManagers.BrxResourceManager catDialogResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (catDialogResMgr == null)
                return ResultStatus.kInvalidInput;

            bool isComponent = false;
            // The family label is read once and reused to create the project node and to find or
            // create each level node, so the texts always match.
            string catFamily = catFacesResMgr.getString("FamilyRoofGlazing");
            BrxUi.BrxUiCmnStringResources.instance();

            string summaryText = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryRoofs);

            // create tree node per family type. 
            BrxCalculationSummarySubData roofGlazingsNode = new BrxCalculationSummarySubData(catFamily, 2);
            parentNode.Components.add(roofGlazingsNode);
            roofGlazingsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kRoofs_Glazing] = roofGlazingsNode;
            roofGlazingsNode.FilterCategory = EFilterCategory.kRoofs_Glazing;

            // fill tree with context  data
            for (int index = 0; index < typeData.BuildingData.RoofsGlazing.size(); index++)
            {
                object pRoofData = typeData.BuildingData.RoofsGlazing.getAt(index);
                BrxGlazingRoofData data = pRoofData as BrxGlazingRoofData;
                if (data != null)
                {
                    // The component flag and the Id limit filter glazing roofs the same way as the
                    // other passes.
                    data.getFieldValue((int)BrxGlazingRoofData.EFields.kIsAComponent, ref isComponent);
                    //fields tagged as "isAComponent" should be ignored (walls and floors created automatically through Interior Fields)
                    if (!isComponent && data.Id < (int)ReservedId.kFirstViewportFormsId)
                    {
                        string strLevel = data.getLevel();
                        if (string.IsNullOrEmpty(strLevel))
                            strLevel = catDialogResMgr.getString("Str_Non_Associated_Level");

                        BrxCalculationSummarySubData levelData = summaryData.RootByLevel.getSummaryDataForLevel(strLevel);
                        if (levelData != null && levelData.Components != null)
                        {
                            List<BrxCalculationSummarySubData> levelDataPt = summaryData.RootByLevel.getSummaryDataPtForLevel(strLevel);
                            if (levelDataPt != null)
                            {
                                BrxCalculationSummarySubData roofLevelNode;
                                int index2 = 0;
                                // This finds the level roofs node the basic pass may already have
                                // created under the same label; otherwise it is created and
                                // registered here.
                                if (levelData.Components.find(summaryText, ref index2))
                                    roofLevelNode = levelData.Components.getAt(index2) as BrxCalculationSummarySubData;
                                else
                                {
                                    roofLevelNode = new BrxCalculationSummarySubData(summaryText, 1);
                                    levelData.Components.add(roofLevelNode);
                                    roofLevelNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                    levelDataPt[(int)EFilterCategory.kRoofs_Result] = roofLevelNode;
                                    roofLevelNode.FilterCategory = EFilterCategory.kRoofs_Result;
                                }

                                if (roofLevelNode != null)
                                {
                                    BrxCalculationSummarySubData roofGlazingsParentNode;
                                    if (roofLevelNode.Components.find(catFamily, ref index2))
                                        roofGlazingsParentNode = roofLevelNode.Components.getAt(index2) as BrxCalculationSummarySubData;
                                    else
                                    {
                                        roofGlazingsParentNode = new BrxCalculationSummarySubData(catFamily, 2);
                                        roofLevelNode.Components.add(roofGlazingsParentNode);
                                        roofGlazingsParentNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                        // The per-level glazing node is registered under
                                        // kRoofs_Glazing in the level's pointer list.
                                        levelDataPt[(int)EFilterCategory.kRoofs_Glazing] = roofGlazingsParentNode;
                                        roofGlazingsParentNode.FilterCategory = EFilterCategory.kRoofs_Glazing;
                                    }
                                    if (roofGlazingsParentNode != null)
                                    {
                                        // _addRoofGlazingData only null-checks its parentNode
                                        // argument, so the level roofs node's count is raised
                                        // here, one per glazing roof.
                                        _addRoofGlazingData(roofGlazingsParentNode, levelData, data);
                                        roofLevelNode.Count++;

                                        _addRoofGlazingData(roofGlazingsNode, parentNode, data);
                                        // parentNode.Count is incremented rather than assigned; if
                                        // the basic pass ran first with the same parentNode, 3
                                        // basic roofs and 2 glazing roofs leave it at 5.
                                        parentNode.Count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // roofGlazingsNode.Count is raised by one per roof inside _addRoofGlazingData, so zero
            // means no glazing roof passed the filters and lookups.
            if (roofGlazingsNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kRoofs_Glazing] = null;
                parentNode.Components.remove(roofGlazingsNode);
                return ResultStatus.kNotFound;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one glazing roof to a family-type node under roofGlazingsNode, keyed by the roof's
        /// type text and created on first use with count, area and the five length columns. Surface
        /// and lengths go to the family node only; roofGlazingsNode and the family node each gain
        /// one count, and parentNode is only checked for null. Returns kInvalidInput for a null
        /// argument, otherwise the status of the kValleyLength read.
        /// </summary>
        protected ResultStatus _addRoofGlazingData(BrxCalculationSummarySubData roofGlazingsNode, BrxCalculationSummarySubData parentNode, BrxGlazingRoofData roofGlazingData)
        {
            if (roofGlazingsNode == null)
                return ResultStatus.kInvalidInput;

            if (parentNode == null)
                return ResultStatus.kInvalidInput;

            if (roofGlazingData == null)
                return ResultStatus.kInvalidInput;

            string strType = roofGlazingData.getType();
            int index = 0;
            BrxCalculationSummarySubData roofGlazingsFamilyNode;
            if (!roofGlazingsNode.Components.find(strType, ref index))
            {
                roofGlazingsFamilyNode = new BrxCalculationSummarySubData(strType, 3);
                roofGlazingsNode.Components.add(roofGlazingsFamilyNode);
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kGableLength] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kEaveLength] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kRidgeLength] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kHipRafterLength] = true;
                roofGlazingsFamilyNode[BrxCalculationSummarySubData.EColumns.kValleyLength] = true;
            }
            else
                roofGlazingsFamilyNode = roofGlazingsNode.Components.getAt(index) as BrxCalculationSummarySubData;

            // area is reused for the surface and all five lengths; e.g. two glazing roofs of one
            // type with surfaces 12.5 and 7.5 leave that family node's Area at 20.0.
            double area = 0;
            roofGlazingData.getFieldValue((int)BrxGlazingRoofData.EFields.kSurface, ref area);
            roofGlazingsFamilyNode.Area += area;
            roofGlazingData.getFieldValue((int)BrxGlazingRoofData.EFields.kGableLength, ref area);
            roofGlazingsFamilyNode.GableLength += area;
            roofGlazingData.getFieldValue((int)BrxGlazingRoofData.EFields.kEaveLength, ref area);
            roofGlazingsFamilyNode.EaveLength += area;
            roofGlazingData.getFieldValue((int)BrxGlazingRoofData.EFields.kRidgeLength, ref area);
            roofGlazingsFamilyNode.RidgeLength += area;
            roofGlazingData.getFieldValue((int)BrxGlazingRoofData.EFields.kHipRafterLength, ref area);
            roofGlazingsFamilyNode.HipRafterLength += area;
            // Only the status of this last read is kept and returned.
            ResultStatus res = roofGlazingData.getFieldValue((int)BrxGlazingRoofData.EFields.kValleyLength, ref area);
            roofGlazingsFamilyNode.ValleyLength += area;
            // One count per roof on both the group node and its family node; the caller's count of
            // the group node's parent is raised separately.
            roofGlazingsNode.Count++;
            roofGlazingsFamilyNode.Count++;

            return res;
        }

    }
}
