/*
 * Plain container for column widths, a sort column and a sort order, which start as an empty list
 * and -1.
 */
using System.Collections.Generic;

namespace Jalranix.RrxUi
{
    public class RrxDataGridViewState
    {
        public List<int> mColWidths= null;
        public int mSortColumn= -1;
        public int mSortOrder= -1;

        public RrxDataGridViewState()
        {
            mColWidths = new List<int>();
            mSortColumn = -1;
            mSortOrder = -1;
        }
    }
};
