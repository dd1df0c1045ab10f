/*
 * Edits room-quantity calculation styles kept in a dictionary, as a Windows Forms dialog on top of
 * the Revit API. The family and type combos, the load, duplicate, rename and delete buttons and
 * the property grid are driven by an RrxUiDialogPropertiesData helper built in the constructor;
 * this class reacts to property events and to sub-dialogs closing. Opening the room-selection or
 * furniture sub-dialog first snapshots the current settings, and subdialogClosed compares against
 * that snapshot: on a change it disables Results and Output and clears the style's
 * CalculationUpdated flag. Compute runs a fresh calculation for the shown style, while the
 * skip-calculation check box opens Results and Output on stored data and locks the calculation
 * settings in the grid. setDataToDialog merges an older dictionary, kept under a project
 * parameter, into the style dictionary before the helper fills the grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Properties add-in dialog.
    /// </summary>
    public partial class RrxUiDialogPropertiesCalculationStyle : RrxUiDialog, RrxIDataPropertiesEditor
    {
        #region private and protected members

        /// <summary>
        /// Output button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonOutput;

        /// <summary>
        /// Group box with additional buttons.
        /// </summary>
        protected GroupBox mGroupBoxAditionalButtons;

        /// <summary>
        /// Results button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonResults;

        /// <summary>
        /// Compute button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonCompute;

        /// <summary>
        /// Standard Cancel button.
        /// </summary>
        protected System.Windows.Forms.Button Cancel;

        /// <summary>
        /// Standard OK button.
        /// </summary>
        protected System.Windows.Forms.Button OK;

        /// <summary>
        /// Standard Help button.
        /// </summary>
        protected System.Windows.Forms.Button Help;

        /// <summary>
        /// The main grid for sub-objects.
        /// </summary>
        protected RrxUiPropertyListView mDataGridView;

        /// <summary>
        /// The load button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonLoad;

        /// <summary>
        /// The delete button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonDelete;

        /// <summary>
        /// The rename button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonRename;

        /// <summary>
        /// The duplicate button.
        /// </summary>
        protected System.Windows.Forms.Button mButtonDuplicate;

        /// <summary>
        /// The current type.
        /// </summary>
        protected RrxUiComboBoxExtended mComboBoxType;

        /// <summary>
        /// Label for the types.
        /// </summary>
        protected System.Windows.Forms.Label mLblType;

        /// <summary>
        /// Combo box for the family.
        /// </summary>
        protected RrxUiComboBoxExtended mComboBoxFamily;

        /// <summary>
        /// Label for the family.
        /// </summary>
        protected System.Windows.Forms.Label mLblFamily;
        /// <summary>
        /// Offers using stored results without a new calculation. It is enabled only for a style
        /// that has quantities, has CalculationUpdated set and has ProjectVersion kRBI2012.
        /// Checking it enables Results and Output, disables Compute and makes the calculation
        /// settings in the grid read-only.
        /// </summary>
        protected System.Windows.Forms.CheckBox mCmbSkipCalculation;
        /// <summary>
        /// Image list shared by the load, duplicate, rename and delete buttons. InitializeComponent
        /// gives its images the keys load, duplicate, rename and delete at indexes 0 to 3.
        /// </summary>
        protected System.Windows.Forms.ImageList bitBtnImgList;

        /// <summary>
        /// Tool tip object.
        /// </summary>
        protected System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Storage of components.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Main data editor.
        /// </summary>
        private RrxUiDialogPropertiesData dlgPropsData = null;

        /// <summary>
        /// Optional dialog showing the room quantities.
        /// </summary>
        private RrxUiRoomQuantities mDialogRoomQuantities = null;

        /// <summary>
        /// Optional dialog for selecting rooms, room grousp and calculation style filter if any.
        /// </summary>
        private RrxUiRoomSelection mDialogRoomSelection = null;

        /// <summary>
        /// Last selected rooms.
        /// </summary>
        private readonly RrxElementSortedArray mSelectedRooms = new RrxElementSortedArray();

        /// <summary>
        /// Last selected room groups.
        /// </summary>
        private readonly RrxElementSortedArray mSelectedRoomGroups = new RrxElementSortedArray();

        /// <summary>
        /// Store Previous ComputationHeight Value while opening Selection subDialog
        /// </summary>
        private RrxEnums.ComputationHeight mPreviousComputationHeight;

        /// <summary>
        /// Optional dialog for selecting the furniture elements.
        /// </summary>
        private RrxUiDialogFurnitureElements mDialogFurnitureElements = null;

        /// <summary>
        /// Copy of the calculation style edited in the results dialog.
        /// </summary>
        private RrxRoomQuantityCalculationStyle editedResultsStyle = null;

        /// <summary>
        /// intValue of CalculateFurnitureTypes before dialog closed
        /// </summary>
        private int mPreviousCalculateFurnitureTypesIntValue = 0;

        /// <summary>
        /// IncludeLinked before dialog closed
        /// </summary>
        private bool mPreviousCalculateFurnitureIncludeLink = false;
        #endregion

        

        #region Constructor

        /// <summary>
        /// The dialog edits the calculation style dictionary through its properties data editor; if setup
        /// throws, the partly built form is disposed before the exception is rethrown.
        /// </summary>
        public RrxUiDialogPropertiesCalculationStyle(RrxIFormatQuantityData prompt)
            : base("PropertiesCalculationStyle", prompt)
        {
            try
            {
                // Must run before the helper is built, because the controls handed to
                // setDialogControls are created here.
                InitializeComponent();
                // The form is passed twice: once as the host dialog and once as the
                // RrxIDataPropertiesEditor it implements. That second role lets the helper call
                // back into getCurrentData, startSubdialog, onPropertyEvent and getSubDataArray.
                dlgPropsData = new RrxUiDialogPropertiesData(this, this);
                // Gives the helper the standard buttons, both combos, the four type buttons and
                // the grid. From then on the helper drives family and type switching and the
                // property rows.
                dlgPropsData.setDialogControls(OK, Cancel, Help, mComboBoxFamily, mComboBoxType,
                                               mButtonLoad, mButtonDuplicate, mButtonRename, mButtonDelete,
                                               mDataGridView);
            }
            catch
            {
                // Dispose(true) also releases the two sorted selection arrays, so nothing created
                // so far is left undisposed before the exception moves on.
                Dispose(true);
                throw;
            }
        }

        #endregion

        #region RrxUiDialog region

        /// <summary>
        /// This dialog does no highlighting of its own, so the override does nothing.
        /// </summary>
        public override void doHighlight(Object obj)
        {
        }

        /// <summary>
        /// Element selection is not handled by this dialog, so the override does nothing.
        /// </summary>
        public override void doSelection()
        {
        }

        /// <summary>
        /// Runs when any sub-dialog closes. The closed dialog is identified by reference against
        /// the three stored sub-dialog fields. After any handling for that dialog, the call is
        /// forwarded to the helper. The early returns below skip that forwarding.
        /// </summary>
        public override void subdialogClosed(RrxUiDialog dlg, System.Windows.Forms.DialogResult res)
        {
            // One parameter object is reused for both counts written back to the grid, and it is
            // disposed when the method ends.
            using(RrxPropertyParameters data = new RrxPropertyParameters())
            {
                if (Object.ReferenceEquals(dlg, mDialogRoomSelection))
                {
                    // A cancelled room selection changes nothing in the grid or the button states;
                    // the call only falls through to the helper.
                    if (res == System.Windows.Forms.DialogResult.OK)
                    {
                        RrxPropertyArray propertyArray3 = null;

                        // Rows are looked up by their localized group and property names. A row
                        // that is not found leaves propertyArray3 null, and then the counts are
                        // not updated.
                        mDataGridView.PropertyArrayArray.getPropertyArray(ref propertyArray3, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupSelection));

                        if (propertyArray3 != null)
                        {
                            // If the Selection row is not a button property, or its selection data
                            // is missing, the method returns at once and the helper never gets the
                            // close notification.
                            RrxPropertyButton propertyButton = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection)) as RrxPropertyButton;

                            if (propertyButton != null)
                            {
                                // The text box button of the Selection row is switched back on so
                                // the selection can be opened again.
                                propertyButton.Value[RrxEnums.PropertyStatus.kUiTextBoxBtnEnableButton] = true;

                                RrxRoomQuantitySelectionData roomQuantitySelectionData = mDialogRoomSelection.Data as RrxRoomQuantitySelectionData;

                                if (roomQuantitySelectionData != null)
                                {
                                    // Writes the counts shown in the grid. For example, with 3
                                    // rooms and 1 room group selected, the Room number row shows 3
                                    // and the Room group number row shows 1.
                                    data.setIntValue(roomQuantitySelectionData.Rooms.Size, false, true, false, null);
                                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_RoomNumber), propertyArray3, data);

                                    data.setIntValue(roomQuantitySelectionData.RoomGroups.Size, false, true, false, null);
                                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_RoomGroupNumber), propertyArray3, data);

                                    // The comparison uses temporary copies checked against the
                                    // snapshots that startSubdialog took before the dialog opened.
                                    // Both copies are disposed when this block ends.
                                    using (RrxElementSortedArray selectedRooms = new RrxElementSortedArray(), selectedRoomGroups = new RrxElementSortedArray())
                                    {
                                        RrxUtil.copy(selectedRooms, roomQuantitySelectionData.Rooms);

                                        // Room groups are compared only when the rooms are equal,
                                        // because one difference is enough to invalidate the
                                        // results.
                                        bool bSelectionChanged = mSelectedRooms.compare(selectedRooms) != RrxEnums.CompareStatus.kEquals;

                                        if (!bSelectionChanged)
                                        {
                                            RrxUtil.copy(selectedRoomGroups, roomQuantitySelectionData.RoomGroups);

                                            bSelectionChanged = mSelectedRoomGroups.compare(selectedRoomGroups) != RrxEnums.CompareStatus.kEquals;
                                        }

                                        // A changed selection makes the stored quantities stale.
                                        // Results and Output are closed until the next Compute,
                                        // and the skip option is withdrawn.
                                        if (bSelectionChanged)
                                        {
                                            mButtonResults.Enabled = false;
                                            mButtonOutput.Enabled = false;

                                            disableSkipCalculation();
                                        }
                                    }
                                }
                                else
                                    return;
                            }
                            else
                                return;
                        }

                    }
                }
                else if (Object.ReferenceEquals(dlg, mDialogRoomQuantities))
                {
                    // If the results dialog closes with anything but OK, the style it edited is
                    // reset in place from the copy taken in mButtonResults_Click. copyFrom with -1
                    // copies the whole style. If the grid has no editor or no current style, the
                    // method returns before the copy is released and before the helper is told.
                    if (res != System.Windows.Forms.DialogResult.OK)
                    {
                        // restore the current calculation type data
                        if (editedResultsStyle != null)
                        {
                            RrxIDataProperties dataProperties = null;
                            RrxPropertyArrayArray propertyArrayArray = mDataGridView.PropertyArrayArray;
                            if (propertyArrayArray.DataPropertyEditor != null)
                            {
                                propertyArrayArray.DataPropertyEditor.getCurrentData(ref dataProperties);

                                RrxRoomQuantityCalculationStyle roomQuant = dataProperties as RrxRoomQuantityCalculationStyle;
                                if (roomQuant != null)
                                    roomQuant.copyFrom(editedResultsStyle, -1);
                                else
                                    return;
                            }
                            else
                                return;
                        }
                    }
                    else
                    {
                        // An accepted results dialog flushes the tag data only when the style
                        // reports Updated.
                        if (getCurrentCalculationType().Updated)
                            RrxQuantityIdManager.instance().flushTagData();        
                    }

                    // release
                    editedResultsStyle = null;
                }
                else if (Object.ReferenceEquals(dlg, mDialogFurnitureElements) && res == System.Windows.Forms.DialogResult.OK)
                {
                    // The furniture sub-dialog edits the style object itself, so its settings are
                    // compared with the values saved in startSubdialog. For example, saved types
                    // value 2 with IncludeLink false, and after the dialog 2 with true: this
                    // counts as a change, so Results and Output are disabled and
                    // CalculationUpdated is cleared.
                    if (!(mPreviousCalculateFurnitureTypesIntValue == mDialogFurnitureElements.m_CurrentCalculationType.CalculationRangeStyle.getCalculateFurnitureTypesIntValue()
                        && mPreviousCalculateFurnitureIncludeLink == mDialogFurnitureElements.m_CurrentCalculationType.CalculationRangeStyle.IncludeLink)
                      )
                    {
                        mButtonResults.Enabled = false;
                        mButtonOutput.Enabled = false;

                        disableSkipCalculation();
                    }
                }

                // continue with the subdialogclosed
                dlgPropsData?.subdialogClosed(dlg, res);
            }
        }

        /// <summary>
        /// The base handling runs first. Then all room quantities are finished as a final,
        /// non-cancelled calculation.
        /// </summary>
        public override void dialogClosed()
        {
            base.dialogClosed();

            RrxQuantityIdManager.instance().finishAllRoomQuantities(finalCalculation: true, wasCancelled: false);
        }


        public override void setDataToDialog()
        {
            // Without the room-quantities resource manager, nothing in the dialog is filled.
            RrxResourceManager resourceManagerC = RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kRoomQuantities);

            if (resourceManagerC != null)
            {
                //Warning from RrxBC v. 19.0.302: Old dictionary will be deleted
                RrxDictionaryBaseData oldData = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RBI_CALCULATION_STYLE");
                // Merges the styles from the older dictionary into the dictionary returned just
                // above. When that dictionary exists, it becomes mData, so the grid edits the
                // stored dictionary and not a copy.
                importOldDictionary(oldData);
                //end
                if (oldData != null)
                {
                    // replace the data to edit directly the existing data
                    mData = oldData;
                }

                // The family name must be set before the helper's setDataToDialog call that
                // follows, so the family combo shows this text.
                if (dlgPropsData != null)
                    dlgPropsData.FamilyName = resourceManagerC.getString("Rmq_CalculationType_Dlg_FamilyName");

                // initialize dialog
                dlgPropsData?.setDataToDialog();

                // set the calculation type data editor
                RrxRoomQuantityCalculationStyle calcStyle = getCurrentCalculationType();
                // The current style is registered as the edited style with the calculation
                // manager, the same way a type change does it in onPropertyEvent.
                if (calcStyle != null)
                {
                    RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle = calcStyle;

                    // Results and Output start closed in both branches; the branches differ only
                    // in whether the skip option is offered. That needs stored quantities (size
                    // not 0), CalculationUpdated still set and project version kRBI2012. Otherwise
                    // the style has to be computed first.
                    if (calcStyle.RoomQuantityDataArray.size() != 0 && calcStyle.CalculationUpdated && calcStyle.ProjectVersion == RrxEnums.ProjectVersion.kRBI2012)
                    {
                        mCmbSkipCalculation.Enabled = true;

                        mButtonResults.Enabled = false;
                        mButtonOutput.Enabled = false;
                    }
                    else
                    {
                        mButtonResults.Enabled = false;
                        mButtonOutput.Enabled = false;

                        mCmbSkipCalculation.Enabled = false;
                    }
                }

                // update descriptions based on the current styles options
                updateTemplateState();
            }
        }

        /// <summary>
        /// The helper writes the grid values back first. Only then is the export-to-schedule data
        /// refreshed from the current style, so it reflects the edited settings.
        /// </summary>
        public override void getDataFromDialog()
        {
            // initialize dialog
            dlgPropsData?.getDataFromDialog();

            Jalranix.RrxDataManagers.RrxAlgorithmExportToSchedule.updateExportToScheduleData(getCurrentCalculationType());
        }

        /// <summary>
        /// Forwarded to the helper.
        /// </summary>
        public override void dialogShown()
        {
            // initialize dialog
            dlgPropsData?.dialogShown();
        }

        /// <summary>
        /// When the resource manager exists, helpFileName is always overwritten, even with null.
        /// helpPage is set only when a file name was found. Without the resource manager, both
        /// references keep the values the caller passed in.
        /// </summary>
        public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kRoomQuantities);

            if (resourceManager != null)
            {
                if ((helpFileName = resourceManager.getString("Help_FileName")) != null)
                    helpPage = resourceManager.getString("Help_CalculationType");
            }
        }

        /// <summary>
        /// Forwarded to the helper, which owns the grid and combo layout state.
        /// </summary>
        public override void addControlsToWindowState()
        {
            // delegate to dlgPropsData
            dlgPropsData?.addControlsToWindowState();
        }

        /// <summary>
        /// Without a helper, kOk is returned and data is left as passed. Callers such as
        /// getCurrentCalculationType then get null from the cast.
        /// </summary>
        public virtual RrxEnums.ResultStatus getCurrentData(ref RrxIDataProperties data)
        {
            if (dlgPropsData != null)
                return dlgPropsData.getCurrentData(ref data);

            return RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Called for property rows that open a sub-dialog. It handles the Selection button and the
        /// furniture-objects check box button. Both are matched by localized name, and each
        /// sub-dialog's close is handled later in subdialogClosed.
        /// </summary>
        public virtual RrxEnums.ResultStatus startSubdialog(object value)
        {
            RrxEnums.ResultStatus result = RrxEnums.ResultStatus.kOk;

            RrxPropertyBase propertyBase = value as RrxPropertyBase;
            if (propertyBase != null)
            {
                // A property must sit inside a group that itself has a parent; a property without
                // both levels gets kInvalidData.
                if (propertyBase.Parent == null)
                    return RrxEnums.ResultStatus.kInvalidData;

                if (propertyBase.Parent.Parent == null)
                    return RrxEnums.ResultStatus.kInvalidData;

                RrxPropertyButton propertyButton = propertyBase as RrxPropertyButton;

                if (propertyButton != null)
                {
                    if (propertyButton.Name == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection))
                    {
                        // Calculation Type.Selection
                        RrxRoomQuantitySelectionData roomQuantitySelectionData = null;

                        // A new selection dialog is created on every open. It replaces the
                        // reference that subdialogClosed compares against, so only the latest one
                        // is recognised.
                        mDialogRoomSelection = new RrxUiRoomSelection(RrxPrompt.mDefaultData);
                        if (mDialogRoomSelection == null)
                            return RrxEnums.ResultStatus.kInvalidData;

                        // The selection data is the button's current value. Rooms and RoomGroups
                        // are read from it right away.
                        roomQuantitySelectionData = propertyButton.Value.ValueCurrent as RrxRoomQuantitySelectionData;

                        mDialogRoomSelection.Data = roomQuantitySelectionData;

                        // The snapshots are cleared, then refilled from the current selection.
                        // subdialogClosed compares the new selection with them. The status of the
                        // room-group copy becomes the return value.
                        mSelectedRooms.Clear();
                        RrxUtil.copy(mSelectedRooms, roomQuantitySelectionData.Rooms);

                        mSelectedRoomGroups.Clear();
                        result = RrxUtil.copy(mSelectedRoomGroups, roomQuantitySelectionData.RoomGroups);

                        mDialogRoomSelection.showDialog();
                    }
                }

                RrxPropertyCheckBoxButton propertyCheckBoxButton = propertyBase as RrxPropertyCheckBoxButton;

                if (propertyCheckBoxButton != null)
                {
                    if (propertyCheckBoxButton.Name == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFurnitureObjects))
                    {
                        RrxRoomQuantityCalculationStyle calculationStyle = getCurrentCalculationType();

                        // The furniture settings are saved before the dialog opens, because the
                        // dialog changes the same style object that subdialogClosed reads
                        // afterwards.
                        mPreviousCalculateFurnitureTypesIntValue = calculationStyle.CalculationRangeStyle.getCalculateFurnitureTypesIntValue();
                        mPreviousCalculateFurnitureIncludeLink = calculationStyle.CalculationRangeStyle.IncludeLink;

                        mDialogFurnitureElements = new RrxUiDialogFurnitureElements(RrxPrompt.mDefaultData);

                        // The dialog gets a reference to the current style, not a copy. Its edits
                        // land directly in the style being edited.
                        mDialogFurnitureElements.m_CurrentCalculationType = calculationStyle;

                        mDialogFurnitureElements.showDialog();
                    }
                }
            }

            // kOk unless the room-group copy reported another status. It is also kOk when value is
            // not a property.
            return result;
        }

        /// <summary>
        /// Handles two events: property changes, which decide whether stored results become
        /// invalid, and type combo changes, which reset the skip and button state for the new
        /// style. A missing resource manager makes every event return kInvalidData.
        /// </summary>
        public virtual RrxEnums.ResultStatus onPropertyEvent(System.Windows.Forms.Control ctrl, object obj, RrxEnums.PropertyEvent propEvent, ref object result)
        {
            RrxResourceManager resourceManagerC = RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kRoomQuantities);
            if (resourceManagerC == null)
                return RrxEnums.ResultStatus.kInvalidData;

            RrxEnums.ResultStatus res = RrxEnums.ResultStatus.kOk;

            // Any property change that reaches the end of this branch disables Results and Output
            // and clears CalculationUpdated. The early returns keep the results for changes that
            // do not affect the calculation.
            if (propEvent == RrxEnums.PropertyEvent.kPropertyModified)
            {
                RrxPropertyBase propertyCheckBox = obj as RrxPropertyBase;

                // Only property objects can be matched by name; any other sender is rejected.
                if (propertyCheckBox == null)
                    return RrxEnums.ResultStatus.kInvalidData;


                bool bPropertyFound = false;
                // Used only for its description text. The following condition marks as
                // result-relevant the Range-group settings, plus the overridden structural
                // materials row. That row matches by name alone, whatever its group.
                RrxStructuralElementsOverrideMaterialsTypeEnumHandleData enumHandleData = new RrxStructuralElementsOverrideMaterialsTypeEnumHandleData();

                // changes of the range settings invalidate the results
                if ((RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupRange) == propertyCheckBox.Parent.Name &&
                    (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateWall) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFloor) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateCeiling) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateRoomCircumference) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFurnitureObjects) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropDetailLevel) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropComputationHeight) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidth) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterials) == propertyCheckBox.Name)) ||
                    enumHandleData.enumDescription() == propertyCheckBox.Name)
                {
                    bPropertyFound = true;

                    // A changed top ceiling factor also clears the rooms' ceilings-detected and
                    // full-room-profile status, so both are worked out again on the next
                    // calculation.
                    if (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor) == propertyCheckBox.Name)
                    {
                        RrxRoomQuantityCalculationManager.instance().setRoomsStatus(RrxRoomCacheData.EStatus.kCeilingsDetected, false);
                        RrxRoomQuantityCalculationManager.instance().setRoomsStatus(RrxRoomCacheData.EStatus.kGenerateFullRoomProfile, false);
                    }
                }
                
                // This branch is intentionally empty. A matching change under the Selection
                // property falls through to the shared invalidation at the end of the branch.
                if ((RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection) == propertyCheckBox.Parent.Name &&
                    (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropDetailLevel) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropComputationHeight) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidth) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterials) == propertyCheckBox.Name)))
                {
                    // these settings always invalidate the results
                }
                else if (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupExportToSchedule) == propertyCheckBox.Parent.Name &&
                    (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleWall) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFloor) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleCeiling) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleRoomCircumference) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFurnitureObjects) == propertyCheckBox.Name ||
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleAllRoomQuantities) == propertyCheckBox.Name))
                {
                    // Stays true unless the user declines to enable project data. A declined
                    // change returns early without invalidating the results.
                    bool bIncludeExportScheduleFlags = true;
                   
                    // current state of the check box
                    bool bFlag = (bool)propertyCheckBox.Value.ValueCurrent;

                    // Only the main export check box is confirmed by the user. The individual
                    // Wall, Floor, Ceiling, circumference, furniture and all-quantities flags fall
                    // through and invalidate the results.
                    if (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule) == propertyCheckBox.Name)
                    {
                        bool bReadOnly = true;

                        // Turning export on asks for confirmation. Option1 makes the sub-flags
                        // editable. Any other answer returns kTransactionAborted, which lets the
                        // caller reject the change. Turning export off leaves bReadOnly true, so
                        // the sub-flags lock.
                        if (bFlag)
                        {
                            if (RrxUiManager.instance().showTaskDialog_OptionsCommandLinks(RrxUiManager.instance().getCurrentDialog(),
                                                                                       resourceManagerC.getString("TaskDialog_Title_EnableGenerateProjectData"),
                                                                                       resourceManagerC.getString("WARNING_EnableGenerateProjectData"),
                                                                                       null,
                                                                                       RrxEnums.TaskDialogButtons.kOption2,
                                                                                       resourceManagerC.getString("Task_Dialog_ContinueAndEnableGenerateProjectData"),
                                                                                       resourceManagerC.getString("Task_Dialog_ContinueAndEnableGenerateProjectDataDetailed"),
                                                                                       resourceManagerC.getString("Task_Dialog_ReturnAndDisableGenerateProjectData"),
                                                                                       resourceManagerC.getString("Task_Dialog_ReturnAndDisableGenerateProjectDataDetailed"),
                                                                                       null,
                                                                                       null,
                                                                                       null,
                                                                                       null,
                                                                                       RrxEnums.TaskDialogButtons.kCancel) == RrxEnums.TaskDialogButtons.kOption1)
                            {
                                bReadOnly = false;
                            }
                            else
                            {
                                res = RrxEnums.ResultStatus.kTransactionAborted;

                                bIncludeExportScheduleFlags = false;
                            }
                        }

                        updateExportToScheduleFlagsState(bReadOnly);
                    }

                    // For example, ticking the Wall export flag keeps bIncludeExportScheduleFlags
                    // true and goes on to disable Results and Output. Declining the confirmation
                    // returns here, because an export-group property is never marked as found.
                    if (!bIncludeExportScheduleFlags && !bPropertyFound)
                        return res;
                }
                else
                {
                    // A changed output type only updates the template rows. Since it is not marked
                    // as found, it returns below with Results and Output left as they were.
                    if (RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputType) == propertyCheckBox.Name)
                    {
                        // Output template
                        updateTemplateState();
                    }

                    if (!bPropertyFound)
                        return res;
                }

                // Shared invalidation for every change that got this far: the buttons close and
                // disableSkipCalculation clears CalculationUpdated.
                mButtonResults.Enabled = false;
                mButtonOutput.Enabled = false;

                disableSkipCalculation();
            }
            else if (propEvent == RrxEnums.PropertyEvent.kPropertyDialogComboBoxTypeChanged)
            {
                // A type switch refreshes the template rows for the newly selected style first.
                updateTemplateState();

                RrxRoomQuantityCalculationStyle calcStyle = getCurrentCalculationType();
                if (calcStyle != null)
                {
                    RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle = calcStyle;

                    // Unchecking raises CheckedChanged when the box was checked, which unlocks the
                    // grid and sets the buttons. The lines below then set the final button state
                    // for the new style.
                    mCmbSkipCalculation.Checked = false;

                    mButtonCompute.Enabled = true;

                    // This uses the same condition as setDataToDialog. A style with stored,
                    // still-updated kRBI2012 quantities opens Results and Output directly when
                    // Updated is set. Otherwise it only offers the skip option.
                    if (calcStyle.RoomQuantityDataArray.size() != 0 && calcStyle.CalculationUpdated && calcStyle.ProjectVersion == RrxEnums.ProjectVersion.kRBI2012)
                    {
                        if (calcStyle.Updated)
                        {
                            mCmbSkipCalculation.Enabled = false;

                            mButtonResults.Enabled = true;
                            mButtonOutput.Enabled = true;
                        }
                        else
                        {
                            mCmbSkipCalculation.Enabled = true;

                            mButtonResults.Enabled = false;
                            mButtonOutput.Enabled = false;
                        }
                    }
                    else
                    {
                        mButtonResults.Enabled = false;
                        mButtonOutput.Enabled = false;

                        mCmbSkipCalculation.Enabled = false;
                    }

                    // After a type change the calculation settings are always editable, because
                    // the skip box has just been unchecked.
                    enableDisableGrid(true);
                }
            }
            
            return res;
        }

        /// <summary>
        /// Calculation styles have no sub-objects for the grid, so the output is null with kOk.
        /// </summary>
        public virtual RrxEnums.ResultStatus getSubDataArray(RrxIDataProperties data, ref RrxArray dataArr)
        {
            dataArr = null;

            return RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Returns null when the current data cannot be fetched or is not a calculation style.
        /// Callers such as the Compute and Output handlers check for that.
        /// </summary>
        public RrxRoomQuantityCalculationStyle getCurrentCalculationType()
        {
            RrxIDataProperties data = null;

            if (getCurrentData(ref data) != RrxEnums.ResultStatus.kOk)
                return null;

            RrxRoomQuantityCalculationStyle roomQuant = data as RrxRoomQuantityCalculationStyle;
            if (roomQuant == null)
                return null;

            return roomQuant;
        }        

        #endregion

        #region protected region - internal members

        /// <summary>
        /// Sets the template row and the include-sketch row to read-only or editable from the
        /// current style's output type and template. It stops early when no type is selected or a
        /// row is missing.
        /// </summary>
        protected void updateTemplateState()
        {
            RrxResourceManager resourceManagerC = RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kRoomQuantities);

            if (resourceManagerC != null)
            {
                if (dlgPropsData != null && string.IsNullOrEmpty(dlgPropsData.CurrentTypeName))
                    return;

                // check if there is a valid state for the templates
                bool bReadOnly = false;

                // The style is read through the grid's own data editor, which reflects the type
                // currently shown.
                RrxPropertyArrayArray propertyArrayArray = mDataGridView.PropertyArrayArray;
                if (propertyArrayArray.DataPropertyEditor != null)
                {
                    RrxIDataProperties data = null;

                    propertyArrayArray.DataPropertyEditor.getCurrentData(ref data);

                    RrxRoomQuantityCalculationStyle roomQuantityStyle = data as RrxRoomQuantityCalculationStyle;
                    if (roomQuantityStyle != null)
                    {
                        RrxPropertyArray propertyArray2 = null;

                        mDataGridView.PropertyArrayArray.getPropertyArray(ref propertyArray2, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupOutput));

                        if (propertyArray2 != null)
                        {
                            RrxPropertyMultiple propertyMultiple = propertyArray2.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutput)) as RrxPropertyMultiple;

                            if (propertyMultiple != null)
                            {
                                // The template can be edited only for Excel output with a real
                                // template. For example, CSV output gives read-only, Excel with
                                // EXCEL_NoTemplate gives read-only, and Excel with any other
                                // template name gives editable.
                                if (roomQuantityStyle.OutputType != RrxRoomQuantityCalculationStyle.EOutputType.kExcel || roomQuantityStyle.OutputTemplate == resourceManagerC.getString("EXCEL_NoTemplate") || roomQuantityStyle.OutputTemplate == resourceManagerC.getString("QTO_NoTemplate") || roomQuantityStyle.OutputTemplate == resourceManagerC.getString("CSV_NoTemplate"))
                                    bReadOnly = true;

                                // Picks which template sub-property the multiple-property row
                                // shows for the output type. Other output types keep the current
                                // one.
                                if (roomQuantityStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kExcel)
                                    propertyMultiple.setCurrentProperty("Template_Excel");
                                else if (roomQuantityStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kCSV)
                                    propertyMultiple.setCurrentProperty("Template_CSV");
                                else if (roomQuantityStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kQTO)
                                    propertyMultiple.setCurrentProperty("Template_QTO");

                                mDataGridView.setStatus(propertyMultiple, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);

                                // sketch generation state follows the output type and the template
                                RrxPropertyCheckBox propertyCheckBox = propertyArray2.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputIncludeSketch)) as RrxPropertyCheckBox;

                                if (propertyCheckBox != null)
                                {
                                    // The sketch row follows the template row, except for Excel
                                    // with no template, where the sketch stays editable. For
                                    // example, Excel plus EXCEL_NoTemplate gives a read-only
                                    // template and an editable sketch; CSV gives both read-only.
                                    if (roomQuantityStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kExcel)
                                        bReadOnly = (roomQuantityStyle.OutputTemplate == resourceManagerC.getString("EXCEL_NoTemplate")) ? false : bReadOnly;

                                    mDataGridView.setStatus(propertyCheckBox, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one read-only state to the six export sub-flags in a fixed order: Wall, Floor,
        /// Ceiling, circumference, furniture and all quantities. The lookups are chained, so a
        /// missing flag leaves it and all later flags unchanged. The main export check box is not
        /// touched here.
        /// </summary>
        protected void updateExportToScheduleFlagsState(bool bReadOnly)
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kRoomQuantities);
            if (resourceManager != null)
            {
                // With no type selected there is nothing to update.
                if (dlgPropsData != null && string.IsNullOrEmpty(dlgPropsData.CurrentTypeName))
                    return;

                // check current calculation type
                RrxPropertyArrayArray propertyArrayArray = mDataGridView.PropertyArrayArray;
                if (propertyArrayArray.DataPropertyEditor != null)
                {
                    RrxIDataProperties data = null;

                    propertyArrayArray.DataPropertyEditor.getCurrentData(ref data);

                    RrxRoomQuantityCalculationStyle roomQuantityStyle = data as RrxRoomQuantityCalculationStyle;
                    if (roomQuantityStyle != null)
                    {
                        RrxPropertyArray propertyArray3 = null;

                        mDataGridView.PropertyArrayArray.getPropertyArray(ref propertyArray3, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupExportToSchedule));


                        if (propertyArray3 != null)
                        {
                            RrxPropertyCheckBox propertyCheckBox = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleWall)) as RrxPropertyCheckBox;
                            if (propertyCheckBox != null)
                            {
                                mDataGridView.setStatus(propertyCheckBox, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);

                                RrxPropertyCheckBox propertyCheckBoxFloor = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFloor)) as RrxPropertyCheckBox;

                                if (propertyCheckBoxFloor != null)
                                {
                                    mDataGridView.setStatus(propertyCheckBoxFloor, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);
                                    RrxPropertyCheckBox propertyCheckBoxCeiling = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleCeiling)) as RrxPropertyCheckBox;

                                    if (propertyCheckBoxCeiling != null)
                                    {
                                        mDataGridView.setStatus(propertyCheckBoxCeiling, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);
                                        RrxPropertyCheckBox propertyCheckBoxRoomCircumference = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleRoomCircumference)) as RrxPropertyCheckBox;

                                        if (propertyCheckBoxRoomCircumference != null)
                                        {
                                            mDataGridView.setStatus(propertyCheckBoxRoomCircumference, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);
                                            RrxPropertyCheckBox propertyCheckBoxFurnitureObjects = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFurnitureObjects)) as RrxPropertyCheckBox;

                                            if (propertyCheckBoxFurnitureObjects != null)
                                            {
                                                mDataGridView.setStatus(propertyCheckBoxFurnitureObjects, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);
                                                RrxPropertyCheckBox rendering = propertyArray3.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleAllRoomQuantities)) as RrxPropertyCheckBox;
                                                if (rendering != null)
                                                {
                                                    mDataGridView.setStatus(rendering, RrxEnums.PropertyStatus.kUiReadOnly, bReadOnly);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected void importOldDictionary(RrxDictionaryBaseData dictionaryData)
        {
            Parameter parameter = null;
            // The older dictionary is looked for as a parameter on the project information element
            // of the current document.
            Element element = RrxContext.currentContext().document().ProjectInformation;

            parameter = null;

            //Warning from RrxBC v. 19.0.302: Old dictionary will be deleted
            if (RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject == RrxEnums.RoomBookStandard.kInternational)
            {
                // The lookup runs only when the project uses the international room book standard.
                // Other standards leave the dictionary untouched.
                RrxUtil.getParameterByName(element, "DACH_DICTIONARY_RMQ_CALCULATION_STYLE", ref parameter);

                // Once the parameter is found, its binding is removed from the document after the
                // merge, even when the older dictionary cannot be loaded. A later call then finds
                // no parameter and merges nothing.
                if (parameter != null)
                {
                    //******convert the parameter value to RrxDictionaryBaseData, then copy to the calculation style*******
                    RrxDictionaryBaseData fromData = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RMQ_CALCULATION_STYLE", (int)RrxEnums.RoomBookStandard.kInternational);

                    if (fromData != null)
                    {
                        //----------------------------------------------------------
                        RrxArray fromDictionaryItems = dictionaryData.DictionaryItems;
                        RrxArray convertedFromDictionaryItems = fromData.DictionaryItems;

                        if (fromDictionaryItems != null && convertedFromDictionaryItems != null)
                        {
                            // Merges by style name. A matching target style takes all values from
                            // the source, and an unmatched source style is appended. Either way
                            // CalculationUpdated is cleared so old results are not offered for
                            // skipping. For example, target A,B and source B,C: B is copied into
                            // target B and C is appended.
                            for (int j = 0; j < convertedFromDictionaryItems.size(); ++j)
                            {
                                RrxRoomQuantityCalculationStyle sFrom = convertedFromDictionaryItems.getAt(j) as RrxRoomQuantityCalculationStyle;
                                if (sFrom != null)
                                {
                                    int index = 0;
                                    int fromDictionaryItemCount = fromDictionaryItems.size();
                                    for (; index < fromDictionaryItemCount; ++index)
                                    {
                                        RrxRoomQuantityCalculationStyle sTo = fromDictionaryItems.getAt(index) as RrxRoomQuantityCalculationStyle;
                                        if (sTo != null)
                                        {
                                            // string.CompareTo is a culture-aware comparison; 0
                                            // means the two names count as equal.
                                            if (sTo.Name.CompareTo(sFrom.Name) == 0)
                                            {
                                                sTo.copyFrom(sFrom, -1);
                                                sTo.CalculationUpdated = false;
                                                break;
                                            }
                                        }
                                    }

                                    // index reaches the count only when the inner loop found no
                                    // style with the same name and never hit break.
                                    if (index == fromDictionaryItemCount)
                                    {
                                        dictionaryData.DictionaryItems.add(sFrom);

                                        sFrom.CalculationUpdated = false;
                                    }
                                }
                            }
                        }
                    }
                    //end

                    RrxContext.currentContext().document().ParameterBindings.Remove(parameter.Definition);
                }
            }
        }

        /// <summary>
        /// Sets the calculation-related rows read-only when enable is false and editable when it is
        /// true. The rows are the Selection button, the Range settings, the overridden-materials
        /// row and the main export check box. The lookups are chained, so a missing row stops all
        /// later updates.
        /// </summary>
        protected void enableDisableGrid(bool enable)
        {
            RrxPropertyArray propertyArray = null;

            // bGrid is the read-only flag: enable true gives false, so the rows become editable.
            bool bGrid = !enable;

            mDataGridView.PropertyArrayArray.getPropertyArray(ref propertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupSelection));

            if (propertyArray != null)
            {
                RrxPropertyBase propertyButton = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection)) as RrxPropertyBase;

                if (propertyButton != null)
                {
                    mDataGridView.setStatus(propertyButton, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                    propertyArray = null;

                    mDataGridView.PropertyArrayArray.getPropertyArray(ref propertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupRange));

                    if (propertyArray != null)
                    {
                        RrxPropertyBase propertyCheckBoxWall = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateWall)) as RrxPropertyBase;

                        if (propertyCheckBoxWall != null)
                        {
                            mDataGridView.setStatus(propertyCheckBoxWall, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                            RrxPropertyBase propertyCheckBoxFloor = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFloor)) as RrxPropertyBase;

                            if (propertyCheckBoxFloor != null)
                            {
                                mDataGridView.setStatus(propertyCheckBoxFloor, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                RrxPropertyBase propertyCheckBoxCeiling = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateCeiling)) as RrxPropertyBase;

                                if (propertyCheckBoxCeiling != null)
                                {
                                    mDataGridView.setStatus(propertyCheckBoxCeiling, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                    RrxPropertyBase propertyCheckBoxRoomCirc = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateRoomCircumference)) as RrxPropertyBase;

                                    if (propertyCheckBoxRoomCirc != null)
                                    {
                                        mDataGridView.setStatus(propertyCheckBoxRoomCirc, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                        RrxPropertyBase propertyCheckBoxFurniture = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRangeType_PropCalculateFurnitureObjects)) as RrxPropertyBase;

                                        if (propertyCheckBoxFurniture != null)
                                        {
                                            mDataGridView.setStatus(propertyCheckBoxFurniture, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                            RrxPropertyBase propertyDetailLevel = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropDetailLevel)) as RrxPropertyBase;

                                            if (propertyDetailLevel != null)
                                            {
                                                mDataGridView.setStatus(propertyDetailLevel, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                RrxPropertyBase propertyComputationHeight = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropComputationHeight)) as RrxPropertyBase;

                                                if (propertyComputationHeight != null)
                                                {
                                                    mDataGridView.setStatus(propertyComputationHeight, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                    RrxPropertyBase propertyTopCeilingFactor = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropTopCeilingFactor)) as RrxPropertyBase;

                                                    if (propertyTopCeilingFactor != null)
                                                    {
                                                        mDataGridView.setStatus(propertyTopCeilingFactor, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                        RrxPropertyBase propertyConsideredHeightWidth = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidth)) as RrxPropertyBase;

                                                        if (propertyConsideredHeightWidth != null)
                                                        {
                                                            mDataGridView.setStatus(propertyConsideredHeightWidth, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                            RrxPropertyBase propertyConsiderMaterials = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterials)) as RrxPropertyBase;

                                                            if (propertyConsiderMaterials != null)
                                                            {
                                                                mDataGridView.setStatus(propertyConsiderMaterials, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                                // special treatment for the overridden structural elements materials
                                                                RrxStructuralElementsOverrideMaterialsTypeEnumHandleData enumHandleData = new RrxStructuralElementsOverrideMaterialsTypeEnumHandleData();

                                                                RrxPropertyBase base2 = propertyArray.get(enumHandleData.enumDescription()) as RrxPropertyBase;
                                                                if (base2 != null)
                                                                {
                                                                    mDataGridView.setStatus(base2, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                                    propertyArray = null;

                                                                    mDataGridView.PropertyArrayArray.getPropertyArray(ref propertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupExportToSchedule));

                                                                    if (propertyArray != null)
                                                                    {
                                                                        RrxPropertyBase propertyCheckBoxExportScheduleCheck = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule)) as RrxPropertyBase;

                                                                        if (propertyCheckBoxExportScheduleCheck != null)
                                                                        {
                                                                            mDataGridView.setStatus(propertyCheckBoxExportScheduleCheck, RrxEnums.PropertyStatus.kUiReadOnly, bGrid);

                                                                            RrxPropertyCheckBox checkBoxExportSchedule = propertyArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule)) as RrxPropertyCheckBox;

                                                                            if (checkBoxExportSchedule != null)
                                                                            {
                                                                                // The value is read from the grid control, not from
                                                                                // the style, so an unsaved tick counts. The
                                                                                // sub-flags become editable only when the grid is
                                                                                // editable and export is ticked. For example, enable
                                                                                // true with export ticked gives !(true && true),
                                                                                // which is false, so they are editable; enable false
                                                                                // always gives read-only.
                                                                                bool bEnabled = (bool)checkBoxExportSchedule.getValueFromControl();

                                                                                updateExportToScheduleFlagsState(!(!bGrid && bEnabled == true));
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides disabling the check box, this clears CalculationUpdated on the current style.
        /// setDataToDialog and type changes then stop offering the skip option until a new
        /// calculation sets it again.
        /// </summary>
        protected void disableSkipCalculation()
        {
            mCmbSkipCalculation.Enabled = false;

            RrxIDataProperties data = null;
            RrxPropertyArrayArray propertyArrayArray = mDataGridView.PropertyArrayArray;
            if (propertyArrayArray.DataPropertyEditor != null)
            {
                propertyArrayArray.DataPropertyEditor.getCurrentData(ref data);
                
                RrxRoomQuantityCalculationStyle roomQuantStyle = data as RrxRoomQuantityCalculationStyle;
                if (roomQuantStyle != null)
                    roomQuantStyle.CalculationUpdated = false;
            }
        }
        #endregion

        #region events region

        /// <summary>
        /// mButtonResults_Click handler.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args</param>
        protected virtual void mButtonResults_Click(object sender, EventArgs e)
        {
            RrxResourceManager resourceManagerC = RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kRoomQuantities);

            // What matters is whether the skip box is enabled, not whether it is checked. An
            // enabled box means stored results exist, and the user is warned before they are
            // shown.
            bool isEnabled = mCmbSkipCalculation.Enabled;
            if (isEnabled)
            {
                RrxEnums.TaskDialogButtons dialogResult = RrxUiManager.instance().showTaskDialog_OptionsCommandLinks(RrxUiManager.instance().getCurrentDialog(),
                                                                               resourceManagerC.getString("TaskDialog_Title_SkipUpdate"),
                                                                               resourceManagerC.getString("WARNING_SkipUpdate"),
                                                                               null,
                                                                               RrxEnums.TaskDialogButtons.kOption2,
                                                                               resourceManagerC.getString("Task_Dialog_Continue"),
                                                                               resourceManagerC.getString("Task_Dialog_ContinueDetailed"),
                                                                               resourceManagerC.getString("Task_Dialog_Return"),
                                                                               resourceManagerC.getString("Task_Dialog_ReturnDetailed"),
                                                                               null,
                                                                               null,
                                                                               null,
                                                                               null,
                                                                               RrxEnums.TaskDialogButtons.kCancel);
                // Option2 (return) and Cancel both leave without opening the results dialog. Only
                // the first option, continue, goes on.
                if (dialogResult == RrxEnums.TaskDialogButtons.kOption2 || dialogResult == RrxEnums.TaskDialogButtons.kCancel)
                    return;
            }

            RrxPropertyArrayArray propertyArrayArray = mDataGridView.PropertyArrayArray;
            if (propertyArrayArray.DataPropertyEditor != null)
            {
                if (dlgPropsData != null)
                {
                    // During this single getCurrentData call, the helper does not read the grid
                    // when skipping is offered, so the stored style is used. Afterwards the flag
                    // is set back to true.
                    dlgPropsData.GetCurrentDataFromDialog = !isEnabled;
                }

                RrxIDataProperties data = null;

                propertyArrayArray.DataPropertyEditor.getCurrentData(ref data);

                RrxRoomQuantityCalculationStyle calcStyle = data as RrxRoomQuantityCalculationStyle;
                if (dlgPropsData != null)
                {
                    dlgPropsData.GetCurrentDataFromDialog = true;
                }

                if (calcStyle != null)
                {
                    // A full copy of the style is kept so that, if the results dialog is
                    // cancelled, subdialogClosed can copy it back into the edited style.
                    editedResultsStyle = new RrxRoomQuantityCalculationStyle();

                    if (editedResultsStyle != null)
                    {
                        editedResultsStyle.copyFrom(calcStyle, -1);

                        // initialize dialog
                        if (mDialogRoomQuantities == null)
                            mDialogRoomQuantities = new RrxUiRoomQuantities(RrxPrompt.mDefaultData, mCmbSkipCalculation.Checked);

                        // The results dialog is created once and reused. Its skip flag, style,
                        // change marker and view display are reset before every show.
                        mDialogRoomQuantities.SkipCalculation = mCmbSkipCalculation.Checked;
                        mDialogRoomQuantities.Data = calcStyle;
                        mDialogRoomQuantities.bNothingChanged = true;
                        mDialogRoomQuantities.resetViewDisplay();

                        // show the calculation dialog
                        mDialogRoomQuantities.showDialog();
                    }
                }
            }
        }

        /// <summary>
        /// mButtonCompute_Click handler: computes the quantities of the style shown, from scratch,
        /// once the families it places are at hand; its results and output are then open. The
        /// updater's element data stays: the updater keeps it current, and its reset would drop
        /// the element data registered at the start.
        /// </summary>
        protected virtual void mButtonCompute_Click(object sender, EventArgs e)
        {
            RrxRoomQuantityCalculationStyle style = getCurrentCalculationType();
            // Stops before any reset when there is no current style or when the family files check
            // fails. The check receives the style's export-to-schedule setting.
            if (style == null || RrxRoomQuantitiesPrompt.checkFamilyFiles(false, style.ExportToSchedule) != RrxEnums.ResultStatus.kOk)
                return;
            // The calculation manager and the body manager are reset first, so the computation
            // starts from empty caches.
            RrxRoomQuantityCalculationManager.instance().reset(resetCalcOptions: true);
            RrxBodyManager.instance().reset();
            // Completion runs only after a successful computation.
            if (RrxRoomQuantityCalculationManager.instance().computeRoomQuantityCalculation(style) == RrxEnums.ResultStatus.kOk)
                RrxRoomQuantityCalculationManager.instance().completeRoomQuantityCalculation();
            // Results and Output are enabled exactly when the style now holds at least one room
            // quantity.
            mButtonResults.Enabled = mButtonOutput.Enabled = style.RoomQuantityDataArray.size() > 0;
        }

        /// <summary>
        /// mButtonOutput_Click handler: writes the computed quantities of the style shown to its
        /// output template.
        /// </summary>
        protected virtual void mButtonOutput_Click(object sender, EventArgs e)
        {
            // Does nothing without a current style. Otherwise the style's own output template is
            // passed along with the style.
            RrxRoomQuantityCalculationStyle style = getCurrentCalculationType();
            if (style != null)
                RrxRoomOutputManager.instance().doRoomQntOutput(style.OutputTemplate, style);
        }

        /// <summary>
        /// Resets the calculation manager with its options, the body manager and the updater
        /// manager.
        /// </summary>
        protected void resetCaches()
        {
            RrxRoomQuantityCalculationManager.instance().reset(resetCalcOptions: true);
            RrxBodyManager.instance().reset();
            RrxUpdaterManager.instance().reset();
        }

        /// <summary>
        /// Returns kInvalidData when there are no geometry options or they have no view. Otherwise
        /// the crop box is switched once and then put back, and kOk is returned.
        /// </summary>
        protected RrxEnums.ResultStatus fix3dView()
        {
            Options geometryOptions = RrxBodyManager.instance().getGeometryOptions();
            if (geometryOptions == null)
                return RrxEnums.ResultStatus.kInvalidData;

            if (geometryOptions.View == null)
                return RrxEnums.ResultStatus.kInvalidData;

            // The original crop state is saved so that the view ends with the setting it had
            // before.
            bool bCropState = geometryOptions.View.CropBoxActive;

            //INFO
            // the following code is a dirty workaround to fix the problem that Revit does not create solids inside groups whne working with the default 3d view, but creates solids when working with any other view (may be a crop box caching issue); 
            geometryOptions.View.CropBoxActive = geometryOptions.View.CropBoxActive != true;
            geometryOptions.View.CropBoxActive = bCropState;

            return RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the controls from the form's resources. It wires the Output, Results and Compute
        /// clicks, the skip box's CheckedChanged and FormClosing. OK and Cancel carry their dialog
        /// results and serve as the accept and cancel buttons; the Help button gets no handler
        /// here.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogPropertiesCalculationStyle));
            this.mButtonOutput = new System.Windows.Forms.Button();
            this.mGroupBoxAditionalButtons = new System.Windows.Forms.GroupBox();
            this.mCmbSkipCalculation = new System.Windows.Forms.CheckBox();
            this.mButtonResults = new System.Windows.Forms.Button();
            this.mButtonCompute = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.mDataGridView = new Jalranix.RrxUi.RrxUiPropertyListView();
            this.mButtonDelete = new System.Windows.Forms.Button();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.mButtonRename = new System.Windows.Forms.Button();
            this.mButtonDuplicate = new System.Windows.Forms.Button();
            this.mComboBoxType = new Jalranix.RrxUi.RrxUiComboBoxExtended();
            this.mLblType = new System.Windows.Forms.Label();
            this.mComboBoxFamily = new Jalranix.RrxUi.RrxUiComboBoxExtended();
            this.mLblFamily = new System.Windows.Forms.Label();
            this.mButtonLoad = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mGroupBoxAditionalButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mButtonOutput
            // 
            resources.ApplyResources(this.mButtonOutput, "mButtonOutput");
            this.mButtonOutput.Name = "mButtonOutput";
            this.mButtonOutput.UseVisualStyleBackColor = true;
            this.mButtonOutput.Click += new System.EventHandler(this.mButtonOutput_Click);
            // 
            // mGroupBoxAditionalButtons
            // 
            resources.ApplyResources(this.mGroupBoxAditionalButtons, "mGroupBoxAditionalButtons");
            this.mGroupBoxAditionalButtons.Controls.Add(this.mCmbSkipCalculation);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonOutput);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonResults);
            this.mGroupBoxAditionalButtons.Controls.Add(this.mButtonCompute);
            this.mGroupBoxAditionalButtons.Name = "mGroupBoxAditionalButtons";
            this.mGroupBoxAditionalButtons.TabStop = false;
            // 
            // mCmbSkipCalculation
            // 
            resources.ApplyResources(this.mCmbSkipCalculation, "mCmbSkipCalculation");
            this.mCmbSkipCalculation.Name = "mCmbSkipCalculation";
            this.mCmbSkipCalculation.UseVisualStyleBackColor = true;
            this.mCmbSkipCalculation.CheckedChanged += new System.EventHandler(this.mCmbSkipCalculation_CheckedChanged);
            // 
            // mButtonResults
            // 
            resources.ApplyResources(this.mButtonResults, "mButtonResults");
            this.mButtonResults.Name = "mButtonResults";
            this.mButtonResults.UseVisualStyleBackColor = true;
            this.mButtonResults.Click += new System.EventHandler(this.mButtonResults_Click);
            // 
            // mButtonCompute
            // 
            resources.ApplyResources(this.mButtonCompute, "mButtonCompute");
            this.mButtonCompute.Name = "mButtonCompute";
            this.mButtonCompute.UseVisualStyleBackColor = true;
            this.mButtonCompute.Click += new System.EventHandler(this.mButtonCompute_Click);
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // OK
            // 
            resources.ApplyResources(this.OK, "OK");
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            // 
            // Help
            // 
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.UseVisualStyleBackColor = true;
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
            // mButtonDelete
            // 
            resources.ApplyResources(this.mButtonDelete, "mButtonDelete");
            this.mButtonDelete.FlatAppearance.BorderSize = 0;
            this.mButtonDelete.ImageList = this.bitBtnImgList;
            this.mButtonDelete.Name = "mButtonDelete";
            this.toolTip.SetToolTip(this.mButtonDelete, resources.GetString("mButtonDelete.ToolTip"));
            this.mButtonDelete.UseVisualStyleBackColor = true;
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
            // mComboBoxType
            // 
            resources.ApplyResources(this.mComboBoxType, "mComboBoxType");
            this.mComboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxType.FormattingEnabled = true;
            this.mComboBoxType.ImgList = null;
            this.mComboBoxType.Name = "mComboBoxType";
            this.mComboBoxType.OwnerDraw = false;
            this.mComboBoxType.Sorted = true;
            // 
            // mLblType
            // 
            resources.ApplyResources(this.mLblType, "mLblType");
            this.mLblType.Name = "mLblType";
            // 
            // mComboBoxFamily
            // 
            resources.ApplyResources(this.mComboBoxFamily, "mComboBoxFamily");
            this.mComboBoxFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxFamily.FormattingEnabled = true;
            this.mComboBoxFamily.ImgList = null;
            this.mComboBoxFamily.Name = "mComboBoxFamily";
            this.mComboBoxFamily.OwnerDraw = false;
            // 
            // mLblFamily
            // 
            resources.ApplyResources(this.mLblFamily, "mLblFamily");
            this.mLblFamily.Name = "mLblFamily";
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
            // RrxUiDialogPropertiesCalculationStyle
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.mButtonLoad);
            this.Controls.Add(this.mGroupBoxAditionalButtons);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Help);
            this.Controls.Add(this.mDataGridView);
            this.Controls.Add(this.mButtonDelete);
            this.Controls.Add(this.mButtonRename);
            this.Controls.Add(this.mButtonDuplicate);
            this.Controls.Add(this.mComboBoxType);
            this.Controls.Add(this.mLblType);
            this.Controls.Add(this.mComboBoxFamily);
            this.Controls.Add(this.mLblFamily);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiDialogPropertiesCalculationStyle";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RrxUiDialogPropertiesCalculationStyle_FormClosing);
            this.mGroupBoxAditionalButtons.ResumeLayout(false);
            this.mGroupBoxAditionalButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        #endregion

        #region Dispose and Finalize Region

        /// <summary>
        /// Checked: Results and Output open on stored data, Compute is disabled and the calculation
        /// rows lock. Unchecked: the reverse, with the grid editable again.
        /// </summary>
        private void mCmbSkipCalculation_CheckedChanged(object sender, EventArgs e)
        {
            if (mCmbSkipCalculation.Checked)
            {
                mButtonResults.Enabled = true;
                mButtonOutput.Enabled = true;

                mButtonCompute.Enabled = false;

                enableDisableGrid(false);
            }
            else
            {
                mButtonResults.Enabled = false;
                mButtonOutput.Enabled = false;

                mButtonCompute.Enabled = true;

                enableDisableGrid(true);
            }
        }

        /// <summary>
        /// Unless the results dialog ended with Retry, its duplicated view and highlight data are
        /// removed when this form closes. If the results dialog was never created, the
        /// null-conditional calls do nothing.
        /// </summary>
        private void RrxUiDialogPropertiesCalculationStyle_FormClosing(object sender, FormClosingEventArgs e)
        {
            // remove non-persistent data
            if (mDialogRoomQuantities?.DialogResult != DialogResult.Retry)
            {
                // delete the room selection fixed static mesh filter highlight style
                mDialogRoomQuantities?.deleteViewDuplicate();
                mDialogRoomQuantities?.deleteHighlightData(true);
            }
        }

        /// <summary>
        /// Releases the dialog together with the stored room and room group selections.
        /// </summary>
        /// <param name="disposing">true when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            // The base form is disposed first. The finally blocks make sure both selection arrays
            // are still disposed, room groups then rooms, even if an earlier step throws.
            if (disposing)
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
            else
            {
                // On the finalizer path only the base is called; the managed selection arrays are
                // left alone.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
