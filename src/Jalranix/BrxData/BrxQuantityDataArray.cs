using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.BrxData
{
  /// <summary>
  /// An array of BrxQuantityData objects.
  /// </summary>
  [Guid("8D565872-03E4-45B1-BDB6-E0E368FC1CD1")]
  public class BrxQuantityDataArray : BrxArray, BrxIPersistency
  {
      /// <summary>
      /// Reads the items from the context's buffer, each made from DefaultData.
      /// </summary>
      public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
      {
          if (context == null || context.BufferData == null)
              return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
          return context.BufferData.getParameter(this, context);
      }

      /// <summary>
      /// Writes the items' count and each item to the context's buffer.
      /// </summary>
      public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
      {
          if (context == null || context.BufferData == null)
              return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
          return context.BufferData.addParameter(this, context);
      }

    /// <summary>
    /// Constructor.
    /// </summary>
    public BrxQuantityDataArray() : base()
    {
      // default constructor
    }

    /// <summary>
    /// Deallocate resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          // No additional logic - just calls base class Dispose
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
      else
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Set the current BrxQuantityDataArray object to the given object.
    /// <param name="obj">[in] The object to copy.</param>
    /// <param name="context">[in] The context.</param>
    /// </summary>
    override public void copyFrom(object obj, int context)
    {
      // Anything that is not a BrxQuantityDataArray, null included, leaves this array untouched;
      // the removeAll below only runs once the type matches.
      BrxQuantityDataArray otherData = obj as BrxQuantityDataArray;
      if (otherData != null)
      {
        // Built-in members are copied only in the plain copy context; other contexts copy just the
        // children.
        if (BrxCorrespondence.ContextCopy == context)
        {
          copyBuiltinTypeMembers(otherData);
        }

        // The old children are cleared first, so afterwards this array holds only clones of the
        // source's children, in the source's order.
        removeAll();

        for (int i = 0, iEnd = otherData.size(); i < iEnd; i++)
        {
          BrxQuantityData childData = otherData.getAt(i) as BrxQuantityData;
          if (childData != null)
          {
            // Each child is cloned through its own createNew so the copy has the child's own type;
            // children that are null, of another type or fail to clone are skipped, so this array
            // can end up shorter than the source.
            BrxQuantityData theData = childData.createNew(NewDataType.kNewCompleteData) as BrxQuantityData;
            if (theData != null)
            {
              theData.copyFrom(childData, context);
              mKeys.Add(theData);
            }
          }
        }
      }
    }

    /// <summary>
    /// Update the array to parallel the given array.
    /// </summary>
    /// <param name="oldData">[in] A pointer to the array to update from.</param>
    /// <param name="context">[in] The properties context.</param>
    /// <returns>Upon success, bStatus::eOk is returned.  Otherwise, an error status is returned</returns>
    virtual public ResultStatus update(BrxQuantityDataArray oldData, BrxPropertiesContext context)
    {
      if (oldData == null)
      {
        return ResultStatus.kFail;
      }

      // Children are matched on their GUID data id, not by position, so the two arrays may differ
      // in order and length.
      using (BrxMap dataMap = new BrxMap())
      {
        BrxQuantityData theData;
        for (int i = 0, iEnd = size(); i < iEnd; i++)
        {
          theData = getAt(i) as BrxQuantityData;
          if (theData != null)
          {
            dataMap.add(theData.getDataId(BrxIndexes.GuidData) as IComparable, theData);
          }
        }

        // Old children with no match here are ignored, and children here with no old match are
        // left unchanged; nothing is added or removed.
        for (int i = 0, iEnd = oldData.size(); i < iEnd; i++)
        {
          BrxQuantityData childData = oldData.getAt(i) as BrxQuantityData;
          if (childData != null)
          {
            BrxQuantityData matchData = dataMap.getValue(childData.getDataId(BrxIndexes.GuidData)) as BrxQuantityData;
            if (matchData != null)
            {
              matchData.update(childData, context);
            }
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Process this object according to the given process type.
    /// </summary>
    /// <param name="processType">[in] The type of process to perform.</param>
    /// <param name="context">[in,out] The process context data as appropriate to the process type.</param>
    /// <returns>Upon success, bStatus::eOk is returned.  Otherwise, an error status is returned</returns>
    virtual public ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      // Every child is processed in order; a failing status from a child is not passed on, and the
      // result is always Succeeded.
      for (int i = 0, iEnd = this.size(); i < iEnd; i++)
      {
        BrxQuantityData childData = this.getAt(i) as BrxQuantityData;
        if (childData != null)
        {
          childData.process(processType, context);

          // Break out of the loop if the child has it and we are actually searching for the data:
          if (context != null && context.FindData)
          {
            // Setting i to iEnd ends the loop after the child that set FoundData; without
            // FindData, every child is processed.
            i = context.FoundData ? iEnd : i;
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Option to display the element belonging to the item proporty data.
    /// </summary>
    /// <param name="obj">[in] Not used.</param>
    /// <returns>Upon success, bStatus::eOk is returned.  Otherwise, an error status is returned</returns>
    public ResultStatus highlight(Object obj)
    {
      // The call is passed to every child; the result is always Succeeded whatever the children
      // do.
      for (int i = 0, iEnd = this.size(); i < iEnd; i++)
      {
        BrxQuantityData itemProperty = this.getAt(i) as BrxQuantityData;

        if (itemProperty != null)
        {
          itemProperty.highlight(obj);
        }
      }
      return ResultStatus.kOk;
    }
  }
}
