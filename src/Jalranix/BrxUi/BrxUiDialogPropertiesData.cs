/*
 * Connects a property editing dialog's controls (a family combo box, a type combo box, Load,
 * Duplicate, Rename and Delete buttons, and a property list view) to the dialog's Data. That Data
 * is either a dictionary of named items or a single persistent data object, and the dictionary
 * case wins when both apply. setDialogControls must run first: it stores the controls and attaches
 * the handlers, and setDataToDialog does nothing while any control is missing. setDataToDialog
 * fills the combo boxes and shows one item's properties through setDictionaryDataToDialog. The
 * handlers write the current values back into the item named by msCurrentTypeName before they
 * switch, load, duplicate, rename or delete, so no edits are lost. mbEventsSuspended stops the
 * handlers from acting while the code itself is changing the controls, and the property events are
 * passed on to an external editor.
 */
using System;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.CyvivikUi;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Edits the properties of a dictionary item or of a persistent data object through a dialog,
    /// and passes property and button events on to another BrxIDataPropertiesEditor.
    /// </summary>
    public class BrxUiDialogPropertiesData : BrxIDataPropertiesEditor, IDisposable
    {
        protected CyvivikUiComboBoxExtended mDlgProp_ComboBoxFamily;    // Controls.
        protected CyvivikUiComboBoxExtended mDlgProp_ComboBoxType;      // Controls.
        protected Button mDlgProp_ButtonLoad;                       // Controls.
        protected Button mDlgProp_ButtonDuplicate;                  // Controls.
        protected Button mDlgProp_ButtonRename;                     // Controls.
        protected Button mDlgProp_ButtonDelete;                     // Controls.
        protected BrxUiPropertyListView mDlgProp_DataGridView;      // Controls.    
        /// <summary>
        /// When true, the Load button's Click handler is never attached, and setDataToDialog never
        /// enables the button.
        /// </summary>
        protected bool mbLoadBtnDisabled = false;                   // Controls.

        protected BrxDictionaryBaseData mDictionary;            // The Data.
        /// <summary>
        /// Name of the dictionary item now shown in the list view. It is the key used to save the
        /// view's values back, and it names the item that Duplicate, Rename and Delete act on.
        /// </summary>
        protected string msCurrentTypeName;                     // Helpers.
                                                                // Helpers.
        protected bool mbFirstDataSetToDialog = true;           // Helpers.
        /// <summary>
        /// Set only when the dialog's Data is not a dictionary but is a BrxIPersistency that also
        /// implements BrxIDataProperties.
        /// </summary>
        protected BrxIPersistency mPersistentData;              // Helpers.
                                                                // Helpers.
        protected bool mbEventsSuspended = false;               // Helpers.
        /// <summary>
        /// Only when this is true does addControlsToWindowState register the type combo box with
        /// the dialog's window state.
        /// </summary>
        protected bool mbAddControlToWindowState_ComboBoxType = false;	// Helpers.      
        /// <summary>
        /// Single entry shown in the family combo box when the dictionary is not a family group, or
        /// when persistent data is edited.
        /// </summary>
        protected string msFamilyName;                          // Helpers.
        /// <summary>
        /// Single entry shown in the type combo box when persistent data is edited.
        /// </summary>
        protected string msTypeName;                            // Helpers.
                                                                // Helpers.
        protected BrxIDataPropertiesEditor mDataPropertyEditor; // Reference to an external data properties editor.
        protected BrxUiDialog mDialog;                          // The dialog where these properties are used.
                                                                // Helper flags.
        protected bool mbGetCurrentDataFromDialog = true;		// If true, getCurrentData reads from dialog instead of old data. Default: true.

        /// <summary>
        /// Created in the constructor and owned by this object. It is handed out through
        /// getPropertyValueBackupArray and PropertyValueBackupArray, and it is disposed in
        /// Dispose(true).
        /// </summary>
        protected readonly BrxIntInfoSortedArray mPropertyValueBackupArray;

        /// <summary>
        /// dialog is the dialog whose Data (a dictionary or a persistent data) is edited, editor
        /// the data properties editor that gets the dialog's property events.
        /// </summary>
        public BrxUiDialogPropertiesData(BrxUiDialog dialog, BrxIDataPropertiesEditor editor)
        {
            mDialog = dialog;
            mDataPropertyEditor = editor;
            // Only the backup array is created here; the controls stay null until
            // setDialogControls is called.
            mPropertyValueBackupArray = new BrxIntInfoSortedArray();
        }
        
        // BrxUiDialog.
        private void destroy()
        {
            
        }	

        /// <summary>
        /// Loads the dialog's Data into the controls. For a dictionary it fills the family and type
        /// lists and shows the last edited item, or the first one if there is none. For persistent
        /// data it shows one fixed type and disables the item buttons.
        /// </summary>
        public virtual void setDataToDialog()
        {
            // Check the required controls.
            if (mDlgProp_DataGridView == null || mDlgProp_ComboBoxFamily == null || mDlgProp_ComboBoxType == null || mDlgProp_ButtonLoad == null || mDlgProp_ButtonDuplicate == null || mDlgProp_ButtonRename == null || mDlgProp_ButtonDelete == null)
            {
                // Returns before events are suspended, so nothing is changed when
                // setDialogControls has not supplied every control.
                return;
            }

            BrxUiDialog dlg = mDialog;
            if (null == dlg)
            {
                return;
            }

            // Both casts are tried. The dictionary branch below is checked first, so a Data object
            // that is both is treated as a dictionary.
            BrxIPersistency pd = dlg.Data as BrxIPersistency;
            BrxDictionaryBaseData dict = dlg.Data as BrxDictionaryBaseData;

            // Suspend events while we set the data in the controls.
            mbEventsSuspended = true;

            BrxPropertyArrayArray prArr = mDlgProp_DataGridView.getPropertyArrayArray();
            if (null == prArr)
            {
                return;
            }

            // The property array sends its editor callbacks to this object, which passes property
            // events on to mDataPropertyEditor.
            prArr.DataPropertyEditor = this;	// Set this before the WorkWithData property.

            if (dict != null)
            {
                //
                // If we have a dictionary, check the curent name in the dictionary or get it from dictionary's LastItemEdited if not specified.
                // Clear the Type combobox and load all types. Set the combobox text to the current type.
                // Set the current type string msCurrentTypeName to the combobox text.
                // Get the data for this name from the dictionary. Set the type value.
                // Continue with the Family dictionaries.
                //
                mDictionary = dict;

                // A dictionary whose WorkWithData is null has no properties to edit, so the
                // controls are left as they are.
                if (mDictionary.WorkWithData == null)
                {
                    // The used data instance doesn't support Properties. Skip.
                    return;
                }

                prArr.EditMode = EditMode.kListSingleEdit;
                prArr.WorkWithData = mDictionary.WorkWithData as BrxIDataProperties;

                // Add the family.
                mDlgProp_ComboBoxFamily.clear();

                // For a family group, each family name is added with the resource prefix, and the
                // active family is then selected with the same prefix so that its text matches one
                // of the added entries.
                if (mDictionary.isFamilyGroup())
                {
                    BrxArray arrFam = mDictionary.getFamilyNames();
                    if (arrFam == null)
                    {
                        return;
                    }

                    for (int i = 0, n = arrFam.size(); i < n; ++i)
                    {
                        string sName = arrFam.getAt(i) as string;
                        if (null == sName)
                        {
                            continue;
                        }

                        addFamilyItem(sName);
                    }
                    setFamilyCurrentItem(mDictionary.getActiveFamilyDictionaryName());
                }
                else
                {
                    // Without family groups the family combo box shows only FamilyName, which may
                    // be null if the caller never set it.
                    mDlgProp_ComboBoxFamily.addItem(msFamilyName);
                    mDlgProp_ComboBoxFamily.Text = msFamilyName;
                }

                // Add all the types of the current family.
                BrxArray arrNames = null;

                // The types come from the active family dictionary. When the dictionary is not a
                // family group, or has no active family, they come from the dictionary itself.
                if (mDictionary.isFamilyGroup() && mDictionary.getActiveFamilyDictionary() != null)
                {
                    arrNames = mDictionary.getActiveFamilyDictionary().getItemNames(true);
                }
                else
                {
                    arrNames = mDictionary.getItemNames(true);
                }

                if (null == arrNames)
                {
                    return;
                }

                // The type list is cleared only once names were obtained, so a null name list
                // leaves the previous entries in place.
                mDlgProp_ComboBoxType.clear();

                for (int i = 0, n = arrNames.size(); i < n; ++i)
                {
                    string sName = arrNames.getAt(i) as string;
                    if (null == sName)
                    {
                        continue;
                    }

                    mDlgProp_ComboBoxType.addItem(sName);
                }
            
                // An empty dictionary has no item to show. Both combo boxes and the item buttons
                // are disabled, and the Load button keeps its current state.
                if (arrNames.size() <= 0)
                {
                    // The dictionary has no items. Disable the type controls.
                    mDlgProp_ComboBoxFamily.Enabled = false;
                    mDlgProp_ComboBoxFamily.clear();
                    // A single space is shown instead of the cleared selection.
                    mDlgProp_ComboBoxFamily.Text = " ";

                    mDlgProp_ComboBoxType.Enabled = false;
                    mDlgProp_ComboBoxType.clear();
                    mDlgProp_ComboBoxType.Text = " ";

                    mDlgProp_ButtonDuplicate.Enabled = false;
                    mDlgProp_ButtonRename.Enabled = false;
                    mDlgProp_ButtonDelete.Enabled = false;
                }
                else
                {
                    mDlgProp_ComboBoxFamily.Enabled = true;

                    mDlgProp_ComboBoxType.Enabled = true;
                    // Load is only ever enabled here, and only when it was not disabled through
                    // setDialogControls.
                    if (!mbLoadBtnDisabled)
                    {
                        mDlgProp_ButtonLoad.Enabled = true;
                    }
                    mDlgProp_ButtonDuplicate.Enabled = true;
                    mDlgProp_ButtonRename.Enabled = true;
                    mDlgProp_ButtonDelete.Enabled = true;

                    // Load the last name edited or the first item in the list if not specified.
                    string sName = arrNames.getAt(0) as string;
                    // Only BrxDictionaryData keeps a last edited item. For example, with the names
                    // [A, B] and a last edited item B, B is shown; without one, A is shown.
                    BrxDictionaryData dictData = mDictionary as BrxDictionaryData;
                    if (null != dictData)
                    {
                        BrxDictionaryItemData item = dictData.LastItemEdited;
                        if (item != null)
                        {
                            sName = item.Name;
                        }
                    }
                    // Shows the chosen item, sets the type combo box text and sets
                    // msCurrentTypeName.
                    setDictionaryDataToDialog(sName);
                }
            }
            else if (pd != null)
            {
                //
                // If we don't have a dictionary, but we have a persistent data, we will use only the persistent data.
                // Set a fake dictionary name. Don't use any dictionaries.
                // Disable all the buttons of the type combobox.
                // Get the data from the persistency. Set the data to the dialog.
                //
                BrxIDataProperties data = pd as BrxIDataProperties;
                // Persistent data is used only if it also implements BrxIDataProperties.
                if (null == data)
                {
                    return;
                }

                mPersistentData = pd;
                // Called before the properties are created from the data in
                // setDictionaryDataToDialog. getDataFromDialog later pairs it with
                // setParameters(null).
                pd.getParameters(null);

                prArr.EditMode = EditMode.kListSingleEdit;
                prArr.WorkWithData = data;

                mDlgProp_ComboBoxType.clear();
                // Persistent data has no item names, so the type list holds TypeName alone.
                mDlgProp_ComboBoxType.addItem(msTypeName);
                mDlgProp_ComboBoxType.Text = msTypeName;

                mDlgProp_ButtonLoad.Enabled = false;
                mDlgProp_ButtonDuplicate.Enabled = false;
                mDlgProp_ButtonRename.Enabled = false;
                mDlgProp_ButtonDelete.Enabled = false;

                // With mDictionary still null, setDictionaryDataToDialog takes its persistency
                // branch and ignores the name.
                setDictionaryDataToDialog(null);

                mDlgProp_ComboBoxFamily.addItem(msFamilyName);
                mDlgProp_ComboBoxFamily.Text = msFamilyName;
            }
            
            // Stop suspending events.
            mbEventsSuspended = false;
        }

        /// <summary>
        /// Writes the view's values back to the data. For a dictionary it copies every item's
        /// values, records the current item as the last edited one, and saves. For persistent data
        /// it copies the values and calls setParameters(null).
        /// </summary>
        public virtual void getDataFromDialog()
        {
            BrxUiPropertyListView dataGridView = mDlgProp_DataGridView;
            if (null == dataGridView)
            {
                return;
            }

            BrxIDataProperties data = null;

            // Gets the values from the dialog.
            // Saves them in the properties.
            // Calls setParameters if a persistency.
            BrxDictionaryBaseData baseData = mDictionary;
            // Dictionary and persistency are tested in the same order as in setDataToDialog, so
            // the edited data is written to the same target it was loaded from.
            if (baseData != null)
            {
                // The data in the dialog is related to a dictionary.

                BrxDictionaryData dictData = baseData as BrxDictionaryData;
                BrxPropertyArrayArray propArr = mDlgProp_DataGridView.getPropertyArrayArray();
                if (null == propArr)
                {
                    return;
                }

                // Save the dialog's data to the dictionary's items.
                propArr.getDataFromDialog(mDictionary.getDictionaryItems());

                // The handle set here is what setDataToDialog reads through LastItemEdited to
                // reopen the same item next time.
                if (dictData != null)
                {
                    // Remember the current item as the last edited one.
                    BrxDictionaryItemData item = dictData.getDictionaryItems().get(msCurrentTypeName, -2) as BrxDictionaryItemData;
                    if (item != null)
                    {
                        dictData.LastItemEditedHandle.setHandle(item.getHandle());
                    }
                }

                // Saving follows the copy, so the stored dictionary contains the dialog's edits.
                mDictionary.save();
            }
            else if (mPersistentData != null)
            {
                // The data in the dialog is related to a persistency.

                // Save the dialog's data to the persistency's properties.
                getDictionaryDataFromDialog(null, ref data);
                // The values are copied into the persistent data's properties before setParameters
                // is called.
                mPersistentData.setParameters(null);
            }
        }

        /// <summary>
        /// Only passes the parent dialog's shown notification to the property list view.
        /// </summary>
        public virtual void dialogShown()
        {
            if (mDlgProp_DataGridView != null)
            {
                mDlgProp_DataGridView.parentShown();
            }
        }
        
        /// <summary>
        /// Registers the list view and the family combo box with the dialog's window state. The
        /// type combo box is added only when AddControlToWindowState_ComboBoxType is true.
        /// </summary>
        public virtual void addControlsToWindowState()
        {
            if(mDialog == null)
                return;

            BrxUiPropertyListView dataGridView = mDlgProp_DataGridView;
            if (dataGridView != null)
            {
                mDialog.addControlToWindowState(dataGridView);
            }
            CyvivikUiComboBoxExtended comboBoxFamily = mDlgProp_ComboBoxFamily;
            if (comboBoxFamily != null)
            {
                mDialog.addControlToWindowState(comboBoxFamily);
            }
            CyvivikUiComboBoxExtended comboBoxType = mDlgProp_ComboBoxType;
            if (comboBoxType != null && mbAddControlToWindowState_ComboBoxType)
            {
                mDialog.addControlToWindowState(comboBoxType);
            }
        }

        // Returns the data properties current data pointer.
        public virtual ResultStatus getCurrentData(ref BrxIDataProperties data)
        {
            // There are two modes. From the dialog, the current item's values are first read from
            // the view into the item. Otherwise the stored item is returned as it is, without the
            // view's pending edits.
            ResultStatus status = ResultStatus.kOk;
            if(mbGetCurrentDataFromDialog)
            {
                // In this case get the data from the dialog.
                status = getDictionaryDataFromDialog(msCurrentTypeName, ref data);
            }
            else
            {
                // This check is needed only in this branch; in the other branch
                // getDictionaryDataFromDialog makes the same check itself.
                if (null == mDlgProp_DataGridView)
                    return ResultStatus.kNullReference;

                if (mDictionary != null)
                {
                    // The data in the dialog is related to a dictionary.
                    data = mDictionary.getDictionaryItems().get(msCurrentTypeName, -2) as BrxIDataProperties;
                    // A current name that no longer matches any item gives kNullReference, with
                    // data set to null.
                    if (data == null)
                        return ResultStatus.kNullReference;
                }
                else if (mPersistentData != null)
                {
                    // The data in the dialog is related to a persistency.
                    data = mPersistentData as BrxIDataProperties;
                    if (data == null)
                        return ResultStatus.kNullReference;
                }
            }

            // When neither a dictionary nor persistent data is set, data is left unchanged and kOk
            // is returned in both modes.
            return status;
        }

        /// <summary>
        /// Passes the request to the external editor and ignores that editor's result, so this
        /// always returns kOk.
        /// </summary>
        public virtual ResultStatus startSubdialog(object value)
        {
            // Call this method from the ctrl_Click event.
            if (mDataPropertyEditor != null)
            {
                mDataPropertyEditor.startSubdialog(value);
            }

            return ResultStatus.kOk;
        }

        public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            // Call this method at the end of the event handler.
            if (mDataPropertyEditor != null)
            {
                // Without an external editor every property event counts as handled with kOk, and
                // result is left unchanged.
                return mDataPropertyEditor.onPropertyEvent(ctrl, obj, propEvent, ref result);
            }
            else
            {
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// This editor has no sub data; dataArr is always set to null and kOk returned.
        /// </summary>
        public virtual ResultStatus getSubDataArray(BrxIDataProperties data, ref BrxArray dataArr)
        {
            // Any incoming array reference is replaced with null.
            dataArr = null;
            return ResultStatus.kOk;
        }

        public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
        {
            // Returns the same instance that is exposed by PropertyValueBackupArray.
            return mPropertyValueBackupArray;
        }    

        // BrxUiDialogPropertiesData.
        public void setDialogControls(Button OK, Button Cancel, Button Help, CyvivikUiComboBoxExtended comboBoxFamily, CyvivikUiComboBoxExtended comboBoxType, Button buttonLoad, Button buttonDuplicate, Button buttonRename, Button buttonDelete, BrxUiPropertyListView dataGridView, bool loadButtonDisabled)
        {
            // Sets this class' controls. Overwrite this and the called methods if you need more controls.
            BrxUiDialog dlg = mDialog;
            // When no dialog was given to the constructor, none of the controls are stored, and
            // setDataToDialog later returns at its control check.
            if (dlg != null)
            {
                // OK, Cancel and Help are passed only to the dialog's validation setup and are not
                // kept in this object.
                dlg.initValidation(OK, Cancel, Help);

                mbLoadBtnDisabled = loadButtonDisabled;

                mDlgProp_ComboBoxFamily = comboBoxFamily;
                if (comboBoxFamily != null)
                {
                    // The handlers are attached only to controls that are not null; the stored
                    // fields still take a null value when one is passed.
                    mDlgProp_ComboBoxFamily.SelectedIndexChanged += new EventHandler(mDlgProp_ComboBoxFamily_SelectedIndexChanged);
                }

                mDlgProp_ComboBoxType = comboBoxType;
                if (comboBoxType != null)
                {
                    mDlgProp_ComboBoxType.SelectedIndexChanged += new EventHandler(mDlgProp_ComboBoxType_SelectedIndexChanged);
                }

                mDlgProp_ButtonLoad = buttonLoad;
                // When Load is disabled its Click handler is never attached, so the button does
                // nothing even if it is enabled elsewhere.
                if (buttonLoad != null && !mbLoadBtnDisabled)
                {
                    mDlgProp_ButtonLoad.Click += new EventHandler(mDlgProp_ButtonLoad_Click);
                }

                mDlgProp_ButtonDuplicate = buttonDuplicate;
                if (buttonDuplicate != null)
                {
                    mDlgProp_ButtonDuplicate.Click += new EventHandler(mDlgProp_ButtonDuplicate_Click);
                }

                mDlgProp_ButtonRename = buttonRename;
                if (buttonRename != null)
                {
                    mDlgProp_ButtonRename.Click += new EventHandler(mDlgProp_ButtonRename_Click);
                }

                mDlgProp_ButtonDelete = buttonDelete;
                if (buttonDelete != null)
                {
                    mDlgProp_ButtonDelete.Click += new EventHandler(mDlgProp_ButtonDelete_Click);
                }

                // The list view gets no handlers here; its events reach this object through the
                // property array's DataPropertyEditor.
                mDlgProp_DataGridView = dataGridView;
            }
        }

        public void setDialogControls(Button OK, Button Cancel, Button Help, CyvivikUiComboBoxExtended comboBoxFamily, CyvivikUiComboBoxExtended comboBoxType, Button buttonLoad, Button buttonDuplicate, Button buttonRename, Button buttonDelete, BrxUiPropertyListView dataGridView)
        {
            // Same as the full overload, with the Load button left usable.
            setDialogControls(OK, Cancel, Help, comboBoxFamily, comboBoxType, buttonLoad, buttonDuplicate, buttonRename, buttonDelete, dataGridView,false);
        }

        public virtual void subdialogClosed(BrxUiDialog dlg, DialogResult res)
        {
            // The list view is refreshed whatever result the subdialog returned, because the
            // subdialog may have changed values shown in it.
            if(mDlgProp_DataGridView != null)
            {
                mDlgProp_DataGridView.update();
            }
        }

        /// <summary>
        /// Same write back and save as getDataFromDialog for a dictionary, but the current item is
        /// recorded as the last calculated item instead of the last edited one. Persistent data is
        /// not handled here.
        /// </summary>
        public virtual void calculationFinished()
        {
            // Update the dictionary.
            BrxDictionaryBaseData dictBaseData = mDictionary;
            if (dictBaseData != null)
            {
                BrxDictionaryData dictData = dictBaseData as BrxDictionaryData;
                BrxPropertyArrayArray propArr = mDlgProp_DataGridView.getPropertyArrayArray();
                if (null == propArr)
                {
                    return;
                }

                // Save the dialog's data to the dictionary's items.
                propArr.getDataFromDialog(mDictionary.getDictionaryItems());

                // Check the code in getDataFromDialog.
                if (dictData != null)
                {
                    BrxDictionaryItemData item = dictData.getDictionaryItems().get(msCurrentTypeName, -2) as BrxDictionaryItemData;
                    if (item != null)
                    {
                        // This is a separate handle from LastItemEditedHandle, so finishing a
                        // calculation does not change which item setDataToDialog reopens.
                        dictData.LastItemCalculatedHandle.setHandle(item.getHandle());
                    }
                }

                mDictionary.save();
            }
        }

        // Attributes.
        public string FamilyName
	    {
		    get { return msFamilyName; }
		    set { msFamilyName = value; }
	    }
        public string TypeName
	    {
		    get { return msTypeName; }
		    set { msTypeName = value; }
	    }
        public string CurrentTypeName
	    {
		    get { return msCurrentTypeName; }
		    set { msCurrentTypeName = value; }
	    }
        public BrxIntInfoSortedArray PropertyValueBackupArray
        {
            get { return mPropertyValueBackupArray; }
        }
        /// <summary>
        /// Chooses the mode of getCurrentData: true reads the view into the current item first,
        /// false returns the stored data as it is.
        /// </summary>
        public bool GetCurrentDataFromDialog
        {
            get { return mbGetCurrentDataFromDialog; }
            set { mbGetCurrentDataFromDialog = value; }
        }
        /// <summary>
        /// Read by addControlsToWindowState; it is false by default, so the type combo box is left
        /// out of the window state.
        /// </summary>
        public bool AddControlToWindowState_ComboBoxType
	    {
            get { return mbAddControlToWindowState_ComboBoxType; } 
            set { mbAddControlToWindowState_ComboBoxType = value; }        
	    }

        // Helper methods.
        protected Jalranix.BrxEnums.ResultStatus setDictionaryDataToDialog(string name)
        {
            // Get the current DictionaryItemData and set its data to the dialog.
            //
            // Workflow:
            // Get iclass that has the BrxDictionaryItemData.getProperties() - and gets the current name. Just fill them in with new values.
            // The class that has the data , has the BrxDictionaryItemData::Properties implementation.
            // Select the data set from the dictionary and pass it to the property array.
            // Do the same for persistcy data set.
            if (null == mDlgProp_DataGridView)
            {
                // Each required control is checked, and a missing one gives kNullReference before
                // anything is changed. The combo boxes themselves are used only in the dictionary
                // branch.
                return ResultStatus.kNullReference;
            }

            if (null == mDlgProp_ComboBoxFamily)
            {
                return ResultStatus.kNullReference;
            }

            if (null == mDlgProp_ComboBoxType)
            {
                return ResultStatus.kNullReference;
            }

            BrxPropertyArrayArray prArr = mDlgProp_DataGridView.getPropertyArrayArray();
            if (null == prArr)
            {
                return ResultStatus.kNullReference;
            }

            // Dictionary data is preferred. The name is looked up among its items, while a
            // persistency ignores the name and always shows its single object.
            if (mDictionary != null)
            {
                // The data is related to a dictionary.
                // Get the proper dictionary data instance.
                using (BrxPropertiesContext ctx = new BrxPropertiesContext(prArr))
                {
                    ctx.Add = mbFirstDataSetToDialog;	// If this is the first time we're setting the data for this type, do add possibly missing properties. For any furrther calls just skip this step for better performance with large lists of properties.

                    BrxArrayContext arrDictItems = mDictionary.getDictionaryItems();
                    if (arrDictItems == null)
                    {
                        return ResultStatus.kNullReference;
                    }

                    // An unknown or null name gives kNullReference, and the view and
                    // msCurrentTypeName keep showing the previous item.
                    BrxDictionaryItemData item = arrDictItems.get(name, -2) as BrxDictionaryItemData;
                    if (item == null)
                    {
                        return ResultStatus.kNullReference;
                    }

                    BrxIDataProperties data = item as BrxIDataProperties;
                    if (null == data)
                    {
                        return ResultStatus.kNullReference;
                    }

                    // The properties are created or completed before the values are set into the
                    // view, so the view has a row for every value the item writes.
                    data.createProperties(ctx);

                    // Uses the data to set the dialog.
                    prArr.WorkWithData = item as BrxIDataProperties;
                    data.setDataToDialog(ctx);
                    mDlgProp_ComboBoxType.Text = item.Name;
                    // The combo box text and msCurrentTypeName change together, so the next save
                    // writes the view back into the item now shown.
                    msCurrentTypeName = item.Name;

                    // This flag belongs to the whole object and is never set back to true here.
                    // The first successful dictionary load calls init and adds missing properties,
                    // and every later load only updates the view.
                    if (mbFirstDataSetToDialog)
                    {
                        // Make the first data set to the dialog. Should be done only once.
                        mbFirstDataSetToDialog = false;

                        mDlgProp_DataGridView.init();
                    }
                    else
                    {
                        mDlgProp_DataGridView.update();
                    }
                }
            }
            else if (mPersistentData != null)
            {
                // The data is related to a persistency.
                using (BrxPropertiesContext ctx = new BrxPropertiesContext(prArr))
                {
                    // Unlike the dictionary branch, the view is always fully initialized again
                    // here.
                    ctx.Add = true;	// Always add possibly missing properties.

                    BrxIDataProperties data = mPersistentData as BrxIDataProperties;
                    if (null == data)
                    {
                        return ResultStatus.kNullReference;
                    }

                    data.createProperties(ctx);

                    // Uses the data to set the dialog.
                    data.setDataToDialog(ctx);
                    mDlgProp_DataGridView.init();
                }
            }
            
            return ResultStatus.kOk;
        }

        /// <summary>
        /// For a dictionary, dataProperty is set even when the lookup fails, so the caller receives
        /// null together with kNullReference.
        /// </summary>
        protected ResultStatus getDictionaryDataFromDialog(string name, ref BrxIDataProperties dataProperty)
        {
            // A missing list view gives kNullReference and leaves dataProperty unchanged.
            if(null == mDlgProp_DataGridView)
                return ResultStatus.kNullReference;

            // The context wraps the view's property array, so the data reads its values from the
            // rows the view holds.
            using (BrxPropertiesContext ctx = new BrxPropertiesContext(mDlgProp_DataGridView.getPropertyArrayArray()))
            {
                if (mDictionary != null)
                {
                    // The data is related to a dictionary.

                    BrxIDataProperties data = mDictionary.getDictionaryItems().get(name, -2) as BrxIDataProperties;
                    dataProperty = data;
                    if (data == null)
                        return ResultStatus.kNullReference;

                    // Copies the view's values into the named item. Callers pass
                    // msCurrentTypeName, so the values go into the item that was last shown.
                    data.getDataFromDialog(ctx);
                }
                else if (mPersistentData != null)
                {
                    // The data is related to a persistency.

                    dataProperty = mPersistentData as BrxIDataProperties;
                    if (dataProperty == null)
                        return ResultStatus.kNullReference;

                    dataProperty.getDataFromDialog(ctx);
                }
            }

            // With neither a dictionary nor persistent data, dataProperty is left unchanged and
            // kOk is returned.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds a family entry shown as the resource prefix followed by the family name. For
        /// example, a prefix "F-" and the name "Doors" give "F-Doors".
        /// </summary>
        protected ResultStatus addFamilyItem(string familyName)
        {
            if (null == familyName)
                return ResultStatus.kNullReference;

            // A missing resource manager or prefix stops the method before the combo box is
            // changed, so the family is not listed.
            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (null == resMgr)
                return ResultStatus.kNullReference;

            string sFamily;
            string familyPrefix = resMgr.getString("StrAreabookFamily");
            if (null == familyPrefix)
                return ResultStatus.kNullReference;

            sFamily = familyPrefix + familyName;
            if (null == sFamily)
                return ResultStatus.kNullReference;

            if (null == mDlgProp_ComboBoxFamily)
            {
                return ResultStatus.kNullReference;
            }

            mDlgProp_ComboBoxFamily.addItem(sFamily);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Selects a family by the same prefixed text that addFamilyItem adds, so the combo box
        /// text matches an existing entry.
        /// </summary>
        protected ResultStatus setFamilyCurrentItem(string familyName)
        {
            if (null == familyName)
                return ResultStatus.kNullReference;

            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (null == resMgr)
                return ResultStatus.kNullReference;

            string sFamily;
            string familyPrefix = resMgr.getString("StrAreabookFamily");
            if (null == familyPrefix)
                return ResultStatus.kNullReference;

            sFamily = familyPrefix + familyName;
            if (null == sFamily)
                return ResultStatus.kNullReference;

            CyvivikUiComboBoxExtended cbFam = mDlgProp_ComboBoxFamily;
            if (null == cbFam)
                return ResultStatus.kNullReference;

            cbFam.Text = sFamily;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reverses addFamilyItem by removing the prefix from the combo box text. For example,
        /// "F-Doors" gives "Doors". Any missing piece gives an empty string, which the family
        /// handler skips.
        /// </summary>
        protected string getFamilyCurrentItem()
        {
            string sFamName = string.Empty;

            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (null == resMgr)
                return sFamName;

            string familyPrefix = resMgr.getString("StrAreabookFamily");
            if (null == familyPrefix)
                return sFamName;

            CyvivikUiComboBoxExtended cbFam = mDlgProp_ComboBoxFamily;
            if (null == cbFam)
                return sFamName;

            string sFamily = cbFam.Text;
            if (null == sFamily)
                return sFamName;

            // Replace removes every occurrence of the prefix, not only the leading one.
            sFamName = sFamily.Replace(familyPrefix, string.Empty);
            if (null == sFamName)
                return sFamName;

            return sFamName;
        }

        // Event handlers.
        protected void mDlgProp_ComboBoxFamily_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Before switching, the view's values are saved into the current items of the active
            // family, because setDataToDialog rebuilds the view and would otherwise discard them.
            if (!mbEventsSuspended)
            {
                if (mDictionary != null && mDictionary.isFamilyGroup())
                {
                    BrxPropertyArrayArray prArr = mDlgProp_DataGridView.getPropertyArrayArray();
                    if (null == prArr)
                    {
                        return;
                    }

                    if (mDictionary.getActiveFamilyDictionary() != null)
                    {
                        prArr.getDataFromDialog(mDictionary.getDictionaryItems());
                    }

                    string familyName = getFamilyCurrentItem();
                    if (!string.IsNullOrEmpty(familyName))
                    {
                        // The active family is changed only for a name that is not empty.
                        // setDataToDialog then runs in every case and fills the lists from
                        // whatever family is now active.
                        mDictionary.changeActiveFamilyDictionary(familyName);
                    }
                    setDataToDialog();
                }

                // The external editor is notified on every change that is not suspended, whether
                // or not a dictionary or family group is in use.
                if (mDataPropertyEditor != null)
                {
                    object result = e;
                    mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogComboBoxFamilyChanged, ref result);
                }
            }
        }

        protected void mDlgProp_ComboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made by the code itself, for example while setDataToDialog or Rename fill
            // the list, are ignored here.
            if (!mbEventsSuspended)
            {
                if (mDictionary != null)
                {
                    BrxIDataProperties dataProperty = null;
                    // The previous item's values are saved under its old name before the new one
                    // is loaded. Loading first would change msCurrentTypeName, and the previous
                    // item's edits would be lost.
                    getDictionaryDataFromDialog(msCurrentTypeName, ref dataProperty);
                    setDictionaryDataToDialog(mDlgProp_ComboBoxType.Text);

                    if (mDataPropertyEditor != null)
                    {
                        object result = e;
                        mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogComboBoxTypeChanged, ref result);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a family file into a family group. This applies only when the dictionary is a
        /// family group; otherwise the click does nothing.
        /// </summary>
        protected void mDlgProp_ButtonLoad_Click(object sender, EventArgs e)
        {
            if (!mbEventsSuspended)
            {
                if (mDictionary.isFamilyGroup())
                {
                    BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                    if (null == resMgr)
                        return;

                    OpenFileDialog openFileDlg = new OpenFileDialog();
                    if (openFileDlg != null)
                    {
                        // The filter text is the localized description with a fixed extension
                        // pattern appended.
                        openFileDlg.Filter = resMgr.getString("OpenFile_Dialog_FamilyFilter") + " (*.rfa)|*.rfa";
                        openFileDlg.CheckFileExists = true;
                        openFileDlg.CheckPathExists = true;
                        openFileDlg.Multiselect = false;

                        if (openFileDlg.ShowDialog() == DialogResult.OK)
                        {
                            BrxIDataProperties data = null;
                            // The current values are saved first, because setDataToDialog rebuilds
                            // the view after a successful load.
                            getDictionaryDataFromDialog(msCurrentTypeName, ref data);

                            // Only kOk refreshes the dialog and notifies the editor.
                            // kNotCompatible or kFail shows a message, and any other status is
                            // ignored without a message.
                            ResultStatus rSt = mDictionary.loadFamilyInFamilyGroup(openFileDlg.FileName);
                            if (rSt == ResultStatus.kOk)
                            {
                                // Update the dialog.
                                setDataToDialog();

                                if (mDataPropertyEditor != null)
                                {
                                    object result = e;
                                    mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogButtonLoadClick, ref result);
                                }
                            }
                            else if (rSt == ResultStatus.kNotCompatible || rSt == ResultStatus.kFail)
                            {
                                BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog()
                                                                                 , resMgr.getString("TaskDialog_Title_InvalidFamily")
                                                                                 , resMgr.getString("TaskDialog_InvalidFamily")
                                                                                 #pragma warning disable 618
                                                                                 , TaskDialogButtons.kOk);
                                                                                 #pragma warning restore 618
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the current item under a new name chosen in a duplicate dialog, then shows and
        /// selects the copy.
        /// </summary>
        protected void mDlgProp_ButtonDuplicate_Click(object sender, EventArgs e)
        {
            if (mDlgProp_ComboBoxType != null)
            {
                BrxUiDialog dlg = mDialog;
                if (dlg != null && !mbEventsSuspended)
                {
                    // The duplicate dialog gets the current name and every existing type name, so
                    // it can compare the new name against them.
                    using (BrxUiDialogDuplicate dlgDupl = new BrxUiDialogDuplicate(mDlgProp_ComboBoxType.Text, BrxUiManager.instance().convertFromComboListToArray(mDlgProp_ComboBoxType.Items), false, dlg.Prompt))
                    {
                        {
                            // Pass the help page of the parent dialog.
                            string helpFileName = null, helpPage = null;
                            // The parent dialog's help file and page are reused, so Help in the
                            // duplicate dialog opens the same topic.
                            mDialog.getHelpPage(ref helpFileName, ref helpPage);

                            dlgDupl.HelpFileName = helpFileName;
                            dlgDupl.HelpPage = helpPage;
                        }

                        if (dlgDupl.showDialog() != DialogResult.OK)
                            return;

                        BrxIDataProperties data = null;
                        // The view's edits are written into the current item before it is
                        // duplicated by name. If a family group has no active family, this status
                        // is the one tested below.
                        ResultStatus rSt = getDictionaryDataFromDialog(msCurrentTypeName, ref data);

                        if (mDictionary.isFamilyGroup())
                        {
                            if (mDictionary.getActiveFamilyDictionary() != null)
                            {
                                rSt = mDictionary.getActiveFamilyDictionary().duplicateItem(msCurrentTypeName, dlgDupl.NewName);
                            }
                            // The active family is activated again under its own name after the
                            // change to its items.
                            mDictionary.changeActiveFamilyDictionary(mDictionary.getActiveFamilyDictionaryName());
                        }
                        else
                        {
                            rSt = mDictionary.duplicateItem(msCurrentTypeName, dlgDupl.NewName);
                        }

                        // setDictionaryDataToDialog runs before the new name is added to the list,
                        // and it makes the copy the current item. kAlreadyInList shows a same name
                        // message, and other failures change nothing.
                        if (rSt == ResultStatus.kOk)
                        {
                            // Update the dialog.
                            setDictionaryDataToDialog(dlgDupl.NewName); // Set the new values to the dialog (the dialog retains the previous values for all not available settings in the current dictionary).
                            mDlgProp_ComboBoxType.addItem(dlgDupl.NewName);
                            mDlgProp_ComboBoxType.Text = dlgDupl.NewName;

                            if (mDataPropertyEditor != null)
                            {
                                object result = e;
                                mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogButtonDuplicateClick, ref result);
                            }
                        }
                        else if (rSt == ResultStatus.kAlreadyInList)
                        {
                            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

                            BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog()
                                                                             , resMgr.getString("TaskDialog_Title_SameName")
                                                                             , resMgr.getString("TaskDialog_SameName")
                                                                             #pragma warning disable 618
                                                                             , TaskDialogButtons.kOk);
                                                                             #pragma warning restore 618
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renames the current item. Events stay suspended for the whole operation because the type
        /// list is cleared and refilled, and every exit path resets the flag.
        /// </summary>
        protected void mDlgProp_ButtonRename_Click(object sender, EventArgs e)
        {
            if (mDlgProp_ComboBoxType != null)
            {
                BrxUiDialog dlg = mDialog;
                if (dlg != null && !mbEventsSuspended)
                {
                    mbEventsSuspended = true;

                    BrxArray arrNames = null;
                    ResultStatus rSt = ResultStatus.kOk;

                    using (BrxUiDialogRename dlgRenm = new BrxUiDialogRename(mDlgProp_ComboBoxType.Text, BrxUiManager.instance().convertFromComboListToArray(mDlgProp_ComboBoxType.Items), false, dlg.Prompt))
                    {
                        {
                            // Pass the help page of the parent dialog.
                            string helpFileName = null, helpPage = null;
                            mDialog.getHelpPage(ref helpFileName, ref helpPage);

                            dlgRenm.HelpFileName = helpFileName;
                            dlgRenm.HelpPage = helpPage;
                        }

                        if (dlgRenm.showDialog() != DialogResult.OK)
                        {
                            mbEventsSuspended = false;
                            return;
                        }

                        string oldName = msCurrentTypeName;
                        if (mDataPropertyEditor != null)
                        {
                            object oldNameValue = oldName;
                            // The external editor can cancel the rename by returning any status
                            // other than kOk; the old name is passed to it.
                            rSt = mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogButtonClick_BeforeRename, ref oldNameValue);    // This .onPropertyEvent must not redraw the dialog, so if you do editor related actions, do them before the getting of the old data, otherwise these actions will be overwritten by getting of the old data.
                            if (rSt != ResultStatus.kOk)
                            {
                                mbEventsSuspended = false;
                                return;
                            }
                        }

                        // The dialog's actual changes are stored into the dictionary as the name of the item, since this is how they are be associated.
                        getDataFromDialog();

                        // The rename runs only after getDataFromDialog has saved all values under
                        // the old name, so the item is renamed with the dialog's edits in it.
                        if (mDictionary.isFamilyGroup())
                        {
                            if (mDictionary.getActiveFamilyDictionary() != null)
                            {
                                rSt = mDictionary.getActiveFamilyDictionary().renameItem(oldName, dlgRenm.NewName);
                            }
                            mDictionary.changeActiveFamilyDictionary(mDictionary.getActiveFamilyDictionaryName());
                        }
                        else
                        {
                            rSt = mDictionary.renameItem(oldName, dlgRenm.NewName);
                        }

                        // On failure the type list and the view are left as they were before the
                        // rename.
                        if (rSt != ResultStatus.kOk)
                        {
                            mbEventsSuspended = false;
                            return;
                        }

                        // Update the dialog.
                        setDictionaryDataToDialog(dlgRenm.NewName);                 // Set the new values to the dialog (the dialog retains the previous values for all not available settings in the current dictionary).

                        // The list is rebuilt from the dictionary instead of editing one entry, so
                        // it shows the dictionary's own names and order after the rename.
                        mDlgProp_ComboBoxType.clear();                              // Clears the combo box (all data has been stored into the dictionary at this point).

                        // Gets all the types of the current family.
                        if (mDictionary.isFamilyGroup())
                        {
                            if (mDictionary.getActiveFamilyDictionary() != null)
                            {
                                arrNames = mDictionary.getActiveFamilyDictionary().getItemNames(true);
                            }
                        }
                        else
                        {
                            arrNames = mDictionary.getItemNames(true);
                        }

                        // A missing name list leaves the type combo box empty, although the view
                        // already shows the renamed item.
                        if (null == arrNames)
                        {
                            mbEventsSuspended = false;
                            return;
                        }

                        // Fill in the Type list.
                        for (int i = 0, n = arrNames.size(); i < n; ++i)
                        {
                            string sName = arrNames.getAt(i) as string;
                            if (null == sName)
                            {
                                continue;
                            }

                            mDlgProp_ComboBoxType.addItem(sName);
                        }
                    
                        // Set the combobox and current name storing to the new name.
                        mDlgProp_ComboBoxType.Text = dlgRenm.NewName;

                        if (mDataPropertyEditor != null)
                        {
                            object newNameValue = dlgRenm.NewName;
                            // The editor gets the new name through result, after the list and the
                            // current item have been updated.
                            mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogButtonRenameClick, ref newNameValue);     // Call the editor like this, because we want to do our editor-related changes.
                        }

                        mbEventsSuspended = false;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the current item and then shows the first remaining item. For example, with the
        /// list [A, B] and A deleted, the list becomes [B] and B is loaded.
        /// </summary>
        protected void mDlgProp_ButtonDelete_Click(object sender, EventArgs e)
        {
            if (mDlgProp_ComboBoxType != null && !mbEventsSuspended)
            {
                mbEventsSuspended = true;

                // The count is taken from the type combo box, so the last listed type can never be
                // deleted.
                if (mDlgProp_ComboBoxType.Items.Count > 1)
                {
                    ResultStatus rSt = ResultStatus.kOk;
                    if (mDataPropertyEditor != null)
                    {
                        object result = e;
                        // The external editor can cancel the deletion by returning any status
                        // other than kOk.
                        rSt = mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogButtonClick_BeforeDelete, ref result);
                        if (rSt != ResultStatus.kOk)
                        {
                            mbEventsSuspended = false;
                            return;
                        }
                    }

                    if (mDictionary.isFamilyGroup())
                    {
                        if (mDictionary.getActiveFamilyDictionary() != null)
                        {
                            rSt = mDictionary.getActiveFamilyDictionary().deleteItem(msCurrentTypeName);
                        }
                        mDictionary.changeActiveFamilyDictionary(mDictionary.getActiveFamilyDictionaryName());
                    }
                    else
                    {
                        rSt = mDictionary.deleteItem(msCurrentTypeName);
                    }

                    // On failure nothing in the dialog changes, and events are only resumed.
                    if (rSt == ResultStatus.kOk)
                    {
                        // Update the dialog.
                        mDlgProp_ComboBoxType.removeItem(msCurrentTypeName);

                        if (mDataPropertyEditor != null)
                        {
                            object result = e;
                            mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogButtonDeleteClick, ref result);
                        }

                        // The first remaining entry becomes current. The editor then gets a type
                        // changed event, because events are suspended and the type handler does
                        // not run.
                        setDictionaryDataToDialog(mDlgProp_ComboBoxType.Items[0] as string);

                        if (mDataPropertyEditor != null)
                        {
                            object result = e;
                            mDataPropertyEditor.onPropertyEvent(null, this, PropertyEvent.kPropertyDialogComboBoxTypeChanged, ref result);
                        }
                    }
                }
                else
                {
                    // The last type cannot be deleted.
                    BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                    // Shown when only one type is listed. Nothing is deleted, and no event reaches
                    // the external editor.
                    BrxUiManager.instance().showTaskDialog_Instruction(BrxUiManager.instance().getCurrentDialog()
                                                                     , resMgr.getString("TaskDialog_ErrorDelete")
                                                                     , resMgr.getString("TaskDialog_CannotDeleteLastType")
                                                                     #pragma warning disable 618
                                                                     , TaskDialogButtons.kOk);                             
                                                                     #pragma warning restore 618
                }

                mbEventsSuspended = false;
            }
        }

        // IDisposable implementation.
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
	    {
            // Only the backup array is disposed; the controls and their event handlers are left as
            // they are.
            if (disposing)
            {
		        mPropertyValueBackupArray.Dispose();
            }
	    }

	    public void Dispose()
	    {
		    Dispose(true);
		    // Dispose(true) has already released the backup array, so finalization is suppressed.
		    GC.SuppressFinalize(this);
	    }
    }
}
