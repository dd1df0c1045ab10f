/*
 * Builds a WinForms tree from a list of virtual nodes and adds its own multi-selection on top of
 * the single selection of TreeView. filter rebuilds all tree nodes through _addVirtualNodesToTree
 * and then _updateTreeNodeTextCollapse. That second pass sets node text and re-expands nodes whose
 * virtual node is marked expanded, and the expand and collapse handlers write that flag back.
 * saveState records expanded nodes and the paths of the selected and top nodes, and restoreState
 * uses them after a rebuild, so filterByDisplayedNumber calls the pair around reapplyFilter. The
 * select, mouse and key handlers keep mSelectedNodes current; showSelection, hideSelection and
 * OnDrawNode paint it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
	public partial class BrxUiTreeViewExtended : TreeView
	{
		/// <summary>
		/// Values compared with a virtual node's NodeType by filter. kIgnoreFiltering turns the
		/// type check off, and reset stores its value, -123, as the remembered type.
		/// </summary>
		public enum NodeType
		{
			kIgnoreFiltering = -123,
			kNormal = 0,
			kIgnored = 1,
			kDeleted = 2
		}

		/// <summary>
		/// The selection list is kept unsorted (in the order nodes were picked); the tree starts
		/// empty and unfiltered.
		/// </summary>
		public BrxUiTreeViewExtended()
		{
			mSelectedNodes = new BrxArray (false, true, -1) ;
			mExpandedNodes = new BrxArray () ;
			// OnDrawNode fills the background of nodes in mSelectedNodes with this brush.
			mSelectedTreeBrush = new SolidBrush (SystemColors.Highlight) ;
			// reset calls deleteAll on mSelectedNodes, so it must run after the list is created.
			reset () ;
		}

		/// <summary>
		/// Rebuilds the tree nodes from the virtual nodes, leaving out nodes of nodeType
		/// (kIgnoreFiltering leaves none out) and branches that do not contain text. VisibleLevels
		/// limits the depth built; -1 builds every level.
		/// </summary>
		public void filter (int nodeType, string text)
		{
			// A negative VisibleLevels becomes int.MaxValue, so the countdown in
			// _addVirtualNodesToTree never reaches zero. With 2, roots and their children are
			// built; grandchildren arrive with level 0 and are skipped.
			int levels = mnVisibleLevels < 0 ? int.MaxValue : mnVisibleLevels ;
			BeginUpdate () ;
			// The selection holds TreeNode objects that Nodes.Clear discards, and the rebuild
			// creates new ones.
			mSelectedNodes.removeAll () ;
			Nodes.Clear () ;
			_addVirtualNodesToTree (nodeType, text, levels, false, mVirtualNodes, null) ;
			_updateTreeNodeTextCollapse (levels, null) ;
			EndUpdate () ;
		}

    	/// <summary>
    	/// Recursively adds a tree node for each virtual node that passes the filters, and sets the
    	/// IsFilteredBy flags on those that do not. With displayed-number filtering on, the text
    	/// check is skipped entirely. Children are added under the new node with filterLevel one
    	/// lower.
    	/// </summary>
    	protected void _addVirtualNodesToTree(int nFilterNodeType, string sFilterText, int filterLevel, bool bForceShow, BrxArray virtualNodes, BrxUiTreeNodeExtended rootNode)
		{
			if (virtualNodes != null)
			{
				int i = 0 ;
				int n = virtualNodes.size() ;
				for (  ; i < n ; ++i )
				{
					BrxUiVirtualTreeNode virtualNode = virtualNodes.getAt(i) as BrxUiVirtualTreeNode ;
					if (virtualNode != null)
					{
						if (rootNode != null)
						{
							// Each virtual node's Parent is relinked to the virtual node of the
							// tree node it goes under; roots keep their existing Parent.
							virtualNode.Parent = rootNode.VirtualNode ;
						}

						bool bContains = false ;
						if (mbShouldFilterByDisplayedNumber)
						{
							// A node whose NumberToDisplay equals the filter value is dropped with
							// its subtree; its IsInTree is not changed here.
							int value = mnFilterForDisplayedNumber ;
							if (virtualNode.NumberToDisplay == value)
							{
								virtualNode.IsFilteredByDisplayedNumber = true ;
								continue ;
							}
						}
						else
						{
							if (bForceShow == false)
							{
								// A node that contains the text itself makes all its descendants
								// show, through bForceShow. A node with only matching descendants
								// is kept so the path down to them stays visible.
								bContains = virtualNode.contains (sFilterText) ;
								if (bContains == false)
								{
									if (virtualNode.nodesContain (sFilterText) == false)
									{
										virtualNode.IsInTree = false ;
										virtualNode.IsFilteredByText = true ;
										continue;
									}
								}
							}
						}

						// The type check runs after the text check. A node of the excluded type is
						// dropped together with its subtree, even when it or its children match
						// the text.
						if (virtualNode.NodeType == nFilterNodeType && nFilterNodeType != (int) NodeType.kIgnoreFiltering)
						{
							virtualNode.IsFilteredByNodeType = true ;
							continue;
						}

						// Every filter passed, so all three flags are cleared.
						virtualNode.IsFilteredByText = false ;
						virtualNode.IsFilteredByNodeType = false ;
						virtualNode.IsFilteredByDisplayedNumber = false ;
						// At filterLevel 0 the node passes the filters but gets no tree node, and
						// its children are not visited.
						if (filterLevel > 0)
						{
							BrxUiTreeNodeExtended node = new BrxUiTreeNodeExtended ();
							if (node != null)
							{
								node.VirtualNode = virtualNode ;
								node.Tag = virtualNode.Data ;
								virtualNode.IsInTree = true ;
								if (rootNode == null)
								{
									if (Nodes == null)
										continue;
									Nodes.Add (node) ;
								}
								else
								{
									rootNode.Nodes.Add (node) ;
								}
								// Name is what Nodes.Find in restoreState matches, so it must
								// equal the FullPathExt that saveState records. It is set only
								// after the node is attached.
								node.Name = node.FullPathExt ;
								if (virtualNode.Nodes != null && virtualNode.Nodes.size() > 0)
								{
									// Children of a node that matched the text itself, or that was
									// forced, are added with bForceShow true and skip the text
									// check.
									byte bForceShowFromRoot ;
									if (bContains || bForceShow)
										bForceShowFromRoot = 1;
									else
										bForceShowFromRoot = 0;
									_addVirtualNodesToTree (nFilterNodeType, sFilterText, filterLevel - 1, bForceShowFromRoot == 1, virtualNode.Nodes, node) ;
								}

								// Remembers the rebuilt node whose path matches the top node saved
								// by saveState.
								string tmp = mTopNodeFullPathExt ;
								if (node.FullPathExt == tmp)
								{
									mTopNode = node ;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the built tree depth first and sets each node's text from its virtual node. A node
		/// with children whose virtual node is marked expanded is expanded. A node without a
		/// virtual node is skipped together with its subtree.
		/// </summary>
		protected void _updateTreeNodeTextCollapse (int filterLevel, BrxUiTreeNodeExtended rootNode)
		{
			TreeNodeCollection nodes ;
			if (rootNode == null)
				nodes = Nodes ;
			else
				nodes = rootNode.Nodes ;

			if (nodes == null)
				return;
			int i = 0 ;

			int n = nodes.Count ;
			for (  ; i < n ; ++i )
			{
				BrxUiTreeNodeExtended node = nodes[i] as BrxUiTreeNodeExtended ;
				if (node != null)
				{
					if (node.VirtualNode != null)
					{
						node.Text = node.VirtualNode.ToString() ;
						if(node.VirtualNode.IsExpanded && node.Nodes != null && node.Nodes.Count > 0)
						{
							// Expanding raises OnAfterExpand, which sets IsExpanded to true again.
							node.Expand() ;
						}

						_updateTreeNodeTextCollapse (filterLevel, node) ;
					}
				}
			}
		}


	    /// <summary>
	    /// Records the expanded nodes, the selected node's path and the top node's path.
	    /// restoreState does nothing until this has run at least once since reset.
	    /// </summary>
	    public void saveState()
		{
			mExpandedNodes.removeAll() ;
			_saveExpandState(Nodes) ;
			BrxUiTreeNodeExtended selectedNode = SelectedNode as BrxUiTreeNodeExtended ;
			if (selectedNode != null)
			{
				// Paths are kept rather than nodes because filter replaces every TreeNode, and
				// restoreState finds the new ones by Name.
				mOldSelectedNodeFullPathExt = selectedNode.FullPathExt ;
			}
			else
			{
				mOldSelectedNodeFullPathExt = null ;
			}

			BrxUiTreeNodeExtended topNode = TopNode as BrxUiTreeNodeExtended ;
			if (topNode != null)
			{
				mTopNodeFullPathExt = topNode.FullPathExt ;
			}
			else
			{
				mTopNodeFullPathExt = null ;
			}

			mbStateSaved = true ;
		}


        /// <summary>
        /// Collapses everything, re-expands the saved nodes, repaints the multi-selection, then
        /// reselects and scrolls by saved path. While mbUpdating is set, the select handlers return
        /// early: mSelectedNodes is untouched and no AfterSelect is raised for the reselection.
        /// </summary>
        public void restoreState()
		{
			if (mbStateSaved)
			{
				TreeNode[] nodeColl ;
				TreeNode oldTopNode = TopNode ;
				mbUpdating = true ;
				// Once the handle exists, this also clears IsExpanded on every collapsed node's
				// virtual node through OnAfterCollapse.
				CollapseAll () ;
				if (mExpandedNodes.size () > 0)
				{
					_restoreExpandState (Nodes) ;
				}


				showSelection () ;
				if (mOldSelectedNodeFullPathExt != null
					&& mOldSelectedNodeFullPathExt.Length > 0)
				{
					string str = mOldSelectedNodeFullPathExt;
					// With searchAllChildren true, Find matches Name at any depth; the first match
					// is used.
					nodeColl = Nodes.Find (str, true) ;
					if (nodeColl != null && nodeColl.Length > 0)
					{
						SelectedNode = nodeColl[0] ;
					}
				}

				mbUpdating = false ;
				// If a saved path matches no node, TopNode stays as the restore steps left it. The
				// earlier top node is put back only when no path was saved.
				if (mTopNodeFullPathExt != null
					&& mTopNodeFullPathExt.Length > 0)
				{
					string str = mTopNodeFullPathExt;
					nodeColl = Nodes.Find (str, true) ;
					if (nodeColl != null && nodeColl.Length > 0)
					{
						TopNode = nodeColl[0] ;
					}
				}
				else if (oldTopNode != null)
				{
					TopNode = oldTopNode ;
				}
			}
		}

		
		/// <summary>
		/// Collapses all nodes and expands the given number of depths, marking their virtual nodes
		/// expanded. It then saves that state and scrolls to the first root. level 1 expands only
		/// the roots; 0 or less leaves everything collapsed.
		/// </summary>
		public void expandToLevel (int level)
		{
			CollapseAll () ;
			_expandToLevel(Nodes, level) ;
			saveState() ;
			if (Nodes != null
				&& Nodes.Count > 0)
			{
				TopNode = Nodes[0] ;
				if (TopNode != null)
					TopNode.EnsureVisible();
			}
		}


		/// <summary>
		/// Returns the control to its empty state. It forgets the saved view state, the remembered
		/// filter and the Shift anchors, replaces the virtual node list with an empty one, and
		/// clears the tree and the selection.
		/// </summary>
		public void reset ()
		{
			mbStateSaved = false ;
			mLastNode = null ;
			mFirstNode = null ;
			mbUpdating = false ;
			// OnAfterCollapse ignores collapses until OnHandleCreated sets this again.
			mbHandleCreated = false ;
			mnVisibleLevels = -1 ;
			mOldFiltered_Text = string.Empty ;
			mOldFiltered_NodeType = -123 ;
			mTopNodeFullPathExt = null ;
			mOldSelectedNodeFullPathExt = null ;
			mTopNode = null ;
			// This goes through the overriding setter, so the select handlers run.
			SelectedNode = null ;
			mbSelectAllFromDoubleClick = false ;
			if (mVirtualNodes != null)
			{
				mVirtualNodes.removeAll () ;
				if (mVirtualNodes != null)
				{
					mVirtualNodes.Dispose () ;
					mVirtualNodes = null ;
				}
			}
			mVirtualNodes = new BrxUiVirtualTreeNodeArray () ;
			mVirtualNodes.UniqueItems = false ;
			Nodes.Clear () ;
			mSelectedNodes.deleteAll () ;
		}

        /// <summary>
        /// Turns displayed-number filtering on or off. It then rebuilds with the remembered node
        /// type and no text, keeping the expansion, selection and scroll position saved just
        /// before.
        /// </summary>
        public void filterByDisplayedNumber(bool bFilter, int nValue)
		{
			saveState();
			mbShouldFilterByDisplayedNumber = bFilter ;
			mnFilterForDisplayedNumber = nValue ;
			reapplyFilter (true, false) ;
			restoreState() ;
		}


        /// <summary>
        /// Only remembers the filter for reapplyFilter; nothing is rebuilt. A null or empty text
        /// keeps the previous text, so this cannot clear the text filter.
        /// </summary>
        public void setActiveFilter(int nodeType, string text)
		{
			mOldFiltered_NodeType = nodeType ;
			if (text != null && text.Length > 0)
			{
				mOldFiltered_Text = text ;
			}
		}


        /// <summary>
        /// Rebuilds with the remembered type and text. A part not applied falls back to
        /// kIgnoreFiltering or to an empty string.
        /// </summary>
        public void reapplyFilter(bool nApplyNodeType, bool bApplyTextFilter)
		{
			int nNodeType = (int) NodeType.kIgnoreFiltering ;
			string filterText = "";
			if (nApplyNodeType)
			{
				nNodeType = mOldFiltered_NodeType ;
			}

			if (bApplyTextFilter)
			{
				filterText = mOldFiltered_Text ;
			}

			filter (nNodeType, filterText) ;
		}


        /// <summary>
        /// Returns kInvalidInput for null data and kFail when there is neither a starting node nor
        /// a virtual node list.
        /// </summary>
        public ResultStatus isNodeFiltered (BrxIData data, BrxUiVirtualTreeNode startingNode)
		{
			if (data == null)
				return ResultStatus.kInvalidInput;
			// With no starting node, the whole virtual node list answers; otherwise the starting
			// node does.
			if (startingNode == null)
			{
				if (mVirtualNodes != null)
					return mVirtualNodes.isNodeFiltered(data);
			}
			else
			{
				return startingNode.isNodeFiltered(data);
			}
			return ResultStatus.kFail;
		}


		/// <summary>
		/// Expands every node, then scrolls back to the previous top node and brings the selected
		/// node into view.
		/// </summary>
		public void ExpandAllExt()
		{
			TreeNode node = TopNode ;
			ExpandAll() ;
			if (node != null)
			{
				TopNode = node ;
			}
			if (SelectedNode != null)
			{
				SelectedNode.EnsureVisible() ;
			}
		}


		/// <summary>
		/// The select handlers ignore Action Unknown, so code that sets the selection raises them
		/// with ByKeyboard. mSelectedNodes is then updated as for a key press, and a handler can
		/// cancel the change.
		/// </summary>
		public new virtual TreeNode SelectedNode
		{
			get
			{
				return base.SelectedNode ;
			}
			set
			{
				TreeViewCancelEventArgs tvce = new TreeViewCancelEventArgs (value, false, TreeViewAction.ByKeyboard) ;
				OnBeforeSelect (tvce) ;
				if (tvce.Cancel)
					return ;

				base.SelectedNode = value ;
				OnAfterSelect(new TreeViewEventArgs (value, TreeViewAction.ByKeyboard)) ;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BrxArray SelectedNodes
		{
			get
			{
				return mSelectedNodes ;
			}
			// Copies the items into the control's own list after un-highlighting the old
			// selection; null is ignored. The getter returns that live list.
			set
			{
				if (value != null)
				{
					hideSelection() ;
					mSelectedNodes.removeAll() ;
					int i = 0 ;
					int n = value.size() ;
					for (  ; i < n ; ++i )
					{
						mSelectedNodes.add (value.getAt(i)) ;
					}
					showSelection() ;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BrxUiVirtualTreeNodeArray VirtualNodes
		{
			get
			{
				return mVirtualNodes ;
			}
			// Only assigns the list; the tree changes on the next filter or reapplyFilter.
			set
			{
				mVirtualNodes = value ;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int VisibleLevels
		{
			get
			{
				return mnVisibleLevels ;
			}
			// Read only by filter, so a change takes effect on the next rebuild; negative means
			// all levels.
			set
			{
				mnVisibleLevels = value ;
			}
		}

		/// <summary>
		/// When false, OnAfterSelect ignores Ctrl and Shift and keeps only the new node. The Ctrl
		/// toggles in OnBeforeSelect and OnMouseDown still run.
		/// </summary>
		public bool MultiSelect
		{
			get
			{
				return mbMultiSelect ;
			}
			set
			{
				mbMultiSelect = value ;
			}
		}

        /// <summary>
        /// Raised when a Ctrl click takes a node out of the selection. Synchronized locks the
        /// instance while handlers are combined or removed.
        /// </summary>
        public event TreeViewEventHandler AfterDeselect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mAfterDeselectHandler = (TreeViewEventHandler) Delegate.Combine (mAfterDeselectHandler, value) ;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mAfterDeselectHandler = (TreeViewEventHandler) Delegate.Remove (mAfterDeselectHandler, value) ;
            }
        }

        protected void raise_AfterDeselect(object value0, TreeViewEventArgs value1)
        {
            // Copying to a local means a concurrent remove cannot null the handler between the
            // check and the call.
            TreeViewEventHandler handler = mAfterDeselectHandler ;
            if (handler != null) handler (value0, value1);
        }


        /// <summary>
        /// Makes the control font bold and keeps a regular copy of the font from the first call.
        /// OnDrawNode then draws only nodes with DisplayType kBold in bold.
        /// </summary>
        public void EnableBoldFontUsageOnTreeNodes()
		{
			if (mNotBoldFont == null)
			{
				mNotBoldFont = new Font (Font, FontStyle.Regular) ;
			}

			Font = new Font (Font, FontStyle.Bold) ;
		}


		/// <summary>
		/// Owner-draws each node. Nodes in mSelectedNodes get the highlight brush and all others
		/// the window background, and getColorForNode gives the text colour either way. Nodes
		/// without a virtual node use the control font. base.OnDrawNode is not called, so DrawNode
		/// handlers are not raised.
		/// </summary>
		protected override void OnDrawNode (DrawTreeNodeEventArgs e)
		{
			if (e != null)
			{
				if (e.Node == null
					|| e.Node.Text == null)
					return;

				BrxUiTreeNodeExtended node = e.Node as BrxUiTreeNodeExtended ;
				Font font ;
				if (node != null
					&& node.VirtualNode != null
					&& node.VirtualNode.DisplayType != BrxUiVirtualTreeNode.NodeDisplayType.kBold
					&& mNotBoldFont != null)
					font = mNotBoldFont ;
				else
					font = Font ;

				if (node != null && mSelectedNodes.find (node))
				{
					Color textColor = getColorForNode (e.Node, true) ;
					Rectangle rect = e.Bounds ;
					SolidBrush brush = mSelectedTreeBrush ;
					e.Graphics.FillRectangle (brush, rect) ;
					rect = e.Bounds ;
					TextRenderer.DrawText (e.Graphics, e.Node.Text, font, rect, textColor, 0) ;
				}
				else
				{
					Color textColor = getColorForNode (e.Node, false) ;
					Rectangle rect = e.Bounds ;
					e.Graphics.FillRectangle (SystemBrushes.Window, rect) ;
					rect = e.Bounds ;
					TextRenderer.DrawText (e.Graphics, e.Node.Text, font, rect, textColor, 0) ;
				}
				GC.KeepAlive (this) ;
			}
		}

		/// <summary>
		/// Ctrl+A selects all visible nodes, unless a double click came since the last Ctrl+A; that
		/// press only clears the flag. F2 starts label editing. Numpad plus and minus expand or
		/// collapse the selected node.
		/// </summary>
		protected override void OnKeyUp (KeyEventArgs e)
		{
			base.OnKeyUp (e) ;
			if (e.Control && e.KeyCode == Keys.A)
			{
				if (mbSelectAllFromDoubleClick == false)
				{
					selectAllNodes() ;
				}
				else
				{
					mbSelectAllFromDoubleClick = false ;
				}
			}
			else if (e.KeyCode == Keys.F2)
			{
				if (SelectedNode != null)
				{
					SelectedNode.BeginEdit () ;
				}
			}
			else if (e.KeyCode == Keys.Add)
			{
				if (SelectedNode != null && SelectedNode.IsExpanded == false
					&& SelectedNode.Nodes != null && SelectedNode.Nodes.Count > 0)
				{
					SelectedNode.Expand();
				}
			}
			else if (e.KeyCode == Keys.Subtract)
			{
				if (SelectedNode != null && SelectedNode.IsExpanded)
				{
					SelectedNode.Collapse();
				}
			}
		}

		/// <summary>
		/// A Ctrl click on a node already selected removes it, cancels the selection change and
		/// raises AfterDeselect. Otherwise the node becomes mLastNode, and also mFirstNode, the
		/// Shift anchor, unless Shift is held.
		/// </summary>
		protected override void OnBeforeSelect (TreeViewCancelEventArgs e)
		{
			base.OnBeforeSelect (e) ;
			if (e.Action == TreeViewAction.Unknown)
			{
				return ;
			}
			if (mbUpdating)
				return;
			// Exact comparison: Ctrl alone or Shift alone counts, while Ctrl+Shift counts as
			// neither.
			bool bCtrlHeld = Control.ModifierKeys == Keys.Control ;
			bool bShiftHeld = Control.ModifierKeys == Keys.Shift ;

			BrxUiTreeNodeExtended node = e.Node as BrxUiTreeNodeExtended ;
			if (bCtrlHeld && mSelectedNodes.find(node))
			{
				hideSelection() ;
				mSelectedNodes.remove (node) ;
				showSelection() ;
				e.Cancel = true ;
				TreeViewEventArgs eTmp = 
					new TreeViewEventArgs (e.Node, e.Action) ;

				raise_AfterDeselect(this, eTmp) ;
				return ;

			}

			mLastNode = node ;
			if (!bShiftHeld)
			{
				mFirstNode = node ;
			}
		}

		/// <summary>
		/// Updates mSelectedNodes after a real selection. With MultiSelect, Ctrl toggles the node
		/// and Shift adds a range from mFirstNode; otherwise the selection becomes just this node.
		/// base.OnAfterSelect, which raises AfterSelect, is skipped for Action Unknown, while
		/// updating, or for nodes of another type.
		/// </summary>
		protected override void OnAfterSelect (TreeViewEventArgs e)
		{
			if (e.Action == TreeViewAction.Unknown)
			{
				return ;
			}
			if (mbUpdating)
				return;
			bool bCtrlHeld = Control.ModifierKeys == Keys.Control ;
			bool bShiftHeld = Control.ModifierKeys == Keys.Shift ;

			BrxUiTreeNodeExtended node = e.Node as BrxUiTreeNodeExtended ;
			if (node == null)
				return ;
			if (mbMultiSelect == true)
			{
				if (bCtrlHeld)
				{
					if (!mSelectedNodes.find (node))
					{
						mSelectedNodes.add (node) ;
					}
					else
					{
						hideSelection() ;
						mSelectedNodes.remove (node) ;
					}
					showSelection() ;
					base.OnAfterSelect (e) ;
					return ;
				}
				if (bShiftHeld)
				{
                    BrxUiTreeNodeExtended nodeA;
                    BrxUiTreeNodeExtended nodeB;

					// Without an anchor, the range starts and ends at the clicked node.
					nodeA = mFirstNode ?? (e.Node as BrxUiTreeNodeExtended) ;
					nodeB = e.Node as BrxUiTreeNodeExtended ;
					bool bWalkUpToParent = true ;
					// After this test and the swap below, nodeA is the ancestor when one node
					// contains the other, and the walk at the end adds the chain between them.
					bool bParentFirst = checkIfParent (nodeA, nodeB) ;
					if (!bParentFirst)
					{
						bool bParentLast = checkIfParent (nodeB, nodeA) ;
						if (bParentLast)
						{
							BrxUiTreeNodeExtended tmp = nodeA ;
							nodeA = nodeB ;
							nodeB = tmp ;
						}
						else
						{
							bWalkUpToParent = false ;
							// Siblings, or two roots: the selection is replaced by the visible
							// nodes from the lower index to the higher one. For indices 4 and 2,
							// nodes 2, 3 and 4 are selected, and nodes 2 and 3 also bring their
							// visible descendants.
							if ((nodeA.Parent == null && nodeB.Parent == null) || (nodeA.Parent != null && nodeA.Parent.Nodes.Contains (nodeB)))
							{
								int nStartChildIndex = nodeA.Index ;
								int nEndChildIndex = nodeB.Index ;
								if (nEndChildIndex < nStartChildIndex)
								{
									BrxUiTreeNodeExtended tmp = nodeA ;
									nodeA = nodeB ;
									nStartChildIndex = nodeB.Index ;
									nEndChildIndex = tmp.Index ;
								}

								BrxUiTreeNodeExtended nd = nodeA ;
								mSelectedNodes.removeAll() ;
								if (nodeA != null)
								{
									while (nStartChildIndex < nEndChildIndex)
									{
										if (nd.IsVisible)
										{
											if (!mSelectedNodes.find (nd))
											{
												mSelectedNodes.add (nd) ;
												_selectAllNodes (nd.Nodes) ;
											}
										}
										nd = nd.NextNode as BrxUiTreeNodeExtended ;
										++nStartChildIndex ;
										if (nd == null)
											break;
									}
								}
								if (nd.IsVisible)
								{
									mSelectedNodes.add (nd) ;
								}
							}
							else
							{
								// Nodes at unrelated places: only the two ends are added, and the
								// existing selection is kept.
								if (!mSelectedNodes.find (nodeA))
								{
									mSelectedNodes.add (nodeA) ;
								}
								if (!mSelectedNodes.find (nodeB))
								{
									mSelectedNodes.add (nodeB) ;
								}
							}
						}
					}
					
					if (bWalkUpToParent)
					{
						BrxUiTreeNodeExtended nodeIt = nodeB ;
						if (nodeB != null)
						{
							// Walks up from the deeper node until it reaches nodeA's parent. For R
							// > A > B with anchor A and click B, B and then A are added, and the
							// walk stops at R. The existing selection is kept.
							while (nodeIt != nodeA.Parent)
							{
								if (nodeIt.IsVisible && !mSelectedNodes.find (nodeIt))
								{
									mSelectedNodes.add (nodeIt) ;
								}
								nodeIt = nodeIt.Parent as BrxUiTreeNodeExtended ;
								if (nodeIt == null)
								{
									break;
								}
							}
						}
					}
					showSelection() ;
					base.OnAfterSelect (e) ;
					return ;
				}
			}
			
			// The old highlight goes first because hideSelection only repaints nodes still in the
			// list.
			if (mSelectedNodes.size() > 0)
			{
				hideSelection() ;
				mSelectedNodes.removeAll() ;
			}

			BrxUiTreeNodeExtended nodex = e.Node as BrxUiTreeNodeExtended ;
			mSelectedNodes.add (nodex) ;
			base.OnAfterSelect (e) ;
			return;
		}

		protected override void OnLostFocus (EventArgs e)
		{
			base.OnLostFocus (e) ;
			// The custom highlight is removed on focus loss only when HideSelection is set;
			// OnGotFocus paints it again.
			if (HideSelection)
			{
				hideSelection() ;
			}
		}


		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e) ;
			showSelection() ;
		}


		/// <summary>
		/// Only sets the flag read by OnKeyUp. base.OnDoubleClick is not called, so DoubleClick
		/// handlers are not raised.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			mbSelectAllFromDoubleClick = true ;
		}

		protected override void OnBeforeCollapse (TreeViewCancelEventArgs e)
		{
			// Clears SelectedNode, through the overriding setter, when it lies inside the branch
			// being collapsed.
			if (e.Node != SelectedNode && checkIfParent (e.Node, SelectedNode))
			{
				SelectedNode = null ;
			}
			base.OnBeforeCollapse (e) ;
		}

		protected override void OnAfterCollapse (TreeViewEventArgs e)
		{
			// Before OnHandleCreated has run, or after reset, collapses leave IsExpanded
			// untouched; OnAfterExpand has no such check.
			if (mbHandleCreated)
			{
				BrxUiTreeNodeExtended node = e.Node as BrxUiTreeNodeExtended ;
				if (node != null)
				{
					if (node.VirtualNode != null)
					{
						node.VirtualNode.IsExpanded = false ;
					}
				}
			}
			base.OnAfterCollapse (e) ;
		}

		protected override void OnAfterExpand (TreeViewEventArgs e)
		{
			BrxUiTreeNodeExtended node = e.Node as BrxUiTreeNodeExtended ;
			if (node != null)
			{
				if (node.VirtualNode != null)
				{
					node.VirtualNode.IsExpanded = true ;
				}
			}
			base.OnAfterExpand (e) ;
		}


		protected override void OnHandleCreated (EventArgs e)
		{
			base.OnHandleCreated (e) ;
			mbHandleCreated = true ;
		}


		/// <summary>
		/// A Ctrl click without Alt on the node that is already SelectedNode toggles it here.
		/// Clicking the current selection does not raise the select events. Removal raises
		/// AfterDeselect; adding calls base.OnAfterSelect directly, bypassing this class's
		/// override.
		/// </summary>
		protected override void OnMouseDown (MouseEventArgs e)
		{
			TreeViewHitTestInfo hitTestInfo = HitTest (e.X, e.Y) ;
			// Masking with Control and Alt lets Shift be held too, unlike the exact check in the
			// select handlers.
			bool bCtrlHeld = (Control.ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.Control ;
			if (hitTestInfo.Node != null && hitTestInfo.Node == SelectedNode && bCtrlHeld)
			{
				BrxUiTreeNodeExtended node = hitTestInfo.Node as BrxUiTreeNodeExtended;
				bool bTemp = mSelectedNodes.find (node) ;
				hideSelection() ;
				if (bTemp)
				{
					mSelectedNodes.remove (node) ;
				}
				else
				{
					mSelectedNodes.add (node) ;
				}
				showSelection() ;
				TreeViewEventArgs eTmp = 
					new TreeViewEventArgs (hitTestInfo.Node, TreeViewAction.ByMouse) ;

				if (bTemp)
				{
					raise_AfterDeselect(this, eTmp) ;
				}
				else
				{
					base.OnAfterSelect (eTmp) ;
				}
			}
			// The tree's own mouse handling (a click selects the node) follows.
			base.OnMouseDown (e) ;
		}


		/// <summary>
		/// Depth first, adds each expanded node that has children. Subtrees of collapsed nodes are
		/// visited too, so expanded nodes inside them are also recorded.
		/// </summary>
		protected void _saveExpandState(TreeNodeCollection nodes)
		{
			if (nodes != null)
			{
				int i = 0 ;
				int n = nodes.Count ;
				for (  ; i < n ; ++i )
				{
					BrxUiTreeNodeExtended node = nodes[i] as BrxUiTreeNodeExtended ;
					if (node != null)
					{
						if (node.Nodes != null
							&& node.Nodes.Count > 0)
						{
							if  (node.IsExpanded)
							{
								mExpandedNodes.add (node) ;
							}
							_saveExpandState (node.Nodes) ;
						}
					}
				}
				GC.KeepAlive (this) ;
			}
		}


		/// <summary>
		/// Expands each node with children that mExpandedNodes contains, visiting every subtree.
		/// </summary>
		protected void _restoreExpandState(TreeNodeCollection nodes)
		{
			if (nodes != null)
			{
				int i = 0 ;
				int n = nodes.Count ;
				for (  ; i < n ; ++i )
				{
					BrxUiTreeNodeExtended node = nodes[i] as BrxUiTreeNodeExtended ;
					if (node != null)
					{
						if (node.Nodes != null
							&& node.Nodes.Count > 0)
						{
							if (mExpandedNodes.find (node))
							{
								node.Expand () ;
							}
							_restoreExpandState (node.Nodes) ;
						}
					}
				}
				GC.KeepAlive (this) ;
			}
		}


		/// <summary>
		/// True when parentNode is childNode or one of its ancestors, found by walking up the
		/// Parent chain. A null childNode gives false unless parentNode is also null. A null
		/// parentNode matches once the walk passes the root, so it gives true for any non-null
		/// childNode.
		/// </summary>
		protected bool checkIfParent (TreeNode parentNode, TreeNode childNode)
		{
			if (parentNode == childNode)
				return true;
			TreeNode node = childNode ;
			bool bFound = false ;
			while (node != null)
			{
                node = node.Parent;
				bFound = node == parentNode ;
				if (bFound)
					break;
			}
			return bFound ;
		}


		/// <summary>
		/// Sets highlight colours on each selected node and repaints; the list is not changed.
		/// </summary>
		protected void showSelection()
		{
			int i = 0 ;
			int n = mSelectedNodes.size() ;
			for (  ; i < n ; ++i )
			{
				TreeNode node = mSelectedNodes.getAt(i) as TreeNode ;
				if (node != null)
				{
					node.BackColor = SystemColors.Highlight ;
					node.ForeColor = SystemColors.HighlightText ;
				}
			}
			Invalidate () ;
		}


		/// <summary>
		/// Gives each selected node the control's background and its normal text colour, but leaves
		/// it in the list, so callers remove nodes only after calling this.
		/// </summary>
		protected void hideSelection()
		{
			if (mSelectedNodes.size() == 0)
			{
				GC.KeepAlive (this) ;
				return;
			}

			Color backColor = BackColor ;
			Color tempColor = new Color () ;

			int i = 0 ;
			int n = mSelectedNodes.size() ;
			for (  ; i < n ; ++i )
			{
				TreeNode node = mSelectedNodes.getAt(i) as TreeNode ;
				if (node != null)
				{
					tempColor = getColorForNode (node, false) ;
					node.BackColor = backColor ;
			        node.ForeColor = tempColor;
				}
			}
			Invalidate () ;
		}

		/// <summary>
		/// Adds the visible nodes to the existing selection. Children are visited only under a
		/// visible node.
		/// </summary>
		protected void selectAllNodes()
		{
			_selectAllNodes (Nodes) ;
			showSelection() ;
		}


		protected void _selectAllNodes (TreeNodeCollection nodes)
		{
			if (nodes != null)
			{
				if (nodes.Count <= 0)
				{
					GC.KeepAlive (this) ;
					return;
				}

				int i = 0 ;
				int n = nodes.Count ;
				for (  ; i < n ; ++i )
				{
					BrxUiTreeNodeExtended node = nodes[i] as BrxUiTreeNodeExtended ;
					if (node != null && node.IsVisible)
					{
						mSelectedNodes.add (node) ;
						if (node.Nodes != null)
						{
							_selectAllNodes (node.Nodes) ;
						}
					}
				}
				GC.KeepAlive (this) ;
			}
		}

		/// <summary>
		/// level drops by one per depth and recursion stops at 0, so level n expands n depths.
		/// </summary>
		protected void _expandToLevel(TreeNodeCollection nodes, int level)
		{
			if (nodes != null)
			{
				if (nodes.Count <= 0 || level <= 0)
				{
					GC.KeepAlive (this) ;
					return;
				}

				TreeNode node ;
				int i = 0 ;
				int n = nodes.Count ;
				for (  ; i < n ; ++i )
				{
					node = nodes[i] ;
					if (node != null)
					{
						node.Expand () ;
						BrxUiTreeNodeExtended treeNode = node as BrxUiTreeNodeExtended ;
						if (treeNode != null)
						{
							if (treeNode.VirtualNode != null)
							{
								treeNode.VirtualNode.IsExpanded = true ;
							}
						}
						if (node.Nodes != null)
						{
							_expandToLevel (node.Nodes, level - 1) ;
						}
					}
				}
				GC.KeepAlive (this) ;
			}
		}

		/// <summary>
		/// Gray text for kIgnored and red for kDeleted override both states. Otherwise the colour
		/// is highlight text when selected and window text when not, and a result equal to
		/// Color.Empty becomes WindowText.
		/// </summary>
		private Color getColorForNode (TreeNode node, bool bSelected)
		{
			if (node == null)
			{
				GC.KeepAlive (this) ;
				return SystemColors.WindowText;
			}
			Color retN = SystemColors.WindowText ;
			if (bSelected)
			{
				retN = SystemColors.HighlightText ;
			}

			
			BrxUiTreeNodeExtended treeNode = node as BrxUiTreeNodeExtended ;
			if (treeNode != null)
			{
				if (treeNode.VirtualNode != null)
				{
					if (treeNode.VirtualNode.DisplayType == BrxUiVirtualTreeNode.NodeDisplayType.kIgnored)
					{
						retN = SystemColors.GrayText ;
					}
					else if (treeNode.VirtualNode.DisplayType == BrxUiVirtualTreeNode.NodeDisplayType.kDeleted)
					{
						retN = Color.Red ;
			        }
				}
			}

			if (retN == Color.Empty)
			{
				retN = SystemColors.WindowText;
			}
			GC.KeepAlive (this) ;
			return retN ;
		}
		
		/// <summary>
		/// On explicit disposal, the two node lists are disposed after the base control.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				base.Dispose(true);

				mExpandedNodes.Dispose();
				mSelectedNodes.Dispose();
			}
			else
			{
				base.Dispose(false);
			}
		}

		private TreeViewEventHandler mAfterDeselectHandler;
		/// <summary>
		/// Set by restoreState while it reselects, so the select handlers skip all list changes.
		/// </summary>
		private bool mbUpdating;
		/// <summary>
		/// Set by a double click; the next Ctrl+A only clears it.
		/// </summary>
		private bool mbSelectAllFromDoubleClick;
		private bool mbHandleCreated;
		private bool mbMultiSelect;
		private BrxUiVirtualTreeNodeArray mVirtualNodes;
		private int mnVisibleLevels;
		private BrxUiTreeNodeExtended mLastNode;
		/// <summary>
		/// Start of a Shift range, replaced by each selection made without Shift alone.
		/// </summary>
		private BrxUiTreeNodeExtended mFirstNode;
		/// <summary>
		/// The multi-selection, holding TreeNode objects of the current build, so filter and reset
		/// clear it.
		/// </summary>
		private readonly BrxArray mSelectedNodes;
		private bool mbStateSaved;
		private BrxUiTreeNodeExtended mTopNode;
		/// <summary>
		/// Paths saved by saveState and matched by restoreState against node names; null means
		/// nothing to restore.
		/// </summary>
		private string mTopNodeFullPathExt;
		private string mOldSelectedNodeFullPathExt;
		/// <summary>
		/// Expanded nodes recorded by saveState and expanded again by restoreState.
		/// </summary>
		private readonly BrxArray mExpandedNodes;
		private SolidBrush mSelectedTreeBrush;
		private Font mNotBoldFont;
		/// <summary>
		/// Filter stored by setActiveFilter and applied by reapplyFilter.
		/// </summary>
		private string mOldFiltered_Text;
		private int mOldFiltered_NodeType;
		/// <summary>
		/// Set by filterByDisplayedNumber. While on, the text check is replaced by dropping nodes
		/// whose NumberToDisplay equals the value.
		/// </summary>
		private bool mbShouldFilterByDisplayedNumber;
		private int mnFilterForDisplayedNumber;
    }
}
