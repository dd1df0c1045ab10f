using System;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Named group of properties, kept by control name and by index. Adding a property sets its
    /// parent to this group.
    /// </summary>
    public class DrxPropertyArray : DrxArrayContext
    {
        protected string msName;
        protected int mnIndex;
        protected DrxPropertyArrayArray mParent;
        protected bool mbCollapsed;

        /// <summary>
        /// A new group starts collapsed.
        /// </summary>
        public DrxPropertyArray()
            : base(true, DrxPropertyBase.kCompareByName, true, DrxPropertyBase.kCompareByIndex)
        {
            mbCollapsed = true;
        }

        /// <summary>
        /// By index compares mnIndex; any other context orders by name.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            if (context == DrxPropertyBase.kCompareByIndex)
            {
                DrxPropertyArray item = obj as DrxPropertyArray;
                if (item == null)
                {
                    return -2;
                }
                return mnIndex.CompareTo(item.mnIndex);
            }
            return CompareTo(obj);
        }

        /// <summary>
        /// Orders by name, whether obj is another group or a plain string; any other type gives -1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            DrxPropertyArray item = obj as DrxPropertyArray;
            if (item != null)
            {
                return (int)DrxUtilDb.compare(msName, item.msName);
            }
            string s = obj as string;
            if (s != null)
            {
                return (int)DrxUtilDb.compare(msName, s);
            }
            return -1;
        }

        public override object getDataId(int context)
        {
            return msName;
        }

        public override object createNew()
        {
            return null;
        }

        /// <summary>
        /// Only DrxPropertyBase items are accepted. A negative Index is replaced by the property's
        /// position at the end of the array.
        /// </summary>
        public override ResultStatus add(IComparable key)
        {
            DrxPropertyBase property = key as DrxPropertyBase;
            if (property == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = base.add(key);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            property.Parent = this;
            if (property.Index < 0)
            {
                property.Index = size() - 1;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Connects every property; only the last property's status is returned.
        /// </summary>
        public ResultStatus connectToControl(Control parentControl)
        {
            ResultStatus status = ResultStatus.kOk;
            if (parentControl == null)
            {
                return ResultStatus.kNullReference;
            }
            for (int i = 0; i < size(); ++i)
            {
                DrxPropertyBase property = getAt(i) as DrxPropertyBase;
                if (property != null)
                {
                    status = property.connectToControl(parentControl);
                }
            }
            return status;
        }

        /// <summary>
        /// Removes the value at index from every property so all properties keep one value per
        /// row; only the last status is returned.
        /// </summary>
        public ResultStatus removeValueAt(int index)
        {
            ResultStatus status = ResultStatus.kOk;
            for (int i = 0; i < size(); ++i)
            {
                DrxPropertyBase property = getAt(i) as DrxPropertyBase;
                if (property != null)
                {
                    status = property.Values.removeAt(index);
                }
            }
            return status;
        }

        public string Name { get { return msName; } set { msName = value; } }
        public int Index { get { return mnIndex; } set { mnIndex = value; } }
        public DrxPropertyArrayArray Parent { get { return mParent; } set { mParent = value; } }
        public bool Collapsed { get { return mbCollapsed; } set { mbCollapsed = value; } }
    }
}
