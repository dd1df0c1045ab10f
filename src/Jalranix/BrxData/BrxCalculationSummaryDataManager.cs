/*
 * Builds a tree of calculation summary nodes for a calculation type, in two views at once: one
 * under the project root and one grouped by building level. The two-argument computeSummary clears
 * the summary and sends each result filter category to the four-argument computeSummary, which
 * routes it to a builder for that category. The wall builders create a node under the given parent
 * and register it by category index. They then fill it per element, finding or creating child
 * nodes by display name, adding counts and quantities, and mirroring the same data under the
 * matching level node. A builder that ends up with nothing to show removes its own node and clears
 * its registration, so a parent can also drop its node when all of its subcategories report no
 * data.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

#nullable enable
namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummaryDataManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BrxCalculationSummaryDataManager() { }

        /// <summary>
        /// instance
        /// </summary>
        public static BrxCalculationSummaryDataManager? instance()
        {
            // Creates the shared manager on the first call and stores it in mpManager; every later
            // call returns that same object.
            if (mpManager == null)
            {
                mpManager = new BrxCalculationSummaryDataManager();
            }

            if (mpManager == null)
            {
                return null;
            }

            return mpManager;
        }

        /// <summary>
        /// Routes one filter category to the builder for that category, after rejecting a null
        /// summary, type or parent with kFail. A category that matches none of the branches falls
        /// through and returns kOk without changing the tree. Some builders, such as the wall
        /// builder, call back into this method for their subcategories with their own node as
        /// parent, which is how the nested levels of the tree are built.
        /// </summary>
        public ResultStatus computeSummary(BrxCalculationSummaryData? summaryData, 
            BrxCalculationSummarySubData? parentNode, 
            BrxBuildingBookCalculationTypeData? typeData, 
            EFilterCategory filterCategory)
        {
            if (summaryData == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            if(parentNode == null)
                return ResultStatus.kFail;

            // The default is kOk, so a category with no builder counts as success rather than
            // failure.
            ResultStatus retVal = ResultStatus.kOk;
            if (filterCategory == EFilterCategory.kWalls)
            {
                retVal = _computeWallSummary(summaryData, parentNode, typeData);
            }
            else if(filterCategory == EFilterCategory.kBasic_Walls)
            {
                retVal = _computeBasicWallSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kCurtain_Walls)
            {
                retVal = _computeCurtainWallSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kStacked_Walls)
            {
                retVal = _computeStackedWallSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kWindows)
            {
                retVal = _computeWindowsSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kDoors)
            {
                retVal = _computeDoorsSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kOpenings)
            {
                retVal = _computeOpeningsSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kCurtain_Systems)
            {
                retVal = _computeCurtainSystemSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kPanels)
            {
                retVal = _computeCurtainPanelSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kMullions)
            {
                retVal = _computeCurtainMullionSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kMultiElments)
            {
                retVal = _computeMultiElemSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kFloors)
            {
                retVal = _computeFloorSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kStructuralFramings)
            {
                retVal = _computeStructuralFramingsSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kBeamSystems)
            {
                retVal = _computeBeamSystemsSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kTrusses)
            {
                retVal = _computeTrussesSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kColumns)
            {
                // Plain and structural columns share one builder; the last argument is false for
                // kColumns and true for kStructuralColumns.
                retVal = _computeColumnsSummary(summaryData, parentNode, typeData, false);
            }
            else if (filterCategory == EFilterCategory.kStructuralColumns)
            {
                retVal = _computeColumnsSummary(summaryData, parentNode, typeData, true);
            }
            else if (filterCategory == EFilterCategory.kCeilings_Result)
            {
                retVal = _computeCeilingSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kCeilings_Basic)
            {
                retVal = _computeCeilingBasicSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kCeilings_Compound)
            {
                retVal = _computeCeilingCompoundSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kRoofs_Result)
            {
                retVal = _computeRoofSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kRoofs_Basic)
            {
                retVal = _computeRoofBasicSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kRoofs_Glazing)
            {
                retVal = _computeRoofGlazingSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kRoofs_Soffit)
            {
                retVal = _computeRoofSoffitSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kStructural_Result)
            {
                retVal = _computeStructuralFoundationSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kFoundation_Slabs)
            {
                retVal = _computeStructuralFoundationSlabSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kIsolated_Foundations)
            {
                retVal = _computeStructuralFoundationIsolatedSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kStairs)
            {
                retVal = _computeStairSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kRamps)
            {
                retVal = _computeRampSummary(summaryData, parentNode, typeData);
            }
            else if (filterCategory == EFilterCategory.kRailings)
            {
                retVal = _computeRailingSummary(summaryData, parentNode, typeData);
            }

            return retVal;
        }

        /// <summary>
        /// computeSummary
        /// </summary>
        public ResultStatus computeSummary(BrxBuildingBookCalculationTypeData? typeData, BrxCalculationSummaryData? summaryData)
        {
            // Top-level entry for a whole calculation type: it makes the type current if none is,
            // empties the summary, then runs every result category against the project root.
            if (typeData == null)
                return ResultStatus.kFail;

            if (summaryData == null)
                return ResultStatus.kFail;

            // set the calculation type current
            BrxBuildingBookCalculationContextData context = BrxBuildingBookManager.instance().CalculationContextData;
            // An already current calculation type is kept; typeData only becomes current when
            // nothing is set yet.
            if (context.CurrentCalculationType == null)
                context.CurrentCalculationType = typeData;

            // reset the summary filter data
            summaryData.clear();

            BrxCalculationSummarySubDataArray summaryTypeDataArr = new BrxCalculationSummarySubDataArray();
            BrxIntArray? categoryFilter = null;
            // Fills categoryFilter with the category values for categModel_Result. If this yields
            // null, the method returns kFail with the summary already cleared and Calculated left
            // unset.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref categoryFilter);
            if (categoryFilter == null)
            {
                return ResultStatus.kFail;
            }

            // Each category is built under RootByProject. Its status is not checked, so a category
            // with no elements (kNotFound) or a failing one does not stop the loop, and the method
            // still returns kOk.
            for (int i = 0; i < categoryFilter.Count; i++)
            {
                EFilterCategory curFilterCat = (EFilterCategory)categoryFilter[i];
                ResultStatus retVal = computeSummary(summaryData, summaryData.RootByProject, typeData, curFilterCat);
            }
            // Calculated is set once every category has been tried, whatever the individual
            // results were.
            summaryData.Calculated = true;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the project-level Walls category node and fills it by sending basic, curtain and
        /// stacked walls back through computeSummary, with the new node as their parent.
        /// </summary>
        protected ResultStatus _computeWallSummary(BrxCalculationSummaryData summaryData,
            BrxCalculationSummarySubData parentNode,
            BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            // When all three wall collections are empty, it returns kNotFound before any node is
            // created or registered.
            if (typeData.BuildingData.Walls.size() <= 0 &&
                typeData.BuildingData.CurtainWalls.size() <= 0 &&
                typeData.BuildingData.StackedWalls.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            // A missing resource manager fails here, also before the tree is touched.
            if(BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
                return ResultStatus.kFail;

            var res = BrxUiCmnStringResources.instance();
            // The node sits at category level with its count column on. It is registered at the
            // kWalls index of SummaryDataByProjectPt so it can be looked up by category later.
            BrxCalculationSummarySubData branchType = new BrxCalculationSummarySubData(BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryWalls), (int)CalculationSummaryHierarcyLevel.kHierarchylevelCategory);
            parentNode.Components.add(branchType);
            branchType[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kWalls] = branchType;
            branchType.FilterCategory = EFilterCategory.kWalls;
            // allFailed stays true only while no subcategory has returned kOk.
            bool allFailed = true;
            branchType.Components.IsSorted = false;

            // compute summary of basic walls
            if (ResultStatus.kOk == computeSummary(summaryData, branchType, typeData, EFilterCategory.kBasic_Walls))
            {
                allFailed = false;
            }
            // compute the summary of curtain walls
            if (ResultStatus.kOk == computeSummary(summaryData, branchType, typeData, EFilterCategory.kCurtain_Walls))
            {
                allFailed = false;
            }

            // compute the summary of stacked walls; if all are fatal, remove the branch
            if (ResultStatus.kOk != computeSummary(summaryData, branchType, typeData, EFilterCategory.kStacked_Walls) &&
                allFailed)
            {
                // The stacked walls call on the left of && always runs. The branch is removed only
                // if stacked walls also did not return kOk. For example, basic kNotFound, curtain
                // kOk and stacked kNotFound leave allFailed false, so the node is kept and kOk is
                // returned.
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kWalls] = null;
                parentNode.Components.remove(branchType);

                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// _computeBasicWallSummary
        /// </summary>
        protected ResultStatus _computeBasicWallSummary(BrxCalculationSummaryData summaryData,
            BrxCalculationSummarySubData parentNode,
            BrxBuildingBookCalculationTypeData typeData)
        {
            // For each basic wall, adds data to two subtrees: the project subtree (the basic-walls
            // node and its all-types node) and the level subtree (walls category, basic
            // subcategory and all-types under that wall's level node). The same helper fills both.
            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            // With no walls, it returns kNotFound before any node is created.
            if (typeData.BuildingData.Walls.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            var res = BrxUiCmnStringResources.instance();
            string allTypesStr = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryWalls);

            var resBM = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resBM == null)
                return ResultStatus.kFail;
            var resBB = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resBB == null)
                return ResultStatus.kFail;

            // This is the project-level basic-walls subcategory, registered at kBasic_Walls. Its
            // all-types child, created next, gathers material totals over all wall types.
            BrxCalculationSummarySubData branchType = new BrxCalculationSummarySubData(resBM.getString("FamilyWallBasic"), (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubCategory);
            parentNode.Components.add(branchType);
            branchType[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kBasic_Walls] = branchType;
            branchType.FilterCategory = EFilterCategory.kBasic_Walls;
            BrxCalculationSummarySubData allTypes = new BrxCalculationSummarySubData(resBB.getString("Summary_BasicWall_AllTypes"), (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubSubCategory);
            branchType.Components.add(allTypes);
            allTypes[BrxCalculationSummarySubData.EColumns.kCount] = true; // turn on count
            bool notInBuildingModel = false;
            // Walls are skipped when the element is not a BrxWallData, when its ignore flag is
            // set, or when its Id is at or above ReservedId.kFirstViewportFormsId.
            for (int i = 0; i < typeData.BuildingData.Walls.size(); i++)
            {
                BrxWallData? wallElement = typeData.BuildingData.Walls.getAt(i) as BrxWallData;
                if (wallElement == null)
                    continue;

                wallElement.getFieldValue((int)BrxWallData.EFields.kIgnore, ref notInBuildingModel);
                if (notInBuildingModel)
                {
                    continue;
                }

                if (wallElement.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }

                // Walls without a level name are grouped under the localized non-associated-level
                // label, so they share one level node.
                string level = wallElement.getLevel();
                if (string.IsNullOrEmpty(level))
                {
                    level = resBB.getString("Str_Non_Associated_Level");
                }
                // If the level has no summary node, the wall is skipped before either subtree is
                // updated, so it is missing from the project totals as well.
                BrxCalculationSummarySubData? levelsumdata = 
                    summaryData.RootByLevel.getSummaryDataForLevel(level);
                if (levelsumdata == null || levelsumdata.Components == null)
                    continue;

                // This list is the per-level counterpart of SummaryDataByProjectPt and is indexed
                // by EFilterCategory value.
                List<BrxCalculationSummarySubData>? summarySubDataPt =
                    summaryData.RootByLevel.getSummaryDataPtForLevel(level);
                if (summarySubDataPt == null)
                    continue;

                BrxCalculationSummarySubData? branchType1 = null;
                int foundNodeIndex1 = 0;
                // Find-or-create by display name: find returns the child index when the name
                // exists, otherwise a new node is added and registered. This level-side walls node
                // turns on area, volume and both reveals columns, but not count.
                if (!levelsumdata.Components.find(allTypesStr, ref foundNodeIndex1))
                {
                    branchType1 = new BrxCalculationSummarySubData(allTypesStr, (int)CalculationSummaryHierarcyLevel.kHierarchylevelCategory);
                    levelsumdata.Components.add(branchType1);
                    branchType1[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchType1[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    branchType1[BrxCalculationSummarySubData.EColumns.kInnerReveals] = true;
                    branchType1[BrxCalculationSummarySubData.EColumns.kOuterReveals] = true;
                    summarySubDataPt[(int)EFilterCategory.kWalls] = branchType1;
                    branchType1.FilterCategory = EFilterCategory.kWalls;
                }
                else
                {
                    branchType1 = levelsumdata.Components.getAt(foundNodeIndex1) as BrxCalculationSummarySubData;
                }
                if(branchType1 == null)
                    continue;

                BrxCalculationSummarySubData? branchTypeSub = null;
                int foundNodeIndex = 0;
                // The basic subcategory under this level's walls node is keyed by the same
                // resource name as the project-side node.
                if (!branchType1.Components.find(resBM.getString("FamilyWallBasic"), ref foundNodeIndex))
                {
                    branchTypeSub = new BrxCalculationSummarySubData(resBM.getString("FamilyWallBasic"), (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubCategory);
                    branchType1.Components.add(branchTypeSub);
                    branchTypeSub[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchTypeSub[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    branchTypeSub[BrxCalculationSummarySubData.EColumns.kInnerReveals] = true;
                    branchTypeSub[BrxCalculationSummarySubData.EColumns.kOuterReveals] = true;
                    summarySubDataPt[(int)EFilterCategory.kBasic_Walls] = branchTypeSub;
                    branchTypeSub.FilterCategory = EFilterCategory.kBasic_Walls;
                }
                else
                {
                    branchTypeSub = branchType1.Components.getAt(foundNodeIndex) as BrxCalculationSummarySubData;
                }
                if(branchTypeSub == null)
                    continue;

                BrxCalculationSummarySubData? allTypesSubSub = null;
                int foundNodeIndex2 = 0;
                // The level-side all-types node is found or created by name but is not registered
                // in summarySubDataPt.
                if (!branchTypeSub.Components.find(resBB.getString("Summary_BasicWall_AllTypes"), ref foundNodeIndex2))
                {
                    allTypesSubSub = new BrxCalculationSummarySubData(resBB.getString("Summary_BasicWall_AllTypes"), (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubSubCategory);
                    branchTypeSub.Components.add(allTypesSubSub);
                    allTypesSubSub[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    allTypesSubSub[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    allTypesSubSub[BrxCalculationSummarySubData.EColumns.kInnerReveals] = true;
                    allTypesSubSub[BrxCalculationSummarySubData.EColumns.kOuterReveals] = true;
                }
                else
                {
                    allTypesSubSub = branchTypeSub.Components.getAt(foundNodeIndex2) as BrxCalculationSummarySubData;
                }
                // The first call adds the wall to the level subtree, with the level's walls node
                // as parent. The second adds it to the project subtree, with the caller's parent.
                // The return values are not checked, and a null node makes the helper return kFail
                // without changing anything.
                _addBasicWallData(branchTypeSub, branchType1, allTypesSubSub!, wallElement);
                _addBasicWallData(branchType, parentNode, allTypes, wallElement);
            }

            // Only the project-side call raises allTypes.Count. Zero therefore means no wall got
            // past the filters and the level lookup, so the project nodes and their registration
            // are removed and kNotFound is returned.
            if (allTypes.Count  <= 0)
            {
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kBasic_Walls] = null;
                branchType.Components.remove(allTypes);
                parentNode.Components.remove(branchType);
                return ResultStatus.kNotFound;

            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// _addBasicWallData
        /// </summary>
        protected ResultStatus _addBasicWallData(BrxCalculationSummarySubData basicWallsNode,
            BrxCalculationSummarySubData parentNode,
            BrxCalculationSummarySubData allTypesNode,
            BrxWallData wallData)
        {
            // Adds one basic wall to a subtree. It finds or creates a type node, raises four
            // counts by one, then sums the quantities of each non-core-boundary layer into
            // material items, both under the all-types node and under the type node.
            if (basicWallsNode == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (allTypesNode == null)
                return ResultStatus.kFail;

            if (wallData == null)
                return ResultStatus.kFail;

            BrxCalculationSummarySubData? branchWallType, branchItem, branchType;

            var resBB = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resBB == null)
                return ResultStatus.kFail;

            // get wall type
            string wallType = wallData.getType();
            int foundNodeIndexT = 0;
            // Type nodes are keyed by the wall's type string, so walls of the same type share one
            // node under basicWallsNode.
            if (!basicWallsNode.Components.find(wallType, ref foundNodeIndexT))
            {
                branchWallType = new BrxCalculationSummarySubData(wallType, (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubSubCategory);
                basicWallsNode.Components.add(branchWallType);
                branchWallType[BrxCalculationSummarySubData.EColumns.kCount] = true;
            }
            else
            {
                branchWallType = basicWallsNode.Components.getAt(foundNodeIndexT) as BrxCalculationSummarySubData;
            }
            if(branchWallType == null)
                return ResultStatus.kFail;
            
            // set count value
            basicWallsNode.Count++;
            parentNode.Count++;
            allTypesNode.Count++;
            branchWallType.Count++;

            // get layers' data of wall
            ResultStatus resTmp = ResultStatus.kFail;
            BrxQuantityDataArray? wallLayerArr = null;
            resTmp = wallData.getFieldValue((int)BrxWallData.EFields.kLayers, ref wallLayerArr);
            if (wallLayerArr == null)
                return ResultStatus.kFail;

            // These variables are declared once and reused for every layer; each field read
            // overwrites the value.
            bool isCoreBoundary = false;
            Autodesk.Revit.DB.ElementId? layerMatId = null;
            double area = 0, volume = 0, innerReveals = 0, outerReveals = 0;
            for (int i = 0; i < wallLayerArr.size(); i++)
            {
                BrxWallLayerData? wallLayerData = wallLayerArr.getAt(i) as BrxWallLayerData;
                if (wallLayerData == null)
                    continue;

                resTmp = wallLayerData.getFieldValue((int)BrxWallLayerData.EFields.kIsCoreBoundary, ref isCoreBoundary);
                // Core-boundary layers add nothing to the material totals.
                if (isCoreBoundary)
                    continue;

                wallLayerData.getFieldValue((int)BrxWallLayerData.EFields.kMaterial, ref layerMatId);
                // The layer material is resolved from its element id. Layers whose element cannot
                // be found are all gathered under the single no-material label.
                Autodesk.Revit.DB.Element? matElem = new BrxElementId(layerMatId).getElement();
                string matName;
                if (matElem != null)
                {
                    matName = matElem.Name;// For the material element, it should not be null.
                }
                else
                {
                    BrxUiCmnStringResources.instance();
                    matName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kNoneMaterial);
                }

                // update the calculation summary data
                wallLayerData.getFieldValue((int)BrxWallLayerData.EFields.kArea, ref area);
                // The value returned by the last of these reads becomes the layer's status. The
                // method returns the status of the last read it made, or the layer-array read if
                // there are no layers.
                wallLayerData.getFieldValue((int)BrxWallLayerData.EFields.kVolume, ref volume);
                wallLayerData.getFieldValue((int)BrxWallLayerData.EFields.kInnerReveals, ref innerReveals);
                resTmp = wallLayerData.getFieldValue((int)BrxWallLayerData.EFields.kOuterReveals, ref outerReveals);

                // Item nodes are keyed by material name, so same-material layers from different
                // walls and types add up. For example, two walls each with a concrete layer of
                // area 2.5 give a concrete item of area 5.0 under the all-types node.
                int foundNodeIndex = 0;
                if (!allTypesNode.Components.find(matName, ref foundNodeIndex))
                {
                    branchItem = new BrxCalculationSummarySubData(matName, (int)CalculationSummaryHierarcyLevel.kHierarchylevelItem);
                    allTypesNode.Components.add(branchItem);
                    branchItem[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchItem[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    branchItem[BrxCalculationSummarySubData.EColumns.kInnerReveals] = true;
                    branchItem[BrxCalculationSummarySubData.EColumns.kOuterReveals] = true;
                }
                else
                {
                    branchItem = allTypesNode.Components.getAt(foundNodeIndex) as BrxCalculationSummarySubData;
                }
                if(branchItem == null)
                    continue;

                branchItem.Area += area;
                branchItem.Volume += volume;
                branchItem.InnerReveals += innerReveals;
                branchItem.OuterReveals += outerReveals;

                int foundNodeIndex1 = 0;
                if (!branchWallType.Components.find(matName, ref foundNodeIndex1))
                {
                    branchType = new BrxCalculationSummarySubData(matName, (int)CalculationSummaryHierarcyLevel.kHierarchylevelItem);
                    branchWallType.Components.add(branchType);
                    branchType[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchType[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    branchType[BrxCalculationSummarySubData.EColumns.kInnerReveals] = true;
                    branchType[BrxCalculationSummarySubData.EColumns.kOuterReveals] = true;
                }
                else
                {
                    branchType = branchWallType.Components.getAt(foundNodeIndex1) as BrxCalculationSummarySubData;
                }
                if(branchType == null)
                    continue;

                // The same layer values are also added to the matching material item under the
                // wall's type node, so each material appears both in the all-types totals and per
                // type.
                branchType.Area += area;
                branchType.Volume += volume;
                branchType.InnerReveals += innerReveals;
                branchType.OuterReveals += outerReveals;
            }

            return resTmp;
        }

        /// <summary>
        /// _computeStackedWallSummary
        /// </summary>
        protected ResultStatus _computeStackedWallSummary(BrxCalculationSummaryData summaryData,
                BrxCalculationSummarySubData parentNode,
                BrxBuildingBookCalculationTypeData typeData)
        {
            // Builds the stacked-walls subcategory under the given parent, with one child per
            // stacked wall type, and mirrors it under each level's walls category. Area and volume
            // come from the stacked wall itself, not from layers.
            if (summaryData == null)
                return ResultStatus.kFail;

            if (parentNode == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            // With no stacked walls, it returns kNotFound before creating a node.
            if (typeData.BuildingData.StackedWalls.size() <= 0)
            {
                return ResultStatus.kNotFound;
            }

            var res = BrxUiCmnStringResources.instance();
            string allTypesStr = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryWalls);

            var resBM = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resBM == null)
                return ResultStatus.kFail;
            
            var resBB = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resBB == null)
                return ResultStatus.kFail;

            // The project-level node is named by the stacked-wall resource string and registered
            // at kStacked_Walls. Its children are per-type nodes.
            BrxCalculationSummarySubData allTypesNode = new BrxCalculationSummarySubData(resBM.getString("FamilyWallStacked"), (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubCategory);
            parentNode.Components.add(allTypesNode);
            allTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kStacked_Walls] = allTypesNode;
            allTypesNode.FilterCategory = EFilterCategory.kStacked_Walls;
            bool notInBuildingModel = false;
            double area = 0, volume = 0;
            // The same element filters as for basic walls apply: a wrong element type, the ignore
            // flag, or an Id at or above the reserved viewport bound.
            for (int i = 0; i < typeData.BuildingData.StackedWalls.size(); i++)
            {
                BrxStackedWallData? wallElement = typeData.BuildingData.StackedWalls.getAt(i) as BrxStackedWallData;
                if (wallElement == null)
                    continue;

                wallElement.getFieldValue((int)BrxStackedWallData.EFields.kIgnore, ref notInBuildingModel);
                if (notInBuildingModel)
                {
                    continue;
                }

                if (wallElement.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }

                string level = wallElement.getLevel();
                if (string.IsNullOrEmpty(level))
                {
                    level = resBB.getString("Str_Non_Associated_Level");
                }
                // A wall whose level has no summary node is skipped and is not counted in either
                // view.
                BrxCalculationSummarySubData? levelSumData = 
                    summaryData.RootByLevel.getSummaryDataForLevel(level);
                if (levelSumData == null || levelSumData.Components == null)
                    continue;

                List<BrxCalculationSummarySubData>? summarySubDataPt =
                    summaryData.RootByLevel.getSummaryDataPtForLevel(level);
                if (summarySubDataPt == null)
                    continue;

                BrxCalculationSummarySubData? categoryNode = null;
                int foundNodeIndex1 = 0;
                // The basic-wall builder creates a level walls node with the same name and runs
                // first when called from _computeWallSummary. Column flags are only set when the
                // node is created, so whichever builder creates it decides them.
                if (!levelSumData.Components.find(allTypesStr, ref foundNodeIndex1))
                {
                    categoryNode = new BrxCalculationSummarySubData(allTypesStr, (int)CalculationSummaryHierarcyLevel.kHierarchylevelCategory);
                    levelSumData.Components.add(categoryNode);
                    categoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    categoryNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    categoryNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    summarySubDataPt[(int)EFilterCategory.kWalls] = categoryNode;
                    categoryNode.FilterCategory = EFilterCategory.kWalls;
                }
                else
                {
                    categoryNode = levelSumData.Components.getAt(foundNodeIndex1) as BrxCalculationSummarySubData;
                }
                if(categoryNode == null)
                    continue;

                BrxCalculationSummarySubData? branchTypeForSub = null;
                int foundNodeIndex = 0;
                // The stacked subcategory under the level walls node is registered at
                // kStacked_Walls in that level's list.
                if (!categoryNode.Components.find(resBM.getString("FamilyWallStacked"), ref foundNodeIndex))
                {
                    branchTypeForSub = new BrxCalculationSummarySubData(resBM.getString("FamilyWallStacked"), (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubCategory);
                    categoryNode.Components.add(branchTypeForSub);
                    branchTypeForSub[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    branchTypeForSub[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchTypeForSub[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    summarySubDataPt[(int)EFilterCategory.kStacked_Walls] = branchTypeForSub;
                    branchTypeForSub.FilterCategory = EFilterCategory.kStacked_Walls;
                }
                else
                {
                    branchTypeForSub = categoryNode.Components.getAt(foundNodeIndex) as BrxCalculationSummarySubData;
                }
                if(branchTypeForSub == null)
                    continue;

                string wallType = wallElement.getType();
                BrxCalculationSummarySubData? branchType;
                int foundNodeIndex3 = 0;
                // Per-type node under the level's stacked subcategory, keyed by the wall's type
                // string.
                if (!branchTypeForSub.Components.find(wallType, ref foundNodeIndex3))
                {
                    branchType = new BrxCalculationSummarySubData(wallType, (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubSubCategory);
                    branchTypeForSub.Components.add(branchType);
                    branchType[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    branchType[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchType[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                }
                else
                {
                    branchType = branchTypeForSub.Components.getAt(foundNodeIndex3) as BrxCalculationSummarySubData;
                }

                BrxCalculationSummarySubData? branchType1;
                int foundNodeIndex2 = 0;
                // Per-type node under the project-level stacked node, keyed by the same type
                // string.
                if (!allTypesNode.Components.find(wallType, ref foundNodeIndex2))
                {
                    branchType1 = new BrxCalculationSummarySubData(wallType, (int)CalculationSummaryHierarcyLevel.kHierarchylevelSubSubCategory);
                    allTypesNode.Components.add(branchType1);
                    branchType1[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    branchType1[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    branchType1[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                }
                else
                {
                    branchType1 = allTypesNode.Components.getAt(foundNodeIndex2) as BrxCalculationSummarySubData;
                }

                // Each stacked wall adds one to six nodes: both stacked subcategory nodes, the
                // caller's parent, the level walls node and both per-type nodes.
                allTypesNode.Count++;
                branchTypeForSub.Count++;
                parentNode.Count++;
                categoryNode.Count++;
                branchType1!.Count++;
                branchType!.Count++;

                // Area and volume go only to the two per-type nodes; the higher nodes receive
                // counts only.
                wallElement.getFieldValue((int)BrxStackedWallData.EFields.kArea, ref area);
                wallElement.getFieldValue((int)BrxStackedWallData.EFields.kVolume, ref volume);

                branchType1.Area += area;
                branchType.Area += area;
                branchType1.Volume += volume;
                branchType.Volume += volume;
            }

            // Count rises for every wall that reaches the node updates, so zero means all were
            // skipped. The project node and its registration are then removed.
            if (allTypesNode.Count  <= 0)
            {
                summaryData.SummaryDataByProjectPt[(int)EFilterCategory.kStacked_Walls] = null;
                parentNode.Components.remove(allTypesNode);
                return ResultStatus.kNotFound;
            }

            return ResultStatus.kOk;
        }
    }
}
#nullable disable
