/*
 * Shows property records in a DataGridView whose rows are tree nodes: each row keeps its fixed
 * place in the grid, and a parent/child tree decides which rows are visible. Rows arrive as a flat
 * list, and initRow links each one under a parent chosen by its data's tree level, using a stack
 * holding the latest node for each level; clear() and resetData reset that stack. Expanding and
 * collapsing only switch row visibility, and filtering against the external tree view marks rows
 * as filtered out so that expansion skips them. saveGridState records the sort, scroll offsets,
 * current cell and the row indices of expanded nodes, and restoreGridState replays them,
 * re-expanding nodes before it sets the cell or scroll position.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

#endregion

namespace Jalranix.RrxUi;

/// <summary>
/// The root node is never added to Rows; it only owns the top-level nodes, so every row reached
/// through Rows is a real data row.
/// </summary>
[global::System.Reflection.DefaultMember("Item")]
    public class RrxUiPropertyTreeGridView : RrxUiPropertyGridView
    {
        /// <summary>
        /// Glyph renderers for open and closed tree nodes, created in resetData only when visual
        /// styles are on and left null otherwise.
        /// </summary>
        public VisualStyleRenderer IconTreeOpen;
        public VisualStyleRenderer IconTreeClosed;
        /// <summary>
        /// Invisible root with IsRoot set, created in resetData; its Nodes hold the level-0 rows.
        /// </summary>
        private RrxUiTreeGridNode mRoot;
        /// <summary>
        /// Tree level of the row last placed by initRow; -1 means the node stack is empty, so the
        /// next initRow pushes the root first.
        /// </summary>
        private int mnLevelLast;
        /// <summary>
        /// Ancestor stack for initRow: index 0 is the root, and index k+1 is the most recent node
        /// at tree level k.
        /// </summary>
        private readonly global::System.Collections.Generic.List<RrxUiTreeGridNode> mTreeGridNodeStack;
        /// <summary>
        /// Row indices of expanded nodes in depth-first order, filled by _saveNodeStates and
        /// replayed by _restoreNodeStates.
        /// </summary>
        private readonly global::System.Collections.Generic.List<int> mSavedTreeState;
        /// <summary>
        /// Re-entry guard: deselecting rows inside OnSelectionChanged raises SelectionChanged
        /// again, and this flag makes those nested calls do nothing.
        /// </summary>
        private bool mbTreeOnSelectionChanged;
        public RrxUiPropertyTreeGridView(RrxUiGridViewTopLeftButtonHeader customTopLeftHeaderCellButton)
            : base(customTopLeftHeaderCellButton)
        {
            this.mTreeGridNodeStack = new global::System.Collections.Generic.List<RrxUiTreeGridNode>();
            this.mSavedTreeState = new global::System.Collections.Generic.List<int>();
            // The flag stays false only if resetData throws; the finally block then disposes the
            // base control before the exception leaves the constructor.
            bool flag = false;
            try
            {
                resetData();
                flag = true;
            }
            finally
            {
                if(!flag)
                {
                    base.Dispose(true);
                }
            }
        }
        
        public RrxUiPropertyTreeGridView()
            : base()
        {
            this.mTreeGridNodeStack = new global::System.Collections.Generic.List<RrxUiTreeGridNode>();
            this.mSavedTreeState = new global::System.Collections.Generic.List<int>();
            // Same dispose-on-failure pattern as the other constructor.
            bool flag = false;
            try
            {
                resetData();
                flag = true;
            }
            finally
            {
                if(!flag)
                {
                    base.Dispose(true);
                }
            }
        }
        
        public override void OnMenuItemClick(MenuItems value)
        {
            // Expand-all and collapse-all are handled here; every other menu item goes to the base
            // grid.
            if(value == MenuItems.kExpandAll)
            {
                expandAll();
            }
            else
            {
                if(value != MenuItems.kCollapseAll)
                {
                    base.OnMenuItemClick(value);
                }
                else
                {
                    collapseAll();
                }
            }
        }
        
        public override ResultStatus init(RrxArray data)
        {
            // The base init fills the rows first, so initTreeGrid can then hide the children of
            // nodes that are not expanded.
            base.init(data);
            return initTreeGrid();
        }
        
        public ResultStatus init()
        {
            base.init();
            return initTreeGrid();
        }
        
        /// <summary>
        /// Makes every column unsortable, because sorting would scatter child rows away from their
        /// parents, then walks the rows from last to first. Each collapsed node's descendants are
        /// hidden, so only children of expanded nodes remain visible.
        /// </summary>
        public ResultStatus initTreeGrid()
        {
            int rowNum;
            var iCol = 0;
            var count = Columns.Count;
            if(0 < count)
            {
                do
                {
                    System.Windows.Forms.DataGridViewColumn dataGridViewColumn = Columns[iCol];
                    dataGridViewColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    iCol++;
                } while(iCol < count);
            }
            rowNum = Rows.Count - 1;
            if(rowNum >= 0)
            {
                do
                {
                    var row = Rows[rowNum] as RrxUiTreeGridNode;
                    if(row != null)
                    {
                        if(!row.isExpanded())
                        {
                            CollapseNode(row);
                        }
                    }
                    rowNum--;
                } while(rowNum >= 0);
            }
            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// save current grid state
        /// </summary>
        public override ResultStatus saveGridState()
        {
            // A sort column index of -1 tells restoreGridState to skip re-sorting.
            if(SortedColumn != null)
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
            // Walks the tree from the root; saving from mRoot also clears the previously saved
            // list first.
            _saveNodeStates(mRoot);
            if(CurrentCell != null)
            {
                oldCellCol = CurrentCell.ColumnIndex;
                oldCellRow = CurrentCell.RowIndex;
            }
            // Keeps the grid reachable until the end of the method.
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// restore grid state by using member variables
        /// sorted column index, sort order, scrollbar index and value, current cell, expansion state of tree nodes
        /// </summary>
        public override ResultStatus restoreGridState()
        {
            int rowNum, iCol, cellRow, cellCol;
            // The saved column index is checked against the current ColumnCount because the
            // columns may have changed since the save.
            if(mSortedColumnIdx >= 0)
            {
                var columnNum = mSortedColumnIdx;
                if(columnNum < ColumnCount)
                {
                    // Notifications are suspended only for the Sort call, and the earlier flag
                    // value is put back afterward, so a caller that had already suspended them
                    // stays suspended.
                    bool wasSuspended = mbNotificationSuspended;
                    mbNotificationSuspended = true;
                    Sort(Columns[columnNum], mSortOrder == SortOrder.Ascending
                        ? ListSortDirection.Ascending
                        : ListSortDirection.Descending);
                    mbNotificationSuspended = wasSuspended;
                }
            }
            // Expansion is restored before the current cell and scroll position are set, since
            // both of those steps are applied only to rows that are visible again.
            _restoreNodeStates();
            // Saved positions of -1, as set by clear(true) or when nothing was recorded, skip the
            // matching restore step.
            if(oldCellCol >= 0 && oldCellCol < ColumnCount && oldCellRow >= 0)
            {
                rowNum = oldCellRow;
                // The grid does not accept a hidden cell as the current cell, so a row that is
                // gone or still collapsed keeps the selection where it is.
                if(rowNum < RowCount && Rows[rowNum].Visible)
                {
                    cellRow = oldCellRow;
                    cellCol = oldCellCol;
                    CurrentCell = Rows[cellRow].Cells[cellCol];
                }
            }
            iCol = oldHScrollPosition;
            if(iCol >= 0)
            {
                HorizontalScrollingOffset = iCol;
            }
            if(oldVScrollPosition >= 0)
            {
                int scrollRowNum = oldVScrollPosition;
                // The scroll row must also still exist and be visible; otherwise the vertical
                // scroll position is left unchanged.
                if(scrollRowNum < RowCount && Rows[scrollRowNum].Visible)
                {
                    FirstDisplayedScrollingRowIndex = oldVScrollPosition;
                }
            }
            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// Shows the node and its non-filtered children, unless the node itself is filtered out.
        /// With forceExpand, each such child is expanded with expand(true). Without it, the method
        /// recurses only into children already marked expanded, so nested rows come back exactly as
        /// they were left. The node's own expanded flag is not changed here.
        /// </summary>
        public void ExpandNode(RrxUiTreeGridNode node, bool forceExpand)
        {
            if(node != null)
            {
                // A node with no child list has nothing to show.
                if(node.Nodes == null)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    if(!node.IsFilteredOut)
                    {
                        node.Visible = true;
                        RrxUiTreeGridNode childRow;
                        var i = 0;
                        int count = node.Nodes.size();
                        if(0 < count)
                        {
                            do
                            {
                                childRow = node.Nodes.getAt(i) as RrxUiTreeGridNode;
                                // Rows marked filtered out stay hidden, and so does their whole
                                // subtree, because the recursion does not enter them.
                                if(childRow != null && !childRow.IsFilteredOut)
                                {
                                    childRow.Visible = true;
                                    if(forceExpand)
                                    {
                                        childRow.expand(forceExpand);
                                    }
                                    else
                                    {
                                        if(childRow.isExpanded())
                                        {
                                            ExpandNode(childRow, false);
                                        }
                                    }
                                }
                                i++;
                            } while(i < count);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Non-forced expansion: remembered child expansion is replayed, and no further nodes are
        /// opened.
        /// </summary>
        public void ExpandNode(RrxUiTreeGridNode node)
        {
            ExpandNode(node, false);
        }
        
        /// <summary>
        /// Hides every descendant, depth first, but leaves the node's own visibility and all
        /// expanded flags alone, so a later ExpandNode(node, false) can reopen the same subtree
        /// shape.
        /// </summary>
        public void CollapseNode(RrxUiTreeGridNode node)
        {
            if(node != null)
            {
                if(node.Nodes == null)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    RrxUiTreeGridNode childRow;
                    var i = 0;
                    int count = node.Nodes.size();
                    if(0 < count)
                    {
                        do
                        {
                            childRow = node.Nodes.getAt(i) as RrxUiTreeGridNode;
                            if(childRow != null)
                            {
                                // The grandchildren are hidden before the child itself, so the
                                // whole subtree ends up hidden regardless of each child's expanded
                                // flag.
                                CollapseNode(childRow);
                                childRow.Visible = false;
                            }
                            i++;
                        } while(i < count);
                    }
                    GC.KeepAlive(this);
                }
            }
        }
          /// <summary> expand whole tree view</summary>
          public void expandAll()
          {
              // Expansion starts at the invisible root with expand(true), so every level below it
              // is opened.
              RrxUiTreeGridNode rootNode = mRoot;
              if(rootNode != null)
              {
                  rootNode.expand(true);
                  GC.KeepAlive(this);
              }
          }
          
          /// <summary> collapse whole tree view </summary>
          public void collapseAll()
          {
              if(mRoot != null)
              {
                  if(mRoot.Nodes == null)
                  {
                      GC.KeepAlive(this);
                  }
                  else
                  {
                      int i = 0,
                          count = mRoot.Nodes.size();
                      if(0 < count)
                      {
                          RrxUiTreeGridNode gridNode;
                          do
                          {
                              gridNode = mRoot.Nodes.getAt(i) as RrxUiTreeGridNode;
                              if(gridNode != null)
                              {
                                  gridNode.collapse();
                              }
                              i++;
                          } while(i < count);
                      }
                      GC.KeepAlive(this);
                  }
              }
          }
          
          /// <summary>
          /// converts flat list of fields to list representing tree properties
          /// </summary>
          public ResultStatus addPropertyDataArray(int rowCount, RrxArray arr)
          {
            // The first new row index; only rows from here on are tagged and linked.
            var oldRowNum = Rows.Count;
            if(arr == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kInvalidData;
            }
            if(0 < rowCount)
            {
                var emptyRowNum = rowCount;
                do
                {
                    // createRow returns a tree node bound to this grid, so every added row can
                    // take part in the tree.
                    System.Windows.Forms.DataGridViewRow row = createRow();
                    if(row != null)
                    {
                        row.CreateCells(this);
                        var iCell = 0;
                        var count = row.Cells.Count;
                        if(0 < count)
                        {
                            do
                            {
                                var checkboxCell = row.Cells[iCell] as DataGridViewCheckBoxCell;
                                if(checkboxCell != null)
                                {
                                    // New checkbox cells start as false rather than null.
                                    checkboxCell.Value = false;
                                }
                                iCell++;
                            } while(iCell < count);
                        }
                        Rows.Add(row);
                    }
                    emptyRowNum--;
                }while(emptyRowNum > 0);
            }
            RrxIDataProperties data;
            var iData = 0;
            var dataCount = arr.size();
            if(0 < dataCount)
            {
                do
                {
                    data = arr.getAt(iData) as RrxIDataProperties;
                    if(data != null)
                    {
                        // Each item writes itself into the shared property store. Its id is
                        // recorded in mNewPropertyDataAdded, and undoRemove is called with that id
                        // in the store.
                        data.setDataToDialog(mPropertyArrayArray, true);
                        // Ids are cast to IComparable because the store and the new-item list are
                        // keyed by comparable ids.
                        var newKey = (IComparable)data.getDataId(-1);
                        mNewPropertyDataAdded.add(newKey);
                        mPropertyArrayArray.undoRemove(newKey);
                    }
                    iData++;
                }while(iData < dataCount);
            }

            RrxPropertyDataInfo dataInfo;
            RrxIDataProperties property;
            iData = oldRowNum;
            dataCount = Rows.Count;
            if(oldRowNum < dataCount)
            {
                do
                {
                    dataInfo = mPropertyArrayArray.DataInfoArray.getAt(iData) as RrxPropertyDataInfo;
                    if(dataInfo != null)
                    {
                        property = dataInfo.Data as RrxIDataProperties;
                        if(property != null)
                        {
                            // The Tag holds the data id so the row can be matched back to its
                            // record.
                            Rows[iData].Tag = property.getDataId(-1);
                            // initRow has to run in row order, because each call relies on the
                            // ancestor stack built by the earlier rows.
                            this.initRow(iData);
                        }
                    }
                    iData++;
                }while(iData < dataCount);
            }
            // Same bottom-up collapse pass as initTreeGrid, so rows added under collapsed parents
            // start hidden.
            int nodeIndex = Rows.Count - 1;
            if(nodeIndex >= 0)
            {
                do
                {
                    var gridRow = Rows[nodeIndex] as RrxUiTreeGridNode;
                    if(gridRow != null)
                    {
                        if(!gridRow.isExpanded())
                        {
                            CollapseNode(gridRow);
                        }
                    }
                    nodeIndex--;
                } while(nodeIndex >= 0);
            }
            return ResultStatus.kOk;
          }
          
          /// <summary>
          /// clear whole tree grid contents, optionally removing all temporary states
          /// </summary>
          public void clear(bool removeAllTemporaryStates)
          {
              // The plain clear() empties the rows and the tree but keeps the saved state. Passing
              // true also forgets the saved expansion list and sets the scroll and cell positions
              // to -1, so the next restoreGridState skips them.
              clear();
              if(removeAllTemporaryStates)
              {
                  mSavedTreeState.Clear();
                  resetData(false);
                  oldHScrollPosition = -1;
                  oldVScrollPosition = -1;
                  oldCellCol = -1;
                  oldCellRow = -1;
              }
          }

          /// <summary>
          /// overriden to clear whole tree grid contents
          /// </summary>
          public override void clear()
          {
              base.clear();
              // Emptying the stack and setting the level to -1 makes the next initRow push the
              // root again as the level -1 parent.
              mTreeGridNodeStack.Clear();
              mnLevelLast = -1;
              if(mRoot != null && mRoot.Nodes != null)
              {
                  // The root is kept and only loses its children, so the same root object survives
                  // every clear.
                  mRoot.Nodes.removeAll();
              }
              GC.KeepAlive(this);
          }
          
          /// <summary> get the root node of the tree grid </summary>
          public RrxUiTreeGridNode Root
          {
              get
              {
                  return mRoot;
              }
          }

        /// <summary>
        /// Each row is checked against the external tree view through the data info at the same
        /// index. The value returned is the check result of the last row that had data info, kOk
        /// when no row was checked, and kInvalidData when no tree view is attached.
        /// </summary>
        public override ResultStatus filterRowsUsingTreeView()
        {
            if(this.mTreeViewExtended == null)
            {
                return ResultStatus.kInvalidData;
            }
            ResultStatus result = ResultStatus.kOk;
            RrxUiTreeGridNode currRow;
            var iRow = 0;
            var rowCount = RowCount;
            if(0 < rowCount)
            {
                do
                {
                    currRow = Rows[iRow] as RrxUiTreeGridNode;
                    if(currRow != null)
                    {
                        var dataInfo = mPropertyArrayArray.getPropertyDataInfoAt(iRow);
                        if(dataInfo != null)
                        {
                            // kNotFound and kFail leave the row unfiltered, so it is shown
                            // again only if its parent is expanded, while any other result hides
                            // and collapses it.
                            RrxUiVirtualTreeNode filterNode = mTreeViewExtendedRootNode;
                            result = mTreeViewExtended.isNodeFiltered(dataInfo.Data, filterNode);
                            switch(result)
                            {
                                case ResultStatus.kNotFound:
                                case ResultStatus.kFail:
                                    // A row that comes back unfiltered under a collapsed parent,
                                    // or with no parent, keeps its current visibility.
                                    if(currRow.Parent != null && currRow.Parent.isExpanded())
                                    {
                                        currRow.Visible = true;
                                    }
                                    currRow.IsFilteredOut = false;
                                    break;
                                default:
                                    // The row is collapsed before it is hidden, so its children do
                                    // not stay open under a hidden parent.
                                    currRow.collapse();
                                    currRow.Visible = false;
                                    currRow.IsFilteredOut = true;
                                    break;
                            }
                        }
                    }
                    iRow++;
                } while(iRow < rowCount);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// overridden to fix selection of hidden tree grid nodes
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            // Nested SelectionChanged events raised by the deselection below skip straight past
            // this block.
            if(!mbTreeOnSelectionChanged)
            {
                base.OnSelectionChanged(e);
                this.mbTreeOnSelectionChanged = true;
                RrxUiTreeGridNode customRow;
                var rowNum = 0;
                var rowCount = this.SelectedRows.Count;
                if(0 < rowCount)
                {
                    do
                    {
                        customRow = SelectedRows[rowNum] as RrxUiTreeGridNode;
                        if(customRow != null && !customRow.Visible)
                        {
                            // Deselecting removes the row from SelectedRows, so the index is
                            // stepped back and the count re-read; the next item then moves into
                            // the same index. Example: three selected rows with index 1 hidden;
                            // after deselecting it the count is 2, and index 1 now holds the
                            // former third row.
                            customRow.Selected = false;
                            rowNum--;
                            rowCount = this.SelectedRows.Count;
                        }
                        rowNum++;
                    }while(rowNum < rowCount);
                }
                this.mbTreeOnSelectionChanged = false;
            }
        }

          private void onDestroy()
          {
          }
          /// <summary>reinitialize member variables</summary>
          protected void resetData()
          {
              // The row template is a tree node, so rows the grid creates itself are also tree
              // nodes.
              RowTemplate = new RrxUiTreeGridNode();
              AllowUserToAddRows = false;
              AllowUserToDeleteRows = false;
              // A new root replaces any earlier tree. It is flagged as root so _saveNodeStates
              // always descends into it, and it is bound to this grid.
              RrxUiTreeGridNode rootNode = new RrxUiTreeGridNode();
              this.mRoot = rootNode;
              rootNode.IsRoot = true;
              // -1 makes the next initRow push the root onto the node stack first.
              mnLevelLast = -1;
              mRoot.TreeGrid = this;
              mbTreeOnSelectionChanged = false;
              if(Application.RenderWithVisualStyles)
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
          
          /// <summary>reimplemented from base class </summary>
          protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
          {
              base.OnRowsAdded(e);
          }
          
          /// <summary>disable sorting of items in this grid - always return 0</summary>
          protected override void OnSortCompare(DataGridViewSortCompareEventArgs e)
          {

          }
          
          /// <summary>disable grid data sorting</summary>
          protected override void OnSorted(EventArgs e)
          {
          }

          /// <summary>
          /// initialize row at given index
          /// </summary>
          /// <param name="nRowIndex"></param>
          protected override void initRow(int nRowIndex)
          {
              RrxPropertyDataInfo dataInfo;
              RrxUiTreeGridNode currRow = Rows[nRowIndex] as RrxUiTreeGridNode;
              // Rows that are not tree nodes get none of the base initialisation either.
              if(currRow == null)
              {
                  GC.KeepAlive(this);
                  return;
              }
              base.initRow(nRowIndex);
              dataInfo = mPropertyArrayArray.DataInfoArray.getAt(nRowIndex) as RrxPropertyDataInfo;
              if(dataInfo == null)
              {
                  GC.KeepAlive(this);
                  return;
              }
              // An empty stack, which happens after clear() or resetData, starts with the root as
              // the parent of level 0.
              if(mnLevelLast < 0)
              {
                  mTreeGridNodeStack.Add(mRoot);
              }
              var level = dataInfo.TreeLevel;
              // When the level drops, one entry per level is removed until the stack holds the new
              // level plus two entries. Example: after a level-2 row the count is 4, and a level-0
              // row removes at indices 2 and 1, leaving 2 entries; the slot at index 1 is then
              // overwritten by the new row.
              if(mnLevelLast != level && mnLevelLast > level)
              {
                  if(mnLevelLast > level)
                  {
                      do
                      {
                          mTreeGridNodeStack.RemoveAt(mnLevelLast);
                          mnLevelLast--;
                      }while(mnLevelLast > dataInfo.TreeLevel);
                  }
              }
              var cnt = mTreeGridNodeStack.Count;
              // A level deeper than any open parent is reduced by one and written back into the
              // data info. Example: a level-2 row right after a level-0 row sees a stack of 2,
              // becomes level 1, and attaches under that level-0 row.
              if(level >= cnt)
              {
                  var newTreeLevel = dataInfo.TreeLevel - 1;
                  dataInfo.TreeLevel = newTreeLevel;
              }
              mTreeGridNodeStack[dataInfo.TreeLevel].addChildNode(currRow);
              if(mTreeGridNodeStack.Count > dataInfo.TreeLevel + 1)
              {
                  int tmp = dataInfo.TreeLevel + 1;
                  mTreeGridNodeStack[tmp] = currRow;
              }
              else
              {
                  mTreeGridNodeStack.Add(currRow);
              }
              // A row that is already hidden when it is linked counts as filtered out, so later
              // expansion does not show it.
              byte isFiltered = (byte)(currRow.Visible ? 0 : 1);
              currRow.IsFilteredOut = isFiltered != 0;
              if(dataInfo.TreeLevel > 0)
              {
                  int parentStackIndex = dataInfo.TreeLevel - 1;
                  // Rows below level 0 are hidden when the stack entry at one level up from the
                  // row's level is not expanded.
                  if(!mTreeGridNodeStack[parentStackIndex].isExpanded())
                  {
                      currRow.Visible = false;
                  }
              }
              mnLevelLast = dataInfo.TreeLevel;
              GC.KeepAlive(this);
          }
          
          /// <summary>reimplemented from base clsas </summary>
          protected override DataGridViewRow createRow()
          {
              // Binding the node to this grid at creation lets it reach the grid before initRow
              // adds it to the tree.
              RrxUiTreeGridNode newNode = new RrxUiTreeGridNode();
              newNode.TreeGrid = this;
              return newNode;
          }
          
          /// <summary>
          /// Draws a dotted tree index such as "2.1.3" in the row header, unless row headers are
          /// hidden. The header is widened to fit the text but never narrowed.
          /// </summary>
          protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
          {
              StringFormat headerFormat = null;
              base.OnRowPostPaint(e);
              if(!mbHideRowHeader)
              {
                  if(e == null)
                  {
                      return;
                  }
                  var row = Rows[e.RowIndex] as RrxUiTreeGridNode;
                  var rowCount = Rows.Count;
                  // The capacity is only a starting size, taken from the digit count of the row
                  // count.
                  StringBuilder treeIndex = new StringBuilder(rowCount.ToString().Length);
                  treeIndex.Append(row.TreeIndex);
                  // Ancestor indexes are put in front one parent at a time, Level-1 times.
                  // Example: a level-3 row with index 3, parent index 1 and grandparent index 2
                  // gives "2.1.3".
                  if(row.Level > 1)
                  {
                      int level = row.Level;
                      var cellRow = row.Parent;
                      if(1 < level)
                      {
                          var itemLevel = level - 1;
                          do
                          {
                              if(cellRow != null)
                              {
                                  treeIndex.Insert(0, ".");
                                  treeIndex.Insert(0, cellRow.TreeIndex);
                                  cellRow = cellRow.Parent;
                              }
                              itemLevel--;
                          }while(itemLevel > 0);
                      }
                  }
                  SizeF size = e.Graphics.MeasureString(treeIndex.ToString(), Font);
                  // 20 pixels of padding are added to the measured text width. Example: text 34.6
                  // px wide needs 54 px, and a header that is already 60 px wide is left as it is.
                  var newWidth = (int)(size.Width + 20d);
                  if(RowHeadersWidth < newWidth)
                  {
                      RowHeadersWidth = (int)(size.Width + 20d);
                  }
                  using(headerFormat = new StringFormat())
                  {
                      headerFormat.Alignment = StringAlignment.Near;
                      Rectangle bounds = e.RowBounds;
                      Point drawLocation = bounds.Location;
                      bounds = e.RowBounds;
                      Rectangle rowBounds = e.RowBounds;
                      Point location = rowBounds.Location;
                      float heightRow = bounds.Height;
                      // The text is centred vertically and set 15 px from the row's left edge.
                      // Example: a row 22 px high with text 14 px high puts the text 4 px below
                      // the row top.
                      double halfHeight = (heightRow - size.Height) / 2d;
                      float textPosY = (float)(drawLocation.Y + halfHeight);
                      float textPosX = location.X + 15f;
                      e.Graphics.DrawString(treeIndex.ToString(), Font, SystemBrushes.ControlText,
                          textPosX, textPosY, headerFormat);
                  }
              }
              GC.KeepAlive(this);
          }
          
          /// <summary>
          /// reimplemented from base class, fixes tree nodes
          /// </summary>
          /// <param name="index">row index</param>
          protected override void _removeRow(int index)
          {
              // An index out of range is ignored.
              if(index >= 0 && index < RowCount)
              {
                  RrxUiTreeGridNode nodeToRemove = Rows[index] as RrxUiTreeGridNode;
                  if(nodeToRemove != null)
                  {
                      // The node is detached from the root's child list before the row leaves the
                      // grid.
                      mRoot.removeChildNode(nodeToRemove);
                  }
                  Rows.RemoveAt(index);
              }
              GC.KeepAlive(this);
          }
          
          /// <summary>
          /// save expansion state of tree grid nodes
          /// </summary>
          /// <param name="node"></param>
          protected void _saveNodeStates(RrxUiTreeGridNode node)
          {
              if(node != null)
              {
                  if(node == mRoot)
                  {
                      mSavedTreeState.Clear();
                  }
                  if(!node.isExpanded() && !node.IsRoot)
                  {
                      GC.KeepAlive(this);
                  }
                  else
                  {
                      if(node.Index >= 0)
                      {
                          mSavedTreeState.Add(node.Index);
                      }
                      RrxUiTreeGridNode childRow;
                      var i = 0;
                      int count = node.Nodes.size();
                      if(0 < count)
                      {
                          do
                          {
                              childRow = node.Nodes.getAt(i) as RrxUiTreeGridNode;
                              if(childRow != null)
                              {
                                  _saveNodeStates(childRow);
                              }
                              i++;
                          } while(i < count);
                      }
                  }
              }
          }
          
          /// <summary> restore expansion state of previously saved rows </summary>
          protected void _restoreNodeStates()
          {
              // Everything is collapsed first, so only the saved nodes end up open.
              collapseAll();
              RrxUiTreeGridNode savedRow;
              int savedRowNum = 0,
                  savedRowCount = mSavedTreeState.Count;
              if(0 < savedRowCount)
              {
                  do
                  {
                      if(mSavedTreeState[savedRowNum] >= 0 && mSavedTreeState[savedRowNum] < Rows.Count)
                      {
                          savedRow = Rows[mSavedTreeState[savedRowNum]] as RrxUiTreeGridNode;
                          if(savedRow != null)
                          {
                              // The list is parent-first, so expanding a parent shows its children
                              // before they are reached here. A saved node whose parent was not
                              // reopened stays hidden and is skipped.
                              if(savedRow.Visible)
                              {
                                  savedRow.expand();
                              }
                          }
                      }
                      savedRowNum++;
                  } while(savedRowNum < savedRowCount);
              }
              GC.KeepAlive(this);
          }

          
          protected override void Dispose(bool disposing)
          {
              // When disposing, onDestroy runs and the finally block disposes the base; the return
              // skips the non-disposing call below.
              if(disposing)
              {
                  try
                  {
                      onDestroy();
                    return;
                  }
                  finally
                  {
                    base.Dispose(true);
                      
                  }
              }
              base.Dispose(false);
          }
      }
