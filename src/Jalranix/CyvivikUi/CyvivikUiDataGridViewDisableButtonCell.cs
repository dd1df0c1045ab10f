/*
 * Provides a DataGridView button cell that paints every part itself instead of through the base
 * cell. With NotAvailable set, the cell shows only a gray or selection-colored block and its
 * border, with no button and no text. Otherwise it draws a themed push button inside the borders,
 * disabled when the cell is read-only, with the formatted text centered on it.
 */
namespace Jalranix.CyvivikUi
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.Windows.Forms.VisualStyles;

    public class CyvivikUiDataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// If setup throws, constructed stays false and the base cell is disposed before the exception
        /// leaves the constructor.
        /// </summary>
        public CyvivikUiDataGridViewDisableButtonCell()
        : base()
        {
            bool constructed = false;

            try
            {
                this.mbNotAvailable = false;

                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Paint reads this on each repaint; setting it does not itself cause one.
        /// </summary>
        public bool NotAvailable
        {
            get
            {
                return this.mbNotAvailable;
            }

            set
            {
                this.mbNotAvailable = value;
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The unavailable look leaves out the button and its text; the brush is disposed right
            // after the fill.
            if (this.mbNotAvailable)
            {
                if ((paintParts & DataGridViewPaintParts.Background) != 0)
                {
                    System.Drawing.Brush brush;
                    if ((elementState & DataGridViewElementStates.Selected) != 0)
                    {
                        brush = new SolidBrush(cellStyle.SelectionBackColor);
                    }
                    else
                    {
                        brush = new SolidBrush(Color.LightGray);
                    }
                    graphics.FillRectangle(brush, cellBounds);
                    brush.Dispose();
                }
                if ((paintParts & DataGridViewPaintParts.Border) != 0)
                {
                    this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
            }
            else
            {
                SolidBrush solidBrush;
                if ((paintParts & DataGridViewPaintParts.Background) != 0)
                {
                    solidBrush = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(solidBrush, cellBounds);
                }
                if ((paintParts & DataGridViewPaintParts.Border) != 0)
                {
                    this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }
                // The button is drawn inside the borders: BorderWidths gives the left, top, right
                // and bottom widths in X, Y, Width and Height. Example: cell (100, 20, 80, 22)
                // with right and bottom borders of 1 gives a button at (100, 20, 79, 21).
                Rectangle rectangle = cellBounds;
                Rectangle borderWidths = this.BorderWidths(advancedBorderStyle);
                rectangle.X = borderWidths.X + rectangle.X;
                rectangle.Y = borderWidths.Y + rectangle.Y;
                rectangle.Height = rectangle.Height - borderWidths.Height;
                rectangle.Width = rectangle.Width - borderWidths.Width;
                PushButtonState pushButtonState = PushButtonState.Normal;
                Color foreColor = cellStyle.ForeColor;
                // ReadOnly is shown as a disabled button with gray text; an editable cell uses the
                // style's fore color.
                if (base.ReadOnly)
                {
                    pushButtonState = PushButtonState.Disabled;
                    foreColor = SystemColors.GrayText;
                }
                ButtonRenderer.DrawButton(graphics, rectangle, pushButtonState);
                // Only string values are drawn, centered both ways and kept inside the graphics
                // clip.
                if (formattedValue is string)
                {
                    TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, rectangle, foreColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
                }
            }
        }

        /// <summary>
        /// Backs NotAvailable; it is protected so derived cells can read it, and it is false by
        /// default.
        /// </summary>
        protected bool mbNotAvailable = false;

    }
}
