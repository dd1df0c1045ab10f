/*
 * Extends the WinForms TreeView with multi-selection (Ctrl-click toggling, Shift-click ranges,
 * Ctrl+A), kept in mSelectedNodes and shown through node colors and owner drawing, with gray or
 * red text for nodes whose virtual node is marked ignored or deleted. Tree nodes are built from a
 * list of virtual nodes by _addVirtualNodesToTree, which applies a text filter and a node-type
 * filter. _updateTreeNodeTextCollapse then refreshes labels and re-expands nodes from the virtual
 * nodes' IsExpanded flags, which OnAfterExpand and OnAfterCollapse keep current. saveState records
 * expansion, selection and the top node's path, and restoreState replays them while mbUpdating
 * makes the selection handlers stand aside. reset clears all of this and installs a fresh virtual
 * node array.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    // This can be used to render "ignored" or "deleted" nodes.
    public partial class RrxUiTreeViewExtended : TreeView
    {
        /// <summary>
        /// The value -123 for kIgnoreFiltering is the same literal that reset, reapplyFilter and
        /// _addVirtualNodesToTree use to mean no node-type filter is active.
        /// </summary>
        public enum NodeType {
          kIgnoreFiltering = -123,
          kNormal = 0,
          kIgnored = 1,
          kDeleted = 2,
        }

        /// <summary>
        /// The setter raises OnBeforeSelect and OnAfterSelect itself with a ByKeyboard action, so a
        /// selection set from code still reaches the multi-selection logic, which returns early for
        /// TreeViewAction.Unknown. If a handler cancels, the base selection is left unchanged and
        /// no after-select notification is raised.
        /// </summary>
        public virtual TreeNode SelectedNode
        {
            get
            {
                return base.SelectedNode;
            }
            set
            {
                TreeViewCancelEventArgs treeViewCancelEventArgs = new TreeViewCancelEventArgs(value, false, TreeViewAction.ByKeyboard);
                this.OnBeforeSelect(treeViewCancelEventArgs);
                if (treeViewCancelEventArgs.Cancel) {
                    GC.KeepAlive(this);
                    return;
                }
                base.SelectedNode = value;
                this.OnAfterSelect(new TreeViewEventArgs(value, TreeViewAction.ByKeyboard));
            }
        }

        /// <summary>
        /// Snapshots the view for restoreState: every expanded node that has children, the selected
        /// node (null if it is not an RrxUiTreeNodeExtended) and the FullPathExt of the top visible
        /// node. restoreState does nothing until this has run once.
        /// </summary>
        public void saveState()
        {
            // Cleared first so expanded nodes from an earlier snapshot do not carry over; the list
            // holds the node objects themselves.
            this.mExpandedNodes.removeAll();
            this._saveExpandState(base.Nodes);
            this.mOldSelectedNode = this.SelectedNode as RrxUiTreeNodeExtended;
            RrxUiTreeNodeExtended treeNodeExtended = base.TopNode as RrxUiTreeNodeExtended;
            if (treeNodeExtended != null) {
                this.mTopNodeFullPathExt = treeNodeExtended.FullPathExt;
            }
            else {
                this.mTopNodeFullPathExt = null;
            }
            this.mbStateSaved = true;
        }

        /// <summary>
        /// Collapses the whole tree and then re-expands the recorded nodes, repaints the
        /// multi-selection and reselects the old node. The reselection runs with mbUpdating set, so
        /// OnBeforeSelect and OnAfterSelect return early and leave mSelectedNodes and the range
        /// anchor alone. Scrolling is restored last: by looking up the saved top path as a node
        /// Name, which _addVirtualNodesToTree sets to FullPathExt, or else by reusing the top node
        /// captured before collapsing.
        /// </summary>
        public void restoreState()
        {
            if (this.mbStateSaved) {
                // Captured before CollapseAll, because collapsing can move the top node.
                TreeNode topNode = base.TopNode;
                this.mbUpdating = true;
                base.CollapseAll();
                if (this.mExpandedNodes.size() > 0) {
                    this._restoreExpandState(base.Nodes);
                }
                this.showSelection();
                RrxUiTreeNodeExtended oldSelectedNode = this.mOldSelectedNode;
                if (null != oldSelectedNode) {
                    this.SelectedNode = oldSelectedNode;
                }
                this.mbUpdating = false;
                if (!string.IsNullOrEmpty(this.mTopNodeFullPathExt)) {
                    string hashKey = this.mTopNodeFullPathExt;
                    // Find with searchAllChildren true searches every level by Name; when several
                    // nodes share the key, the first one found becomes the top node.
                    TreeNode[] nodeArray = base.Nodes.Find(hashKey, true);
                    if (null != nodeArray && nodeArray.Length > 0) {
                        base.TopNode = nodeArray[0];
                    }
                }
                else if (topNode != null) {
                    base.TopNode = topNode;
                }
            }
        }

        /// <summary>
        /// Expands every node at a depth below level, so level 2 opens the roots and their children
        /// while level 0 or less leaves everything collapsed. The result is saved through saveState
        /// so a later restoreState reproduces it, and the view is scrolled to the first root.
        /// </summary>
        public void expandToLevel(int level)
        {
            base.CollapseAll();
            this._expandToLevel(base.Nodes, level);
            this.saveState();
            if (base.Nodes != null && base.Nodes.Count > 0) {
                base.TopNode = base.Nodes[0];
                if (base.TopNode != null) {
                    base.TopNode.EnsureVisible();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the control to its empty state: selection anchors, saved state, filter memory,
        /// tree nodes and the selected-node list are cleared, and the virtual node array is
        /// disposed and replaced by a new one. Setting SelectedNode to null goes through the
        /// overridden setter, so the selection handlers run with a null node.
        /// </summary>
        public void reset()
        {
            this.mbStateSaved = false;
            this.mLastNode = null;
            this.mFirstNode = null;
            this.mbUpdating = false;
            this.mnVisibleLevels = -1;
            this.mOldFiltered_Text = string.Empty;
            // -123 means no node-type filter, matching the initial value of the field.
            this.mOldFiltered_NodeType = -123;
            this.mTopNodeFullPathExt = null;
            this.mTopNode = null;
            this.SelectedNode = null;
            this.mbSelectAllFromDoubleClick = false;
            if (null != this.mVirtualNodes) {
                this.mVirtualNodes.removeAll();
                if (null != this.mVirtualNodes) {
                    this.mVirtualNodes.Dispose();
                    this.mVirtualNodes = null;
                }
            }
            this.mVirtualNodes = new RrxUiVirtualTreeNodeArray();
            RrxUiVirtualTreeNodeArray virtualNodes = this.mVirtualNodes;
            virtualNodes.UniqueItems = false;
            base.Nodes.Clear();
            this.mSelectedNodes.deleteAll();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Remembers the filter for reapplyFilter. A null or empty text keeps the previously stored
        /// text, so only reset clears it.
        /// </summary>
        public void setActiveFilter(int nodeType, string text)
        {
            this.mOldFiltered_NodeType = nodeType;
            if (!string.IsNullOrEmpty(text))
                this.mOldFiltered_Text = text;
        }

        /// <summary>
        /// Each flag chooses between the remembered value and the neutral one (-123 or empty text).
        /// For example, reapplyFilter(false, true) calls filter(-123, stored text), keeping only
        /// the text filter.
        /// </summary>
        public void reapplyFilter(bool nApplyNodeType, bool bApplyTextFilter)
        {
            int nodeType = -123;
            string text = "";
            if (nApplyNodeType)
                nodeType = this.mOldFiltered_NodeType;
            if (bApplyTextFilter)
                text = this.mOldFiltered_Text;
            this.filter(nodeType, text);
        }

        /// <summary>
        /// Returns kInvalidInput for null data. With no starting node the whole virtual node array
        /// is asked, or kNotFound is returned when there is none; otherwise the search is delegated
        /// to the starting node.
        /// </summary>
        public ResultStatus isNodeFiltered(RrxIData data, RrxUiVirtualTreeNode startingNode)
        {
            if (null == data)
                return ResultStatus.kInvalidInput;
            if (startingNode == null) {
                if (null == mVirtualNodes) {
                    GC.KeepAlive(this);
                    return ResultStatus.kNotFound;
                }
                ResultStatus resultStatus = mVirtualNodes.isNodeFiltered(data);
                GC.KeepAlive(this);
                return resultStatus;
            }
            ResultStatus resultStatus1 = startingNode.isNodeFiltered(data);
            GC.KeepAlive(this);
            return resultStatus1;
        }

        /// <summary>
        /// ExpandAll can scroll the view, so the previous top node is put back afterwards and the
        /// selected node is then brought into view, which may scroll again.
        /// </summary>
        public void ExpandAllExt()
        {
            TreeNode topNode = base.TopNode;
            base.ExpandAll();
            if (topNode != null) {
                base.TopNode = topNode;
            }
            if (this.SelectedNode != null) {
                this.SelectedNode.EnsureVisible();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Paints one node label. Nodes without a tree or text are skipped. The background is
        /// filled with the selection brush when the node is in mSelectedNodes and with the window
        /// color otherwise, and the text color comes from getColorForNode.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (null != e) {
                if (null == e.Node) {
                    GC.KeepAlive(this);
                    return;
                }
                else if (null == e.Node.TreeView) {
                    GC.KeepAlive(this);
                    return;
                }
                else if (null == e.Node.Text) {
                    GC.KeepAlive(this);
                    return;
                }

                Rectangle bounds = e.Bounds;
                Font font;
                if (null != e.Node.NodeFont)
                    font = e.Node.NodeFont;
                else
                    font = e.Node.TreeView.Font;

                SizeF sizeF = e.Graphics.MeasureString(e.Node.Text, font);
                // The fill covers only the label plus 6 pixels of padding rather than the full
                // row; a label measuring 80.7 pixels gets a width of 86.
                bounds.Width = (int)sizeF.Width + 6;

                RrxUiTreeNodeExtended nodeE = e.Node as RrxUiTreeNodeExtended;
                if ((null != nodeE) && this.mSelectedNodes.find(nodeE)) {
                    Color color = this.getColorForNode(e.Node, true);
                    e.Graphics.FillRectangle(mSelectedTreeBrush, bounds);
                    TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds, color, TextFormatFlags.Default);
                }
                else {
                    Color color = this.getColorForNode(e.Node, false);
                    e.Graphics.FillRectangle(SystemBrushes.Window, bounds);
                    TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds, color, TextFormatFlags.Default);
                }
                GC.KeepAlive(this);

            }
        }

        /// <summary>
        /// Handles keys on release. Ctrl+A selects every visible node unless a double-click came
        /// first, in which case that one Ctrl+A only clears the flag. F2 starts label editing. The
        /// numeric keypad + expands the selected node only if it is collapsed and has children, and
        /// the keypad - collapses it only if it is expanded.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Control && e.KeyCode == Keys.A) {
                if (!this.mbSelectAllFromDoubleClick)
                    this.selectAllNodes();
                else
                    this.mbSelectAllFromDoubleClick = false;
            }
            else if (e.KeyCode == Keys.F2) {
                if (null != SelectedNode)
                    this.SelectedNode.BeginEdit();
            }
            else if (e.KeyCode == Keys.Add) {
                if ((null != this.SelectedNode) && !this.SelectedNode.IsExpanded && (null != this.SelectedNode.Nodes) && this.SelectedNode.Nodes.Count > 0)
                    this.SelectedNode.Expand();
            }
            else if (e.KeyCode == Keys.Subtract && (null != this.SelectedNode) && this.SelectedNode.IsExpanded)
                this.SelectedNode.Collapse();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The getter returns the live list. The setter ignores null and copies the items into the
        /// existing list instead of replacing it; old highlights are removed before clearing and
        /// the new items are highlighted afterwards.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RrxArray SelectedNodes
        {
            get
            {
                return this.mSelectedNodes;
            }
            set
            {
                if (null == value)
                    return;

                this.hideSelection();
                this.mSelectedNodes.removeAll();
                int i;
                int n;

                for (i = 0, n = value.size(); i < n; i++)
                    this.mSelectedNodes.add(value.getAt(i));
                this.showSelection();
            }
        }

        /// <summary>
        /// Runs before the selection moves. Ctrl-clicking a node that is already in the
        /// multi-selection removes it and cancels the move, so the focused node stays where it was.
        /// Otherwise the node is recorded as mLastNode and, unless Shift is held, as mFirstNode,
        /// the anchor used for Shift ranges.
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (e.Action == TreeViewAction.Unknown) {
                GC.KeepAlive(this);
                return;
            }
            else if (this.mbUpdating) {
                return;
            }

            Keys modifierKeys = Control.ModifierKeys;
            // The comparisons use equality, so with Ctrl and Shift both held neither flag is set
            // and the click acts as a plain selection.
            bool keyDown1 = ((int)modifierKeys == (int)Keys.Control);
            bool keyDown2 = ((int)modifierKeys == (int)Keys.Shift);
            RrxUiTreeNodeExtended node = e.Node as RrxUiTreeNodeExtended;

            if (keyDown1 && this.mSelectedNodes.find(node)) {
                this.hideSelection();
                this.mSelectedNodes.remove(node);
                this.showSelection();
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }

            this.mLastNode = node;
            if (!keyDown2)
                this.mFirstNode = node;
        }

        /// <summary>
        /// Updates mSelectedNodes after the selection has moved. Ctrl toggles the node, Shift
        /// selects a range from the anchor, and a plain selection replaces the list with the single
        /// node. The early returns also skip base.OnAfterSelect, so AfterSelect subscribers are not
        /// told about Unknown actions, selections made during restoreState, or nodes that are not
        /// RrxUiTreeNodeExtended.
        /// </summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (e.Action == TreeViewAction.Unknown) {
                GC.KeepAlive(this);
                return;
            }
            else if (this.mbUpdating) {
                return;
            }

            Keys modifierKeys = Control.ModifierKeys;
            bool bControlDown = ((int)modifierKeys == (int)Keys.Control);
            bool bShiftDown = ((int)modifierKeys == (int)Keys.Shift);
            RrxUiTreeNodeExtended node = e.Node as RrxUiTreeNodeExtended;
            if (null == node) {
                GC.KeepAlive(this);
                return;
            }

            if (bControlDown) {
                if (!this.mSelectedNodes.find(node))
                    this.mSelectedNodes.add(node);
                else {
                    this.hideSelection();
                    this.mSelectedNodes.remove(node);
                }
                this.showSelection();
            }
            else if (bShiftDown) {
                // The anchor was left unchanged by OnBeforeSelect because Shift is down; if none
                // has been set yet, the clicked node serves as the anchor.
                RrxUiTreeNodeExtended firstNode = this.mFirstNode ?? node;
                RrxUiTreeNodeExtended lastNode = e.Node as RrxUiTreeNodeExtended;
                // checkIfParent also returns true for the same node, so Shift-clicking the anchor
                // itself takes the ancestor path below.
                bool bFirstIsAncestor = this.checkIfParent(firstNode, lastNode);
                bool bLastIsAncestor = false;
                if (!bFirstIsAncestor) {
                    bLastIsAncestor = this.checkIfParent(lastNode, firstNode);
                    // The nodes are swapped so that firstNode is always the ancestor when the
                    // ancestor path is taken.
                    if (bLastIsAncestor) {
                        RrxUiTreeNodeExtended previousFirst = firstNode;
                        firstNode = lastNode;
                        lastNode = previousFirst;
                    }
                    else if ((firstNode.Parent == null && lastNode.Parent == null) || firstNode.Parent != null && firstNode.Parent.Nodes.Contains(lastNode)) {
                        int firstIndex = firstNode.Index;
                        int lastIndex = lastNode.Index;
                        if (lastIndex < firstIndex) {
                            RrxUiTreeNodeExtended previousFirst = firstNode;
                            firstNode = lastNode;
                            firstIndex = lastNode.Index;
                            lastIndex = previousFirst.Index;
                        }

                        RrxUiTreeNodeExtended current = firstNode;
                        // A sibling range replaces any earlier multi-selection.
                        this.mSelectedNodes.removeAll();
                        if (null != firstNode) {
                            while (firstIndex < lastIndex) {
                                if (current.IsVisible && !this.mSelectedNodes.find(current)) {
                                    this.mSelectedNodes.add(current);
                                    this._selectAllNodes(current.Nodes);
                                }
                                current = current.NextNode as RrxUiTreeNodeExtended;
                                checked { ++firstIndex; }
                                if (null == current)
                                    break;
                            }
                        }

                        if (current.IsVisible)
                            this.mSelectedNodes.add(current);
                    }
                    else {
                        // Nodes in unrelated branches get no range; both ends are simply added to
                        // the existing selection.
                        if (!this.mSelectedNodes.find(firstNode))
                            this.mSelectedNodes.add(firstNode);
                        if (!this.mSelectedNodes.find(lastNode))
                            this.mSelectedNodes.add(lastNode);
                    }
                }
                // In the ancestor case, the walk goes from the descendant up to and including the
                // ancestor and adds each visible node. An anchor A and a click on A/B/C add C, B
                // and A. When the ancestor is a root, the walk ends when Parent becomes null. The
                // existing selection is kept.
                if (bFirstIsAncestor || bLastIsAncestor) {
                    RrxUiTreeNodeExtended visibleNode = lastNode;
                    if (null != lastNode) {
                        while (visibleNode != firstNode.Parent) {
                            if (visibleNode.IsVisible && !this.mSelectedNodes.find(visibleNode))
                                this.mSelectedNodes.add(visibleNode);
                            visibleNode = visibleNode.Parent as RrxUiTreeNodeExtended;
                            if (null == visibleNode)
                                break;
                        }
                    }
                }
                this.showSelection();
            }
            else {
                // A plain selection clears the old highlights before emptying the list, since
                // hideSelection only restores colors on nodes still in it.
                if (this.mSelectedNodes.size() > 0) {
                    this.hideSelection();
                    this.mSelectedNodes.removeAll();
                }

                RrxUiTreeNodeExtended clicked = e.Node as RrxUiTreeNodeExtended;
                this.mSelectedNodes.add(clicked);
            }

            base.OnAfterSelect(e);
        }

        /// <summary>
        /// Highlight colors are removed only when HideSelection is set. mSelectedNodes is kept, so
        /// OnGotFocus can paint the same selection again.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (!this.HideSelection)
                return;
            this.hideSelection();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.showSelection();
        }

        /// <summary>
        /// Sets a flag so the next Ctrl+A key-up is swallowed once. The base method is not called,
        /// so DoubleClick subscribers are not notified.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            this.mbSelectAllFromDoubleClick = true;
        }

        /// <summary>
        /// When the selected node sits inside the subtree being collapsed (but is not the
        /// collapsing node itself), the selection is cleared through the overridden setter before
        /// the collapse goes ahead.
        /// </summary>
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            if (!ReferenceEquals(e.Node, this.SelectedNode)) {
                bool flag = this.checkIfParent(e.Node, this.SelectedNode);
                if (flag)
                    this.SelectedNode = null;
            }
            base.OnBeforeCollapse(e);
        }

        /// <summary>
        /// Copies the collapsed state into the virtual node so that trees rebuilt from it keep this
        /// node closed.
        /// </summary>
        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            var rrxTreeNodeExtended = e.Node as RrxUiTreeNodeExtended;
            if (rrxTreeNodeExtended != null && rrxTreeNodeExtended.VirtualNode != null)
                rrxTreeNodeExtended.VirtualNode.IsExpanded = false;
            base.OnAfterCollapse(e);
        }

        /// <summary>
        /// Copies the expanded state into the virtual node; _updateTreeNodeTextCollapse reads it to
        /// re-expand rebuilt nodes.
        /// </summary>
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            var rrxTreeNodeExtended = e.Node as RrxUiTreeNodeExtended;
            if (rrxTreeNodeExtended != null && rrxTreeNodeExtended.VirtualNode != null)
                rrxTreeNodeExtended.VirtualNode.IsExpanded = true;
            base.OnAfterExpand(e);
        }

        /// <summary>
        /// Creates tree nodes under rootNode, or at the top level when it is null, for each virtual
        /// node that passes the filters. Unless forced, a node that matches the text neither itself
        /// nor through any descendant is marked out of the tree and filtered by text. A node whose
        /// type equals an active type filter is marked filtered and skipped with its whole subtree.
        /// Only filterLevel levels are built: with 2, roots and their children get tree nodes but
        /// grandchildren do not.
        /// </summary>
        protected void _addVirtualNodesToTree(int nFilterNodeType, string sFilterText, int filterLevel, bool bForceShow, RrxArray virtualNodes, RrxUiTreeNodeExtended rootNode)
        {
            if (null != virtualNodes) {
                int num = virtualNodes.size();
                for (int i = 0; i < num; i++) {
                    RrxUiVirtualTreeNode virtualNode = virtualNodes.getAt(i) as RrxUiVirtualTreeNode;
                    if (virtualNode == null)
                        continue;
                    bool bMatches = false;
                    if (!bForceShow) {
                        bMatches = virtualNode.contains(sFilterText);
                        if (!bMatches) {
                            bool bDescendantMatches = virtualNode.nodesContain(sFilterText);
                            if (!bDescendantMatches) {
                                virtualNode.IsInTree = false;
                                virtualNode.IsFilteredByText = true;
                                continue;
                            }
                        }
                    }
                    // A node of the filtered type gets no tree node and its children are never
                    // visited.
                    if (virtualNode.NodeType == nFilterNodeType && nFilterNodeType != -123)
                        virtualNode.IsFilteredByNodeType = true;
                    else {
                        virtualNode.IsFilteredByText = false;
                        virtualNode.IsFilteredByNodeType = false;
                        if (filterLevel > 0) {
                            RrxUiTreeNodeExtended extended = new RrxUiTreeNodeExtended();
                            if (null != extended) {
                                extended.VirtualNode = virtualNode;
                                extended.Tag = virtualNode.Data;
                                virtualNode.IsInTree = true;
                                if (null == rootNode) {
                                    if (null == base.Nodes)
                                        continue;
                                    base.Nodes.Add(extended);
                                }
                                else
                                    rootNode.Nodes.Add(extended);
                                // Set after the node is attached; restoreState finds nodes through
                                // this Name with Nodes.Find.
                                extended.Name = extended.FullPathExt;
                                if (null != virtualNode.Nodes && virtualNode.Nodes.size() > 0) {
                                    byte nShowAll;
                                    // If this node matched the text itself, all its descendants
                                    // are shown unfiltered. If only a descendant matched, the
                                    // children are filtered again, so only the paths leading to
                                    // matches appear.
                                    if (bMatches || bForceShow)
                                        nShowAll = 1;
                                    else
                                        nShowAll = 0;
                                    this._addVirtualNodesToTree(nFilterNodeType, sFilterText, filterLevel - 1, nShowAll > 0, virtualNode.Nodes, extended);
                                }
                                // Picks up the node whose path matches the saved top path, so the
                                // rebuilt tree can be scrolled back to it.
                                string mTopNodeFullPathExt = this.mTopNodeFullPathExt;
                                if (extended.FullPathExt == mTopNodeFullPathExt)
                                    this.mTopNode = extended;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks every level below rootNode (filterLevel is passed through unchanged). It refreshes
        /// each label from its virtual node and expands nodes whose virtual node is marked expanded
        /// and which have children. Expanding raises OnAfterExpand, which sets the same flag again.
        /// </summary>
        protected void _updateTreeNodeTextCollapse(int filterLevel, RrxUiTreeNodeExtended rootNode)
        {
            TreeNodeCollection treeNodeCollection;
            if (null == rootNode)
                treeNodeCollection = this.Nodes;
            else
                treeNodeCollection = rootNode.Nodes;

            if (null == treeNodeCollection) {
                GC.KeepAlive(this);
                return;
            }

            TreeNode treeNode;
            int num = 0;
            int count = treeNodeCollection.Count;
            if (0 < count) {
                do {
                    treeNode = treeNodeCollection[num] as RrxUiTreeNodeExtended;
                    if (treeNode != null && (treeNode as RrxUiTreeNodeExtended).VirtualNode != null) {
                        treeNode.Text = (treeNode as RrxUiTreeNodeExtended).VirtualNode.ToString();
                        if ((treeNode as RrxUiTreeNodeExtended).VirtualNode.IsExpanded && treeNode.Nodes != null && treeNode.Nodes.Count > 0)
                            treeNode.Expand();
                        this._updateTreeNodeTextCollapse(filterLevel, treeNode as RrxUiTreeNodeExtended);
                    }
                    checked { ++num; }
                }
                while (num < count);
            }
        }

        // The actual tree nodes are only created once needed.
        // These are virtual/data nodes which are kept around until consumed.
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RrxUiVirtualTreeNodeArray VirtualNodes
        {
            get
            {
                return this.mVirtualNodes;
            }
            set
            {
                this.mVirtualNodes = value;
            }
        }
        /// <summary>
        /// Holds a level count that reset sets back to -1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int VisibleLevels
        {
            get
            {
                return this.mnVisibleLevels;
            }
            set
            {
                this.mnVisibleLevels = value;
            }
        }

        /// <summary>
        /// Records expanded nodes that have children. It recurses into collapsed nodes too, so an
        /// expanded child under a collapsed parent is still remembered.
        /// </summary>
        protected void _saveExpandState(TreeNodeCollection nodes)
        {
            if (null != nodes) {
                RrxUiTreeNodeExtended treeNode;
                int num = 0;
                int count = nodes.Count;
                if (0 < count) {
                    do {
                        treeNode = nodes[num] as RrxUiTreeNodeExtended;
                        if (null != treeNode && null != treeNode.Nodes && treeNode.Nodes.Count > 0) {
                            if (treeNode.IsExpanded)
                                this.mExpandedNodes.add(treeNode);
                            this._saveExpandState(treeNode.Nodes);
                        }
                        checked { ++num; }
                    }
                    while (num < count);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Expands each node with children that was recorded by _saveExpandState and recurses into
        /// all children, so nested expansions come back at every depth.
        /// </summary>
        protected void _restoreExpandState(TreeNodeCollection nodes)
        {
            if (null != nodes) {
                RrxUiTreeNodeExtended treeNode;
                int num = 0;
                int count = nodes.Count;
                if (0 < count) {
                    do {
                        treeNode = nodes[num] as RrxUiTreeNodeExtended;
                        if (null != treeNode && null != treeNode.Nodes && treeNode.Nodes.Count > 0) {
                            if (this.mExpandedNodes.find(treeNode))
                                treeNode.Expand();
                            this._restoreExpandState(treeNode.Nodes);
                        }
                        checked { ++num; }
                    }
                    while (num < count);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns true when both arguments are the same node or when parentNode appears on
        /// childNode's chain of Parent links. For A/B/C, checkIfParent(A, C) is true and
        /// checkIfParent(C, A) is false. A null parentNode with a non-null child yields true,
        /// because the walk ends on a null Parent.
        /// </summary>
        protected bool checkIfParent(TreeNode parentNode, TreeNode childNode)
        {
            if (ReferenceEquals(parentNode, childNode))
                return true;
            TreeNode treeNode = childNode;
            bool flag = false;
            while (treeNode != null) {
                treeNode = treeNode.Parent;
                flag = ReferenceEquals(treeNode, parentNode);
                if (flag)
                    break;
            }
            GC.KeepAlive(this);
            return flag;
        }

        /// <summary>
        /// Highlights by setting BackColor and ForeColor on each listed node. The colors stay on
        /// the nodes until hideSelection resets them, and entries that are not TreeNodes are
        /// skipped.
        /// </summary>
        protected void showSelection()
        {
            int num = 0;
            int count = this.mSelectedNodes.size();
            if (0 < count) {
                do {
                    TreeNode treeNode = this.mSelectedNodes.getAt(num) as TreeNode;
                    if (treeNode != null) {
                        Color highlight = System.Drawing.SystemColors.Highlight;
                        treeNode.BackColor = highlight;
                        Color highlightText = System.Drawing.SystemColors.HighlightText;
                        treeNode.ForeColor = highlightText;
                    }
                    checked { ++num; }
                }
                while (num < count);
            }
            base.Invalidate();
        }

        /// <summary>
        /// Restores the tree's background and the type-dependent text color on every listed node.
        /// It has to run before nodes are removed from the list, or the removed nodes keep their
        /// highlight colors.
        /// </summary>
        protected void hideSelection()
        {
            if (this.mSelectedNodes.size() == 0) {
                GC.KeepAlive(this);
                return;
            }

            TreeNode treeNode;
            Color backColor = this.BackColor;
            Color foreColor;
            int num = 0;
            int count = this.mSelectedNodes.size();
            if (0 < count) {
                do {
                    treeNode = this.mSelectedNodes.getAt(num) as TreeNode;
                    if (treeNode != null) {
                        foreColor = this.getColorForNode(treeNode, false);
                        treeNode.BackColor = backColor;
                        treeNode.ForeColor = foreColor;
                    }
                    checked { ++num; }
                }
                while (num < count);
            }
            base.Invalidate();
        }

        protected void selectAllNodes()
        {
            this._selectAllNodes(base.Nodes);
            this.showSelection();
        }

        /// <summary>
        /// Adds visible nodes and recurses through them. Children of a collapsed node are visited
        /// but not added, because they are not visible.
        /// </summary>
        protected void _selectAllNodes(TreeNodeCollection nodes)
        {
            if (null != nodes) {
                if (nodes.Count <= 0) {
                    GC.KeepAlive(this);
                    return;
                }

                RrxUiTreeNodeExtended treeNode;
                int num = 0;
                int count = nodes.Count;
                if (0 < count)
                {
                    do
                    {
                        treeNode = nodes[num] as RrxUiTreeNodeExtended;
                        if (treeNode != null && treeNode.IsVisible)
                        {
                            this.mSelectedNodes.add(treeNode);
                            if (null != treeNode.Nodes)
                                this._selectAllNodes(treeNode.Nodes);
                        }
                        checked { ++num; }
                    }
                    while (num < count);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Expands each node and recurses with level - 1, stopping when level reaches 0.
        /// </summary>
        protected void _expandToLevel(TreeNodeCollection nodes, int level)
        {
            if (null != nodes) {
                if (nodes.Count > 0 && level > 0) {
                    TreeNode node;
                    int num = 0;
                    int count = nodes.Count;
                    if (0 < count) {
                        do {
                            node = nodes[num];
                            if (null != node) {
                                node.Expand();
                                if (null != node.Nodes)
                                    this._expandToLevel(node.Nodes, level - 1);
                            }
                            checked { ++num; }
                        }
                        while (num < count);
                    }
                    GC.KeepAlive(this);
                }
                else
                    GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Starts from WindowText, or HighlightText when the node is selected. Nodes whose virtual
        /// node is marked ignored switch to GrayText and deleted ones to red, whether or not they
        /// are selected.
        /// </summary>
        private Color getColorForNode(TreeNode node, bool bSelected)
        {
            if (null == node) {
                Color windowText = System.Drawing.SystemColors.WindowText;
                GC.KeepAlive(this);
                return windowText;
            }

            Color color = System.Drawing.SystemColors.WindowText;
            if (bSelected)
                color = System.Drawing.SystemColors.HighlightText;
            RrxUiTreeNodeExtended treeNode = node as RrxUiTreeNodeExtended;
            if (treeNode != null && treeNode.VirtualNode != null) {
                if (treeNode.VirtualNode.DisplayType == RrxUiVirtualTreeNode.NodeDisplayType.kIgnored)
                    color = System.Drawing.SystemColors.GrayText;
                else if (treeNode.VirtualNode.DisplayType == RrxUiVirtualTreeNode.NodeDisplayType.kDeleted)
                    color = Color.Red;
            }

            if (color == Color.Empty)
                color = System.Drawing.SystemColors.WindowText;
            GC.KeepAlive(this);
            return color;
        }

        public void eh()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    eh();
                    return;
                }
                finally {
                    try {
                        base.Dispose(true);
                    }
                    finally {
                        try {
                            mExpandedNodes.Dispose();
                        }
                        finally {
                            try {
                                mSelectedNodes.Dispose();
                            }
                            finally {
                            }
                        }
                    }
                }

            }
            base.Dispose(false);
        }

        /// <summary>
        /// Set by restoreState so that reselecting the saved node does not change mSelectedNodes or
        /// the range anchor.
        /// </summary>
        private bool mbUpdating = false;
        /// <summary>
        /// Set by a double-click and cleared by the next Ctrl+A key-up.
        /// </summary>
        private bool mbSelectAllFromDoubleClick = false;
        private RrxUiVirtualTreeNodeArray mVirtualNodes;
        private int mnVisibleLevels = -1;
        private RrxUiTreeNodeExtended mLastNode;
        /// <summary>
        /// Anchor for Shift ranges; it is updated by OnBeforeSelect only when Shift is not held.
        /// </summary>
        private RrxUiTreeNodeExtended mFirstNode;
        /// <summary>
        /// The multi-selection; it is filled and emptied in place and never reassigned.
        /// </summary>
        private readonly RrxArray mSelectedNodes;
        private bool mbStateSaved = false;
        private RrxUiTreeNodeExtended mOldSelectedNode;
        /// <summary>
        /// Tree node whose path matched mTopNodeFullPathExt during the last build.
        /// </summary>
        private RrxUiTreeNodeExtended mTopNode;
        private string mTopNodeFullPathExt;
        private readonly RrxArray mExpandedNodes;
        private SolidBrush mSelectedTreeBrush;
        private string mOldFiltered_Text = "";
        /// <summary>
        /// Remembered node-type filter; -123 means no type filter.
        /// </summary>
        private int mOldFiltered_NodeType = -123;
    }
}
