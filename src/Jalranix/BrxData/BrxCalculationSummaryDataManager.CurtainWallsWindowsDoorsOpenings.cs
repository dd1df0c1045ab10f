/*
 * Builds the curtain wall, window, door and opening branches of a calculation summary from a
 * building's element lists. Each _compute method adds one project-wide node under the given parent
 * node and stores it in a fixed slot of SummaryDataByProjectPt. It then walks its element list and
 * skips entries of the wrong type, entries flagged removed, and entries whose Id is at or above
 * ReservedId.kFirstViewportFormsId. Each remaining element is filed twice: under a category node
 * inside its level node from RootByLevel, and under the project node. Windows, doors and openings
 * hand the per-element find-or-create and metric sums to an _add helper called once per tree,
 * while curtain walls do it inline. A project node that ends with no count is detached, its slot
 * is cleared, and kAlreadyInList is returned.
 */
using System.Collections.Generic;

namespace Jalranix.BrxData
{
    public partial class BrxCalculationSummaryDataManager
    {
        /// <summary>
        /// Builds a curtain wall family node directly under parentNode. For each level it builds a
        /// curtain walls category node holding a matching family node. Under both trees, one node
        /// per wall type gathers count, area and perimeter. Counts rise on every node along both
        /// paths and on parentNode itself, while area and perimeter are summed only on the type
        /// nodes. Example: two walls of type T on one level, with areas 3 and 5, give both T nodes
        /// Count 2 and Area 8, and parentNode.Count grows by 2.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _computeCurtainWallSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // An empty list returns kAlreadyInList before any node is created. This is the same
            // status returned when every entry ends up skipped.
            if (typeData.BuildingData.CurtainWalls.size() <= 0)
            {
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            // instance() is called before the static getString, here and in the other passes, so
            // the string resources exist before the lookup.
            Jalranix.BrxUi.BrxUiCmnStringResources.instance();
            string curtainWalls = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kSssStrRebootCurtainWalls);
            // Two resource managers are used. The building-book one supplies the curtain wall
            // family label and the base UI one supplies the fallback level name. If either is
            // missing, the method stops before touching the tree.
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (LocalizeResMgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgrOdBrxUiRes = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (LocalizeResMgrOdBrxUiRes == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            BrxCalculationSummarySubData tempChild;
            BrxCalculationSummarySubData tempChild1;
            BrxCalculationSummarySubData tempChild2;
            BrxCalculationSummarySubData levelNode;
            string _localize;
            // index is only an out slot for find. Every getAt below reads it straight after the
            // find that set it, so sharing it across iterations does not mix up results.
            int index = 0;
            BrxCalculationSummarySubData child;
            BrxCalculationSummarySubData child1;
            // The project node is attached to parentNode and stored in slot 22 before the loop, so
            // the loop can count into it. The check after the loop undoes both if nothing was
            // counted.
            tempChild = new BrxCalculationSummarySubData(LocalizeResMgr.getString("FamilyWallCurtain"), 2);
            parentNode.Components.add(tempChild);
            tempChild[BrxCalculationSummarySubData.EColumns.kCount] = true;
            summaryData.SummaryDataByProjectPt[22] = tempChild;
            tempChild.FilterCategory = EFilterCategory.kCurtain_Walls;
            for (int i = 0; i < typeData.BuildingData.CurtainWalls.size(); ++i)
            {
                // Entries that are not BrxCurtainWallData become null through the as cast and are
                // skipped without being counted.
                BrxCurtainWallData data = typeData.BuildingData.CurtainWalls.getAt(i) as BrxCurtainWallData;
                if (data == null)
                {
                    continue;
                }
                bool isRemoved = false;
                // Field 6 is read into isRemoved. If the read leaves it untouched it stays false,
                // and the wall is kept unless its Id falls in the reserved range.
                data.getFieldValue(6, ref isRemoved);
                if (isRemoved || data.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }
                // An element with no level is grouped under the localized non-associated level
                // name. It is counted only if RootByLevel has a node of that name.
                string level = data.getLevel();
                if (string.IsNullOrEmpty(level))
                {
                    level = LocalizeResMgrOdBrxUiRes.getString("Str_Non_Associated_Level");
                }
                // The level node and the level's slot list both come from RootByLevel. When either
                // is missing the wall is skipped entirely, which also keeps it out of the project
                // totals.
                levelNode = summaryData.RootByLevel.getSummaryDataForLevel(level);
                if (levelNode == null || levelNode.Components == null)
                {
                    continue;
                }
                List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(level);
                if (summaryDataPtForLevel == null)
                {
                    continue;
                }
                // The level's category node is looked up by the localized curtain walls label and
                // created on first use, so walls on the same level share one node.
                if (levelNode.Components.find(curtainWalls, ref index))
                {
                    tempChild1 = levelNode.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                else
                {
                    tempChild1 = new BrxCalculationSummarySubData(curtainWalls, 1);
                    levelNode.Components.add(tempChild1);
                    tempChild1[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // A new level category node goes into slot 0 of the level's slot list with
                    // filter category kWalls. Its family child takes slot 22 with kCurtain_Walls.
                    // The list must already be long enough for both indexes, because assigning
                    // past the end of a List throws ArgumentOutOfRangeException.
                    summaryDataPtForLevel[0] = tempChild1;
                    tempChild1.FilterCategory = EFilterCategory.kWalls;
                }
                if (tempChild1 == null)
                {
                    continue;
                }
                // The family node inside the level category node uses the same localized family
                // label as the project node, so both trees show the same name.
                if (tempChild1.Components.find(LocalizeResMgr.getString("FamilyWallCurtain"), ref index))
                {
                    tempChild2 = tempChild1.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                else
                {
                    tempChild2 = new BrxCalculationSummarySubData(LocalizeResMgr.getString("FamilyWallCurtain"), 2);
                    tempChild1.Components.add(tempChild2);
                    tempChild2[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // Slot 22 of the level list mirrors slot 22 of SummaryDataByProjectPt, which
                    // holds the project family node.
                    summaryDataPtForLevel[22] = tempChild2;
                    tempChild2.FilterCategory = EFilterCategory.kCurtain_Walls;
                }
                if (tempChild2 == null)
                {
                    continue;
                }
                // The wall's type name keys the leaf nodes. child is the leaf in the level tree
                // and child1 is its twin under the project node.
                _localize = data.getType();
                if (!tempChild2.Components.find(_localize, ref index))
                {
                    // Only type nodes turn on the area and perimeter columns; the nodes above them
                    // show counts alone.
                    child = new BrxCalculationSummarySubData(_localize, 3);
                    tempChild2.Components.add(child);
                    child[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    child[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    child[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                }
                else
                    child = tempChild2.Components.getAt(index) as BrxCalculationSummarySubData;
                if (!tempChild.Components.find(_localize, ref index))
                {
                    child1 = new BrxCalculationSummarySubData(_localize, 3);
                    tempChild.Components.add(child1);
                    child1[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    child1[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    child1[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                }
                else
                {
                    child1 = tempChild.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                // Each counted wall raises six counters: the project family node, the level family
                // node, parentNode, the level category node and both type nodes.
                tempChild.Count = tempChild.Count + 1;
                tempChild2.Count = tempChild2.Count + 1;
                parentNode.Count = parentNode.Count + 1;
                tempChild1.Count = tempChild1.Count + 1;
                child1.Count = child1.Count + 1;
                child.Count = child.Count + 1;

                // Field 2 is read as area and field 3 as perimeter. A read that leaves a value
                // untouched adds 0.
                double tempArea = 0;
                double tempPerimeter = 0;
                data.getFieldValue(2, ref tempArea);
                data.getFieldValue(3, ref tempPerimeter);
                child1.Area = child1.Area + tempArea;
                child.Area = child.Area + tempArea;
                child1.Circumference = child1.Circumference + tempPerimeter;
                child.Circumference = child.Circumference + tempPerimeter;
            }
            // If every wall was skipped, the family node is detached from parentNode and slot 22
            // is cleared. The summary then has no curtain wall branch at project level.
            if (tempChild.Count <= 0)
            {
                summaryData.SummaryDataByProjectPt[22] = null;
                parentNode.Components.remove(tempChild);
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the windows branch. A project windows node goes under parentNode in slot 1, and
        /// each level gets a windows node in slot 1 of its own list. Both are filled by
        /// _addWindowData. Unlike the curtain wall pass, parentNode.Count is not raised here; the
        /// counts live on the windows nodes and below them.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _computeWindowsSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // As in the other passes, an empty list yields kAlreadyInList with no node added.
            if (typeData.BuildingData.Windows.size() <= 0)
            {
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            Jalranix.BrxUi.BrxUiCmnStringResources.instance();
            string windows = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryWindows);
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (LocalizeResMgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgrOdBrxUiRes = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (LocalizeResMgrOdBrxUiRes == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create windows root
            BrxCalculationSummarySubData windowsNode = new BrxCalculationSummarySubData(windows, 1);
            parentNode.Components.add(windowsNode);
            windowsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // The project node is registered in slot 1 before the loop. The tail of the method
            // clears that slot again if no window was counted.
            summaryData.SummaryDataByProjectPt[1] = windowsNode;
            windowsNode.FilterCategory = EFilterCategory.kWindows;
            // Add windows
            for (int i = 0; i < typeData.BuildingData.Windows.size(); ++i)
            {
                // Entries that are not BrxWDOWindowData are dropped by the as cast.
                BrxWDOWindowData windowData = typeData.BuildingData.Windows.getAt(i) as BrxWDOWindowData;
                if (windowData == null)
                {
                    continue;
                }
                bool isRemoved = false;
                // Windows read the removed flag from field 9, not from the field the curtain wall
                // pass uses. Entries with an Id in the reserved range are skipped too.
                windowData.getFieldValue(9, ref isRemoved);
                if (isRemoved || windowData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }
                string level = windowData.getLevel();
                if (string.IsNullOrEmpty(level))
                {
                    level = LocalizeResMgrOdBrxUiRes.getString("Str_Non_Associated_Level");
                }
                BrxCalculationSummarySubData levelNode = summaryData.RootByLevel.getSummaryDataForLevel(level);
                if (levelNode == null || levelNode.Components == null)
                {
                    continue;
                }
                List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(level);
                if (summaryDataPtForLevel == null)
                {
                    continue;
                }
                // Locate /Windows at level node. If it doesn't exist, create it.
                Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                int index = 0;
                BrxCalculationSummarySubData levelWindowsNode;
                // The level windows node is found by a fresh getString of the same key that
                // produced windows. It therefore matches the name given to nodes created in the
                // else branch.
                if (levelNode.Components.find(Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryWindows), ref index))
                {
                    levelWindowsNode = levelNode.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelWindowsNode = new BrxCalculationSummarySubData(windows, 1);
                    levelNode.Components.add(levelWindowsNode);
                    levelWindowsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // A newly created level windows node takes slot 1 of the level's slot list,
                    // mirroring slot 1 of the project list.
                    summaryDataPtForLevel[1] = levelWindowsNode;
                    levelWindowsNode.FilterCategory = EFilterCategory.kWindows;
                }
                if (levelWindowsNode == null)
                {
                    continue;
                }
                // Add location specific metrics
                _addWindowData(levelWindowsNode, levelNode, windowData);
                // The same window is added to the level tree first and then to the project tree.
                // The status of each call is not checked, so a failed call does not stop the other
                // call or the loop.
                _addWindowData(windowsNode, parentNode, windowData);
            }
            // If no windows were found then remove /Windows.
            if (windowsNode.Count <= 0)
            {
                // Reached when all windows were skipped, for example when each one was flagged
                // removed or sat on an unknown level. The empty project node and its slot are
                // withdrawn.
                summaryData.SummaryDataByProjectPt[1] = null;
                parentNode.Components.remove(windowsNode);
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Files one window under windowsNode as a chain: family, then type, then the field 12
        /// value, creating each node on first sight. It adds one to Count plus the window's area
        /// and perimeter on all three chain nodes, while windowsNode gains only a count. It is
        /// called with a level windows node and with the project windows node, so each window
        /// contributes to both trees. Example: two F/T windows with areas 1.5 and 2 and different
        /// field 12 values give F and T Count 2 and Area 3.5, with two leaf nodes of Count 1 each.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _addWindowData(BrxCalculationSummarySubData windowsNode, BrxCalculationSummarySubData parentNode, BrxWDOWindowData windowData)
        {
            if (windowsNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (windowData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            string type = null;
            BrxCalculationSummarySubData molding = null;
            BrxCalculationSummarySubData family = null;
            BrxCalculationSummarySubData covering = null;
            Jalranix.BrxDataManagers.BrxResourceManager localizeResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (localizeResMgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgrOdBrxUiRes = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (LocalizeResMgrOdBrxUiRes == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create or find family node for this window
            int index = 0;
            // Family and type are read from the window itself, so two windows share a family node
            // only when find matches their family names.
            string family_Localize = windowData.getFamily();
            string type_Localize = windowData.getType();
            if (!windowsNode.Components.find(family_Localize, ref index))
            {
                family = new BrxCalculationSummarySubData(family_Localize, 2);
                windowsNode.Components.add(family);
                family[BrxCalculationSummarySubData.EColumns.kCount] = true;
                family[BrxCalculationSummarySubData.EColumns.kArea] = true;
                family[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                family = windowsNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            // A found entry that is not a BrxCalculationSummarySubData makes the as cast yield
            // null. The call then returns before any metric changes.
            if (family == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create or find type node for this window
            if (!family.Components.find(type_Localize, ref index))
            {
                molding = new BrxCalculationSummarySubData(type_Localize, 3);
                family.Components.add(molding);
                molding[BrxCalculationSummarySubData.EColumns.kCount] = true;
                molding[BrxCalculationSummarySubData.EColumns.kArea] = true;
                molding[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                molding = family.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            if (molding == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create or find inner node for special case of windows
            windowData.getFieldValue(12, ref type);
            // An empty or unread field 12 falls back to the kSssStrMoldingOther string, so such
            // windows still get a fourth-level node and share it.
            if (string.IsNullOrEmpty(type))
            {
                Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                type = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kSssStrMoldingOther);
            }
            if (!molding.Components.find(type, ref index))
            {
                covering = new BrxCalculationSummarySubData(type, 4);
                molding.Components.add(covering);
                covering[BrxCalculationSummarySubData.EColumns.kCount] = true;
                covering[BrxCalculationSummarySubData.EColumns.kArea] = true;
                covering[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                covering = molding.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            if (covering == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Get data from item for calculations
            double perimeter = 0;
            double area = 0;
            // Field 5 supplies area and field 7 supplies perimeter. Only the status of the
            // perimeter read is returned, and the metrics are added whether or not that read
            // succeeded.
            windowData.getFieldValue(5, ref area);
            Jalranix.BrxEnums.ResultStatus rv = windowData.getFieldValue(7, ref perimeter);
            // Update metrics in summary node trees
            windowsNode.Count = windowsNode.Count + 1;
            // The family, type and inner nodes each gain count, area and perimeter. This matches
            // the columns enabled when they were created.
            family.Count = family.Count + 1;
            family.Area = family.Area + area;
            family.Circumference = family.Circumference + perimeter;
            molding.Count = molding.Count + 1;
            molding.Area = molding.Area + area;
            molding.Circumference = molding.Circumference + perimeter;
            covering.Count = covering.Count + 1;
            covering.Area = covering.Area + area;
            covering.Circumference = covering.Circumference + perimeter;
            return rv;
        }

        /// <summary>
        /// Door counterpart of the windows pass. It puts a project doors node in slot 2 and a
        /// per-level doors node in slot 2 of each level list, and fills each through _addDoorData.
        /// The removed flag comes from field 9, and an empty result is rolled back the same way.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _computeDoorsSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // An empty door list returns kAlreadyInList before any node is created.
            if (typeData.BuildingData.Doors.size() <= 0)
            {
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            Jalranix.BrxUi.BrxUiCmnStringResources.instance();
            string doors = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryDoors);
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (LocalizeResMgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgrOdBrxUiRes = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (LocalizeResMgrOdBrxUiRes == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create door root
            BrxCalculationSummarySubData doorsNode = new BrxCalculationSummarySubData(doors, 1);
            parentNode.Components.add(doorsNode);
            doorsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Slot 2 is set before the loop and cleared at the end if no door was counted.
            summaryData.SummaryDataByProjectPt[2] = doorsNode;
            doorsNode.FilterCategory = EFilterCategory.kDoors;
            // Add doors
            for (int i = 0; i < typeData.BuildingData.Doors.size(); ++i)
            {
                // Entries that are not BrxWDODoorData are skipped through the null result of the
                // as cast.
                BrxWDODoorData doorData = typeData.BuildingData.Doors.getAt(i) as BrxWDODoorData;
                if (doorData == null)
                {
                    continue;
                }
                bool isRemoved = false;
                doorData.getFieldValue(9, ref isRemoved);
                if (isRemoved || doorData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }
                string level = doorData.getLevel();
                if (string.IsNullOrEmpty(level))
                {
                    level = LocalizeResMgrOdBrxUiRes.getString("Str_Non_Associated_Level");
                }
                BrxCalculationSummarySubData levelNode = summaryData.RootByLevel.getSummaryDataForLevel(level);
                if (levelNode == null || levelNode.Components == null)
                {
                    continue;
                }
                List<BrxCalculationSummarySubData> summaryDataPtForLevel = summaryData.RootByLevel.getSummaryDataPtForLevel(level);
                if (summaryDataPtForLevel == null)
                {
                    continue;
                }
                // Locate /Doors at level node. If it doesn't exist, create it.
                int index = 0;
                BrxCalculationSummarySubData levelDoorsNode;
                // The level lookup reuses the doors string fetched once before the loop, so found
                // and newly created nodes carry the same name.
                if (levelNode.Components.find(doors, ref index))
                {
                    levelDoorsNode = levelNode.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelDoorsNode = new BrxCalculationSummarySubData(doors, 1);
                    levelNode.Components.add(levelDoorsNode);
                    levelDoorsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // A new level doors node takes slot 2 of the level list, mirroring the project
                    // slot.
                    summaryDataPtForLevel[2] = levelDoorsNode;
                    levelDoorsNode.FilterCategory = EFilterCategory.kDoors;
                }
                if (levelDoorsNode == null)
                {
                    continue;
                }
                // The level tree is filled first and the project tree second, and the returned
                // status is ignored, as in the windows pass.
                _addDoorData(levelDoorsNode, levelNode, doorData);
                _addDoorData(doorsNode, parentNode, doorData);
            }
            // If no doors were found then remove /Doors.
            if (doorsNode.Count <= 0)
            {
                // With no counted door, the project doors node is withdrawn from slot 2 and from
                // parentNode.
                summaryData.SummaryDataByProjectPt[2] = null;
                parentNode.Components.remove(doorsNode);
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Applies the same family, type and field 12 chain as _addWindowData to a door. child1 is
        /// the family node, child the type node and child2 the inner node. Each of the three gains
        /// count, area and perimeter, while doorsNode gains only its count.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _addDoorData(BrxCalculationSummarySubData doorsNode, BrxCalculationSummarySubData parentNode, BrxWDODoorData doorData)
        {
            if (doorsNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (doorData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            string type = null;
            BrxCalculationSummarySubData child = null;
            BrxCalculationSummarySubData child1 = null;
            BrxCalculationSummarySubData child2 = null;
            // Only the base UI resource manager is fetched. A missing one still aborts the call
            // before any node is touched.
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgrOdBrxUiRes = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (LocalizeResMgrOdBrxUiRes == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create or find family node for this door
            int index = 0;
            string family_Localize = doorData.getFamily();
            string type_Localize = doorData.getType();
            if (!doorsNode.Components.find(family_Localize, ref index))
            {
                child1 = new BrxCalculationSummarySubData(family_Localize, 2);
                doorsNode.Components.add(child1);
                child1[BrxCalculationSummarySubData.EColumns.kCount] = true;
                child1[BrxCalculationSummarySubData.EColumns.kArea] = true;
                child1[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                child1 = doorsNode.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            if (child1 == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create or find type node for this door
            if (!child1.Components.find(type_Localize, ref index))
            {
                child = new BrxCalculationSummarySubData(type_Localize, 3);
                child1.Components.add(child);
                child[BrxCalculationSummarySubData.EColumns.kCount] = true;
                child[BrxCalculationSummarySubData.EColumns.kArea] = true;
                child[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                child = child1.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            if (child == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create or find inner node for special case of doors
            doorData.getFieldValue(12, ref type);
            // An empty or unread field 12 falls back to the kSssStrMoldingOther string, as for
            // windows.
            if (string.IsNullOrEmpty(type))
            {
                Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                type = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kSssStrMoldingOther);
            }
            if (!child.Components.find(type, ref index))
            {
                child2 = new BrxCalculationSummarySubData(type, 4);
                child.Components.add(child2);
                child2[BrxCalculationSummarySubData.EColumns.kCount] = true;
                child2[BrxCalculationSummarySubData.EColumns.kArea] = true;
                child2[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
            }
            else
            {
                child2 = child.Components.getAt(index) as BrxCalculationSummarySubData;
            }
            if (child2 == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Get data from item for calculations
            double perimeter = 0;
            double area = 0;
            // Area comes from field 5 and perimeter from field 7, as for windows. The returned
            // status is that of the perimeter read, and the metrics are applied regardless.
            doorData.getFieldValue(5, ref area);
            Jalranix.BrxEnums.ResultStatus rv = doorData.getFieldValue(7, ref perimeter);
            // Update metrics in summary node trees
            doorsNode.Count = doorsNode.Count + 1;
            child1.Count = child1.Count + 1;
            child1.Area = child1.Area + area;
            child1.Circumference = child1.Circumference + perimeter;
            child.Count = child.Count + 1;
            child.Area = child.Area + area;
            child.Circumference = child.Circumference + perimeter;
            child2.Count = child2.Count + 1;
            child2.Area = child2.Area + area;
            child2.Circumference = child2.Circumference + perimeter;
            return rv;
        }

        /// <summary>
        /// Openings pass. It creates a project openings node in slot 3 and per-level openings nodes
        /// in slot 3 of each level list. Below them sit category nodes whose slot follows each
        /// opening's OpeningCategory value; _addOpeningData fills them using the matching slot
        /// list. When nothing is counted, the whole range of opening category slots is cleared as
        /// well, not only slot 3.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _computeOpeningsSummary(BrxCalculationSummaryData summaryData, BrxCalculationSummarySubData parentNode, BrxBuildingBookCalculationTypeData typeData)
        {
            if (summaryData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // An empty opening list returns kAlreadyInList before any node is created.
            if (typeData.BuildingData.Openings.size() <= 0)
            {
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            Jalranix.BrxUi.BrxUiCmnStringResources.instance();
            string openings = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryOpenings);
            Jalranix.BrxUi.BrxBuildingbookFilterCategoryEnumHandleData LocalizeBuildingbookFilterCategoryEnumHandleData = new Jalranix.BrxUi.BrxBuildingbookFilterCategoryEnumHandleData();
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (LocalizeResMgr == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxDataManagers.BrxResourceManager LocalizeResMgrOdBrxUiRes = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (LocalizeResMgrOdBrxUiRes == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Create openings root
            BrxCalculationSummarySubData openingsNode = new BrxCalculationSummarySubData(openings, 1);
            if (openingsNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            parentNode.Components.add(openingsNode);
            openingsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
            // Slot 3 holds the project openings node. The per-category nodes created by
            // _addOpeningData go into other slots of the same list.
            summaryData.SummaryDataByProjectPt[3] = openingsNode;
            openingsNode.FilterCategory = EFilterCategory.kOpenings;

            // Add openings
            for (int i = 0; i < typeData.BuildingData.Openings.size(); ++i)
            {
                // Entries that are not BrxWDOOpeningData are skipped through the null result of
                // the as cast.
                BrxWDOOpeningData openingData = typeData.BuildingData.Openings.getAt(i) as BrxWDOOpeningData;
                if (openingData == null)
                {
                    continue;
                }
                bool isRemoved = false;
                // The removed flag is read from field 9, as for windows and doors.
                openingData.getFieldValue(9, ref isRemoved);
                if (isRemoved || openingData.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    continue;
                }
                string level = openingData.getLevel();
                if (string.IsNullOrEmpty(level))
                {
                    level = LocalizeResMgrOdBrxUiRes.getString("Str_Non_Associated_Level");
                }
                BrxCalculationSummarySubData levelNode = summaryData.RootByLevel.getSummaryDataForLevel(level);
                if (levelNode == null || levelNode.Components == null)
                {
                    continue;
                }
                List<BrxCalculationSummarySubData> summaryDataForLevelPt = summaryData.RootByLevel.getSummaryDataPtForLevel(level);
                if (summaryDataForLevelPt == null)
                {
                    continue;
                }
                int index = 0;
                BrxCalculationSummarySubData levelOpeningsNode;
                // Locate /Openings at level node. If it doesn't exist, create it.
                if (levelNode.Components.find(openings, ref index))
                {
                    levelOpeningsNode = levelNode.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                else
                {
                    levelOpeningsNode = new BrxCalculationSummarySubData(openings, 1);
                    if (levelOpeningsNode == null)
                    {
                        continue;
                    }
                    levelNode.Components.add(levelOpeningsNode);
                    levelOpeningsNode[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    // A level openings node created here takes slot 3 of the level list. Its
                    // category children are registered in that same list through
                    // summaryDataForLevelPt.
                    summaryDataForLevelPt[3] = levelOpeningsNode;
                    levelOpeningsNode.FilterCategory = EFilterCategory.kOpenings;
                }
                if (levelOpeningsNode == null)
                {
                    continue;
                }
                // Each call receives the slot list of its own tree. A category node created at a
                // level is registered in the level list, and the project one in
                // SummaryDataByProjectPt.
                _addOpeningData(levelOpeningsNode, levelNode, summaryDataForLevelPt, openingData);
                _addOpeningData(openingsNode, parentNode, summaryData.SummaryDataByProjectPt, openingData);
            }

            // If no openings were found then remove /Openings.
            if (openingsNode.Count <= 0)
            {
                // When no opening was counted, slot 3 is cleared first. The category slots are
                // looked up next.
                Jalranix.BrxUtils.BrxIntArray filterCategoryPtRange = null;
                summaryData.SummaryDataByProjectPt[3] = null;
                // getFirstLastIndexByElementCategory fills filterCategoryPtRange with the slot
                // indexes tied to kOpenings. If it yields null, the method returns kInvalidInput
                // and the empty openings node stays attached to parentNode.
                Jalranix.BrxUi.BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kOpenings, ref filterCategoryPtRange);
                if (filterCategoryPtRange == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                // Each entry of the range is used as a slot index and set to null. No slot is left
                // pointing at a category node of the detached tree.
                for (int i = 0; i < filterCategoryPtRange.Count; ++i)
                {
                    int categoryId = filterCategoryPtRange[i];
                    summaryData.SummaryDataByProjectPt[categoryId] = null;
                }
                // The empty openings node is detached only after all its slots are cleared.
                parentNode.Components.remove(openingsNode);
                return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Files one opening under openingsNode. It uses a category node named from OpeningCategory
        /// and registered at that enum value's index in summaryDataPt. Openings of category kNbr
        /// also get a "family: type" child. openingsNode gains a count, while the category node
        /// gains count, area, volume and perimeter, as does the family-type node when one exists.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus _addOpeningData(BrxCalculationSummarySubData openingsNode, BrxCalculationSummarySubData parentNode, List<BrxCalculationSummarySubData> summaryDataPt, BrxWDOOpeningData openingData)
        {
            double perimeter = 0;
            double area = 0;
            double volume = 0;
            int index = 0;
            BrxCalculationSummarySubData child;
            BrxCalculationSummarySubData child1 = null;
            if (openingsNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (parentNode == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (summaryDataPt == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (openingData == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // The category node is named after the localized text of the opening's category; an
            // opening of no kind (kNbr: a generic model's, a niche) after the openings' node.
            string _localize = new Jalranix.BrxUi.BrxBuildingbookFilterCategoryEnumHandleData().convertEnumItemToString((int)openingData.OpeningCategory) ?? openingsNode.Name;
            // Create or find family node for this opening
            Jalranix.BrxEnums.ResultStatus rv;
            string family;
            string type;
            string family_Type;
            // The lookup uses a throwaway probe node that carries both the name and the filter
            // category, so find receives a node rather than a bare string. The probe is disposed
            // when the using block ends, while child and child1 stay in the tree.
            using (BrxCalculationSummarySubData child2 = new BrxCalculationSummarySubData(_localize, 2))
            {
                child2.FilterCategory = openingData.OpeningCategory;
                if (!openingsNode.Components.find(child2, ref index))
                {
                    child = new BrxCalculationSummarySubData(_localize, 2);
                    child.FilterCategory = openingData.OpeningCategory;
                    openingsNode.Components.add(child);
                    child[BrxCalculationSummarySubData.EColumns.kCount] = true;
                    child[BrxCalculationSummarySubData.EColumns.kArea] = true;
                    child[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                    child[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                    // A new category node is stored at the index equal to its OpeningCategory
                    // value, so summaryDataPt must already be longer than that value. A category
                    // node that is found later is not registered again.
                    summaryDataPt[(int)openingData.OpeningCategory] = child;
                }
                else
                {
                    child = openingsNode.Components.getAt(index) as BrxCalculationSummarySubData;
                }
                if (child == null)
                {
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                }
                // Create or find family-type node for curtain wall openings
                if (openingData.OpeningCategory == EFilterCategory.kNbr)
                {
                    family = openingData.getFamily();
                    type = openingData.getType();
                    // Example: family F and type T give the node name "F: T". kNbr openings are
                    // therefore split per family and type under their category node.
                    family_Type = $"{family}: {type}";
                    if (!child.Components.find(family_Type, ref index))
                    {
                        child1 = new BrxCalculationSummarySubData(family_Type, 3);
                        child.Components.add(child1);
                        child1[BrxCalculationSummarySubData.EColumns.kCount] = true;
                        child1[BrxCalculationSummarySubData.EColumns.kArea] = true;
                        child1[BrxCalculationSummarySubData.EColumns.kVolume] = true;
                        child1[BrxCalculationSummarySubData.EColumns.kCircumference] = true;
                    }
                    else
                    {
                        child1 = child.Components.getAt(index) as BrxCalculationSummarySubData;
                    }
                    if (child1 == null)
                    {
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                    }
                }
            }
            // Get data from item for calculations
            openingData.getFieldValue(5, ref area);
            openingData.getFieldValue(13, ref volume);
            // Field 13 adds volume, which only this pass uses. The status of the perimeter read
            // from field 7 is the return value, and the metrics are applied regardless.
            rv = openingData.getFieldValue(7, ref perimeter);
            // Update metrics in summary node trees
            openingsNode.Count = openingsNode.Count + 1;
            // child1 stays null for every category except kNbr. Other openings update only
            // openingsNode and their category node.
            if (child1 != null)
            {
                child1.Count = child1.Count + 1;
                child1.Area = child1.Area + area;
                child1.Volume = child1.Volume + volume;
                child1.Circumference = child1.Circumference + perimeter;
            }
            child.Count = child.Count + 1;
            child.Area = child.Area + area;
            child.Volume = child.Volume + volume;
            child.Circumference = child.Circumference + perimeter;
            return rv;
        }
    }
}
