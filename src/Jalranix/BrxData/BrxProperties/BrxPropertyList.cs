using System;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using System.Windows.Forms;

namespace Jalranix.BrxData.BrxProperties
{
  /// <summary>
  /// Drop-down property whose entries are BrxComparableObject items in DataSource that share the
  /// property's validation array; new typed entries are accepted only when mbAddNewEntry is set.
  /// </summary>
  public class BrxPropertyList : BrxPropertyBase
  {
    #region Member Variables
    public readonly BrxArray DataSource = new BrxArray(false, true, -1);                  // List of entry data.
    protected bool mbAddNewEntry = false;				  // If true, we are to add new entries.
    #endregion

    #region Class Methods
    //
    // Validate the property.
    //
    public override ResultStatus validate( object value, BrxPropertiesContext context )
    {
      BrxPropertyValue valueEntry;
      object entryInfo = null;
      BrxComparableObject compareValue;

      // Get the value data structure.
      valueEntry = Value;
      entryInfo = null;
      if ( valueEntry == null )
      {
        return ResultStatus.kNullReference;
      }

      // Make sure we're not trying to refresh a null value.
      object curValue = valueEntry.ValueCurrent;
      if ( curValue == null )
      {
        GC.KeepAlive( this );
        return ResultStatus.kNullReference;
      }

      // Keep track of value modified status.
      bool bModified = valueEntry[Jalranix.BrxEnums.PropertyStatus.kModified];

      // Check if the value is legal.
      ResultStatus status = mValidationArray.validate(value, null, context, ref entryInfo );
      // When the value is rejected, the control goes back to showing the current value before the
      // failure status is returned.
      if ( status != ResultStatus.kOk )
      {
        // Value is illegal, set old value to the control and get out.
        setValueToControl( valueEntry.ValueCurrent, context );
        GC.KeepAlive( this );
        return status;
      }

      // Let base class do future value validation, if needed.
      if ( mValidationArray.compare( curValue, entryInfo, context ) != 0 )
      {
        status = base.validate( entryInfo, context );
        if ( status != ResultStatus.kOk )
        {
          return status;
        }
      }

      if ( mbAddNewEntry )
      {
        var grid = mControl as BrxIPropertyGrid;
        if ( grid == null )
        {
          return ResultStatus.kNullReference;
        }
        var cell = grid.getCell( this ) as DataGridViewComboBoxCell;
        if ( cell == null )
        {
          return ResultStatus.kNullReference;
        }

        //
        // User has entered a new entry, we need to add to the dropdown list in the cell.
        //
	    int index = 0;

        // Entries already in DataSource are reused rather than added again, so the list and the
        // cell never hold two copies of the same typed value.
        if ( !DataSource.find( entryInfo, ref index) ) //Don't add if the entry already exists in the data source
        {
    	  // The new entry carries the property's validation array so later comparisons against
    	  // list items use the same rules that accepted it.
    	  compareValue = new BrxComparableObject( mValidationArray, entryInfo );
    	  if ( compareValue == null )
    	  {
    		return ResultStatus.kNullReference;
    	  }
    		
	      DataSource.add( compareValue );               // Add new entry to the data source.

	      // Add new entry as the first entry in the combobox.
          cell.Items.Insert( 0, compareValue );
	    }
	    else  //The new entry is already in the Data Source
	    {
		  compareValue = DataSource.getAt(index) as BrxComparableObject;
		  if ( compareValue == null )
		  {
    		GC.KeepAlive( this );
			return ResultStatus.kNullReference;
    	  }		  
        }

        // A pending edit in the grid cell is committed with event notifications suspended, so the
        // commit does not run validation on this property a second time.
        if ( grid.isCurrentCellDirty() )
        {
          // Commit unapplied changes to the data source.
          grid.suspendEventNotifications();
          grid.commitEdit( DataGridViewDataErrorContexts.Commit );
          grid.restoreEventNotifications();
        }

        // The current value becomes the comparable object held in the list, so the value and the
        // drop-down item compare as equal.
        valueEntry.ValueCurrent = compareValue;
        status = setValueToControl( compareValue, context );
      }

      // The check reads the modified flag captured before validation, so it only fires on the
      // first change away from an initial "multiple values" state.
      if ( !bModified && BrxPropertyValue.isValueMultiple( valueEntry.ValueInitial ) )
      {
        // We've selected a single value from the list of multiple values.
        // Convert the current value to not a multiple value, and remove the multiple value entry 
        // from the list and the dropdown.  Do it after validate call, since we need to compare with
        // value multiple in base::validate call.
	    setValueToControl( valueEntry.ValueCurrent, context );
        // Calling setDataSource(false) leaves the multiple-value marker out and strips it from the
        // front of the list and the drop-down.
        status = setDataSource( false );
      }

      return status;
    }


