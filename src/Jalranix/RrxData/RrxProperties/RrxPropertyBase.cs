/*
 * Represents one property: a list of values with one RrxPropertyValue per row, a validation array,
 * and a binding either to a named WinForms control or to a cell of a property grid. Row, edit
 * mode, grid view and notification targets all come through the chain mParent (an
 * RrxPropertyArray) and then mParent.Parent (an RrxPropertyArrayArray). Value and EditMode give
 * null or kInvalid when that chain is broken. setValue, usually reached by name through
 * setPropertyValue, loads values. connectToControl then binds the control, and setValueToControl
 * shows the value. On leaving the control, eventValidating reads it back through
 * getValueFromControl and hands it to validate, which stores it, marks it modified and notifies
 * the parent's WorkWithData and DataPropertyEditor.
 */
using System;
using System.Windows.Forms;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;

namespace Jalranix.RrxData.RrxProperties
{
    public class RrxPropertyBase : RrxIData, IDisposable
    {
        protected string msName;
        /// <summary>
        /// Holds one entry per row, and Value picks the entry at the parent's CurrentRow.
        /// </summary>
        protected readonly RrxPropertyValueArray mValues;
        protected RrxPropertyArray mParent;
        protected readonly RrxDataValidationArray mValidationArray;
        /// <summary>
        /// Stays -1 until RrxPropertyArray.add gives it the last position. CompareTo uses it under
        /// kIndex.
        /// </summary>
        protected int mnIndex;
        protected bool mbMultiEdit;
        protected bool mbShowErrors;
        protected bool mbSortable;
        /// <summary>
        /// which controid (Form)  is linked to this property
        /// </summary>
        protected Control mControl;
        /// <summary>
        /// Serves as the identity in CompareTo and getDataId, and is also the name searched for
        /// under the parent control in connectToControl.
        /// </summary>
        protected string msControlName;
        protected RrxPropertyBase mGridPropertyColumn;
        /// <summary>
        /// Set only by setPropertyValue, and only when the parameters carry an alignment other than
        /// NotSet.
        /// </summary>
        protected System.Windows.Forms.DataGridViewContentAlignment mGridCellAlignment;

        /// <summary>
        /// A new property holds no values yet and no index: RrxPropertyArray.add gives it its
        /// position.
        /// </summary>
        public RrxPropertyBase() {
            mValues = new RrxPropertyValueArray();
            mValidationArray = new RrxDataValidationArray();
            mnIndex = -1;
        }

        /// <summary>
        /// kType compares control names. kIndex compares indexes and gives -2 for a non-property
        /// obj. kValues compares the current row's value with obj and gives -10 when there is no
        /// current value. Any other context gives -2.
        /// </summary>
        public virtual int CompareTo(object obj, int context) {
            if (context == (int)CompareContext.kType) {
                return CompareTo(obj);
            }

            if (context == (int)CompareContext.kIndex) {
                RrxPropertyBase item = obj as RrxPropertyBase;

                if (item == null) {
                    return -2; // item type error
                }

                CompareStatus s = RrxUtils.RrxUtilDb.compare(mnIndex, item.mnIndex);
                GC.KeepAlive(this);
                return (int)s;
            }

            if (context == (int)CompareContext.kValues) {
                RrxPropertyValue value = Value;

                if (value == null) {
                    return -10;
                }

                int iCompare = value.CompareTo(obj);

                GC.KeepAlive(this);
                return iCompare;
            }

            GC.KeepAlive(this);
            return -2;
        }

        /// <summary>
        /// Compares msControlName, not msName, against another property or a bare string, so string
        /// keys match the control name. Any other object gives -1.
        /// </summary>
        public virtual int CompareTo(object obj) {
            string s;

            // context == CompareContext.kType
            RrxPropertyBase item = obj as RrxPropertyBase;
            if (item != null) {
                CompareStatus s1 = RrxUtils.RrxUtilDb.compare(msControlName, item.msControlName);
                GC.KeepAlive(this);
                return (int)s1;
            }

            s = obj as string;
            if (s != null) {
                CompareStatus s2 = RrxUtils.RrxUtilDb.compare(msControlName, s);
                GC.KeepAlive(this);
                return (int)s2;
            }

            GC.KeepAlive(this);
            return -1;
        }

