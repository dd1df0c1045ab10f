/*
 * Runs a dialog where the user picks rooms and room groups, each listed with a check column in its
 * own property grid, and writes the picks back into a RrxRoomQuantitySelectionData.
 * setDataToDialog fills both grids from the materials manager and sets the button states, and
 * getDataFromDialog rebuilds the data's Rooms and RoomGroups lists from the rows left checked.
 * Checking a group row checks or unchecks every room among that group's members through
 * toggleGroupRooms. While rooms are toggled in code, mbUpdatingUi is true, so the grid events
 * raised meanwhile are ignored. Highlight requests first set bHighlightRooms, which doHighlight
 * reads to choose the grid whose selected rows it shows.
 */
namespace Jalranix.RrxUi
{
    using System;

    using Jalranix.RrxUtils;

    using Autodesk.Revit.DB;

    public partial class RrxUiRoomSelection : RrxUiDialog, Jalranix.RrxData.RrxProperties.RrxIDataPropertiesEditor
    {
        /// <summary>
        /// Rooms and room groups to select, each in its own property grid.
        /// </summary>
        public RrxUiRoomSelection(RrxIFormatQuantityData prompt)
            : base("RoomSelection", prompt)
        {
            // If building the controls or setting up validation throws, the half-built form is
            // disposed, which releases its component container, before the exception is passed on
            // to the caller.
            try
            {
                InitializeComponent();
                initValidation(OK, Cancel, Help);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Does nothing unless mData is a RrxRoomQuantitySelectionData. mbUpdatingUi stays true
        /// while both grids are filled, so the cell events raised by grid init do not toggle rooms
        /// or recount.
        /// </summary>
        public override void setDataToDialog()
        {
            Jalranix.RrxData.RrxRoomQuantitySelectionData data = mData as Jalranix.RrxData.RrxRoomQuantitySelectionData;
            if (data != null)
            {
                // Registers this form as the current dialog, so task dialogs raised from the
                // highlight buttons use it; the FormClosed handler clears it again.
                RrxUiManager.instance().setCurrentDialog(this);
                
                mbUpdatingUi = true;
                Jalranix.RrxDataManagers.RrxMaterialsManager.instance().getMaterialStyleNames();
                // rooms
                Jalranix.RrxData.RrxRoomMaterialStyleDataArray roomData = new Jalranix.RrxData.RrxRoomMaterialStyleDataArray();
                mRoomSelectionData = roomData;
                if (roomData != null)
                {
                    // Fills the room array with kRoomSelection entries, passing data.Rooms along.
                    // grdRooms is then built from that array, so the fill must come first.
                    Jalranix.RrxDataManagers.RrxMaterialsManager.instance().getAllRoomMaterialStyleData(mRoomSelectionData,
                        Jalranix.RrxData.RrxRoomMaterialStyleData.EStatus.kRoomSelection, data.Rooms);
                    grdRooms.init(mRoomSelectionData);
                    // The highlight button needs at least one room row; with an empty array it is
                    // disabled.
                    if (0 >= mRoomSelectionData.size())
                    {
                        btnRoomsHighlight.Enabled = false;
                    }
                    else
                    {
                        btnRoomsHighlight.Enabled = true;
                    }
                    // The check box mirrors AddAllNewRoomsToSelection and is copied back unchanged
                    // in getDataFromDialog.
                    checkBoxAll.Checked = data.AddAllNewRoomsToSelection;
                    // room groups
                    RrxArray roomGroupData = new RrxArray();
                    mRoomGroupSelectionData = roomGroupData;
                    if (roomGroupData != null)
                    {
                        Jalranix.RrxDataManagers.RrxMaterialsManager.instance().getAllRoomGroupSelectionData(mRoomGroupSelectionData,
                            data.RoomGroups);
                        // The default data is set on the group array before grdGroups.init is
                        // called on it.
                        mRoomGroupSelectionData.DefaultData = Jalranix.RrxData.RrxRoomGroupSelectionData.mDefaultData;
                        grdGroups.init(mRoomGroupSelectionData);
                        if (0 >= mRoomGroupSelectionData.size())
                        {
                            btnGroupsHighlight.Enabled = false;
                        }
                        else
                        {
                            btnGroupsHighlight.Enabled = true;
                        }

                        // No redraw is needed here because the grids were just built. These calls
                        // set the Check None, Check All and Invert buttons and the count labels.
                        // For example, 5 rooms with none checked gives Check None disabled and
                        // Check All and Invert enabled.
                        updateRoomButtons(false);
                        updateGroupButtons(false);
                        mbUpdatingUi = false;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Does nothing unless mData is a RrxRoomQuantitySelectionData. Edited cell values are
        /// first pushed back into the data objects, then each list is cleared and refilled, so a
        /// row the user unchecked drops out instead of staying in the list.
        /// </summary>
        public override void getDataFromDialog()
        {
            Jalranix.RrxData.RrxRoomQuantitySelectionData data = mData as Jalranix.RrxData.RrxRoomQuantitySelectionData;
            if (data != null)
            {
                if (mRoomSelectionData != null)
                {
                    grdRooms.PropertyArrayArray.getDataFromDialog(mRoomSelectionData);

                    data.Rooms.Clear();
                    for (int i = 0; i < mRoomSelectionData.size(); i++)
                    {
                        Jalranix.RrxData.RrxRoomMaterialStyleData roomData = mRoomSelectionData.getAt(i) as Jalranix.RrxData.RrxRoomMaterialStyleData;
                        if (roomData != null && roomData.Selected == true)
                        {
                            data.Rooms.Append(roomData.Room);
                        }
                    }

                    data.AddAllNewRoomsToSelection = checkBoxAll.Checked;

                    // Group results are written only inside the room branch, so RoomGroups is left
                    // as it was whenever mRoomSelectionData is null.
                    RrxArray groupData = mRoomGroupSelectionData;
                    if (groupData != null)
                    {
                        grdGroups.PropertyArrayArray.getDataFromDialog(groupData);

                        data.RoomGroups.Clear();
                        for (int i = 0; i < mRoomGroupSelectionData.size(); i++)
                        {
                            Jalranix.RrxData.RrxRoomGroupSelectionData groupDataReal = mRoomGroupSelectionData.getAt(i) as Jalranix.RrxData.RrxRoomGroupSelectionData;
                            if (groupDataReal != null && groupDataReal.Selected == true)
                            {
                                data.RoomGroups.Append(groupDataReal.RoomGroup);
                            }
                        }
                    }
                }
            }
            return;
        }

        public override void dialogShown()
        {
            return;
        }

        /// <summary>
        /// helpFileName is set even when the resource string is null, but helpPage is set only when
        /// a file name was found. If there is no resource manager, both refs keep their incoming
        /// values.
        /// </summary>
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            Jalranix.RrxDataManagers.RrxResourceManager resourceMgr = Jalranix.RrxDataManagers.RrxResourceManagerProvider.getResourceManager(Jalranix.RrxEnums.Modules.kRrxBase);
            if (resourceMgr != null)
            {
                string helpFile = resourceMgr.getString("Help_FileName");
                helpFileName = helpFile;
                if (helpFile != null)
                {
                    string _helpPage = resourceMgr.getString("Help_CalculationTypeRoomSelection");
                    helpPage = _helpPage;
                }
            }
            return;
        }

        /// <summary>
        /// Hands both grids and the splitter to the window state, so their layout is saved with it.
        /// </summary>
        public override void addControlsToWindowState()
        {
            mWindowState.AddControlForAutoSave(grdRooms);
            mWindowState.AddControlForAutoSave(grdGroups);
            mWindowState.AddControlForAutoSave(spltRangeOfEvaluation);

            return;
        }

        /// <summary>
        /// Highlights only the rows selected in the chosen grid, not the checked ones. For groups,
        /// the group element's own id is sent, not its member rooms. The using block disposes the
        /// context once the highlight call returns.
        /// </summary>
        public override void doHighlight(Object obj)
        {
            using (Jalranix.RrxData.RrxHighlightContext hcontext = new Jalranix.RrxData.RrxHighlightContext())
            {
                if (bHighlightRooms == true)
                {
                    if(mRoomSelectionData != null)
                    {
                        Jalranix.RrxData.RrxRoomMaterialStyleDataArray selData = new Jalranix.RrxData.RrxRoomMaterialStyleDataArray();
                        // get the selected fields
                        grdRooms.getSelectedData(mRoomSelectionData, selData);

                        // add the selected fields to the highlight context.
                        Jalranix.RrxData.RrxSelectionData selectionData = new Jalranix.RrxData.RrxSelectionData(hcontext);

                        for (int i = 0; i < selData.size(); i++)
                        {
                            Jalranix.RrxData.RrxRoomMaterialStyleData data = selData.getAt(i) as Jalranix.RrxData.RrxRoomMaterialStyleData;
                            if (data != null && data.Room != null)
                            {
                                selectionData.ElementIds.add(data.Room.Id);
                            }
                        }
                        // add the selection data set.
                        hcontext.SelectionData.Add(selectionData);
                    }
                }
                else
                {
                    if (mRoomGroupSelectionData != null)
                    {
                        RrxArray selData = new RrxArray();
                        // get the selected fields
                        grdGroups.getSelectedData(mRoomGroupSelectionData, selData);

                        // add the selected fields to the highlight context.
                        Jalranix.RrxData.RrxSelectionData selectionData = new Jalranix.RrxData.RrxSelectionData(hcontext);

                        for (int i = 0; i < selData.size(); i++)
                        {
                            Jalranix.RrxData.RrxRoomGroupSelectionData data = selData.getAt(i) as Jalranix.RrxData.RrxRoomGroupSelectionData;
                            if (data != null && data.RoomGroup != null)
                            {
                                selectionData.ElementIds.add(data.RoomGroup.Id);
                            }
                        }
                        // add the selection data set.
                        hcontext.SelectionData.Add(selectionData);
                    }
                }

                // Nothing is sent to highlight when no element id was collected, for example when
                // every selected row lacks its element.
                if (hcontext.hasSelection())
                {
                    // The highlight is tied to the current context's view and drawn with the area
                    // method at hatch density 9, with no view visibility check.
                    hcontext.ViewId.setElement(RrxContext.currentContext().view());
                    hcontext.HighlightMethod = Jalranix.RrxEnums.HighlightMethod.kArea;
                    hcontext.HatchDetailLevel = Jalranix.RrxEnums.HatchDetailLevel.kHatchDensity9;
                    hcontext.CheckViewVisibility = false; 
                    // do the highlight.
                    RrxPrompt.highlight(hcontext);
                }
            }

            return;
        }

        /// <summary>
        /// No selection step is done here; the method returns at once.
        /// </summary>
        public override void doSelection()
        {
            return;
        }

        public override void subdialogClosed(RrxUiDialog dlg, System.Windows.Forms.DialogResult res)
        {
            return;
        }

        #region PROPERTIES_EDITOR
        /// <summary>
        /// Props all controls to get the data.
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>status</returns>
        public virtual Jalranix.RrxEnums.ResultStatus getCurrentData(ref Jalranix.RrxData.RrxProperties.RrxIDataProperties data)
        {
            // The dialog supplies no current data to property controls and reports kFail for every
            // call.
            return Jalranix.RrxEnums.ResultStatus.kFail;
        }

        /// <summary>
        /// start a sub dialog give the value.
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>status</returns>
        public virtual Jalranix.RrxEnums.ResultStatus startSubdialog(Object value)
        {
            // No sub-dialog is started from a value; every call returns kFail.
            return Jalranix.RrxEnums.ResultStatus.kFail;
        }

        /// <summary>
        /// handle the events raised from the controls within the property grid view.
        /// </summary>
        /// <param name="ctrl">ctrl</param>
        /// <param name="obj">obj</param>
        /// <param name="propEvent">event</param>
        /// <param name="result">result</param>
        /// <returns>status</returns>
        public virtual Jalranix.RrxEnums.ResultStatus onPropertyEvent(
            System.Windows.Forms.Control ctrl, 
            Object obj, 
            Jalranix.RrxEnums.PropertyEvent propEvent, 
            ref Object result)
        {

            // Only a kPropertyModified event whose object is the kHighlight menu item starts a
            // highlight. Any control other than grdRooms, checked by name, selects the group grid.
            // Every event returns kOk.
            if (Jalranix.RrxEnums.PropertyEvent.kPropertyModified == propEvent)
            {
                if ((Jalranix.RrxEnums.MenuItems)obj == Jalranix.RrxEnums.MenuItems.kHighlight)
                {
                    if (ctrl.Name == grdRooms.Name) bHighlightRooms = true;
                    else bHighlightRooms = false;

                    startHighlight();
                }
            }
            
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// get the sub data array.
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="dataArr">dataArr</param>
        /// <returns>status</returns>
        public virtual Jalranix.RrxEnums.ResultStatus getSubDataArray(Jalranix.RrxData.RrxProperties.RrxIDataProperties data, ref RrxArray dataArr)
        {
            // Neither grid has sub data, so dataArr is always returned as null.
            dataArr = null;
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }
        #endregion
    
       #region EVENT_HANDLERS
        /// <summary>
        /// Ignored while mbUpdatingUi is true. The toggle loops set it, so cells changed in code do
        /// not start another cascade. Only a cell end-edit in the "selected" column counts. A room
        /// edit just refreshes the room buttons. A group edit also applies the new check state to
        /// each member room and then refreshes both button sets.
        /// </summary>
        public override void onPropertyGridViewEvent(RrxUiPropertyGridView propertyGridView, Object data, Jalranix.RrxEnums.ControlEvent @event)
        {
            // property variable to check if data has been changed or not
            Jalranix.RrxData.RrxProperties.RrxPropertyBase lProp = data as Jalranix.RrxData.RrxProperties.RrxPropertyBase;

            // make sure the proper data is received
            if (null != propertyGridView && null != lProp && false == mbUpdatingUi)
            {
                if (Jalranix.RrxEnums.ControlEvent.kPropertyGridViewCellEndEdit == @event)
                {
                    if (propertyGridView.Name == grdRooms.Name)
                    {
                        getSelectedProperty();
                        if (null != mPropertyRoomSelected && lProp.Name == mPropertyRoomSelected.Name)
                        {
                            // update the ui
                            updateRoomButtons(false);
                        }
                    }
                    else if (propertyGridView.Name == grdGroups.Name)
                    {
                        getSelectedProperty();
                        if (null != mPropertyRoomGroupSelected && lProp.Name == mPropertyRoomGroupSelected.Name)
                        {
                            // The checked state is taken from the cell's control, and the group
                            // comes from the grid's current row.
                            bool lbChecked = (bool)mPropertyRoomGroupSelected.getValueFromControl();
                            // get the current selected data
                            Jalranix.RrxData.RrxRoomGroupSelectionData groupData = grdGroups.PropertyArrayArray.getCurrentData(mRoomGroupSelectionData) as Jalranix.RrxData.RrxRoomGroupSelectionData;
                            if (groupData != null)
                            {
                                // The flag is raised around the cascade so that each room cell
                                // changed by toggleGroupRooms does not re-enter this handler.
                                mbUpdatingUi = true;
                                toggleGroupRooms(groupData.RoomGroup, lbChecked);
                                mbUpdatingUi = false;

                                updateRoomButtons(false);
                                updateGroupButtons(false);
                            }
                        }

                    }
                }
            }

            return;
        }
        #endregion

        #region MISC
        #region PROPERTY_GRID_ACCESSORS
        /// <summary>
        /// Finds the check column lazily and counts the values equal to true. If the column cannot
        /// be found, the count is 0, which updateRoomButtons then treats as nothing checked.
        /// </summary>
        protected int getSelectedRoomCount()
        {
            getSelectedProperty();

            if (mPropertyRoomSelected != null)
            {
                return mPropertyRoomSelected.countValues(true);
            }
            return 0;
        }

        /// <summary>
        /// Same as the room count, but for the group check column.
        /// </summary>
        protected int getSelectedRoomGroupCount()
        {
            getSelectedProperty();

            if (mPropertyRoomGroupSelected != null)
            { 
               return mPropertyRoomGroupSelected.countValues(true);
            }
            return 0;

        }
        #endregion

        /// <summary>
        /// A highlight button is enabled only when its grid has rows and is itself enabled. For
        /// example, grdRooms with 3 rows but disabled leaves btnRoomsHighlight disabled.
        /// </summary>
        protected void toggleHighlightButton()
        {
            bool enabled;

            enabled = grdRooms.Rows.Count > 0 ? true : false;
            enabled = grdRooms.Enabled ? enabled : false;
            btnRoomsHighlight.Enabled = enabled;

            enabled = grdGroups.Rows.Count > 0 ? true : false;
            enabled = grdGroups.Enabled ? enabled : false;
            btnGroupsHighlight.Enabled = enabled;

            return;
        }
        #endregion
    }
}
