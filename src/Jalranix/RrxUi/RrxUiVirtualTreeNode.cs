using System;
//-----------------------------------------------------------------------------
//  RrxUiVirtualTreeNode.cs
//
//-----------------------------------------------------------------------------

using Jalranix.RrxEnums;
using Jalranix.RrxData;

namespace Jalranix.RrxUi
{
    // ====================================================================
    /// <summary>
    /// This is a class used by RrxUiVirtualTreeView.
    /// It allows a user to make a directed list of strings
    /// Each string may be formatted to show such things as
    /// numbers of items that are to be manipulated be the
    /// user
    /// </summary>
    // ====================================================================
    public class RrxUiVirtualTreeNode : IComparable
    {
        // ====================================================================
        /// <summary>
        /// Flag used to display status
        /// </summary>
        // ====================================================================
        public enum NodeDisplayType
        {
            /// <summary>
            /// kInvalid is never assigned by the code shown; init always starts a node as kNormal.
            /// </summary>
            kInvalid = -1,
            kNormal = 0,
            kIgnored = 1,
            kDeleted = 2
        }

        // ====================================================================
        /// <summary>              
        /// The text associated with the node, as it is presented to the user
        /// </summary>
        // ====================================================================
        private string mText;
        // ====================================================================
        /// <summary>              
        /// The text format for the node,  The main text, and some added
        /// information
        /// </summary>
        // ====================================================================
        private string mTextFormatter;
        // ====================================================================
        /// <summary>
        /// The nodes belonging to this RrxUiVirtualTreeNode
        /// </summary>
        // ====================================================================
        private RrxUiVirtualTreeNodeArray mNodes;
        // ====================================================================
        /// <summary>
        /// The data
        /// </summary>
        // ====================================================================
        private System.IComparable mData;
        // ====================================================================
        /// <summary>
        /// The parent of this RrxUiVirtualTreeNode
        /// </summary>
        // ====================================================================
        private RrxUiVirtualTreeNode mParent;
        // ====================================================================
        /// <summary>
        /// Set to true if this node is to be displayed on the user interface
        /// </summary>
        // ====================================================================
        private bool mbIsInTree;
        // ====================================================================
        /// <summary>
        /// Set to true if this is the node is to be not be displayed on the 
        /// user interface, because it does not match desired node type.
        /// </summary>
        // ====================================================================
        private bool mbIsFilteredByNodeType;
        // ====================================================================
        /// <summary>
        /// Set to true if this is the node is to be not be displayed on the 
        /// user interface, because it does not match desired node text
        /// </summary>
        // ====================================================================
        private bool mbIsFilteredByText;
        // ====================================================================
        /// <summary>
        /// Indicates whether what type of node this is, so that a behavior 
        /// may be forced on it
        /// </summary>
        // ====================================================================
        private NodeDisplayType mDisplayType;
        // ====================================================================
        /// <summary>
        /// The node type, to be used to classify the RrxUiVirtualTreeNode.
        /// The number have meaning to the using program, not to the 
        /// RrxUiVirtualTreeNode
        /// </summary>
        // ====================================================================
        private int mnNodeType;
        // ====================================================================
        /// <summary>
        /// Set when this node is expanded in the tree
        /// </summary>
        // ====================================================================
        private bool mbIsExpanded;
        // ====================================================================
        /// <summary>
        /// Set when this node is to be deleted in the next refresh
        /// </summary>
        // ====================================================================
        private bool mbMarkedForDeletion;
        #region RrxUiVirtualTreeNode Constructors/Destructor and Init Functions

        // ====================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeType">
        /// Node Type defines what the node represents
        /// </param>
        /// <param name="baseText">
        /// The text that will be displayed, unless it properly inherits ToString
        /// </param>
        // ====================================================================
        public RrxUiVirtualTreeNode(int nodeType, string baseText, string formattingText)
        {
            // The format string is used as given, so it must accept up to three arguments: {0}
            // text, {1} visible child count, {2} total child count.
            init(nodeType, baseText, formattingText);
        }
        

