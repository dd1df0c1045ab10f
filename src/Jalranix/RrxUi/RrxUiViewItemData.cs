/*
 * Lets a property grid show and edit one view as a row. createProperties defines the group and its
 * three columns, setDataToDialog fills a row from mView, mbSelected and mbReadOnly, and
 * getDataFromDialog writes the check-box state back into mbSelected. Both row methods return
 * kInvalidInput until View is set, so a view must be assigned before a row is filled or read.
 * CompareTo and getDataId key rows by the view's integer element id, and -10 marks a row that
 * cannot be compared.
 */
using System;
using System.Windows.Forms;

using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

using View = Autodesk.Revit.DB.View;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// One row of the views selection grid: a check box, the view type icon and the view type and
    /// name. Rows order by the id of their view.
    /// </summary>
    public class RrxUiViewItemData : RrxIDataProperties, IDisposable
    {
        /// <summary>
        /// The prototype row of the views arrays; it has no view.
        /// </summary>
        public static RrxUiViewItemData mDefaultData = new RrxUiViewItemData();

        /// <summary>
        /// The check state, set through Selected or read back from the grid by getDataFromDialog.
        /// </summary>
        private bool mbSelected;
        private View mView;
        /// <summary>
        /// Affects only the check-box cell, where it is passed as that cell's read-only flag.
        /// </summary>
        private bool mbReadOnly;

        public RrxUiViewItemData()
        {
            mView = null;
            mbSelected = false;
            mbReadOnly = false;
        }

        /// <summary>
        /// Only context -1 is supported; any other gives -10, not comparable.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (-1 == context)
            {
                return this.CompareTo(obj);
            }
            return -10;
        }

        /// <summary>
        /// Rows order by the id of their view; a row without a view is not comparable (-10).
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (null == mView)
            {
                return -10;
            }
            // A bare View is accepted as well as another row, so a row can be matched against a
            // view directly.
            RrxUiViewItemData dataCompared = obj as RrxUiViewItemData;
            if (null != dataCompared)
            {
                if (null == dataCompared.mView)
                {
                    return -10;
                }
                // Example: views with ids 12 and 30 give 12.CompareTo(30), which is -1, so the
                // first row sorts before the second.
                return mView.Id.IntegerValue.CompareTo(dataCompared.mView.Id.IntegerValue);
            }
            View view = obj as View;
            if (null != view)
            {
                return mView.Id.IntegerValue.CompareTo(view.Id.IntegerValue);
            }
            return -10;
        }

        /// <summary>
        /// The same integer id that CompareTo uses, boxed as an object; every row without a view
        /// reports -10, so such rows share one id.
        /// </summary>
        public virtual object getDataId(int context)
        {
            if (null == mView)
            {
                return -10;
            }
            return mView.Id.IntegerValue;
        }

        /// <summary>
        /// A new row has no view, is unchecked and is editable.
        /// </summary>
        public virtual object createNew()
        {
            return new RrxUiViewItemData();
        }

        /// <summary>
        /// Takes no state from obj, so a row made by createNew and then copied still has no view or
        /// selection.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
        }

        /// <summary>
        /// The three columns, in this order: select (editable), view type icon, view name.
        /// </summary>
        public virtual ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (null == properties || null == resMgr)
            {
                return ResultStatus.kInvalidInput;
            }
            RrxPropertyArray propertyList = null;
            // The group name and the localized column captions must match the ones used for lookup
            // in setDataToDialog and getDataFromDialog, or those methods find no cells. The
            // numbers 0, 1 and 2 give the column order.
            ResultStatus resultStatus = properties.createPropertyArray(ref propertyList, "ViewProperty_Group", 0);
            if (null != propertyList)
            {
                RrxPropertyCheckBox.createProperty(resMgr.getString("ViewSelection_Select"), propertyList, 0, true);
                RrxPropertyImage.createProperty(resMgr.getString("ViewSelection_Type"), propertyList, 1);
                RrxPropertyString.createProperty(resMgr.getString("ViewSelection_Name"), propertyList, 2, false);
            }
            return resultStatus;
        }

        /// <summary>
        /// The check box honours ReadOnly; the icon and the name are read-only. The product ships
        /// no view type icons, so the icon cell stays blank.
        /// </summary>
        public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
        {
            RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (null == properties || null == mView || null == resMgr)
            {
                return ResultStatus.kInvalidInput;
            }
            // One parameters object is reused for all three cells, so the value and the alignment
            // are set again before each setPropertyValue call, and it is disposed after the last
            // one.
            using (RrxPropertyParameters propertyParameters = new RrxPropertyParameters())
            {
                properties.beginSetingData(this, bAdd);
                RrxPropertyArray propertyList = null;
                properties.getPropertyArray(ref propertyList, "ViewProperty_Group");
                if (null != propertyList)
                {
                    propertyParameters.setValue(mbSelected, bAdd, mbReadOnly, false, null);
                    propertyParameters.GridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
                    RrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Select"), propertyList, propertyParameters);
                    // The icon cell gets a null value and is always read-only.
                    propertyParameters.setValue(null, bAdd, true, false, null);
                    propertyParameters.GridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
                    RrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Type"), propertyList, propertyParameters);
                    // If the type string is A and the view name is B, the cell shows "A: B".
                    string valueAsString = RrxUtil.getViewTypeAsString(mView) + ": " + mView.Name;
                    propertyParameters.setStringValue(valueAsString, bAdd, true, false);
                    RrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Name"), propertyList, propertyParameters);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only the check box is read back; the other columns are read-only.
        /// </summary>
        public virtual ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
        {
            RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (null == properties || null == mView || null == resMgr)
            {
                return ResultStatus.kInvalidInput;
            }
            // Called before any cell is read so the grid knows which row object it is reading
            // into.
            properties.beginGettingData(this);
            RrxPropertyArray propertyList = null;
            properties.getPropertyArray(ref propertyList, "ViewProperty_Group");
            if (null != propertyList)
            {
                // The value is written straight into mbSelected through ref.
                RrxPropertyCheckBox.getPropertyValue(ref mbSelected, resMgr.getString("ViewSelection_Select"), propertyList);
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            // Any non-null change is accepted as it is, with no further checks.
            return (null != propertyModified) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        public virtual ResultStatus highlight(object obj)
        {
            // Rows cannot highlight their view.
            return ResultStatus.kNotImplementedYet;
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
        /// The row holds no disposable resources, so Dispose only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
