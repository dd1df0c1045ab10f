/*
 * A property-grid entry for a boolean, shown as a check box cell. createProperty reuses a
 * same-named entry in the RrxPropertyArray or registers a new one carrying the multi-edit flag.
 * validate and setValueToControl reject anything that is not a System.Boolean before handing it to
 * the base class. connectToControl pushes the current value to the control after connecting.
 * getPropertyValue reads the value back only when it is flagged modified.
 */
using System;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData.RrxProperties
{
	/// <summary>
	/// Summary description for RrxPropertyCheckBox.
	/// </summary>
	public class RrxPropertyCheckBox : RrxPropertyBase
	{       
		public RrxPropertyCheckBox()
			: base()
		{
		}
				

		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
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
		
		private void cleanup()
		{
		}

		public override ResultStatus validate(object value)
		{
			ResultStatus resultStatus = ResultStatus.kOk;

			if (null == Value)
			{
				return ResultStatus.kNullReference;
			}
			if (null == value)
			{
				return ResultStatus.kNullReference;
			}
			// This is an exact type test, and null was handled above. A boxed value of any other
			// type, such as the integer 1, returns kInvalidInput.
			if (value.GetType() != typeof(System.Boolean))
			{
				GC.KeepAlive(this);
				return ResultStatus.kInvalidInput;
			}
			bool newValue = (bool)value;
			
            // The current value is cast without a type check, so it must hold a boxed bool. Base
            // validation runs only when the value actually changes, for example from true to
            // false; an unchanged value returns kOk at once.
            bool currentValue = (bool)Value.ValueCurrent;
            if (currentValue != newValue)
            {
                resultStatus = base.validate(value);
                if (resultStatus != ResultStatus.kOk)
                    return resultStatus; 
            }

			return resultStatus;
		}
		
		/// <summary>
		/// A check box cell, as the property lists commit and read check boxes.
		/// </summary>
		public override System.Windows.Forms.DataGridViewCell createDataGridViewCell()
		{
			return new System.Windows.Forms.DataGridViewCheckBoxCell();
		}

		public override ResultStatus connectToControl(System.Windows.Forms.Control control)
        {
            ResultStatus resultStatus = base.connectToControl(control);

            RrxPropertyValue value = Value;
            // The Value check comes before the base result check, so a missing value reports
            // kNullReference even when connecting failed.
            if (null == value)
                return ResultStatus.kNullReference;

            if (resultStatus != ResultStatus.kOk)
                return resultStatus;

            ResultStatus tResultStatus = setValueToControl(value.ValueCurrent);

			GC.KeepAlive(this);
			return tResultStatus;
		}

		public override ResultStatus setValueToControl(object value) 
		{
			if (null == value)
			{
				return ResultStatus.kNullReference;
			}
			if (value.GetType() != typeof(System.Boolean))
			{
				GC.KeepAlive(this);
				return ResultStatus.kInvalidInput;
			}
			return base.setValueToControl(value);
		}

		public static RrxPropertyCheckBox createProperty(string name, RrxPropertyArray properties, int index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool multiEdit)
		{
			if (null == name)
			{
				return null;
			}
			if (null == properties)
			{
				return null;
			}
			
			RrxPropertyCheckBox checkBox = properties.get(name) as RrxPropertyCheckBox;
			if (null == checkBox)
			{
				checkBox = new RrxPropertyCheckBox();
				if (null == checkBox)
				{
					return null;
				}
					
				checkBox.msName = name;
				checkBox.mnIndex = index;
				checkBox.msControlName = name;
				checkBox.mbMultiEdit = multiEdit;

				properties.add(checkBox);
			}
			return checkBox;
		}

		public static ResultStatus getPropertyValue(ref bool value, string name, RrxPropertyArray properties)
		{
			if (null == name)
			{
				return ResultStatus.kNullReference;
			}
			if (null == properties)
			{
				return ResultStatus.kNullReference;
			}
			
			RrxPropertyCheckBox checkBox = properties.get(name) as RrxPropertyCheckBox;
			if (null == checkBox)
			{
				return ResultStatus.kNullReference;
			}

			if ((checkBox.Value != null) && checkBox.Value[PropertyStatus.kModified])
			{
                // As in validate, the stored current value must be a boxed bool for this cast to
                // succeed.
                value = (bool)checkBox.Value.ValueCurrent;
                return ResultStatus.kOk;
            }

            return ResultStatus.kNotModified;
		}
	}
}