        // ====================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeType">
        /// Node Type defines what the node represents
        /// </param>
        /// <param name="baseText">
        /// The text that will be displayed, unless it properly inherits ToString
        /// </param>
        // ====================================================================
        public RrxUiVirtualTreeNode(int nodeType, string baseText)
        {
            // With "{0}" only the text is shown; the child counts passed by convertToString are
            // ignored.
            init(nodeType, baseText, "{0}");
        }
        

        // ====================================================================
        /// <summary>
        /// Default Constructor
        /// </summary>
        // ====================================================================
        public RrxUiVirtualTreeNode()
        {
            // An empty formatter makes ToString return an empty string whatever Text holds, until
            // TextFormatter is set.
            init(-1, string.Empty, string.Empty);
        }
        

        // ====================================================================
        /// <summary>
        /// Initialize an instance of the RrxUiVirtualTreeNode class
        /// </summary>
        /// <param name="nodeType">
        /// Node Type defines what the node represents
        /// </param>
        /// <param name="baseText">
        /// The text that will be displayed, unless it properly inherits ToString
        /// </param>
        // ====================================================================
        public void init(int nodeType, string baseText, string formattingText)
        {
			
            // init replaces the child array, so calling it on a live node drops all its children
            // and their deletion marks.
            mText = baseText;
			mTextFormatter = formattingText;
            mNodes = new RrxUiVirtualTreeNodeArray();
            mData = null;			
            mbIsExpanded = false;
            mbMarkedForDeletion = false;
            mbIsInTree = false;
            mbIsFilteredByNodeType = false;
            mbIsFilteredByText = false;
            mnNodeType = nodeType;
            mDisplayType = NodeDisplayType.kNormal;
            // Children keep insertion order and may repeat; ordering is left to the caller, for
            // example via CompareTo.
            mNodes.UniqueItems = false;
			GC.KeepAlive(this);
        }
        

        #endregion      // #region RrxUiVirtualTreeNode Constructors/Destructor and Init Functions
        #region RrxUiVirtualTreeNode Public Functions

