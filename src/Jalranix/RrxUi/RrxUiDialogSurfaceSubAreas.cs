/*
 * Lets the user edit the subarea rows of one surface face in a property tree grid. mData holds an
 * RrxArray of RrxSurfaceSubareaData: setDataToDialog loads it into mPropertyGrid and
 * getDataFromDialog writes the grid back. Grid callbacks arrive through onPropertyEvent, and the
 * toolbar buttons go through the grid's OnMenuItemClick using the same MenuItems values. The
 * Materials button opens an element-selection dialog in startSubdialog, and subdialogClosed
 * applies the picked materials. Quantity IDs are recorded from dialogShown until dialogClosed,
 * which ends the recording differently for OK and non-OK results. To read or write another row's
 * properties, the code first makes that row current, then moves back to the saved row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.RrxUi
{
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

    public partial class RrxUiDialogSurfaceSubAreas : RrxUiDialog,
        RrxIDataPropertiesEditor
    {
        #region Finalizer

        /// <summary>
        /// Teardown is nested try/finally so the designer container, the base form and mMaterials
        /// are each released even if an earlier step throws. On the finalizer path (disposing
        /// false) only the base class is called and mMaterials is left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // components stays null when the constructor failed before InitializeComponent
                    // created the container.
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    try
                    {
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        // mMaterials is a readonly field created at construction, so it exists
                        // here even when the form never finished initialising.
                        mMaterials.Dispose();
                    }
                }
            }
            else
                base.Dispose(disposing);
        }

        #endregion

        #region Data members

        /// <summary>
        /// Material type of the face that owns the rows, read in setDataToDialog. addSubAreas,
        /// addSubAreaFaces and doAddItem switch on it to choose the wall or the floor/slab creation
        /// routines. For the slab routines it also picks the floor or ceiling surface type.
        /// </summary>
        MaterialType mParentMaterialType;

        /// <summary>
        /// Material picker opened by startSubdialog. While it is non-null together with
        /// mPropertyStringButton, subdialogClosed treats an OK result as a pending material choice
        /// to apply.
        /// </summary>
        RrxUiDialogElementSelection mDialogMaterialsSelection = null;
        /// <summary>
        /// Materials property whose button opened the picker. subdialogClosed writes the chosen
        /// material names into it and, for a main subarea, into the matching rows.
        /// </summary>
        RrxPropertyStringButton mPropertyStringButton = null;

        /// <summary>
        /// Materials parsed from the property text when the picker opens. subdialogClosed compares
        /// the picker's result against it and does nothing when the two sets compare equal.
        /// </summary>
        readonly RrxElementIdArray mMaterials = new RrxElementIdArray();
        /// <summary>
        /// Records which control started the current selection: true for the element buttons and
        /// menu item, false for the face buttons and menu item.
        /// </summary>
        bool mSelectElements = false;

        /// <summary>
        /// Calculation style that addSubAreas and addSubAreaFaces install as the manager's current
        /// style while they create subareas. The original style is put back before they return
        /// normally.
        /// </summary>
        RrxRoomQuantityCalculationStyle mRoomQuantityCalculationStyle = null;

        /// <summary>
        /// Owning dialog. doHighlight only works when this is an RrxUiRoomQuantities; with any
        /// other parent, highlighting does nothing.
        /// </summary>
        RrxUiDialog mDialogParent = null;
        #endregion

        /// <summary>
        /// Shows the subarea rows of one face, given as Data.
        /// </summary>
        public RrxUiDialogSurfaceSubAreas(RrxIFormatQuantityData prompt)
            : base("SurfaceSubAreas", prompt)
        {
            // If InitializeComponent or initValidation throws, Dispose(true) releases whatever was
            // already created and the exception is rethrown, so the caller never receives a
            // half-built form.
            try
            {
                InitializeComponent();
                // Hands the OK, Cancel and Help buttons to the base dialog's validation handling.
                initValidation(btnOK, btnCancel, btnHelp);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        #region IDataPropertiesEditor Members

        /// <summary>
        /// Loads the grid only when mData is a non-empty RrxArray whose first element is a subarea
        /// with a parent face. For any other input the grid stays empty and the description label
        /// stays unchanged. All rows are assumed to share the first row's parent face, because that
        /// face alone supplies the material type and the label text.
        /// </summary>
        public override void setDataToDialog()
        {
            if (mData is RrxArray columnArray)
                if (columnArray.size() > 0)
                {
                    RrxSurfaceSubareaData subArea = columnArray.getAt(0) as RrxSurfaceSubareaData;
                    if (subArea != null)
                    {
                        RrxFaceData parent = subArea.ParentData;
                        if (parent != null)
                        {
                            // Stored for the later creation routines; it must be set before any
                            // add or selection command runs.
                            mParentMaterialType = parent.getMaterialType();

                            // The grid receives the whole array, so every subarea in mData gets a
                            // row, not just those of the first row's face.
                            mPropertyGrid.init(columnArray);

                            // When the edited calculation style is not marked Updated, every add,
                            // delete, override and highlight button is disabled, so the dialog
                            // acts as a read-only view of the rows.
                            if (!RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated)
                            {
                                btnAddSubareas.Enabled = false;
                                btnSubareasHighlight.Enabled = false;
                                btnAddSubfaces.Enabled = false;

                                mBtnDelMatOverride.Enabled = false;
                                mBtnAddRow.Enabled = false;
                                mBtnDelRow.Enabled = false;
                                mBtnDelMatOverride.Enabled = false;
                            }

                            // Passing false keeps the rows just built by init and only sets the
                            // highlight button's enabled state from the row count.
                            updateGrid( false );

                            // The face's parent surface supplies the first half of the label.
                            // Without a surface the label keeps its designer text.
                            RrxSurfaceData surface = parent.ParentData;
                            if (surface != null)
                            {
                                // Produces "surface: face", for example "Wall 2: North" when the
                                // two descriptions are "Wall 2" and "North".
                                string labelText =
                                    String.Format("{0}: {1}",
                                        surface.Description, parent.Description);
                                lblDescription.Text = labelText;
                            }
                        }
                    }
                }
        }


        /// <summary>
        /// Copies the grid's current values back into the mData array. When mData is not an
        /// RrxArray, nothing is written.
        /// </summary>
        public override void getDataFromDialog()
        {
            RrxArray columnArray = mData as RrxArray;
            if (columnArray != null)
            {
                mPropertyGrid.PropertyArrayArray.getDataFromDialog( columnArray );
            }
        }


        /// <summary>
        /// Starts recording new quantity IDs once the dialog is visible. dialogClosed ends the
        /// recording and passes a different flag for OK than for other results.
        /// </summary>
        public override void dialogShown()
        {
            RrxQuantityIdManager.instance().startRecordingNewIds();
        }


        /// <summary>
        /// Fills both reference arguments from the RoomBook resource strings. If the resource
        /// manager is missing, the caller's values are left unchanged. The page is looked up only
        /// when a help file name was found.
        /// </summary>
        public virtual void getHelpPage( ref string helpFileName, ref string helpPage )
        {
            RrxDataManagers.RrxResourceManager resourceManager =
                RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
            if (resourceManager != null)
            {
                string _helpFileName = resourceManager.getString( "Help_FileName" );
                helpFileName = _helpFileName;
                if (helpFileName != null)
                {
                    string _helpPage = resourceManager.getString( "Help_SurfaceSubarea" );
                    helpPage = _helpPage;
                }
            }
        }

        /// <summary>
        /// Registers the grid with the window-state object so its settings are saved together with
        /// the window state.
        /// </summary>
        public override void addControlsToWindowState()
        {
            mWindowState.AddControlForAutoSave( mPropertyGrid );
        }


        /// <summary>
        /// Highlights the selected subarea rows in the model view chosen in cbUseView. It only
        /// works when the parent dialog is an RrxUiRoomQuantities, which supplies the view and the
        /// context defaults. The context is disposed when the using block ends, after
        /// base.doHighlight has run. The obj argument is not read.
        /// </summary>
        public override void doHighlight( object obj )
        {
            RrxHighlightContext context = null;

            // With any other parent type the method returns without highlighting anything.
            RrxUiRoomQuantities rrxUiRoomQuantities = mDialogParent as RrxUiRoomQuantities;
            if (rrxUiRoomQuantities != null)
            {
                using (context = new RrxHighlightContext())
                {
                    RrxArray selectedMaterials = new RrxArray();

                    // The parent is told which combo index to use, its resulting view is made
                    // active, and only then is the highlight context initialised from the parent.
                    rrxUiRoomQuantities.changeSelectedView(
                        false,
                        cbUseView.SelectedIndex );
                    Autodesk.Revit.DB.View view = rrxUiRoomQuantities.getSelectedView();

                    RrxViewsManager.instance().setActiveView( view, true );

                    rrxUiRoomQuantities.initHighlightContext(
                        context,
                        false );

                    // Collects the data objects of the selected grid rows into selectedMaterials.
                    mPropertyGrid.getSelectedData(
                        mPropertyGrid.PropertyArrayArray.DataInfoArray,
                        selectedMaterials );

                    RrxSelectionData selectionData = new RrxSelectionData( context );
                    if (selectionData != null)
                    {

                        RrxRoomQuantityData rrxRoomQuantityData = null;

                        // Only subarea objects are highlighted. Each one is flagged
                        // AlreadyHighlighted and added to the same selection entry. The first one
                        // that yields an owning room supplies the room data used for room
                        // isolation below.
                        for (int i = 0; i < selectedMaterials.size(); ++i)
                        {
                            RrxSurfaceSubareaData subArea = selectedMaterials.getAt( i )
                                as RrxSurfaceSubareaData;

                            if (subArea != null)
                            {
                                subArea.AlreadyHighlighted = true;
                                selectionData.Data.Add( subArea );

                                if (rrxRoomQuantityData == null)
                                    rrxRoomQuantityData = subArea.getOwnerRoomQuantityData();
                            }
                        }

                        // All selected subareas go into the context as a single selection entry.
                        context.SelectionData.Add( selectionData );

                        // In the two room-based modes a second entry flagged IsRoom carries the
                        // owning room. It is added only when one of the selected subareas returned
                        // room data. In other modes only the subareas are highlighted.
                        if (context.IsolateAndSectionBox ==
                            IsolateAndSectionBox.kRoomIsolateAndSectionBox ||
                            context.IsolateAndSectionBox ==
                            IsolateAndSectionBox.kRoomSectionBoxOnly)
                        {
                            if (rrxRoomQuantityData != null)
                            {
                                RrxSelectionData selectionDataForRoom =
                                    new RrxSelectionData( context );
                                if (selectionDataForRoom != null)
                                {
                                    selectionDataForRoom.IsRoom = true;
                                    selectionDataForRoom.Data.Add( rrxRoomQuantityData );
                                    context.SelectionData.Add( selectionDataForRoom );
                                }
                            }
                        }

                        // The base dialog performs the actual highlighting with the finished
                        // context.
                        base.doHighlight( context );
                    }
                }
            }
        }


        /// <summary>
        /// Applies the result of the material picker opened by startSubdialog. It acts only on an
        /// OK result while both pending fields are set, and only when the picked set differs from
        /// mMaterials. For a main subarea the new materials also spread to every row that still
        /// shows the main subarea's old materials. After an OK result is processed, the pending
        /// fields are cleared.
        /// </summary>
        public override void subdialogClosed( RrxUiDialog dlg, DialogResult res )
        {
            RrxDataManagers.RrxResourceManager resourceManager =
                RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
            if (resourceManager != null)
            {
                if (mDialogMaterialsSelection != null && mPropertyStringButton != null &&
                    res == DialogResult.OK)
                {
                    RrxElementIdArray selectedMaterials =
                        mDialogMaterialsSelection.Data as RrxElementIdArray;
                    // CompareTo returning 0 means the user confirmed the same materials that were
                    // shown, so the rows are left untouched.
                    if (selectedMaterials != null && mMaterials.CompareTo( selectedMaterials ) != 0)
                    {
                        RrxArray columnArray = mData as RrxArray;
                        if (columnArray == null)
                            return;

                        // An empty pick becomes the resource text for "no material", so the
                        // property never shows an empty string.
                        string newData = selectedMaterials.toString();
                        if (String.IsNullOrEmpty( newData ))
                            newData = resourceManager.getString( "Str_Material_NotAvailable" );

                        // The current grid row, which opened the picker, decides between the plain
                        // path and the main-subarea path.
                        RrxSurfaceSubareaData subAreaData =
                            mPropertyGrid.PropertyArrayArray.getCurrentData(null) as
                                RrxSurfaceSubareaData;
                        if (subAreaData == null)
                            return;


                        // For a non-main subarea only the current row's Materials value changes.
                        // Its initial value is kept, so the grid can still mark the cell as
                        // changed.
                        if (subAreaData.IsMainSubarea == false)
                        {
                            mPropertyStringButton.setValueCurrent( newData );
                        }
                        else
                        {
                            // The main subarea's old initial text is kept as the reference value.
                            // The new materials become both the initial and the current value, and
                            // the modified flag is cleared, so the choice reads as the row's
                            // baseline rather than an edit.
                            object valueInitialOld = mPropertyStringButton.Value.ValueInitial;
                            string valueInitialOldStr = valueInitialOld as string;
                            mPropertyStringButton.Value[PropertyStatus.kModified] = false;
                            mPropertyStringButton.Value.ValueInitial = newData;
                            mPropertyStringButton.setValueCurrent( newData );

                            RrxArray rrxArray = mPropertyGrid.PropertyArrayArray.getAt( 0 ) as
                                RrxPropertyArray;

                            if (rrxArray == null)
                                return;

                            // The loop below moves the current row, so the row the user was on is
                            // saved here and restored after the loop.
                            int currentRowIndex = mPropertyGrid.PropertyArrayArray.CurrentRow;
                            //Changing materials for all main surfaces
                            for (int i = 0; i < columnArray.size(); ++i)
                            {
                                RrxSurfaceSubareaData subArea =
                                    columnArray.getAt( i ) as RrxSurfaceSubareaData;
                                if (subArea == null)
                                    continue;

                                //Changing materials for subareas
                                if ( subArea.ComponentData != null &&
                                     subArea.ComponentData.Subareas.size() > 0 )
                                {
                                    // Rows that have component subareas are not updated
                                    // themselves; each child row is updated instead. Rows without
                                    // children are updated directly in the else branch below.
                                    for ( int j = 0; j < subArea.ComponentData.Subareas.size(); ++j )
                                    {
                                        RrxSurfaceSubareaData subAreaLocal =
                                            subArea.ComponentData.Subareas.getAt( j )
                                            as RrxSurfaceSubareaData;

                                        if ( subAreaLocal == null )
                                            continue;

                                        // Making the child the current row makes the Materials
                                        // property fetched next belong to that child.
                                        mPropertyGrid.PropertyArrayArray.setCurrentRowById(
                                            subAreaLocal.getDataId(-1));
                                        RrxPropertyArray propertyArrayLocal =
                                            mPropertyGrid.
                                            PropertyArrayArray.getAt(0) as
                                            RrxPropertyArray;
                                        RrxPropertyBase propertyLocal =
                                            propertyArrayLocal.
                                            get(RrxUiStringResources.getString(
                                                RrxUiStringResources.EStrings.kSurface_PropMaterials))
                                            as RrxPropertyBase;

                                        object valueCurrent = propertyLocal.Value.ValueCurrent;
                                        // Only rows whose text still equals the main subarea's old
                                        // initial text follow the change. For example, with old
                                        // "Paint A" and new "Tile", a row showing "Paint A"
                                        // becomes "Tile" and unmodified, while a row showing
                                        // "Plaster" keeps its override. The cast assumes the value
                                        // is a string.
                                        if (((string)valueCurrent).CompareTo( valueInitialOldStr ) == 0)
                                        {
                                            propertyLocal.Value[PropertyStatus.kModified] = false;
                                            propertyLocal.Value.ValueInitial = newData;
                                            propertyLocal.setValueCurrent( newData );
                                        }
                                    }
                                }
                                else
                                {
                                    // Same matching rule for a row without component subareas,
                                    // applied to the row itself.
                                    mPropertyGrid.PropertyArrayArray.setCurrentRowById(
                                        subArea.getDataId(-1) );
                                    RrxPropertyBase property =
                                        (mPropertyGrid.
                                        PropertyArrayArray.getAt(0) as RrxPropertyArray).get(
                                            RrxUiStringResources.
                                            getString(
                                                RrxUiStringResources.
                                                EStrings.
                                                kSurface_PropMaterials)) as
                                        RrxPropertyBase;

                                    object valueCurrent = property.Value.ValueCurrent;
                                    if (((string)valueCurrent).CompareTo( valueInitialOldStr ) == 0)
                                    {
                                        property.Value[PropertyStatus.kModified] = false;
                                        property.Value.ValueInitial = newData;
                                        property.setValueCurrent( newData );
                                    }
                                }
                            }
                            // Restores the row that was current before the cascade.
                            mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex( currentRowIndex );
                        }
                    }

                    // Clears the pending picker state so a later subdialog result is not applied
                    // to this property again.
                    mDialogMaterialsSelection = null;
                    mPropertyStringButton = null;
                }
            }
        }


        /// <summary>
        /// Runs the base close handling first, then ends quantity-ID recording. On OK, tags are
        /// also removed from the elements of rows that were deleted in the grid.
        /// </summary>
        public override void dialogClosed()
        {
            base.dialogClosed();

            // Passes true for Cancel or any other non-OK result and false for OK.
            RrxQuantityIdManager.instance().endRecordingNewIds(
                DialogResult == DialogResult.OK ? false : true );

            if (DialogResult == DialogResult.OK)
            {
                // DataInfoRemovedArray lists the rows the user deleted during this session. Their
                // tags are removed only when the dialog is confirmed.
                RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
                if (rrxUiPropertyTreeGridView != null &&
                    rrxUiPropertyTreeGridView.PropertyArrayArray != null)
                {
                    RrxRoomQuantityCalculationManager.instance().removeTagsFromElements(
                        mPropertyGrid.PropertyArrayArray.DataInfoRemovedArray );
                }
            }
        }

        #endregion

        #region IDataPropertiesEditor interface methods

        /// <summary>
        /// Not supported by this editor; always returns kNotImplementable and leaves data
        /// unchanged.
        /// </summary>
        public virtual ResultStatus getCurrentData( ref RrxIDataProperties data )
        {
            return ResultStatus.kNotImplementable;
        }


        /// <summary>
        /// Opens the material picker for the Materials property of the current row. Any other value
        /// returns kOk without opening anything. The pending property field is assigned before the
        /// name check, so every call replaces it.
        /// </summary>
        public virtual ResultStatus startSubdialog( object value )
        {
            RrxPropertyStringButton propertyStringButton = value as RrxPropertyStringButton;

            mPropertyStringButton = propertyStringButton;

            if ( mPropertyStringButton == null ||
                 mPropertyStringButton.Name !=
                     RrxUiStringResources.
                     getString(
                         RrxUiStringResources.
                         EStrings.
                         kSurfaceSubarea_PropMaterials) )
                return ResultStatus.kOk;

            RrxDataManagers.RrxResourceManager resourceManager =
                RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);

            RrxDataManagers.RrxResourceManager generalResourceManager =
                RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

            // A missing resource manager for either module returns kInvalidInput, and the picker
            // is not opened.
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (generalResourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Sign and Type are read from the current row's property array, which is the row whose
            // Materials button was pressed.
            RrxPropertyArray parrArray =
                mPropertyGrid.PropertyArrayArray.getAt(0) as RrxPropertyArray;

            RrxPropertyBase signProperty = parrArray.get(
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign))
                    as RrxPropertyBase;

            string textOfMySubMiddleProp = signProperty.Value.ValueCurrent as string;

            // The Sign text is converted to a boolean through RrxUiConvert.stringToSign.
            bool mainSurfaceCanTouchCeiling =
                    RrxUiConvert.stringToSign( textOfMySubMiddleProp );

            string textOfMySubTypeProp =
                (parrArray.get(
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropType)
                    ) as RrxPropertyBase).Value.ValueCurrent as string;

            // isManual is true exactly when the row's Type text equals the resource string
            // "SurfaceType_Automatic".
            bool isManual = textOfMySubTypeProp.CompareTo(
                    resourceManager.getString( "SurfaceType_Automatic" )) == 0
                    ? true : false;

            // When the sign converts to false and the type matches that resource string, the user
            // must confirm. The task dialog offers continue and return command links, with Option1
            // as the default.
            if (mainSurfaceCanTouchCeiling == false && isManual == true)
            {
                RrxUiManager rrxUiManager = RrxUiManager.instance();

                TaskDialogButtons result =
                    rrxUiManager.showTaskDialog_OptionsCommandLinks(
                        rrxUiManager.getCurrentDialog(),
                        resourceManager.getString(
                            "TaskDialog_Title_ChangeMaterials" ),
                        resourceManager.getString( "WARNING_ChangeMaterials" ),
                        null,
                        TaskDialogButtons.kCancel,
                        resourceManager.getString( "Task_Dialog_Continue" ),
                        resourceManager.getString(
                            "Task_Dialog_ContinueMaterialsDetailed" ),
                        resourceManager.getString( "Task_Dialog_Return" ),
                        resourceManager.getString(
                            "Task_Dialog_ReturnMaterialsDetailed" ),
                        null,
                        null,
                        null,
                        null,
                        TaskDialogButtons.kOption1 );
                // Any answer other than kYes returns kOk without opening the picker, so the
                // material stays as it is.
                if ( TaskDialogButtons.kYes != result)
                {
                    return ResultStatus.kOk;
                }
            }

            // materials is the picker's initial selection and is disposed when this block ends.
            using ( RrxElementIdArray materials = new RrxElementIdArray() )
            {
                mDialogMaterialsSelection = new RrxUiDialogElementSelection(
                    RrxPrompt.mDefaultData,
                    resourceManager.getString("Dialog_MaterialSelection_Title"),
                    resourceManager.getString("Dialog_MaterialSelection_TitleAll"),
                    resourceManager.getString("Dialog_MaterialSelection_TitleSelection"),
                    resourceManager.getString("Help_FileName"),
                    generalResourceManager.getString("Help_MaterialSelection"));
                if (mDialogMaterialsSelection != null)
                {
                    // mMaterials is refilled from the property's current text. It therefore holds
                    // exactly what the row showed when the picker opened, which is the baseline
                    // that subdialogClosed compares against.
                    mMaterials.Clear();

                    RrxDataManagers.RrxMaterialsManager.instance().
                        convertMaterialNamesToElementArray(
                            mPropertyStringButton.Value.ValueCurrent as string, mMaterials);

                    materials.add(mMaterials);

                    mDialogMaterialsSelection.Data = materials;

                    // Once showDialog returns, kOk is reported. The chosen materials are applied
                    // later in subdialogClosed.
                    mDialogMaterialsSelection.showDialog();

                    return ResultStatus.kOk;
                }
            }

            // Reached only when the picker object could not be created.
            return ResultStatus.kInvalidInput;
        }


        /// <summary>
        /// Dispatcher for grid callbacks: menu-item start, menu-item finish and property
        /// modification. When Module1.bHandleSubareaGridEvents is false every event is ignored and
        /// kOk is returned. The result reference carries data both ways: the delete handler edits
        /// the rows passed in, and the add handler returns the new row through it.
        /// </summary>
        public virtual ResultStatus onPropertyEvent(
            System.Windows.Forms.Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            if (Module1.bHandleSubareaGridEvents == false)
                return ResultStatus.kOk;

            // At menu-item start obj carries the MenuItems value. Delete and override commands
            // receive the grid's row data through result.
            if ( propEvent == PropertyEvent.kMenuItemStart )
            {
                MenuItems index = (MenuItems)obj;
                if (index == MenuItems.kAdd)
                {
                    doAddItem( ref result );
                }
                else
                if (index == MenuItems.kAddSelection)
                {
                    // mSelectElements is set before the base selection starts, so the selection
                    // handling can tell element picks from face picks.
                    mSelectElements = true;
                    base.startSelection();
                }
                else
                if (index == MenuItems.kAddFaceSelection)
                {
                    mSelectElements = false;
                    base.startSelection();
                }
                else
                if (index == MenuItems.kDelete)
                {
                    doDeleteRows( ref result );
                }
                else
                if (index == MenuItems.kDeleteOverrides)
                {
                    doDeleteMaterialOverrides( ref result );
                }
                else
                if (index == MenuItems.kHighlight)
                {
                    // Highlight starts only when canMakeHighlight finds a non-numerical row;
                    // otherwise it shows its message.
                    if (canMakeHighlight( true ))
                        base.startHighlight();
                }

            }
            else
            if ( propEvent == PropertyEvent.kMenuItemFinish )
            {
                // After a delete finishes, getDlgData syncs the grid and removes the deleted rows
                // from their parents' component lists.
                MenuItems index = (MenuItems)obj;
                if (index == MenuItems.kDelete)
                {
                    getDlgData();
                }
            }
            else
            if ( propEvent == PropertyEvent.kPropertyModified )
            {
                // Property edits need both the changed property and a current subarea row; if
                // either is missing, kInvalidInput is returned and the row is not flagged as
                // modified.
                RrxPropertyBase property = obj as RrxPropertyBase;
                if (property == null)
                    return ResultStatus.kInvalidInput;

                RrxSurfaceSubareaData subarea =
                    mPropertyGrid.PropertyArrayArray.getCurrentData(null) as
                        RrxSurfaceSubareaData;
                if (subarea == null)
                    return ResultStatus.kInvalidInput;

                // Description, VOB and Ignore changes share this branch. Ignore propagates to
                // child rows. A VOB change on a row without children recalculates its parent's
                // area sum. A Description change only flags the row as modified.
                if (RrxUiStringResources.getString(
                        RrxUiStringResources.EStrings.kWallSurface_PropDescription) ==
                        property.Name
                        || RrxUiStringResources.getString(
                            RrxUiStringResources.
                            EStrings.
                            kSurfaceSubarea_PropCalculationVOB) == property.Name
                        || RrxUiStringResources.getString(
                            RrxUiStringResources.
                            EStrings.
                            kSurfaceSubarea_PropIgnore) == property.Name)
                {
                    // needed to refresh all subareas in case of subareas of subareas
                    int currentRowIndex = mPropertyGrid.PropertyArrayArray.CurrentRow;

                    RrxSurfaceSubareaData subArea = null;

                    subArea = mPropertyGrid.PropertyArrayArray.getCurrentData(null) as
                        RrxSurfaceSubareaData;

                    // For Ignore, the grid is synced to the data and the row's read-only states
                    // are refreshed before the change is pushed to child rows.
                    if ( RrxUiStringResources.getString(
                            RrxUiStringResources.
                            EStrings.
                            kSurfaceSubarea_PropIgnore ) == property.Name )
                    {
                        getDlgData();

                        updateRow();

                        RrxPropertyArray rrxPropertyArray =
                            mPropertyGrid.PropertyArrayArray.getAt( 0 ) as
                            RrxPropertyArray;

                        RrxPropertyBase propertyBase = obj as RrxPropertyBase;
                        if ( propertyBase == null)
                            return ResultStatus.kInvalidInput;

                        // Ignore is a checkbox property, so its current value is cast straight to
                        // bool.
                        bool ignored = (bool)propertyBase.Value.ValueCurrent;
                        // When the row has component subareas, the new Ignore value is copied to
                        // each child row. When it has none, the row is a leaf and its parent's
                        // area sum is recalculated instead.
                        if ( subArea != null && rrxPropertyArray != null)
                            if ( subArea.ComponentData != null &&
                                subArea.ComponentData.Subareas.size() > 0)
                            {
                                // Child rows are addressed by position, directly below the parent.
                                // For example, a parent at row 4 with three children sets rows 5,
                                // 6 and 7.
                                for ( int i = 0; i < subArea.ComponentData.Subareas.size(); ++i )
                                {
                                    rrxPropertyArray.
                                        get(RrxUiStringResources.getString(
                                        RrxUiStringResources.
                                        EStrings.
                                        kSurfaceSubarea_PropIgnore));

                                    mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex(
                                        currentRowIndex + i + 1);

                                    // After each row change the property array is fetched again,
                                    // so the Ignore property found belongs to that child row.
                                    rrxPropertyArray =
                                    mPropertyGrid.PropertyArrayArray.getAt(0) as
                                        RrxPropertyArray;

                                    RrxPropertyBase rrxPropertyBase =
                                        rrxPropertyArray.
                                        get( RrxUiStringResources.getString(
                                        RrxUiStringResources.
                                        EStrings.
                                        kSurfaceSubarea_PropIgnore) ) as
                                        RrxPropertyCheckBox;
                                    if ( rrxPropertyBase != null )
                                    {
                                        // A child gets the same Ignore value, becomes read-only
                                        // while ignored, and has its other read-only states
                                        // refreshed through updateRow.
                                        rrxPropertyBase.setValueCurrent(ignored);
                                        mPropertyGrid.setStatus(
                                            rrxPropertyBase,
                                            PropertyStatus.kUiReadOnly,
                                            ignored );
                                        updateRow();
                                    }
                                }
                            }
                            else
                                refreshComponentArea( subArea );
                        // Restores the parent row that was current when the checkbox changed.
                        mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex( currentRowIndex );
                    }

                    // needed to refresh only selected subarea in case of subareas of subareas
                    if (subArea == null ||
                        subArea.ComponentData == null ||
                        subArea.ComponentData.Subareas.size() == 0)
                        if (RrxUiStringResources.getString(
                            RrxUiStringResources.
                            EStrings.
                            kSurfaceSubarea_PropCalculationVOB) == property.Name)
                            refreshComponentArea( subArea );
                }
                else
                if (RrxUiStringResources.getString(
                        RrxUiStringResources.
                        EStrings.
                        kSurfaceSubarea_PropSign) == property.Name)
                {
                    // A Sign change matters only for rows without component subareas. The row's
                    // SignPositive is updated from the text and its parent's sum is recalculated.
                    // For example, a child with area 3 switched to a negative sign then reduces
                    // the parent sum by 3.
                    int currentRowIndex = mPropertyGrid.PropertyArrayArray.CurrentRow;

                    RrxSurfaceSubareaData subArea =
                        mPropertyGrid.PropertyArrayArray.getCurrentData(null) as
                            RrxSurfaceSubareaData;

                    RrxPropertyBase propertyBase = obj as RrxPropertyBase;
                    if ( propertyBase == null )
                        return ResultStatus.kInvalidInput;

                    string signText = propertyBase.Value.ValueCurrent as string;

                    if ( subArea != null )
                        if ( subArea.ComponentData == null ||
                             subArea.ComponentData.Subareas.size() == 0 )
                        {
                            subArea.SignPositive = RrxUiConvert.stringToSignYesNo( signText );
                            refreshComponentArea( subArea );
                        }

                    // refreshComponentArea moves the current row, so the original row is restored
                    // here.
                    mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex( currentRowIndex );
                }

                // Every property change that passed the checks above flags the current subarea as
                // modified, whether or not a special branch handled it.
                subarea.DataModifiedInDialog = true;
            }
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Supplies a surface's FaceArray as its sub-data. A value that is not an RrxSurfaceData
        /// yields kInvalidInput and leaves dataArr unchanged.
        /// </summary>
        public virtual ResultStatus getSubDataArray( RrxIDataProperties data, ref RrxArray dataArr )
        {
            RrxSurfaceData surface = data as RrxSurfaceData;
            if (surface == null)
                return ResultStatus.kInvalidInput;

            dataArr = surface.FaceArray;
            return ResultStatus.kOk;
        }

        #endregion

        #region Private methods

        #region Get and Set
        /// <summary>
        /// Style installed as the manager's current calculation style while subareas are created;
        /// set by the code that opens this dialog.
        /// </summary>
        public RrxRoomQuantityCalculationStyle RoomQuantityCalculationStyle
        {
            get { return mRoomQuantityCalculationStyle; }
            set { mRoomQuantityCalculationStyle = value; }
        }

        /// <summary>
        /// Must be an RrxUiRoomQuantities for doHighlight to do anything.
        /// </summary>
        public RrxUiDialog DialogParent
        {
            get { return mDialogParent; }
            set { mDialogParent = value; }
        }

        #endregion
        /// <summary>
        /// Exposes the view combo; doHighlight passes its SelectedIndex to the parent dialog.
        /// </summary>
        public RrxUiComboBoxExtended getViewsCombo()
        {
            return cbUseView;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Creates manual subareas for the given elements and inserts them into the grid. The
        /// routine depends on the parent material type: walls use the wall-face creator, while
        /// floors and slabs use the slab-face creator with the floor or ceiling surface type. The
        /// creator fills wallSubAreaList and sets index, and the grid then inserts the list at that
        /// position.
        /// </summary>
        private ResultStatus addSubAreas(ElementArray elems)
        {
            ResultStatus res = ResultStatus.kOk;

            RrxArray wallSubAreaList = new RrxArray();

            RrxArray faceArray = mData as RrxArray;

            int index = 0;

            RrxPropertyArray propertyArray =
                (mPropertyGrid.PropertyArrayArray.getAt(0) as RrxPropertyArray);

            // The manager's current style is replaced with this dialog's style for the duration of
            // the creation call and put back once it returns.
            var originalCurrentCalcStyle = RrxRoomQuantityCalculationManager.
                instance().CurrentRoomQuantityCalculationStyle;

            RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle =
                mRoomQuantityCalculationStyle;

            if (elems == null)
                return ResultStatus.kInvalidInput;

            if (faceArray == null)
                return ResultStatus.kInvalidInput;

            if (wallSubAreaList == null)
                return ResultStatus.kInvalidInput;

            if (propertyArray == null)
                return ResultStatus.kInvalidInput;

            // The Description property of the current row is handed to the slab creators as the
            // description source for the new rows. The wall creator receives null instead.
            RrxPropertyString descrSubArea =
                propertyArray.get(RrxUiStringResources.
                        getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription))
                    as RrxPropertyString;

            // For any other material type nothing is created and res stays kOk, so an empty list
            // is inserted at index 0.
            switch (mParentMaterialType)
            {
            case MaterialType.kWall:
                res = RrxWallFaceData.createManualSubareas(
                    faceArray, elems, null, wallSubAreaList, ref index);
                break;

            case MaterialType.kFloor:
                res = RrxSlabFaceData.createManualSubareas(
                    faceArray, elems, descrSubArea,
                    RoomSurfaceType.kFloor, wallSubAreaList, ref index);
                break;

            case MaterialType.kSlab:
                res = RrxSlabFaceData.createManualSubareas(
                    faceArray, elems, descrSubArea,
                    RoomSurfaceType.kCeiling, wallSubAreaList, ref index);
                break;

            default:
                break;
            }

            RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle =
                originalCurrentCalcStyle;

            // index was set through the ref argument by the creator and tells the grid where the
            // new rows go.
            RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
            if (rrxUiPropertyTreeGridView != null)
                rrxUiPropertyTreeGridView.addPropertyDataArray( index, wallSubAreaList );

            return res;
        }


        /// <summary>
        /// Turns a picked face of an element into subareas. One "by object" parent row per element
        /// collects an automatic child row for each picked face. The child's area is the face area,
        /// and its dimensions come from the face geometry. The steps run in this order: substitute
        /// the stacked-wall parent for a wall, sync the grid into faceArray, build the face touch
        /// data, create or reuse the parent, add the child, flush quantity IDs and commit the
        /// transaction.
        /// </summary>
        private ResultStatus addSubAreaFaces( Element elem, Autodesk.Revit.DB.Face face,
            XYZ point )
        {
            Autodesk.Revit.DB.Element wallStackedWall = null;

            RrxArray faceArray = mData as RrxArray;

            RrxArray newSubAreasArray = new RrxArray();

            RrxPropertyArray propertyArray =
                (mPropertyGrid.PropertyArrayArray.getAt( 0 ) as RrxPropertyArray);

            RrxPropertyString descrSubArea = null;

            List<int> allQuids = new List<int>();

            double profileDepth = 0.0;
            double profileWidth = 0.0;
            double profileDiameter = 0.0;

            Transform elementTransform = null;

            // The original style is captured before the input checks, and the swap happens only
            // after they pass, so the early returns leave the manager's style unchanged.
            RrxRoomQuantityCalculationStyle originalCurrentCalcStyle =
                RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;

            if (elem == null)
                return ResultStatus.kInvalidInput;

            if (faceArray == null)
                return ResultStatus.kInvalidInput;

            if (newSubAreasArray == null)
                return ResultStatus.kInvalidInput;

            if (propertyArray == null)
                return ResultStatus.kInvalidInput;

            if (face == null)
                return ResultStatus.kInvalidInput;

            RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle =
                mRoomQuantityCalculationStyle;

            // The exact type test means only Wall itself, not a derived type, is looked up in the
            // cache; when a stacked-wall parent is found, it replaces the picked element.
            if (elem.GetType() ==
                typeof( Autodesk.Revit.DB.Wall ))
            {
                wallStackedWall = null;

                RrxCacheManager.instance().getWallStackedWall( elem, ref wallStackedWall );

                if (wallStackedWall != null)
                    elem = wallStackedWall;
            }

            if (elem == null)
                return ResultStatus.kInvalidInput;

            // The grid's edits are written into faceArray first, so existing rows keep their edits
            // and the new parent rows are appended to up-to-date data.
            mPropertyGrid.PropertyArrayArray.getDataFromDialog( faceArray );

            // Face.Area is in the model's internal units and is used unchanged as the subarea
            // area.
            double faceArea = face.Area;

            FamilyInstance fi = elem as FamilyInstance;

            RrxGeProfile contour = new RrxGeProfile();

            RrxArray touchDataArray = new RrxArray( false, false, -1 );

            RrxBodyTouchData touchData = null;
            // Family instances give their transform to the touch-data builders; for other elements
            // the transform stays null.
            if (fi != null)
                elementTransform = fi.GetTransform();

            // A planar face yields one touch data whose profile gives the outer contour. Depth,
            // width and diameter are measured against the instance's HandOrientation, or the
            // contour's own orientation when the element is not a family instance. Non-planar
            // faces leave all three profile values at 0.
            if ( face.GetType() == typeof( Autodesk.Revit.DB.PlanarFace))
            {
                RrxBodyTouchData.createFace(
                    face,
                    elementTransform,
                    ref touchData );
                touchDataArray.add( touchData );
                // The loop unions the profile of every touch data into contour; here the array
                // holds just the one entry added above.
                for (int i = touchDataArray.size() - 1; i >= 0; --i)
                {
                    touchData = touchDataArray.getAt( i ) as RrxBodyTouchData;
                    if (touchData != null && touchData.Profile != null)
                        contour.unionWith2( touchData.Profile );
                }
                using ( RrxObjectInstance rrxObject = new RrxObjectInstance(contour) )
                {
                    contour = contour.getOuterContour();

                    XYZ basisZToUse =
                        fi != null
                        ? fi.HandOrientation
                        : contour.getOrientation();

                    contour.getDepthWidthDiameter(basisZToUse,
                        ref profileDepth, ref profileWidth, ref profileDiameter);
                }
            }
            else
            {
                RrxArray touchDataArray2 = new RrxArray();
                // A non-planar face may produce several touch data entries. The non-null ones are
                // copied into touchDataArray in reverse order.
                RrxBodyTouchData.createFaceNonPlanar(
                    face,
                    elementTransform,
                    touchDataArray2);
                for (int i = touchDataArray2.size() - 1; i >= 0; --i)
                {
                    RrxBodyTouchData touchDataR =
                        touchDataArray2.getAt( i ) as RrxBodyTouchData;
                    if (touchDataR != null)
                        touchDataArray.add( touchDataR );
                }
            }
            MaterialType materialType = mParentMaterialType;
            switch (materialType)
            {
            // Wall faces need a height and a depth for the subarea. For a vertical planar face,
            // depth is the face's vertical extent and height is its area divided by that extent.
            // For a sloped planar face, both come from the face's UV bounding box. For a
            // non-planar face both stay 0.
            case MaterialType.kWall:
                {
                    double depth = 0.0;
                    double height = 0.0;
                    RrxWallSurfaceSubareaData parentWallSubArea = null;
                    RrxWallSurfaceSubareaData subAreaWall = null;
                    bool PerpendToBasisZ = true;
                    using (
                        RrxBoundingBoxXYZ rrxBoundingBoxXYZ = new RrxBoundingBoxXYZ())
                    {
                        rrxBoundingBoxXYZ.reset();
                        if (face.GetType() == typeof (Autodesk.Revit.DB.PlanarFace))
                        {
                            // Every touch-data plane is added to the bounding box. The loop stops
                            // at the first plane whose normal is not at right angles to the Z
                            // axis, meaning the face is not vertical.
                            for (int i = touchDataArray.size() - 1; i >= 0; --i)
                            {
                                RrxBodyTouchData touchDataR =
                                    touchDataArray.getAt( i ) as RrxBodyTouchData;
                                if (touchDataR != null)
                                {
                                    rrxBoundingBoxXYZ.add( touchDataR );

                                    PerpendToBasisZ = Jalranix.RrxUtils.RrxUtilDb.isEqual(
                                        touchDataR.Plane.Normal.AngleTo( XYZ.BasisZ ),
                                        Math.PI / 2.0 );
                                    if ( !PerpendToBasisZ )
                                    {
                                        break;
                                    }
                                }
                            }

                            if ( PerpendToBasisZ )
                            {
                                // For a vertical face, depth is the bounding box's Z range and
                                // height is the area divided by it. For example, an area of 12
                                // with a Z range of 3 gives a height of 4.
                                depth = rrxBoundingBoxXYZ.RangeZ.Distance;

                                // Ranges of 1e-06 or less give height 0 instead of an oversized
                                // quotient.
                                double faceAreaLocal = depth > 1e-06
                                    ? faceArea / depth
                                    : 0.0;

                                height = faceAreaLocal;
                            }
                            else
                            {
                                // Height is the U span and depth is the V span of the face's
                                // parameter bounding box. A face with no bounding box returns
                                // kInvalidInput.
                                BoundingBoxUV boundingBox = face.GetBoundingBox();
                                if (boundingBox == null)
                                    return ResultStatus.kInvalidInput;

                                height = boundingBox.Max.U - boundingBox.Min.U;
                                depth = boundingBox.Max.V - boundingBox.Min.V;
                            }
                        }

                        RrxSurfaceSubareaData firstSubArea =
                            faceArray.getAt( 0 ) as RrxSurfaceSubareaData;
                        RrxFaceData componentData = null;

                        // An existing "by object" row for the same element is reused, so repeated
                        // picks on one element collect under one parent row.
                        parentWallSubArea = RrxFaceData.getSubAreaByElementAndType(
                            faceArray, elem, SurfaceType.kSubAreaByObject ) as
                            RrxWallSurfaceSubareaData;
                        if (parentWallSubArea == null)
                        {
                            // A new parent row is created with the face's area and dimensions,
                            // given an empty RrxWallFaceData as its component container, appended
                            // to faceArray, and given the element's transform.
                            RrxWallFaceData.createSubarea(
                                faceArray,
                                null,
                                elem,
                                null,
                                SurfaceType.kSubAreaByObject,
                                faceArea,
                                height,
                                depth,
                                YesNo.kYes,
                                null,
                                newSubAreasArray, null,
                                false,
                                ref parentWallSubArea );

                            componentData = new RrxWallFaceData();

                            faceArray.add( parentWallSubArea );

                            parentWallSubArea.EcsTransform =
                                Jalranix.RrxUtils.RrxBody.getTransform(elem, null);
                        }
                        else
                        {
                            componentData = parentWallSubArea.ComponentData;
                        }


                        // The child is added only when a component container exists and faceArray
                        // has a first row. The container is attached under the surface that owns
                        // the first row's wall face.
                        if (componentData != null && firstSubArea != null)
                        {
                            RrxWallFaceData wallFace = firstSubArea.ParentData as RrxWallFaceData;
                            componentData.ParentData = wallFace.ParentData;

                            // The child is an automatic subarea built from the face's touch data.
                            // Once it exists, it points at the container and the container's area
                            // is recalculated.
                            RrxWallFaceData.addSubarea(
                                componentData.Subareas,
                                wallFace,
                                elem,
                                null,
                                SurfaceType.kSubAreaAutomatic,
                                faceArea,
                                height,
                                depth,
                                YesNo.kYes,
                                touchDataArray, true,
                                ref subAreaWall );
                            if ( subAreaWall != null )
                            {
                                subAreaWall.ParentData = componentData;
                                componentData.updateArea();
                            }
                            // The parent takes over the child's quantity IDs and the container's
                            // total area, then gets the container attached. The child's materials
                            // are read from the picked face.
                            parentWallSubArea.QuantityIds.AddRange( subAreaWall.QuantityIds );
                            parentWallSubArea.Area = componentData.Area;
                            parentWallSubArea.ComponentData = componentData;
                            subAreaWall.setMaterials(face);
                        }

                        // Each quantity ID on the parent is collected so the tag data can be
                        // flushed in one call below.
                        newSubAreasArray.add( parentWallSubArea );
                        allQuids.AddRange( parentWallSubArea.QuantityIds );
                    }
                    break;
                }

            // Floors and slabs follow the wall pattern. The parent and child use the slab-face
            // routines with the profile's width, depth and diameter. A new parent gets an
            // RrxFloorFaceData or an RrxSlabFaceData container, depending on the material type.
            case MaterialType.kFloor:
            case MaterialType.kSlab:
                {
                    RrxFloorSlabSurfaceSubareaData parentSlabSubArea = null;
                    RrxFloorSlabSurfaceSubareaData subAreaSlab = null;
                    RrxFaceData componentData = null;
                    RrxSurfaceSubareaData subArea = null;
                    // The first row's parent face becomes the owning face of the new child
                    // subarea.
                    subArea = faceArray.getAt( 0 ) as RrxSurfaceSubareaData;
                    parentSlabSubArea = RrxFaceData.getSubAreaByElementAndType(
                        faceArray, elem, SurfaceType.kSubAreaByObject ) as
                        RrxFloorSlabSurfaceSubareaData;
                    if ( parentSlabSubArea == null )
                    {
                        RrxSlabFaceData.addSubarea(
                            faceArray,
                            null,
                            elem,
                            null,
                            SurfaceType.kSubAreaByObject,
                            faceArea,
                            profileWidth,
                            profileDepth,
                            profileDiameter,
                            YesNo.kYes,
                            descrSubArea,
                            newSubAreasArray, null,
                            false,
                            ref parentSlabSubArea );

                        materialType = mParentMaterialType;
                        switch ( materialType )
                        {
                        case MaterialType.kFloor:
                            componentData = new RrxFloorFaceData();
                            break;
                        case MaterialType.kSlab:
                            componentData = new RrxSlabFaceData();
                            break;
                        default:
                            break;
                        }

                        faceArray.add( parentSlabSubArea );

                        parentSlabSubArea.EcsTransform =
                            Jalranix.RrxUtils.RrxBody.getTransform( elem, null );
                    }
                    else
                    {
                        componentData = parentSlabSubArea.ComponentData;
                    }


                    // The child is attached and the container's area recalculated before the
                    // parent copies that area.
                    if ( componentData != null && subArea != null )
                    {
                        RrxSlabFaceData.addSubarea(
                            componentData.Subareas,
                            subArea.ParentData,
                            elem,
                            null,
                            SurfaceType.kSubAreaAutomatic,
                            faceArea,
                            profileWidth,
                            profileDepth,
                            profileDiameter,
                            YesNo.kYes,
                            null,
                            null,
                            touchDataArray, true,
                            ref subAreaSlab );
                        if ( subAreaSlab != null )
                        {
                            subAreaSlab.ParentData = componentData;
                            componentData.updateArea();
                        }

                        parentSlabSubArea.ComponentData = componentData;
                        parentSlabSubArea.Area = componentData.Area;
                    }

                    // The parent also takes over the child's quantity IDs, as in the wall case.
                    parentSlabSubArea.QuantityIds.AddRange( subAreaSlab.QuantityIds );

                    newSubAreasArray.add( parentSlabSubArea );
                    allQuids.AddRange( parentSlabSubArea.QuantityIds );
                    break;
                }

            default:
                break;
            }

            // Tag data for all collected IDs is flushed, then the transaction is committed and a
            // new one is started. The commit result is what the method returns.
            RrxQuantityIdManager.instance().flushTagData(allQuids);

            ResultStatus res = RrxUtil.transactionComitAndNew(
                RrxUiCmnStringResources.getTransactionName("TransactionRoombookCalculations"));

            // The manager's calculation style is put back after the commit, so the whole creation
            // and commit ran under this dialog's style.
            RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle =
                originalCurrentCalcStyle;

            return  res;
        }


        /// <summary>
        /// Highlighting is allowed when at least one selected row is not a numerical subarea. For
        /// example, two numerical rows give false; a numerical row plus an automatic row gives
        /// true; an empty selection gives false. When the result is false and bShowErrors is set,
        /// an instruction dialog explains why.
        /// </summary>
        private bool canMakeHighlight(bool bShowErrors)
        {
            int i;
            bool isManual = false;
            RrxArray selectedSurfaces = new RrxArray();
            mPropertyGrid.getSelectedData(mPropertyGrid.PropertyArrayArray.DataInfoArray,
                                          selectedSurfaces);
            for(i = 0; i < selectedSurfaces.size(); i++)
            {
                RrxSurfaceSubareaData sub = selectedSurfaces.getAt(i) as RrxSurfaceSubareaData;
                if (sub != null)
                    isManual = (sub.Type == SurfaceType.kSubAreaNumerical)
                               ? isManual
                               : true;
            }
            if (isManual == false && bShowErrors)
            {
                RrxUiManagerBase rrxUiManagerBase = RrxUiManagerBase.instanceBase();

                RrxDataManagers.RrxResourceManager resourceManager =
                    RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );

                rrxUiManagerBase.showTaskDialog_Instruction(
                    rrxUiManagerBase.getCurrentDialog(),
                    resourceManager.getString("TaskDialog_Title_NumericSubareaHighlight"),
                    resourceManager.getString("TaskDialog_Instr_NumericSubareaHighlight"),
                    TaskDialogButtons.kOk);
            }
            return isManual;
        }


        /// <summary>
        /// Recalculates a parent row's Area from its component subareas after a child's sign, VOB
        /// or Ignore value changes. The parent is found by searching the grid data for a row whose
        /// component list holds a subarea with compData's ID. Ignored children are skipped, a
        /// negative sign subtracts the area, and VOB "no" excludes a child when that property
        /// exists. The total is formatted into the parent's Area cell, and the current row is
        /// restored.
        /// </summary>
        private ResultStatus refreshComponentArea( RrxSurfaceSubareaData compData )
        {
            int foundIndex = 0;

            double sumOfAreas = 0.0;

            // VOB and Ignore are fetched once; the code reads them again after each current-row
            // change to get that row's values.
            RrxPropertyArray parArr = mPropertyGrid.PropertyArrayArray.getAt(0) as RrxPropertyArray;

            RrxPropertyBase property2 =
                parArr.get(
                    RrxUiStringResources.
                    getString(
                        RrxUiStringResources.
                        EStrings.
                        kSurfaceSubarea_PropCalculationVOB)) as
                       RrxPropertyBase;

            RrxPropertyBase property3 =
                parArr.get(
                    RrxUiStringResources.
                    getString(
                        RrxUiStringResources.
                        EStrings.
                        kSurfaceSubarea_PropIgnore)) as
                    RrxPropertyBase;

            using (RrxArray columnArray = new RrxArray( false, false, -1 ))
            {
                RrxSurfaceSubareaData subAreaParent = null;
                // getDlgData writes the grid into the temporary array and removes deleted rows
                // from component lists, so the search works on the current rows.
                getDlgData( columnArray );
                bool found = false;
                // The search stops at the first parent whose component list holds a subarea with
                // the same ID as compData.
                for ( int i = 0; i < columnArray.size() && !found; ++i )
                {
                    subAreaParent = columnArray.getAt( i ) as RrxSurfaceSubareaData;
                    if ( subAreaParent != null )
                        if (subAreaParent.ComponentData != null)
                            if (subAreaParent.ComponentData.Subareas.size() > 0)
                                for (int j = 0;
                                    j < subAreaParent.ComponentData.Subareas.size(); ++j )
                                {
                                    RrxSurfaceSubareaData subArea =
                                        subAreaParent.ComponentData.Subareas.getAt(j)
                                        as RrxSurfaceSubareaData;
                                    if (subArea != null )
                                        if ( subArea.ID == compData.ID )
                                        {
                                            found = true;
                                            break;
                                        }
                                }
                }

                if (subAreaParent == null)
                    return ResultStatus.kInvalidInput;

                // Without an Ignore property, or without children, the sum is left as it is and
                // kOk is returned.
                if ( property3 == null )
                    return ResultStatus.kOk;
                if ( subAreaParent.ComponentData == null )
                    return ResultStatus.kOk;
                if ( subAreaParent.ComponentData.Subareas.size() == 0 )
                    return ResultStatus.kOk;

                int currentRowIndex = mPropertyGrid.PropertyArrayArray.CurrentRow;

                for (int i = 0; i < subAreaParent.ComponentData.Subareas.size(); ++i)
                {
                    RrxSurfaceSubareaData tmpSubArea = subAreaParent.ComponentData.Subareas.getAt( i ) as RrxSurfaceSubareaData;
                    if (tmpSubArea == null)
                        continue;

                    mPropertyGrid.PropertyArrayArray.setCurrentRowById( tmpSubArea.getDataId(-1) );

                    // Example: children of 10 (positive), 3 (negative) and 2 (ignored) give a sum
                    // of 7. If the VOB value converts to false, that child also contributes
                    // nothing.
                    if (!(bool)property3.Value.ValueCurrent)
                    {
                        double area = tmpSubArea.Area;

                        area = tmpSubArea.SignPositive == YesNo.kYes
                            ? area : area * (-1.0);

                        if ( property2 != null )
                        {
                            bool calculationYesNo = RrxUiConvert.yesNoToBool(
                                property2.Value.ValueCurrent as string );

                            if ( calculationYesNo == true )
                                sumOfAreas += area;
                        }
                        else
                        {
                            sumOfAreas += area;
                        }
                    }
                }

                // The parent row is located by its data ID. If it is not in the grid, no cell is
                // written, but the current row is still restored.
                if ( mPropertyGrid.PropertyArrayArray.findDataId(
                     subAreaParent.getDataId(-1), ref foundIndex ) == true )
                {
                    mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex( foundIndex );

                    if ( parArr != null )
                    {
                        RrxPropertyBase property =
                            parArr.get(
                                RrxUiStringResources.
                                getString(
                                    RrxUiStringResources.
                                    EStrings.
                                    kSurfaceSubarea_PropArea)) as RrxPropertyBase;

                        if ( property != null )
                        {
                            string strNew = null;
                            // The sum is formatted by the shared unit converter before it goes
                            // into the Area cell.
                            RrxUtilDb.unitConverter.toString(
                                Jalranix.RrxEnums.Units.kLength, sumOfAreas, ref strNew );

                            property.setValueCurrent(strNew);
                        }
                    }
                }

                mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex( currentRowIndex );
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Sets the read-only state of the current row's cells from its subarea data and its Ignore
        /// checkbox. The Description, Materials, Sign, Area and VOB states come from
        /// getPropertyReadOnly, with the Ignore value as the last argument. The Number cell is
        /// always read-only. Nothing changes when the group or the Ignore property is absent.
        /// </summary>
        private void updateRow()
        {
            RrxPropertyArray parArr;
            RrxSurfaceSubareaData subAreaData;

            bool isManualSubarea = false;
            parArr = null;

            mPropertyGrid.PropertyArrayArray.getPropertyArray(
                ref parArr,
                RrxUiStringResources.
                    getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropGroup));

            // isManualSubarea receives the Ignore checkbox value; a kNotFound result skips all
            // updates.
            if ( parArr != null &&
                 RrxPropertyCheckBox.getPropertyValue(
                    ref isManualSubarea,
                    RrxUiStringResources.
                        getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropIgnore),
                    parArr) !=
                 ResultStatus.kNotFound )
            {
                subAreaData =
                    mPropertyGrid.PropertyArrayArray.getCurrentData(null) as
                        RrxSurfaceSubareaData;

                RrxPropertyTreeGrid rrxPropertyTreeGrid =
                    parArr.get(
                        RrxUiStringResources.
                            getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription))
                        as RrxPropertyTreeGrid;
                if ( rrxPropertyTreeGrid != null)
                    mPropertyGrid.setStatus(
                        rrxPropertyTreeGrid,
                        PropertyStatus.kUiReadOnly,
                        subAreaData.getPropertyReadOnly(
                            RrxSurfaceBaseData.EProperty.kDescription,
                            true,
                            isManualSubarea) );

                RrxPropertyStringButton rrxPropertyStringButton =
                    parArr.
                    get(
                        RrxUiStringResources.
                            getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropMaterials))
                        as RrxPropertyStringButton;
                if (rrxPropertyStringButton != null)
                    mPropertyGrid.setStatus(
                        rrxPropertyStringButton,
                        PropertyStatus.kUiReadOnly,
                        subAreaData.getPropertyReadOnly(
                            RrxSurfaceBaseData.EProperty.kMaterials, true, isManualSubarea ));

                RrxPropertyStringList rrxPropertyStringList =
                    parArr.
                    get(
                        RrxUiStringResources.
                            getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign))
                        as RrxPropertyStringList;
                if ((rrxPropertyStringList != null) )
                    mPropertyGrid.setStatus(
                        rrxPropertyStringList,
                        PropertyStatus.kUiReadOnly,
                        subAreaData.getPropertyReadOnly(
                            RrxSurfaceBaseData.EProperty.kSign, true, isManualSubarea) );

                RrxPropertyFloat rrxPropertyFloat =
                    parArr.
                    get(
                        RrxUiStringResources.
                            getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropArea))
                        as RrxPropertyFloat;
                if ((rrxPropertyFloat != null))
                    mPropertyGrid.setStatus(
                        rrxPropertyFloat,
                        PropertyStatus.kUiReadOnly,
                        subAreaData.getPropertyReadOnly(
                            RrxSurfaceBaseData.EProperty.kArea, true, isManualSubarea) );

                RrxPropertyStringList vobProperty =
                    parArr.
                    get(
                        RrxUiStringResources.
                            getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropCalculationVOB))
                        as RrxPropertyStringList;
                if (vobProperty != null)
                    mPropertyGrid.setStatus(
                        vobProperty,
                        PropertyStatus.kUiReadOnly,
                        subAreaData.getPropertyReadOnly(
                            RrxSurfaceBaseData.EProperty.kCalculationVOB, true,
                            isManualSubarea) );

                RrxPropertyInteger rrxPropertyInteger =
                    parArr.
                    get(
                        RrxUiStringResources.
                            getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropNumber))
                        as RrxPropertyInteger;
                if (rrxPropertyInteger != null)
                    mPropertyGrid.setStatus(
                        rrxPropertyInteger,
                        PropertyStatus.kUiReadOnly,
                        true );
            }
        }

        #region Data methods

        /// <summary>
        /// Writes the grid into dataArray. Then, for each row deleted in the grid, the row is
        /// removed from the first component list in dataArray that contains it, so parent rows no
        /// longer list deleted children. The grid's status is returned whether or not anything was
        /// pruned.
        /// </summary>
        private ResultStatus getDlgData(RrxArray dataArray)
        {
            int index = 0;

            ResultStatus resStatus =
                mPropertyGrid.PropertyArrayArray.getDataFromDialog( dataArray );

            // Removed rows are walked from last to first. Each removal stops at the first parent
            // that contained the row.
            for (int i = mPropertyGrid.PropertyArrayArray.DataInfoRemovedArray.size() - 1; i >= 0; --i)
            {
                RrxPropertyDataInfo rrxPropertyDataInfo =
                    mPropertyGrid.PropertyArrayArray.DataInfoRemovedArray.getAt(i)
                    as RrxPropertyDataInfo;

                if (rrxPropertyDataInfo != null)
                {
                    RrxSurfaceSubareaData surfaceForDeletion =
                        rrxPropertyDataInfo.Data as RrxSurfaceSubareaData;
                    if (surfaceForDeletion != null)
                    {
                        for (int j = 0; j < dataArray.size(); ++j)
                        {
                            RrxSurfaceSubareaData subSurface =
                                dataArray.getAt( j ) as RrxSurfaceSubareaData;
                            if (subSurface != null)
                                if (subSurface.ComponentData != null)
                                    if (subSurface.ComponentData.Subareas != null)
                                        if (subSurface.ComponentData.Subareas.find(
                                            surfaceForDeletion, ref index ) )
                                        {
                                            subSurface.ComponentData.Subareas.removeAt( index );
                                            break;
                                        }
                        }
                    }
                }
            }
            return resStatus;
        }

        /// <summary>
        /// Runs the sync-and-prune step only for its effect on the rows; the filled array is
        /// disposed on return.
        /// </summary>
        private ResultStatus getDlgData()
        {
            using ( RrxArray dataArray = new RrxArray( false, false, -1 ) )
            {
                return getDlgData( dataArray );
            }
        }


        /// <summary>
        /// The highlight button is enabled exactly when mData holds at least one row. Passing true
        /// also clears the grid and rebuilds it from mData. mData is assumed to be an RrxArray
        /// here.
        /// </summary>
        void updateGrid( bool reInitTheGrid )
        {
            if ((mData as RrxArray).size() > 0)
                btnSubareasHighlight.Enabled = true;
            else
                btnSubareasHighlight.Enabled = false;

            if (reInitTheGrid == true)
            {
                RrxArray array = mData as RrxArray;
                mPropertyGrid.clear();
                mPropertyGrid.init( array );
            }
        }
        #endregion


        #endregion

        #region UI event handling

        /// <summary>
        /// Element selection: sets the mode flag, then hands over to the base selection.
        /// </summary>
        private void btnAddSubareas_Click(object sender, EventArgs e)
        {
            mSelectElements = true;
            base.startSelection();
        }

        /// <summary>
        /// Face selection: same as above with the mode flag set to false.
        /// </summary>
        private void btnAddSubfaces_Click(object sender, EventArgs e)
        {
            mSelectElements = false;
            base.startSelection();
        }

        /// <summary>
        /// Highlight requires both the grid's permission for the command and at least one
        /// non-numerical selected row.
        /// </summary>
        private void btnSubareasHighlight_Click(object sender, EventArgs e)
        {
            if (mPropertyGrid.canRunMenuCommand(MenuItems.kHighlight, true))
                if (canMakeHighlight( true ))
                    base.startHighlight();
        }

        /// <summary>
        /// The toolbar buttons route through the grid's menu handling with the same MenuItems
        /// values that onPropertyEvent dispatches on, so a button and its menu item behave the
        /// same.
        /// </summary>
        private void mBtnExpandeAll_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
            if (rrxUiPropertyTreeGridView != null)
                rrxUiPropertyTreeGridView.OnMenuItemClick( MenuItems.kExpandAll );
        }

        private void mBtnCollapseAll_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
            if (rrxUiPropertyTreeGridView != null)
                rrxUiPropertyTreeGridView.OnMenuItemClick( MenuItems.kCollapseAll );
        }

        private void mBtnDelMatOverride_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
            if (rrxUiPropertyTreeGridView != null)
                rrxUiPropertyTreeGridView.OnMenuItemClick( MenuItems.kDeleteOverrides );

        }

        private void mBtnDelRow_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
            if (rrxUiPropertyTreeGridView != null)
                rrxUiPropertyTreeGridView.OnMenuItemClick( MenuItems.kDelete );
        }

        private void mBtnAddRow_Click(object sender, EventArgs e)
        {
            RrxUiPropertyTreeGridView rrxUiPropertyTreeGridView = mPropertyGrid;
            if (rrxUiPropertyTreeGridView != null)
                rrxUiPropertyTreeGridView.OnMenuItemClick( MenuItems.kAdd );
        }

        /// <summary>
        /// result holds the rows chosen for deletion, and this method edits that array in place.
        /// Manual rows stay in it and their component subareas are appended, so deleting a parent
        /// also deletes its children. Automatic and "by object main" rows are taken out and cannot
        /// be deleted. When automatic rows were involved, "by object" parents whose children are
        /// all selected are added too, and the rest get their quantity-ID text updated.
        /// </summary>
        private void doDeleteRows(ref Object result)
        {
            int foundIndex = 0;

            RrxArray columnArray = result as RrxArray;
            RrxDataManagers.RrxResourceManager resourceManager =
                RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );

            if (resourceManager != null)
            {
                bool hasManual = false;
                bool isNotTootheSelectionCeiling = false;
                bool needToRefreshPropertyGrid = false;

                if (columnArray != null && columnArray.size() > 0)
                {
                    // The loop runs backwards, so removing the current entry is safe and appended
                    // children are never visited again.
                    for (int i = columnArray.size() - 1; i >= 0; --i)
                    {
                        RrxSurfaceSubareaData subArea2 = columnArray.getAt( i )
                            as RrxSurfaceSubareaData;

                        if (subArea2 != null)
                        {
                            // A row counts as manual when it is not automatic and not "by object
                            // main".
                            if (subArea2.IsAutomatic == false &&
                                subArea2.Type != SurfaceType.kSubAreaByObjectMain)
                            {
                                hasManual = true;
                            }
                            else
                            {
                                // The flag turns true once any "by object main" row is met and
                                // then stays true.
                                isNotTootheSelectionCeiling =
                                    subArea2.Type != SurfaceType.kSubAreaByObjectMain
                                    ? isNotTootheSelectionCeiling : true;

                                // Non-manual rows are taken out of the array. Until a manual row
                                // has been seen, the loop moves straight on to the next entry.
                                columnArray.remove( subArea2 );

                                if (!hasManual)
                                    continue;
                            }

                            // Automatic rows are never expanded; they only cause the parent rows
                            // to be rechecked after the loop.
                            if (subArea2.Type == SurfaceType.kSubAreaAutomatic)
                            {
                                needToRefreshPropertyGrid = true;
                                continue;
                            }

                            if (subArea2.ComponentData != null)
                            {
                                if (subArea2.ComponentData.Subareas != null)
                                {
                                    for (int index2 = 0;
                                        index2 < subArea2.ComponentData.Subareas.size();
                                        ++index2)
                                    {
                                        object rrxObject =
                                            subArea2.ComponentData.Subareas.getAt(index2);
                                        if (rrxObject != null)
                                        {
                                            RrxSurfaceSubareaData subArea3 =
                                                rrxObject as RrxSurfaceSubareaData;
                                            if (subArea3 != null)
                                                columnArray.add(subArea3);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Parent rows are checked against the delete list. Each parent drops the
                    // quantity IDs of its children that are being deleted. A parent whose children
                    // are all being deleted is added to the list itself; otherwise its ID cell
                    // shows the remaining IDs.
                    if (needToRefreshPropertyGrid)
                    {
                        RrxArray facesDataArray =
                            mData as RrxArray;

                        if (facesDataArray == null)
                            return;

                        // The grid is written into mData first, so the parents' component lists
                        // match what the grid shows.
                        mPropertyGrid.PropertyArrayArray.getDataFromDialog(
                            facesDataArray );

                        RrxPropertyArray parArr =
                            (mPropertyGrid.PropertyArrayArray.
                                getAt(0) as RrxPropertyArray);

                        string quantityIds;

                        // The loop below moves the current row to update ID cells, so the original
                        // row is saved here and restored after the loop.
                        int currentRowIndex =
                            mPropertyGrid.PropertyArrayArray.CurrentRow;

                        for (int index = facesDataArray.size() - 1; index >= 0; --index)
                        {
                            var subAreaParent =
                                facesDataArray.getAt( index )
                                    as RrxSurfaceSubareaData;

                            if ( subAreaParent == null ||
                                 subAreaParent.Type != SurfaceType.kSubAreaByObject)
                                continue;

                            bool deleted = true;

                            for ( int i = 0;
                                  i < subAreaParent.ComponentData.Subareas.size();
                                  ++i )
                            {
                                object rrxObject =
                                    subAreaParent.ComponentData.Subareas.getAt(i);
                                if ( rrxObject != null )
                                {
                                    RrxSurfaceSubareaData subArea =
                                        rrxObject as RrxSurfaceSubareaData;
                                    if ( subArea != null )
                                        if ( columnArray.find( subArea, ref foundIndex ) == false )
                                        {
                                            deleted = false;
                                        }
                                        else
                                        {
                                            // remove the quantities belonging to deleted subareas
                                            foreach ( int qid in subArea.QuantityIds )
                                            {
                                                subAreaParent.QuantityIds.Remove( qid );
                                            }
                                        }
                                }
                            }

                            // Example: a parent with children A and B where only A is selected
                            // keeps B, loses A's quantity IDs and has its ID cell rewritten. If
                            // both are selected, the parent is deleted too.
                            if ( deleted == true )
                                // all of its subareas are deleted,
                                // so the subarea itself is deleted too
                                columnArray.add( subAreaParent );
                            else
                            {
                                // refreshing PropertyGrid in case of deletion of
                                // only some of the subareas of a subarea

                                if ( parArr != null )
                                {
                                    RrxPropertyBase property1 =
                                        parArr.get(
                                            RrxUiStringResources.getString(
                                                RrxUiStringResources.EStrings.kSurface_PropId))
                                            as RrxPropertyBase;

                                    // only if we have found it in grid
                                    if (property1 != null)
                                    {
                                        // The row is looked up by ID here, while other places look
                                        // it up by getDataId(-1).
                                        mPropertyGrid.PropertyArrayArray.
                                            setCurrentRowById(
                                                subAreaParent.ID );

                                        quantityIds = RrxSurfaceBaseData.quantityIdsToString(
                                                subAreaParent.QuantityIds);

                                        property1.setValueCurrent(quantityIds);
                                    }
                                }
                            }
                         }

                        mPropertyGrid.PropertyArrayArray.
                            setCurrentRowByIndex(currentRowIndex);
                    }

                    // When a manual row was found, the method returns without a message and the
                    // grid deletes whatever remains in result.
                    if (hasManual == true)
                        return;

                    // When only "by object main" rows blocked the deletion, the message explains
                    // that they cannot be deleted.
                    if (isNotTootheSelectionCeiling == true)
                    {
                        RrxUiManager.instance().showTaskDialog_Instruction(
                            RrxUiManager.instance().getCurrentDialog(),
                            resourceManager.getString("TaskDialog_Title_CannotDeleteQuantitySubArea"),
                            resourceManager.getString("TaskDialog_CannotDeleteByElementMain"),
                            TaskDialogButtons.kOk);
                        return;
                    }
                }

                // Shown when result was null or empty, or when the selection held only automatic
                // rows.
                RrxUiManager.instance().showTaskDialog_Instruction(
                    RrxUiManager.instance().getCurrentDialog(),
                    resourceManager.getString("TaskDialog_Title_CannotDeleteQuantitySubArea"),
                    resourceManager.getString("TaskDialog_CannotDeleteAutomaticQuantity"),
                    TaskDialogButtons.kOk);
            }
        }

        /// <summary>
        /// Resets material overrides on the selected rows and shows the reset material names in
        /// each row's Materials cell. Face rows lose their override flag. Subarea rows reset their
        /// materials. Automatic-main and "by object main" subareas also reset their parent face and
        /// push its materials down to that face's subareas. Rows not found in the grid are skipped,
        /// and the current row is restored at the end.
        /// </summary>
        private void doDeleteMaterialOverrides(ref Object result)
        {
            int foundIndex = 0;
            int test = 0;

            using (RrxArray faceArray = new RrxArray())
            {
                RrxSurfaceSubareaData subArea;

                RrxArray selectedFaces = result as RrxArray;
                RrxPropertyArray parArr =
                    (mPropertyGrid.PropertyArrayArray.getAt(0) as RrxPropertyArray);
                RrxPropertyBase property = null;
                string materialResetString;

                using (RrxPropertyParameters args = new RrxPropertyParameters())
                {
                    // result is passed as the selection source, the argument that other callers
                    // fill with the grid's DataInfoArray.
                    mPropertyGrid.getSelectedData(selectedFaces, faceArray);
                    if (parArr != null)
                        property =
                            parArr.get(RrxUiStringResources.getString(
                            RrxUiStringResources.EStrings.kSurface_PropMaterials)) as
                            RrxPropertyBase;
                    // Without a Materials property in the current row layout there is nothing to
                    // display, so the method returns.
                    if (property == null)
                        return;

                    materialResetString = null;

                    int currentRowIndex =
                        mPropertyGrid.PropertyArrayArray.CurrentRow;

                    // Each selected row is made current before its material names are read, so the
                    // cell written below belongs to that row.
                    for (int i = faceArray.size() - 1; i >= 0; --i)
                    {
                        RrxFaceData faceData = faceArray.getAt( i ) as RrxFaceData;

                        if (faceData != null)
                        {
                            faceData.HasMaterialsDataOverride = false;

                            if (!mPropertyGrid.PropertyArrayArray.
                                findDataId(
                                    faceData.getDataId(-1),
                                    ref foundIndex))
                                continue; // not found in grid

                            mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex(foundIndex);
                            // The face's material names after the override flag is cleared become
                            // the text written into its cell.
                            faceData.getMaterialNames(ref materialResetString);
                        }
                        else
                        {
                            subArea = faceArray.getAt( i ) as
                                RrxSurfaceSubareaData;
                            if (subArea == null)
                                continue;

                            if (!mPropertyGrid.PropertyArrayArray.
                                findDataId(
                                    subArea.getDataId(-1),
                                    ref foundIndex))
                                continue; // not found in grid

                            mPropertyGrid.PropertyArrayArray.
                                setCurrentRowByIndex(foundIndex);
                            subArea.resetMaterials();
                            subArea.getMaterialNames(ref materialResetString);

                            bool needParentResetMaterials = false;
                            if (subArea.Type == SurfaceType.kSubAreaAutomaticMain ||
                                subArea.Type == SurfaceType.kSubAreaByObjectMain)
                                needParentResetMaterials = true;
                            if (subArea.Type != SurfaceType.kSubAreaByObjectMain)
                                test = -1;

                            if (needParentResetMaterials == true)
                            {
                                faceData = subArea.ParentData;
                                if (faceData != null)
                                {
                                    faceData.resetMaterials();
                                    faceData.setMaterialsToSubAreas();
                                }
                            }
                        }

                        // The reset text is written with the modified flag cleared, so the cell
                        // shows the restored materials as unchanged.
                        args.Value = materialResetString;
                        mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex(foundIndex);
                        property.Value[PropertyStatus.kModified] = false;
                        property.setValue(args);

                        if (test >= 0)
                        {
                            mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex(test);
                            property.Value[PropertyStatus.kModified] = false;
                            property.setValue(args);
                        }
                    }

                    mPropertyGrid.PropertyArrayArray.setCurrentRowByIndex(currentRowIndex);
                }
            }
        }

        /// <summary>
        /// Adds an empty numerical subarea row for the parent material type, with zero area and
        /// zero dimensions and the current row's description property. The new subarea is returned
        /// through result. When its owning room and surface are found, the surface element is
        /// recorded, a quantity ID is created and flushed, and the transaction is committed. The
        /// grid is not rebuilt here.
        /// </summary>
        void doAddItem(ref object result)
        {
            RrxSurfaceSubareaData columnA;
            RrxArray columnD = mData as RrxArray;
            if (columnD != null)
            {
                // The description property is looked up by name within the subarea group of the
                // grid's properties.
                RrxPropertyString descrSubArea =
                    mPropertyGrid.PropertyArrayArray.
                        getPropertyByName(
                            RrxUiStringResources.
                                getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription),
                            RrxUiStringResources.
                                getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropGroup))
                        as RrxPropertyString;

                // Walls use the wall-face creator; floors and slabs use the slab-face routine. For
                // any other material type nothing is created and result keeps its previous value.
                switch (mParentMaterialType)
                {
                case MaterialType.kWall:
                    RrxWallSurfaceSubareaData wallSubArea = null;
                    RrxWallFaceData.createSubarea(
                        columnD, null, null, null,
                        SurfaceType.kSubAreaNumerical, 0, 0, 0,
                        YesNo.kNo, descrSubArea, null, ref wallSubArea);
                    result = wallSubArea;
                    break;

                case MaterialType.kFloor:
                    RrxFloorSlabSurfaceSubareaData floorSubArea = null;
                    RrxSlabFaceData.addSubarea(
                        columnD, null, null, null,
                        SurfaceType.kSubAreaNumerical, 0, 0, 0, 0,
                        YesNo.kNo, descrSubArea, null, ref floorSubArea);

                    result = floorSubArea;
                    break;

                case MaterialType.kSlab:
                    RrxFloorSlabSurfaceSubareaData ceilingSubArea = null;
                    RrxSlabFaceData.addSubarea(
                        columnD, null, null, null,
                        SurfaceType.kSubAreaNumerical, 0, 0, 0, 0,
                        YesNo.kNo, descrSubArea, null, ref ceilingSubArea);

                    result = ceilingSubArea;
                    break;

                default:
                    break;
                }

                Object resultObj = result;
                if (resultObj != null)
                {
                    columnA = resultObj as RrxSurfaceSubareaData;

                    if (columnA != null)
                    {
                        RrxRoomQuantityData rrxRoomQuantityData =
                            columnA.getOwnerRoomQuantityData();

                        RrxSurfaceData surface =
                            columnA.getOwnerSurfaceData();

                        RrxQuantityIdData quantityIdData = null;

                        List<int> newQids = new List<int>();

                        if (rrxRoomQuantityData != null &&
                            surface != null)
                        {
                            // The surface's element is attached to the new row so the quantity ID
                            // below ties the row, that element and the room together.
                            columnA.Elements.add(surface.Element);

                            // The ID is created only on kOk with a non-null ID object. It is then
                            // added to the row, its tag data is flushed and the transaction is
                            // committed.
                            if (RrxQuantityIdManager.instance().createQuantityId(
                                    columnA.ID,
                                    surface.Element,
                                    rrxRoomQuantityData.Room,
                                    ref quantityIdData) == ResultStatus.kOk)
                            {
                                if (quantityIdData != null)
                                {
                                    columnA.QuantityIds.Add(quantityIdData.Id);
                                    newQids.Add(quantityIdData.Id);

                                    RrxQuantityIdManager.instance().flushTagData(newQids);

                                    RrxUtil.transactionComitAndNew(
                                        RrxUiCmnStringResources.getTransactionName("TransactionRoombookCalculations"));

                                }
                            }
                        }
                    }

                    // Passing false only refreshes the highlight button's enabled state; the grid
                    // rows themselves are left as they are.
                    updateGrid( false );
                }
            }
         }
        #endregion
    }
}

#pragma warning restore 1591
