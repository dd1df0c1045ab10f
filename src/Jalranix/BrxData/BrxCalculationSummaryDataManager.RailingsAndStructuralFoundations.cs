/*
 * Rolls Revit railings and structural foundations into the summary tree. Each node is a
 * BrxCalculationSummarySubData, and its children are looked up by name in Components and created
 * on a miss. Railings are added one element at a time into family and type nodes. The foundation
 * pass builds a Foundation category node under the caller's parent, then fills slab and
 * isolated-foundation branches both per project and per level. Project-level and per-level branch
 * nodes are also recorded in the slot lists of summaryData, indexed by EFilterCategory, and a slot
 * is cleared when its node is removed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummaryDataManager
    {
        #region Revit Railing Calculation
        /// <summary>
        /// Adds one railing to the tree under railingsNode, as railingsNode → family node → type
        /// node, creating the family or type node the first time its name is seen. parentNode is
        /// only checked for null and gets no values. The count is added at all three levels, while
        /// length and vertical area go only to the family and type nodes. The result is the status
        /// of the element-count read, so a caller can get a non-kOk status even though the railing
        /// was still added.
        /// </summary>
        protected BrxEnums.ResultStatus _addRailingData(BrxCalculationSummarySubData railingsNode, BrxCalculationSummarySubData parentNode, BrxRailingData railingData)
        {
            // Any null argument stops the method before the tree is touched, so a rejected call
            // leaves no half-built nodes behind.
            if (railingsNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (parentNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (railingData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // Update railings node data.
            string strRailingFamily = railingData.getFamily();
            // Family and type names are the lookup keys, so two railings with the same family and
            // type accumulate into the same pair of nodes.
            string strRailingType = railingData.getType();

            // nIndex receives the position found by find and is reused for the type lookup below,
            // which overwrites it.
            int nIndex = 0;
            BrxCalculationSummarySubData componentNodeByFamily;
            // On a miss, a family node is created and its count, length and vertical-area column
            // flags are set. The flags are set only at creation, so a node found on a later call
            // keeps its flags.
            if (!railingsNode.Components.find(strRailingFamily, ref nIndex))
            {
                componentNodeByFamily = new BrxCalculationSummarySubData(strRailingFamily, (int)BrxCalculationSummarySubData.ECategoryLevels.kFamily);
                railingsNode.Components.add(componentNodeByFamily);
                componentNodeByFamily[BrxCalculationSummarySubData.EColumns.kCount] = true;
                componentNodeByFamily[BrxCalculationSummarySubData.EColumns.kLength] = true;
                componentNodeByFamily[BrxCalculationSummarySubData.EColumns.kVerticalArea] = true;
            }
            else
                componentNodeByFamily = railingsNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;

            // Covers the case where the entry found under the family name is not a
            // BrxCalculationSummarySubData, so the as cast yields null.
            if (componentNodeByFamily == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            BrxCalculationSummarySubData componentNodeByType;
            // The type node is searched only among the children of this family, so equal type
            // names under different families stay separate nodes.
            if (!componentNodeByFamily.Components.find(strRailingType, ref nIndex))
            {
                componentNodeByType = new BrxCalculationSummarySubData(strRailingType, (int)BrxCalculationSummarySubData.ECategoryLevels.kType);
                componentNodeByFamily.Components.add(componentNodeByType);
                componentNodeByType[BrxCalculationSummarySubData.EColumns.kCount] = true;
                componentNodeByType[BrxCalculationSummarySubData.EColumns.kLength] = true;
                componentNodeByType[BrxCalculationSummarySubData.EColumns.kVerticalArea] = true;
            }
            else
                componentNodeByType = componentNodeByFamily.Components.getAt(nIndex) as BrxCalculationSummarySubData;

            // Both reads are independent, and a failed read leaves the value at 0.0, so that
            // measure adds nothing for this railing.
            int nRailingCount = 0;
            double dLength = 0.0, dVerticalArea = 0.0;

            // The area field is stored in VerticalArea, the face area of the railing rather than a
            // plan area.
            railingData.getFieldValue((int)BrxRailingData.EFields.kArea, ref dVerticalArea);
            railingData.getFieldValue((int)BrxRailingData.EFields.kLength, ref dLength);
            // Only this read's status is kept. It decides how the count grows and is the value
            // returned.
            BrxEnums.ResultStatus stat = railingData.getFieldValue((int)BrxRailingData.EFields.kElementCount, ref nRailingCount);
            if (stat == BrxEnums.ResultStatus.kOk)
            {
                // When the element count is known, it is added as is. For example, a railing
                // reporting 3 elements adds 3 at the railings, family and type levels.
                railingsNode.Count += nRailingCount;
                componentNodeByType.Count += nRailingCount;
                componentNodeByFamily.Count += nRailingCount;
            }
            else
            {
                // If the count cannot be read, the railing counts as one element at each level, so
                // it still appears in the totals.
                railingsNode.Count++;
                componentNodeByType.Count++;
                componentNodeByFamily.Count++;
            }

            // Length and area are summed into the type and then the family node. railingsNode
            // keeps only a count.
            componentNodeByType.Length += dLength;
            componentNodeByType.VerticalArea += dVerticalArea;

            componentNodeByFamily.Length += dLength;
            componentNodeByFamily.VerticalArea += dVerticalArea;

            // The status is kOk or the element-count failure. Node creation and the length and
            // area additions have already happened in both cases.
            return stat;
        }
        #endregion

        #region Revit Foundation Calculation
        /// <summary>
        /// Creates the Foundation category node under parentNode and fills it by calling
        /// computeSummary, first for foundation slabs and then for isolated foundations. If both
        /// calls fail, the node and its project slot are removed again and kNotFound is returned.
        /// Otherwise it returns kOk. It also returns kNotFound early, before any node is made, when
        /// the building has neither foundation slabs nor isolated foundations.
        /// </summary>
        protected BrxEnums.ResultStatus _computeStructuralFoundationSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (parentNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (typeData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // Both lists must be empty to skip. One slab or one isolated foundation is enough to
            // go on.
            if (typeData.BuildingData.FoundationSlabs.size() <= 0 &&
                typeData.BuildingData.IsolatedFoundations.size() <= 0)
                return BrxEnums.ResultStatus.kNotFound;

            // The resource manager is only checked here. A missing manager is reported as invalid
            // input before any node is added.
            if (Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational) == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // instance() is called before the static getString lookup, in the same order used
            // throughout this file.
            BrxUi.BrxUiCmnStringResources.instance();
            BrxCalculationSummarySubData foundationScheduleNode = new BrxCalculationSummarySubData(BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kFoundation), (int)BrxCalculationSummarySubData.ECategoryLevels.kCategory);
            parentNode.Components.add(foundationScheduleNode);
            foundationScheduleNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // The project slot for kStructural_Result points at the new category node, and the
            // node carries the same filter category, so slot and node agree.
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kStructural_Result] = foundationScheduleNode;
            foundationScheduleNode.FilterCategory = EFilterCategory.kStructural_Result;

            // The foundation node is dropped only when both summaries fail.
            bool bSlabsFailed = true;
            // The Components list of the category node is marked unsorted before either summary
            // adds children to it.
            foundationScheduleNode.Components.IsSorted = false;
            // Any status other than kOk from the slab pass counts as failure. Only kOk clears
            // bSlabsFailed.
            if (computeSummary(summaryData, foundationScheduleNode, typeData,
                EFilterCategory.kFoundation_Slabs) == BrxEnums.ResultStatus.kOk)
            {
                bSlabsFailed = false;
            }

            // The isolated pass always runs, even when slabs succeeded. The node is dropped only
            // when this pass also fails and the slab pass failed too.
            if (computeSummary(summaryData, foundationScheduleNode, typeData,
                EFilterCategory.kIsolated_Foundations) != BrxEnums.ResultStatus.kOk && bSlabsFailed)
            {
                // The slot is cleared before the node is removed from the tree, so the slot list
                // never keeps a node that is no longer in the tree.
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kStructural_Result] = null;
                parentNode.Components.remove(foundationScheduleNode);
                return BrxEnums.ResultStatus.kNotFound;
            }

            // The result is kOk when at least one of the two passes returned kOk.
            return BrxEnums.ResultStatus.kOk;
        }
        #region Slabs
        /// <summary>
        /// Builds the foundation-slab branch twice: once under parentNode for the whole project,
        /// and once per level under the level root that summaryData.RootByLevel returns. The
        /// per-level path is Foundation category → slab family → all-types node, created on demand.
        /// Slabs are skipped when filtered, when their Id is at or past
        /// ReservedId.kFirstViewportFormsId, or when their level root or slot list is missing. Each
        /// remaining slab is passed to _addStructuralFoundationSlabData once for its level and once
        /// for the project. If no slab reaches the project all-types node, the project branch is
        /// removed and kNotFound returned.
        /// </summary>
        protected BrxEnums.ResultStatus _computeStructuralFoundationSlabSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, 
                                                                                    BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (parentNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (typeData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // An empty slab list returns before any node is created, so no empty family node is
            // left under parentNode.
            if (typeData.BuildingData.FoundationSlabs.size() <= 0)
                return BrxEnums.ResultStatus.kNotFound;

            BrxUi.BrxUiCmnStringResources.instance();
            string strSlabs = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kElementCategorySlabs);

            // Both manager variables come from the same module lookup. The family name and
            // all-types label are read from it below.
            Jalranix.BrxDataManagers.BrxResourceManager arch_resourceMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
            if (arch_resourceMgr == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            Jalranix.BrxDataManagers.BrxResourceManager foundation_resourceMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
            if (foundation_resourceMgr == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            BrxUi.BrxBuildingbookFilterCategoryEnumHandleData filterCategoryHandle = new BrxUi.BrxBuildingbookFilterCategoryEnumHandleData();

            // strSlabFamily names both the project family node and each per-level family node, so
            // the per-level find below matches by this text.
            string strSlabFamily = arch_resourceMgr.getString("FamilySlab");
            // Foundation Slab 1st level node
            BrxCalculationSummarySubData foundationSlabsNode = new BrxCalculationSummarySubData(strSlabFamily, (int)BrxCalculationSummarySubData.ECategoryLevels.kFamily);
            parentNode.Components.add(foundationSlabsNode);
            foundationSlabsNode.FilterCategory = EFilterCategory.kFoundation_Slabs;
            // The project slot for kFoundation_Slabs is set as soon as the node exists. It is
            // cleared again at the end if no slab is counted.
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kFoundation_Slabs] = foundationSlabsNode;
            foundationSlabsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // First all types node, 2nd level node
            BrxCalculationSummarySubData allTypesNode = new BrxCalculationSummarySubData(foundation_resourceMgr.getString("Summary_Slab_AllTypes"), (int)BrxCalculationSummarySubData.ECategoryLevels.kType);
            // The project all-types node is the child that collects material totals for every slab
            // type. Its count decides success at the end.
            foundationSlabsNode.Components.add(allTypesNode);
            allTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            //Iterate each similar slab for summary
            for (int i = 0; i < typeData.BuildingData.FoundationSlabs.size(); ++i)
            {
                // Entries that are not BrxFoundationSlabData are skipped.
                BrxFoundationSlabData slabData = typeData.BuildingData.FoundationSlabs.getAt(i) as BrxFoundationSlabData;
                if (slabData == null)
                    continue;

                bool isFiltered = false;
                // A failed read leaves isFiltered false, so such a slab is still summarized.
                slabData.getFieldValue((int)BrxFoundationSlabData.EFields.kIsFiltered, ref isFiltered);

                //Don't summary filtered slabs
                if (isFiltered == true)
                    continue;

                // Slabs with an Id at or past the reserved kFirstViewportFormsId boundary are left
                // out of both the level and the project summaries.
                if (slabData.Id >= (int)ReservedId.kFirstViewportFormsId)
                    continue;
                
                // Slabs without a level are grouped under the resource string for a non-associated
                // level, so they still reach a level root.
                string strFoundaitonLevelgLevel = slabData.getLevel();
                if (string.IsNullOrEmpty(strFoundaitonLevelgLevel))
                    strFoundaitonLevelgLevel = foundation_resourceMgr.getString("Str_Non_Associated_Level");

                // Foundation Summary By Level Root
                BrxCalculationSummarySubData levelSummaryRoot = summaryData.RootByLevel.getSummaryDataForLevel(strFoundaitonLevelgLevel);
                if (levelSummaryRoot == null || levelSummaryRoot.Components == null)
                    continue;

                // Foundation Slab By Level Summary Root
                List<BrxCalculationSummarySubData> levelSlabSummaryRootList = summaryData.RootByLevel.getSummaryDataPtForLevel(strFoundaitonLevelgLevel);
                // A slab is skipped unless both the level root and its slot list exist. Skipped
                // slabs also stay out of the project totals, because those are added later in the
                // same loop pass.
                if (levelSlabSummaryRootList == null)
                    continue;

                int nIndex = 0;
                BrxCalculationSummarySubData levelFloorNode;
                BrxUi.BrxUiCmnStringResources.instance();
                // The Foundation category node is shared per level. The first slab or isolated
                // foundation on that level creates it, and later ones find it by its resource
                // name.
                if (levelSummaryRoot.Components.find(BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kFoundation), ref nIndex))
                    levelFloorNode = levelSummaryRoot.Components.getAt(nIndex) as BrxCalculationSummarySubData;
                else
                {
                    // Add Level Floor node
                    BrxUi.BrxUiCmnStringResources.instance();
                    levelFloorNode = new BrxCalculationSummarySubData(BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kFoundation), (int)BrxCalculationSummarySubData.ECategoryLevels.kCategory);
                    levelSummaryRoot.Components.add(levelFloorNode);
                    levelFloorNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // The level's kStructural_Result slot is set only when the node is created, so
                    // an existing node keeps the slot already assigned to it.
                    levelSlabSummaryRootList[(int)EFilterCategory.kStructural_Result] = levelFloorNode;
                    levelFloorNode.FilterCategory = EFilterCategory.kStructural_Result;
                }

                if (levelFloorNode == null)
                    continue;


                // Find this level Slab Node
                BrxCalculationSummarySubData levelSlabNode;
                // One slab family node per level, found by the same strSlabFamily text used for
                // the project node.
                if (levelFloorNode.Components.find(strSlabFamily, ref nIndex))
                    levelSlabNode = levelFloorNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;
                else
                {
                    levelSlabNode = new BrxCalculationSummarySubData(strSlabFamily, (int)BrxCalculationSummarySubData.ECategoryLevels.kFamily);
                    levelFloorNode.Components.add(levelSlabNode);
                    levelSlabNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // The level's kFoundation_Slabs slot follows the family node created here.
                    // This happens only once per level.
                    levelSlabSummaryRootList[(int)EFilterCategory.kFoundation_Slabs] = levelSlabNode;
                    levelSlabNode.FilterCategory = EFilterCategory.kFoundation_Slabs;
                }

                if (levelSlabNode == null)
                    continue;

                // Floor Slab Type Node for level
                BrxCalculationSummarySubData levelSlabTypeNode;
                // The per-level all-types node mirrors the project one and receives this level's
                // material totals.
                if (levelSlabNode.Components.find(foundation_resourceMgr.getString("Summary_Slab_AllTypes"), ref nIndex))
                    levelSlabTypeNode = levelSlabNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;
                else
                {
                    levelSlabTypeNode = new BrxCalculationSummarySubData(foundation_resourceMgr.getString("Summary_Slab_AllTypes"), (int)BrxCalculationSummarySubData.ECategoryLevels.kType);
                    levelSlabNode.Components.add(levelSlabTypeNode);
                    levelSlabTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                }

                //Add this floor to summary
                _addStructuralFoundationSlabData(levelSlabNode, levelSummaryRoot, levelSlabTypeNode, slabData);
                // The add above raised levelSlabNode.Count by one and passed levelSummaryRoot as
                // the parent, so the level root also grew. The Foundation node then takes the slab
                // family count. For example, two slabs on one level leave both nodes at 2.
                levelFloorNode.Count = levelSlabNode.Count;
                // The same slab is added again to the project branch. parentNode is incremented
                // inside that call and then set equal to the project family count on the next
                // line.
                _addStructuralFoundationSlabData(foundationSlabsNode, parentNode, allTypesNode, slabData);
                // parentNode.Count is set to the project slab family count, so the category shows
                // the number of summarized slabs.
                parentNode.Count = foundationSlabsNode.Count;
            }

            // The count is positive only if some slab passed every skip test and got past the null
            // checks on type node creation in the add call.
            if (allTypesNode.Count > 0)
                return BrxEnums.ResultStatus.kOk;

            // The project slot is cleared and the all-types and family nodes are detached, so no
            // empty slab branch remains under parentNode.
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kFoundation_Slabs] = null;
            foundationSlabsNode.Components.remove(allTypesNode);
            parentNode.Components.remove(foundationSlabsNode);
            return BrxEnums.ResultStatus.kNotFound;
        }
        /// <summary>
        /// Adds one foundation slab to a slab family node: finds or creates its type child,
        /// increments the family, parent, all-types and type counts, then walks the slab's layers.
        /// Each unfiltered layer is named by its material element, or by the empty-string resource
        /// when that element is missing. The layer's area, side area, volume and circumference are
        /// added to a material node under allTypesNode and to one under the type node. The returned
        /// status is that of the last field read made.
        /// </summary>
        protected BrxEnums.ResultStatus _addStructuralFoundationSlabData(BrxCalculationSummarySubData structuralFoundationSlabsNode, BrxCalculationSummarySubData parentNode, 
                                                                                BrxCalculationSummarySubData allTypesNode, BrxFoundationSlabData structuralFoundationSlabData)
        {
            if (structuralFoundationSlabsNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (parentNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (allTypesNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (structuralFoundationSlabData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // The resource manager is only checked here. A null manager stops the method before
            // any count changes.
            Jalranix.BrxDataManagers.BrxResourceManager arch_resourceMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
            if (arch_resourceMgr == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // Update slab type node data.
            int nIndex = 0;
            // The type name is the key of the type child under the family node passed in, so level
            // and project branches each keep their own type nodes.
            string structuralFoundationSlabType = structuralFoundationSlabData.getType();

            BrxCalculationSummarySubData structuralFoundationSlabsTypeNode;
            if (!structuralFoundationSlabsNode.Components.find(structuralFoundationSlabType, ref nIndex))
            {
                structuralFoundationSlabsTypeNode = new BrxCalculationSummarySubData(structuralFoundationSlabType, (int)BrxCalculationSummarySubData.ECategoryLevels.kType);
                structuralFoundationSlabsNode.Components.add(structuralFoundationSlabsTypeNode);
                structuralFoundationSlabsTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            }
            else
                structuralFoundationSlabsTypeNode = structuralFoundationSlabsNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;

            if (structuralFoundationSlabsTypeNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // All four counts rise by one per slab, whatever the number of layers or whether all
            // layers are filtered.
            structuralFoundationSlabsNode.Count++;
            parentNode.Count++;
            allTypesNode.Count++;
            structuralFoundationSlabsTypeNode.Count++;

            BrxQuantityDataArray structuralFoundationData = null;
            // The layer array is read after the counts are raised, so a slab with no layer array
            // is still counted and then ends with kInvalidInput.
            BrxEnums.ResultStatus stat = structuralFoundationSlabData.getFieldValue((int)BrxFoundationSlabData.EFields.kLayers, ref structuralFoundationData);
            // Only a null array stops here. An empty array skips the loop and returns the status
            // of the kLayers read.
            if (structuralFoundationData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            //Iterate layers of a slab
            for (int i = 0; i < structuralFoundationData.size(); i++)
            {
                // Entries that are not BrxFoundationSlabLayerData are skipped.
                BrxFoundationSlabLayerData structuralFoundationLayerData = structuralFoundationData.getAt(i) as BrxFoundationSlabLayerData;
                if (structuralFoundationLayerData == null)
                    continue;

                bool isFiltered = false;
                // The filter read is stored in stat as well, so a layer filtered out after the
                // last summed one still sets the returned status.
                stat = structuralFoundationLayerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kIsFiltered, ref isFiltered);
                if (isFiltered)
                    continue;

                // The quantity-type field holds a Revit ElementId, and its element's Name labels
                // the material nodes.
                Autodesk.Revit.DB.ElementId mtlElementId = null;
                structuralFoundationLayerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kQuantityType, ref mtlElementId);
                // mtlElementId stays null if the field read fails. The branch below then only
                // tests whether getElement returned an element.
                var mtlElement = new BrxElementId(mtlElementId).getElement();

                string mtlElementName;
                // Layers whose material element is not found all share one node named by the
                // kEmpty resource string.
                if (mtlElement != null)
                    mtlElementName = mtlElement.Name;
                else
                {
                    BrxUi.BrxUiCmnStringResources.instance();
                    mtlElementName = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kEmpty);
                }

                double area = 0.0;
                double volume = 0.0;
                double dSideArea = 0.0;
                double circumference = 0.0;

                // Only the circumference read sets stat. A failed area, side-area or volume read
                // adds 0.0 for that measure.
                structuralFoundationLayerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSurface, ref area);
                structuralFoundationLayerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSideArea, ref dSideArea);
                structuralFoundationLayerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kVolume, ref volume);
                stat = structuralFoundationLayerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kCircumference, ref circumference);

                BrxCalculationSummarySubData structuralFoundationSlabsTypeMtlNode;
                // Material nodes under allTypesNode merge equal material names across every slab
                // type. For example, two types each with a concrete layer of area 10 and 15 give
                // one concrete node with area 25.
                if (!allTypesNode.Components.find(mtlElementName, ref nIndex))
                {
                    // Add mtl to Slab Type in AllTypes
                    structuralFoundationSlabsTypeMtlNode = new BrxCalculationSummarySubData(mtlElementName, (int)BrxCalculationSummarySubData.ECategoryLevels.kMaterial);
                    allTypesNode.Components.add(structuralFoundationSlabsTypeMtlNode);
                    structuralFoundationSlabsTypeMtlNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    structuralFoundationSlabsTypeMtlNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    structuralFoundationSlabsTypeMtlNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                    structuralFoundationSlabsTypeMtlNode[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                }
                else
                    structuralFoundationSlabsTypeMtlNode = allTypesNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;

                // The per-type material node is updated only after the all-types node succeeds, so
                // a null all-types entry leaves this layer out of both.
                if (structuralFoundationSlabsTypeMtlNode != null)
                {
                    structuralFoundationSlabsTypeMtlNode.Area += area;
                    structuralFoundationSlabsTypeMtlNode.SideArea += dSideArea;
                    structuralFoundationSlabsTypeMtlNode.Volume += volume;
                    structuralFoundationSlabsTypeMtlNode.Circumference += circumference;

                    BrxCalculationSummarySubData mtlNode;
                    // This node holds the same material totals limited to the current slab type.
                    if (!structuralFoundationSlabsTypeNode.Components.find(mtlElementName, ref nIndex))
                    {
                        // Add mtl to Slab Type in levels
                        mtlNode = new BrxCalculationSummarySubData(mtlElementName, (int)BrxCalculationSummarySubData.ECategoryLevels.kMaterial);
                        structuralFoundationSlabsTypeNode.Components.add(mtlNode);
                        mtlNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                        mtlNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                        mtlNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                        mtlNode[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                    }
                    else
                        mtlNode = structuralFoundationSlabsTypeNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;

                    if (mtlNode != null)
                    {
                        mtlNode.Area += area;
                        mtlNode.SideArea += dSideArea;
                        mtlNode.Volume += volume;
                        mtlNode.Circumference += circumference;
                    }
                }
            }
            // The status reflects the last getFieldValue call made, not whether every layer was
            // summed.
            return stat;
        }
        #endregion

        #region Isolated Foundation
        /// <summary>
        /// Builds the isolated-foundation branches. Each kept element gets a family node under
        /// parentNode for the project and one under its level's Foundation category node, both
        /// named by formatting the family through the IsolatedFoundationDialogFormat resource.
        /// Elements are skipped for the same reasons as slabs: filtered, Id at or past
        /// kFirstViewportFormsId, or missing level root or slot list. It returns kOk whenever the
        /// list is non-empty and the manager exists, even if every element was skipped.
        /// </summary>
        protected BrxEnums.ResultStatus _computeStructuralFoundationIsolatedSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (parentNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (typeData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // An empty list returns kNotFound before any node is made.
            if (typeData.BuildingData.IsolatedFoundations.size() <= 0)
                return BrxEnums.ResultStatus.kNotFound;

            if (Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational) == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // The same module is looked up again, and this manager supplies the resource strings
            // used in the loop.
            Jalranix.BrxDataManagers.BrxResourceManager foundation_resourceMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
            if (foundation_resourceMgr == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            BrxUi.BrxBuildingbookFilterCategoryEnumHandleData filterCategoryHandle = new BrxUi.BrxBuildingbookFilterCategoryEnumHandleData();

            // The loop shares the per-level Foundation category nodes with the slab pass, finding
            // them by name when slabs created them first.
            for (int i = 0; i < typeData.BuildingData.IsolatedFoundations.size(); ++i)
            {
                BrxIsolatedFoundationData isolatedFoundationData = typeData.BuildingData.IsolatedFoundations.getAt(i) as BrxIsolatedFoundationData;
                if (isolatedFoundationData == null)
                    continue;

                bool isFiltered = false;
                isolatedFoundationData.getFieldValue((int)BrxIsolatedFoundationData.EFields.kIsFiltered, ref isFiltered);

                //Don't summary filtered IsolatedFoundation
                if (isFiltered == true)
                    continue;

                // As with slabs, Ids at or past the reserved boundary are left out of every total.
                if (isolatedFoundationData.Id >= (int)ReservedId.kFirstViewportFormsId)
                    continue;

                
                // Elements without a level fall back to the non-associated-level resource string.
                string strIsolatedLevel = isolatedFoundationData.getLevel();
                if (string.IsNullOrEmpty(strIsolatedLevel))
                    strIsolatedLevel = foundation_resourceMgr.getString("Str_Non_Associated_Level");

                // Foundation Summary By Level Root
                BrxCalculationSummarySubData levelSummaryRoot = summaryData.RootByLevel.getSummaryDataForLevel(strIsolatedLevel);
                // A missing level root or slot list skips the element for both the level and the
                // project totals.
                if (levelSummaryRoot == null || levelSummaryRoot.Components == null)
                    continue;

                // Foundation By Level Summary Root
                List<BrxCalculationSummarySubData> levelFoundationSummaryRootList = summaryData.RootByLevel.getSummaryDataPtForLevel(strIsolatedLevel);
                // The level's slot list receives the Foundation and isolated family nodes when
                // they are created.
                if (levelFoundationSummaryRootList == null)
                    continue;

                int nIndex = 0;
                BrxCalculationSummarySubData levelFloorNode;
                BrxUi.BrxUiCmnStringResources.instance();
                if (levelSummaryRoot.Components.find(BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kFoundation), ref nIndex))
                    levelFloorNode = levelSummaryRoot.Components.getAt(nIndex) as BrxCalculationSummarySubData;
                else
                {
                    // Add Level Floor node
                    BrxUi.BrxUiCmnStringResources.instance();
                    levelFloorNode = new BrxCalculationSummarySubData(BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kFoundation), (int)BrxCalculationSummarySubData.ECategoryLevels.kCategory);
                    levelSummaryRoot.Components.add(levelFloorNode);
                    levelFloorNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    levelFoundationSummaryRootList[(int)EFilterCategory.kStructural_Result] = levelFloorNode;
                    levelFloorNode.FilterCategory = EFilterCategory.kStructural_Result;
                }

                if (levelFloorNode == null)
                    continue;

                // The formatted text is the key for both the project and the level family nodes,
                // so equal families meet in the same node at each scope.
                string strFamily = string.Format(foundation_resourceMgr.getString("IsolatedFoundationDialogFormat"), isolatedFoundationData.getFamily());

                // Find the project Isolated Node
                BrxCalculationSummarySubData projectIsolatedNode;
                // Project family nodes sit directly under parentNode, beside the slab family node
                // added by the slab pass.
                if (parentNode.Components.find(strFamily, ref nIndex))
                    projectIsolatedNode = parentNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;
                else
                {
                    projectIsolatedNode = new BrxCalculationSummarySubData(strFamily, (int)BrxCalculationSummarySubData.ECategoryLevels.kFamily);
                    parentNode.Components.add(projectIsolatedNode);
                    projectIsolatedNode.FilterCategory = EFilterCategory.kIsolated_Foundations;
                    // The project kIsolated_Foundations slot is set each time a new family node is
                    // created, so with several families it holds the last one created.
                    summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kIsolated_Foundations] = projectIsolatedNode;
                    projectIsolatedNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                }

                // Find this level Isolated Node
                BrxCalculationSummarySubData levelSlabNode;
                // levelSlabNode is the isolated family node on this level, created on first use.
                // Its level slot is set only when it is created.
                if (levelFloorNode.Components.find(strFamily, ref nIndex))
                    levelSlabNode = levelFloorNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;
                else
                {
                    levelSlabNode = new BrxCalculationSummarySubData(strFamily, (int)BrxCalculationSummarySubData.ECategoryLevels.kFamily);
                    levelFloorNode.Components.add(levelSlabNode);
                    levelSlabNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    levelFoundationSummaryRootList[(int)EFilterCategory.kIsolated_Foundations] = levelSlabNode;
                    levelSlabNode.FilterCategory = EFilterCategory.kIsolated_Foundations;
                }

                if (levelSlabNode == null)
                    continue;

                // Adding to the level family node also raises levelFloorNode.Count, since that
                // node is passed as the parent.
                _addStructuralFoundationIsolatedData(levelSlabNode, levelFloorNode, isolatedFoundationData);
                // The project call raises parentNode.Count by one for each kept element, unlike
                // the slab pass, which sets that count directly.
                _addStructuralFoundationIsolatedData(projectIsolatedNode, parentNode, isolatedFoundationData);
            }

            // The status does not depend on how many elements were added.
            return BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Adds one isolated foundation to a family node: finds or creates its type child,
        /// increments the family, parent and type counts, then walks its subcomponents. Each
        /// unfiltered subcomponent is named by its type element, or by the empty-string resource
        /// when that element is missing, and adds its area and volume into a material node under
        /// the type. It returns the status of the last field read made.
        /// </summary>
        protected BrxEnums.ResultStatus _addStructuralFoundationIsolatedData(BrxCalculationSummarySubData structuralFoundationSlabsNode, BrxCalculationSummarySubData parentNode, BrxIsolatedFoundationData structuralFoundationIsolatedData)
        {
            if (structuralFoundationSlabsNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (parentNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (structuralFoundationIsolatedData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            if (Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational) == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // Update isolated foundation type node data.
            string strIsolatedType = structuralFoundationIsolatedData.getType();

            int nIndex = 0;
            BrxCalculationSummarySubData isolatedFoundationTypeNode;
            if (!structuralFoundationSlabsNode.Components.find(strIsolatedType, ref nIndex))
            {
                isolatedFoundationTypeNode = new BrxCalculationSummarySubData(strIsolatedType, (int)BrxCalculationSummarySubData.ECategoryLevels.kType);
                structuralFoundationSlabsNode.Components.add(isolatedFoundationTypeNode);
                isolatedFoundationTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            }
            else
                isolatedFoundationTypeNode = structuralFoundationSlabsNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;

            if (isolatedFoundationTypeNode == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            // Counts rise before the subcomponents are read, so an element with no component array
            // is still counted.
            structuralFoundationSlabsNode.Count++;
            parentNode.Count++;
            isolatedFoundationTypeNode.Count++;

            BrxQuantityDataArray structuralFoundationData = null;
            // A null array returns kInvalidInput after counting. An empty array returns the status
            // of this read.
            BrxEnums.ResultStatus stat = structuralFoundationIsolatedData.getFieldValue((int)BrxIsolatedFoundationData.EFields.kComponents, ref structuralFoundationData);
            if (structuralFoundationData == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            for (int i = 0; i < structuralFoundationData.size(); i++)
            {
                BrxIsolatedFoundationSubcomponentData structuralFoundationFamilyData = structuralFoundationData.getAt(i) as BrxIsolatedFoundationSubcomponentData;
                if (structuralFoundationFamilyData == null)
                    continue;

                bool isFiltered = false;
                stat = structuralFoundationFamilyData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kIsFiltered, ref isFiltered);
                if (isFiltered)
                    continue;


                Autodesk.Revit.DB.ElementId mtlElementId = null;
                // The subcomponent's type ElementId supplies the node name. When getElement finds
                // no element, subcomponents share the kEmpty node.
                structuralFoundationFamilyData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kType, ref mtlElementId);
                var mtlElement = new BrxElementId(mtlElementId).getElement();

                string mtlElementName;
                if (mtlElement != null)
                    mtlElementName = mtlElement.Name;
                else
                {
                    BrxUi.BrxUiCmnStringResources.instance();
                    mtlElementName = BrxUi.BrxUiCmnStringResources.getString(BrxUi.BrxUiCmnStringResources.EStrings.kEmpty);
                }

                // Only the area read sets stat. A failed read adds 0.0.
                double volume = 0.0;
                double area = 0.0;

                structuralFoundationFamilyData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kVolume, ref volume);
                stat = structuralFoundationFamilyData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kArea, ref area);

                BrxCalculationSummarySubData mtlNode;
                // Material nodes exist only under the type node here, with area and volume
                // columns. There is no all-types layer as in the slab pass.
                if (!isolatedFoundationTypeNode.Components.find(mtlElementName, ref nIndex))
                {
                    mtlNode = new BrxCalculationSummarySubData(mtlElementName, (int)BrxCalculationSummarySubData.ECategoryLevels.kMaterial);
                    isolatedFoundationTypeNode.Components.add(mtlNode);
                    mtlNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    mtlNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                }
                else
                    mtlNode = isolatedFoundationTypeNode.Components.getAt(nIndex) as BrxCalculationSummarySubData;

                if (mtlNode != null)
                {
                    mtlNode.Area += area;
                    mtlNode.Volume += volume;
                }
            }

            // The result is the status of the last field read, either the area read or a filter
            // read made after it.
            return stat;
        }
        #endregion

        private static BrxCalculationSummaryDataManager mpManager = null;
        #endregion
    }
}
