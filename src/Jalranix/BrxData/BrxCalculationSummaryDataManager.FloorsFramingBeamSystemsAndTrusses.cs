/*
 * Builds the floors, structural framing and beam system sections of a calculation summary tree.
 * Each section is built twice: once as a project-wide category node under parentNode, and once as
 * a per-level category node found through summaryData.RootByLevel. Each _compute method filters
 * the building elements, resolves each element's level (falling back to a non-associated-level
 * label), finds or creates that level's category node, and then calls the matching _add helper
 * twice, first for the level tree and then for the project tree, so a processed element is counted
 * in both. The _add helpers find or create family, type and material child nodes by name, turn on
 * the columns they fill, and add counts and quantities. A compute method that ends with a zero
 * project count detaches its node from parentNode, clears its SummaryDataByProjectPt slot and
 * returns kNotSet.
 */
namespace Jalranix.BrxData
{
    using System;
    using System.Linq;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;

    public partial class BrxCalculationSummaryDataManager
    
    {
        #region Functions

        /// <summary>
        /// Builds the floors branch as project node (level 1) &gt; family node (level 2) &gt;
        /// all-types node (level 3), with per-type nodes added beside all-types by _addFloorData.
        /// Returns kInvalidInput for a null argument or a null resource manager, kNotSet when there
        /// are no floors or no floor was counted, and kOk otherwise.
        /// </summary>
        protected ResultStatus _computeFloorSummary(
            BrxCalculationSummaryData summaryData,
            BrxCalculationSummarySubData parentNode,
            BrxBuildingBookCalculationTypeData typeData
        )
        {
            if (summaryData == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (typeData == null) {
                return ResultStatus.kInvalidInput;
            }

            // An empty floor list returns before any node is created, so parentNode and
            // SummaryDataByProjectPt are left untouched.
            if (typeData.BuildingData.Floors.size() <= 0) {
                return ResultStatus.kNotSet;
            }

            // Every static getString call in this file is preceded by a call to instance().
            BrxUiCmnStringResources.instance();

            var categoryName = BrxUiCmnStringResources.getString(
                BrxUiCmnStringResources.EStrings.kElementCategoryFloors
            );

            // Both managers are resolved from Modules.kBuildingBookInternational. This one
            // supplies the "FamilyFloor" label, and resourceManagerBB supplies the all-types and
            // non-associated-level labels. A null manager aborts before the tree is changed.
            var resourceManagerEnglish = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerEnglish == null) {
                return ResultStatus.kInvalidInput;
            }

            var resourceManagerBB = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerBB == null) {
                return ResultStatus.kInvalidInput;
            }

            // The project node is attached to parentNode and registered in slot 4 before any floor
            // is examined. The cleanup after the loop undoes both steps if no floor gets counted.
            var floorsNode = new BrxCalculationSummarySubData(
                categoryName,
                1
            );

            parentNode.Components.add(floorsNode);
            // The EColumns indexer switches a column on for display; category, family and
            // all-types nodes show only the count column.
            floorsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            summaryData.SummaryDataByProjectPt[4] = floorsNode;

            floorsNode.FilterCategory = EFilterCategory.kFloors;

            // Create the family node.
            var floorsFamilyNode = new BrxCalculationSummarySubData(
                resourceManagerEnglish.getString("FamilyFloor"),
                2
            );

            floorsNode.Components.add(floorsFamilyNode);
            floorsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // Create the "all types" node.
            var allTypesFloorsNode = new BrxCalculationSummarySubData(
                resourceManagerBB.getString("Summary_Floor_AllTypes"),
                3
            );

            floorsFamilyNode.Components.add(allTypesFloorsNode);
            allTypesFloorsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            var ind = 0;
            // The floor count is read once; the loop visits every index and drops entries that are
            // not BrxFloorData.
            var sizeOfArray = typeData.BuildingData.Floors.size();

            for (; ind < sizeOfArray; ++ind) {
                var floorData = typeData.BuildingData.Floors.getAt(ind) as BrxFloorData;

                if (floorData == null) {
                    continue;
                }

                var boolValue = false;
                // A floor whose field 6 flag reads true is skipped and adds nothing to either the
                // level tree or the project tree.
                floorData.getFieldValue(6, ref boolValue);

                if (boolValue) {
                    continue;
                }

                // Floors with an Id at or above ReservedId.kFirstViewportFormsId are left out of
                // the summary.
                if (floorData.Id >= (int)ReservedId.kFirstViewportFormsId) {
                    continue;
                }

                var levelName = floorData.getLevel();

                if (string.IsNullOrEmpty(levelName)) {
                    // Floors with a null or empty level name are grouped together under this
                    // shared label, so they still get a level node.
                    levelName = resourceManagerBB.getString("Str_Non_Associated_Level");
                }

                // Get summary data by level
                var node = summaryData.RootByLevel.getSummaryDataForLevel(levelName);

                // Node should never be null
                if (node == null || node.Components == null) {
                    // Skipping here happens before either _addFloorData call, so a floor whose
                    // level has no summary node is also missing from the project totals.
                    continue;
                }

                // Get summary data by project point
                var nodes = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);