    //
    // Connect the property to the control.
    //
    public override ResultStatus connectToControl( Control control, BrxPropertiesContext context )
    {
      BrxPropertyValue valueEntry;
      BrxComparableObject compareValue;
      ResultStatus status;
      ResultStatus s;
      int index;

      // Let base class do the basic setup.
      status = base.connectToControl( control, context );

      // Get the value data structure.
      valueEntry = Value;
      if ( valueEntry == null )
      {
        return ResultStatus.kNullReference;
      }

      // The null check on Value comes before the base status check, so a missing value reports
      // kNullReference even when the base setup failed.
      if ( status != ResultStatus.kOk )
      {
        return status;
      }

      // Set up the data source list.
      setDataSource( true );

      //
      // Set value current in control.
      //
      if ( valueEntry.ValueCurrent == null )
      {
        return ResultStatus.kNullReference;
      }
      if ( valueEntry.ValueCurrent.GetType() != typeof(BrxComparableObject) )
      {
        // We don't have a comparable object, create one.
        index = 0;
        if ( !DataSource.find( valueEntry.ValueCurrent, ref index ) )
        {
          // It's probably an illegal entry, so create a new comparable object.
          compareValue = new BrxComparableObject( mValidationArray, valueEntry.ValueCurrent );
        }  
	    else
		{
 		  compareValue = DataSource.getAt( index ) as BrxComparableObject;
		}
        if ( compareValue == null )
        {
    	  GC.KeepAlive( this );
		  return ResultStatus.kNullReference;
    	}
        s = setValueToControl( compareValue, context );
      }
      else
      {
        // Already a comparable object, set it directly.
        s = setValueToControl( valueEntry.ValueCurrent, context );
      }
      GC.KeepAlive( this );
      return s;
    }
 
