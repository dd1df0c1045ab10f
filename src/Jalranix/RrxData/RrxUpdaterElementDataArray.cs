using System;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
  //---------------------------------------------------------------------------
  //...Updater Element Data Array
  //
  // Contains several Updater Element Data structures for an item that is associated with multiple 
  // Elements in Revit.
  //
  public class RrxUpdaterElementDataArray : RrxArray, RrxIUpdater
  {
    /// <summary>
    /// Starts as MustUpdate, so a new or reset array is updated on the next pass.
    /// </summary>
    protected UpdateStatus mUpdateStatus;
    protected RrxIUpdater mUpdateParent;
    protected int mnElementUpdateIndex = 0;

    //--------------------------------------------------
    // CTORS/DTOR
    //--------------------------------------------------
    public RrxUpdaterElementDataArray()
    {
      try
      {
        // This is plain field assignment and cannot throw, so the catch does not run in practice.
        mnElementUpdateIndex = 0;
        mUpdateStatus = UpdateStatus.kNotUpdated;
        mUpdateParent = null;
      }
      catch (Exception)
      {
        Dispose(true);
        throw;
      }
    }

    // This is a factory method. We need a factory, since we hold an array of objects. Having the
    // object create itself allows us to be agnostic about the sublcass.
    public override object createNew()
    {
      // Returns the concrete type so the base array can create elements without knowing the
      // subclass.
      return new RrxUpdaterElementDataArray();
    }

    //---------------------------------------------------------------------------
    // Methods: RrxIUpdater
    // Interface for data types that can be an element, part of an element, or
    // a temporary Revit element or group used to determine update values.

    //-- CRrxUpdaterElementDataArray::getUpdateStatus
    public virtual UpdateStatus getUpdateStatus()
    {
      return mUpdateStatus;
    }

    //-- CRrxUpdaterElementDataArray::setUpdateStatus
    public virtual void setUpdateStatus(UpdateStatus status)
    {
      mUpdateStatus = status;

      RrxIUpdater parent = mUpdateParent;

      //-- update parent if one exists and it is an update item
      if (parent != null && status == UpdateStatus.kNotUpdated
          && parent.getUpdateStatus() != UpdateStatus.kNotUpdated)
      {
        mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
      }
    }

    //-- CRrxUpdaterElementDataArray::update
    // Handles update of all items stored in this array. If the maximum update time is exceeded
    // the update stops early and the array stays marked as needing an update.
    public virtual ResultStatus update(RrxUpdateContextData updateContext)
    {
      // i is declared outside the loop so that after the loop it tells whether every item was
      // visited.
      int i = 0;
      ResultStatus stat = ResultStatus.kOk;

      // if no update pending just exit
      if (mUpdateStatus == UpdateStatus.kUpdated)
      {
        return stat;
      }

      // Loop thru all RrxUpdaterElementData objects in the collection.
      // The update finishes in one of two ways: 
      // 1) if the loop completes normally then the RrxUpdaterElementDataArray as a whole
      // no longer needs an update.
      // 2) if the loop is exited early due to time constraints then we return without
      // clearing the update status (we still have more updates to do).
      for (int iTotal = size(); i < iTotal; i++)
      {
        var data = getAt(i) as RrxIUpdater;
        //-- update data if it allows it
        if (data != null && data.getUpdateStatus() != UpdateStatus.kUpdated)
        {
          stat = data.update(updateContext);
          // The time is checked only after an item that actually updated, so each call updates at
          // least one pending item.
          if (updateContext.isUpdateMaxTimeOver())
          {
            // break out of for loop if max time allowed has elapsed
            break;
          }
        }
      }
      // After a break, i is below size(), so the status stays MustUpdate and a later call starts
      // again from item 0, skipping items that are already NoChange.
      if (i == size())
      {
        // finished updating all collection items, no timeout occurred.
        // Now safe to mark RrxUpdaterElementDataArray as not needing update.
        mUpdateStatus = UpdateStatus.kUpdated;
        // return result from last loop
        return stat;
      }

      // should only get here if the max update time is exceeded
      return ResultStatus.kOk;
    }

    // CRrxUpdaterElementDataArray::getUpdateParent
    // Get parent in tree of updaters. Man not be needed if manager does identify dependent updaters, be the argument may
    // be that ths is ok since for a tree-like updater the parent does not have to be numerated via the update manager.
    public virtual RrxIUpdater getUpdateParent()
    {
      return mUpdateParent;
    }

    // CRrxUpdaterElementDataArray::setUpdateParent
    // Set parent in tree of updaters. Man not be needed if manager does identify dependent updaters, be the argument may
    // be that ths is ok since for a tree-like updater the parent does not have to be numerated via the update manager.
    public virtual void setUpdateParent(RrxIUpdater updater)
    {
      mUpdateParent = updater;
    }

    //---------------------------------------------------------------------------
    // RrxUpdaterElementDataArray methods

    //-- CRrxUpdaterElementDataArray::reset
    // Clears all of the existing data.
    public void reset()
    {
      // Only items of type RrxUpdaterElementData are reset; other entries are skipped.
      int i = 0;

      // loop thru all RrxUpdaterElementData objects in the collection.
      for (int iTotal = size(); i < iTotal; i++)
      {
        var data = getAt(i) as RrxUpdaterElementData;
        if (data != null)
        {
          data.reset();
        }
      }

      // set update element member variables to their default values

      mnElementUpdateIndex = 0;
      mUpdateStatus = UpdateStatus.kNotUpdated;
    }

    //-- CRrxUpdaterElementDataArray::elementsChanged
    public void elementsChanged()
    {
    }

    // CRrxUpdaterElementDataArray::getElementData
    // Looks up the RrxUpdaterElementData entry within the collection for the input element.
    public RrxUpdaterElementData getElementData(Element elem)
    {
      if (elem == null)
      {
        return null;
      }
      // The lookup by element depends on RrxArray's own keying, which is not part of this class.
      return base.get(elem) as RrxUpdaterElementData;
    }

    // CRrxUpdaterElementDataArray::setElementData
    // Adds a RrxUpdaterElementData object to the RrxUpdaterElementDataArray.
    public ResultStatus setElementData(RrxUpdaterElementData data)
    {
      if (data == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // The parent link of the added data is not set here.
      return add(data);
    }

  }
}
