using System;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// filter, which reapplyFilter and the Room Book dialogs call and no copy declares, written
    /// from its callers and the helpers beside it.
    /// </summary>
    public partial class RrxUiTreeViewExtended
    {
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
