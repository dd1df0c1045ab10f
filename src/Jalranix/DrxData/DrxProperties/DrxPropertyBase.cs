using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Editable property linked to one form control or one grid cell, holding one value per row of
    /// the parent DrxPropertyArrayArray; the value for the current row is read through Value.
    /// </summary>
    public class DrxPropertyBase : DrxIData, IDisposable
    {
        /// <summary>
        /// Compare contexts: by control name (the key of a DrxPropertyArray), by index (its second
        /// context) and by the current row's value.
        /// </summary>
        public const int kCompareByName = -1;
        public const int kCompareByIndex = 0;
        public const int kCompareByValues = 1;

        protected internal string msName;
        protected readonly DrxPropertyValueArray mValues = new DrxPropertyValueArray();
        protected readonly DrxDataValidationArray mValidationArray = new DrxDataValidationArray();
        protected internal DrxPropertyArray mParent;
        protected int mnIndex;
        protected bool mbMultiEdit;
        protected bool mbShowErrors = true;
        protected bool mbSortable = true;
        /// <summary>
        /// The form control (or the property grid) linked to this property.
        /// </summary>
        protected Control mControl;
        protected string msControlName;
        protected internal DrxPropertyBase mGridPropertyColumn;
        protected DataGridViewContentAlignment mGridCellAlignment = DataGridViewContentAlignment.NotSet;

        public DrxPropertyBase()
        {
        }

        /// <summary>
        /// By index compares mnIndex, by values compares the current row's value with obj; any
        /// other context orders by control name. -2 marks an argument of the wrong type, -10 a
        /// missing current value.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (context == kCompareByIndex)
            {
                DrxPropertyBase item = obj as DrxPropertyBase;
                if (item == null)
                {
                    return -2;
                }
                return (int)DrxUtilDb.compare(mnIndex, item.mnIndex);
            }
            if (context == kCompareByValues)
            {
                DrxPropertyValue value = Value;
                if (value == null)
                {
                    return -10;
                }
                return value.CompareTo(obj);
            }
            return CompareTo(obj);
        }

        /// <summary>
        /// Orders by control name, whether obj is another property or a plain string, so a lookup
        /// can pass the control name directly; any other type returns -1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            DrxPropertyBase item = obj as DrxPropertyBase;
            if (item != null)
            {
                return (int)DrxUtilDb.compare(msControlName, item.msControlName);
            }
            string s = obj as string;
            if (s != null)
            {
                return (int)DrxUtilDb.compare(msControlName, s);
            }
            return -1;
        }

        public virtual object getDataId(int context)
        {
            return msControlName;
        }

        public virtual object createNew()
        {
            return null;
        }

        /// <summary>
        /// Copies state from another property, including the parent, the control and the grid
        /// column references, so both objects end up sharing them.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            DrxPropertyBase sample = obj as DrxPropertyBase;
            if (sample != null)
            {
                msName = sample.msName;
                mValues.copyFrom(sample.mValues, context);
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
        /// Stores value as the current row's value, marks it modified and then notifies the owner
        /// and the property editor; the editor's result replaces the owner's. A conversion failure
        /// is ignored and the raw value is stored as it is.
        /// </summary>
        public virtual ResultStatus validate(object value)
        {
            object converted = null;
            DrxPropertyValue v = Value;
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (v == null)
            {
                return ResultStatus.kNullReference;
            }
            if (validateAndConvert(value, ref converted) == ResultStatus.kOk && converted != null)
            {
                value = converted;
            }
            v.ValueCurrent = value;
            v[PropertyStatus.kModified] = true;

            DrxPropertyArrayArray owner = mParent.Parent;
            ResultStatus status = ResultStatus.kOk;
            if (owner.WorkWithData != null)
            {
                status = owner.WorkWithData.onPropertyModified(this);
            }
            if (owner.DataPropertyEditor != null)
            {
                object data = null;
                status = owner.DataPropertyEditor.onPropertyEvent(mControl, this, PropertyEvent.kPropertyModified, ref data);
            }
            return status;
        }

        /// <summary>
        /// The base class only passes the value through; derived types override this to parse or
        /// convert entered text.
        /// </summary>
        public virtual ResultStatus validateAndConvert(object value, ref object converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            converted = value;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// With kAdd a value is appended for a newly selected item; otherwise the current row's
        /// initial and current values are both reset. In list multi-edit, later items share the
        /// first item's value, which turns into the "multiple values" marker when they differ.
        /// </summary>
        public ResultStatus setValue(DrxPropertyParameters propertyParams)
        {
            if (propertyParams == null || mParent == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyValue v;
            if (propertyParams[PropertyParametersStatus.kAdd])
            {
                if (EditMode == EditMode.kListMultiEdit && mValues.size() > 0)
                {
                    v = Value;
                    if (v == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (!DrxPropertyValue.isValueMultiple(v.ValueCurrent) && v.CompareTo(propertyParams.Value) != 0)
                    {
                        v.ValueCurrent = DrxPropertyValue.getValueMultiple();
                        v.ValueInitial = DrxPropertyValue.getValueMultiple();
                    }
                }
                else
                {
                    v = new DrxPropertyValue(propertyParams.Value);
                }
                if (mParent.Parent == null)
                {
                    return ResultStatus.kNullReference;
                }
                // A value that is not available is also read-only in the UI.
                v[PropertyStatus.kUiReadOnly] = propertyParams[PropertyParametersStatus.kReadOnly] || propertyParams[PropertyParametersStatus.kNotAvailable];
                v[PropertyStatus.kUiTextBoxBtnReadOnly] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnReadOnly];
                v[PropertyStatus.kUiTextBoxBtnEnableButton] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnEnableButton];
                v[PropertyStatus.kNotAvailable] = propertyParams[PropertyParametersStatus.kNotAvailable];
                v[PropertyStatus.kShowModifiedValue] = propertyParams[PropertyParametersStatus.kShowModifiedValue];
                v[PropertyStatus.kForceValueModified] = propertyParams[PropertyParametersStatus.kForceValueModified];
                // ValueCustom, when given, is shown in a grid cell in place of Value.
                if (propertyParams.ValueCustom != null)
                {
                    v[PropertyStatus.kUiCustomValue] = true;
                    v.ValueCustom = propertyParams.ValueCustom;
                }
                mValues.add(v);
            }
            else
            {
                v = Value;
                if (v == null)
                {
                    return ResultStatus.kNullReference;
                }
                v.ValueInitial = propertyParams.Value;
                v.ValueCurrent = propertyParams.Value;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Looks the property up by name and sets it. The alignment is copied only when it is not
        /// NotSet, so an earlier alignment survives later calls that leave it unset.
        /// </summary>
        public static ResultStatus setPropertyValue(string name, DrxPropertyArray properties, DrxPropertyParameters propertyParams)
        {
            if (name == null || propertyParams == null || properties == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyBase property = properties.get(name) as DrxPropertyBase;
            if (property == null)
            {
                return ResultStatus.kNotFound;
            }
            ResultStatus status = property.setValue(propertyParams);
            if (propertyParams.GridCellAlignment != DataGridViewContentAlignment.NotSet)
            {
                property.mGridCellAlignment = propertyParams.GridCellAlignment;
            }
            return status;
        }

        /// <summary>
        /// In a grid, the cell is made read-only as the value says and the grid becomes the control
        /// if none is set yet. Otherwise the named child control is found, hooked to Validating,
        /// and its visibility and enabled state are taken from the current value.
        /// </summary>
        public virtual ResultStatus connectToControl(Control parentControl)
        {
            DrxPropertyValue value = Value;
            if (parentControl == null)
            {
                return ResultStatus.kNullReference;
            }
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (isControlPropertyGrid(parentControl))
            {
                DrxIPropertyGrid propertyGrid = (DrxIPropertyGrid)parentControl;
                DataGridViewCell cell = propertyGrid.getCell(this);
                if (cell == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (mControl == null)
                {
                    mControl = parentControl;
                }
                cell.ReadOnly = (value[PropertyStatus.kUiReadOnly] || value[PropertyStatus.kNotAvailable]);
            }
            else
            {
                mControl = getChildControl(parentControl, msControlName);
                if (mControl == null)
                {
                    return ResultStatus.kNullReference;
                }
                mControl.Validating += new System.ComponentModel.CancelEventHandler(eventValidating);
                mControl.Visible = value[PropertyStatus.kUiVisible];
                mControl.Enabled = (!value[PropertyStatus.kUiReadOnly]) && (!value[PropertyStatus.kNotAvailable]);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes value to the grid cell (or its custom value, when the row has one) with the
        /// grid's change notifications suspended; a plain control gets string values as its Text.
        /// </summary>
        public virtual ResultStatus setValueToControl(object value)
        {
            if (isControlPropertyGrid(mControl))
            {
                DrxIPropertyGrid pg = (DrxIPropertyGrid)mControl;
                DrxPropertyValue current = Value;
                if (current == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (current[PropertyStatus.kUiCustomValue])
                {
                    value = current.ValueCustom;
                }
                if (!current[PropertyStatus.kNotAvailable])
                {
                    DataGridViewCell cell = pg.getCell(this);
                    if (cell == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    pg.suspendEventNotifications();
                    try
                    {
                        cell.Value = value;
                        if (current[PropertyStatus.kShowModifiedValue])
                        {
                            // Strings are compared by content, other values by reference.
                            bool unchanged = (value is string s && current.ValueInitial is string s0)
                                ? string.Compare(s, s0) == 0
                                : value == current.ValueInitial;
                            pg.cellValueChanged(this, value, unchanged && !current[PropertyStatus.kForceValueModified]);
                        }
                        cell.DataGridView?.InvalidateCell(cell);
                    }
                    finally
                    {
                        pg.restoreEventNotifications();
                    }
                }
            }
            else
            {
                if (mControl == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (value is string s)
                {
                    mControl.Text = s;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Converts first and then validates; validate stores the value and notifies listeners
        /// before the control is updated.
        /// </summary>
        public virtual ResultStatus setValueCurrent(object value)
        {
            object converted = null;
            ResultStatus status = validateAndConvert(value, ref converted);
            if (converted == null)
            {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            status = validate(converted);
            if (status == ResultStatus.kOk || status == ResultStatus.kParameterNotInitialized)
            {
                status = setValueToControl(converted);
            }
            return status;
        }

        public virtual ResultStatus eventBeginEdit(DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e)
        {
            return ResultStatus.kOk;
        }

        public virtual DataGridViewCell createDataGridViewCell()
        {
            return null;
        }

        /// <summary>
        /// For a grid this returns the cell's edited formatted value, which may differ from the
        /// committed Value; for other controls it returns their Text.
        /// </summary>
        public object getValueFromControl()
        {
            if (isControlPropertyGrid(mControl))
            {
                DataGridViewCell cell = ((DrxIPropertyGrid)mControl).getCell(this);
                return cell?.EditedFormattedValue;
            }
            return mControl?.Text;
        }

        /// <summary>
        /// Validates the control's value on leaving it; a failure cancels the event, which keeps
        /// the focus in the control. The "multiple values" marker left as it was is accepted.
        /// </summary>
        public void eventValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DrxPropertyValue value = Value;
            if (value == null || value[PropertyStatus.kUiReadOnly] || value[PropertyStatus.kNotAvailable])
            {
                return;
            }
            object textValue = getValueFromControl();
            if (textValue == null)
            {
                return;
            }
            string vms = textValue as string;
            bool multipleValue = (vms != null && vms.CompareTo(DrxPropertyValue.getValueMultiple()) == 0);
            if (!value[PropertyStatus.kModified])
            {
                if (multipleValue && DrxPropertyValue.isValueMultiple(value.ValueInitial))
                {
                    e.Cancel = false;
                    return;
                }
            }
            else if (multipleValue)
            {
                setValueToControl(value.ValueCurrent);
                e.Cancel = true;
                return;
            }
            if (validate(textValue) != ResultStatus.kOk)
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
                setValueToControl(value.ValueCurrent);
            }
        }

        /// <summary>
        /// Counts the rows holding value. For the current row the control's text is used in place
        /// of the stored value, so edits not yet taken over count too.
        /// </summary>
        public int countValues(object value)
        {
            int count = 0;
            if (value == null)
            {
                return 0;
            }
            for (int iRow = 0; iRow < mValues.size(); ++iRow)
            {
                if (iRow != mParent.Parent.CurrentRow)
                {
                    DrxPropertyValue stored = mValues.getValueAt(iRow);
                    if (stored != null && stored.CompareTo(value) == 0)
                    {
                        ++count;
                    }
                }
                else
                {
                    using (DrxPropertyValue shown = new DrxPropertyValue(getValueFromControl()))
                    {
                        if (shown.CompareTo(value) == 0)
                        {
                            ++count;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Applies value to every row by moving the current row and restores the previous row
        /// afterward; only the last row's status is returned.
        /// </summary>
        public ResultStatus setAllValues(object value)
        {
            ResultStatus status = ResultStatus.kOk;
            DrxPropertyArrayArray pa = mParent?.Parent;
            if (value == null || pa == null)
            {
                return ResultStatus.kNullReference;
            }
            int nOldIndex = pa.CurrentRow;
            for (int i = 0; i < mValues.size(); ++i)
            {
                pa.setCurrentRowByIndex(i);
                status = setValueCurrent(value);
            }
            pa.setCurrentRowByIndex(nOldIndex);
            return status;
        }

        /// <summary>
        /// Matches the interface by its simple name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isControlPropertyGrid(Control control)
        {
            return control != null && control.GetType().GetInterface("DrxIPropertyGrid") != null;
        }

        public EditMode EditMode
        {
            get
            {
                if (mParent == null || mParent.Parent == null)
                {
                    return EditMode.kInvalid;
                }
                return mParent.Parent.EditMode;
            }
        }

        /// <summary>
        /// Returns the value for the owner's current row, or null when the property is not attached
        /// to a parent array whose parent is set.
        /// </summary>
        public virtual DrxPropertyValue Value
        {
            get
            {
                if (mParent == null || mParent.Parent == null)
                {
                    return null;
                }
                return mValues.getAt(mParent.Parent.CurrentRow) as DrxPropertyValue;
            }
        }

        public DrxPropertyValueArray Values { get { return mValues; } }
        public DrxDataValidationArray ValidationArray { get { return mValidationArray; } }
        public Control Control { get { return mControl; } }
        public string Name { get { return msName; } set { msName = value; } }
        public string ControlName { get { return msControlName; } set { msControlName = value; } }
        public DrxPropertyArray Parent { get { return mParent; } set { mParent = value; } }
        public int Index { get { return mnIndex; } set { mnIndex = value; } }
        public bool MultiEdit { get { return mbMultiEdit; } set { mbMultiEdit = value; } }
        public bool ShowErrors { get { return mbShowErrors; } set { mbShowErrors = value; } }
        public bool Sortable { get { return mbSortable; } set { mbSortable = value; } }
        public DrxPropertyBase GridPropertyColumn { get { return mGridPropertyColumn; } set { mGridPropertyColumn = value; } }
        public DataGridViewContentAlignment GridCellAlignment { get { return mGridCellAlignment; } set { mGridCellAlignment = value; } }

        /// <summary>
        /// Searches the whole subtree and returns the first control with that name, or null.
        /// </summary>
        protected Control getChildControl(Control parentControl, string childControlName)
        {
            if (parentControl == null || childControlName == null)
            {
                return null;
            }
            Control[] children = parentControl.Controls.Find(childControlName, true);
            return (children.Length == 0) ? null : children[0];
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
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
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
