/*
 * Holds one editable field of a record set, with one value per row, and binds it to a Windows
 * Forms control, which is either a property grid or a named child control. The values live in
 * mValues and are indexed by the current row of the grandparent property array, reached through
 * mParent.Parent. Edits come in through eventValidating or setValueCurrent. Both read or convert
 * the value, pass it through the validation array, store it in the current row and notify the data
 * object and the property editor, then write the normalized value back to the control. Loading
 * goes through setValue or setPropertyValue, which either append a row value or reset the current
 * one as unmodified.
 */
using Jalranix.BrxUi;

namespace Jalranix.BrxData.BrxProperties
{
    using System;
    using Microsoft.VisualBasic.CompilerServices;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;

    /// <summary>
    /// One property column of a data editor. Most members need both mParent and mParent.Parent to
    /// be set and return kNullReference, null or kInvalid when either is missing.
    /// </summary>
    public class BrxPropertyBase : BrxIData, IDisposable
    {
        // Fields
        protected string msName;
        /// <summary>
        /// One BrxPropertyValue per data row. Value picks the entry at the grandparent's
        /// CurrentRow, so any code that reads a specific row must first move the current row with
        /// setCurrentRowByIndex.
        /// </summary>
        protected readonly BrxPropertyValueArray mValues = new BrxPropertyValueArray();
        /// <summary>
        /// The owning property array. Its Parent supplies the current row, edit mode, data object,
        /// property editor and grid view that this class relies on.
        /// </summary>
        protected BrxPropertyArray mParent;
        /// <summary>
        /// Rules applied by validateAndConvert. They can also replace the value with a converted
        /// one.
        /// </summary>
        protected readonly BrxDataValidationArray mValidationArray = new BrxDataValidationArray();
        /// <summary>
        /// Ordinal of the property. CompareTo uses it when the context is 0.
        /// </summary>
        protected int mnIndex;
        protected bool mbMultiEdit;
        protected bool mbShowErrors;
        protected bool mbSortable;
        protected bool mbVisibleByDefault;
        protected bool mbCanBeHidden;
        /// <summary>
        /// Either the grid that hosts every property or the child control found by msControlName.
        /// isControlPropertyGrid decides which branch each method takes.
        /// </summary>
        protected Control mControl;
        /// <summary>
        /// Serves as the identity returned by getDataId and compared by CompareTo, and as the
        /// control name that connectToControl searches for.
        /// </summary>
        protected string msControlName;
        protected BrxPropertyBase mGridPropertyColumn;
        protected Fields mDataField;
        /// <summary>
        /// Cell alignment for grid display. setPropertyValue overwrites it only when the parameters
        /// carry a value other than NotSet.
        /// </summary>
        protected DataGridViewContentAlignment mGridCellAlignment;
        /// <summary>
        /// Stored and returned only through the LastEditedPropertyValue accessor.
        /// </summary>
        protected object mLastEditedPropertyValue;

        // Methods
        private void releaseResources()
        {
        }

        public virtual int CompareTo(object obj, int context)
        {
            // A context of -1 falls back to the plain control-name comparison.
            if (context == -1)
            {
                return this.CompareTo(obj);
            }
            BrxPropertyValue targetProperty;
            // A context of 0 orders properties by mnIndex. A non-property argument gives -2.
            if (context == 0)
            {
                BrxPropertyBase targetBrxProperty = obj as BrxPropertyBase;
                if (targetBrxProperty == null)
                {
                    return -2;
                }
                // The CompareStatus enum value is returned as its integer code.
                CompareStatus indexCompareStatus = BrxUtilDb.compare(this.mnIndex, targetBrxProperty.mnIndex);
                GC.KeepAlive(this);
                return (int)indexCompareStatus;
            }
            // A context of 1 compares the current row's value, not the property, with obj. -10
            // marks a missing row value.
            if (context == 1)
            {
                targetProperty = this.Value;
                if (targetProperty == null)
                {
                    return -10;
                }
                int valueCompareResult = targetProperty.CompareTo(obj);
                GC.KeepAlive(this);
                return valueCompareResult;
            }
            // Any other context value is treated like a mismatched type and gives -2.
            GC.KeepAlive(this);
            return -2;
        }

        /// <summary>
        /// Orders by control name against another property or against a plain string. Null or any
        /// other type gives -1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxPropertyBase targetBrxProperty = obj as BrxPropertyBase;
            string strObject;
            if (targetBrxProperty != null)
            {
                CompareStatus propertyCompareStatus = BrxUtilDb.compare(this.msControlName, targetBrxProperty.msControlName);
                GC.KeepAlive(this);
                return (int)propertyCompareStatus;
            }
            strObject = obj as string;
            if (strObject != null)
            {
                CompareStatus stringCompareStatus = BrxUtilDb.compare(this.msControlName, strObject);
                GC.KeepAlive(this);
                return (int)stringCompareStatus;
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// The context is ignored. The control name is the identity for every context.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return this.msControlName;
        }