    //
    // Override eventBeginEdit to set drop down style. For now, subclasses using this function must call this function first, before 
    // setting values. If subclasses does it after it's set, changed values are overridden.
    //
    public override ResultStatus eventBeginEdit( DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e )
    {
      // Only combo box cells are handled; any other cell type reports kNullReference and leaves
      // the editing control as it is.
      if ( !(cell is DataGridViewComboBoxCell))
      {
    	return ResultStatus.kNullReference;
      }

      if ( e == null )
      {
    	return ResultStatus.kNullReference;
      }

      ComboBox comboBoxControl = e.Control as ComboBox;
      if ( comboBoxControl == null )
      {
        GC.KeepAlive( this );
        return ResultStatus.kNullReference;
      }
      // DropDown allows free typing for new entries; DropDownList limits the choice to existing
      // items.
      if ( mbAddNewEntry )  //If this property is associated with a combobox control where new values are being added
      {
        comboBoxControl.DropDownStyle = ComboBoxStyle.DropDown;  //Allow typing new values
      }
      else  //If new values are not being added to this combo box control, restrict selection to the list
      {
	    comboBoxControl.DropDownStyle = ComboBoxStyle.DropDownList;
      }
      GC.KeepAlive( this );
      return ResultStatus.kOk;
    } 
    //
    // Create a new/modify an existing instance of BrxPropertyList.
    //
    static public BrxPropertyList createProperty( string name, BrxPropertyArray properties, int index, BrxArray dataList, bool multiEdit, bool addNewValues, BrxDataValidation defaultValidator)
    {
      BrxPropertyList propertyList;
      object dataEntry;
      int i, entries;
      bool bNew = false;

      // Check arguments.
      if ( name == null )
      {
        return null;
      }
      if ( properties == null )
      {
        return null;
      }

      propertyList = properties.get( name ) as BrxPropertyList;
      if ( propertyList == null )
      {
        propertyList = new BrxPropertyList();
        if ( propertyList == null )
        {
          return null;
        }
        bNew = true;
      }

      // Set up properties of property list.
      propertyList.msName = name;
      propertyList.mnIndex = index;
      propertyList.msControlName = name;
      propertyList.mbMultiEdit = multiEdit;
      propertyList.mbAddNewEntry = addNewValues;
      // The validators and the data list are cleared on every call, so calling again for an
      // existing property replaces its entries instead of adding to them.
      propertyList.mValidationArray.removeAll();
      if (defaultValidator != null)
	  {
		propertyList.mValidationArray.add( defaultValidator );
      }
      propertyList.DataSource.removeAll();
      i = 0;
      // dataList must not be null, since its size is read without a check; null items in it are
      // skipped.
      entries = dataList.size();
      while ( i < entries )
      {
        dataEntry = dataList.getAt( i );  
	    if ( dataEntry != null )
		{
          BrxComparableObject compareValue;

          if ( dataEntry.GetType() == typeof(BrxComparableObject) )
          {
            compareValue = ( dataEntry as BrxComparableObject );
          }
          else
          {
            compareValue = new BrxComparableObject( dataEntry );
          }

          // Every entry, including one passed in already as a comparable object, is given this
          // property's validation array.
          compareValue.ValidationArray = propertyList.mValidationArray;
          propertyList.DataSource.add( compareValue );	
		}
        ++i;
      }

      // A property is added to the array only when it was newly created, so the same name is never
      // added twice.
      if ( bNew )
      {
        properties.add( propertyList );
      }

      return propertyList;
    }


    //
    // Create a property list without a default validator.
    //
    static public BrxPropertyList createProperty( string name, BrxPropertyArray properties, int index, BrxArray dataList, bool multiEdit, bool addNewValues)
    {
	  return createProperty( name, properties, index, dataList, multiEdit, addNewValues, null);
    }

    //
    // Get the value of the specified property.
    //
    static public ResultStatus getPropertyValue( ref object value, string name, BrxPropertyArray properties )
    {
      BrxPropertyList propertyList;
      BrxComparableObject comparableValue;

      // Check arguments.
      if ( name == null )
      {
        return ResultStatus.kNullReference;
      }

      // Find the correct property list.
      if ( properties == null )
      {
        return ResultStatus.kNullReference;
      }
    	
      propertyList = properties.get( name ) as BrxPropertyList;
      if ( propertyList == null )
      {
        return ResultStatus.kNullReference;
      }

      // Get the value from the property list using BrxComparableObject.
	  if ( propertyList.Value != null && propertyList.Value[Jalranix.BrxEnums.PropertyStatus.kModified] )
	  {
        // Convert from BrxComparableObject to Object.
        if ( propertyList.Value.ValueCurrent.GetType() == typeof(BrxComparableObject))
        {
  		  comparableValue = propertyList.Value.ValueCurrent as BrxComparableObject;
  		  if ( comparableValue == null )
  		  {
    		return ResultStatus.kNullReference; 
  		  }
  		  value = comparableValue.Value;
		}
        else
        {
          value = propertyList.Value.ValueCurrent;
        }
        return value != null ? ResultStatus.kOk : ResultStatus.kNullReference;
      }

      // Value wasn't modified.
      return ResultStatus.kNotModified;
    }

