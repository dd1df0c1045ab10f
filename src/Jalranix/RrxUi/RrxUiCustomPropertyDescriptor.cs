/*
 * Connects custom property objects to a WinForms PropertyGrid and takes over the grid's error
 * dialog. A descriptor wraps one RrxUiCustomProperty: it reads and writes that property's Value
 * directly, and picks a type converter from its Type, Format and Flags. A service provider gives
 * the grid an IUIService. That service's ShowDialog spots the grid's internal error dialog by type
 * name and reads the dialog's hidden details text box by reflection. It then either runs a range
 * check on the property's TempValue or shows a task dialog, and returns OK or Cancel without
 * showing the grid's own dialog. Every other form is shown modally, owned by the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Reflection;
using System.Collections;
using Jalranix.RrxData;
using System.Globalization;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Holds no state per component; every member reads from or writes to the single wrapped
    /// property, so the component argument passed by the grid is never used.
    /// </summary>
    public class RrxUiCustomPropertyDescriptor : PropertyDescriptor
    {
        //Private Fields
        RrxUiCustomProperty m_Property;

        /// <summary>
        /// myProperty must not be null, because its Name is read for the base constructor before
        /// the field is assigned.
        /// </summary>
        public RrxUiCustomPropertyDescriptor(RrxUiCustomProperty myProperty, Attribute[] attrs)
            :
                base(myProperty.Name, attrs)
        {
            m_Property = myProperty;
        }

        /// <summary>
        /// Returning false here, together with an empty ResetValue, means the grid never offers a
        /// reset for these properties.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return null; }
        }

        public override TypeConverter Converter
        {
            get
            {
                // The types are compared by short Name, so a type named RrxUiCustomPropertyList in
                // any namespace also selects the custom converters.
                if (m_Property.Type.Name == typeof(RrxUiCustomPropertyList).Name)
                {
                    // Formats other than Units.kString get a validating converter. A drop-down flag
                    // selects the editable variant. The flag must equal kDropDown exactly, so a
                    // combination of flags falls through to the non-editable converter.
                    if (m_Property.Format != Jalranix.RrxEnums.Units.kString)
                    {
                        if (m_Property.Flags == RrxUiCustomPropertyFlags.kDropDown)
                        {
                            return new RrxUiCustomConverterEditableValidation();
                        }
                        else
                        {
                            return new RrxUiCustomConverterValidation();
                        }
                    }
                    else
                    {
                        if (m_Property.Flags == RrxUiCustomPropertyFlags.kDropDown)
                        {
                            return new RrxUiCustomConverterEditable();
                        }
                        else
                        {
                            return new RrxUiCustomConverter();
                        }
                    }
                }
                else
                {
                    // Any other type falls back to the converter that the base class finds for
                    // PropertyType, which is m_Property.Type.
                    return base.Converter;
                }
            }
        }

        public override object GetValue(object component)
        {
            // Returns the same shared value whichever component the grid passes.
            return m_Property.Value;
        }

        public List<object> ItemList
        {
            get { return m_Property.List; }
        }

        public override string Description
        {
            // Description returns the name as well, so the grid's help pane repeats the display
            // name.
            get { return m_Property.Name; }
        }

        public override string Category
        {
            get { return m_Property.Category; }
        }

        public override string DisplayName
        {
            get { return m_Property.Name; }
        }

        public override bool IsReadOnly
        {
            get { return m_Property.ReadOnly; }
        }

        public int ID
        {
            get { return m_Property.ID; }
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// With false here, the grid does not show these values in bold as changed from their
        /// default.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override void SetValue(object component, object value)
        {
            // Writes straight to the wrapped property and ignores the component, mirroring
            // GetValue.
            m_Property.Value = value;
        }

        public RrxUiCustomProperty Property
        {
            get { return m_Property; }
        }

        public override Type PropertyType
        {
            get { return m_Property.Type; }
        }
    }

    internal class RrxUiCustomService : IUIService
    {
        /// <summary>
        /// Serves as the owner window for dialogs, and supplies the selected grid item whose edit
        /// triggered the error dialog.
        /// </summary>
        public PropertyGrid propertyGrid;
        private System.Collections.IDictionary styles;
        internal RrxUiCustomService(PropertyGrid grid)
        {
            this.propertyGrid = grid;
            // Starts empty, and nothing in this class adds entries; Styles returns this same
            // dictionary.
            styles = new Hashtable();
        }

        public virtual bool CanShowComponentEditor(object component)
        {
            return false;
        }

        public virtual IWin32Window GetDialogOwnerWindow()
        {
            return this.propertyGrid;
        }

        public virtual DialogResult ShowDialog(Form form)
        {
            //ClosesValidationErrorDialog
            //modify the PropertyGridInternal.GridErrorDlg
            RrxUiCustomProperty m_Property = null;
            // A null form is not shown and gives Cancel at the end of the method.
            if(form != null)
            {
                // The grid's error dialog is an internal WinForms type, so it is matched by its
                // full type name, compared case-insensitively with the invariant culture, not with
                // typeof.
                if (string.Compare(form.GetType().FullName, "System.Windows.Forms.PropertyGridInternal.GridErrorDlg", true, CultureInfo.InvariantCulture) == 0)
                {
                    RrxResourceManager resMan = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                    // Each early OK return here and below dismisses the error without showing
                    // anything whenever a needed piece is missing: no resource manager, a selected
                    // item that is not a custom descriptor, no property, no details field, or a
                    // field that is not a TextBox.
                    if (resMan == null)
                    {
                        return DialogResult.OK;
                    }
                    string errorMessageText = null;
                    string errorMessageTitle = null;
                    RrxUiCustomPropertyDescriptor m_cusPropDesc = this.propertyGrid.SelectedGridItem.PropertyDescriptor as RrxUiCustomPropertyDescriptor;
                    if (m_cusPropDesc == null)
                    {
                        return DialogResult.OK;
                    }
                    m_Property = m_cusPropDesc.Property;

                    if(m_Property == null)
                    {
                        return DialogResult.OK;
                    }
                    // The dialog's private instance field named details holds the error text;
                    // reflection reads it so that this code can branch on marker strings.
                    FieldInfo fiDetails = form.GetType().GetField("details", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fiDetails == null)
                    {
                        return DialogResult.OK;
                    }
                    TextBox txtBox = fiDetails.GetValue(form) as TextBox;
                    if(txtBox==null)
                    {
                        return DialogResult.OK;
                    }
                    string str = txtBox.Text;

                    // The title and message are resource format strings filled with the trimmed
                    // property name.
                    errorMessageTitle = string.Format(resMan.getString("TaskDialog_Title_Invalid"), m_Property.Name.Trim());
                    errorMessageText = string.Format(resMan.getString("TaskDialog_Validate_Invalid"), m_Property.Name.Trim());

                    // For the two marker texts, the range check runs on TempValue. OK comes back
                    // only when the check passes and the marker is the RESET variant. For example,
                    // the plain marker with a valid TempValue still gives Cancel, and the RESET
                    // marker with an out-of-range value gives Cancel too.
                    if ("--VALIDATION-ERROR-" == str || "--VALIDATION-ERROR-RESET-" == str)
                    {
                        // The validator is owned by the grid's parent form and is disposed when
                        // the using block ends; error display is switched on before the check.
                        using (RrxDataValidation validation = new RrxDataValidation(this.propertyGrid.ParentForm))
                        {
                            validation.ShowErrors = true;
                            if (validation.validateRange(m_Property.TempValue, m_Property.ValueMin, m_Property.ValueMax, m_Property.RangeType, m_Property.Format, errorMessageTitle, errorMessageText) == ValidationStatus.kNoError && "--VALIDATION-ERROR-RESET-" == str)
                            {
                                return DialogResult.OK;
                            }
                            else
                            {
                                return DialogResult.Cancel;
                            }
                        }
                    }
                    else
                    {
                        // Any other error text gets the generic invalid-value message with a
                        // single OK button, parented to the current dialog, and the result is
                        // always Cancel.
                        RrxUiManager.instance().showTaskDialog_InstructionContent(
                            RrxUiManager.instance().getCurrentDialog(),
                            errorMessageTitle,
                            errorMessageText,
                            null,
                            Jalranix.RrxEnums.TaskDialogButtons.kOk);
                        return DialogResult.Cancel;
                    }
                }
                // Forms other than the error dialog are shown modally with the grid as owner.
                return form.ShowDialog(this.propertyGrid);
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// This and the remaining members throw NotSupportedException; only CanShowComponentEditor,
        /// GetDialogOwnerWindow, ShowDialog and Styles give an answer.
        /// </summary>
        public virtual void SetUIDirty()
        {
            throw new NotSupportedException();
        }

        public virtual bool ShowComponentEditor(object component, IWin32Window parent)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowError(string message)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowError(Exception ex)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowError(Exception ex, string message)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowMessage(string message)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowMessage(string message, string caption)
        {
            throw new NotSupportedException();
        }

        public virtual DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            throw new NotSupportedException();
        }

        public virtual bool ShowToolWindow(Guid toolWindow)
        {
            throw new NotSupportedException();
        }

        public virtual IDictionary Styles
        {
            get { return styles; }
        }
    }


    /// <summary>
    /// Answers only requests for IUIService and returns null for every other service type.
    /// </summary>
    internal class RrxUiCustomServiceProvider : IServiceProvider
    {
        private RrxUiCustomService service;

        internal RrxUiCustomServiceProvider(PropertyGrid grid)
        {
            // One service is created per provider, and that same instance is returned on every
            // IUIService request.
            service = new RrxUiCustomService(grid);
        }

        public virtual object GetService(Type serviceType)
        {
            if (serviceType == typeof(IUIService))
            {
                return service;
            }
            return null;
        }

    }


}
