using System;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// updateDropDownListWidth, which the combo box calls: the drop-down list is made wide enough
    /// for its items.
    /// </summary>
    public partial class RrxUiComboBoxExtended
    {
        /// <summary>
        /// With an item, widens the list to fit that item; with null, measures every item again.
        /// The list is never narrower than the control.
        /// </summary>
        protected void updateDropDownListWidth(object item)
        {
            int width = (item == null) ? Width : Math.Max(Width, DropDownWidth);
            if (item != null)
            {
                width = Math.Max(width, measureItemWidth(item));
            }
            else
            {
                foreach (object o in Items)
                {
                    width = Math.Max(width, measureItemWidth(o));
                }
            }
            DropDownWidth = width;
        }

        /// <summary>
        /// Text width, plus the image and its gap where one is drawn for the item, plus the
        /// scroll bar when the list scrolls.
        /// </summary>
        private int measureItemWidth(object item)
        {
            string text = GetItemText(item);
            int width = TextRenderer.MeasureText(text ?? "", Font).Width;
            if (mImgList != null && text != null && mImgIndex.find(text))
            {
                width += mImgList.ImageSize.Width + 8;
            }
            if (Items.Count > MaxDropDownItems)
            {
                width += SystemInformation.VerticalScrollBarWidth;
            }
            return width;
        }
    }
}