    //
    // Set the value for property list/combobox (name by cast to BrxComparableObject or null if in error).
    //
    static public ResultStatus setPropertyValue( string name, BrxPropertyArray properties, BrxPropertyParameters propertyParams, BrxArray entries, bool append )
    {
      //Call the base class function since essentially the same, except for the entries param. 
      BrxPropertyBase.setPropertyValue( name, properties, propertyParams );

      // Check arguments.
      if ( name == null )
      {
        return ResultStatus.kNullReference;
      }

      if ( properties == null )
      {
        return ResultStatus.kNullReference;
      }
	
      BrxPropertyList propertyList = properties.get( name ) as BrxPropertyList;
      if ( propertyList == null )
      {
        return ResultStatus.kNullReference;
      }

      // Set up the data source.
      if ( !append )
      {
        propertyList.DataSource.removeAll( );
      }
      int i = 0;
      // entries must not be null. Strings are wrapped in a new comparable object without a
      // validation array, and items that are neither strings nor comparable objects are dropped.
      int count = entries.size( );
      while ( i < count )
      {
        string str = entries.getAt( i ) as string;
        if ( str != null )
        {
          propertyList.DataSource.add( new BrxComparableObject( str ) );
        } else
        {
          BrxComparableObject entry = entries.getAt( i ) as BrxComparableObject;
          if ( entry != null )
          {
            propertyList.DataSource.add( entry );
          }
        }
        i++;
      }

      // Clear the property grid cell list.
      var propertyGrid = propertyList.mControl as BrxIPropertyGrid;
      if ( propertyGrid != null )
      {
        var cell = propertyGrid.getCell( propertyList ) as DataGridViewComboBoxCell;
        if ( cell == null )
        {
          return ResultStatus.kNullReference;
        }
        if ( cell.Items == null )
        {
          return ResultStatus.kNullReference;
        }
        // Only the grid cell's items are cleared; setDataSource rebuilds them from DataSource the
        // next time it runs.
        cell.Items.Clear();
      }
			
      return ResultStatus.kOk;
    }
	//
    // Set the value for property list/combobox (name by cast to BrxComparableObject or null if in error).
    // Call the base class' implementation (which is what should be done by the derived (concrete) class implementation since there isn't anything 
    // that differentiates the implementation of BrxPropertyParameters in BrxPropertyList derived from BrxPropertyBase).
    //
    static public ResultStatus setPropertyValue( string name, BrxPropertyArray properties, BrxPropertyParameters propertyParams )
    {
      // Check arguments.
      if ( name == null )
      {
        return ResultStatus.kNullReference;
      }
      
      if ( propertyParams == null )
      {
        return ResultStatus.kNullReference;
      }

      if ( properties == null )
      {
        return ResultStatus.kNullReference;
      }

      BrxPropertyList propertyList = properties.get( name ) as BrxPropertyList;
      if ( propertyList == null )
      {
        return ResultStatus.kNotFound;
      }
	  BrxComparableObject compareValue = null;
      int index = 0;
      // A raw value is changed to the matching list entry, or a new comparable object when no
      // entry matches, before it goes to the base setter, so the value and the list items are the
      // same type.
      if ( propertyParams.Value != null && propertyParams.Value.GetType() != typeof(BrxComparableObject) )
      {
        if ( propertyList.DataSource.find( propertyParams.Value, ref index ) )
        {
          compareValue = propertyList.DataSource.getAt( index ) as BrxComparableObject;
        }
        if ( compareValue == null )
        {
          // It's probably an illegal entry, so create a new comparable object.
          compareValue = new BrxComparableObject( propertyList.mValidationArray, propertyParams.Value );
        }
		propertyParams.Value = compareValue;  //Set the value in the propertyParams to BrxComparableObject
      }
	  
	  //Set the value for the BrxComparableObject (the object of the lists items and of Value), BrxPropertyEnum, Visibility, ReadOnly, and
	  //WriteOnly
      return BrxPropertyBase.setPropertyValue( name, properties, propertyParams );
    }

