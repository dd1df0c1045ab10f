using System;
//-----------------------------------------------------------------------------
//  BrxUiTreeNodeExtended.cs
//
//-----------------------------------------------------------------------------
using System.Text;


namespace Jalranix.BrxUi
{
    // ====================================================================
    /// <summary>
    /// Extended TreeNode that adds some functionality to standard TreeNode
    /// </summary>        
    // ====================================================================
    public class BrxUiTreeNodeExtended : System.Windows.Forms.TreeNode, IComparable
    {
        // ====================================================================
        /// <summary>
        /// Set to true if the check box is to be shown
        /// </summary>
        // ====================================================================
        private bool mbShowCheckbox;
        // ====================================================================
        /// <summary>
        /// The associated virtual node
        /// </summary>
        // ====================================================================
        private BrxUiVirtualTreeNode mVirtualNode;

        #region BrxUiTreeNodeExtended Constructors/Destructor and Initialization Functions

        // ===================================================================
        /// <summary>
        /// Initialize a new instance of the BrxUiTreeNodeExtended class
        /// </summary>
        /// <param name="text">
        /// The label text
        /// </param>
        // ===================================================================
        public BrxUiTreeNodeExtended(string text)
        {
            mbShowCheckbox = true;
            // Text here is the plain TreeNode label and is separate from VirtualNode.Text, which
            // FullPathExt uses.
            Text = text;
        }
        

        // ===================================================================
        /// <summary>
        /// Default Constructor
        /// </summary>
        // ===================================================================
        public BrxUiTreeNodeExtended()
        {
            mbShowCheckbox = true;
        }
        

        #endregion  // #region BrxUiTreeNodeExtended Constructors/Destructor and Initialization Functions
        #region BrxUiTreeNodeExtended Public Properties

        // ====================================================================
        /// <summary>
        /// Get or Set whether to attempt to show the check box
        /// </summary>
        /// <value>
        /// true if checkbox is to be shown,  but not necessarily attached
        /// </value>
        // ====================================================================
        public bool ShowCheckbox
        {
            get
            {
                return mbShowCheckbox;
            }
            set
            {
                mbShowCheckbox = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// Get or Set pointer to an associated virtual node
        /// </summary>
        /// <value>
        /// The BrxUiVirtualTreeNode to be used for the data
        /// </value>
        // ====================================================================
        public BrxUiVirtualTreeNode VirtualNode
        {
            get
            {
                return mVirtualNode;
            }
            set
            {
                mVirtualNode = value;
            }
        }

        // ===================================================================
        /// <summary>
        /// Retrieves the full path from the root node to this node including all separator characters.
        /// </summary>
        /// <returns>
        /// The complete path to the root node from this node expressed as
        /// delimited strings. 
        /// </returns>
        // ===================================================================
        public string FullPathExt
        {
            get
            {
                StringBuilder path;
				// A node not yet added to a TreeView has no PathSeparator, so an empty path is
				// returned.
				if (TreeView == null){
					return "";
				}
                path = new StringBuilder();
                // The path is made from each ancestor's VirtualNode.Text, not the shown labels;
                // with separator "\" and texts A, B, C it gives "A\B\C".
                getFullPathExt(path, TreeView.PathSeparator);

                string rc = path.ToString();
                GC.KeepAlive(this);

                return rc;
            }
        }
	
        // ===================================================================
        /// <summary>
        /// Retrieves if this node is visible
        /// </summary>
        /// <returns>
        /// true if the node is visible
        /// </returns>
        // ===================================================================
        public bool IsVisible
        {
			get
			{
                // Root nodes count as visible no matter how the tree is scrolled.
                if(null==Parent)
                {
                    return true;
                }
                // Visible means every ancestor is expanded; a parent of another TreeNode type
                // makes this false.
                if(Parent is BrxUiTreeNodeExtended xNode)
                {
                    if (xNode.IsVisible && xNode.IsExpanded)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
			}
        }

        #endregion  // #region BrxUiTreeNodeExtended Public Properties
        #region Interface Related Stuff for:  IComparable
        // ===================================================================
        /// <summary>
        /// Compare the node, by comparing the BrxUiVirtualTreeNodes
        /// </summary>
        /// <param name="obj">
        /// Pointer to BrxUiTreeNodeExtended
        /// </param>
        /// <returns>
        /// -1 if this does not look like a BrxUiTreeNodeExtended
        /// result of the VitualNodeCompare upon that comparison
        /// </returns>
        // ===================================================================      
        public virtual int CompareTo(object obj)
        {
            // Nodes without a virtual node, or other objects, sort as -1, so two such nodes each
            // report that they come before the other.
            if ((obj is BrxUiTreeNodeExtended xNode) && xNode.VirtualNode is not null && VirtualNode is not null)
            {
                int rc = VirtualNode.CompareTo(xNode.VirtualNode);
                
                GC.KeepAlive(this);
                return rc;
            }
            else    
            {
               return -1;
            }
        }
        #endregion  // #Region Interface Related Stuff for:  IComparable

        // ====================================================================
        /// <summary>
        /// Recursive method to add the full path into a string builder
        /// </summary>
        /// <param name="path">
        /// String to add path components to
        /// </param>
        /// <param name="pathSeparator">
        /// The character to use to separate parent and child items in the node
        /// path.
        /// </param>
        // ====================================================================
        protected void getFullPathExt(System.Text.StringBuilder path, string pathSeparator)
        {
            
            BrxUiTreeNodeExtended xNode = Parent as BrxUiTreeNodeExtended;
            
            // A node without VirtualNode adds nothing, and its ancestors are skipped as well, so
            // the path ends at the first such node.
            if (VirtualNode is not null)
            {
                // The recursion stops at the first parent that is not BrxUiTreeNodeExtended.
                if (xNode is not null)
                {
                    xNode.getFullPathExt(path, pathSeparator);
                    path.Append(pathSeparator);                
                }                
                path.Append(VirtualNode.Text);
            }
            GC.KeepAlive(this);
		}
		
    }
}
