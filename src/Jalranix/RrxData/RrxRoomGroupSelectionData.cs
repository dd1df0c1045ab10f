/*
 * Shows one Revit room group element as a row in a property grid, with a checkbox and three text
 * cells filled from the element's number, name and level, and reads only the checkbox back.
 * createProperties must run first, because it builds the property group under a localized caption
 * and attaches the context menu. setDataToDialog and getDataFromDialog later find that group again
 * by the same caption. RoomGroup must be set before those calls, since both return kInvalidInput
 * while the element is null. Sorting and the row id both use the element's integer id.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Autodesk.Revit.DB;
using Jalranix.RrxUi;
using System.Windows.Forms;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Dispose runs through releaseResources, which has nothing to free, so disposing a row leaves
    /// its element and checkbox state untouched.
    /// </summary>
    public class RrxRoomGroupSelectionData : Jalranix.RrxData.RrxProperties.RrxIDataProperties, IDisposable
    {
        /// <summary>
        /// Null until RoomGroup is assigned. While it is null, comparison and id lookup return -10,
        /// and filling or reading the grid returns kInvalidInput.
        /// </summary>
        private Autodesk.Revit.DB.Element mRoomGroup = null;
        /// <summary>
        /// Holds the checkbox state. getDataFromDialog and the Selected setter change it, and
        /// setDataToDialog pushes it back into the grid.
        /// </summary>
        private bool mbSelected = false;

        public RrxRoomGroupSelectionData()
        {
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// Only context -1 leads to a real comparison, and every other context yields -10 without
        /// looking at obj.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (context == -1)
            {
                return CompareTo(obj);
            }
            return -10;
        }

        /// <summary>
        /// Two rows are ordered by element id. For example, ids 120 and 340 give a negative result,
        /// so the row holding 120 sorts first. If either row has no element, the result is -10.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            Element mRoomRoomGroup = this.mRoomGroup;
            if (mRoomRoomGroup == null)
            {
                return -10;
            }
            RrxRoomGroupSelectionData rrxRoomGroupSelectionData = obj as RrxRoomGroupSelectionData;
            if (rrxRoomGroupSelectionData != null)
            {
                if (rrxRoomGroupSelectionData.mRoomGroup == null)
                {
                    return -10;
                }
                return mRoomRoomGroup.Id.IntegerValue.CompareTo(rrxRoomGroupSelectionData.mRoomGroup.Id.IntegerValue);
            }
            // When obj is not another row, the comparison goes to RrxUtil.compare with this row's
            // element, and its result is cast to int.
            return (int)Jalranix.RrxUtils.RrxUtil.compare(mRoomRoomGroup, obj);
        }

        /// <summary>
        /// The context argument is ignored. The id comes back boxed as an int, or as -10 when no
        /// element is set.
        /// </summary>
        public virtual object getDataId(int context)
        {
            Element room = this.mRoomGroup;
            if(room == null)
            {
                return -10;
            }
            return room.Id.IntegerValue;
        }

        public virtual object createNew()
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
        }

        /// <summary>
        /// The context menu is attached before the group is created, and its status is dropped. If
        /// the group array comes back null, the status from createPropertyArray is returned and no
        /// cells are added.
        /// </summary>
        public virtual ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            RrxPropertyArray rrxPropertyArray = null;
            if (properties == null)
            {
                return ResultStatus.kInvalidInput;
            }
            createContextMenu(properties);
            // This localized caption is the key that setDataToDialog, getDataFromDialog and
            // getPropertyRoomGroupSelected use to find the group again, so all of them must use
            // the same string resource.
            ResultStatus propertyArray = properties.createPropertyArray(ref rrxPropertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropGroup), 0);
            if (rrxPropertyArray != null)
            {
                // The indexes 0 to 3 set the column order: checkbox, number, description, level.
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropSelected), rrxPropertyArray, 0, true);
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropNumber), rrxPropertyArray, 1, false);
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropDescription), rrxPropertyArray, 2, false);
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropLevel), rrxPropertyArray, 3, false);
            }
            return propertyArray;
        }

        /// <summary>
        /// The input checks run before beginSetingData. Every later failure returns after that
        /// call, once the grid has started a set operation.
        /// </summary>
        public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, [MarshalAs(UnmanagedType.U1)] bool bAdd)
        {
            RrxPropertyArray rrxPropertyArray = null;
            string roomName = null;
            string roomNumber = null;
            Autodesk.Revit.DB.Level level1 = null;
            // One parameter object is reused for all four cells, and each set call overwrites it
            // before the next setPropertyValue. The using block disposes it on every early return
            // as well.
            using (RrxPropertyParameters rrxPropertyParameter = new RrxPropertyParameters())
            {
                if (properties == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (mRoomGroup == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                properties.beginSetingData(this, bAdd);
                ResultStatus roomDataParameters = Jalranix.RrxDataManagers.RrxRoomGroupManagerBase.instanceBase().getRoomGroupDataParameters(mRoomGroup, ref roomName, ref roomNumber);
                // The name and number are tested before the lookup status. If a failed lookup
                // leaves either one null, the result is kInvalidInput rather than the lookup's own
                // status.
                if (roomName == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (roomNumber == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (roomDataParameters != ResultStatus.kOk)
                {
                    return roomDataParameters;
                }
                // A failed level lookup or a null level stops the method before any cell is
                // written, so the row's cells stay as they were.
                ResultStatus level = Jalranix.RrxUtils.RrxUtil.getLevel(mRoomGroup, true, ref level1);
                if (level != ResultStatus.kOk)
                {
                    return level;
                }
                if (level1 == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                properties.getPropertyArray(ref rrxPropertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropGroup));
                if (rrxPropertyArray != null)
                {
                    // The checkbox gets mbSelected. The string cells then get, in order, the
                    // number, the name in the description column, and the level's name.
                    rrxPropertyParameter.setValue(mbSelected, bAdd, false, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropSelected), rrxPropertyArray, rrxPropertyParameter);
                    rrxPropertyParameter.setStringValue(roomNumber, bAdd, true, false);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropNumber), rrxPropertyArray, rrxPropertyParameter);
                    rrxPropertyParameter.setStringValue(roomName, bAdd, true, false);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropDescription), rrxPropertyArray, rrxPropertyParameter);
                    rrxPropertyParameter.setStringValue(level1.Name, bAdd, true, false);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropLevel), rrxPropertyArray, rrxPropertyParameter);
                }
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Only the checkbox is read back, and the three text cells are never copied into the
        /// element. The method returns kOk even when the group array is not found, and mbSelected
        /// then keeps its old value.
        /// </summary>
        public virtual ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
        {
            RrxPropertyArray rrxPropertyArray = null;
            if (properties == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (mRoomGroup == null)
            {
                return ResultStatus.kInvalidInput;
            }
            properties.beginGettingData(this);
            properties.getPropertyArray(ref rrxPropertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropGroup));
            if (rrxPropertyArray != null)
            {
                RrxPropertyCheckBox.getPropertyValue(ref this.mbSelected, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropSelected), rrxPropertyArray);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Any non-null modification is accepted, and nothing else happens to this row.
        /// </summary>
        public virtual ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            return propertyModified == null ? ResultStatus.kInvalidInput : ResultStatus.kOk;
        }

        public virtual ResultStatus highlight(object obj)
        {
            return ResultStatus.kFileNotFound;
        }

        /// <summary>
        /// Returns null in four cases: a null collection, an empty collection, a missing group, or
        /// a Selected entry that is not a checkbox.
        /// </summary>
        public static RrxPropertyCheckBox getPropertyRoomGroupSelected(RrxPropertyArrayArray propertyArrayArray)
        {
            RrxPropertyArray RrxGroupSelectionPropertyArray = null;
            if (propertyArrayArray == null)
            {
                return null;
            }
            if (propertyArrayArray.size() == 0)
            {
                return null;
            }
            propertyArrayArray.getPropertyArray(ref RrxGroupSelectionPropertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropGroup));
            if (RrxGroupSelectionPropertyArray == null)
            {
                return null;
            }
            return RrxGroupSelectionPropertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomGroupSelection_PropSelected)) as RrxPropertyCheckBox;
        }
        /// <summary>
        /// The resource manager is fetched before the input checks, and any missing piece returns
        /// kInvalidInput. A successful call replaces the grid's existing ContextMenuStrip with a
        /// new one holding a single Highlight item, so every createProperties call rebuilds the
        /// menu.
        /// </summary>
        public ResultStatus createContextMenu(RrxPropertyArrayArray propertyArrayArray)
        {
            RrxResourceManager resourceManager = RrxDataManagers.RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);

            if (propertyArrayArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (propertyArrayArray.DataGridView == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            RrxIUiContextMenu rrxIUiContextMenu = propertyArrayArray.DataGridView as RrxIUiContextMenu;
            if (rrxIUiContextMenu == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            if (contextMenuStrip == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The Highlight item uses the image at index 0 of the property collection.
            RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIUiContextMenu, resourceManager.getString("MenuItem_Highlight"), MenuItems.kHighlight, propertyArrayArray.getImageForIndex(0));
            propertyArrayArray.DataGridView.ContextMenuStrip = contextMenuStrip;
            return ResultStatus.kOk;
        }

        public Autodesk.Revit.DB.Element RoomGroup
        {
            get
            {
                return this.mRoomGroup;
            }
            set
            {
                this.mRoomGroup = value;
            }
        }
        /// <summary>
        /// The MarshalAs attributes marshal the flag as a one-byte bool at interop boundaries, to
        /// match the bool parameters elsewhere in the class.
        /// </summary>
        public bool Selected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbSelected;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbSelected = value;
            }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                releaseResources();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// This is a shared default instance with no element and an unchecked box. Until RoomGroup
        /// is set on it, its id and comparisons return -10.
        /// </summary>
        public static RrxRoomGroupSelectionData mDefaultData = new RrxRoomGroupSelectionData();
    }
}
