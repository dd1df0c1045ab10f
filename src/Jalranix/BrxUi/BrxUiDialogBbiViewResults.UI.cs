/*
 * Builds the results dialog: a category tree with highlight and totals panels, beside two tabbed
 * result grids with filters.
 */
namespace Jalranix.BrxUi
{
   public partial class BrxUiDialogBbiViewResults : BrxUiDialog, Jalranix.BrxData.BrxProperties.BrxIDataPropertiesEditor
   {
      /// <summary>
      /// Layout stays suspended while controls are added, then resumes once at the end.
      /// </summary>
      protected void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiViewResults));
         bitBtnImgList = new System.Windows.Forms.ImageList(components);
         btnOK = new System.Windows.Forms.Button();
         btnHelp = new System.Windows.Forms.Button();
         btnCancel = new System.Windows.Forms.Button();
         toolTipImageButtons = new System.Windows.Forms.ToolTip(components);
         mBtnExpandAll = new System.Windows.Forms.Button();
         mBtnCollapseAll = new System.Windows.Forms.Button();
         mBtnGoToElement = new System.Windows.Forms.Button();
         mBtnGoToHost = new System.Windows.Forms.Button();
         btnFilter = new System.Windows.Forms.Button();
         btnResetFilter = new System.Windows.Forms.Button();
         btnProjSummaryExpandAll = new System.Windows.Forms.Button();
         btnProjSummaryCollapseAll = new System.Windows.Forms.Button();
         mBtnHighlightTreeItem = new System.Windows.Forms.Button();
         mBtnCollapseTree = new System.Windows.Forms.Button();
         mBtnExpandTree = new System.Windows.Forms.Button();
         mBtnSetOverride = new System.Windows.Forms.Button();
         mBtnRemoveOveride = new System.Windows.Forms.Button();
         tabCtrl = new BrxUiTabControlExtended();
         tabCalcQnt = new System.Windows.Forms.TabPage();
         chkShowGridOverrideDifferentColor = new System.Windows.Forms.CheckBox();
         cmbFilterLevel = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         cmbFilterLevel2 = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         cmbFilterValue2 = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         cmbFilterOperator2 = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         lblFilter2 = new System.Windows.Forms.Label();
         cmbFilterField2 = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         cmbFilterValue = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         cmbFilterOperator = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         lblFilter = new System.Windows.Forms.Label();
         cmbFilterField = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         mGridBbi = new BrxUiPropertyTreeGridView();
         tabMatTotals = new System.Windows.Forms.TabPage();
         chkAutoHideSummaryColumns = new System.Windows.Forms.CheckBox();
         grdProjectSummary = new BrxUiPropertyTreeGridView();
         cmbHighlightIsolateType = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         lblIsolate = new System.Windows.Forms.Label();
         cmbUseView = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         lblUseView = new System.Windows.Forms.Label();
         cmbHighlightType = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         lblHighlight = new System.Windows.Forms.Label();
         lblTotalNrElements = new System.Windows.Forms.Label();
         lblComputedCount = new System.Windows.Forms.Label();
         lblInvalidPartText = new System.Windows.Forms.Label();
         lblInvalidPartCount = new System.Windows.Forms.Label();
         splitContainer1 = new System.Windows.Forms.SplitContainer();
         tabLayoutTree = new System.Windows.Forms.TableLayoutPanel();
         grpCategory = new System.Windows.Forms.GroupBox();
         mCmbTreeFilter = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         mLblTreeFilter = new System.Windows.Forms.Label();
         chkHideEmptyNodes = new System.Windows.Forms.CheckBox();
         mTreeCategory = new BrxUiTreeViewExtended();
         mMnuTreeContext = new System.Windows.Forms.ContextMenuStrip(components);
         mnuTreeHighlight = new System.Windows.Forms.ToolStripMenuItem();
         mnuTreeExpand = new System.Windows.Forms.ToolStripMenuItem();
         mnuTreeCollapse = new System.Windows.Forms.ToolStripMenuItem();
         grpHighlight = new BrxUiExpandableGroupBox();
         lblMore = new System.Windows.Forms.Label();
         lblLess = new System.Windows.Forms.Label();
         mCmbViewDisplayStyle = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
         mLblOptionsDisplayStyle = new System.Windows.Forms.Label();
         mLblHighlightDetails = new System.Windows.Forms.Label();
         mTrack = new System.Windows.Forms.TrackBar();
         grpTotals = new BrxUiExpandableGroupBox();
         lblHaveOverridesCount = new System.Windows.Forms.Label();
         lblHaveOverridesText = new System.Windows.Forms.Label();
         mBtnExpandCollapse = new System.Windows.Forms.Button();
         tabCtrl.SuspendLayout();
         this.tabCalcQnt.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.mGridBbi)).BeginInit();
         this.tabMatTotals.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.grdProjectSummary)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
         splitContainer1.Panel1.SuspendLayout();
         splitContainer1.Panel2.SuspendLayout();
         splitContainer1.SuspendLayout();
         tabLayoutTree.SuspendLayout();
         grpCategory.SuspendLayout();
         mMnuTreeContext.SuspendLayout();
         grpHighlight.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.mTrack)).BeginInit();
         grpTotals.SuspendLayout();
         SuspendLayout();
         // 
         // bitBtnImgList
         // 
         bitBtnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bitBtnImgList.ImageStream")));
         bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
         bitBtnImgList.Images.SetKeyName(0, "expand");
         bitBtnImgList.Images.SetKeyName(1, "collapse");
         bitBtnImgList.Images.SetKeyName(2, "search");
         bitBtnImgList.Images.SetKeyName(3, "set override");
         bitBtnImgList.Images.SetKeyName(4, "reset override");
         bitBtnImgList.Images.SetKeyName(5, "reset ALL overrides");
         bitBtnImgList.Images.SetKeyName(6, "goto element");
         bitBtnImgList.Images.SetKeyName(7, "goto host");
         bitBtnImgList.Images.SetKeyName(8, "filter off");
         bitBtnImgList.Images.SetKeyName(9, "filter partial");
         bitBtnImgList.Images.SetKeyName(10, "filter on");
         bitBtnImgList.Images.SetKeyName(11, "filter reset");
         // 
         // btnOK
         // 
         resources.ApplyResources(btnOK, "btnOK");
         btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
         btnOK.Name = "btnOK";
         btnOK.UseVisualStyleBackColor = true;
         // 
         // btnHelp
         // 
         resources.ApplyResources(btnHelp, "btnHelp");
         btnHelp.Name = "btnHelp";
         btnHelp.UseVisualStyleBackColor = true;
         // 
         // btnCancel
         // 
         resources.ApplyResources(btnCancel, "btnCancel");
         btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         btnCancel.Name = "btnCancel";
         btnCancel.UseVisualStyleBackColor = true;
         // 
         // mBtnExpandAll
         // 
         mBtnExpandAll.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnExpandAll, "mBtnExpandAll");
         mBtnExpandAll.ImageList = bitBtnImgList;
         mBtnExpandAll.Name = "mBtnExpandAll";
         toolTipImageButtons.SetToolTip(mBtnExpandAll, resources.GetString("mBtnExpandAll.ToolTip"));
         mBtnExpandAll.UseVisualStyleBackColor = true;
         mBtnExpandAll.Click += new System.EventHandler(mBtnExpandAll_Click);
         // 
         // mBtnCollapseAll
         // 
         mBtnCollapseAll.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnCollapseAll, "mBtnCollapseAll");
         mBtnCollapseAll.ImageList = bitBtnImgList;
         mBtnCollapseAll.Name = "mBtnCollapseAll";
         toolTipImageButtons.SetToolTip(mBtnCollapseAll, resources.GetString("mBtnCollapseAll.ToolTip"));
         mBtnCollapseAll.UseVisualStyleBackColor = true;
         mBtnCollapseAll.Click += new System.EventHandler(mBtnCollapseAll_Click);
         // 
         // mBtnGoToElement
         // 
         mBtnGoToElement.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnGoToElement, "mBtnGoToElement");
         mBtnGoToElement.ImageList = bitBtnImgList;
         mBtnGoToElement.Name = "mBtnGoToElement";
         toolTipImageButtons.SetToolTip(mBtnGoToElement, resources.GetString("mBtnGoToElement.ToolTip"));
         mBtnGoToElement.UseVisualStyleBackColor = true;
         mBtnGoToElement.Click += new System.EventHandler(mBtnGoToElement_Click);
         // 
         // mBtnGoToHost
         // 
         mBtnGoToHost.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnGoToHost, "mBtnGoToHost");
         mBtnGoToHost.ImageList = bitBtnImgList;
         mBtnGoToHost.Name = "mBtnGoToHost";
         toolTipImageButtons.SetToolTip(mBtnGoToHost, resources.GetString("mBtnGoToHost.ToolTip"));
         mBtnGoToHost.UseVisualStyleBackColor = true;
         mBtnGoToHost.Click += new System.EventHandler(mBtnGoToHost_Click);
         // 
         // btnFilter
         // 
         resources.ApplyResources(btnFilter, "btnFilter");
         btnFilter.FlatAppearance.BorderSize = 0;
         btnFilter.ImageList = bitBtnImgList;
         btnFilter.Name = "btnFilter";
         btnFilter.TabStop = false;
         toolTipImageButtons.SetToolTip(btnFilter, resources.GetString("btnFilter.ToolTip"));
         btnFilter.UseVisualStyleBackColor = true;
         btnFilter.Click += new System.EventHandler(btnFilter_Click);
         // 
         // btnResetFilter
         // 
         resources.ApplyResources(btnResetFilter, "btnResetFilter");
         btnResetFilter.FlatAppearance.BorderSize = 0;
         btnResetFilter.ImageList = bitBtnImgList;
         btnResetFilter.Name = "btnResetFilter";
         btnResetFilter.TabStop = false;
         toolTipImageButtons.SetToolTip(btnResetFilter, resources.GetString("btnResetFilter.ToolTip"));
         btnResetFilter.UseVisualStyleBackColor = true;
         btnResetFilter.Click += new System.EventHandler(bntResetFilter_Click);
         // 
         // btnProjSummaryExpandAll
         // 
         btnProjSummaryExpandAll.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(btnProjSummaryExpandAll, "btnProjSummaryExpandAll");
         btnProjSummaryExpandAll.ImageList = bitBtnImgList;
         btnProjSummaryExpandAll.Name = "btnProjSummaryExpandAll";
         toolTipImageButtons.SetToolTip(btnProjSummaryExpandAll, resources.GetString("btnProjSummaryExpandAll.ToolTip"));
         btnProjSummaryExpandAll.UseVisualStyleBackColor = true;
         btnProjSummaryExpandAll.Click += new System.EventHandler(btnProjSummaryExpandAll_Click);
         // 
         // btnProjSummaryCollapseAll
         // 
         btnProjSummaryCollapseAll.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(btnProjSummaryCollapseAll, "btnProjSummaryCollapseAll");
         btnProjSummaryCollapseAll.ImageList = bitBtnImgList;
         btnProjSummaryCollapseAll.Name = "btnProjSummaryCollapseAll";
         toolTipImageButtons.SetToolTip(btnProjSummaryCollapseAll, resources.GetString("btnProjSummaryCollapseAll.ToolTip"));
         btnProjSummaryCollapseAll.UseVisualStyleBackColor = true;
         btnProjSummaryCollapseAll.Click += new System.EventHandler(btnProjSummaryCollapseAll_Click);
         // 
         // mBtnHighlightTreeItem
         // 
         resources.ApplyResources(mBtnHighlightTreeItem, "mBtnHighlightTreeItem");
         mBtnHighlightTreeItem.FlatAppearance.BorderSize = 0;
         mBtnHighlightTreeItem.ImageList = bitBtnImgList;
         mBtnHighlightTreeItem.Name = "mBtnHighlightTreeItem";
         toolTipImageButtons.SetToolTip(mBtnHighlightTreeItem, resources.GetString("mBtnHighlightTreeItem.ToolTip"));
         mBtnHighlightTreeItem.UseVisualStyleBackColor = true;
         mBtnHighlightTreeItem.Click += new System.EventHandler(mBtnHighlightTreeItem_Click);
         // 
         // mBtnCollapseTree
         // 
         mBtnCollapseTree.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnCollapseTree, "mBtnCollapseTree");
         mBtnCollapseTree.ImageList = bitBtnImgList;
         mBtnCollapseTree.Name = "mBtnCollapseTree";
         toolTipImageButtons.SetToolTip(mBtnCollapseTree, resources.GetString("mBtnCollapseTree.ToolTip"));
         mBtnCollapseTree.UseVisualStyleBackColor = true;
         mBtnCollapseTree.Click += new System.EventHandler(mBtnCollapseTree_Click);
         // 
         // mBtnExpandTree
         // 
         mBtnExpandTree.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnExpandTree, "mBtnExpandTree");
         mBtnExpandTree.ImageList = bitBtnImgList;
         mBtnExpandTree.Name = "mBtnExpandTree";
         toolTipImageButtons.SetToolTip(mBtnExpandTree, resources.GetString("mBtnExpandTree.ToolTip"));
         mBtnExpandTree.UseVisualStyleBackColor = true;
         mBtnExpandTree.Click += new System.EventHandler(mBtnExpandTree_Click);
         // 
         // mBtnSetOverride
         // 
         mBtnSetOverride.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnSetOverride, "mBtnSetOverride");
         mBtnSetOverride.ImageList = bitBtnImgList;
         mBtnSetOverride.Name = "mBtnSetOverride";
         toolTipImageButtons.SetToolTip(mBtnSetOverride, resources.GetString("mBtnSetOverride.ToolTip"));
         mBtnSetOverride.UseVisualStyleBackColor = true;
         mBtnSetOverride.Click += new System.EventHandler(mBtnSetOverride_Click);
         // 
         // mBtnRemoveOveride
         // 
         mBtnRemoveOveride.FlatAppearance.BorderSize = 0;
         resources.ApplyResources(mBtnRemoveOveride, "mBtnRemoveOveride");
         mBtnRemoveOveride.ImageList = bitBtnImgList;
         mBtnRemoveOveride.Name = "mBtnRemoveOveride";
         toolTipImageButtons.SetToolTip(mBtnRemoveOveride, resources.GetString("mBtnRemoveOveride.ToolTip"));
         mBtnRemoveOveride.UseVisualStyleBackColor = true;
         mBtnRemoveOveride.Click += new System.EventHandler(mBtnRemoveOveride_Click);
         // 
         // tabCtrl
         // 
         resources.ApplyResources(tabCtrl, "tabCtrl");
         tabCtrl.Controls.Add(this.tabCalcQnt);
         tabCtrl.Controls.Add(this.tabMatTotals);
         tabCtrl.LastTabChangeFailed = false;
         tabCtrl.Name = "tabCtrl";
         tabCtrl.SelectedIndex = 0;
         tabCtrl.Selected += new System.Windows.Forms.TabControlEventHandler(tabCtrl_Selected);
         // 
         // tabCalcQnt
         // 
         tabCalcQnt.Controls.Add(mBtnSetOverride);
         tabCalcQnt.Controls.Add(mBtnRemoveOveride);
         tabCalcQnt.Controls.Add(chkShowGridOverrideDifferentColor);
         tabCalcQnt.Controls.Add(btnResetFilter);
         tabCalcQnt.Controls.Add(cmbFilterLevel);
         tabCalcQnt.Controls.Add(cmbFilterLevel2);
         tabCalcQnt.Controls.Add(cmbFilterValue2);
         tabCalcQnt.Controls.Add(cmbFilterOperator2);
         tabCalcQnt.Controls.Add(lblFilter2);
         tabCalcQnt.Controls.Add(cmbFilterField2);
         tabCalcQnt.Controls.Add(btnFilter);
         tabCalcQnt.Controls.Add(cmbFilterValue);
         tabCalcQnt.Controls.Add(cmbFilterOperator);
         tabCalcQnt.Controls.Add(lblFilter);
         tabCalcQnt.Controls.Add(cmbFilterField);
         tabCalcQnt.Controls.Add(mBtnGoToHost);
         tabCalcQnt.Controls.Add(mBtnGoToElement);
         tabCalcQnt.Controls.Add(mBtnExpandAll);
         tabCalcQnt.Controls.Add(mBtnCollapseAll);
         tabCalcQnt.Controls.Add(mGridBbi);
         resources.ApplyResources(tabCalcQnt, "tabCalcQnt");
         tabCalcQnt.Name = "tabCalcQnt";
         tabCalcQnt.UseVisualStyleBackColor = true;
         // 
         // chkShowGridOverrideDifferentColor
         // 
         resources.ApplyResources(chkShowGridOverrideDifferentColor, "chkShowGridOverrideDifferentColor");
         chkShowGridOverrideDifferentColor.Name = "chkShowGridOverrideDifferentColor";
         chkShowGridOverrideDifferentColor.UseVisualStyleBackColor = true;
         chkShowGridOverrideDifferentColor.CheckedChanged += new System.EventHandler(chkShowGridOverrideDifferentColor_CheckedChanged);
         // 
         // cmbFilterLevel
         // 
         resources.ApplyResources(cmbFilterLevel, "cmbFilterLevel");
         cmbFilterLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbFilterLevel.DropDownWidth = 86;
         cmbFilterLevel.FormattingEnabled = true;
         cmbFilterLevel.ImgList = null;
         cmbFilterLevel.Name = "cmbFilterLevel";
         cmbFilterLevel.OwnerDraw = false;
         cmbFilterLevel.SelectedIndexChanged += new System.EventHandler(cmbFilterLevel_SelectedIndexChanged);
         // 
         // cmbFilterLevel2
         // 
         resources.ApplyResources(cmbFilterLevel2, "cmbFilterLevel2");
         cmbFilterLevel2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbFilterLevel2.DropDownWidth = 86;
         cmbFilterLevel2.FormattingEnabled = true;
         cmbFilterLevel2.ImgList = null;
         cmbFilterLevel2.Name = "cmbFilterLevel2";
         cmbFilterLevel2.OwnerDraw = false;
         cmbFilterLevel2.SelectedIndexChanged += new System.EventHandler(cmbFilterLevel2_SelectedIndexChanged);
         // 
         // cmbFilterValue2
         // 
         resources.ApplyResources(cmbFilterValue2, "cmbFilterValue2");
         cmbFilterValue2.DropDownWidth = 200;
         cmbFilterValue2.FormattingEnabled = true;
         cmbFilterValue2.ImgList = null;
         cmbFilterValue2.Name = "cmbFilterValue2";
         cmbFilterValue2.OwnerDraw = false;
         cmbFilterValue2.SelectedIndexChanged += new System.EventHandler(cmbFilterValue2_SelectedIndexChanged);
         cmbFilterValue2.TextChanged += new System.EventHandler(cmbFilterValue2_TextChanged);
         // 
         // cmbFilterOperator2
         // 
         resources.ApplyResources(cmbFilterOperator2, "cmbFilterOperator2");
         cmbFilterOperator2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbFilterOperator2.DropDownWidth = 64;
         cmbFilterOperator2.FormattingEnabled = true;
         cmbFilterOperator2.ImgList = null;
         cmbFilterOperator2.Name = "cmbFilterOperator2";
         cmbFilterOperator2.OwnerDraw = false;
         cmbFilterOperator2.SelectedIndexChanged += new System.EventHandler(cmbFilterOperator2_SelectedIndexChanged);
         // 
         // lblFilter2
         // 
         resources.ApplyResources(lblFilter2, "lblFilter2");
         lblFilter2.Name = "lblFilter2";
         // 
         // cmbFilterField2
         // 
         resources.ApplyResources(cmbFilterField2, "cmbFilterField2");
         cmbFilterField2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbFilterField2.DropDownWidth = 144;
         cmbFilterField2.FormattingEnabled = true;
         cmbFilterField2.ImgList = null;
         cmbFilterField2.Name = "cmbFilterField2";
         cmbFilterField2.OwnerDraw = false;
         cmbFilterField2.SelectedIndexChanged += new System.EventHandler(cmbFilterField2_SelectedIndexChanged);
         // 
         // cmbFilterValue
         // 
         resources.ApplyResources(cmbFilterValue, "cmbFilterValue");
         cmbFilterValue.DropDownWidth = 200;
         cmbFilterValue.FormattingEnabled = true;
         cmbFilterValue.ImgList = null;
         cmbFilterValue.Name = "cmbFilterValue";
         cmbFilterValue.OwnerDraw = false;
         cmbFilterValue.SelectedIndexChanged += new System.EventHandler(cmbFilterValue_SelectedIndexChanged);
         cmbFilterValue.TextChanged += new System.EventHandler(cmbFilterValue_TextChanged);
         // 
         // cmbFilterOperator
         // 
         resources.ApplyResources(cmbFilterOperator, "cmbFilterOperator");
         cmbFilterOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbFilterOperator.DropDownWidth = 64;
         cmbFilterOperator.FormattingEnabled = true;
         cmbFilterOperator.ImgList = null;
         cmbFilterOperator.Name = "cmbFilterOperator";
         cmbFilterOperator.OwnerDraw = false;
         cmbFilterOperator.SelectedIndexChanged += new System.EventHandler(cmbFilterOperator_SelectedIndexChanged);
         // 
         // lblFilter
         // 
         resources.ApplyResources(lblFilter, "lblFilter");
         lblFilter.Name = "lblFilter";
         // 
         // cmbFilterField
         // 
         resources.ApplyResources(cmbFilterField, "cmbFilterField");
         cmbFilterField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbFilterField.DropDownWidth = 144;
         cmbFilterField.FormattingEnabled = true;
         cmbFilterField.ImgList = null;
         cmbFilterField.Name = "cmbFilterField";
         cmbFilterField.OwnerDraw = false;
         cmbFilterField.SelectedIndexChanged += new System.EventHandler(cmbFilterField_SelectedIndexChanged);
         // 
         // mGridBbi
         // 
         mGridBbi.AllowUserToAddRows = false;
         mGridBbi.AllowUserToDeleteRows = false;
         mGridBbi.AllowUserToOrderColumns = true;
         resources.ApplyResources(mGridBbi, "mGridBbi");
         mGridBbi.BackgroundColor = System.Drawing.SystemColors.Window;
         mGridBbi.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         mGridBbi.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
         mGridBbi.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         mGridBbi.DefaultColWidths = "";
         mGridBbi.EnableHeadersVisualStyles = false;
         mGridBbi.FirstRowDataId = null;
         mGridBbi.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         mGridBbi.HideRowHeader = false;
         mGridBbi.MessageWhenEmpty = "";
         mGridBbi.Name = "mGridBbi";
         mGridBbi.OverrideSupportEnabled = true;
         mGridBbi.RowHeightAdjustment = 0;
         mGridBbi.ShowChangedCells = false;
         mGridBbi.ShowMessageWhenEmpty = false;
         mGridBbi.UserAlternateColors = true;
         mGridBbi.VirtualMode = true;
         mGridBbi.TopLeftHeaderCellButtonToolTip = resources.GetString("btnQuantitiesHighlight.ToolTip");
         mGridBbi.TopLeftHeaderCellButtonIcon = bitBtnImgList.Images[2];
         // 
         // tabMatTotals
         // 
         tabMatTotals.Controls.Add(chkAutoHideSummaryColumns);
         tabMatTotals.Controls.Add(btnProjSummaryExpandAll);
         tabMatTotals.Controls.Add(btnProjSummaryCollapseAll);
         tabMatTotals.Controls.Add(grdProjectSummary);
         resources.ApplyResources(tabMatTotals, "tabMatTotals");
         tabMatTotals.Name = "tabMatTotals";
         tabMatTotals.UseVisualStyleBackColor = true;
         // 
         // chkAutoHideSummaryColumns
         // 
         resources.ApplyResources(chkAutoHideSummaryColumns, "chkAutoHideSummaryColumns");
         chkAutoHideSummaryColumns.Name = "chkAutoHideSummaryColumns";
         chkAutoHideSummaryColumns.UseVisualStyleBackColor = true;
         chkAutoHideSummaryColumns.CheckedChanged += new System.EventHandler(chkAutoHideSummaryColumns_CheckedChanged);
         // 
         // grdProjectSummary
         // 
         grdProjectSummary.AllowUserToAddRows = false;
         grdProjectSummary.AllowUserToDeleteRows = false;
         grdProjectSummary.AllowUserToOrderColumns = true;
         resources.ApplyResources(grdProjectSummary, "grdProjectSummary");
         grdProjectSummary.BackgroundColor = System.Drawing.SystemColors.Window;
         grdProjectSummary.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         grdProjectSummary.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
         grdProjectSummary.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         grdProjectSummary.DefaultColWidths = "";
         grdProjectSummary.EnableHeadersVisualStyles = false;
         grdProjectSummary.FirstRowDataId = null;
         grdProjectSummary.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         grdProjectSummary.HideRowHeader = false;
         grdProjectSummary.MessageWhenEmpty = "";
         grdProjectSummary.Name = "grdProjectSummary";
         grdProjectSummary.OverrideSupportEnabled = true;
         grdProjectSummary.RowHeightAdjustment = 0;
         grdProjectSummary.ShowChangedCells = false;
         grdProjectSummary.ShowMessageWhenEmpty = false;
         grdProjectSummary.UserAlternateColors = true;
         grdProjectSummary.VirtualMode = true;
         // 
         // cmbHighlightIsolateType
         // 
         resources.ApplyResources(cmbHighlightIsolateType, "cmbHighlightIsolateType");
         cmbHighlightIsolateType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbHighlightIsolateType.DropDownWidth = 210;
         cmbHighlightIsolateType.FormattingEnabled = true;
         cmbHighlightIsolateType.ImgList = null;
         cmbHighlightIsolateType.Name = "cmbHighlightIsolateType";
         cmbHighlightIsolateType.OwnerDraw = false;
         // 
         // lblIsolate
         // 
         resources.ApplyResources(lblIsolate, "lblIsolate");
         lblIsolate.Name = "lblIsolate";
         // 
         // cmbUseView
         // 
         resources.ApplyResources(cmbUseView, "cmbUseView");
         cmbUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbUseView.DropDownWidth = 211;
         cmbUseView.FormattingEnabled = true;
         cmbUseView.ImgList = null;
         cmbUseView.Name = "cmbUseView";
         cmbUseView.OwnerDraw = false;
         cmbUseView.SelectedIndexChanged += new System.EventHandler(cmbUseView_SelectedIndexChanged);
         // 
         // lblUseView
         // 
         resources.ApplyResources(lblUseView, "lblUseView");
         lblUseView.Name = "lblUseView";
         // 
         // cmbHighlightType
         // 
         resources.ApplyResources(cmbHighlightType, "cmbHighlightType");
         cmbHighlightType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         cmbHighlightType.DropDownWidth = 210;
         cmbHighlightType.FormattingEnabled = true;
         cmbHighlightType.ImgList = null;
         cmbHighlightType.Name = "cmbHighlightType";
         cmbHighlightType.OwnerDraw = false;
         cmbHighlightType.SelectionChangeCommitted += new System.EventHandler(cmbHighlightType_SelectionChangeCommitted);
         // 
         // lblHighlight
         // 
         resources.ApplyResources(lblHighlight, "lblHighlight");
         lblHighlight.Name = "lblHighlight";
         // 
         // lblTotalNrElements
         // 
         resources.ApplyResources(lblTotalNrElements, "lblTotalNrElements");
         lblTotalNrElements.Name = "lblTotalNrElements";
         // 
         // lblComputedCount
         // 
         resources.ApplyResources(lblComputedCount, "lblComputedCount");
         lblComputedCount.Name = "lblComputedCount";
         // 
         // lblInvalidPartText
         // 
         resources.ApplyResources(lblInvalidPartText, "lblInvalidPartText");
         lblInvalidPartText.ForeColor = System.Drawing.SystemColors.ControlText;
         lblInvalidPartText.Name = "lblInvalidPartText";
         // 
         // lblInvalidPartCount
         // 
         resources.ApplyResources(lblInvalidPartCount, "lblInvalidPartCount");
         lblInvalidPartCount.ForeColor = System.Drawing.SystemColors.ControlText;
         lblInvalidPartCount.Name = "lblInvalidPartCount";
         // 
         // splitContainer1
         // 
         resources.ApplyResources(splitContainer1, "splitContainer1");
         splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         splitContainer1.Name = "splitContainer1";
         // 
         // splitContainer1.Panel1
         // 
         splitContainer1.Panel1.Controls.Add(tabLayoutTree);
         splitContainer1.Panel1.Controls.Add(mBtnExpandCollapse);
         // 
         // splitContainer1.Panel2
         // 
         splitContainer1.Panel2.Controls.Add(tabCtrl);
         // 
         // tabLayoutTree
         // 
         resources.ApplyResources(tabLayoutTree, "tabLayoutTree");
         tabLayoutTree.Controls.Add(grpCategory, 0, 0);
         tabLayoutTree.Controls.Add(grpHighlight, 0, 1);
         tabLayoutTree.Controls.Add(grpTotals, 0, 2);
         tabLayoutTree.Name = "tabLayoutTree";
         if (this.AutoScaleDimensions.Width > 0 && this.AutoScaleDimensions.Height > 0)
            tabLayoutTree.Scale(new System.Drawing.SizeF(this.CurrentAutoScaleDimensions.Width / this.AutoScaleDimensions.Width, this.CurrentAutoScaleDimensions.Height / this.AutoScaleDimensions.Height));
         // 
         // grpCategory
         // 
         resources.ApplyResources(grpCategory, "grpCategory");
         grpCategory.Controls.Add(mCmbTreeFilter);
         grpCategory.Controls.Add(mLblTreeFilter);
         grpCategory.Controls.Add(chkHideEmptyNodes);
         grpCategory.Controls.Add(mBtnHighlightTreeItem);
         grpCategory.Controls.Add(mBtnCollapseTree);
         grpCategory.Controls.Add(mBtnExpandTree);
         grpCategory.Controls.Add(mTreeCategory);
         grpCategory.Name = "grpCategory";
         grpCategory.TabStop = false;
         // 
         // mCmbTreeFilter
         // 
         resources.ApplyResources(mCmbTreeFilter, "mCmbTreeFilter");
         mCmbTreeFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         mCmbTreeFilter.DropDownWidth = 210;
         mCmbTreeFilter.FormattingEnabled = true;
         mCmbTreeFilter.ImgList = null;
         mCmbTreeFilter.Name = "mCmbTreeFilter";
         mCmbTreeFilter.OwnerDraw = false;
         mCmbTreeFilter.SelectedIndexChanged += new System.EventHandler(mCmbTreeFilter_SelectedIndexChanged);
         // 
         // mLblTreeFilter
         // 
         resources.ApplyResources(mLblTreeFilter, "mLblTreeFilter");
         mLblTreeFilter.Name = "mLblTreeFilter";
         // 
         // chkHideEmptyNodes
         // 
         resources.ApplyResources(chkHideEmptyNodes, "chkHideEmptyNodes");
         chkHideEmptyNodes.Name = "chkHideEmptyNodes";
         chkHideEmptyNodes.UseVisualStyleBackColor = true;
         chkHideEmptyNodes.CheckedChanged += new System.EventHandler(chkHideEmptyNodes_CheckedChanged);
         // 
         // mTreeCategory
         // 
         resources.ApplyResources(mTreeCategory, "mTreeCategory");
         mTreeCategory.ContextMenuStrip = mMnuTreeContext;
         mTreeCategory.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
         mTreeCategory.HideSelection = false;
         mTreeCategory.MultiSelect = true;
         mTreeCategory.Name = "mTreeCategory";
         mTreeCategory.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(mTreeCategory_AfterCollapse);
         mTreeCategory.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(mTreeCategory_AfterExpand);
         mTreeCategory.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(mTreeCategory_AfterSelect);
         mTreeCategory.AfterDeselect += new System.Windows.Forms.TreeViewEventHandler(mTreeCategory_AfterDeselect);
         // 
         // mMnuTreeContext
         // 
         mMnuTreeContext.ImageList = bitBtnImgList;
         mMnuTreeContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { mnuTreeHighlight, mnuTreeExpand, mnuTreeCollapse });
         mMnuTreeContext.Name = "mMnuTreeContext";
         resources.ApplyResources(mMnuTreeContext, "mMnuTreeContext");
         // 
         // mnuTreeHighlight
         // 
         resources.ApplyResources(mnuTreeHighlight, "mnuTreeHighlight");
         mnuTreeHighlight.Name = "mnuTreeHighlight";
         mnuTreeHighlight.Click += new System.EventHandler(mBtnHighlightTreeItem_Click);
         // 
         // mnuTreeExpand
         // 
         resources.ApplyResources(mnuTreeExpand, "mnuTreeExpand");
         mnuTreeExpand.Name = "mnuTreeExpand";
         mnuTreeExpand.Click += new System.EventHandler(mnuTreeExpand_Click);
         // 
         // mnuTreeCollapse
         // 
         resources.ApplyResources(mnuTreeCollapse, "mnuTreeCollapse");
         mnuTreeCollapse.Name = "mnuTreeCollapse";
         mnuTreeCollapse.Click += new System.EventHandler(mnuTreeCollapse_Click);
         // 
         // grpHighlight
         // 
         resources.ApplyResources(grpHighlight, "grpHighlight");
         grpHighlight.Collapsed = false;
         grpHighlight.Controls.Add(cmbUseView);
         grpHighlight.Controls.Add(lblUseView);
         grpHighlight.Controls.Add(lblMore);
         grpHighlight.Controls.Add(lblLess);
         grpHighlight.Controls.Add(mTrack);
         grpHighlight.Controls.Add(mLblHighlightDetails);
         grpHighlight.Controls.Add(cmbHighlightIsolateType);
         grpHighlight.Controls.Add(lblIsolate);
         grpHighlight.Controls.Add(cmbHighlightType);
         grpHighlight.Controls.Add(lblHighlight);
         grpHighlight.Controls.Add(mCmbViewDisplayStyle);
         grpHighlight.Controls.Add(mLblOptionsDisplayStyle);
         grpHighlight.Name = "grpHighlight";
         grpHighlight.TabStop = false;
         // 
         // lblMore
         // 
         resources.ApplyResources(lblMore, "lblMore");
         lblMore.Name = "lblMore";
         // 
         // lblLess
         // 
         resources.ApplyResources(lblLess, "lblLess");
         lblLess.Name = "lblLess";
         // 
         // mCmbViewDisplayStyle
         // 
         resources.ApplyResources(mCmbViewDisplayStyle, "mCmbViewDisplayStyle");
         mCmbViewDisplayStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         mCmbViewDisplayStyle.DropDownWidth = 210;
         mCmbViewDisplayStyle.FormattingEnabled = true;
         mCmbViewDisplayStyle.ImgList = null;
         mCmbViewDisplayStyle.Name = "mCmbViewDisplayStyle";
         mCmbViewDisplayStyle.OwnerDraw = false;
         // 
         // mLblOptionsDisplayStyle
         // 
         resources.ApplyResources(mLblOptionsDisplayStyle, "mLblOptionsDisplayStyle");
         mLblOptionsDisplayStyle.Name = "mLblOptionsDisplayStyle";
         // 
         // mLblHighlightDetails
         // 
         resources.ApplyResources(mLblHighlightDetails, "mLblHighlightDetails");
         mLblHighlightDetails.Name = "mLblHighlightDetails";
         // 
         // mTrack
         // 
         resources.ApplyResources(mTrack, "mTrack");
         mTrack.LargeChange = 1;
         mTrack.Name = "mTrack";
         // 
         // grpTotals
         // 
         resources.ApplyResources(grpTotals, "grpTotals");
         grpTotals.Collapsed = false;
         grpTotals.Controls.Add(lblInvalidPartCount);
         grpTotals.Controls.Add(lblInvalidPartText);
         grpTotals.Controls.Add(lblComputedCount);
         grpTotals.Controls.Add(lblTotalNrElements);
         grpTotals.Controls.Add(lblHaveOverridesCount);
         grpTotals.Controls.Add(lblHaveOverridesText);
         grpTotals.Name = "grpTotals";
         grpTotals.TabStop = false;
         // 
         // lblHaveOverridesCount
         // 
         resources.ApplyResources(lblHaveOverridesCount, "lblHaveOverridesCount");
         lblHaveOverridesCount.ForeColor = System.Drawing.SystemColors.ControlText;
         lblHaveOverridesCount.Name = "lblHaveOverridesCount";
         // 
         // lblHaveOverridesText
         // 
         resources.ApplyResources(lblHaveOverridesText, "lblHaveOverridesText");
         lblHaveOverridesText.ForeColor = System.Drawing.SystemColors.ControlText;
         lblHaveOverridesText.Name = "lblHaveOverridesText";
         // 
         // mBtnExpandCollapse
         // 
         resources.ApplyResources(mBtnExpandCollapse, "mBtnExpandCollapse");
         mBtnExpandCollapse.Name = "mBtnExpandCollapse";
         mBtnExpandCollapse.UseVisualStyleBackColor = true;
         mBtnExpandCollapse.Click += new System.EventHandler(mBtnExpandCollapse_Click);
         // 
         // BrxUiDialogBbiViewResults
         // 
         AcceptButton = btnOK;
         resources.ApplyResources(this, "$this");
         CancelButton = btnCancel;
         Controls.Add(btnOK);
         Controls.Add(btnHelp);
         Controls.Add(btnCancel);
         Controls.Add(splitContainer1);
         MinimizeBox = false;
         Name = "BrxUiDialogBbiViewResults";
         ShowIcon = false;
         ShowInTaskbar = false;
         FormClosing += new System.Windows.Forms.FormClosingEventHandler(BrxUiDialogBbiViewResults_FormClosing);
         Shown += new System.EventHandler(BrxUiDialogBbiViewResults_Shown);
         tabCtrl.ResumeLayout(false);
         tabCalcQnt.ResumeLayout(false);
         tabCalcQnt.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(mGridBbi)).EndInit();
         tabMatTotals.ResumeLayout(false);
         tabMatTotals.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(grdProjectSummary)).EndInit();
         splitContainer1.Panel1.ResumeLayout(false);
         splitContainer1.Panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
         splitContainer1.ResumeLayout(false);
         tabLayoutTree.ResumeLayout(false);
         grpCategory.ResumeLayout(false);
         grpCategory.PerformLayout();
         mMnuTreeContext.ResumeLayout(false);
         grpHighlight.ResumeLayout(false);
         grpHighlight.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(mTrack)).EndInit();
         grpTotals.ResumeLayout(false);
         grpTotals.PerformLayout();
         AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         ResumeLayout(false);
      }
   }
}
