using System;

namespace Jalranix.BrxData
{
  /// <summary>
  /// Use this class to communicate a key-value pair.
  /// </summary>
  public class BrxChangeInfo
  {
    #region Class Fields
    private string name;						// Key name
    /// <summary>
    /// Type of the changed property, which can differ from the runtime type of value or be null.
    /// </summary>
    private Type type;
    private object value;						// Key value
    #endregion

    #region Class Constructors
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="name">Key name.</param>
    /// <param name="value">Key value.</param>
    /// <param name="type">Type of property.</param>
    public BrxChangeInfo( string name, object value, Type type )
    {
      this.name = name;
      this.value = value;
      this.type = type;
    }
    #endregion

    #region Class Properties
    /// <summary>
    /// Get key name.
    /// </summary>
    public string Name
    {
      get
      {
	    return name;
      }
    }

    /// <summary>
    /// Get key value.
    /// </summary>
    public object Value
    {
      get
      {
        return value;
      }
    }

    /// <summary>
    /// Get type of property change.
    /// </summary>
    public Type Type
    {
      get
      {
        return type;
      }
    }
    #endregion
  }
}
