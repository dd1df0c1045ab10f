/*
 * Handles the results dialog's user events and keeps its controls in step with each other.
 * Selecting a category in the tree first stores the filter conditions typed for the category being
 * left. It then reloads the results grid with the new category's quantity data, rebuilds the level
 * combos and writes that category's stored filter back into the controls. Each of the two filter
 * condition rows is driven by its field combo, which refills the row's operator and value lists
 * from the grid property of the same name; pressing Filter runs both conditions against the grid.
 * mCurrentFilterCategory and mFilters are the shared state: when the category is zero or above it
 * indexes mFilters, and closing the form writes the controls back into that entry.
 */
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
	public partial class BrxUiDialogBbiViewResults : BrxUiDialog, Jalranix.BrxData.BrxProperties.BrxIDataPropertiesEditor
	{
        #region UI Events

        /// <summary>
        /// Highlights from the grid's selected rows. canRunHighlight(false) requires a chosen
        /// highlight method and at least one selected row, and mbHighlightFromGrid is set before
        /// startHighlight so the grid is marked as the source.
        /// </summary>
        private void btnQuantitiesHighlight_Click(object sender, EventArgs e)
        {
            if (canRunHighlight(false))
            {
                mbHighlightFromGrid = true;
                startHighlight();
            }
        }

        /// <summary>
        /// Forwards to the grid's menu handler with the expand-all item. Each of these toolbar
        /// handlers does nothing while mGridBbi is null.
        /// </summary>
        private void mBtnExpandAll_Click(object sender,EventArgs e)
        {
            if(mGridBbi != null)
                mGridBbi.OnMenuItemClick(Jalranix.BrxEnums.MenuItems.kExpandAll);
        }

        private void mBtnCollapseAll_Click(object sender,EventArgs e)
        {
            if(mGridBbi != null)
                mGridBbi.OnMenuItemClick(Jalranix.BrxEnums.MenuItems.kCollapseAll);
        }

        private void mBtnGoToElement_Click(object sender,EventArgs e)
        {
            if(mGridBbi != null)
                mGridBbi.OnMenuItemClick(Jalranix.BrxEnums.MenuItems.kGoToElement);
        }

        private void mBtnGoToHost_Click(object sender,EventArgs e)
        {
            if(mGridBbi != null)
                mGridBbi.OnMenuItemClick(Jalranix.BrxEnums.MenuItems.kGoToHostElement);
        }

        private void tabCtrl_Selected(object sender, TabControlEventArgs e)
        {
            // After building the dialog a second selection event will be raised: the lib
            // selects the first tab page in the tab ctrl twice. This ugly bug fix ensures
            // that calcQnt is always selected by default.
            if (mbTabControlBugHandling == false)
            {
                // Only a switch to the material totals tab rebuilds the project summary grid;
                // selecting any other tab leaves it as it is.
                if (tabCtrl.SelectedTab != tabCalcQnt &&
                    tabCtrl.SelectedTab == tabMatTotals)
                {
                    updateProjectSummaryGrid();
                }
            }
        }

        /// <summary>
        /// Reloads the dialog for the category of the selected node, and the order of steps
        /// matters. The filter controls are first saved into the entry of the category being left,
        /// and the grid's view state for that category is captured. Only after that is
        /// mCurrentFilterCategory switched. Then the new data are loaded, the level combos rebuilt,
        /// the controls updated, and the new category's stored filter written back into the
        /// controls.
        /// </summary>
        private void mTreeCategory_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Ignores selection events raised while the dialog is still being built.
            if (mbInitialized == false)
                return;

            // A node without Tag data, or whose Tag is not category tree data (checked below),
            // carries no category and leaves the dialog unchanged.
            if (e.Node == null || e.Node.Tag == null)
                return;

            var catNodeInfo = e.Node.Tag as BrxUiBuildingBookCategoryTreeData;
            if (catNodeInfo != null)
            {
                // Drops the previous category's quantity data so that getDlgData, or the tree
                // lookup below, starts from an empty list.
                mSelectedTreeData.removeAll();
                mSelectedTreeData.DefaultData = null;

                // save filter set
                if (mCurrentFilterCategory >= 0)
                {
                    // Writes the current control values into the stored set of the category being
                    // left. The enum value serves as the index into mFilters, so negative
                    // categories are skipped.
                    var pFilterSet = mFilters[(int)mCurrentFilterCategory];
                    getFilterSetFromDlg(ref pFilterSet);
                }

                // If this resource manager, the edited calculation type or the second resource
                // manager is missing, the handler stops here with mSelectedTreeData already
                // emptied and the grid unchanged.
                var resMgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBrxBase);
                if (resMgr != null)
                {
                    var calcContext = BrxBuildingBookManager.instance().CalculationContextData;

                    var pCalcType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
                    if (pCalcType != null)
                    {
                        // Points the shared calculation context at the type being edited before
                        // any data are loaded for the grid.
                        calcContext.CurrentCalculationType = pCalcType;
                        bool bTreeNodeSelected = false;

                        BrxDataGridViewState state = null;
                        BrxBuildingbookElementCategoryEnumHandleData handle = new BrxBuildingbookElementCategoryEnumHandleData();
                        var convMgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
                        if (convMgr != null)
                        {
                            // save state of the grid if filter is applied.
                            var pFilter = mCurrentFilterCategory;
                            if (pFilter != EFilterCategory.kBrxEnumNotDefined)
                            {
                                // Fills the state object that getGrdState returns for the old
                                // category with the grid's current view state, before the category
                                // changes.
                                state = getGrdState(pFilter);
                                if (state != null)
                                    mGridBbi.getDataGridViewState(ref state);
                            }

                            // Update grid if the tree node in the left column was selected
                            mCurrentFilterCategory = catNodeInfo.FilterCategory;

                            getDlgData();

                            // the below case gets hit when multiple selection occurs in the tree control
                            // this happens when you op + left click a node adding it to the selection
                            // or you op + right click a node gathering mulitple set of data.
                            if (treeHasMultiSelection(false))
                            {
                                // Several nodes are selected: the grid is emptied and the category
                                // becomes the multi-selection value, which
                                // updateDialogAfterTreeSelection then works with.
                                // bTreeNodeSelected stays false in this branch.
                                mGridBbi.clear(false);

                                mCurrentFilterCategory = EFilterCategory.kBrxFilterCategoryMultiSelection;

                                updateDialogAfterTreeSelection();
                            }
                            else
                            {
                                // if mSelectedTreeData wasn't loaded by getDlgData() then load it from tree
                                if (mSelectedTreeData == null || mSelectedTreeData.size() <= 0)
                                    getCurrentQuantityDataArrayFromTree(false);

                                // Try to restore the grid
                                if (mSelectedTreeData != null && mSelectedTreeData.size() > 0)
                                {
                                    // A single node is selected: the grid is filled from its
                                    // quantity data. bTreeNodeSelected becomes true only when data
                                    // were found; it is passed to updateControls, and its negation
                                    // is passed as modeGrids to setFilterSetToDlg.
                                    updateGridCtrl(mSelectedTreeData);

                                    if (mSelectedTreeData.size() > 0)
                                        bTreeNodeSelected = true;
                                }
                                else
                                {
                                    mGridBbi.clear(false);
                                }

                                // Clears the grid's empty-text message in the single-node case,
                                // whether or not data were found.
                                mGridBbi.MessageWhenEmpty = "";
                            }

                            // Show all levels If the grid has multiple levels
                            cmbFilterLevel.clear();
                            cmbFilterLevel2.clear();
                            // With grid level 1 or more, both combos list All, Level 1 and Level
                            // 2, so index 0 means All. Otherwise each holds a single blank item
                            // and both are disabled. They are cleared just before this, so
                            // repeated selections don't stack items.
                            if (mGridBbi.Level >= 1)
                            {
                                cmbFilterLevel.Items.Add(resMgr.getString("Filter_GridLevel_All"));
                                cmbFilterLevel2.Items.Add(resMgr.getString("Filter_GridLevel_All"));
                                cmbFilterLevel.Items.Add(resMgr.getString("Filter_GridLevel_Level1"));
                                cmbFilterLevel2.Items.Add(resMgr.getString("Filter_GridLevel_Level1"));
                                cmbFilterLevel.Items.Add(resMgr.getString("Filter_GridLevel_Level2"));
                                cmbFilterLevel2.Items.Add(resMgr.getString("Filter_GridLevel_Level2"));
                            }
                            else
                            {
                                cmbFilterLevel.Items.Add(" ");
                                cmbFilterLevel2.Items.Add(" ");
                                cmbFilterLevel.Enabled = false;
                                cmbFilterLevel2.Enabled = false;
                            }
                            // Index 0 is valid in both branches because each one adds at least one
                            // item.
                            cmbFilterLevel.SelectedIndex = 0;
                            cmbFilterLevel2.SelectedIndex = 0;


                            // control filter and change state
                            updateControls(bTreeNodeSelected);

                            // apply filter data after state change
                            var pCategory = mCurrentFilterCategory;
                            if (pCategory >= 0)
                            {
                                // When no node data were loaded, modeGrids is true and the stored
                                // fields are matched by their saved index; otherwise they are
                                // matched by name among the fields the combo now lists.
                                var modeGrids = !bTreeNodeSelected;
                                setFilterSetToDlg(mFilters[(int)pCategory], modeGrids);
                            }


                            // Project summary grid
                            updateProjectSummaryGrid();

                            // Update the element count
                            updateElementCount();

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deselecting reloads through the same path as selecting, with the deselected node passed
        /// as e.Node.
        /// </summary>
        private void mTreeCategory_AfterDeselect(object sender, TreeViewEventArgs e)
        {
            mTreeCategory_AfterSelect(sender, e);
        }


        /// <summary>
        /// Expanding or collapsing a node only refreshes the tree-related control states; the grid
        /// is not reloaded.
        /// </summary>
        private void mTreeCategory_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            updateTreeControlStates();
        }

        private void mTreeCategory_AfterExpand(object sender, TreeViewEventArgs e)
        {
            updateTreeControlStates();
        }

        private void mnuTreeExpand_Click(object sender, EventArgs e)
        {
            if (mTreeCategory.SelectedNodes != null)
            {
                // Expands each selected node together with all its descendants. SelectedNodes is
                // the tree's own array type, so it is walked by index with size() and getAt().
                for (int i = 0; i < mTreeCategory.SelectedNodes.size(); i++)
                {
                    var pNode = mTreeCategory.SelectedNodes.getAt(i) as TreeNode;
                    if (pNode != null)
                        pNode.ExpandAll();
                }
            }
        }

        private void mnuTreeCollapse_Click(object sender, EventArgs e)
        {

            if (mTreeCategory.SelectedNodes != null)
            {
                // Collapses each selected node; entries that are not TreeNode objects are skipped.
                for (int i = 0; i < mTreeCategory.SelectedNodes.size(); i++)
                {
                    var pNode = mTreeCategory.SelectedNodes.getAt(i) as TreeNode;
                    if (pNode != null)
                        pNode.Collapse();
                }
            }
        }

        private void cmbHighlightType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted fires only for user choices, not for SelectedIndex set in
            // code. The chosen index is kept, and the density track bar is enabled or disabled for
            // the new method.
            mHighlightMethodSelected = cmbHighlightType.SelectedIndex;
            updateTrackBarState();
        }

        /// <summary>
        /// Rebuilds the first condition from the chosen field. Index 0 is the entry that turns
        /// filtering off: it disables both condition rows and the filter buttons, resets the second
        /// field to index 0 and removes the grid's filter. Any other field enables the row and the
        /// second field, then lists the values and operators of the grid property with the same
        /// name.
        /// </summary>
        private void cmbFilterField_SelectedIndexChanged(object sender, EventArgs e)
        {
            BrxArray values = null;

            // Because the lists are cleared first, a field with no matching property leaves both
            // the operator list and the value list empty.
            cmbFilterOperator.clear();
            cmbFilterValue.clear();
            cmbFilterValue.Text = "";

            string sField = cmbFilterField.Text;
            // An empty field text changes nothing beyond clearing the lists.
            if (!String.IsNullOrEmpty(sField))
            {
                if (cmbFilterField.SelectedIndex == 0)
                {
                    cmbFilterOperator.Enabled = false;
                    cmbFilterValue.Enabled = false;
                    cmbFilterLevel.Enabled = false;
                    cmbFilterField2.Enabled = false;
                    cmbFilterOperator2.Enabled = false;
                    cmbFilterValue2.Enabled = false;
                    cmbFilterLevel2.Enabled = false;
                    cmbFilterField2.SelectedIndex = 0;
                    cmbFilterOperator2.clear();
                    cmbFilterValue2.Text = " ";
                    btnFilter.Enabled = false;
                    btnResetFilter.Enabled = false;
                    // Removes the filter from the grid at once, without waiting for the Filter
                    // button.
                    mGridBbi.resetFilter();
                    updateFilterButtonImage(8); // add image
                }
                else
                {
                    cmbFilterOperator.Enabled = true;
                    cmbFilterValue.Enabled = true;

                    // The level combo is enabled only when the grid has levels; otherwise it keeps
                    // the single blank item set on tree selection.
                    if (mGridBbi.Level >= 1)
                        cmbFilterLevel.Enabled = true;

                    cmbFilterField2.Enabled = true;
                    btnFilter.Enabled = true;
                    btnResetFilter.Enabled = true;

                    var operatorEnumHandle = new BrxFilterOperatorEnumHandleData();

                    // The property is found by the field's displayed text, so the field items must
                    // match the grid's property names. An unknown name leaves both lists empty and
                    // the button image unchanged.
                    var pArrayArr = mGridBbi.getPropertyArrayArray();

                    // The values array is disposed at the end of the block; the combo keeps only
                    // the strings that were copied into it.
                    using (values = new BrxArray())
                    {
                        BrxIntArray ops = new BrxIntArray();
                        var pProp = pArrayArr.getPropertyByName(sField, "");
                        if (pProp != null)
                        {
                            var allValues = values;
                            pProp.getAllValues(ref allValues);

                            // Entries that are not strings are skipped, so only text values become
                            // choices; the first one is preselected.
                            for (int i = 0; i < values.size(); i++)
                            {
                                var pString = values.getAt(i) as string;
                                if (pString != null)
                                    cmbFilterValue.Items.Add(pString);
                            }

                            if (cmbFilterValue.Items.Count > 0)
                                cmbFilterValue.SelectedIndex = 0;

                            var allOps = ops;
                            pProp.getFilterOperators(ref allOps);

                            // Each operator enum value is converted to its display text, and
                            // values without a text are left out. For example, three operators
                            // with one untranslatable value give two items, and the first is
                            // preselected.
                            for (int i = 0; i < ops.Count; i++)
                            {
                                var pOpString = operatorEnumHandle.convertEnumItemToString(ops[i]);
                                if (pOpString != null)
                                    cmbFilterOperator.Items.Add(pOpString);
                            }

                            if (cmbFilterOperator.Items.Count > 0)
                                cmbFilterOperator.SelectedIndex = 0;

                            updateFilterButtonImage(9); // edit image
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the first field handler but for the second condition. The difference is index
        /// 0: here it only disables this row's operator, value and level, and leaves the grid's
        /// filter and the buttons alone.
        /// </summary>
        private void cmbFilterField2_SelectedIndexChanged(object sender, EventArgs e)
        {
            BrxArray values = null;

            cmbFilterOperator2.clear();
            cmbFilterValue2.clear();
            cmbFilterValue2.Text = "";

            string sField = cmbFilterField2.Text;

            if (!string.IsNullOrEmpty(sField))
            {
                if (cmbFilterField2.SelectedIndex == 0)
                {
                    cmbFilterOperator2.Enabled = false;
                    cmbFilterValue2.Enabled = false;
                    cmbFilterLevel2.Enabled = false;
                }
                else
                {
                    cmbFilterOperator2.Enabled = true;
                    cmbFilterValue2.Enabled = true;

                    if (mGridBbi.Level >= 1)
                        cmbFilterLevel2.Enabled = true;

                    var operatorEnumHandle = new BrxFilterOperatorEnumHandleData();

                    var pArrayArr = mGridBbi.getPropertyArrayArray();

                    using (values = new BrxArray())
                    {
                        BrxIntArray ops = new BrxIntArray();
                        var pProp = pArrayArr.getPropertyByName(sField, "");
                        if (pProp != null)
                        {
                            var allValues = values;
                            pProp.getAllValues(ref allValues);

                            for (int i = 0; i < values.size(); i++)
                            {
                                var pString = values.getAt(i) as string;
                                if (pString != null)
                                    cmbFilterValue2.Items.Add(pString);
                            }

                            if (cmbFilterValue2.Items.Count > 0)
                                cmbFilterValue2.SelectedIndex = 0;

                            var allOps = ops;
                            pProp.getFilterOperators(ref allOps);

                            for (int i = 0; i < ops.Count; i++)
                            {
                                var pOpString = operatorEnumHandle.convertEnumItemToString(ops[i]);
                                if (pOpString != null)
                                    cmbFilterOperator2.Items.Add(pOpString);
                            }

                            if (cmbFilterOperator2.Items.Count > 0)
                                cmbFilterOperator2.SelectedIndex = 0;

                            updateFilterButtonImage(9); // edit image
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies or removes the grid filter and records the outcome in the current category's
        /// stored set. setFilterSetToDlg later reads that record to pick the button image.
        /// </summary>
        private void btnFilter_Click(object sender, EventArgs e)
        {
            // applyFilter fills this with the number of the condition that failed. A value of 1
            // focuses the first value box; any other value focuses the second.
            int outBrokenConditionIndex = 0;
            if (cmbFilterField.SelectedIndex == 0)  // "Reset Filter"
            {
                mGridBbi.resetFilter();
                updateFilterButtonImage(8); // add image
                var pCat = mCurrentFilterCategory;

                // Only categories from 0 through kBrxDocumentName have a stored set in mFilters;
                // any other category records nothing.
                if (pCat >= 0 && pCat <= EFilterCategory.kBrxDocumentName)
                    mFilters[(int)pCat].Applied = false; // control button state.
            }
            else
            {
                // A fresh set is read from the controls for this call and disposed afterwards. The
                // category's stored set changes only in its Applied flag.
                using (var pFilterSet = new BrxPropertyFilterSet())
                {
                    var filterSet = pFilterSet;
                    getFilterSetFromDlg(ref filterSet);


                    ResultStatus res = mGridBbi.applyFilter(pFilterSet, ref outBrokenConditionIndex);

                    // kInvalidInput and kBrxStatusTooFewSegments count as applied, just like kOk.
                    // Any other status leaves Applied as it was and moves focus to the value box
                    // of the failing condition.
                    if (res == ResultStatus.kOk
                        || res == ResultStatus.kInvalidInput
                        || res == ResultStatus.kBrxStatusTooFewSegments)
                    {
                        var pCat = mCurrentFilterCategory;

                        if (pCat >= 0 && pCat <= EFilterCategory.kBrxDocumentName)
                            mFilters[(int)pCat].Applied = true;
                        updateFilterButtonImage(10);
                    }
                    else
                    {
                        // focus the value of the condition that could not be applied
                        if (outBrokenConditionIndex == 1)
                            cmbFilterValue.Focus();
                        else
                            cmbFilterValue2.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike choosing index 0 and pressing Filter, this leaves the category's Applied flag and
        /// the condition controls as they are.
        /// </summary>
        private void bntResetFilter_Click(object sender, System.EventArgs e)
        {
            mGridBbi.resetFilter();
            updateFilterButtonImage(8); // add image
        }

        /// <summary>
        /// Each edit of a condition control switches the button to the edit image. The image
        /// changes again only when the filter is applied or reset, or when a category's stored set
        /// is shown.
        /// </summary>
        private void cmbFilterOperator_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterOperator2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterValue_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterValue2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterValue_TextChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterValue2_TextChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterLevel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void cmbFilterLevel2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateFilterButtonImage(9); // edit image
        }

        private void btnProjSummaryExpandAll_Click(object sender, EventArgs e)
        {
            // Acts on the project summary grid only; the results grid's expand and collapse
            // buttons are separate.
            grdProjectSummary.expandAll();
        }

        private void btnProjSummaryCollapseAll_Click(object sender, EventArgs e)
        {
            grdProjectSummary.collapseAll();
        }

        /// <summary>
        /// Runs before disposal. mbTreeStateSaved lets the next Shown event restore the tree state,
        /// and the filter controls are written into the current category's stored set, as on a tree
        /// change.
        /// </summary>
        private void BrxUiDialogBbiViewResults_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save the dlg state before closing
            mTreeCategory.saveState();
            mbTreeStateSaved = true;

            // save filter set
            if (mCurrentFilterCategory >= 0)
            {
                var pFilterSet = mFilters[(int)mCurrentFilterCategory];
                getFilterSetFromDlg(ref pFilterSet);
            }
        }

        /// <summary>
        /// Restores the tree only when a previous close saved it, then sets the toggle button text
        /// from mbExpanded. Without the resource manager, neither the text nor the grid's color
        /// setting is applied.
        /// </summary>
        private void BrxUiDialogBbiViewResults_Shown(object sender, EventArgs e)
        {
            if (mbTreeStateSaved)
                mTreeCategory.restoreState();

            var resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

            if (resMgr != null)
            {
                if (mbExpanded)
                {
                    mBtnExpandCollapse.Text = resMgr.getString("UiViewResults_ToggleButton_Collapse");
                }
                else
                {
                    mBtnExpandCollapse.Text = resMgr.getString("UiViewResults_ToggleButton_Expand");
                }

                // initialize these values after control is completely loaded.
                mGridBbi.UserAlternateColors = chkShowGridOverrideDifferentColor.Checked;
            }

        }

        private void cmbUseView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The view at the same index in mViews supplies the display-style text; it is written
            // only when it differs from what the box shows.
            var viewData = mViews[cmbUseView.SelectedIndex];

            if (viewData != null && String.Compare(mCmbViewDisplayStyle.Text, viewData.displayStyleForUi) != 0)
                mCmbViewDisplayStyle.Text = viewData.displayStyleForUi;
        }

        private void chkHideEmptyNodes_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on every toggle of the check box, passing its new state and 0 to the tree.
            mTreeCategory.filterByDisplayedNumber(chkHideEmptyNodes.Checked, 0);
        }

        private void mCmbTreeFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mbInitialized)
            {
                // Filtering by discipline or by document shows three tree levels; every other
                // filter shows four. The tree and the element count are rebuilt only once the
                // dialog is initialized, but the chosen index is stored in mOldTreeCategoryFilter
                // either way.
                if ((mCmbTreeFilter.SelectedIndex != (int)BrxBuildingBookCategoryTreeFilter.BrxBookFilterByDiscipline) &&
                     mCmbTreeFilter.SelectedIndex != (int)BrxBuildingBookCategoryTreeFilter.BrxBookFilterByDocument)
                {
                    mTreeCategory.VisibleLevels = 4;
                }
                else
                {
                    mTreeCategory.VisibleLevels = 3;
                }

                // Update the tree to reflect the new filter.
                updateTreeItems();
                updateElementCount();
            }
            mOldTreeCategoryFilter = mCmbTreeFilter.SelectedIndex;

        }

        private void mBtnExpandTree_Click(object sender, EventArgs e)
        {
            // ExpandAllExt is the tree's own expand method, used here instead of the standard
            // ExpandAll.
            mTreeCategory.ExpandAllExt();
        }

        private void mBtnCollapseTree_Click(object sender, EventArgs e)
        {
            mTreeCategory.CollapseAll();
        }

        private void mBtnExpandCollapse_Click(object sender, EventArgs e)
        {
            var resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

            if (resMgr != null)
            {
                // toggleCollapse runs first, so the text follows the new mbExpanded: the Collapse
                // text when expanded, the Expand text otherwise. Without the resource manager the
                // toggle does not happen at all.
                toggleCollapse();

                if (mbExpanded == true)
                {
                       mBtnExpandCollapse.Text = resMgr.getString("UiViewResults_ToggleButton_Collapse");
                }
                else
                {
                       mBtnExpandCollapse.Text = resMgr.getString("UiViewResults_ToggleButton_Expand");
                }
            }
        }

        private void mBtnHighlightTreeItem_Click(object sender, EventArgs e)
        {
            // Highlights from the tree rather than the grid: this needs a highlight method and a
            // selected node, and clears mbHighlightFromGrid before startHighlight.
            if (canRunHighlight(true))
            {
                mbHighlightFromGrid = false;
                startHighlight();
            }
        }

        private void removeOverridesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The context-menu item runs the same handler as the remove-all button.
            mBtnRemoveAllOverrides_Click(sender, e);
        }


        private void mBtnSetOverride_Click(object sender, EventArgs e)
        {
            if (mGridBbi != null)
                mGridBbi.OnMenuItemClick(Jalranix.BrxEnums.MenuItems.kSetOverride);
        }

        private void mBtnRemoveOveride_Click(object sender, EventArgs e)
        {
            if (mGridBbi != null)
                mGridBbi.OnMenuItemClick(Jalranix.BrxEnums.MenuItems.kRemoveOverride);
        }

        private void mBtnRemoveAllOverrides_Click(object sender, EventArgs e)
        {
        }

        private void chkShowGridOverrideDifferentColor_CheckedChanged(object sender, EventArgs e)
        {
            mGridBbi.UserAlternateColors = chkShowGridOverrideDifferentColor.Checked;
            // Invalidate makes the grid repaint straight away with the changed colors.
            mGridBbi.Invalidate();
        }

        private void chkAutoHideSummaryColumns_CheckedChanged(object sender, EventArgs e)
        {
            // Passes true so the summary grid repaints after columns are hidden or shown.
            autoHideEmptyProjectSummaryColumns(true);
        }

        #endregion UI Events

        #region Dialog state helpers

        /// <summary>
        /// A highlight can run when a highlight method is chosen and something is selected: tree
        /// nodes (bFromTree) or rows of the results grid.
        /// </summary>
        private bool canRunHighlight(bool bFromTree)
        {
            // A negative index means no highlight method is chosen.
            if (cmbHighlightType.SelectedIndex < 0)
                return false;
            if (bFromTree)
                return mTreeCategory.SelectedNode != null;
            if (mGridBbi == null)
                return false;
            BrxIntSortedArray selRows = null;
            // If getSelectedRows does not set selRows, it stays null and counts as no selection.
            mGridBbi.getSelectedRows(ref selRows);
            return selRows != null && selRows.Count > 0;
        }

        /// <summary>
        /// The hatch density track bar applies only to methods that hatch faces, so it is
        /// disabled for volume and element highlights.
        /// </summary>
        private void updateTrackBarState()
        {
            HighlightMethod method = BrxUiConvertBuildingBook.stringToHighlightMethod(cmbHighlightType.Text);
            // The bar is enabled only for a known method that is neither volume nor element;
            // kUndefined disables it too.
            mTrack.Enabled = method != HighlightMethod.kUndefined && method != HighlightMethod.kVolume && method != HighlightMethod.kElement;
        }

        /// <summary>
        /// With the auto-hide box checked, the project summary columns whose cells are all empty
        /// or zero are hidden; otherwise every column is shown.
        /// </summary>
        private void autoHideEmptyProjectSummaryColumns(bool bRefresh)
        {
            if (grdProjectSummary == null)
                return;
            bool bHide = chkAutoHideSummaryColumns.Checked;
            foreach (DataGridViewColumn column in grdProjectSummary.Columns)
            {
                // Without bHide the rows are not scanned, so every column ends up visible.
                bool bEmpty = true;
                if (bHide)
                {
                    foreach (DataGridViewRow row in grdProjectSummary.Rows)
                    {
                        object value = row.Cells[column.Index].Value;
                        string text = value == null ? string.Empty : value.ToString().Trim();
                        double number;
                        // A cell counts as empty when its text is blank or parses, with the
                        // current culture, as the number 0, for example "0" or " 0.00 ". Text such
                        // as "abc" or "1.5" marks the column as used and ends that column's row
                        // scan.
                        if (text.Length > 0 && !(double.TryParse(text, out number) && number == 0.0))
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                }
                // The first column names the rows and always stays.
                column.Visible = !bHide || !bEmpty || column.Index == 0;
            }
            // Callers can pass false to change visibility without forcing a repaint.
            if (bRefresh)
                grdProjectSummary.Invalidate();
        }

        /// <summary>Empties the grids and the lists the dialog filled, before the form is disposed.</summary>
        private void cleanUp()
        {
            // Empties the grids while their controls still exist; Dispose calls this before the
            // base form is disposed.
            if (mGridBbi != null)
                mGridBbi.clear(false);
            if (grdProjectSummary != null)
                grdProjectSummary.clear(false);
            mViews.Clear();
            mSelectedTreeData.removeAll();
        }

        /// <summary>
        /// The openings of the building data: all of them for kOpenings, otherwise those of the
        /// given opening category.
        /// </summary>
        private BrxArray getOpeningsByCategory(EFilterCategory category)
        {
            // Returns null when mData is not building data. For kOpenings, or when Openings is
            // null, it returns the building data's own Openings reference rather than a filtered
            // copy.
            BrxBuildingData buildingData = mData as BrxBuildingData;
            if (buildingData == null)
                return null;
            BrxQuantityDataArray openings = buildingData.Openings;
            if (openings == null || category == EFilterCategory.kOpenings)
                return openings;
            BrxArray result = new BrxArray(false, false, 0);
            for (int i = 0; i < openings.size(); i++)
            {
                // Only BrxWDOOpeningData entries whose OpeningCategory equals the requested
                // category are kept. For example, a category that no opening has gives an empty
                // array, not null.
                if (openings.getAt(i) is BrxWDOOpeningData opening && opening.OpeningCategory == category)
                    result.add(opening);
            }
            return result;
        }

        /// <summary>The element of the results grid's current row (or of its nearest parent that has one).</summary>
        private Autodesk.Revit.DB.Element getCurrentGridElement(bool bTopmost)
        {
            // Walks from the current row's data up the ParentData chain. With bTopmost false it
            // stops at the first data whose element id resolves to an element. With true it keeps
            // going and returns the last such element, which is the outermost one. The walk ends
            // at a parent that is not BrxQuantityData, including null.
            if (mGridBbi == null)
                return null;
            object data = mGridBbi.getPropertyArrayArray().getCurrentData(null);
            Autodesk.Revit.DB.Element found = null;
            while (data is BrxQuantityData quantityData)
            {
                BrxQuantityElementBaseData elementData = quantityData as BrxQuantityElementBaseData;
                // Only element-based quantity data can name an element; other quantity data just
                // pass the walk on to their parent.
                Autodesk.Revit.DB.Element element = elementData != null ? elementData.ElementId.getElement() : null;
                if (element != null)
                {
                    found = element;
                    if (!bTopmost)
                        break;
                }
                data = quantityData.ParentData;
            }
            return found;
        }

        /// <summary>Selects the element in the model and shows it.</summary>
        private void selectAndShowElement(Autodesk.Revit.DB.Element element)
        {
            // The element becomes the whole selection, replacing what was selected, and
            // ShowElements brings it into view. A null element or no UIDocument does nothing.
            Autodesk.Revit.UI.UIDocument uiDocument = BrxContext.currentContext().uiDocument();
            if (element == null || uiDocument == null)
                return;
            uiDocument.Selection.SetElementIds(new Autodesk.Revit.DB.ElementId[] { element.Id });
            uiDocument.ShowElements(element.Id);
        }

        /// <summary>Goes to the element of the current grid row.</summary>
        private void goToElement()
        {
            selectAndShowElement(getCurrentGridElement(false));
        }

        /// <summary>
        /// Goes to the host of the current grid row: the host of a hosted family instance, or
        /// the element of the outermost data the row belongs to.
        /// </summary>
        private void goToHostElement()
        {
            Autodesk.Revit.DB.Element element = getCurrentGridElement(false);
            Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
            // For example, a door hosted in a wall shows the wall. An element that is not a family
            // instance, or has no host, falls back to the outermost element on the row's parent
            // chain.
            selectAndShowElement(familyInstance != null && familyInstance.Host != null ? familyInstance.Host : getCurrentGridElement(true));
        }

        /// <summary>Reads both filter conditions from the filter controls into filterSet.</summary>
        private void getFilterSetFromDlg(ref BrxPropertyFilterSet filterSet)
        {
            if (filterSet == null)
                return;
            // Filter1 takes the first row of controls and Filter2 the second; a null filter in the
            // set is skipped.
            readFilterFromDlg(filterSet.Filter1, cmbFilterField, cmbFilterOperator, cmbFilterValue, cmbFilterLevel);
            readFilterFromDlg(filterSet.Filter2, cmbFilterField2, cmbFilterOperator2, cmbFilterValue2, cmbFilterLevel2);
        }

        private static void readFilterFromDlg(BrxPropertyFilter filter, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbField, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbOperator,
            Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbValue, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbLevel)
        {
            if (filter == null)
                return;
            // Both the index and the text of the field are stored, so writeFilterToDlg can find
            // the field either way.
            filter.PropertyIndex = cmbField.SelectedIndex;
            filter.PropertyName = cmbField.Text;
            // The operator text is turned back into its enum value by the same converter that
            // produced the combo's texts.
            filter.Operator = (FilterOperator)new BrxFilterOperatorEnumHandleData().convertStringToEnumItem(cmbOperator.Text);
            filter.Value = cmbValue.Text;
            // Level stores the combo index, so 0 is the first entry, which is All when the grid
            // has levels.
            filter.Level = cmbLevel.SelectedIndex;
        }

        /// <summary>
        /// Shows a category's stored filter conditions in the filter controls. With modeGrids the
        /// fields are chosen by their stored index, otherwise by their name among the fields the
        /// combo now lists.
        /// </summary>
        private void setFilterSetToDlg(BrxPropertyFilterSet filterSet, bool modeGrids)
        {
            if (filterSet == null)
                return;
            writeFilterToDlg(filterSet.Filter1, modeGrids, cmbFilterField, cmbFilterOperator, cmbFilterValue, cmbFilterLevel);
            writeFilterToDlg(filterSet.Filter2, modeGrids, cmbFilterField2, cmbFilterOperator2, cmbFilterValue2, cmbFilterLevel2);
            // An applied set passes 10; any other set passes the edit image 9.
            updateFilterButtonImage(filterSet.Applied ? 10 : 9);
        }

        private static void writeFilterToDlg(BrxPropertyFilter filter, bool modeGrids, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbField, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbOperator,
            Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbValue, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbLevel)
        {
            if (filter == null)
                return;
            // For example, a stored name that is not in the list gives -1, and a stored index of 5
            // with three items is out of range. In either case this condition's controls are left
            // as they are.
            int fieldIndex = modeGrids ? filter.PropertyIndex : cmbField.Items.IndexOf(filter.PropertyName ?? string.Empty);
            if (fieldIndex < 0 || fieldIndex >= cmbField.Items.Count)
                return;
            // Selecting the field refills the operator and value lists for it.
            cmbField.SelectedIndex = fieldIndex;
            // The operator is selected only if the refilled list offers it; otherwise the
            // selection made by the field handler stays.
            string op = new BrxFilterOperatorEnumHandleData().convertEnumItemToString((int)filter.Operator);
            if (op != null && cmbOperator.Items.Contains(op))
                cmbOperator.SelectedItem = op;
            // The value is set as text, so a value that is not among the listed ones still shows.
            cmbValue.Text = filter.Value ?? string.Empty;
            // A stored level outside the combo's current items leaves the level selection
            // unchanged.
            if (filter.Level >= 0 && filter.Level < cmbLevel.Items.Count)
                cmbLevel.SelectedIndex = filter.Level;
        }

        /// <summary>
        /// After a property changed in the grid, the value list of a filter condition on that
        /// property is filled again from the property's current values; the typed value stays.
        /// </summary>
        private void updateFilterCombobox(BrxPropertyBase property, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbField, Jalranix.CyvivikUi.CyvivikUiComboBoxExtended cmbValue)
        {
            // Does nothing unless this condition's field currently names the property.
            if (property == null || cmbField.Text != property.Name)
                return;
            // The typed text is kept aside because the value list is rebuilt; it is written back
            // after the refill.
            string text = cmbValue.Text;
            cmbValue.clear();
            using (BrxArray values = new BrxArray())
            {
                BrxArray allValues = values;
                property.getAllValues(ref allValues);
                for (int i = 0; i < values.size(); i++)
                {
                    if (values.getAt(i) is string value)
                        cmbValue.Items.Add(value);
                }
            }
            cmbValue.Text = text;
        }

        #endregion Dialog state helpers

        #region Standard interface functions
        /// Clean up any resources being used.
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // cleanUp empties the grids while the controls still exist, and then the base form is
            // disposed. mGrdDatas and mHighlightContext are disposed after that inside finally
            // blocks, so each disposal still runs if an earlier step throws.
            if (disposing == true)
            {
                try
                {
                    try
                    {
                        cleanUp();
                    }
                    finally { base.Dispose(true); }
                }
                finally
                {
                    try
                    {
                        mGrdDatas.Dispose();
                    }
                    finally
                    {
                        mHighlightContext.Dispose();
                    }
                }
            }
            else
                base.Dispose(false);
        }
        #endregion
    }
}
