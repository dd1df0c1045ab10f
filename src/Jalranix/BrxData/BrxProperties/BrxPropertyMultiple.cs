/*
 * Groups several child properties behind one grid row and forwards value reads, validation,
 * conversion and control binding to whichever child is current, answering kNullReference when
 * there is none. addProperty makes the first child current, and setCurrentProperty switches
 * children by name. createDataGridViewCell builds one cell per child on first use, caches them by
 * child name in mPropertyCells, and returns the current child's cell. A later switch to another
 * child empties that cache and asks the owning grid to recreate the row, which rebuilds the cells.
 */
using System;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData.BrxProperties
{
	public class BrxPropertyMultiple : BrxPropertyBase
	{
		/// <summary>
		/// Child properties; their names are the keys used by setCurrentProperty and by the cell
		/// cache.
		/// </summary>
		protected readonly BrxPropertyArray mProperties = new BrxPropertyArray();

		/// <summary>
		/// The child that receives every forwarded call; null until a child is added, or after
		/// setCurrentProperty is given a name it cannot find.
		/// </summary>
		protected BrxPropertyBase mCurrentProperty;

		/// <summary>
		/// Cell cache from child name to the DataGridViewCell that child created; an empty cache
		/// means the cells are not built yet.
		/// </summary>
		protected readonly BrxMap mPropertyCells = new BrxMap();

		public BrxPropertyArray Properties => mProperties;

		public BrxPropertyBase CurrentProperty => mCurrentProperty;

		public override BrxPropertyValue Value
		{
			get
			{
				BrxPropertyBase brxPropertyBase = mCurrentProperty;
				if (brxPropertyBase == null)
				{
					return null;
				}
				BrxPropertyValue value = brxPropertyBase.Value;
				GC.KeepAlive(this);
				return value;
			}
		}

		private void releaseResources()
		{
		}

		public override ResultStatus validateAndConvert(object value, BrxPropertiesContext context, ref object converted)
		{
			BrxPropertyBase brxPropertyBase = mCurrentProperty;
			if (brxPropertyBase == null)
			{
				return ResultStatus.kNullReference;
			}
			ResultStatus result = brxPropertyBase.validateAndConvert(value, context, ref converted);
			GC.KeepAlive(this);
			return result;
		}

		public override ResultStatus convertValueToString(object value, BrxPropertiesContext context, ref string converted)
		{
			BrxPropertyBase brxPropertyBase = mCurrentProperty;
			if (brxPropertyBase == null)
			{
				return ResultStatus.kNullReference;
			}
			ResultStatus result = brxPropertyBase.convertValueToString(value, context, ref converted);
			GC.KeepAlive(this);
			return result;
		}

		public override ResultStatus validate(object value, BrxPropertiesContext context)
		{
			BrxPropertyBase brxPropertyBase = mCurrentProperty;
			if (brxPropertyBase == null)
			{
				return ResultStatus.kNullReference;
			}
			ResultStatus result = brxPropertyBase.validate(value, context);
			GC.KeepAlive(this);
			return result;
		}

		public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
		{
			// Only the first control is stored; later calls keep it but still pass the new control
			// to the child. It is stored even when no child is current and kNullReference follows.
			if (mControl == null)
			{
				mControl = control;
			}
			BrxPropertyBase brxPropertyBase = mCurrentProperty;
			if (brxPropertyBase == null)
			{
				return ResultStatus.kNullReference;
			}
			ResultStatus result = brxPropertyBase.connectToControl(control, context);
			GC.KeepAlive(this);
			return result;
		}

		public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
		{
			BrxPropertyBase brxPropertyBase = mCurrentProperty;
			if (brxPropertyBase == null)
			{
				return ResultStatus.kNullReference;
			}
			ResultStatus result = brxPropertyBase.setValueToControl(value, context);
			GC.KeepAlive(this);
			return result;
		}

		public static BrxPropertyMultiple createProperty(string name, BrxPropertyArray properties, int index)
		{
			if (name == null)
			{
				return null;
			}
			if (properties == null)
			{
				return null;
			}
			// An entry under this name is reused only when it is a BrxPropertyMultiple; otherwise
			// a new one is created and added to the array.
			BrxPropertyMultiple brxPropertyMultiple = properties.get(name) as BrxPropertyMultiple;
			if (brxPropertyMultiple == null)
			{
				brxPropertyMultiple = new BrxPropertyMultiple();
				if (brxPropertyMultiple == null)
				{
					return null;
				}
				brxPropertyMultiple.msName = name;
				brxPropertyMultiple.mnIndex = index;
				brxPropertyMultiple.msControlName = name;
				properties.add(brxPropertyMultiple);
				// The child array is given the parent and name of the array that holds this
				// property.
				brxPropertyMultiple.mProperties.Parent = properties.Parent;
				brxPropertyMultiple.mProperties.Name = properties.Name;
			}
			return brxPropertyMultiple;
		}

		public override DataGridViewCell createDataGridViewCell()
		{
			if (mCurrentProperty == null)
			{
				return null;
			}
			int i = 0;
			int count = mProperties.size();
			// Cells are built for every child only while the cache is empty, and a child whose
			// cell comes back null is still stored under its name. Example: children A, B and C
			// with B current give three cached cells, and B's cell is returned.
			if (mPropertyCells.size() <= 0 && 0 < count)
			{
				do
				{
					if (mProperties.getAt(i) is BrxPropertyBase brxPropertyBase)
					{
						DataGridViewCell cell = brxPropertyBase.createDataGridViewCell();
						mPropertyCells.add(brxPropertyBase.Name, cell);
					}
					i++;
				}
				while (i < count);
			}
			string name = mCurrentProperty.Name;
			// A current child with no cached cell yields null here.
			DataGridViewCell result = mPropertyCells.getValue(name) as DataGridViewCell;
			GC.KeepAlive(this);
			return result;
		}

		public void addProperty(BrxPropertyBase prop)
		{
			if (prop != null)
			{
				mProperties.add(prop);
				// Only the first child added becomes current; later additions leave the choice
				// alone.
				if (mCurrentProperty == null)
				{
					mCurrentProperty = prop;
				}
				prop.GridPropertyColumn = this;
			}
		}

		public void setCurrentProperty(string propertyName)
		{
			// A null name changes nothing, not even the current child.
			if (propertyName == null)
			{
				GC.KeepAlive(this);
				return;
			}
			BrxPropertyBase previousProperty = mCurrentProperty;
			// With no current child yet, every child is pointed back at this column first, which
			// also covers children placed in Properties without addProperty.
			if (previousProperty == null)
			{
				int i = 0;
				int count = mProperties.size();
				if (0 < count)
				{
					do
					{
						if (mProperties.getAt(i) is BrxPropertyBase child)
						{
							child.GridPropertyColumn = this;
						}
						i++;
					}
					while (i < count);
				}
			}
			// A name not found in Properties, or an entry that is not a property, leaves no
			// current child.
			mCurrentProperty = mProperties.get(propertyName) as BrxPropertyBase;
			// Without cached cells there is nothing to rebuild; the next createDataGridViewCell
			// builds them for the new child.
			if (mPropertyCells.size() <= 0)
			{
				return;
			}
			BrxPropertyBase brxPropertyBase = mCurrentProperty;
			// Switching children drops all cached cells and asks the grid to rebuild this row,
			// which calls createDataGridViewCell again to build the cells anew. With no current
			// child there is no grid to ask, and the cells stay until a child is chosen again.
			if (brxPropertyBase != null && brxPropertyBase != previousProperty)
			{
				// The grid is reached through the child's parent's parent; if that is not a
				// BrxIPropertyGrid, the cache is kept as it is.
				if (brxPropertyBase.Parent.Parent.DataGridView is BrxIPropertyGrid brxIPropertyGrid)
				{
					mPropertyCells.removeAll();
					brxIPropertyGrid.recreateRow(this);
				}
			}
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
                    // The base is disposed before the cell cache and the child array.
                    base.Dispose(true);
                    mPropertyCells?.Dispose();
                    mProperties?.Dispose();
                }
				return;
			}
			base.Dispose(false);
		}
	}
}