        // ====================================================================
        /// <summary>
        /// Indicates whether the specified string value occurs in this string.
        /// </summary>
        /// <param name="str">
        /// A specified string value
        /// </param>
        /// <remarks>
        /// This method performs a search using the current culture.
        /// </remarks>
        /// <returns>
        /// true if the value parameter occurs within this string, or if value is the 
        /// Empty string(""); otherwise, false.
        /// </returns>
        // ====================================================================
        public bool contains(string str)
        {
            string s;
            string sWithoutFilter = null;
            sWithoutFilter = null;
            
            // A null or empty search always matches, so an empty filter box hides nothing.
            if (string.IsNullOrEmpty(str))
            {
                GC.KeepAlive(this);
                return true;
            }
			// The raw text is tried first, which saves formatting the counts for most matches.
			s = mText;
			if (!(s==null) && s.IndexOf(str, StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
                GC.KeepAlive(this);
                return true;
			}
            // Both formatted forms are searched, so a term matching only a count still matches;
            // with children 2 visible of 5, "(2/5)" and "(5/5)" are both tested.
            s = string.Empty;
            sWithoutFilter = string.Empty;
            convertToString(ref s, ref sWithoutFilter);
            if (s.IndexOf(str, StringComparison.CurrentCultureIgnoreCase) < 0 && sWithoutFilter.IndexOf(str, StringComparison.CurrentCultureIgnoreCase) < 0)
            {
                // This return skips the KeepAlive; the result is the same either way.
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }
        

        // ====================================================================
        /// <summary>
        /// Indicates whether any nodes contain the specified string value.
        /// </summary>
        /// <param name="str">
        /// A specified string value
        /// </param>
        /// <remarks>
        /// This method performs a search using the current culture.
        /// </remarks>
        /// <returns>
        /// true if any of the sub-nodes of this node contain the value,  
        /// or if value is the Empty string(""); otherwise, false.
        /// </returns>
        // ====================================================================
        public bool nodesContain(string str)
        {
            int i;
            RrxUiVirtualTreeNode node;
            // Same empty-string rule as contains, so the recursive search below never runs for an
            // empty term.
            if (string.IsNullOrEmpty(str))
            {
                GC.KeepAlive(this);
                return true;
            }
            int num = mNodes.size();
            for (i = 0; i < num; i++)
            {
                node = mNodes.getAt(i) as RrxUiVirtualTreeNode;
                // Depth first: each child is tested, then its whole subtree, and the first hit
                // ends the search.
                if (node != null && (node.contains(str) || node.nodesContain(str)))
                    return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        

        // ====================================================================
        /// <summary>
        /// Display string or the RrxUiVirtualTreeNode formatted with the 
        /// formatter
        /// </summary>
        /// <returns>
        /// Formatted text
        /// </returns>
        // ====================================================================
        public override string ToString()
        {
            // ToString returns only the filtered form, which counts just the children that are not
            // filtered.
            string s;
            string sWithoutFilter = null;
            s = string.Empty;
            sWithoutFilter = string.Empty;
            convertToString(ref s, ref sWithoutFilter);
            return s;
        }

        // ====================================================================
        /// <summary>
        /// Convert to Text
        /// </summary>
        /// <param name="formatedText">
        /// string with formatted text
        /// </param>
        /// <param name="formatedTextWithoutFilter">
        /// string with formatted text without filtered nodes
        /// </param>
        // ====================================================================
        public void convertToString(ref string formatedText, ref string formatedTextWithoutFilter)
        {
            int num;
            int i;
			int nNumberFiltered = 0;
			int nNumberUnfiltered = 0;
			
            i = 0;
            // Null inputs are left unchanged and nothing is formatted; callers must pass non-null
            // strings to get output.
            if (formatedText == null)
            {
                GC.KeepAlive(this);
            } else if (formatedTextWithoutFilter == null)
            {
                GC.KeepAlive(this);
            } else 
            {
			// With no children both counts stay 0, so a leaf shows "0" in the count slots.
			if ((mNodes != null) && (mNodes.size() > 0))
			{
				nNumberUnfiltered = mNodes.size();
				num = 0;
                int count = mNodes.size();
                if (0 < count)
                {
                    do
                    {
                        // getAt on the child array clears each child's deletion mark, so counting
                        // children here also keeps them through the next removeDeletedNodes.
                        if (mNodes.getAt(num) is RrxUiVirtualTreeNode node && !node.IsFiltered)
                        {
                            i = i + 1;
                        }
                        num = num + 1;
                    }
                    while (num < count);
                }
				nNumberFiltered = i;
			}
            // string.Format throws FormatException if the formatter names an index above {2} or is
            // malformed, and ArgumentNullException if the formatter is null.
            formatedText = string.Format(mTextFormatter, mText, nNumberFiltered.ToString(), nNumberUnfiltered.ToString());
			// This form shows the total count in both slots; with 5 children, 2 visible, a "{0}
			// ({1}/{2})" format yields "x (5/5)" here and "x (2/5)" above.
			formatedTextWithoutFilter = string.Format(mTextFormatter, mText, nNumberUnfiltered.ToString(), nNumberUnfiltered.ToString());
            GC.KeepAlive(this);
        }
        }
        #endregion      // #region RrxUiVirtualTreeNode Public Functions
        #region RrxUiVirtualTreeNode Public Properties

        // ====================================================================
        /// <summary>
        /// The text associated with the node, as it is presented to the user
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public string Text
        {
            get
            {        
                return mText;
            }
            set
            {
                mText = value;
            }
        }
        

        // ====================================================================
        /// <summary>
        /// The format of how to use the text, the text of the parent/children,
        /// the other data,  etc
        /// </summary>
        /// <value>
        ///     The property provides the format of the display data.
        /// </value>
        // ====================================================================
        public string TextFormatter
        {
            get
            {        
                return mTextFormatter;
            }
            set
            {
                mTextFormatter = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// The nodes belonging to this RrxUiVirtualTreeNode
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public RrxUiVirtualTreeNodeArray Nodes
        {
            get
            {        
                return mNodes;
            }
            set
            {
                mNodes = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// The data
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public System.IComparable Data
        {
            get
            {        
                return mData;
            }
            set
            {
                mData = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// Set true if the RrxUiVirtualTreeNode is to be displayed in the Ui 
        /// as a tree
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public bool IsInTree
        {
            get
            {        
                return mbIsInTree;
            }
            set
            {
                mbIsInTree = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// Set true if this is the node is to be not be displayed on the 
        /// user interface, because it does not match desired node type
        /// or desired node text.
        /// </summary>
        /// <value>
        /// The property provides the requested data.
        /// </value>
        // ====================================================================
        public bool IsFiltered
        {
            get
            {        
				
                // A node is hidden if either filter applies; clearing one flag does not show it
                // while the other is set.
                return mbIsFilteredByNodeType || mbIsFilteredByText;
            }
        }
        
        // ====================================================================
        /// <summary>
        /// Set true if this node has been filtered based upon NodeType
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public bool IsFilteredByNodeType
        {
            get
            {        
                return mbIsFilteredByNodeType;
            }
            set
            {
                mbIsFilteredByNodeType = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// Set true if this node has been filtered based upon specified text
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public bool IsFilteredByText
        {
            get
            {        
                return mbIsFilteredByText;
            }
            set
            {
                // Only setting true reaches the children; setting false clears this node alone, so
                // children must be cleared one by one.
                bool flag = true;
                mbIsFilteredByText = value;
				if (value == flag)
				{
					if ((mNodes != null) && (mNodes.size() > 0))
					{
					    int num = 0;
                        int count = mNodes.size();
                        if (0 < count)
                        {
                            do
                            {
                                if (mNodes.getAt(num) is RrxUiVirtualTreeNode node)
                                {
                                    // The backing field is written directly, so only direct
                                    // children are marked, not deeper descendants.
                                    node.mbIsFilteredByText = flag;
                                }
                                num = num + 1;
                            }
                            while (num < count);
                        }
					}
				}
                GC.KeepAlive(this);
            }
        }

        // ====================================================================
        /// <summary>
        /// Gets the type of behavior to be exhibited by the node display,
        /// based upon the state of the node, not on item type ( See NodeType )
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public RrxUiVirtualTreeNode.NodeDisplayType DisplayType
        {
            get
            {        
                return mDisplayType;     
            }           
            set
            {
                mDisplayType = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// This is an integer which represents the type of item that this
        /// node represents.   It is certainly possible to cast it but attempt
        /// to do that only if the type code agrees.  Otherwise an error will
        /// be generated
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public int NodeType
        {
            get
            {        
                return mnNodeType;
            }
            set
            {
                mnNodeType = value;
            }
        }

        // ====================================================================
        /// <summary>
        /// Gets a value indicating whether the node is expanded.
        /// </summary>
        /// <value>
        /// true if the node is expanded; otherwise, false.
        /// </value>
        // ====================================================================
        public bool IsExpanded
        {
            get
            {
                return mbIsExpanded;
            }
            set
            {
                mbIsExpanded = value;
            }
        }
        
        #endregion  // #region RrxUiVirtualTreeNode Public Properties
        
        #region Interface Related Stuff for:  IComparable
        // ====================================================================
        /// <summary>
        ///     Returns a value indicating whether this instance precedes, 
        ///   follows, or appears in the same position in the sort order as the 
        ///   specified RrxUiVirtualTreeNode, comparing the text first and then
        ///   the data.
        /// </summary>
        /// <param name="value">
        ///     A RrxUiVirtualTreeNode to compare to this instance.
        /// </param>
        /// <returns>
        ///     An signed number indicating the relative values of this
        /// instance and the value parameter. -1 if the value parameter
        /// is not a RrxUiVirtualTreeNode.
        /// </returns>
        // ====================================================================
        public virtual int CompareTo(object value)
        {
            RrxUiVirtualTreeNode node = value as RrxUiVirtualTreeNode;
            // A non-node always sorts first, so this ordering is not symmetric for mixed types.
            if (node is null)
                return -1;
            // Text is compared first with a culture-sensitive, case-sensitive compare; null text
            // sorts before any string.
            int num = string.Compare(mText, node.mText);
            if (num == 0)
            {
                System.IComparable otherData;
                System.IComparable data = mData;
                // Data breaks ties only when both nodes have data; otherwise equal text gives 0.
                if (data != null)
                {        
                    otherData = node.mData;
                    if (otherData != null)
                        num = data.CompareTo(otherData);
                }        
            }           
            GC.KeepAlive(this);
            return num;
        }
        #endregion  // #Region Interface Related Stuff for:  IComparable

        // ====================================================================
        /// <summary>
        /// Mark this node and all nodes under this node to be deleted upon
        /// the next call to removeDeletedNodes()
        /// </summary>
        // ====================================================================
        public void markAllForDeletion()
        {
            // The mark is set before recursing, so the whole subtree is marked even if nothing is
            // later read back.
            mbMarkedForDeletion = true;
            int i = 0;
            int num = mNodes.size();
            if (0 < num)
            {
                do
                {
                    // Reading children with getAt clears each child's mark before it recurses, so
                    // after this call only this node stays marked, not its children.
                    if (mNodes.getAt(i) is RrxUiVirtualTreeNode node)
                    {
                        node.markAllForDeletion();
                    }
                    i = i + 1;
                }
                while (i < num);
            }
            GC.KeepAlive(this);
        }
        
        // ====================================================================
        /// <summary>
        /// Clear the deletion mark of this node, so that it is kept when
        /// removeDeletedNodes is called.
        /// </summary>
        // ====================================================================
        public void removeMarkForDeletion()
        {
            // This is called for every child read through RrxUiVirtualTreeNodeArray.getAt, so any
            // access between marking and removal keeps the node.
            mbMarkedForDeletion = false;
        }
      
        // ====================================================================
        /// <summary>
        /// Removed nodes that have been specifically removed with the 
        /// markAllForDeletion call
        /// </summary>
        /// <returns>
        /// true if this nodes is to be deleted in the next refresh
        /// </returns>
        // ====================================================================
        public bool removeDeletedNodes()
        {
            // Children are pruned first; the caller then decides whether to remove this node from
            // the returned flag.
            mNodes.removeDeletedNodes();
            GC.KeepAlive(this);
            return mbMarkedForDeletion;
         }
        
        // ====================================================================
        /// <summary>
        /// Determines whether the node, or any subnode is the node which has
        /// the data.
        /// </summary>
        /// <param name="data">
        /// Node data to filter on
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
            // This local hides the field of the same name; it is assigned from this.mNodes further
            // down.
            RrxUiVirtualTreeNodeArray mNodes;
            ResultStatus status;
            
            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            System.IComparable tempData = mData;
            if (tempData != null)
            {
                // Matching uses the node's Data CompareTo against the argument, so it depends on
                // how that type compares to RrxIData.
                if (tempData.CompareTo(data) == 0)
                {
                    if (IsFiltered)
                    {
                        status = ResultStatus.kOk;
                    }
                    else
                    {
                        status = ResultStatus.kFail;
                    }
                    return status;
                }
            }
            mNodes = this.mNodes;
            if (mNodes != null)
            {        
                if (mNodes.size() > 0)
                {        
                    // Only the first subtree result of kOk or kFail is returned; kNotFound from
                    // every child falls through to kNotFound.
                    ResultStatus rc = this.mNodes.isNodeFiltered(data);
                    GC.KeepAlive(this);
                    return rc;
                }        
            }           
            GC.KeepAlive(this);
            return ResultStatus.kNotFound;
        }
    }
}
