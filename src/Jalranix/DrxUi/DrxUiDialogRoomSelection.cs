using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxUtils;
using Jalranix.DrxUi;



namespace Jalranix.DrxUi
{
    /// <summary>
    /// Summary description for DrxUiDialogRoomSelection.
    /// </summary>
    public partial class DrxUiDialogRoomSelection : DrxUiDialog, Jalranix.DrxData.DrxProperties.DrxIDataPropertiesEditor
    {
        readonly private DrxElementSortedArray mRooms = null;
        readonly private DrxElementSortedArray mGroups = null;

        // flag which indicates whether we are in the middle of updating the UI
        // (i.e. in a routine which changes values in the property grid view);
        // this flag is set to prevent recursion
        private bool mbUpdatingUi = false;

        // data arrays showing the values shown in the UI;
        // when the user hits 'OK', these are stored in the data array (in getDataFromDialog())
        private DrxRoomSelectionDataArray mRoomSelectionData = null;
        private DrxArray mRoomGroupSelectionData = null;

        // special properties in the two grid views which need special processing
        private DrxPropertyCheckBox mPropertyRoomSelected = null;
        private DrxPropertyCheckBox mPropertyRoomGroupSelected = null;

        private bool bHighlightRooms;
        private Button OK;
        private Button Cancel;
        private ToolTip toolTip;
        private Button Help;
        private SplitContainer spltRangeOfEvaluation;
        private Label label1;
        private Button btnRoomsHighlight;
        private Label lblRooms;
        private Label label2;
        private Button btnGroupsHighlight;
        private Label lblGroups;
        private Button btnRoomsInvert;
        private Button btnRoomsCheckNone;
        private Button btnRoomsCheckAll;
        private Button btnGroupsInvert;
        private Button btnGroupsCheckNone;
        private Button btnGroupsCheckAll;
        private DrxUiPropertyGridView grdGroups;
        private CheckBox chkAutocheckNewRooms;
        private DrxUiPropertyGridView grdRooms;
        private CheckBox chkAutocheckNewRoomGroups;
        private System.ComponentModel.IContainer components;

        ///////////////////////////////////////////////////
        //  method implementation of base-class DrxUiDialog
        /// <summary>
        /// Fill the dialog after it has been constructed using the dialog data member mData here provided
        /// also through overloading of the base-class method empty
        /// </summary>
        ///////////////////////////////////////////////////
        public override void
        setDataToDialog()
        {
            DrxAreaCalculationSelectionData data = mData as DrxAreaCalculationSelectionData;
            if (null != data)
            {
                // we can only have a single active (i.e. non-mdal) dialog at a time, so 
                // we have to let the DrxUiManager know about this
                DrxUiManager.instance().setCurrentDialog(this);

                // This suppresses grid change handling while the grids are filled. It is cleared
                // after the buttons and labels have their first state.
                mbUpdatingUi = true;

                DrxRoomSelectionDataArray roomSelectionData = new DrxRoomSelectionDataArray();
                mRoomSelectionData = roomSelectionData;
                if (null != roomSelectionData)
                {
                    getAllRoomSelectionData(mRoomSelectionData, data.Rooms);

                    // initialize the property grid view; this is not really necessary at this point, but we'll keep it for symmetry
                    // with the other dialogs
                    grdRooms.init(mRoomSelectionData);

                    // With no rooms there is nothing to highlight, so the button starts disabled.
                    if (mRoomSelectionData.size() <= 0)
                        btnRoomsHighlight.Enabled = false;
                    else
                        btnRoomsHighlight.Enabled = true;

                    chkAutocheckNewRooms.Checked = data.AddAllNewRoomsToSelection;
                    chkAutocheckNewRoomGroups.Checked = data.AddAllNewRoomGroupsToSelection;

                    DrxArray roomGroupSelectionData = new DrxArray();
                    mRoomGroupSelectionData = roomGroupSelectionData;
                    if (null != roomGroupSelectionData)
                    {
                        getAllRoomGroupSelectionData(mRoomGroupSelectionData, data.RoomGroups);

                        // set the default object
                        mRoomGroupSelectionData.DefaultData = DrxRoomGroupSelectionData.mDefaultData;

                        // initialize the property grid view; this is not really necessary at this point, but we'll keep it for symmetry
                        // with the other dialogs
                        grdGroups.init(mRoomGroupSelectionData);

                        if (mRoomGroupSelectionData.size() <= 0)
                            btnGroupsHighlight.Enabled = false;
                        else
                            btnGroupsHighlight.Enabled = true;

                        // False means no redraw, since the grids have only just been filled.
                        updateRoomButtons(false);
                        updateGroupButtons(false);
                        mbUpdatingUi = false;
                    }
                }
            }
        }

