/*
 * Builds the trusses, columns and ceilings branches of a calculation summary tree from the element
 * lists in a calculation type's building data. The truss, column and basic ceiling routines skip
 * entries flagged to ignore or whose Id is not below the first viewport-forms reserved id. They
 * add each kept element twice: once under a category node for its level and once under a
 * project-wide category node. Child nodes are looked up by display name in their parent's
 * Components and created on first use, with 1 for categories, 2 for families and groups, 3 for
 * types and 4 for materials as the second constructor argument. Category nodes are also stored in
 * the project-wide and per-level pointer lists, which are indexed by filter category. A compute
 * routine whose project node's count stays at zero (for the Ceilings node, when neither
 * sub-summary returns kOk) detaches that node, clears its slot and returns kNotModified.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummaryDataManager
    {
        /// <summary>
        /// Adds a Trusses category under parentNode and a matching Trusses node under each level
        /// that has a kept truss, then passes each truss to _addTrussesData once for the level node
        /// and once for the project node. Returns kFail on a null argument or a missing resource
        /// manager, kNotModified when the list is empty or nothing was counted, and kOk otherwise.
        /// </summary>
        protected ResultStatus _computeTrussesSummary(BrxCalculationSummaryData summaryData,
                                                    BrxCalculationSummarySubData parentNode,
                                                    BrxBuildingBookCalculationTypeData typeData)
        {
            string sLevelName;
            BrxCalculationSummarySubData levelNode, trussesNode, allTypesNode;
            BrxTrussData trussData;
            bool bIsHidden = false;

            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            BrxQuantityDataArray trusses = typeData.BuildingData.Trusses;
            // An empty list returns before any node is created, so there is nothing to undo.
            if (trusses.size() <= 0)
                return ResultStatus.kNotModified;

            // Get resource manager
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManager == null)
                return ResultStatus.kFail;

            // The UI resource manager supplies the fallback label for trusses that have no level.
            BrxResourceManager resourceManagerDataUi = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManagerDataUi == null)
                return ResultStatus.kFail;

            // The common string table is set up through instance() before its static getString is
            // called. The label it returns names the project node and is also the key used to find
            // each level's category node.
            BrxUiCmnStringResources.instance();
            string sCategoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryTrusses);

            //Create new category
            trussesNode = new BrxCalculationSummarySubData(sCategoryName, 1);
            // The project category node is attached before the loop so the per-truss calls can add
            // into it. If nothing is counted, it is detached again after the loop.
            parentNode.Components.add(trussesNode);
            trussesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Registers the node at the truss slot of the project-wide pointer list, replacing any
            // earlier entry there. The slot is cleared again if the node is removed.
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kTrusses] = trussesNode;
            trussesNode.FilterCategory = EFilterCategory.kTrusses;
            for (int iQuantityIndex = 0; iQuantityIndex < trusses.size(); ++iQuantityIndex)
            {
                // Entries that are not BrxTrussData are skipped and affect no count.
                trussData = trusses.getAt(iQuantityIndex) as BrxTrussData;
                if (trussData == null)
                    continue;

                // A truss is kept only when its ignore flag is false and its Id is strictly below
                // kFirstViewportFormsId. For example, an Id equal to that reserved value is left
                // out.
                trussData.getFieldValue((int)BrxTrussData.EFields.kIgnore, ref bIsHidden);
                if (!bIsHidden && trussData.Id < (int)ReservedId.kFirstViewportFormsId)
                {
                    sLevelName = trussData.getLevel();
                    // A null or empty level name is replaced by the non-associated-level label, so
                    // all such trusses share one level bucket. getSummaryDataForLevel must know
                    // that label for them to be counted.
                    if (String.IsNullOrEmpty(sLevelName))
                    {
                        sLevelName = resourceManagerDataUi.getString("Str_Non_Associated_Level");
                    }

                    // If the level has no summary node, or its node has no Components list, the
                    // truss is dropped from both level and project totals, because the continue
                    // comes before either add call.
                    levelNode = summaryData.RootByLevel.getSummaryDataForLevel(sLevelName);
                    if (levelNode == null || levelNode.Components == null)
                        continue;

                    // NodesByPt is the level's own pointer list, indexed by filter category in the
                    // same way as SummaryDataByProjectPt.
                    List<BrxCalculationSummarySubData> NodesByPt = summaryData.RootByLevel.getSummaryDataPtForLevel(sLevelName);
                    if (NodesByPt == null)
                        continue;

                    // Get or built node for this level
                    int iFoundIndex = 0;
                    // The level's category node is looked up by label. It is created and
                    // registered in the level's pointer list only for the first kept truss on that
                    // level, and later trusses on the same level reuse it.
                    if (levelNode.Components.find(sCategoryName, ref iFoundIndex))
                    {
                        // A found child that is not a BrxCalculationSummarySubData becomes null
                        // here, and the check below then adds nothing for this truss.
                        allTypesNode = levelNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        allTypesNode = new BrxCalculationSummarySubData(sCategoryName, 1);
                        levelNode.Components.add(allTypesNode);
                        allTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        NodesByPt[(int)EFilterCategory.kTrusses] = allTypesNode;
                        allTypesNode.FilterCategory = EFilterCategory.kTrusses;
                    }

                    // Each kept truss is added twice: first with the level category node and the
                    // level node as parent, then with the project category node and parentNode.
                    // Level and project totals are therefore built in the same pass.
                    if (allTypesNode != null)
                    {
                        // Add to Truss count
                        _addTrussesData(allTypesNode, levelNode, trussData);
                        _addTrussesData(trussesNode, parentNode, trussData);
                    }
                }
            }     

            // remove truss node if no trusses
            if (trussesNode.Count <= 0)
            {
                // The project node's Count is read only after the loop. If no truss raised it
                // above zero, the slot is cleared and the node detached. Per-level category nodes
                // created in the loop are left in place.
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kTrusses] = null;
                parentNode.Components.remove(trussesNode);

                return ResultStatus.kNotModified;
            }

            return ResultStatus.kOk;
        }


        /// <summary>
        /// Adds one column to columnsNode along a family, type and material path, creating each
        /// node on first use. Layer area and volume go to the family, type and material nodes.
        /// Girthed area, footing area and circumference are read once per column and go only to the
        /// family and type. Per column, columnsNode, the family and the type each count one, and
        /// each visible layer adds one to its material node.
        /// </summary>
        protected ResultStatus _addColumnData(BrxCalculationSummarySubData columnsNode,
                                              BrxCalculationSummarySubData parentNode,
                                              BrxColumnData columnData)
		{
            double dLayerArea = 0;
            double dLayerVolume = 0;
            double dLayerFootingArea = 0;
            double dLayerGirthedArea = 0;
            double dLayerCircumference = 0;
            ElementId layerRefMatId = null;

            if (columnsNode == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (columnData == null)
                return ResultStatus.kFail;

            // Both resource managers are required. A missing one returns kFail before any node is
            // created or changed.
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase) == null)
                return ResultStatus.kFail;

            if (BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi) == null)
                return ResultStatus.kFail;

            // Family and type names are the keys for the find calls below, so columns with the
            // same names land on the same nodes.
            string sFamily = columnData.getFamily();
            string sType   = columnData.getType();

            BrxCalculationSummarySubData familyNode;
            int iFoundIndex = 0;
            // A new family node gets the count, area, volume, circumference, girthed-area and
            // footing-area columns switched on. These flags are set only at creation, so an
            // existing node keeps any later change to them.
            if (!columnsNode.Components.find(sFamily, ref iFoundIndex))
            {
                familyNode = new BrxCalculationSummarySubData(sFamily, 2);
                columnsNode.Components.add(familyNode);
                familyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kFootingArea] = true;
            }
            else
            {
                familyNode = columnsNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
            }

            if (familyNode == null)
                return ResultStatus.kFail;

            BrxCalculationSummarySubData typeNode;
            // The type node is found or created the same way under the family. iFoundIndex is
            // reused across finds and is read only right after a find that returned true.
            if (!familyNode.Components.find(sType, ref iFoundIndex))
            {
                typeNode = new BrxCalculationSummarySubData(sType, 3);
                familyNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kFootingArea] = true;
            }
            else
            {
                typeNode = typeNode = familyNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
            }

            if (typeNode == null)
                return ResultStatus.kFail;

            // Add layers
            BrxQuantityDataArray layers = null;
            // If the layer list cannot be read, the method returns kFail after the family and type
            // nodes already exist, so they can remain with no count added.
            columnData.getFieldValue((int)BrxColumnData.EFields.kLayers, ref layers);
            if (layers == null)
                return ResultStatus.kFail;

            int iLayersCount = layers.size();
            // With no layers, the area and volume columns are switched off on both family and
            // type. Because they are switched on only at creation, a single layer-less column
            // hides those columns for that family and type for the rest of the build.
            if (iLayersCount == 0)
            {
                familyNode[BrxCalculationSummarySubData.EColumns.kArea] = false;
                familyNode[BrxCalculationSummarySubData.EColumns.kVolume] = false;
                typeNode[BrxCalculationSummarySubData.EColumns.kArea] = false;
                typeNode[BrxCalculationSummarySubData.EColumns.kVolume] = false;
            }

            for (int i = 0; i < iLayersCount; ++i)
            {
                // Layers that are not structural framing layer data, or are flagged ignore, add
                // nothing, not even to a material count.
                BrxStructuralFramingLayerData layerData = layers.getAt(i) as BrxStructuralFramingLayerData;
                if (layerData == null)
                    continue;

                bool bLayerIsHidden = false;
                layerData.getFieldValue((int)BrxStructuralFramingLayerData.EFields.kIgnore, ref bLayerIsHidden);
                if (bLayerIsHidden)
                    continue;

                // The material id is resolved to an element to get its name. Without an element
                // the unknown-material label is used, so all unresolved materials of a type merge
                // into one node.
                layerData.getFieldValue((int)BrxStructuralFramingLayerData.EFields.kMaterial, ref layerRefMatId);
                Element eRefMatEle = new BrxElementId(layerRefMatId).getElement();
                string sRefMatName;
                if (eRefMatEle != null)
                    sRefMatName = eRefMatEle.Name;
                else
                {
                    BrxUiCmnStringResources.instance();
                    sRefMatName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kStrUnknownMaterial);
                }
                    
                BrxCalculationSummarySubData layerNode;
                // Material nodes show count, area and volume only. Circumference and the girthed
                // and footing areas are not kept per material.
                if (!typeNode.Components.find(sRefMatName, ref iFoundIndex))
                {
                    layerNode = new BrxCalculationSummarySubData(sRefMatName, 4);
                    typeNode.Components.add(layerNode);
                    layerNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    layerNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    layerNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                }
                else
                {
                    layerNode = typeNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                }

                // Returning here stops mid-column: sums from earlier layers stay on the family and
                // type, but none of the column counts below are raised.
                if (layerNode == null)
                    return ResultStatus.kFail;

                // Each visible layer's area and volume add to the family, type and material alike.
                // For example, two layers with the same material and areas 2.0 and 3.0 give that
                // material node Count 2 and Area 5.0, and add 5.0 to both the type and the family.
                layerData.getFieldValue((int)BrxStructuralFramingLayerData.EFields.kArea, ref dLayerArea);
                layerData.getFieldValue((int)BrxStructuralFramingLayerData.EFields.kVolume, ref dLayerVolume);

                // Add type area
                familyNode.Area = familyNode.Area + dLayerArea;
                familyNode.Volume = familyNode.Volume + dLayerVolume;
                typeNode.Area = typeNode.Area + dLayerArea;
                typeNode.Volume = typeNode.Volume + dLayerVolume;

                // Add Layer node count
                layerNode.Count = layerNode.Count + 1;  // one more layer with RefMatId

                // Add area and volume
                layerNode.Area = layerNode.Area + dLayerArea;
                layerNode.Volume = layerNode.Volume + dLayerVolume;
            }

            // These three values belong to the column rather than a layer, so they are read once
            // after the loop and added to the type and family. Hidden layers do not reduce them.
            columnData.getFieldValue((int)BrxColumnData.EFields.kGirthedArea, ref dLayerGirthedArea);
            columnData.getFieldValue((int)BrxColumnData.EFields.kFootingArea, ref dLayerFootingArea);
            // The method's result is the status of the circumference read, not an overall outcome.
            // The callers in this file do not test it.
            ResultStatus rStatus = columnData.getFieldValue((int)BrxColumnData.EFields.kCircumference, ref dLayerCircumference);

            typeNode.GirthedArea    += dLayerGirthedArea;
            typeNode.FootingArea    += dLayerFootingArea;
            typeNode.Circumference  += dLayerCircumference;

            familyNode.GirthedArea    += dLayerGirthedArea;
            familyNode.FootingArea    += dLayerFootingArea;
            familyNode.Circumference  += dLayerCircumference;

            // Add node count
            columnsNode.Count = columnsNode.Count + 1;
            // The column counts are raised only after all layers were processed, so
            // columnsNode.Count reflects the columns that reached this point. The compute routine
            // uses that count to decide whether to keep its category node.
            familyNode.Count = familyNode.Count + 1;
            typeNode.Count = typeNode.Count + 1;

            return rStatus;
		}

        /// <summary>
        /// Builds either the Columns or the Structural Columns branch, chosen by bStructuralColumn.
        /// Each kept column is passed to _addColumnData once under its level's category node and
        /// once under the project category node.
        /// </summary>
        protected ResultStatus _computeColumnsSummary(BrxCalculationSummaryData summaryData,
                                                      BrxCalculationSummarySubData parentNode,
                                                      BrxBuildingBookCalculationTypeData typeData,
                                                      bool bStructuralColumn)
        {
            string sLevelName, sCategoryName;
            BrxCalculationSummarySubData levelNode, columnsNode, allTypesNode;
            BrxQuantityDataArray columns;

            BrxColumnData columnData;
            bool bIsHidden = false;
            EFilterCategory eFilterCategory;

            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            // Get resource manager
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase) == null)
                return ResultStatus.kFail;

            BrxResourceManager resourceManagerUi = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManagerUi == null)
                return ResultStatus.kFail;

            // The flag picks the source list, the category label and the filter slot together.
            // Calling this once with each flag therefore yields two independent category nodes
            // under parentNode.
            if (bStructuralColumn)
            {
                columns = typeData.BuildingData.StructuralColumns;
                BrxUiCmnStringResources.instance();
                sCategoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryStructuralColumns);
                eFilterCategory = EFilterCategory.kStructuralColumns;
            }                
            else
            {
                columns = typeData.BuildingData.Columns;
                BrxUiCmnStringResources.instance();
                sCategoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryColumns);
                eFilterCategory = EFilterCategory.kColumns;
            }

            // A null or empty list returns kNotModified before any node is made.
            if (columns == null || columns.size() <= 0)
                return ResultStatus.kNotModified;
            
            //Create new category
            columnsNode = new BrxCalculationSummarySubData(sCategoryName, 1);
            // The project node is attached and registered at the chosen slot before the loop, so
            // both _addColumnData calls have a target. This is undone after the loop if no column
            // was counted.
            parentNode.Components.add(columnsNode);
            columnsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)eFilterCategory] = columnsNode;
            columnsNode.FilterCategory = eFilterCategory;
            for (int iQuantityIndex = 0; iQuantityIndex < columns.size(); ++iQuantityIndex)
            {
                columnData = columns.getAt(iQuantityIndex) as BrxColumnData;
                if (columnData == null)
                    continue;

                // The keep rule matches the truss rule: not ignored and Id below
                // kFirstViewportFormsId.
                columnData.getFieldValue((int)BrxColumnData.EFields.kIgnore, ref bIsHidden);
                if (!bIsHidden && columnData.Id < (int)ReservedId.kFirstViewportFormsId)
                {
                    sLevelName = columnData.getLevel();
                    if (String.IsNullOrEmpty(sLevelName))
                    {
                        // A column with no level goes to the same non-associated-level bucket as
                        // trusses.
                        sLevelName = resourceManagerUi.getString("Str_Non_Associated_Level");
                    }

                    // Columns on a level unknown to RootByLevel are skipped for both totals.
                    levelNode = summaryData.RootByLevel.getSummaryDataForLevel(sLevelName);
                    if (levelNode == null || levelNode.Components == null)
                        continue;

                    List<BrxCalculationSummarySubData> NodesByPt = summaryData.RootByLevel.getSummaryDataPtForLevel(sLevelName);
                    if (NodesByPt == null)
                        continue;

                    // Get or built node for this level
                    int iFoundIndex = 0;
                    // The level node is keyed by the same label as the project node, so a level
                    // reuses one node per label. On creation it is registered in that level's
                    // pointer list at the chosen filter slot.
                    if (levelNode.Components.find(sCategoryName, ref iFoundIndex))
                    {
                        allTypesNode = levelNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        allTypesNode = new BrxCalculationSummarySubData(sCategoryName, 1);
                        levelNode.Components.add(allTypesNode);
                        allTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        NodesByPt[(int)eFilterCategory] = allTypesNode;
                        allTypesNode.FilterCategory = eFilterCategory;
                    }

                    // The results of the two add calls are not checked, so a failure for one
                    // column simply moves on to the next.
                    if (allTypesNode != null)
                    {
                        // Add to columns count
                        _addColumnData(allTypesNode, levelNode, columnData);
                        _addColumnData(columnsNode, parentNode, columnData);
                    }
                }
            }

            // remove columns node if no columns
            if (columnsNode.Count <= 0)
            {
                // Removal depends on columnsNode.Count, which only _addColumnData raises. When the
                // count is zero, the slot is cleared, the node is detached and kNotModified is
                // returned.
                summaryData.SummaryDataByProjectPt[(int)eFilterCategory] = null;
                parentNode.Components.remove(columnsNode);

                return ResultStatus.kNotModified;
            }
            return ResultStatus.kOk;           
        }

        /// <summary>
        /// Creates a Ceilings category node and fills it by calling computeSummary for the basic
        /// and the compound ceiling categories, with this node as parent. The node stays only if at
        /// least one of those calls returns kOk.
        /// </summary>
        protected ResultStatus _computeCeilingSummary(BrxCalculationSummaryData summaryData,
                                                      BrxCalculationSummarySubData parentNode,
                                                      BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            // Returns kNotModified only when both the basic and the compound lists are empty; one
            // non-empty list is enough to continue.
            if (typeData.BuildingData.CeilingsBasic.size() <= 0 && typeData.BuildingData.CeilingsCompound.size() <= 0)
                return ResultStatus.kNotModified;

            // Get resource manager
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
                return ResultStatus.kFail;

            BrxUiCmnStringResources.instance();
            // The category node is attached and registered at the ceilings result slot before the
            // two sub-summaries run, so they can add under it.
            BrxCalculationSummarySubData generalNode = new BrxCalculationSummarySubData(BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryCeilings),1);
            parentNode.Components.add(generalNode);
            generalNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kCeilings_Result] = generalNode;
            generalNode.FilterCategory = EFilterCategory.kCeilings_Result;

            // Just to make sure
            bool bUnchanged = true;
            generalNode.Components.IsSorted = false;
            // Any result other than kOk, including kFail, leaves bUnchanged set. For example, if
            // basic returns kNotModified and compound returns kFail, the whole Ceilings node is
            // removed.
            if (this.computeSummary(summaryData, generalNode, typeData, EFilterCategory.kCeilings_Basic) == ResultStatus.kOk)
                bUnchanged = false;
            if (this.computeSummary(summaryData, generalNode, typeData, EFilterCategory.kCeilings_Compound) == ResultStatus.kOk)
                bUnchanged = false;

            // remove ceiling node if no ceiling basic or compound ceiling
            if (bUnchanged)
            {
                // Only the project node and its slot are undone here. Anything the two calls added
                // under level nodes is not touched.
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kCeilings_Result] = null;
                parentNode.Components.remove(generalNode);

                return ResultStatus.kNotModified;
            }

            return ResultStatus.kOk; 
        }

        /// <summary>
        /// Adds one basic ceiling to a group node and that group's all-types node. The ceiling's
        /// type gets a node under the group, and its material gets a node under both the all-types
        /// node and the type node, each summing surface area and circumference and counting
        /// ceilings. The group, type and all-types nodes each count the ceiling once.
        /// </summary>
        protected ResultStatus _addCeilingBasicData(BrxCalculationSummarySubData ceilingBasicsNode,
                                                    BrxCalculationSummarySubData allTypesNode,
                                                    BrxBasicCeilingData ceilingBasicData)
        {
            BrxCalculationSummarySubData typeNode, layerNode;

            if (ceilingBasicData == null)
                return ResultStatus.kFail;

            if (ceilingBasicsNode == null)
                return ResultStatus.kFail;

            if (allTypesNode == null)
                return ResultStatus.kFail;

            // Get resource manager
            BrxResourceManager resourceManagerDataUi = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            // The UI resource manager gives the material-not-available label used below. Without
            // it, the method fails before touching any node.
            if (resourceManagerDataUi == null)
                return ResultStatus.kFail;

            // Get type and create or retreive node
            string sType = ceilingBasicData.getType();
            int iFoundIndex = 0;
            // Type nodes under the group only count ceilings. Area and circumference appear on
            // their material children.
            if (!ceilingBasicsNode.Components.find(sType, ref iFoundIndex))
            {
                typeNode = new BrxCalculationSummarySubData(sType, 3);
                ceilingBasicsNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            }
            else
            {
                typeNode = ceilingBasicsNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
            }

            // Get material layer information
            string sLayerRefMatName;
            ElementId layerRefMatId = null;
            // Three material labels are possible. kNotFound from getFieldValueExt gives the
            // unknown-material label; a found but null id, or an id with no element, gives the
            // not-available label; otherwise the element name is used. Ceilings sharing a label
            // share material nodes.
            if (ceilingBasicData.getFieldValueExt((int)BrxBasicCeilingData.EFields.kMaterial, ref layerRefMatId) == ResultStatus.kNotFound)
            {
                BrxUiCmnStringResources.instance();
                sLayerRefMatName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kStrUnknownMaterial);
            }
            else
            {
                if (layerRefMatId != null)
                {
                    Element eRefMatEle = new BrxElementId(layerRefMatId).getElement();
                    if (eRefMatEle != null)
                        sLayerRefMatName = eRefMatEle.Name;
                    else
                        sLayerRefMatName = resourceManagerDataUi.getString("Str_Material_NotAvailable");
                }
                else
                {
                    sLayerRefMatName = resourceManagerDataUi.getString("Str_Material_NotAvailable");
                }
            }

            // Add data
            double dLayerArea = 0.0;
            // There is no layer loop for basic ceilings: each ceiling adds its one surface value
            // as area, plus its circumference, to one material node per parent.
            ceilingBasicData.getFieldValue((int)BrxBasicCeilingData.EFields.kSurface, ref dLayerArea);
            double dLayerCircumference = 0.0;
            ResultStatus rStatus = ceilingBasicData.getFieldValue((int)BrxBasicCeilingData.EFields.kCircumference, ref dLayerCircumference);

            //////////////////////////////////////////////////////////////////////////
            // Compute allTypes
            if (!allTypesNode.Components.find(sLayerRefMatName, ref iFoundIndex))
            {
                layerNode = new BrxCalculationSummarySubData(sLayerRefMatName, 4);
                allTypesNode.Components.add(layerNode);
                layerNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                layerNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                layerNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                layerNode = allTypesNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
            }

            // If the all-types material node cannot be resolved, the method returns before the
            // type's material child is touched and before any ceiling count is raised.
            if (layerNode == null)
                return ResultStatus.kFail;

            // Add layer node count
            layerNode.Count = layerNode.Count + 1;

            // Add area and volume
            layerNode.Area = layerNode.Area + dLayerArea;
            layerNode.Circumference = layerNode.Circumference + dLayerCircumference;

            //////////////////////////////////////////////////////////////////////////
            // Compute type
            if (!typeNode.Components.find(sLayerRefMatName, ref iFoundIndex))
            {
                layerNode = new BrxCalculationSummarySubData(sLayerRefMatName, 4);
                typeNode.Components.add(layerNode);
                layerNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                layerNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                layerNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                layerNode = typeNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
            }

            // For example, two type A ceilings with the same material and surfaces 10 and 12 leave
            // the all-types material node and A's material node each at Count 2 and Area 22. A,
            // the all-types node and the group node each reach Count 2.
            if (layerNode == null)
                return ResultStatus.kFail;

            // Add type node count
            ceilingBasicsNode.Count = ceilingBasicsNode.Count + 1;

            // Add layer node count
            layerNode.Count = layerNode.Count + 1;

            // Add area and volume
            layerNode.Area = layerNode.Area + dLayerArea;
            layerNode.Circumference = layerNode.Circumference + dLayerCircumference;
            typeNode.Count = typeNode.Count + 1;
            allTypesNode.Count = allTypesNode.Count + 1;

            // As with columns, the result is the status of the circumference read.
            return rStatus;
        }


        /// <summary>
        /// Builds the basic ceilings group twice over. At project level it is a group node under
        /// parentNode with an all-types child; per level it is a group node under that level's
        /// Ceilings category node, with its own all-types child. Each kept ceiling goes through
        /// _addCeilingBasicData for both, and the level category node and parentNode each count it
        /// once directly.
        /// </summary>
        protected ResultStatus _computeCeilingBasicSummary(BrxCalculationSummaryData summaryData,
                                                           BrxCalculationSummarySubData parentNode,
                                                           BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            if (typeData.BuildingData.CeilingsBasic.size() <= 0)
                return ResultStatus.kNotModified;

            BrxCalculationSummarySubData ceilingBasicsNode;

            // Get resource manager
            BrxResourceManager resourceManagerUi = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManagerUi == null)
                return ResultStatus.kFail;            

            BrxCalculationSummarySubData levelNode, categoryNode, levelTypeNode, allTypesNode, sTypeNode;
            BrxBasicCeilingData ceilingData;

            string sLevelName, sTypeName;
            BrxResourceManager resourceManagerData = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManagerData == null)
                return ResultStatus.kFail;

            // The group label comes from the base resource manager and the all-types label from
            // the UI one. The same labels name the matching level nodes, which are found by these
            // names.
            string sSummaryBasicCeilings = resourceManagerData.getString("FamilyCeilingBasic");
            string sSummaryAllTypes = resourceManagerUi.getString("Summary_CeilingBasic_AllTypes");
            BrxUiCmnStringResources.instance();
            string sCategoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryCeilings);

            // add category-level for basic ceilings
            ceilingBasicsNode = new BrxCalculationSummarySubData(sSummaryBasicCeilings, 2);
            // The project group node and its all-types child are created before the loop even if
            // no ceiling is kept. The group is removed after the loop if its count stays at zero.
            parentNode.Components.add(ceilingBasicsNode);
            ceilingBasicsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kCeilings_Basic] = ceilingBasicsNode;
            ceilingBasicsNode.FilterCategory = EFilterCategory.kCeilings_Basic;

            // The all-types node is not registered in any pointer list; only the group node takes
            // the basic ceilings slot.
            allTypesNode = new BrxCalculationSummarySubData(sSummaryAllTypes, 3);
            ceilingBasicsNode.Components.add(allTypesNode);
            allTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            bool bIsHidden = false;
            for (int iCeilingIndex = 0; iCeilingIndex < typeData.BuildingData.CeilingsBasic.size(); ++iCeilingIndex)
            {
                ceilingData = typeData.BuildingData.CeilingsBasic.getAt(iCeilingIndex) as BrxBasicCeilingData;
                if (ceilingData == null)
                    continue;

                ceilingData.getFieldValue((int)BrxBasicCeilingData.EFields.kIgnore, ref bIsHidden);
                // Same keep rule as trusses and columns.
                if (!bIsHidden && ceilingData.Id < (int)ReservedId.kFirstViewportFormsId)
                {
                    // Get general node from level
                    sLevelName = ceilingData.getLevel();
                    if (String.IsNullOrEmpty(sLevelName))
                    {
                        sLevelName = resourceManagerUi.getString("Str_Non_Associated_Level");
                    }

                    // A missing level node is handled by this if rather than a continue, with the
                    // same effect: the ceiling is not added anywhere.
                    levelNode = summaryData.RootByLevel.getSummaryDataForLevel(sLevelName);
                    if (levelNode != null)
                    {
                        if (levelNode.Components == null)
                            continue;

                        List<BrxCalculationSummarySubData> NodesByPt = summaryData.RootByLevel.getSummaryDataPtForLevel(sLevelName);
                        if (NodesByPt == null)
                            continue;

                        int iFoundIndex = 0;
                        // The level's Ceilings node is found by the category label, or created and
                        // registered at that level's ceilings result slot on first use.
                        if (levelNode.Components.find(sCategoryName, ref iFoundIndex))
                        {
                            categoryNode = levelNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                        }
                        else
                        {
                            categoryNode = new BrxCalculationSummarySubData(sCategoryName, 1);
                            levelNode.Components.add(categoryNode);
                            categoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                            NodesByPt[(int)EFilterCategory.kCeilings_Result] = categoryNode;
                            categoryNode.FilterCategory = EFilterCategory.kCeilings_Result;
                        }

                        if (categoryNode != null)
                        {
                            // Under it, the basic ceilings group is found or created and
                            // registered at the level's basic ceilings slot. Its all-types child
                            // is then found by label.
                            if (categoryNode.Components.find(sSummaryBasicCeilings, ref iFoundIndex))
                            {
                                levelTypeNode = categoryNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                            }
                            else
                            {
                                levelTypeNode = new BrxCalculationSummarySubData(sSummaryBasicCeilings, 2);
                                categoryNode.Components.add(levelTypeNode);
                                levelTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                NodesByPt[(int)EFilterCategory.kCeilings_Basic] = levelTypeNode;
                                levelTypeNode.FilterCategory = EFilterCategory.kCeilings_Basic;
                            }

                            // Within this branch, the level group and the project group each
                            // receive the ceiling through _addCeilingBasicData. The level category
                            // node and parentNode are raised by one directly, whatever the helpers
                            // return.
                            if (levelTypeNode != null)
                            {
                                // This reads the same resource key as sSummaryAllTypes, once per
                                // ceiling.
                                sTypeName = resourceManagerUi.getString("Summary_CeilingBasic_AllTypes");
                                if (levelTypeNode.Components.find(sTypeName, ref iFoundIndex))
                                {
                                    sTypeNode = levelTypeNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                                }
                                else
                                {
                                    sTypeNode = new BrxCalculationSummarySubData(sTypeName, 3);
                                    levelTypeNode.Components.add(sTypeNode);
                                    sTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                }

                                // Add to level type count
                                _addCeilingBasicData(levelTypeNode, sTypeNode, ceilingData);

                                // Add to level ceilings count
                                categoryNode.Count = categoryNode.Count + 1;

                                // Add to ceilings count
                                _addCeilingBasicData(ceilingBasicsNode, allTypesNode, ceilingData);

                                // Add to total count
                                parentNode.Count = parentNode.Count + 1;
                            }
                        }
                    }
                }
            }

            // remove basic ceiling node if no basic ceiling
            if (ceilingBasicsNode.Count <= 0)
            {
                // ceilingBasicsNode.Count is raised only by _addCeilingBasicData. If no call
                // reached its count step, the group is removed and its slot cleared. The
                // parentNode and level counts raised in the loop are not rolled back.
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kCeilings_Basic] = null;
                parentNode.Components.remove(ceilingBasicsNode);

                return ResultStatus.kNotModified;
            }

            return ResultStatus.kOk;
        }


        /// <summary>
        /// Adds one compound ceiling under ceilingsNode by type, and sums each visible layer's
        /// area, volume, side area and circumference into a material node under allTypesNode and
        /// again under the type node. Counts are per ceiling: ceilingsNode, parentNode,
        /// allTypesNode and the type node each rise by one, while material nodes get sums but no
        /// count.
        /// </summary>
        protected ResultStatus _addCeilingCompoundData(BrxCalculationSummarySubData ceilingsNode,
                                                       BrxCalculationSummarySubData parentNode,
                                                       BrxCalculationSummarySubData allTypesNode,
                                                       BrxCeilingData ceilingData)
        {
            if (ceilingsNode == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (allTypesNode == null)
                return ResultStatus.kFail;

            if (ceilingData == null)
                return ResultStatus.kFail;

            // Get resource manager
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi) == null)
                return ResultStatus.kFail;

            BrxCalculationSummarySubData typeNode, layerNode;

            // Get type and create or retreive node
            string sType = ceilingData.getType();
            int iFoundIndex = 0;
            if (!ceilingsNode.Components.find(sType, ref iFoundIndex))
            {
                typeNode = new BrxCalculationSummarySubData(sType, 3);
                ceilingsNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            }
            else
            {
                typeNode = ceilingsNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
            }

            if (typeNode == null)
                return ResultStatus.kFail;

            // Add type node count
            ceilingsNode.Count = ceilingsNode.Count + 1;
            // Counts are raised before the layers are read. A ceiling whose layer list is missing
            // is therefore still counted, even though the method then returns kFail.
            parentNode.Count = parentNode.Count + 1;
            allTypesNode.Count = allTypesNode.Count + 1;
            typeNode.Count = typeNode.Count + 1;

            // Add layer node count
            BrxQuantityDataArray layers = null;
            // rStatus is overwritten by later reads, so the result is the status of the last read
            // made. That is the layer-list read if no layer is a ceiling layer, the ignore-flag
            // read if the last such layer is hidden, and otherwise that layer's circumference
            // read.
            ResultStatus rStatus = ceilingData.getFieldValue((int)BrxCeilingData.EFields.kLayers, ref layers);
            if (layers == null)
                return ResultStatus.kFail;

            for (int i = 0; i < layers.size(); ++i)
            {
                // Entries that are not ceiling layers, and layers flagged ignore, add no sums.
                BrxCeilingLayerData layerData = layers.getAt(i) as BrxCeilingLayerData;
                if (layerData == null)
                    continue;

                bool bLayerIsHidden = false;
                rStatus = layerData.getFieldValue((int)BrxCeilingLayerData.EFields.kIgnore, ref bLayerIsHidden);
                if (bLayerIsHidden)
                    continue;

                // Get Material name
                ElementId layerRefMatId = null;
                layerData.getFieldValue((int)BrxCeilingLayerData.EFields.kMaterial, ref layerRefMatId);
                // An id with no element falls back to the unknown-material label, so all
                // unresolved layers share one material node.
                Element eRefMatEle = new BrxElementId(layerRefMatId).getElement();
                string sRefMatName;
                if (eRefMatEle != null)
                    sRefMatName = eRefMatEle.Name;
                else
                {
                    BrxUiCmnStringResources.instance();
                    sRefMatName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kStrUnknownMaterial);
                }

                // Retreive or add all material list
                double dLayerArea = 0.0;
                layerData.getFieldValue((int)BrxCeilingLayerData.EFields.kSurface, ref dLayerArea);
                double dLayerVolume = 0.0;
                layerData.getFieldValue((int)BrxCeilingLayerData.EFields.kVolume, ref dLayerVolume);
                double dLayerSideArea = 0.0;
                layerData.getFieldValue((int)BrxCeilingLayerData.EFields.kSideArea, ref dLayerSideArea);
                double dLayerCircumference = 0.0;
                rStatus = layerData.getFieldValue((int)BrxCeilingLayerData.EFields.kCircumference, ref dLayerCircumference);

                // Material nodes here show area, volume, side area and circumference, but not
                // count. For example, two visible layers with the same material and volumes 0.5
                // and 0.3 add 0.8 to that material's node under both the all-types node and the
                // type node.
                if (!allTypesNode.Components.find(sRefMatName, ref iFoundIndex))
                {
                    layerNode = new BrxCalculationSummarySubData(sRefMatName, 4);
                    allTypesNode.Components.add(layerNode);
                    layerNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    layerNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    layerNode[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                    layerNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                }
                else
                {
                    layerNode = allTypesNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                }

                if (layerNode != null)
                {
                    // Add area and volume
                    layerNode.Area = layerNode.Area + dLayerArea;
                    layerNode.SideArea = layerNode.SideArea + dLayerSideArea;
                    layerNode.Volume = layerNode.Volume + dLayerVolume;
                    layerNode.Circumference = layerNode.Circumference + dLayerCircumference;

                    // The type's material node is reached only when the all-types one resolved, so
                    // a layer never reaches the type without also reaching the all-types node.
                    if (!typeNode.Components.find(sRefMatName, ref iFoundIndex))
                    {
                        layerNode = new BrxCalculationSummarySubData(sRefMatName, 4);
                        typeNode.Components.add(layerNode);
                        layerNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                        layerNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                        layerNode[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                        layerNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                    }
                    else
                    {
                        layerNode = typeNode.Components.getAt(iFoundIndex) as BrxCalculationSummarySubData;
                    }

                    if (layerNode != null)
                    {
                        // Add area and volume
                        layerNode.Area = layerNode.Area + dLayerArea;
                        layerNode.SideArea = layerNode.SideArea + dLayerSideArea;
                        layerNode.Volume = layerNode.Volume + dLayerVolume;
                        layerNode.Circumference = layerNode.Circumference + dLayerCircumference;
                    }
                }
            }

            return rStatus;
        }
    }
}
