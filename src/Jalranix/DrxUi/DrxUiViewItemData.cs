/*
 * Holds one view with its selection and read-only flags, and moves them to and from a property
 * grid as one row. createProperties builds the three columns of the "ViewProperty_Group" array,
 * under localized titles that setDataToDialog and getDataFromDialog later use to find the same
 * cells, so the titles must stay in step across all three methods. Rows compare and identify
 * themselves by the integer id of their view, and a row without a view gives -10 instead. The
 * array class takes a shared static default row as its prototype.
 */
using System;
using System.Windows.Forms;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using View = Autodesk.Revit.DB.View;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// One row of the views selection grid: a check box, the view type icon and the view type and
    /// name; rows order by the id of their view.
    /// </summary>
    public class DrxUiViewItemData : DrxIDataProperties, IDisposable
    {
        /// <summary>The prototype row of the views arrays; it has no view.</summary>
        public static DrxUiViewItemData mDefaultData = new DrxUiViewItemData();

        /// <summary>
        /// The check box state, written by getDataFromDialog after the user edits the grid, or
        /// through Selected.
        /// </summary>
        private bool mbSelected;
        /// <summary>
        /// Stays null until View is set; while null, CompareTo and getDataId give -10 and both
        /// dialog transfers return kInvalidInput.
        /// </summary>
        private View mView;
        private bool mbReadOnly;

        /// <summary>
        /// A new row starts unselected, editable and without a view.
        /// </summary>
        public DrxUiViewItemData()
        {
            mView = null;
            mbSelected = false;
            mbReadOnly = false;
        }

        /// <summary>Only context -1 is supported; any other gives -10, not comparable.</summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (-1 == context)
                return this.CompareTo(obj);
            return -10;
        }

        /// <summary>Rows order by the id of their view; a row without a view is not comparable (-10).</summary>
        public virtual int CompareTo(object obj)
        {
            // -10 lies outside the -1/0/1 results of int.CompareTo, so callers can tell "not
            // comparable" from an ordering; for view ids 5 and 9 the result is -1.
            if (null == mView)
                return -10;
            DrxUiViewItemData dataCompared = obj as DrxUiViewItemData;
            if (null != dataCompared)
            {
                if (null == dataCompared.mView)
                    return -10;
                return mView.Id.IntegerValue.CompareTo(dataCompared.mView.Id.IntegerValue);
            }
            // Besides another row, obj may be a bare View, so a row can be matched against a view
            // directly by id.
            View view = obj as View;
            if (null != view)
                return mView.Id.IntegerValue.CompareTo(view.Id.IntegerValue);
            return -10;
        }

        public virtual object getDataId(int context)
        {
            // The id is boxed as an int, the same key that CompareTo orders by.
            if (null == mView)
                return -10;
            return mView.Id.IntegerValue;
        }

        public virtual object createNew()
        {
            return new DrxUiViewItemData();
        }

        public virtual void copyFrom(object obj, int context)
        {
        }

        /// <summary>The three columns, in this order: select (editable), view type icon, view name.</summary>
        public virtual ResultStatus createProperties(DrxPropertiesContext context)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            // The resource manager supplies the column titles, which double as the keys for
            // looking the cells up later.
            if (null == context || null == context.Properties || null == resMgr)
                return ResultStatus.kInvalidInput;
            DrxPropertyArray propertyList = null;
            ResultStatus resultStatus = context.Properties.createPropertyArray(ref propertyList, "ViewProperty_Group", 0);
            if (null != propertyList)
            {
                // The indexes 0, 1 and 2 fix the column order: select, type icon, name.
                DrxPropertyCheckBox.createProperty(resMgr.getString("ViewSelection_Select"), propertyList, 0, true);
                DrxPropertyImage.createProperty(resMgr.getString("ViewSelection_Type"), propertyList, 1);
                DrxPropertyString.createProperty(resMgr.getString("ViewSelection_Name"), propertyList, 2, false);
            }
            return resultStatus;
        }

        /// <summary>
        /// The check box honours ReadOnly; the icon and the name are read-only. The product ships
        /// no view type icons, so the icon cell stays blank.
        /// </summary>
        public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (null == context || null == context.Properties || null == mView || null == resMgr)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray properties = context.Properties;
            bool bAdd = context.Add;
            // One parameters object is reused for all three cells, so each cell's value and flags
            // are set afresh before each setPropertyValue call, and the object is disposed after
            // the last cell.
            using (DrxPropertyParameters propertyParameters = new DrxPropertyParameters())
            {
                // beginSetingData is called with this row and the add flag before any cell value
                // is set.
                properties.beginSetingData(this, bAdd);
                DrxPropertyArray propertyList = null;
                properties.getPropertyArray(ref propertyList, "ViewProperty_Group");
                if (null != propertyList)
                {
                    // Only the check box takes mbReadOnly; the icon and name calls below pass
                    // true, so those cells are never editable.
                    propertyParameters.setValue(mbSelected, bAdd, mbReadOnly, false, null);
                    propertyParameters.GridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
                    DrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Select"), propertyList, propertyParameters);
                    // A null value leaves the icon cell empty.
                    propertyParameters.setValue(null, bAdd, true, false, null);
                    propertyParameters.GridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
                    DrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Type"), propertyList, propertyParameters);
                    // The cell text has the form "<view type>: <view name>".
                    propertyParameters.setStringValue(DrxUtil.getViewTypeAsString(mView) + ": " + mView.Name, bAdd, true, false);
                    DrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Name"), propertyList, propertyParameters);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>Only the check box is read back; the other columns are read-only.</summary>
        public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (null == context || null == context.Properties || null == mView || null == resMgr)
                return ResultStatus.kInvalidInput;
            context.Properties.beginGettingData(this);
            DrxPropertyArray propertyList = null;
            context.Properties.getPropertyArray(ref propertyList, "ViewProperty_Group");
            if (null != propertyList)
                DrxPropertyCheckBox.getPropertyValue(ref mbSelected, resMgr.getString("ViewSelection_Select"), propertyList);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            // Any non-null modified property is accepted without changes to this row.
            return (null != propertyModified) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        public bool Selected
        {
            get { return mbSelected; }
            set { mbSelected = value; }
        }

        public View View
        {
            get { return mView; }
            set { mView = value; }
        }

        public bool ReadOnly
        {
            get { return mbReadOnly; }
            set { mbReadOnly = value; }
        }

        /// <summary>
        /// The row holds no unmanaged resources; Dispose only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>The rows of the views selection grid.</summary>
    public class DrxUiViewItemDataArray : DrxArray
    {
        public DrxUiViewItemDataArray()
            : base()
        {
            // Every array of this kind shares the same static prototype instance, not a copy of
            // it.
            mDefaultData = DrxUiViewItemData.mDefaultData;
        }
    }
}
