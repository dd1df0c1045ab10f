/*
 * Extends the combo box so its drop-down list is at least as wide as its widest item, can draw an
 * image beside an item's text, and is moved back inside the primary screen's working area when it
 * is too wide. Adding items only widens DropDownWidth. Removal, resize and, until an item is
 * added, opening the list remeasure every item. Measuring and drawing share the image index map
 * and the ImageList, so an item with an image gets matching extra width.
 */
namespace Jalranix.CyvivikUi
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using Jalranix.BrxUtils;

    public partial class CyvivikUiComboBoxExtended : ComboBox
    {
        /// <summary>
        /// mbResized is set so OnDropDown skips its full remeasure; the width only grows to fit
        /// this item.
        /// </summary>
        public int addItem(object item)
        {
            int nIndex = Items.Add(item);
            updateDropDownListWidth(item);
            mbResized = true;
            return nIndex;
        }

        public void insertItem(int index, object item)
        {
            Items.Insert(index, item);
            updateDropDownListWidth(item);
            mbResized = true;
        }

        public void removeItem(object item)
        {
            Items.Remove(item);
            // Null remeasures every remaining item, since the removed one may have been the
            // widest.
            updateDropDownListWidth(null);
        }  

        public void removeItemAt(int index)
        {
            Items.RemoveAt(index);
            updateDropDownListWidth(null);
        }

        public void clear()
        {
            Items.Clear();
            // Gives the same result as remeasuring an empty list: the control width, at least 10.
            DropDownWidth = Width > 10 ? Width : 10;
        }

        /// <summary>
        /// Replaces any existing entry. The key is item as string, so a non-string item is stored
        /// under null.
        /// </summary>
        public void setImageIndexToItem(object item, int idx)
        {
            if (mImgIndex.find(item))
            {
                mImgIndex.remove(item);
            }
            mImgIndex.add(item as string, idx);
            GC.KeepAlive(this);
        }

        public ImageList ImgList
        {
            get
            {
                return mImgList;
            }

            set
            {
                mImgList = value;
            }
        }

        public bool OwnerDraw
        {
            get
            {
                return mbOwnerDraw;
            }

            set
            {
                mbOwnerDraw = value;
            }
        }

        protected override void WndProc(ref Message m)
        {

            // When the list is wider than the room right of the control, LParam is taken as the
            // list's window and moved. Example: a working width of 1920, the control at x 1700 and
            // a DropDownWidth of 400 leave 220 pixels, so the list moves to x 1520.
            if (m.Msg == 0x134)
            {
                int hMargin;
                int vMargin;
                int X;
                int y;
                int yOffset;
                int retDropDownWidth;

                Point pt = base.PointToScreen(new Point(0, 0));
                hMargin = pt.X;
                Rectangle rcWork = Screen.PrimaryScreen.WorkingArea;
                retDropDownWidth = rcWork.Width - hMargin;
                if (DropDownWidth > retDropDownWidth)
                {
                    Rectangle client = ClientRectangle;
                    Rectangle dropDown = RectangleToScreen(client);
                    int nHeight;
                    if (Items.Count < this.MaxDropDownItems)
                    {
                        nHeight = this.Items.Count * this.ItemHeight;
                    }
                    else
                    {
                        nHeight = this.MaxDropDownItems * this.ItemHeight;
                    }
                    Rectangle rc = Screen.PrimaryScreen.WorkingArea;
                    yOffset = -2 - nHeight;
                    Point point = PointToScreen(new Point(0, 0));
                    // The visible row count is min(Count, MaxDropDownItems). Example: 8 rows of 15
                    // give 120; with a working height of 1040 and the top at 950, only 90 remain,
                    // so the list goes above at y = 950 - 2 - 120 = 828.
                    if (nHeight > rc.Height - point.Y)
                    {
                        y = dropDown.Top + yOffset;
                    }
                    else
                    {
                        y = dropDown.Bottom;
                    }

                    Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                    // dropDown.Left equals hMargin, so vMargin is the working width minus
                    // DropDownWidth, clamped at 0 for lists wider than the screen.
                    X = dropDown.Left - hMargin - DropDownWidth;
                    vMargin = workingArea.Width + X;
                    vMargin = vMargin >= 0 ? vMargin : 0;
                    y = y >= 0 ? y : 0;
                    Module1.SetWindowPos(m.LParam, IntPtr.Zero, vMargin, y, 0, 0, 0x0001);
                }
            }
            else if (m.Msg == 0x0005)
            {
                // When the control is unfocused, the text is saved around base handling and
                // restored with no selection.
                if (Focused == false)
                {
                    string sText = Text;
                    base.WndProc(ref m);
                    if (string.IsNullOrEmpty(sText) == false)
                    {
                        this.Select(0, 0);
                        Text = sText;
                    }
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }

        }

        protected override void OnDropDown(EventArgs e)
        {
            // Nothing here clears mbResized, so this remeasure runs only until addItem or
            // insertItem has run.
            if (mbResized == false)
                updateDropDownListWidth(null);

            base.AutoCompleteMode = AutoCompleteMode.None;
            base.AutoCompleteSource = AutoCompleteSource.None;
            base.OnDropDown(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs ea)
        {
            // Example: a 16-pixel-wide image at bounds.Left 0 is drawn at x 4 and its text at x
            // 24.
            if (ea.Index >= 0 && ea.Index <= Items.Count)
            {
                bool bImgDrawn = false;
                string sText = Items[ea.Index] as string;

                Rectangle bounds = ea.Bounds;
                try
                {
                    ea.DrawBackground();
                    ea.DrawFocusRectangle();

                    if ((sText != null) && mImgIndex.find(sText))
                    {
                        int imgIndex = (int)mImgIndex.getValue(sText);
                        if ((imgIndex >= 0) && (imgIndex < mImgList.Images.Count))
                        {
                            int xValue = bounds.Left + 4;
                            mImgList.Draw(ea.Graphics, xValue, bounds.Top, imgIndex);
                            Size size = mImgList.ImageSize;
                            ea.Graphics.DrawString(sText, ea.Font, new SolidBrush(ea.ForeColor), size.Width + bounds.Left + 8, bounds.Top);
                            bImgDrawn = true;
                        }
                    }
                }
                finally
                {
                    // This runs in finally, so plain text is drawn whenever the image path did not
                    // complete, even if it threw.
                    if (!bImgDrawn)
                    {
                        ea.Graphics.DrawString(sText, ea.Font, new SolidBrush(ea.ForeColor), bounds.Left, bounds.Top);
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                base.OnDrawItem(ea);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            updateDropDownListWidth(null);
        }

        public void releaseResources() { }

        /// <summary>
        /// Widens the drop-down list to the widest item text (plus its image and the scroll bar).
        /// A null item measures every item again, starting from the control width.
        /// </summary>
        protected void updateDropDownListWidth(object item)
        {
            int width = DropDownWidth;
            if (item == null)
            {
                width = Width > 10 ? Width : 10;
                foreach (object entry in Items)
                    width = Math.Max(width, measureItemWidth(entry));
            }
            else
            {
                // An added item never narrows the list.
                width = Math.Max(width, measureItemWidth(item));
            }
            DropDownWidth = width;
        }

        private int measureItemWidth(object item)
        {
            // Image space is the image width plus 8, the gaps OnDrawItem leaves. Example: text
            // 120, image 16 and scroll bar 17 give 161.
            int width = TextRenderer.MeasureText(GetItemText(item), Font).Width;
            if (mImgList != null && item is string text && mImgIndex.find(text))
                width += mImgList.ImageSize.Width + 8;
            // Above MaxDropDownItems items the list scrolls, so the scroll bar width is reserved.
            if (Items.Count > MaxDropDownItems)
                width += SystemInformation.VerticalScrollBarWidth;
            return width;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Nested finally blocks make base disposal and disposing mImgIndex run even if an
            // earlier step throws.
            if (disposing)
            {
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((IDisposable)mImgIndex).Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Maps item text to image index; setImageIndexToItem writes it, and measuring and drawing
        /// read it.
        /// </summary>
        private readonly BrxMap mImgIndex = new BrxMap();
        private System.Windows.Forms.ImageList mImgList = null;
        private bool mbResized = false;
        private bool mbOwnerDraw = false;

    }
}