                // The per-level array is needed to register a newly created level floors node in
                // slot 4, mirroring what SummaryDataByProjectPt holds for the project.
                if (nodes == null) {
                    continue;
                }

                // currentIndex is shared by the three find calls below; each find writes the match
                // position into it, and the following getAt reads it.
                var currentIndex = 0;

                BrxCalculationSummarySubData currentLevelFloorsNode;

                // Update Floors Node for Level
                if (node.Components.find(categoryName, ref currentIndex)) {
                    // Reusing the existing level floors node means every floor on the same level
                    // accumulates into one node.
                    currentLevelFloorsNode = node.Components.getAt(currentIndex)
                        as BrxCalculationSummarySubData;
                } else {
                    // The first floor seen on a level creates that level's floors node, gives it
                    // the count column and floor filter, and stores it in slot 4 of the level
                    // array.
                    currentLevelFloorsNode = new BrxCalculationSummarySubData(
                        categoryName,
                        1
                    );

                    node.Components.add(currentLevelFloorsNode);
                    currentLevelFloorsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

                    nodes[4] = currentLevelFloorsNode;
                    currentLevelFloorsNode.FilterCategory = EFilterCategory.kFloors;
                }

                BrxCalculationSummarySubData currentLevelFloorsFamilyNode;

                // getAt with an as-cast can yield null, so the family and all-types steps only run
                // when a node was resolved.
                if (currentLevelFloorsNode != null) {
                    if (currentLevelFloorsNode.Components.find(
                            resourceManagerEnglish.getString("FamilyFloor"),
                            ref currentIndex
                    )) {
                        // The family node is keyed by the same "FamilyFloor" label as the project
                        // family node, so a level tree has at most one such node.
                        currentLevelFloorsFamilyNode = currentLevelFloorsNode.Components.getAt(currentIndex)
                            as BrxCalculationSummarySubData;
                    } else {
                        currentLevelFloorsFamilyNode = new BrxCalculationSummarySubData(
                            resourceManagerEnglish.getString("FamilyFloor"),
                            2
                        );

                        currentLevelFloorsNode.Components.add(currentLevelFloorsFamilyNode);
                        currentLevelFloorsFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    }

                    BrxCalculationSummarySubData currentLevelFloorsAllTypesNode;

                    if (currentLevelFloorsFamilyNode != null) {
                        if (currentLevelFloorsFamilyNode.Components.find(
                                resourceManagerBB.getString("Summary_Floor_AllTypes"),
                                ref currentIndex
                        )) {
                            currentLevelFloorsAllTypesNode = currentLevelFloorsFamilyNode.Components.getAt(currentIndex)
                                as BrxCalculationSummarySubData;
                        } else {
                            // The level all-types node is created once per level and reused for
                            // later floors on that level.
                            currentLevelFloorsAllTypesNode = new BrxCalculationSummarySubData(
                                resourceManagerBB.getString("Summary_Floor_AllTypes"),
                                3
                            );

                            currentLevelFloorsFamilyNode.Components.add(currentLevelFloorsAllTypesNode);
                            currentLevelFloorsAllTypesNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        }

                        // Level-tree update: the level family node and the level root node each
                        // gain one count, and _addFloorData also fills the all-types and per-type
                        // material nodes.
                        _addFloorData(
                            currentLevelFloorsFamilyNode,
                            node,
                            currentLevelFloorsAllTypesNode,
                            floorData
                        );

                        // The level floors node is not incremented directly; it copies the family
                        // count after each floor. For example, after the third floor on a level
                        // both counts are 3.
                        currentLevelFloorsNode.Count = currentLevelFloorsFamilyNode.Count;

                        // The same floor goes into the project tree with parentNode as root, so
                        // parentNode.Count rises by one per floor, just as the level root does.
                        _addFloorData(floorsFamilyNode, parentNode, allTypesFloorsNode, floorData);

                        // The project floors node mirrors the project family count in the same way
                        // as the level node.
                        floorsNode.Count = floorsFamilyNode.Count;
                    }
                }
            }

