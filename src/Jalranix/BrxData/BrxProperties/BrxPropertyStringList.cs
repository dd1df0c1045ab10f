/*
 * Turns the string property into a pick list: the choices come from mStringEntries and are copied
 * into mDataSource. That list then fills a property grid's combo cell, a ComboBox's items, or the
 * DataSource of another list control. connectToControl binds through the base, fills the choices
 * with a leading multiple-values marker when the current value is multiple, and then shows the
 * value. validate can insert newly typed text as a choice, rejects values outside the choices, and
 * removes the marker after the first edit of a multiple value. The static helpers create or reset
 * the property, clear its choices and read its value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData.BrxProperties
{
	public class BrxPropertyStringList : BrxPropertyString
	{
		/// <summary>
		/// Configured choices; createProperty replaces them and getDataSource copies them into
		/// mDataSource.
		/// </summary>
		protected readonly List<string> mStringEntries;

		/// <summary>
		/// Choices as shown in the control, possibly led by the multiple-values marker; null until
		/// getDataSource first runs, and kept index-aligned with the cell or combo items.
		/// </summary>
		protected ArrayList mDataSource;

		/// <summary>
		/// When set, users may type text that is not in the list, and validate makes that text a
		/// new choice.
		/// </summary>
		protected bool mbAddNewStringEntry;

		public List<string> StringEntries => mStringEntries;

		public bool AddNewStringEntry
		{
			get
			{
				return mbAddNewStringEntry;
			}
			set
			{
				mbAddNewStringEntry = value;
			}
		}

		public BrxPropertyStringList()
		{
			mStringEntries = new List<string>();
			// base.Dispose(true) runs only if the try block does not finish.
			bool constructed = false;
			try
			{
				mbAddNewStringEntry = false;
				mDataSource = null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void releaseResources()
		{
		}

		public override ResultStatus validate(object value, BrxPropertiesContext context)
		{
			// changed is 1 when CompareTo reports a difference for this value, and only then may a new
			// entry be inserted.
			int changed = ((CompareTo(value, 1) == 0) ? 0 : 1);
			BrxPropertyValue propertyValue = base.Value;
			if (propertyValue == null)
			{
				return ResultStatus.kNullReference;
			}
			// Read before base.validate so the later check uses the state from before this edit.
			bool wasModified = propertyValue[PropertyStatus.kModified];
			ResultStatus resultStatus = base.validate(value, context);
			// A new choice is added only when AddNewStringEntry is set, the value changed, and the
			// text is not yet in the data source.
			if (mbAddNewStringEntry && changed != 0 && mDataSource.IndexOf(value) < 0)
			{
				BrxIPropertyGrid brxIPropertyGrid = mControl as BrxIPropertyGrid;
				// In a property grid the items are those of this property's combo cell; otherwise
				// the control must be a ComboBox.
				IList items = brxIPropertyGrid != null ? (brxIPropertyGrid.getCell(this) as DataGridViewComboBoxCell)?.Items : (mControl as ComboBox)?.Items;
				if (items == null)
				{
					return ResultStatus.kNullReference;
				}
				// The new text goes first in both the data source and the cell or combo items so
				// their indexes stay aligned.
				mDataSource.Insert(0, value);
				items.Insert(0, value);
				// A dirty current cell is committed before the new value is pushed to the control.
				if (brxIPropertyGrid != null && brxIPropertyGrid.isCurrentCellDirty())
				{
					brxIPropertyGrid.commitEdit(DataGridViewDataErrorContexts.Commit);
				}
				resultStatus = setValueToControl(value, context);
			}
			// After validation the current value has to be one of the choices; empty text yields
			// kEqualValues and anything else kInvalidData. Example: choices A and B with current
			// value C give kInvalidData.
			if (mDataSource.IndexOf(propertyValue.ValueCurrent) < 0)
			{
				if (value is string text && text == "")
				{
					GC.KeepAlive(this);
					return ResultStatus.kEqualValues;
				}
				return ResultStatus.kInvalidData;
			}
			// The first edit of a value that started as multiple refreshes the control and calls
			// setDataSource without the marker, which drops a leading marker entry.
			if (!wasModified && BrxPropertyValue.isValueMultiple(propertyValue.ValueInitial))
			{
				setValueToControl(propertyValue.ValueCurrent, context);
				resultStatus = setDataSource(bAddValueMultiple: false);
			}
			return resultStatus;
		}

		/// <summary>
		/// A list's cell in a grid is the factory's drop-down cell, which setDataSource fills with
		/// the entries (as the tree grid property takes its cell from the factory).
		/// </summary>
		public override DataGridViewCell createDataGridViewCell()
		{
			return Jalranix.BrxDataManagers.BrxDbFactory.instanceDb().createBrxUiDataGridViewExtendedComboBoxCell();
		}

		public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
		{
			ResultStatus result = base.connectToControl(control, context);
			BrxPropertyValue value = base.Value;
			if (value == null)
			{
				return ResultStatus.kNullReference;
			}
			if (result != 0)
			{
				return result;
			}
			setDataSource(bAddValueMultiple: true);
			ResultStatus status = setValueToControl(value.ValueCurrent, context);
			GC.KeepAlive(this);
			return status;
		}

		public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
		{
			// Only a BrxIPropertyGrid control is served; any other control gets kNullReference
			// here.
			if (!(mControl is BrxIPropertyGrid brxIPropertyGrid))
			{
				return ResultStatus.kNullReference;
			}
			if (!(brxIPropertyGrid.getCell(this) is DataGridViewComboBoxCell dataGridViewComboBoxCell))
			{
				return ResultStatus.kNullReference;
			}
			// connectToControl's base sets the value before setDataSource has made the data source.
			int index = mDataSource?.IndexOf(value) ?? -1;
			// With AddNewStringEntry set, a value not in the data source is appended to the end of
			// the cell's items, whereas validate inserts new text at the front.
			if (mbAddNewStringEntry && index < 0)
			{
				dataGridViewComboBoxCell.Items.Add(value);
			}
			// Only grid views forward the value to the base; other grids just keep the cell
			// items.
			if (brxIPropertyGrid.getGridType() == GridType.kGridView)
			{
				GC.KeepAlive(this);
				return base.setValueToControl(value, context);
			}
			return ResultStatus.kOk;
		}

		public override ResultStatus eventBeginEdit(DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e)
		{
			if (!(cell is DataGridViewComboBoxCell))
			{
				return ResultStatus.kNullReference;
			}
			if (e == null)
			{
				return ResultStatus.kNullReference;
			}
			if (!(e.Control is ComboBox comboBox))
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			// DropDown lets the user type free text, while DropDownList limits the choice to the
			// list.
			if (mbAddNewStringEntry)
			{
				comboBox.DropDownStyle = ComboBoxStyle.DropDown;
			}
			else
			{
				comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			}
			GC.KeepAlive(this);
			return ResultStatus.kOk;
		}

		public static BrxPropertyStringList createProperty(string name, BrxPropertyArray properties, int index, BrxArray stringList, bool multiEdit, bool addNewValues)
		{
			bool isNew = false;
			if (name == null)
			{
				return null;
			}
			if (properties == null)
			{
				return null;
			}
			if (!(properties.get(name) is BrxPropertyStringList brxPropertyStringList))
			{
				brxPropertyStringList = new BrxPropertyStringList();
				if (brxPropertyStringList == null)
				{
					return null;
				}
				isNew = true;
			}
			// Unlike the base createProperty, a reused instance has its settings overwritten, its
			// validation rules removed and its entries replaced. mDataSource is left as is, and
			// getDataSource rebuilds only a missing or empty one, so a nonempty data source keeps
			// its old choices.
			brxPropertyStringList.msName = name;
			brxPropertyStringList.mnIndex = index;
			brxPropertyStringList.msControlName = name;
			brxPropertyStringList.mbMultiEdit = multiEdit;
			brxPropertyStringList.mbAddNewStringEntry = addNewValues;
			brxPropertyStringList.mValidationArray.removeAll();
			brxPropertyStringList.mStringEntries.Clear();
			int i = 0;
			int count = stringList.size();
			if (0 < count)
			{
				do
				{
					// Non-string items in stringList are skipped.
					if (stringList.getAt(i) is string item)
					{
						brxPropertyStringList.mStringEntries.Add(item);
					}
					i++;
				}
				while (i < count);
			}
			// Only a new instance is added; a reused one is already in the array.
			if (isNew)
			{
				properties.add(brxPropertyStringList);
			}
			return brxPropertyStringList;
		}

		public static BrxPropertyStringList createProperty(string name, BrxPropertyArray properties, int index, BrxArray stringList, bool multiEdit)
		{
			return createProperty(name, properties, index, stringList, multiEdit, addNewValues: false);
		}

		public static ResultStatus clearEntries(string name, BrxPropertyArray properties, bool clearCell, bool deleteAllValues)
		{
			if (name == null)
			{
				return ResultStatus.kNullReference;
			}
			if (properties == null)
			{
				return ResultStatus.kNullReference;
			}
			if (!(properties.get(name) is BrxPropertyStringList brxPropertyStringList))
			{
				return ResultStatus.kNullReference;
			}
			// Data source and entries are cleared before the cell checks, so a kNullReference from
			// those checks still leaves them empty and skips deleteAllValues.
			brxPropertyStringList.mDataSource?.Clear();
			brxPropertyStringList.mStringEntries?.Clear();
			if (clearCell)
			{
				if (!(brxPropertyStringList.mControl is BrxIPropertyGrid brxIPropertyGrid))
				{
					return ResultStatus.kNullReference;
				}
				if (!(brxIPropertyGrid.getCell(brxPropertyStringList) is DataGridViewComboBoxCell dataGridViewComboBoxCell))
				{
					return ResultStatus.kNullReference;
				}
				if (dataGridViewComboBoxCell.Items == null)
				{
					return ResultStatus.kNullReference;
				}
				dataGridViewComboBoxCell.Items.Clear();
			}
			if (deleteAllValues)
			{
				// Removes every stored value, not only the choices.
				brxPropertyStringList.mValues.removeAll();
			}
			return ResultStatus.kOk;
		}

		public static ResultStatus getPropertyValue(ref string value, string name, BrxPropertyArray properties)
		{
			if (name == null)
			{
				return ResultStatus.kNullReference;
			}
			if (properties == null)
			{
				return ResultStatus.kNullReference;
			}
			if (!(properties.get(name) is BrxPropertyStringList brxPropertyStringList))
			{
				return ResultStatus.kNullReference;
			}
			if (brxPropertyStringList.Value == null)
			{
				return ResultStatus.kNullReference;
			}
			// Unlike the base helper, ResetOverride is not consulted, and the value is written
			// whenever it is a string.
			string text = (value = brxPropertyStringList.Value.ValueCurrent as string);
			if (text == null)
			{
				return ResultStatus.kNullReference;
			}
			// An unmodified value is still written to the caller but reported as kNotModified.
			if (brxPropertyStringList.Value[PropertyStatus.kModified])
			{
				return ResultStatus.kOk;
			}
			return ResultStatus.kNotModified;
		}

		protected ResultStatus setDataSource(bool bAddValueMultiple)
		{
			// There are three paths: a property grid fills its combo cell, a ComboBox fills its
			// items, and any other ListControl is bound through DataSource. Each one fills only
			// when empty; when already filled, a leading multiple-values marker is removed
			// instead.
			if (isControlPropertyGrid(mControl))
			{
				if (!(mControl is BrxIPropertyGrid brxIPropertyGrid))
				{
					return ResultStatus.kNullReference;
				}
				if (!(brxIPropertyGrid.getCell(this) is DataGridViewComboBoxCell dataGridViewComboBoxCell))
				{
					return ResultStatus.kNullReference;
				}
				// An empty cell is filled from the data source, skipping null entries.
				if (dataGridViewComboBoxCell.Items.Count == 0)
				{
					getDataSource(bAddValueMultiple);
					if (mDataSource == null)
					{
						return ResultStatus.kNullReference;
					}
					IEnumerator enumerator = mDataSource.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							object current = enumerator.Current;
							if (current != null)
							{
								dataGridViewComboBoxCell.Items.Add(current);
							}
						}
					}
					finally
					{
						if (enumerator is IDisposable disposable)
						{
							disposable.Dispose();
						}
					}
				}
				else if (mParent.Parent.EditMode == EditMode.kListMultiEdit)
				{
					if (mDataSource == null)
					{
						return ResultStatus.kNullReference;
					}
					// An already filled cell drops a leading marker from both the data source and
					// the items, but only in list multi-edit mode.
					if (BrxPropertyValue.isValueMultiple(dataGridViewComboBoxCell.Items[0]))
					{
						mDataSource.RemoveAt(0);
						dataGridViewComboBoxCell.Items.RemoveAt(0);
					}
				}
			}
			else
			{
				ListControl listControl = mControl as ListControl;
				if (listControl is ComboBox comboBox)
				{
					// The drop-down style follows AddNewStringEntry, as in eventBeginEdit.
					if (comboBox.Items.Count == 0)
					{
						if (mbAddNewStringEntry)
						{
							comboBox.DropDownStyle = ComboBoxStyle.DropDown;
						}
						else
						{
							comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
						}
						getDataSource(bAddValueMultiple);
						if (mDataSource == null)
						{
							return ResultStatus.kNullReference;
						}
						IEnumerator enumerator = mDataSource.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								object current = enumerator.Current;
								if (current != null)
								{
									comboBox.Items.Add(current);
								}
							}
						}
						finally
						{
							if (enumerator is IDisposable disposable)
							{
								disposable.Dispose();
							}
						}
					}
					else if (mDataSource.Count > 0 && BrxPropertyValue.isValueMultiple(mDataSource[0]))
					{
						// An already filled ComboBox drops a leading marker from both the data
						// source and its items.
						mDataSource.RemoveAt(0);
						comboBox.Items.RemoveAt(0);
					}
				}
				else
				{
					// A control that is not a ListControl gets kNullReference.
					if (listControl == null)
					{
						GC.KeepAlive(this);
						return ResultStatus.kNullReference;
					}
					if (listControl.DataSource == null)
					{
						getDataSource(bAddValueMultiple);
						if (mDataSource == null)
						{
							return ResultStatus.kNullReference;
						}
						// Bound only once; later calls only drop a leading marker from the bound
						// list.
						listControl.DataSource = mDataSource;
					}
					else
					{
						if (mDataSource == null)
						{
							return ResultStatus.kNullReference;
						}
						if (mDataSource.Count > 0 && BrxPropertyValue.isValueMultiple(mDataSource[0]))
						{
							mDataSource.RemoveAt(0);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Builds the choices only while the source is missing or empty and a value is present: an optional
		/// multiple-values marker first, then the non-null string entries in order.
		/// </summary>
		protected void getDataSource(bool bAddValueMultiple)
		{
			// An existing empty ArrayList is reused, and the assignment expression is never null,
			// so it only ensures the list exists; nothing is built while Value is null. Example:
			// entries A, null and B with a multiple current value and bAddValueMultiple set give
			// marker, A, B.
			if ((mDataSource == null || mDataSource.Count == 0) && Value is BrxPropertyValue brxPropertyValue && (mDataSource = mDataSource ?? new ArrayList()) != null)
			{
				if (bAddValueMultiple && BrxPropertyValue.isValueMultiple(brxPropertyValue.ValueCurrent))
				{
					mDataSource.Add(BrxPropertyValue.getValueMultiple());
				}
				IEnumerator<string> enumerator = mStringEntries.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						string current = enumerator.Current;
						if (current != null)
						{
							mDataSource.Add(current);
						}
					}
				}
				finally
				{
					if (enumerator is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
			}
			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
