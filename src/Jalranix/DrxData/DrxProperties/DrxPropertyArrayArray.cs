using System;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// All property groups of one dialog or grid, kept by name and by index, together with one
    /// row of data per edited object. Each property holds one value per row; mnCurrentRow says
    /// which row the properties read and write.
    /// </summary>
    public class DrxPropertyArrayArray : DrxArrayContext
    {
        /// <summary>
        /// Chooses how beginGettingData maps data to a row: by data id in grid multi-edit, or
        /// always row 0 otherwise.
        /// </summary>
        protected EditMode mEditMode;
        /// <summary>
        /// One DrxPropertyDataInfo per row, in the order the rows were added.
        /// </summary>
        protected readonly DrxArray mDataInfoArray = new DrxArray(false, true, -1);
        /// <summary>
        /// Ids and infos of rows removed through removeValueAt, added in step.
        /// </summary>
        protected readonly DrxArray mDataIdRemovedArray = new DrxArray(false, false, -1);
        protected readonly DrxArray mDataInfoRemovedArray = new DrxArray(false, false, -1);
        /// <summary>
        /// Not range checked: lookups at an invalid row give null.
        /// </summary>
        protected int mnCurrentRow;
        /// <summary>
        /// Told about each modified property, and used by getDataFromDialog to create a data
        /// object for a row whose data is not a DrxIDataProperties.
        /// </summary>
        protected DrxIDataProperties mWorkWithData;
        protected DrxIDataPropertiesEditor mDataPropertyEditor;
        protected DataGridView mDataGridView;
        protected int mnInfo;
        protected ImageList mImageList;

        public DrxPropertyArrayArray()
            : base(true, DrxPropertyBase.kCompareByName, true, DrxPropertyBase.kCompareByIndex)
        {
        }

        /// <summary>
        /// Only DrxPropertyArray items are accepted; an added group gets this as its parent.
        /// </summary>
        public override ResultStatus add(IComparable key)
        {
            DrxPropertyArray propertyArray = key as DrxPropertyArray;
            if (propertyArray == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = base.add(key);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            propertyArray.Parent = this;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Every group is connected even if an earlier one fails; only the last status is
        /// returned.
        /// </summary>
        public ResultStatus connectToControl(Control parentControl)
        {
            ResultStatus status = ResultStatus.kOk;
            if (parentControl == null)
            {
                return ResultStatus.kNullReference;
            }
            for (int nIndex = 0, nSize = size(); nIndex < nSize; nIndex++)
            {
                DrxPropertyArray propertyArray = getAt(nIndex) as DrxPropertyArray;
                if (propertyArray != null)
                {
                    status = propertyArray.connectToControl(parentControl);
                }
            }
            return status;
        }

        /// <summary>
        /// With bAdd a new row is appended for data; without it the current row takes data's id.
        /// The data must carry an id.
        /// </summary>
        public ResultStatus beginSetingData(DrxIData data, bool bAdd, int treeLevel)
        {
            if (data == null)
            {
                return ResultStatus.kNullReference;
            }
            IComparable dataId = data.getDataId(-1) as IComparable;
            if (dataId == null)
            {
                return ResultStatus.kNullReference;
            }
            if (bAdd)
            {
                DrxPropertyDataInfo info = new DrxPropertyDataInfo();
                info.DataId = dataId;
                info.TreeLevel = treeLevel;
                info.Data = data;
                return mDataInfoArray.add(info);
            }
            DrxPropertyDataInfo current = mDataInfoArray.getAt(mnCurrentRow) as DrxPropertyDataInfo;
            if (current == null)
            {
                return ResultStatus.kNullReference;
            }
            current.DataId = dataId;
            return ResultStatus.kOk;
        }

        public ResultStatus beginSetingData(DrxIData data, bool bAdd)
        {
            return beginSetingData(data, bAdd, 0);
        }

        /// <summary>
        /// In grid multi-edit the row holding data's id becomes current; the list modes always use
        /// the first row.
        /// </summary>
        public ResultStatus beginGettingData(DrxIData data)
        {
            switch (mEditMode)
            {
                case EditMode.kGridMultiEdit:
                    int nIndex = -1;
                    if (data == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (!mDataInfoArray.find(data.getDataId(-1), ref nIndex))
                    {
                        return ResultStatus.kNotFound;
                    }
                    setCurrentRowByIndex(nIndex);
                    break;
                case EditMode.kListMultiEdit:
                case EditMode.kListSingleEdit:
                    setCurrentRowByIndex(0);
                    break;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Removes a row from every group's values and from the row data; its id and info are kept
        /// among the removed rows.
        /// </summary>
        public ResultStatus removeValueAt(int index)
        {
            for (int nIndex = 0, nSize = size(); nIndex < nSize; nIndex++)
            {
                DrxPropertyArray propertyArray = getAt(nIndex) as DrxPropertyArray;
                if (propertyArray != null)
                {
                    propertyArray.removeValueAt(index);
                }
            }
            mDataIdRemovedArray.add(getDataIdAt(index) as IComparable);
            mDataInfoRemovedArray.add(mDataInfoArray.getAt(index));
            return mDataInfoArray.removeAt(index);
        }

        /// <summary>
        /// Collects the edited values into dataArray: objects already there are updated from their
        /// rows, those whose rows were removed are dropped, and first-level rows not yet there are
        /// added. The current row and the grid's notification state are restored afterwards.
        /// </summary>
        public ResultStatus getDataFromDialog(DrxArray dataArray)
        {
            int nFoundIndex = 0;
            bool bNotificationsStatus = false;
            ResultStatus status = ResultStatus.kOk;
            if (dataArray == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxIPropertyGrid propertyGrid = mDataGridView as DrxIPropertyGrid;
            if (propertyGrid != null)
            {
                bNotificationsStatus = propertyGrid.getEventNotificationsStatus();
                propertyGrid.suspendEventNotifications();
            }
            int nChangedInfo = mnCurrentRow;
            using (DrxPropertiesContext context = new DrxPropertiesContext(this))
            using (DrxArray idArray = new DrxArray())
            {
                for (int nIndex = 0; nIndex < dataArray.size(); nIndex++)
                {
                    DrxIDataProperties data = dataArray.getAt(nIndex) as DrxIDataProperties;
                    if (data == null)
                    {
                        continue;
                    }
                    object dataId = data.getDataId(-1);
                    if (dataId == null)
                    {
                        status = ResultStatus.kNullReference;
                        break;
                    }
                    if (!mDataInfoArray.find(dataId, ref nFoundIndex))
                    {
                        if (mDataIdRemovedArray.find(dataId, ref nFoundIndex))
                        {
                            // The entry that shifts into this slot is read on the next pass.
                            status = dataArray.removeAt(nIndex);
                            nIndex--;
                        }
                    }
                    else
                    {
                        idArray.add(dataId as IComparable);
                        setCurrentRowByIndex(nFoundIndex);
                        status = data.getDataFromDialog(context);
                    }
                }

                if (status != ResultStatus.kNullReference && mWorkWithData != null)
                {
                    for (int nIndex = 0, nSize = mDataInfoArray.size(); nIndex < nSize; nIndex++)
                    {
                        DrxPropertyDataInfo info = mDataInfoArray.getAt(nIndex) as DrxPropertyDataInfo;
                        if (info == null || !info.IsOnFirstTreeLevel || idArray.find(info.DataId))
                        {
                            continue;
                        }
                        setCurrentRowByIndex(nIndex);
                        DrxIDataProperties data = info.Data as DrxIDataProperties;
                        if (data == null)
                        {
                            data = mWorkWithData.createNew() as DrxIDataProperties;
                            if (data == null)
                            {
                                continue;
                            }
                            data.copyFrom(info.Data, -3);
                        }
                        data.getDataFromDialog(context);
                        status = dataArray.add(data);
                    }
                }
                else if (mWorkWithData == null)
                {
                    status = ResultStatus.kNullReference;
                }
            }
            setCurrentRowByIndex(nChangedInfo);
            if (propertyGrid != null)
            {
                propertyGrid.setEventNotificationsStatus(bNotificationsStatus);
            }
            return status;
        }

        /// <summary>
        /// Clears the groups and the row data; the removed rows are kept.
        /// </summary>
        public void reset()
        {
            removeAll();
            mDataInfoArray.removeAll();
        }

        /// <summary>
        /// The data of the current row: looked up by its id in arr, or, with no arr, taken from the
        /// row data.
        /// </summary>
        public object getCurrentData(DrxArray arr)
        {
            object dataId = getDataIdAt(mnCurrentRow);
            if (dataId == null)
            {
                return null;
            }
            if (arr != null)
            {
                return arr.get(dataId);
            }
            DrxPropertyDataInfo info = mDataInfoArray.get(dataId) as DrxPropertyDataInfo;
            return info?.Data;
        }

        public ResultStatus getAllData(DrxArray arr)
        {
            if (arr == null)
            {
                return ResultStatus.kNullReference;
            }
            for (int nIndex = 0, nSize = mDataInfoArray.size(); nIndex < nSize; nIndex++)
            {
                DrxPropertyDataInfo info = mDataInfoArray.getAt(nIndex) as DrxPropertyDataInfo;
                if (info != null && info.Data != null)
                {
                    arr.add(info.Data);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the group of that name, or creates, names, indexes and adds a new one.
        /// </summary>
        public ResultStatus createPropertyArray(ref DrxPropertyArray properties, bool isCollapsed, string name, int index)
        {
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            properties = get(name) as DrxPropertyArray;
            if (properties == null)
            {
                properties = new DrxPropertyArray();
                properties.Name = name;
                properties.Index = index;
                add(properties);
                properties.Collapsed = isCollapsed;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The created group starts expanded.
        /// </summary>
        public ResultStatus createPropertyArray(ref DrxPropertyArray properties, string name, int index)
        {
            return createPropertyArray(ref properties, false, name, index);
        }

        /// <summary>
        /// properties is set to null when nothing is found.
        /// </summary>
        public ResultStatus getPropertyArray(ref DrxPropertyArray properties, string name)
        {
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            properties = get(name) as DrxPropertyArray;
            return (properties == null) ? ResultStatus.kNotFound : ResultStatus.kOk;
        }

        /// <summary>
        /// An unknown or null id leaves the current row unchanged.
        /// </summary>
        public void setCurrentRowById(object dataId)
        {
            int nIndex = -1;
            if (dataId != null && mDataInfoArray.find(dataId, ref nIndex))
            {
                setCurrentRowByIndex(nIndex);
            }
        }

        public void setCurrentRowByIndex(int index)
        {
            mnCurrentRow = index;
        }

        public object CurrentDataId
        {
            get { return getDataIdAt(mnCurrentRow); }
        }

        /// <summary>
        /// The data id of a row, or null for an invalid index.
        /// </summary>
        public object getDataIdAt(int index)
        {
            DrxPropertyDataInfo info = mDataInfoArray.getAt(index) as DrxPropertyDataInfo;
            return info?.DataId;
        }

        public DrxPropertyDataInfo getPropertyDataInfoAt(int index)
        {
            return mDataInfoArray.getAt(index) as DrxPropertyDataInfo;
        }

        /// <summary>
        /// Searches only live rows, not removed ones.
        /// </summary>
        public bool findDataId(object key, ref int index)
        {
            return mDataInfoArray.find(key, ref index);
        }

        public DrxPropertyBase getPropertyByName(string propertyName, string propertyGroupName)
        {
            DrxPropertyArray propertyArray = null;
            if (propertyName == null || propertyGroupName == null)
            {
                return null;
            }
            getPropertyArray(ref propertyArray, propertyGroupName);
            if (propertyArray == null)
            {
                return null;
            }
            return propertyArray.get(propertyName) as DrxPropertyBase;
        }

        /// <summary>
        /// Takes a removed row's id out of the removed rows.
        /// </summary>
        public ResultStatus undoRemove(object key)
        {
            mDataIdRemovedArray.remove(key);
            return mDataInfoRemovedArray.remove(key);
        }

        /// <summary>
        /// Negative or too-large indexes return null instead of throwing.
        /// </summary>
        public Image getImageForIndex(int idx)
        {
            if (mImageList != null && idx >= 0 && idx < mImageList.Images.Count)
            {
                return mImageList.Images[idx];
            }
            return null;
        }

        public EditMode EditMode { get { return mEditMode; } set { mEditMode = value; } }
        public int CurrentRow { get { return mnCurrentRow; } }
        public DrxIDataProperties WorkWithData { get { return mWorkWithData; } set { mWorkWithData = value; } }
        public DrxIDataPropertiesEditor DataPropertyEditor { get { return mDataPropertyEditor; } set { mDataPropertyEditor = value; } }
        public DataGridView DataGridView { get { return mDataGridView; } set { mDataGridView = value; } }
        public DrxArray DataInfoArray { get { return mDataInfoArray; } }
        public DrxArray DataInfoRemovedArray { get { return mDataInfoRemovedArray; } }
        public int Info { get { return mnInfo; } set { mnInfo = value; } }
        public ImageList ImageList { get { return mImageList; } set { mImageList = value; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mDataInfoRemovedArray.Dispose();
                    mDataIdRemovedArray.Dispose();
                    mDataInfoArray.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
