/*
 * Draws a grid combo box cell whose value is a plain string and whose editing is done by
 * BrxUiDataGridViewExtendedComboBoxEditingControl. Paint draws the look itself from the requested
 * paint parts: the background, the border, the cell's value text, and a drop-down button at the
 * right edge. It uses the visual style renderers when the application has them and ControlPaint
 * otherwise. The read-only and selected states choose the button state and, without visual styles,
 * the text colour.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace Jalranix.BrxUi
{
    public class BrxUiDataGridViewExtendedComboBoxCell : DataGridViewComboBoxCell
    {
        public BrxUiDataGridViewExtendedComboBoxCell() : base()
        {
        }

        /// <summary>
        /// There is no extra state to copy; the cast only confirms that the base clone kept this
        /// type.
        /// </summary>
        public override Object Clone()
        {
            return (BrxUiDataGridViewExtendedComboBoxCell)base.Clone();
        }

        /// <summary>
        /// The grid creates and hosts an instance of this type when the cell enters edit mode.
        /// </summary>
        public override Type EditType
        {
            get {
                    Type t = typeof(BrxUiDataGridViewExtendedComboBoxEditingControl);
                    GC.KeepAlive(this);
                    return t; }
        }

        /// <summary>
        /// Values are held as strings, which matches the editing control's Text.
        /// </summary>
        public override Type ValueType
        {
            get {
                    Type t = typeof(String);
                    GC.KeepAlive(this);
                    return t; }
        }

        /// <summary>
        /// A new row starts with an empty string rather than null.
        /// </summary>
        public override Object DefaultNewRowValue
        {
            get { return ""; }
        }

// *** overrides DataGridViewComboBoxCell

        protected override void Paint(Graphics graphics,
                                      Rectangle clipBounds,
                                      Rectangle cellBounds,
                                      int rowIndex,
                                      DataGridViewElementStates elementState,
                                      Object value,
                                      Object formattedValue,
                                      string errorText,
                                      DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            // This is computed once and then picks the background colour, the button state and,
            // without visual styles, the text colour.
            Boolean bSelected = ((DataGridViewElementStates.Selected & elementState) != 0);

        // *** paint the background

            if ((paintParts & DataGridViewPaintParts.Background) != 0)
            {
                SolidBrush cellForeground;

                // Selected cells fill with the style's selection colour and the others with its
                // back colour; the brush is disposed right after the fill.
                if (bSelected == true)
                    cellForeground = new SolidBrush(cellStyle.SelectionBackColor);
                else
                    cellForeground = new SolidBrush(cellStyle.BackColor);

                graphics.FillRectangle(cellForeground,cellBounds);
            
                cellForeground.Dispose();
            }

        // *** paint the border

            if ((paintParts & DataGridViewPaintParts.Border) != 0)
                this.PaintBorder(graphics,clipBounds,cellBounds,
                                 cellStyle,advancedBorderStyle);

        // *** paint the dropdown-button

            int buttonLeft = (-1
                              - SystemInformation.VerticalScrollBarWidth);

            // The button sits one pixel plus one scroll bar width in from the cell's right edge.
            // Example: X 10, Width 100 and a scroll bar width of 17 give 10 - 18 + 100 = 92, so
            // the button covers 92 to 108 and leaves pixel 109 before the edge at 110.
            int buttonLeftEnd = cellBounds.X + buttonLeft + cellBounds.Width;

            // The top and the height keep a one-pixel inset inside the cell's top and bottom.
            int buttonTop = (cellBounds.Y + 1);
            int buttonWidth = SystemInformation.VerticalScrollBarWidth;
            int buttonHeight = cellBounds.Height - 2;

            Rectangle cellComboBounds = new Rectangle(buttonLeftEnd,
                                                      buttonTop,
                                                      buttonWidth,
                                                      buttonHeight);

            // The text rectangle is the whole cell, including the part under the button.
            Rectangle valueRect = new Rectangle(cellBounds.X, cellBounds.Y, 
                                                cellBounds.Width, cellBounds.Height);

            String valueString = "";
            // Draws value, not formattedValue; a null value shows as empty text.
            if(value != null)
                valueString = value.ToString();
 
            if (Application.RenderWithVisualStyles)
            {
                // Read-only gives Disabled, but selection is checked afterwards and wins, so a
                // selected read-only cell draws as Hot.
                ComboBoxState state = ComboBoxState.Normal;

                if (this.ReadOnly)
                        state = ComboBoxState.Disabled;

                if (bSelected)
                    state = ComboBoxState.Hot;

                // With visual styles the text keeps the style's fore colour in every state.
                Color valueColor = cellStyle.ForeColor;
                TextRenderer.DrawText(graphics, valueString, this.DataGridView.Font,
                                      valueRect, valueColor,
                                      TextFormatFlags.VerticalCenter | TextFormatFlags.Left
                                      | TextFormatFlags.PreserveGraphicsClipping);
                // *** Paint the combo button

                ComboBoxRenderer.DrawDropDownButton(graphics,cellComboBounds,state);
            }
            else
            {
                StringFormat strFormat = new StringFormat();
                strFormat.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.DisplayFormatControl 
                                      | StringFormatFlags.MeasureTrailingSpaces;
                strFormat.Trimming = StringTrimming.EllipsisCharacter;
                // Without visual styles the text starts white and turns gray when read-only.
                // Selection then sets the highlight colour, which overrides gray, while the button
                // stays Inactive for a read-only cell even when it is selected.
                Color valueColor = Color.White;
                ButtonState buttonState = ButtonState.Normal;
 
                if (this.ReadOnly)
                {
                    valueColor = Color.Gray;
                    buttonState = ButtonState.Inactive;
                }
                
                if (bSelected)
                    valueColor = SystemColors.Highlight;

                ControlPaint.DrawStringDisabled(graphics, valueString, this.DataGridView.Font,
                                            valueColor, 
                                            (RectangleF)valueRect,
                                            strFormat);

                ControlPaint.DrawComboButton(graphics,cellComboBounds,buttonState);
            }
        }
    }
}
