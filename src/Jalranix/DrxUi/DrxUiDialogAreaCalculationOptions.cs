/*
 * Edits the area calculation options of a Revit project. One tab edits the calculation properties
 * of mData in a property grid. The other tab maps each Level to one of its plan views and holds
 * the preserve check box. setDataToDialog builds the grid properties, copies the current level
 * views into mLevelPlanViewOldData and lets initData fill both grids. OK runs _getDataFromDialog,
 * which reads both tabs back into mData, writes them as element parameters (and also as XML when
 * the defaults box is checked) and compares the views with that copy. The restore and
 * change-standard buttons refill only the parts they affect and keep the original copy.
 */
#region Namespaces
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.CSharp;

using Autodesk.Revit.DB;

using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
#endregion
namespace Jalranix.DrxUi
{
    /// <summary>The dialog for base properties area calculation options</summary>
    public partial class DrxUiDialogAreaCalculationOptions : DrxUiDialog, DrxIDataPropertiesEditor
    {
        #region Members
        /// <summary>
        /// Copy of the level plan view assignments taken when the dialog is first filled.
        /// _getDataFromDialog compares the edited assignments with it. This dialog creates it and
        /// disposes it in Dispose.
        /// </summary>
        private readonly DrxLevelPlanViewData mLevelPlanViewOldData;
        /// <summary>
        /// Maps a level's element id (IntegerValue) to the view name shown for that level when the
        /// views grid was filled with bSaveOldViews set. A null value means the level had no active
        /// view. checkDiscardManualSettings looks up every row's level here.
        /// </summary>
        private Dictionary<int, string> initialLevelViewMap;
        /// <summary>
        /// Set once the discard warning has been shown, so later view cell edits don't show it
        /// again. chkPreserve_CheckedChanged clears it on every toggle of the preserve box.
        /// </summary>
        private bool mbWarningDialogShown;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button Help;
        /// <summary>
        /// Holds the standard chooser while btnChange_Click shows it; the using block there
        /// disposes it when the handler returns.
        /// </summary>
        private DrxUiDialogChangeStandard mDialogChangeStandard;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabCalculation;
        private System.Windows.Forms.Button btnChange;
        private System.Windows.Forms.TextBox textActiveStandard;
        /// <summary>
        /// Property grid for the calculation options. Its PropertyArrayArray is what the options
        /// data fills and reads back. This dialog is set as its DataPropertyEditor, so edits arrive
        /// in onPropertyEvent.
        /// </summary>
        private DrxUiPropertyListView mGrdOptions;
        private System.Windows.Forms.Button btnRestoreDefaultsCalculation;
        private System.Windows.Forms.TabPage tabGraphics;
        private System.Windows.Forms.Button btnRestoreDefaultsGraphics;
        private System.Windows.Forms.CheckBox chkPreserve;
        /// <summary>
        /// One row per Level, with a read-only level name column and a combo box of that level's
        /// plan view names. Each row's Tag holds the Level object that readData and
        /// checkDiscardManualSettings rely on.
        /// </summary>
        private System.Windows.Forms.DataGridView grdViews;
        private System.Windows.Forms.DataGridViewTextBoxColumn grdViewsColumnLevel;
        private System.Windows.Forms.DataGridViewComboBoxColumn grdViewsColumnView;
        /// <summary>
        /// When checked at OK, the options are written a second time, as XML, after being written
        /// as element parameters.
        /// </summary>
        private System.Windows.Forms.CheckBox chkSetDefaults;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructor / Destructor
        /// <summary>Parameterless constructor</summary>
        public DrxUiDialogAreaCalculationOptions()
        {
            // The views copy and the baseline map are created before any control or event handler
            // exists, so later code never has to test them for null.
            mLevelPlanViewOldData = new DrxLevelPlanViewData();
            initialLevelViewMap = new Dictionary<int, string>();
            mbWarningDialogShown = false;
            InitializeComponent();
            // Applied after InitializeComponent so these window settings win over whatever the
            // designer resources set.
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            continueConstruction();
        }
        /// <summary>Releases the designer components</summary>
        private void destroy()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        /// <summary>Default destructor</summary>
        protected override void Dispose(bool disposing)
        {
            // The nested try/finally blocks make each step run even if an earlier one throws:
            // designer components first, then the base form, then the views copy. With disposing
            // false only the base is called, because managed fields must not be touched from a
            // finalizer.
            if (disposing)
            {
                try
                {
                    destroy();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        mLevelPlanViewOldData.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
        #region Public Interface

        #region DrxUiDialog overrides

        /// <summary>Sets the data member to the Ui.
        public override void setDataToDialog() { setDataToDialog(true, true, true); }
        /// <summary>Gets the data member from the Ui.
        public override void getDataFromDialog() { _getDataFromDialog(); }
        /// <summary>Is called when the dialog was shown.
        public override void dialogShown() { mGrdOptions.parentShown(); }
        /// <summary>Called to give the dialog the opportunity to fill the helpFileName and the helpPage.
        public override void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            // Both ref arguments stay unchanged when the module's resource manager is missing.
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);

            if (rm != null)
            {
                string s = rm.getString("HELP_FILENAME");
                helpFileName = s;
                if (helpFileName != null)
                {
                    // Index 0 is the calculation tab; any other selected tab gets the views help
                    // page.
                    if (tabControl.SelectedIndex == 0)
                        helpPage = rm.getString("HELP_CALCULATION_OPTIONS");
                    else
                        helpPage = rm.getString("HELP_CALCULATION_OPTIONS_VIEWS");
                }
            }
        }
        /// <summary>for setVisibilityToWindowState()</summary>
        public override void addControlsToWindowState() { addControlToWindowState(mGrdOptions); addControlToWindowState(grdViews); }

        /// <summary>Highlights the current item from the dialog at the related screen position.</summary>
        public override void doHighlight() { }
        /// <summary>Selects the current item from the dialog at the related screen position.</summary>
        public override void doSelection() { }
        /// <summary>Override to get notified when a subdialog is closed.
        /// You have to call the base class to keep the subdialog object in sync.</summary>
        public override void subdialogClosed(DrxUiDialog dlg, DialogResult res) { }
        #endregion

        /// <summary>Converts the data member from the uf and copy the converted settings to the persistent
        /// state.</summary>
        public ResultStatus _getDataFromDialog()
        {
            // The persistency context starts as element parameters. The same context is switched
            // to XML further down, so both writes go through it.
            using (DrxPersistencyContext persistContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                DrxAreaCalculationOptionsData areaCalculationOptions = mData as DrxAreaCalculationOptionsData;
                // Returns before anything is read or written when mData is not options data;
                // OK_Click then leaves the dialog open.
                if (areaCalculationOptions == null)
                    return ResultStatus.kInvalidInput;

                using(DrxPropertiesContext propCont = new DrxPropertiesContext(mGrdOptions.PropertyArrayArray))
                {
                    // Order matters. The grid values go into mData first, then readData copies the
                    // view choices and the preserve flag, and only then are the parameters
                    // written, so the stored values include both tabs.
                    areaCalculationOptions.getDataFromDialog(propCont);
                    readData(true);
                    areaCalculationOptions.setParameters(persistContext);

                    //save setting as default
                    if (chkSetDefaults.Checked)
                    {
                        // Changing Type on the shared context makes the second setParameters call
                        // write the same options as XML defaults.
                        persistContext.Type = PersistencyType.kXML;
                        areaCalculationOptions.setParameters(persistContext);
                    }

                    // The stored old views are compared with the views just written by readData;
                    // the result decides OK_Click's DialogResult, where kOk closes with No, changed
                    // views (kParameterValueAltered) close with Yes and any other status keeps the
                    // dialog open.
                    return DrxRoomManager.instance().checkLevelViewPlans(mLevelPlanViewOldData);
                }
            }
        }

        #region IDataPropertiesEditor implementation

        /// <summary>This method is called when an item in the list view control
        ///	must be editable.  The implementation of this interface should place
        ///	"DrxPropertyString data" as is into the argument "data".</summary>
        public virtual ResultStatus getCurrentData(ref DrxIDataProperties data)
        {
            return ResultStatus.kNotImplementedYet;
        }
        /// <summary>This method is called when a subdialog must be started from a property list view
        ///	control.  The implementation of this interface should bring up
        ///	the appropriate subdialog.  From this subdialog, mData should
        ///	be set immediately with the new value and then it should pass
        ///	eParameterDataChanged event to
        ///	DrxUiPropertyListView::notifyPropertyEvent() which forwards
        ///	this request to the equivalent method depending on the ctrl.</summary>
        public virtual ResultStatus startSubdialog(Object value)
        {
            return ResultStatus.kNotImplementedYet;
        }
        /// <summary>This method is called when an item in the list view control
        ///	changes.  The implementation of this interface method should
        ///	perform the commands based on expected behaviors of the each
        ///	item based on the type of list view control.</summary>
        public virtual ResultStatus onPropertyEvent(Control ctrl,
                                                    Object obj,
                                                    PropertyEvent propEvent,
                                                    ref Object result)
        {
            // Only modifications are handled; every other event returns kOk without doing
            // anything. Properties are matched by their localized display names from
            // DrxUiStringResources, so a renamed resource string silently stops the matching.
            if (propEvent == PropertyEvent.kPropertyModified)
            {
                DrxPropertyBase propB = obj as DrxPropertyBase;
                if (propB == null)
                    return ResultStatus.kInvalidInput;

                // Events from controls other than the options grid are ignored and return kOk.
                if (ctrl.Name == mGrdOptions.Name)
                {
                    #region height lines
                    #region group height lines
                    if (DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUseHeightLine2) == propB.Name)
                    {
                        DrxPropertyArray arr = null;
                        #region use height line2
                        // The toggle and the dependent value are both read from the height lines
                        // group, looked up by its localized name, not taken from propB.
                        mGrdOptions.PropertyArrayArray.getPropertyArray(ref arr, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupHeightLines));
                        #region group height line2
                        {
                            bool bUseHeightLine2 = false;
                            // The status of this read is not checked. If the read fails, the flag
                            // stays false and the height value becomes read-only.
                            DrxPropertyUtil.getPropertyValueStringListYesNo(ref bUseHeightLine2,
                                DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUseHeightLine2),
                                arr);
                            DrxPropertyBase propHeightLine2 = arr.get(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine2)) as DrxPropertyBase;
                            if (propHeightLine2 == null)
                                return ResultStatus.kInvalidInput;
                            // Example: yes gives 0, so setStatus gets false and the field is
                            // editable. No gives 1, so read-only is set to true.
                            byte bAreHeightLine2ValuesReadonly = bUseHeightLine2 ? (byte)0
                                                                                 : (byte)1;
                            mGrdOptions.setStatus(propHeightLine2, PropertyStatus.kUiReadOnly, bAreHeightLine2ValuesReadonly != 0 ? true : false);
                        }
                        #endregion
                        #endregion
                    }
                    #endregion
                    #endregion