            // A zero family count means no floor reached _addFloorData. The project floors node is
            // then detached from parentNode and slot 4 is cleared, so no empty floors section
            // remains.
            if (floorsFamilyNode.Count <= 0) {
                summaryData.SummaryDataByProjectPt[4] = null;
                floorsNode.Components.remove(allTypesFloorsNode);
                parentNode.Components.remove(floorsNode);
                return ResultStatus.kNotSet;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one floor under a family node. The floor's type node (level 3) sits beside the
        /// all-types node. floorsNode, parentNode, allTypesNode and the type node each gain one
        /// count. Each counted layer then adds area, side area, volume and perimeter to a material
        /// node under both all-types and the type node. Callers in this file ignore the returned
        /// status.
        /// </summary>
        protected ResultStatus _addFloorData(
            BrxCalculationSummarySubData floorsNode,
            BrxCalculationSummarySubData parentNode,
            BrxCalculationSummarySubData allTypesNode,
            BrxFloorData floorData
        )
        {
            if (floorsNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (allTypesNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (floorData == null) {
                return ResultStatus.kInvalidInput;
            }

            var resourceManagerBB = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerBB == null) {
                return ResultStatus.kInvalidInput;
            }

            BrxQuantityDataArray layersData = null;
            var type = floorData.getType();
            var ind = 0;

            BrxCalculationSummarySubData typeNodeCurrent;

            // The type node is keyed by the floor's type name, so floors of the same type share
            // one node and its material children.
            if (floorsNode.Components.find(type, ref ind) == false) {
                typeNodeCurrent = new BrxCalculationSummarySubData(
                    type,
                    3
                );

                floorsNode.Components.add(typeNodeCurrent);
                typeNodeCurrent[BrxCalculationSummarySubData.EColumns.kCount] = true;
            } else {
                typeNodeCurrent = floorsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (typeNodeCurrent == null) {
                return ResultStatus.kInvalidInput;
            }

            // Counts rise before the layers are read. A floor whose layer array comes back null is
            // therefore still counted, even though the method returns kInvalidInput.
            floorsNode.Count += 1;
            parentNode.Count += 1;
            allTypesNode.Count += 1;
            typeNodeCurrent.Count += 1;

            // Field 1 holds the layer array. status is overwritten by later field reads, so the
            // value returned reflects the last read made.
            var status = floorData.getFieldValue(1, ref layersData);

            if (layersData == null) {
                return ResultStatus.kInvalidInput;
            }

            var ind1 = 0;
            var sizeOfArray = layersData.size();

            for (; ind1 < sizeOfArray; ++ind1) {
                // Entries that are not BrxFloorLayerData are skipped without touching status.
                var layerData = layersData.getAt(ind1) as BrxFloorLayerData;

                if (layerData == null) {
                    continue;
                }

                var boolValue = false;
                status = layerData.getFieldValue(6, ref boolValue);

                // For each material in current layer (excluding "other" materials).
                if (boolValue == true) {
                    continue;
                }

                // Material
                ElementId layerMaterialId = null;
                layerData.getFieldValue(0, ref layerMaterialId);

                // When the material element cannot be resolved, the undefined-material label is
                // used instead. All such layers therefore merge into one material node.
                var material = new BrxElementId(layerMaterialId).getElement();

                string materialName;

                if (material != null) {
                    materialName = material.Name;
                } else {
                    BrxUiCmnStringResources.instance();
                    materialName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kUndefinedMaterial);
                }

                double area = 0;
                // Field indices used for each layer: 2 for area, 4 for side area, 3 for volume,
                // and 5 for perimeter, which is added to the Circumference column.
                layerData.getFieldValue(2, ref area);

                double sideArea = 0;
                layerData.getFieldValue(4, ref sideArea);

                double volume = 0;
                layerData.getFieldValue(3, ref volume);

                double perimeter = 0;
                status = layerData.getFieldValue(5, ref perimeter);

                // Update material node in "all types" node.
                BrxCalculationSummarySubData allTypesMaterialNodeCurrent;

                // ind, last set by the type lookup, is overwritten by this find. Material nodes
                // under all-types are keyed by name only, so a material sums across every floor
                // type. Two floors with 10 and 12 of "Concrete" area give an all-types Concrete
                // area of 22.
                if (allTypesNode.Components.find(materialName, ref ind) == false) {
                    allTypesMaterialNodeCurrent = new BrxCalculationSummarySubData(
                        materialName,
                        4
                    );

                    allTypesNode.Components.add(allTypesMaterialNodeCurrent);
                    // Material nodes show area, volume, circumference and side area but not count,
                    // since they are never incremented by count.
                    allTypesMaterialNodeCurrent[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    allTypesMaterialNodeCurrent[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    allTypesMaterialNodeCurrent[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                    allTypesMaterialNodeCurrent[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                } else {
                    allTypesMaterialNodeCurrent = allTypesNode.Components.getAt(ind) as BrxCalculationSummarySubData;
                }

                // The type-level material node is only updated after the all-types material node
                // resolved, so both sides receive the same layer quantities.
                if (allTypesMaterialNodeCurrent != null) {
                    allTypesMaterialNodeCurrent.Area += area;
                    allTypesMaterialNodeCurrent.SideArea += sideArea;
                    allTypesMaterialNodeCurrent.Volume += volume;
                    allTypesMaterialNodeCurrent.Circumference += perimeter;

                    // Update node in specific floor type node.
                    BrxCalculationSummarySubData matNodeCurrent;

                    // Under the type node the same material name gets its own node. In the example
                    // above, with both floors of one type, that node also totals 22.
                    if (typeNodeCurrent.Components.find(materialName, ref ind) == false) {
                        matNodeCurrent = new BrxCalculationSummarySubData(
                            materialName,
                            4
                        );

                        typeNodeCurrent.Components.add(matNodeCurrent);
                        matNodeCurrent[BrxCalculationSummarySubData.EColumns.kArea] = true;
                        matNodeCurrent[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                        matNodeCurrent[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                        matNodeCurrent[BrxCalculationSummarySubData.EColumns.kSideArea] = true;
                    } else {
                        matNodeCurrent = typeNodeCurrent.Components.getAt(ind) as BrxCalculationSummarySubData;
                    }

                    if (matNodeCurrent != null) {
                        matNodeCurrent.Area += area;
                        matNodeCurrent.SideArea += sideArea;
                        matNodeCurrent.Volume += volume;
                        matNodeCurrent.Circumference += perimeter;
                    }
                }
            }

            // Returns the status of the last field read: the perimeter of the last counted layer,
            // the flag of a skipped last layer, or the layer-array read when there are no layers.
            return status;
        }

        /// <summary>
        /// Adds one framing element as family node (level 2) &gt; type node (level 3, held in
        /// instanceNode) &gt; per-layer material nodes (level 4). Counts are raised only at the
        /// end, so an early kInvalidInput return leaves the element uncounted, even though its
        /// family and type nodes may already exist.
        /// </summary>
        protected ResultStatus _addStructuralFramingData(
            BrxCalculationSummarySubData structuralFramingsNode,
            BrxCalculationSummarySubData parentNode,
            BrxStructuralFramingData structuralFramingData
        )
        {
            if (structuralFramingsNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (structuralFramingData == null) {
                return ResultStatus.kInvalidInput;
            }

            BrxQuantityDataArray layersData = null;

            // A null resource manager aborts before any node is created or changed.
            var resourceManagerEnglish = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerEnglish == null) {
                return ResultStatus.kInvalidInput;
            }

            var resourceManagerBB = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerBB == null) {
                return ResultStatus.kInvalidInput;
            }

            var familyName = structuralFramingData.getFamily();
            var typeName = structuralFramingData.getType();
            var ind = 0;

            BrxCalculationSummarySubData framingTypeNode;

            // The family node is created with the count column and all six quantity columns on.
            // Later instances of the family reuse it without setting the columns again.
            if (!structuralFramingsNode.Components.find(familyName, ref ind)) {
                framingTypeNode = new BrxCalculationSummarySubData(
                    familyName,
                    2
                );

                structuralFramingsNode.Components.add(framingTypeNode);
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = true;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kFreeSurface] = true;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kTouchingFace] = true;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kFrontFaces] = true;
            } else {
                framingTypeNode = structuralFramingsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (framingTypeNode == null) {
                return ResultStatus.kInvalidInput;
            }

            BrxCalculationSummarySubData instanceNode;

            // The type node is looked up under its family node, so the same type name under two
            // families yields two separate nodes.
            if (!framingTypeNode.Components.find(typeName, ref ind)) {
                instanceNode = new BrxCalculationSummarySubData(
                    typeName,
                    3
                );

                framingTypeNode.Components.add(instanceNode);
                instanceNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                instanceNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                instanceNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                instanceNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = true;
                instanceNode[BrxCalculationSummarySubData.EColumns.kFreeSurface] = true;
                instanceNode[BrxCalculationSummarySubData.EColumns.kTouchingFace] = true;
                instanceNode[BrxCalculationSummarySubData.EColumns.kFrontFaces] = true;
            } else {
                instanceNode = framingTypeNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (instanceNode == null) {
                return ResultStatus.kInvalidInput;
            }

            // Field 3 holds the framing's layer array; a null array returns kInvalidInput before
            // any quantity or count is added.
            structuralFramingData.getFieldValue(
                3,
                ref layersData
            );

            if (layersData == null) {
                return ResultStatus.kInvalidInput;
            }

            var sizeOfArray = layersData.size();

            // No layers are defined for this instance
            if (sizeOfArray == 0) {
                // These flags are only switched on when a node is created. Once a zero-layer
                // instance clears them on the family node, they stay off for that family, even
                // when later instances have layers.
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kArea] = false;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kVolume] = false;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = false;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kFreeSurface] = false;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kTouchingFace] = false;
                framingTypeNode[BrxCalculationSummarySubData.EColumns.kFrontFaces] = false;

                instanceNode[BrxCalculationSummarySubData.EColumns.kArea] = false;
                instanceNode[BrxCalculationSummarySubData.EColumns.kVolume] = false;
                instanceNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = false;
                instanceNode[BrxCalculationSummarySubData.EColumns.kFreeSurface] = false;
                instanceNode[BrxCalculationSummarySubData.EColumns.kTouchingFace] = false;
                instanceNode[BrxCalculationSummarySubData.EColumns.kFrontFaces] = false;
            }

            // For each layer: field 2 is the skip flag, field 0 the material id, field 4 the area
            // and field 1 the volume.
            for (var i = 0; i < sizeOfArray; i++) {
                var layerData = layersData.getAt(i) as BrxStructuralFramingLayerData;

                if (layerData == null) {
                    continue;
                }

                var boolValue = false;
                layerData.getFieldValue(2, ref boolValue);

                // For each material in current layer (excluding "other" materials).
                if (boolValue == true) {
                    continue;
                }

                ElementId layerMaterialId = null;
                layerData.getFieldValue(0, ref layerMaterialId);

                // An unresolved material falls back to the undefined-material label, as in the
                // floor path.
                var structuralFramingMaterial = new BrxElementId(layerMaterialId).getElement();

                string structuralFramingMaterialName;

                if (structuralFramingMaterial != null) {
                    structuralFramingMaterialName = structuralFramingMaterial.Name;
                } else {
                    BrxUiCmnStringResources.instance();
                    structuralFramingMaterialName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kUndefinedMaterial);
                }

                BrxCalculationSummarySubData frameMaterialNode;

                // Material nodes hang under the type node only; there is no cross-type material
                // total for framings.
                if (!instanceNode.Components.find(structuralFramingMaterialName, ref ind)) {
                    frameMaterialNode = new BrxCalculationSummarySubData(
                        structuralFramingMaterialName,
                        4
                    );

                    instanceNode.Components.add(frameMaterialNode);
                    frameMaterialNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    frameMaterialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    frameMaterialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                } else {
                    frameMaterialNode = instanceNode.Components.getAt(ind) as BrxCalculationSummarySubData;
                }

                if (frameMaterialNode == null) {
                    // A null material node stops the method here, so earlier layers' quantities
                    // are already added but the element is never counted.
                    return ResultStatus.kInvalidInput;
                }

                double area = 0;
                layerData.getFieldValue(4, ref area);

                double volume = 0;
                layerData.getFieldValue(1, ref volume);

                framingTypeNode.Area += area;
                framingTypeNode.Volume += volume;
                instanceNode.Area += area;
                instanceNode.Volume += volume;
                // The material count rises once per layer, not per element. A beam with two layers
                // of the same material adds 2. Layers with areas 3 and 5 add 8 to both the family
                // and type areas.
                frameMaterialNode.Count++;
                frameMaterialNode.Area += area;
                frameMaterialNode.Volume += volume;
            }

            // Switches these four columns back on for the type node after the zero-layer branch.
            // The family node keeps whatever flags it already has.
            instanceNode[BrxCalculationSummarySubData.EColumns.kGirthedArea] = true;
            instanceNode[BrxCalculationSummarySubData.EColumns.kFreeSurface] = true;
            instanceNode[BrxCalculationSummarySubData.EColumns.kTouchingFace] = true;
            instanceNode[BrxCalculationSummarySubData.EColumns.kFrontFaces] = true;

            double girthedArea = 0;
            // Element-level fields are read once per element: 9 for girthed area, 7 for free
            // surface, 8 for touching face and 10 for front faces. The status of the field 10 read
            // is what gets returned.
            structuralFramingData.getFieldValue(9, ref girthedArea);

            double freeSurface = 0;
            structuralFramingData.getFieldValue(7, ref freeSurface);

            double touchingFace = 0;
            structuralFramingData.getFieldValue(8, ref touchingFace);

            double frontFaces = 0;
            var status = structuralFramingData.getFieldValue(
                10,
                ref frontFaces
            );

            // These totals are added whether or not the element had layers, so a zero-layer
            // instance still contributes girthed area and face values.
            framingTypeNode.GirthedArea += girthedArea;
            framingTypeNode.FreeSurface += freeSurface;
            framingTypeNode.TouchingFace += touchingFace;
            framingTypeNode.FrontFaces += frontFaces;

            instanceNode.GirthedArea += girthedArea;
            instanceNode.FreeSurface += freeSurface;
            instanceNode.TouchingFace += touchingFace;
            instanceNode.FrontFaces += frontFaces;

            // structuralFramingsNode.Count is raised here. As in the floors and beam-systems
            // paths, parentNode.Count is raised too.
            structuralFramingsNode.Count += 1;
            parentNode.Count += 1;
            // Family and type nodes count elements, one per call, unlike material nodes, which
            // count layers.
            framingTypeNode.Count += 1;
            instanceNode.Count += 1;

            return status;
        }

        /// <summary>
        /// Builds the structural framings branch in slot 10. Unlike floors, it has no fixed family
        /// or all-types level; _addStructuralFramingData builds family and type nodes directly
        /// under each category node. Status rules match _computeFloorSummary.
        /// </summary>
        protected ResultStatus _computeStructuralFramingsSummary(
            BrxCalculationSummaryData summaryData,
            BrxCalculationSummarySubData parentNode,
            BrxBuildingBookCalculationTypeData typeData
        )
        {
            if (summaryData == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (typeData == null) {
                return ResultStatus.kInvalidInput;
            }

            // An empty framing list returns kNotSet before any node is created.
            if (typeData.BuildingData.StructuralFramings.size() <= 0) {
                return ResultStatus.kNotSet;
            }

            BrxUiCmnStringResources.instance();

            var categoryName = BrxUiCmnStringResources.getString(
                BrxUiCmnStringResources.EStrings.kElementCategoryStructuralFramings
            );

            var resourceManagerEnglish = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerEnglish == null) {
                return ResultStatus.kInvalidInput;
            }

            var resourceManagerBB = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerBB == null) {
                return ResultStatus.kInvalidInput;
            }

            var structuralFramingsNode = new BrxCalculationSummarySubData(
                categoryName,
                1
            );

            parentNode.Components.add(structuralFramingsNode);
            structuralFramingsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // Slot 10 is registered before the loop and cleared by the cleanup if nothing is
            // counted.
            summaryData.SummaryDataByProjectPt[10] = structuralFramingsNode;

            structuralFramingsNode.FilterCategory = EFilterCategory.kStructuralFramings;

            var sizeOfArray = typeData.BuildingData.StructuralFramings.size();

            for (var i = 0; i < sizeOfArray; ++i) {
                var structuralFramingData = typeData.BuildingData.StructuralFramings.getAt(i) as BrxStructuralFramingData;

                if (structuralFramingData == null) {
                    continue;
                }

                var boolValue = false;
                // Framings use field 2 as their skip flag, where floors and beam systems use field
                // 6.
                structuralFramingData.getFieldValue(
                    2,
                    ref boolValue
                );

                if (boolValue) {
                    continue;
                }

                // Framings with an Id at or above ReservedId.kFirstViewportFormsId are excluded,
                // as in the floor path.
                if (structuralFramingData.Id >= (int)ReservedId.kFirstViewportFormsId) {
                    continue;
                }

                var levelName = structuralFramingData.getLevel();

                if (string.IsNullOrEmpty(levelName)) {
                    // Framings with no level share the non-associated-level label.
                    levelName = resourceManagerBB.getString("Str_Non_Associated_Level");
                }

                // Get summary data by level
                var node = summaryData.RootByLevel.getSummaryDataForLevel(levelName);

                // Node should never be null
                if (node == null || node.Components == null) {
                    // Skipping here also keeps the element out of the project totals, since both
                    // add calls come later.
                    continue;
                }

                // Get summary data by project point
                var nodes = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);

                if (nodes == null) {
                    continue;
                }

                var currentIndex = 0;

                BrxCalculationSummarySubData currentLevelStructuralFramingssNode;

                if (node.Components.find(categoryName, ref currentIndex)) {
                    currentLevelStructuralFramingssNode = node.Components.getAt(currentIndex)
                        as BrxCalculationSummarySubData;
                } else {
                    // The first framing on a level creates that level's framings node, stored in
                    // slot 10 of the level array.
                    currentLevelStructuralFramingssNode = new BrxCalculationSummarySubData(
                        categoryName,
                        1
                    );

                    node.Components.add(currentLevelStructuralFramingssNode);
                    currentLevelStructuralFramingssNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

                    nodes[10] = currentLevelStructuralFramingssNode;
                    currentLevelStructuralFramingssNode.FilterCategory = EFilterCategory.kStructuralFramings;
                }

                if (currentLevelStructuralFramingssNode != null) {
                    // The level tree is updated first, then the project tree. Each call reads the
                    // field values itself, so both trees receive the same quantities. Both return
                    // values are ignored.
                    _addStructuralFramingData(
                        currentLevelStructuralFramingssNode,
                        node,
                        structuralFramingData
                    );

                    _addStructuralFramingData(
                        structuralFramingsNode,
                        parentNode,
                        structuralFramingData
                    );
                }
            }

