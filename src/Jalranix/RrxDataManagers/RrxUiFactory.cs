/*
 * Provides one shared factory object that creates the RrxUi grid cells. instanceUi builds it on
 * first use and also stores it in the base class field RrxDbFactory.mInstanceDb. Each create
 * override hands back a new cell of a concrete RrxUi type, typed as DataGridViewCell. Dispose runs
 * the local cleanup before handing off to the base class.
 */
using System;
using Jalranix.RrxUi;
using System.Windows.Forms;

namespace Jalranix.RrxDataManagers
{
	public class RrxUiFactory : RrxDbFactory
	{
		/// <summary>
		/// The single shared instance; it stays null until the first call to instanceUi.
		/// </summary>
		protected static RrxUiFactory mInstanceUi = null;
		
		public RrxUiFactory() : base()
		{
		}

		/// <summary>
		/// The new modifier hides an inherited member of the same name, so a call made through
		/// RrxUiFactory reaches this version.
		/// </summary>
		public static new RrxUiFactory instanceUi()
		{
			if (mInstanceUi == null)
			{
				mInstanceUi = new RrxUiFactory();
				// The same object is also stored in the base class field, so code that reads
				// RrxDbFactory.mInstanceDb gets this UI factory.
				RrxDbFactory.mInstanceDb = mInstanceUi;
			}
			return mInstanceUi;
		}

		#region Member Methods/Functions

		#region Constructor / Destructor Methods

		#region IDisposable Interface Methods
		// The bulk of the clean-up code is implemented in Dispose(bool)

		#endregion // End of "IDisposable Interface Methods"

		protected override void Dispose (bool fDisposing)
		{
			// Only explicit disposal runs cleanup; the finally makes sure base disposal still
			// happens if cleanup throws.
			if (fDisposing)
			{
				try
				{
					cleanup();
				}
				finally
				{
					// Let the parent clean itself up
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

		#endregion // End of "Constructor / Destructor Methods"

		/// <summary>
		/// Each create method returns a fresh cell on every call, so callers never share a cell
		/// instance.
		/// </summary>
		public override DataGridViewCell createRrxUiTextBoxButtonCell()
		{
			RrxUiTextBoxButtonCell returnValue = new RrxUiTextBoxButtonCell();
			if (null == returnValue) return null;
			return returnValue;
		}

		public override DataGridViewCell createRrxUiCheckBoxButtonCell()
		{
			RrxUiCheckBoxButtonCell returnValue = new RrxUiCheckBoxButtonCell();
			if (null == returnValue) return null;
			return returnValue;
		}

		public override DataGridViewCell createRrxUiDataGridViewDisableButtonCell()
		{
			RrxUiDataGridViewDisableButtonCell returnValue = new RrxUiDataGridViewDisableButtonCell();
			if (null == returnValue) return null;
			return returnValue;
		}

		public override DataGridViewCell createRrxUiDataGridViewExtendedComboBoxCell()
		{
			RrxUiDataGridViewExtendedComboBoxCell returnValue = new RrxUiDataGridViewExtendedComboBoxCell();
			if (null == returnValue) return null;
			return returnValue;
		}

		public override DataGridViewCell createRrxUiTreeGridCell()
		{
			RrxUiTreeGridCell returnValue = new RrxUiTreeGridCell();
			if (null == returnValue) return null;
			return returnValue;
		}

		#endregion // End of "Member Methods/Functions"

	}
}
