/*
 * Links a data id to the underlying RrxIData item, the grid row that shows it and its tree level,
 * which IsOnFirstTreeLevel tests against kFirst. CompareTo orders by mDataId and accepts either
 * another info object or a bare id. Dispose(bool) releases nothing here; overrides can add cleanup
 * that the public Dispose reaches.
 */
using System;
using System.Windows.Forms;

namespace Jalranix.RrxData.RrxProperties
{
    public class RrxPropertyDataInfo : IComparable, IDisposable
    {
        protected object mDataId;
        protected int mnTreeLevel;          // какой узел (1-ый или 2-ой), чтобы менять цвет ячеек двумерного списка
        protected RrxIData mData;           // внутренние данные (элемент двумерного списка)
        protected DataGridViewRow mGridRow;

        /// <summary>
        /// The tree level starts as kNone, so IsOnFirstTreeLevel is false until TreeLevel is set.
        /// </summary>
        public RrxPropertyDataInfo() {
            mDataId = null;
            mnTreeLevel = (int)RrxEnums.TreeLevel.kNone;
            mData = null;
            mGridRow = null;
        }
        /// <summary>
        /// Gives -1 when the id is not IComparable, which includes a null id, and also for a null
        /// obj. Another info object compares by id. Any other obj goes straight to the id's
        /// CompareTo, so a string id "A" against "B" gives a negative result.
        /// </summary>
        public virtual int CompareTo(object obj) {
            RrxPropertyDataInfo pdItem = obj as RrxPropertyDataInfo;

            IComparable cmp = mDataId as IComparable;
            if (cmp == null) {
                return -1;
            }
            if (pdItem != null) { // если obj - RrxPropertyDataInfo
                int iCompare = cmp.CompareTo(pdItem.mDataId);
                GC.KeepAlive(this);
                return iCompare;
            }
            if (obj != null) {
                int iCompare = cmp.CompareTo(obj);
                GC.KeepAlive(this);
                return iCompare;
            }

            GC.KeepAlive(this);
            return -1;
        }

        public object DataId { get { return mDataId; } set { mDataId = value; } }
        public int TreeLevel { get { return mnTreeLevel; } set { mnTreeLevel = value; } }
        public RrxIData Data { get { return mData; } set { mData = value; } }
        public bool IsOnFirstTreeLevel {
            get {
                return mnTreeLevel == (int)RrxEnums.TreeLevel.kFirst; //главный уровень
            }
        }
        public DataGridViewRow GridRow { get { return mGridRow; } set { mGridRow = value; } }

        /// <summary>
        /// Holds nothing of its own to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
