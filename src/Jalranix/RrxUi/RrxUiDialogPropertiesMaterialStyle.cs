/*
 * Edits the material style dictionary. Most of the dialog work is handed to an embedded
 * RrxUiDialogPropertiesData helper, which calls back into this class through the
 * RrxIDataPropertiesEditor methods. setDataToDialog loads the dictionary into mData, fills the
 * helper and then runs updateButtonStates, which switches each group's materials property between
 * its "_ByElement_" and "_Custom_" variants to match the material source. Editing the custom
 * materials value opens an element selection subdialog from startSubdialog, and subdialogClosed
 * writes the chosen material names back into the remembered button property. The rename and delete
 * events use pre-click hooks: rooms using a style are collected before a rename and relabelled
 * after it, and a delete is refused while the style is applied to rooms.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;

using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
    public partial class RrxUiDialogPropertiesMaterialStyle : RrxUiDialog, RrxIDataPropertiesEditor
    {
        #region Constructor

        /// <summary>
        /// The dialog edits the material style dictionary through its properties data editor; if setup
        /// throws, the partly built form is disposed before the exception is rethrown.
        /// </summary>
        public RrxUiDialogPropertiesMaterialStyle(RrxIFormatQuantityData prompt)
            : base("PropertiesMaterialStyle", prompt)
        {
            try
            {
                // The designer controls must exist before setDialogControls runs, because the
                // helper receives them as references.
                InitializeComponent();
                // The same instance is passed twice: once as the owning dialog and once as the
                // editor that receives the data and property callbacks.
                dlgPropsData = new RrxUiDialogPropertiesData(this, this);
                dlgPropsData.setDialogControls(OK, Cancel, Help, mComboBoxFamily, mComboBoxType,
                                               mButtonLoad, mButtonDuplicate, mButtonRename, mButtonDelete,
                                               mDataGridView);
            }
            catch
            {
                // Dispose(true) runs the designer's Dispose. It disposes the base form and then
                // mRooms and mMaterials, even if an earlier dispose throws. The bare throw
                // rethrows the original exception with its stack unchanged.
                Dispose(true);
                throw;
            }
        }

        #endregion

        #region Implementation

        //===========================================================
        //==                                                       ==
        //== Virtual methods that need to be overriden as required ==
        //==                                                       ==
        //===========================================================

        #region Virtual Methods

        #region RrxUiDialog

        #region Event Handling

        public override void subdialogClosed( RrxUiDialog dlg, DialogResult res )
        {
            // mPropertyButton is set only when startSubdialog opened the materials selection. If
            // it is null, the subdialog is not one this class started, and nothing is done.
            if( mPropertyButton != null )
            {
                RrxResourceManager rrxResManMat = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
                if( rrxResManMat != null )
                {
                    // When the subdialog is cancelled, the property value is left as it is, but
                    // the state below is still cleared.
                    if( res == DialogResult.OK )
                    {
                        RrxElementIdArray materials = mDialogMaterialsSelection.Data as RrxElementIdArray;
                        if( materials != null )
                        {
                            // mMaterials still holds the selection that startSubdialog parsed from
                            // the property before the subdialog opened. The value is rewritten
                            // only when the user actually changed it.
                            if( mMaterials.CompareTo( materials ) != 0 )
                            {
                                string materialNames = materials.toString();
                                if( string.IsNullOrEmpty( materialNames ) )
                                {
                                    // An empty selection shows the localized "not available" text
                                    // instead of a blank property value.
                                    materialNames = rrxResManMat.getString( "Str_Material_NotAvailable" );
                                }
                                mPropertyButton.setValueCurrent( materialNames );
                            }
                        }
                    }
                    // Invalidate dialogs and objects.
                    mDialogMaterialsSelection = null;
                    mPropertyButton           = null;
                    mPropertyMultiple         = null;
                    // The field is copied to a local first, and the null check and call both use
                    // that copy.
                    RrxUiDialogPropertiesData dataDlg = dlgPropsData;
                    if( dataDlg != null )
                    {
                        // The helper is notified last, after this dialog's own subdialog state has
                        // been reset.
                        dataDlg.subdialogClosed( dlg, res );
                    }
                }
            }
        }

        #endregion // Event Handling

        #region Data Handling

        public override void setDataToDialog()
        {
            // Set default dialog data.
            RrxDictionaryBaseData dataDefault = RrxDictionaryManager.instance().getDictionary( "DACH_DICTIONARY_RBI_MATERIAL_STYLE" );
            // If the dictionary is not registered, mData keeps whatever value it already had.
            if( dataDefault != null )
            {
                mData = dataDefault;
            }

            // Set data to embedded properties editor.
            RrxResourceManager rrxResMan = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
            RrxUiDialogPropertiesData dataDlg = dlgPropsData;
            // Without the resource manager or the helper, the helper is not filled, but the button
            // states are still updated.
            if( ( rrxResMan != null ) && ( dataDlg != null ) )
            {
                // Specified family name will be set to the property view title.
                dataDlg.FamilyName = rrxResMan.getString( "Rmq_MaterialType_Dlg_FamilyName" );
                // FamilyName is assigned before the data is pushed, so the property view title
                // uses it when the helper fills the controls.
                dataDlg.setDataToDialog();
            }
            // This runs after the controls are filled, so the materials variants match the loaded
            // sources.
            updateButtonStates();
        }

        public override void getDataFromDialog()
        {
            // When no helper exists, nothing is read back, and mData keeps its previous contents.
            RrxUiDialogPropertiesData dataDlg = dlgPropsData;
            if( dataDlg != null )
            {
                dataDlg.getDataFromDialog();
            }
        }

        #endregion // Data Handling

        #region Dialog Handling

        public override void dialogShown()
        {
            RrxUiDialogPropertiesData dataDlg = dlgPropsData;
            if( dataDlg != null )
            {
                // Only the helper reacts to the dialog being shown.
                dataDlg.dialogShown();
            }
        }

        #endregion // Dialog Handling

        #region Help Handling

        public virtual void getHelpPage( ref string helpFileName, ref string helpPage )
        {
            RrxResourceManager rrxResMan = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
            // If the resource manager is missing, both ref arguments keep the caller's values.
            if( rrxResMan != null )
            {
                string fileName = rrxResMan.getString( "Help_FileName" );
                helpFileName    = fileName;
                // helpPage is assigned only when a help file name exists. With a null file name,
                // helpFileName becomes null and helpPage is left unchanged.
                if( fileName != null )
                {
                    string helpFile = rrxResMan.getString( "Help_MaterialType" );
                    helpPage        = helpFile;
                }
            }
        }

        #endregion // Help Handling

        #region Window State Handling

        public override void addControlsToWindowState()
        {
            RrxUiDialogPropertiesData dataDlg = dlgPropsData;
            if( dataDlg != null )
            {
                // Control state persistence is handled entirely by the helper.
                dataDlg.addControlsToWindowState();
            }
        }

        #endregion // Window State Handling

        #endregion // RrxUiDialog

        #region Dialog Editor

        public virtual ResultStatus getCurrentData( ref RrxIDataProperties data )
        {
            RrxUiDialogPropertiesData dataDlg = dlgPropsData;
            if( dataDlg != null )
            {
                // Without a helper, kOk is returned and data is left as passed in.
                return dataDlg.getCurrentData( ref data );
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus startSubdialog( object value )
        {
            // Declared outside the try so that the finally block can dispose it on every exit
            // path, including the early returns.
            RrxElementIdArray materials =  null;
            try
            {
                mPropertyMultiple = value as RrxPropertyMultiple;
                if( mPropertyMultiple != null )
                {
                    mPropertyButton = mPropertyMultiple.CurrentProperty as RrxPropertyStringButton;
                    if( mPropertyButton != null )
                    {
                        // Only the "_Custom_" variant of the materials property opens the
                        // selection. Every other property, or variant, falls through to kOk
                        // without showing a dialog.
                        if( ( mPropertyMultiple.Name == RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropMaterials ) ) &&
                                ( mPropertyButton.Name == "_Custom_" ) )
                        {
                            RrxResourceManager resManMat = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
                            RrxResourceManager resManCmd = RrxResourceManagerProvider.getResourceManager( Modules.kRrxBase );
                            if( resManMat == null )
                            {
                                // A missing resource module reports kNotSet, and no subdialog is
                                // opened.
                                return ResultStatus.kNotSet;
                            }
                            if( resManCmd == null )
                            {
                                return ResultStatus.kNotSet;
                            }
                            materials = new RrxElementIdArray();
                            string title;
                            string titleAll;
                            string titleSelection;
                            string helpFileName;
                            string helpPage;
                            title          = resManMat.getString( "Dialog_MaterialSelection_Title" );
                            titleAll       = resManMat.getString( "Dialog_MaterialSelection_TitleAll" );
                            titleSelection = resManMat.getString( "Dialog_MaterialSelection_TitleSelection" );
                            helpFileName   = resManMat.getString( "Help_FileName" );
                            // The help page name comes from the base module's resources, while the
                            // file name and titles come from the room book module.
                            helpPage       = resManCmd.getString( "Help_MaterialSelection" );
                            mDialogMaterialsSelection = new RrxUiDialogElementSelection( RrxPrompt.mDefaultData, title, titleAll, titleSelection, helpFileName, helpPage );
                            if( mDialogMaterialsSelection != null )
                            {
                                // The user can select at most 10 materials.
                                mDialogMaterialsSelection.MaxItems = 10;
                                // mMaterials is cleared and refilled from the property's current
                                // name string. subdialogClosed later compares the new selection
                                // against this baseline.
                                mMaterials.Clear();
                                RrxMaterialsManager.instance().convertMaterialNamesToElementArray( mPropertyButton.Value.ValueCurrent as string, mMaterials );
                                // The status of copying the parsed ids into the array handed to
                                // the subdialog becomes the return value.
                                ResultStatus result = materials.add( mMaterials );
                                mDialogMaterialsSelection.Data = materials;
                                mDialogMaterialsSelection.showDialog();
                                return result;
                            }
                            return ResultStatus.kNotSet;
                        }
                    }
                }
                return ResultStatus.kOk;
            }
            finally
            {
                if( materials != null )
                {
                    materials.Dispose();
                    materials = null;
                }
            }
        }

        public virtual ResultStatus onPropertyEvent( Control ctrl, object obj, PropertyEvent propEvent, ref object result )
        {
            // Events that are not listed fall through to the default case and return kOk.
            switch( propEvent )
            {
                case PropertyEvent.kPropertyModified:
                    {
                        RrxPropertyBase prop = obj as RrxPropertyBase;
                        if( prop == null )
                        {
                            return ResultStatus.kNotSet;
                        }
                        // Only a change of the source property affects which materials variant is
                        // active, so other modified properties are ignored.
                        if( RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropSource ) == prop.Name )
                        {
                            updateButtonStates();
                        }
                    }
                    break;

                // Changing the family or type, duplicating, or deleting can all load different
                // data, so the variants are resynchronized.
                case PropertyEvent.kPropertyDialogComboBoxFamilyChanged:
                case PropertyEvent.kPropertyDialogComboBoxTypeChanged:
                case PropertyEvent.kPropertyDialogButtonDuplicateClick:
                case PropertyEvent.kPropertyDialogButtonDeleteClick:
                    updateButtonStates();
                    break;

                case PropertyEvent.kPropertyDialogButtonRenameClick:
                    {
                        // result carries the type name as a string, and the style key is built as
                        // "family : type". For example, family "Standard" and type "B" give
                        // "Standard : B".
                        string familyTypeName = result as string;
                        string family         = mComboBoxFamily.Text;
                        string materialStyle  = string.Format( "{0} : {1}", family, familyTypeName );
                        // Every room gathered in the BeforeRename step gets the rebuilt style
                        // name. If the name is empty or no rooms were found, nothing is written.
                        if( ( !string.IsNullOrEmpty( familyTypeName ) ) && ( mRooms.Size > 0 ) )
                        {
                            foreach( Element el in mRooms )
                            {
                                RrxMaterialsManager.instance().setMaterialStyleNameToRoom( el, materialStyle );
                            }
                        }
                    }
                    break;

                case PropertyEvent.kPropertyDialogButtonClick_BeforeRename:
                    {
                        // The list is cleared first, so rooms from an earlier rename are never
                        // relabelled again.
                        mRooms.Clear();
                        string familyTypeName = result as string;
                        string family         = mComboBoxFamily.Text;
                        string materialStyle  = string.Format( "{0} : {1}", family, familyTypeName );
                        if( !string.IsNullOrEmpty( familyTypeName ) )
                        {
                            // Get all the rooms which use a material style that has been modified.
                            RrxMaterialsManager.instance().getAllRoomsWithMaterialStyle( mRooms, materialStyle );
                        }
                    }
                    break;

                case PropertyEvent.kPropertyDialogButtonClick_BeforeDelete:
                    {
                        // The style key uses the names currently shown in the family and type
                        // combo boxes.
                        string typeName      = mComboBoxType.Text;
                        string familyName    = mComboBoxFamily.Text;
                        string materialStyle = string.Format( "{0} : {1}", familyName, typeName );
                        // A style that is still used by rooms cannot be deleted.
                        if( RrxMaterialsManager.instance().isMaterialStyleApplied( materialStyle ) == true )
                        {
                            RrxResourceManager resMan = RrxResourceManagerProvider.getResourceManager( Modules.kRoomBookInternational );
                            if( resMan == null )
                            {
                                // Without resources for the warning text, kNotSet is returned, and
                                // no warning is shown.
                                return ResultStatus.kNotSet;
                            }
                            string title        = resMan.getString( "TaskDialog_Title_MaterialAlreadyApplied" );
                            string instructions = resMan.getString( "TaskDialog_Instr_MaterialAlreadyApplied" );
                            // Display warning dialog on not allowed removing a Material Style which is already applied to rooms.
                            RrxUiManager.instance().showTaskDialog_Instruction( RrxUiManager.instance().getCurrentDialog(), title, instructions, TaskDialogButtons.kOk );
                            // kTransactionAborted is returned instead of kOk after the warning,
                            // signalling that the delete must not go ahead.
                            return ResultStatus.kTransactionAborted;
                        }
                        else
                        {
                            updateButtonStates();
                        }
                    }
                    break;

                default:
                    break;
            }
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getSubDataArray( RrxIDataProperties data, ref RrxArray dataArr )
        {
            // This editor supplies no sub-data array and always reports success.
            dataArr = null;
            return ResultStatus.kOk;
        }

        #endregion // Dialog Editor

        #endregion // Virtual Methods

        /// <summary>
        /// For each material group, a source of kCustom selects the "_Custom_" variant of the
        /// group's materials property, and any other source selects "_ByElement_". For example, a
        /// wall source of kCustom gives all = 0, which selects "_Custom_".
        /// </summary>
        protected void updateButtonStates()
        {
            // Request all changed values from dialog editor to data object.
            RrxIDataProperties currData = null;
            RrxPropertyArray propArr = null;
            RrxPropertyMultiple prop = null;
            // The grid's property array array is dereferenced directly, so the grid must already
            // hold one when this runs.
            RrxPropertyArrayArray propArrArr = mDataGridView.PropertyArrayArray;
            if( propArrArr.DataPropertyEditor != null )
            {
                // The editor's current, possibly unsaved, values are fetched, so the variants
                // follow the user's edits and not only the stored data.
                propArrArr.DataPropertyEditor.getCurrentData( ref currData );

                RrxMaterialStyleData data = currData as RrxMaterialStyleData;
                if( data != null )
                {
                    // Walls.
                    int all = ( data[MaterialType.kWall].Source == MaterialSource.kCustom ) ? 0 : 1;
                    propArrArr.getPropertyArray( ref propArr, RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropGroupWall ) );
                    if( propArr == null )
                    {
                        // A missing wall group ends the update, and the floor, ceiling and
                        // circumference groups are skipped as well.
                        return;
                    }
                    prop = propArr.get( RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropMaterials ) ) as RrxPropertyMultiple;
                    if( prop == null )
                    {
                        return;
                    }
                    if( all != 0 )
                    {
                        prop.setCurrentProperty( "_ByElement_" );
                    }
                    else
                    {
                        prop.setCurrentProperty( "_Custom_" );
                    }

                    // Floors.
                    all = ( data[MaterialType.kFloor].Source == MaterialSource.kCustom ) ? 0 : 1;
                    propArrArr.getPropertyArray( ref propArr, RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropGroupFloor ) );
                    if( propArr == null )
                    {
                        // A missing floor group or property likewise stops the update before the
                        // ceiling and circumference groups.
                        return;
                    }
                    prop = propArr.get( RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropMaterials ) ) as RrxPropertyMultiple;
                    if( prop == null )
                    {
                        return;
                    }
                    if( all != 0 )
                    {
                        prop.setCurrentProperty( "_ByElement_" );
                    }
                    else
                    {
                        prop.setCurrentProperty( "_Custom_" );
                    }

                    // Ceilings.
                    all = ( data[MaterialType.kSlab].Source == MaterialSource.kCustom ) ? 0 : 1;
                    // The ceiling group is driven by the kSlab entry of the style data.
                    propArrArr.getPropertyArray( ref propArr, RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropGroupCeiling ) );
                    if( propArr == null )
                    {
                        return;
                    }
                    prop = propArr.get( RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropMaterials ) ) as RrxPropertyMultiple;
                    if( prop == null )
                    {
                        return;
                    }
                    if( all != 0 )
                    {
                        prop.setCurrentProperty( "_ByElement_" );
                    }
                    else
                    {
                        prop.setCurrentProperty( "_Custom_" );
                    }

                    // Circumference.
                    all = ( data[MaterialType.kCircumference].Source == MaterialSource.kCustom ) ? 0 : 1;
                    propArrArr.getPropertyArray( ref propArr, RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropGroupRoomCircumference ) );
                    // The circumference group is optional. When it or its property is absent, the
                    // method simply ends without returning early.
                    if( propArr != null )
                    {
                        prop = propArr.get( RrxUiStringResources.getString( RrxUiStringResources.EStrings.kMaterialType_PropMaterials ) ) as RrxPropertyMultiple;
                        if( prop != null )
                        {
                            if( all != 0 )
                            {
                                prop.setCurrentProperty( "_ByElement_" );
                            }
                            else
                            {
                                prop.setCurrentProperty( "_Custom_" );
                            }
                        }
                    }
                }
            }
        }

        #region Data Members

        /// <summary>
        /// The embedded helper that owns the shared dialog logic. The constructor creates it once.
        /// </summary>
        private RrxUiDialogPropertiesData dlgPropsData;

        /// <summary>
        /// The selection subdialog currently open, if any. It is set in startSubdialog and cleared
        /// in subdialogClosed.
        /// </summary>
        private RrxUiDialogElementSelection mDialogMaterialsSelection;

        /// <summary>
        /// The property being edited through the subdialog. The two fields below are set in
        /// startSubdialog and reset together in subdialogClosed.
        /// </summary>
        private RrxPropertyStringButton mPropertyButton;
        private RrxPropertyMultiple     mPropertyMultiple;

        /// <summary>
        /// Holds the material ids parsed from the property before the subdialog opens. It is owned
        /// by this form and disposed in Dispose.
        /// </summary>
        private readonly RrxElementIdArray mMaterials = new RrxElementIdArray();

        /// <summary>
        /// Holds the rooms collected before a rename so they can receive the new style name. It is
        /// owned by this form and disposed in Dispose.
        /// </summary>
        private readonly ElementArray mRooms = new ElementArray();

        #endregion // Data Members

        #endregion // Implementation
    }
}
