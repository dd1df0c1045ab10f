/*
 * Runs the area calculation dialog. It loads area calculation types from a dictionary, edits them
 * in a family/type property grid, keeps dependent grid rows read-only or editable as checkboxes
 * change, and starts a computation and then an export for the shown type. Most grid and type
 * handling goes to a DrxUiDialogPropertiesData helper built in the constructor, which calls back
 * into this form through the properties-editor methods (onPropertyEvent, startSubdialog,
 * getCurrentData). mLastCalculatedType and the Output button together track whether the shown type
 * still matches the last computation. Compute sets that state; a setting change or a changed room
 * selection clears it; a rename carries it over to the new name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Autodesk.Revit.DB;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData.DrxProperties;
using System.IO;

namespace Jalranix.DrxUi
{
    public partial class DrxUiAreaCalculation : DrxUiDialog, Jalranix.DrxData.DrxProperties.DrxIDataPropertiesEditor
    {
        #region Fields
        private bool mOkClicked;
        private DrxWindowState m_windowState;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        protected System.Windows.Forms.Label mLblType;
        protected System.Windows.Forms.Label mLblFamily;
        protected System.Windows.Forms.ImageList bitBtnImgList;
        protected System.Windows.Forms.ToolTip toolTip;
        protected System.Windows.Forms.Button mButtonLoad;
        protected System.Windows.Forms.Button mButtonDelete;
        protected System.Windows.Forms.Button mButtonRename;
        protected System.Windows.Forms.Button mButtonDuplicate;
        protected DrxUiComboBoxExtended mComboBoxFamily;
        protected DrxUiComboBoxExtended mComboBoxType;
        protected DrxUiPropertyListView mDataGridView;
        protected System.Windows.Forms.GroupBox mGroupBoxAditionalButtons;
        protected System.Windows.Forms.Button mButtonOutput;
        protected System.Windows.Forms.Button mButtonCompute;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Helper that drives the family/type combos, the load/duplicate/rename/delete buttons and
        /// the property grid. Most dialog overrides in this class forward to it after a null check.
        /// </summary>
        private DrxUiDialogPropertiesData dlgPropsData;
        /// <summary>
        /// Room selection subdialog, created anew on each press of the selection property button.
        /// subdialogClosed recognizes it by reference to decide whether to apply a closing result.
        /// </summary>
        private DrxUiDialogRoomSelection mDialogRoomSelection;
        /// <summary>
        /// Copy of the selection's rooms taken just before the room subdialog opens.
        /// subdialogClosed compares it with the subdialog result to decide whether the last
        /// computation is out of date.
        /// </summary>
        private readonly DrxElementSortedArray mSelectedRooms;
        /// <summary>
        /// Copy of the selection's room groups, taken and compared the same way as mSelectedRooms.
        /// </summary>
        private readonly DrxElementSortedArray mSelectedRoomGroups;
        private DrxViewSelectionData mViewSelectionData;
        private string mAreaSymbol;
        private string mLengthSymbol;
        /// <summary>
        /// Name of the type for which Compute last ran, or empty when no computation counts as
        /// valid. Comparing it with mComboBoxType.Text decides whether the Output button is enabled
        /// during a range refresh.
        /// </summary>
        private string mLastCalculatedType;
        /// <summary>
        /// Type name captured just before a rename, so the rename event can tell whether the
        /// renamed type was the computed one.
        /// </summary>
        private string mTypeBeforeRename;
        private ResultStatus mLastOperationResultStatus;
        #endregion

        #region Init
        /// <summary>
        /// Builds the controls, localizes their texts from the area calculation resource manager
        /// and wires the helper. When no resource manager is returned, the whole body is skipped:
        /// no controls are created and every field keeps its default value.
        /// </summary>
        public DrxUiAreaCalculation()
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null != resMgr)
            {
                // Must run first, because every line below sets properties on controls that the
                // designer code creates.
                InitializeComponent();

                //*** dialog properties
                this.Name = "DrxUiAreaCalculation";

                this.Text = resMgr.getString("AREA_CALC_TITLE_AREA_CALCULATION");
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.HelpButton = true;

                btnOK.Text = resMgr.getString("BUTTON_LABEL_OK");
                btnCancel.Text = resMgr.getString("BUTTON_LABEL_CANCEL");

                btnHelp.Text = resMgr.getString("BUTTON_LABEL_HELP");
                btnHelp.Image = resMgr.getIcon("help")?.ToBitmap();

				// When isAR2017 reports true, OK and Cancel also get their dialog results assigned
				// here, on top of the values the designer sets.
				if (Jalranix.DrxUtils.DrxUtilDb.isAR2017())
				{
					btnOK.DialogResult = DialogResult.OK;
					btnCancel.DialogResult = DialogResult.Cancel;
				}

                // Control resource keys are this prefix plus the control and property, e.g.
                // "DrxUiAreaCalculation." + "mLblType.Text".
                string resXPath = "DrxUiAreaCalculation.";
                string qualifier;
                
                //*** Controls
                mLblType.Text = resMgr.getString(resXPath + "mLblType.Text");
                mLblFamily.Text = resMgr.getString(resXPath + "mLblFamily.Text");

                mComboBoxFamily.DropDownStyle = ComboBoxStyle.DropDownList;
                mComboBoxFamily.OwnerDraw = false;
                mComboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
                // The type list is kept alphabetically sorted by the combo itself, whatever order
                // the helper adds names in.
                mComboBoxType.Sorted = true;
                mComboBoxType.OwnerDraw = false;

                mButtonLoad.FlatAppearance.BorderSize = 0;
                mButtonLoad.ImageList = bitBtnImgList;

                mButtonDuplicate.FlatAppearance.BorderSize = 0;
                mButtonDuplicate.ImageList = bitBtnImgList;
                
                mButtonRename.FlatAppearance.BorderSize = 0;
                mButtonRename.ImageList = bitBtnImgList;
                
                mButtonDelete.FlatAppearance.BorderSize = 0;
                mButtonDelete.ImageList = bitBtnImgList;

                // These tooltips come from the module resource manager and replace the ones the
                // designer read from the form's own resources.
                qualifier = "mButtonLoad.ToolTip";
                toolTip.SetToolTip(mButtonLoad, resMgr.getString(resXPath + qualifier));

                qualifier = "mButtonDuplicate.ToolTip";
                toolTip.SetToolTip(mButtonDuplicate, resMgr.getString(resXPath + qualifier));

                qualifier = "mButtonRename.ToolTip";
                toolTip.SetToolTip(mButtonRename, resMgr.getString(resXPath + qualifier));

                qualifier = "mButtonDelete.ToolTip";
                toolTip.SetToolTip(mButtonDelete, resMgr.getString(resXPath + qualifier));


                mButtonOutput.Text = resMgr.getString(resXPath + "mButtonOutput.Text");
                // Output starts disabled. setDataToDialog, Compute or a range refresh for the
                // computed type can enable it later.
                mButtonOutput.Enabled = false;

                mButtonCompute.Text = resMgr.getString(resXPath + "mButtonCompute.Text");
                
                // The form is passed as both arguments, because it is the dialog and also
                // implements DrxIDataPropertiesEditor, whose methods the helper calls back.
                dlgPropsData = new DrxUiDialogPropertiesData(this, this);
                // Hands the combos, type buttons and grid to the helper, which then fills them and
                // reacts to them.
                dlgPropsData.setDialogControls(btnOK, btnCancel, btnHelp, mComboBoxFamily, mComboBoxType,
                                               mButtonLoad, mButtonDuplicate, mButtonRename, mButtonDelete,
                                               mDataGridView);

                mDialogRoomSelection = null;

                m_windowState = null;
                
                // Empty snapshots. startSubdialog fills them each time the room selection is
                // opened.
                mSelectedRooms = new DrxElementSortedArray();
                mSelectedRoomGroups = new DrxElementSortedArray();

                mViewSelectionData = null;
                mAreaSymbol = "";
                mLengthSymbol = "";
                // An empty name means no type counts as computed yet.
                mLastCalculatedType = "";
                mTypeBeforeRename = "";
                mLastOperationResultStatus = ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the image list and the tooltip.
        /// </summary>
        private void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// The nested try/finally blocks run each step even if an earlier one throws: designer
        /// components first, then the base form, then the two snapshot arrays. The arrays are
        /// managed objects, so they are released only on the disposing path. The finalizer path
        /// passes false straight to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
                            ((IDisposable)mSelectedRoomGroups).Dispose();
                        }
                        finally
                        {
                            ((IDisposable)mSelectedRooms).Dispose();
                        }
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        #region DrxUiDialog

        public override void dialogClosed()
        {
            base.dialogClosed();
        }

        /// <summary>
        /// Applies the result of the room selection subdialog to the grid, then forwards the close
        /// to the helper. The early returns for a missing resource manager, selection button or
        /// selection data skip that forwarding.
        /// </summary>
        public override void subdialogClosed(DrxUiDialog dlg, DialogResult res)
        {
            //*** Room selection update ***
            //*****************************
            using (DrxPropertyParameters roomsParams = new DrxPropertyParameters())
            {
                DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
                if ((null == resMgr))
                {
                    return;
                }

                // Only the room selection subdialog is handled here, identified by reference and
                // not by type. Any other subdialog goes straight to the helper.
                if (object.ReferenceEquals(dlg, mDialogRoomSelection))
                {
                    if (res == DialogResult.OK)
                    {
                        DrxPropertyArray propGrpArray = null;
                        // Looks up the selection group by its localized name. If it is not found,
                        // nothing in the grid is updated.
                        mDataGridView.PropertyArrayArray.getPropertyArray(ref propGrpArray, resMgr.getString("AreaCalculationType_PropGroupSelection"));
                        if (null != propGrpArray)
                        {
                            DrxPropertyButton propSelection = propGrpArray.get(resMgr.getString("AreaCalculationType_PropSelection")) as DrxPropertyButton;
                            if (null == propSelection)
                            {
                                return;
                            }

                            // The selection counts as modified once the room selection subdialog
                            // returns OK, so the type takes it over (getDataFromDialog).
                            propSelection.Value[PropertyStatus.kModified] = true;

                            // The selection data is read back from the subdialog after it closed
                            // with OK.
                            DrxAreaCalculationSelectionData selData = mDialogRoomSelection.Data as DrxAreaCalculationSelectionData;
                            if (null == selData)
                            {
                                return;
                            }

                            // update Rooms
                            roomsParams.setIntValue(selData.Rooms.Size, false, true, false, null);
                            // The room count and room group count rows show the sizes of the new
                            // selection, e.g. 12 rooms and 3 groups.
                            DrxPropertyBase.setPropertyValue(resMgr.getString("AreaCalculationType_RoomNumber"), propGrpArray, roomsParams);

                            // update RoomGroups
                            roomsParams.setIntValue(selData.RoomGroups.Size, false, true, false, null);
                            DrxPropertyBase.setPropertyValue(resMgr.getString("AreaCalculationType_RoomGroupNumber"), propGrpArray, roomsParams);

                            // Copies of the result are compared with the snapshots taken in
                            // startSubdialog. Room groups are compared only when the rooms are
                            // equal, so bSelectionUnchanged is true just when both match. For
                            // example, the same rooms plus one extra room group give false.
                            using (DrxElementSortedArray selRooms = new DrxElementSortedArray())
                            {
                                using (DrxElementSortedArray selRoomGroups = new DrxElementSortedArray())
                                {
                                    bool bSelectionUnchanged = false;
                                    DrxUtil.copy(selRooms, selData.Rooms);
                                    if (CompareStatus.kEquals == mSelectedRooms.compare(selRooms))
                                    {
                                        DrxUtil.copy(selRoomGroups, selData.RoomGroups);
                                        bSelectionUnchanged = (CompareStatus.kEquals == mSelectedRoomGroups.compare(selRoomGroups));
                                    }
                                    // A changed selection invalidates the computation. Output is
                                    // disabled, and if the shown type is the computed one,
                                    // mLastCalculatedType is cleared so that a later range refresh
                                    // cannot re-enable Output.
                                    if (!bSelectionUnchanged)
                                    {
                                        mButtonOutput.Enabled = false;
                                        if (0 == String.Compare(mComboBoxType.Text, mLastCalculatedType))
                                        {
                                            mLastCalculatedType = "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (null != dlgPropsData)
                {
                    dlgPropsData.subdialogClosed(dlg, res);
                }
            }
        }

        /// <summary>
        /// Loads the area calculation type dictionary as the dialog data, decides the initial
        /// Output state, and then lets the helper fill the controls.
        /// </summary>
        public override void setDataToDialog()
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null != resMgr)
            {
                //*** Init Data
                DrxDictionaryBaseData dataActive = DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE");
                // If the dictionary is missing, mData keeps whatever it held before.
                if (null != dataActive)
                {
                    mData = dataActive;
                }
                if (null != dlgPropsData)
                {
                    dlgPropsData.FamilyName = resMgr.getString("Are_CalculationType_Dlg_FamilyName");
                }

                //*** if the project was just imported and the calculation is finished, enable the OutputButton and reset the JustImportedProject flag
                YesNo bFinished = YesNo.kNo;
                int numberOfRooms = 0;
                EDIN277_2016Status minimuUBF = default(EDIN277_2016Status);
                // Of the three outputs, only the finished flag is read here.
                DrxRoomManagerBase.instanceBase().getAreaCalculationParameters(ref bFinished, ref numberOfRooms, ref minimuUBF);

                // Output starts enabled only for a project that was just imported and whose
                // calculation is finished. For example, imported and finished gives enabled;
                // opened normally with a finished calculation gives disabled.
                if (DrxRoomManager.instance().JustImportedProject && bFinished == YesNo.kYes)
                {
                    mButtonOutput.Enabled = true;
                }
                else
                {
                    mButtonOutput.Enabled = false;
                }

                // The import flag is consumed at once, so later openings of the dialog don't
                // enable Output because of that import.
                DrxRoomManager.instance().JustImportedProject = false;
                // No type counts as computed in this session until Compute runs.
                mLastCalculatedType = "";
               
                //*** Update gui
                if (null != dlgPropsData)
                {
                    // The helper fills the combos and grid last, after mData and the family name
                    // are set.
                    dlgPropsData.setDataToDialog();
                }
            }
        }

        public override void getDataFromDialog()
        {            
            if (null != dlgPropsData)
            {
                dlgPropsData.getDataFromDialog();
            }            
        }

        public override void dialogShown()
        {
            if (null != dlgPropsData)
            {
                dlgPropsData.dialogShown();
            }
        }

        /// <summary>
        /// The help page is resolved only when a help file name was found; otherwise helpPage keeps
        /// its incoming value.
        /// </summary>
        public override void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null != resMgr)
            {
                helpFileName = resMgr.getString("HELP_FILENAME");
                if (helpFileName != null)
                {
                    helpPage = resMgr.getString("HELP_PAGE_AREA_CALCULATION");
                }
            }
        }

        public override void addControlsToWindowState()
        {
            if (null != dlgPropsData)
            {
                dlgPropsData.addControlsToWindowState();
            }           
        }
        #endregion

        #region Jalranix.DrxData.DrxProperties.DrxIDataPropertiesEditor
        
        /// <summary>
        /// Returns the type the helper currently shows. Without a helper it returns kOk and leaves
        /// data untouched, so getCurrentCalculationType then sees the null it passed in and returns
        /// null.
        /// </summary>
        public virtual ResultStatus getCurrentData(ref DrxIDataProperties data)
        {
            if (null != dlgPropsData)
            {
                return dlgPropsData.getCurrentData(ref data);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Called when a grid property needs a subdialog. Only the room selection button opens one;
        /// any other property returns kOk with no action. A property must have a parent and a
        /// grandparent, or kFail is returned before any check on its name.
        /// </summary>
        public virtual ResultStatus startSubdialog(object value)
        {
            DrxPropertyBase prop = value as DrxPropertyBase;

            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null == resMgr)
            {
                return ResultStatus.kFail;
            }

            ResultStatus res = ResultStatus.kOk;
            if (null != prop)
            {
                if (null == prop.Parent)
                {
                    return ResultStatus.kFail;
                }
                if (null == prop.Parent.Parent)
                {
                    return ResultStatus.kFail;
                }

                //*** if property is a button
                DrxPropertyButton propButton = prop as DrxPropertyButton;

                //*** Selection
                if ( (null != propButton) && 
                     (propButton.Name == resMgr.getString("AreaCalculationType_PropSelection")) )
                {
                    // A new subdialog is built with default prompt data each time. This reference
                    // is what subdialogClosed compares against.
                    mDialogRoomSelection = new DrxUiDialogRoomSelection(DrxPrompt.mDefaultData);                    
                    if (null == mDialogRoomSelection)
                    {
                        return ResultStatus.kFail;
                    }
                    // The button's current value is the selection data. The subdialog edits it and
                    // subdialogClosed reads it back.
                    DrxAreaCalculationSelectionData selData = propButton.Value.ValueCurrent as DrxAreaCalculationSelectionData;
                    mDialogRoomSelection.Data = selData;
                    
                    // Snapshots are taken before the dialog shows, so subdialogClosed can detect a
                    // change. The status of the room-group copy becomes the return value.
                    mSelectedRooms.Clear();
                    DrxUtil.copy(mSelectedRooms, selData.Rooms);

                    mSelectedRoomGroups.Clear();
                    res = DrxUtil.copy(mSelectedRoomGroups, selData.RoomGroups);

                    // The result comes back through subdialogClosed and is not read here.
                    mDialogRoomSelection.showDialog();
                }
            }

            return res;
        }

        /// <summary>
        /// Central reaction to grid and type-combo events. Some branches request a range refresh,
        /// which at the end sets the read-only state of the contour rows and the Output button. It
        /// returns kFail when a looked-up row is missing, and kTransactionAborted when the user
        /// declines enabling project data generation.
        /// </summary>
        public virtual ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            ResultStatus res = ResultStatus.kOk;

            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null == resMgr)
            {
                return ResultStatus.kFail;
            }

            bool bUpdateRangeValues = false;

            if (propEvent == PropertyEvent.kPropertyModified)
            {
                DrxPropertyBase propChanged = obj as DrxPropertyBase;
                if (null == propChanged)
                {
                    return ResultStatus.kFail;
                }

                // Toggling any of the three detection checkboxes in this grid means the contour
                // rows must be refreshed.
                if ( (ctrl.Name == mDataGridView.Name) &&
                     ( (resMgr.getString("AreaCalculationType_PropDetectUnderStair") == propChanged.Name) ||
                       (resMgr.getString("AreaCalculationType_PropDetectUnderRoof") == propChanged.Name) ||
                     (resMgr.getString("AreaCalculationType_PropDetectNiche") == propChanged.Name) ) )
                {
                    bUpdateRangeValues = true;
                }

                //*** A setting apart from output and selection was changed: disable Output Button and Force re-calculation
                if (propChanged.Parent != null)
                {
                    // Any change outside the Output group, other than the selection button,
                    // invalidates the computation. For example, changing a range checkbox on the
                    // computed type disables Output and clears mLastCalculatedType, while changing
                    // an output option leaves both alone. Selection changes are handled in
                    // subdialogClosed instead.
                    if (propChanged.Parent.Name != resMgr.getString("AreaCalculationType_PropGroupOutput") &&
                        propChanged.Name != resMgr.getString("AreaCalculationType_PropSelection") )
                    {
                        mButtonOutput.Enabled = false;

                        if (0 == String.Compare(mComboBoxType.Text, mLastCalculatedType))
                        {
                            mLastCalculatedType = "";
                        }

                    }
                }
                
                //*** Generate Data from Project was changed
                if (propChanged.Parent != null)
                {
                    if ((propChanged.Parent.Name == resMgr.getString("AreaCalculationType_PropGroupGenerateProjectData") &&
                        propChanged.Name == resMgr.getString("AreaCalculationType_PropGenerateProjectData")))
                    {
                        // The value is cast to bool, so this row is expected to hold a boolean.
                        bool bCheckValueCurrent = (bool)propChanged.Value.ValueCurrent;
                        bool bConfirmed = true;
                        // Only switching the option on needs confirmation (its first command
                        // link, kOption1, as the other command-link prompts answer). Switching it
                        // off goes straight to re-enabling the export-to-schedule flags.
                        if (bCheckValueCurrent)
                        {
                            if(TaskDialogButtons.kOption1 != DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(
                                                                                    DrxUiManager.instance().getCurrentDialog(), /* Parent Form  */
                                                                                    resMgr.getString("TaskDialog_Title_EnableGenerateProjectData"), /* Title  */
                                                                                    resMgr.getString("WARNING_EnableGenerateProjectData"), /* Instruction  */
                                                                                    null, /* Text  */
                                                                                    TaskDialogButtons.kYesNo, /* Which buttons*/
                                                                                    resMgr.getString("Task_Dialog_ContinueAndEnableGenerateProjectData"), // Command Link answering kOption1
                                                                                    resMgr.getString("Task_Dialog_ContinueAndEnableGenerateProjectDataDetailed"), // Command Link detailed info
                                                                                    resMgr.getString("Task_Dialog_ReturnAndDisableGenerateProjectData"), // Command Link with Cancel button result
                                                                                    resMgr.getString("Task_Dialog_ReturnAndDisableGenerateProjectDataDetailed"), // Command Link detailed info
                                                                                    null, //Yes button text on command link
                                                                                    null, //No button text on command link
                                                                                    null, // Cancel button text on command link
                                                                                    null, /* Command links Icons*/
                                                                                    TaskDialogButtons.kCancel) /* Default Buttons. TaskDialog Return this for Commond Links*/ )
                            {
                                // Declining sets the checkbox back to false, reports
                                // kTransactionAborted and leaves the export flags as they were.
                                res = ResultStatus.kTransactionAborted;
                                propChanged.Value.ValueCurrent = false;
                                bConfirmed = false;
                            }
                        }

                        if (bConfirmed)
                        {
                            // The export-to-schedule rows become read-only when generation is off
                            // and editable when it is on. For example, a value of true calls
                            // updateExportToScheduleFlagsState(false).
                            updateExportToScheduleFlagsState(!bCheckValueCurrent);
                        }
                    }
                }
                
            }
            else if (propEvent == PropertyEvent.kPropertyDialogComboBoxTypeChanged)
            {
                DrxPropertyArray propArr = null;
                // After a type change, the generation checkbox of the newly shown type is read so
                // the export rows match it.
                mDataGridView.PropertyArrayArray.getPropertyArray(ref propArr, resMgr.getString("AreaCalculationType_PropGroupGenerateProjectData"));
                bool bAutoCheckAfterInit = false;
                res = DrxPropertyCheckBox.getPropertyValue(ref bAutoCheckAfterInit,resMgr.getString("AreaCalculationType_PropGenerateProjectData"), propArr);
                // kTransactionAborted from the read is accepted like kOk, and the flags are still
                // updated.
                if (res == ResultStatus.kOk || res == ResultStatus.kTransactionAborted)
                {
                    updateExportToScheduleFlagsState(!bAutoCheckAfterInit);
                }
                // The contour rows also follow the new type's detection settings.
                bUpdateRangeValues = true;
            }
            else if (propEvent == PropertyEvent.kPropertyDialogButtonClick_BeforeRename)
            {
                // For this event, result carries the name the type had before the rename.
                mTypeBeforeRename = result as string;
            }
            else if (propEvent == PropertyEvent.kPropertyDialogButtonRenameClick)
            {
                // For this event, result carries the new name. If the renamed type was the
                // computed one, the computation stays valid under the new name, and the next range
                // refresh can enable Output again.
                if (0 == String.Compare(mTypeBeforeRename, mLastCalculatedType)) // measured type has been renamed, after we had done all calculations
                {
                    mLastCalculatedType = result as string; // measurement data will be valid, assuming everything else hadn't been changed
                }
            }


            if (bUpdateRangeValues)
            {
                //*** Get Group of properties that detect the measuring
                DrxPropertyArray propArr = null;
                // The range group holds the three detection checkboxes read below.
                mDataGridView.PropertyArrayArray.getPropertyArray(ref propArr, resMgr.getString("AreaCalculationType_PropGroupRange"));

                //*** Check Detects Staircase
                DrxPropertyCheckBox propCheckUnderStair = propArr.get(resMgr.getString("AreaCalculationType_PropDetectUnderStair")) as DrxPropertyCheckBox;
                if (null == propCheckUnderStair)
                {
                    return ResultStatus.kFail;
                }
                bool bDetectUnderStair = (bool)propCheckUnderStair.Value.ValueCurrent;

                //*** Check Detects Roofs
                DrxPropertyCheckBox propCheckUnderRoof = propArr.get(resMgr.getString("AreaCalculationType_PropDetectUnderRoof")) as DrxPropertyCheckBox;
                if (null == propCheckUnderRoof)
                {
                    return ResultStatus.kFail;
                }
                bool bDetectUnderRoof = (bool)propCheckUnderRoof.Value.ValueCurrent;

                //*** Check Detect Niche
                DrxPropertyCheckBox propCheckUnderNiche = propArr.get(resMgr.getString("AreaCalculationType_PropDetectNiche")) as DrxPropertyCheckBox;
                if (null == propCheckUnderNiche)
                {
                    return ResultStatus.kFail;
                }
                bool bDetectUnderNiche = (bool)propCheckUnderNiche.Value.ValueCurrent;

                // Each contour row is editable only while its detection checkbox is checked. Niche
                // uses its flag directly below.
                bool bRes_ComputeContour_Stair = bDetectUnderStair;
                bool bRes_ComputeContour_Roof = bDetectUnderRoof;

                mDataGridView.PropertyArrayArray.getPropertyArray(ref propArr, resMgr.getString("AreaCalculationType_PropGroupVisualRepresentation"));

                //*** stair
                DrxPropertyBase propComputeContStair = propArr.get(resMgr.getString("AreaCalculationType_PropStairContours")) as DrxPropertyBase;
                if (null == propComputeContStair)
                {
                    return ResultStatus.kFail;
                }
                // setStatus makes the row read-only when detection is off, e.g. detect under stair
                // unchecked makes stair contours read-only.
                mDataGridView.setStatus(propComputeContStair, PropertyStatus.kUiReadOnly, !bRes_ComputeContour_Stair);

                //*** roof
                DrxPropertyBase propComputeContRoof = propArr.get(resMgr.getString("AreaCalculationType_PropRoofContours")) as DrxPropertyBase;
                if (null == propComputeContRoof)
                {
                    return ResultStatus.kFail;
                }
                mDataGridView.setStatus(propComputeContRoof, PropertyStatus.kUiReadOnly, !bRes_ComputeContour_Roof);

                //*** niche
                DrxPropertyBase propComputeContNiche = propArr.get(resMgr.getString("AreaCalculationType_PropNicheContours")) as DrxPropertyBase;
                if (null == propComputeContNiche)
                {
                    return ResultStatus.kFail;
                }
                mDataGridView.setStatus(propComputeContNiche, PropertyStatus.kUiReadOnly, !bDetectUnderNiche);

                // Update output button state from the last calculated type
                if (0 == String.Compare(mComboBoxType.Text, mLastCalculatedType))
                {
                    // String.Compare is case-sensitive here. For example, shown "Type A" with
                    // computed "Type A" enables Output, while any shown name against an empty
                    // mLastCalculatedType disables it.
                    mButtonOutput.Enabled = true;
                }
                else
                {
                    mButtonOutput.Enabled = false;
                }
                
            }

            return res;
        }

        /// <summary>
        /// This editor has no sub-data, so the array is always null and the status is always kOk.
        /// </summary>
        public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr)
        {
            dataArr = null;
            return ResultStatus.kOk;
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Blocks a computation when the current type's room selection has no undeleted rooms: it
        /// shows a warning and returns kTransactionAborted. It returns kFail when the resource
        /// manager or the type cannot be obtained.
        /// </summary>
        private ResultStatus checkRoomNumber()
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if ((null == resMgr))
            {
                return ResultStatus.kFail;
            }

            DrxAreaCalculationType areaCalcType = getCurrentCalculationType();
            if (null == areaCalcType)
            {
                return ResultStatus.kFail;
            }

            // Counts only rooms of this type's selection that are not deleted, so a selection with
            // only deleted rooms also counts as empty.
            if (DrxRoomManagerBase.instanceBase().countNotDeletedRooms(areaCalcType.Selection.RoomSelection) < 1)
            {
                DrxUiManager.instance().showTaskDialog_InstructionContent(
                    DrxUiManager.instance().getCurrentDialog(),                                     /* Parent Form  */
                    resMgr.getString("TaskDialog_Title_NoRoomsInProject"),                          /* Title  */
                    resMgr.getString("TaskDialog_Warning_NoRoomsInProject"),                        /* Instruction  */
                    null,                                                                           /* Text  */
                    TaskDialogButtons.kOk);                                                         /* Which buttons */
                return ResultStatus.kTransactionAborted;
            }
            
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gives the four generate rows of the project data group the same read-only state. It
        /// stops with kFail at the first missing row, so earlier rows keep their new state.
        /// Otherwise it returns the status of the group lookup.
        /// </summary>
        private ResultStatus updateExportToScheduleFlagsState(bool bReadOnly)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if ((null == resMgr))
            {
                return ResultStatus.kFail;
            }

            DrxPropertyArrayArray propArrArr = mDataGridView.PropertyArrayArray;
            if (null == propArrArr)
            {
                return ResultStatus.kFail;
            }

            string GroupGenerateProjectData = resMgr.getString("AreaCalculationType_PropGroupGenerateProjectData");
            DrxPropertyArray propArr = null;
            ResultStatus res = propArrArr.getPropertyArray(ref propArr, GroupGenerateProjectData);

            DrxPropertyCheckBox prop = propArr.get(resMgr.getString("AreaCalculationType_PropGenerateRoom")) as DrxPropertyCheckBox;
            if (null == prop)
            {
                return ResultStatus.kFail;
            }
            mDataGridView.setStatus(prop, PropertyStatus.kUiReadOnly, bReadOnly);

            prop = propArr.get(resMgr.getString("AreaCalculationType_PropGenerateSubroom")) as DrxPropertyCheckBox; 
            if (null == prop)
            {
                return ResultStatus.kFail;
            }
            mDataGridView.setStatus(prop, PropertyStatus.kUiReadOnly, bReadOnly);

            prop = propArr.get(resMgr.getString("AreaCalculationType_PropGenerateRoomgroup")) as DrxPropertyCheckBox;
            if (null == prop)
            {
                return ResultStatus.kFail;
            }
            mDataGridView.setStatus(prop, PropertyStatus.kUiReadOnly, bReadOnly);

            prop = propArr.get(resMgr.getString("AreaCalculationType_PropGenerateFloorArea")) as DrxPropertyCheckBox;
            if (null == prop)
            {
                return ResultStatus.kFail;
            }
            mDataGridView.setStatus(prop, PropertyStatus.kUiReadOnly, bReadOnly);

            return res;
        }

        /// <summary>
        /// Returns the type shown in the dialog, or null when the helper reports a failure or the
        /// data is not an area calculation type.
        /// </summary>
        private DrxAreaCalculationType getCurrentCalculationType()
        {
            DrxIDataProperties data = null;
            if (getCurrentData(ref data) != ResultStatus.kOk)
            {
                return null;
            }

            DrxAreaCalculationType areaCalcType = data as DrxAreaCalculationType;
            if (null == areaCalcType)
            {
                return null;
            }
            return areaCalcType;
        }

        /// <summary>
        /// For the QTO format, this shows an informational dialog only and always returns kOk once
        /// the resource manager is found; no file is written here.
        /// </summary>
        private ResultStatus doDWFOutput()
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null == resMgr)
            {
                return ResultStatus.kFail;
            }

            DrxUiManager.instance().showTaskDialog_InstructionContent(
                DrxUiManager.instance().getCurrentDialog(),             /* Parent Form  */
                resMgr.getString("TaskDialog_Title_QTOMoved"),          /* Title  */
                resMgr.getString("TaskDialog_Instruction_QTOMoved"),    /* Instruction  */
                resMgr.getString("TaskDialog_Content_QTOMoved"),        /* Text  */
                TaskDialogButtons.kClose);                              /* Which buttons */
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Repeats until the export succeeds, the user cancels the save dialog (kOk), or
        /// checkExport fails (its status is returned). If doExcellOutput(true) returns anything
        /// other than kOk, the save dialog is shown again.
        /// </summary>
        private ResultStatus doCSVOutput()
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null == resMgr)
            {
                return ResultStatus.kFail;
            }

            ResultStatus res;
            while (true)
            {
                res = checkExport();
                if (ResultStatus.kOk != res)
                {
                    break;
                }

                SaveFileDialog saveDlg = new SaveFileDialog();

                //*** Proposed file name: project title without extension and the calculation type
                string fileName = DrxContext.currentContext().document().Title;
                fileName = fileName.Replace(".rvt", "");
                fileName = fileName.Replace(".RVT", "");
                fileName = fileName.Replace(".rte", "");
                fileName = fileName.Replace(".RTE", "");
                fileName = fileName + "_" + mComboBoxType.Text;
                saveDlg.FileName = fileName;

                // The folder lies two levels above the extended application path, e.g. X\Y\Z gives
                // X\Export\CSV\. It is created if it does not exist.
                string exportDir = Directory.GetParent(DrxUtilDb.getRevitExtendedApplicationPath()).Parent.FullName + "\\Export\\CSV\\";
                if (!Directory.Exists(exportDir))
                {
                    Directory.CreateDirectory(exportDir);
                }
                saveDlg.InitialDirectory = exportDir;
                saveDlg.Title = resMgr.getString("CHOOSE_CSV_PREFIX");
                saveDlg.Filter = "CSV files (*.csv)|*.csv";
                saveDlg.FilterIndex = 1;
                saveDlg.RestoreDirectory = false;
                // With AddExtension off, the chosen name is returned as typed, without an
                // extension added.
                saveDlg.AddExtension = false;

                if (saveDlg.ShowDialog() != DialogResult.OK)
                {
                    return ResultStatus.kOk;
                }

                // The CSV path becomes a prefix: the extension is removed and "_" is appended,
                // e.g. "report.csv" gives "report_". The output file name is cleared before the
                // export runs.
                fileName = saveDlg.FileName;
                fileName = fileName.Replace(".csv", "");
                fileName = fileName.Replace(".CSV", "");
                DrxCSVExportManager.instance().CSVPath = fileName + "_";
                DrxCSVExportManager.instance().setOutputFilename("");

                res = doExcellOutput(true);
                if (res == ResultStatus.kOk)
                {
                    return ResultStatus.kOk;
                }
            }

            return res;
        }

        /// <summary>
        /// Validates the shown type before a CSV export. The type, its output template and the
        /// template path must all exist (kFail otherwise), and the output type must be supported.
        /// </summary>
        private ResultStatus checkExport()
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null == resMgr)
            {
                return ResultStatus.kFail;
            }

            DrxAreaCalculationType areaCalcType = getCurrentCalculationType();
            if (null == areaCalcType)
            {
                return ResultStatus.kFail;
            }
            if (null == areaCalcType.OutputTemplate)
            {
                return ResultStatus.kFail;
            }
            if (null == areaCalcType.OutputTemplate.Path)
            {
                return ResultStatus.kFail;
            }

            // Room, subroom and room group outputs pass directly. Floor area passes only when the
            // project holds at least one floor area (kNotFound otherwise), and any other type is
            // refused.
            if (areaCalcType.OutputType != EOutputType.kRoom &&
                areaCalcType.OutputType != EOutputType.kSubroom &&
                areaCalcType.OutputType != EOutputType.kRoomGroup)
            {
                if (areaCalcType.OutputType == EOutputType.kFloorArea)
                {
                    //*** Floor areas must exist in the project
                    using (ElementArray floorAreas = new ElementArray())
                    {
                        // Collects every floor area element of the floor area family in the
                        // project.
                        DrxFloorManager.instance().FloorAreaFamily.getAllElementsInProject(floorAreas);
                        if (floorAreas.Size <= 0)
                        {
                            DrxUiManager.instance().showTaskDialog_Instruction(
                                this,                                               /* Parent Form  */
                                resMgr.getString("TaskDialog_Title_NoFloorArea"),   /* Title  */
                                resMgr.getString("ERROR_NoFloorArea"),              /* Instruction  */
                                TaskDialogButtons.kOk);                             /* Which buttons */
                            return ResultStatus.kNotFound;
                        }
                    }
                }
                else
                {
                    // For any other output type the error is shown and the export is refused.
                    DrxUiManager.instance().showTaskDialog_Instruction(
                        DrxUiManager.instance().getCurrentDialog(),         /* Parent Form  */
                        resMgr.getString("TaskDialog_Title_WrongOutput"),   /* Title  */
                        resMgr.getString("ERROR_WrongOutput"),              /* Instruction  */
                        TaskDialogButtons.kOk);                             /* Which buttons */
                    return ResultStatus.kInvalidInput;
                }
            }

            return ResultStatus.kOk;
        }

        #endregion

        #region Designer
        /// <summary>
        /// Designer-created layout. It creates the controls, applies sizes and positions from the
        /// form's resources and hooks up the Compute and Output clicks. The image list keys, in
        /// order 0 to 3, are load, duplicate, rename and delete.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrxUiAreaCalculation));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.mLblType = new System.Windows.Forms.Label();
            this.mLblFamily = new System.Windows.Forms.Label();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mButtonLoad = new System.Windows.Forms.Button();
            this.mButtonDelete = new System.Windows.Forms.Button();
            this.mButtonRename = new System.Windows.Forms.Button();
            this.mButtonDuplicate = new System.Windows.Forms.Button();
            this.mComboBoxFamily = new DrxUiComboBoxExtended();
            this.mComboBoxType = new DrxUiComboBoxExtended();
            this.mDataGridView = new DrxUiPropertyListView();
            this.mGroupBoxAditionalButtons = new System.Windows.Forms.GroupBox();
            this.mButtonOutput = new System.Windows.Forms.Button();
            this.mButtonCompute = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).BeginInit();
            this.mGroupBoxAditionalButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // mLblType
            // 
            resources.ApplyResources(this.mLblType, "mLblType");
            this.mLblType.Name = "mLblType";
            // 
            // mLblFamily
            // 
            resources.ApplyResources(this.mLblFamily, "mLblFamily");
            this.mLblFamily.Name = "mLblFamily";
            // 
            // bitBtnImgList
            // 
            this.bitBtnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bitBtnImgList.ImageStream")));
            this.bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.bitBtnImgList.Images.SetKeyName(0, "load");
            this.bitBtnImgList.Images.SetKeyName(1, "duplicate");
            this.bitBtnImgList.Images.SetKeyName(2, "rename");
            this.bitBtnImgList.Images.SetKeyName(3, "delete");
            // 
            // mButtonLoad
            // 
            resources.ApplyResources(this.mButtonLoad, "mButtonLoad");
            this.mButtonLoad.FlatAppearance.BorderSize = 0;
            this.mButtonLoad.ImageList = this.bitBtnImgList;
            this.mButtonLoad.Name = "mButtonLoad";
            this.toolTip.SetToolTip(this.mButtonLoad, resources.GetString("mButtonLoad.ToolTip"));
            this.mButtonLoad.UseVisualStyleBackColor = true;
            // 
            // mButtonDelete
            // 
            resources.ApplyResources(this.mButtonDelete, "mButtonDelete");
            this.mButtonDelete.FlatAppearance.BorderSize = 0;
            this.mButtonDelete.ImageList = this.bitBtnImgList;
            this.mButtonDelete.Name = "mButtonDelete";
            this.toolTip.SetToolTip(this.mButtonDelete, resources.GetString("mButtonDelete.ToolTip"));
            this.mButtonDelete.UseVisualStyleBackColor = true;
            // 
            // mButtonRename
            // 
            resources.ApplyResources(this.mButtonRename, "mButtonRename");
            this.mButtonRename.FlatAppearance.BorderSize = 0;
            this.mButtonRename.ImageList = this.bitBtnImgList;
            this.mButtonRename.Name = "mButtonRename";
            this.toolTip.SetToolTip(this.mButtonRename, resources.GetString("mButtonRename.ToolTip"));
            this.mButtonRename.UseVisualStyleBackColor = true;
            // 
            // mButtonDuplicate
            // 
            resources.ApplyResources(this.mButtonDuplicate, "mButtonDuplicate");
            this.mButtonDuplicate.FlatAppearance.BorderSize = 0;
            this.mButtonDuplicate.ImageList = this.bitBtnImgList;
            this.mButtonDuplicate.Name = "mButtonDuplicate";
            this.toolTip.SetToolTip(this.mButtonDuplicate, resources.GetString("mButtonDuplicate.ToolTip"));
            this.mButtonDuplicate.UseVisualStyleBackColor = true;
            // 
            // mComboBoxFamily
            // 
            resources.ApplyResources(this.mComboBoxFamily, "mComboBoxFamily");
            this.mComboBoxFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxFamily.DropDownWidth = 282;
            this.mComboBoxFamily.FormattingEnabled = true;
            this.mComboBoxFamily.ImgList = null;
            this.mComboBoxFamily.Name = "mComboBoxFamily";
            this.mComboBoxFamily.OwnerDraw = false;
            // 
            // mComboBoxType
            // 
            resources.ApplyResources(this.mComboBoxType, "mComboBoxType");
            this.mComboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxType.DropDownWidth = 282;
            this.mComboBoxType.FormattingEnabled = true;
            this.mComboBoxType.ImgList = null;
            this.mComboBoxType.Name = "mComboBoxType";
            this.mComboBoxType.OwnerDraw = false;
            this.mComboBoxType.Sorted = true;
            // 
            // mDataGridView
            // 
            resources.ApplyResources(this.mDataGridView, "mDataGridView");
            this.mDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mDataGridView.MessageWhenEmpty = "";
            this.mDataGridView.Name = "mDataGridView";
            this.mDataGridView.ShowChangedCells = false;
            this.mDataGridView.ShowMessageWhenEmpty = false;
            // 
            // mGroupBoxAditionalButtons
            // 
            resources.ApplyResources(this.mGroupBoxAditionalButtons, "mGroupBoxAditionalButtons");
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonOutput);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCompute);
            this.mGroupBoxAditionalButtons.Name = "mGroupBoxAditionalButtons";
            this.mGroupBoxAditionalButtons.TabStop = false;
            // 
            // mButtonOutput
            // 
            resources.ApplyResources(this.mButtonOutput, "mButtonOutput");
            this.mButtonOutput.Name = "mButtonOutput";
            this.mButtonOutput.UseVisualStyleBackColor = true;
            this.mButtonOutput.Click += new System.EventHandler(this.mButtonOutput_Click);
            // 
            // mButtonCompute
            // 
            resources.ApplyResources(this.mButtonCompute, "mButtonCompute");
            this.mButtonCompute.Name = "mButtonCompute";
            this.mButtonCompute.UseVisualStyleBackColor = true;
            this.mButtonCompute.Click += new System.EventHandler(this.mButtonCompute_Click);
            // 
            // DrxUiAreaCalculation
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.mGroupBoxAditionalButtons);
            this.Controls.Add(this.mDataGridView);
            this.Controls.Add(this.mComboBoxType);
            this.Controls.Add(this.mComboBoxFamily);
            this.Controls.Add(this.mButtonLoad);
            this.Controls.Add(this.mButtonDelete);
            this.Controls.Add(this.mButtonRename);
            this.Controls.Add(this.mButtonDuplicate);
            this.Controls.Add(this.mLblType);
            this.Controls.Add(this.mLblFamily);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DrxUiAreaCalculation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).EndInit();
            this.mGroupBoxAditionalButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Components
        /// <summary>
        /// Computes areas for the shown type after checks: the type must be readable, rooms must
        /// exist, and the family files must pass. Afterwards Output reflects the room manager's
        /// finished flag, and the shown type is recorded as computed.
        /// </summary>
        void mButtonCompute_Click(object sender, EventArgs e)
        {
            DrxAreaCalculationType areaCalcType = getCurrentCalculationType();
            if ( null == areaCalcType )
                return;

            ResultStatus res = checkRoomNumber();
            if ( res != ResultStatus.kOk)
                return;

            // When flag 0 of ExportToSchedule is set, an extra family check runs first, and a
            // failing result stops before any computation.
            if ( areaCalcType.ExportToSchedule.isSetFlag(0u) )
            {
                //*** Check if all required family types are inside the project
                //*** We don't want only Warning if we want to export data to schedule because it will process the round markers incorrectly
                res = DrxAreasPrompt.checkFamilyFiles(false, false, true);
                if (res != ResultStatus.kOk)
                    return;
            }

            // If this check fails, nothing is computed and neither Output nor mLastCalculatedType
            // changes.
            if (DrxAreasPrompt.checkFamilyFiles(false, false, false) == ResultStatus.kOk)
            {
                //***  Compute Areas
                DrxRoomManager.instance().forceRoomAssignmentsFileToBeChecked();
                if (DrxAreasPrompt.checkRoomAssignmentsFile(DrxAreasPrompt.ErrorType.kNoAssignmentsFile))
                {
                    ResultStatus resComputeTypethod = DrxRoomManager.instance().computeAreaCalculation(areaCalcType);
                }

                // Update osm button and getAreaCalculationParameters, since Jira Task DRXR-2926 enabled qto button after failed calc labels
                // Now qto button depends on isCalcOK, that can be set on failed label/tag computation also
                YesNo isCalcOK = YesNo.kNo;
                int numRooms = 0;
                EDIN277_2016Status minUBF = default(EDIN277_2016Status);
                DrxRoomManagerBase.instanceBase().getAreaCalculationParameters(ref isCalcOK, ref numRooms, ref minUBF);

                // Output follows the finished flag reported by the room manager, not the return
                // value of computeAreaCalculation.
                bool bEnableOutput = (isCalcOK == YesNo.kYes);
                mButtonOutput.Enabled = (bEnableOutput);
                // The shown type is recorded whatever the value of isCalcOK.
                mLastCalculatedType = mComboBoxType.Text;
                dlgPropsData.calculationFinished();
            }
        }

        /// <summary>
        /// Dispatches the export on the type's output format. QTO shows an information dialog.
        /// Excel needs an existing template file. CSV goes through the save dialog loop of
        /// doCSVOutput.
        /// </summary>
        void mButtonOutput_Click(object sender, EventArgs e)
        {
            DrxAreaCalculationType areaCalcType = getCurrentCalculationType();
            if (null == areaCalcType)
                return;

            if (   areaCalcType.OutputFormat == DrxAreaCalculationType.EOutputFormat.kQTO)
            {
                doDWFOutput();
            }
            else if (areaCalcType.OutputFormat == DrxAreaCalculationType.EOutputFormat.kExcel )
            {
                bool bTemplateExists = false;
                // An empty template path skips the file check, so bTemplateExists stays false and
                // the template-missing message is shown.
                if (areaCalcType.OutputTemplate.Path != "")
                {
                    FileInfo exportTemplateFileInfo = new FileInfo(areaCalcType.OutputTemplate.Path);
                    bTemplateExists = (exportTemplateFileInfo != null && exportTemplateFileInfo.Exists);
                }

                if (bTemplateExists)
                {
                    // The false argument, unlike the true used by the CSV path, selects the
                    // template-based export without the CSV path prefix.
                    doExcellOutput(false);
                }
                else
                {
                    DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
                    if (null == resMgr)
                        return;

                    DrxUiManager.instance().showTaskDialog_InstructionContent(
                        DrxUiManager.instance().getCurrentDialog(), /* Parent Form  */
                        resMgr.getString("TaskDialog_Title_ExportTemplatesMissing"), /* Title  */
                        resMgr.getString("TaskDialog_Error_TemplateMissing"), /* Instruction  */
                        resMgr.getString("TaskDialog_Error_TemplateMissingHint"), /* Text  */
                        TaskDialogButtons.kOk); /* Which buttons */

                }
            }
            else if (areaCalcType.OutputFormat == DrxAreaCalculationType.EOutputFormat.kCSV)
            {
                doCSVOutput();
            }
        }
        #endregion
    }
}
