/*
 * A node in a tree shown as grid rows. Each node holds a parent link, an array of children, an
 * expanded flag, a cached depth and a grid tag whose FilteredOut and Visible flags control
 * display. expand, collapse and filter walk the subtree, set or clear expanded flags, and return
 * counts of rows, with roots never counted as rows of their own. addChildNode and removeChildNode
 * maintain the parent links, and Level derives depth from that chain on demand.
 */
using System;
using System.ComponentModel;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
  public class BrxTreeGridNode : BrxIData, IDisposable
  {
    public BrxTreeGridNode()
    {
      this.mbIsExpanded = false;
      this.mParent = null;
      this.mLevel = -1;
      this.mNodes = new BrxArray();
      this.mnTreeIndex = -1;
      this.mnVisibleTreeIndex = -1;
      this.mGridTag = new BrxGridTag();
      this.mnDataArrayIndex = -1;
    }

    /// <summary>
    /// The context is ignored, and nodes order by DataArrayIndex alone.
    /// </summary>
    public virtual int CompareTo(object obj, int context)
    {
      return CompareTo(obj);
    }
    /// <summary>
    /// The difference of data indexes: 5 against 2 gives 3. Any object that is not a node gives
    /// -10, so it reads as greater.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      BrxTreeGridNode em = obj as BrxTreeGridNode;
      if (em == null)
        return -10;

      return (mnDataArrayIndex - em.mnDataArrayIndex);
    }
    /// <summary>
    /// Returns the grid tag's Data, or null when there is no tag; context is ignored.
    /// </summary>
    public virtual object getDataId(int context)
    {
      if (mGridTag != null)
      {
        object rs = mGridTag.Data;
        GC.KeepAlive(this);
        return rs;
      }

      GC.KeepAlive(this);
      return null;
    }
    public virtual object createNew(NewDataType newDataType)
    {
      return null;
    }
    /// <summary>
    /// Copies the parent link, the flags, the cached level and the children through
    /// BrxArray.copyFrom. The indexes and grid tag keep their own values.
    /// </summary>
    public virtual void copyFrom(object obj, int context)
    {
      BrxTreeGridNode sm = obj as BrxTreeGridNode;
      if (sm == null)
        return;

      mParent = sm.mParent;
      mbIsExpanded = sm.mbIsExpanded;
      mLevel = sm.mLevel;
      mbIsRoot = sm.mbIsRoot;
      if (mNodes != null)
        mNodes.copyFrom(sm.mNodes, context);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// A filtered-out node returns 0 and keeps its flag. Unforced, only this node is expanded, and
    /// each direct child with a tag that is not filtered out counts 1. Forced, each child adds its
    /// own recursive expand count. Example: a non-root node with three unfiltered leaf children
    /// gives 3 unforced, or 4 with returnTotalRowCount.
    /// </summary>
    public int expand(bool forceExpand, bool returnTotalRowCount)
    {
      if ((mGridTag != null) && (mGridTag.FilteredOut))
      {
        GC.KeepAlive(this);
        return 0;
      }

      int totalCnt = 0;

      // Only a node with children is marked expanded, so a leaf stays collapsed.
      if (mNodes.size() > 0)
        mbIsExpanded = true;

      Int32 i = 0;
      int size = mNodes.size();
      for (; i < size; i++)
      {
        BrxTreeGridNode node = mNodes.getAt(i) as BrxTreeGridNode;
        if (node == null)
          continue;

        if (forceExpand)
          totalCnt += node.expand(forceExpand, returnTotalRowCount);
        else
        {
          BrxGridTag tag = node.mGridTag;
          if ((tag != null) && (!tag.FilteredOut))
          {
            totalCnt += 1;
            continue;
          }
        }
      }

      // count self if there are no children, or if summing up total rows and not a root
      if ((size == 0) || (returnTotalRowCount && (!mbIsRoot)))
      {
        totalCnt += 1;
      }

      return totalCnt;
    }

    public int expand(bool forceExpand)
    { return expand(forceExpand, false); }

    public int expand()
    { return expand(false, false); }

    /// <summary>
    /// Counts the rows this subtree shows after filtering. A filtered-out non-root node and
    /// everything below it count 0. A filtered-out root still counts its children, because the root
    /// is never a row itself. Example: an expanded non-root node with two unfiltered leaves gives
    /// 3.
    /// </summary>
    public int filter()
    {
      if ((mGridTag != null) && (mGridTag.FilteredOut) && (!mbIsRoot))
        return 0; // if you are filtered out, don't count yourself or any below

      int totalCnt = 0;

      if ((mbIsExpanded) || (mbIsRoot))
      {
        Int32 i = 0;
        int size = mNodes.size();
        for (; i < size; i++)
        {
          BrxTreeGridNode node = mNodes.getAt(i) as BrxTreeGridNode;
          if (node == null)
            continue;

          totalCnt += node.filter();
        }

      }

      // count self unless you are a root
      if (!mbIsRoot)
        totalCnt += 1;

      return totalCnt;
    }

    /// <summary>
    /// Counts the rows a collapse removes. The node collapsed is called with callLevel 0 and stays
    /// visible, so it is not counted, but each node reached below it counts 1. Example: two
    /// children, one expanded with three leaves, gives 2 + 3 = 5. Every expanded node reached is
    /// cleared; a filtered-out node returns 0 and is left as is.
    /// </summary>
    public int collapse(int callLevel)
    {
      if ((mGridTag != null) && (mGridTag.FilteredOut))
      {
        GC.KeepAlive(this);
        return 0;
      }

      int totalCnt = 0;

      // dont count yourself unless someone told you to 
      if (!mbIsRoot)
        totalCnt += (callLevel < 1) ? 0 : 1;

      // if you're not expanded, just return
      if (!mbIsExpanded)
        return totalCnt;

      Int32 i = 0;
      int size = mNodes.size();
      for (; i < size; i++)
      {
        BrxTreeGridNode node = mNodes.getAt(i) as BrxTreeGridNode;
        if (node == null)
          continue;

        totalCnt += node.collapse(callLevel + 1);
      }

      mbIsExpanded = false;
      return totalCnt;
    }

    public int collapse()
    {
      return collapse(0);

    }

    /// <summary>
    /// Unlike collapse, this ignores filtering and returns no count, and it clears the flag on
    /// every node below.
    /// </summary>
    public void forceCollapse()
    {
      Int32 i = 0;
      int size = mNodes.size();
      for (; i < size; i++)
      {
        BrxTreeGridNode node = mNodes.getAt(i) as BrxTreeGridNode;
        if (node == null)
          continue;

        node.forceCollapse();
      }

      mbIsExpanded = false;
    }

    public bool isExpanded()
    {
      return mbIsExpanded;
    }

    /// <summary>
    /// A node with no parent, or whose parent has no children, counts as first; otherwise the first
    /// entry is compared by reference.
    /// </summary>
    public bool isFirstSibling()
    {
      if ((mParent != null) && (mParent.mNodes != null) && (mParent.mNodes.size() > 0))
      {
        return (mParent.mNodes.getAt(0) == this);
      }
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// A node with no parent is last, but one its parent's array does not find is not.
    /// </summary>
    public bool isLastSibling()
    {
      if ((mParent == null) || (mParent.mNodes == null))
      {
        GC.KeepAlive(this);
        return true;
      }

      int fi = 0;
      if (!mParent.mNodes.find(this, ref fi))
      {
        GC.KeepAlive(this);
        return false;
      }

      bool bRet = fi == (mParent.mNodes.size() - 1);
      GC.KeepAlive(this);
      return bRet;
    }

    public bool hasChildren()
    {
      if (mNodes == null)
        return false;

      bool bRet = (mNodes.size() > 0);
      GC.KeepAlive(this);
      return bRet;
    }

    /// <summary>
    /// The parent is set and cached depths cleared before adding. TreeIndex is the new size, so the
    /// first child gets 1. The node is not removed from any previous parent.
    /// </summary>
    public ResultStatus addChildNode(BrxTreeGridNode node)
    {
      if (mNodes == null)
        return ResultStatus.kNullReference;

      if (node == null)
        return ResultStatus.kNullReference;

      node.mParent = this;
      node.resetLevel();
      mNodes.add(node);
      node.mnTreeIndex = mNodes.size();
      GC.KeepAlive(this);
      return ResultStatus.kOk;
    }

    // A new parent changes the depth of the node and of every node below it.
    private void resetLevel()
    {
      // -1 makes the Level getter count ancestors again on its next read.
      mLevel = -1;
      for (int i = 0; i < mNodes.size(); i++)
      {
        BrxTreeGridNode node = mNodes.getAt(i) as BrxTreeGridNode;
        if (node != null)
          node.resetLevel();
      }
    }

    /// <summary>
    /// Direct children are searched first, then each child's subtree in order. The first match is
    /// removed, and its parent link is left as it was.
    /// </summary>
    public ResultStatus removeChildNode(BrxTreeGridNode node)
    {
      if (mNodes == null)
        return ResultStatus.kNullReference;

      if (node == null)
        return ResultStatus.kNullReference;

      int fi = 0;
      if (mNodes.find(node, ref fi))
      {
        mNodes.removeAt(fi);
        GC.KeepAlive(this);
        return ResultStatus.kOk;
      }

      Int32 i = 0;
      int size = mNodes.size();
      for (; i < size; i++)
      {
        BrxTreeGridNode tNode = mNodes.getAt(i) as BrxTreeGridNode;
        if (tNode == null)
          continue;

        if (tNode.removeChildNode(node) == ResultStatus.kOk)
        {
          GC.KeepAlive(this);
          return ResultStatus.kOk;
        }
      }

      return ResultStatus.kNotFound;
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsRoot
    {
      get { return mbIsRoot; }
      set { mbIsRoot = value; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int TreeIndex
    {
      get
      { return mnTreeIndex; }
      set
      { mnTreeIndex = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int VisibleTreeIndex
    {
      get { return mnVisibleTreeIndex; }
      set { mnVisibleTreeIndex = value; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public BrxArray Nodes
    {
      get { return mNodes; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public BrxTreeGridNode Parent
    {
      get { return mParent; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public BrxGridTag GridTag
    {
      get { return mGridTag; }
      set { mGridTag = value; }
    }

    /// <summary>
    /// Computed and cached; a root with no parent keeps -1, and addChildNode resets the
    /// cached depth of the node added and the nodes below it.
    /// </summary>
    public int Level
    {
      get
      {
        if (mLevel < 0)
        {
          if (mParent != null)
          {
            // Counting ancestors: a root's child gets 1, a grandchild 2. A node with no parent
            // keeps -1 and is rechecked on each read.
            mLevel = 0;
            BrxTreeGridNode iner = mParent;
            while (iner != null)
            {
              mLevel += 1;
              iner = iner.mParent;
            }
          }
        }

        return mLevel;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool Visible
    {
      get
      {
        // A node without a grid tag reports itself as not visible, and setting Visible on it has
        // no effect.
        if (mGridTag != null)
        {
          bool bRet = mGridTag.Visible;
          GC.KeepAlive(this);
          return bRet;
        }

        GC.KeepAlive(this);
        return false;
      }
      set
      {
        if (mGridTag != null)
          mGridTag.Visible = value;

        GC.KeepAlive(this);
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public int DataArrayIndex
    {
      get { return mnDataArrayIndex; }
      set { mnDataArrayIndex = value; }
    }

    /// <summary>
    /// Holds no resources of its own; subclasses override this to release theirs.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
    #region Private Member Variables
    private BrxTreeGridNode mParent;
    private bool mbIsExpanded;
    /// <summary>
    /// -1 means not yet computed; the Level getter fills it in.
    /// </summary>
    private int mLevel;
    private bool mbIsRoot;
    private BrxArray mNodes;
    /// <summary>
    /// Set by addChildNode to the 1-based position among its siblings at the time it was added.
    /// </summary>
    private int mnTreeIndex;
    private int mnVisibleTreeIndex;
    /// <summary>
    /// The only key CompareTo uses for ordering; -1 until a caller assigns it.
    /// </summary>
    private int mnDataArrayIndex;
    private BrxGridTag mGridTag;

    #endregion
  }
}
