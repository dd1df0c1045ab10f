using System;
//-----------------------------------------------------------------------------
//  RrxUiVirtualTreeNodeArray.cs
//
//-----------------------------------------------------------------------------

using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxData;

namespace Jalranix.RrxUi
{
    // ====================================================================
    /// <summary>
    /// This is a class to hold a collection of array of RrxUiVirtualTreeNode.
    /// </summary>
    // ====================================================================
    public class RrxUiVirtualTreeNodeArray : RrxArray
    {
        #region RrxUiVirtualTreeNodeArray Constructors/Destructor and Initialization Functions

        // ====================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        // ====================================================================
        public RrxUiVirtualTreeNodeArray() : base(false, false, -1)
        {
        }

        #endregion  // #region RrxUiVirtualTreeNodeArray Constructors/Destructor and Initialization Functions
        #region RrxUiVirtualTreeNodeArray Private Functions

        // ====================================================================
        /// <summary>
        /// Release the resources held by this array
        /// </summary>
        // ====================================================================
        private void cleanup()
        {
        }

        #region Interface Related Stuff for:  RrxArray
        // ====================================================================
        /// <summary>
        /// Retrieves a value at the specified index.
        /// </summary>
        /// <param name="index">
        /// Index of array
        /// </param>
        /// <returns>
        /// The element of the array at the specified index.
        /// </returns>
        // ====================================================================   
        public override IComparable getAt(int index)
        {
            // Any read through getAt clears the node's deletion mark, so marking then reading an
            // item means it will not be removed.
            IComparable rc = base.getAt(index);
            
            if (rc is RrxUiVirtualTreeNode node)
            {
                node.removeMarkForDeletion();
            }
            GC.KeepAlive(this);
            return rc;
        }
        
        #endregion      // #Region Interface Related Stuff for:  RrxArray

        #endregion  // #region RrxUiVirtualTreeNodeArray Functions
        #region RrxUiVirtualTreeNodeArray Public Functions

        // ====================================================================
        /// <summary>
        /// Determines whether the node, or any subnode is the node which has
        /// the data.
        /// </summary>
        /// <param name="data">
        /// Data to filter against
        /// </param>
        /// <returns>
        /// ResultStatus is:
        /// kNotFound if it does not find the specified node,
        /// kOk if the node is found and is filtered
        /// kFail if the node is not filtered
        /// kInvalidInput if the data is not valid (turns to null)
        /// </returns>
        // ====================================================================
        public ResultStatus isNodeFiltered(RrxIData data)
        {
            int i;
            ResultStatus status;

            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // mKeys is read directly, so this search does not clear deletion marks the way getAt
            // does.
            int count = mKeys.Count;
            for (i = 0; i < count; i++)
            {
                if (mKeys[i] is RrxUiVirtualTreeNode node)
                {
                    status = node.isNodeFiltered(data);
                    // Only a definite answer stops the search; kNotFound and kInvalidInput from a
                    // child let it go on.
                    if ((status == ResultStatus.kFail) || (status == ResultStatus.kOk))
                    {
                        return status;
                    }
                }
            }
            GC.KeepAlive(this);
            return ResultStatus.kNotFound;
        }

        // ====================================================================
        /// <summary>
        /// Mark all nodes and all subnodes, so that when removeDeletedNodes
        /// is called, the RrxUiVirtualTreeNode will be removed
        /// </summary>
        // ====================================================================
        public void markAllForDeletion()
        {
            // mKeys is read directly so the marks set here are not cleared by getAt.
            for (int i = mKeys.Count - 1; i >= 0; i += -1)
            {
                if (mKeys[i] is RrxUiVirtualTreeNode node)
                {
                    node.markAllForDeletion();
                }
            }
            
            GC.KeepAlive(this);
        }

        // ====================================================================
        /// <summary>
        /// Removed nodes that have been specifically removed with the 
        /// markAllForDeletion call
        /// </summary>
        // ====================================================================
        public void removeDeletedNodes()
        {
            // The loop runs backwards so removeAt does not shift the indices still to visit; each
            // child is pruned before it is tested for its own removal.
            for (int i = mKeys.Count - 1; i >= 0; i += -1)
                if (mKeys[i] is RrxUiVirtualTreeNode node && node.removeDeletedNodes())
                    removeAt(i);
        }
        #endregion  // #region RrxUiVirtualTreeNodeArray Public Functions
        #region       Interface Related Stuff for:  RrxIndexedArray which implements RrxArray

        // ===================================================================
        /// <summary>
        /// Dispose of the object
        /// </summary>
        /// <param name="disposing">
        /// true if this is a call to dispose
        /// </param>
        // ===================================================================
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }           
        }

        #endregion  // #Region Interface Related Stuff for:  RrxIndexedArray<RrxUiVirtualTreeNode> which implements RrxArray<RrxUiVirtualTreeNode>
    }
}
