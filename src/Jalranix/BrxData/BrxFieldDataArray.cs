using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
  /// <summary>
  /// An array of BrxFieldData objects.
  /// </summary>
  public class BrxFieldDataArray : List<BrxFieldData>, IDisposable
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public BrxFieldDataArray()
    {
      // default constructor
    }

    /// <summary>
    /// Find the given field definition data field in this collection and return its index if found.
    /// </summary>
    /// <param name="dataField">[in] The data field to find.</param>
    /// <param name="index">[out] The index of the data field.</param>
    /// <param name="dataIndex">[out] The index of the new data field if found.</param>
    /// <returns>Upon success, bStatus::eOk is returned.  Otherwise, an error status is returned.</returns>
    public ResultStatus find(int dataField, ref int index, ref int dataIndex)
    {
      // Both outputs are reset to -1 first, so a miss never leaves values from an earlier call.
      dataIndex = -1;     // absolute new index flag
      index = -1;      // absolute file index flag

      // Pick the older and more sure fire method:
      for (int i = 0, iEnd = Count; i < iEnd; ++i)
      {
        BrxFieldData childData = this[i];
        // Null entries are skipped, and only the first match is returned; later duplicates with
        // the same data field are never reached.
        if (childData != null && (int)childData.FieldDefinitionData.DataField == dataField)
        {
          // found it...
          index = i;
          dataIndex = childData.FieldDefinitionData.DataIndex;
          break;
        }
      }

      // A missing field gives NotApplicable rather than Failed, so callers can tell "not present"
      // from bad input.
      return index >= 0 ? ResultStatus.kOk : ResultStatus.kNotThatKindOfElement;
    }

    /// <summary>
    /// Find the given field definition data field in this collection and return its index if found.
    /// </summary>
    /// <param name="fieldData">[in] The field data to find.</param>
    /// <param name="index">[out] The index of the data field.</param>
    /// <param name="dataIndex">[out] The index of the new data field if found.</param>
    /// <returns>Upon success, bStatus::eOk is returned.  Otherwise, an error status is returned</returns>
    public ResultStatus find(BrxFieldData fieldData, ref int index, ref int dataIndex)
    {
      // A null argument or a null field definition gives Failed, and index and dataIndex are left
      // as they were.
      if (fieldData == null)
      {
        return ResultStatus.kFail;
      }
      if (fieldData.FieldDefinitionData == null)
      {
        return ResultStatus.kFail;
      }

      return find((int)fieldData.FieldDefinitionData.DataField, ref index, ref dataIndex);
    }

    /// <summary>
    /// Clean up memory.
    /// </summary>
    /// <param name="disposing">[in] Indicate deterministic release to free all managed and unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      // Nothing is held by this list, so there is nothing to release in either branch.
      if (disposing)
      {
        // release managed resources - nothing extra to free
      }
      else
      {
        // release unmanaged resources
      }
    }

    /// <summary>
    /// Dispose pattern implementaiton.
    /// </summary>
    public void Dispose()
    {
      // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
      // Tells the garbage collector it need not run a finalizer for this object once it has been
      // disposed.
      GC.SuppressFinalize(this);
    }
  }
}
