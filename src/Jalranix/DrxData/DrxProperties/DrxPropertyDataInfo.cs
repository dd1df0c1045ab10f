/*
 * Holds one grid row's data with its id, tree level and the DataGridViewRow that shows it, and
 * orders instances by their ids so that a sorted collection of them follows id order.
 */
using System;
using System.Windows.Forms;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Row data of a property grid, ordered by DataId. Tree level 0 is the first level; -1 none.
    /// </summary>
    public class DrxPropertyDataInfo : IComparable, IDisposable
    {
        protected object mDataId;
        protected int mnTreeLevel = -1;
        protected DrxIData mData;
        protected DataGridViewRow mGridRow;

        public virtual int CompareTo(object obj)
        {
            // An id that is not IComparable, or a null obj, gives -1, so such an item sorts before
            // the other. Against another DrxPropertyDataInfo its id is compared; anything else is
            // compared as a raw id. For example, ids 3 and 5 give a negative result.
            IComparable cmp = mDataId as IComparable;
            if (cmp == null || obj == null)
            {
                return -1;
            }
            DrxPropertyDataInfo pdItem = obj as DrxPropertyDataInfo;
            return cmp.CompareTo(pdItem != null ? pdItem.mDataId : obj);
        }

        public object DataId { get { return mDataId; } set { mDataId = value; } }
        public int TreeLevel { get { return mnTreeLevel; } set { mnTreeLevel = value; } }
        public DrxIData Data { get { return mData; } set { mData = value; } }
        public bool IsOnFirstTreeLevel { get { return mnTreeLevel == 0; } }
        public DataGridViewRow GridRow { get { return mGridRow; } set { mGridRow = value; } }

        /// <summary>
        /// Releases nothing here; derived classes override it to free their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
