/*
 * Lets the user assign material styles to rooms through a property grid. setDataToDialog loads the
 * RrxArray held in mData into the grid and fills the combo box with the materials manager's style
 * names. getDataFromDialog writes grid edits back into that same array. The Apply button writes
 * the chosen style name into the grid's current row for the property named by PropertySelectable,
 * which starts empty and is set from outside. The highlight button, or the grid's highlight menu
 * item routed through onPropertyEvent, needs at least one selected row before it starts the base
 * dialog's highlight; doHighlight then marks the rooms of the selected rows in the current view.
 */
using System;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using System.Windows.Forms;
using System.Text;
using Autodesk.Revit.Attributes;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Registers itself as the grid's data-property editor so the grid can call back into the dialog;
  /// only the highlight menu event is acted on, and the other callbacks report kNotFound or return
  /// no sub-data.
  /// </summary>
  public class RrxUiDialogRoomMaterialStyleSelection : Jalranix.RrxUi.RrxUiDialog, Jalranix.RrxData.RrxProperties.RrxIDataPropertiesEditor
  {
    #region Member Variables
    private bool mbUpdatingUi;
    private string msPropertySelectable;
    private System.Windows.Forms.Button OK;
    private System.Windows.Forms.Button Cancel;
    private System.Windows.Forms.Button Help;
    private System.Windows.Forms.Button mApplyButton;
    private Jalranix.RrxUi.RrxUiComboBoxExtended mMaterialStylesComboBox;
    private System.Windows.Forms.Label mLblMaterialStyles;
    private Jalranix.RrxUi.RrxUiPropertyGridView mMaterialStyleGrid;
    private System.Windows.Forms.Button btnRoomHighlight;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.ImageList mImgLst16x16;
    private System.ComponentModel.IContainer components;
    #endregion

    /// <summary>
    /// Connects the grid to this dialog as its property editor and image list, and loads default
    /// column widths from the RoomBook resources when that manager exists; if any step throws, the
    /// base dialog is disposed and the exception is rethrown.
    /// </summary>
    public RrxUiDialogRoomMaterialStyleSelection(RrxIFormatQuantityData prompt)
      : base("RoomMaterialStyleSelection", prompt)
    {
      try
      {
        InitializeComponent();
        base.initValidation(OK, Cancel, Help);
        System.Windows.Forms.DataGridView grid = mMaterialStyleGrid;
        RrxUiUtil.fixDataGridView(ref grid);
        Jalranix.RrxUtils.RrxUtil.makeTransparentBitmapButton(btnRoomHighlight, 1, 1);
        mbUpdatingUi = false;
        msPropertySelectable = string.Empty;
        this.mMaterialStyleGrid.PropertyArrayArray.DataPropertyEditor = this;
        this.mMaterialStyleGrid.PropertyArrayArray.ImageList = this.mImgLst16x16;

        RrxResourceManager resourceMgrType = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
        if (resourceMgrType != null)
        {
          string defaultColumnWidthsStr = resourceMgrType.getString("GRID_Default_ApplySurfaceMaterials");
          this.mMaterialStyleGrid.DefaultColWidths = defaultColumnWidthsStr;
        }
      }
      catch
      {
        base.Dispose(true);
        throw;
      }
    }
    #region Overrides
    /// <summary>
    /// Does nothing unless mData is an RrxArray. The combo box is cleared before it is refilled so
    /// that repeated calls do not duplicate entries, and entries that are not strings are skipped.
    /// </summary>
    public override void setDataToDialog()
    {
      RrxArray dataArr = mData as RrxArray;
      if (dataArr == null)
        return;

      this.mMaterialStyleGrid.init(dataArr);

      mMaterialStylesComboBox.clear();

      var materialStyleNamesStrCA = Jalranix.RrxDataManagers.RrxMaterialsManager.instance().getMaterialStyleNames();
      if (materialStyleNamesStrCA != null)
      {
        var materialStyleNamesCount = materialStyleNamesStrCA.size();
        for (int ii = 0; ii < materialStyleNamesCount; ii++)
        {
          var materialStyleName = materialStyleNamesStrCA.getAt(ii) as string;
          if (materialStyleName != null)
            mMaterialStylesComboBox.addItem(materialStyleName);
        }
        // The first name is preselected, so Apply has a value before the user picks one.
        mMaterialStylesComboBox.Text = materialStyleNamesStrCA.getAt(0) as string;
      }

    }

    /// <summary>
    /// Copies grid edits back into the same RrxArray the grid was loaded from; when mData is not an
    /// array there is nothing to write.
    /// </summary>
    public override void getDataFromDialog()
    {
      RrxArray dataArr = mData as RrxArray;
      if (dataArr == null)
        return;

      var propArrayArray = this.mMaterialStyleGrid.PropertyArrayArray;
      if (propArrayArray != null)
      {
        propArrayArray.getDataFromDialog(dataArr);
      }

    }

    public override void dialogShown()
    {
    }

    /// <summary>
    /// Help file and page come from the RoomBook resources; the page is set only when a file name
    /// was found, otherwise helpPage keeps the caller's value.
    /// </summary>
    public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
    {
      string id;
      RrxResourceManager resourceMgrType = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
      if (resourceMgrType != null)
      {
        helpFileName = resourceMgrType.getString("Help_FileName");
        if (helpFileName != null)
        {
          id = resourceMgrType.getString("Help_ApplyMaterialType");
          helpPage = id;
        }
      }
    }

    /// <summary>
    /// Registers the grid so its layout is saved with the window state.
    /// </summary>
    public override void addControlsToWindowState()
    {
      mWindowState.AddControlForAutoSave(mMaterialStyleGrid);
    }

    /// <summary>
    /// Collects the rooms behind the selected grid rows and highlights them as elements in the
    /// current view, drawing only outer contours and skipping the view-visibility check. Rows
    /// without a room are skipped, and nothing is highlighted when hasSelection reports no
    /// selection.
    /// </summary>
    public override void doHighlight(object obj)
    {

      RrxArray roomAppMatStyleDataAA = null;
      RrxArray roomAppMatStyDataAry = null;
      roomAppMatStyleDataAA = this.mData as RrxArray;

      if (roomAppMatStyleDataAA != null)
      {
        roomAppMatStyDataAry = new RrxRoomMaterialStyleDataArray();

        if (roomAppMatStyDataAry != null)
        {
          mMaterialStyleGrid.getSelectedData(roomAppMatStyleDataAA, roomAppMatStyDataAry);

          using (var highlightContext = new RrxHighlightContext())
          {
            // Set selection data
            RrxSelectionData selectionData = new RrxSelectionData(highlightContext);
            if (selectionData != null)
            {
              for (int ii = 0, idii = roomAppMatStyDataAry.size(); ii < idii; ++ii)
              {
                var roomAppMatStyDataA = roomAppMatStyDataAry.getAt(ii) as RrxRoomMaterialStyleData;
                if (roomAppMatStyDataA != null && roomAppMatStyDataA.Room != null)
                  selectionData.ElementIds.add(roomAppMatStyDataA.Room.Id);
              }
              highlightContext.SelectionData.Add(selectionData);

              if (highlightContext.hasSelection())
              {
                // Set criteria data
                highlightContext.ViewId.setElement(Jalranix.RrxUtils.RrxContext.currentContext().view());
                highlightContext.HighlightMethod = HighlightMethod.kElement;
                highlightContext.HatchDetailLevel = HatchDetailLevel.kOnlyOuterContour;
                highlightContext.CheckViewVisibility = false;
                RrxPrompt.highlight(highlightContext);
              }
            }
          }
        }
      }

    }

    public override void doSelection()
    {
      // Not used anymore since we now have a grid instead of a list
    }

    public override void subdialogClosed(RrxUiDialog dlg, System.Windows.Forms.DialogResult res)
    {
    }
    #endregion

    #region IRrxDataPropertyEditor Implementation
    public virtual RrxEnums.ResultStatus getCurrentData(ref RrxIDataProperties data)
    {
      return RrxEnums.ResultStatus.kNotFound;
    }

    public virtual RrxEnums.ResultStatus startSubdialog(object value)
    {
      return RrxEnums.ResultStatus.kNotFound;
    }

    /// <summary>
    /// Only kMenuItemStart for the highlight item is handled, by running the same path as the
    /// highlight button; every event returns kOk.
    /// </summary>
    public virtual RrxEnums.ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
    {
      // Highlight Button event
      if (propEvent == PropertyEvent.kMenuItemStart && (MenuItems)obj == MenuItems.kHighlight)
      {
        btnRoomHighlight_Click(this, null);
      }
      return RrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Reports no sub-data: dataArr is cleared and kOk is returned.
    /// </summary>
    public virtual RrxEnums.ResultStatus getSubDataArray(RrxIDataProperties data, ref RrxUtils.RrxArray dataArr)
    {
      dataArr = null;
      return RrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Names the grid property that Apply writes the chosen style into; it starts as an empty
    /// string.
    /// </summary>
    public string PropertySelectable
    {
      get { return msPropertySelectable; }
      set { msPropertySelectable = value; }
    }
    #endregion

    /// <summary>
    /// Disposes the designer components, and calls the base disposal in finally so it still runs if
    /// that throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (components != null)
            components.Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogRoomMaterialStyleSelection));
      this.OK = new System.Windows.Forms.Button();
      this.Cancel = new System.Windows.Forms.Button();
      this.Help = new System.Windows.Forms.Button();
      this.mLblMaterialStyles = new System.Windows.Forms.Label();
      this.mMaterialStylesComboBox = new Jalranix.RrxUi.RrxUiComboBoxExtended();
      this.mApplyButton = new System.Windows.Forms.Button();
      this.mMaterialStyleGrid = new Jalranix.RrxUi.RrxUiPropertyGridView();
      this.btnRoomHighlight = new System.Windows.Forms.Button();
      this.mImgLst16x16 = new System.Windows.Forms.ImageList(this.components);
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.mMaterialStyleGrid)).BeginInit();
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
      // Help
      // 
      resources.ApplyResources(this.Help, "Help");
      this.Help.Name = "Help";
      this.Help.UseVisualStyleBackColor = true;
      // 
      // mLblMaterialStyles
      // 
      resources.ApplyResources(this.mLblMaterialStyles, "mLblMaterialStyles");
      this.mLblMaterialStyles.Name = "mLblMaterialStyles";
      // 
      // mMaterialStylesComboBox
      // 
      resources.ApplyResources(this.mMaterialStylesComboBox, "mMaterialStylesComboBox");
      this.mMaterialStylesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.mMaterialStylesComboBox.FormattingEnabled = true;
      this.mMaterialStylesComboBox.ImgList = null;
      this.mMaterialStylesComboBox.Name = "mMaterialStylesComboBox";
      this.mMaterialStylesComboBox.OwnerDraw = false;
      // 
      // mApplyButton
      // 
      resources.ApplyResources(this.mApplyButton, "mApplyButton");
      this.mApplyButton.Name = "mApplyButton";
      this.mApplyButton.UseVisualStyleBackColor = true;
      this.mApplyButton.Click += new System.EventHandler(this.mApplyButton_Click);
      // 
      // mMaterialStyleGrid
      // 
      resources.ApplyResources(this.mMaterialStyleGrid, "mMaterialStyleGrid");
      this.mMaterialStyleGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.mMaterialStyleGrid.DefaultColWidths = "";
      this.mMaterialStyleGrid.FirstRowDataId = null;
      this.mMaterialStyleGrid.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      this.mMaterialStyleGrid.HideRowHeader = false;
      this.mMaterialStyleGrid.MessageWhenEmpty = "";
      this.mMaterialStyleGrid.Name = "mMaterialStyleGrid";
      this.mMaterialStyleGrid.RowHeightAdjustment = 0;
      this.mMaterialStyleGrid.ShowChangedCells = false;
      this.mMaterialStyleGrid.ShowMessageWhenEmpty = false;
      this.mMaterialStyleGrid.TreeViewExtended = null;
      this.mMaterialStyleGrid.TreeViewExtendedRootNode = null;
      // 
      // btnRoomHighlight
      // 
      this.btnRoomHighlight.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this.btnRoomHighlight, "btnRoomHighlight");
      this.btnRoomHighlight.ImageList = this.mImgLst16x16;
      this.btnRoomHighlight.Name = "btnRoomHighlight";
      this.btnRoomHighlight.TabStop = false;
      this.toolTip.SetToolTip(this.btnRoomHighlight, resources.GetString("btnRoomHighlight.ToolTip"));
      this.btnRoomHighlight.UseVisualStyleBackColor = true;
      this.btnRoomHighlight.Click += new System.EventHandler(this.btnRoomHighlight_Click);
      // 
      // mImgLst16x16
      // 
      this.mImgLst16x16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImgLst16x16.ImageStream")));
      this.mImgLst16x16.TransparentColor = System.Drawing.Color.Transparent;
      this.mImgLst16x16.Images.SetKeyName(0, "highlight");
      // 
      // RrxUiDialogRoomMaterialStyleSelection
      // 
      this.AcceptButton = this.OK;
      this.CancelButton = this.Cancel;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.btnRoomHighlight);
      this.Controls.Add(this.mMaterialStyleGrid);
      this.Controls.Add(this.mApplyButton);
      this.Controls.Add(this.mLblMaterialStyles);
      this.Controls.Add(this.mMaterialStylesComboBox);
      this.Controls.Add(this.OK);
      this.Controls.Add(this.Help);
      this.Controls.Add(this.Cancel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RrxUiDialogRoomMaterialStyleSelection";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.mMaterialStyleGrid)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// The combo box text is the chosen style name; it is written into the current row's cell for
    /// the property named by msPropertySelectable.
    /// </summary>
    private void mApplyButton_Click(object sender, EventArgs e)
    {
      var selMaterialToApply = this.mMaterialStylesComboBox.Text;
      if (selMaterialToApply != null && this.msPropertySelectable != null)
      {
        this.mMaterialStyleGrid.setValueCurrent(this.msPropertySelectable, selMaterialToApply, true);
      }
    }

    /// <summary>
    /// Highlighting needs at least one selected row; otherwise a task dialog asks the user to
    /// select an entire row. Nothing happens when the base UI resources are unavailable.
    /// </summary>
    private void btnRoomHighlight_Click(object sender, EventArgs e)
    {
      RrxResourceManager resourceMgrType = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      if (resourceMgrType != null)
      {
        if (this.mMaterialStyleGrid.SelectedRows.Count < 1)
        {
          RrxUiManager.instance().showTaskDialog_Instruction(RrxUiManager.instance().getCurrentDialog(),
            resourceMgrType.getString("TaskDialog_Title_NoRowsSelected"),
            resourceMgrType.getString("ERROR_Highlight_SelectEntireRow"),
            TaskDialogButtons.kOk);
        }
        else
        {
          this.startHighlight();
        }
      }
    }

    #endregion
  }
}
