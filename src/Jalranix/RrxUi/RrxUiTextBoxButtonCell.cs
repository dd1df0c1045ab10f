/*
 * A DataGridView text cell that keeps a strip at its right edge for a push button and uses
 * RrxUiTextBoxButtonEditingControl as its editor. The button's caption, width and enable and
 * read-only flags come from the RrxPropertyStringButton that getProperty finds. Paint,
 * GetPreferredSize, the mouse handlers and InitializeEditingControl all place the button with
 * getBtnRect, which works from that property's ButtonWidth. Two flags carry state between events:
 * bMouseOverBtn is set on mouse move and leave and read by Paint, and bClickedOnce is set on enter
 * and leave and flipped by left clicks, deciding whether a click opens the editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;

namespace Jalranix.RrxUi
{
	public class RrxUiTextBoxButtonCell : DataGridViewTextBoxCell
	{
		/// <summary>
		/// True when the next left click on the current cell should begin editing even away from
		/// the button; set by keyboard entry, cleared on leave and flipped after each handled left
		/// click on the current cell.
		/// </summary>
		protected bool bClickedOnce;
		/// <summary>
		/// Whether the pointer was inside the button rectangle at the last mouse move; Paint draws
		/// the button in its hot state while it is true.
		/// </summary>
		protected bool bMouseOverBtn;

		public RrxUiTextBoxButtonCell()
		{
			base.Style.Format = "s";
			bClickedOnce = false;
			bMouseOverBtn = false;
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			if (DataGridView != null)
			{
				// A direct cast, so a null editing control reaches the null check below, but an
				// editor of any other type would throw; EditType names the type the grid creates
				// here.
				var oEditControl = (RrxUiTextBoxButtonEditingControl)DataGridView.EditingControl;

				if (oEditControl != null)
				{
					oEditControl.TextBoxValue = (string) Value;
					oEditControl.TextFont = base.Style.Font;

					if (DataGridView != null && DataGridView.Columns != null)
					{
						if (DataGridView.Columns.Count > ColumnIndex)
						{
							var oProperty = getProperty();

							// Without a property the method returns before the colours below are
							// copied, so the editor keeps its own back and fore colours.
							if (oProperty == null)
							{
								return;
							}

							oEditControl.ButtonText = oProperty.ButtonText;

							// The width the editor settles on is written back into the property,
							// so getBtnRect and GetPreferredSize use it from then on.
							oProperty.ButtonWidth = oEditControl.setButtonWidth(oProperty.ButtonWidth);

							oEditControl.TextReadOnly = oProperty.Value[PropertyStatus.kUiTextBoxBtnReadOnly];
							oEditControl.ButtonEnabled = oProperty.Value[PropertyStatus.kUiTextBoxBtnEnableButton];
						}

						var oBackColor = base.Style.BackColor;
						oEditControl.BackColor = oBackColor;

						var oForeColor = base.Style.ForeColor;
						oEditControl.ForeColor = oForeColor;

						// The read-only colours are the same as the normal ones, so the editor
						// looks the same whether or not its text is read-only.
						var oBackColorReadOnly = base.Style.BackColor;
						oEditControl.BackColorReadOnly = oBackColorReadOnly;

						var oForeColorReadOnly = base.Style.ForeColor;
						oEditControl.ForeColorReadOnly = oForeColorReadOnly;
					}
				}
			}
		}

		public override Type EditType
		{
		    get
            {
                var oRetVal = typeof (RrxUiTextBoxButtonEditingControl);

                GC.KeepAlive(this);

                return oRetVal;
            }
		}

		public override Type ValueType {
		    get
            {
                var oRetVal = typeof (string);

                GC.KeepAlive(this);

                return oRetVal;
            }
		}

		public override object DefaultNewRowValue
		{
		    get { return ""; }
		}

		/// <summary>
		/// Splits the cell into a text part on the left and a button strip on the right, and paints
		/// nothing at all when no property is found. With cell X 0, width 100 and ButtonWidth 21,
		/// getBtnRect is 20 wide, the text is painted into 0..80 and the strip is filled from X 79
		/// with width 21.
		/// </summary>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{	
			if (DataGridView != null)
			{
  				if (DataGridView.Columns != null)
  				{
					if (DataGridView.Columns.Count >= ColumnIndex)
					{
						if (ColumnIndex >= 0)
						{
							var oCurrentCell = DataGridView.CurrentCellAddress;
							// A selected cell fills its button strip with the selection back
							// colour instead of the normal back colour.
							bool bCellIsSelected = ((int)elementState & (int)DataGridViewElementStates.Selected) != 0;

							bool bIsCurrentCell;

							if (oCurrentCell.X == ColumnIndex && oCurrentCell.Y == rowIndex)
							{
								bIsCurrentCell = true;
							}

							else
							{
								bIsCurrentCell = false;
							}

							var oButtonState = PushButtonState.Normal;
							var oTextForeColor = SystemColors.ControlText;

							var oProperty = getProperty();

							if (oProperty != null)
							{
								var oButtonRect = getBtnRect();

								// A read-only cell shows a disabled button with a grey caption;
								// otherwise the button is hot while the pointer is over it.
								if (this.ReadOnly)
								{
					                oButtonState = PushButtonState.Disabled;
									oTextForeColor = SystemColors.GrayText;
								}
								else
								{
									oButtonState = bMouseOverBtn ? PushButtonState.Hot : PushButtonState.Normal;
								}

								SolidBrush cb;

								if (bCellIsSelected)
								{
									cb = new SolidBrush(cellStyle.SelectionBackColor);
								}
								else
								{
									cb = new SolidBrush(cellStyle.BackColor);
								}

								var oRect = new Rectangle(cellBounds.X + cellBounds.Width - 1 - oButtonRect.Width
                                    , cellBounds.Y, oButtonRect.Width + 1, cellBounds.Height);

								var oCellBounds = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width - oButtonRect.Width, cellBounds.Height);
								var oClipBounds = new Rectangle(clipBounds.X, clipBounds.Y, clipBounds.Width - oButtonRect.Width, clipBounds.Height);

								// The base painter gets bounds narrowed by the button width, so
								// the text and its background stop short of the button strip.
								base.Paint(graphics, oClipBounds, oCellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

								if ((paintParts & DataGridViewPaintParts.Background) != 0)
								{
									graphics.FillRectangle(cb, oRect);
								}
								if ((paintParts & DataGridViewPaintParts.Border) != 0)
								{
									// The border uses the full cellBounds, so it surrounds both
									// the text part and the button strip.
									this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
								}

								// The focus rectangle goes only around the text part and is drawn
								// against the strip's fill colour.
								if (bIsCurrentCell && oCellBounds.Width > 0 && oCellBounds.Height > 0)
								{
									var oColor = cb.Color;
									ControlPaint.DrawFocusRectangle(graphics, oCellBounds, Color.Empty, oColor);
								}

							    // The button is drawn last, over the strip; its rectangle comes
							    // from GetCellDisplayRectangle in grid client coordinates, not
							    // from cellBounds.
							    ButtonRenderer.DrawButton(graphics, oButtonRect, oButtonState);

							    TextRenderer.DrawText(graphics, oProperty.ButtonText, DataGridView.Font, oButtonRect, oTextForeColor);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// After a successful store on the current row, pushes a string value into the open editor
		/// so it shows values set in code; values that are not strings are not pushed.
		/// </summary>
		protected override bool SetValue(int rowIndex, object value)
		{
		    var bRetVal = base.SetValue(rowIndex, value);

			if (bRetVal && DataGridView != null && DataGridView.CurrentRow != null && DataGridView.CurrentRow.Index == rowIndex)
    		{
				var oEditor = DataGridView.EditingControl as RrxUiTextBoxButtonControl;
				var oValue = value as string;

				if (oEditor != null && oValue != null)
				{
					oEditor.TextBoxValue = oValue;
				}
			}

			return bRetVal;
		}

		/// <summary>
		/// Width is the measured text, or a single space when the value is empty, plus ButtonWidth
		/// plus 2. For example text 50 wide with ButtonWidth 21 gives 73. A cell not in a grid
		/// returns (-1, -1).
		/// </summary>
		protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
		{
			if (DataGridView == null)
				return new Size(-1, -1);

			if (cellStyle == null)
				throw new ArgumentNullException("cellStyle");

			var oRetVal = Size.Empty;

			// Return the width of the formatted text.
			// Use default text before value is set.
			var strValue = (Value as string);
            
			if (!string.IsNullOrEmpty(strValue))
            {
				oRetVal = DataGridViewCell.MeasureTextSize(graphics, strValue, cellStyle.Font, TextFormatFlags.HorizontalCenter);
            }
			else
			{
				var strDefault = " ";
				oRetVal = DataGridViewCell.MeasureTextSize(graphics, strDefault, cellStyle.Font, TextFormatFlags.HorizontalCenter);
			}
   
			if (DataGridView == null)
				return oRetVal;

			if (DataGridView.Columns == null)
				return oRetVal;

			if (DataGridView.Columns.Count > ColumnIndex)
			{
				var oProperty = getProperty();

				if (oProperty != null)
				{
				    oRetVal.Width = oProperty.ButtonWidth + oRetVal.Width + 2;
				}
			}

			return oRetVal;
		}

		/// <summary>
		/// Keyboard entry arms bClickedOnce so the first click opens the editor; mouse entry leaves
		/// it false, so the click that selected the cell does not, and the flip below lets the next
		/// one.
		/// </summary>
		protected override void OnEnter(int rowIndex, bool throughMouseClick)
		{
			if (!throughMouseClick)
			{
				bClickedOnce = true;
			}
		}

		protected override void OnLeave(int rowIndex, bool throughMouseClick)
		{
			bClickedOnce = false;
		}

		/// <summary>
		/// Acts only on left clicks on the current cell. A click starts editing when bClickedOnce
		/// is set or, in a grid that implements RrxIPropertyGrid, when it lands on the button, and
		/// only if the property enables the button and is not read-only.
		/// </summary>
		protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
		{
			if (DataGridView != null)
			{
	            var oCurrentCell = DataGridView.CurrentCellAddress;

				if (oCurrentCell.X == e.ColumnIndex && oCurrentCell.Y == e.RowIndex)
       			{
					if (e.Button == MouseButtons.Left)
					{
	        			if (DataGridView.EditMode != DataGridViewEditMode.EditProgrammatically)
						{
							// The screen mouse position is turned into grid client coordinates to
							// match getBtnRect; the hit test runs only in a grid that implements
							// RrxIPropertyGrid, so elsewhere bMouseOnBtn stays false.
							var oMousePos = Control.MousePosition;
							var oPointClient = DataGridView.PointToClient(oMousePos);

							var oButtonRect = getBtnRect();

							var oIsPropertyGrid = DataGridView as RrxIPropertyGrid;
							bool bMouseOnBtn = false;

							if (oIsPropertyGrid != null)
							{
								bMouseOnBtn = oButtonRect.Contains(oPointClient);
							}

							var oProperty = getProperty();

							if (oProperty == null || oProperty.Value == null)
							{
								return;
							}

							if (bClickedOnce || bMouseOnBtn)
							{
								if (oProperty.Value[PropertyStatus.kUiTextBoxBtnEnableButton] &&
										!oProperty.Value[PropertyStatus.kUiReadOnly])
								{
									DataGridView.BeginEdit(true);

									if (bMouseOnBtn)
									{
										// The button click is raised to the grid after BeginEdit,
										// so the editor is already open when the grid handles it.
										oIsPropertyGrid.eventTextButtonClicked(this, e);
									}
								}
							}
						}

						// Runs for every left click on the current cell that gets this far, even
						// when the grid edits only programmatically; the early return above skips
						// it.
						bClickedOnce = (!bClickedOnce ? true : false);
					}
				}
    		}
		}

		/// <summary>
		/// Clears the hot state and repaints so the button drops back to normal when the pointer
		/// leaves the cell.
		/// </summary>
		protected override void OnMouseLeave(int rowIndex)
		{
			bMouseOverBtn = false;
			DataGridView.InvalidateCell(ColumnIndex, RowIndex);
		}

		protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
		{
			var bWasOverBtn = bMouseOverBtn;

			var oMousePos = Control.MousePosition;
			var oPointClient = DataGridView.PointToClient(oMousePos);

			var oButtonRect = getBtnRect();

			if (oButtonRect.Contains(oPointClient))
			{
				bMouseOverBtn = true;
			}
			else
			{
				bMouseOverBtn = false;
			}

			// Repaints only when the pointer crosses the button edge, not on every move.
			if (bWasOverBtn != bMouseOverBtn)
			{
				DataGridView.InvalidateCell(ColumnIndex, RowIndex);
			}
		}

		/// <summary>
		/// Places the button inside the cell's display rectangle. With display X 0, Y 10, height 22
		/// and ButtonWidth 21, nBtnWidth is 20, X is 100 - 2 - 20 = 78 for width 100, and Y is the
		/// top border width plus 9; the bottom border width comes off the height. Without a
		/// property the whole display rectangle is returned.
		/// </summary>
		protected Rectangle getBtnRect()
		{
			var oRect = new Rectangle();

			oRect = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);

			var nBtnWidth = 0;

			var oProperty = this.getProperty();

			if (oProperty == null)
				return oRect;

	        nBtnWidth = oProperty.ButtonWidth - 1;
			var oBorderWidths = this.BorderWidths(DataGridView.AdvancedCellBorderStyle);

			oRect.X = oRect.Right + (-2 - nBtnWidth);
			oRect.Width = nBtnWidth;
			oRect.Height = oRect.Height - oBorderWidths.Height;
			var nY = oRect.Y - 1;
			oRect.Y = oBorderWidths.Y + nY;

			return oRect;
		}

		/// <summary>
		/// Looks first at the column Tag, then at the cell Tag, then at the current property of a
		/// RrxPropertyMultiple in the cell Tag; null when none of them gives a
		/// RrxPropertyStringButton.
		/// </summary>
		protected RrxPropertyStringButton getProperty()
		{			
			var oRetVal = DataGridView.Columns[ColumnIndex].Tag as RrxPropertyStringButton;

			if (oRetVal == null)
			{
				oRetVal = DataGridView.Rows[RowIndex].Cells[ColumnIndex].Tag as RrxPropertyStringButton;

				if (oRetVal == null)
				{
					var oMultiProp = DataGridView.Rows[RowIndex].Cells[ColumnIndex].Tag as RrxPropertyMultiple;

					if (oMultiProp != null)
					{
						oRetVal = oMultiProp.CurrentProperty as RrxPropertyStringButton;
					}
				}
			}

			return oRetVal;
		}
	}
}
