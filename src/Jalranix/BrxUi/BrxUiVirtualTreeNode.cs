using System;
//-----------------------------------------------------------------------------
//  BrxUiVirtualTreeNode.cs
//
//-----------------------------------------------------------------------------

using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxUi
{
    // ====================================================================
    /// <summary>
    /// This is a class used by BrxUiVirtualTreeView.
    /// It allows a user to make a directed list of strings
    /// Each string may be formatted to show such things as
    /// numbers of items that are to be manipulated be the
    /// user
    /// </summary>
    // ====================================================================
    public class BrxUiVirtualTreeNode : IComparable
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
            kDeleted = 2,
            kBold = 3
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
        /// The nodes belonging to this BrxUiVirtualTreeNode
        /// </summary>
        // ====================================================================
        private BrxUiVirtualTreeNodeArray mNodes;
        // ====================================================================
        /// <summary>
        /// The data
        /// </summary>
        // ====================================================================
        private System.IComparable mData;
        // ====================================================================
        /// <summary>
        /// The parent of this BrxUiVirtualTreeNode
        /// </summary>
        // ====================================================================
        private BrxUiVirtualTreeNode mParent;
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
        /// The node type, to be used to classify the BrxUiVirtualTreeNode.
        /// The number have meaning to the using program, not to the 
        /// BrxUiVirtualTreeNode
        /// </summary>
        // ====================================================================
        private int mnNodeType;
        // ====================================================================
        /// <summary>
        /// Set when this node is expanded in the tree
        /// </summary>
        // ====================================================================
        private bool mbIsExpanded;
        #region BrxUiVirtualTreeNode Constructors/Destructor and Init Functions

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
        public BrxUiVirtualTreeNode(int nodeType, string baseText, string formattingText)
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
        public BrxUiVirtualTreeNode(int nodeType, string baseText)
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
        public BrxUiVirtualTreeNode()
        {
            // An empty formatter makes ToString return an empty string whatever Text holds, until
            // TextFormatter is set.
            init(-1, string.Empty, string.Empty);
        }
        

        // ====================================================================
        /// <summary>
        /// Initialize an instance of the BrxUiVirtualTreeNode class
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
			
            // init replaces the child array, so calling it on a live node drops all its children.
            mText = baseText;
			mTextFormatter = formattingText;
            mNodes = new BrxUiVirtualTreeNodeArray();
            mData = null;			
            mbIsExpanded = false;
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
        

        #endregion      // #region BrxUiVirtualTreeNode Constructors/Destructor and Init Functions
        #region BrxUiVirtualTreeNode Public Functions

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
            BrxUiVirtualTreeNode node;
            // Same empty-string rule as contains, so the recursive search below never runs for an
            // empty term.
            if (string.IsNullOrEmpty(str))
            {
                GC.KeepAlive(this);
                return true;
            }
            int count = mNodes.size();
            for (i = 0; i < count; i++)
            {
                node = mNodes.getAt(i) as BrxUiVirtualTreeNode;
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
        /// Display string or the BrxUiVirtualTreeNode formatted with the 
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
            int index;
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
				index = 0;
                int count = mNodes.size();
                if (0 < count)
                {
                    do
                    {
                        if (mNodes.getAt(index) is BrxUiVirtualTreeNode node && !node.IsFiltered)
                        {
                            i = i + 1;
                        }
                        index = index + 1;
                    }
                    while (index < count);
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
        #endregion      // #region BrxUiVirtualTreeNode Public Functions
        #region BrxUiVirtualTreeNode Public Properties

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
        /// The nodes belonging to this BrxUiVirtualTreeNode
        /// </summary>
        /// <value>
        ///     The property provides the requested data.
        /// </value>
        // ====================================================================
        public BrxUiVirtualTreeNodeArray Nodes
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
        /// Set true if the BrxUiVirtualTreeNode is to be displayed in the Ui 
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
                mbIsFilteredByText = value;
				if (value)
				{
					if ((mNodes != null) && (mNodes.size() > 0))
					{
					    int index = 0;
                        int count = mNodes.size();
                        if (0 < count)
                        {
                            do
                            {
                                if (mNodes.getAt(index) is BrxUiVirtualTreeNode node)
                                {
                                    // The backing field is written directly, so only direct
                                    // children are marked, not deeper descendants.
                                    node.mbIsFilteredByText = true;
                                }
                                index = index + 1;
                            }
                            while (index < count);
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
        public BrxUiVirtualTreeNode.NodeDisplayType DisplayType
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
        
        /// <summary>
        /// The node above this one; the tree view sets it while it builds the tree.
        /// </summary>
        public BrxUiVirtualTreeNode Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }

        /// <summary>
        /// The number the tree view compares with its displayed-number filter.
        /// </summary>
        public int NumberToDisplay
        {
            get { return mnNumberToDisplay; }
            set { mnNumberToDisplay = value; }
        }

        /// <summary>
        /// Set when the displayed-number filter left this node (and its branch) out of the tree.
        /// </summary>
        public bool IsFilteredByDisplayedNumber
        {
            get { return mbIsFilteredByDisplayedNumber; }
            set { mbIsFilteredByDisplayedNumber = value; }
        }

        private int mnNumberToDisplay;
        private bool mbIsFilteredByDisplayedNumber;

        #endregion  // #region BrxUiVirtualTreeNode Public Properties
        
        #region Interface Related Stuff for:  IComparable
        // ====================================================================
        /// <summary>
        ///     Returns a value indicating whether this instance precedes, 
        ///   follows, or appears in the same position in the sort order as the 
        ///   specified BrxUiVirtualTreeNode, comparing the text first and then
        ///   the data.
        /// </summary>
        /// <param name="value">
        ///     A BrxUiVirtualTreeNode to compare to this instance.
        /// </param>
        /// <returns>
        ///     An signed number indicating the relative values of this
        /// instance and the value parameter. -1 if the value parameter
        /// is not a BrxUiVirtualTreeNode.
        /// </returns>
        // ====================================================================
        public virtual int CompareTo(object value)
        {
            BrxUiVirtualTreeNode node = value as BrxUiVirtualTreeNode;
            // A non-node always sorts first, so this ordering is not symmetric for mixed types.
            if (node is null)
                return -1;
            // Text is compared first with a culture-sensitive, case-sensitive compare; null text
            // sorts before any string.
            int result = string.Compare(mText, node.mText);
            if (result == 0)
            {
                System.IComparable otherData;
                System.IComparable data = mData;
                // Data breaks ties only when both nodes have data; otherwise equal text gives 0.
                if (data != null)
                {        
                    otherData = node.mData;
                    if (otherData != null)
                        result = data.CompareTo(otherData);
                }        
            }           
            GC.KeepAlive(this);
            return result;
        }
        #endregion  // #Region Interface Related Stuff for:  IComparable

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
        /// kFilterOut if the node is found and is filtered
        /// kDoNotFilterOut if the node is not filtered
        /// kInvalidInput if the data is not valid (turns to null)
        /// </returns>
        // ====================================================================
        public ResultStatus isNodeFiltered(BrxIData data)
        {
            // This local hides the field of the same name; it is assigned from this.mNodes further
            // down.
            BrxUiVirtualTreeNodeArray mNodes;
            ResultStatus status;
            
            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            System.IComparable tempData = mData;
            if (tempData != null)
            {
                // Matching uses the node's Data CompareTo against the argument, so it depends on
                // how that type compares to BrxIData.
                if (tempData.CompareTo(data) == 0)
                {
                    if (IsFiltered)
                    {
                        status = ResultStatus.kFilterOut;
                    }
                    else
                    {
                        status = ResultStatus.kDoNotFilterOut;
                    }
                    return status;
                }
            }
            mNodes = this.mNodes;
            if (mNodes != null)
            {        
                if (mNodes.size() > 0)
                {        
                    // Only the first subtree result of kFilterOut or kDoNotFilterOut is returned; kNotFound from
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