            // A zero project count detaches the framings node and clears slot 10, returning
            // kNotSet.
            if (structuralFramingsNode.Count <= 0) {
                summaryData.SummaryDataByProjectPt[10] = null;
                parentNode.Components.remove(structuralFramingsNode);
                return ResultStatus.kNotSet;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one beam system as family node (level 2) &gt; type node (level 3), with no material
        /// level. Area comes from field 2 and circumference from field 3. All four nodes gain one
        /// count. The status of the circumference read is returned.
        /// </summary>
        protected ResultStatus _addBeamSystemData(
            BrxCalculationSummarySubData beamSystemsNode,
            BrxCalculationSummarySubData parentNode,
            BrxBeamSystemData beamSystemData
        )
        {
            if (beamSystemsNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (beamSystemData == null) {
                return ResultStatus.kInvalidInput;
            }

            var familyName = beamSystemData.getFamily();
            var typeName = beamSystemData.getType();
            var ind = 0;

            BrxCalculationSummarySubData beamSystemFamilyNode;

            if (!beamSystemsNode.Components.find(familyName, ref ind)) {
                beamSystemFamilyNode = new BrxCalculationSummarySubData(
                    familyName,
                    2
                );

                beamSystemsNode.Components.add(beamSystemFamilyNode);
                beamSystemFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                beamSystemFamilyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                beamSystemFamilyNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            } else {
                beamSystemFamilyNode = beamSystemsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (beamSystemFamilyNode == null) {
                return ResultStatus.kInvalidInput;
            }

            BrxCalculationSummarySubData beamSystemTypeNode;

            if (!beamSystemFamilyNode.Components.find(typeName, ref ind)) {
                beamSystemTypeNode = new BrxCalculationSummarySubData(
                    typeName,
                    3
                );

                beamSystemFamilyNode.Components.add(beamSystemTypeNode);
                beamSystemTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                beamSystemTypeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                beamSystemTypeNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            } else {
                beamSystemTypeNode = beamSystemFamilyNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (beamSystemTypeNode == null) {
                return ResultStatus.kInvalidInput;
            }

            double area = 0;
            // If the area read fails, the value added is whatever area holds after the call,
            // starting from 0.
            beamSystemData.getFieldValue(2, ref area);

            double circumference = 0;
            var status = beamSystemData.getFieldValue(3, ref circumference);

            // Counts are raised only after both family and type nodes have resolved. A null cast
            // before this point returns kInvalidInput with nothing counted.
            beamSystemsNode.Count += 1;
            parentNode.Count += 1;
            beamSystemFamilyNode.Area += area;
            beamSystemFamilyNode.Circumference += circumference;
            beamSystemFamilyNode.Count += 1;
            beamSystemTypeNode.Area += area;
            beamSystemTypeNode.Circumference += circumference;
            beamSystemTypeNode.Count += 1;

            return status;
        }

        /// <summary>
        /// Builds the beam systems branch in slot 13, using the same level and project double-add
        /// pattern as framings. It returns kNotSet for an empty list or a zero count, and kOk
        /// otherwise.
        /// </summary>
        protected ResultStatus _computeBeamSystemsSummary(
            BrxCalculationSummaryData summaryData,
            BrxCalculationSummarySubData parentNode,
            BrxBuildingBookCalculationTypeData typeData
        )
        {
            if (summaryData == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (typeData == null) {
                return ResultStatus.kInvalidInput;
            }

            var beamSystems = typeData.BuildingData.BeamSystems;

            // No beam systems - skip
            if (beamSystems.size() <= 0) {
                // An empty list returns before the resource managers are fetched or any node is
                // created.
                return ResultStatus.kNotSet;
            }

            var resourceManagerEnglish = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerEnglish == null) {
                return ResultStatus.kInvalidInput;
            }

            var resourceManagerBB = BrxResourceManagerProvider.getResourceManager(
                Modules.kBuildingBookInternational
            );

            if (resourceManagerBB == null) {
                return ResultStatus.kInvalidInput;
            }

            BrxUiCmnStringResources.instance();

            var categoryName = BrxUiCmnStringResources.getString(
                BrxUiCmnStringResources.EStrings.kElementCategoryBeamSystems
            );

            var beamSystemsNode = new BrxCalculationSummarySubData(
                categoryName,
                1
            );

            parentNode.Components.add(beamSystemsNode);
            beamSystemsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

            // Slot 13 is registered before the loop and cleared again by the cleanup if nothing is
            // counted.
            summaryData.SummaryDataByProjectPt[13] = beamSystemsNode;

            beamSystemsNode.FilterCategory = EFilterCategory.kBeamSystems;

            var ind = 0;
            var sizeOfArray = beamSystems.size();

            for (; ind < sizeOfArray; ++ind) {
                var beamSystemData = beamSystems.getAt(ind) as BrxBeamSystemData;

                if (beamSystemData == null) {
                    continue;
                }

                var boolValue = false;
                // Field 6 is the skip flag for beam systems, as it is for floors.
                beamSystemData.getFieldValue(
                    6,
                    ref boolValue
                );

                if (boolValue) {
                    continue;
                }

                // Beam systems with an Id at or above ReservedId.kFirstViewportFormsId are
                // excluded.
                if (beamSystemData.Id >= (int)ReservedId.kFirstViewportFormsId) {
                    continue;
                }

                var levelName = beamSystemData.getLevel();

                if (string.IsNullOrEmpty(levelName)) {
                    // Beam systems with no level share the non-associated-level label.
                    levelName = resourceManagerBB.getString("Str_Non_Associated_Level");
                }

                // Get summary data by level
                var node = summaryData.RootByLevel.getSummaryDataForLevel(levelName);

                // Node should never be null
                if (node == null || node.Components == null) {
                    // Skipping here keeps the element out of both trees.
                    continue;
                }

                var nodes = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);

                if (nodes == null) {
                    continue;
                }

                var currentIndex = 0;

                BrxCalculationSummarySubData currentLevelBeamSystemsNode;

                if (node.Components.find(categoryName, ref currentIndex)) {
                    currentLevelBeamSystemsNode = node.Components.getAt(currentIndex) as BrxCalculationSummarySubData;
                } else {
                    // The first beam system on a level creates that level's node, stored in slot
                    // 13 of the level array.
                    currentLevelBeamSystemsNode = new BrxCalculationSummarySubData(
                        categoryName,
                        1
                    );

                    node.Components.add(currentLevelBeamSystemsNode);
                    currentLevelBeamSystemsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;

                    nodes[13] = currentLevelBeamSystemsNode;
                    currentLevelBeamSystemsNode.FilterCategory = EFilterCategory.kBeamSystems;
                }

                if (currentLevelBeamSystemsNode != null) {
                    // The level call's status is overwritten by the project call's and then
                    // discarded. The method's result depends only on beamSystemsNode.Count.
                    var status = _addBeamSystemData(currentLevelBeamSystemsNode, node, beamSystemData);

                    status = _addBeamSystemData(beamSystemsNode, parentNode, beamSystemData);
                }
            }

            // A zero count detaches the beam systems node and clears slot 13.
            if (beamSystemsNode.Count <= 0) {
                summaryData.SummaryDataByProjectPt[13] = null;
                parentNode.Components.remove(beamSystemsNode);
                return ResultStatus.kNotSet;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one truss in the same shape as _addBeamSystemData: a family node (level 2) and a
        /// type node (level 3) under the node passed as beamSystemsNode. Area comes from field 2,
        /// and perimeter from field 3, stored in the Circumference column.
        /// </summary>
        protected ResultStatus _addTrussesData(
            BrxCalculationSummarySubData beamSystemsNode,
            BrxCalculationSummarySubData parentNode,
            BrxTrussData data
        )
        {
            if (beamSystemsNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (parentNode == null) {
                return ResultStatus.kInvalidInput;
            }

            if (data == null) {
                return ResultStatus.kInvalidInput;
            }

            var famName = data.getFamily();
            var typeName = data.getType();
            var ind = 0;

            BrxCalculationSummarySubData famNode;

            // Families are matched by name, so a truss family sharing a name with an existing
            // family node under this parent is merged into that node.
            if (!beamSystemsNode.Components.find(famName, ref ind)) {
                famNode = new BrxCalculationSummarySubData(
                    famName,
                    2
                );

                beamSystemsNode.Components.add(famNode);
                famNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                famNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                famNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            } else {
                famNode = beamSystemsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (famNode == null) {
                return ResultStatus.kInvalidInput;
            }

            BrxCalculationSummarySubData typeNode;

            if (!famNode.Components.find(typeName, ref ind)) {
                typeNode = new BrxCalculationSummarySubData(typeName, 3);
                famNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            } else {
                typeNode = famNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }

            if (typeNode == null) {
                return ResultStatus.kInvalidInput;
            }

            double area = 0;
            data.getFieldValue(2, ref area);

            double perimeter = 0;
            var status = data.getFieldValue(3, ref perimeter);

            // Counts rise only after both nodes resolved. Each call adds one truss to the category
            // node, parentNode, family node and type node.
            beamSystemsNode.Count += 1;
            parentNode.Count += 1;
            famNode.Area += area;
            famNode.Circumference += perimeter;
            famNode.Count += 1;
            typeNode.Area += area;
            typeNode.Circumference += perimeter;
            typeNode.Count += 1;

            // Returns the status of the perimeter read; the area read's status is not checked.
            return status;
        }
        #endregion
    }
}
