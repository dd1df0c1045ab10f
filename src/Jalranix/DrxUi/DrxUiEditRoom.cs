/*
 * Runs a Windows Forms dialog that edits one room of the Revit area calculation: the first tab
 * holds the room number, a name combo box and a property grid, and the second tab holds a grid of
 * sub-areas with add, delete and highlight actions. setDataToDialog binds the main grid to
 * mRoomData, builds the choice lists and the grid properties through getStringLists and
 * showRoomDataInGrid, and on the first call runs updateRoomData. updateRoomData reads the controls
 * back into mRoomData, recomputes the area and refreshes the main page, and fillSubAreasGrid then
 * rebuilds the sub-area rows. Both grids report edits and menu commands through onPropertyEvent,
 * which recomputes as needed. The flags mInitialised, mbUpdating and mbRoomNameNotChanged stop the
 * name combo box handler from reacting to text that the code itself sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxData.DrxDeu;
using Units = Jalranix.DrxEnums.Units;

using Jalranix.PrilavelData;
using Jalranix.PrilavelUi;

namespace Jalranix.DrxUi
{
  /// <summary>
  /// Implements DrxIDataPropertiesEditor so that the property grids can call back into
  /// onPropertyEvent, startSubdialog and the other editor methods while the user edits cells.
  /// </summary>
  public class DrxUiEditRoom : DrxUiDialog, DrxIDataPropertiesEditor
  {
    /// <summary>
    /// Compared with the current area calculation standard, cast to int, to decide which DIN 277
    /// choice lists are filled and which property context is built; any other value leaves those
    /// lists untouched.
    /// </summary>
    private const int DIN_277_1_STANDARD = 152;
    private const int DIN_277_2016_STANDARD = 153;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabMain;
    private System.Windows.Forms.TabPage tabSubAreas;
    private System.Windows.Forms.GroupBox grpSubAreas;
    private DrxUiPropertyGridView grdSubareas;
    private System.Windows.Forms.GroupBox grpRoom;
    private System.Windows.Forms.Label lblName;
    private DrxUiComboBoxExtended cmbName;
    private System.Windows.Forms.Label lblNumber;
    private System.Windows.Forms.TextBox edtNumber;
    private System.Windows.Forms.Button btnAddSubAreas;
    private System.Windows.Forms.ToolTip toolTipImageButtons;
    private System.Windows.Forms.Button Help;
    private System.Windows.Forms.GroupBox groupBoxAddManualSubareas;
    private DrxUiComboBoxExtended cbUseView;
    private System.Windows.Forms.Label lblUseView;
    private System.Windows.Forms.Button btnHighlight;
    private DrxUiPropertyListView grdList;
    private System.Windows.Forms.ToolTip toolTip1;
    protected System.Windows.Forms.ImageList bitBtnImgList;
    private System.Windows.Forms.Button buttonDelete;

    /// <summary>
    /// The room being edited. It is passed in by the caller and changed in place by
    /// getDataFromDialog, updateRoomCategoryData and the sub-area handlers, so the caller sees
    /// every change even if the dialog is cancelled.
    /// </summary>
    private PrilavelRoomData mRoomData;
    /// <summary>
    /// Stays false until the constructor finishes. showDataInDialog clears it for the length of a
    /// refresh so that cmbName_SelectedIndexChanged ignores the name written by code.
    /// </summary>
    private bool mInitialised;
    /// <summary>
    /// Set at the end of the first setDataToDialog. After that, later calls update the grid instead
    /// of initialising it, and showDataInMainPage may rebuild the grid.
    /// </summary>
    private bool mbAfterSetDataInDialog;
    /// <summary>
    /// True only while cmbName_SelectedIndexChanged applies a category, so that nested name changes
    /// raised by that refresh do nothing.
    /// </summary>
    private bool mbUpdating;
    /// <summary>
    /// Collects deleted sub-areas that already have a Revit element, so the caller can read them
    /// through RemovedManualSubRooms after the dialog closes.
    /// </summary>
    private readonly DrxArray mRemovedManualSubRooms = new DrxArray();
    /// <summary>
    /// When mCancelRetry is true, the next FormClosing cancels the close and resets the flag, so it
    /// blocks only one close attempt. mOkClicked is set by the OK click and cleared while closing.
    /// </summary>
    private bool mOkClicked;
    private bool mCancelRetry;
    private PromptType mPromptType;
    private DrxViewData mUseView;
    /// <summary>
    /// Runs parallel to the items of cbUseView: the constructor adds each supported view to both at
    /// once, so combo index i is mViews[i]. doSelection relies on this.
    /// </summary>
    private readonly List<DrxViewData> mViews;
    /// <summary>
    /// The highlight targets are rebuilt from scratch by each doHighlight and then handed to
    /// DrxAreasPrompt.highlightContoursAndElements.
    /// </summary>
    private List<ElementId> mElementsToHighlight;
    private List<DrxGeRing> mContoursToHighlight;
    private ElementSet mFirstContourElements;
    /// <summary>
    /// This field and the DrxArray fields that follow are the value lists offered in the main
    /// grid's drop-downs. getStringLists refills them each time showRoomDataInGrid runs.
    /// </summary>
    private readonly DrxArray mType = new DrxArray();
    private readonly DrxArray mAccountability = new DrxArray();
    private readonly DrxArray mAreaTypeDIN277_1 = new DrxArray();
    private readonly DrxArray mUseTypeDIN277_2 = new DrxArray();
    private readonly DrxArray mNFADivisionDIN277_2 = new DrxArray();
    private readonly DrxArray mSector = new DrxArray(false, true, -1); // unsorted: to prevent weird sorting in combobox
    private readonly DrxArray mRoomEnclosure = new DrxArray(false, true, -1); // unsorted: to prevent weird sorting in combobox
    private readonly DrxArray mAreaTypeDIN277_2016 = new DrxArray();
    private readonly DrxArray mNRASubdivisionDIN277_2016 = new DrxArray();
    private readonly DrxArray mComments = new DrxArray();
    private readonly DrxArray mReductionTypes = new DrxArray(false, true, -1); // unsorted: to prevent weird sorting in combobox
    private readonly DrxArray mReductionFixed = new DrxArray();
    private readonly DrxArray mReductionProp = new DrxArray();
    private string mRoomGroupName;
    /// <summary>
    /// Raised only while showDataInMainPage writes a name that equals the current text, so the
    /// resulting SelectedIndexChanged does not apply the category a second time.
    /// </summary>
    private bool mbRoomNameNotChanged;

    /// <summary>
    /// The dialog for the room's data and its sub-areas; manual sub-areas are picked in one of
    /// the project's plan views.
    /// </summary>
    public DrxUiEditRoom(PrilavelRoomData roomData, DrxIFormatQuantityData prompt)
      : base("EditRoom", prompt)
    {
      mRoomData = roomData;
      mViews = new List<DrxViewData>();
      mElementsToHighlight = new List<ElementId>();
      mContoursToHighlight = new List<DrxGeRing>();
      // Runs first because the view combo box and the grids used below only exist once
      // InitializeComponent has created them.
      InitializeComponent();

      // The name of the active view is used only to preselect the matching entry in the view combo
      // box.
      string activeView = DrxViewsManager.instance().getActiveViewNameForUi();
      foreach (DrxViewData view in DrxViewsManager.instance().Views)
      {
        // Views that the area calculation module does not support are skipped before anything is
        // added, which keeps mViews and cbUseView at the same indices.
        if (DrxViewsManager.instance().checkViewSupportByModule(view.viewType, Modules.kAreaCalculationInternational) != ResultStatus.kOk)
        {
          continue;
        }
        mViews.Add(view);
        cbUseView.Items.Add(view.nameForUi);
        if (view.nameForUi == activeView)
        {
          // The entry just added is the last one, so Count - 1 selects the active view.
          cbUseView.SelectedIndex = cbUseView.Items.Count - 1;
        }
      }
      // If the active view was not supported, the first supported view is preselected. With no
      // supported views the combo box stays empty and unselected.
      if (cbUseView.SelectedIndex < 0 && cbUseView.Items.Count > 0)
      {
        cbUseView.SelectedIndex = 0;
      }

      // Makes this dialog the editor of the sub-area grid, so edits and menu commands in that grid
      // reach onPropertyEvent and startSubdialog.
      if (grdSubareas.PropertyArrayArray != null)
      {
        grdSubareas.PropertyArrayArray.DataPropertyEditor = this;
      }
      initValidation(btnOK, btnCancel, Help);
      // From here on, cmbName_SelectedIndexChanged may react to the user's choices.
      mInitialised = true;
    }

    /// <summary>
    /// Designer layout. The Cancel and Help buttons skip validation. The sub-area grid forbids
    /// adding and deleting rows by the user, so its rows come only from fillSubAreasGrid and
    /// deletions go through doDeleteRows.
    /// </summary>
    public void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrxUiEditRoom));
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabMain = new System.Windows.Forms.TabPage();
      this.grdList = new DrxUiPropertyListView();
      this.grpRoom = new System.Windows.Forms.GroupBox();
      this.lblName = new System.Windows.Forms.Label();
      this.cmbName = new DrxUiComboBoxExtended();
      this.lblNumber = new System.Windows.Forms.Label();
      this.edtNumber = new System.Windows.Forms.TextBox();
      this.tabSubAreas = new System.Windows.Forms.TabPage();
      this.groupBoxAddManualSubareas = new System.Windows.Forms.GroupBox();
      this.cbUseView = new DrxUiComboBoxExtended();
      this.lblUseView = new System.Windows.Forms.Label();
      this.btnAddSubAreas = new System.Windows.Forms.Button();
      this.grpSubAreas = new System.Windows.Forms.GroupBox();
      this.buttonDelete = new System.Windows.Forms.Button();
      this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
      this.btnHighlight = new System.Windows.Forms.Button();
      this.grdSubareas = new DrxUiPropertyGridView();
      this.Help = new System.Windows.Forms.Button();
      this.toolTipImageButtons = new System.Windows.Forms.ToolTip(this.components);
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.tabControl1.SuspendLayout();
      this.tabMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grdList)).BeginInit();
      this.grpRoom.SuspendLayout();
      this.tabSubAreas.SuspendLayout();
      this.groupBoxAddManualSubareas.SuspendLayout();
      this.grpSubAreas.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.grdSubareas)).BeginInit();
      this.SuspendLayout();
      // 
      // btnOK
      // 
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Name = "btnOK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.CausesValidation = false;
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // tabControl1
      //
      resources.ApplyResources(this.tabControl1, "tabControl1");
      this.tabControl1.Controls.Add(this.tabMain);
      this.tabControl1.Controls.Add(this.tabSubAreas);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.SelectedIndexChanged += new System.EventHandler(tabControl1_SelectedIndexChanged);
      // 
      // tabMain
      // 
      this.tabMain.Controls.Add(this.grdList);
      this.tabMain.Controls.Add(this.grpRoom);
      resources.ApplyResources(this.tabMain, "tabMain");
      this.tabMain.Name = "tabMain";
      this.tabMain.UseVisualStyleBackColor = true;
      // 
      // grdList
      // 
      resources.ApplyResources(this.grdList, "grdList");
      this.grdList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.grdList.MessageWhenEmpty = "";
      this.grdList.Name = "grdList";
      this.grdList.ShowChangedCells = false;
      this.grdList.ShowMessageWhenEmpty = false;
      // 
      // grpRoom
      // 
      resources.ApplyResources(this.grpRoom, "grpRoom");
      this.grpRoom.Controls.Add(this.lblName);
      this.grpRoom.Controls.Add(this.cmbName);
      this.grpRoom.Controls.Add(this.lblNumber);
      this.grpRoom.Controls.Add(this.edtNumber);
      this.grpRoom.Name = "grpRoom";
      this.grpRoom.TabStop = false;
      // 
      // lblName
      // 
      resources.ApplyResources(this.lblName, "lblName");
      this.lblName.Name = "lblName";
      // 
      // cmbName
      // 
      resources.ApplyResources(this.cmbName, "cmbName");
      this.cmbName.FormattingEnabled = true;
      this.cmbName.Name = "cmbName";
      this.cmbName.Sorted = true;
      this.cmbName.SelectedIndexChanged += new System.EventHandler(this.cmbName_SelectedIndexChanged);
      // 
      // lblNumber
      // 
      resources.ApplyResources(this.lblNumber, "lblNumber");
      this.lblNumber.Name = "lblNumber";
      // 
      // edtNumber
      // 
      resources.ApplyResources(this.edtNumber, "edtNumber");
      this.edtNumber.Name = "edtNumber";
      this.edtNumber.Leave += new System.EventHandler(this.edtNumber_Leave);
      // 
      // tabSubAreas
      // 
      this.tabSubAreas.Controls.Add(this.groupBoxAddManualSubareas);
      this.tabSubAreas.Controls.Add(this.grpSubAreas);
      resources.ApplyResources(this.tabSubAreas, "tabSubAreas");
      this.tabSubAreas.Name = "tabSubAreas";
      this.tabSubAreas.UseVisualStyleBackColor = true;
      // 
      // groupBoxAddManualSubareas
      // 
      resources.ApplyResources(this.groupBoxAddManualSubareas, "groupBoxAddManualSubareas");
      this.groupBoxAddManualSubareas.Controls.Add(this.cbUseView);
      this.groupBoxAddManualSubareas.Controls.Add(this.lblUseView);
      this.groupBoxAddManualSubareas.Controls.Add(this.btnAddSubAreas);
      this.groupBoxAddManualSubareas.Name = "groupBoxAddManualSubareas";
      this.groupBoxAddManualSubareas.TabStop = false;
      // 
      // cbUseView
      // 
      resources.ApplyResources(this.cbUseView, "cbUseView");
      this.cbUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbUseView.FormattingEnabled = true;
      this.cbUseView.Name = "cbUseView";
      // 
      // lblUseView
      // 
      resources.ApplyResources(this.lblUseView, "lblUseView");
      this.lblUseView.Name = "lblUseView";
      // 
      // btnAddSubAreas
      // 
      resources.ApplyResources(this.btnAddSubAreas, "btnAddSubAreas");
      this.btnAddSubAreas.Name = "btnAddSubAreas";
      this.toolTipImageButtons.SetToolTip(this.btnAddSubAreas, resources.GetString("btnAddSubAreas.ToolTip"));
      this.btnAddSubAreas.UseVisualStyleBackColor = true;
      this.btnAddSubAreas.Click += new System.EventHandler(this.btnAddSubAreas_Click);
      // 
      // grpSubAreas
      // 
      resources.ApplyResources(this.grpSubAreas, "grpSubAreas");
      this.grpSubAreas.Controls.Add(this.buttonDelete);
      this.grpSubAreas.Controls.Add(this.btnHighlight);
      this.grpSubAreas.Controls.Add(this.grdSubareas);
      this.grpSubAreas.Name = "grpSubAreas";
      this.grpSubAreas.TabStop = false;
      // 
      // buttonDelete
      // 
      resources.ApplyResources(this.buttonDelete, "buttonDelete");
      this.buttonDelete.ImageList = this.bitBtnImgList;
      this.buttonDelete.Name = "buttonDelete";
      this.toolTipImageButtons.SetToolTip(this.buttonDelete, resources.GetString("buttonDelete.ToolTip"));
      this.buttonDelete.UseVisualStyleBackColor = true;
      this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
      // 
      // bitBtnImgList
      // 
      this.bitBtnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bitBtnImgList.ImageStream")));
      this.bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
      this.bitBtnImgList.Images.SetKeyName(0, "items_del.png");
      this.bitBtnImgList.Images.SetKeyName(1, "expand.bmp");
      this.bitBtnImgList.Images.SetKeyName(2, "collapse.bmp");
      this.bitBtnImgList.Images.SetKeyName(3, "");
      this.bitBtnImgList.Images.SetKeyName(4, "");
      // 
      // btnHighlight
      // 
      this.btnHighlight.BackColor = System.Drawing.SystemColors.Control;
      this.btnHighlight.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this.btnHighlight, "btnHighlight");
      this.btnHighlight.Name = "btnHighlight";
      this.toolTipImageButtons.SetToolTip(this.btnHighlight, resources.GetString("btnHighlight.ToolTip"));
      this.btnHighlight.UseVisualStyleBackColor = false;
      this.btnHighlight.Click += new System.EventHandler(this.btnHighlight_Click);
      // 
      // grdSubareas
      // 
      this.grdSubareas.AllowUserToAddRows = false;
      this.grdSubareas.AllowUserToDeleteRows = false;
      this.grdSubareas.AllowUserToResizeRows = false;
      resources.ApplyResources(this.grdSubareas, "grdSubareas");
      this.grdSubareas.BackgroundColor = System.Drawing.SystemColors.Window;
      this.grdSubareas.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.grdSubareas.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
      this.grdSubareas.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.grdSubareas.DefaultColWidths = "100,40,80,80,80,80,80,80,80";
      this.grdSubareas.EnableHeadersVisualStyles = false;
      this.grdSubareas.FirstRowDataId = null;
      this.grdSubareas.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      this.grdSubareas.MessageWhenEmpty = "";
      this.grdSubareas.Name = "grdSubareas";
      this.grdSubareas.RowHeightAdjustment = 0;
      this.grdSubareas.ShowChangedCells = false;
      this.grdSubareas.ShowMessageWhenEmpty = false;
      // 
      // Help
      // 
      resources.ApplyResources(this.Help, "Help");
      this.Help.CausesValidation = false;
      this.Help.Name = "Help";
      this.Help.UseVisualStyleBackColor = true;
      // 
      // DrxUiEditRoom
      // 
      this.AcceptButton = this.btnOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.CausesValidation = false;
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.Help);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnCancel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DrxUiEditRoom";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeChanged += new System.EventHandler(this.DrxUiEditRoom_SizeChanged);
      this.Shown += new System.EventHandler(this.DrxUiEditRoom_Shown);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DrxUiEditRoom_FormClosed);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DrxUiEditRoom_FormClosing);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DrxUiEditRoom_HelpRequested);
      this.tabControl1.ResumeLayout(false);
      this.tabMain.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grdList)).EndInit();
      this.grpRoom.ResumeLayout(false);
      this.grpRoom.PerformLayout();
      this.tabSubAreas.ResumeLayout(false);
      this.groupBoxAddManualSubareas.ResumeLayout(false);
      this.groupBoxAddManualSubareas.PerformLayout();
      this.grpSubAreas.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grdSubareas)).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Nothing happens when the area calculation resources or the main grid's property arrays are
    /// missing. Every call rebuilds the grid properties through showRoomDataInGrid(true). The first
    /// call initialises the grid and computes the area, and later calls only refresh values and
    /// sub-areas.
    /// </summary>
    public override void setDataToDialog()
    {
      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (pResMgr != null)
      {
        DrxPropertyArrayArray pArrayArray = grdList.PropertyArrayArray;
        if (pArrayArray != null)
        {
          DrxPropertyArrayArray paa = pArrayArray;
          // The main grid edits a single object, mRoomData, and reports its changes back to this
          // dialog.
          paa.EditMode = EditMode.kListSingleEdit;
          paa.WorkWithData = mRoomData;
          paa.DataPropertyEditor = this;
          showRoomDataInGrid(true);
          if (mbAfterSetDataInDialog)
          {
            // On later calls mRoomData already holds computed values, so the grid re-reads them
            // and the sub-area rows are rebuilt.
            grdList.update();
            fillSubAreasGrid();
          }
          else
          {
            grdList.init();
            // The number and name fields show the room before updateRoomData reads them back.
            showDataInDialog(false);
            // The first area computation: it reads the controls and grids back into mRoomData and
            // recomputes, without taking accountability from the main page and without rebuilding
            // the grid.
            updateRoomData(false, false);
            fillSubAreasGrid();
          }
          // Set last, so the repeat path above is only taken once a full first pass has run.
          mbAfterSetDataInDialog = true;
        }
      }
    }

    /// <summary>
    /// Copies the number text and the combo box name into mRoomData, then the values of both grids.
    /// The rmData argument is not read. This method always returns kOk.
    /// </summary>
    public ResultStatus getDataFromDialog(bool bGetAccountabilityFromMainPage, PrilavelRoomData rmData)
    {
      mRoomData.Number = (edtNumber.Text);
      mRoomData.CategoryData.Name = (cmbName.Text);

      getDataFromDialog(bGetAccountabilityFromMainPage);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads the main grid into mRoomData inside a properties context, then reads the sub-area grid
    /// into SubRoomDatas. Nothing is read at all when the main grid has no property arrays.
    /// </summary>
    private void getDataFromDialog(bool bGetAccountabilityFromMainPage)
    {
      DrxPropertyArrayArray paa;
      {
        paa = grdList.PropertyArrayArray;
        if (paa != null)
        {
          using (DrxPropertiesContext ctx = new DrxPropertiesContext(paa))
          {
            mRoomData.getDataFromDialog(ctx);
            // Keeps the accountability just read from the main page, so it can be put back if the
            // sub-area read changes it.
            int nAcc = mRoomData.Accountability;

            paa = grdSubareas.PropertyArrayArray;
            if (paa != null)
            {
              paa.getDataFromDialog(mRoomData.SubRoomDatas);
              if (bGetAccountabilityFromMainPage)
              {
                // With the flag set, the main page value wins. Without it, whatever the sub-area
                // read left stays in place.
                mRoomData.Accountability = nAcc;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// The framework's parameterless read never forces the main page accountability.
    /// </summary>
    public override void getDataFromDialog()
    {
      getDataFromDialog(false);
    }

    /// <summary>
    /// Lets the main grid finish any layout that needs the dialog to be visible.
    /// </summary>
    public override void dialogShown()
    {
      var grd = grdList;
      if (grd != null)
      {
        grd.parentShown();
      }
    }

    /// <summary>
    /// The help file name is assigned even when it is null. helpPage keeps its incoming value when
    /// the file name is null or when neither known tab is selected.
    /// </summary>
    public override void getHelpPage(ref String helpFileName, ref String helpPage)
    {
      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (pResMgr != null)
      {
        String pStrHelpFile = pResMgr.getString("HELP_FILENAME");
        helpFileName = pStrHelpFile;
        if (pStrHelpFile != null)
        {
          if (tabControl1.SelectedTab == tabMain)
          {
            helpPage = pResMgr.getString("HELP_PAGE_ROOM_EDIT_MAIN");
          }
          else if (tabControl1.SelectedTab == tabSubAreas)
          {
            helpPage = pResMgr.getString("HELP_PAGE_ROOM_EDIT_SUBAREAS");
          }
          // else there are others currently not addressed
        }
      }
    }

    /// <summary>
    /// Registers both grids so that their layout is saved and restored with the window state.
    /// </summary>
    public override void addControlsToWindowState()
    {
      mWindowState.AddControlForAutoSave(grdSubareas);
      mWindowState.AddControlForAutoSave(grdList);
    }

    /// <summary>
    /// Collects Revit element ids and contours for every selected sub-area row, then highlights
    /// them in one call. The room, its tag, profile group members and linear elements are all
    /// gathered. Because each id is inserted at index 0, the list ends up in reverse order of
    /// collection.
    /// </summary>
    public override void doHighlight()
    {
      mElementsToHighlight.Clear();
      mContoursToHighlight.Clear();
      mFirstContourElements = null;

      DrxSubRoomDataArray pDrxSubRoomDataArray = mRoomData.SubRoomDatas;
      Room pRoom = null;
      RoomTag pRoomTag = null;
      foreach (DataGridViewRow pRow in grdSubareas.SelectedRows)
      {
        // The row Tag is read as an index into SubRoomDatas, which fillSubAreasGrid keeps equal to
        // the data ids. Rows whose index is out of range are skipped.
        int nIndex = (int)pRow.Tag;
        if (nIndex < mRoomData.SubRoomDatas.size())
        {
          DrxSubRoomData pSubRoomData = pDrxSubRoomDataArray.getAt(nIndex) as DrxSubRoomData;
          // A main-area row highlights the room element itself and, when there is one, its room
          // tag.
          if (pSubRoomData.SubRoomType == SubRoomType.kMainArea)
          {
            pRoom = (Room)mRoomData.Element;
            if (pRoom == null)
            {
              continue;
            }
            mElementsToHighlight.Insert(0, pRoom.Id);
            // Only the tag output is checked. When the room has no tag, the room id is still kept
            // and the row is finished.
            ResultStatus rs = DrxRoomManager.instance().getRoomTag(pRoom, ref pRoomTag);
            if (pRoomTag == null)
            {
              continue;
            }
            mElementsToHighlight.Insert(0, pRoomTag.Id);
          }
          else
          {
            // Sub-areas built from a profile group highlight their own element and every group
            // member that still resolves to an element.
            if (pSubRoomData.isProfileGroupUsed())
            {
              if (pSubRoomData.Element != null)
              {
                mElementsToHighlight.Insert(0, pSubRoomData.Element.Id);
              }
              if (pSubRoomData.ProfileGroup == null)
              {
                continue;
              }
              Autodesk.Revit.DB.Group pGrp = (Autodesk.Revit.DB.Group)pSubRoomData.ProfileGroup;
              if (pGrp == null)
              {
                continue;
              }
              // Member ids are resolved one by one, so ids of deleted elements are skipped rather
              // than added.
              IList<ElementId> members = pGrp.GetMemberIds();
              ElementId memberId = null;
              Element pMember = null;
              foreach (ElementId id in members)
              {
                memberId = id;
                pMember = DrxElementId.getElement(memberId);
                if (pMember == null)
                {
                  continue;
                }
                mElementsToHighlight.Insert(0, pMember.Id);
              }
            }
            else
            {
              // SubRoomType.kMainArea
              if (pSubRoomData.SubRoomType == SubRoomType.kMainArea)
              {
                if (pSubRoomData.Element != null)
                {
                  mElementsToHighlight.Insert(0, pSubRoomData.Element.Id);
                }
                if ((pSubRoomData.Profile != null) && (pSubRoomData.Profile.RingCount > 0))
                {
                  mContoursToHighlight.Add(pSubRoomData.Profile[0]);
                  if (mFirstContourElements == null)
                  {
                    if (pSubRoomData.Elements == null)
                    {
                      continue;
                    }
                    if ((pSubRoomData.Elements.Size <= 0) && (pSubRoomData.Element == null))
                    {
                      continue;
                    }
                    mFirstContourElements = new ElementSet();
                    if (mFirstContourElements == null)
                    {
                      continue;
                    }
                    if (pSubRoomData.Element != null)
                    {
                      mFirstContourElements.Insert(pSubRoomData.Element);
                    }
                    foreach (Element pMem in pSubRoomData.Elements)
                    {
                      if (pMem == null)
                      {
                        continue;
                      }
                      mFirstContourElements.Insert(pMem);
                    }
                  }
                }
              }
              else
              {
                // Other sub-areas highlight their own element and each non-null element in their
                // Elements set. A null set ends this row after the element id has been added.
                if (pSubRoomData.Element != null)
                {
                  mElementsToHighlight.Insert(0, pSubRoomData.Element.Id);
                }
                if (pSubRoomData.Elements == null)
                {
                  continue;
                }
                foreach (Element pLinearMem in pSubRoomData.Elements)
                {
                  if (pLinearMem == null)
                  {
                    continue;
                  }
                  mElementsToHighlight.Insert(0, pLinearMem.Id);
                }
              }
            }
          }
        }
      }
      // The highlighter is called only if at least one element or contour was collected, so
      // selecting only unresolved rows shows nothing.
      if ((mElementsToHighlight.Count >= 1) || (mContoursToHighlight.Count >= 1))
      {
        DrxAreasPrompt.highlightContoursAndElements(mFirstContourElements, mContoursToHighlight, mElementsToHighlight);
      }
    }

    /// <summary>
    /// Saves pending grid edits first, so the interactive pick works on current data. It then
    /// activates the chosen plan view, lets the user pick a manual sub-area into mRoomData, and
    /// rebuilds the sub-area rows.
    /// </summary>
    public override void doSelection()
    {
      getDataFromDialog();
      {
        // Get the UseView from the drop down list
        if (cbUseView.SelectedIndex >= 0 && cbUseView.SelectedIndex < mViews.Count)
        {
          UseView = mViews[cbUseView.SelectedIndex];
        }
        // Set "UseView" as active view
        Autodesk.Revit.DB.View useView = null;
        if (UseView != null)
        {
          // Looks up the Revit view by its UI name. If UseView is null or the lookup fails,
          // useView stays null and that null is passed to setActiveView.
          DrxViewsManager.instance().getViewByNameForUi(UseView.nameForUi, ref useView);
        }
        DrxViewsManager.instance().setActiveView(useView, true);
      }
      DrxAreasPrompt.selectManualSubRoom(mRoomData);
      fillSubAreasGrid();
    }

    /// <summary>
    /// Only reacts when a PrilavelUiEditOffset closes with OK while a sub-area cell is current. It
    /// copies the edited clone back into the sub-area of that row, recomputes and rebuilds the
    /// grid, so Cancel leaves the original untouched.
    /// </summary>
    public override void subdialogClosed(DrxUiDialog dlg, DialogResult res)
    {
      using (DrxPropertyParameters param = new DrxPropertyParameters())
      {
        if ((dlg.GetType() == typeof(PrilavelUiEditOffset)))
        {
          if (res == DialogResult.OK)
          {
            if (grdSubareas.CurrentCell != null)
            {
              // Retrieve the current dialog
              PrilavelUiEditOffset pPrilavelUiEditOffset = dlg as PrilavelUiEditOffset;
              if (pPrilavelUiEditOffset != null)
              {
                DataGridViewRow pRow = grdSubareas.Rows[grdSubareas.CurrentCell.RowIndex];
                if (pRow != null)
                {
                  DrxSubRoomDataArray pDataArray = mRoomData.SubRoomDatas;
                  // The row Tag gives the index into SubRoomDatas of the sub-area that
                  // startSubdialog cloned.
                  int nDataIndex = (int)pRow.Tag;

                  // Retrieve data from the current dialog
                  DrxSubRoomData pNewSubRoomData = null;
                  pPrilavelUiEditOffset.getDataFromDialog(ref pNewSubRoomData);
                  if (pNewSubRoomData != null)
                  {
                    // Copy all data into current data set
                    (pDataArray.getAt(nDataIndex) as DrxSubRoomData).copyFrom(pNewSubRoomData);

                    // Update the entire view, to recalc properties
                    updateRoomData(false, true);

                    // Fill subareas grid from DrxSubRoomDataArray
                    fillSubAreasGrid();
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Leaves data unchanged and always reports success.
    /// </summary>
    public virtual ResultStatus getCurrentData(ref DrxIDataProperties data)
    {
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Opens the offset dialog when a reduction button cell is pressed in a valid sub-area row. The
    /// grid values are flushed into SubRoomDatas first so that the clone carries the latest edits.
    /// Returns the status of that flush, kOk when no flush ran, or kFail when resources or the
    /// current cell are missing.
    /// </summary>
    public virtual ResultStatus startSubdialog(object value)
    {
      DrxSubRoomData pSubRoomData = null;
      ResultStatus rs = ResultStatus.kOk;
      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (pResMgr == null)
      {
        return ResultStatus.kFail;
      }
      {
        DrxPropertyStringButton pValue = value as DrxPropertyStringButton;
        if (pValue != null)
        {
          // Buttons of any other property name do nothing and return kOk.
          if (pValue.Name == pResMgr.getString("RoomSubareas_Reduction"))
          {
            if (grdSubareas.CurrentCell == null)
            {
              return ResultStatus.kFail;
            }

            // The row index must lie within the grid, e.g. with 4 rows only indices 0 to 3 open
            // the dialog.
            if (grdSubareas.RowCount > grdSubareas.CurrentCell.RowIndex && grdSubareas.CurrentCell.RowIndex >= 0)
            {
              DataGridViewRow pRow = grdSubareas.Rows[grdSubareas.CurrentCell.RowIndex];
              if (pRow != null)
              {
                // Get the data from the grid and set it up into the room data
                if (grdSubareas.PropertyArrayArray != null)
                {
                  rs = grdSubareas.PropertyArrayArray.getDataFromDialog(mRoomData.SubRoomDatas);
                }
                DrxSubRoomDataArray pDataArray = mRoomData.SubRoomDatas;
                int nDataIndex = (int)pRow.Tag;

                // Get a reference on the current DrxSubRoomData, to pass through the UI
                pSubRoomData = (pDataArray.getAt(nDataIndex) as DrxSubRoomData);
                // Sub-areas whose Ignore is not kNo open no dialog. For the others a clone is
                // edited, and subdialogClosed copies it back only on OK.
                if (YesNo.kNo == pSubRoomData.Ignore)
                {
                  // Clone the object here : the dialog open this object itself
                  pSubRoomData = pSubRoomData.clone();
                  // The room state is passed so that the offset dialog can adapt to it.
                  RoomState rmState = DrxRoomManager.instance().getRoomState(mRoomData.Element as Autodesk.Revit.DB.Architecture.Room);
                  // Retrieve Dialog, fill with data from DrxPropertyArray values, open it
                  new PrilavelUiEditOffset(ref pSubRoomData, rmState, mPrompt).showDialog();
                }
              }
            }
          }
        }
      }

      return rs;
    }

    /// <summary>
    /// Handles context-menu commands and property changes from both grids. Menu commands add,
    /// delete, highlight or reset overrides on sub-areas. Property changes on the main grid may
    /// toggle the reduction fields and recompute, and property changes on the sub-area grid refresh
    /// the edited row. Returns kFail when resources, the changed property or a reduction property
    /// is missing, and kOk otherwise.
    /// </summary>
    public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
    {
      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (pResMgr == null)
      {
        return ResultStatus.kFail;
      }
      if (propEvent == PropertyEvent.kMenuItemStart)
      {
        MenuItems menuItem = (MenuItems)(obj);
        if (MenuItems.kAdd == menuItem)
        {
          // Goes through the same room-state check as the add button.
          btnAddSubAreas_Click(obj, null);
        }
        else if (MenuItems.kDelete == menuItem)
        {
          // doDeleteRows filters the candidate list in result. Whatever stays in that list is then
          // removed from SubRoomDatas, walking backwards so that the indices left to visit remain
          // valid.
          doDeleteRows(ref result);
          DrxArray removed = result as DrxArray;
          if (removed != null)
          {
            int nSize = removed.size();
            for (int i = nSize - 1; i >= 0; --i)
            {
              DrxSubRoomData pSubRoomData = removed.getAt(i) as DrxSubRoomData;
              if (pSubRoomData != null)
              {
                mRoomData.SubRoomDatas.remove(pSubRoomData);
              }
            }
          }
        }
        else if (MenuItems.kHighlight == menuItem)
        {
          startHighlight();
        }
        else if (MenuItems.kDeleteOverrides == menuItem)
        {
          using (DrxArray pAreasCategoriesArray = new DrxArray())
          {
            // Resetting overrides needs the global options, because the accountability values are
            // taken from them.
            DrxAreaCalculationOptionsData pAreasOptionsData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            if (pAreasOptionsData == null)
            {
              return ResultStatus.kFail;
            }
            {
              // The Factor property is taken once from the first property array. Each value below
              // is written only after its row has been made current.
              DrxPropertyArray pPropGridSubAreasArray = grdSubareas.PropertyArrayArray.getAt(0) as DrxPropertyArray;
              DrxPropertyBase overrideAccountability = null;
              using (DrxPropertyParameters pParams = new DrxPropertyParameters())
              {
                if (pPropGridSubAreasArray != null)
                {
                  overrideAccountability = (pPropGridSubAreasArray.get(pResMgr.getString("RoomSubareas_Factor")) as DrxPropertyBase);
                }

                // Retrieve all SubAreas data from Displayed Grid at once (minimize cross-borders exchange)
                grdSubareas.getSelectedData(mRoomData.SubRoomDatas, pAreasCategoriesArray);

                // The current row is remembered and restored after the loop, which moves it to
                // each reset sub-area in turn.
                int nOldCurrentRow = grdSubareas.PropertyArrayArray.CurrentRow;

                // DO NOT notify the Grid of updated values, since we're manipulating all the values ourselves
                grdSubareas.suspendEventNotifications();

                for (int i = pAreasCategoriesArray.size() - 1; i >= 0; --i)
                {
                  // Retrieve the AreasCategory from the selected items (useless to retrieve a DataGridViewRow, this information isn't used)
                  DrxSubRoomData pDrxSubRoomData = pAreasCategoriesArray.getAt(i) as DrxSubRoomData;
                  if (pDrxSubRoomData != null)
                  {
                    // Reset overrides flags
                    pDrxSubRoomData.OverrideFlags.setAllFlags(false);

                    // Area under H1
                    if (pDrxSubRoomData.OtherData == 10)
                    {
                      pDrxSubRoomData.Accountability = pAreasOptionsData.UnderH1;
                    }
                    // Area between H1 and H2
                    else if (pDrxSubRoomData.OtherData == 11)
                    {
                      pDrxSubRoomData.Accountability = pAreasOptionsData.BetweenH1andH2;
                    }
                    // Area above H2
                    else if (pDrxSubRoomData.OtherData == 12 ||
                                pDrxSubRoomData.OtherData == 13)
                    {
                      pDrxSubRoomData.Accountability = pAreasOptionsData.AboveH2;
                    }

                    // Set the new value into the appropriate cell
                    int iRow = 0;
                    // Sub-areas with no row matching their data id are reset in the data but not
                    // written into the grid.
                    if (grdSubareas.PropertyArrayArray.findDataId(pDrxSubRoomData.getDataId(-1), ref iRow))
                    {
                      grdSubareas.PropertyArrayArray.setCurrentRowByIndex(iRow);
                      int ValueAccountability = pDrxSubRoomData.Accountability;

                      // The accountability becomes its decimal text, e.g. 50 becomes "50", which
                      // is then written into the Factor cell.
                      String value = "" + ValueAccountability;

                      if (overrideAccountability != null)
                      {
                        overrideAccountability.setValueCurrent(value);
                      }
                    }
                  }
                }

                // Update all pArea calculations
                if (mRoomData != null)
                {
                  // Recomputes with the same context settings as updateRoomData, but without
                  // reading the dialog back first, so the values reset above are kept.
                  using (DrxAreaCalculationContext pContext = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                  {
                    pContext.CalculationUsage = CalculationUsage.kInvalid;
                    mRoomData.computeArea(pContext);

                    // Fill subareas grid from DrxSubRoomDataArray.
                    // NB : this subroutine will handle special rows of the displayed Grid specifically
                    fillSubAreasGrid();
                  }
                }
                grdSubareas.PropertyArrayArray.setCurrentRowByIndex(nOldCurrentRow);
                grdSubareas.restoreEventNotifications();
              }
            }
          }
        }
      }
      else if (propEvent == PropertyEvent.kPropertyModified)
      {
        DrxPropertyBase pProperty = obj as DrxPropertyBase;
        if (pProperty == null)
        {
          return ResultStatus.kFail;
        }

        // Grids are told apart by control name.
        if (ctrl.Name == grdList.Name)
        {
          if (pResMgr.getString("PropGrid_Property_Room_ReductionType") == pProperty.Name)
          {
            // Proportional reduction enables only the proportional field, fixed global reduction
            // enables only the fixed field, and any other type, such as none or fixed by
            // sub-areas, makes both fields read-only.
            bool bEnableProportional = false, bEnableFixed = false;

            DrxPropertyArray pRoomReductionArray = null;
            grdList.PropertyArrayArray.getPropertyArray(ref pRoomReductionArray, pResMgr.getString("PropGrid_Category_Reduction"));
            RoomReductionType eTypState = PrilavelRoomReductionData.getReductionTypeFromName(pProperty.Value.ValueCurrent as String);
            if (eTypState == RoomReductionType.kProportional)
            {
              bEnableProportional = true;
            }
            else if (eTypState == RoomReductionType.kFixedGlobal)
            {
              bEnableFixed = true;
            }

            DrxPropertyBase pProp_Room_ReductionProportional = pRoomReductionArray.get(pResMgr.getString("PropGrid_Property_Room_ReductionProportional")) as DrxPropertyBase;
            if (pProp_Room_ReductionProportional == null)
            {
              return ResultStatus.kFail;
            }
            DrxPropertyBase pProp_Room_ReductionFixed = pRoomReductionArray.get(pResMgr.getString("PropGrid_Property_Room_ReductionFixed")) as DrxPropertyBase;
            if (pProp_Room_ReductionFixed == null)
            {
              return ResultStatus.kFail;
            }
            grdList.setStatus(pProp_Room_ReductionProportional, PropertyStatus.kUiReadOnly, !bEnableProportional);
            grdList.setStatus(pProp_Room_ReductionFixed, PropertyStatus.kUiReadOnly, !bEnableFixed);
          }

          // Any change that affects the computed area recomputes with the main page accountability
          // taking priority, then rebuilds the sub-area rows.
          if (pResMgr.getString("PropGrid_Property_Room_Factor") == pProperty.Name ||
              pResMgr.getString("PropGrid_Property_Room_ReductionType") == pProperty.Name ||
              pResMgr.getString("PropGrid_Property_Room_ReductionProportional") == pProperty.Name ||
              pResMgr.getString("PropGrid_Property_Room_ReductionFixed") == pProperty.Name ||
              pResMgr.getString("PropGrid_Property_Room_Sector") == pProperty.Name ||
              pResMgr.getString("PropGrid_Property_Room_Enclosure") == pProperty.Name)
          {
            updateRoomData(true, false);
            fillSubAreasGrid();
          }
        }
        else if (ctrl.Name == grdSubareas.Name)
        {
          // Toggling Ignore only redraws the edited row. CurrentRow is used as the index into
          // SubRoomDatas.
          if (DrxSubRoomData.getPropertyName(DrxSubRoomData.EProperty.kIgnore) == pProperty.Name)
          {
            DrxSubRoomData subRoomData = mRoomData.SubRoomDatas.getAt(grdSubareas.PropertyArrayArray.CurrentRow) as DrxSubRoomData;
            if (subRoomData != null) subRoomData.updateGridRow(grdSubareas.PropertyArrayArray);
          }
          else if (DrxSubRoomData.getPropertyName(DrxSubRoomData.EProperty.kFactor) == pProperty.Name || DrxSubRoomData.getPropertyName(DrxSubRoomData.EProperty.kSign) == pProperty.Name)
          {
            // Factor, sign, height and name changes recompute the room and rebuild the main grid,
            // then redraw the edited row.
            updateRoomData(false, true);
            DrxSubRoomData subRoomData = mRoomData.SubRoomDatas.getAt(grdSubareas.PropertyArrayArray.CurrentRow) as DrxSubRoomData;
            if (subRoomData != null) subRoomData.updateGridRow(grdSubareas.PropertyArrayArray);
          }
          else if (DrxSubRoomData.getPropertyName(DrxSubRoomData.EProperty.kHeight) == pProperty.Name)
          {
            updateRoomData(false, true);
            DrxSubRoomData subRoomData = mRoomData.SubRoomDatas.getAt(grdSubareas.PropertyArrayArray.CurrentRow) as DrxSubRoomData;
            if (subRoomData != null) subRoomData.updateGridRow(grdSubareas.PropertyArrayArray);
          }
          else if (DrxSubRoomData.getPropertyName(DrxSubRoomData.EProperty.kName) == pProperty.Name)
          {
            updateRoomData(false, true);
            DrxSubRoomData subRoomData = mRoomData.SubRoomDatas.getAt(grdSubareas.PropertyArrayArray.CurrentRow) as DrxSubRoomData;
            if (subRoomData != null) subRoomData.updateGridRow(grdSubareas.PropertyArrayArray);
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// This dialog offers no sub-data, so dataArr is always set to null.
    /// </summary>
    public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr)
    {
      dataArr = null;
      return ResultStatus.kOk;
    }

    #region Properties

    /// <summary>
    /// Filled by doDeleteRows with deleted sub-areas that had an element; it is read after the
    /// dialog closes.
    /// </summary>
    public DrxArray RemovedManualSubRooms
    {
      get { return mRemovedManualSubRooms; }
    }

    public PromptType PromptType
    {
      get { return mPromptType; }
      set { mPromptType = value; }
    }

    /// <summary>
    /// Set by doSelection from the view combo box just before a manual sub-area is picked.
    /// </summary>
    public DrxViewData UseView
    {
      get { return mUseView; }
      set { mUseView = value; }
    }

    /// <summary>
    /// Assigning a new list replaces the one that doHighlight clears and refills.
    /// </summary>
    public List<ElementId> ElementsToHighlight
    {
      get { return mElementsToHighlight; }
      set { mElementsToHighlight = value; }
    }

    public List<DrxGeRing> ContoursToHighlight
    {
      get { return mContoursToHighlight; }
      set { mContoursToHighlight = value; }
    }

    public ElementSet FirstContourElements
    {
      get { return mFirstContourElements; }
      set { mFirstContourElements = value; }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Clears mInitialised for the length of the refresh so that names written into cmbName do not
    /// start a category update, then restores the earlier value rather than forcing true.
    /// </summary>
    ResultStatus showDataInDialog(bool recreateGrid)
    {
      bool bInit = mInitialised;
      mInitialised = false;
      ResultStatus rs = showDataInMainPage(recreateGrid);
      mInitialised = bInit;
      return rs;
    }

    /// <summary>
    /// Writes the number and name into their controls. After the first setDataToDialog it can also
    /// rebuild and refresh the main grid. Returns kNotFound without resources, otherwise the
    /// rebuild status or kOk.
    /// </summary>
    ResultStatus showDataInMainPage(bool recreateGrid)
    {
      ResultStatus rs = ResultStatus.kOk;

      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (pResMgr == null)
      {
        return ResultStatus.kNotFound;
      }
      edtNumber.Text = (mRoomData.Number);
      // Collapses the text selection so the number is not shown highlighted.
      edtNumber.Select(0, 0);

      if (mbAfterSetDataInDialog)
      {
        if (recreateGrid)
        {
          rs = showRoomDataInGrid(false);
        }

        // Re-evaluate $(XXX) properties, even if the grid wasn't recreated
        grdList.update();
      }

      String name = mRoomData.CategoryData.Name;
      // The room name is added to the items if it is missing, so the combo box always holds the
      // current name. Because the items are sorted, the name finds its own place.
      if (cmbName.Items.IndexOf(name) < 0)
      {
        cmbName.Items.Add(name);
      }
      // Writing an identical text may still raise SelectedIndexChanged. The flag makes the handler
      // ignore it and is cleared right after the write.
      if (cmbName.Text.CompareTo(name) == 0)
      {
        mbRoomNameNotChanged = true;
      }
      cmbName.Text = (name);
      mbRoomNameNotChanged = false;
      return rs;
    }

    /// <summary>
    /// Rebuilds the name items and the drop-down value lists from fixed seeds, from every room
    /// category and from the room's own current values, adding only values that are not yet
    /// present. The DIN 277 lists are cleared and filled only for their own standard. Returns
    /// kNotSet without categories, in which case the room's own values are not added.
    /// </summary>
    ResultStatus getStringLists()
    {
      DrxRoomCategoryData pRoomCategoryData;
      String pStr = null;

      cmbName.Items.Clear();

      mType.removeAll();
      // String values yet to be internationalized
      DrxAreaCalculationOptionsData pAreaCalculationOptionsData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
      bool bStandard_DIN277_1 = (pAreaCalculationOptionsData != null && ((int)pAreaCalculationOptionsData.AreaCalculationCurrentStandard == DIN_277_1_STANDARD));
      bool bStandard_DIN277_2016 = (pAreaCalculationOptionsData != null && ((int)pAreaCalculationOptionsData.AreaCalculationCurrentStandard == DIN_277_2016_STANDARD));
      if (bStandard_DIN277_1)
      {
        mAccountability.removeAll();
        mAreaTypeDIN277_1.removeAll();
        mUseTypeDIN277_2.removeAll();
        mNFADivisionDIN277_2.removeAll();
        mSector.removeAll();
      }
      if (bStandard_DIN277_2016)
      {
        mAccountability.removeAll();
        mRoomEnclosure.removeAll();
        mAreaTypeDIN277_2016.removeAll();
        mNRASubdivisionDIN277_2016.removeAll();
      }
      mComments.removeAll();
      mReductionTypes.removeAll();
      mReductionFixed.removeAll();
      mReductionProp.removeAll();
      // Reduction types, sectors and enclosures are unsorted (see their fields), so they keep the
      // order in which they are added below.

      mAccountability.add(0);
      // Fixed accountability choices of 0, 50 and 100 come first, then category and room values
      // that are not already in the list.
      mAccountability.add(50);
      mAccountability.add(100);
      if (bStandard_DIN277_1)
      {
        mSector.add("a");
        mSector.add("b");
        mSector.add("c");
      }
      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (bStandard_DIN277_2016 && pResMgr != null)
      {
        //DIN277-2016 data
        mRoomEnclosure.add(pResMgr.getString("ParamRoomAssignmentsEnclosureRegularCaseRDIN277-2016"));
        mRoomEnclosure.add(pResMgr.getString("ParamRoomAssignmentsEnclosureSpecialCaseSDIN277-2016"));
      }

      // Reductions
      mReductionTypes.add(PrilavelRoomReductionData.getReductionNameFromType(RoomReductionType.kFixedBySubareas));
      mReductionTypes.add(PrilavelRoomReductionData.getReductionNameFromType(RoomReductionType.kProportional));
      mReductionTypes.add(PrilavelRoomReductionData.getReductionNameFromType(RoomReductionType.kFixedGlobal));
      mReductionTypes.add(PrilavelRoomReductionData.getReductionNameFromType(RoomReductionType.kNone));

      // Proportional reduction seeds are the fractions 0.00 to 0.03.
      mReductionProp.add(0.0);
      mReductionProp.add(0.01);
      mReductionProp.add(0.02);
      mReductionProp.add(0.03);

      pStr = null;
      // Fixed reduction seeds of 0 to 3 cm are converted from meters to feet and then formatted as
      // lengths, e.g. 0.01 m becomes about 0.0328 ft before formatting.
      DrxUtilDb.unitConverter.toString(Units.kLength, 0.0, ref pStr);
      mReductionFixed.add(pStr);
      DrxUtilDb.unitConverter.toString(Units.kLength, DrxContext.currentContext().units().convertMeterToFeetLength(0.01), ref pStr);
      mReductionFixed.add(pStr);
      DrxUtilDb.unitConverter.toString(Units.kLength, DrxContext.currentContext().units().convertMeterToFeetLength(0.02), ref pStr);
      mReductionFixed.add(pStr);
      DrxUtilDb.unitConverter.toString(Units.kLength, DrxContext.currentContext().units().convertMeterToFeetLength(0.03), ref pStr);
      mReductionFixed.add(pStr);
 
      List<DrxRoomCategoryData> pArray = DrxRoomManager.instance().RoomCategories;

      if (pArray == null)
      {
        return ResultStatus.kNotSet;
      }

      // Only receives the found index from find, which is never used here.
      int nDummy = 0;
      {
        int nCount = pArray.Count;
        for (int i = 0; i < nCount; ++i)
        {
          pRoomCategoryData = pArray[i];
          if (null != pRoomCategoryData)
          {
            if (!String.IsNullOrEmpty(pRoomCategoryData.Name) && cmbName.Items.IndexOf(pRoomCategoryData.Name) < 0)
            {
              cmbName.Items.Add(pRoomCategoryData.Name);
            }

            if (!String.IsNullOrEmpty(pRoomCategoryData.Category) && !mType.find(pRoomCategoryData.Category, ref nDummy))
            {
              mType.add(pRoomCategoryData.Category);
            }
            if (!mAccountability.find(pRoomCategoryData.Accountability, ref nDummy))
            {
              mAccountability.add(pRoomCategoryData.Accountability);
            }
            // Only the first custom data entry of a category is consulted, and it must be of the
            // type that matches the active standard.
            if (bStandard_DIN277_1 && pRoomCategoryData.CustomDataArray.size() > 0)
            {
              DrxDeuRoomCategoryData roomCategoryData = pRoomCategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
              if (roomCategoryData != null)
              {
                if (!String.IsNullOrEmpty(roomCategoryData.AreaTypeDIN277_1) && !mAreaTypeDIN277_1.find(roomCategoryData.AreaTypeDIN277_1, ref nDummy))
                {
                  mAreaTypeDIN277_1.add(roomCategoryData.AreaTypeDIN277_1);
                }
                if (!String.IsNullOrEmpty(roomCategoryData.UseTypeDIN277_2) && !mUseTypeDIN277_2.find(roomCategoryData.UseTypeDIN277_2, ref nDummy))
                {
                  mUseTypeDIN277_2.add(roomCategoryData.UseTypeDIN277_2);
                }
                if (!String.IsNullOrEmpty(roomCategoryData.NFADivisionDIN277_2) && !mNFADivisionDIN277_2.find(roomCategoryData.NFADivisionDIN277_2, ref nDummy))
                {
                  mNFADivisionDIN277_2.add(roomCategoryData.NFADivisionDIN277_2);
                }
              }
            }
            //DIN277-2016 data
            if (bStandard_DIN277_2016 && pRoomCategoryData.CustomDataArray.size() > 0)
            {
              DrxDeuRoomCategoryDataDIN277_2016 roomCategoryData = pRoomCategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
              if (roomCategoryData != null)
              {
                if (!String.IsNullOrEmpty(roomCategoryData.AreaTypeDIN277_2016) && !mAreaTypeDIN277_2016.find(roomCategoryData.AreaTypeDIN277_2016, ref nDummy))
                {
                  mAreaTypeDIN277_2016.add(roomCategoryData.AreaTypeDIN277_2016);
                }
                if (!String.IsNullOrEmpty(roomCategoryData.NRASubdivisionDIN277_2016) && !mNRASubdivisionDIN277_2016.find(roomCategoryData.NRASubdivisionDIN277_2016, ref nDummy))
                {
                  mNRASubdivisionDIN277_2016.add(roomCategoryData.NRASubdivisionDIN277_2016);
                }
              }
            }

            if (!String.IsNullOrEmpty(pRoomCategoryData.Comments) && !mComments.find(pRoomCategoryData.Comments, ref nDummy))
            {
              mComments.add(pRoomCategoryData.Comments);
            }
          }
        }
      }

      // Add current values as well
      pStr = mRoomData.CategoryData.Name;
      if (!String.IsNullOrEmpty(pStr) && cmbName.Items.IndexOf(pStr) < 0)
      {
        cmbName.Items.Add(pStr);
      }
      int idx = nDummy;
      if (!mType.find(mRoomData.CategoryData.Category, ref idx))
      {
        mType.add(mRoomData.CategoryData.Category);
      }
      if (!mAccountability.find(mRoomData.Accountability, ref idx))
      {
        mAccountability.add(mRoomData.Accountability);
      }
      mRoomGroupName = mRoomData.CategoryData.RoomGroupName;

      // The room's own proportional reduction is added if it is not a seed, e.g. 0.05 joins 0.00
      // to 0.03.
      if (!mReductionProp.find(mRoomData.ReductionData.ProportionalReduction, ref idx))
      {
        mReductionProp.add(mRoomData.ReductionData.ProportionalReduction);
      }
      // The room's fixed reduction is formatted the same way as the seeds, so the text lookup
      // finds an existing seed.
      DrxUtilDb.unitConverter.toString(Units.kLength, mRoomData.ReductionData.FixedReductionGlobal, ref pStr);
      if (!String.IsNullOrEmpty(pStr) && !mReductionFixed.find(pStr, ref idx))
      {
        mReductionFixed.add(pStr);
      }

      //DIN277-1 data
      if (bStandard_DIN277_1 && mRoomData.CategoryData.CustomDataArray.size() > 0)
      {
        DrxDeuRoomCategoryData roomCategoryData = mRoomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
        if (roomCategoryData != null)
        {
          if (!String.IsNullOrEmpty(roomCategoryData.AreaTypeDIN277_1) && !mAreaTypeDIN277_1.find(roomCategoryData.AreaTypeDIN277_1, ref idx))
          {
            mAreaTypeDIN277_1.add(roomCategoryData.AreaTypeDIN277_1);
          }
          if (!String.IsNullOrEmpty(roomCategoryData.UseTypeDIN277_2) && !mUseTypeDIN277_2.find(roomCategoryData.UseTypeDIN277_2, ref idx))
          {
            mUseTypeDIN277_2.add(roomCategoryData.UseTypeDIN277_2);
          }
          if (!String.IsNullOrEmpty(roomCategoryData.NFADivisionDIN277_2) && !mNFADivisionDIN277_2.find(roomCategoryData.NFADivisionDIN277_2, ref idx))
          {
            mNFADivisionDIN277_2.add(roomCategoryData.NFADivisionDIN277_2);
          }
        }
      }
      //DIN277-2016 data
      if (bStandard_DIN277_2016 && mRoomData.CategoryData.CustomDataArray.size() > 0)
      {
        DrxDeuRoomCategoryDataDIN277_2016 roomCategoryData = mRoomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
        if (roomCategoryData != null)
        {
          if (!String.IsNullOrEmpty(roomCategoryData.AreaTypeDIN277_2016) && !mAreaTypeDIN277_2016.find(roomCategoryData.AreaTypeDIN277_2016, ref idx))
          {
            mAreaTypeDIN277_2016.add(roomCategoryData.AreaTypeDIN277_2016);
          }
          if (!String.IsNullOrEmpty(roomCategoryData.NRASubdivisionDIN277_2016) && !mNRASubdivisionDIN277_2016.find(roomCategoryData.NRASubdivisionDIN277_2016, ref idx))
          {
            mNRASubdivisionDIN277_2016.add(roomCategoryData.NRASubdivisionDIN277_2016);
          }
        }
      }

      if (!String.IsNullOrEmpty(mRoomData.CategoryData.Comments) && !mComments.find(mRoomData.CategoryData.Comments, ref idx))
      {
        mComments.add(mRoomData.CategoryData.Comments);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Copies name, category, accountability, comments and, when both sides carry matching custom
    /// data, the DIN 277 fields from the chosen category into mRoomData. It also takes the number
    /// from the edit box, then rebuilds the main page and its grid.
    /// </summary>
    ResultStatus updateRoomCategoryData(DrxRoomCategoryData data)
    {
      // Update RoomData
      mRoomData.CategoryData.Name = (data.Name);
      mRoomData.Number = edtNumber.Text;

      mRoomData.CategoryData.Category = (data.Category);
      mRoomData.Accountability = (data.Accountability);

      var aopts = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
      if (aopts != null)
      {
        // Custom data is copied only when both sides have an entry and both first entries have the
        // type of the active standard. Otherwise the room keeps its own values.
        if (((int)aopts.AreaCalculationCurrentStandard == DIN_277_1_STANDARD) && (mRoomData.CategoryData.CustomDataArray.size() > 0) && (data.CustomDataArray.size() > 0))
        {
          DrxDeuRoomCategoryData destCategoryData = mRoomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
          if (destCategoryData != null)
          {
            DrxDeuRoomCategoryData srcCategoryData = data.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
            if (srcCategoryData != null)
            {
              destCategoryData.Range = srcCategoryData.Range;
              destCategoryData.AreaTypeDIN277_1 = srcCategoryData.AreaTypeDIN277_1;
              destCategoryData.UseTypeDIN277_2 = srcCategoryData.UseTypeDIN277_2;
              destCategoryData.NFADivisionDIN277_2 = srcCategoryData.NFADivisionDIN277_2;
            }
          }
        }
        if (((int)aopts.AreaCalculationCurrentStandard == DIN_277_2016_STANDARD) && (mRoomData.CategoryData.CustomDataArray.size() > 0) && (data.CustomDataArray.size() > 0))
        {
          DrxDeuRoomCategoryDataDIN277_2016 destCategoryData = mRoomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
          if (destCategoryData != null)
          {
            DrxDeuRoomCategoryDataDIN277_2016 srcCategoryData = data.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
            if (srcCategoryData != null)
            {
              destCategoryData.RoomEnclosure = srcCategoryData.RoomEnclosure;
              destCategoryData.AreaTypeDIN277_2016 = srcCategoryData.AreaTypeDIN277_2016;
              destCategoryData.NRASubdivisionDIN277_2016 = srcCategoryData.NRASubdivisionDIN277_2016;
            }
          }
        }
      }

      mRoomData.CategoryData.Comments = (data.Comments);

      // Update gui
      return showDataInMainPage(true);
    }

    /// <summary>
    /// Renumbers the data ids to the array indices, rebuilds all rows from SubRoomDatas and records
    /// the first row's id. With an empty array FirstRowDataId stays -1. With three sub-areas the
    /// ids become 0, 1 and 2, which the handlers read back from the row Tag.
    /// </summary>
    void fillSubAreasGrid()
    {
      // The rows are keyed by the sub-areas' ids, which the dialog reads as their index.
      for (int i = 0; i < mRoomData.SubRoomDatas.size(); i++)
        (mRoomData.SubRoomDatas.getAt(i) as DrxSubRoomData)?.setDataId(i);
      grdSubareas.clear();
      grdSubareas.init(mRoomData.SubRoomDatas);
      grdSubareas.FirstRowDataId = -1;
      if (mRoomData.SubRoomDatas.size() > 0)
      {
        DrxSubRoomData pSubRoomData = mRoomData.SubRoomDatas.getAt(0) as DrxSubRoomData;
        if (pSubRoomData != null)
          grdSubareas.FirstRowDataId = pSubRoomData.getDataId(-1);
      }
    }

    /// <summary>
    /// The central recompute. It reads both grids into mRoomData, rebuilds the fixed-reduction
    /// profiles, computes the area and refreshes the main page. Returns the status of computeArea,
    /// and the status of the refresh is not returned.
    /// </summary>
    public ResultStatus updateRoomData(bool bGetAccountabilityFromMainPage, bool recreateGrid)
    {
      ResultStatus rs;
      getDataFromDialog(bGetAccountabilityFromMainPage, null); // goal : update surface for Feet/Meters updates

      using (DrxAreaCalculationContext pContext = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
      {
        pContext.CalculationUsage = CalculationUsage.kInvalid;
        // make sure we have the correct data to compute
        mRoomData.createProfilesWithFixedReduction();

        rs = mRoomData.computeArea(pContext);

        // While OK or Cancel has the focus, only the main page is refreshed
        if (btnOK.Focused)
        {
          showDataInMainPage(recreateGrid); // First, Update property panel with the new values...
        }
        else if (btnCancel.Focused)
        {
          showDataInMainPage(recreateGrid);
        }
        else
        {
          // This path goes through showDataInDialog, which silences the name handler. The two
          // branches above call showDataInMainPage directly and leave mInitialised as it is.
          showDataInDialog(recreateGrid); // First, Update property panel with the new values...
        }
      }
      return rs; 
    }

    /// <summary>
    /// Rebuilds the choice lists, puts them into a properties context, creates the grid properties
    /// from mRoomData and fills in their values. Returns kFail without property arrays, otherwise
    /// the status of setDataToDialog. bAdd is passed to the context unchanged.
    /// </summary>
    public ResultStatus showRoomDataInGrid(bool bAdd)
    {
      DrxPropertiesContextRoomEdit ctx = null;
      
      // Will we replace the content of the existing grid
      DrxPropertyArrayArray paa = grdList.PropertyArrayArray;
      if (paa == null)
      {
        return ResultStatus.kFail;
      }

      getStringLists();
      
      // Fill the context with the available values
      {
        using (DrxArray vals = new DrxArray())
        {
            // The proportional reduction choices handed to the grid are only the room's current
            // value.
            vals.add(mRoomData.ReductionData.ProportionalReduction);
            using (DrxPropertiesContextRoomEdit _ctx = new DrxPropertiesContextRoomEdit(paa))
            {
                _ctx.Add = bAdd;
                _ctx.Type = mType;
                _ctx.Accountability = mAccountability;
                _ctx.Comments = mComments;
                _ctx.ReductionTypes = mReductionTypes;
                _ctx.ReductionFixed = mReductionFixed;
                _ctx.ReductionProp = vals;

                ctx = _ctx;

                DrxAreaCalculationOptionsData pAreaCalculationOptionsData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                if (pAreaCalculationOptionsData != null)
                {
                  if ((int)pAreaCalculationOptionsData.AreaCalculationCurrentStandard == DIN_277_1_STANDARD)
                  {
                    // For the DIN 277 standards, a DIN context copies the base settings with
                    // op_Assign and adds the standard's lists. ctx then points to it instead of
                    // the base context.
                    DrxPropertiesContextDeuRoomEdit _ctxDeu = new DrxPropertiesContextDeuRoomEdit(paa);
                    _ctxDeu.op_Assign(_ctx);
                    _ctxDeu.AreaTypeDIN277_1 = mAreaTypeDIN277_1;
                    _ctxDeu.UseTypeDIN277_2 = mUseTypeDIN277_2;
                    _ctxDeu.NFADivisionDIN277_2 = mNFADivisionDIN277_2;
                    _ctxDeu.Sector = mSector;

                    ctx = _ctxDeu;
                  }
                  if ((int)pAreaCalculationOptionsData.AreaCalculationCurrentStandard == DIN_277_2016_STANDARD)
                  {
                    DrxPropertiesContextDeuRoomEdit _ctxDeu = new DrxPropertiesContextDeuRoomEdit(paa);
                    _ctxDeu.op_Assign(_ctx);
                    _ctxDeu.RoomEnclosure = mRoomEnclosure;
                    _ctxDeu.AreaTypeDIN277_2016 = mAreaTypeDIN277_2016;
                    _ctxDeu.NRASubdivisionDIN277_2016 = mNRASubdivisionDIN277_2016;

                    ctx = _ctxDeu;
                  }
                }

                // Insert the properties into the grid, basing the number of rows on the content of data
                mRoomData.createProperties(ctx);

                // Fill the grid with data values
                return mRoomData.setDataToDialog(ctx);
            }
        }
      }
    }

    #endregion Private methods

    /// <summary>
    /// The designer components are released first, then the base form, then the value arrays this
    /// dialog owns.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        components?.Dispose();
      }

      base.Dispose(disposing);

      if (disposing)
      {
        mReductionProp.Dispose();
        mReductionFixed.Dispose();
        mReductionTypes.Dispose();
        mComments.Dispose();
        mNRASubdivisionDIN277_2016.Dispose();
        mAreaTypeDIN277_2016.Dispose();
        mRoomEnclosure.Dispose();
        mSector.Dispose();
        mNFADivisionDIN277_2.Dispose();
        mUseTypeDIN277_2.Dispose();
        mAreaTypeDIN277_1.Dispose();
        mAccountability.Dispose();
        mType.Dispose();
        mRemovedManualSubRooms.Dispose();
      }
    }

    /// <summary>
    /// Reacts only to user changes after construction, and not during a category update or a
    /// same-name rewrite. It applies the first category whose name matches exactly and
    /// case-sensitively, and recomputes when the accountability changes.
    /// </summary>
    private void cmbName_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (mInitialised && !mbUpdating && !mbRoomNameNotChanged)
      {
        // Get info from current selection
        int nAccountabilityFromMainPage = mRoomData.Accountability;
        string name = cmbName.Text;
        {
          List<DrxRoomCategoryData> pArray = DrxRoomManager.instance().RoomCategories;
          if (pArray != null)
          {
            DrxRoomCategoryData data = null;
            int nCount = pArray.Count;
            for (int i = 0; i < nCount; ++i)
            {
              data = pArray[i];
              if (null != data && name == data.Name)
              {
                // mbUpdating blocks re-entry while updateRoomCategoryData rewrites cmbName.
                mbUpdating = true;
                updateRoomCategoryData(data);
                mbUpdating = false;
                break;
              }
            }

            // Force accountability_old(from dialog) == accountability_new(from RoomData)
            if (data != null && data.Accountability != nAccountabilityFromMainPage)
            {
              updateRoomData(true, true);
              grdList.update();
              fillSubAreasGrid();
            }
            cmbName.Focus(); // to show the caret
          }
        }
      }
    }

    /// <summary>
    /// Ensures the number contains an ASCII digit by appending "1" when none is present, e.g.
    /// "Office" becomes "Office1" and "" becomes "1", while "A2" stays as it is.
    /// </summary>
    private void edtNumber_Leave(object sender, System.EventArgs e)
    {
      char[] szNumbers = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
      string szInputText = edtNumber.Text;

      if (szInputText.IndexOfAny(szNumbers) < 0)
      {
        edtNumber.Text = szInputText + "1";
      }
    }

    /// <summary>
    /// Collapses the text selection of the name combo box. A tab change runs the same step.
    /// </summary>
    private void DrxUiEditRoom_SizeChanged(object sender, System.EventArgs e)
    {
      cmbName.Select(0, 0);
    }

    private void btnOK_Click(object sender, System.EventArgs e)
    {
      mOkClicked = true;
    }

    /// <summary>
    /// A pending retry cancels this one close and resets itself. Otherwise the number gets its
    /// digit check, because closing may not raise Leave on the edit box.
    /// </summary>
    private void DrxUiEditRoom_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (mCancelRetry)
      {
        mCancelRetry = false;
        e.Cancel = true;
      }
      else
      {
        if (mOkClicked)
        {
          // If we had OK'd we don't test anymore, so that values can go through...
          mOkClicked = false;
        }
        edtNumber_Leave(null, null); // simulate a leave to ensure correct number in cases where no leave event is generated...
      }
    }

    private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
      DrxUiEditRoom_SizeChanged(sender, e);
    }

    /// <summary>
    /// F1 shows the help page that belongs to the selected tab. Other tabs and missing resources
    /// show nothing.
    /// </summary>
    private void DrxUiEditRoom_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
    {
      DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      if (pResMgr != null)
      {
        string pHelpFile = pResMgr.getString("HELP_FILENAME");
        if (tabControl1.SelectedTab == tabMain)
        {
          DrxUtilDb.showHelpPage(this, pHelpFile, pResMgr.getString("HELP_PAGE_ROOM_EDIT_MAIN"));
        }
        else if (tabControl1.SelectedTab == tabSubAreas)
        {
          DrxUtilDb.showHelpPage(this, pHelpFile, pResMgr.getString("HELP_PAGE_ROOM_EDIT_SUBAREAS"));
        }
      }
    }

    /// <summary>
    /// Processes a dialog key.
    /// </summary>
    /// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"></see> values that represents the key to process.</param>
    /// <returns>
    /// true if the keystroke was processed and consumed by the control; otherwise, false to allow further processing.
    /// </returns>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      // Validation is switched off while Cancel is clicked, so invalid fields cannot block Escape,
      // and then set back to Inherit. The key is consumed.
      if (keyData == Keys.Escape)
      {
        AutoValidate = AutoValidate.Disable;
        CancelButton.PerformClick();
        AutoValidate = AutoValidate.Inherit;
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }

    private void btnHighlight_Click(object sender, EventArgs e)
    {
      // Highlighting needs at least one whole row selected. Otherwise an instruction message is
      // shown, using the base module's resources.
      if (1 > grdSubareas.SelectedRows.Count)
      {
        DrxResourceManager pResMgr = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        if (pResMgr != null)
        {
          DrxUiManager.instance().showTaskDialog_Instruction(
              DrxUiManager.instance().getCurrentDialog(),
              pResMgr.getString("TaskDialog_Title_NoRowsSelected"),
              pResMgr.getString("ERROR_Highlight_SelectEntireRow"),
              TaskDialogButtons.kOk);
        }
      }
      else
      {
        startHighlight();
      }
    }

    /// <summary>
    /// Picking manual sub-areas is refused for rooms in the redundant or not-enclosed state, with a
    /// message that names which state applies. Other states start the selection.
    /// </summary>
    private void btnAddSubAreas_Click(object sender, EventArgs e)
    {
      // Add Action not allowed on redundancy or enclosure rooms
      RoomState rs = DrxRoomManager.instance().getRoomState(mRoomData.Element as Room);
      if ((rs == RoomState.kRedundant) || (rs == RoomState.kNotEnclosed))
      {
        DrxResourceManager pResMarMan = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
        if (pResMarMan != null)
        {
          string pMessage, pMessageDetails;
          string pTitle;
          if (RoomState.kRedundant == rs)
          {
            pTitle = pResMarMan.getString("TaskDialog_Title_RedundantRoom");
            pMessage = pResMarMan.getString("ERROR_Reduntant_Room_Cannot_Add");
            pMessageDetails = pResMarMan.getString("ERROR_Reduntant_Room_Cannot_Add_Hint");
          }
          else
          {
            pTitle = pResMarMan.getString("TaskDialog_Title_RoomNotEnclosed");
            pMessage = pResMarMan.getString("ERROR_Not_Enclosed_Room_Cannot_Add");
            pMessageDetails = pResMarMan.getString("ERROR_Not_Enclosed_Room_Cannot_Add_Hint");
          }
          DrxUiManager.instance().showTaskDialog_InstructionContent(
              DrxUiManager.instance().getCurrentDialog(),
              pTitle,
              pMessage,
              pMessageDetails,
              TaskDialogButtons.kOk);
        }
        return;
      }
      startSelection();
    }

    /// <summary>
    /// Clears the current-dialog registration that Shown set, so that later task dialogs no longer
    /// use this form as their parent.
    /// </summary>
    private void DrxUiEditRoom_FormClosed(object sender, FormClosedEventArgs e)
    {
      DrxUiManager.instance().setCurrentDialog(null);
    }

    private void DrxUiEditRoom_Shown(object sender, EventArgs e)
    {
      DrxUiManager.instance().setCurrentDialog(this);
    }

    /// <summary>
    /// Filters the rows the grid proposes to delete, given in result, walking backwards so that
    /// removeAt(i) still hits the right entry. Entries that are not kMainArea are dropped from the
    /// list, and kMainArea entries with an element are recorded in mRemovedManualSubRooms. An empty
    /// list shows a message, and nothing is done without both resource managers.
    /// </summary>
    private void doDeleteRows(ref object result)
    {
      DrxResourceManager pResMgrGrid = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      DrxResourceManager pResMgrDlg = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

      if ((pResMgrGrid != null) && (pResMgrDlg != null))
      {
        DrxArray pRemovedSubAreasCategories = result as DrxArray;
        if (pRemovedSubAreasCategories != null)
        {
          for (int i = pRemovedSubAreasCategories.size() - 1; i >= 0; --i)
          {
            DrxSubRoomData pSubRoomData = pRemovedSubAreasCategories.getAt(i) as DrxSubRoomData;
            if (pSubRoomData != null)
            {
              if (SubRoomType.kMainArea != pSubRoomData.SubRoomType)
              {
                // Only manual subareas may be deleted: drop the others from the deletion list
                if (ResultStatus.kOk != pRemovedSubAreasCategories.remove(pSubRoomData))
                {
                  // When removing by object fails, the entry is removed by its index instead.
                  pRemovedSubAreasCategories.removeAt(i);
                }
              }
              else if (pSubRoomData.Element != null)
              {
                // On contours, if an Element already exists
                // record contour in the list of contours to be deleted
                mRemovedManualSubRooms.add(pSubRoomData);
              }
            }
          }
        }
        // If nothing of the deletion left, assume a user error
        if (pRemovedSubAreasCategories == null || pRemovedSubAreasCategories.size() <= 0)
        {
          DrxUiManager.instance().showTaskDialog_Instruction(
            DrxUiManager.instance().getCurrentDialog(),
            pResMgrGrid.getString("TaskDialog_Title_CannotDeleteManualSubarea"),
            pResMgrDlg.getString("ERROR_Delete_OnlyManualSubareas"),
            TaskDialogButtons.kOk);
        }
      }
    }

    /// <summary>
    /// Sends the delete button through the grid's menu handling with kDelete, so deleting follows
    /// the same path as the grid's context menu.
    /// </summary>
    private void buttonDelete_Click(object sender, EventArgs e)
    {
      DrxUiPropertyGridView pDrxUiGrid = grdSubareas;
      if (pDrxUiGrid != null)
        pDrxUiGrid.OnMenuItemClick(MenuItems.kDelete);
    }
  }

}