        /// <summary>
        /// The base returns null for every NewDataType.
        /// </summary>
        public virtual object createNew(NewDataType newDataType)
        {
            return null;
        }

        /// <summary>
        /// Copies settings and all row values from another property. A non-property argument leaves
        /// this object unchanged.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            BrxPropertyBase targetBrxProperty = obj as BrxPropertyBase;
            if (targetBrxProperty != null)
            {
                this.msName = targetBrxProperty.msName;
                // Parent, control and grid column are reference fields, so after the copy both
                // properties point to the same owner and control objects.
                this.mParent = targetBrxProperty.mParent;
                this.mnIndex = targetBrxProperty.mnIndex;
                this.mbMultiEdit = targetBrxProperty.mbMultiEdit;
                this.mbShowErrors = targetBrxProperty.mbShowErrors;
                this.mbSortable = targetBrxProperty.mbSortable;
                this.mbVisibleByDefault = targetBrxProperty.mbVisibleByDefault;
                this.mbCanBeHidden = targetBrxProperty.mbCanBeHidden;
                this.mControl = targetBrxProperty.mControl;
                this.msControlName = targetBrxProperty.msControlName;
                this.mGridPropertyColumn = targetBrxProperty.mGridPropertyColumn;
                // Only the value array is copied. mDataField, mGridCellAlignment,
                // mLastEditedPropertyValue and the validation rules are not copied.
                this.mValues.copyFrom(targetBrxProperty.mValues, -1);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stores value in the current row, then asks the data object and the property editor to
        /// react. The result is the status of the last notification made, not the validation
        /// status.
        /// </summary>
        public virtual ResultStatus validate(object value, BrxPropertiesContext context)
        {
            BrxPropertiesContext propertiesContext = null;
            ResultStatus returnStatus;
            object convertedValue = null;
            BrxIDataProperties workWithData;
            BrxPropertyArrayArray properties;
            BrxPropertyArray parent;
            Control control;
            object valueCurrentAfterModifiedEvent = null;
            BrxPropertyValue propertyValue = this.Value;
            convertedValue = null;
            // A null value returns before anything is stored or any notification is made.
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            // When validation succeeds with a non-null converted value, that converted value is
            // stored. Otherwise the original value is stored as it is, because the status is
            // overwritten further down.
            returnStatus = this.validateAndConvert(value, context, ref convertedValue);
            if ((returnStatus == ResultStatus.kOk) && (convertedValue != null))
            {
                value = convertedValue;
            }
            // A programmatic change sets both the initial and the current value, so the value does
            // not read as a user edit. Any other context stores only the current value and sets
            // kModified.
            if (context != null && context.Type == PropertiesContextType.kPropertyModifiedProgramaticaly)
            {
                this.setValueProgramaticaly(value, propertyValue);
            }
            else
            {
                propertyValue.ValueCurrent = value;
                propertyValue[PropertyStatus.kModified] = true;
            }
            parent = this.mParent;
            if (parent == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parent.Parent == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            // The new context carries the caller's property array, or null, and is marked
            // kPropertyModifiedValidate for the handlers.
            properties = context != null ? context.Properties : null;
            propertiesContext = new BrxPropertiesContext(properties);
            try
            {
                propertiesContext.Type = PropertiesContextType.kPropertyModifiedValidate;
                properties = this.mParent.Parent;
                if (properties == null)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }
                // The current data object, when present, takes precedence over the generic
                // WorkWithData for the modification callback.
                workWithData = properties.CurrentData;
                if (workWithData != null)
                {
                    returnStatus = workWithData.onPropertyModified(this, propertiesContext);
                }
                else
                {
                    returnStatus = this.mParent.Parent.WorkWithData.onPropertyModified(this, propertiesContext);
                }
                // kNotModified stops here, so the property editor is not told about the change.
                if (returnStatus == ResultStatus.kNotModified)
                {
                    return ResultStatus.kNotModified;
                }
                // The editor's event status becomes the result. The value it may return through
                // the ref argument is not used here.
                if (this.mParent.Parent.DataPropertyEditor != null)
                {
                    valueCurrentAfterModifiedEvent = null;
                    control = this.mControl;
                    returnStatus = this.mParent.Parent.DataPropertyEditor.onPropertyEvent(control, this, PropertyEvent.kPropertyModified, ref valueCurrentAfterModifiedEvent);
                }
                return returnStatus;
            }
            finally
            {
                // Runs on every return inside the try, including the early ones, so the context is
                // always disposed.
                propertiesContext.Dispose();
            }
        }

        /// <summary>
        /// Runs the validation array on value. converted is written only when the status is kOk, so
        /// on failure the caller's variable keeps whatever it held before.
        /// </summary>
        public virtual ResultStatus validateAndConvert(object value, BrxPropertiesContext context, ref object converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            object validatedValue = null;
            ResultStatus returnStatus = this.mValidationArray.validate(value, this, context, ref validatedValue);
            if (returnStatus == ResultStatus.kOk)
            {
                converted = validatedValue;
            }
            return returnStatus;
        }

        /// <summary>
        /// Base conversion uses ToString. Overrides may format per type.
        /// </summary>
        public virtual ResultStatus convertValueToString(object value, BrxPropertiesContext context, ref string converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            converted = value.ToString();
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Base conversion passes the string through unchanged as the object value.
        /// </summary>
        public virtual ResultStatus convertValueFromString(string value, BrxPropertiesContext context, ref object converted)
        {
            if (value == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            converted = value;
            return ResultStatus.kOk;
        }


        public virtual ResultStatus getFilterOperators(ref BrxIntArray filterOps)
        {
            // Alias of the same list as filterOps. Clear and Add act on one object.
            BrxIntArray operators = filterOps;
            if (operators == null)
            {
                return ResultStatus.kNullReference;
            }
            // Replaces any earlier content with exactly two operator codes, 0 and 1.
            operators.Clear();
            filterOps.Add(0);
            filterOps.Add(1);
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Base filtering keeps every value once both arguments are non-null. The operator is not
        /// examined.
        /// </summary>
        public virtual ResultStatus isValueFilteredOut(object value, string filter, FilterOperator filterOperator)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (filter == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            return ResultStatus.kDoNotFilterOut;
        }

        /// <summary>
        /// Loads one value from parameters. With kAdd it appends the next row's value while records
        /// are read. Without it, it resets the current row's value as unmodified. In both cases the
        /// UI status flags are then copied from the parameters.
        /// </summary>
        public ResultStatus setValue(BrxPropertyParameters propertyParams)
        {
            if (propertyParams == null)
            {
                return ResultStatus.kNullReference;
            }
            if (this.mParent == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxPropertyValue newPropertyValue;
            EditMode iDataEditMode = this.EditMode;
            // The add path is taken when building rows, one call per record.
            if (propertyParams[PropertyParametersStatus.kAdd])
            {
                // In list multi-edit, once one value exists, the current row's existing value
                // object is reused and appended again, not a fresh one, so every record in the
                // selection shows a single shared value.
                if ((iDataEditMode == EditMode.kListMultiEdit) && (this.mValues.size() > 0))
                {
                    newPropertyValue = this.Value;
                    if (newPropertyValue == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    // In list multi-edit, a record whose value differs from the shown one turns
                    // the shared value into the "multiple" marker, both current and initial. This
                    // is done only once, while it is not yet the marker and the new value differs
                    // from the shown one.
                    if ((!BrxPropertyValue.isValueMultiple(newPropertyValue.ValueCurrent)) && (newPropertyValue.CompareTo(propertyParams.Value) != 0))
                    {
                        newPropertyValue.ValueCurrent = BrxPropertyValue.getValueMultiple();
                        newPropertyValue.ValueInitial = BrxPropertyValue.getValueMultiple();
                    }
                }
                else
                {
                    // Outside multi-edit, or for the first record, each record gets its own value
                    // object.
                    newPropertyValue = new BrxPropertyValue(propertyParams.Value);
                }
                if (newPropertyValue == null)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }
                if (this.mParent.Parent == null)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }
                // A custom value marks the entry with kUiCustomValue, so setValueToControl shows
                // ValueCustom in the grid instead of the real value.
                if ((propertyParams.ValueCustom) != null)
                {
                    newPropertyValue[PropertyStatus.kUiCustomValue] = true;
                    newPropertyValue.ValueCustom = propertyParams.ValueCustom;
                }
                this.mValues.add(newPropertyValue);
            }
            else
            {
                // The update path changes only the current row. Both initial and current values
                // are set, so it does not count as modified.
                newPropertyValue = this.Value;
                if (newPropertyValue == null)
                {
                    return ResultStatus.kNullReference;
                }
                this.setValueProgramaticaly(propertyParams.Value, newPropertyValue);
            }
            // Unavailable values are also read-only. For example, kReadOnly false and
            // kNotAvailable true give kUiReadOnly true and kNotAvailable true.
            newPropertyValue[PropertyStatus.kUiReadOnly] = propertyParams[PropertyParametersStatus.kReadOnly] || propertyParams[PropertyParametersStatus.kNotAvailable];
            newPropertyValue[PropertyStatus.kUiReadOnlyNotShown] = propertyParams[PropertyParametersStatus.kUiReadOnlyNotShown];
            newPropertyValue[PropertyStatus.kUiTextBoxBtnReadOnly] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnReadOnly];
            newPropertyValue[PropertyStatus.kUiTextBoxBtnEnableButton] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnEnableButton];
            newPropertyValue[PropertyStatus.kUiTextBoxBtnBold] = propertyParams[PropertyParametersStatus.kUiTextBoxBtnBold];
            newPropertyValue[PropertyStatus.kNotAvailable] = propertyParams[PropertyParametersStatus.kNotAvailable];
            newPropertyValue[PropertyStatus.kShowModifiedValue] = propertyParams[PropertyParametersStatus.kShowModifiedValue];
            newPropertyValue[PropertyStatus.kForceValueModified] = propertyParams[PropertyParametersStatus.kForceValueModified];
            newPropertyValue[PropertyStatus.kIgnoreValidation] = propertyParams[PropertyParametersStatus.kIgnoreValidation];
            newPropertyValue[PropertyStatus.kCanBeOverriden] = propertyParams[PropertyParametersStatus.kCanBeOverriden];
            newPropertyValue[PropertyStatus.kInitialValueNotSet] = propertyParams[PropertyParametersStatus.kInitialValueNotSet];
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Finds the property by name in the array and applies setValue to it. A missing name, or a
        /// match that is not a BrxPropertyBase, gives kNotFound.
        /// </summary>
        public static ResultStatus setPropertyValue(string name, BrxPropertyArray properties, BrxPropertyParameters propertyParams)
        {
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            if (propertyParams == null)
            {
                return ResultStatus.kNullReference;
            }
            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxPropertyBase targetProperty = properties.get(name) as BrxPropertyBase;
            if (targetProperty == null)
            {
                return ResultStatus.kNotFound;
            }
            ResultStatus returnStatus = targetProperty.setValue(propertyParams);
            // The alignment is applied even when setValue returned an error status.
            if (propertyParams.GridCellAlignment != DataGridViewContentAlignment.NotSet)
            {
                targetProperty.mGridCellAlignment = propertyParams.GridCellAlignment;
            }
            return returnStatus;
        }

        /// <summary>
        /// Finds the property by name and runs the full edit path: convert, validate, store, notify
        /// and write to the control.
        /// </summary>
        public static ResultStatus setPropertyValueCurrent(string name, BrxPropertyArray properties, object value, BrxPropertiesContext context)
        {
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxPropertyBase targetProperty = properties.get(name) as BrxPropertyBase;
            if (targetProperty == null)
            {
                return ResultStatus.kNotFound;
            }
            return targetProperty.setValueCurrent(value, context);
        }

        /// <summary>
        /// Binds the property to a control. For a property grid, any existing binding is kept.
        /// Otherwise the named descendant is looked up, hooked for validation and shown or enabled
        /// according to the current row's flags.
        /// </summary>
        public virtual ResultStatus connectToControl(Control parentControl, BrxPropertiesContext context)
        {
            if (parentControl == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxPropertyValue propertyValue;
            Control childControl;
            // In the grid case no Validating handler is attached here, and a control bound earlier
            // is not replaced.
            if (isControlPropertyGrid(parentControl))
            {
                if (this.mControl == null)
                {
                    this.mControl = parentControl;
                }
            }
            else
            {
                propertyValue = this.Value;
                if (propertyValue == null)
                {
                    return ResultStatus.kNullReference;
                }
                // The found control replaces mControl even when it is null, so a failed lookup
                // also clears the previous binding.
                childControl = this.getChildControl(parentControl, this.msControlName);
                this.mControl = childControl;
                if (childControl == null)
                {
                    return ResultStatus.kNullReference;
                }
                // The handler is added each time this branch runs for the control.
                this.mControl.Validating += new CancelEventHandler(this.eventValidating);
                this.mControl.Visible = propertyValue[PropertyStatus.kUiVisible];
                // Enabled only when none of read-only, read-only-not-shown or not-available is
                // set. Any one of them disables the control.
                this.mControl.Enabled = !(propertyValue[PropertyStatus.kUiReadOnly] || propertyValue[PropertyStatus.kUiReadOnlyNotShown])
                                      && !propertyValue[PropertyStatus.kNotAvailable];
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes value into the bound control without marking it as an edit. In the grid, the cell
        /// is set and, if requested, the grid is told whether the value differs from its initial
        /// value. A plain control only receives string values through Text.
        /// </summary>
        public virtual ResultStatus setValueToControl(object value, BrxPropertiesContext context)
        {
            if (this.Value == null)
            {
                return ResultStatus.kNullReference;
            }
            // Grid event notifications are suspended so that writing the cell does not re-enter
            // validation. They are restored before returning once suspended.
            BrxIPropertyGrid gridControl = this.mParent.Parent.DataGridView as BrxIPropertyGrid;
            if (gridControl != null)
            {
                gridControl.suspendEventNotifications();
            }
            string strObject;
            bool valuesEqual = false;
            DataGridViewCell gridCell;
            // Grid branch. The target is the cell that the grid maps to this property.
            if (isControlPropertyGrid(this.mControl))
            {
                // The custom display value replaces the passed value for the grid.
                if ((this.Value)[PropertyStatus.kUiCustomValue])
                {
                    value = this.Value.ValueCustom;
                }
                // Not-available values are never written to the cell.
                if (!(this.Value)[PropertyStatus.kNotAvailable])
                {
                    if (gridControl == null)
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }
                    gridCell = gridControl.getCell(this);
                    if (gridCell != null)
                    {
                        gridCell.Value = value;
                    }
                    // Modified highlighting is reported only for user-driven changes. Programmatic
                    // contexts skip it.
                    if ((this.Value)[PropertyStatus.kShowModifiedValue])
                    {
                        if (!(context != null && context.Type == PropertiesContextType.kPropertyModifiedProgramaticaly))
                        {
                            // Two strings are compared by CompareTo. Other values use object
                            // reference equality, so for example two separately boxed integers 5
                            // count as different.
                            if (value is string && this.Value.ValueInitial is string)
                            {
                                strObject = (string)this.Value.ValueInitial;
                                valuesEqual = ((string)value).CompareTo(strObject) == 0;
                            }
                            else
                            {
                                valuesEqual = value == this.Value.ValueInitial;
                            }
                            // kForceValueModified makes the grid show the value as modified even
                            // when it equals the initial value.
                            gridControl.cellValueChanged(this, value, valuesEqual
                                              && !this.Value[PropertyStatus.kForceValueModified]);
                        }
                    }
                    if (gridCell != null)
                    {
                        // Repaints the cell so the new value and highlighting appear.
                        this.mParent.Parent.DataGridView.InvalidateCell(gridCell);
                    }
                }
            }
            else
            {
                // Non-grid branch. With no bound control, notifications are restored and
                // kNullReference is returned.
                if (this.mControl == null)
                {
                    if (gridControl != null)
                    {
                        gridControl.restoreEventNotifications();
                    }
                    return ResultStatus.kNullReference;
                }
                // Only values whose exact runtime type is string reach Text. Other types leave the
                // control unchanged and still return kOk.
                if (value.GetType() == typeof(string))
                {
                    strObject = value as string;
                    if (strObject == null)
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }
                    this.mControl.Text = strObject;
                }
            }
            if (gridControl != null)
            {
                gridControl.restoreEventNotifications();
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Base display form is the value itself.
        /// </summary>
        public virtual object getValueToBeDisplayed(object value, BrxPropertiesContext context)
        {
            return value;
        }

        /// <summary>
        /// Runs validateAndConvert, then validate, and writes the converted value back to the
        /// control on success.
        /// </summary>
        public virtual ResultStatus setValueCurrent(object value, BrxPropertiesContext context)
        {
            object convertedValue = null;
            ResultStatus returnStatus = this.validateAndConvert(value, context, ref convertedValue);
            // converted is set only on kOk, so any failed validation, and a successful one that
            // yields null, comes back from this method as kNullReference.
            if (convertedValue == null)
            {
                return ResultStatus.kNullReference;
            }
            if (returnStatus != ResultStatus.kOk)
            {
                return returnStatus;
            }
            // validate stores the converted value in the current row and runs the modification
            // callbacks.
            returnStatus = this.validate(convertedValue, context);
            // The control is also refreshed when the callbacks report kParameterNotInitialized.
            if (returnStatus == ResultStatus.kOk || (returnStatus == ResultStatus.kParameterNotInitialized && convertedValue != null))
            {
                returnStatus = this.setValueToControl(convertedValue, context);
            }
            return returnStatus;
        }

        /// <summary>
        /// Puts value back as the current row's value without touching its initial value or flags.
        /// </summary>
        public virtual ResultStatus restoreOldValue(object value)
        {
            this.Value.ValueCurrent = value;
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Base hook before a grid cell editor is shown. It does nothing and reports kOk.
        /// </summary>
        public virtual ResultStatus eventBeginEdit(DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Base provides no cell type. Null returned here means no custom cell.
        /// </summary>
        public virtual DataGridViewCell createDataGridViewCell()
        {
            return null;
        }

        /// <summary>
        /// Base returns -10, the same code CompareTo uses for a missing value, whatever the
        /// arguments.
        /// </summary>
        public virtual int compareValues(object data1, object data2, BrxPropertiesContext context)
        {
            return -10;
        }

        /// <summary>
        /// Reads the raw value now shown in the bound control, or null when no control or grid cell
        /// is available.
        /// </summary>
        public object getValueFromControl()
        {
            object currentValue = null;
            BrxIPropertyGrid gridControl;
            DataGridViewCell gridCell;
            BrxPropertyMultiple multipleProperty;
            BrxPropertyList targetProperty;
            // In the grid, the cell for this property is read through the grid interface.
            if (isControlPropertyGrid(this.mControl))
            {
                gridControl = this.mControl as BrxIPropertyGrid;
                if (gridControl == null)
                {
                    return null;
                }
                gridCell = gridControl.getCell(this);
                if (gridCell == null)
                {
                    return null;
                }
                // For a multiple-type property, its current sub-property decides whether list
                // rules apply.
                multipleProperty = this as BrxPropertyMultiple;
                if (multipleProperty != null)
                {
                    targetProperty = multipleProperty.CurrentProperty as BrxPropertyList;
                }
                else
                {
                    targetProperty = this as BrxPropertyList;
                }
                // A list that does not accept new entries takes the committed cell value. Other
                // properties take EditedFormattedValue, the text as typed, so uncommitted edits
                // are seen.
                if (targetProperty != null && !targetProperty.AddNewEntry)
                {
                    currentValue = gridCell.Value;
                }
                else
                {
                    currentValue = gridCell.EditedFormattedValue;
                }
            }
            else
            {
                // A plain control returns its Text, so the result is always a string there.
                if (this.mControl != null)
                {
                    currentValue = this.mControl.Text;
                }
            }
            GC.KeepAlive(this);
            return currentValue;
        }

        /// <summary>
        /// Validating handler for the bound control or grid. It reads what the user entered,
        /// validates it through validate and sets e.Cancel to keep focus when the value is
        /// rejected.
        /// </summary>
        public void eventValidating(object sender, CancelEventArgs e)
        {
            BrxPropertiesContext propertiesContext = null;
            BrxPropertyValue propertyValue = this.Value;
            object currentValue;
            int rowIndex;
            DataGridViewRow gridRow;
            BrxTreeGridNode targetNode;
            DataGridViewCellValidatingEventArgs cellEventArgs;
            BrxPropertyArrayArray properties = null;
            BrxIPropertyGrid senderGrid;
            BrxIPropertyGrid gridControl;
            string currentValueStr;
            bool currentValueWasEdited;
            bool currentValueIsMultiple;
            ResultStatus validationStatus;
            if (propertyValue != null)
            {
                // Read-only, read-only-not-shown and not-available values are not validated, and
                // e.Cancel keeps its incoming value.
                if (!(propertyValue[PropertyStatus.kUiReadOnly]
                       || propertyValue[PropertyStatus.kUiReadOnlyNotShown]
                       || propertyValue[PropertyStatus.kNotAvailable]))
                {
                    if (sender != null)
                    {
                        senderGrid = sender as BrxIPropertyGrid;
                        // Only a grid sender supplies the property array that the row mapping
                        // below needs.
                        if (senderGrid != null)
                        {
                            properties = senderGrid.getPropertyArrayArray();
                        }
                    }
                    propertiesContext = new BrxPropertiesContext(properties);
                    try
                    {
                        propertiesContext.Type = PropertiesContextType.kPropertyModifiedValidate;
                        currentValue = this.getValueFromControl();
                        // No readable value ends validation without cancelling.
                        if (currentValue == null)
                        {
                            return;
                        }
                        currentValueStr = currentValue as string;
                        currentValueWasEdited = propertyValue[PropertyStatus.kModified];
                        // True when the control still shows the multi-edit marker text.
                        currentValueIsMultiple = currentValueStr != null && currentValueStr.CompareTo(BrxPropertyValue.getValueMultiple()) == 0;
                        // After an edit, the marker cannot be committed. The stored value is
                        // written back and focus is kept.
                        if (currentValueWasEdited)
                        {
                            if (currentValueIsMultiple)
                            {
                                this.setValueToControl(propertyValue.ValueCurrent, propertiesContext);
                                e.Cancel = true;
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                        else if (currentValueIsMultiple && BrxPropertyValue.isValueMultiple(propertyValue.ValueInitial))
                        {
                            e.Cancel = false;
                            GC.KeepAlive(this);
                            return;
                        }
                        gridControl = this.mParent.Parent.DataGridView as BrxIPropertyGrid;
                        cellEventArgs = e as DataGridViewCellValidatingEventArgs;
                        // In a grid view the row index is moved to the data row, so Value below
                        // reads the edited record.
                        if (cellEventArgs != null && gridControl != null && gridControl.getGridType() == GridType.kGridView)
                        {
                            rowIndex = cellEventArgs.RowIndex;
                            gridRow = this.mParent.Parent.DataGridView.Rows[cellEventArgs.RowIndex];
                            // A row tagged with a tree node uses the node's DataArrayIndex instead
                            // of the visible row index.
                            if (!(gridRow.Tag is BrxGridTag))
                            {
                                targetNode = gridRow.Tag as BrxTreeGridNode;
                                if (targetNode != null)
                                {
                                    _ = targetNode.GridTag;
                                    rowIndex = targetNode.DataArrayIndex;
                                }
                            }
                            // properties comes from the sender grid. A non-grid sender leaves it
                            // null.
                            properties.setCurrentRowByIndex(rowIndex);
                            // Re-reads Value because the current row may have changed.
                            propertyValue = this.Value;
                        }
                        // IntData tells handlers where the edit came from: the cell's row index,
                        // -1 without a cell, and -2 for any grid view. For example, row 4 of a
                        // grid view gives -2.
                        if (cellEventArgs != null)
                        {
                            propertiesContext.IntData = cellEventArgs.RowIndex;
                        }
                        else
                        {
                            propertiesContext.IntData = -1;
                        }
                        if (gridControl != null && gridControl.getGridType() == GridType.kGridView)
                        {
                            propertiesContext.IntData = -2;
                        }

                        // validate also stores the value and runs the modification callbacks.
                        validationStatus = this.validate(currentValue, propertiesContext);
                        // kEqualValues accepts the edit without rewriting the control. kOk
                        // rewrites it with the stored, possibly converted, current value.
                        if (validationStatus == ResultStatus.kOk
                             || validationStatus == ResultStatus.kEqualValues)
                        {
                            e.Cancel = false;
                            if (validationStatus == ResultStatus.kOk)
                            {
                                this.setValueToControl(propertyValue.ValueCurrent, propertiesContext);
                            }
                        }
                        else
                        {
                            // Any other status keeps focus in the control.
                            e.Cancel = true;
                        }
                    }
                    finally
                    {
                        propertiesContext.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Counts the rows whose value equals value. For the current row the control's live value
        /// is used instead of the stored one. A null value gives 0.
        /// </summary>
        public int countValues(object value)
        {
            BrxPropertyValue valueTmp = null;
            if (value == null)
            {
                return 0;
            }
            int counter = 0;
            int sizeArray = this.mValues.size();
            for (int i = 0; i < sizeArray; i++)
            {
                BrxPropertyValue storedValue;
                // For example, with rows A, B, A, current row 1 and the control showing A,
                // counting A gives 3.
                if (i != this.mParent.Parent.CurrentRow)
                {
                    storedValue = this.mValues.getValueAt(i);
                    if (storedValue != null && storedValue.CompareTo(value) == 0)
                    {
                        counter++;
                    }
                }
                else
                {
                    // A temporary value wraps the control's content so the same CompareTo rule
                    // applies. It is disposed after each comparison.
                    valueTmp = new BrxPropertyValue();
                    try
                    {
                        valueTmp.ValueCurrent = this.getValueFromControl();
                        if (valueTmp.CompareTo(value) == 0)
                        {
                            counter++;
                        }
                    }
                    finally
                    {
                        valueTmp.Dispose();
                    }
                }
            }
            GC.KeepAlive(this);
            return counter;
        }

        /// <summary>
        /// Applies value to every row by moving the current row and calling setValueCurrent. The
        /// original current row is restored afterwards.
        /// </summary>
        public ResultStatus setAllValues(object value, BrxPropertiesContext context)
        {
            ResultStatus returnStatus = ResultStatus.kOk;
            BrxPropertyArrayArray properties = this.mParent.Parent;
            if (value == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }
            // Saved so the loop's row changes are undone at the end.
            int savedRow = properties.CurrentRow;
            int sizeArray = this.mValues.size();
            for (int i = 0; i < sizeArray; i++)
            {
                properties.setCurrentRowByIndex(i);
                // Each row's status overwrites the previous one, so only the last row's status is
                // returned. For example, ok, fail, ok returns ok.
                returnStatus = this.setValueCurrent(value, context);
            }
            properties.setCurrentRowByIndex(savedRow);
            GC.KeepAlive(this);
            return returnStatus;
        }

        /// <summary>
        /// Sets both initial and current values so the value reads as unchanged. A null
        /// propertyValue means the current row's value. The kModified flag is not cleared here.
        /// </summary>
        public ResultStatus setValueProgramaticaly(object value, BrxPropertyValue propertyValue)
        {
            if (propertyValue == null)
            {
                propertyValue = this.Value;
                if (propertyValue == null)
                {
                    return ResultStatus.kNullReference;
                }
            }
            propertyValue.ValueInitial = value;
            propertyValue.ValueCurrent = value;
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Treats a control as a property grid when its type implements an interface with the
        /// simple name BrxIPropertyGrid. Null gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isControlPropertyGrid(Control control)
        {
            string interfaceName;
            if (control != null)
            {
                interfaceName = "BrxIPropertyGrid";
                // Type.GetInterface matches by that name through reflection, not by a type
                // reference.
                if (control.GetType().GetInterface(interfaceName) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills values with the trimmed string form of each row's current value. Null,
        /// not-available and empty or blank values are skipped. For example, " a ", "" and null
        /// give just "a".
        /// </summary>
        public virtual ResultStatus getAllValues(ref BrxArray values)
        {
            string valueAsString = null;
            BrxPropertiesContext propertiesContext = null;
            BrxPropertyValue valueTemp;
            BrxPropertyArrayArray properties;
            if (values == null)
            {
                return ResultStatus.kNullReference;
            }
            // The caller's array is emptied first, so the result holds only this call's values.
            values.removeAll();
            valueAsString = null;
            properties = this.mParent.Parent;
            if (properties == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            propertiesContext = new BrxPropertiesContext(null);
            try
            {
                // Marks conversions as value retrieval, so overrides of convertValueToString can
                // tell it apart from editing.
                propertiesContext.Type = PropertiesContextType.kEventGetPropertyValue;
                int savedRow = properties.CurrentRow;
                int sizeArray = this.mValues.size();
                for (int row = 0; row < sizeArray; row++)
                {
                    // The current row is moved for each entry so row-dependent conversions see the
                    // right record. It is restored after the loop.
                    properties.setCurrentRowByIndex(row);
                    valueTemp = this.mValues.getValueAt(row);
                    if (valueTemp != null && valueTemp.ValueCurrent != null && !valueTemp[PropertyStatus.kNotAvailable])
                    {
                        this.convertValueToString(valueTemp.ValueCurrent, propertiesContext, ref valueAsString);
                        if (valueAsString != null)
                        {
                            valueAsString = valueAsString.Trim();
                        }
                        if (!(string.IsNullOrEmpty(valueAsString)))
                        {
                            values.add(valueAsString);
                        }
                    }
                }
                properties.setCurrentRowByIndex(savedRow);
                GC.KeepAlive(this);
            }
            finally
            {
                propertiesContext.Dispose();
            }
            return ResultStatus.kOk;
        }

        // Properties
        public EditMode EditMode
        {
            // Edit mode of the owning array set, or kInvalid when the parent chain is incomplete.
            get
            {
                BrxPropertyArray parent = this.mParent;
                if (parent == null)
                {
                    return EditMode.kInvalid;
                }
                if (parent.Parent == null)
                {
                    GC.KeepAlive(this);
                    return EditMode.kInvalid;
                }
                return this.mParent.Parent.EditMode;
            }
        }

        public virtual BrxPropertyValue Value
        {
            // The current row's value, or null when the parent chain is missing or the entry is
            // not a BrxPropertyValue.
            get
            {
                BrxPropertyArray parent = this.mParent;
                if (parent == null)
                {
                    return null;
                }
                if (parent.Parent == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // CurrentRow indexes mValues directly, so the row order must match the order in
                // which setValue added the values.
                return this.mValues.getAt(this.mParent.Parent.CurrentRow) as BrxPropertyValue;
            }
        }

        public BrxPropertyValueArray Values
        {
            get
            {
                return this.mValues;
            }
        }

        public BrxDataValidationArray ValidationArray
        {
            get
            {
                return this.mValidationArray;
            }
        }

        public Control Control
        {
            // Either the shared grid or the property's own control, depending on connectToControl.
            get
            {
                return this.mControl;
            }
        }

        public string Name
        {
            get
            {
                return this.msName;
            }
            set
            {
                this.msName = value;
            }
        }

        public string ControlName
        {
            // Setting this changes both the identity used by CompareTo and the name
            // connectToControl looks up.
            get
            {
                return this.msControlName;
            }
            set
            {
                this.msControlName = value;
            }
        }

        public BrxPropertyArray Parent
        {
            get
            {
                return this.mParent;
            }
            set
            {
                this.mParent = value;
            }
        }

        public int Index
        {
            // Ordering key for CompareTo with context 0.
            get
            {
                return this.mnIndex;
            }
            set
            {
                this.mnIndex = value;
            }
        }

        public bool MultiEdit
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbMultiEdit;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbMultiEdit = value;
            }
        }

        public bool ShowErrors
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbShowErrors;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbShowErrors = value;
            }
        }

        public bool Sortable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbSortable;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbSortable = value;
            }
        }

        public bool VisibleByDefault
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbVisibleByDefault;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbVisibleByDefault = value;
            }
        }

        public bool CanBeHidden
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbCanBeHidden;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbCanBeHidden = value;
            }
        }

        public BrxPropertyBase GridPropertyColumn
        {
            get
            {
                return this.mGridPropertyColumn;
            }
            set
            {
                this.mGridPropertyColumn = value;
            }
        }

        public DataGridViewContentAlignment GridCellAlignment
        {
            // NotSet is never written by setPropertyValue, so it stays at its earlier value unless
            // set here.
            get
            {
                return this.mGridCellAlignment;
            }
            set
            {
                this.mGridCellAlignment = value;
            }
        }

        public Fields DataField
        {
            get
            {
                return this.mDataField;
            }
            set
            {
                this.mDataField = value;
            }
        }

        public object LastEditedPropertyValue
        {
            get
            {
                return this.mLastEditedPropertyValue;
            }
            set
            {
                this.mLastEditedPropertyValue = value;
            }
        }

        // Methods
        protected Control getChildControl(Control parentControl, string childControlName)
        {
            // Searches all descendants of parentControl for controls whose Name matches, and
            // returns the first match. With no match, or with a null argument, it returns null.
            if (parentControl == null)
            {
                return null;
            }
            if (childControlName == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            if (parentControl.Controls == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // Passing true makes Find search nested containers too, so the control can sit inside
            // panels or tabs.
            Control[] resultArray = parentControl.Controls.Find(childControlName, true);
            if (resultArray == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            if (resultArray.Length == 0)
            {
                return null;
            }
            // When several controls share the name, the first one found wins.
            Control controlResult = resultArray[0];
            if (controlResult == null)
            {
                return null;
            }
            return controlResult;
        }

        /// <summary>
        /// With disposing true, the validation array and then the value array are disposed. The
        /// nested finally disposes the values even if an earlier step throws.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mValidationArray).Dispose();
                    }
                    finally
                    {
                        ((IDisposable)mValues).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Disposes owned arrays and tells the runtime that no finalization is needed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