        public virtual object getDataId(int context) {
            return msControlName;
        }

        public virtual object createNew() {
            return null;
        }

        /// <summary>
        /// Does nothing unless sample is a property. Values go through mValues.copyFrom. Parent,
        /// control and grid column are shared references, so the copy reports to the same parent
        /// and control, and the validation array stays this instance's own.
        /// </summary>
        public virtual void copyFrom(object obj, int context) {
            RrxPropertyBase sample = obj as RrxPropertyBase;

            if (sample != null) {
                msName = sample.msName;
                mValues.copyFrom(sample.mValues, (int)CompareContext.kInvalid);
                mParent = sample.mParent;
                mnIndex = sample.mnIndex;
                mbMultiEdit = sample.mbMultiEdit;
                mbShowErrors = sample.mbShowErrors;
                mbSortable = sample.mbSortable;
                mControl = sample.mControl;
                msControlName = sample.msControlName;
                mGridPropertyColumn = sample.mGridPropertyColumn;
            }
        }

        /// <summary>
        /// A null value returns before anything changes. A successful conversion that yields
        /// non-null replaces the value; otherwise the raw value is stored.
        /// </summary>
        public virtual RrxEnums.ResultStatus validate(object value) {
            object converted = null;
            RrxPropertyArray array;
            RrxPropertyValue v;

            v = Value;
            converted = null;
            if (value == null) { 
                return ResultStatus.kNullReference;
            }
            if (validateAndConvert(value, ref converted) == ResultStatus.kOk && converted != null) {
                value = converted;
            }
            // The value is stored and flagged kModified before the parent chain is checked, so a
            // missing parent array or parent of that array returns kNullReference with the value
            // already recorded.
            v.ValueCurrent = value;
            v[PropertyStatus.kModified] = true;
            array = mParent;
            if (array == null) {
                return ResultStatus.kNullReference;
            }
            if (array.Parent == null) {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            // When a DataPropertyEditor is set, its result replaces the result of
            // onPropertyModified.
            RrxEnums.ResultStatus status = mParent.Parent.WorkWithData.onPropertyModified(this);
            if (mParent.Parent.DataPropertyEditor != null) {
                object data = null;
                Control control = mControl;
                status = mParent.Parent.DataPropertyEditor.onPropertyEvent(control, this, PropertyEvent.kPropertyModified, ref data);
            }

            return status;
        }

        /// <summary>
        /// The default conversion is the identity. Overrides can parse or reshape value. On null,
        /// converted is left as it was.
        /// </summary>
        public virtual RrxEnums.ResultStatus validateAndConvert(object value, ref object converted) {
            if (value == null) {
                return ResultStatus.kNullReference;
            }
            converted = value;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// With kAdd, one row's value is appended, or merged into the shared one in multi-edit.
        /// Without kAdd, the current row's value is overwritten. Either way the property must
        /// already belong to an array.
        /// </summary>
        public RrxEnums.ResultStatus setValue(RrxPropertyParameters propertyParams) {
            if (propertyParams == null) {
                return ResultStatus.kNullReference;
            }

            if (mParent == null) {
                return ResultStatus.kNullReference;
            }

            RrxPropertyValue v;
            EditMode editMode = EditMode;

            if (propertyParams[PropertyParametersStatus.kAdd]) {
                // In multi-edit list mode, later items reuse the current value. If it is not
                // already the multiple marker and differs from the new item's value, it becomes
                // the marker so the control shows "multiple values" and not the first item's value.
                if (editMode == EditMode.kListMultiEdit && mValues.size() > 0) {
                    v = Value;
                    if (v == null) {
                        return ResultStatus.kNullReference;
                    }

                    if (!RrxPropertyValue.isValueMultiple(v.ValueCurrent) && v.CompareTo(propertyParams.Value) != 0) {
                        v.ValueCurrent = RrxPropertyValue.getValueMultiple();
                        v.ValueInitial = RrxPropertyValue.getValueMultiple();
                    }
                } else {
                    // Outside multi-edit, and for the first item in it, each add creates a fresh
                    // value. For example, multi-edit items "A", "A", "B" give a value of "A", then
                    // "A" unchanged, then the multiple marker as both initial and current.
                    v = new RrxPropertyValue(propertyParams.Value);
                }

                if (v == null) {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }

                // The parent of the array is checked only on the add path, right before the flags
                // are copied.
                if (mParent.Parent == null) {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }

                // kNotAvailable also counts as read-only, which matches connectToControl disabling
                // the control or cell when either flag is set.
                bool readOnly = (propertyParams[PropertyParametersStatus.kReadOnly] ||
                                 propertyParams[PropertyParametersStatus.kNotAvailable]);
                v[PropertyStatus.kUiReadOnly] = readOnly;
                v[PropertyStatus.kUiReadOnlyNotShown] = propertyParams[PropertyParametersStatus.kUiReadOnlyNotShown];
                v[PropertyStatus.kUiTextBoxBtnReadOnly] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnReadOnly];
                v[PropertyStatus.kUiTextBoxBtnEnableButton] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnEnableButton]; //true if the control has button which will not frozen
                v[PropertyStatus.kUiTextBoxBtnBold] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnBold];
                v[PropertyStatus.kNotAvailable] = propertyParams[PropertyParametersStatus.kNotAvailable];
                v[PropertyStatus.kShowModifiedValue] = propertyParams[PropertyParametersStatus.kShowModifiedValue];
                v[PropertyStatus.kForceValueModified] = propertyParams[PropertyParametersStatus.kForceValueModified];
                v[PropertyStatus.kIgnoreValidation] = propertyParams[PropertyParametersStatus.kIgnoreValidation];
                if (propertyParams.ValueCustom != null) { // if not null then this value will be used instead of value to the control (Example: Thickness); 
                    v[PropertyStatus.kUiCustomValue] = true;
                    v.ValueCustom = propertyParams.ValueCustom;
                }

                mValues.add(v);
            } else {
                v = Value;
                if (v == null) {
                    return ResultStatus.kNullReference;
                }

                // Both initial and current take the new value, so the current row no longer
                // differs from its initial value.
                v.ValueInitial = propertyParams.Value;
                v.ValueCurrent = propertyParams.Value;
            }

            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The three arguments are checked in the order name, parameters, properties. kNotFound
        /// means properties.get(name) gave nothing or gave something that is not a property.
        /// </summary>
        public static ResultStatus setPropertyValue(string name, RrxPropertyArray properties, RrxPropertyParameters propertyParams) {
            if (name == null) {
                return ResultStatus.kNullReference;
            }

            if (propertyParams == null) {
                return ResultStatus.kNullReference;
            }

            if (properties == null) {
                return ResultStatus.kNullReference;
            }

            RrxPropertyBase property = properties.get(name) as RrxPropertyBase;
            if (property == null) {
                return ResultStatus.kNotFound;
            }

            RrxEnums.ResultStatus status = property.setValue(propertyParams);
            // The alignment is applied even when setValue failed, and its status is still
            // returned.
            if (propertyParams.GridCellAlignment != System.Windows.Forms.DataGridViewContentAlignment.NotSet) {
                property.mGridCellAlignment = propertyParams.GridCellAlignment;
            }
            return status;
        }

