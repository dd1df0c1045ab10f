/*
 * Dialog that lists the document's printable views in a property grid with a check column and
 * writes the checked views back to the RrxViewSelectionData held in mData. setDataToDialog reads
 * the mode and the stored selection, rebuilds mViewDataArray through getAllPrintableViews and
 * rebinds the grid. getDataFromDialog and getSelectedViews pull the grid rows back into that
 * array, the stored selection and SelectedViews. The combo box switches between the active view
 * alone and a user-chosen set, rebuilding the list each time. After grid events and button clicks,
 * updateData enables the buttons from the number of checked rows, and mbUpdatingUI keeps the combo
 * handler from re-entering while the dialog is being filled.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData;
using Jalranix.RrxUtils;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;

#endregion

namespace Jalranix.RrxUi
{
    /// <summary>
    ///  Lets the user select the views to be exported.
    /// </summary>
    public class RrxUiViewsSelectionDialog : RrxUiDialog, RrxIDataPropertiesEditor
    {
        #region Member variables

        private System.Windows.Forms.Button btnCheckAll;
        private System.Windows.Forms.Button btnInvert;
        private System.Windows.Forms.Button btnCheckNone;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private RrxUiPropertyGridView grdViews;
        private System.Windows.Forms.ComboBox cmbViewTypes;
        private System.Windows.Forms.Label lblViewTypes;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Filled by getSelectedViews, which runs on Export and in getDataFromDialog; callers read
        /// it through SelectedViews.
        /// </summary>
        private Autodesk.Revit.DB.ViewSet mSelectedViews;
        /// <summary>
        /// mbFirstStart stays true until setDataToDialog has run in user-selected mode; while it is
        /// true, an empty stored selection gets the active view added.
        /// </summary>
        private bool mbCurrentViewOnly, mbFirstStart;
        private bool mbIgnore3DViews;
        private string mHelpID;
        private string mHelpFile;
        /// <summary>
        /// Check-box property of the grid's selection column. getCheckProperty looks it up again
        /// before each use because setDataToDialog rebuilds the grid.
        /// </summary>
        private Jalranix.RrxData.RrxProperties.RrxPropertyCheckBox mPropertyViewsSelected;
        /// <summary>
        /// One item per listed view with its Selected flag; rebuilt by getAllPrintableViews and
        /// refilled from the grid by getSelectedViews.
        /// </summary>
        private RrxUiViewItemDataArray mViewDataArray;
        /// <summary>
        /// True while setDataToDialog fills the controls, so the combo change that filling triggers
        /// is ignored instead of re-entering the rebuild.
        /// </summary>
        private bool mbUpdatingUI;

        #endregion

        public RrxUiViewsSelectionDialog(RrxUtils.RrxIFormatQuantityData prompt, string helpFileName, string helpPage)
            : base("ViewsSelection", prompt)
        {
            // Stays false if anything below throws, so the finally block disposes the half-built
            // dialog before the exception propagates.
            bool bOK = false;

            try
            {
                mbUpdatingUI = false;

                mbFirstStart = true;
                mSelectedViews = new ViewSet();
                mPropertyViewsSelected = null;
                mViewDataArray = new RrxUiViewItemDataArray();

                InitializeComponent();
                mHelpID = helpPage;
                mHelpFile = helpFileName;

                RrxResourceManager rm = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
                if (rm != null)
                {
                    //Populate view types combo
                    string s = rm.getString("ViewType_CurrentViewOnly");
                    // setDataToDialog and the combo handler match items by their localized text,
                    // not by index, so the display order here does not affect the logic.
                    cmbViewTypes.Items.Add(s);

                    s = rm.getString("ViewType_UserSelected");
                    cmbViewTypes.Items.Add(s);

                    s = rm.getString("GRID_Default_ViewSelectionGrid");
                    grdViews.DefaultColWidths = s;
                }

                //Set common UI buttons and validation flags.
                base.initValidation(btnExport, btnCancel, btnHelp);

                //Fix the DataGridView.
                DataGridView dgv = grdViews;
                RrxUiUtil.fixDataGridView(ref dgv);

                //Let the property grid know the dialog so we can 
                //capture the clickEvents to update dialog items.
                grdViews.PropertyArrayArray.DataPropertyEditor = this;

                //Set the rows height.
                grdViews.RowHeightAdjustment = +4;

                //The header needs to be set with middle alignment.
                grdViews.HeaderAlignment = DataGridViewContentAlignment.MiddleCenter;
                // The designer set AutoSize, which ignores a height assigned in code. The mode is
                // opened for resizing, the height raised by 6 pixels and the mode locked again.
                grdViews.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
                grdViews.ColumnHeadersHeight += 6;
                grdViews.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

                updateData(false);

                bOK = true;
            }
            finally
            {
                if (!bOK)
                {
                    base.Dispose(true);
                }
            }
        }//RrxUiViewsSelectionDialog end


        #region Public properties

        /// <summary>
        /// Exposes the views gathered by getSelectedViews; the next getSelectedViews call clears
        /// whatever set is assigned here and refills it.
        /// </summary>
        public ViewSet SelectedViews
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
        /// Read by getAllPrintableViews. setDataToDialog overwrites it from the stored data, so a
        /// value set directly only lasts until the next refresh.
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
        /// Only consulted when getAllPrintableViews rebuilds the list, so it must be set before
        /// setDataToDialog to take effect.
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
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, before the base class
            // tears down the form.
            if (disposing)
            {
                disposeComponents();
            }
            base.Dispose(disposing);
        }

        private void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        #region Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiViewsSelectionDialog));
            this.btnCheckAll = new System.Windows.Forms.Button();
            this.btnInvert = new System.Windows.Forms.Button();
            this.btnCheckNone = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.grdViews = new Jalranix.RrxUi.RrxUiPropertyGridView();
            this.cmbViewTypes = new System.Windows.Forms.ComboBox();
            this.lblViewTypes = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grdViews)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCheckAll
            // 
            resources.ApplyResources(this.btnCheckAll, "btnCheckAll");
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.UseVisualStyleBackColor = true;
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
            // RrxUiViewsSelectionDialog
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
            this.Controls.Add(this.btnInvert);
            this.Controls.Add(this.btnCheckAll);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiViewsSelectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            ((System.ComponentModel.ISupportInitialize)(this.grdViews)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }//InitializeComponent end

        #endregion

        /// <summary>
        /// This handler is attached to the btnCheckAll Click event in the designer code.
        /// </summary>
        private void btnCheckAll_Click(object sender, System.EventArgs e)
        {
            // setAllValues changes every row's check at once. updateData(true) then recomputes the
            // buttons and repaints the grid so the new checks appear.
            getCheckProperty();
            if (mPropertyViewsSelected != null)
            {
                mPropertyViewsSelected.setAllValues(true);

                updateData(true);
            }
        }//btnCheckAll_Click end

        private void btnCheckNone_Click(object sender, System.EventArgs e)
        {
            getCheckProperty();
            if (mPropertyViewsSelected != null)
            {
                mPropertyViewsSelected.setAllValues(false);

                updateData(true);
            }
        }//btnCheckNone_Click end

        private void btnInvert_Click(object sender, System.EventArgs e)
        {
            getCheckProperty();
            if (mPropertyViewsSelected != null)
            {
                // Invert Selection
                int i;
                // setValueCurrent takes no row index, so each row is made current before its value
                // is flipped, and the user's row is restored afterwards. Example: checks true,
                // false, true become false, true, false.
                int j = mPropertyViewsSelected.Values.size();
                int nPrevious = grdViews.PropertyArrayArray.CurrentRow;

                for (i = 0; i < j; i++)
                {
                    RrxPropertyValue rrxPropertyValue = mPropertyViewsSelected.Values.getValueAt(i);
                    if (rrxPropertyValue != null)
                    {
                        bool bValue = (bool)rrxPropertyValue.ValueCurrent;

                        grdViews.PropertyArrayArray.setCurrentRowByIndex(i);
                        mPropertyViewsSelected.setValueCurrent(!bValue);
                    }
                }

                // Restore previous current row
                grdViews.PropertyArrayArray.setCurrentRowByIndex(nPrevious);

                updateData(true);
            }
        }//btnInvert_Click end

        private void btnExport_Click(object sender, System.EventArgs e)
        {
            // Copies the checked rows into SelectedViews before the OK result closes the dialog.
            getSelectedViews();
        }//btnExport_Click end

        #region IDataPropertiesEditor interfaces

        public override void setDataToDialog()
        {
            // Setting cmbViewTypes.Text below raises SelectedIndexChanged, whose handler would
            // otherwise call back into this method.
            if (mbUpdatingUI)
                return;

            mbUpdatingUI = true;

            RrxViewSelectionData viewSel = mData as RrxViewSelectionData;
            if (viewSel != null)
            {
                mbCurrentViewOnly = viewSel.CurrentViewOnly;

                RrxResourceManager rm = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
                if (rm != null)
                {
                    if (mbCurrentViewOnly)
                        cmbViewTypes.Text = rm.getString("ViewType_CurrentViewOnly");
                    else
                        cmbViewTypes.Text = rm.getString("ViewType_UserSelected");
                }

                // Rebuilds the item list for the current mode before the stored selection is
                // applied to it.
                getAllPrintableViews();
                getCheckProperty();
                // An empty stored selection is seeded with the active view while mbFirstStart is
                // still set.
                if (viewSel.ViewSelection.Count <= 0)
                {
                    if (mbFirstStart == true)
                    {
                        //Add current view to the selection.
                        viewSel.ViewSelection.add(RrxContext.currentContext().document().ActiveView);
                    }
                }

                // Seeding stops only after the dialog has been filled once in user-selected mode;
                // in current-view-only mode mbFirstStart stays set.
                if (mbCurrentViewOnly == false)
                {
                    if (mbFirstStart == true)
                    {
                        mbFirstStart = false;
                    }
                }

                RrxUiViewItemData p = null; int index = 0;
                int i, j = mViewDataArray.size();
                // Views in the stored selection are checked. In current-view-only mode the active
                // view, matched by UniqueId, is also checked, and every other item is cleared.
                // Example: stored selection {A}, active view B, user-selected mode gives A checked
                // and B unchecked.
                for (i = 0; i < j; i++)
                {
                    p = mViewDataArray.getAt(i) as RrxUiViewItemData;
                    if (p != null)
                    {
                        if (viewSel.ViewSelection.find(p.View, ref index))
                        {
                            p.Selected = true;
                        }
                        else
                        {
                            if (mbCurrentViewOnly == true)
                            {
                                if (p.View.UniqueId == RrxContext.currentContext().document().ActiveView.UniqueId)
                                {
                                    p.Selected = true;
                                }
                                else
                                {
                                    p.Selected = false;
                                }
                            }
                            else
                            {
                                p.Selected = false;
                            }
                        }
                    }
                }

                // Bulk check buttons are hidden in current-view-only mode, where the list holds a
                // single read-only row.
                btnCheckNone.Visible = !mbCurrentViewOnly;
                btnCheckAll.Visible = !mbCurrentViewOnly;
                btnInvert.Visible = !mbCurrentViewOnly;

                // The grid drops its previous rows and properties and is rebuilt from
                // mViewDataArray.
                grdViews.clear();
                grdViews.init(mViewDataArray);

                // Registers this dialog as current, which RrxErrorProvider uses as the owner of
                // its task dialogs.
                RrxUiManager.instance().setCurrentDialog(this);

                // Cleared before updateData so later combo changes are handled again; updateData
                // then sets the buttons from the new rows.
                mbUpdatingUI = false;

                this.updateData(false);
            }
        }//setDataToDialog end

        public override void getDataFromDialog()
        {
            RrxViewSelectionData viewSelData = mData as RrxViewSelectionData;
            // In current-view-only mode the stored selection is left as it is and only the mode
            // flag is written.
            if (!mbCurrentViewOnly)
            {
                if (viewSelData == null || viewSelData.ViewSelection == null)
                    return;

                // Pulls the grid's check states into mViewDataArray first, so the loop below sees
                // the user's edits rather than the state from the last rebuild.
                getSelectedViews();
                // The stored selection is replaced, not merged: afterwards it holds exactly the
                // checked views in list order.
                viewSelData.ViewSelection.clear();
                int i, j = mViewDataArray.size();
                for (i = 0; i < j; i++)
                {
                    RrxUiViewItemData p = mViewDataArray.getAt(i) as RrxUiViewItemData;
                    if (p != null)
                    {
                        if (p.Selected == true)
                        {
                            viewSelData.ViewSelection.add(p.View);
                        }
                    }
                }
            }
            viewSelData.CurrentViewOnly = mbCurrentViewOnly;
        }//getDataFromDialog end

        public override void dialogShown()
        {
            // Do not put any code here.
        }//dialogShown end

        /// <summary>
        /// Fills the help file and page only when the base UI resource manager is available, and
        /// the page only when a help file is set. Otherwise the ref arguments keep their incoming
        /// values.
        /// </summary>
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager pResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (pResourceManager != null)
            {
                helpFileName = mHelpFile;
                if (mHelpFile != null)
                {
                    helpPage = mHelpID;
                }
            }
        }//getHelpPage end

        #endregion

        public override void addControlsToWindowState()
        {
            // Registers the grid so its state is saved with the dialog's window state.
            mWindowState.AddControlForAutoSave(this.grdViews);
        }


        #region IDataPropertiesEditor Members
        /// <summary>
        /// This method is called by the property grid, when
        /// a data value is changed.
        /// </summary>
        public virtual ResultStatus getCurrentData(ref RrxIDataProperties data)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// This method is called by the property grid, when
        /// a data value is changed and we need to open a dialog
        /// to accommodate new data.
        /// </summary>
        public virtual ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// This method is to get property events.
        /// </summary>
        public virtual ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, Object obj, PropertyEvent propEvent, ref object result)
        {
            // Called by the grid for its property events, such as a check-box click; only the
            // button states are recomputed, without a repaint.
            updateData(false);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// This method is called to update the data array properties in the
        /// property grid, after a property event occurs in it.
        /// </summary>
        public virtual ResultStatus getSubDataArray(Jalranix.RrxData.RrxProperties.RrxIDataProperties data, ref RrxArray dataArr)
        {
            // A null array reports that no sub-data needs refreshing.
            dataArr = null;
            return ResultStatus.kOk;
        }

        #endregion

        #region Protected functions

        protected void getAllPrintableViews()
        {
            RrxUiViewItemDataArray p = mViewDataArray;
            if (p != null)
            {
                // Emptied first, so each call rebuilds the list from scratch.
                p.removeAll();

                if (CurrentViewOnly)
                {
                    // Current-view-only mode lists just the active view, checked and read-only so
                    // the user cannot clear it.
                    RrxUiViewItemData q = new RrxUiViewItemData();
                    if (q != null)
                    {
                        q.View = RrxContext.currentContext().document().ActiveView;
                        q.Selected = true;
                        q.ReadOnly = true;
                        mViewDataArray.add(q);
                    }
                }
                else
                {
                    // User-selected mode walks every View element of the document.
                    FilteredElementIterator viewIter = new FilteredElementCollector(RrxContext.currentContext().uiDocument().Document).OfClass(typeof(Autodesk.Revit.DB.View)).GetElementIterator();
                    RrxViewSelectionData viewSel = mData as RrxViewSelectionData;
                    // Without RrxViewSelectionData in mData the walk is skipped and the list stays
                    // empty.
                    if (viewSel != null)
                    {
                        Autodesk.Revit.DB.View view = null; Element element; int index = 0;
                        viewIter.Reset();
                        while (viewIter.MoveNext())
                        {
                            element = viewIter.Current;
                            view = element as Autodesk.Revit.DB.View;
                            if (view != null)
                            {
                                // Exact runtime type comparison: only elements whose type is
                                // View3D itself are skipped when Ignore3DViews is set.
                                if (mbIgnore3DViews == true && view.GetType() == typeof(View3D))
                                    continue;
                                else
                                {
                                    // Templates and views that cannot be printed are left out.
                                    // Each remaining view starts checked only if the stored
                                    // selection contains it.
                                    if (view.IsTemplate == false && view.CanBePrinted == true)
                                    {
                                        RrxUiViewItemData q = new RrxUiViewItemData();
                                        if (q != null)
                                        {
                                            q.View = view;
                                            if (viewSel.ViewSelection.find(view, ref index))
                                            {
                                                q.Selected = true;
                                            }
                                            else
                                            {
                                                q.Selected = false;
                                            }
                                            mViewDataArray.add(q);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }//getAllPrintableViews end

        protected void getSelectedViews()
        {
            RrxUiViewItemDataArray p = mViewDataArray;
            if (p != null)
            {
                // The array is emptied and handed to the grid's property array, which writes the
                // current rows into it, so the loop below reads the user's checks rather than the
                // last rebuild.
                p.removeAll();
                grdViews.PropertyArrayArray.getDataFromDialog(mViewDataArray);

                if (mSelectedViews != null)
                {
                    // Cleared and refilled with the checked views only; nothing happens to it when
                    // it is null.
                    mSelectedViews.Clear();
                    int i, j = mViewDataArray.size();
                    for (i = 0; i < j; i++)
                    {
                        RrxUiViewItemData q = mViewDataArray.getAt(i) as RrxUiViewItemData;
                        if (q != null)
                        {
                            if (q.Selected == true)
                            {
                                mSelectedViews.Insert(q.View);
                            }
                        }
                    }
                }
            }
        }//getSelectedViews end

        protected void getCheckProperty()
        {
            // The check column is found by name: group ViewProperty_Group and the localized
            // ViewSelection_Select label. If the grid is empty, or the resource manager or group
            // is missing, the cached property is kept. A found property that is not a check box
            // sets it to null.
            RrxResourceManager rm = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (rm != null)
            {
                if (grdViews.PropertyArrayArray != null)
                {
                    if (grdViews.PropertyArrayArray.size() > 0)
                    {
                        RrxPropertyArray properties = null;
                        grdViews.PropertyArrayArray.getPropertyArray(ref properties, "ViewProperty_Group");
                        if (properties != null)
                        {
                            mPropertyViewsSelected = properties.get(rm.getString("ViewSelection_Select")) as RrxPropertyCheckBox;
                        }
                    }
                }
            }
        }//getCheckProperty end

        protected void updateData(bool redrawGrid)
        {
            bool bPossibleToClear = true;
            bool bPossibleToSelect = true;

            getCheckProperty();
            if (mPropertyViewsSelected != null)
            {
                // Example with 5 grid rows: 0 checked disables Check None and also Export, unless
                // only the current view is shown. 3 checked enables every button, and 5 checked
                // disables Check All.
                int nSelected = mPropertyViewsSelected.countValues(true);

                if (nSelected == 0)
                    bPossibleToClear = false;
                else if (nSelected < grdViews.RowCount)
                    bPossibleToSelect = true;
                else
                    bPossibleToSelect = false;

                btnCheckNone.Enabled = bPossibleToClear;
                btnCheckAll.Enabled = bPossibleToSelect;
                btnInvert.Enabled = true;

                btnExport.Enabled = bPossibleToClear || mbCurrentViewOnly;

                // Button handlers pass true so the grid repaints checks that were changed through
                // the property rather than by clicking a cell.
                if (redrawGrid)
                    grdViews.Invalidate();
            }
        }

        #endregion

        private void cmbViewTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while setDataToDialog sets the combo text itself.
            if (mbUpdatingUI)
                return;

            // Saves the current checks under the old mode before the mode changes, so switching
            // back to user-selected mode restores them.
            this.getDataFromDialog();
            RrxResourceManager rm = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (rm != null)
            {
                // The mode is chosen by comparing the selected item's text with the localized
                // current-view-only label.
                if (cmbViewTypes.Text == rm.getString("ViewType_CurrentViewOnly"))
                    mbCurrentViewOnly = true;
                else
                    mbCurrentViewOnly = false;

                RrxViewSelectionData viewSelData = mData as RrxViewSelectionData;
                if (viewSelData != null)
                {
                    viewSelData.CurrentViewOnly = mbCurrentViewOnly;
                }

                // Rebuilds the list and grid for the new mode, then recomputes the buttons.
                this.setDataToDialog();
                this.updateData(false);
            }
        }
    }
}//namespace end
