using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Property whose value is one of the objects in DataSource, shown in a combo box.
    /// </summary>
    public class DrxPropertyList : DrxPropertyBase
    {
        public readonly DrxArray DataSource = new DrxArray(false, true, -1);

        /// <summary>
        /// The value is taken through the validators and must be one of the entries; a failure
        /// puts the last valid value back into the control. Choosing the same entry again does not
        /// mark the property modified.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            DrxPropertyValue prvPropValue = Value;
            object input = null;
            if (prvPropValue == null || prvPropValue.ValueCurrent == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = validateAndConvert(value, ref value);
            if (status == ResultStatus.kOk)
            {
                status = mValidationArray.validate(value, ref input);
            }
            if (status == ResultStatus.kOk && !DataSource.find(input))
            {
                status = ResultStatus.kInvalidData;
            }
            if (status != ResultStatus.kOk)
            {
                setValueToControl(prvPropValue.ValueCurrent);
                return status;
            }
            if (!Equals(prvPropValue.ValueCurrent, input))
            {
                status = base.validate(input);
            }
            return status;
        }

        /// <summary>
        /// A text (as typed into a grid cell) stands for the entry shown as that text, so that
        /// entries that are numbers keep their type; a text that no such entry shows is invalid.
        /// </summary>
        public override ResultStatus validateAndConvert(object value, ref object converted)
        {
            if (value is string text && DataSource.size() > 0 && !(DataSource.getAt(0) is string))
            {
                for (int i = 0; i < DataSource.size(); i++)
                {
                    if (DataSource.getAt(i).ToString() == text.Trim())
                    {
                        converted = DataSource.getAt(i);
                        return ResultStatus.kOk;
                    }
                }
                return ResultStatus.kInvalidData;
            }
            return base.validateAndConvert(value, ref converted);
        }

        public override ResultStatus connectToControl(Control control)
        {
            ResultStatus status = base.connectToControl(control);
            DrxPropertyValue value = Value;
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            if (mControl is ComboBox combo && combo.Items.Count == 0)
            {
                for (int i = 0; i < DataSource.size(); i++)
                {
                    combo.Items.Add(DataSource.getAt(i));
                }
            }
            return setValueToControl(value.ValueCurrent);
        }

        /// <summary>
        /// Creates the property, or takes the existing one of that name, and (re)loads its entries
        /// from dataList.
        /// </summary>
        public static DrxPropertyList createProperty(string name, DrxPropertyArray properties, int index, DrxArray dataList, [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            if (name == null || properties == null)
            {
                return null;
            }
            DrxPropertyList prop = properties.get(name) as DrxPropertyList;
            bool bNewInstance = (prop == null);
            if (bNewInstance)
            {
                prop = new DrxPropertyList();
            }
            prop.msName = name;
            prop.mnIndex = index;
            prop.msControlName = name;
            prop.mbMultiEdit = multiEdit;
            prop.DataSource.removeAll();
            for (int i = 0; i < dataList.size(); ++i)
            {
                IComparable obj = dataList.getAt(i);
                if (obj != null)
                {
                    prop.DataSource.add(obj);
                }
            }
            if (bNewInstance)
            {
                properties.add(prop);
            }
            return prop;
        }

        /// <summary>
        /// Hands out the chosen object only when it was modified; otherwise kNotModified.
        /// </summary>
        public static ResultStatus getPropertyValue(ref object value, string name, DrxPropertyArray properties)
        {
            if (name == null || properties == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyList prop = properties.get(name) as DrxPropertyList;
            if (prop == null)
            {
                return ResultStatus.kNullReference;
            }
            if (prop.Value != null && prop.Value[PropertyStatus.kModified])
            {
                value = prop.Value.ValueCurrent;
                return (value == null) ? ResultStatus.kNullReference : ResultStatus.kOk;
            }
            return ResultStatus.kNotModified;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DataSource.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
