using System;
//-----------------------------------------------------------------------------
//  BrxUiVirtualTreeNodeArray.cs
//
//-----------------------------------------------------------------------------

using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxUi
{
    // ====================================================================
    /// <summary>
    /// This is a class to hold a collection of array of BrxUiVirtualTreeNode.
    /// </summary>
    // ====================================================================
    public class BrxUiVirtualTreeNodeArray : BrxArray
    {
        #region BrxUiVirtualTreeNodeArray Constructors/Destructor and Initialization Functions

        // ====================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        // ====================================================================
        public BrxUiVirtualTreeNodeArray() : base(false, false, -1)
        {
        }

        #endregion  // #region BrxUiVirtualTreeNodeArray Constructors/Destructor and Initialization Functions
        #region BrxUiVirtualTreeNodeArray Private Functions

        // ====================================================================
        /// <summary>
        /// Release the resources held by this array
        /// </summary>
        // ====================================================================
        private void cleanup()
        {
        }


        #endregion  // #region BrxUiVirtualTreeNodeArray Functions
        #region BrxUiVirtualTreeNodeArray Public Functions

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
        /// kFilterOut if the node is found and is filtered
        /// kDoNotFilterOut if the node is not filtered
        /// kInvalidInput if the data is not valid (turns to null)
        /// </returns>
        // ====================================================================
        public ResultStatus isNodeFiltered(BrxIData data)
        {
            int i;
            ResultStatus status;

            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            int count = mKeys.Count;
            for (i = 0; i < count; i++)
            {
                if (mKeys[i] is BrxUiVirtualTreeNode node)
                {
                    status = node.isNodeFiltered(data);
                    // Only a definite answer stops the search; kNotFound and kInvalidInput from a
                    // child let it go on.
                    if ((status == ResultStatus.kDoNotFilterOut) || (status == ResultStatus.kFilterOut))
                    {
                        return status;
                    }
                }
            }
            GC.KeepAlive(this);
            return ResultStatus.kNotFound;
        }

        #endregion  // #region BrxUiVirtualTreeNodeArray Public Functions
        #region       Interface Related Stuff for:  BrxIndexedArray which implements BrxArray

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

        #endregion  // #Region Interface Related Stuff for:  BrxIndexedArray<BrxUiVirtualTreeNode> which implements BrxArray<BrxUiVirtualTreeNode>
    }
}
