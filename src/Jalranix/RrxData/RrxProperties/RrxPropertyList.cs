using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
namespace RrxProperties
{
  // - The System.Windows.Forms.ComboBox and System.Windows.Forms.DataGridViewComboBoxCell integrate
  //   better with the RrxPropertyGrid
  // - No difference in behaviour, when using a ComboBox or DataGridViewComboBoxCell (and therefore in the RrxPropertyGrid)
  //       - the same validation is done
  //       - the same validation messages are shown in both cases
  //       - the control (combo box or cell) contains always the same items
  public class RrxPropertyList : RrxPropertyBase
  {
      /// <summary>
      /// Holds the entries offered in the combo box or grid cell; each entry is an
      /// RrxComparableObject sharing this property's validation array.
      /// </summary>
      public readonly RrxArray DataSource;
      /// <summary>
      /// When true the combo box is editable (DropDown) and a valid typed value that is not yet in
      /// DataSource is added to it; otherwise the list is fixed (DropDownList).
      /// </summary>
      protected bool mbAddNewEntry = false;
      public RrxPropertyList()
      {
          DataSource = new RrxArray(false, true, -1);
      }
      /// <summary>
      /// Validates a typed or selected value against the last valid value, and in add-new mode
      /// inserts a new value into both DataSource and the grid cell. On a validation failure the
      /// control is reset to the current value.
      /// </summary>
      public override ResultStatus validate( object value)
      {
          ResultStatus status          = ResultStatus.kOk;
          RrxPropertyValue prvPropValue = Value ;
          object input                  = null ;
          bool wasModified              = false;
          bool bValueChanged            = false;
          int  index                    = 0 ;

          if (prvPropValue == null)
              return ResultStatus.kNullReference;

          // validation against current value (last valid) ensures that the control is always
          // filled with a valid value and we do not need additional code to reset the content
          // of the control in the context of a validation failure
          object prevInput = prvPropValue.ValueCurrent ;
          // Without a last valid value there is nothing to compare against or reset to, so
          // validation stops here.
          if ( prevInput == null )
          {
             GC.KeepAlive(this);
             return ResultStatus.kNullReference;
          }
          // Read before base.validate runs, because base.validate can set the modified flag, and
          // the multiple-values cleanup at the end depends on the state before this edit.
          wasModified = prvPropValue[PropertyStatus.kModified] ;
          // mValidationArray converts the raw control value into the typed input; a failure puts
          // the last valid value back into the control.
          status = mValidationArray.validate( value, ref input ) ;
          if (status != ResultStatus.kOk)
          {
             setValueToControl( prvPropValue.ValueCurrent ) ;
             GC.KeepAlive(this);
             return status ;
          }

          // Base validation runs only when the value really differs, so selecting the same entry
          // again never marks the property modified.
          if ( mValidationArray.compare( prevInput, input ) != 0 )
          {
              status = (base.validate(input)) ;
              if (status != ResultStatus.kOk)
                  return status  ;
              bValueChanged = true ;
          }

          // New entries are only handled in a grid cell, so any other control returns
          // kNullReference here.
          if ( mbAddNewEntry && bValueChanged )
          {
              RrxIPropertyGrid grid = mControl as RrxIPropertyGrid ;
              if ( grid == null )
                  return ResultStatus.kNullReference ;

              DataGridViewComboBoxCell  cell = grid.getCell(this) as DataGridViewComboBoxCell ;
              if ( cell == null )
                  return ResultStatus.kNullReference ;

              RrxComparableObject item ;
              if ( DataSource.find( input, ref index ) == false )
              {
                  item = new RrxComparableObject(mValidationArray, input) ;
                  if ( item == null )
                      return ResultStatus.kNullReference ;
                  DataSource.add( item ) ;

                  // Inserted at position 0 of the cell items while DataSource.add appends, so the
                  // two lists can hold the same entries in a different order.
                  cell.Items.Insert(0, item.ToString() );
                  // A dirty cell is committed so the grid picks up the new item; events are muted
                  // meanwhile so the commit does not call back into validate.
                  if ( grid.isCurrentCellDirty() )
                  {
                      // do not use suspendLayout, because this would suspend the data (source) synchronization also
                      grid.suspendEventNotifications () ; // instruct grid to ignore all events
                      grid.commitEdit(DataGridViewDataErrorContexts.Commit) ;
                      grid.restoreEventNotifications() ; // instruct grid to listen again to the events
                  }
              }
              else
              {
                  item = DataSource.getAt(index) as RrxComparableObject ;
                  if ( item == null )
                  {
                      GC.KeepAlive(this);
                      return ResultStatus.kNullReference ;
                  }
              }
              status = setValueToControl( item ) ;
          }

          // The selection started as "multiple values" and this is the first change, so the
          // placeholder entry is no longer a real choice and setDataSource(false) removes it.
          if ( wasModified == false && RrxPropertyValue.isValueMultiple( prvPropValue.ValueInitial) )
          {
              setValueToControl( prvPropValue.ValueCurrent ) ;
              status = setDataSource(false) ;
          }
          return status ;
      }

