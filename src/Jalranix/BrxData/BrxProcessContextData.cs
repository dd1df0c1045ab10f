using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
  /// <summary>
  /// The process context data.
  /// </summary>
  public class BrxProcessContextData
  {
    #region Declarations

    /// <summary>
    /// Stored last integer value temporary data.
    /// </summary>
    protected int mnIntValue;

    /// <summary>
    /// Stored last string value temporary data.
    /// </summary>
    protected string msStringValue;

    /// <summary>
    /// Stored last field value temporary data.
    /// </summary>
    protected BrxFieldDefinitionData mFieldDefinitionData;

    /// <summary>
    /// Flag to find data or not.
    /// </summary>
    protected bool mbFindData;

    /// <summary>
    /// Flag to indicate found data or not.
    /// </summary>
    protected bool mbFoundData;

    /// <summary>
    /// Extra based data.
    /// </summary>
    protected object mExtraData;

    /// <summary>
    /// The properties context data.
    /// </summary>
    protected BrxPropertiesContext mPropertiesContext;

    #endregion

    #region Construction / Destruction

    /// <summary>
    /// Constructor.
    /// </summary>
    public BrxProcessContextData()
    {
      // Every value starts empty and both flags start false, so a new context neither searches nor
      // reports a find.
      mnIntValue = 0;     /* empty */
      msStringValue = null;     /* empty */
      mFieldDefinitionData = null;     /* empty */
      mbFindData = false;
      mbFoundData = false;
      mExtraData = null;
      mPropertiesContext = null;
    }
    #endregion

    #region Data Access

    public int IntValue
    {
      get { return mnIntValue; }
      set { mnIntValue = value; }
    }

    public string StringValue
    {
      get { return msStringValue; }
      set { msStringValue = value; }
    }

    public BrxFieldDefinitionData FieldDefinitionData
    {
      get { return mFieldDefinitionData; }
      set { mFieldDefinitionData = value; }
    }

    /// <summary>
    /// FindData asks the processing code to stop once a match is found; with it false, every child
    /// is processed.
    /// </summary>
    public bool FindData
    {
      // Marshalled as a one-byte value so callers that read bool as one byte see the same value.
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbFindData; }

      [param: MarshalAs(UnmanagedType.U1)]
      set { mbFindData = value; }
    }

    /// <summary>
    /// Processing code sets this when it finds a match; it is never reset in the shown code, so
    /// reuse a context with care.
    /// </summary>
    public bool FoundData
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbFoundData; }

      [param: MarshalAs(UnmanagedType.U1)]
      set { mbFoundData = value; }
    }

    public object ExtraData
    {
      get { return mExtraData; }
      set { mExtraData = value; }
    }

    public BrxPropertiesContext PropertiesContext
    {
      get { return mPropertiesContext; }
      set { mPropertiesContext = value; }
    }
    #endregion
  }
}
