/*
 * Holds the per-row state a grid keeps beside a row's data object: the data itself, whether a
 * filter hid it, whether it is shown, whether it takes the alternate color, and its position among
 * visible rows. Both constructors start rows as visible, not alternate-colored and with no visible
 * index. BrxCellNotAvailableTag has no members.
 */
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
    public class BrxGridTag
    {
        protected object mData;
        protected bool mbFilteredOut;
        protected bool mbVisible;
        protected bool mbAlternateColor;
        protected int mnVisibleRowIndex;

        public BrxGridTag(object data, [MarshalAs(UnmanagedType.U1)] bool filteredOut)
        {
            mData = data;
            mbFilteredOut = filteredOut;
            mbVisible = true;
            mbAlternateColor = false;
            // -1 marks a row that has not been given a place among the visible rows yet.
            mnVisibleRowIndex = -1;
        }

        public BrxGridTag()
        {
            mData = null;
            mbFilteredOut = false;
            mbVisible = true;
            mbAlternateColor = false;
            mnVisibleRowIndex = -1;
        }

        public object Data
        {
            get => mData;
            set => mData = value;
        }

        public bool FilteredOut
        {
            get => mbFilteredOut;
            set => mbFilteredOut = value;
        }

        public bool Visible
        {
            get => mbVisible;
            set => mbVisible = value;
        }

        public bool AlternateColor
        {
            get => mbAlternateColor;
            set => mbAlternateColor = value;
        }

        public int VisibleRowIndex
        {
            get => mnVisibleRowIndex;
            set => mnVisibleRowIndex = value;
        }
    }

    public class BrxCellNotAvailableTag
    {
    }
}