        /* virtual */ /* DrxUiDialog::getDataFromDialog() */
        //////////////////////////////////////////////////////////////
        //  Fill the dialog's data with values set in dialog controls.
        //  Will be called from this base-class dialog member functions
        //  doHandleOk() and doHandleApply() and finally based on the user's choice of
        //  preseing the 'OK' or 'Apply' button.
        //////////////////////////////////////////////////////////////
        public override void
        getDataFromDialog()
        {
            DrxAreaCalculationSelectionData selectionData = mData as DrxAreaCalculationSelectionData;
            if (null != selectionData)
            {
                // get active room selection
                DrxRoomSelectionDataArray roomSelectionData = mRoomSelectionData;
                if (null != roomSelectionData)
                {
                    // The grid's edited values are copied into the array first, so the Selected
                    // flags read below match what the user sees.
                    grdRooms.PropertyArrayArray.getDataFromDialog(roomSelectionData);

                    // The stored list is rebuilt from scratch, so it holds only the checked
                    // entries, in the order of the array. If nothing is checked, the list ends up
                    // empty.
                    selectionData.Rooms.Clear();

                    // for each room in selection data
                    for (int i = 0, size = mRoomSelectionData.size(); i < size; ++i)
                    {
                        DrxRoomSelectionData roomSelectionDataEntry = mRoomSelectionData.getAt(i) as DrxRoomSelectionData;
                        if (null != roomSelectionDataEntry)
                        {
                            // if the ‘selected’ value is checked then the selection data element will be stored in a list of selected rooms.
                            if (roomSelectionDataEntry.Selected)
                                selectionData.Rooms.Append(roomSelectionDataEntry.Room);
                        }
                    }

                    // The auto-include flags are stored only when the room selection array exists.
                    selectionData.AddAllNewRoomsToSelection = chkAutocheckNewRooms.Checked;
                    selectionData.AddAllNewRoomGroupsToSelection = chkAutocheckNewRoomGroups.Checked;

                    // get active room groups selection
                    DrxArray roomGroupSelectionData = mRoomGroupSelectionData;
                    if (null != roomGroupSelectionData)
                    {
                        // Group edits are copied the same way before the stored group list is
                        // cleared and rebuilt.
                        grdGroups.PropertyArrayArray.getDataFromDialog(roomGroupSelectionData);

                        selectionData.RoomGroups.Clear();

                        // for each room group in selection data
                        for (int i = 0, size = mRoomGroupSelectionData.size(); i < size; ++i)
                        {
                            DrxRoomGroupSelectionData roomGroupSelectionDataEntry = mRoomGroupSelectionData.getAt(i) as DrxRoomGroupSelectionData;
                            if (null != roomGroupSelectionDataEntry)
                            {
                                // if the ‘selected’ value is checked then the selection data element will be stored in a list of selected room groups.
                                if (roomGroupSelectionDataEntry.Selected)
                                    selectionData.RoomGroups.Append(roomGroupSelectionDataEntry.RoomGroup);
                            }
                        }
                    }
                }
            }

        }
        //////////////////////////////////////////////////////////////
        // empty overriding since nothing special to do here
        //////////////////////////////////////////////////////////////
        public override void
        dialogShown()
        {
        }
        //////////////////////////////////////////////////////////////
        //  Provide index-id for dialog help (enables the default
        //  help option: right-click + "what's this?")
        //////////////////////////////////////////////////////////////
        public override void
        getHelpPage(ref string helpFileName, ref string helpPage)
        {
            DrxResourceManager resMan = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null != resMan)
            {
                // test if the fetching was succesful
                helpFileName = resMan.getString("HELP_FILENAME");
                // The help page is looked up only when a help file name was found. Otherwise both
                // strings keep the values they had on entry.
                if (helpFileName != null)
                {
                    helpPage = resMan.getString("HELP_PAGE_AREA_CALCULATION_ROOM_SELECTION");
                }
            }
        }
        public override void addControlsToWindowState()
        {
            // These controls are registered so their layout is saved with the window state,
            // including the position of the splitter.
            mWindowState.AddControlForAutoSave(grdRooms);
            mWindowState.AddControlForAutoSave(grdGroups);
            mWindowState.AddControlForAutoSave(spltRangeOfEvaluation);
        }

        public override void doHighlight()
        {
            DrxResourceManager resMan = DrxResourceManagerProvider.getResourceManager(
                Modules.kAreaCalculationInternational);

            List<ElementId> idsToHighlight = new List<ElementId>();
            // Exactly one grid is highlighted per call, either rooms or groups, as set by the
            // highlight buttons or by the highlight menu entry.
            if (bHighlightRooms)
            {
                DrxRoomSelectionDataArray roomSelectionData = mRoomSelectionData;
                if (null != roomSelectionData)
                {
                    DrxRoomSelectionDataArray rows = new DrxRoomSelectionDataArray();
                    // Only the rows selected in the grid are collected, not the rows whose
                    // checkbox is checked.
                    grdRooms.getSelectedData(roomSelectionData, rows);

                    for (int i = 0, size = rows.size(); i < size; ++i)
                    {
                        DrxRoomSelectionData data = rows.getAt(i) as DrxRoomSelectionData;
                        // fill in highlight list
                        if (null != data && null != data.Room)
                            idsToHighlight.Add(data.Room.Id);
                    }
                }
            }
            else
            {
                DrxArray roomGroupSelectionData = mRoomGroupSelectionData;
                if (null != roomGroupSelectionData)
                {
                    DrxArray rows = new DrxArray();
                    grdGroups.getSelectedData(roomGroupSelectionData, rows);

                    for (int i = 0, size = rows.size(); i < size; ++i)
                    {
                        DrxRoomGroupSelectionData data = rows.getAt(i) as DrxRoomGroupSelectionData;
                        // fill in highlight list
                        if (null != data && null != data.RoomGroup)
                            idsToHighlight.Add(data.RoomGroup.Id);
                    }
                }
            }

            // highlight the collected elements
            if (idsToHighlight.Count >= 1)
                DrxPrompt.highlight(idsToHighlight);
        }