      /// <summary>
      /// DataSource is disposed in a finally block so it is released even when base.Dispose throws.
      /// </summary>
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
                      DataSource.Dispose();
                  }
              }
          }
          else
              base.Dispose( false );
      }

      /// <summary>
      /// setDataSource runs before the value is shown, so the items exist when the control is given
      /// its selection. A raw current value is wrapped, or matched to its DataSource entry, so it
      /// can be compared with the list items.
      /// </summary>
      public override ResultStatus connectToControl( Control control )
      {
          ResultStatus status = base.connectToControl( control ) ;
          RrxPropertyValue value = Value ;
          if (value == null)
              return ResultStatus.kNullReference;

          if ( status != ResultStatus.kOk )
              return status ;

          setDataSource(true) ;

          // ensure that data source object matches the current one
          RrxComparableObject item ;
          int index = 0 ;
          // ValueCurrent is dereferenced here, so a null current value throws instead of returning
          // a status.
          if (value.ValueCurrent.GetType() != typeof(RrxComparableObject))
          {
              if (DataSource.find(value.ValueCurrent, ref index) == false)
              {
                  item = new RrxComparableObject( mValidationArray, value.ValueCurrent ) ;
              }
              else
              {
                  item = DataSource.getAt(index) as RrxComparableObject ;
              }
              if ( item == null )
              {
                  GC.KeepAlive(this);
                  return ResultStatus.kNullReference ;
              }
              status = setValueToControl(item) ;
          }
          else
              status = setValueToControl(value.ValueCurrent) ;  // need no update. setDataSource updates control since this is the first call
          GC.KeepAlive(this);
          return status ;
      }
      /// <summary>
      /// Decides whether the grid's combo editor takes free text: DropDown in add-new mode,
      /// DropDownList otherwise.
      /// </summary>
      public override ResultStatus eventBeginEdit( DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e )
      {
          if (!(cell is DataGridViewComboBoxCell))
              return ResultStatus.kNullReference ;  // If that's not the case, other Callbacks were specified for this Property

          if (e == null)
              return ResultStatus.kNullReference ;
          ComboBox comboBoxControl = e.Control as ComboBox ;
          if ( comboBoxControl == null )
          {
              GC.KeepAlive(this);
              return ResultStatus.kNullReference ;
          }
          if ( mbAddNewEntry == true )
              comboBoxControl.DropDownStyle = ComboBoxStyle.DropDown ;
          else
              comboBoxControl.DropDownStyle = ComboBoxStyle.DropDownList ;
          GC.KeepAlive(this);
          return ResultStatus.kOk ;
      }
      /// <summary>
      /// Reuses an existing property of the same name and refreshes its settings and entries, or
      /// creates and registers a new one. Null entries in dataList are skipped; raw objects are
      /// wrapped in RrxComparableObject.
      /// </summary>
      public static RrxPropertyList createProperty( string name,
                                                    RrxPropertyArray properties,
                                                    int index, 
                                                    RrxArray dataList,
                                                    [MarshalAs (UnmanagedType.U1)]bool multiEdit,
                                                    [MarshalAs (UnmanagedType.U1)]bool addNewValues)
      {
          if (name == null)
              return null ;
          if (properties == null)
              return null ;
          RrxPropertyList prop = properties.get(name) as RrxPropertyList ;
          bool bNewInstance = false ;
          if ( prop == null )
          {
              prop = new RrxPropertyList() ;
              if ( prop == null )
                  return null ;
              bNewInstance = true ;
          }

          prop.msName = name ;
          prop.mnIndex = index ;
          prop.msControlName = name ;
          prop.mbMultiEdit = multiEdit ;
          prop.mbAddNewEntry = addNewValues ;

          // Both lists are cleared first, so calling this again with the same name replaces the
          // entries instead of appending to them.
          prop.mValidationArray.removeAll();
          prop.DataSource.removeAll();

          // dataList is not null-checked and throws if null.
          for (int i = 0; i < dataList.size(); ++i )
          {
              object obj = dataList.getAt(i) ;
              if (obj == null)
                  continue ;
              RrxComparableObject item ;
              if (obj.GetType() == typeof(RrxComparableObject))
              {
                  item = obj as RrxComparableObject ;
              }
              else
              {
                  item = new RrxComparableObject( obj ) ;
              }
              // Each item gets this property's validation array, so comparisons between entries
              // use the same rules as validate.
              item.ValidationArray = prop.mValidationArray ;
              prop.DataSource.add( item ) ;
          }

          if (bNewInstance)
              properties.add(prop);

          return prop ;
      }
      // must be called after the properties are initialized (call validate)
      public static ResultStatus getPropertyValue( ref object value, string name, RrxPropertyArray properties )
      {
          if (name == null)
              return ResultStatus.kNullReference;
          if (properties == null)
              return ResultStatus.kNullReference;

          RrxPropertyList prop = properties.get(name) as RrxPropertyList ;
          if ( prop == null )
              return ResultStatus.kNullReference ;

          if ( prop.Value != null && prop.Value[PropertyStatus.kModified])
          {
              // RrxPropertyList stores RrxComparable objects externally, but we need to return the system object
              if ( prop.Value.ValueCurrent.GetType() == typeof(RrxComparableObject) )
              {
                  RrxComparableObject item = prop.Value.ValueCurrent as RrxComparableObject ;
                  if ( item == null )
                      return ResultStatus.kNullReference ;
                  value = item.Value ;
              }
              else
              {
                  value = prop.Value.ValueCurrent ;
              }
              return value == null ? ResultStatus.kNullReference : ResultStatus.kOk ;
          }
          return ResultStatus.kNotModified ;
      }
      /// <summary>
      /// A raw value is replaced by its matching DataSource entry, or by a new wrapper, before the
      /// base method stores it, so the stored value has the same type as the list items.
      /// </summary>
      public static ResultStatus setPropertyValue( string name, RrxPropertyArray properties, RrxPropertyParameters propertyParams )
      {
          if (name == null)
              return ResultStatus.kNullReference;
          if (propertyParams == null)
              return ResultStatus.kNullReference;
          if (properties == null)
              return ResultStatus.kNullReference;

          int index = 0 ;
          RrxPropertyList prop ;
          RrxComparableObject pComparableObject = null ;
          prop = properties.get(name) as RrxPropertyList ;

          if ( prop == null )
              return ResultStatus.kNotFound ;

          {
              if (propertyParams.Value != null )
              {
                  if ( propertyParams.Value.GetType() != typeof(RrxComparableObject) )
                  {
                      if (prop.DataSource.find(propertyParams.Value, ref index ))
                          pComparableObject = prop.DataSource.getAt(index) as RrxComparableObject ;
                      if ( pComparableObject == null )
                          pComparableObject = new RrxComparableObject( prop.mValidationArray, propertyParams.Value) ;
                      propertyParams.Value = pComparableObject ;
                  }
              }
          }

          return  RrxPropertyBase.setPropertyValue( name, properties, propertyParams ) ;
      }
      public bool AddNewEntry
      {
          [return: MarshalAs(UnmanagedType.U1)]
          get { return mbAddNewEntry; }
          [param: MarshalAs(UnmanagedType.U1)]
          set { mbAddNewEntry = value; }
      }
      /// <summary>
      /// Fills the control's items on first use, then later removes a leading "multiple values"
      /// placeholder. bAddValueMultiple adds that placeholder only on the first fill and only when
      /// the current value is multiple.
      /// </summary>
      protected ResultStatus setDataSource([MarshalAs (UnmanagedType.U1)]bool bAddValueMultiple)
      {
          if (isControlPropertyGrid(mControl))  // DataGridView
          {
              RrxIPropertyGrid grid = mControl as RrxIPropertyGrid ;
              if ( grid == null )
                  return ResultStatus.kNullReference ;
              DataGridViewComboBoxCell cell = grid.getCell(this) as DataGridViewComboBoxCell ;
              if ( cell == null )
                  return ResultStatus.kNullReference ;

              // The fill happens only while the cell is empty; later calls only try to remove the
              // placeholder.
              if (cell.Items.Count == 0)
              {
                  getDataSource(bAddValueMultiple);
                  for (int i = 0; i < DataSource.size(); ++i)
                  {
                      RrxComparableObject item = DataSource.getAt(i) as RrxComparableObject ;
                      if ( item != null )
                          cell.Items.Add(item.ToString()) ;
                  }

              }
              else
              {
                  // the 1. entry always represents "Multiple Values"
                  // if this is not the case remove it, because it is not needed anymore
                  // as an example the transformation "Rotate" sets the/s object/s always to identity.
                  // When multiple objects are selected, we collect the data sources and validate afterwards.
                  // It is possible, that the validation passes and no requestFailed is called in the callback.
                  // If there are more than one item in the data source, the first has to be an empty one because
                  // multi values are only possible when the transformation (and the object pivots) are different
                  // The actual Value represents the valid value and is synchronized with the callback, whereas
                  // the data source is a collection of all objects
                  if (mParent.Parent.EditMode == EditMode.kListMultiEdit && RrxPropertyValue.isValueMultiple((DataSource.getAt(0) as RrxComparableObject)?.Value))
                  {
                      // DataSource and cell items are removed together so that both lists keep the
                      // same entries.
                      DataSource.removeAt(0);
                      cell.Items.RemoveAt(0);
                  }
              }
          }
          else
          {
              ListControl listControl = mControl as ListControl ;
              ComboBox    comboBox    = listControl as ComboBox ;
              if ( comboBox != null )
              {
                  // first init. For the ComboBox, Items has to be filled first. Then the DataSource
                  if (comboBox.Items.Count == 0)
                  {
                      if (mbAddNewEntry == true )
                          comboBox.DropDownStyle = ComboBoxStyle.DropDown ;
                      else
                          comboBox.DropDownStyle = ComboBoxStyle.DropDownList ;

                      getDataSource(bAddValueMultiple);

                      for (int i = 0; i < DataSource.size(); ++i)
                      {
                          object item = DataSource.getAt(i) as RrxComparableObject;
                          if (item != null)
                              comboBox.Items.Add(item);
                      }
                  }
                  else if (RrxPropertyValue.isValueMultiple((DataSource.getAt(0) as RrxComparableObject)?.Value))
                  {
                      DataSource.removeAt(0) ;
                      comboBox.Items.RemoveAt(0) ;
                  }
              }
              else
              {
                  // Other derived controls...
                  // note: this is used as a replacement for ComboBox. All operations will be done on the DataSource only
                  if (listControl == null)
                  {
                      GC.KeepAlive(this);
                      return ResultStatus.kNullReference ;
                  }
                  if (listControl.DataSource == null)
                  {
                      getDataSource(bAddValueMultiple);
                  }
                  else if ( DataSource.size() > 0)
                  {
                      if (RrxPropertyValue.isValueMultiple((DataSource.getAt(0) as RrxComparableObject)?.Value))
                          DataSource.removeAt(0) ;
                  }
              }
          }
          GC.KeepAlive(this);
          return ResultStatus.kOk ;
      }
      /// <summary>
      /// Puts the "multiple values" entry first in DataSource when it is requested and the current
      /// value is multiple. It does nothing else; the real entries are already in DataSource.
      /// </summary>
      protected void getDataSource([MarshalAs (UnmanagedType.U1)]bool bAddValueMultiple)
      {
          RrxPropertyValue value = Value ;
          if ( value != null )
          {
              if ( bAddValueMultiple == true && RrxPropertyValue.isValueMultiple(value.ValueCurrent))
              {
                  RrxComparableObject item = new RrxComparableObject(mValidationArray, RrxPropertyValue.getValueMultiple()) ;
                  int count = DataSource.size() ;
                  DataSource.add(item) ;
                  // move the existing entries behind the "multiple values" entry so it comes first
                  for (int i = 0; i < count; ++i)
                  {
                      RrxComparableObject entry = DataSource.getAt(0) as RrxComparableObject ;
                      DataSource.removeAt(0) ;
                      DataSource.add(entry) ;
                  }
              }
              GC.KeepAlive(this);
          }
      }
  }
}
}
