/*
 * A DataGridView combo box cell that holds a string, edits through
 * RrxUiDataGridViewExtendedComboBoxEditingControl and paints itself. Paint fills the background
 * and border when the grid asks for them. It then draws the value as text across the whole cell,
 * with a drop-down button over the right end. ComboBoxRenderer is used when visual styles are on,
 * and ControlPaint otherwise. A ReadOnly cell gets a disabled look in both paths.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
 
namespace Jalranix.RrxUi
{
    public class RrxUiDataGridViewExtendedComboBoxCell : DataGridViewComboBoxCell
    {
        public RrxUiDataGridViewExtendedComboBoxCell()
        {
        }

        /// <summary>
        /// The copy comes from the base class and is cast back to this cell type before being
        /// returned.
        /// </summary>
        public override object Clone()
        {
            return (RrxUiDataGridViewExtendedComboBoxCell)base.Clone();
        }

        /// <summary>
        /// DataGridView creates an editing control of this type when the cell enters edit mode.
        /// </summary>
        public override Type EditType
        {
            //return the type of the editing contol that RrxUiDataGridViewExtendedComboBoxCell uses.
            get { Type t = typeof(RrxUiDataGridViewExtendedComboBoxEditingControl); GC.KeepAlive(this); return t; }
        }

        /// <summary>
        /// Values in this cell are handled as strings.
        /// </summary>
        public override Type ValueType
        {
            //return the type of the value that RrxUiDataGridViewExtendedComboBoxCell contains.
            get { Type t = typeof(System.String); GC.KeepAlive(this); return t; }
        }

        /// <summary>
        /// New rows start with an empty string rather than null, which matches the string
        /// ValueType.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get { return "";  }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Background and border depend on paintParts, but the text and button further down are
            // drawn whatever parts are requested.
            if ((paintParts & DataGridViewPaintParts.Background) > 0)
            {
                SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
                graphics.FillRectangle(cellBackground, cellBounds);
                cellBackground.Dispose();
            }
            if ((paintParts & DataGridViewPaintParts.Border) > 0)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            int bh, by, bw, bx1, bx;

            // Example: with X=100, Width=120, Height=22 and a 17-pixel scroll bar width, bx =
            // 100+120-1-17 = 202. The button is 17 by 20 at Y+1, so it ends at 219, one pixel
            // inside the cell's right edge of 220.
            bh = cellBounds.Height - 2;
            by = cellBounds.Y + 1;
            bw = -1 - SystemInformation.VerticalScrollBarWidth;
            bx1 = cellBounds.X + bw;
            bx = cellBounds.Width + bx1;

            Rectangle buttonArea;
            
            buttonArea = new Rectangle(bx, by, SystemInformation.VerticalScrollBarWidth, bh);

            Rectangle cb;
            
            // The text area covers the whole cell; the button is painted over its right end
            // afterwards.
            cb = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width, cellBounds.Height);

            string fv = "";

            // A null value is shown as empty text.
            if (value != null)
            {
                fv = value.ToString();
            }

            if (Application.RenderWithVisualStyles)
            {


            // We're using a provided method for drawing the combobox box.

            System.Windows.Forms.VisualStyles.ComboBoxState state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;

            // An editable cell is drawn normal

            if (this.ReadOnly == false)
            {
                state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
            }

                // A read-only cell is drawn disabled

            if (this.ReadOnly == true)
            {
                state = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
            }

            // The text box goes down first and the button second, so the button stays visible on
            // top. Text uses the grid's font, not cellStyle's, and is vertically centred.
            ComboBoxRenderer.DrawTextBox(
                 graphics,
                cb,
                fv,
                base.DataGridView.Font,
                cb,
                TextFormatFlags.VerticalCenter,
                state);

            ComboBoxRenderer.DrawDropDownButton(graphics, buttonArea, state);

            }
            else
            {

                // Text too wide for the cell is cut with an ellipsis, and trailing spaces are
                // measured.
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.DisplayFormatControl | StringFormatFlags.MeasureTrailingSpaces;
                format.Trimming = StringTrimming.EllipsisCharacter;
             

            // Both branches draw the text with ControlPaint.DrawStringDisabled. They differ only
            // in colour (gray for read-only, white otherwise) and in the button state (Inactive or
            // Normal).
            if (this.ReadOnly == true)
            {

                RectangleF cba = (RectangleF)cb;

                Color cl = Color.Gray;

                string ss = fv;

                ControlPaint.DrawStringDisabled(graphics,
                    ss,
                           base.DataGridView.Font,
                           cl,
                           cba,
                           format);

                ControlPaint.DrawComboButton(graphics, buttonArea, ButtonState.Inactive);
            }
            else
            {

                RectangleF cba = (RectangleF)cb;

                Color cl = Color.White;

                string ss = fv;

                ControlPaint.DrawStringDisabled(graphics,
                    ss,
                    base.DataGridView.Font,
                    cl,
                    cba,
                    format);

                // The button uses the same buttonArea as in the visual-styles path.
                ControlPaint.DrawComboButton(graphics, buttonArea, ButtonState.Normal);
            }
            }
        }
    }
}