    //
    // Clear the entries on the combo box.
    //
    static public ResultStatus clearEntries( string name, BrxPropertyArray properties, bool clearCell, bool deleteAllValues )
    {
      // Check arguments.
      if ( name == null )
      {
        return ResultStatus.kNullReference;
      }

      if ( properties == null )
      {
        return ResultStatus.kNullReference;
      }

      BrxPropertyList propertyList = properties.get( name ) as BrxPropertyList;
      if ( propertyList == null )
      {
        return ResultStatus.kNullReference;
      }
      // DataSource is cleared before any cell check, so it is empty even when a later check
      // returns kNullReference.
      propertyList.DataSource.removeAll( );

      // Clear the array.
      if ( clearCell )
      {
        var propertyGrid = propertyList.mControl as BrxIPropertyGrid;
        if ( propertyGrid == null )
        {
          return ResultStatus.kNullReference;
        }

        var cell = propertyGrid.getCell( propertyList ) as DataGridViewComboBoxCell;
        if ( cell == null )
        {
          return ResultStatus.kNullReference;
        }
        if ( cell.Items == null )
        {
          return ResultStatus.kNullReference;
        }
        cell.Items.Clear();
      }
			
	   //Clear out the list of value objects
      if( deleteAllValues )
      {
	    propertyList.mValues.removeAll( );
      }
			
      return ResultStatus.kOk;

    }
	#endregion

	#region Class Properties
    public bool AddNewEntry 
    { 
	  get {return mbAddNewEntry;}
      set {mbAddNewEntry = value;}
    }
    #endregion

    #region Misc
    //
    // Setup the drop down list and the data source.
    //
    protected ResultStatus setDataSource( bool bAddValueMultiple )
    {
      DataGridViewComboBoxCell cell;
      ComboBox box;
      int i, j, itemNum;
      ListControl list;
      int items;
      BrxComparableObject entryData;
      object listEntry;
    
      // Get the control.
      if ( BrxPropertyBase.isControlPropertyGrid( mControl ) )
	  {
        // Hook up the property, we use a combobox for our property.
        var grid = mControl as BrxIPropertyGrid;
		if ( grid == null )
		{
		  return ResultStatus.kNullReference;
		}
        cell = grid.getCell( this ) as DataGridViewComboBoxCell;
		if ( cell == null )
		{
  		  return ResultStatus.kNullReference;
		}

        // Get data source if it hasn't been updated.
        getDataSource( bAddValueMultiple );

        // Remove previous value multiple entry, if it's no longer the only kind of selection.
        if ( cell.Items.Count > 0 && mParent.Parent.EditMode == EditMode.kListMultiEdit &&
            BrxPropertyValue.isValueMultiple( cell.Items[0] ) )
        {
          DataSource.removeAt( 0 );
          cell.Items.RemoveAt( 0 );
        }
    
		i = 0;
		itemNum = DataSource.size();
		while ( i < itemNum )
		{
		  entryData = DataSource.getAt( i ) as BrxComparableObject;
		  if ( entryData != null )
		  {
		    bool bFound = false;
			j = 0;
			items = cell.Items.Count;
			// Items are added to the cell only when they are not already there by CompareTo, so
			// calling this again adds no duplicates; setting j to items ends the inner loop.
			while ( j < items )
			{
			  listEntry = cell.Items[j];
			  if ( entryData.CompareTo( listEntry ) == 0 )
			  {
			    // We have a match.
			    bFound = true;
			    j = items;
			  }
			  ++j;
			}
			if ( !bFound )
			{
			  cell.Items.Add( entryData );
			}
		  }
		  ++i;  
		}
	  } 
      else
      {
        // Hook up the property, we use a combobox for our property.
        list = mControl as ListControl;

        // Don't like the deteremine class cast code, but need to access Items property.
        box = list as ComboBox;
        if ( box != null )
        {
          // A standalone combo box is filled only once, while it is empty; later calls only remove
          // a leading multiple-value marker.
          if ( box.Items.Count == 0 )
          {
            if ( mbAddNewEntry )
            {
              box.DropDownStyle = ComboBoxStyle.DropDown;  //Allow typing new values
            }
            else
            {
              box.DropDownStyle = ComboBoxStyle.DropDownList;  //Restrict selection to the list
            }

            // Get data source if it hasn't been set before.
            getDataSource( bAddValueMultiple );

            i = 0;
            itemNum = DataSource.size();
            while ( i < itemNum )
            {
              entryData = DataSource.getAt( i ) as BrxComparableObject;
              if ( entryData != null )
              {
                box.Items.Add( entryData );
              }
              ++i;
            }
          }
          else if ( isFirstEntryValueMultiple( ) )
          {
            // Selection has changed, remove multiple value entry from data source and dropdown.
            DataSource.removeAt( 0 );
            box.Items.RemoveAt( 0 );
          }
        }
        else
        {
          if ( list == null )
          {
    		GC.KeepAlive( this );
            return ResultStatus.kNullReference;
          }

          // Other list controls get no items here; getDataSource is called only while the control
          // has no data source bound.
          if ( list.DataSource == null )
          {
            getDataSource( bAddValueMultiple );
          }
          else if ( isFirstEntryValueMultiple( ) )
          {
            // Selection has changed, remove multiple value entry from data source and dropdown.
            DataSource.removeAt( 0 );
          }
        }
      }
      GC.KeepAlive( this );
      return ResultStatus.kOk;
    }

