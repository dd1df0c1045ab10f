/*
 * Extends ComboBox with item helpers that keep the drop-down width up to date. Owner-drawn items
 * show an image from ImgList before their text. When the drop-down list would run past the right
 * edge of the primary screen's working area, it is moved left. Items added through addItem or
 * insertItem set mbResized, which stops OnDropDown from recomputing the width. mImgIndex maps item
 * text to an image index: setImageIndexToItem fills it, OnDrawItem reads it, and Dispose releases
 * it after the base control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Jalranix.RrxUtils;

internal partial class Module1
{
    /// <summary>
    /// Win32 SetWindowPos, which WndProc uses to move the drop-down list window without resizing
    /// it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public extern static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
}

namespace Jalranix.RrxUi
{
    public partial class RrxUiComboBoxExtended : ComboBox
    {
        /// <summary>
        /// Set by addItem and insertItem; while true, OnDropDown skips its width update.
        /// </summary>
        protected bool mbResized;
        protected bool mbOwnerDraw;
        protected ImageList mImgList;
        /// <summary>
        /// Maps item text to an image index in mImgList.
        /// </summary>
        protected readonly RrxMap mImgIndex = new RrxMap();

        public int addItem(object item)
        {
            int retval = Items.Add(item);
            updateDropDownListWidth(item);
            this.mbResized = true;
            return retval;
        }

        public void insertItem(int index, object item)
        {
            Items.Insert(index, item);
            updateDropDownListWidth(item);
            this.mbResized = true;
        }

        public void removeItem(object item)
        {
            Items.Remove(item);
            // After a removal, the width is recomputed with no new item, and mbResized is left as
            // it was.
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
            // After clearing, the drop-down is exactly as wide as the box.
            DropDownWidth = Width;
        }

        public void setImageIndexToItem(object item, int idx)
        {
            // Any old mapping is removed first, so an item keeps a single index.
            if (this.mImgIndex.find(item))
            {
                mImgIndex.remove(item);
            }

            // The key is the item as a string, so a non-string item is stored under null, and
            // OnDrawItem, which looks up only string items, never finds it.
            this.mImgIndex.add((item as string), idx);
            GC.KeepAlive(this);
        }

        public ImageList ImgList
        {
            get
            {
                return this.mImgList;
            }
            set
            {
                this.mImgList = value;
            }
        }

        /// <summary>
        /// The flag is only stored; OnDrawItem here doesn't check it.
        /// </summary>
        public bool OwnerDraw
        {
            get
            {
                return this.mbOwnerDraw;
            }
            set
            {
                this.mbOwnerDraw = value;
            }
        }

        //intercept the incoming message
        protected override void WndProc(ref Message m)
        {
            // WM_CTLCOLORLISTBOX
            if (m.Msg == 0x0134)
            {
                // For this message LParam is the drop-down list's window handle, which
                // SetWindowPos moves below.
                int height;
                Point pt = new Point(0, 0);
                Point screenPoint = PointToScreen(pt);
                int leftPosition = screenPoint.X;
                int screenWidth = Screen.PrimaryScreen.WorkingArea.Width;
                // Space is measured from the box's left edge to the right of the primary screen's
                // working area, whichever screen the box is on.
                int availableWidth = screenWidth - leftPosition;

                // if our DropDownWidth is greater than the width available to the right
                if (DropDownWidth > availableWidth )
                {
                    Rectangle cr = ClientRectangle;
                    Rectangle ccr = RectangleToScreen(cr);

                    // figure out our height
                    if (Items.Count < MaxDropDownItems)
                    {
                        // The list height is min(Items.Count, MaxDropDownItems) rows; 20 items of
                        // 15 pixels with MaxDropDownItems at 8 give 120.
                        height = Items.Count * ItemHeight;
                    }
                    else
                    {
                        height = ItemHeight * MaxDropDownItems;
                    }

                    // position it above the current position if off the bottom of
                    // the screen
                    int workingHeight = Screen.PrimaryScreen.WorkingArea.Height;
                    Point pt1 = new Point(0, 0);
                    Point ptClientLocation = PointToScreen(pt1);
                    int top;
                    // If the list won't fit between the box's top and the bottom of the working
                    // area, it opens two pixels above the box; otherwise it opens directly under
                    // it.
                    if (height > (workingHeight - ptClientLocation.Y))
                    {
                        top = ccr.Top - 2 - height;
                    }
                    else
                    {
                        top = ccr.Bottom;
                    }

                    //
                    // adjust the X position so it is too the left of the controlwhere it will fit.
                    //
                    int workingWidth = Screen.PrimaryScreen.WorkingArea.Width;
                    // ccr.Left and leftPosition are both the client origin on screen, so deltaX is
                    // minus DropDownWidth and the list's right edge meets the working width. With
                    // a width of 1920 and a DropDownWidth of 400, left is 1520.
                    int deltaX = ccr.Left - leftPosition - DropDownWidth;

                    int left = workingWidth + deltaX;

                    //
                    // use the API to position the window.
                    //
                    Module1.SetWindowPos(m.LParam, IntPtr.Zero,
                                    left, top, 0, 0,
                                    0x01 /*SWP_NOSIZE*/);
                }
            }

            // The base handler still runs for every message, including this one after the move.
            base.WndProc(ref m);
        }

        protected override void OnDropDown(EventArgs e)
        {
            // The width is recomputed on opening only while mbResized is false.
            if (!this.mbResized)
            {
                updateDropDownListWidth(null);
            }

            // Auto-complete is switched off each time the list opens, before the base handler
            // raises DropDown.
            this.AutoCompleteMode = AutoCompleteMode.None;
            this.AutoCompleteSource = AutoCompleteSource.None;
            base.OnDropDown(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs ea)
        {
            if (ea.Index >= 0 && ea.Index <= Items.Count)
            {
                string strText;
                int nImgIdx;
                bool bImgTxtDrawn = false;

                strText = Items[ea.Index] as string;
                Rectangle rect = ea.Bounds;

                // The finally block draws plain text at the left edge whenever the image path
                // didn't finish, including when it threw.
                try
                {
                    ea.DrawBackground();
                    ea.DrawFocusRectangle();

                    if (strText != null && this.mImgIndex.find(strText))
                    {
                        nImgIdx = (int)this.mImgIndex.getValue(strText);

                        if (nImgIdx >= 0 && nImgIdx < this.mImgList.Images.Count)
                        {
                            // The image sits 4 pixels in and the text starts 8 pixels past the
                            // image width; a 16-pixel image at Left 0 puts the image at 4 and the
                            // text at 24. Stored indexes outside ImgList fall back to plain text.
                            int dLeft = rect.Left + 4;
                            this.mImgList.Draw(ea.Graphics, dLeft, rect.Top, nImgIdx);
                            Size isize = this.mImgList.ImageSize;
                            Color co = ea.ForeColor;
                            float y = rect.Top;
                            float x = isize.Width + rect.Left + 8;
                            ea.Graphics.DrawString(strText, ea.Font, new SolidBrush(co), x, y);
                            bImgTxtDrawn = true;
                        }
                    }
                }
                finally
                {
                    if (!bImgTxtDrawn)
                    {
                        Color co = ea.ForeColor;
                        float y = rect.Top;
                        float x = rect.Left;
                        ea.Graphics.DrawString(strText, ea.Font, new SolidBrush(co), x, y);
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
            // The drop-down width is recomputed after every resize.
            updateDropDownListWidth(null);
        }

        public void dn()
        {
        }

        protected override void Dispose(bool bisDisposing)
        {
            // When disposing, dn runs first, and base.Dispose and then mImgIndex disposal each run
            // in a finally, so a throw earlier doesn't skip them. On the finalizer path only the
            // base is disposed and mImgIndex is left alone.
            if (bisDisposing)
            {
                try
                {
                    this.dn();
                }
                finally
                {
                    try
                    {
                        base.Dispose(bisDisposing);
                    }
                    finally
                    {
                        ((IDisposable)this.mImgIndex).Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
