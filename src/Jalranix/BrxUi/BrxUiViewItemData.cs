using System;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Internal data class in DataGridView for view
    /// </summary>
    public class BrxUiViewItemData : BrxIDataProperties, IDisposable
    {
        /// <summary>
        /// These two modes are kept in the shared static mStatus. Changing it affects every row.
        /// </summary>
        public enum EStatus
        {
            kMaterialStyleSelection,
            kRoomSelection
        }

        /// <summary>
        /// A shared default instance serves as a template row; it has no view, so it cannot be
        /// compared or shown.
        /// </summary>
        public static BrxUiViewItemData mDefaultData = new BrxUiViewItemData();
        public static EStatus mStatus = EStatus.kMaterialStyleSelection;

        private bool mbSelected;
        private View mView;
        private bool mbReadOnly;

        /// <summary>
        /// Constructor
        /// </summary>
        public BrxUiViewItemData() : base()
        {
            mView = null;
            mbSelected = false;
            mbReadOnly = false;
        }

        /// <summary>
        /// Generic comparator, compare view Id with context
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <param name="context">The comparison context</param>
        /// <returns>
        /// ocSame(0):       The objects are the same
        /// ocGreater(1):    The current object is greater than the object to compare
        /// ocLess(-1):      The current object is less than the object to compare
        /// ocNotComparable: The UI data cannot be compared
        /// </returns>
        public virtual int CompareTo(object obj, int context)
        {
            if (-1 == context)
            {
                // Only context -1 is supported, and it compares by view id.
                return this.CompareTo(obj);
            }
            return -10;
        }

        /// <summary>
        /// Compare the view Id
        /// </summary>
        /// <param name="obj">The data to compare with</param>
        /// <returns>
        /// iSame(0):        The two data are the same
        /// iGreater(1):     The current data is greater than the compared one
        /// iLess(-1):       The current data is less than the compared one
        /// ocNotComparable: The UI data cannot be compared
        /// </returns>
        public virtual int CompareTo(object obj)
        {
            View view;
            BrxUiViewItemData dataCompared = obj as BrxUiViewItemData;
            view = mView;
            // A row without a view, or compared with a row without a view, gives -10, meaning not
            // comparable.
            if (null == view)
            {
                return -10;
            }
            if (null != dataCompared)
            {
                if (null == dataCompared.mView)
                {
                    return -10;
                }
                // Rows are ordered by the integer id of the view element.
                return view.Id.IntegerValue.CompareTo(dataCompared.mView.Id.IntegerValue);
            }
            // For other argument types, the comparison is delegated to BrxUtil.compare against the
            // view.
            return (int)BrxUtil.compare(view, obj);
        }

        /// <summary>
        ///  Get the UI data id
        /// </summary>
        /// <param name="context">The context</param>
        /// <returns>The Id if the view is still valid</returns>
        public virtual object getDataId(int context)
        {
            View view = mView;
            if (null == view)
            {
                // -10 is returned as the id when there is no view, which is the same marker used
                // for "not comparable".
                return -10;
            }
            return view.Id.IntegerValue;
        }

        public virtual object createNew(NewDataType newDataType)
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
        }

        /// <summary>
        /// Create UI properties for UiViewItemData
        /// </summary>
        /// <param name="context">The properties context</param>
        /// <returns>
        /// rsOk(0):           OK
        /// rsInvalidInput(3): The given PropertiesContext is null, the context does not have valid properties
        ///                    or the resource manager is not available
        /// </returns>
        public virtual ResultStatus createProperties(BrxPropertiesContext context)
        {
            BrxResourceManager resMgr;
            BrxPropertyArray propertyList = null;

            // The three columns must be created at indices 0, 1 and 2 (checkbox, icon, name).
            // setDataToDialog and getDataFromDialog find them by the same resource strings.
            resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

            if (null == context)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxPropertyArrayArray properties = context.Properties;
            if (null == properties)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == resMgr)
            {
                return ResultStatus.kInvalidInput;
            }
            // The status of the group creation is returned even when the columns were added.
            ResultStatus resultStatus = properties.createPropertyArray(ref propertyList, "ViewProperty_Group", 0);
            if (null != propertyList)
            {
                // Only the checkbox is created editable; the icon and the name are display-only.
                BrxPropertyCheckBox.createProperty(resMgr.getString("ViewSelection_Select"), propertyList, 0, true);
                BrxPropertyImage.createProperty(resMgr.getString("ViewSelection_Type"), propertyList, 1);
                BrxPropertyString.createProperty(resMgr.getString("ViewSelection_Name"), propertyList, 2, false);
            }
            return resultStatus;
        }

        /// <summary>
        /// Display UIViewItemData object in DataGridView
        /// </summary>
        /// <param name="context">The properties context</param>
        /// <returns>
        /// rsOk(0):           OK
        /// rsInvalidInput(3): One of the given arguments is null or a required member is null
        /// </returns>
        public virtual ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // The parameters object is reused for all three cells and disposed on every return
            // path.
            using (BrxPropertyParameters propertyParameters = new BrxPropertyParameters())
            {
                BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                if (null == context)
                {
                    return ResultStatus.kInvalidInput;
                }
                BrxPropertyArrayArray properties = context.Properties;
                Boolean bAdd = context.Add;
                if (null == properties)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (null == mView)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (null == resMgr)
                {
                    return ResultStatus.kInvalidInput;
                }
                // beginSetingData must run before any values are set; bAdd tells whether a new row
                // is being added or an existing one updated.
                properties.beginSetingData(this, bAdd);
                BrxPropertyArray propertyList = null;
                properties.getPropertyArray(ref propertyList, "ViewProperty_Group");
                if (null != propertyList)
                {
                    // The checkbox honours the row's ReadOnly flag. The image and the name are
                    // always read-only.
                    propertyParameters.setValue(mbSelected, bAdd, mbReadOnly, false, null);
                    propertyParameters.GridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
                    BrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Select"), propertyList, propertyParameters);
                    Image image = this.getViewTypeImage(mView.ViewType);
                    propertyParameters.setValue(image, bAdd, true, false, null);
                    propertyParameters.GridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
                    BrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Type"), propertyList, propertyParameters);
                    // The name cell shows the view type and then the view name, separated by a
                    // colon.
                    string valueAsString = $"{BrxUtil.getViewTypeAsString(mView)}: {mView.ViewName}";
                    propertyParameters.setStringValue(valueAsString, bAdd, true, false);
                    BrxPropertyBase.setPropertyValue(resMgr.getString("ViewSelection_Name"), propertyList, propertyParameters);
                }
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Get UIViewItemData properties from the DataGridView
        /// </summary>
        /// <param name="context">The properties context</param>
        /// <returns>
        /// rsOk(0):           OK
        /// rsInvalidInput(3): One of the given arguments is null or a required member is null
        /// </returns>
        public virtual ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            BrxPropertyArrayArray properties;
            BrxPropertyArray propertyList = null;
            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (null == context)
            {
                return ResultStatus.kInvalidInput;
            }
            properties = context.Properties;
            if (null == properties)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == mView)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == resMgr)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only the checkbox state is read back, since the other columns are read-only.
            properties.beginGettingData(this);
            properties.getPropertyArray(ref propertyList, "ViewProperty_Group");
            if (null != propertyList)
            {
                BrxPropertyCheckBox.getPropertyValue(ref mbSelected, resMgr.getString("ViewSelection_Select"), propertyList);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// This method is invoked when a property has been modified
        /// </summary>
        /// <param name="propertyModified">The modified property</param>
        /// <param name="context">The properties context</param>
        /// <returns>
        /// rsOk(0):           OK
        /// rsInvalidInput(3): The given property is null
        /// </returns>
        public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            return (null != propertyModified) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Highlight the object
        /// </summary>
        /// <param name="obj">The object to highlight</param>
        /// <returns>
        /// rsNotImplemented(11): Function is not implemented in this class
        /// </returns>
        public virtual ResultStatus highlight(object obj)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Based on the type of view supplied.
        /// This function returns the corresponding icon.
        /// </summary>
        /// <param name="viewType">
        /// The revit view type.
        /// </param>
        /// <returns>
        /// The icon of the view type, the unknown icon if the type is not listed,
        /// or null if the resource manager is not available.
        /// </returns>
        protected Image getViewTypeImage(ViewType viewType)
        {
            // A missing resource manager gives no image at all. An unlisted view type gives the
            // generic unknown icon.
            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (null == resMgr)
            {
                return null;
            }
            Image image;
            if (ViewType.FloorPlan == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_FloorPlan");
                return image;
            }
            else if (ViewType.CeilingPlan == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_CeilingPlan");
                return image;
            }
            else if (ViewType.Elevation == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Elevation");
                return image;
            }
            else if (ViewType.ThreeD == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_3D");
                return image;
            }
            else if (ViewType.DrawingSheet == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Sheet");
                return image;
            }
            else if (ViewType.DraftingView == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_DraftingView");
                return image;
            }
            else if (ViewType.Legend == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Legend");
                return image;
            }
            else if (ViewType.AreaPlan == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_AreaPlan");
                return image;
            }
            else if (ViewType.Section == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Section");
                return image;
            }
            else if (ViewType.Detail == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Detail");
                return image;
            }
            else if (ViewType.Walkthrough == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Walkthrough");
                return image;
            }
            else if (ViewType.Rendering == viewType)
            {
                image = resMgr.getBitmap("ViewTypeImage_Rendering");
                return image;
            }
            else
            {
                image = resMgr.getBitmap("ViewTypeImage_Unknown");
            }
            return image;
        }

        /// <summary>
        /// Get or set true if the UI object has been selected by user
        /// </summary>
        public Boolean Selected
        {
            get
            {
                return mbSelected;
            }
            set
            {
                mbSelected = value;
            }
        }

        /// <summary>
        /// Get or set true if the selected UI object can only be read
        /// </summary>
        public Boolean ReadOnly
        {
            get
            {
                return mbReadOnly;
            }
            set
            {
                mbReadOnly = value;
            }
        }

        /// <summary>
        /// Get or set the view associated with the current object
        /// </summary>
        public View View
        {
            get
            {
                return mView;
            }
            set
            {
                mView = value;
            }
        }

        protected virtual void Dispose(Boolean isDisposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    /// <summary>
    /// Array of view item data.
    /// </summary>
    public class BrxUiViewItemDataArray : BrxArray
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BrxUiViewItemDataArray() : base()
        {
        }

        /// <summary>
        /// This adds no disposal of its own; both paths pass straight to the base array.
        /// </summary>
        protected override void Dispose(Boolean bDisposing)
        {
            if (bDisposing)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
