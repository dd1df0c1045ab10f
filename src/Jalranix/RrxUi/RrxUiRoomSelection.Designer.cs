namespace Jalranix.RrxUi
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Jalranix.RrxDataManagers;
    using Jalranix.RrxEnums;
    using Jalranix.RrxData.RrxProperties;
    using Jalranix.RrxUtils;

    using Autodesk.Revit.UI;
    
    partial class RrxUiRoomSelection
    {
        #region WINDOWS_DESIGNER_CODE

        #region CLASS_MEMBERS
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button OK;

        private System.Windows.Forms.Button Cancel;

        private System.Windows.Forms.ToolTip toolTip;

        private System.Windows.Forms.Button Help;

        private readonly Jalranix.RrxUtils.RrxElementSortedArray mRooms;
        private readonly Jalranix.RrxUtils.RrxElementSortedArray mGroups;
	    private System.Windows.Forms.SplitContainer spltRangeOfEvaluation;
	    private System.Windows.Forms.Label label1;
	    private System.Windows.Forms.Button btnRoomsHighlight;
	    private System.Windows.Forms.Label lblRooms;
	    private System.Windows.Forms.Label label2;
	    private System.Windows.Forms.Button btnGroupsHighlight;
	    private System.Windows.Forms.Label lblGroups;
	    private System.Windows.Forms.Button btnRoomsInvert;
	    private System.Windows.Forms.Button btnRoomsCheckNone;
	    private System.Windows.Forms.Button btnRoomsCheckAll;
	    private System.Windows.Forms.Button btnGroupsInvert;
	    private System.Windows.Forms.Button btnGroupsCheckNone;
        private System.Windows.Forms.Button btnGroupsCheckAll;
	    private RrxUiPropertyGridView grdRooms;
        private RrxUiPropertyGridView grdGroups;
        private System.Windows.Forms.CheckBox checkBoxAll;
	    private System.Windows.Forms.ImageList mImgLst16x16;

        private Jalranix.RrxData.RrxRoomMaterialStyleDataArray mRoomSelectionData;

        private RrxArray mRoomGroupSelectionData;

        private Jalranix.RrxData.RrxProperties.RrxPropertyCheckBox mPropertyRoomSelected;

        private Jalranix.RrxData.RrxProperties.RrxPropertyCheckBox mPropertyRoomGroupSelected;

        private bool mbUpdatingUi;
        bool bHighlightRooms = false;
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
                if (mGroups != null)
                {
                    mGroups.Dispose(); 
                }
                if (mRooms != null)
                {
                    mRooms.Dispose(); 
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RrxUiRoomSelection));
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnGroupsHighlight = new System.Windows.Forms.Button();
			this.mImgLst16x16 = new System.Windows.Forms.ImageList(this.components);
			this.btnRoomsHighlight = new System.Windows.Forms.Button();
			this.Help = new System.Windows.Forms.Button();
			this.spltRangeOfEvaluation = new System.Windows.Forms.SplitContainer();
			this.btnRoomsCheckNone = new System.Windows.Forms.Button();
			this.checkBoxAll = new System.Windows.Forms.CheckBox();
			this.btnRoomsCheckAll = new System.Windows.Forms.Button();
			this.btnRoomsInvert = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lblRooms = new System.Windows.Forms.Label();
			this.grdRooms = new Jalranix.RrxUi.RrxUiPropertyGridView();
			this.btnGroupsInvert = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.btnGroupsCheckNone = new System.Windows.Forms.Button();
			this.btnGroupsCheckAll = new System.Windows.Forms.Button();
			this.lblGroups = new System.Windows.Forms.Label();
			this.grdGroups = new Jalranix.RrxUi.RrxUiPropertyGridView();
			((System.ComponentModel.ISupportInitialize)(this.spltRangeOfEvaluation)).BeginInit();
			this.spltRangeOfEvaluation.Panel1.SuspendLayout();
			this.spltRangeOfEvaluation.Panel2.SuspendLayout();
			this.spltRangeOfEvaluation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdRooms)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grdGroups)).BeginInit();
			this.SuspendLayout();
			// 
			// OK
			// 
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// btnGroupsHighlight
			// 
			this.btnGroupsHighlight.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.btnGroupsHighlight, "btnGroupsHighlight");
			this.btnGroupsHighlight.ImageList = this.mImgLst16x16;
			this.btnGroupsHighlight.Name = "btnGroupsHighlight";
			this.btnGroupsHighlight.TabStop = false;
			this.toolTip.SetToolTip(this.btnGroupsHighlight, resources.GetString("btnGroupsHighlight.ToolTip"));
			this.btnGroupsHighlight.UseVisualStyleBackColor = true;
			this.btnGroupsHighlight.Click += new System.EventHandler(this.btnGroupsHighlight_Click);
			// 
			// mImgLst16x16
			// 
			this.mImgLst16x16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImgLst16x16.ImageStream")));
			this.mImgLst16x16.TransparentColor = System.Drawing.Color.Transparent;
			this.mImgLst16x16.Images.SetKeyName(0, "highlight");
			// 
			// btnRoomsHighlight
			// 
			this.btnRoomsHighlight.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.btnRoomsHighlight, "btnRoomsHighlight");
			this.btnRoomsHighlight.ImageList = this.mImgLst16x16;
			this.btnRoomsHighlight.Name = "btnRoomsHighlight";
			this.btnRoomsHighlight.TabStop = false;
			this.toolTip.SetToolTip(this.btnRoomsHighlight, resources.GetString("btnRoomsHighlight.ToolTip"));
			this.btnRoomsHighlight.UseVisualStyleBackColor = true;
			this.btnRoomsHighlight.Click += new System.EventHandler(this.btnRoomsHighlight_Click);
			// 
			// Help
			// 
			resources.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.UseVisualStyleBackColor = true;
			// 
			// spltRangeOfEvaluation
			// 
			resources.ApplyResources(this.spltRangeOfEvaluation, "spltRangeOfEvaluation");
			this.spltRangeOfEvaluation.Name = "spltRangeOfEvaluation";
			// 
			// spltRangeOfEvaluation.Panel1
			// 
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.btnRoomsCheckNone);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.checkBoxAll);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.btnRoomsCheckAll);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.btnRoomsInvert);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.label1);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.btnRoomsHighlight);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.lblRooms);
			this.spltRangeOfEvaluation.Panel1.Controls.Add(this.grdRooms);
			// 
			// spltRangeOfEvaluation.Panel2
			// 
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.btnGroupsInvert);
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.label2);
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.btnGroupsCheckNone);
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.btnGroupsCheckAll);
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.btnGroupsHighlight);
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.lblGroups);
			this.spltRangeOfEvaluation.Panel2.Controls.Add(this.grdGroups);
			// 
			// btnRoomsCheckNone
			// 
			resources.ApplyResources(this.btnRoomsCheckNone, "btnRoomsCheckNone");
			this.btnRoomsCheckNone.Name = "btnRoomsCheckNone";
			this.btnRoomsCheckNone.UseVisualStyleBackColor = true;
			this.btnRoomsCheckNone.Click += new System.EventHandler(this.btnRoomsCheckNone_Click);
			// 
			// checkBoxAll
			// 
			resources.ApplyResources(this.checkBoxAll, "checkBoxAll");
			this.checkBoxAll.Name = "checkBoxAll";
			this.checkBoxAll.UseVisualStyleBackColor = true;
			// 
			// btnRoomsCheckAll
			// 
			resources.ApplyResources(this.btnRoomsCheckAll, "btnRoomsCheckAll");
			this.btnRoomsCheckAll.Name = "btnRoomsCheckAll";
			this.btnRoomsCheckAll.UseVisualStyleBackColor = true;
			this.btnRoomsCheckAll.Click += new System.EventHandler(this.btnRoomsCheckAll_Click);
			// 
			// btnRoomsInvert
			// 
			resources.ApplyResources(this.btnRoomsInvert, "btnRoomsInvert");
			this.btnRoomsInvert.Name = "btnRoomsInvert";
			this.btnRoomsInvert.UseVisualStyleBackColor = true;
			this.btnRoomsInvert.Click += new System.EventHandler(this.btnRoomsInvert_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lblRooms
			// 
			resources.ApplyResources(this.lblRooms, "lblRooms");
			this.lblRooms.Name = "lblRooms";
			// 
			// grdRooms
			// 
			resources.ApplyResources(this.grdRooms, "grdRooms");
			this.grdRooms.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.grdRooms.DefaultColWidths = "";
			this.grdRooms.FirstRowDataId = null;
			this.grdRooms.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.grdRooms.HideRowHeader = false;
			this.grdRooms.MessageWhenEmpty = "";
			this.grdRooms.Name = "grdRooms";
			this.grdRooms.RowHeightAdjustment = 0;
			this.grdRooms.ShowChangedCells = false;
			this.grdRooms.ShowMessageWhenEmpty = false;
			this.grdRooms.TreeViewExtended = null;
			this.grdRooms.TreeViewExtendedRootNode = null;
			// 
			// btnGroupsInvert
			// 
			resources.ApplyResources(this.btnGroupsInvert, "btnGroupsInvert");
			this.btnGroupsInvert.Name = "btnGroupsInvert";
			this.btnGroupsInvert.UseVisualStyleBackColor = true;
			this.btnGroupsInvert.Click += new System.EventHandler(this.btnGroupsInvert_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// btnGroupsCheckNone
			// 
			resources.ApplyResources(this.btnGroupsCheckNone, "btnGroupsCheckNone");
			this.btnGroupsCheckNone.Name = "btnGroupsCheckNone";
			this.btnGroupsCheckNone.UseVisualStyleBackColor = true;
			this.btnGroupsCheckNone.Click += new System.EventHandler(this.btnGroupsCheckNone_Click);
			// 
			// btnGroupsCheckAll
			// 
			resources.ApplyResources(this.btnGroupsCheckAll, "btnGroupsCheckAll");
			this.btnGroupsCheckAll.Name = "btnGroupsCheckAll";
			this.btnGroupsCheckAll.UseVisualStyleBackColor = true;
			this.btnGroupsCheckAll.Click += new System.EventHandler(this.btnGroupsCheckAll_Click);
			// 
			// lblGroups
			// 
			resources.ApplyResources(this.lblGroups, "lblGroups");
			this.lblGroups.Name = "lblGroups";
			// 
			// grdGroups
			// 
			resources.ApplyResources(this.grdGroups, "grdGroups");
			this.grdGroups.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.grdGroups.DefaultColWidths = "";
			this.grdGroups.FirstRowDataId = null;
			this.grdGroups.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.grdGroups.HideRowHeader = false;
			this.grdGroups.MessageWhenEmpty = "";
			this.grdGroups.Name = "grdGroups";
			this.grdGroups.RowHeightAdjustment = 0;
			this.grdGroups.ShowChangedCells = false;
			this.grdGroups.ShowMessageWhenEmpty = false;
			this.grdGroups.TreeViewExtended = null;
			this.grdGroups.TreeViewExtendedRootNode = null;
			// 
			// RrxUiRoomSelection
			// 
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.spltRangeOfEvaluation);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Help);
			this.Controls.Add(this.Cancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RrxUiRoomSelection";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RrxUiRoomSelection_FormClosed);
			this.spltRangeOfEvaluation.Panel1.ResumeLayout(false);
			this.spltRangeOfEvaluation.Panel1.PerformLayout();
			this.spltRangeOfEvaluation.Panel2.ResumeLayout(false);
			this.spltRangeOfEvaluation.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.spltRangeOfEvaluation)).EndInit();
			this.spltRangeOfEvaluation.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdRooms)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grdGroups)).EndInit();
			this.ResumeLayout(false);

        }


        private void updateRoomButtons(bool redrawGrid)
        {
            int selectedCount = getSelectedRoomCount();
            // resource manager
            Jalranix.RrxDataManagers.RrxResourceManager resMgr = Jalranix.RrxDataManagers.RrxResourceManagerProvider.getResourceManager(Jalranix.RrxEnums.Modules.kRrxBase);
            if (resMgr != null)
            {
                bool enableCheckNone = true;
                bool enableCheckAll = true;
                bool enableInvert = true;

                if ((0 == grdRooms.Rows.Count) || (0 == selectedCount)) enableCheckNone = false;
                if (selectedCount == grdRooms.Rows.Count) enableCheckAll = false;
                if (0 == grdRooms.Rows.Count) enableInvert = false;

                btnRoomsCheckNone.Enabled = enableCheckNone;
                btnRoomsCheckAll.Enabled = enableCheckAll;
                btnRoomsInvert.Enabled = enableInvert;

                lblRooms.Text = resMgr.getString("GRD_ROOMS") + selectedCount.ToString();
                if (redrawGrid) grdRooms.Invalidate();
            }
            return;
        }

        private void updateGroupButtons(bool redrawGrid)
        {
            int selectedCount = getSelectedRoomGroupCount();
            // resource manager
            Jalranix.RrxDataManagers.RrxResourceManager resMgr = Jalranix.RrxDataManagers.RrxResourceManagerProvider.getResourceManager(Jalranix.RrxEnums.Modules.kRrxBase);
            if (resMgr != null)
            {
                bool enableCheckNone = true;
                bool enableCheckAll = true;
                bool enableInvert = true;

                if (0 == selectedCount) enableCheckNone = false;
                if (selectedCount == grdGroups.Rows.Count) enableCheckAll = false;
                if (0 == grdGroups.Rows.Count) enableInvert = false;

                btnGroupsCheckNone.Enabled = enableCheckNone;
                btnGroupsCheckAll.Enabled = enableCheckAll;
                btnGroupsInvert.Enabled = enableInvert;

                lblGroups.Text = resMgr.getString("GRD_GROUPS") + selectedCount.ToString();
                if (redrawGrid) grdGroups.Invalidate();
            }
            return;
        }

        private void getSelectedProperty()
        {
            if (null == mPropertyRoomSelected)
                mPropertyRoomSelected = Jalranix.RrxData.RrxRoomMaterialStyleData.getPropertyRoomSelected(grdRooms.PropertyArrayArray);

            if (null == mPropertyRoomGroupSelected)
                mPropertyRoomGroupSelected = Jalranix.RrxData.RrxRoomGroupSelectionData.getPropertyRoomGroupSelected(grdGroups.PropertyArrayArray);
            return;
        }

        private void toggleGroupRooms(Autodesk.Revit.DB.Element group, bool @checked)
        {
            RrxElementSortedArray RoomsInGroup = null;
            if (group != null)
            {
                int index = 0;
                int dataIndex = 0;

                string paramName = null, paramFrom = null;
                double paramArea = 0.0, paramVolume = 0.0, paramBaseOffset = 0.0, paramLimitOffset = 0.0, paramUnboundHeight = 0.0;
                Jalranix.RrxEnums.YesNo paramCalcFromBottom = YesNo.kNo;

                using (RoomsInGroup = new RrxElementSortedArray())
                {
                    // The group's name and number come from the group manager; its rooms are the
                    // rooms among the group's members (the manager holds no lookup of them).
                    RrxRoomGroupManagerBase.instanceBase().getRoomGroupDataParameters(group, ref paramName, ref paramFrom);
                    Autodesk.Revit.DB.Group revitGroup = group as Autodesk.Revit.DB.Group;
                    if (revitGroup != null)
                        foreach (Autodesk.Revit.DB.ElementId memberId in revitGroup.GetMemberIds())
                        {
                            Autodesk.Revit.DB.Architecture.Room member = revitGroup.Document.GetElement(memberId) as Autodesk.Revit.DB.Architecture.Room;
                            if (member != null)
                                RoomsInGroup.addSorted(member);
                        }

                    int originalRow = grdRooms.PropertyArrayArray.CurrentRow;
                    int count = ((RrxArray)mPropertyRoomSelected.Values).size();
                    for (index = 0; index < count; index++)
                    {
                        int key = (int)grdRooms.PropertyArrayArray.getDataIdAt(index);

                        if (RoomsInGroup.find(key, ref dataIndex))
                        {
                            grdRooms.PropertyArrayArray.setCurrentRowById(key);
                            mPropertyRoomSelected.setValueCurrent(@checked);
                        }
                    }

                    grdRooms.PropertyArrayArray.setCurrentRowByIndex(originalRow);
                }
            }

            return;
        }

        private void toggleAllGroups(bool @checked)
        {
            // for each group...
            int count = grdGroups.RowCount;
            mbUpdatingUi = true;

            int originalGrpRow = grdGroups.PropertyArrayArray.CurrentRow;
            for (int i = 0; i < count; i++)
            {
                grdGroups.PropertyArrayArray.setCurrentRowByIndex(i);
                // get this group
                Jalranix.RrxData.RrxRoomGroupSelectionData data = grdGroups.PropertyArrayArray.getCurrentData(mRoomGroupSelectionData) as Jalranix.RrxData.RrxRoomGroupSelectionData;
                if (data == null) break;

                // now toggle all the rooms in that group
                toggleGroupRooms(data.RoomGroup, @checked);
            }
            grdGroups.PropertyArrayArray.setCurrentRowByIndex(originalGrpRow);
            mbUpdatingUi = false;
            return;
        }

        /// <summary>
        /// handle the highlight button being clicked, perfrom some simple validation.
        /// </summary>
        private void btnRoomsHighlight_Click(object sender, EventArgs e)
        {
            RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resMgr != null)
            {
                if (grdRooms.SelectedRows.Count < 1)
                {
                    RrxUiManager.instance().showTaskDialog_Instruction(RrxUiManager.instance().getCurrentDialog(),
                                              resMgr.getString("TaskDialog_Title_NoRowsSelected"),
                                              resMgr.getString("ERROR_Highlight_SelectEntireRow"),
                                              TaskDialogButtons.kOk);
                }
                else
                {
                    bHighlightRooms = true;
                    startHighlight();
                }
            }
        }
        private void btnGroupsHighlight_Click(object sender, EventArgs e)
        {
            RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resMgr != null)
            {
                if (grdGroups.SelectedRows.Count < 1)
                {
                    RrxUiManager.instance().showTaskDialog_Instruction(RrxUiManager.instance().getCurrentDialog(),
                                              resMgr.getString("TaskDialog_Title_NoRowsSelected"),
                                              resMgr.getString("ERROR_Highlight_SelectEntireRow"),
                                              TaskDialogButtons.kOk);
                }
                else
                {
                    bHighlightRooms = false;
                    startHighlight();
                }
            }
        }


        private void btnRoomsCheckAll_Click(object sender, EventArgs e)
        {
            if (false == mbUpdatingUi)
            {
                getSelectedProperty();

                if (null != mPropertyRoomSelected)
                {
                    mPropertyRoomSelected.setAllValues(true);
                    updateRoomButtons(true);
                }
            }
        }

        private void btnRoomsCheckNone_Click(object sender, EventArgs e)
        {
            if (false == mbUpdatingUi)
            {
                getSelectedProperty();

                if (null != mPropertyRoomSelected)
                {
                    mPropertyRoomSelected.setAllValues(false);
                    updateRoomButtons(true);
                }
            }
        }

        private void btnRoomsInvert_Click(object sender, EventArgs e)
        {
            if (false == mbUpdatingUi)
            {
                getSelectedProperty();

                if (null != mPropertyRoomSelected)
                {
                    // can't invert the values because in the RrxArray, they are <RrxIDataProperties, RrxIDataProperties>
                    // will have to do it the hard way, and go through the active column and set the cell's value to inverted
                    int count = ((RrxArray)mPropertyRoomSelected.Values).size();
                    int originalRow = grdRooms.PropertyArrayArray.CurrentRow;
                    for (int i = 0; i < count; i++)
                    {
                        Jalranix.RrxData.RrxPropertyValue pair = mPropertyRoomSelected.Values.getValueAt(i);
                        if (null != pair)
                        {
                            bool inited = ((bool)pair.ValueCurrent);
                            grdRooms.PropertyArrayArray.setCurrentRowByIndex(i);
                            byte opped = (!inited) ? (byte)(1) : (byte)(0);
                            mPropertyRoomSelected.setValueCurrent(((byte)(opped) != 0));
                        }
                    }
                    grdRooms.PropertyArrayArray.setCurrentRowByIndex(originalRow);
                    updateRoomButtons(true);
                }
            }
        }

        private void btnGroupsCheckAll_Click(object sender, EventArgs e)
        {
            if (false == mbUpdatingUi)
            {
                getSelectedProperty();

                if (null != mPropertyRoomGroupSelected)
                {
                    mPropertyRoomGroupSelected.setAllValues(true);
                    toggleAllGroups(true);
                    updateGroupButtons(true);
                    updateRoomButtons(true);
                }
            }
        }

        private void btnGroupsCheckNone_Click(object sender, EventArgs e)
        {
            if (false == mbUpdatingUi)
            {
                getSelectedProperty();

                if (null != mPropertyRoomGroupSelected)
                {
                    mPropertyRoomGroupSelected.setAllValues(false);
                    toggleAllGroups(false);
                    updateGroupButtons(true);
                    updateRoomButtons(true);
                }
            }
        }

        private void btnGroupsInvert_Click(object sender, EventArgs e)
        {
            if (false == mbUpdatingUi)
            {
                getSelectedProperty();

                if (null != mPropertyRoomGroupSelected)
                {
                    // same as rooms invert, go through data grid view and adjust values

                    int count = ((RrxArray)mPropertyRoomGroupSelected.Values).size();
                    int originalGrpRow = grdGroups.PropertyArrayArray.CurrentRow;

                    mbUpdatingUi = true;
                    for (int i = 0; i < count; i++)
                    {
                        Jalranix.RrxData.RrxPropertyValue pair = mPropertyRoomGroupSelected.Values.getValueAt(i);
                        if (null != pair)
                        {
                            bool inited = ((bool)pair.ValueCurrent);
                            grdGroups.PropertyArrayArray.setCurrentRowByIndex(i);
                            byte opped = (!inited) ? (byte)(1) : (byte)(0);
                            mPropertyRoomGroupSelected.setValueCurrent(((byte)(opped) != 0));

                            // now get this data object's rooms and toggle them in the room grid
                            Jalranix.RrxData.RrxRoomGroupSelectionData data = grdGroups.PropertyArrayArray.getCurrentData(mRoomGroupSelectionData) as Jalranix.RrxData.RrxRoomGroupSelectionData;
                            if( data != null )
                            {
                                toggleGroupRooms(data.RoomGroup, (opped != 0));
                            }
                        }
                    }
                    mbUpdatingUi = false;
                    grdGroups.PropertyArrayArray.setCurrentRowByIndex(originalGrpRow);
                    updateGroupButtons(true);
                    updateRoomButtons(true);
                }
            }
        }
        private void RrxUiRoomSelection_FormClosed(object sender, FormClosedEventArgs e)
        {
            RrxUiManager.instance().setCurrentDialog(null);
        }
        #endregion
    }
}
