/*
 * Edits which element categories a schedule export includes, by showing them as a check-box tree
 * built from a BrxBuildingBookCalculationTypeData. setDataToDialog first works out which
 * categories the current selection contains. It then builds the tree and keeps a backup copy of
 * the data. Two hide options decide which categories get nodes, and mNodesForCategory maps each
 * category index to its node so that getNode and getDataFromDialog can copy checks back into the
 * data. Check changes are pushed down to child nodes and summarised up into group nodes, with
 * mbUpdating and shared Module1 flags stopping the handlers from re-entering. Closing with OK is
 * refused while the Check None button is disabled, and any other result restores the backup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    public class BrxUiDialogBbiScheduleEditFilter : BrxUiDialog, BrxIDataPropertiesEditor
    {
        public BrxUiDialogBbiScheduleEditFilter(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
            : base("DialogScheduleEditFilter", prompt, helpExecutor)
        {
            try
            {
                InitializeComponent();

                initValidation(btnOK, btnCancel, btnHelp);
            }
            catch
            {
                // If building the controls or setting up validation fails, the partly built form
                // is disposed before the exception is rethrown, so its components are released
                // even though no caller ever gets the object.
                Dispose(true);
                throw;
            }
        }

        protected Button btnOK;
        protected Button btnHelp;
        protected Button btnCancel;
        protected GroupBox groupBoxCalculatedQuantities;
        protected ToolTip toolTipImageButtons;
        protected ImageList bitBtnImgList;
        protected BrxUiTreeViewExtended mTreeView;
        protected CheckBox checkBoxHideCategsNotAtSelection;
        protected CheckBox checkBoxHideUncheckedCategories;
        protected Button mButtonCheckNone;
        protected Button mButtonCheckAll;
        protected Button mBtnCollapseAll;
        protected Button mBtnExpandAll;

        /// <summary>
        /// Only toggleChecks reads this value: kCheckAll sets every check box, and any other value
        /// clears them. Tree building just passes it along.
        /// </summary>
        private enum CheckType
        {
            kNone,
            kCheckAll,
            kCheckNone
        };

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The data being edited. Handlers write to it while the dialog is open, so changes are
        /// live before OK is pressed.
        /// </summary>
        private BrxBuildingBookCalculationTypeData mCalculationTypeData;
        /// <summary>
        /// Snapshot taken at the end of setDataToDialog; dialogClosed copies it back over
        /// mCalculationTypeData when the result is not OK.
        /// </summary>
        private BrxBuildingBookCalculationTypeData mCalculationTypeDataBackup;
        /// <summary>
        /// One bool per EFilterCategory value, indexed by the enum's integer. An entry is true when
        /// the current selection contains elements of that category. Filled by
        /// getCheksFromSelection.
        /// </summary>
        private readonly BrxArray mbCheksFromSelection = new BrxArray();
        /// <summary>
        /// True while the tree or the hide check boxes are being filled from code, so that
        /// AfterCheck and the CheckedChanged handlers ignore the events this raises.
        /// </summary>
        private bool mbUpdating;

        /// <summary>
        /// Indexed by category value, with the same length as mbCheksFromSelection. A slot holds
        /// the node showing that category, or null when the category is hidden or got no node.
        /// </summary>
        private readonly List<System.Windows.Forms.TreeNode> mNodesForCategory = new List<System.Windows.Forms.TreeNode>();

        public override void setDataToDialog()
        {
            mbUpdating = true;

            // Must run before updateTreeItems, which sizes mNodesForCategory from
            // mbCheksFromSelection and reads its flags.
            getCheksFromSelection();

            // Set while mbUpdating is true, so their CheckedChanged handlers do not rebuild the
            // tree a second time.
            checkBoxHideCategsNotAtSelection.Checked = mCalculationTypeData.ExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection;
            checkBoxHideUncheckedCategories.Checked = mCalculationTypeData.ExportToScheduleCategoryFilterHideCategoriesNotChecked;

            updateTreeItems(true, CheckType.kNone);
            setButtonsEnableFlag();
            // AfterCheck is already wired in InitializeComponent. It is unwired first so that the
            // handler stays subscribed exactly once, whether or not the base class unwired it.
            toggleAfterCheck(false);
            toggleAfterCheck(true);

            // Taken last, from the data as it stands when the dialog is filled, so a cancel
            // returns to exactly this state.
            mCalculationTypeDataBackup = new BrxBuildingBookCalculationTypeData();
            mCalculationTypeDataBackup.copyFrom(mCalculationTypeData, -1);  // make a copy!
            mbUpdating = false;
        }

        public override void getDataFromDialog()
        {
            // Copies the check state of each shown node back into the data. A category without a
            // node (hidden, or filtered out) keeps its stored value, so hiding a category never
            // clears or sets it.
            BrxIntArray intArray = null;
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref intArray);
            if (intArray != null)
            {
                int i = 0;
                int count = intArray.Count;
                if (0 < count)
                {
                    do
                    {
                        EFilterCategory key = (EFilterCategory)intArray[i];
                        System.Windows.Forms.TreeNode node = getNode(key);
                        if (node != null)
                        {
                            mCalculationTypeData[key] = node.Checked;
                        }
                        ++i;
                    }
                    while (i < count);
                }

                // The two hide options are stored only when the category index list could be
                // obtained.
                mCalculationTypeData.ExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection = checkBoxHideCategsNotAtSelection.Checked;
                mCalculationTypeData.ExportToScheduleCategoryFilterHideCategoriesNotChecked = checkBoxHideUncheckedCategories.Checked;
            }
        }

        public override void dialogShown()
        {
        }

        public override string getHelpContextId()
        {
            // Returns null when the module's resource manager is not available.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return null;
            }
            return resourceManager.getString("Help_ScheduleCategoriesFilter");
        }

        public override void addControlsToWindowState()
        {
            // Registers the tree view with the window state so its layout is saved automatically.
            mWindowState.AddControlForAutoSave(this.mTreeView);
        }

        public override void doHighlight(object obj)
        {
        }

        public override void doSelection()
        {
        }

        public override void subdialogClosed(BrxUiDialog dlg, System.Windows.Forms.DialogResult res)
        {
        }

        public override void dialogClosed()
        {
            // Cancel or any other non-OK result copies the backup back. This undoes the writes
            // that getDataFromDialog made from the handlers while the dialog was open.
            if ( DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                mCalculationTypeData.copyFrom(mCalculationTypeDataBackup, -1);  // restore former settings
            }
            base.dialogClosed();
        }

        /// <summary>
        /// The BrxIDataPropertiesEditor members below do no work and return fixed statuses.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getCurrentData(ref Jalranix.BrxData.BrxProperties.BrxIDataProperties data)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus startSubdialog(object value)
        {
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public virtual ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, Jalranix.BrxEnums.PropertyEvent propEvent, ref object result)
        {
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public virtual Jalranix.BrxEnums.ResultStatus getSubDataArray(Jalranix.BrxData.BrxProperties.BrxIDataProperties data, ref Jalranix.BrxUtils.BrxArray dataArr)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotExecutable;
        }

        public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
        {
            return null;
        }

        /// <summary>
        /// Must be set before setDataToDialog, which reads the value directly.
        /// </summary>
        public BrxBuildingBookCalculationTypeData CalculationTypeData
        {
            get { return mCalculationTypeData; }
            set { mCalculationTypeData = value; }
        }
        
        /// <summary>
        /// With bCreateParent true, it clears and rebuilds the whole tree from the data and the
        /// selection flags, then applies the stored checks. With false, it only reapplies the
        /// stored checks to the existing nodes. Top-level nodes store their category index in Tag
        /// (always &gt;= 0), and child nodes store -1. updateMainNode and the AfterCheck handler
        /// rely on this to tell the two apart.
        /// </summary>
        private void updateTreeItems(bool bCreateParent, CheckType checkType)
        {
            mbUpdating = true;
            BrxIntArray enumIndexMainNodes = null;

            bool bHideCategsNotAtSelection = checkBoxHideCategsNotAtSelection.Checked;
            bool bHideUncheckedCategories = checkBoxHideUncheckedCategories.Checked;

            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager != null)
            {
                bool bHasEntries = false;
                BrxBuildingbookFilterCategoryEnumHandleData eHandler = new BrxBuildingbookFilterCategoryEnumHandleData();
                if (bCreateParent)
                {
                    mTreeView.Nodes.Clear();
                    // One slot per category, as mbCheksFromSelection holds them; the nodes made
                    // below fill theirs.
                    mNodesForCategory.Clear();
                    // Fills the list with nulls, one per category, so later code can assign by
                    // index.
                    mNodesForCategory.AddRange(new System.Windows.Forms.TreeNode[mbCheksFromSelection.size()]);

                    enumIndexMainNodes = null;
                    // The top-level nodes are the categories listed under categModel_Result.
                    BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref enumIndexMainNodes);
                    if (enumIndexMainNodes == null)
                    {
                        return;
                    }

                    int i = 0;
                    int count = enumIndexMainNodes.Count;
                    if (0 < count)
                    {
                        do
                        {
                            int index = enumIndexMainNodes[i];
                            bool bItemHasCategory = (bool)mbCheksFromSelection.getAt(index);
                            // Group categories count as present when any of their members is. For
                            // example, with kCategoryWallCurtain false and kCategoryCurtainSlot
                            // true, the sum is 0 + 1 = 1, so kCategoryCurtainRelated is treated as
                            // present.
                            if (index == (int)EFilterCategory.kCategoryCheckPart)
                            {
                                int nRooms = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryCheckPartsRoom) ? 1 : 0;
                                int nAreas = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryCheckPartsArea) ? 1 : 0;
                                int nSpaces = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryCheckPartsMEPSpace) ? 1 : 0;
                                bItemHasCategory = (nRooms+nAreas+nSpaces) > 0;
                            }
                            else if (index == (int)EFilterCategory.kCategoryCurtainRelated)
                            {
                                int nWalls = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryWallCurtain) ? 1 : 0;
                                int nCurtainSlots = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryCurtainSlot) ? 1 : 0;
                                bItemHasCategory = ((nWalls + nCurtainSlots) > 0);
                            }
                            else if (index == (int)EFilterCategory.kCategoryTopographyRelated)
                            {
                                int nPLines = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryPropertyLine) ? 1 : 0;
                                int nSiteBorders = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategorySiteBorder) ? 1 : 0;
                                bItemHasCategory = ((nPLines + nSiteBorders) > 0);
                            }
                            else if (index == (int)EFilterCategory.kCategoryAreaRelated)
                            {
                                int nColAreas = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryColumnArea) ? 1 : 0;
                                int nFloorAreas = (bool)mbCheksFromSelection.getAt((int)EFilterCategory.kCategoryFloorArea) ? 1 : 0;
                                bItemHasCategory = ((nColAreas+nFloorAreas) > 0);
                            }

                            // A category missing from the selection is dropped when that option is
                            // on. Otherwise it is shown if it is checked in the data, or if
                            // unchecked categories are not hidden.
                            if ((bItemHasCategory == false) && bHideCategsNotAtSelection)
                            {
                                mNodesForCategory[index] = null;
                            }
                            else if (mCalculationTypeData[(EFilterCategory)index]  ||  !bHideUncheckedCategories)
                            {
                                BrxUiTreeNodeExtended node = new BrxUiTreeNodeExtended(eHandler.convertEnumItemToString(index));
                                if (node != null)
                                {
                                    node.Tag = index;
                                    mTreeView.Nodes.Add(node);
                                    mNodesForCategory[index] = node;
                                    
                                    // Plain categories always return kOk. A group returns another
                                    // status when none of its children got a node, and the empty
                                    // group node is then taken out again.
                                    if (addNodesForType((EFilterCategory)index, node, checkType) == ResultStatus.kOk)
                                    {
                                        bHasEntries = true;
                                    }
                                    else
                                    {
                                        mTreeView.Nodes.Remove(node);
                                        mNodesForCategory[index] = null;
                                    }
                                }
                            }
                            ++i;
                        }
                        while (i < count);
                    }

                    // When no category node survived, a single placeholder node without a check
                    // box is shown. getNodesCheckCount skips it, so both check buttons end up
                    // disabled and OK is refused on closing.
                    if (!bHasEntries)
                    {
                        BrxUiTreeNodeExtended node1 = new BrxUiTreeNodeExtended(resourceManager.getString("ScheduleFilter_NoEntryInTree"));
                        if (node1 != null)
                        {
                            node1.ShowCheckbox = false;
                            mTreeView.Nodes.Add(node1);
                            mbUpdating = false;
                        }
                        return;
                    }
                }
                
                // Second pass: each category that has a node gets its Checked value from the data.
                // This also overwrites the state that addNodesForSubitems gave group nodes.
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref enumIndexMainNodes);
                if (enumIndexMainNodes != null)
                {
                    int index = 0;
                    int count = enumIndexMainNodes.Count;
                    if (0 < count)
                    {
                        do
                        {
                            EFilterCategory enumIndex = (EFilterCategory)enumIndexMainNodes[index];
                            System.Windows.Forms.TreeNode node = getNode(enumIndex);
                            if (node != null)
                            {
                                node.Checked = mCalculationTypeData[enumIndex];
                            }
                            ++index;
                        }
                        while (index < count);
                    }
                    mbUpdating = false;
                }
            }
        }

        /// <summary>
        /// Only the listed group categories get child nodes, built by addNodesForSubitems. Every
        /// other category is a leaf and succeeds at once.
        /// </summary>
        private ResultStatus addNodesForType(EFilterCategory enumIndex, BrxUiTreeNodeExtended node, CheckType checkType)
        {
            switch (enumIndex)
            {
                case EFilterCategory.kCategoryCheckPart:
                case EFilterCategory.kCategoryCheckPartAndRelated:
                case EFilterCategory.kCategoryCurtainRelated:
                case EFilterCategory.kCategoryTopographyRelated:
                case EFilterCategory.kCategoryAreaRelated:
                    return addNodesForSubitems(enumIndex, node, checkType);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Check All is enabled when at least one counted node is unchecked, and Check None when at
        /// least one is checked. For example, two counted nodes with one checked enable both
        /// buttons.
        /// </summary>
        private void setButtonsEnableFlag()
        {
            int nChecks = 0;
            int nUnchecks = 0;
            getNodesCheckCount(mTreeView.Nodes, ref nChecks, ref nUnchecks);

            byte flag = (byte)((nUnchecks > 0) ? 1 : 0);
            mButtonCheckAll.Enabled = (flag != 0);

            flag = (byte)((nChecks > 0) ? 1 : 0);
            mButtonCheckNone.Enabled = (flag != 0);
        }

        /// <summary>
        /// Resets both counters and then walks the nodes recursively. Child totals go into fresh
        /// locals because each recursive call zeroes the counters it receives. A node whose check
        /// box is hidden is skipped together with its whole subtree.
        /// </summary>
        private ResultStatus getNodesCheckCount(System.Windows.Forms.TreeNodeCollection nodes, ref int @checked, ref int @unchecked)
        {
            @unchecked = 0;
            @checked = 0;

            int index = 0;
            int nodeCnt = nodes.Count;
            if (0 < nodeCnt)
            {
                do
                {
                    System.Windows.Forms.TreeNode node = nodes[index];
                    if (node != null)
                    {
                        BrxUiTreeNodeExtended treeNodeExtended1 = node as BrxUiTreeNodeExtended;
                        if ((treeNodeExtended1 == null || treeNodeExtended1.ShowCheckbox))
                        {
                            if (node.Checked)
                            {
                                ++@checked;
                            }
                            else
                            {
                                ++@unchecked;
                            }

                            int childChecked = 0;
                            int childUnchecked = 0;
                            getNodesCheckCount(node.Nodes, ref childChecked, ref childUnchecked);
                            @checked += childChecked;
                            @unchecked += childUnchecked;
                        }
                    }
                    ++index;
                }
                while (index < nodeCnt);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets a node to checked when at least one direct child is checked, and to unchecked when
        /// none is. It then climbs to the parent only while that parent is a top-level node (Tag
        /// &gt;= 0). For example, a group with children A checked and B unchecked becomes checked.
        /// </summary>
        private void updateMainNode(System.Windows.Forms.TreeNode clickedNode)
        {
            if ((clickedNode != null)  &&  (clickedNode.Nodes != null)  &&  !Module1.mAfterCheckOccuring1) 
            {
                bool bNewCheck = false;

                int index = 0;
                if (0 < clickedNode.Nodes.Count)
                {
                    do
                    {
                        if (clickedNode.Nodes[index].Checked)
                        {
                            bNewCheck = true;
                            break;
                        }
                        ++index;
                    }
                    while (index < clickedNode.Nodes.Count);
                }

                // Raised around the assignment so that any nested updateMainNode call triggered by
                // it returns at once.
                Module1.mAfterCheckOccuring1 = true;

                clickedNode.Checked = bNewCheck;

                Module1.mAfterCheckOccuring1 = false;

                if (clickedNode.Parent != null  &&  (int)clickedNode.Parent.Tag >= 0)
                {
                    updateMainNode(clickedNode.Parent);
                }
            }
        }

        /// <summary>
        /// Copies the clicked node's state to all of its descendants, depth first. The AfterCheck
        /// events these assignments raise are ignored because the handler has already set its guard
        /// flag.
        /// </summary>
        private void updateSubNodes(System.Windows.Forms.TreeNode clickedNode)
        {
            int index = 0;
            if (0 < clickedNode.Nodes.Count)
            {
                do
                {
                    System.Windows.Forms.TreeNode node = clickedNode.Nodes[index];
                    if (node != null)
                    {
                        node.Checked = clickedNode.Checked;
                        if (node.Nodes.Count > 0)
                        {
                            updateSubNodes(node);
                        }
                    }
                    ++index;
                }
                while (index < clickedNode.Nodes.Count);
            }
        }

        /// <summary>
        /// Removing with a new delegate works because .NET delegates compare equal when target and
        /// method match. Removing a handler that is not subscribed does nothing.
        /// </summary>
        private void toggleAfterCheck (bool bEnable)
        {
            if (bEnable)
            {
                this.mTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterCheck);
            }
            else
            {
                this.mTreeView.AfterCheck -= new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterCheck);
            }
        }

        /// <summary>
        /// Walks the nodes from last to first and sets or clears each one, recursing into children.
        /// Nodes with a hidden check box are skipped together with their subtree. Callers unwire
        /// AfterCheck first, so no propagation or rebuild runs for each node.
        /// </summary>
        private void toggleChecks(System.Windows.Forms.TreeNodeCollection nodes, CheckType checkType)
        {
            if (nodes != null)
            {
                int count = nodes.Count - 1;
                if (count >= 0)
                {
                    do
                    {
                        System.Windows.Forms.TreeNode node = nodes[count];
                        if (node != null)
                        {
                            BrxUiTreeNodeExtended treeNodeExtended1 = node as BrxUiTreeNodeExtended;
                            if ((treeNodeExtended1 == null || treeNodeExtended1.ShowCheckbox))
                            {
                                node.Checked = checkType == CheckType.kCheckAll ? true : false;
                                
                                toggleChecks(node.Nodes, checkType);
                            }
                        }
                        --count;
                    }
                    while (count >= 0);
                }
            }
        }

        /// <summary>
        /// Rebuilds the children of a group node from the categories listed under parentEnumIndex.
        /// The same two hide rules as for top-level nodes decide which children get nodes, and each
        /// child is tagged -1. A child that is itself a group gets its own subtree, and it is
        /// removed again if that subtree ends up empty.
        /// </summary>
        private ResultStatus addNodesForSubitems (EFilterCategory parentEnumIndex, BrxUiTreeNodeExtended node, CheckType checkType)
        {
            if (node == null)
            {
                return ResultStatus.kNullReference;
            }

            bool bHideCategsNotAtSelection = checkBoxHideCategsNotAtSelection.Checked;
            bool bHideUncheckedCategories = checkBoxHideUncheckedCategories.Checked;
            
            bool bChildAvailable = false;
            node.Nodes.Clear();

            BrxIntArray children = null;
            BrxBuildingbookFilterCategoryEnumHandleData eHandler = new BrxBuildingbookFilterCategoryEnumHandleData();
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(parentEnumIndex, ref children);
            if (children == null)
            {
                return ResultStatus.kNullReference;
            }

            int index = 0;
            int count = children.Count;

            if (0 < count)
            {
                bool bChildChecked = false;
                do
                {
                    int enumIndex = children[index];

                    // Within each iteration, this variable first holds the selection flag and then
                    // the stored check, so after the loop it holds the value computed for the last
                    // child visited.
                    bChildChecked = (bool)mbCheksFromSelection.getAt(enumIndex);
                    if ((bChildChecked == false)  &&  bHideCategsNotAtSelection)
                    {
                        mNodesForCategory[enumIndex] = null;
                    }
                    else
                    {
                        bChildChecked = mCalculationTypeData[(EFilterCategory)enumIndex];
                        if (bChildChecked  ||  !bHideUncheckedCategories)
                        {
                            BrxUiTreeNodeExtended node1 = new BrxUiTreeNodeExtended(eHandler.convertEnumItemToString(enumIndex));
                            if (node1 != null)
                            {
                                node1.Tag = -1;
                                node.Nodes.Add(node1);
                                mNodesForCategory[enumIndex] = node1;

                                if (addNodesForType((EFilterCategory)enumIndex, node1, checkType) == ResultStatus.kOk)
                                {
                                    bChildAvailable = true;
                                    if (node1.Checked)
                                    {
                                        bChildChecked = true;
                                    }
                                }
                                else
                                {
                                    node.Nodes.Remove(node1);
                                    mNodesForCategory[enumIndex] = null;
                                }
                            }
                        }
                    }
                    ++index;
                }
                while (index < count);

                // Success requires at least one kept child. Otherwise the result is kInvalidInput,
                // which makes the caller discard this group node.
                if (bChildAvailable)
                {
                    node.Checked = bChildChecked;
                    node.Expand();
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Returns the node mapped to a category, or null when the category has none or its index
        /// lies beyond the list. Before the first build the list is empty, so every lookup returns
        /// null.
        /// </summary>
        private System.Windows.Forms.TreeNode getNode (EFilterCategory index)
        {
            if (mTreeView.Nodes == null)
            {
                return null;
            }

            if ((int)index < mNodesForCategory.Count)
            {
                return mNodesForCategory[(int)index];
            }

            return null;
        }

        /// <summary>
        /// Resets the per-category presence flags to false, one per index from categAll_Result.
        /// With dialog filtering, each flag is copied from the selection filter. With graphical
        /// selection, the category of each selected element is marked, and elements that map to
        /// kNbr are skipped. Any other selection method leaves all flags false.
        /// </summary>
        private void getCheksFromSelection()
        {
            BrxBuildingBookCalculationTypeData calculationTypeData = mCalculationTypeData;
            if ((calculationTypeData != null) && (calculationTypeData.SelectionFilter != null))
            {
                mbCheksFromSelection.removeAll();
                mbCheksFromSelection.IsSorted = false;
                mbCheksFromSelection.UniqueItems = false;

                BrxIntArray parentNodes = null;
                BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref parentNodes);
                if (parentNodes != null)
                {
                    int count = parentNodes.Count;
                    if (0 < count)
                    {
                        do
                        {
                            mbCheksFromSelection.add(false);
                            --count;
                        }
                        while (count > 0);
                    }

                    if (mCalculationTypeData.SelectionFilter.SelectionMethod == BuildingBookSelectionMethod.kFilterElementsOnDialog)
                    {
                        BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref parentNodes);
                        if (parentNodes == null)
                        {
                            return;
                        }

                        int index2 = 0;
                        int count2 = parentNodes.Count;
                        if (0 < count2)
                        {
                            do
                            {
                                int enumIndex = parentNodes[index2];
                                mbCheksFromSelection.setAt(enumIndex, mCalculationTypeData.SelectionFilter[(EFilterCategory)enumIndex] ? true : false);
                                ++index2;
                            }
                            while (index2 < count2);
                        }
                    }
                    else if (mCalculationTypeData.SelectionFilter.SelectionMethod == BuildingBookSelectionMethod.kSelectGraphicallyInProject)
                    {
                        foreach (Autodesk.Revit.DB.Element element in mCalculationTypeData.SelectionFilter.SelectedElements)
                        {
                            if (element == null)
                            {
                                continue;
                            }

                            EFilterCategory filterCategory = BrxBuildingbookUtil.getElementFilterCategory(element);
                            if (filterCategory != EFilterCategory.kNbr)
                            {
                                mbCheksFromSelection.setAt ((int)filterCategory, true);
                            }
                        }
                    }

                    // The combined check-part group counts as present when any of its listed
                    // children is present. For example, if only one child's flag is true, the loop
                    // sets the group's flag and stops.
                    BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kCategoryCheckPartAndRelated, ref parentNodes);
                    if (parentNodes != null)
                    {
                        int index3 = 0;
                        int count3 = parentNodes.Count;
                        if (0 < count3)
                        {
                            while (index3 < count3)
                            {
                                bool  bItemHasCategory = (bool)mbCheksFromSelection.getAt(parentNodes[index3]);
                                if (bItemHasCategory)
                                {
                                    mbCheksFromSelection.setAt((int)EFilterCategory.kCategoryCheckPartAndRelated, true);
                                    break;
                                }
                                ++index3;
                            }
                        }
                    }
                }
            }
        }

        private void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// The nested try/finally blocks make each stage run even if an earlier one throws: first
        /// the designer components, then the base dialog, then the selection flag array.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeComponents();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((IDisposable)mbCheksFromSelection).Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private ResultStatus getDlgData()
        {
            BrxArray data = new BrxArray(false, false, -1);
            ((IDisposable)data).Dispose();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates and lays out the controls from the localized resources and wires the handlers,
        /// including AfterCheck. That is why setDataToDialog unwires and rewires AfterCheck. OK and
        /// Cancel set DialogResult, which FormClosing and dialogClosed read.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiScheduleEditFilter));
            this.groupBoxCalculatedQuantities = new System.Windows.Forms.GroupBox();
            this.checkBoxHideUncheckedCategories = new System.Windows.Forms.CheckBox();
            this.mBtnCollapseAll = new System.Windows.Forms.Button();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.mBtnExpandAll = new System.Windows.Forms.Button();
            this.checkBoxHideCategsNotAtSelection = new System.Windows.Forms.CheckBox();
            this.mButtonCheckNone = new System.Windows.Forms.Button();
            this.mButtonCheckAll = new System.Windows.Forms.Button();
            this.mTreeView = new Jalranix.BrxUi.BrxUiTreeViewExtended();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.toolTipImageButtons = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxCalculatedQuantities.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxCalculatedQuantities
            // 
            resources.ApplyResources(this.groupBoxCalculatedQuantities, "groupBoxCalculatedQuantities");
            this.groupBoxCalculatedQuantities.Controls.Add(this.checkBoxHideUncheckedCategories);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mBtnCollapseAll);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mBtnExpandAll);
            this.groupBoxCalculatedQuantities.Controls.Add(this.checkBoxHideCategsNotAtSelection);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mButtonCheckNone);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mButtonCheckAll);
            this.groupBoxCalculatedQuantities.Controls.Add(this.mTreeView);
            this.groupBoxCalculatedQuantities.Name = "groupBoxCalculatedQuantities";
            this.groupBoxCalculatedQuantities.TabStop = false;
            // 
            // checkBoxHideUncheckedCategories
            // 
            resources.ApplyResources(this.checkBoxHideUncheckedCategories, "checkBoxHideUncheckedCategories");
            this.checkBoxHideUncheckedCategories.Name = "checkBoxHideUncheckedCategories";
            this.checkBoxHideUncheckedCategories.UseVisualStyleBackColor = true;
            this.checkBoxHideUncheckedCategories.CheckedChanged += new System.EventHandler(this.checkBoxHideUncheckedCategories_CheckedChanged);
            // 
            // mBtnCollapseAll
            // 
            this.mBtnCollapseAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnCollapseAll, "mBtnCollapseAll");
            this.mBtnCollapseAll.ImageList = this.bitBtnImgList;
            this.mBtnCollapseAll.Name = "mBtnCollapseAll";
            this.toolTipImageButtons.SetToolTip(this.mBtnCollapseAll, resources.GetString("mBtnCollapseAll.ToolTip"));
            this.mBtnCollapseAll.UseVisualStyleBackColor = true;
            this.mBtnCollapseAll.Click += new System.EventHandler(this.mBtnCollapseAll_Click);
            // 
            // bitBtnImgList
            // 
            this.bitBtnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bitBtnImgList.ImageStream")));
            System.Drawing.Color color4 = System.Drawing.Color.Transparent;
            this.bitBtnImgList.TransparentColor = color4;
            this.bitBtnImgList.Images.SetKeyName(0, "items_del.png");
            this.bitBtnImgList.Images.SetKeyName(1, "expand.bmp");
            // 
            // mBtnExpandAll
            // 
            this.mBtnExpandAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnExpandAll, "mBtnExpandAll");
            this.mBtnExpandAll.ImageList = this.bitBtnImgList;
            this.mBtnExpandAll.Name = "mBtnExpandAll";
            this.toolTipImageButtons.SetToolTip(this.mBtnExpandAll, resources.GetString("mBtnExpandAll.ToolTip"));
            this.mBtnExpandAll.UseVisualStyleBackColor = true;
            this.mBtnExpandAll.Click += new System.EventHandler(this.mBtnExpandAll_Click);
            // 
            // checkBoxHideCategsNotAtSelection
            // 
            resources.ApplyResources(this.checkBoxHideCategsNotAtSelection, "checkBoxHideCategsNotAtSelection");
            this.checkBoxHideCategsNotAtSelection.Name = "checkBoxHideCategsNotAtSelection";
            this.checkBoxHideCategsNotAtSelection.UseVisualStyleBackColor = true;
            this.checkBoxHideCategsNotAtSelection.CheckedChanged += new System.EventHandler(this.checkBoxHideCategsNotAtSelection_CheckedChanged);
            // 
            // mButtonCheckNone
            // 
            resources.ApplyResources(this.mButtonCheckNone, "mButtonCheckNone");
            this.mButtonCheckNone.Name = "mButtonCheckNone";
            this.mButtonCheckNone.UseVisualStyleBackColor = true;
            this.mButtonCheckNone.Click += new System.EventHandler(this.mButtonCheckNone_Click);
            // 
            // mButtonCheckAll
            // 
            resources.ApplyResources(this.mButtonCheckAll, "mButtonCheckAll");
            this.mButtonCheckAll.Name = "mButtonCheckAll";
            this.mButtonCheckAll.UseVisualStyleBackColor = true;
            this.mButtonCheckAll.Click += new System.EventHandler(this.mButtonCheckAll_Click);
            // 
            // mTreeView
            // 
            resources.ApplyResources(this.mTreeView, "mTreeView");
            this.mTreeView.CheckBoxes = true;
            this.mTreeView.Name = "mTreeView";
            this.mTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterCheck);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // BrxUiDialogBbiScheduleEditFilter
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBoxCalculatedQuantities);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrxUiDialogBbiScheduleEditFilter";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrxUiDialogBbiScheduleEditFilter_FormClosing);
            this.groupBoxCalculatedQuantities.ResumeLayout(false);
            this.groupBoxCalculatedQuantities.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// AfterCheck is unwired so that checking every node neither propagates nor rebuilds the
        /// tree node by node. The buttons are re-evaluated once at the end.
        /// </summary>
        private void mButtonCheckAll_Click(object sender, EventArgs e)
        {
            toggleAfterCheck(false);

            updateTreeItems(false, CheckType.kCheckAll);
            toggleChecks(mTreeView.Nodes, CheckType.kCheckAll);

            toggleAfterCheck(true);
            setButtonsEnableFlag();
        }

        private void mButtonCheckNone_Click(object sender, EventArgs e)
        {
            toggleAfterCheck(false);
            
            toggleChecks(mTreeView.Nodes, CheckType.kCheckNone);
            // With unchecked categories hidden, the cleared checks are first written into the
            // data, and the rebuild then drops the categories that are now unchecked.
            if (checkBoxHideUncheckedCategories.Checked)
            {
                getDataFromDialog();
                updateTreeItems(true, CheckType.kCheckNone);
            }
            
            toggleAfterCheck(true);
            setButtonsEnableFlag();
        }
        
        /// <summary>
        /// Ignores events raised while the tree is rebuilt (mbUpdating) and those raised by its own
        /// Checked assignments (the shared flag). A node with children pushes its state down and
        /// then refreshes its parent when that parent is top-level. A leaf refreshes its parent
        /// group. For example, unchecking the last checked child clears its group, and with
        /// unchecked categories hidden, the rebuild then removes both.
        /// </summary>
        private void mTreeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (!mbUpdating)
            {
                if (!Module1.mAfterCheckOccuring2)
                {
                    Module1.mAfterCheckOccuring2 = true;
                    if (e.Node.Nodes.Count > 0)
                    {
                        updateSubNodes(e.Node);
                        if (e.Node.Parent != null  &&  (int)e.Node.Parent.Tag >= 0)
                        {
                            updateMainNode(e.Node.Parent);
                        }
                    }
                    else
                    {
                        updateMainNode(e.Node.Parent);
                    }

                    if (checkBoxHideUncheckedCategories.Checked)
                    {
                        getDataFromDialog();
                        updateTreeItems(true, CheckType.kCheckNone);
                    }
                    setButtonsEnableFlag();
                    Module1.mAfterCheckOccuring2 = false;
                }
            }
        }

        /// <summary>
        /// After expanding, EnsureVisible on the first node scrolls the tree back to its top.
        /// Collapse All below does the same.
        /// </summary>
        private void mBtnExpandAll_Click(object sender, EventArgs e)
        {
            this.mTreeView.ExpandAll();
            if ((this.mTreeView.Nodes != null) && (mTreeView.Nodes.Count > 0))
            {
                mTreeView.Nodes[0].EnsureVisible();
            }
        }

        private void mBtnCollapseAll_Click(object sender, EventArgs e)
        {
            this.mTreeView.CollapseAll();
            if ((this.mTreeView.Nodes != null)  &&  (this.mTreeView.Nodes.Count > 0))
            {
                this.mTreeView.Nodes[0].EnsureVisible();
            }
        }

        private void checkBoxHideCategsNotAtSelection_CheckedChanged(object sender, EventArgs e)
        {
            if (!mbUpdating)
            {
                // The current checks are saved into the data first, because the rebuild reads them
                // from there. Without this, edits made since the last save would be lost.
                getDataFromDialog();
                updateTreeItems(true, CheckType.kNone);
                setButtonsEnableFlag();
            }
        }

        private void checkBoxHideUncheckedCategories_CheckedChanged(object sender, EventArgs e)
        {
            if (!mbUpdating)
            {
                // Same sequence as the other hide option: save the checks, rebuild under the new
                // rule, then recompute the buttons.
                getDataFromDialog();
                updateTreeItems(true, CheckType.kNone);
                setButtonsEnableFlag();
            }
        }

        private void BrxUiDialogBbiScheduleEditFilter_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Check None is disabled exactly when setButtonsEnableFlag counted no checked node, so
            // OK with nothing selected is cancelled and explained in a task dialog. Without module
            // resources, the close goes ahead.
            if ((this.DialogResult == System.Windows.Forms.DialogResult.OK)  &&  !mButtonCheckNone.Enabled)
            {
                BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
                if (resourceManager != null)
                {
                    string taskDialogTitle = resourceManager.getString("TaskDialog_Title_Empty_ScheduleCategory");
                    string taskDialogMainInstruction = resourceManager.getString("TaskDialog_MainInstr_Empty_ScheduleCategory");
                    BrxUiManager.instance().showTaskDialog_Instruction((BrxUiManager.instance().getCurrentDialog()), taskDialogTitle, taskDialogMainInstruction, TaskDialogButtons.kOk);
                    e.Cancel = true;
                }
            }
        }
    }
}
