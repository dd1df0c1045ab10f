/*
 * Makes a grid row act as a node in a tree: each node keeps its parent, a list of child nodes, its
 * expand and filter flags and a cached depth. addChildNode connects a child to this node's parent
 * chain, grid view and filter state, then calls onNodeAdded so the child's tree cells get a
 * reference back to their node. expand and collapse change the node's own flag and then pass the
 * node to the owning grid view, which shows or hides the rows. The RrxIData members compare and
 * identify nodes by their current row Index in the grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Jalranix.RrxUi
{
    public class RrxUiTreeGridNode : DataGridViewRow, Jalranix.RrxData.RrxIData
    {
        /// <summary>
        /// If an exception is thrown before the flag is set, the finally block disposes the base
        /// row, so a partly built row is not left behind.
        /// </summary>
        public RrxUiTreeGridNode()
        {
            bool autoDisposing = false;
            try
            {
                mTreeGrid = null;
                mbIsExpanded = false;
                mParent = null;
                // -1 marks the depth as not yet computed; the Level getter fills it in when it is
                // first read.
                mLevel = -1;
                // Each node starts with an empty child list, so the null checks on mNodes below
                // only fail if the list was never created.
                mNodes = new Jalranix.RrxUtils.RrxArray();
                mnTreeIndex = -1;
                mbIsFilteredOut = false;
                autoDisposing = true;
            }
            finally
            {
                if (!autoDisposing)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Dispose(true) calls this before disposing the base row.
        /// </summary>
        private void ei()
        {
        }



        //----------------------------------------------------------
        // RrxIData implementation
        //----------------------------------------------------------
        public virtual int CompareTo(object obj, int context)
        {
            // The context argument is ignored, so every context gives the same ordering.
            return this.CompareTo(obj);
        }

        public virtual int CompareTo(object obj)
        {
            // Any object that is not a tree node compares as -10, so this node sorts before it.
            RrxUiTreeGridNode node = obj as RrxUiTreeGridNode;
            if (null != node)
            {
                // Nodes are ordered by their row position in the grid, not by their place in the
                // tree; rows at 3 and 7 give -1.
                int index = this.Index;
                int rs = index.CompareTo(node.Index);
                // GC.KeepAlive keeps this row reachable until after the comparison.
                GC.KeepAlive(this);
                return rs;
            }
            GC.KeepAlive(this);
            return -10;
        }

        public virtual object getDataId(int context)
        {
            // The id is the row Index, so it changes whenever rows are inserted, removed or
            // sorted.
            return this.Index;
        }

        public virtual object createNew()
        {
            // Callers get null and must build any new node themselves.
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
            RrxUiTreeGridNode node = obj as RrxUiTreeGridNode;
            if (null != node)
            {
                // References are copied, so the copy shares the source's grid view and parent but
                // is not added to that parent's child list; TreeIndex keeps its old value.
                this.mTreeGrid = node.mTreeGrid;
                this.mParent = node.mParent;
                this.mbIsExpanded = node.mbIsExpanded;
                this.mLevel = node.mLevel;
                this.mbIsRoot = node.mbIsRoot;
                this.mbIsFilteredOut = node.mbIsFilteredOut;

                Jalranix.RrxUtils.RrxArray arrayObj = this.mNodes;
                if (null != arrayObj)
                {
                    // The child list is copied with RrxArray.copyFrom; if this node has no list,
                    // nothing is copied.
                    arrayObj.copyFrom(node.mNodes, context);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The MarshalAs(U1) attributes on bool values only matter when these members are marshaled
        /// to unmanaged code, where each bool becomes one byte.
        /// </summary>
        public void expand([MarshalAs(UnmanagedType.U1)] bool forceExpand)
        {
            // Expanding a node that is already expanded does nothing unless forceExpand is true; a
            // filtered-out node is never expanded and its flag stays false.
            if (!mbIsExpanded || forceExpand)
            {
                if (!mbIsFilteredOut)
                {
                    mbIsExpanded = true;
                    // A node that is not attached to a grid view only records its state; the rows
                    // are shown later by whatever expands it through the grid.
                    if (null != mTreeGrid)
                        mTreeGrid.ExpandNode(this, forceExpand);
                }
            }
        }

        public void expand()
        {
            this.expand(false);
        }

        public void collapse()
        {
            // The grid view's CollapseNode is called only when the node goes from expanded to
            // collapsed.
            if (mbIsExpanded)
            {
                mbIsExpanded = false;
                if (null != mTreeGrid)
                    mTreeGrid.CollapseNode(this);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isExpanded()
        {
            return mbIsExpanded;
        }

        public virtual void onNodeAdded()
        {
            // Cells that are not RrxUiTreeGridCell are skipped. addChildNode calls this after
            // setting the parent and grid view, so the cells can already read them.
            foreach (object o in this.Cells)
            {
                RrxUiTreeGridCell cell = o as RrxUiTreeGridCell;
                if (null != cell)
                {
                    cell.OwningNode = this;
                    cell.onCellAddedToNode();
                }
            }
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isFirstSibling()
        {
            // A node with no parent counts as both first and last sibling; a node missing from its
            // parent's list counts as neither.
            if (null != mParent && null != mParent.Nodes)
            {
                int index = 0;
                if (mParent.Nodes.find(this, ref index))
                    return 0 == index;
                else
                    return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isLastSibling()
        {
            if (null != mParent && null != mParent.Nodes)
            {
                int index = 0;
                if (mParent.Nodes.find(this, ref index))
                {
                    // With three siblings, the node found at index 2 is last because 2 == 3 - 1.
                    bool isLast = index == (mParent.Nodes.size() - 1);
                    GC.KeepAlive(this);
                    return isLast;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool hasChildren()
        {
            if (null == mNodes)
                return false;
            bool hasNode = mNodes.size() > 0;
            GC.KeepAlive(this);            
            return hasNode;
        }

        public Jalranix.RrxEnums.ResultStatus addChildNode(RrxUiTreeGridNode node)
        {
            if (null == mNodes)
                return Jalranix.RrxEnums.ResultStatus.kError;
            if (null == node)
                return Jalranix.RrxEnums.ResultStatus.kError;

            // The parent is set before resetLevel, so the next read of Level walks the new parent
            // chain. Grid view and filter state come from this node.
            node.mParent = this;
            node.resetLevel();
            node.mTreeGrid = this.mTreeGrid;
            node.mbIsFilteredOut = mbIsFilteredOut;
            mNodes.add(node);
            // TreeIndex is the list size right after adding, so it is one-based: the first child
            // gets 1 and the third gets 3.
            node.TreeIndex = mNodes.size();
            // Runs last, so the cells are linked after the node is fully attached to the tree.
            node.onNodeAdded();
            GC.KeepAlive(this);
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        // A new parent changes the depth of the node and of every node below it.
        private void resetLevel()
        {
            mLevel = -1;
            for (int i = 0; i < mNodes.size(); ++i)
            {
                RrxUiTreeGridNode childNode = mNodes.getAt(i) as RrxUiTreeGridNode;
                if (null != childNode)
                    childNode.resetLevel();
            }
        }

        public Jalranix.RrxEnums.ResultStatus removeChildNode(RrxUiTreeGridNode node)
        {
            if (null == mNodes)
                return Jalranix.RrxEnums.ResultStatus.kError;
            if (null == node)
                return Jalranix.RrxEnums.ResultStatus.kError;

            int index = 0;
            // Direct children are checked first; otherwise each child's subtree is searched
            // depth-first, and the search stops at the first removal that succeeds.
            if (mNodes.find(node, ref index))
            {
                mNodes.removeAt(index);
                GC.KeepAlive(this);
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
            else
            {
                //ok, removes children from children's nodes
                int i = 0;
                int count = mNodes.size();
                for (; i < count; ++i)
                {
                    RrxUiTreeGridNode childNode = mNodes.getAt(i) as RrxUiTreeGridNode;
                    if (null != childNode && Jalranix.RrxEnums.ResultStatus.kOk == childNode.removeChildNode(node))
                    {
                        GC.KeepAlive(this);
                        return Jalranix.RrxEnums.ResultStatus.kOk;
                    }
                }
            }

            // kNotFound means neither this node nor any node below it holds the node; kError is
            // returned only for a missing list or a null argument.
            return Jalranix.RrxEnums.ResultStatus.kNotFound;
        }



        //----------------------------------------------------------
        // Attributes accessors
        //----------------------------------------------------------
        // -- mTreeGrid --
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // don't show in designer serialized code
        [Browsable(false)]   // hide it in property display
        [EditorBrowsable(EditorBrowsableState.Never)] // hide in intellisense list
        public RrxUiPropertyTreeGridView TreeGrid
        {
            get { return mTreeGrid; }
            // Only this node changes; its children keep the grid view they already have.
            set { mTreeGrid = value; }
        }

        // -- mbIsRoot --
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // don't show in designer serialized code
        [Browsable(false)]   // hide it in property display
        [EditorBrowsable(EditorBrowsableState.Never)] // hide in intellisense list
        public bool IsRoot
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.mbIsRoot; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.mbIsRoot = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // don't show in designer serialized code
        [Browsable(false)]   // hide it in property display
        [EditorBrowsable(EditorBrowsableState.Never)] // hide in intellisense list
        public Jalranix.RrxUtils.RrxArray Nodes
        {
            // Returns the live list; adding to it directly skips the parent, level, grid and cell
            // setup done by addChildNode.
            get { return mNodes; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // don't show in designer serialized code
        [Browsable(false)]   // hide it in property display
        [EditorBrowsable(EditorBrowsableState.Never)] // hide in intellisense list
        public RrxUiTreeGridNode Parent
        {
            // Read-only here; only addChildNode and copyFrom set the parent.
            get { return mParent; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // don't show in designer serialized code
        [Browsable(false)]   // hide it in property display
        [EditorBrowsable(EditorBrowsableState.Never)] // hide in intellisense list
        public int TreeIndex
        {
            get { return mnTreeIndex; }
            set { mnTreeIndex = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] // don't show in designer serialized code
        [Browsable(false)]   // hide it in property display
        [EditorBrowsable(EditorBrowsableState.Never)] // hide in intellisense list
        public bool IsFilteredOut
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbIsFilteredOut; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbIsFilteredOut = value; }
        }

        public int Level
        {
            get
            {
                // The depth is computed by walking parent links and cached; addChildNode resets
                // it for the node added and the nodes below it.
                if (mLevel < 0)
                {
                    // A node with no parent is at level 0, its child at 1 and its grandchild at 2.
                    int level = 0;
                    RrxUiTreeGridNode node = this.Parent;
                    if (null != node)
                    {
                        do
                        {
                            ++level;
                            node = node.Parent;
                        } while (null != node);
                    }
                    mLevel = level;
                }

                return mLevel;
            }
        }

        //----------------------------------------------------------
        // member functions
        //----------------------------------------------------------
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // ei runs only on explicit disposal; the finally block makes sure the base row is
            // disposed even if ei throws.
            if (disposing)
            {
                try
                {
                    //cleanup
                    ei();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        //----------------------------------------------------------
        // member variables
        //----------------------------------------------------------
        RrxUiPropertyTreeGridView mTreeGrid;
        RrxUiTreeGridNode mParent;
        bool mbIsExpanded;
        /// <summary>
        /// A negative value means the depth must be recomputed from the parent chain.
        /// </summary>
        int mLevel;
        bool mbIsRoot;

        Jalranix.RrxUtils.RrxArray mNodes;
        /// <summary>
        /// -1 until the node is added through addChildNode.
        /// </summary>
        int mnTreeIndex;
        /// <summary>
        /// A child copies this value from its parent when it is added, and while it is true, expand
        /// does nothing.
        /// </summary>
        bool mbIsFilteredOut;
    }
}
