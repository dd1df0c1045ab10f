using System;
using System.Windows.Forms;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    namespace RrxProperties
    {
        // A multiple property is a  property that holds other properties which are or can be, shows/can be shown in the property grid at different moments because,
        // for example,  the active transformation can change. It allows the properties to be grouped in one column in the property grid control.
        //
        // Multiple property only shows the current property object in the PG, changes between current transformation and their validation callbacks.
        public class RrxPropertyMultiple : RrxPropertyBase
        {
            /// <summary>
            /// Holds the child properties; only one of them, the current property, is active at a
            /// time.
            /// </summary>
            protected readonly RrxPropertyArray mProperties = new RrxPropertyArray(); // holds multiple properties within one single property.
            /// <summary>
            /// validate, connectToControl, setValueToControl and Value are all passed on to this
            /// property; each returns kNullReference or null while it is unset.
            /// </summary>
            protected RrxPropertyBase mCurrentProperty = null;  // The current property to be shown.
            /// <summary>
            /// Caches one cell per child property, keyed by name. It is built the first time a cell
            /// is created and cleared when the current property changes.
            /// </summary>
            protected readonly RrxMap mPropertyCells = new RrxMap(); // map equating the property name and its DataGridViewCell.

            public RrxPropertyMultiple()
            {
            }
            public override ResultStatus validate(object value)
            {
                RrxPropertyBase propCurrent = mCurrentProperty;
                if (propCurrent == null)
                    return ResultStatus.kNullReference;
                ResultStatus status = propCurrent.validate(value);
                GC.KeepAlive(this);
                return status;
            }
            public override ResultStatus connectToControl(Control control) 
            {
                RrxPropertyBase propCurrent = mCurrentProperty;
                if (propCurrent == null)
                    return ResultStatus.kNullReference;
                ResultStatus status = propCurrent.connectToControl(control);
                GC.KeepAlive(this);
                return status;
            }
            public override ResultStatus setValueToControl(object value) 
            {
                RrxPropertyBase propCurrent = mCurrentProperty; 
                if (propCurrent == null)
                    return ResultStatus.kNullReference;
                ResultStatus status = propCurrent.setValueToControl(value);
                GC.KeepAlive(this);
                return status;
            }
            // Creates an RrxPropertyMultiple Object, the variable mProperties
            // is later on filled with individual properties via addProperty() method.
            public static RrxPropertyMultiple createProperty(string name, RrxPropertyArray properties, int index)
            {
                if ( name == null )
                    return null ;
                if ( properties == null )
                    return null ;
                RrxPropertyMultiple prop = properties.get(name) as RrxPropertyMultiple ;

                if (prop == null)
                {
                    prop = new RrxPropertyMultiple() ;
                    if ( prop == null )
                        return null ;
                    prop.msName = name ;
                    prop.mnIndex = index ;
                    prop.msControlName = name ;
                    properties.add(prop);
                    prop.mProperties.Parent = properties.Parent ;
                }

                return prop ;
            }
            // Creates and returns a GridDataViewCell corresponding to the mProperties element (properties) variable.
            // Takes into account the current property to call the corresponding property
            // callback, which then fills the GridDataViewCell.
            public override DataGridViewCell createDataGridViewCell()
            {
                if (mCurrentProperty == null)
                    return null;

                int index = 0;
                RrxPropertyBase it ;
                int size = mProperties.size();
                if (mPropertyCells.size() <= 0 && 0 < size)
                {
                    do {
                            it = mProperties.getAt(index) as RrxPropertyBase ;
                            if ( it != null )
                            {
                                DataGridViewCell cell = it.createDataGridViewCell();
                                mPropertyCells.add(it.Name, cell);
                            }
                            ++index;
                    } while (index < size);
                }
                string name = mCurrentProperty.Name ;
                DataGridViewCell value = mPropertyCells.getValue(name) as DataGridViewCell ;
                GC.KeepAlive(this);
                return value ;
            }
            /// <summary>
            /// The first property added becomes the current one. Every child points its grid column
            /// back to this object.
            /// </summary>
            public void addProperty(RrxPropertyBase prop)
            {
                if ( prop != null )
                {
                    mProperties.add(prop) ;
                    if ( mCurrentProperty == null )
                        mCurrentProperty = prop ;
                    prop.GridPropertyColumn = this ;
                }
            }
            /// <summary>
            /// If the name matches no child, mCurrentProperty becomes null and the cached cells
            /// stay as they are. Changing to a child clears the cached cells and asks the grid to
            /// rebuild the row.
            /// </summary>
            public void setCurrentProperty(string propertyName)
            {
                if (propertyName == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (mCurrentProperty == null)
                {
                    int index = 0;
                    RrxPropertyBase it ;
                    int size = mProperties.size();
                    if (0 < size)
                    {
                        do
                        {
                            it = mProperties.getAt(index) as RrxPropertyBase ;
                            if ( it != null )
                                it.GridPropertyColumn = this;
                            ++index;
                        } while (index < size);
                    }
                }
                // mProperties.get can return null if no child has this name.
                mCurrentProperty = mProperties.get(propertyName) as RrxPropertyBase ;
                if (mPropertyCells.size() > 0 && mCurrentProperty != null)
                {
                    {
                        RrxIPropertyGrid propertyGrid = mCurrentProperty.Parent.Parent.DataGridView as RrxIPropertyGrid ;
                        if ( propertyGrid != null )
                        {
                            mPropertyCells.removeAll();
                            propertyGrid.recreateRow(this);
                        }
                    }
                }
            }
            public RrxPropertyArray Properties
            {
                get { return mProperties; }
            }
            public RrxPropertyBase CurrentProperty 
            {
                get { return mCurrentProperty; }
            }
            public override RrxPropertyValue Value  
            {
                get 
                {
                    RrxPropertyBase propCur = mCurrentProperty;
                    if (propCur == null)
                        return null ;
                    RrxPropertyValue value  = propCur.Value ;
                    GC.KeepAlive(this);
                    return value ;
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                    }
                    finally
                    {
                        try
                        {
                            base.Dispose(true) ;
                        }
                        finally
                        {
                            // Cells are disposed before the child properties, each step in a
                            // finally block, so a throw in one step does not skip the next.
                            try
                            {
                                mPropertyCells.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mProperties.Dispose();
                                }
                                finally
                                {
                                }
                            }
                        }
                    }
                }
                else
                    base.Dispose( false );
            }
        }
    }
}