    //
    // Make sure dataSource is up to date.
    //
    protected void getDataSource( bool bAddValueMultiple)
    {
      BrxPropertyValue valueEntry;
      BrxComparableObject compareValue;

      // Get the value data structure.
      valueEntry = Value;
      if ( valueEntry != null )
      {
        // The multiple-value marker is placed first in DataSource only when requested, the current
        // value is the multiple-value marker and the marker is not already there.
        if ( bAddValueMultiple && BrxPropertyValue.isValueMultiple( valueEntry.ValueCurrent ) &&
             !isFirstEntryValueMultiple( ) )
        {
          compareValue = new BrxComparableObject( mValidationArray, BrxPropertyValue.getValueMultiple( ));
          int count = DataSource.size( );
          IComparable[] existing = new IComparable[count];
          for ( int k = 0; k < count; ++k )
          {
            existing[k] = DataSource.getAt( k );
          }
          DataSource.removeAll( );
          DataSource.add( compareValue );
          for ( int k = 0; k < count; ++k )
          {
            DataSource.add( existing[k] );
          }
        }
        GC.KeepAlive( this );
      }
    }

    //
    // Whether the first entry of DataSource is the multiple-value marker. Entries are comparable
    // objects, so the marker is looked for in the wrapped value.
    //
    protected bool isFirstEntryValueMultiple( )
    {
      BrxComparableObject firstEntry = DataSource.getAt( 0 ) as BrxComparableObject;
      return firstEntry != null && BrxPropertyValue.isValueMultiple( firstEntry.Value );
    }
    #endregion

    #region QC Functions
    //
    // Dispose of resources still bound.
    //
    protected override void Dispose( bool disposing )
    {
      // The DataSource array is disposed last, inside nested finally blocks, so it is released
      // even when the earlier cleanup or the base Dispose throws.
      if ( disposing )
      {
        try
        {
          this.releaseResources( );
        }
        finally
        {
          try
          {
            base.Dispose( true );
          }
          finally
          {
            ( ( IDisposable )this.DataSource ).Dispose( );
          }
        }
      }
      else
      {
        base.Dispose( false );
      }
    }

    private void releaseResources( )
    {
		
    }
    #endregion
  }
}
