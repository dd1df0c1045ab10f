/*
 * Holds element data entries in an array and updates them as one node of an update tree. update
 * walks the entries in index order and updates each one that is not yet updated. It returns early
 * when the context reports its time limit is over, and only a full pass marks the array updated.
 * Setting the status to kNotUpdated passes that status to the parent, so a stale array makes its
 * ancestors stale.
 */
using System.Collections.Generic ;

using Autodesk.Revit.DB          ;

using Jalranix.BrxEnums              ;
using Jalranix.BrxUtils              ;


namespace Jalranix.BrxData
{
   public class BrxUpdaterElementDataArray : BrxArray, BrxIUpdater
   {
      // Can always check whether mUpdateStatus == kUpdateStatus_Finished
      // But if mUpdateStatus != kUpdateStatus_Finished, must either check each element
      // via BrxUpdaterElementData::getUpdateStatus or check that the new element has not been added....
      protected UpdateStatus mUpdateStatus;
      /// <summary>
      /// This parent is told when the array turns not updated; while it is null, nothing is passed
      /// upward.
      /// </summary>
      protected BrxIUpdater mUpdateParent;
      protected int mnElementUpdateIndex;

      // Constructor
      public BrxUpdaterElementDataArray()
      {
        bool constructed = false;
        try
        {
            this.mnElementUpdateIndex = 0;
            this.mUpdateStatus = UpdateStatus.kNotUpdated;
            this.mUpdateParent = null;
            constructed = true;
        }
        finally
        {
            // constructed stays false only if a statement above threw, and only then is the partly
            // built array disposed.
            if (!constructed)
            {
                this.Dispose(true);
            }
        }
      }

      // Member Functions

      public override  object     createNew  (NewDataType newDataType)
        {
            // newDataType is ignored, and each call yields a new empty array with status
            // kNotUpdated and no parent.
            return new BrxUpdaterElementDataArray();
        }

      public virtual UpdateStatus getUpdateStatus() { return mUpdateStatus; }
      /// <summary>
      /// Only a change to kNotUpdated travels upward, and only while the parent is not already
      /// kNotUpdated, which stops the walk at the first stale ancestor.
      /// </summary>
      public virtual void setUpdateStatus(UpdateStatus status) {
            this.mUpdateStatus = status;
            BrxIUpdater brxIUpdater = this.mUpdateParent;
            if (brxIUpdater != null)
            {
                if (status == UpdateStatus.kNotUpdated && brxIUpdater.getUpdateStatus() != UpdateStatus.kNotUpdated)
                {
                    this.mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
                    return;
                }
            }
        }
      public virtual ResultStatus update(BrxUpdateContextData updateContext) {
         ResultStatus resultStatus =  ResultStatus.kOk ;
         int index = 0;
         // An array already marked updated returns at once; reset or setUpdateStatus must clear
         // the mark before its entries are visited again.
         if (this.mUpdateStatus == UpdateStatus.kUpdated)
         {
             return ResultStatus.kOk;
         }
         int count = this.size();
         if (0 < count)
         {
             do
             {
               BrxIUpdater brxIUpdater = this.getAt(index) as BrxIUpdater;
               if (brxIUpdater != null && brxIUpdater.getUpdateStatus() != UpdateStatus.kUpdated)
               {
                 resultStatus = brxIUpdater.update(updateContext);
                 // When time runs out the array returns kOk but stays not updated, so the next
                 // call resumes and skips entries that now report kUpdated.
                 if (updateContext.isUpdateMaxTimeOver()) {
                    return ResultStatus.kOk ;
                 }
               }
               index++;
             }
             while (index < count);
         }
         // resultStatus holds the last entry's outcome, not the worst: if the second of three
         // entries returns an error and the third returns kOk, the array returns kOk.
         this.mUpdateStatus = UpdateStatus.kUpdated;
         return resultStatus;
      }

      public virtual BrxIUpdater getUpdateParent() {
         return mUpdateParent ;
      }
      public virtual void setUpdateParent(BrxIUpdater updater) {
            this.mUpdateParent = updater;
        }
      public void reset() {
         int i = 0;
         int count = this.size();
         if (0 < count)
         {
             do
             {
                 BrxUpdaterElementData brxUpdaterElementData = this.getAt(i) as BrxUpdaterElementData;
                 if (brxUpdaterElementData != null) {
                    brxUpdaterElementData.reset();
                 }
                 i++;
             }
             while (i < count);
         }
         this.mnElementUpdateIndex = 0;
         // The field is set directly rather than through setUpdateStatus, so resetting does not
         // mark the parent not updated.
         this.mUpdateStatus = UpdateStatus.kNotUpdated;
      }

      public void elementsChanged() {
         bool changed = false;
         ICollection<ElementId> collection = null;
         if (collection != null)
         {
             IEnumerator<ElementId> enumerator = collection.GetEnumerator();
             try
             {
                while (enumerator.MoveNext())
                {
                   ElementId elementId = enumerator.Current;
                   if (elementId == null)
                   {
                       continue;
                   }
                  BrxUpdaterElementData brxUpdaterElementData = this.get(elementId) as BrxUpdaterElementData;
                   if (brxUpdaterElementData != null)
                   {
                      brxUpdaterElementData.reset();
                      changed = true;
                   }
                }
             }
             finally
             {
                if (enumerator != null)
                {
                   enumerator.Dispose();
                }
             }
             if (changed)
             {
                this.mUpdateStatus = UpdateStatus.kNotUpdated;
                this.mnElementUpdateIndex = 0;
             }
         }
      }
      public BrxUpdaterElementData getElementData(Element elem) {
         if (elem == null)
         {
            return null;
         }
         // An entry that is not a BrxUpdaterElementData comes back as null, the same as for a null
         // element.
         return this.get(elem) as BrxUpdaterElementData;
      }
      public ResultStatus setElementData(BrxUpdaterElementData data) {
         if (data == null)
         {
            return ResultStatus.kInvalidInput;
         }
         return this.add(data);
      }

   }
}
