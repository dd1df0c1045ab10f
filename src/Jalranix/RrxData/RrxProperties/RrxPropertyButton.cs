/*
 * A property-grid entry shown as a button. It carries a caption and a tooltip but has no editable
 * value of its own. createProperty either reuses an entry already registered under the same name
 * in the RrxPropertyArray or creates and registers a new one. Connecting to a control pushes the
 * caption through the base class; the overridden setValueToControl ignores later value pushes.
 * validate checks nothing: it forwards a modified event to the data property editor, which it
 * reaches through the parent chain.
 */
using System;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData.RrxProperties
{
	/// <summary>
	/// Summary description for RrxPropertyButton.
	/// </summary>
	public class RrxPropertyButton : RrxPropertyBase
	{       
		public RrxPropertyButton()
			: base()
		{
			// If an assignment throws, the finally block disposes the half-built instance before
			// the exception propagates.
			bool bInitialized = false;
			try
			{
				msText = String.Empty;
                msToolTipText = String.Empty;
                mbSortable = false;
                mGridCellAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;

				bInitialized = true;
			}
			finally
			{
				if (!bInitialized)
					this.Dispose(true);
			}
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
			if (null == mParent)
			{
				return ResultStatus.kNullReference;
			}
			if (null == mParent.Parent)
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			if (null == mParent.Parent.DataPropertyEditor)
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			
			object pn = null;
			// Every call reports a modification. The incoming value is ignored, and pn exists only
			// to fill the ref parameter.
			mParent.Parent.DataPropertyEditor.onPropertyEvent(mControl, this, PropertyEvent.kPropertyModified, ref pn);
			
			return ResultStatus.kOk;
		}
        
		/// <summary>
		/// A button cell, from the UI factory.
		/// </summary>
		public override System.Windows.Forms.DataGridViewCell createDataGridViewCell()
		{
			return RrxDbFactory.instanceDb().createRrxUiDataGridViewDisableButtonCell();
		}

		public override ResultStatus connectToControl(System.Windows.Forms.Control control)
        {
            ResultStatus resultStatus = base.connectToControl(control);
            if (resultStatus != ResultStatus.kOk)
                return resultStatus;

            // Calls the base implementation directly, because this class's own override of
            // setValueToControl discards whatever it is given.
            return base.setValueToControl(msText);
        }

		public override ResultStatus setValueToControl(object value) 
		{ 
			return ResultStatus.kOk;
		}
		
		public static RrxPropertyButton createProperty(string name, RrxPropertyArray properties, int index, string text, string textToolTip)
		{
			// The tooltip is assigned even when an existing button was returned, so a repeat call
			// overwrites that button's tooltip.
			RrxPropertyButton button = createProperty(name, properties, index, text);
			if (button != null)
			{
				button.msToolTipText = textToolTip;
			}
			return button;
		}
		public static RrxPropertyButton createProperty(string name, RrxPropertyArray properties, int index, string text)
		{
			if (null == name)
			{
				return null;
			}
			if (null == properties)
			{
				return null;
			}
			if (null == text)
			{
				return null;
			}
			
			// An entry already registered under this name is returned as it is; index and text are
			// applied only to a newly created button.
			RrxPropertyButton button = properties.get(name) as RrxPropertyButton;
			if (null == button)
			{
				button = new RrxPropertyButton();
				if (null == button)
				{
					return null;
				}
					
				button.msName = name;
				button.mnIndex = index;
				button.msControlName = name;
				button.msText = text;

				properties.add(button);
			}
			return button;
		}

		public static ResultStatus getPropertyValue(ref object value, string name, RrxPropertyArray properties)
		{
			if (null == name)
			{
				return ResultStatus.kNullReference;
			}
			if (null == properties)
			{
				return ResultStatus.kNullReference;
			}
			
			RrxPropertyButton button = properties.get(name) as RrxPropertyButton;
			if (null == button)
			{
				return ResultStatus.kNullReference;
			}

			// Only a value flagged modified is reported. A modified but null current value still
			// overwrites value and returns kNullReference.
			if ((button.Value != null) && button.Value[PropertyStatus.kModified])
			{
				object tobjValue = button.Value.ValueCurrent;
                value = tobjValue;
                return tobjValue == null ? ResultStatus.kNullReference : ResultStatus.kOk;
            }

            return ResultStatus.kNotModified;
		}

		public string Text
		{
			get { return this.msText; }
			set { this.msText = value; }
		}
		public string ToolTipText

		{
			get { return this.msToolTipText; }
			set { this.msToolTipText = value; }
		}

		protected string msText;
		protected string msToolTipText;
	}
}
