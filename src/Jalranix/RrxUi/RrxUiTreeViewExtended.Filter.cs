using System;
using System.Drawing;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// The constructor and filter, which the Room Book dialogs and reapplyFilter call.
    /// </summary>
    public partial class RrxUiTreeViewExtended
    {
        /// <summary>
        /// An empty tree: no virtual nodes, nothing selected or saved.
        /// </summary>
        public RrxUiTreeViewExtended()
        {
            this.mSelectedNodes = new RrxArray();
            this.mExpandedNodes = new RrxArray();
            this.mVirtualNodes = new RrxUiVirtualTreeNodeArray();
            this.mSelectedTreeBrush = new SolidBrush(SystemColors.Highlight);
        }

        /// <summary>
        /// Rebuilds the tree nodes from the virtual nodes, leaving out nodes of type nodeType
        /// (-123: none) and nodes that neither match text nor hold a match (null or "": all
        /// match). Expansion, selection and the top node are kept where the nodes remain.
        /// </summary>
        public void filter(int nodeType, string text)
        {
            if (text == null)
                text = "";
            this.saveState();
            this.mbUpdating = true;
            base.BeginUpdate();
            base.Nodes.Clear();
            this.mTopNode = null;
            // A negative count of visible levels builds every level.
            int filterLevel = (this.mnVisibleLevels < 0) ? int.MaxValue : this.mnVisibleLevels;
            this._addVirtualNodesToTree(nodeType, text, filterLevel, false, this.mVirtualNodes, null);
            this._updateTreeNodeTextCollapse(filterLevel, null);
            base.EndUpdate();
            this.mbUpdating = false;
            this.restoreState();
            if (this.mTopNode != null)
                base.TopNode = this.mTopNode;
            GC.KeepAlive(this);
        }
    }
}
