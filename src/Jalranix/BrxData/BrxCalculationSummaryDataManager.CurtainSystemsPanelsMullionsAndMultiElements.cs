/*
 * Builds four element categories of a calculation summary tree: curtain systems, curtain panels,
 * mullions and multi-element parts. Each _compute method checks its inputs, adds a category node
 * under parentNode and walks the matching item list of typeData.BuildingData, skipping flagged
 * items and items whose level has no node in summaryData.RootByLevel. For every kept item it finds
 * or creates that level's category node and calls the paired _add method twice, once for the level
 * tree and once for the project tree. The _add methods grow family, type and, for three of the
 * categories, material nodes and add the item's measures to them. Category nodes are also stored
 * at fixed slots of SummaryDataByProjectPt and of each level's pointer list, and the project node
 * and its slot are dropped again when no item was counted. RootByLevel must already hold the level
 * nodes and pointer lists before these methods run.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummaryDataManager
    {
        /// <summary>
        /// Builds the curtain system category under the project node and under each level node.
        /// Returns kInvalidInput on null input or a missing resource manager, kEmpty when there are
        /// no items or none were counted, and kSucceeded otherwise. The project node is added to
        /// parentNode before the loop and removed again if nothing was counted.
        /// </summary>
        protected ResultStatus _computeCurtainSystemSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            // All three null checks return before any node is created or any slot is written, so a
            // kInvalidInput from here leaves parentNode and summaryData exactly as they were.
            if (summaryData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // An empty list returns before any node is added, so parentNode is left untouched.
            if(typeData.BuildingData.CurtainSystems.size() <= 0)
            {
                return ResultStatus.kEmptyArray;
            }
            BrxUiCmnStringResources.instance();
            // The category name is used both as the display label of the project and level
            // category nodes and as the key that finds an existing level category node, so the
            // same string must come back on every call.
            string categoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryCurtainSystems);
            // Either resource manager being missing returns kInvalidInput before the project
            // category node is added, so no partial category is left behind.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // This manager supplies the fallback level name for items that report no level.
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager2 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The project category node is added to parentNode before any item is examined; the
            // empty check after the loop is what takes it out again.
            BrxCalculationSummarySubData projectCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
            parentNode.Components.add(projectCategoryNode);
            // Only the Count column flag is set on category nodes, which matches
            // _addCurtainSystemData raising only Count on the node it is given.
            projectCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // The project-level category node is also stored in slot 14 of the project pointer
            // list; the same slot is set for each level at line 86 and cleared at line 98 when the
            // category ends up empty.
            summaryData.SummaryDataByProjectPt[14] = projectCategoryNode;
            // The level category nodes created in the loop get the same FilterCategory, so project
            // and level nodes of this category are tagged alike.
            projectCategoryNode.FilterCategory = EFilterCategory.kCurtain_Systems;
            // ind is the out index shared by every find call in the loop; its value only means
            // something right after a find that returned true.
            int ind = 0;
            // ignored is overwritten through ref by the field 6 read for each item.
            bool ignored = false;
            // Items are visited in list order, so the first kept item of a family or type is the
            // one that creates its node.
            for (int i = 0; i < typeData.BuildingData.CurtainSystems.size(); i++)
            {
                // Entries that are not BrxCurtainSystemData are skipped without counting.
                if ((typeData.BuildingData.CurtainSystems.getAt(i) as BrxCurtainSystemData) is BrxCurtainSystemData brxCurtainSystemData)
                {
                    // Field 6 is read as a bool; its return status is not checked.
                    brxCurtainSystemData.getFieldValue(6, ref ignored);
                    // Items flagged by field 6, or with an Id of 3000000 or more, are never
                    // counted at project or level level.
                    if (ignored || brxCurtainSystemData.Id >= (int)ReservedId.kFirstViewportFormsId)
                    {
                        continue;
                    }
                    // The level name is the key for both RootByLevel lookups below, so both must
                    // use the same spelling.
                    string levelName = brxCurtainSystemData.getLevel();
                    // Items with no level are gathered under a shared "not associated" level name,
                    // so they still count at project level only if that level node exists.
                    if (string.IsNullOrEmpty(levelName))
                    {
                        levelName = resourceManager2.getString("Str_Non_Associated_Level");
                    }
                    // A null result means no summary node exists for this level name; the item is
                    // then left out of every total.
                    BrxCalculationSummarySubData summaryDataForLevel = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                    // An item whose level has no summary node is skipped entirely, including the
                    // project totals, so project and level totals stay equal.
                    if (summaryDataForLevel == null || summaryDataForLevel.Components == null)
                    {
                        continue;
                    }
                    // The pointer list is fetched only after the level node was found, and a null
                    // list skips the item before any node is created.
                    List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                    if (summaryDataPtForLevel == null)
                    {
                        continue;
                    }
                    BrxCalculationSummarySubData levelCategoryNode;
                    // The level category node is looked up by its display text, so each level
                    // holds one curtain system node however many items land on it.
                    if (summaryDataForLevel.Components.find(categoryName, ref ind))
                    {
                        // The found child is cast with as; if it is not a
                        // BrxCalculationSummarySubData the result is null and the check below
                        // drops the item.
                        levelCategoryNode = summaryDataForLevel.Components.getAt(ind) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        // A level category node is only created for the first item of this level
                        // that passed every filter, so a created node always gets at least one
                        // item.
                        levelCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
                        summaryDataForLevel.Components.add(levelCategoryNode);
                        levelCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        // List index assignment does not grow a list, so the level pointer list
                        // must already hold at least 15 entries or this line throws
                        // ArgumentOutOfRangeException.
                        summaryDataPtForLevel[14] = levelCategoryNode;
                        levelCategoryNode.FilterCategory = EFilterCategory.kCurtain_Systems;
                    }
                    // levelCategoryNode can only be null here through the cast in the find branch;
                    // such an item is left out of both level and project totals.
                    if (levelCategoryNode != null)
                    {
                        // Each item is added twice: once under its level and once under the
                        // project, so both trees hold the same counts and sums.
                        _addCurtainSystemData(levelCategoryNode, summaryDataForLevel, brxCurtainSystemData);
                        // The statuses of both calls are not checked, and each call raises its
                        // counts before returning its field status, so an item counts even when a
                        // field read reports a failure.
                        _addCurtainSystemData(projectCategoryNode, parentNode, brxCurtainSystemData);
                    }
                }
            }
            // Count is bumped once per item that reached _addCurtainSystemData, so zero here means
            // every item was skipped; the node and its pointer slot are then removed so empty
            // categories do not show. Level nodes created in the loop are only created after an
            // item passed the filters, so they are never left empty.
            if(projectCategoryNode.Count <= 0)
            {
                // The slot is cleared before the node leaves the tree so the pointer list does not
                // keep a node that is no longer shown. E.g. three items all flagged by field 6
                // leave Count at 0, so the method returns kEmptyArray with parentNode as it was on
                // entry.
                summaryData.SummaryDataByProjectPt[14] = null;
                parentNode.Components.remove(projectCategoryNode);
                return ResultStatus.kEmptyArray;
            }
            // kOk is returned once at least one item was counted at project level; failed field
            // reads inside the add calls do not change this.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one curtain system under curtainSystemsNode as family &gt; type, creating missing
        /// nodes, and adds it to the count, area (field 2) and perimeter (field 3) of both. The
        /// category node only gets its count raised. Returns the status of reading field 3, so a
        /// failure reading field 2 is not reported.
        /// </summary>
        protected ResultStatus _addCurtainSystemData(BrxCalculationSummarySubData curtainSystemsNode, BrxCalculationSummarySubData parentNode, BrxCurtainSystemData curtainSystemData)
        {
            // The null checks run before any lookup, so bad input creates no family or type node
            // and raises no count.
            if (curtainSystemsNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curtainSystemData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Both measures start at 0.0 and are only changed by the getFieldValue calls further
            // down.
            double area = 0.0;
            double circumference = 0.0;
            // ind is reused by the family search and then the type search; each getAt reads it
            // right after its own find.
            int ind = 0;
            BrxCalculationSummarySubData familyNode;
            // Family and type strings are used unchanged as node labels and as the keys the finds
            // compare against.
            string family = curtainSystemData.getFamily();
            string type = curtainSystemData.getType();
            // Family and type nodes are matched by name, so two items of the same family and type
            // add to one node; e.g. two systems of 10 and 15 area give a type node with Count 2
            // and Area 25.
            if (!curtainSystemsNode.Components.find(family, ref ind))
            {
                // A new family node shows Count, Area and Circumference; the type node below gets
                // the same three columns.
                familyNode = new BrxCalculationSummarySubData(family, 2);
                curtainSystemsNode.Components.add(familyNode);
                familyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                // The cast gives null when the matching child is another type; the check below
                // then returns before any count is raised.
                familyNode = curtainSystemsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // Returning here leaves even the category count unchanged, so this item does not keep
            // the caller's category from being removed as empty.
            if (familyNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxCalculationSummarySubData typeNode;
            // The type search runs only among this family's children, so the same type name under
            // two families gives two separate type nodes.
            if (!familyNode.Components.find(type, ref ind))
            {
                typeNode = new BrxCalculationSummarySubData(type, 3);
                familyNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                typeNode = familyNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // The status of the area read is discarded, so only the perimeter read can change the
            // returned status.
            curtainSystemData.getFieldValue(2, ref area);
            // The perimeter read status is kept in result and returned after the totals are
            // updated, so totals change whatever it reports.
            ResultStatus result = curtainSystemData.getFieldValue(3, ref circumference);
            // The category count is raised here and nowhere else, which is what the empty check in
            // the caller relies on.
            curtainSystemsNode.Count++;
            // Type and family get identical increments, so a family's totals equal the sum of its
            // type nodes. E.g. types A (area 10) and B (area 15) in one family give family Area
            // 25, Count 2, and the category Count 2.
            typeNode.Count++;
            typeNode.Area += area;
            typeNode.Circumference += circumference;
            familyNode.Count++;
            familyNode.Area += area;
            familyNode.Circumference += circumference;
            // Callers ignore this status.
            return result;
        }

        /// <summary>
        /// Builds the curtain panel category, like _computeCurtainSystemSummary but with pointer
        /// slot 15, skip flag field 10 and _addCurtainPanelData for each item.
        /// </summary>
        protected ResultStatus _computeCurtainPanelSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            // As in the curtain system method, the checks return before anything is added to the
            // tree.
            if (summaryData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // An empty panel list returns kEmptyArray without adding a category node.
            if(typeData.BuildingData.CurtainPanels.size() <= 0)
            {
                return ResultStatus.kEmptyArray;
            }
            BrxUiCmnStringResources.instance();
            // The panel category name doubles as the lookup key for the level category nodes of
            // this category.
            string categoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryCurtainPanels);
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The kBaseUi manager supplies the name used for panels without a level.
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager2 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The project node is added up front and taken out again after the loop if no panel
            // was counted.
            BrxCalculationSummarySubData projectCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
            parentNode.Components.add(projectCategoryNode);
            projectCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Slot 15 holds the project curtain panel node and is cleared at line 249 if nothing
            // is counted.
            summaryData.SummaryDataByProjectPt[15] = projectCategoryNode;
            // Level category nodes created below get the same kPanels tag.
            projectCategoryNode.FilterCategory = EFilterCategory.kPanels;
            int ind = 0;
            bool ignored = false;
            for (int i = 0; i < typeData.BuildingData.CurtainPanels.size(); i++)
            {
                // Entries that are not BrxCurtainPanelData are skipped and not counted.
                if ((typeData.BuildingData.CurtainPanels.getAt(i) as BrxCurtainPanelData) is BrxCurtainPanelData brxCurtainPanelData)
                {
                    // Panels read their skip flag from field 10, where curtain systems and
                    // mullions use field 6.
                    brxCurtainPanelData.getFieldValue(10, ref ignored);
                    if (ignored || brxCurtainPanelData.Id >= (int)ReservedId.kFirstViewportFormsId)
                    {
                        continue;
                    }
                    string levelName = brxCurtainPanelData.getLevel();
                    // The fallback name still has to match a level node in RootByLevel, or the
                    // panel is skipped below.
                    if (string.IsNullOrEmpty(levelName))
                    {
                        levelName = resourceManager2.getString("Str_Non_Associated_Level");
                    }
                    // A missing level node or a level node without Components skips the panel
                    // before any node is created.
                    BrxCalculationSummarySubData summaryDataForLevel = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                    if (summaryDataForLevel == null || summaryDataForLevel.Components == null)
                    {
                        continue;
                    }
                    // A null pointer list also skips the panel before anything is added.
                    List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                    if (summaryDataPtForLevel == null)
                    {
                        continue;
                    }
                    BrxCalculationSummarySubData levelCategoryNode;
                    // Lookup by the category label finds the one panel node this level holds, if
                    // an earlier panel created it.
                    if (summaryDataForLevel.Components.find(categoryName, ref ind))
                    {
                        levelCategoryNode = summaryDataForLevel.Components.getAt(ind) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        levelCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
                        summaryDataForLevel.Components.add(levelCategoryNode);
                        levelCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        // The level pointer list must already hold at least 16 entries for this
                        // List index assignment.
                        summaryDataPtForLevel[15] = levelCategoryNode;
                        levelCategoryNode.FilterCategory = EFilterCategory.kPanels;
                    }
                    if (levelCategoryNode != null)
                    {
                        // The level call runs first and the project call second; each builds its
                        // own family, type and material path under the node it is given.
                        _addCurtainPanelData(levelCategoryNode, summaryDataForLevel, brxCurtainPanelData);
                        _addCurtainPanelData(projectCategoryNode, parentNode, brxCurtainPanelData);
                    }
                }
            }
            // Count is raised only inside _addCurtainPanelData, so zero means no panel got past
            // the filters and the node checks.
            if(projectCategoryNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[15] = null;
                parentNode.Components.remove(projectCategoryNode);
                return ResultStatus.kEmptyArray;
            }
            // kOk means at least one panel was counted at project level.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one curtain panel as family &gt; type &gt; material, creating missing nodes, and
        /// adds area (field 7), volume (field 8) and perimeter (field 9) to all three. Returns the
        /// status of reading field 9.
        /// </summary>
        protected ResultStatus _addCurtainPanelData(BrxCalculationSummarySubData curtainPanelsNode, BrxCalculationSummarySubData parentNode, BrxCurtainPanelData curtainPanelData)
        {
            // The panel itself is checked first here; any null returns kInvalidInput before a node
            // is touched.
            if (curtainPanelData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curtainPanelsNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // All three measures start at 0.0 and change only through the field reads at the end.
            double circumference = 0.0;
            double area = 0.0;
            double volume = 0.0;
            // This manager supplies the "not available" material label; if it is missing the
            // method returns before any node is created.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            string family = curtainPanelData.getFamily();
            string type = curtainPanelData.getType();
            int ind = 0;
            BrxCalculationSummarySubData familyNode;
            // Panel family and type nodes show Volume in addition to Count, Area and
            // Circumference.
            if (!curtainPanelsNode.Components.find(family, ref ind))
            {
                familyNode = new BrxCalculationSummarySubData(family, 2);
                curtainPanelsNode.Components.add(familyNode);
                familyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                familyNode = curtainPanelsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // A null family node from the cast returns before any count is raised.
            if (familyNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxCalculationSummarySubData typeNode;
            // The type search uses the same ind variable, which was only read right after the
            // family search.
            if (!familyNode.Components.find(type, ref ind))
            {
                typeNode = new BrxCalculationSummarySubData(type, 3);
                familyNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                typeNode = familyNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // objId stays null unless the field 2 read fills it.
            ElementId objId = null;
            // Field 2 holds the panel material id; knoMaterial gives its own node label, and an
            // unresolved or null id falls back to the "not available" label, so every panel gets a
            // material node.
            ResultStatus eResultStatus = curtainPanelData.getFieldValueExt(2, ref objId);
            string materialName;
            // kNotFound gives the unknown-material label from the UI string resources, whatever
            // objId holds.
            if (eResultStatus == ResultStatus.kNotFound)
            {
                BrxUiCmnStringResources.instance();
                string text = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kStrUnknownMaterial);
                materialName = text;
            }
            else if (objId != null)
            {
                // The id is wrapped in BrxElementId to resolve the element; the element's Name
                // becomes the node label.
                Element element = new BrxElementId(objId).getElement();
                if (element != null)
                {
                    materialName = element.Name;
                }
                else
                {
                    // An id that resolves to no element falls back to the "not available" label.
                    materialName = resourceManager.getString("Str_Material_NotAvailable");
                }
            }
            else
            {
                // Any status other than kNotFound with a null id also gets the "not available"
                // label. E.g. a status of kOk with objId still null gives that label rather than
                // an element name.
                materialName = resourceManager.getString("Str_Material_NotAvailable");
            }
            BrxCalculationSummarySubData materialNode;
            // Material nodes are matched by their label, so panels with different materials
            // sharing one name fall into one node.
            if (!typeNode.Components.find(materialName, ref ind))
            {
                // A new material node shows the same four columns as its type and family nodes.
                materialNode = new BrxCalculationSummarySubData(materialName, 4);
                typeNode.Components.add(materialNode);
                materialNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                materialNode = typeNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // A null material node returns kInvalidInput before any count or sum is raised.
            if (materialNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The area and volume read statuses are discarded; only the perimeter read status is
            // returned.
            curtainPanelData.getFieldValue(7, ref area);
            curtainPanelData.getFieldValue(8, ref volume);
            ResultStatus result = curtainPanelData.getFieldValue(9, ref circumference);
            // Sums go to material, type and family nodes alike, so each parent equals the sum of
            // its children; the category node only counts.
            curtainPanelsNode.Count++;
            // Example: a panel with area 2.5, volume 0.1 and perimeter 6 adds 1, 2.5, 0.1 and 6 to
            // Count, Area, Volume and Circumference of its material, type and family nodes alike.
            materialNode.Count++;
            materialNode.Area += area;
            materialNode.Volume += volume;
            materialNode.Circumference += circumference;
            typeNode.Count++;
            typeNode.Area += area;
            typeNode.Volume += volume;
            typeNode.Circumference += circumference;
            familyNode.Count++;
            familyNode.Area += area;
            familyNode.Volume += volume;
            familyNode.Circumference += circumference;
            // Callers ignore this status.
            return result;
        }

        /// <summary>
        /// Builds the mullion category, like _computeCurtainSystemSummary but with pointer slot 16,
        /// skip flag field 6 and _addCurtainMullionData for each item.
        /// </summary>
        protected ResultStatus _computeCurtainMullionSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            // As in the other compute methods, the checks return before the tree is changed.
            if (summaryData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // An empty mullion list returns kEmptyArray with no category node added.
            if(typeData.BuildingData.CurtainMullions.size() <= 0)
            {
                return ResultStatus.kEmptyArray;
            }
            BrxUiCmnStringResources.instance();
            // The mullion category name is both the display label and the level lookup key.
            string categoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryCurtainMullions);
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The kBaseUi manager supplies the fallback level name.
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager2 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The project node is added up front and removed after the loop if no mullion was
            // counted.
            BrxCalculationSummarySubData projectCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
            parentNode.Components.add(projectCategoryNode);
            projectCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Slot 16 holds the project mullion node and is cleared again when the category ends
            // up empty.
            summaryData.SummaryDataByProjectPt[16] = projectCategoryNode;
            // Level category nodes created below get the same kMullions tag.
            projectCategoryNode.FilterCategory = EFilterCategory.kMullions;
            int ind = 0;
            bool ignored = false;
            for (int i = 0; i < typeData.BuildingData.CurtainMullions.size(); i++)
            {
                // Entries that are not BrxCurtainMullionData are skipped without counting.
                if ((typeData.BuildingData.CurtainMullions.getAt(i) as BrxCurtainMullionData) is BrxCurtainMullionData brxCurtainMullionData)
                {
                    // Mullions read their skip flag from field 6, the same field number curtain
                    // systems use.
                    brxCurtainMullionData.getFieldValue(6, ref ignored);
                    if (ignored || brxCurtainMullionData.Id >= (int)ReservedId.kFirstViewportFormsId)
                    {
                        continue;
                    }
                    string levelName = brxCurtainMullionData.getLevel();
                    // An item without a level is filed under the fallback name and still needs a
                    // level node of that name.
                    if (string.IsNullOrEmpty(levelName))
                    {
                        levelName = resourceManager2.getString("Str_Non_Associated_Level");
                    }
                    // Items whose level has no node, or whose node has no Components, are skipped
                    // before any node is created.
                    BrxCalculationSummarySubData summaryDataForLevel = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                    if (summaryDataForLevel == null || summaryDataForLevel.Components == null)
                    {
                        continue;
                    }
                    // A null pointer list for the level also skips the item.
                    List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                    if (summaryDataPtForLevel == null)
                    {
                        continue;
                    }
                    BrxCalculationSummarySubData levelCategoryNode;
                    // The category label finds the level's one mullion node once an earlier
                    // mullion created it.
                    if (summaryDataForLevel.Components.find(categoryName, ref ind))
                    {
                        levelCategoryNode = summaryDataForLevel.Components.getAt(ind) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        levelCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
                        summaryDataForLevel.Components.add(levelCategoryNode);
                        levelCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        // The level pointer list must already hold at least 17 entries for this
                        // List index assignment.
                        summaryDataPtForLevel[16] = levelCategoryNode;
                        levelCategoryNode.FilterCategory = EFilterCategory.kMullions;
                    }
                    if (levelCategoryNode != null)
                    {
                        // Each call builds a separate family, type and material path under its own
                        // category node.
                        _addCurtainMullionData(levelCategoryNode, summaryDataForLevel, brxCurtainMullionData);
                        _addCurtainMullionData(projectCategoryNode, parentNode, brxCurtainMullionData);
                    }
                }
            }
            // Count is raised only in _addCurtainMullionData, so zero means nothing was counted
            // and the node and slot are removed.
            if(projectCategoryNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[16] = null;
                parentNode.Components.remove(projectCategoryNode);
                return ResultStatus.kEmptyArray;
            }
            // kOk means at least one mullion was counted at project level.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one mullion as family &gt; type &gt; material and adds volume (field 4) and length
        /// (field 3) to all three nodes; material comes from the element id in field 1. Returns the
        /// status of reading field 3.
        /// </summary>
        protected ResultStatus _addCurtainMullionData(BrxCalculationSummarySubData curtainMullionsNode, BrxCalculationSummarySubData parentNode, BrxCurtainMullionData curtainMullionData)
        {
            // Any null argument returns kInvalidInput before a node is created.
            if (curtainMullionsNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curtainMullionData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Length and volume start at 0.0 and change only through the field reads below.
            double length = 0.0;
            double volume = 0.0;
            // A missing kBaseUi manager returns before any node is created, since it supplies the
            // fallback material label.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            int ind = 0;
            BrxCalculationSummarySubData familyNode;
            string family = curtainMullionData.getFamily();
            string type = curtainMullionData.getType();
            // Mullion family and type nodes show Count, Volume and Length, with no Area or
            // Circumference column.
            if (!curtainMullionsNode.Components.find(family, ref ind))
            {
                familyNode = new BrxCalculationSummarySubData(family, 2);
                curtainMullionsNode.Components.add(familyNode);
                familyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                familyNode[BrxCalculationSummarySubData.EColumns.kLength] = true;
            }
            else
            {
                familyNode = curtainMullionsNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            if (familyNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxCalculationSummarySubData typeNode;
            // Type nodes are searched only inside this family, so equal type names under different
            // families stay apart.
            if (!familyNode.Components.find(type, ref ind))
            {
                typeNode = new BrxCalculationSummarySubData(type, 3);
                familyNode.Components.add(typeNode);
                typeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                typeNode[BrxCalculationSummarySubData.EColumns.kLength] = true;
            }
            else
            {
                typeNode = familyNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            ElementId objId = null;
            // The status of the material id read is not inspected, unlike the panel adder; the
            // label depends only on whether getElement returns an element.
            curtainMullionData.getFieldValue(1, ref objId);
            // A missing or unresolved material id falls back to the "not available" label instead
            // of failing.
            Element element = new BrxElementId(objId).getElement();
            string materialName;
            if (element != null)
            {
                materialName = element.Name;
            }
            else
            {
                materialName = resourceManager.getString("Str_Material_NotAvailable");
            }
            BrxCalculationSummarySubData materialNode;
            // Material nodes are matched by label, so mullions whose materials share a name fall
            // into one node.
            if (!typeNode.Components.find(materialName, ref ind))
            {
                materialNode = new BrxCalculationSummarySubData(materialName, 4);
                typeNode.Components.add(materialNode);
                materialNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kLength] = true;
            }
            else
            {
                materialNode = typeNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // A null material node returns kInvalidInput before any count is raised.
            if (materialNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The volume read status is discarded; the length read status is the one returned.
            curtainMullionData.getFieldValue(4, ref volume);
            ResultStatus result = curtainMullionData.getFieldValue(3, ref length);
            // Example: two mullions of one family, type and material with lengths 3.0 and 2.5 give
            // the material, type and family nodes Count 2 and Length 5.5, and the category Count
            // 2.
            curtainMullionsNode.Count++;
            materialNode.Count++;
            materialNode.Volume += volume;
            materialNode.Length += length;
            typeNode.Count++;
            typeNode.Volume += volume;
            typeNode.Length += length;
            familyNode.Count++;
            familyNode.Volume += volume;
            familyNode.Length += length;
            // Callers ignore this status.
            return result;
        }

        /// <summary>
        /// Builds the multi-element part category. Unlike the other categories, the family and type
        /// level is a single fixed node named "ElementMultiElementPart", built up front for the
        /// project and on demand for each level; materials sit below it. Uses pointer slot 20 and
        /// skip flag field 8.
        /// </summary>
        protected ResultStatus _computeMultiElemSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            // The checks return before the tree is changed, as in the other compute methods.
            if (summaryData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // An empty list returns kEmptyArray with no node added.
            if (typeData.BuildingData.MultiElementParts.size() <= 0)
            {
                return ResultStatus.kEmptyArray;
            }
            BrxUiCmnStringResources.instance();
            string categoryName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementCategoryMultiElementParts);
            // The two managers are in swapped roles here: resourceManager is kBaseUi and supplies
            // the fallback level name, resourceManager2 is kBuildingBookInternational and supplies
            // the fixed family and type label.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager2 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The project category node is added to parentNode before any item is examined.
            BrxCalculationSummarySubData projectCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
            parentNode.Components.add(projectCategoryNode);
            projectCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Slot 20 holds the project multi-element node and is cleared again if nothing is
            // counted.
            summaryData.SummaryDataByProjectPt[20] = projectCategoryNode;
            projectCategoryNode.FilterCategory = EFilterCategory.kMultiElments;
            // Family and type nodes carry the same label, so their lookups at lines 650 and 666
            // find the right node only because each search runs in a different parent.
            BrxCalculationSummarySubData projectFamilyNode = new BrxCalculationSummarySubData(resourceManager2.getString("ElementMultiElementPart"), 2);
            projectCategoryNode.Components.add(projectFamilyNode);
            projectFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            projectFamilyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
            projectFamilyNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
            // The project type node carries the same label as its family node and takes every
            // counted part.
            BrxCalculationSummarySubData projectTypeNode = new BrxCalculationSummarySubData(resourceManager2.getString("ElementMultiElementPart"), 3);
            projectFamilyNode.Components.add(projectTypeNode);
            projectTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            projectTypeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
            projectTypeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
            int ind = 0;
            bool ignored = false;
            // Items are visited in list order; the first kept part of a level creates that level's
            // category, family and type nodes.
            for (int i = 0; i < typeData.BuildingData.MultiElementParts.size(); i++)
            {
                if ((typeData.BuildingData.MultiElementParts.getAt(i) as BrxMultiElementPartData) is BrxMultiElementPartData brxMultiElementPartData)
                {
                    // Multi-element parts read their skip flag from field 8.
                    brxMultiElementPartData.getFieldValue(8, ref ignored);
                    // Skipped items never reach _addMultiElemData, so the category count stays
                    // zero if all are skipped and the node is dropped below.
                    if (ignored || brxMultiElementPartData.Id >= (int)ReservedId.kFirstViewportFormsId)
                    {
                        continue;
                    }
                    string levelName = brxMultiElementPartData.getLevel();
                    if (string.IsNullOrEmpty(levelName))
                    {
                        // The fallback level name comes from resourceManager, the kBaseUi manager
                        // in this method.
                        levelName = resourceManager.getString("Str_Non_Associated_Level");
                    }
                    BrxCalculationSummarySubData summaryDataForLevel = summaryData.RootByLevel.getSummaryDataForLevel(levelName);
                    // Parts whose level has no node, or a node without Components, are skipped
                    // before any node is created.
                    if (summaryDataForLevel == null || summaryDataForLevel.Components == null)
                    {
                        continue;
                    }
                    List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(levelName);
                    // A null pointer list also skips the part before anything is added.
                    if (summaryDataPtForLevel == null)
                    {
                        continue;
                    }
                    BrxCalculationSummarySubData levelCategoryNode;
                    // The level category node is found by its label, so each level holds one
                    // multi-element node.
                    if (summaryDataForLevel.Components.find(categoryName, ref ind))
                    {
                        levelCategoryNode = summaryDataForLevel.Components.getAt(ind) as BrxCalculationSummarySubData;
                    }
                    else
                    {
                        levelCategoryNode = new BrxCalculationSummarySubData(categoryName, 1);
                        summaryDataForLevel.Components.add(levelCategoryNode);
                        levelCategoryNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        // The level pointer list must already hold at least 21 entries for this
                        // List index assignment.
                        summaryDataPtForLevel[20] = levelCategoryNode;
                        levelCategoryNode.FilterCategory = EFilterCategory.kMultiElments;
                    }
                    if (levelCategoryNode != null)
                    {
                        BrxCalculationSummarySubData levelFamilyNode;
                        // The family label is looked up only among the level category node's
                        // children, so it cannot match the type node of the same name.
                        if (levelCategoryNode.Components.find(resourceManager2.getString("ElementMultiElementPart"), ref ind))
                        {
                            levelFamilyNode = levelCategoryNode.Components.getAt(ind) as BrxCalculationSummarySubData;
                        }
                        else
                        {
                            levelFamilyNode = new BrxCalculationSummarySubData(resourceManager2.getString("ElementMultiElementPart"), 2);
                            levelCategoryNode.Components.add(levelFamilyNode);
                            levelFamilyNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                            levelFamilyNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                            levelFamilyNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                            // Level family and type nodes get the kMultiElments tag; the project
                            // family and type nodes built before the loop are not given a
                            // FilterCategory.
                            levelFamilyNode.FilterCategory = EFilterCategory.kMultiElments;
                        }
                        if (levelFamilyNode != null)
                        {
                            BrxCalculationSummarySubData levelTypeNode;
                            // This search runs inside the level family node, where the equal label
                            // finds the type node.
                            if (levelFamilyNode.Components.find(resourceManager2.getString("ElementMultiElementPart"), ref ind))
                            {
                                levelTypeNode = levelFamilyNode.Components.getAt(ind) as BrxCalculationSummarySubData;
                            }
                            else
                            {
                                // A new level type node gets the same Count, Area and Volume
                                // columns as the project type node.
                                levelTypeNode = new BrxCalculationSummarySubData(resourceManager2.getString("ElementMultiElementPart"), 3);
                                levelFamilyNode.Components.add(levelTypeNode);
                                levelTypeNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                                levelTypeNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                                levelTypeNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                                levelTypeNode.FilterCategory = EFilterCategory.kMultiElments;
                            }
                            if (levelTypeNode != null)
                            {
                                // Both calls take the nodes explicitly, since the family and type
                                // nodes are not found by item family or type here.
                                _addMultiElemData(levelCategoryNode, levelFamilyNode, levelTypeNode, summaryDataForLevel, brxMultiElementPartData);
                                // The project call gets the fixed project nodes built before the
                                // loop, so all project parts share one family and type node.
                                _addMultiElemData(projectCategoryNode, projectFamilyNode, projectTypeNode, parentNode, brxMultiElementPartData);
                            }
                        }
                    }
                }
            }
            // Both add calls raise the category and family counts together, so after the loop
            // projectFamilyNode.Count equals projectCategoryNode.Count, and zero here means no
            // part was counted.
            if (projectCategoryNode.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[20] = null;
                parentNode.Components.remove(projectCategoryNode);
                return ResultStatus.kEmptyArray;
            }
            // kOk means at least one part was counted at project level.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one multi-element part under typeNode by material (field 1) and adds area (field 2)
        /// and volume (field 3) to the material, type and family nodes. Only the count of
        /// multiElementPartsNode is raised. Returns the status of reading field 3.
        /// </summary>
        protected ResultStatus _addMultiElemData(BrxCalculationSummarySubData multiElementPartsNode, BrxCalculationSummarySubData famNode, BrxCalculationSummarySubData typeNode, BrxCalculationSummarySubData parentNode, BrxMultiElementPartData multiElementPartData)
        {
            // All five arguments are checked before any node is touched; any null returns
            // kInvalidInput.
            if (multiElementPartsNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (famNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (typeNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (multiElementPartData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Both measures start at 0.0 and change only through the field reads below.
            double volume = 0.0;
            double area = 0.0;
            // This manager supplies the "not available" material label; a missing manager returns
            // before any node is created.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ElementId objId = null;
            // Field 1 holds the material id; its read status is not inspected.
            multiElementPartData.getFieldValue(1, ref objId);
            Element element = new BrxElementId(objId).getElement();
            string materialName;
            // The element's Name becomes the material label; an id that resolves to nothing gets
            // the "not available" label.
            if (element != null)
            {
                materialName = element.Name;
            }
            else
            {
                materialName = resourceManager.getString("Str_Material_NotAvailable");
            }
            // Material nodes are searched only under the given type node, which is the caller's
            // fixed type node.
            int ind = 0;
            BrxCalculationSummarySubData materialNode;
            // Unlike the other adders, a null material node here is not checked before its totals
            // are raised.
            if (!typeNode.Components.find(materialName, ref ind))
            {
                // A new material node shows Count, Area and Volume, matching the fixed family and
                // type nodes.
                materialNode = new BrxCalculationSummarySubData(materialName, 4);
                typeNode.Components.add(materialNode);
                materialNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kArea] = true;
                materialNode[BrxCalculationSummarySubData.EColumns.kVolume] = true;
            }
            else
            {
                materialNode = typeNode.Components.getAt(ind) as BrxCalculationSummarySubData;
            }
            // The area read status is discarded; the volume read status is the one returned.
            multiElementPartData.getFieldValue(2, ref area);
            ResultStatus result = multiElementPartData.getFieldValue(3, ref volume);
            // Example: two parts of one material with areas 4 and 6 give the material node Count 2
            // and Area 10. The fixed family and type nodes take every part, so their totals equal
            // the category's own Count.
            multiElementPartsNode.Count++;
            materialNode.Count++;
            materialNode.Area += area;
            materialNode.Volume += volume;
            typeNode.Count++;
            typeNode.Area += area;
            typeNode.Volume += volume;
            famNode.Count++;
            famNode.Area += area;
            famNode.Volume += volume;
            // Callers ignore this status.
            return result;
        }
    }
}
