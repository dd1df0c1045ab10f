using System;
using BrxEnums = Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
  /// <summary>
  /// Sorted key array whose values sit in mValues at the same index as their keys; every add and
  /// remove must update both lists together.
  /// </summary>
  public class BrxMap : BrxArray
  {
    #region Member Variables
    private readonly System.Collections.Generic.List<Object> mValues = new System.Collections.Generic.List<Object>( );    // Keeps all the values.
    #endregion

    #region Class Constructors
    //
    // Constructor.
    //
    public BrxMap( bool bSorted, bool bUniqueNames, int context )
		     : base (bSorted, bUniqueNames, context)
    {
    }
    public BrxMap( bool bUniqueNames ) 
               : base(true,bUniqueNames, -1)
	{
    }
    public BrxMap( )
	{
	}
    #endregion

    #region Class Methods
    //
    // Add a new key and value to the map.
    //       
    public BrxEnums.ResultStatus @add( IComparable key, object value )
    {
      BrxEnums.ResultStatus result;
      int index = 0;

      // The base add returns the index where the key was placed, and the value is inserted at that
      // index so keys and values stay aligned.
      result = base.add( key, ref index );
      if ( result == BrxEnums.ResultStatus.kOk )  
      {
        mValues.Insert( index, value );		// Add to the values.
        }
      GC.KeepAlive( this );
      return result;
    }

    //
    // Get the value at specified index.
    //
    public BrxEnums.ResultStatus getAt( int index, ref System.IComparable key, ref object value )
    {
      IComparable comparable = base.getAt( index );

      key = comparable;
      if ( comparable == null )
      {
        return BrxEnums.ResultStatus.kNullReference;
      }
      // Returns kNullReference when the key exists but no value is stored at its index.
      if ( ( index >= 0 ) && ( index < this.mValues.Count ) )
      {
        value = mValues[index];
        GC.KeepAlive( this );
        return BrxEnums.ResultStatus.kOk;
      }
      GC.KeepAlive( this );
      return BrxEnums.ResultStatus.kNullReference;
    }

    //
    // Get a value of the key.
    //
    public object getValue( object key )
    {
      int index = 0;

      // Returns null both for a missing key and for a stored null value, so callers cannot tell
      // the two cases apart.
      if ( !find( key, ref index ) )
      {
        return null;
      }

      if ( ( index >= 0 ) && ( index < this.mValues.Count ) )
      {
        object result = mValues[index];
        GC.KeepAlive( this );
        return result;
      }
      GC.KeepAlive( this );
      return null;
    }


    //
    // Check by the value of key, if key exists.
    //
    public bool find( object key )
    {
      int index = 0;

      return find( key, ref index );
    }

    //
    // Remove an entry by key.
    //
    public override BrxEnums.ResultStatus @remove( object key )
    {
      BrxEnums.ResultStatus result;
      int index = 0;

      // The base remove returns the index of the removed key, and the value at that index is
      // removed too.
      result = base.remove( key, ref index );
      if ( result == BrxEnums.ResultStatus.kOk )
      {
        mValues.RemoveAt( index );      // We don't need the data.
      }
      GC.KeepAlive( this );
      return result;
    }

    //
    // Remove an entry at the specified index.
    //
    public override BrxEnums.ResultStatus removeAt( int index )
    {
      BrxEnums.ResultStatus result;

      result = base.removeAt( index );
      if ( result == BrxEnums.ResultStatus.kOk )
      {
        mValues.RemoveAt( index );     // We don't need the data.
      }
      GC.KeepAlive( this );
      return result;
    }

    //
    // Remove all entries from the array.
    //
    public override void removeAll( )
    {
      base.removeAll();
      mValues.Clear();
      GC.KeepAlive( this );
    }
    #endregion

    #region Misc
    //
    // Assignment operator.
    //
    [System.Runtime.CompilerServices.SpecialName]
    public void op_Assign( BrxMap arr )
    {
      if ( arr != null )
      {
        IComparable key = null;
        object value = null;

        int i = 0;
        int count = arr.size( );

        // The copy adds each key together with its value through add, which stores the value at
        // the index where the key was placed.
        removeAll( );
        while ( i < count )
        {
          arr.getAt( i, ref key, ref value );
          if ( key != null )
          {
            add( key, value );
          }
          ++i;
        }
        GC.KeepAlive( this );
      }
    }
    #endregion

    #region Class Properties
    /// <summary>
    /// The returned list is the live value store; adding or removing items through it breaks the
    /// alignment with the keys.
    /// </summary>
    public System.Collections.Generic.List<object> Values
    {
      get
      {
        return this.mValues;
      }
    }
    #endregion

    #region QC Functions
    //
    // Called when the base class is disposed.
    //
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        try
        {
          this.releaseResources( );
        }
        finally
        {
          base.Dispose( true );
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
