/*
 * Base updater record tying one Revit element id to an update status and an optional parent
 * updater. Records compare by integer id against other records, elements, ids or ints, and a
 * not-updated status propagates up the parent chain. Here update just marks the record updated,
 * and the working-element and availability queries return fixed failure values.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData {
  public class RrxUpdaterElementData : RrxIData, RrxIUpdater {
    protected RrxEnums.UpdateStatus mUpdateStatus;
    protected RrxIUpdater mUpdateParent;
    protected ElementId mElementId;

    public RrxUpdaterElementData() {
      mElementId = null;
      mUpdateStatus = RrxEnums.UpdateStatus.kNotUpdated;
      mUpdateParent = null;
    }

    public virtual int CompareTo( object obj, int context ) {
      return CompareTo( obj );
    }

    /// <summary>
    /// A null argument or an unrecognised type returns 1; an unset own id returns -10 before the
    /// argument is examined.
    /// </summary>
    public virtual int CompareTo( object obj ) {
      if (obj == null) {
        return 1;
      }

      if (mElementId == null) {
        return -10;
      }

      int objValue;

      // Each branch reduces the argument to an integer id; subclasses of the record, Element and
      // ElementId pass the IsSubclassOf checks.
      if ((obj.GetType() == typeof( RrxUpdaterElementData )) ||
          (obj.GetType().IsSubclassOf( typeof( RrxUpdaterElementData ) ))) {
        RrxUpdaterElementData rrxData = (RrxUpdaterElementData)obj;
        if (rrxData.mElementId == null) {
          return 1;
        }

        objValue = rrxData.mElementId.IntegerValue;
      } else if (((obj.GetType() == typeof( Element )) ||
                  (obj.GetType().IsSubclassOf( typeof( Element ) )))) {
        objValue = ((Element)obj).Id.IntegerValue;
      } else if (((obj.GetType() == typeof( ElementId )) ||
                  (obj.GetType().IsSubclassOf( typeof( ElementId ))))) {
        ElementId elementId = (ElementId)obj;
        if (elementId == null) {
          return 1;
        }

        objValue = elementId.IntegerValue;
      } else if (obj.GetType() == typeof( int )) {
        objValue = (int)obj;
      } else {
        return 1;
      }

      // Example: own id 42 against an Element with id 57 gives 42.CompareTo(57), a negative value.
      return mElementId.IntegerValue.CompareTo( objValue );
    }

    /// <summary>
    /// Requires an id to be set; the key is the boxed integer id, whatever the context.
    /// </summary>
    public virtual object getDataId( int context ) {
      return mElementId.IntegerValue;
    }

    public virtual object createNew() {
      return new RrxUpdaterElementData();
    }

    /// <summary>
    /// Copies only the id reference; update status and parent are left unchanged, and a non-record
    /// argument is ignored.
    /// </summary>
    public virtual void copyFrom( object obj, int context ) {
      RrxUpdaterElementData rrxData = obj as RrxUpdaterElementData;
      if (rrxData != null) {
        mElementId = rrxData.mElementId;
      }
    }

    public virtual RrxEnums.UpdateStatus getUpdateStatus() {
      return mUpdateStatus;
    }

    /// <summary>
    /// A not-updated status is pushed to the parent, which repeats up the chain until a parent
    /// already not-updated is reached; other statuses stay local.
    /// </summary>
    public virtual void setUpdateStatus( RrxEnums.UpdateStatus status ) {
      mUpdateStatus = status;
      RrxIUpdater updateParent = mUpdateParent;
      if (updateParent != null && status == RrxEnums.UpdateStatus.kNotUpdated
        && updateParent.getUpdateStatus() != RrxEnums.UpdateStatus.kNotUpdated) {
        mUpdateParent.setUpdateStatus( RrxEnums.UpdateStatus.kNotUpdated );
      }
    }

    public virtual RrxEnums.ResultStatus update( RrxUpdateContextData updateContext ) {
      mUpdateStatus = RrxEnums.UpdateStatus.kUpdated;
      return RrxEnums.ResultStatus.kOk;
    }

    public virtual RrxIUpdater getUpdateParent() {
      return mUpdateParent;
    }

    public virtual void setUpdateParent( RrxIUpdater updater ) {
      mUpdateParent = updater;
    }

    public virtual void reset() {
      setUpdateStatus( RrxEnums.UpdateStatus.kNotUpdated );
    }

    public virtual RrxEnums.ResultStatus getWorkingElements( ElementArray addedElems, ElementArray elems ) {
      return RrxEnums.ResultStatus.kInvalidInput;
    }

    public virtual RrxEnums.ResultStatus getWorkingElements( Document document, ElementArray elems ) {
      return RrxEnums.ResultStatus.kInvalidInput;
    }

    public virtual bool isAvailable() {
      return false;
    }

    public ElementId ElementId {
      //getter
      get {
        return mElementId;
      }
      //setter
      set {
        // A null value is ignored, keeping the previous id; otherwise a new ElementId with the
        // same integer value is stored.
        if (value != null) {
          ElementId elementId = new ElementId( value.IntegerValue );
          mElementId = elementId;
        }
      }
    }

    public Element Element {
      get { 
        if (mElementId == null) {
          return null;
        }

        // Looked up on each access in the current context's document; null when the id is unset or
        // not found.
        Element element = RrxContext.currentContext().document().GetElement( mElementId );
        if (element == null) {
          return null;
        }

        return element;
      }
    }
  }
}
