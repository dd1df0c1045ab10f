/*
 * Keeps an ordered set of RrxPropertyBase items that share one RrxPropertyArrayArray parent, and
 * can be found by name or ordered by index. add rejects anything that is not an RrxPropertyBase.
 * It links each accepted item back to this array and gives a position to an item that has none.
 * The walks in connectToControl and removeValueAt forward one call to every property in insertion
 * order and report only the last property's status. The collapsed state starts as true.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData.RrxProperties
{
    public class RrxPropertyArray : Jalranix.RrxUtils.RrxArrayContext
    {
        protected string msName;
        protected int mnIndex;
        protected RrxPropertyArrayArray mParent;
        protected bool mbCollapsed; // Сведения об объекте свёрнутые

        /// <summary>
        /// The flag turns true only after every field is set, so if an assignment throws, the
        /// finally block calls base.Dispose(true) on the partly built object before the exception
        /// leaves the constructor.
        /// </summary>
        public RrxPropertyArray() : base(true, -1, true, 0)
        {
            bool flag = false;
            try
            {
                msName = null;
                mnIndex = 0;
                mbCollapsed = true;
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// kType delegates to the name comparison, and kIndex compares mnIndex with int.CompareTo,
        /// for example 3 against 5 gives a negative result. A non-array obj under kIndex gives -2,
        /// and any other context gives -1.
        /// </summary>
        public override int CompareTo(object obj, int context) {
            RrxPropertyArray item = obj as RrxPropertyArray;

            if (context == (int)CompareContext.kType) {
                return CompareTo(obj);
            }

            if (context == (int)CompareContext.kIndex) {
                if (item == null) {
                    return -2; // object type error
                }

                int index = mnIndex;
                int compare = index.CompareTo(item.mnIndex);

                GC.KeepAlive(this);
                return compare;
            }
            GC.KeepAlive(this);
            return -1; // unknown context
        }

        /// <summary>
        /// Accepts either another array or a bare string, so a lookup by name string and a
        /// comparison between two arrays both go through RrxUtilDb.compare on msName. Any other
        /// object gives -1.
        /// </summary>
        public override int CompareTo(object obj) {
            string s;

            // context == CompareContext.kType
            RrxPropertyArray item = obj as RrxPropertyArray;
            if (item != null) {
                CompareStatus compareStat = RrxUtils.RrxUtilDb.compare(msName, item.msName);
                GC.KeepAlive(this);
                return (int)compareStat;
            }

            // значение строки
            s = obj as string;

            if (s != null) {
                CompareStatus compareStat = RrxUtils.RrxUtilDb.compare(msName, s);
                GC.KeepAlive(this);
                return (int)compareStat;
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// The data id is the name, which is the same key that CompareTo(obj) compares.
        /// </summary>
        public override object getDataId(int context) {
            return msName;
        }
        public override object createNew() {
            return null;
        }

        public override void copyFrom(object obj, int context) {
            base.copyFrom(obj, context);
        }

        /// <summary>
        /// The item's type is checked before base.add, so a rejected key never enters the
        /// collection, and parent and index are only set after base.add reports kOk.
        /// </summary>
        public override RrxEnums.ResultStatus add(IComparable key) {
            RrxPropertyBase property = key as RrxPropertyBase;
            if (property == null) { //если в key не оказалось RrxPropertyBase
                return ResultStatus.kNullReference;
            }
            RrxEnums.ResultStatus status = base.add(key);
            if (status != ResultStatus.kOk) {
                return status;
            }

            property.Parent = this;
            // An index of 0 or more that was assigned in advance is kept. With two items already
            // present, a new item with Index -1 gets size() - 1 = 2.
            if (property.Index < 0) {
                property.Index = size() - 1; //индекс последней
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A property that fails does not stop the loop, and each result overwrites the previous
        /// one, so only the last property's status comes back. With no items the result is kOk.
        /// </summary>
        public RrxEnums.ResultStatus connectToControl(Control parentControl) {
            RrxEnums.ResultStatus status = ResultStatus.kOk;
            if (parentControl == null) {
                return ResultStatus.kNullReference;
            }

            for (int i = 0; i < size(); ++i) {
                RrxPropertyBase property = getAt(i) as RrxPropertyBase;
                if (property != null) {
                    status = property.connectToControl(parentControl);
                }
            }
            GC.KeepAlive(this);
            return status;
        }

        /// <summary>
        /// Removes the same row index from every property's Values so that the rows stay aligned
        /// across properties. As in connectToControl, only the last removal's status is returned.
        /// </summary>
        public RrxEnums.ResultStatus removeValueAt(int index) {
            RrxEnums.ResultStatus status = ResultStatus.kOk;

            for (int i = 0; i < size(); ++i) {
                RrxPropertyBase property = getAt(i) as RrxPropertyBase;
                if (property != null) {
                    status = property.Values.removeAt(index);
                }
            }

            GC.KeepAlive(this);
            return status;
        }

        public string Name { get { return msName; } set { msName = value; } }
        public int Index { get { return mnIndex; } set { mnIndex = value; } }
        public RrxPropertyArrayArray Parent { get { return mParent; } set { mParent = value; } }
        public bool Collapsed { get { return mbCollapsed; } set { mbCollapsed = value; } }

        /// <summary>
        /// Passes the disposing flag through unchanged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                base.Dispose(true);
            else
                base.Dispose(false);
        }

    }
}
