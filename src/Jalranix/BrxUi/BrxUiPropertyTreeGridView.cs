using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Reflection; 
using System.Runtime.InteropServices;

using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    [DefaultMember("Item")]
    public class BrxUiPropertyTreeGridView : BrxUiPropertyGridView
    {

        #region Public member functions

        #region Internal public member functions

        /// <summary>
        /// Executes the action of a grid menu item
        /// </summary>
        /// <param name="value">The menu item to execute</param>
        public override void OnMenuItemClick(MenuItems value)
        {
            if (value == MenuItems.kExpandAll)
            {
                expandAll();
            }
            else if (value == MenuItems.kCollapseAll)
            {
                collapseAll();
            }
            else
            {
                base.OnMenuItemClick(value);
            }
            
            return;
        }

        /// <summary>
        /// Initializes the grid view with an array of properties to display
        /// </summary>
        /// <param name="data">The property data array</param>
        /// <param name="context">The property context object used to describe the set of properties</param>
        /// <returns></returns>
        public override ResultStatus init(BrxArray data, BrxPropertiesContext context)
        {
            base.init(data, context);
            return initTreeGrid();
        }

        public ResultStatus init(BrxDataGridViewState grdState)
        {
            base.init(grdState);
            var res = initTreeGrid();
            Visible = true;
            return res;
        }

        public override ResultStatus saveGridState()
        {
            // A column index of -1 marks that no sort is to be restored.
            if (SortedColumn != null)
            {
                mSortedColumnIdx = SortedColumn.Index;
                mSortOrder = SortOrder;
            }
            else
            {
                mSortedColumnIdx = -1;
            }

            oldHScrollPosition = HorizontalScrollingOffset;
            oldVScrollPosition = FirstDisplayedScrollingRowIndex;

            _saveNodeStates(mRoot);

            if (CurrentCell != null)
            {
                oldCellCol = CurrentCell.ColumnIndex;
                oldCellRow = CurrentCell.RowIndex; 
            }

            GC.KeepAlive(this);
            return ResultStatus.kOk; 
        }

        public override ResultStatus restoreGridState()
        {
            // An index of -1 from saveGridState means no column was sorted, so no sort is
            // replayed.
            if (mSortedColumnIdx >= 0)
            {
                int column = mSortedColumnIdx;
                if (column < ColumnCount)
                {
                    // Any saved order other than Ascending, including None, sorts descending.
                    var order = mSortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;

                    bool wasNotificationSuspended = mbNotificationSuspended;
                    // Suspending notifications during Sort keeps the grid from scrolling back to
                    // the current cell; the earlier flag value is put back afterwards, so nested
                    // calls keep their own state.
                    mbNotificationSuspended = true; // Do not scroll back to the cell
                    Sort(Columns[column], order);
                    mbNotificationSuspended = wasNotificationSuspended;
                }
            }

            // Branch expansion is restored after sorting and before the current cell is set,
            // because the target row may only exist once its parent is expanded again.
            _restoreNodeStates();

            if ( oldCellCol >= 0 && oldCellCol < ColumnCount && oldCellRow >= 0)
            {
                int nRow = oldCellRow;
                if (nRow < RowCount)
                {
                    var r = Rows[nRow];
                    // WinForms does not allow an invisible row to hold the current cell, so a
                    // saved cell in a row that is now hidden is dropped.
                    if (r.Visible == true)
                    {
                        int colIdx = oldCellCol;
                        int rowIdx = oldCellRow;

                        CurrentCell = Rows[rowIdx].Cells[colIdx];
                    }
                }
            }

            int nxPos = oldHScrollPosition;
            if (nxPos >= 0)
                HorizontalScrollingOffset = nxPos;

            if (oldVScrollPosition >= 0)
            {
                int nyPos = oldVScrollPosition;
                // The row count can shrink between save and restore, so an out-of-range first row
                // is left as is.
                if (nyPos < RowCount)
                    FirstDisplayedScrollingRowIndex = nyPos;
            }
            return ResultStatus.kOk;
        }

        public override void clear([MarshalAs(UnmanagedType.U1)] bool bSaveTempGridState)
        {
            base.clear(bSaveTempGridState);

            // When a temporary state is kept, the saved expanded branches are kept too so they can
            // be restored after reloading.
            if (bSaveTempGridState == false)
            {
                clearNodeStates();
            }

            // The node stack and level counters are reset so the next initRow calls start a new
            // tree under the root.
            mTreeGridNodeStack.Clear();
            mnLevelLast = -1;
            mnMaxLevel = -1;

            if (mRoot != null && mRoot.Nodes != null)
            {
                mRoot.Nodes.removeAll();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the specified filter on the current data
        /// </summary>
        /// <param name="filter">The filter to be applied</param>
        /// <param name="failedFilterIndex">The index of the filter that failed</param>
        /// <returns>An index indicating the errored filter index or <see cref="BrxEnums.ResultStatus.kOk"/> if succeeded</returns>
        public override ResultStatus applyFilter(BrxPropertyFilterSet filter, ref int failedFilterIndex)
        {
            if (filter == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // No filters were set in the filter set
            if (filter.Filter1 == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            // No filters were set in the filter set
            if (filter.Filter2 == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            ResultStatus status;
            BrxPropertyBase property;
            BrxTreeGridNode node;

            var savedRow = mPropertyArrayArray.CurrentRow;

            node = mRoot;
            string unused = "";
            // The first filter runs over the whole tree with bFirstFilter set, which also clears
            // FilteredOut on nodes that match, so an earlier filter does not linger.
            property = mPropertyArrayArray.getPropertyByName(filter.Filter1.PropertyName, unused);
            status = _applyFilterToNode(true, false, node, property, filter.Filter1);
            // kDoNotFilterOut and kFilterOut are normal outcomes of the walk; only other
            // statuses are failures, and failedFilterIndex tells which filter (1 or 2) caused
            // them.
            if (status != ResultStatus.kOk && status != ResultStatus.kDoNotFilterOut && status != ResultStatus.kFilterOut)
            {
                failedFilterIndex = 1;
                GC.KeepAlive(this);
                return status;
            }

            unused = "";
            property = mPropertyArrayArray.getPropertyByName(filter.Filter2.PropertyName, unused);
            
            // The second pass only runs when its property is found; it keeps nodes filtered out by
            // the first pass, so the two conditions combine as AND.
            if (property != null)
            {
                node = mRoot;
                status = _applyFilterToNode(false, false, node, property, filter.Filter2);
                if (status != ResultStatus.kOk && status != ResultStatus.kDoNotFilterOut && status != ResultStatus.kFilterOut)
                {
                    failedFilterIndex = 2;
                    GC.KeepAlive(this);
                    return status;
                }
            }

            // Need to find it all over again - can be optimized
            setCurrentRow(savedRow);

            // Update the number of rows in the grid
            int nNumNodes;
            // filter() gives the number of rows left to show, which becomes the new row count
            // before links are rebuilt.
            nNumNodes = mRoot.filter();
            RowCount = nNumNodes;

            updateRowNodeLinks(-1);
            Invalidate();

            failedFilterIndex = -1;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Cancels the filter that was appled and displays all properties
        /// </summary>
        /// <returns></returns>
        public override ResultStatus resetFilter()
        {
            // Undo the filter
            ResultStatus status = _resetFilter(mRoot);

            int numRows = mRoot.filter();
            RowCount = numRows;

            updateRowNodeLinks(-1);
            Invalidate();

            return status;
        }

        /// <summary>
        /// Initializes the tree grid: disables column sorting and collapses all nodes
        /// </summary>
        /// <returns><see cref="BrxEnums.ResultStatus.kOk"/></returns>
        public ResultStatus initTreeGrid()
        {
            // Column sorting is turned off so header clicks cannot reorder rows out of tree order.
            for (int i = 0; i < Columns.Count; i++)
            {
                Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            
            collapseAll();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Expands the current node and updates the properties of all the rows
        /// </summary>
        /// <param name="node">The node object to expand</param>
        /// <param name="rowsToAdd">The number of rows to expand means the node.nodes'.children.count</param>
        public void ExpandNode(BrxTreeGridNode node, int rowsToAdd, [MarshalAs(UnmanagedType.U1)] bool forceExpand)
        {
            if (node == null)
                return;

            // Toggle the open or close state of the node
            if (node.Nodes == null)
            {
                GC.KeepAlive(this);
                return;
            }

            var parentGridTag = node.GridTag;
            if (parentGridTag == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // A filtered-out node adds no rows and its children stay hidden.
            if (parentGridTag.FilteredOut == false)
            {
                // rowsToAdd must already count every row that will appear, including those of
                // expanded children; the recursive calls below pass 0.
                RowCount += rowsToAdd;  // Make room for nodes we are expanded
                parentGridTag.Visible = true;
                node.Visible = true;
                int i = 0;
                BrxTreeGridNode childNode;
                var count = node.Nodes.size();
                while (i < count)
                {
                    childNode = node.Nodes.getAt(i) as BrxTreeGridNode;
                    if (childNode != null)
                    {
                        var gridTag = childNode.GridTag;
                        if (gridTag != null)
                        {
                            if (gridTag.FilteredOut == false)
                            {
                                gridTag.Visible = true;
                                childNode.Visible = true;
                            }

                            // If we need to expand all or the child node is expanded
                            if (forceExpand)
                            {
                                // forceExpand expands the whole subtree; otherwise only children
                                // that were already expanded are shown again.
                                childNode.expand(forceExpand);
                            }
                            else if (childNode.isExpanded())
                            {
                                ExpandNode(childNode, 0);
                            }
                        }
                    }

                    ++i;
                }
            }

            updateRowNodeLinks(-1);
        }

        /// <summary>
        /// Expands the current node and updates the properties of all the rows
        /// </summary>
        /// <param name="node">The node object to expand</param>
        /// <param name="rowsToAdd">The number of rows to expand means the node.nodes'.children.count</param>
        public void ExpandNode(BrxTreeGridNode node, int rowsToAdd)
        {
            ExpandNode(node, rowsToAdd, false);
        }

        /// <summary>
        /// Collapses the current node and updates the properties of all the rows
        /// </summary>
        /// <param name="node">The node object to collapse</param>
        /// <param name="rowsToRemove">The number of rows to collapse</param>
        public void CollapseNode(BrxTreeGridNode node, int rowsToRemove)
        {
            if (node == null)
                return;

            // Toggle the open or close state of the node
            if (node.Nodes == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int i = 0;
            BrxTreeGridNode childNode;
            var count = node.Nodes.size();
            while (i < count)
            {
                childNode = node.Nodes.getAt(i) as BrxTreeGridNode;
                if (childNode != null)
                {
                    // Collapse the childs
                    CollapseNode(childNode, 0);

                    // Mark them as non visible
                    childNode.Visible = false;

                    var gridTag = childNode.GridTag;
                    if (gridTag != null)
                    {
                        gridTag.Visible = false;
                    }
                }
                ++i;
            }

            RowCount -= rowsToRemove;
            updateRowNodeLinks(-1);
        }

        /// <summary>
        /// Expand all nodes
        /// </summary>
        public void expandAll()
        {
            // Save the cell states
            onCellEvent(CellEvent.kBeforeExpandAll);

            if (mRoot != null)
            {
                // expand(true, true) returns the size of the fully expanded tree, which becomes
                // the row count.
                int nTreeSize = mRoot.expand(true, true);
                RowCount = nTreeSize;

                Refresh();
                updateRowNodeLinks(-1);

                // Restore the cell states
                onCellEvent(CellEvent.kAfterExpandAll);
            }
        }

        /// <summary>
        /// Collapse all nodes
        /// </summary>
        public void collapseAll()
        {
            if (mRoot == null)
            {
                return;
            }

            if (mRoot.Nodes == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Save the cell states
            onCellEvent(CellEvent.kBeforeCollapseAll);

            // Collapsing needs at least one row and column to place the current cell on.
            if (RowCount > 0 && ColumnCount > 0)
            {
                // Restore the cell states if the same property key was found (scroll to the cell)
                // Cannot call restoreGridCellsState since it requires at least on cell to already be selected
                CurrentCell = Rows[0].Cells[0];
            }
            // Collapse the whole tree 
            mRoot.forceCollapse();

            // Resize the row count
            RowCount = mRoot.filter();

            // Refresh the grid
            Refresh();
            updateRowNodeLinks(-1);

            // Restore the selection if exists
            onCellEvent(CellEvent.kAfterCollapseAll);
        }

        /// <summary>
        /// Adds a property data array to the grid
        /// </summary>
        /// <param name="rowCount">The number of the data rows to creates</param>
        /// <param name="arr">An array containing all the data</param>
        public ResultStatus addPropertyDataArray(int rowCount, BrxArray arr)
        {
            if (arr == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            var oldRows = Rows.Count;
            // Creates the grid rows
            if (rowCount > 0)
            {
                var rows = rowCount;
                // The do-while is guarded by rowCount > 0, so zero or negative counts add no rows.
                do
                {
                    var rw = createRow();
                    if (rw != null)
                    {
                        rw.CreateCells(this);
                        // To have an empty blank checkbox for select row, same as in BrxUiPropertyGridView.addPropertyDataArray()
                        var n = 0;
                        var checkboxcount = rw.Cells.Count;
                        while (n < checkboxcount)
                        {
                            if (rw.Cells[n] is DataGridViewCheckBoxCell ch)
                                ch.Value = false;
                            ++n;
                        }
                        Rows.Add(rw);
                    }
                    --rows;
                } while (rows > 0);
            }
            int i;
            IComparable key;

            var count = arr.size();

            for (i = 0; i < count; i++)
            {
                BrxIDataProperties properties2write = arr.getAt(i) as BrxIDataProperties;
                if (properties2write == null)
                {
                    continue;
                }

                using BrxPropertiesContext context = new BrxPropertiesContext(mPropertyArrayArray);

                context.Add = true;

                properties2write.setDataToDialog(context);

                key = (IComparable)properties2write.getDataId(-1); // Key is data id, and provides the hash
                mNewPropertyDataAdded.add(key);
                // The data id is the key for the new item, so an earlier removal of the same item
                // is undone.
                mPropertyArrayArray.undoRemove(key);
            }

            count = Rows.Count;
            // Only rows added by this call are tagged and linked into the tree; existing rows keep
            // their nodes.
            for (i = oldRows; i < count; i++)
            {
                BrxPropertyDataInfo dataInfoItem = mPropertyArrayArray.DataInfoArray.getAt(i) as BrxPropertyDataInfo;
                if (dataInfoItem == null)
                {
                    continue;
                }

                var properties2Read = dataInfoItem.Data as BrxIDataProperties;
                if (properties2Read == null)
                {
                    continue;
                }
                Rows[i].Tag = properties2Read.getDataId(-1);
                initRow(i);
            }

            // Going from the last row up collapses deeper nodes before their parents.
            for (i = Rows.Count - 1; i >= 0; i--)
            {
                var itrTreeRow = Rows[i].Tag as BrxTreeGridNode;
                if ((itrTreeRow != null) && (itrTreeRow.isExpanded() == false))
                {
                    CollapseNode(itrTreeRow, itrTreeRow.Nodes.size());
                }
            }

            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Updates all the rows in the grid to point to the correct <see cref="BrxTreeGridNode"/>
        /// </summary>
        /// <param name="lastRowToUpdate">The starting row to fix or -1 if should fix all rows in the grid</param>
        public void updateRowNodeLinks(int lastRowToUpdate)
        {
            // This is a temporary fix. The reason this call is here, is because 
            // _updateRowNodeLinks ( below ) causes an additional BrxUiPropertyGridView::rowEnter event to be triggered.
            // This event is currently handled in various ways (outside the scope of this method) that cause
            // "incorrect" results. 
            // The proper fix would be to handle the event correctly from the outside. The temporary fix is to store
            // the current row at the beginning of this method, and set the current row back to it at the end of the 
            // method. In this way, after this method is done, this method acts like the "rowEnter" event never happened.
            var iCurrentRow = mPropertyArrayArray.CurrentRow;

            // mSavedTreeState is rebuilt during the walk below from mSavedTreeStateDataIds, so it
            // holds the current node objects for each saved data index even after nodes were
            // recreated.
            mSavedTreeState.Clear();

            int currentRow = 0;
            int visibleTreeIndex = 0;
            _updateRowNodeLinks(ref currentRow, mRoot, ref visibleTreeIndex);

            // The walk below calls setCurrentRowByIndex for every displayed row, so the row that
            // was current on entry is set back here.
            mPropertyArrayArray.setCurrentRowByIndex(iCurrentRow);
            Invalidate();
        }

        /// <summary>
        /// Walks the tree depth first and gives each displayed node the next grid row, so row order
        /// always matches tree order. currentRow only advances for nodes whose parent is expanded
        /// or is the root.
        /// </summary>
        public void _updateRowNodeLinks(ref int currentRow, BrxTreeGridNode node, ref int visibleTreeIndex)
        {
            if (node == null)
            {
                return;
            }

            BrxGridTag gridTag = node.GridTag;
            if (gridTag == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Nodes without a data index have no row; they and their whole subtree are skipped.
            if ((node.DataArrayIndex < 0) && (node.IsRoot == false))
            {
                GC.KeepAlive(this);
                return;
            }

            // Set the row number of the node
            int previousAvailableRow = currentRow;
            bool bValidRow = false;

            var nodeDataInfo = gridTag.Data as BrxPropertyDataInfo;
            if (node.IsRoot == false)
            {
                if (gridTag.FilteredOut == false)
                {
                    if (node.Parent != null)
                    {
                        // Visibility of a Node is determinded in item can be shown or not by its ascendants are expanded or not
                        // main purpose is to set nodeDataInfo->GridRow = null if item cannot be shown
                        if ((node.Parent.isExpanded() == true) || (node.Parent.IsRoot == true))
                        {
                            // Store rows that belong to the node, but note tha the row may not be visible
                            // the row will be visible only if the current node parent is expanded
                            var row = Rows[currentRow];
                            row.Tag = node;

                            ++currentRow;
                            // VisibleTreeIndex counts from 1 within each sibling group, since the
                            // counter is raised before it is stored; e.g. the second displayed
                            // child of a parent gets 2.
                            ++visibleTreeIndex;
                            node.VisibleTreeIndex = visibleTreeIndex;

                            if (nodeDataInfo != null)
                            {
                                nodeDataInfo.GridRow = row;
                            }
                            bValidRow = true;
                        }
                    }

                    if (bValidRow == false)
                    {
                        if (nodeDataInfo != null)
                            nodeDataInfo.GridRow = null;
                        // A node that gets no row does not sync the current property or cell
                        // styles below.
                        previousAvailableRow = -1;
                    }

                    if (mSavedTreeStateDataIds.Contains(node.DataArrayIndex))
                    {
                        mSavedTreeState.Add(node);
                    }
                }
            }

            if (node.GridTag.FilteredOut == false || node.IsRoot == true)
            {   
                // Each child group starts its own counter at 0, so numbering restarts under every
                // parent.
                int visibleSubTreeIndex = 0;
                int i = 0, count = node.Nodes.size();
                for (; i < count; ++i)
                {
                    _updateRowNodeLinks(ref currentRow, node.Nodes.getAt(i) as BrxTreeGridNode, ref visibleSubTreeIndex);
                }
            }
                       
            // The cells of the node's own row are restyled from the property values of its data
            // row, once it is made current; NotAvailable values show a cleared, disabled check box
            // or a disabled button.
            if (bValidRow == true && RowCount > 0 && previousAvailableRow < RowCount && previousAvailableRow >= 0)
            {
                // make sure the selected property is corrpect with the selected row
                var dataIndex = getRowDataIndex(Rows[previousAvailableRow]);
                mPropertyArrayArray.setCurrentRowByIndex(dataIndex);

                int j = 0, pcount = mAllProperties.Count;

                for (; j < pcount; j++)
                {
                    BrxPropertyBase properties = mAllProperties[j];

                    DataGridViewCell cell = Rows[previousAvailableRow].Cells[j];
                    if (cell == null)
                    {
                        continue;
                    }
                    bool bNewStyle = false;
                    if (properties != null && properties.Value != null && properties.Value[PropertyStatus.kNotAvailable])
                    {
                        bNewStyle = true;
                    }
                    if (cell.GetType() == typeof(BrxUiDataGridViewDisableCheckBoxCell))
                    {
                        if (cell is BrxUiDataGridViewDisableCheckBoxCell chk)
                        {
                            chk.NotAvailable = bNewStyle;

                            if (bNewStyle == true)
                            {
                                chk.Value = false;
                            }
                        }
                    }
                    else if (cell.GetType() == typeof(Jalranix.CyvivikUi.CyvivikUiDataGridViewDisableButtonCell))
                    {
                        if (cell is Jalranix.CyvivikUi.CyvivikUiDataGridViewDisableButtonCell tex)
                        {
                            tex.NotAvailable = bNewStyle;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        // Simple Properties

        /// <summary>
        /// Root node of all nodes
        /// </summary>
        public BrxTreeGridNode Root
        {
            get { return mRoot; }
        }

        /// <summary>
        /// Get the level of the tree
        /// </summary>
        public int Level
        {
            get { return mnMaxLevel; }
        }

        /// <summary>
        /// Clears the expanded nodes state
        /// </summary>
        public void clearNodeStates()
        {
            mSavedTreeState.Clear();
            mSavedTreeStateDataIds.Clear();
            GC.KeepAlive(this);
        }

        #endregion

        #region Internal public member functions

        /// <summary>
        /// Gets the type of the grid
        /// </summary>
        /// <returns></returns>
        public override GridType getGridType()
        {
            return GridType.kTreeView;
        }

        /// <summary>
        /// Gets the row display name. This name will be shown int the row header
        /// </summary>
        /// <param name="row">The item row index</param>
        /// <returns></returns>
        public override string getRowDisplayName(int rowIndex)
        {
            if ((rowIndex < 0) || (rowIndex >= RowCount))
            {
                return "";
            }

            // For rows
            BrxTreeGridNode treeNode = Rows[rowIndex].Tag as BrxTreeGridNode;
            if (treeNode == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            BrxTreeGridNode node;
            int rowCount = Rows.Count;
            StringBuilder sc = new StringBuilder(rowCount.ToString().Length);

            // A negative index marks a node that has not been numbered, and it shows an empty
            // header.
            if (treeNode.VisibleTreeIndex < 0)
            {
                GC.KeepAlive(this);
                return "";
            }

            sc.Append(treeNode.VisibleTreeIndex);

            // The number is built by prefixing the VisibleTreeIndex of each ancestor until Level
            // parts are reached; e.g. a Level 3 node with index 2, parent 1 and grandparent 4
            // shows "4.1.2".
            if (treeNode.Level > 1)
            {
                int i = 1;
                int nLevel = treeNode.Level;
                node = treeNode.Parent;
                if (i < nLevel)
                {
                    while (node != null)
                    {
                        sc.Insert(0, ".");
                        sc.Insert(0, node.VisibleTreeIndex);
                        node = node.Parent;
                        i++;

                        if (i >= nLevel)
                            break;
                    }
                }
            }

            var result = sc.ToString();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// This event is called prior to resorting, resizing and scrolling
        /// </summary>
        /// <param name="cellEvent">The event type</param>
        /// <returns></returns>
        public ResultStatus onCellEvent(CellEvent cellEvent)
        {
            switch (cellEvent)
            {
                case CellEvent.kBeforeExpand:
                case CellEvent.kBeforeCollapse:
                case CellEvent.kBeforeExpandAll:
                case CellEvent.kBeforeCollapseAll:

                    // Selection is stored per data key rather than per row index, so it survives
                    // sorting, filtering and expanding, all of which move rows.
                    mTempSavedCells.deleteAll();
                    foreach (DataGridViewCell cell in SelectedCells)
                    {
                        if (cell == null)
                            continue;

                        var row = Rows[cell.RowIndex];
                        if (row == null)
                            continue;

                        if (row.Tag == null)
                            continue;

                        var gridTag = row.Tag as BrxGridTag;
                        if (gridTag == null)
                        {
                            var treeGridNode = row.Tag as BrxTreeGridNode;
                            if (treeGridNode != null)
                                gridTag = treeGridNode.GridTag;
                            if (gridTag == null)
                                continue;
                        }

                        var key = gridTag.Data as IComparable;
                        if (key == null)
                            continue;

                        var savedCells = mTempSavedCells.getValue(key) as BrxArray;
                        if (savedCells == null)
                        {
                            savedCells = new BrxArray();
                            mTempSavedCells.add(key, savedCells);
                            if (savedCells == null)
                                continue;
                        }

                        // -1 records that the whole row was selected; otherwise the column index
                        // of the selected cell is stored.
                        if (row.Selected == true)
                        {
                            savedCells.add(-1);

                        }
                        else
                            savedCells.add(cell.ColumnIndex);
                    }
                    break;
                case CellEvent.kAfterExpand:
                case CellEvent.kAfterCollapse:
                case CellEvent.kAfterExpandAll:
                case CellEvent.kAfterCollapseAll:
                default:

                    IComparable savedKey;
                    object savedValue;

                    // Clear the selections so we don't have to worry about multi-select to break us
                    ClearSelection();
                    savedKey = null;
                    savedValue = null;
                    int j = 0, counttempsaved = mTempSavedCells.size();
                    for (; j < counttempsaved; ++j)
                    {
                        mTempSavedCells.getAt(j, ref savedKey, ref savedValue);

                        var savedCells = savedValue as BrxArray;
                        if (savedCells != null)
                        {
                            int k; int lcount;
                            for (k = 0, lcount = RowCount; k < lcount; k++)
                            {
                                var row = Rows[k];
                                var gridTag = row.Tag as BrxGridTag;
                                if (gridTag == null)
                                {
                                    var treeGridNode = row.Tag as BrxTreeGridNode;
                                    if (treeGridNode != null)
                                        gridTag = treeGridNode.GridTag;
                                    if (gridTag == null)
                                        continue;
                                }

                                var key = gridTag.Data as IComparable;
                                if (key == null)
                                    continue;

                                if (key.CompareTo(savedKey) == 0)
                                    break;
                            }
                            // k equals lcount when no row carries the saved key.
                            if (k < lcount)
                            {
                                int i; int icount;
                                for (i = 0, icount = savedCells.size(); i < icount; i++)
                                {
                                    int nColumn = (int)savedCells.getAt(i);
                                    if (nColumn >= 0)
                                    {
                                        Rows[k].Cells[nColumn].Selected = true;
                                    }
                                    else
                                        Rows[k].Selected = true;
                                }
                            }

                        }
                        else
                            continue;
                    }

                    break;
            }

            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        #endregion

        #region Private member functions

        private void releaseResources()
        {
            return;
        }

        #endregion

        #region Methods

        public BrxUiPropertyTreeGridView()
        {
            mTreeGridNodeStack = new List<BrxTreeGridNode>();
            mSavedTreeState = new List<BrxTreeGridNode>();
            mSavedTreeStateDataIds = new List<int>();
            mTempSavedCells = new BrxMap();
            constructorInit();
        }

        protected void constructorInit()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            // The root carries a tag with no data and never gets a grid row.
            mRoot = new BrxTreeGridNode() { IsRoot = true };
            mnLevelLast = -1;
            mnMaxLevel = -1;
            mRoot.GridTag = new BrxGridTag("", false);

            // Without visual styles no glyph renderers are created and both stay null.
            if (Application.RenderWithVisualStyles == true)
            {
                IconTreeOpen = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
                IconTreeClosed = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
            }
            else
            {
                IconTreeOpen = null;
                IconTreeClosed = null;
            }
        }

        /// <summary>
        /// Sorting the grid will trigger events.
        /// To stop this we override the internal function
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSortCompare(DataGridViewSortCompareEventArgs e)
        {
            // No custom comparison is done, so sorting raises no compare events here.
            return;
        }

        protected override void OnSorted(EventArgs e)
        {
            return;
        }

        protected override void initRow(int nRowIndex)
        {
            var row = Rows[nRowIndex];
            if (row == null)
            {
                GC.KeepAlive(this);
                return;
            }

            base.initRow(nRowIndex);

            var node = new BrxTreeGridNode();
            var gridTag = row.Tag as BrxGridTag;
            if (gridTag != null)
            {
                node.GridTag = gridTag;
            }

            row.Tag = node;

            var dataInfo = mPropertyArrayArray.DataInfoArray.getAt(nRowIndex) as BrxPropertyDataInfo;
            if (dataInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            node.GridTag.Data = dataInfo;
            node.DataArrayIndex = nRowIndex;

            // On the first row after a clear the stack is seeded with the root, so stack[0] is
            // always the root.
            if (mnLevelLast < 0)
            {
                mTreeGridNodeStack.Add(mRoot);
            }

            // mTreeGridNodeStack[L] holds the latest node at level L-1, i.e. the parent for a row
            // with TreeLevel L. When the level drops, deeper entries are removed until the stack
            // top matches the new level.
            if (mnLevelLast != dataInfo.TreeLevel)
            {
                if ((mnLevelLast > dataInfo.TreeLevel) && (mnLevelLast > dataInfo.TreeLevel))
                {
                    do
                    {
                        mTreeGridNodeStack.RemoveAt(mnLevelLast);
                        mnLevelLast--;
                    } while (mnLevelLast > dataInfo.TreeLevel);
                }
            }

            // Rows must arrive in depth-first order and a TreeLevel may rise by at most one over
            // the previous row; a larger jump indexes past the end of the stack.
            mTreeGridNodeStack[dataInfo.TreeLevel].addChildNode(node);

            // The new node becomes the parent slot for level TreeLevel+1, replacing any earlier
            // sibling branch; e.g. levels 0,1,1,0 give root→A→(B,C) and root→D.
            if (mTreeGridNodeStack.Count > dataInfo.TreeLevel + 1)
            {
                int i = dataInfo.TreeLevel + 1;
                mTreeGridNodeStack[i] = node;
            }
            else
            {
                mTreeGridNodeStack.Add(node);
            }

            mnLevelLast = dataInfo.TreeLevel;

            // mnMaxLevel keeps the deepest TreeLevel seen since the last clear; it is what Level
            // returns.
            int iMax = mnMaxLevel;
            int maxLevel;

            if (iMax > dataInfo.TreeLevel)
            {
                maxLevel = iMax;
            }
            else
            {
                maxLevel = dataInfo.TreeLevel;
            }

            mnMaxLevel = maxLevel;
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Prints the expand node icon and the row header
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            StringFormat stringFormat = null;
            base.OnRowPostPaint(e);
            if (!mbHideRowHeader)
            {
                if (e != null)
                {
                    string s_DISPLAY = getRowDisplayName(e.RowIndex);
                    SizeF textSize = e.Graphics.MeasureString(s_DISPLAY, Font);
                    // The header only ever widens, to the text width plus 20 pixels.
                    var newRowsWidth = (int)(textSize.Width + 20);
                    if (RowHeadersWidth < newRowsWidth)
                        RowHeadersWidth = (int)(textSize.Width + 20);

                    stringFormat = new StringFormat
                    {
                        Alignment = StringAlignment.Near
                    };
                    var rec = e.RowBounds;
                    var locDisplay = rec.Location;

                    rec = e.RowBounds;
                    var locText = e.RowBounds.Location;

                    double rowHeight = rec.Height;

                    // The text is centered vertically and drawn 15 pixels in; e.g. a 22-pixel row
                    // with 14-pixel text starts 4 pixels down.
                    var yTextLoc = locDisplay.Y + (float)((rowHeight - textSize.Height) * 0.5);
                    var xTextLoc = locText.X + (float)15.0;
                    
                    e.Graphics.DrawString(s_DISPLAY, Font,
                    SystemBrushes.ControlText, xTextLoc, yTextLoc, stringFormat);
                    stringFormat.Dispose();
                }
            }

            GC.KeepAlive(this);
        }

        protected override DataGridViewRow createRow()
        {
            return new DataGridViewRow();
        }

        /// <summary>
        /// Removes a row from the grid
        /// </summary>
        /// <param name="index">The index of the row to remove</param>
        protected override void _removeRow(int index)
        {
            // Out-of-range indexes are ignored.
            if (index >= 0 && index < RowCount)
            {
                var node = Rows[index].Tag as BrxTreeGridNode;
                if (node != null)
                {
                    mRoot.removeChildNode(node);
                }

                Rows.RemoveAt(index);
            }

            GC.KeepAlive(this);
        }

        protected void _saveNodeStates(BrxTreeGridNode node)
        {
            if (node == null)
                return;

            if (node.IsRoot == true)
            {
                mSavedTreeState.Clear();
                mSavedTreeStateDataIds.Clear();
            }

            // Recursion stops at collapsed nodes, so expansion below a collapsed branch is not
            // saved.
            if (node.isExpanded() == false && node.IsRoot == false)
            {
                GC.KeepAlive(this);
                return;
            }

            if (node.IsRoot == false)
            {
                if (node.GridTag != null && node.GridTag.Data != null)
                {
                    // Only expanded nodes that have children are saved; both the node and its data
                    // index are kept, the index to find the node again after it is recreated.
                    if (node.Nodes != null && node.Nodes.size() > 0)
                    {
                        mSavedTreeState.Add(node);
                        mSavedTreeStateDataIds.Add(node.DataArrayIndex);
                    }
                }
            }

            int i = 0, count = node.Nodes.size();
            BrxTreeGridNode childNode;
            for (; i < count; i++)
            {
                childNode = node.Nodes.getAt(i) as BrxTreeGridNode;
                if (childNode != null)
                {
                    _saveNodeStates(childNode);
                }
            }
        }

        protected void _restoreNodeStates()
        {
            int i;
            int additionalRowDisplayed = 0;
            var expandCount = 0;
            BrxTreeGridNode savedNode;
            // Every branch is collapsed first so the saved expansions are added to a known base
            // row count; each expand() returns the rows it adds, and their sum grows RowCount.
            collapseAll();
            for (i = 0, expandCount = mSavedTreeState.Count; i < expandCount; ++i)
            {
                savedNode = mSavedTreeState[i];
                if (savedNode != null)
                {
                    additionalRowDisplayed += savedNode.expand();
                }
            }
            RowCount += additionalRowDisplayed;
            // Row links are rebuilt after RowCount is final so each visible node gets a row within
            // range.
            updateRowNodeLinks(-1);
            Refresh();
        }

        /// <summary>
        /// Executes a filter on the node and updates its visiblity
        /// </summary>
        /// <param name="bFirstFilter">Indicates whether this is the first filter to the set</param>
        /// <param name="bParentVisible">Indicates whether the parent node is visible meaning the current node should exists in the grid</param>
        /// <param name="node">The node to execute the filter on</param>
        /// <param name="propertyToFilter">The property to filter</param>
        /// <param name="filter">The filter object</param>
        /// <returns></returns>
        protected ResultStatus _applyFilterToNode([MarshalAs(UnmanagedType.U1)] bool bFirstFilter, [MarshalAs(UnmanagedType.U1)] bool bParentVisible,
            BrxTreeGridNode node,
            BrxPropertyBase propertyToFilter,
            BrxPropertyFilter filter)
        {
            int index = 0;

            if (node == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (propertyToFilter == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (filter == null)
            {
                return ResultStatus.kInvalidInput;
            }

            using BrxPropertiesContext context = new BrxPropertiesContext();

            var status = ResultStatus.kOk;

            var bVisibility = false;
            context.Type = PropertiesContextType.kNone;
            var gridTag = node.GridTag;
            if (gridTag == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            if (gridTag.Data == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            if (node != mRoot && mPropertyArrayArray.DataInfoArray.find(gridTag.Data, ref index) == false)
            {
                // No grid row exists for the current grid item    
                GC.KeepAlive(this);
                return ResultStatus.kDoNotFilterOut;
            }

            // Get the property value for that row
            var dataValue = propertyToFilter.Values.getValueAt(index);
            if (dataValue == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            if (dataValue.ValueCurrent == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }
            mPropertyArrayArray.setCurrentRowByIndex(index);

            bool bLevelVisibility;
            // A filter level of 0 applies to every level; otherwise only nodes at exactly that
            // level can match.
            if (filter.Level == 0 || filter.Level == node.Level)
            {
                bLevelVisibility = true;
            }
            else
            {
                bLevelVisibility = false;
            }

            // We validate the data only if the property wasn't validated 
            // meaning - the status wasn't set to ok or to Error
            if (dataValue[PropertyStatus.kNotAvailable] == false && bLevelVisibility == true)
            {
                object o2Compare = null;

                var showErrors = propertyToFilter.ShowErrors;
                // ShowErrors is forced on for conversion and then set back to the caller's value.
                propertyToFilter.ShowErrors = true;
                // We need the data to display the correct error - for example - width not available for a group
                context.IgnoreData = true;

                status = propertyToFilter.validateAndConvert(filter.Value, context, ref o2Compare);
                propertyToFilter.ShowErrors = showErrors;

                // Meaning the value we want to filter could not be converted into the correct value
                // for the current property
                if (status != ResultStatus.kOk)
                {
                    GC.KeepAlive(this);
                    return status;
                }

                // Status of the value against the filter.
                // When comparing mixed properties the returned status will always
                // be false
                status = propertyToFilter.isValueFilteredOut(dataValue.ValueCurrent, filter.Value, filter.Operator);

                // Property visible
                // Only the root node does not have a row
                if (status == ResultStatus.kDoNotFilterOut && node != mRoot)
                {
                    bVisibility = true;
                } 
            }
            else
            {
                bVisibility = false;
            }

            // Now apply the filter to all sub nodes
            // Change to visible if one of the child nodes is visible
            // because we need the parent row to expand the child node if needed
            int i, count;
            var bVisible = false;
            BrxTreeGridNode child;
            
            for (i = 0, count = node.Nodes.size(); i < count; i++)
            {
                child = node.Nodes.getAt(i) as BrxTreeGridNode;
                if (child != null)
                {
                    // Children inherit bVisibility as bParentVisible, so every descendant of a
                    // matching node is kept; a matching child in turn keeps its parent, so its row
                    // stays reachable.
                    status = _applyFilterToNode(bFirstFilter, bVisibility, child, propertyToFilter, filter);

                    // Only the child with visible property will set its parent visibility 
                    // This function will be called recursively for both root and child nodes
                    // root node do not have visibility property set to true or false in the above evaluation
                    // so it will never set visible attribute to any of its child 
                    if (status == ResultStatus.kOk || status == ResultStatus.kDoNotFilterOut || status == ResultStatus.kFilterOut)
                    {
                        if (status == ResultStatus.kDoNotFilterOut)
                            bVisible = true;
                    }
                    else
                    {
                        // Any unexpected child status stops the walk and is returned as is,
                        // leaving the nodes already handled changed.
                        return status;
                    }
                }
            }
            
            // We filter this node if it's not visible and its childs are not visible, and it's parents are not visible
            // meaning we don't need to display it
            if (status != ResultStatus.kDoNotFilterOut && bVisible == false && bParentVisible == false)
            {
                if (gridTag.FilteredOut == false)
                {
                    node.Visible = false;
                }

                gridTag.FilteredOut = true;
                status = ResultStatus.kFilterOut;
            }
            else if (bFirstFilter == true)       // Setting the all values (not set in the first filter)
            {
                if (node.Parent != null)
                {
                    if (node.Parent.IsRoot == true || node.Parent.isExpanded() == true)
                    {
                        node.Visible = true;
                    }
                }

                gridTag.FilteredOut = false;
                status = ResultStatus.kDoNotFilterOut;
            }
            else
            {
                status = gridTag.FilteredOut == true ? ResultStatus.kFilterOut : ResultStatus.kDoNotFilterOut;
            }

            GC.KeepAlive(this);
            return status;
        }

        protected ResultStatus _resetFilter(BrxTreeGridNode node)
        {
            if (node == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (node.GridTag == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }

            // Set the original values for the current node
            node.GridTag.FilteredOut = false;

            int i, count;
            BrxTreeGridNode child;
            for (i = 0, count = node.Nodes.size(); i < count; i++)
            {
                child = node.Nodes.getAt(i) as BrxTreeGridNode;
                if (child != null)
                {
                    _resetFilter(child);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets the data index of the row based on the propertyArray
        /// </summary>
        /// <param name="row">The row</param>
        /// <returns></returns>
        protected override int getRowDataIndex(DataGridViewRow row)
        {
            if (row == null)
            {
                return -1;
            }

            // Rows without a tree node have no data index and give -1.
            var treeNode = row.Tag as BrxTreeGridNode;
            if (treeNode == null)
            {
                GC.KeepAlive(this);
                return -1;
            }

            int dataIndex = treeNode.DataArrayIndex;
            GC.KeepAlive(this);

            return dataIndex;
        }

        /// <summary>
        /// Performs the tasks associated with freeing, releasing, or resetting managed and unmanaged resources
        /// </summary>
        /// <param name="disposing">Indicates whether managed resources should be released as well</param>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    try
                    {
                        // The base is disposed before the saved-cell map, and the map is disposed
                        // even if the base throws.
                        base.Dispose(true);
                    }
                    finally
                    {
                        mTempSavedCells.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        #region Properties

        public VisualStyleRenderer IconTreeOpen;
        public VisualStyleRenderer IconTreeClosed;
        private BrxTreeGridNode mRoot;
        private int mnLevelLast;
        private int mnMaxLevel;
        private readonly List<BrxTreeGridNode> mTreeGridNodeStack;
        private readonly List<BrxTreeGridNode> mSavedTreeState;
        private readonly List<int> mSavedTreeStateDataIds;
        private readonly BrxMap mTempSavedCells;

        #endregion
    }
}