        /// <summary>
        /// Needs a current-row value, so setValue must come first. Grid mode finds the cell through
        /// getCell, stores the grid as mControl only if no control is bound yet, and sets the
        /// cell's ReadOnly. Otherwise the child control is looked up by msControlName,
        /// eventValidating is subscribed to its Validating event, and Visible and Enabled are taken
        /// from the value's flags.
        /// </summary>
        public virtual RrxEnums.ResultStatus connectToControl(Control parentControl) {
            RrxPropertyValue value = Value;
            if (parentControl == null) {
                return ResultStatus.kNullReference;
            }

            if (value == null) {
                return ResultStatus.kNullReference;
            }

            if (isControlPropertyGrid(parentControl)) {
                RrxIPropertyGrid propertyGrid = parentControl as RrxIPropertyGrid;
                if (propertyGrid == null) {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }

                System.Windows.Forms.DataGridViewCell cell = propertyGrid.getCell(this);
                if (cell == null) {
                    return ResultStatus.kNullReference;
                }

                if (mControl == null) {
                    mControl = parentControl;
                }

                cell.ReadOnly = (value[PropertyStatus.kUiReadOnly] || value[PropertyStatus.kNotAvailable]);
            } else {
                mControl = getChildControl(parentControl, msControlName);

                if (mControl == null) {
                    return ResultStatus.kNullReference;
                }

                mControl.Validating += new System.ComponentModel.CancelEventHandler(eventValidating);

                mControl.Visible = value[PropertyStatus.kUiVisible];
                mControl.Enabled = ((!value[PropertyStatus.kUiReadOnly]) && (!value[PropertyStatus.kNotAvailable]));
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Grid event notifications are suspended while the cell is written and restored before the
        /// successful return.
        /// </summary>
        public virtual RrxEnums.ResultStatus setValueToControl(object value) {
            RrxIPropertyGrid pg = mParent.Parent.DataGridView as RrxIPropertyGrid;
            if (pg != null) {
                pg.suspendEventNotifications();
            }

            if (isControlPropertyGrid(mControl)) {
                // A custom value, for example a thickness, is shown in place of the passed value.
                if (Value[PropertyStatus.kUiCustomValue]) {
                    value = Value.ValueCustom;
                }

                // A cell whose value is flagged not available is left untouched.
                if (!Value[PropertyStatus.kNotAvailable]) {
                    if (pg == null) {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }

                    System.Windows.Forms.DataGridViewCell cell = pg.getCell(this);
                    if (cell == null) {
                        pg.restoreEventNotifications();
                        return ResultStatus.kNullReference;
                    }

                    cell.Value = value;

                    if (Value[PropertyStatus.kShowModifiedValue]) {
                        bool modified;

                        // Strings compare by text. Anything else compares with == on object, which
                        // is reference equality, so two separately boxed 5s count as different.
                        // The flag passed on is true only when value equals the initial value and
                        // kForceValueModified is not set.
                        if (value is string && Value.ValueInitial is string) {
                            modified = (String.Compare((string) value, (string)Value.ValueInitial ) == 0 ? true : false);
                        } else {
                            modified = (value == Value.ValueInitial ? true : false); 
                        }
                        pg.cellValueChanged(this, value, (modified && !Value[PropertyStatus.kForceValueModified])); //single cell
                    }
                    // Repaints the cell so the new value and any modified styling appear.
                    mParent.Parent.DataGridView.InvalidateCell(cell);
                }
            } else {
                if (mControl == null) {
                    if (pg != null) {
                        pg.restoreEventNotifications();
                    }
                    return ResultStatus.kNullReference;
                }
                // Outside the grid, only string values reach Text, and values of any other type
                // are not shown.
                if (value.GetType() == typeof(string)) {
                    string s = value as string;
                    if (s == null) {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }

                    mControl.Text = s;
                }
            }

            
            if (pg != null) {
                pg.restoreEventNotifications();
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Converts first, and a null result returns kNullReference before the status is checked.
        /// It then calls validate, which converts again, stores and notifies. The control is
        /// updated when validation succeeds, and also for kParameterNotInitialized.
        /// </summary>
        public virtual RrxEnums.ResultStatus setValueCurrent(object value) {
            RrxEnums.ResultStatus status;

            // convert
            object converted = null;
            status = validateAndConvert(value, ref converted);
            if (converted == null) {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk) {
                return status;
            }

            // validate
            status = validate(converted);
            if (status == ResultStatus.kOk ||
                (status == ResultStatus.kParameterNotInitialized && converted != null)) {
                status = setValueToControl(converted);
            }

            return status;
        }

        public virtual RrxEnums.ResultStatus eventBeginEdit(System.Windows.Forms.DataGridViewCell cell, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e) {
            return ResultStatus.kOk;
        }

        public virtual System.Windows.Forms.DataGridViewCell createDataGridViewCell() {
            return null;
        }

        /// <summary>
        /// -10 marks the result as invalid, the same code CompareTo gives under kValues when there
        /// is no value.
        /// </summary>
        public virtual int compareValues(object data1, object data2) {
            return -10; //invalid
        }

        /// <summary>
        /// In grid mode mControl is the grid itself. EditedFormattedValue includes text still being
        /// edited in the cell. Returns null when there is no control or no cell.
        /// </summary>
        public object getValueFromControl() {
            object value = null;

            if (isControlPropertyGrid(mControl)) {
                RrxIPropertyGrid propertyGrid = mControl as RrxIPropertyGrid;
                if (propertyGrid == null) {
                    return null;
                }

                System.Windows.Forms.DataGridViewCell cell = propertyGrid.getCell(this);
                if (cell == null) {
                    return null;
                }

                value = cell.EditedFormattedValue;
            } else {
                if (mControl != null) {
                    value = mControl.Text;
                }
            }

            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// validates control value (called on leaving control)
        /// </summary>
        public void eventValidating(object sender, System.ComponentModel.CancelEventArgs e) {
            RrxPropertyValue value = Value;
            
            if (value != null) {
                // Read-only or unavailable values skip validation and leave e.Cancel as the caller
                // set it.
                if ((!value[PropertyStatus.kUiReadOnly]) && (!value[PropertyStatus.kNotAvailable])) {
                    object textValue = getValueFromControl();
                    if (textValue != null) {
                        bool modified = value[PropertyStatus.kModified];
                        string vms = textValue as string;
                        // Checks whether the control is showing the marker used in multi-edit for
                        // differing rows.
                        bool multipleValue = (vms != null && vms.CompareTo(RrxPropertyValue.getValueMultiple()) == 0);
                        if (!modified) { // If control data is not modified
                            // The user has not touched a field that still shows the marker it
                            // started with, so it is accepted without validation.
                            if (multipleValue && RrxPropertyValue.isValueMultiple(value.ValueInitial)) {
                                e.Cancel = false; 
                                GC.KeepAlive(this);
                                return;
                            }
                        } else {
                            // After an edit, typing the marker back is rejected. The stored
                            // current value is restored, and cancelling keeps focus on the
                            // control.
                            if (multipleValue) {
                                setValueToControl(value.ValueCurrent);
                                e.Cancel = true;
                                GC.KeepAlive(this);
                                return;
                            }
                        }

                        // On failure focus stays on the control. On success the control is redrawn
                        // from the stored ValueCurrent, which may be the converted form.
                        if (validate(textValue) != ResultStatus.kOk) {
                            e.Cancel = true;
                        } else {
                            e.Cancel = false;
                            setValueToControl(value.ValueCurrent);
                        }

                        GC.KeepAlive(this);
                    }
                } else {
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Counts the rows whose value equals value. For the current row the control's live content
        /// is compared instead of the stored value. Example: stored "A", "B", "A" with row 1
        /// current and the control showing "A" gives 3. A null value gives 0.
        /// </summary>
        public int countValues(object value) {
            int iRow;
            int count = 0;
            RrxPropertyValue v = null;

            if (value == null) { 
                return 0;
            }

            for (iRow = 0; iRow < mValues.size(); ++iRow) {
                RrxPropertyValue value2;
                RrxPropertyArray rrxPropertyArray = mParent;
                if (iRow != rrxPropertyArray.Parent.CurrentRow) {
                    value2 = mValues.getValueAt(iRow);
                    if (value2 != null && value2.CompareTo(value) == 0) {
                        ++count;
                    }
                } else {
                    // The temporary value is disposed by finally even when continue skips the rest
                    // of the iteration.
                    RrxPropertyValue vc = new RrxPropertyValue();
                    try
                    {
                        v = vc;
                        v.ValueCurrent = getValueFromControl();
                        if  (v.CompareTo(value) == 0) {
                                ++count;
                        } else {
                            continue;
                        }
                    } finally {
                        vc.Dispose();
                    }                    
                }
            }

            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// Moves the parent's current row through each index of this property's values and runs
        /// setValueCurrent on each one, so every row is validated, notified and displayed. The
        /// original row is then restored. Only the last row's status is returned.
        /// </summary>
        public RrxEnums.ResultStatus setAllValues(object value) {
            RrxEnums.ResultStatus status = ResultStatus.kOk;
            RrxPropertyArrayArray pa = mParent.Parent;
            if (value == null) {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            if (pa == null) {
                return ResultStatus.kNullReference;
            }

            int nOldIndex = pa.CurrentRow;
            for (int i = 0; i < mValues.size(); ++i) {
                pa.setCurrentRowByIndex(i);
                status = setValueCurrent(value);
            }

            pa.setCurrentRowByIndex(nOldIndex);

            GC.KeepAlive(this);
            return status;
        }

        /// <summary>
        /// Matches the interface by its simple name through reflection, so any implemented
        /// interface with that name qualifies. A null control gives false.
        /// </summary>
        public static bool isControlPropertyGrid(Control control) {
            string s = "RrxIPropertyGrid";
            return (control != null && control.GetType().GetInterface(s) != null);
        }

        public RrxEnums.EditMode EditMode {
            get {
                RrxPropertyArray array = mParent;

                if (array == null) {
                    return EditMode.kInvalid;
                }

                if (array.Parent == null) {
                    GC.KeepAlive(this);
                    return EditMode.kInvalid;
                }

                EditMode e = mParent.Parent.EditMode;
                GC.KeepAlive(this);
                return e;
            }
        }

        public virtual RrxPropertyValue Value {
            get {
                RrxPropertyArray array = mParent;

                if (array == null) {
                    return null;
                }

                if (array.Parent == null) {
                    GC.KeepAlive(this);
                    return null;
                }

                // The parent's CurrentRow picks the entry. An entry that is not an
                // RrxPropertyValue comes back as null from the as cast.
                RrxPropertyValue v = mValues.getAt(mParent.Parent.CurrentRow) as RrxPropertyValue;

                GC.KeepAlive(this);
                return v;
            }
        }

        public RrxPropertyValueArray Values { get { return mValues; } }
        public RrxDataValidationArray ValidationArray { get { return mValidationArray; } }
        public Control Control { get { return mControl; } }
        public string Name { get { return msName; } set { msName = value; } }
        public string ControlName { get { return msControlName; } set { msControlName = value; } }
        public RrxPropertyArray Parent { get { return mParent; } set { mParent = value; } }
        public int Index { get { return mnIndex; } set { mnIndex = value; } }
        public bool MultiEdit { get { return mbMultiEdit; } set { mbMultiEdit = value; } } //more thаn one rows can be edited at once
        public bool ShowErrors { get { return mbShowErrors; } set { mbShowErrors = value; } }
        public bool Sortable { get { return mbSortable; } set { mbSortable = value; } }
        public RrxPropertyBase GridPropertyColumn { get { return mGridPropertyColumn; } set { mGridPropertyColumn = value; } }
        public System.Windows.Forms.DataGridViewContentAlignment GridCellAlignment { get { return mGridCellAlignment; } set { mGridCellAlignment = value; } }

        /// <summary>
        /// Controls.Find with searchAllChildren true also searches nested containers, for example a
        /// text box inside a panel. The first match wins, and null comes back when there is no name
        /// or no match.
        /// </summary>
        protected Control getChildControl(Control parentControl, string childControlName) {
            if (parentControl == null) {
                return null;
            }

            if (childControlName == null) {
                GC.KeepAlive(this);
                return null;
            }

            if (parentControl.Controls == null) {
                GC.KeepAlive(this);
                return null;
            }

            Control[] children = parentControl.Controls.Find(childControlName, true); 

            if (children == null) {
                GC.KeepAlive(this);
                return null;
            }

            if (children.Length == 0) {
                return null;
            }

            if (children[0] == null) {
                return null;
            }
            return children[0];
        }

        /// <summary>
        /// The finally makes sure mValues is disposed even if disposing the validation array
        /// throws. Nothing happens when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                try
                {
                    mValidationArray.Dispose();
                }
                finally
                {
                    mValues.Dispose();
                }
            }
        }

        public void Dispose() 
        {
          this.Dispose(true);
          GC.SuppressFinalize(this);
          GC.KeepAlive(this);
        }
    }
}
