/*
 * Groups several properties under one grid row and forwards validation, control binding, value
 * display and Value to whichever child is current, returning kNullReference or null when none is.
 * addProperty fills the child list and makes the first child current, and setCurrentProperty
 * switches between children by name. Grid cells for all children are built together, cached by
 * child name, and the current child's cell is handed out.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties;

public class DrxPropertyMultiple : DrxPropertyBase
{
    /// <summary>
    /// Child properties; each child added through addProperty points back here through
    /// mGridPropertyColumn.
    /// </summary>
    protected readonly DrxPropertyArray mProperties = new DrxPropertyArray();
    protected DrxPropertyBase mCurrentProperty = null;
    /// <summary>
    /// Cache from child name to its grid cell, filled by createDataGridViewCell and emptied when
    /// the current child changes.
    /// </summary>
    protected readonly DrxMap mPropertyCells = new DrxMap();

    private void releaseResources()
    {
    }

    public override ResultStatus validate(object value)
    {
        var prop = mCurrentProperty;
        if (prop == null)
        {
            return ResultStatus.kNullReference;
        }
        var ret = prop.validate(value);
        GC.KeepAlive(this);
        return ret;
    }

    public override ResultStatus connectToControl(Control control)
    {
        // Only the first control is kept here, but every call is still passed on to the current
        // child.
        if (mControl == null)
        {
            mControl = control;
        }
        var prop = mCurrentProperty;
        if (prop == null)
        {
            return ResultStatus.kNullReference;
        }
        var ret = prop.connectToControl(control);
        GC.KeepAlive(this);
        return ret;
    }

    public override ResultStatus setValueToControl(object value)
    {
        var prop = mCurrentProperty;
        if (prop == null)
        {
            return ResultStatus.kNullReference;
        }
        var ret = prop.setValueToControl(value);
        GC.KeepAlive(this);
        return ret;
    }

    public static DrxPropertyMultiple createProperty(string name, DrxPropertyArray properties, int index)
    {
        if (name == null)
        {
            return null;
        }
        if (properties == null)
        {
            return null;
        }

        // Returns an existing multiple property of that name unchanged. A new one is added to the
        // array, and its child array takes the owning array's Parent and Name.
        var prop = properties.get(name) as DrxPropertyMultiple;
        if (prop == null)
        {
            prop = new DrxPropertyMultiple();
            if (prop == null)
            {
                return null;
            }
            prop.msName = name;
            prop.mnIndex = index;
            prop.msControlName = name;
            properties.add(prop);
            prop.mProperties.Parent = properties.Parent;
            prop.mProperties.Name = properties.Name;
        }
        return prop;
    }

    public override DataGridViewCell createDataGridViewCell()
    {
        if (mCurrentProperty == null)
        {
            return null;
        }
        var i = 0;
        var count = mProperties.size();

        // Cells are built only while the cache is empty. With three children, the first call
        // creates three cells keyed by child name, and later calls just look up the current
        // child's cell until setCurrentProperty clears the cache.
        if (mPropertyCells.size() <= 0 && 0 < count)
        {
            do
            {
                var prop = mProperties.getAt(i) as DrxPropertyBase;
                if (prop != null)
                {
                    var cell = prop.createDataGridViewCell();
                    mPropertyCells.add(prop.msName, cell);
                }
                i = i + 1;
            } while (i < count);
        }
        var propName = mCurrentProperty.msName;
        DataGridViewCell ret = mPropertyCells.getValue(propName) as DataGridViewCell;
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Null is ignored. The first child added becomes current, and later additions leave the
    /// current child alone.
    /// </summary>
    public void addProperty(DrxPropertyBase prop)
    {
        if (prop != null)
        {
            mProperties.add(prop);
            if (mCurrentProperty == null)
            {
                mCurrentProperty = prop;
            }
            prop.mGridPropertyColumn = this;
        }
    }

    public void setCurrentProperty(string propertyName)
    {
        if (propertyName == null)
        {
            GC.KeepAlive(this);
            return;
        }
        // prev lets the rebuild below run only on a real change. When no child is current yet,
        // every child is first linked back to this property.
        var prev = mCurrentProperty;
        if (mCurrentProperty == null)
        {
            var i = 0;
            var count = mProperties.size();
            if (0 < count)
            {
                do
                {
                    var prop = mProperties.getAt(i) as DrxPropertyBase;
                    if (prop != null)
                    {
                        prop.mGridPropertyColumn = this;
                    }
                    i = i + 1;
                } while (i < count);
            }
        }
        // If the array gives nothing usable for the name, no child is current afterwards, and the
        // forwarding methods return kNullReference.
        mCurrentProperty = mProperties.get(propertyName) as DrxPropertyBase;
        // Once cells exist, switching to another property clears the cell cache and asks the grid
        // to rebuild this row, so the cells are built anew. If the grid is not a DrxIPropertyGrid,
        // or no property is current, cache and row stay as they are.
        if (mPropertyCells.size() > 0)
        {
            var current = mCurrentProperty;
            if (current != null && current != prev)
            {
                // The grid is reached through the new current child's parent chain.
                var grid = current.mParent.Parent.DataGridView as DrxIPropertyGrid;
                if (grid != null)
                {
                    mPropertyCells.removeAll();
                    grid.recreateRow(this);
                }
            }
        }
    }

    public DrxPropertyArray Properties => mProperties;

    public DrxPropertyBase CurrentProperty => mCurrentProperty;

    /// <summary>
    /// Returns the current child's Value, or null when no child is current.
    /// </summary>
    public override DrxPropertyValue Value
    {
        get
        {
            var cur = mCurrentProperty;
            if (cur == null)
            {
                return null;
            }
            DrxPropertyValue ret = cur.Value;
            GC.KeepAlive(this);
            return ret;
        }
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)]
    bool disposing)
    {
        if (disposing)
        {
            // Nested finally blocks run each step even if an earlier one throws: releaseResources,
            // then the base, then the cell cache, then the child array. The finalizer path only
            // disposes the base.
            try
            {
                releaseResources();
            }
            finally
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        mPropertyCells.Dispose();
                    }
                    finally
                    {
                        mProperties.Dispose();
                    }
                }
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
