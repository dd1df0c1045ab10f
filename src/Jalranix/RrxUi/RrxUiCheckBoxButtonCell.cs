/*
 * Makes a DataGridView cell that shows a check-box area with a push button at its right edge.
 * Button text and width come from a RrxPropertyCheckBoxButton that getProperty finds. Paint splits
 * the cell into a check-box part, drawn by the base class, and a button strip drawn here, and
 * getBtnRect gives the button's place. OnEnter, OnLeave and OnMouseUp share bClickedOnce to decide
 * whether a mouse-up toggles the value or reaches the button, while OnMouseMove and OnMouseLeave
 * keep bMouseOverBtn for the hot look. Editing runs in RrxUiCheckBoxButtonEditingControl, which
 * InitializeEditingControl and SetValue keep in step with the cell's Boolean value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Jalranix.RrxData.RrxProperties;

namespace Jalranix.RrxUi
{
    public class RrxUiCheckBoxButtonCell : DataGridViewCheckBoxCell
    {
        /// <summary>
        /// bClickedOnce is set when the cell is entered by keyboard, cleared on leave and flipped
        /// after each qualifying left mouse-up on the current cell. While it is set, a mouse-up
        /// starts editing even when the check box itself wasn't hit.
        /// </summary>
        protected bool bClickedOnce;
        /// <summary>
        /// True while the cursor lies inside getBtnRect; Paint uses it to draw the button hot.
        /// </summary>
        protected bool bMouseOverBtn;

        public RrxUiCheckBoxButtonCell()
        {
            // bException becomes true only after every step has run, so the finally block disposes
            // the cell only when an exception ended the constructor early.
            bool bException= false;
            try
            {
                string strFormat = "s";
                Style.Format = strFormat;
                bClickedOnce = false;
                bMouseOverBtn = false;
                bException = true;
            }
            finally
            {
                if(! bException)
                    this.Dispose();
            }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
                                                      DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The base call comes first, and the hosted control is then loaded from the cell.
            // Value is unboxed to bool, so it must hold a bool here, and the button text and the
            // rectangle for the button width come from the cell's property.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            if(DataGridView != null)
            {
                // EditType names RrxUiCheckBoxButtonEditingControl as the control the grid hosts
                // for this cell, so this cast matches it.
                RrxUiCheckBoxButtonEditingControl ctl = (RrxUiCheckBoxButtonEditingControl)DataGridView.EditingControl;
                if(ctl != null)
                {
                    ctl.CheckBoxChecked = (bool)Value;
                    ctl.ButtonFont = DataGridView.Font;

                    if( DataGridView != null &&
                        DataGridView.Columns != null &&
                        DataGridView.Columns.Count > ColumnIndex )
                    {
                        RrxPropertyCheckBoxButton prop = getProperty();
                        if( prop != null)
                        {
                            ctl.ButtonText = prop.ButtonText;
                            Rectangle br = getBtnRect();
                            ctl.setButtonWidth(br);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While this cell is edited, the grid hosts a RrxUiCheckBoxButtonEditingControl, the type
        /// InitializeEditingControl casts to.
        /// </summary>
        public override Type EditType
        {
            get
            {
                Type type = typeof(RrxUiCheckBoxButtonEditingControl);
                GC.KeepAlive(this);
                return type;
            }
        }


        /// <summary>
        /// Values are Boolean, which InitializeEditingControl, SetValue and OnMouseUp rely on when
        /// they unbox Value.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                Type type = typeof(Boolean);
                GC.KeepAlive(this);
                return type;
            }
        }

        /// <summary>
        /// New rows start unchecked, so Paint draws their button disabled.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get { return false; }
        }

        protected override void Paint(Graphics graphics,
                Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                DataGridViewElementStates elementState, object value,
                object formattedValue, string errorText,
                DataGridViewCellStyle cellStyle,
                DataGridViewAdvancedBorderStyle advancedBorderStyle,
                DataGridViewPaintParts paintParts)
        {
            // Nothing is drawn unless the cell sits in a grid at a non-negative column index.
            if( DataGridView != null &&
                DataGridView.Columns != null &&
                DataGridView.Columns.Count >= ColumnIndex &&
                ColumnIndex >= 0)
            {
                Point currentcell = DataGridView.CurrentCellAddress;
                bool bSelected = ( elementState & DataGridViewElementStates.Selected ) != 0;
                bool bCurrent = currentcell.X == ColumnIndex && currentcell.Y == rowIndex;
                // Focus here means only that the cell is the grid's current cell, whether or not
                // the grid has keyboard focus.
                bool bFocus = bCurrent;
                PushButtonState buttonState = PushButtonState.Normal;

                RrxPropertyCheckBoxButton prop = getProperty();
                if( prop != null)
                {
                    Rectangle btnrect = getBtnRect();
                    // The button is disabled when the cell is read-only and otherwise hot while
                    // hovered or normal. The next step then disables it whenever Value isn't true,
                    // so only a checked cell shows a usable button.
                    if( ReadOnly)
                    {
                        buttonState = PushButtonState.Disabled;
                    }
                    else
                    {
                        buttonState = bMouseOverBtn ? PushButtonState.Hot : PushButtonState.Normal;
                    }
                    buttonState = (Value is bool && (bool)Value) ? buttonState : PushButtonState.Disabled;

                    SolidBrush sb;
                    if (bSelected)
                        sb = new SolidBrush(cellStyle.SelectionBackColor);
                    else
                        sb = new SolidBrush(cellStyle.BackColor);

                    // The hosted editing control's background follows the cell's selected or plain
                    // back color, so it blends into the row.
                    RrxUiCheckBoxButtonControl rrc = DataGridView.EditingControl as RrxUiCheckBoxButtonControl;
                    if(rrc != null)
                    {
                        if(bSelected)
                            rrc.BackColor = cellStyle.SelectionBackColor;
                        else
                            rrc.BackColor = cellStyle.BackColor;
                    }

                    // cellboundsB is the button strip at the right edge and is one pixel wider
                    // than the button. With cellBounds.Right at 220 and a 23-pixel button, the
                    // strip starts at 196 and is 24 pixels wide.
                    Rectangle cellboundsB = cellBounds;
                    cellboundsB.X = cellboundsB.Right + (-1 - btnrect.Width);
                    cellboundsB.Width = btnrect.Width + 1;

                    // The base check-box painting gets cell and clip bounds narrowed by the button
                    // width, so it doesn't draw under the button.
                    Rectangle cellBoundsT = cellBounds;
                    Rectangle clipboundsT = clipBounds;
                    clipboundsT.Width = clipboundsT.Width - btnrect.Width;
                    cellBoundsT.Width = cellBoundsT.Width - btnrect.Width;

                    base.Paint(graphics, clipboundsT, cellBoundsT, rowIndex,
                               elementState, value, formattedValue,
                               errorText, cellStyle,
                               advancedBorderStyle, paintParts);

                    if ((paintParts & DataGridViewPaintParts.Background) != 0)
                    {
                        graphics.FillRectangle(sb, cellboundsB);
                    }

                    // The border is painted around the whole cell, not just the narrowed check-box
                    // part.
                    if ((paintParts & DataGridViewPaintParts.Border) != 0)
                    {
                        PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                    }

                    // The focus rectangle covers only the check-box part, using the strip's brush
                    // color as its background.
                    if(bFocus && cellBoundsT.Width > 0 && cellBoundsT.Height > 0)
                    {
                        Color c = sb.Color;
                        ControlPaint.DrawFocusRectangle(graphics, cellBoundsT, Color.Empty, c);
                    }

                    // The button is drawn last so it sits over the filled strip, and it uses
                    // btnrect from getBtnRect rather than cellBounds.
                    string strButtonText = prop.ButtonText;
                    ButtonRenderer.DrawButton(graphics, btnrect, strButtonText, DataGridView.Font, false, buttonState);
                }
            }
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            // The editing control is refreshed only when the base store succeeded and the row is
            // the grid's current row. At that point value is unboxed, so it must be a bool.
            bool bret = base.SetValue(rowIndex, value);

            if(bret && DataGridView != null && DataGridView.CurrentRow != null && DataGridView.CurrentRow.Index == rowIndex)
            {
                RrxUiCheckBoxButtonControl rrc = DataGridView.EditingControl as RrxUiCheckBoxButtonControl;
                bool bVal = (bool)value;
                if(rrc != null)
                {
                    rrc.CheckBoxChecked = bVal;
                }
            }

            return bret;
        }

        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle,
                                     int rowIndex, Size constraintSize)
        {
            // Outside a grid the preferred size is (-1, -1).
            if(DataGridView == null) {
                Size size= new Size(-1, -1);
                GC.KeepAlive(this);
                return size;
            }
            if( cellStyle == null )
            {
                throw new ArgumentNullException("cellStyle");
            }
            Size preferredSize = Size.Empty;
            string s = Value as String;
            // When Value isn't a non-empty string, a single space is measured so the height still
            // follows the font.
            if (!string.IsNullOrEmpty(s))
            {
                preferredSize = MeasureTextSize(graphics, s, cellStyle.Font, TextFormatFlags.VerticalCenter);
            }
            else
            {
                string sSize = " ";
                preferredSize = MeasureTextSize(graphics, sSize, cellStyle.Font, TextFormatFlags.VerticalCenter);
            }

            if(DataGridView == null)
                return (preferredSize);
            if(DataGridView.Columns == null)
                return (preferredSize);
            if(DataGridView.Columns.Count > ColumnIndex )
            {
                RrxPropertyCheckBoxButton prop = getProperty();
                if( prop != null)
                {
                    // The button width plus two pixels is added to the text width; a 40-pixel text
                    // and a 24-pixel button give 66.
                    preferredSize.Width = prop.ButtonWidth + preferredSize.Width + 2;
                }
            }
            return preferredSize;
        }

        protected override void OnEnter(int rowIndex, bool throughMouseClick)
        {
            // Keyboard entry arms bClickedOnce so the first mouse-up acts without hitting the
            // check box; mouse entry leaves the flag as it was.
            if(!throughMouseClick)
                bClickedOnce = true;
        }

        protected override void OnLeave(int rowIndex, bool throughMouseClick)
        {
            bClickedOnce = false;
        }

        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            if ( DataGridView != null )
            {
                // Only a left mouse-up on the grid's current cell counts, and the toggle and
                // button logic is skipped under EditProgrammatically.
                Point currentcell = DataGridView.CurrentCellAddress;
                if(currentcell.X == e.ColumnIndex && currentcell.Y == e.RowIndex && e.Button == MouseButtons.Left)
                {
                    if(DataGridView.EditMode != DataGridViewEditMode.EditProgrammatically)
                    {
                        // The cursor's screen position is converted to grid client coordinates,
                        // the same space as the rectangles from GetCellDisplayRectangle.
                        Point mp = Cursor.Position;
                        Point pt= DataGridView.PointToClient(mp);
                        bool bCheckChanged= false;

                        RrxPropertyCheckBoxButton prop= getProperty();
                        RrxIPropertyGrid grid = DataGridView as RrxIPropertyGrid;
                        // Without a property or its status value nothing happens, and bClickedOnce
                        // isn't flipped either.
                        if( prop == null || prop.Value == null )
                            return;

                        // A hit on the fixed check-box area counts only when the grid is an
                        // RrxIPropertyGrid.
                        Rectangle cbr = getCheckBoxRect();
                        if( grid != null && cbr.Contains(pt))
                        {
                            bCheckChanged = true;
                        }

                        // When the cell is armed or the check box was hit, and the property isn't
                        // read-only, editing starts. A check-box hit flips Value, bClickedOnce
                        // flips, and the method returns before the button test. So the button
                        // branch below handles only clicks this branch didn't take.
                        if(bClickedOnce || bCheckChanged)
                        {
                            if( !prop.Value[Jalranix.RrxEnums.PropertyStatus.kUiReadOnly])
                            {
                                DataGridView.BeginEdit(true);
                                if(bCheckChanged)
                                {
                                    // The value flips through an int: false gives 1 and becomes
                                    // true, and true gives 0 and becomes false.
                                    int nval = !(bool)this.Value ? 1 : 0;
                                    this.Value = ((nval != 0) ? true : false);
                                }
                                bClickedOnce = ! bClickedOnce;
                                return;
                            }
                        }

                        Rectangle brt = getBtnRect();
                        bool bBtnChanged = false;
                        if (grid != null && brt.Contains(pt))
                        {
                            bBtnChanged = true;
                        }
                        // The grid's eventTextButtonClicked is raised only when the property is
                        // visible and not read-only, the button area was hit and Value is true.
                        // This matches the disabled look Paint gives an unchecked cell.
                        if (bClickedOnce||bBtnChanged)
                        {
                            if( prop.Value[Jalranix.RrxEnums.PropertyStatus.kUiVisible] &&
                                !prop.Value[Jalranix.RrxEnums.PropertyStatus.kUiReadOnly])
                            {
                                DataGridView.BeginEdit(true);

                                if (bBtnChanged)
                                {
                                    if( (bool)this.Value)
                                    {
                                        grid.eventTextButtonClicked(this, e);
                                    }
                                }
                            }
                        }
                    }
                    // This flip runs for every mouse-up that reached here, including under
                    // EditProgrammatically and after the button branch.
                    bClickedOnce = ! bClickedOnce;
                }
            }
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            bMouseOverBtn = false;
            // Repainting drops the hot look once the cursor leaves the cell.
            DataGridView.InvalidateCell(ColumnIndex, this.RowIndex);
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            bool bmob = bMouseOverBtn;
            Point p = Cursor.Position;
            Point pt = DataGridView.PointToClient(p);
            Rectangle brt = getBtnRect();
            if (brt.Contains(pt))
            {
                bMouseOverBtn = true;
            }
            else
            {
                bMouseOverBtn = false;
            }
            // The cell is repainted only when the hover state changes, not on every mouse move.
            if(bmob != bMouseOverBtn)
            {
                DataGridView.InvalidateCell(ColumnIndex, this.RowIndex);
            }
        }

        /// <summary>
        /// Builds the button rectangle from the cell's display rectangle in grid client
        /// coordinates, ending two pixels inside the right edge; with Right at 220 and ButtonWidth
        /// 24, the width is 23 and X is 195. Height is cut by the bottom border width and the top
        /// shifts by the top border width minus one. Without a property, the whole display
        /// rectangle is returned.
        /// </summary>
        protected Rectangle getBtnRect()
        {
            Rectangle br = new Rectangle();
            br = DataGridView.GetCellDisplayRectangle(ColumnIndex, this.RowIndex, false);
            int nBtnWidth = 0;
            RrxPropertyCheckBoxButton prop= getProperty();
            if( prop == null)
                return br;

            nBtnWidth = prop.ButtonWidth-1;
            Rectangle borderwidths= BorderWidths(DataGridView.AdvancedCellBorderStyle);
            br.X = br.Right + (-2 - nBtnWidth);
            br.Width = nBtnWidth;
            br.Height = br.Height - borderwidths.Height;
            br.Y = (borderwidths.Y + br.Y-1);
            return br;
        }

        /// <summary>
        /// The check-box hit area is fixed, not measured: 16 pixels wide starting two pixels in
        /// from the left, with two pixels trimmed at top and bottom.
        /// </summary>
        protected Rectangle getCheckBoxRect()
        {
            Rectangle br = new Rectangle();
            br = DataGridView.GetCellDisplayRectangle(ColumnIndex, this.RowIndex, false);
            br.X= br.Left + 2;
            br.Width= 16;
            br.Height = br.Height-4;
            br.Y = br.Y + 2;
            return br;
        }

        /// <summary>
        /// Looks first in the column's Tag, then in the cell's Tag, then at the current property of
        /// a RrxPropertyMultiple in the cell's Tag, and returns null if none match. DataGridView is
        /// used without a check, so the cell must belong to a grid.
        /// </summary>
        protected RrxPropertyCheckBoxButton getProperty()
        {
            RrxPropertyCheckBoxButton prop = DataGridView.Columns[ColumnIndex].Tag as RrxPropertyCheckBoxButton;
            if(prop == null)
            {
                prop = DataGridView.Rows[RowIndex].Cells[ColumnIndex].Tag as RrxPropertyCheckBoxButton;
                if(prop == null)
                {
                    RrxPropertyMultiple multi = DataGridView.Rows[RowIndex].Cells[ColumnIndex].Tag as RrxPropertyMultiple;
                    if( multi != null)
                    {
                        prop = multi.CurrentProperty as RrxPropertyCheckBoxButton;
                    }
                }
            }

            return prop;
        }
    }
}