                    #region group ignore
                    #region check standard
                    // The ignore rules apply only when the manager's current standard (not
                    // mData's) is DIN 277 of 2016 and the changed property has the ignore name.
                    // All four groups share that name, so a change in any one group re-evaluates
                    // all four.
                    if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeuDIN277_2016
                        && DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore) == propB.Name)
                    {
                        DrxPropertyArray arr = null;
                    #region group ignore by area
                        mGrdOptions.PropertyArrayArray.getPropertyArray(ref arr, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByArea));
                        #region group area min
                        {
                            bool bIgnoreByArea = false;
                            // Unlike the height line case, a failed read skips this group and
                            // leaves its minimum's read-only status as it was.
                            if (ResultStatus.kOk == DrxPropertyUtil.getPropertyValueStringListYesNo(ref bIgnoreByArea,
                                DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore),
                                arr))
                            {
                                DrxPropertyBase propIgnoreByAreaMin = arr.get(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAreaMin)) as DrxPropertyBase;
                                if (propIgnoreByAreaMin == null)
                                    return ResultStatus.kInvalidInput;
                                byte bApproximateByAreaMin = bIgnoreByArea ? (byte)0
                                                                           : (byte)1;
                                // Ignoring by area makes the minimum area editable; not ignoring
                                // makes it read-only.
                                mGrdOptions.setStatus(propIgnoreByAreaMin, PropertyStatus.kUiReadOnly, bApproximateByAreaMin != 0 ? true : false);
                            }
                        }
                        #endregion
                    #endregion

                    #region group ignore by height
                        // arr is reused for each group; this lookup replaces it with the
                        // ignore-by-height group's array.
                        mGrdOptions.PropertyArrayArray.getPropertyArray(ref arr, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByHeight));
                        #region group height min
                        {
                            bool bIgnoreByHeight = false;
                            if (ResultStatus.kOk == DrxPropertyUtil.getPropertyValueStringListYesNo(ref bIgnoreByHeight,
                                DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore),
                                arr))
                            {
                                DrxPropertyBase propIgnoreByHeightMin = arr.get(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightMin)) as DrxPropertyBase;
                                // A missing minimum returns kInvalidInput at once, so the groups
                                // after it are not updated for this event.
                                if (propIgnoreByHeightMin == null)
                                    return ResultStatus.kInvalidInput;
                                byte bApproximateByHeightMin = bIgnoreByHeight ? (byte)0
                                                                               : (byte)1;
                                mGrdOptions.setStatus(propIgnoreByHeightMin, PropertyStatus.kUiReadOnly, bApproximateByHeightMin != 0 ? true : false);
                            }
                        }
                        #endregion
                    #endregion

                    #region group ignore by riser number
                        // Same pattern for the riser number group: its ignore toggle controls
                        // whether the minimum riser number can be edited.
                        mGrdOptions.PropertyArrayArray.getPropertyArray(ref arr, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByRiserNumber));
                        #region group riser number min
                        {
                            bool bIgnoreByRiserNumber = false;
                            if (ResultStatus.kOk == DrxPropertyUtil.getPropertyValueStringListYesNo(ref bIgnoreByRiserNumber,
                                DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore),
                                arr))
                            {
                                DrxPropertyBase propIgnoreByRiserNumberMin = arr.get(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropRiserNumberMin)) as DrxPropertyBase;
                                if (propIgnoreByRiserNumberMin == null)
                                    return ResultStatus.kInvalidInput;
                                byte bApproximateByRiserNumberMin = bIgnoreByRiserNumber ? (byte)0
                                                                                         : (byte)1;
                                mGrdOptions.setStatus(propIgnoreByRiserNumberMin, PropertyStatus.kUiReadOnly, bApproximateByRiserNumberMin != 0 ? true : false);
                            }
                        }
                        #endregion
                    #endregion

                    #region group ignore by niche depth
                        // Same pattern for the niche depth group, the last one evaluated for an
                        // ignore change.
                        mGrdOptions.PropertyArrayArray.getPropertyArray(ref arr, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByNicheDepth));
                        #region group niche depth min
                        {
                            bool bIgnoreByNicheDepth = false;
                            if (ResultStatus.kOk == DrxPropertyUtil.getPropertyValueStringListYesNo(ref bIgnoreByNicheDepth,
                                DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore),
                                arr))
                            {
                                DrxPropertyBase propIgnoreByNicheDepthMin = arr.get(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropNicheDepthMin)) as DrxPropertyBase;
                                if (propIgnoreByNicheDepthMin == null)
                                    return ResultStatus.kInvalidInput;
                                byte bApproximateByNicheDepthMin = bIgnoreByNicheDepth ? (byte)0
                                                                                       : (byte)1;
                                mGrdOptions.setStatus(propIgnoreByNicheDepthMin, PropertyStatus.kUiReadOnly, bApproximateByNicheDepthMin != 0 ? true : false);
                            }
                        }
                        #endregion
                    #endregion
                    }
                    #endregion
                    #endregion
                }
            }
            // Reached on success, for unhandled events and for properties that have no dependent
            // fields.
            return ResultStatus.kOk;
        }
        /// <summary>This method is called when an item in the list view control
        ///	must be editable.  The implementation of this interface should place
        ///	"DrxPropertyArrayArray data" as is into the argument "dataArr".
        ///	This method handles the subdata after the parent data is dealt with the
        ///	kParameterDataContext or kIsValidItem event.</summary>
        public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr)
        {
            // This dialog has no sub data: the out array is always cleared and success returned.
            dataArr = null;
            return ResultStatus.kOk;
        }

        /// <summary>Called when the combo box changes its values and also when a list item is changed.</summary>
        public override void onPropertyGridViewEvent(DrxUiPropertyGridView propertyGridView, Object data, ControlEvent @event)
        {
        }

        #endregion
        #endregion

        #region Private Implementation
        /// <summary>
        /// Shows the current standard and rebuilds the grid properties from mData. The flags choose
        /// which grids initData refills and whether the current views become the baseline for
        /// change detection. Nothing happens when the resource manager or the options data is
        /// missing.
        /// </summary>
        private void setDataToDialog(bool bUpdateMaingrid, bool bUpdateViews, bool bSaveOldViews)
        {
            if (DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational) != null)
            {
                DrxAreaCalculationOptionsData areaCalculationOptions = mData as DrxAreaCalculationOptionsData;
                if (areaCalculationOptions != null)
                {
                    textActiveStandard.Text = DrxAreaCalculationInternationalizationManager.instance().convertStandardToString(areaCalculationOptions.CurrentStandard);

                    using (DrxPropertiesContext propCont = new DrxPropertiesContext(mGrdOptions.PropertyArrayArray))
                    {
                        // createProperties fills the grid's arrays. The settings below bind the
                        // grid to the same options object and route its property events to this
                        // dialog.
                        areaCalculationOptions.createProperties(propCont);
                        mGrdOptions.PropertyArrayArray.EditMode = EditMode.kListSingleEdit;
                        mGrdOptions.PropertyArrayArray.WorkWithData = areaCalculationOptions;
                        mGrdOptions.PropertyArrayArray.DataPropertyEditor = this;
                        // Synchronized with the project before the copy and before initData reads
                        // it, so the baseline and the views grid see the same level view state.
                        areaCalculationOptions.LevelPlanViewData.synchronizeToProject();

                        //keep the views to detect changes later
                        if (bSaveOldViews)
                            mLevelPlanViewOldData.op_Assign(areaCalculationOptions.LevelPlanViewData);

                        initData(bUpdateMaingrid, bUpdateViews, bSaveOldViews);
                    }
                }
            }
        }
        /// <summary>Constructor's rest: the OK / Cancel / Help buttons.</summary>
        private void continueConstruction()
        {
            // Hands the OK, Cancel and Help buttons to the base dialog's validation setup.
            initValidation(OK, Cancel, Help);
        }

        /// <summary>
        /// Fills the chosen parts of the dialog from mData: the options grid, and the views grid
        /// with one row per level (its plan views to choose from, the active one set), whose
        /// starting views are kept in initialLevelViewMap for checkDiscardManualSettings.
        /// </summary>
        private void initData(bool bUpdateMaingrid, bool bUpdateViews, bool bSaveOldViews)
        {
            DrxAreaCalculationOptionsData areaCalculationOptions = mData as DrxAreaCalculationOptionsData;
            if (areaCalculationOptions == null)
                return;
            if (bUpdateMaingrid)
            {
                // This context is created with Add set, unlike the one in setDataToDialog, before
                // the options write their values into the grid. init then refreshes the grid from
                // its arrays.
                using (DrxPropertiesContext propCont = new DrxPropertiesContext(mGrdOptions.PropertyArrayArray) { Add = true })
                    areaCalculationOptions.setDataToDialog(propCont);
                mGrdOptions.init();
            }
            // Set even when the views are not refilled. Changing the value raises CheckedChanged,
            // and with it checkDiscardManualSettings.
            chkPreserve.Checked = areaCalculationOptions.CopyDataOnLevelPlanViewChange;
            if (!bUpdateViews)
                return;
            // Rows are rebuilt from scratch, one per Level in the document, in collector order.
            grdViews.Rows.Clear();
            Document document = DrxContext.currentContext().document();
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Level)))
            {
                Level level = element as Level;
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(grdViews);
                row.Tag = level;
                row.Cells[grdViewsColumnLevel.Index].Value = level.Name;
                DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[grdViewsColumnView.Index];
                // Lists every non-template plan view whose generating level is this level. The
                // document's plan views are collected again for each level, so the cost grows with
                // levels times views.
                foreach (Element v in new FilteredElementCollector(document).OfClass(typeof(ViewPlan)))
                    if (v is ViewPlan vp && !vp.IsTemplate && vp.GenLevel != null && vp.GenLevel.Id == level.Id)
                        cell.Items.Add(vp.Name);
                // A level with no active plan view gets a null cell value, which shows as an empty
                // combo box.
                ViewPlan active = null;
                areaCalculationOptions.LevelPlanViewData.getActiveViewPlanForLevel(level, ref active);
                cell.Value = active?.Name;
                // Only the first fill records baselines. The restore and change-standard paths
                // pass false and keep the original entries.
                if (bSaveOldViews)
                    initialLevelViewMap[level.Id.IntegerValue] = active?.Name;
                grdViews.Rows.Add(row);
            }
        }

        /// <summary>
        /// Copies the views grid choices (when bReadViews is set) and the preserve flag from the UI
        /// into mData's options. The returned status is that of the last view lookup or assignment
        /// made, or kOk when none is made.
        /// </summary>
        private Jalranix.DrxEnums.ResultStatus readData(bool bReadViews)
        {
            DrxAreaCalculationOptionsData areaCalculationOptions = mData as DrxAreaCalculationOptionsData;
            if (areaCalculationOptions == null)
                return ResultStatus.kInvalidInput;

            ResultStatus rs = ResultStatus.kOk;

            Autodesk.Revit.DB.View v = null;

            if (bReadViews)
            {
                #region get active screen views from cells

                // Rows without a Level in their Tag are skipped.
                foreach (DataGridViewRow oRow in grdViews.Rows)
                {
                    if (oRow == null)
                        continue;

                    Autodesk.Revit.DB.Level l = oRow.Tag as Autodesk.Revit.DB.Level;
                    if (l == null)
                        continue;

                    foreach (DataGridViewCell oCell in oRow.Cells)
                    {
                        if (oCell.ColumnIndex == grdViewsColumnView.Index)
                        {
                            v = null;
                            string viewName = oCell.Value as string;
                            // Each view cell's name is looked up. An empty or unknown name yields
                            // no view, and that level's assignment is left as it was.
                            rs = DrxViewsManager.instance().getViewByNameForUi(viewName, ref v);
                            if (v != null)
                            {
                                // The cast gives null for a view that is not a plan view, and that
                                // null is passed on to setActiveViewPlanForLevel as it is.
                                Autodesk.Revit.DB.ViewPlan vp = v as Autodesk.Revit.DB.ViewPlan;
                                rs = areaCalculationOptions.LevelPlanViewData.setActiveViewPlanForLevel(l, vp);
                            }
                            else
                                continue;
                        }
                    }
                }
                #endregion
            }

            // The preserve flag is copied even when the views are not read, as in
            // btnRestoreDefaultsGraphics_Click.
            areaCalculationOptions.CopyDataOnLevelPlanViewChange = chkPreserve.Checked;

            return rs;
        }
        /// <summary>
        /// Warns before manual settings are discarded. This happens only when the preserve box is
        /// unchecked, no warning has been shown since the last toggle, and the project parameters
        /// report preservation as yes. A row counts as changed only when both its baseline and its
        /// current name are non-null and differ.
        /// </summary>
        private ResultStatus checkDiscardManualSettings()
        {
            ResultStatus rs = ResultStatus.kOk;
            YesNo bPreserve = YesNo.kNo;
            int nCoverage = 0;
            EDIN277_2016Status checkMode = EDIN277_2016Status.kNotActivated;
            if (chkPreserve.Checked == false && mbWarningDialogShown == false)
            {
                // The status of this read becomes the return value unless the user declines the
                // warning below.
                rs = DrxRoomManagerBase.instanceBase().getAreaCalculationParameters(ref bPreserve, ref nCoverage, ref checkMode);

                if (bPreserve == YesNo.kYes)
                {
                    bool isModified = false;
                    foreach (DataGridViewRow oRow in grdViews.Rows)
                    {
                        if (oRow == null)
                            continue;

                        Autodesk.Revit.DB.Level l = oRow.Tag as Autodesk.Revit.DB.Level;
                        if (l == null)
                            continue;

                        foreach (DataGridViewCell oCell in oRow.Cells)
                        {
                            if (oCell.ColumnIndex == grdViewsColumnView.Index)
                            {
                                // Uses the baseline that initData recorded for this level's
                                // element id.
                                string initialViewName = initialLevelViewMap[l.Id.IntegerValue];
                                string viewName = oCell.Value as string;
                                if(initialViewName == null)
                                    continue;
                                if (viewName == null)
                                    continue;

                                // Example: baseline "Level 1" and current "Level 2" compare
                                // non-zero and count as a change. Clearing a cell to null never
                                // counts.
                                if (viewName.CompareTo(initialViewName) != 0)
                                {
                                    isModified = true;
                                    // One changed row is enough. This break leaves the cell loop,
                                    // and the check after it leaves the row loop.
                                    break;
                                }
                            }
                        }
                        if (isModified == true)
                            break;
                    }
                    if (isModified == true)
                    {
                        DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
                        // Without the resource manager the warning text can't be loaded, so
                        // kInvalidInput is returned and the shown flag stays unset.
                        if (rm == null)
                            return ResultStatus.kInvalidInput;

                        DrxUiManager um = DrxUiManager.instance();
                        TaskDialogButtons result =
                            um.showTaskDialog_Instruction(um.getCurrentDialog(),
                                                          rm.getString("TaskDialog_Title_Discard_Manual_Settings"),
                                                          rm.getString("TaskDialog_Warning_Discard_Manual_Settings"),
                                                          TaskDialogButtons.kYes | TaskDialogButtons.kNo | TaskDialogButtons.kCancel);
                        mbWarningDialogShown = true;
                        // Answering No sets the check box back to checked; that raises
                        // CheckedChanged, which clears the flag and runs this check again, and the
                        // check then returns at once because the box is checked. Cancel does the
                        // same; only Yes leaves the box unchecked.
                        if(TaskDialogButtons.kNo == result || TaskDialogButtons.kCancel == result)
                        {
                            chkPreserve.Checked = true;
                            // kNotModified is returned for No and Cancel; Yes keeps the status
                            // from the parameter read.
                            rs = ResultStatus.kNotModified;
                        }
                    }
                }
            }
            return rs;
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer-generated layout. Its event wiring connects OK, the restore and change buttons,
        /// the preserve box and the view cell edits to the handlers in the Events region. Cancel
        /// has CausesValidation off and closes with DialogResult.Cancel directly.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrxUiDialogAreaCalculationOptions));
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabCalculation = new System.Windows.Forms.TabPage();
            this.chkSetDefaults = new System.Windows.Forms.CheckBox();
            this.btnChange = new System.Windows.Forms.Button();
            this.textActiveStandard = new System.Windows.Forms.TextBox();
            this.mGrdOptions = new DrxUiPropertyListView();
            this.btnRestoreDefaultsCalculation = new System.Windows.Forms.Button();
            this.tabGraphics = new System.Windows.Forms.TabPage();
            this.chkPreserve = new System.Windows.Forms.CheckBox();
            this.grdViews = new System.Windows.Forms.DataGridView();
            this.grdViewsColumnLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grdViewsColumnView = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.btnRestoreDefaultsGraphics = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabCalculation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mGrdOptions)).BeginInit();
            this.tabGraphics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdViews)).BeginInit();
            this.SuspendLayout();
            //
            // OK
            //
            resources.ApplyResources(this.OK, "OK");
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            //
            // Cancel
            //
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.CausesValidation = false;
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
            // tabControl
            //
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabCalculation);
            this.tabControl.Controls.Add(this.tabGraphics);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            //
            // tabCalculation
            //
            this.tabCalculation.Controls.Add(this.chkSetDefaults);
            this.tabCalculation.Controls.Add(this.btnChange);
            this.tabCalculation.Controls.Add(this.textActiveStandard);
            this.tabCalculation.Controls.Add(this.mGrdOptions);
            this.tabCalculation.Controls.Add(this.btnRestoreDefaultsCalculation);
            resources.ApplyResources(this.tabCalculation, "tabCalculation");
            this.tabCalculation.Name = "tabCalculation";
            this.tabCalculation.UseVisualStyleBackColor = true;
            //
            // chkSetDefaults
            //
            resources.ApplyResources(this.chkSetDefaults, "chkSetDefaults");
            this.chkSetDefaults.Name = "chkSetDefaults";
            this.chkSetDefaults.UseVisualStyleBackColor = true;
            //
            // btnChange
            //
            resources.ApplyResources(this.btnChange, "btnChange");
            this.btnChange.Name = "btnChange";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            //
            // textActiveStandard
            //
            resources.ApplyResources(this.textActiveStandard, "textActiveStandard");
            this.textActiveStandard.Name = "textActiveStandard";
            this.textActiveStandard.ReadOnly = true;
            //
            // mGrdOptions
            //
            this.mGrdOptions.AllowUserToAddRows = false;
            this.mGrdOptions.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mGrdOptions, "mGrdOptions");
            this.mGrdOptions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mGrdOptions.MessageWhenEmpty = "";
            this.mGrdOptions.Name = "mGrdOptions";
            this.mGrdOptions.ShowChangedCells = false;
            this.mGrdOptions.ShowMessageWhenEmpty = false;
            //
            // btnRestoreDefaultsCalculation
            //
            resources.ApplyResources(this.btnRestoreDefaultsCalculation, "btnRestoreDefaultsCalculation");
            this.btnRestoreDefaultsCalculation.CausesValidation = false;
            this.btnRestoreDefaultsCalculation.Name = "btnRestoreDefaultsCalculation";
            this.btnRestoreDefaultsCalculation.UseVisualStyleBackColor = true;
            this.btnRestoreDefaultsCalculation.Click += new System.EventHandler(this.btnRestoreDefaultsCalculation_Click);
            //
            // tabGraphics
            //
            this.tabGraphics.Controls.Add(this.chkPreserve);
            this.tabGraphics.Controls.Add(this.grdViews);
            this.tabGraphics.Controls.Add(this.btnRestoreDefaultsGraphics);
            resources.ApplyResources(this.tabGraphics, "tabGraphics");
            this.tabGraphics.Name = "tabGraphics";
            this.tabGraphics.UseVisualStyleBackColor = true;
            //
            // chkPreserve
            //
            resources.ApplyResources(this.chkPreserve, "chkPreserve");
            this.chkPreserve.Name = "chkPreserve";
            this.chkPreserve.UseVisualStyleBackColor = true;
            this.chkPreserve.CheckedChanged += new System.EventHandler(this.chkPreserve_CheckedChanged);
            //
            // grdViews
            //
            this.grdViews.AllowUserToAddRows = false;
            this.grdViews.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.grdViews, "grdViews");
            this.grdViews.BackgroundColor = System.Drawing.SystemColors.Window;
            this.grdViews.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.grdViews.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.grdViews.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.grdViewsColumnLevel,
            this.grdViewsColumnView});
            this.grdViews.EnableHeadersVisualStyles = false;
            this.grdViews.Name = "grdViews";
            this.grdViews.RowHeadersVisible = false;
            this.grdViews.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdViews_CellValueChanged);
            //
            // grdViewsColumnLevel
            //
            resources.ApplyResources(this.grdViewsColumnLevel, "grdViewsColumnLevel");
            this.grdViewsColumnLevel.Name = "grdViewsColumnLevel";
            this.grdViewsColumnLevel.ReadOnly = true;
            this.grdViewsColumnLevel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // grdViewsColumnView
            //
            resources.ApplyResources(this.grdViewsColumnView, "grdViewsColumnView");
            this.grdViewsColumnView.Name = "grdViewsColumnView";
            //
            // btnRestoreDefaultsGraphics
            //
            resources.ApplyResources(this.btnRestoreDefaultsGraphics, "btnRestoreDefaultsGraphics");
            this.btnRestoreDefaultsGraphics.Name = "btnRestoreDefaultsGraphics";
            this.btnRestoreDefaultsGraphics.UseVisualStyleBackColor = true;
            this.btnRestoreDefaultsGraphics.Click += new System.EventHandler(this.btnRestoreDefaultsGraphics_Click);
            //
            // DrxUiDialogAreaCalculationOptions
            //
            this.AcceptButton = this.OK;
            this.CancelButton = this.Cancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Help);
            this.Controls.Add(this.Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DrxUiDialogAreaCalculationOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tabControl.ResumeLayout(false);
            this.tabCalculation.ResumeLayout(false);
            this.tabCalculation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mGrdOptions)).EndInit();
            this.tabGraphics.ResumeLayout(false);
            this.tabGraphics.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdViews)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Events
        #region private void btnRestoreDefaultsCalculation_Click(object sender, System.EventArgs e)

        /// <summary>
        /// Restores the calculation defaults and clears the XML-defaults box, because a restored
        /// default is not saved as the permanent default unless the box is checked again.
        /// </summary>
        private void btnRestoreDefaultsCalculation_Click(object sender, System.EventArgs e)
        {
            DrxAreaCalculationOptionsData areaCalculationOptions = mData as DrxAreaCalculationOptionsData;

            // The view choices and the preserve flag are read into mData before the reset, because
            // the refill below leaves the views grid untouched.
            readData(true);

            if (areaCalculationOptions != null)
            {
                //default reset
                areaCalculationOptions.resetToDefault();

                //set default setting key to false, as default is not permanent
                chkSetDefaults.Checked = false;

                //set new data to dialog
                mGrdOptions.reset();
                // The options grid is reset and refilled from the defaults, while the views grid
                // and the baseline views are kept.
                setDataToDialog(true /* update the main grid */, false /* don't update the graphics grid */,
                    false /* don't save the old views*/);
            }
        }
        #endregion
        #region private void btnRestoreDefaultsGraphics_Click(object sender, System.EventArgs e)

        /// <summary>
        /// Restores only the graphics defaults. readData(false) stores just the preserve flag, then
        /// the views grid is rebuilt from mData while the options grid stays as it is.
        /// </summary>
        private void btnRestoreDefaultsGraphics_Click(object sender, System.EventArgs e)
        {
            DrxAreaCalculationOptionsData areaCalculationOptions = mData as DrxAreaCalculationOptionsData;

            if (areaCalculationOptions != null)
            {
                readData(false);

                areaCalculationOptions.restoreDefaultsGraphics();

                setDataToDialog(false /* don't update the main grid */, true /* update the graphics grid */,
                    false /* don't save the old views*/);
            }
        }
        #endregion
        /// <summary>
        /// Switches the area calculation standard: the grid is rebuilt from the options of the new
        /// standard; cancel or the same standard change nothing.
        /// </summary>
        private void btnChange_Click(object sender, EventArgs e)
        {
            // The chooser is shown modally and disposed when the handler returns on any path.
            using (mDialogChangeStandard = new DrxUiDialogChangeStandard(DrxPrompt.mDefaultData))
            {
                if (mDialogChangeStandard.showDialog() != DialogResult.OK)
                    return;
                DrxAreaCalculationOptionsData options = mData as DrxAreaCalculationOptionsData;
                if (options == null)
                    return;
                // Standard values are compared as ints after casting the chooser's enum value.
                if (options.CurrentStandard == (int)mDialogChangeStandard.AreaCalculationStandard)
                    return;
                if (mGrdOptions == null)
                    return;
                // The manager resets the project's standard, and mData is replaced with the
                // manager's options object, so later reads and writes use the new standard's data.
                DrxAreaCalculationInternationalizationManager.instance().resetStandardByProject((int)mDialogChangeStandard.AreaCalculationStandard);
                mData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                mGrdOptions.reset();
                // Refills only the options grid and keeps the baseline views, so the check at OK
                // still compares against the views the dialog opened with.
                setDataToDialog(true, false, false);
            }
        }
        #region private void chkPreserve_CheckedChanged(object sender, System.EventArgs e)

        private void chkPreserve_CheckedChanged(object sender, System.EventArgs e)
        {
            // Each toggle of the preserve box allows the warning to be shown again.
            mbWarningDialogShown = false;
            checkDiscardManualSettings();
        }
        #endregion
        #region private void OK_Click(object sender, System.EventArgs e)

        private void OK_Click(object sender, System.EventArgs e)
        {
            // Any status other than kOk or kParameterValueAltered leaves DialogResult unset and
            // the dialog open. For a status from checkLevelViewPlans, the parameters have already
            // been written by then.
            ResultStatus rs = _getDataFromDialog();
            if (rs == ResultStatus.kOk)
            {
                // A plain success closes with No and changed level plan views close with Yes, so the
                // caller can tell the two apart.
                this.DialogResult = DialogResult.No;
                Close();
            }
            else if (rs == ResultStatus.kParameterValueAltered)
            {
                this.DialogResult = DialogResult.Yes;
                Close();
            }
        }
        #endregion
        #region private void grdViews_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)

        private void grdViews_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Any cell change re-runs the check over all rows. After a warning has been shown, it
            // stays silent until the preserve box is toggled.
            checkDiscardManualSettings();
        }
        #endregion
        #endregion

    }
}
