/*
 * Button cell that, when ReadOnly, paints itself as a disabled button with gray text instead of
 * the normal DataGridViewButtonCell look; otherwise painting is left to the base class.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Jalranix.RrxUi
{
    public class RrxUiDataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        public RrxUiDataGridViewDisableButtonCell() : base()
        {
        }

        /// <summary>
        /// Draw the cell
        /// </summary>
        protected override void Paint(Graphics graphics,
                Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                DataGridViewElementStates elementState, object value,
                object formattedValue, string errorText,
                DataGridViewCellStyle cellStyle,
                DataGridViewAdvancedBorderStyle advancedBorderStyle,
                DataGridViewPaintParts paintParts)
        {
            // If the button is disabled just display the contents of the cell as a disabled button
            if (this.ReadOnly)
            {
                if ((paintParts & DataGridViewPaintParts.Background) != 0)
                {
                    // The plain back color is used even on selected rows, so a read-only cell
                    // shows no selection highlight.
                    SolidBrush sb = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(sb, cellBounds);
                }

                if ((paintParts & DataGridViewPaintParts.Border) != 0)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }

                // The button rectangle is the cell shifted by the left and top border widths and
                // shrunk by the right and bottom ones. For example, cellBounds (0,0,100,22) with
                // borders 0,0,1,1 gives (0,0,99,21).
                Rectangle addRectangle = cellBounds;
                Rectangle borderWidths = BorderWidths(advancedBorderStyle);
                addRectangle.X = borderWidths.X + addRectangle.X;
                addRectangle.Y = borderWidths.Y + addRectangle.Y;
                addRectangle.Height -= borderWidths.Height;
                addRectangle.Width -= borderWidths.Width;

                // Draw the ButtonRenderer
                ButtonRenderer.DrawButton(graphics, addRectangle, PushButtonState.Disabled);


                // Draw the text

                if (formattedValue is string)
                {
                    // Only a string formatted value gets text, drawn with TextRenderer in the
                    // system gray-text color; any other value leaves the button blank.
                    Color c = SystemColors.GrayText;
                    TextRenderer.DrawText(graphics, (string)formattedValue,
                        this.DataGridView.Font, addRectangle, c);
                }
            }
            else
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
}
