#pragma warning disable 1591

namespace Jalranix.RrxUi
{
    partial class RrxUiDialogSurfaceSubAreas
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogSurfaceSubAreas));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.Definition = new System.Windows.Forms.GroupBox();
            this.mBtnDelMatOverride = new System.Windows.Forms.Button();
            this.mImgLst16x16 = new System.Windows.Forms.ImageList(this.components);
            this.mBtnAddRow = new System.Windows.Forms.Button();
            this.mBtnDelRow = new System.Windows.Forms.Button();
            this.btnSubareasHighlight = new System.Windows.Forms.Button();
            this.mBtnExpandeAll = new System.Windows.Forms.Button();
            this.mBtnCollapseAll = new System.Windows.Forms.Button();
            this.mPropertyGrid = new Jalranix.RrxUi.RrxUiPropertyTreeGridView();
            this.groupBoxAddSubareas = new System.Windows.Forms.GroupBox();
            this.btnAddSubfaces = new System.Windows.Forms.Button();
            this.lblUseView = new System.Windows.Forms.Label();
            this.cbUseView = new Jalranix.RrxUi.RrxUiComboBoxExtended();
            this.btnAddSubareas = new System.Windows.Forms.Button();
            this.toolTipImageButtons = new System.Windows.Forms.ToolTip(this.components);
            this.lblDescription = new System.Windows.Forms.Label();
            this.groupBoxDescription = new System.Windows.Forms.GroupBox();
            this.Definition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mPropertyGrid)).BeginInit();
            this.groupBoxAddSubareas.SuspendLayout();
            this.groupBoxDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // Definition
            // 
            resources.ApplyResources(this.Definition, "Definition");
            this.Definition.Controls.Add(this.mBtnDelMatOverride);
            this.Definition.Controls.Add(this.mBtnAddRow);
            this.Definition.Controls.Add(this.mBtnDelRow);
            this.Definition.Controls.Add(this.btnSubareasHighlight);
            this.Definition.Controls.Add(this.mBtnExpandeAll);
            this.Definition.Controls.Add(this.mBtnCollapseAll);
            this.Definition.Controls.Add(this.mPropertyGrid);
            this.Definition.Name = "Definition";
            this.Definition.TabStop = false;
            // 
            // mBtnDelMatOverride
            // 
            resources.ApplyResources(this.mBtnDelMatOverride, "mBtnDelMatOverride");
            this.mBtnDelMatOverride.FlatAppearance.BorderSize = 0;
            this.mBtnDelMatOverride.ImageList = this.mImgLst16x16;
            this.mBtnDelMatOverride.Name = "mBtnDelMatOverride";
            this.toolTipImageButtons.SetToolTip(this.mBtnDelMatOverride, resources.GetString("mBtnDelMatOverride.ToolTip"));
            this.mBtnDelMatOverride.UseVisualStyleBackColor = true;
            this.mBtnDelMatOverride.Click += new System.EventHandler(this.mBtnDelMatOverride_Click);
            // 
            // mImgLst16x16
            // 
            this.mImgLst16x16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImgLst16x16.ImageStream")));
            this.mImgLst16x16.TransparentColor = System.Drawing.Color.Transparent;
            this.mImgLst16x16.Images.SetKeyName(0, "search");
            this.mImgLst16x16.Images.SetKeyName(1, "expand");
            this.mImgLst16x16.Images.SetKeyName(2, "collapse");
            this.mImgLst16x16.Images.SetKeyName(3, "item_new");
            this.mImgLst16x16.Images.SetKeyName(4, "item_del");
            this.mImgLst16x16.Images.SetKeyName(5, "item_deloverride");
            this.mImgLst16x16.Images.SetKeyName(6, "item_rename");
            this.mImgLst16x16.Images.SetKeyName(7, "filter");
            this.mImgLst16x16.Images.SetKeyName(8, "filter_on");
            this.mImgLst16x16.Images.SetKeyName(9, "filter_partial");
            this.mImgLst16x16.Images.SetKeyName(10, "filter_reset");
            this.mImgLst16x16.Images.SetKeyName(11, "item_filter_copy_name");
            this.mImgLst16x16.Images.SetKeyName(12, "select_face");
            this.mImgLst16x16.Images.SetKeyName(13, "select_element");
            this.mImgLst16x16.Images.SetKeyName(14, "face_minus");
            this.mImgLst16x16.Images.SetKeyName(15, "face_plus");
            // 
            // mBtnAddRow
            // 
            resources.ApplyResources(this.mBtnAddRow, "mBtnAddRow");
            this.mBtnAddRow.FlatAppearance.BorderSize = 0;
            this.mBtnAddRow.ImageList = this.mImgLst16x16;
            this.mBtnAddRow.Name = "mBtnAddRow";
            this.toolTipImageButtons.SetToolTip(this.mBtnAddRow, resources.GetString("mBtnAddRow.ToolTip"));
            this.mBtnAddRow.UseVisualStyleBackColor = true;
            this.mBtnAddRow.Click += new System.EventHandler(this.mBtnAddRow_Click);
            // 
            // mBtnDelRow
            // 
            resources.ApplyResources(this.mBtnDelRow, "mBtnDelRow");
            this.mBtnDelRow.FlatAppearance.BorderSize = 0;
            this.mBtnDelRow.ImageList = this.mImgLst16x16;
            this.mBtnDelRow.Name = "mBtnDelRow";
            this.toolTipImageButtons.SetToolTip(this.mBtnDelRow, resources.GetString("mBtnDelRow.ToolTip"));
            this.mBtnDelRow.UseVisualStyleBackColor = true;
            this.mBtnDelRow.Click += new System.EventHandler(this.mBtnDelRow_Click);
            // 
            // btnSubareasHighlight
            // 
            this.btnSubareasHighlight.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnSubareasHighlight, "btnSubareasHighlight");
            this.btnSubareasHighlight.ImageList = this.mImgLst16x16;
            this.btnSubareasHighlight.Name = "btnSubareasHighlight";
            this.btnSubareasHighlight.TabStop = false;
            this.toolTipImageButtons.SetToolTip(this.btnSubareasHighlight, resources.GetString("btnSubareasHighlight.ToolTip"));
            this.btnSubareasHighlight.UseVisualStyleBackColor = true;
            this.btnSubareasHighlight.Click += new System.EventHandler(this.btnSubareasHighlight_Click);
            // 
            // mBtnExpandeAll
            // 
            this.mBtnExpandeAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnExpandeAll, "mBtnExpandeAll");
            this.mBtnExpandeAll.ImageList = this.mImgLst16x16;
            this.mBtnExpandeAll.Name = "mBtnExpandeAll";
            this.toolTipImageButtons.SetToolTip(this.mBtnExpandeAll, resources.GetString("mBtnExpandeAll.ToolTip"));
            this.mBtnExpandeAll.UseVisualStyleBackColor = true;
            this.mBtnExpandeAll.Click += new System.EventHandler(this.mBtnExpandeAll_Click);
            // 
            // mBtnCollapseAll
            // 
            this.mBtnCollapseAll.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.mBtnCollapseAll, "mBtnCollapseAll");
            this.mBtnCollapseAll.ImageList = this.mImgLst16x16;
            this.mBtnCollapseAll.Name = "mBtnCollapseAll";
            this.toolTipImageButtons.SetToolTip(this.mBtnCollapseAll, resources.GetString("mBtnCollapseAll.ToolTip"));
            this.mBtnCollapseAll.UseVisualStyleBackColor = true;
            this.mBtnCollapseAll.Click += new System.EventHandler(this.mBtnCollapseAll_Click);
            // 
            // mPropertyGrid
            // 
            this.mPropertyGrid.AllowUserToAddRows = false;
            this.mPropertyGrid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mPropertyGrid, "mPropertyGrid");
            this.mPropertyGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mPropertyGrid.DefaultColWidths = "";
            this.mPropertyGrid.FirstRowDataId = null;
            this.mPropertyGrid.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.mPropertyGrid.HideRowHeader = false;
            this.mPropertyGrid.MessageWhenEmpty = "";
            this.mPropertyGrid.Name = "mPropertyGrid";
            this.mPropertyGrid.RowHeightAdjustment = 0;
            this.mPropertyGrid.ShowChangedCells = false;
            this.mPropertyGrid.ShowMessageWhenEmpty = false;
            this.mPropertyGrid.TreeViewExtended = null;
            this.mPropertyGrid.TreeViewExtendedRootNode = null;
            // 
            // groupBoxAddSubareas
            // 
            resources.ApplyResources(this.groupBoxAddSubareas, "groupBoxAddSubareas");
            this.groupBoxAddSubareas.Controls.Add(this.btnAddSubfaces);
            this.groupBoxAddSubareas.Controls.Add(this.lblUseView);
            this.groupBoxAddSubareas.Controls.Add(this.cbUseView);
            this.groupBoxAddSubareas.Controls.Add(this.btnAddSubareas);
            this.groupBoxAddSubareas.Name = "groupBoxAddSubareas";
            this.groupBoxAddSubareas.TabStop = false;
            // 
            // btnAddSubfaces
            // 
            resources.ApplyResources(this.btnAddSubfaces, "btnAddSubfaces");
            this.btnAddSubfaces.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.btnAddSubfaces.ImageList = this.mImgLst16x16;
            this.btnAddSubfaces.Name = "btnAddSubfaces";
            this.toolTipImageButtons.SetToolTip(this.btnAddSubfaces, resources.GetString("btnAddSubfaces.ToolTip"));
            this.btnAddSubfaces.UseVisualStyleBackColor = true;
            this.btnAddSubfaces.Click += new System.EventHandler(this.btnAddSubfaces_Click);
            // 
            // lblUseView
            // 
            resources.ApplyResources(this.lblUseView, "lblUseView");
            this.lblUseView.Name = "lblUseView";
            // 
            // cbUseView
            // 
            resources.ApplyResources(this.cbUseView, "cbUseView");
            this.cbUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUseView.FormattingEnabled = true;
            this.cbUseView.ImgList = null;
            this.cbUseView.Name = "cbUseView";
            this.cbUseView.OwnerDraw = false;
            // 
            // btnAddSubareas
            // 
            resources.ApplyResources(this.btnAddSubareas, "btnAddSubareas");
            this.btnAddSubareas.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.btnAddSubareas.ImageList = this.mImgLst16x16;
            this.btnAddSubareas.Name = "btnAddSubareas";
            this.toolTipImageButtons.SetToolTip(this.btnAddSubareas, resources.GetString("btnAddSubareas.ToolTip"));
            this.btnAddSubareas.UseVisualStyleBackColor = true;
            this.btnAddSubareas.Click += new System.EventHandler(this.btnAddSubareas_Click);
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // groupBoxDescription
            // 
            resources.ApplyResources(this.groupBoxDescription, "groupBoxDescription");
            this.groupBoxDescription.Controls.Add(this.lblDescription);
            this.groupBoxDescription.Name = "groupBoxDescription";
            this.groupBoxDescription.TabStop = false;
            // 
            // RrxUiDialogSurfaceSubAreas
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.groupBoxDescription);
            this.Controls.Add(this.groupBoxAddSubareas);
            this.Controls.Add(this.Definition);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiDialogSurfaceSubAreas";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Definition.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mPropertyGrid)).EndInit();
            this.groupBoxAddSubareas.ResumeLayout(false);
            this.groupBoxAddSubareas.PerformLayout();
            this.groupBoxDescription.ResumeLayout(false);
            this.groupBoxDescription.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox Definition;
        private Jalranix.RrxUi.RrxUiPropertyTreeGridView mPropertyGrid;
        private System.Windows.Forms.GroupBox groupBoxAddSubareas;
        private System.Windows.Forms.Label lblUseView;
        private Jalranix.RrxUi.RrxUiComboBoxExtended cbUseView;
        private System.Windows.Forms.Button btnAddSubareas;
        private System.Windows.Forms.Button btnAddSubfaces;
        private System.Windows.Forms.Button btnSubareasHighlight;
        private System.Windows.Forms.Button mBtnExpandeAll;
        private System.Windows.Forms.Button mBtnCollapseAll;
        private System.Windows.Forms.Button mBtnDelMatOverride;
        private System.Windows.Forms.Button mBtnAddRow;
        private System.Windows.Forms.Button mBtnDelRow;
        private System.Windows.Forms.ToolTip toolTipImageButtons;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.GroupBox groupBoxDescription;
        private System.Windows.Forms.ImageList mImgLst16x16;
    }
}
#pragma warning restore 1591
