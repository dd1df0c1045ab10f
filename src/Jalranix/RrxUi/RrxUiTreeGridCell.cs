/*
 * A text cell for a tree grid that indents its content by node depth and draws dotted connector
 * lines and an expand or collapse glyph left of the text. Its one piece of state is the owning
 * RrxUiTreeGridNode set through OwningNode, which supplies level, sibling position, children and
 * expansion. onCellAddedToNode must run after OwningNode is set to add the indent. Paint draws
 * lines and glyph in a 20-pixel-per-level column found by getTreeDrawingRect and
 * getGlyphDrawingRect. OnMouseDown toggles expansion when a press lands on the glyph, and
 * GetContentBounds moves the content area to start at the tree column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
    public class RrxUiTreeGridCell : DataGridViewTextBoxCell
	{
		/// <summary>
		/// Null until OwningNode is set; toggleState uses it without a null check, so it must be
		/// set before that call.
		/// </summary>
		private RrxUiTreeGridNode mOwningNode;

	    // The constructor for the base class is implicit.
		public RrxUiTreeGridCell()
		{
			mOwningNode = null;
		}

		private void CleanupMethod()
		{
		}

		// Custom event which fires when the cell is added to the node.
		public virtual void onCellAddedToNode()
		{
		    // Determine the correct left padding of the cell from the node level.
			RrxUiTreeGridNode pOwningNode = mOwningNode;

		    // Adds 20 pixels per level to the existing left padding, so level 2 adds 40; each call
		    // adds again, so a second call for the same cell indents it twice.
		    var nLeftPad = 0;

			if (pOwningNode != null)
			{
				if (pOwningNode.Level >= 0)
				{
					nLeftPad = mOwningNode.Level*20;
				}

				var oOldPad = this.Style.Padding;
				var oNewPad = new Padding(nLeftPad + this.Style.Padding.Left, oOldPad.Top, this.Style.Padding.Right, oOldPad.Bottom);
				this.Style.Padding = oNewPad;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns -1 when the cell has no owning node.
		/// </summary>
		public int Level()
		{
			var pOwningNode = mOwningNode;

			if (pOwningNode != null)
			{
				var oLevel = pOwningNode.Level;

				GC.KeepAlive(this);

				return oLevel;
			}

			GC.KeepAlive(this);

			return -1;
		}

		public void toggleState()
		{
			// Attempt to expand or collapse.
			if (mOwningNode.isExpanded())
			{
				mOwningNode.collapse();
			}
			else
			{
				mOwningNode.expand();
			}

			GC.KeepAlive(this);
		}

		protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
		{
			if (mOwningNode != null)
			{
				// The screen mouse position is turned into grid client coordinates because
				// getGlyphDrawingRect works in those coordinates.
				var oMousePos = Control.MousePosition;
				var oPointClient = DataGridView.PointToClient(oMousePos);

				var oTreeDrawingRect = getGlyphDrawingRect();

				if (oTreeDrawingRect.Contains(oPointClient))
					toggleState();
			}
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
		  object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// The base paints the text first, already indented by the padding, and the tree lines
			// and glyph are drawn over its left part.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

			// Draw lines.
			var oGreyDashed = new System.Drawing.Pen(System.Drawing.SystemBrushes.ControlDark, 1.0f);
			oGreyDashed.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			var pOwningNode = mOwningNode;

			bool bIsLastSibling;
			bool bIsFirstSibling;

			if (pOwningNode != null)
			{
				bIsLastSibling = pOwningNode.isLastSibling();
				bIsFirstSibling = pOwningNode.isFirstSibling();
			}
			else
			{
				bIsFirstSibling = false;
				bIsLastSibling = false;
			}

			var nLevel = Level();

			// The tree rectangle is 20 wide, so after taking off 4 its Right is X + 16; every
			// horizontal connector runs from X + 4 to there, and vertical lines sit at X + 4.
			var oBounds = getTreeDrawingRect();
			oBounds.Width = oBounds.Width - 4;

			// Level 1 has four cases: an only child gets just the horizontal line, a first sibling
			// adds a line down, a last sibling a line up, and a middle sibling a full vertical
			// line.
			if (nLevel == 1)
			{
				if (bIsFirstSibling)
				{
					if (bIsLastSibling)
					{
						var nYY = cellBounds.Height / 2;
						var nY = cellBounds.Top + nYY;
						var nHeight = cellBounds.Height / 2;
						var nY2 = cellBounds.Top + nHeight;

						var nX = oBounds.X + 4;

						graphics.DrawLine(oGreyDashed, nX, nY2, oBounds.Right, nY);
					}
					else
					{
						// Line to the right, elbows down, and down.
						var nHeight = cellBounds.Height / 2;
						var nY = cellBounds.Top + nHeight;

						var nHeight2 = cellBounds.Height / 2;
						var nY2 = cellBounds.Top + nHeight2;

						var nX = oBounds.X + 4;
						graphics.DrawLine(oGreyDashed, nX, nY2, oBounds.Right, nY);

						var nX2 = oBounds.X + 4;

						var nHeight3 = cellBounds.Height / 2;
						var nY3 = cellBounds.Top + nHeight3;

						var nY4 = cellBounds.Bottom;
						var nX3 = oBounds.X + 4;

						graphics.DrawLine(oGreyDashed, nX3, nY3, nX2, nY4);
					}
				}
				else
				{
					if (bIsLastSibling)
					{
						// Line to the right, and up.
						var nHeight = cellBounds.Height / 2;
						var nY = cellBounds.Top + nHeight;

						var nHeight2 = cellBounds.Height / 2;
						var nY2 = cellBounds.Top + nHeight2;

						var nX = oBounds.X + 4;
						graphics.DrawLine(oGreyDashed, nX, nY2, oBounds.Right, nY);

						var nHeight3 = cellBounds.Height / 2;
						var nY3 = cellBounds.Top + nHeight3;

						var nX2 = oBounds.X + 4;
						var nY5 = cellBounds.Top;
						var nX3 = oBounds.X + 4;

						graphics.DrawLine(oGreyDashed, nX3, nY5, nX2, nY3);
					}
					else
					{
						// Line to the right, up, and down.
						var nHeight = cellBounds.Height / 2;
						var nY = cellBounds.Top + nHeight;

						var nHeight2 = cellBounds.Height / 2;
						var nY2 = cellBounds.Top + nHeight2;

						var nX = oBounds.X + 4;
						graphics.DrawLine(oGreyDashed, nX, nY2, oBounds.Right, nY);

						var nX2 = oBounds.X + 4;

						var nY3 = cellBounds.Bottom;
						var nX3 = oBounds.X + 4;

						graphics.DrawLine(oGreyDashed, nX3, cellBounds.Top, nX2, nY3);
					}
				}
			}
			else
			{
				// Level > 1.

				if (bIsLastSibling)
				{
					// Line to the right, and up.
					var nHeight = cellBounds.Height / 2;
					var nY = cellBounds.Top + nHeight;

					var nHeight2 = cellBounds.Height / 2;
					var nY2 = cellBounds.Top + nHeight2;

					var nX = oBounds.X + 4;
					graphics.DrawLine(oGreyDashed, nX, nY2, oBounds.Right, nY);

					var nHeight3 = cellBounds.Height / 2;
					var nY3 = cellBounds.Top + nHeight3;

					var nX2 = oBounds.X + 4;
					var nY5 = cellBounds.Top;
					var nX3 = oBounds.X + 4;

					graphics.DrawLine(oGreyDashed, nX3, nY5, nX2, nY3);
				}
				else
				{
					// Line to the right, and down.
					var nHeight = cellBounds.Height / 2;
					var nY = cellBounds.Top + nHeight;

					var nHeight2 = cellBounds.Height / 2;
					var nY2 = cellBounds.Top + nHeight2;

					var nX = oBounds.X + 4;
					graphics.DrawLine(oGreyDashed, nX, nY2, oBounds.Right, nY);

					var nX2 = oBounds.X + 4;

					var nY3 = cellBounds.Bottom;
					var nX3 = oBounds.X + 4;

					graphics.DrawLine(oGreyDashed, nX3, cellBounds.Top, nX2, nY3);
				}

				// Lines going up from previous levels.
				if (pOwningNode != null)
				{
					// Walks up to the root, moving 20 pixels left per step, and draws a
					// full-height line in each ancestor's column whose ancestor has later
					// siblings. For a node whose rectangle starts at X, the parent column is X -
					// 16 and the grandparent's X - 36. Every parent chain must end at a root node.
					var pParent = pOwningNode.Parent;
					var nParentX = oBounds.X - 20 + 4;

					while (!pParent.IsRoot)
					{
						if (pParent.hasChildren() && !pParent.isLastSibling())
						{
							graphics.DrawLine(oGreyDashed, nParentX, cellBounds.Top, nParentX, cellBounds.Bottom);
						}

						pParent = pParent.Parent;
						nParentX += -20;
					}
				}

			}

			// The glyph is drawn only for nodes that have children.
			var bHasChildren = false;

			if (pOwningNode != null)
			{
				bHasChildren = pOwningNode.hasChildren();
			}

			if (bHasChildren)
			{
				var oTreeDrawingRect = getGlyphDrawingRect();

				var pTreeGrid = pOwningNode.TreeGrid;

				// The grid's icons are used only when both are set; otherwise a box with a minus
				// is drawn, with a vertical bar added to make a plus while collapsed.
				if (pTreeGrid.IconTreeOpen != null && pTreeGrid.IconTreeClosed != null)
				{
					if (pOwningNode.isExpanded())
					{
						pTreeGrid.IconTreeOpen.DrawBackground(graphics, oTreeDrawingRect);
					}
					else
					{
						pTreeGrid.IconTreeClosed.DrawBackground(graphics, oTreeDrawingRect);
					}
				}
				else
				{
					var nX = oTreeDrawingRect.X;
					// The glyph rectangle is 10 high, so this offset is 10 / 2 - 4 = 1 and the box
					// starts one pixel below its top.
					var nWidth = oTreeDrawingRect.Height / 2 - 4;
					var nY = oTreeDrawingRect.Y + nWidth;

					// An 8 by 8 outline covers 9 by 9 pixels, and the 7 by 7 white fill sits
					// inside it.
					graphics.DrawRectangle(new Pen(SystemBrushes.ControlDark), nX, nY, 8, 8);

					var oWhite = Color.White;
					graphics.FillRectangle(new SolidBrush(oWhite), nX + 1, nY + 1, 7, 7);

					var oBlack = Color.Black;
					graphics.DrawLine(new Pen(new SolidBrush(oBlack)), nX + 2, nY + 4, nX + 6, nY + 4);

					if (!pOwningNode.isExpanded())
					{
						var oColor2 = Color.Black;
						var nX2 = nX + 4;
						graphics.DrawLine(new Pen(new SolidBrush(oColor2)), nX2, nY + 2, nX2, nY + 6);
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns a 20-wide column at X + Level * 20 - 15 of the cell, so level 1 starts at X + 5
		/// and level 2 at X + 25. When the column is partly scrolled off on the left, for example
		/// display X 0 and width 60 with column width 100, X becomes 60 + 0 - 100 = -40 and width
		/// 100, recovering the unclipped left edge.
		/// </summary>
		public Rectangle getTreeDrawingRect()
		{
			var oTreeDrawingRect = new Rectangle();

			var oCellRect = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);
			if (DataGridView != null)
			{
				if (DataGridView.Columns.Count > ColumnIndex && ColumnIndex >= 0)
				{
					var nX = oCellRect.X - DataGridView.Columns[ColumnIndex].Width;
					oCellRect.X = oCellRect.Width + nX;
					oCellRect.Width = DataGridView.Columns[ColumnIndex].Width;
				}
			}

			var nWidth = Level()*20 - 15;
			var nHeight = oCellRect.Height - 1;
			var nX1 = oCellRect.X + nWidth;

			oTreeDrawingRect = new Rectangle(nX1, oCellRect.Y, 20, nHeight);

			GC.KeepAlive(this);

			return oTreeDrawingRect;
		}

		/// <summary>
		/// Same column position as getTreeDrawingRect but a 10 by 10 box, placed at Y + Height / 2
		/// - 4, so a 22-high cell puts it at Y + 7.
		/// </summary>
		public Rectangle getGlyphDrawingRect()
		{
			var oTreeDrawingRect = new Rectangle();

			var oCellRect = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);

			if (DataGridView != null)
			{
				if (DataGridView.Columns.Count > ColumnIndex && ColumnIndex >= 0)
				{
					var nX = oCellRect.X - DataGridView.Columns[ColumnIndex].Width;
					oCellRect.X = oCellRect.Width + nX;
					oCellRect.Width = DataGridView.Columns[ColumnIndex].Width;
				}
			}

			var nSizeWidth = Level() * 20 - 15;
			var nSizeHeight = oCellRect.Height / 2 - 4;
			var nY = oCellRect.Y + nSizeHeight;

			oTreeDrawingRect = new Rectangle(oCellRect.X + nSizeWidth, nY, 10, 10);

			GC.KeepAlive(this);

			return oTreeDrawingRect;
		}

		public RrxUiTreeGridNode OwningNode
		{
		    get { return mOwningNode; }

		    set { mOwningNode = value; }
		}

		/// <summary>
		/// Content starts at the tree column, relative to the cell, and is 20 narrower than the
		/// cell. For level 2 in an unclipped cell 100 wide, X is 25 and width 80.
		/// </summary>
		protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
		{
			var oCellRect = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);

			var oTreeRect = getTreeDrawingRect();

			var nWidth = oCellRect.Width - oTreeRect.Width;
			// Content bounds are relative to the cell, so the cell's own X and Y are taken out.
			var nX = oTreeRect.X - oCellRect.X;

			// We're reserving room to draw our tree glyph, so let's make sure the textbox area is correctly adjusted.
			var rRetVal = new Rectangle(nX, 0, nWidth, oCellRect.Height);

			GC.KeepAlive(this);

			return rRetVal;
		}

		/// <summary>
		/// On the disposing path the base Dispose runs in finally, so it still runs if
		/// CleanupMethod throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					CleanupMethod();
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
	}
}
