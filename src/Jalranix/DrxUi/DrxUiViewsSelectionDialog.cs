/*
 * Lets the user pick which Revit views to work on, either only the active view or any set of
 * printable, non-template views checked in a grid. setDataToDialog copies the DrxViewSelectionData
 * held in mData into the form: it sets the mode combo, rebuilds mViewDataArray from the document
 * and loads it into grdViews. getDataFromDialog reads the grid back and rewrites that data's
 * ViewSelection. The grid's check-box property, found again by getCheckProperty before each use,
 * drives the Check All, Check None and Invert buttons, and updateData keeps their enabled state,
 * and Export's, in step with how many rows are checked. Export fills SelectedViews from the
 * checked rows.
 */
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Also serves as the grid's property editor (set in the constructor), so edits made in the
    /// grid come back through onPropertyEvent.
    /// </summary>
    public class DrxUiViewsSelectionDialog : DrxUiDialog, DrxIDataPropertiesEditor
    {
        public DrxUiViewsSelectionDialog(DrxIFormatQuantityData prompt, string helpFile, string helpID) : base("ViewsSelection", prompt)
        {
            mbUpdatingUI = false;
            // Lets setDataToDialog seed an empty selection with the active view on the first load.
            mbFirstStart = true;
            mSelectedViews = new ViewSet();
            mPropertyViewsSelected = null;
            mViewDataArray = new DrxUiViewItemDataArray();
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //custom init
            mHelpID = helpID;
            mHelpFile = helpFile;
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (rm != null)
            {
                // Items go in this order, so index 0 is the current-view choice and index 1 the
                // user-selected choice; the change handler and setDataToDialog compare against the
                // same resource strings, so these must stay in step.
                cmbViewTypes.Items.Add(rm.getString("ViewType_CurrentViewOnly"));
                cmbViewTypes.Items.Add(rm.getString("ViewType_UserSelected"));
                string csColWidths = rm.getString("GRID_Default_ViewSelectionGrid");

                grdViews.DefaultColWidths = csColWidths;
            }
            // init validation timer and and connect buttons
            base.initValidation(btnExport, btnCancel, btnHelp);

            // fix image in not so  popular row height
            DataGridView gridView = grdViews;
            // The grid is passed by ref because fixDataGridView takes a ref parameter, so a local
            // copy of the field is used.
            DrxUiUtil.fixDataGridView(ref gridView);
            // Makes grid property events call back into onPropertyEvent on this dialog.
            grdViews.PropertyArrayArray.DataPropertyEditor = this;

            grdViews.RowHeightAdjustment = 4;
            grdViews.HeaderAlignment = DataGridViewContentAlignment.MiddleCenter;
            grdViews.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            // The designer leaves the header in AutoSize mode; switching to EnableResizing lets
            // the extra 6 pixels take effect, and DisableResizing then keeps that height fixed.
            grdViews.ColumnHeadersHeight = grdViews.ColumnHeadersHeight + 6;
            grdViews.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            // Sets the button states from whatever the grid holds now; if no check-box property is
            // found, the buttons are left unchanged.
            updateData(false);
        }

        private void disposeComponents()
        {
            if (null != components)
            {
                components.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Designer components are disposed before the base form, and the finally still
                // runs the base disposal if that throws; the finaliser path skips the components.
                try
                {
                    disposeComponents();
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

        // Event Handlers

        private void btnCheckAll_Click(object sender, EventArgs e)
        {
            // The property is looked up again because the grid may have been rebuilt since the
            // last lookup; if the grid has no check-box property the click does nothing.
            getCheckProperty();
            if (null != mPropertyViewsSelected)
            {
                mPropertyViewsSelected.setAllValues(true);
                updateData(true);
            }
        }

        private void btnCheckNone_Click(object sender, EventArgs e)
        {
            getCheckProperty();
            if (null != mPropertyViewsSelected)
            {
                mPropertyViewsSelected.setAllValues(false);
                updateData(true);
            }
        }

        private void btnInvert_Click(object sender, EventArgs e)
        {
            getCheckProperty();
            if (null != mPropertyViewsSelected)
            {
                int i = 0;
                int iCount = mPropertyViewsSelected.Values.size();
                // The user's current row is saved here because the loop moves the current row and
                // it is restored afterwards.
                int iCurrentRow = grdViews.PropertyArrayArray.CurrentRow;
                for (; i < iCount; ++i)
                {
                    DrxPropertyValue value = mPropertyViewsSelected.Values.getValueAt(i);
                    if (value != null)
                    {
                        bool b = (bool)value.ValueCurrent;
                        // setValueCurrent writes to the grid's current row, so row i is made
                        // current before its value is set.
                        grdViews.PropertyArrayArray.setCurrentRowByIndex(i);
                        // temp is 1 when b is false, so a ticked row (true) becomes false and an
                        // unticked row becomes true.
                        byte temp = (byte)(!b ? 1 : 0);
                        mPropertyViewsSelected.setValueCurrent(((temp != 0) ? true : false));
                    }
                }
                grdViews.PropertyArrayArray.setCurrentRowByIndex(iCurrentRow);
                updateData(true);
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // Fills SelectedViews from the grid; because Export has DialogResult OK, the form then
            // closes.
            getSelectedViews();
        }

        private void cmbViewTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while setDataToDialog writes the combo text, which would otherwise re-enter
            // this handler.
            if (!mbUpdatingUI)
            {
                // Runs while mbCurrentViewOnly still holds the old mode, so leaving user-selected
                // mode saves the user's ticks into ViewSelection and they come back on returning
                // to it.
                getDataFromDialog();
                DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
                if (rm != null)
                {
                    if (cmbViewTypes.Text == rm.getString("ViewType_CurrentViewOnly"))
                    {
                        mbCurrentViewOnly = true;
                    }
                    else
                    {
                        mbCurrentViewOnly = false;
                    }

                    DrxViewSelectionData viewData = mData as DrxViewSelectionData;
                    if (viewData != null)
                    {
                        viewData.CurrentViewOnly = mbCurrentViewOnly;
                    }


                    // Rebuilds the list for the new mode: one read-only row for the active view,
                    // or all printable views.
                    setDataToDialog();
                    updateData(false);
                }
            }
        }

        // Methods

        public override void setDataToDialog()
        {
            // setDataToDialog sets mbUpdatingUI while it runs because writing the combo text would
            // otherwise fire the change handler, which calls back into this method.
            if (!mbUpdatingUI)
            {
                mbUpdatingUI = true;
                DrxViewSelectionData viewData = mData as DrxViewSelectionData;

                if (viewData != null)
                {
                    mbCurrentViewOnly = viewData.CurrentViewOnly;

                    DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
                    if (rm != null)
                    {
                        if (mbCurrentViewOnly)
                        {
                            cmbViewTypes.Text = rm.getString("ViewType_CurrentViewOnly");
                        }
                        else
                        {
                            cmbViewTypes.Text = rm.getString("ViewType_UserSelected");
                        }
                    }

                    // getAllPrintableViews reads the mode through CurrentViewOnly, so
                    // mbCurrentViewOnly must be set above before the list is built.
                    getAllPrintableViews();
                    getCheckProperty();
                    int iPos = 0;
                    // An empty selection gets the active view only while mbFirstStart is set; once
                    // a load in user-selected mode clears it, an empty selection stays empty.
                    if (viewData.ViewSelection.Count <= 0)
                    {
                        if (mbFirstStart)
                        {
                            viewData.ViewSelection.add(DrxContext.currentContext().document().ActiveView);
                        }
                    }
                    if (!mbCurrentViewOnly)
                    {
                        if (mbFirstStart)
                        {
                            mbFirstStart = false;
                        }
                    }
                    for (int i = 0; i < mViewDataArray.size(); ++i)
                    {
                        DrxUiViewItemData pViewItemData = mViewDataArray.getAt(i) as DrxUiViewItemData;
                        if (pViewItemData != null)
                        {
                            if (viewData.ViewSelection.find(pViewItemData.View, ref iPos))
                            {
                                pViewItemData.Selected = true;
                            }
                            else
                            {
                                // In current-view mode the active view's row is ticked even when
                                // ViewSelection lacks it, matched by UniqueId.
                                if (mbCurrentViewOnly && pViewItemData.View.UniqueId == DrxContext.currentContext().document().ActiveView.UniqueId)
                                {
                                    pViewItemData.Selected = true;
                                }
                                else
                                {
                                    pViewItemData.Selected = false;
                                }
                            }
                        }
                    }
                    bool bEnable = !mbCurrentViewOnly;
                    // The check buttons are shown only when the user picks the views.
                    btnCheckNone.Visible = bEnable;

                    bEnable = !mbCurrentViewOnly;
                    btnCheckAll.Visible = bEnable;

                    bEnable = !mbCurrentViewOnly;
                    btnInvert.Visible = bEnable;
                    // The grid is cleared and reloaded from mViewDataArray so it shows the
                    // Selected flags just set.
                    grdViews.clear();
                    grdViews.init(mViewDataArray);
                    // Set dialog so it gets destroyed if user kills Revit
                    DrxUiManager.instance().setCurrentDialog(this);
                    mbUpdatingUI = false;
                }
            }
        }

        public override void getDataFromDialog()
        {
            DrxViewSelectionData viewData = mData as DrxViewSelectionData;
            // In current-view mode ViewSelection is left as it is and only the mode flag is
            // written, so earlier picks survive a switch to current-view-only.
            if (viewData != null && viewData.ViewSelection != null)
            {
                if (!mbCurrentViewOnly)
                {
                    // getSelectedViews refills mViewDataArray from the grid, so the loop below
                    // reads the ticks as shown on screen, not the ones originally loaded.
                    getSelectedViews();
                    viewData.ViewSelection.clear();

                    for (int i = 0; i < mViewDataArray.size(); ++i)
                    {
                        DrxUiViewItemData pViewItemData = mViewDataArray.getAt(i) as DrxUiViewItemData;
                        if (pViewItemData != null && pViewItemData.Selected)
                        {
                            viewData.ViewSelection.add(pViewItemData.View);
                        }
                    }
                }
                viewData.CurrentViewOnly = mbCurrentViewOnly;
            }
        }

        public override void dialogShown()
        {
        }

        public override void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            helpFileName = mHelpFile;
            // helpPage is left unchanged when there is no help file.
            if (helpFileName != null)
            {
                helpPage = mHelpID;
            }
        }

        public override void addControlsToWindowState()
        {
            mWindowState.AddControlForAutoSave(grdViews);
        }

        public virtual ResultStatus getCurrentData(ref DrxIDataProperties data)
        {
            // This editor callback, like startSubdialog, is not used by this dialog and reports
            // kNotImplementedYet.
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            // Any grid property change, such as ticking a row, re-evaluates the button states
            // without forcing a redraw.
            updateData(false);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr)
        {
            // Reports no sub-data array for any row.
            dataArr = null;
            return ResultStatus.kOk;
        }

        // Specific to this dialog

        protected void getAllPrintableViews()
        {
            // In current-view mode the list holds one ticked, read-only row for the active view.
            // Otherwise every View element in the document is scanned: a view whose exact type is
            // View3D is skipped when mbIgnore3DViews is set, then templates and views that cannot
            // be printed are dropped, and each remaining row is ticked if ViewSelection contains
            // that view. If mData is not a DrxViewSelectionData, the list stays empty.
            DrxUiViewItemDataArray dataArray = mViewDataArray;
            if (dataArray != null)
            {
                dataArray.removeAll();
                if (CurrentViewOnly)
                {
                    DrxUiViewItemData data = new DrxUiViewItemData();
                    if (data != null)
                    {
                        data.View = DrxContext.currentContext().document().ActiveView;
                        data.Selected = true;
                        data.ReadOnly = true;
                        mViewDataArray.add(data);
                    }
                }
                else
                {
                    FilteredElementIterator iter = new FilteredElementCollector(DrxContext.currentContext().uiDocument().Document).OfClass(typeof(Autodesk.Revit.DB.View)).GetElementIterator();
                    DrxViewSelectionData data = mData as DrxViewSelectionData;
                    int iPos = 0;
                    if (data != null)
                    {
                        iter.Reset();
                        while (iter.MoveNext())
                        {
                            Autodesk.Revit.DB.View pView = iter.Current as Autodesk.Revit.DB.View;
                            if (pView != null && (!mbIgnore3DViews || pView.GetType() != typeof(View3D)))
                            {
                                if (!(pView.IsTemplate) && pView.CanBePrinted)
                                {
                                    DrxUiViewItemData pViewItemData = new DrxUiViewItemData();
                                    if (pViewItemData != null)
                                    {
                                        pViewItemData.View = pView;
                                        if (data.ViewSelection.find(pView, ref iPos))
                                        {
                                            pViewItemData.Selected = true;
                                        }
                                        else
                                        {
                                            pViewItemData.Selected = false;
                                        }
                                        mViewDataArray.add(pViewItemData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected void getSelectedViews()
        {
            DrxUiViewItemDataArray dataArray = mViewDataArray;
            if (dataArray != null)
            {
                // The array is emptied and refilled from the grid so it holds the user's edits;
                // mSelectedViews is then rebuilt from scratch, so views unticked since the last
                // call are dropped.
                dataArray.removeAll();
                grdViews.PropertyArrayArray.getDataFromDialog(mViewDataArray);
                mSelectedViews.Clear();
                for (int i = 0; i < mViewDataArray.size(); ++i)
                {
                    DrxUiViewItemData pViewItemData = mViewDataArray.getAt(i) as DrxUiViewItemData;
                    if (pViewItemData != null && pViewItemData.Selected)
                    {
                        mSelectedViews.Insert(pViewItemData.View);
                    }
                }
            }
        }

        protected void getCheckProperty()
        {
            // Finds the check-box property in the "ViewProperty_Group" array by its localized
            // name; if there is no resource manager or the grid is empty, mPropertyViewsSelected
            // keeps its previous value, which may be null.
            DrxResourceManager rm;
            DrxPropertyArray cheakArray = null;
            rm = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (rm != null)
            {
                if (grdViews.PropertyArrayArray != null && grdViews.PropertyArrayArray.size() > 0)
                {
                    grdViews.PropertyArrayArray.getPropertyArray(ref cheakArray, "ViewProperty_Group");
                    if (null != cheakArray)
                    {
                        mPropertyViewsSelected = cheakArray.get(rm.getString("ViewSelection_Select")) as DrxPropertyCheckBox;
                    }
                }
            }
        }

        protected void updateData(bool redrawGrid)
        {
            bool enableNone = true;
            bool enableAll = true;
            getCheckProperty();
            if (null != mPropertyViewsSelected)
            {
                // With 5 rows: 0 ticked disables Check None and, unless in current-view mode,
                // Export; 5 ticked disables Check All; 3 ticked leaves both enabled. The zero case
                // is tested first, so an empty grid disables only Check None.
                int nTrueCount = mPropertyViewsSelected.countValues(true);

                if (nTrueCount == 0)
                {
                    enableNone = false;
                }
                else if (nTrueCount >= grdViews.RowCount)
                {
                    enableAll = false;
                }
                btnCheckNone.Enabled = enableNone;
                btnCheckAll.Enabled = enableAll;
                btnInvert.Enabled = true;

                /* If no views are selected and CurrentViewOnly 
                 * property is false, disable Export button. */
                if (!enableNone && !mbCurrentViewOnly)
                {
                    btnExport.Enabled = false;
                }
                else
                {
                    btnExport.Enabled = true;
                }

                // Only the button handlers pass true, since they change values behind the grid's
                // back.
                if (redrawGrid)
                {
                    grdViews.Invalidate();
                }
            }
        }

        /// <summary>
        /// Filled by getSelectedViews; the next getSelectedViews call clears whichever set is held
        /// here before refilling it.
        /// </summary>
        public Autodesk.Revit.DB.ViewSet SelectedViews
        {
            get
            {
                return mSelectedViews;
            }
            set
            {
                mSelectedViews = value;
            }
        }

        /// <summary>
        /// Setting this does not refresh the dialog, and setDataToDialog overwrites it from the
        /// CurrentViewOnly value in mData.
        /// </summary>
        public bool CurrentViewOnly
        {
            get
            {
                return mbCurrentViewOnly;
            }
            set
            {
                mbCurrentViewOnly = value;
            }
        }

        /// <summary>
        /// Read by getAllPrintableViews, so it must be set before setDataToDialog runs to change
        /// the list.
        /// </summary>
        public bool Ignore3DViews
        {
            get
            {
                return mbIgnore3DViews;
            }
            set
            {
                mbIgnore3DViews = value;
            }
        }

        public string HelpID
        {
            get
            {
                return mHelpID;
            }
            set
            {
                mHelpID = value;
            }
        }

        public string HelpFile
        {
            get
            {
                return mHelpFile;
            }
            set
            {
                mHelpFile = value;
            }
        }

        /// <summary>
        /// btnExport has DialogResult OK and is the AcceptButton, so Enter or a click runs
        /// btnExport_Click and then closes the form; Cancel and Help have CausesValidation false,
        /// so they respond even while the focused control fails validation.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrxUiViewsSelectionDialog));
            this.btnCheckAll = new System.Windows.Forms.Button();
            this.btnInvert = new System.Windows.Forms.Button();
            this.btnCheckNone = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.grdViews = new Jalranix.DrxUi.DrxUiPropertyGridView();
            this.cmbViewTypes = new DrxUiComboBoxExtended();
            this.lblViewTypes = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grdViews)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCheckAll
            // 
            resources.ApplyResources(this.btnCheckAll, "btnCheckAll");
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.UseVisualStyleBackColor = true;
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            // 
            // btnInvert
            // 
            resources.ApplyResources(this.btnInvert, "btnInvert");
            this.btnInvert.Name = "btnInvert";
            this.btnInvert.UseVisualStyleBackColor = true;
            this.btnInvert.Click += new System.EventHandler(this.btnInvert_Click);
            // 
            // btnCheckNone
            // 
            resources.ApplyResources(this.btnCheckNone, "btnCheckNone");
            this.btnCheckNone.Name = "btnCheckNone";
            this.btnCheckNone.UseVisualStyleBackColor = true;
            this.btnCheckNone.Click += new System.EventHandler(this.btnCheckNone_Click);
            // 
            // btnExport
            // 
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExport.Name = "btnExport";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.CausesValidation = false;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // grdViews
            // 
            resources.ApplyResources(this.grdViews, "grdViews");
            this.grdViews.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdViews.DefaultColWidths = "";
            this.grdViews.FirstRowDataId = null;
            this.grdViews.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.grdViews.MessageWhenEmpty = "";
            this.grdViews.Name = "grdViews";
            this.grdViews.RowHeightAdjustment = 0;
            this.grdViews.ShowChangedCells = false;
            this.grdViews.ShowMessageWhenEmpty = false;
            // 
            // cmbViewTypes
            // 
            resources.ApplyResources(this.cmbViewTypes, "cmbViewTypes");
            this.cmbViewTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbViewTypes.FormattingEnabled = true;
            this.cmbViewTypes.Name = "cmbViewTypes";
            this.cmbViewTypes.SelectedIndexChanged += new System.EventHandler(this.cmbViewTypes_SelectedIndexChanged);
            // 
            // lblViewTypes
            // 
            resources.ApplyResources(this.lblViewTypes, "lblViewTypes");
            this.lblViewTypes.Name = "lblViewTypes";
            // 
            // DrxUiViewsSelectionDialog
            // 
            this.AcceptButton = this.btnExport;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblViewTypes);
            this.Controls.Add(this.cmbViewTypes);
            this.Controls.Add(this.grdViews);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnCheckNone);
            this.Controls.Add(this.btnCheckAll);
            this.Controls.Add(this.btnInvert);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DrxUiViewsSelectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.grdViews)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnCheckAll;
        private System.Windows.Forms.Button btnInvert;
        private System.Windows.Forms.Button btnCheckNone;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private DrxUiPropertyGridView grdViews;
        private DrxUiComboBoxExtended cmbViewTypes;
        private System.Windows.Forms.Label lblViewTypes;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Views ticked at the last getSelectedViews call, exposed through SelectedViews.
        /// </summary>
        private Autodesk.Revit.DB.ViewSet mSelectedViews;
        private bool mbCurrentViewOnly;
        private bool mbFirstStart;
        private bool mbIgnore3DViews;
        private string mHelpID;
        private string mHelpFile;
        /// <summary>
        /// The grid's selection check-box property, looked up again by getCheckProperty before each
        /// use; null until the grid holds one.
        /// </summary>
        private DrxPropertyCheckBox mPropertyViewsSelected;
        /// <summary>
        /// One item per grid row, in grid order; the grid is loaded from it in setDataToDialog and
        /// writes back into it in getSelectedViews.
        /// </summary>
        private DrxUiViewItemDataArray mViewDataArray;
        /// <summary>
        /// True while setDataToDialog runs, so that writing the combo text does not re-run the
        /// change handler.
        /// </summary>
        private bool mbUpdatingUI;
    }
}