        // empty override since nothing special to do here
        public override void doSelection()
        {
        }

        /* virtual */ /* DrxIDataPropertiesEditor::subdialogClosed() */
        //////////////////////////////////////////////////////////////
        //  Inform the current dialog about the closing of a sub-dialog
        //  and its return code; nothing to do here.
        // 
        //  Input/Output
        // dlg      [I]  The dialog of form instanse which has been closed
        // res      [I]  The return code of the closed form instanse
        //////////////////////////////////////////////////////////////
        public override void subdialogClosed(DrxUiDialog dlg, System.Windows.Forms.DialogResult res) { }

        //////////////////////////////////////////////////////////////
        // Implementation of the DrxIDataPropertiesEditor interface;
        // onPropertyEvent() is called when a value is changed interactively.
        //////////////////////////////////////////////////////////////
        public virtual DrxEnums.ResultStatus getCurrentData(ref DrxIDataProperties data) { return DrxEnums.ResultStatus.kError; }
        public virtual DrxEnums.ResultStatus startSubdialog(object value) { return DrxEnums.ResultStatus.kError; }
        public virtual DrxEnums.ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, DrxEnums.PropertyEvent propEvent, ref object result)
        {
            // Only the highlight menu entry is handled. Every event returns OKAY, including those
            // that are ignored.
            if (propEvent == DrxEnums.PropertyEvent.kMenuItemStart &&
                (DrxEnums.MenuItems)obj == DrxEnums.MenuItems.kHighlight)
            {
                // which grid view is it ?
                if (ctrl.Name == grdRooms.Name)
                    bHighlightRooms = true;
                else
                    bHighlightRooms = false;

                // go into highlight mode
                startHighlight();
            }
            return DrxEnums.ResultStatus.kOk;
        }
        public virtual DrxEnums.ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr) { dataArr = null; return DrxEnums.ResultStatus.kOk; }

        // event handler for any event of the property-grid implementation
        public override void onPropertyGridViewEvent(DrxUiPropertyGridView propertyGridView, object data, DrxEnums.ControlEvent @event)
        {
            DrxPropertyBase property = data as DrxPropertyBase;
            if (null != propertyGridView && null != property)
            {
                // Changes made while mbUpdatingUi is set come from code, such as a group toggling
                // its rooms, and are ignored here.
                if (!mbUpdatingUi)
                {
                    // we are not in the middle of updating the UI and one of the checkboxes has really been changed by the user, so

                    if (@event == DrxEnums.ControlEvent.kPropertyGridViewCellEndEdit)
                    {
                        // The two grids are told apart by their control names, so each grid needs
                        // a distinct Name.
                        if (propertyGridView.Name == grdRooms.Name)
                        {
                            // if we haven't done already so, find the special property for this grid view
                            getSelectedProperty();

                            if (mPropertyRoomSelected != null && property.Name == mPropertyRoomSelected.Name)
                            {
                                // a checkbox for 'selected' has been changed on the display
                                updateRoomButtons(false);
                            }
                        }
                        else if (propertyGridView.Name == grdGroups.Name)
                        {
                            // if we haven't done already so, find the special property for this grid view
                            getSelectedProperty();

                            // The checkbox is recognised by its property name. The cached property
                            // is looked up first, so it is null only if the grid has no such
                            // property.
                            if (mPropertyRoomGroupSelected != null && property.Name == mPropertyRoomGroupSelected.Name)
                            {
                                // a checkbox for 'selected' has been changed on the display
                                bool newValue = (bool)mPropertyRoomGroupSelected.getValueFromControl();

                                // get the checked row in the grid view
                                DrxRoomGroupSelectionData groupSelData = grdGroups.PropertyArrayArray.getCurrentData(mRoomGroupSelectionData) as DrxRoomGroupSelectionData;
                                if (null != groupSelData)
                                {
                                    // The flag stops the room checkboxes that toggleGroupRooms
                                    // changes from coming back through this handler as user edits.
                                    // It is cleared before the button updates so those updates see
                                    // the new room state.
                                    mbUpdatingUi = true;
                                    toggleGroupRooms(groupSelData.RoomGroup, newValue);
                                    mbUpdatingUi = false;
                                    updateRoomButtons(false);
                                    updateGroupButtons(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        //////////////////////////////////////////////////////////////
        //  Returns the number of selected room marker properties.
        //////////////////////////////////////////////////////////////
        protected int getSelectedRoomCount()
        {
            getSelectedProperty();
            // The count is 0 when the room grid has no selected property.
            if (mPropertyRoomSelected != null)
                return mPropertyRoomSelected.countValues(true);
            else
                return 0;
        }

        //////////////////////////////////////////////////////////////
        //  Returns the number of selected room marker group properties.
        //////////////////////////////////////////////////////////////
        protected int getSelectedRoomGroupCount()
        {
            getSelectedProperty();
            // The count is 0 when the group grid has no selected property.
            if (mPropertyRoomGroupSelected != null)
                return mPropertyRoomGroupSelected.countValues(true);
            else
                return 0;
        }

        //////////////////////////////////////////////////////////////
        //  Toggle enabled state of room marker and room marker group highlight button.
        //////////////////////////////////////////////////////////////
        protected void toggleHighlightButton()
        {
            //  Room marker
            bool bEnable = grdRooms.Rows.Count > 0 && grdRooms.Enabled ? true : false;
            // A highlight button is enabled only when its grid has rows and is itself enabled.
            btnRoomsHighlight.Enabled = bEnable;

            //  Room marker group
            bEnable = grdGroups.Rows.Count > 0 && grdGroups.Enabled ? true : false;
            btnGroupsHighlight.Enabled = bEnable;
        }

        void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrxUiDialogRoomSelection));
            OK = new System.Windows.Forms.Button();
            Cancel = new System.Windows.Forms.Button();
            toolTip = new System.Windows.Forms.ToolTip(components);
            btnGroupsHighlight = new System.Windows.Forms.Button();
            btnRoomsHighlight = new System.Windows.Forms.Button();
            Help = new System.Windows.Forms.Button();
            spltRangeOfEvaluation = new System.Windows.Forms.SplitContainer();
            btnRoomsCheckNone = new System.Windows.Forms.Button();
            chkAutocheckNewRooms = new System.Windows.Forms.CheckBox();
            btnRoomsCheckAll = new System.Windows.Forms.Button();
            btnRoomsInvert = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            lblRooms = new System.Windows.Forms.Label();
            grdRooms = new DrxUiPropertyGridView();
            chkAutocheckNewRoomGroups = new System.Windows.Forms.CheckBox();
            btnGroupsInvert = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            btnGroupsCheckNone = new System.Windows.Forms.Button();
            btnGroupsCheckAll = new System.Windows.Forms.Button();
            lblGroups = new System.Windows.Forms.Label();
            grdGroups = new DrxUiPropertyGridView();
            spltRangeOfEvaluation.Panel1.SuspendLayout();
            spltRangeOfEvaluation.Panel2.SuspendLayout();
            spltRangeOfEvaluation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(grdRooms)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grdGroups)).BeginInit();
            SuspendLayout();
            // 
            // OK
            // 
            resources.ApplyResources(OK, "OK");
            OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            OK.Name = "OK";
            OK.UseVisualStyleBackColor = true;
            // 
            // Cancel
            // 
            resources.ApplyResources(Cancel, "Cancel");
            Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Cancel.Name = "Cancel";
            Cancel.UseVisualStyleBackColor = true;
            // 
            // btnGroupsHighlight
            // 
            btnGroupsHighlight.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(btnGroupsHighlight, "btnGroupsHighlight");
            btnGroupsHighlight.Name = "btnGroupsHighlight";
            btnGroupsHighlight.TabStop = false;
            toolTip.SetToolTip(btnGroupsHighlight, resources.GetString("btnGroupsHighlight.ToolTip"));
            btnGroupsHighlight.UseVisualStyleBackColor = true;
            btnGroupsHighlight.Click += new System.EventHandler(btnGroupsHighlight_Click);
            // 
            // btnRoomsHighlight
            // 
            btnRoomsHighlight.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(btnRoomsHighlight, "btnRoomsHighlight");
            btnRoomsHighlight.Name = "btnRoomsHighlight";
            btnRoomsHighlight.TabStop = false;
            toolTip.SetToolTip(btnRoomsHighlight, resources.GetString("btnRoomsHighlight.ToolTip"));
            btnRoomsHighlight.UseVisualStyleBackColor = true;
            btnRoomsHighlight.Click += new System.EventHandler(btnRoomsHighlight_Click);
            // 
            // Help
            // 
            resources.ApplyResources(Help, "Help");
            Help.Name = "Help";
            Help.UseVisualStyleBackColor = true;
            // 
            // spltRangeOfEvaluation
            // 
            resources.ApplyResources(spltRangeOfEvaluation, "spltRangeOfEvaluation");
            spltRangeOfEvaluation.Name = "spltRangeOfEvaluation";
            // 
            // spltRangeOfEvaluation.Panel1
            // 
            spltRangeOfEvaluation.Panel1.Controls.Add(btnRoomsCheckNone);
            spltRangeOfEvaluation.Panel1.Controls.Add(chkAutocheckNewRooms);
            spltRangeOfEvaluation.Panel1.Controls.Add(btnRoomsCheckAll);
            spltRangeOfEvaluation.Panel1.Controls.Add(btnRoomsInvert);
            spltRangeOfEvaluation.Panel1.Controls.Add(label1);
            spltRangeOfEvaluation.Panel1.Controls.Add(btnRoomsHighlight);
            spltRangeOfEvaluation.Panel1.Controls.Add(lblRooms);
            spltRangeOfEvaluation.Panel1.Controls.Add(grdRooms);
            // 
            // spltRangeOfEvaluation.Panel2
            // 
            spltRangeOfEvaluation.Panel2.Controls.Add(chkAutocheckNewRoomGroups);
            spltRangeOfEvaluation.Panel2.Controls.Add(btnGroupsInvert);
            spltRangeOfEvaluation.Panel2.Controls.Add(label2);
            spltRangeOfEvaluation.Panel2.Controls.Add(btnGroupsCheckNone);
            spltRangeOfEvaluation.Panel2.Controls.Add(btnGroupsCheckAll);
            spltRangeOfEvaluation.Panel2.Controls.Add(btnGroupsHighlight);
            spltRangeOfEvaluation.Panel2.Controls.Add(lblGroups);
            spltRangeOfEvaluation.Panel2.Controls.Add(grdGroups);
            // 
            // btnRoomsCheckNone
            // 
            resources.ApplyResources(btnRoomsCheckNone, "btnRoomsCheckNone");
            btnRoomsCheckNone.Name = "btnRoomsCheckNone";
            btnRoomsCheckNone.UseVisualStyleBackColor = true;
            btnRoomsCheckNone.Click += new System.EventHandler(btnRoomsCheckNone_Click);
            // 
            // chkAutocheckNewRooms
            // 
            resources.ApplyResources(chkAutocheckNewRooms, "chkAutocheckNewRooms");
            chkAutocheckNewRooms.Name = "chkAutocheckNewRooms";
            chkAutocheckNewRooms.UseVisualStyleBackColor = true;
            // 
            // btnRoomsCheckAll
            // 
            resources.ApplyResources(btnRoomsCheckAll, "btnRoomsCheckAll");
            btnRoomsCheckAll.Name = "btnRoomsCheckAll";
            btnRoomsCheckAll.UseVisualStyleBackColor = true;
            btnRoomsCheckAll.Click += new System.EventHandler(btnRoomsCheckAll_Click);
            // 
            // btnRoomsInvert
            // 
            resources.ApplyResources(btnRoomsInvert, "btnRoomsInvert");
            btnRoomsInvert.Name = "btnRoomsInvert";
            btnRoomsInvert.UseVisualStyleBackColor = true;
            btnRoomsInvert.Click += new System.EventHandler(btnRoomsInvert_Click);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // lblRooms
            // 
            resources.ApplyResources(lblRooms, "lblRooms");
            lblRooms.Name = "lblRooms";
            // 
            // grdRooms
            // 
            resources.ApplyResources(grdRooms, "grdRooms");
            grdRooms.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grdRooms.DefaultColWidths = "";
            grdRooms.FirstRowDataId = null;
            grdRooms.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            grdRooms.MessageWhenEmpty = "";
            grdRooms.Name = "grdRooms";
            grdRooms.RowHeightAdjustment = 0;
            grdRooms.ShowChangedCells = false;
            grdRooms.ShowMessageWhenEmpty = false;
            // 
            // chkAutocheckNewRoomGroups
            // 
            resources.ApplyResources(chkAutocheckNewRoomGroups, "chkAutocheckNewRoomGroups");
            chkAutocheckNewRoomGroups.Name = "chkAutocheckNewRoomGroups";
            chkAutocheckNewRoomGroups.UseVisualStyleBackColor = true;
            // 
            // btnGroupsInvert
            // 
            resources.ApplyResources(btnGroupsInvert, "btnGroupsInvert");
            btnGroupsInvert.Name = "btnGroupsInvert";
            btnGroupsInvert.UseVisualStyleBackColor = true;
            btnGroupsInvert.Click += new System.EventHandler(btnGroupsInvert_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // btnGroupsCheckNone
            // 
            resources.ApplyResources(btnGroupsCheckNone, "btnGroupsCheckNone");
            btnGroupsCheckNone.Name = "btnGroupsCheckNone";
            btnGroupsCheckNone.UseVisualStyleBackColor = true;
            btnGroupsCheckNone.Click += new System.EventHandler(btnGroupsCheckNone_Click);
            // 
            // btnGroupsCheckAll
            // 
            resources.ApplyResources(btnGroupsCheckAll, "btnGroupsCheckAll");
            btnGroupsCheckAll.Name = "btnGroupsCheckAll";
            btnGroupsCheckAll.UseVisualStyleBackColor = true;
            btnGroupsCheckAll.Click += new System.EventHandler(btnGroupsCheckAll_Click);
            // 
            // lblGroups
            // 
            resources.ApplyResources(lblGroups, "lblGroups");
            lblGroups.Name = "lblGroups";
            // 
            // grdGroups
            // 
            resources.ApplyResources(grdGroups, "grdGroups");
            grdGroups.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grdGroups.DefaultColWidths = "";
            grdGroups.FirstRowDataId = null;
            grdGroups.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            grdGroups.MessageWhenEmpty = "";
            grdGroups.Name = "grdGroups";
            grdGroups.RowHeightAdjustment = 0;
            grdGroups.ShowChangedCells = false;
            grdGroups.ShowMessageWhenEmpty = false;
            // 
            // DrxUiDialogRoomSelection
            // 
            AcceptButton = OK;
            CancelButton = Cancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(spltRangeOfEvaluation);
            Controls.Add(OK);
            Controls.Add(Help);
            Controls.Add(Cancel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DrxUiDialogRoomSelection";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(DrxUiDialogRoomSelection_Load);
            FormClosed += new FormClosedEventHandler(DrxUiDialogRoomSelection_FormClosed);
            spltRangeOfEvaluation.Panel1.ResumeLayout(false);
            spltRangeOfEvaluation.Panel1.PerformLayout();
            spltRangeOfEvaluation.Panel2.ResumeLayout(false);
            spltRangeOfEvaluation.Panel2.PerformLayout();
            spltRangeOfEvaluation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(grdRooms)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grdGroups)).EndInit();
            ResumeLayout(false);

        }
        #endregion

        //////////////////////////////////////////////////////////////
        //  Enable or disable the set and unset buttons depending on the number
        //  of selected room markers in the grid view and the total number of room markers.
        //////////////////////////////////////////////////////////////
        void updateRoomButtons(bool redrawGrid)
        {
            int selCount = getSelectedRoomCount();
            bool enabled, set = true, invert = true;

            DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            // Without the resource manager, no button states and no label are touched.
            if (pResMgr != null)
            {
                // enable/disable uncheck all button
                enabled = (0 < grdRooms.Rows.Count && 0 != selCount);
                // CheckAll is disabled once every row is checked, for example 5 rows with 5
                // checked. CheckNone needs at least one row and one checked entry. Invert needs at
                // least one row.
                set = selCount != grdRooms.Rows.Count;
                invert = 0 != grdRooms.Rows.Count;

                btnRoomsCheckNone.Enabled = enabled;
                btnRoomsCheckAll.Enabled = set;
                btnRoomsInvert.Enabled = invert;

                int n = selCount;
                // The label shows the resource text followed by the checked count. With 3 rooms
                // checked, the label is the GRD_ROOMS text followed by 3.
                lblRooms.Text = pResMgr.getString("GRD_ROOMS") + n;

                if (redrawGrid)
                    grdRooms.Invalidate();
            }
        }

        //////////////////////////////////////////////////////////////
        //  Enable or disable the set and unset buttons depending on the number
        //  of selected room marker groups in the grid view and the total number of room marker groups.
        //////////////////////////////////////////////////////////////
        void updateGroupButtons(bool redrawGrid)
        {
            int selCount = getSelectedRoomGroupCount();
            bool enabled = true, set = true, unset = true;

            DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (pResMgr != null)
            {
                // enable/disable uncheck all button
                enabled = (0 != selCount);
                set = (selCount != grdGroups.Rows.Count);
                unset = (0 != grdGroups.Rows.Count);

                btnGroupsCheckNone.Enabled = enabled;
                btnGroupsCheckAll.Enabled = set;
                btnGroupsInvert.Enabled = unset;

                int n = selCount;
                lblGroups.Text = pResMgr.getString("GRD_GROUPS") + n;

                if (redrawGrid)
                    grdGroups.Invalidate();
            }
        }

        //////////////////////////////////////////////////////////////
        //  Find the selected property.
        //////////////////////////////////////////////////////////////
        void getSelectedProperty()
        {
            // find the special property
            if (null == mPropertyRoomSelected)
                mPropertyRoomSelected = DrxRoomSelectionData.getPropertyRoomSelected(grdRooms.PropertyArrayArray);
            // Each property is looked up only while its field is still null, so the first lookup
            // that finds it is cached for the life of the dialog.
            if (null == mPropertyRoomGroupSelected)
                mPropertyRoomGroupSelected = DrxRoomGroupSelectionData.getPropertyRoomGroupSelected(grdGroups.PropertyArrayArray);
        }

        //////////////////////////////////////////////////////////////
        //  Toggle 'selected' for all rooms marker in the group.
        //////////////////////////////////////////////////////////////
        void toggleGroupRooms(Element group, bool @checked)
        {
            if (group != null)
            {
                // To find all rooms for the current group, we create an empty task and then evaluate the task;
                // the room group manager will return the list of rooms in the group, which we then
                // use for the toggling procedure
                DrxPersistencyContext task = null;
                DrxArray propertyArray = null;
                DrxElementId hostComponent = null;

                string str = null;
                double value = 0.0;
                DrxElementSortedArray groupRooms = null;

                try
                {
                    groupRooms = new DrxElementSortedArray();
                    int index = 0, id = 0, position = 0;
                    // # of rows in left grid-view
                    int count = mPropertyRoomSelected.Values.size();

                    propertyArray = new DrxArray();
                    try
                    {
                        hostComponent = new DrxElementId();
                        try
                        {
                            // The task carries no persistency and is only a holder for the group
                            // element. It is disposed in the finally blocks below together with
                            // the other temporary arrays.
                            task = new DrxPersistencyContext(DrxEnums.PersistencyType.kInvalid);
                            try
                            {
                                task.Element = group;
                                propertyArray.DefaultData = DrxRoomGroupSubRoomData.mDefaultData;
                                // Only groupRooms is used afterwards. The string and number
                                // outputs all write into the same scratch locals, str and value,
                                // and are never read.
                                DrxRoomGroupManager.instance().getRoomGroupDataParameters(task, ref str, ref str, ref value, ref value, ref value, ref value,
                                    groupRooms, null, propertyArray, hostComponent);

                                // save the selected room grid row
                                int roomGridRowId = grdRooms.PropertyArrayArray.CurrentRow;
                                for (index = 0; index < count; index++)
                                {
                                    id = (int)grdRooms.PropertyArrayArray.getDataIdAt(index);
                                    // Rooms in the grid that are not in the group keep their
                                    // checkbox state. Group rooms that are not shown in the grid
                                    // are ignored.
                                    if (groupRooms.find(id, ref position) == true)
                                    {
                                        // group room
                                        grdRooms.PropertyArrayArray.setCurrentRowById(id);
                                        mPropertyRoomSelected.setValueCurrent(@checked);
                                    }
                                }

                                // restore the selected room grid row
                                grdRooms.PropertyArrayArray.setCurrentRowByIndex(roomGridRowId);

                            }
                            finally { ((IDisposable)task)?.Dispose(); }
                        }
                        finally { ((IDisposable)hostComponent)?.Dispose(); }
                    }
                    finally { ((IDisposable)propertyArray)?.Dispose(); }
                }
                finally
                {
                    ((IDisposable)groupRooms)?.Dispose();
                }
            }
        }

        //////////////////////////////////////////////////////////////
        //  Toggle 'selected' for all rooms of all room groups in the grid view.
        //  
        //  Input/Output
        // checked      [I]  The boolean value 'selected by user';
        //////////////////////////////////////////////////////////////
        void toggleAllGroups(bool @checked)
        {
            int row = 0;
            DrxRoomGroupSelectionData groupSelectionData = null;
            int count = grdGroups.RowCount;

            // we're now in the middle of updating the UI
            mbUpdatingUi = true;

            // save selected grid row
            int roomGridRowId = grdGroups.PropertyArrayArray.CurrentRow;

            // Each group row is made current in turn, because getCurrentData and toggleGroupRooms
            // work through the current row. The saved row is restored after the loop.
            for (row = 0; row < count; ++row)
            {
                // Select the room group by setting the current row.
                grdGroups.PropertyArrayArray.setCurrentRowByIndex(row);
                groupSelectionData = grdGroups.PropertyArrayArray.getCurrentData(mRoomGroupSelectionData) as DrxRoomGroupSelectionData;
                if (groupSelectionData == null)
                    continue;
                toggleGroupRooms(groupSelectionData.RoomGroup, @checked);
            }
            // restore selected room grid row
            grdGroups.PropertyArrayArray.setCurrentRowByIndex(roomGridRowId);

            // we are no longer in the middle of updating the UI
            mbUpdatingUi = false;
        }
        void btnRoomsHighlight_Click(object sender, EventArgs e)
        {


            DrxResourceManager resMan = DrxResourceManagerProvider.getResourceManager(
                Modules.kDrxBase);
            if (resMan != null)
            {
                // Highlighting works on the grid's selected rows. Without at least one selected
                // row, the user gets an instruction dialog instead and highlight mode is not
                // entered.
                if (grdRooms.SelectedRows.Count < 1)
                {
                    DrxUiManager.instance().showTaskDialog_Instruction(
                                DrxUiManager.instance().getCurrentDialog(),
                                resMan.getString("TaskDialog_Title_NoRowsSelected"),
                                resMan.getString("ERROR_Highlight_SelectEntireRow"),
                                TaskDialogButtons.kClose
                                                              );
                }
                else
                {
                    // The flag is set before startHighlight, so doHighlight reads the room grid.
                    bHighlightRooms = true;
                    base.startHighlight();
                }
            }
        }


        //////////////////////////////////////////////////////////////
        //  Start highlighting the selected room groups (logic in overloaded 'doHighlight()');
        //////////////////////////////////////////////////////////////
        void btnGroupsHighlight_Click(object sender, EventArgs e)
        {
            DrxResourceManager resMan = DrxResourceManagerProvider.getResourceManager(
                                     Modules.kDrxBase);
            if (resMan != null)
            {
                if (grdGroups.SelectedRows.Count < 1)
                {
                    DrxUiManager.instance().showTaskDialog_Instruction(
                                DrxUiManager.instance().getCurrentDialog(),
                                resMan.getString("TaskDialog_Title_NoRowsSelected"),
                                resMan.getString("ERROR_Highlight_SelectEntireRow"),
                                TaskDialogButtons.kClose
                                                              );
                }
                else
                {
                    // The flag is set before startHighlight, so doHighlight reads the group grid.
                    bHighlightRooms = false;
                    base.startHighlight();
                }
            }
        }

        //////////////////////////////////////////////////////////////
        //  Set all checkboxes in the dialog to true.
        //////////////////////////////////////////////////////////////
        void btnRoomsCheckAll_Click(object sender, EventArgs e)
        {
            if (!mbUpdatingUi)
            {
                getSelectedProperty();

                // set the 'selected' property of all rooms to true
                if (null != mPropertyRoomSelected)
                {
                    mPropertyRoomSelected.setAllValues(true);
                    updateRoomButtons(true);
                }
            }
        }
        //////////////////////////////////////////////////////////////
        //  Set all checkboxes in the dialog to false.
        //////////////////////////////////////////////////////////////
        void btnRoomsCheckNone_Click(object sender, EventArgs e)
        {
            if (!mbUpdatingUi)
            {
                getSelectedProperty();

                // set the 'selected' property of all rooms to false
                if (null != mPropertyRoomSelected)
                {
                    mPropertyRoomSelected.setAllValues(false);
                    updateRoomButtons(true);
                }
            }
        }

        //////////////////////////////////////////////////////////////
        //  Invert all checkboxes in the dialog.
        //////////////////////////////////////////////////////////////
        void btnRoomsInvert_Click(object sender, EventArgs e)
        {
            if (!mbUpdatingUi)
            {
                getSelectedProperty();

                // invert the 'selected' property of all rooms
                if (null != mPropertyRoomSelected)
                {
                    int i = 0, numValues = 0;
                    DrxPropertyValue propertyValue = null;
                    uint num = 0;

                    numValues = mPropertyRoomSelected.Values.size();

                    // save selected grid row
                    int roomGridRowId = grdRooms.PropertyArrayArray.CurrentRow;

                    // for each value
                    for (i = 0; i < numValues; i++)
                    {
                        propertyValue = mPropertyRoomSelected.Values.getValueAt(i);
                        if (propertyValue != null)
                        {
                            // The value is inverted through the current row, so each row is made
                            // current before setValueCurrent. For example, val false gives num 1,
                            // which converts to true.
                            bool val = (bool)propertyValue.ValueCurrent;
                            grdRooms.PropertyArrayArray.setCurrentRowByIndex(i);
                            num = (uint)(!val ? 1 : 0);
                            mPropertyRoomSelected.setValueCurrent(Convert.ToBoolean(num));
                        }
                    }

                    // restore selected grid row
                    grdRooms.PropertyArrayArray.setCurrentRowByIndex(roomGridRowId);
                    updateRoomButtons(true);
                }
            }
        }

        //////////////////////////////////////////////////////////////
        //  Set all checkboxes in the dialog to true.
        //////////////////////////////////////////////////////////////
        void btnGroupsCheckAll_Click(object sender, EventArgs e)
        {
            if (!mbUpdatingUi)
            {
                getSelectedProperty();

                // set the 'selected' property of all room marker groups to true
                if (mPropertyRoomGroupSelected != null)
                {
                    // The group checkboxes are set first. toggleAllGroups then carries the same
                    // value into the rooms of every group, so both grids end up showing the
                    // change.
                    mPropertyRoomGroupSelected.setAllValues(true);
                    toggleAllGroups(true);
                    // Both label counts and button states are refreshed because the room grid
                    // changed as well. Passing true makes each grid redraw its cells.
                    updateGroupButtons(true);
                    updateRoomButtons(true);
                }
            }
        }
        //////////////////////////////////////////////////////////////
        //  Set all checkboxes in the dialog to false.
        //////////////////////////////////////////////////////////////
        void btnGroupsCheckNone_Click(object sender, EventArgs e)
        {
            if (!mbUpdatingUi)
            {
                getSelectedProperty();

                // set the 'selected' property of all room marker groups to false
                if (mPropertyRoomGroupSelected != null)
                {
                    mPropertyRoomGroupSelected.setAllValues(false);
                    toggleAllGroups(false);
                    updateGroupButtons(true);
                    updateRoomButtons(true);
                }
            }
        }
        //////////////////////////////////////////////////////////////
        //  Invert all checkboxes in the dialog.
        //////////////////////////////////////////////////////////////
        void btnGroupsInvert_Click(object sender, EventArgs e)
        {
            if (!mbUpdatingUi)
            {
                getSelectedProperty();

                // invert the 'selected' property of all room marker groups
                // also mean toggle each room in the group
                if (mPropertyRoomGroupSelected != null)
                {
                    int i = 0, numValues = 0;
                    DrxPropertyValue propertyValue = null;
                    bool val = false;
                    uint newVal = 0;
                    DrxRoomGroupSelectionData groupSelectionData = null;

                    numValues = mPropertyRoomGroupSelected.Values.size();

                    // we're now in the middle of updating the UI, so the changes made here
                    // don't trigger further processing
                    mbUpdatingUi = true;

                    // save selected grid row
                    int roomGridRowId = grdGroups.PropertyArrayArray.CurrentRow;

                    // for each value
                    for (i = 0; i < numValues; i++)
                    {
                        propertyValue = mPropertyRoomGroupSelected.Values.getValueAt(i);
                        if (propertyValue != null)
                        {
                            // The old value is read before it is overwritten. Both the group
                            // checkbox and its rooms receive the opposite of it: a group that was
                            // unchecked becomes checked, and its rooms are checked too.
                            val = (bool)propertyValue.ValueCurrent;
                            grdGroups.PropertyArrayArray.setCurrentRowByIndex(i);
                            newVal = (uint)(!val ? 1 : 0);
                            mPropertyRoomGroupSelected.setValueCurrent(Convert.ToBoolean(newVal));

                            // get the checked row in the grid view
                            groupSelectionData = grdGroups.PropertyArrayArray.getCurrentData(mRoomGroupSelectionData)
                                as DrxRoomGroupSelectionData;
                            if (groupSelectionData != null)
                            {
                                // Here nValue != 0 is true exactly when val was false, so it is
                                // the same inverted value written to the group.
                                byte nValue = (byte)(!val ? 1 : 0);
                                toggleGroupRooms(groupSelectionData.RoomGroup, nValue != 0);
                            }
                        }
                    }
                    // we are no longer in the middle of updating the UI
                    mbUpdatingUi = false;

                    // restore selected grid row
                    grdGroups.PropertyArrayArray.setCurrentRowByIndex(roomGridRowId);
                    updateGroupButtons(true);
                    updateRoomButtons(true);
                }
            }
        }
        private void DrxUiDialogRoomSelection_FormClosed(object sender, FormClosedEventArgs e)
        {
            // we no longer have an open non-modal dialog at this time, so reset
            // the 'current dialog' reference in the DrxUiManager
            DrxUiManager.instance().setCurrentDialog(null);
        }

        void DrxUiDialogRoomSelection_Load(object sender, EventArgs e)
        {
            // A default ascending sort on the second column is applied only when the user has no
            // sort saved and the grid has more than two columns.
            if (grdRooms.SortedColumn == null && grdRooms.ColumnCount > 2)
            {
                grdRooms.Sort(grdRooms.Columns[1], ListSortDirection.Ascending);
            }
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The nested finally blocks make each later disposal run even when an earlier one
                // throws.
                try
                {
                    disposeComponents();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            mGroups.Dispose();
                        }
                        finally
                        {
                            mRooms.Dispose();
                        }
                    }
                }
            }
            else
            {
                // On the finalizer path, only the base class is disposed and the managed fields
                // are left alone.
                base.Dispose(false);
            }
        }
    }
}
