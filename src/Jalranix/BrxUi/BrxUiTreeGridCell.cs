/*
 * A text cell that draws a tree beside its value: dotted connector lines, an expand/collapse glyph
 * and an indent that depends on the level of the node stored in the row's Tag. A mouse press on
 * the glyph toggles the node. toggleState wraps the node's collapse or expand in before and after
 * cell events on a BrxUiPropertyTreeGridView and passes the grid the number of affected rows. All
 * the geometry uses 20 pixels per level, so the tree rectangle, glyph rectangle, padding,
 * preferred width, content bounds and editor position stay lined up.
 */
using System;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Jalranix.BrxUi
{
  public class BrxUiTreeGridCell : DataGridViewTextBoxCell
  {
    public BrxUiTreeGridCell() : base()
    {
      mbPaddingSet = false;
    }

    /// <summary>
    /// Returns -1 when no node owns the row; otherwise it returns the node's Level.
    /// </summary>
    public int Level()
    {
      BrxTreeGridNode node = OwningNode();
      if ( node == null )
        return ( -1 );

      int level = node.Level;
      GC.KeepAlive( this );
      return level;
    }

    /// <summary>
    /// Does nothing when the row has no node or the grid is not a BrxUiPropertyTreeGridView. The
    /// count returned by the node's collapse or expand is passed to the grid with the node.
    /// </summary>
    public void toggleState()
    {
      BrxTreeGridNode node = OwningNode();
      if ( node != null )
      {
        BrxUiPropertyTreeGridView treeGridView = DataGridView as BrxUiPropertyTreeGridView;
        if ( treeGridView != null )
        {
          if ( node.isExpanded() )
          {
            // prevent the current row from changing values while sorting, the current
            // row will be restored after the sorting is complete
            treeGridView.onCellEvent( CellEvent.kBeforeCollapse );

            int nodesCollapsed = node.collapse();
            treeGridView.CollapseNode( node, nodesCollapsed );

            // restore the current row highlight that changes while sorting
            treeGridView.onCellEvent( CellEvent.kAfterCollapse );
          }
          else
          {
            // prevent the current row from changing values while sorting, the current
            // row will be restored after the sorting is complete
            treeGridView.onCellEvent( CellEvent.kBeforeExpand );

            int nodesExpanded = node.expand();
            treeGridView.ExpandNode( node, nodesExpanded );

            // restore the current row highlight that changes while sorting
            treeGridView.onCellEvent( CellEvent.kAfterExpand );
          }
        }
      }
    }

    protected override void OnMouseDown( DataGridViewCellMouseEventArgs e )
    {
      // Converts the screen mouse position to grid client coordinates, because the glyph rectangle
      // is measured in grid coordinates rather than relative to the cell.
      Point gridMousePos = Control.MousePosition;
      Point cellMousePos = DataGridView.PointToClient( gridMousePos );
      Rectangle boxRegion = getGlyphDrawingRect();
      BrxTreeGridNode node = OwningNode();
      if ( node != null )
      {
        // Only nodes with children toggle; for a leaf the glyph rectangle is empty anyway.
        if ( boxRegion.Contains( cellMousePos ) && node.Nodes.size() > 0 )
          toggleState();
      }
    }

    protected override void Paint( Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, Object value, Object formattedValue, String errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts )
    {
      base.Paint( graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts );

      // One dotted, one-pixel ControlDark pen is used for every connector line.
      Pen lines = new Pen( SystemBrushes.ControlDark, 1 );
      lines.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

      BrxUiPropertyTreeGridView treeGridView;
      treeGridView = DataGridView as BrxUiPropertyTreeGridView;
      if ( treeGridView != null )
      {
        BrxTreeGridNode node = OwningNode();

        if ( node != null )
        {
          bool bIsLastSibling = node.isLastSibling();
          bool bIsFirstSibling = node.isFirstSibling();
          int level = Level();
          Rectangle treeRegion = getTreeDrawingRect();
          // Cutting 4 pixels keeps the connector short: horizontal lines run from X+4 to X+16. At
          // level 1 in an unclipped cell at x=0, the tree rectangle starts at 5, so the line runs
          // from 9 to 21.
          treeRegion.Width -= 4;
          // Top-level nodes. A lone node gets only a horizontal stub. The first sibling's vertical
          // line runs down from the middle, the last sibling's runs from the top to the middle,
          // and middle siblings get a full-height line.
          if ( level == 1 )
          {
            if ( bIsFirstSibling )
            {
              if ( bIsLastSibling )
              {
                int halfCellHeight = cellBounds.Height / 2;
                int yHalfCellHeight = cellBounds.Top + halfCellHeight;
                int tempPoint = treeRegion.X + 4;
                graphics.DrawLine( lines, tempPoint, yHalfCellHeight, treeRegion.Right, yHalfCellHeight );
              }
              else
              {
                int halfCellHeight = cellBounds.Height / 2;
                int yHalfCellHeight = cellBounds.Top + halfCellHeight;
                int tempPoint = treeRegion.X + 4;
                graphics.DrawLine( lines, tempPoint, yHalfCellHeight, treeRegion.Right, yHalfCellHeight );
                int treeRegionX = treeRegion.X + 4;
                graphics.DrawLine( lines, treeRegionX, yHalfCellHeight, treeRegionX, cellBounds.Bottom );
              }
            }
            else
            {
              if ( bIsLastSibling )
              {
                int halfCellHeight = cellBounds.Height / 2;
                int yHalfCellHeight = cellBounds.Top + halfCellHeight;
                int tempPoint = treeRegion.X + 4;
                graphics.DrawLine( lines, tempPoint, yHalfCellHeight, treeRegion.Right, yHalfCellHeight );
                int treeRegionX = treeRegion.X + 4;
                graphics.DrawLine( lines, treeRegionX, cellBounds.Top, treeRegionX, yHalfCellHeight );
              }
              else
              {
                int halfCellHeight = cellBounds.Height / 2;
                int yHalfCellHeight = cellBounds.Top + halfCellHeight;
                int tempPoint = treeRegion.X + 4;
                graphics.DrawLine( lines, tempPoint, yHalfCellHeight, treeRegion.Right, yHalfCellHeight );
                int treeRegionX = treeRegion.X + 4;
                graphics.DrawLine( lines, treeRegionX, cellBounds.Top, treeRegionX, cellBounds.Bottom );
              }
            }

          }
          else
          {
            // Deeper nodes always have a line coming in from above. The last sibling gets an elbow
            // that stops at the middle, and the others get a full-height line.
            if ( bIsLastSibling )
            {
              int halfCellHeight = cellBounds.Height / 2;
              int yHalfCellHeight = cellBounds.Top + halfCellHeight;
              int tempPoint = treeRegion.X + 4;
              graphics.DrawLine( lines, tempPoint, yHalfCellHeight, treeRegion.Right, yHalfCellHeight );
              int treeRegionX = treeRegion.X + 4;
              graphics.DrawLine( lines, treeRegionX, cellBounds.Top, treeRegionX, yHalfCellHeight );
            }
            else
            {
              int halfCellHeight = cellBounds.Height / 2;
              int yHalfCellHeight = cellBounds.Top + halfCellHeight;
              int treeRegionX = treeRegion.X + 4;
              graphics.DrawLine( lines, treeRegionX, yHalfCellHeight, treeRegion.Right, yHalfCellHeight );
              graphics.DrawLine( lines, treeRegionX, cellBounds.Top, treeRegionX, cellBounds.Bottom );
            }

            // Walks up to the root and draws a full-height line in the column of each ancestor
            // that is not a last sibling, because that ancestor's siblings continue below. The
            // first ancestor's line is 16 pixels left of the tree rectangle, matching that
            // ancestor's own X+4 connector. Each further ancestor is 20 pixels further left.
            BrxTreeGridNode tempNode = node.Parent;
            int xParent = treeRegion.X - 16;
            while ( tempNode.IsRoot == false )
            {
              if ( tempNode.hasChildren() && !tempNode.isLastSibling() )
              {
                graphics.DrawLine( lines, xParent, cellBounds.Top, xParent, cellBounds.Bottom );
              }
              tempNode = tempNode.Parent;
              xParent -= 20;
            }

          }
          if ( node.hasChildren() )
          {
            Rectangle glyphRegion = getGlyphDrawingRect();
            // Uses the grid's icons only when both are supplied; otherwise it draws an 8x8 box
            // containing a minus sign, with a vertical stroke added to make a plus when the node
            // is collapsed.
            if ( treeGridView.IconTreeOpen != null && treeGridView.IconTreeClosed != null )
            {
              if ( node.isExpanded() )
              {
                treeGridView.IconTreeOpen.DrawBackground( graphics, glyphRegion );
              }
              else
              {
                treeGridView.IconTreeClosed.DrawBackground( graphics, glyphRegion );
              }
            }
            else
            {
              int glyphX = glyphRegion.X;
              // The glyph rectangle is 10 high, so this offset is 10/2-4 = 1 and the box starts
              // one pixel below the rectangle's top.
              int glyphY = ( glyphRegion.Height / 2 ) - 4;
              int glyphTop = glyphRegion.Y + glyphY;
              graphics.DrawRectangle( new Pen( SystemBrushes.ControlDark ), glyphX, glyphTop, 8, 8 );
              Color insideSquareColor = Color.White;
              graphics.FillRectangle( new SolidBrush( insideSquareColor ), glyphX + 1, glyphTop + 1, 7, 7 );

              // the '-'
              Color horzLineColor = Color.Black;
              // The bar and the stroke both span offsets 2 to 6 and meet at offset 4, the centre
              // of the box.
              int horzLinePosY = glyphTop + 4;

              graphics.DrawLine( new Pen( new SolidBrush( horzLineColor ) ),
                                 glyphX + 2,
                                 horzLinePosY,
                                 glyphX + 6,
                                 horzLinePosY );
              if ( node.isExpanded() == false )
              {
                Color vertLineColor = Color.Black;
                int nextGlyphX = glyphX + 4;
                graphics.DrawLine( new Pen(
                                        new SolidBrush( vertLineColor ) ),
                                        nextGlyphX,
                                        glyphTop + 2,
                                        nextGlyphX,
                                        glyphTop + 6 );
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns a rectangle 20 wide and one pixel shorter than the cell, starting level*20-15 pixels
    /// into the column. Level 1 starts 5 pixels in and level 2 starts 25 pixels in.
    /// </summary>
    public Rectangle getTreeDrawingRect()
    {
      Rectangle rec = new Rectangle();

      Rectangle cellBound = DataGridView.GetCellDisplayRectangle( ColumnIndex, RowIndex, true );
      if ( DataGridView != null )
      {
        if ( DataGridView.Columns.Count > ColumnIndex && ColumnIndex >= 0 )
        {
          // When the column is partly scrolled off to the left, the visible rectangle is narrower
          // than the column, so X is moved back to the column's true left edge. A 100-wide column
          // showing its right 60 pixels at X=0 gets X = 60+0-100 = -40 and width 100.
          int adjustForEmbeddedCombo = cellBound.X - DataGridView.Columns[ColumnIndex].Width;
          cellBound.X = cellBound.Width + adjustForEmbeddedCombo;
          cellBound.Width = DataGridView.Columns[ColumnIndex].Width;
        }
      }

      int xAdjustFromLevel = Level() * 20 - 15;
      int heightPadding = cellBound.Height - 1;
      int x = cellBound.X + xAdjustFromLevel;
      rec = new Rectangle( x, cellBound.Y, 20, heightPadding );
      return rec;
    }

    /// <summary>
    /// Returns an empty rectangle when there is no node or the node is a leaf. Otherwise it returns
    /// a 10x10 square at the same level offset as the tree rectangle, vertically centred: a
    /// 22-pixel row puts its top 7 pixels down.
    /// </summary>
    public Rectangle getGlyphDrawingRect()
    {
      Rectangle rec = new Rectangle( 0, 0, 0, 0 );

      BrxTreeGridNode node = OwningNode();
      if ( node == null )
        return rec;

      if ( node.Nodes.size() <= 0 )
        return rec;

      rec = DataGridView.GetCellDisplayRectangle( ColumnIndex, RowIndex, false );

      if ( DataGridView != null )
      {
        if ( DataGridView.Columns.Count > ColumnIndex && ColumnIndex >= 0 )
        {
          int adjustForEmbeddedCombo = rec.X - DataGridView.Columns[ColumnIndex].Width;
          rec.X = rec.Width + adjustForEmbeddedCombo;
          rec.Width = DataGridView.Columns[ColumnIndex].Width;
        }
      }

      int xAdjustFromLevel = Level() * 20 - 15;
      int yAdjustFromLevel = ( rec.Height / 2 ) - 4;
      int y = rec.Y + yAdjustFromLevel;
      Point upperLeft = new Point( rec.X + xAdjustFromLevel, y );
      // make the height/width 10 in the glyph rect so hopefully it's
      // easier to click on with the mousebutton
      Size glyphSize = new Size( 10, 10 );
      rec = new Rectangle( upperLeft, glyphSize );

      return rec;
    }

    public BrxTreeGridNode OwningNode()
    {
      // Returns null when there is no grid, the row index is negative, or the row's Tag is not a
      // node.
      if ( DataGridView != null && RowIndex >= 0 && DataGridView.Rows.Count >= RowIndex )
      {
        BrxTreeGridNode node = DataGridView.Rows[RowIndex].Tag as BrxTreeGridNode;
        GC.KeepAlive( this );
        return node;
      }
      return null;
    }

    /// <summary>
    /// Sets the given style's padding to this cell's own padding with the left side increased by
    /// level*20: a left padding of 3 at level 2 becomes 43. The style is left unchanged when there
    /// is no node, and a negative level adds no indent.
    /// </summary>
    public void getCellStyleData( DataGridViewCellStyle cellStyle )
    {
      BrxTreeGridNode node;
      int indent = 0;

      node = OwningNode();
      if ( node != null )
      {
        if ( node.Level >= 0 )
        {
          indent = node.Level * 20;
        }
        Padding padding = new Padding( base.Style.Padding.Left + indent, base.Style.Padding.Top, base.Style.Padding.Right, base.Style.Padding.Bottom );
        cellStyle.Padding = padding;
      }
    }

    public override Rectangle PositionEditingPanel(
        Rectangle cellBounds,
        Rectangle cellClip,
        DataGridViewCellStyle cellStyle,
        bool singleVerticalBorderAdded,
        bool singleHorizontalBorderAdded,
        bool isFirstDisplayedColumn,
        bool isFirstDisplayedRow )
    {
      if ( DataGridView != null )
      {
        // Only in virtual mode, the editor and its clip area are moved right by the tree
        // rectangle's width (20) and narrowed by the same amount. Outside virtual mode the bounds
        // pass through unchanged.
        if ( DataGridView.VirtualMode )
        {
          Rectangle treeRegion = getTreeDrawingRect();
          cellBounds.X = treeRegion.Width + cellBounds.X;
          cellBounds.Width -= treeRegion.Width;

          cellClip.X = treeRegion.Width + cellClip.X;
          cellClip.Width -= treeRegion.Width;
        }
      }

      return base.PositionEditingPanel(
                  cellBounds,
                  cellClip,
                  cellStyle,
                  singleVerticalBorderAdded,
                  singleHorizontalBorderAdded,
                  isFirstDisplayedColumn,
                  isFirstDisplayedRow );
    }

    protected override Rectangle GetContentBounds(
      Graphics graphics,
      DataGridViewCellStyle cellStyle,
      int rowIndex )
    {
      return getTextBound();
    }

    protected Rectangle getTextBound()
    {
      // Content bounds are relative to the cell: they start at the tree rectangle's offset, have
      // zero Y, full cell height, and the cell width less 20. The rowIndex argument is not used;
      // the cell's own RowIndex is.
      Rectangle rec = new Rectangle();

      Rectangle cellBound = DataGridView.GetCellDisplayRectangle( ColumnIndex, RowIndex, false );

      Rectangle treeRegion = getTreeDrawingRect();

      int width = cellBound.Width - treeRegion.Width;
      // Content bounds are relative to the cell, so the cell's own X and Y are taken out.
      int x = treeRegion.X - cellBound.X;

      rec = new Rectangle( x, 0, width, cellBound.Height );
      return rec;
    }

    // move the column over by an amount to allow for the tree-nodes to be shown
    protected override Size GetPreferredSize( Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize )
    {
      // Adds level*20+5 to the base width, so a level-2 cell asks for 45 extra pixels.
      Size preferredSize = base.GetPreferredSize( graphics, cellStyle, rowIndex, constraintSize );
      int xAdjustFromLevel = Level() * 20;
      preferredSize.Width += xAdjustFromLevel + 5;
      return preferredSize;
    }

    /// <summary>
    /// Runs this cell's own cleanup before the base cleanup, and only when disposing.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        // dispose of managed resources.
        currDispose();
        base.Dispose( true );
      }
      else
      {
        base.Dispose( false );
      }

    }

    private void currDispose()
    {
    }

    private bool mbPaddingSet;
  }
}
