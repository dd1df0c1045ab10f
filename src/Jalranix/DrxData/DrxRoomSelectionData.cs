/*
 * Wraps one Revit Room and a selected flag so they can be shown and edited as a row group in a
 * property grid through the DrxIDataProperties methods. createProperties builds the group (a
 * checkbox and four text rows) and attaches a Highlight context menu to the grid. setDataToDialog
 * fills those rows from the room, and getDataFromDialog copies only the checkbox back into the
 * flag. The group and rows are found again by their resource-string labels, so createProperties
 * must run before the set and get methods; if the group is missing, they return kOk without doing
 * anything. CompareTo and getDataId identify entries by the room's integer element id.
 */
using System;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;
using Jalranix.DrxData.DrxProperties;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.DrxData
{
    // Room Selection Data
    public class DrxRoomSelectionData : DrxIDataProperties, IDisposable
    {
        /// <summary>
        /// Most members return kInvalidInput or -10 while this is null, so a room must be assigned
        /// through the Room property before the dialog or comparison methods do useful work.
        /// </summary>
        private Room mRoom;
        /// <summary>
        /// Shown in the checkbox row; only getDataFromDialog or the Selected setter change it after
        /// construction.
        /// </summary>
        private bool mbSelected;

        //=======================================================
        // Constructors/Destructor
        //=======================================================
        public DrxRoomSelectionData()
        {
            // Initialise variables
            mRoom     = null;
            mbSelected = false;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // releaseResources runs only on the disposing path, and its body is empty.
            if (disposing)
            {
                releaseResources();
            }
        }

        //=======================================================
        // DrxIDataProperties implementation
        //=======================================================
        public virtual int CompareTo(object obj, int context)
        {
            int i = context;

            // Only context -1 is handled, by delegating to the one-argument CompareTo; every other
            // context gives -10.
            switch (i)
            {
                case -1: // AppSpecific
                    return(CompareTo(obj));
                default:
                    return(-10);
            }
        }

        /// <summary>
        /// Entries are ordered by room element id: for ids 100 and 250, int.CompareTo gives a
        /// negative result.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            Room element = this.mRoom;

            // -10 is returned whenever this entry or the other DrxRoomSelectionData has no room.
            if (element == null)
            {
                return(-10);
            }

            if (obj is DrxRoomSelectionData data)
            {
                if (data.mRoom == null)
                {
                    return(-10);
                }

                Element room = data.mRoom;
                int id         = element.Id.IntegerValue;

                return(id.CompareTo(room.Id.IntegerValue));
            }
            else
            {
                // Any object that is not a DrxRoomSelectionData is compared by DrxUtil.compare,
                // with the result cast to int.
                return((int)DrxUtil.compare(element, obj));
            }
        }

        public virtual object getDataId(int context)
        {
            // The context argument is ignored; the result is the boxed integer element id, or -10
            // without a room.
            Room element = this.mRoom;

            if (element == null)
            {
                return(-10);
            }

            return((int)element.Id.IntegerValue);
        }

        public virtual object createNew()
        {
            return(null);
        }

        public virtual void copyFrom(object obj, int context)
        {
        }

        public virtual ResultStatus createProperties(DrxPropertiesContext context)
        {
            if (context == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            DrxPropertyArrayArray drxPropertyArrayArray = context.Properties;

            if (drxPropertyArrayArray == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            // The group name and row labels come from the kDrxBase resource manager, and
            // setDataToDialog, getDataFromDialog and getPropertyRoomSelected look them up by these
            // same strings, so the keys must stay in step.
            DrxResourceManager drxResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            if (drxResourceManager == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            // The context menu is attached before the group exists, and its status is not checked,
            // so a grid that lacks a context-menu handler still gets its rows.
            createContextMenu(drxPropertyArrayArray);

            DrxPropertyArray drxPropertyArray = null;
            ResultStatus     resultStatus     = drxPropertyArrayArray.createPropertyArray(ref drxPropertyArray, drxResourceManager.getString("RoomSelectionData_PropGroup"), 0);

            // Rows are added only if createPropertyArray produced an array; the checkbox at index
            // 0 is created with true and the four text rows with false. The method returns
            // createPropertyArray's status, not the status of the row calls.
            if (drxPropertyArray != null)
            {
                DrxPropertyCheckBox.createProperty(drxResourceManager.getString("RoomSelectionData_PropSelected"),    drxPropertyArray, 0, true);
                DrxPropertyString.createProperty(drxResourceManager.getString("RoomSelectionData_PropRoomNumber"),    drxPropertyArray, 1, false);
                DrxPropertyString.createProperty(drxResourceManager.getString("RoomSelectionData_PropRoomName"),      drxPropertyArray, 2, false);
                DrxPropertyString.createProperty(drxResourceManager.getString("RoomSelectionData_PropRoomLevel"),     drxPropertyArray, 3, false);
                DrxPropertyString.createProperty(drxResourceManager.getString("RoomSelectionData_PropRoomPhase"),     drxPropertyArray, 4, false);
            }

            return(resultStatus);
        }

        public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            // Check inputs
            using (DrxPropertyParameters drxPropertyParameters = new DrxPropertyParameters())
            {
                if (context == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                DrxPropertyArrayArray drxPropertyArrayArray = context.Properties;
                bool addContext = context.Add;

                if (drxPropertyArrayArray == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                if (mRoom == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                DrxResourceManager drxResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

                if (drxResourceManager == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                // Tell the arrayArray object that a new set of data is about to be entered
                drxPropertyArrayArray.beginSetingData(this, context.Add);

                // Find the array
                DrxPropertyArray arr = null;
                drxPropertyArrayArray.getPropertyArray(ref arr, drxResourceManager.getString("RoomSelectionData_PropGroup"));

                if (arr == null)
                {
                    return(ResultStatus.kOk);
                }

                // Selected
                drxPropertyParameters.setValue((object)this.mbSelected, addContext, false, false, null);
                // The same parameter object is reused for each row, so each row's value is set on
                // it just before that row is written.
                DrxPropertyBase.setPropertyValue(drxResourceManager.getString("RoomSelectionData_PropSelected"), arr, drxPropertyParameters);

                // Room Number
                drxPropertyParameters.setStringValue(mRoom.Number, addContext, true, false);
                DrxPropertyBase.setPropertyValue(drxResourceManager.getString("RoomSelectionData_PropRoomNumber"), arr, drxPropertyParameters);

                // Room Name
                string name = null;
                // The room name is read through the parameters manager rather than Room.Name.
                DrxParametersManager.instance().getParameterRoomName((Element)mRoom, ref name);
                DrxRoomManagerBase drxRoomManager     = DrxRoomManagerBase.instanceBase();
                RoomState drxRoomState                = drxRoomManager.getRoomState(this.mRoom);

                // Update Name for Fantasy or Redundant Rooms
                if ((drxRoomState == RoomState.kRedundant) || (drxRoomState == RoomState.kNotPlaced))
                {
                    DrxRoomManagerBase.instanceBase();

                    name += " (" + (DrxRoomManagerBase.getRoomStateName(drxRoomState) + ")");
                }

                drxPropertyParameters.setStringValue(name, addContext, true, false);
                DrxPropertyBase.setPropertyValue(drxResourceManager.getString("RoomSelectionData_PropRoomName"), arr, drxPropertyParameters);

                // Room Level
                drxPropertyParameters.setStringValue(mRoom.Level.Name, addContext, true, false);
                DrxPropertyBase.setPropertyValue(drxResourceManager.getString("RoomSelectionData_PropRoomLevel"), arr, drxPropertyParameters);

                // Room Phase
                BuiltInParameter drxPhaseId = BuiltInParameter.ROOM_PHASE;
                // The phase is stored as an element id in the ROOM_PHASE parameter and resolved to
                // its element for the name. If either lookup fails, kInvalidInput is returned
                // after the first four rows have already been written.
                Parameter drxPhaseParameter = mRoom.get_Parameter(drxPhaseId);

                if (drxPhaseParameter == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                Element drxPhaseElement = DrxElementId.getElement(drxPhaseParameter.AsElementId());

                if (drxPhaseElement == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                drxPropertyParameters.setStringValue(drxPhaseElement.Name, addContext, true, false);
                DrxPropertyBase.setPropertyValue(drxResourceManager.getString("RoomSelectionData_PropRoomPhase"), arr, drxPropertyParameters);
            }

            return(ResultStatus.kOk);
        }

        public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            using (DrxHandle drxHandle = new DrxHandle(true))
            {
                // The DrxHandle is disposed on every return path of this block.
                if (context == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                DrxPropertyArrayArray drxPropertyArrayArray = context.Properties;

                if (drxPropertyArrayArray == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                if (mRoom == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                DrxResourceManager drxResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

                if (drxResourceManager == null)
                {
                    return(ResultStatus.kInvalidInput);
                }

                // Tell the arrayArray object that a new set of data is about to be entered
                drxPropertyArrayArray.beginGettingData(this);

                DrxPropertyArray arr = null;

                drxPropertyArrayArray.getPropertyArray(ref arr, drxResourceManager.getString("RoomSelectionData_PropGroup"));
                if (arr == null)
                {
                    return(ResultStatus.kOk);
                }

                // Selected
                DrxPropertyCheckBox.getPropertyValue(ref this.mbSelected, drxResourceManager.getString("RoomSelectionData_PropSelected"), arr);
            }

            return(ResultStatus.kOk);
        }

        public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            // Any non-null modification is accepted without further action.
            ResultStatus resultStatus = (propertyModified != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;

            return(resultStatus);
        }

        //================================================
        // public methods
        //================================================
        public static DrxPropertyCheckBox getPropertyRoomSelected(DrxPropertyArrayArray propertyArrayArray)
        {
            // Finds the checkbox row of a grid built by createProperties. Returns null for a null
            // or empty collection, a missing resource manager, a missing group, or a row that is
            // not a DrxPropertyCheckBox.
            if (propertyArrayArray == null)
            {
                return(null);
            }

            DrxResourceManager drxResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            if (drxResourceManager == null)
            {
                return(null);
            }

            if (propertyArrayArray.size() == 0)
            {
                return(null);
            }

            DrxPropertyArray arr = null;

            propertyArrayArray.getPropertyArray(ref arr, drxResourceManager.getString("RoomSelectionData_PropGroup"));

            if (arr == null)
            {
                return(null);
            }

            object prop                    = arr.get(drxResourceManager.getString("RoomSelectionData_PropSelected"));
            DrxPropertyCheckBox checkBox = prop as DrxPropertyCheckBox;

            return(checkBox);
        }

        public ResultStatus createContextMenu(DrxPropertyArrayArray propertyArrayArray)
        {
            // Check inputs
            DrxResourceManager rsrcManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            if (propertyArrayArray == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            if (propertyArrayArray.DataGridView == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            if (rsrcManager == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            // The grid itself must implement DrxIUiContextMenu; it is passed to addMenuItem with
            // MenuItems.kHighlight, and if the grid does not implement it, no menu is attached.
            DrxIUiContextMenu propArrIder = propertyArrayArray.DataGridView as DrxIUiContextMenu;

            if (propArrIder == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            // Create a popup menu
            System.Windows.Forms.ContextMenuStrip  popupMenu = new System.Windows.Forms.ContextMenuStrip();

            if (popupMenu == null)
            {
                return(ResultStatus.kInvalidInput);
            }

            // Highlight
            DrxUiMenuItem.addMenuItem(popupMenu, propArrIder, rsrcManager.getString("MenuItem_Highlight"), MenuItems.kHighlight);

            // Attach to the dialog
            propertyArrayArray.DataGridView.ContextMenuStrip = popupMenu;

            return(ResultStatus.kOk);
        }

        //================================================
        // control properties
        //================================================
        public Room Room
        {
            get{return(mRoom);}
            // No validation is done; a new room changes the id used by CompareTo and getDataId.
            set{mRoom = value;}
        }

        public System.Boolean
            Selected
        {
            // The U1 attributes marshal the flag as a one-byte boolean when the accessors are used
            // across interop.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get{return(mbSelected);}
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set{mbSelected = value;}
        }

        //================================================
        // private methods
        //================================================
        public void Dispose()
        {
            // The disposing path is run first, then finalization is suppressed.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void releaseResources()
        {
        }

        // public variables
        public static DrxRoomSelectionData mDefaultData = new DrxRoomSelectionData();
    }
}
