using System;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Base for data that tracks one Revit element by id, holds an update status and passes a
    /// needs-cleanup status up to its parent.
    /// </summary>
    public class BrxUpdaterElementData : BrxIData, BrxIUpdater
    {
        #region Attributes
        /// <summary>
        /// Update status of this object.
        /// </summary>
        protected BrxEnums.UpdateStatus mUpdateStatus;

        /// <summary>
        /// Parent of this object.  Provides for propagation of updates.
        /// </summary>
        /// <returns>parent of this object</returns>
        protected BrxIUpdater mUpdateParent;

        /// <summary>
        /// Externally defined elementId for this BrxBody.
        /// </summary>
        /// <returns>id of element associate with this body</returns>
        protected ElementId mElementId;
        #endregion


        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BrxUpdaterElementData()
        {
            mElementId = null;
            // New objects start as NEEDS_CLEANUP so the first update pass always processes them.
            mUpdateStatus = BrxEnums.UpdateStatus.kNotUpdated;
            mUpdateParent = null;
        }

        #endregion


        #region Properties
        /// <summary>
        /// Id of BrxModelElement associated with this object.
        /// </summary>
        /// <returns>Element associate with this object</returns>
        public ElementId ElementId
        {
            get { return mElementId; }
            set 
            { 
                // Null is ignored, so once set the id cannot be cleared through this setter.
                if (value != null)
                {
                    // A new ElementId is built from the integer value, so this object never holds
                    // the caller's instance.
                    ElementId id= new 
                        ElementId(value.IntegerValue);
                    mElementId = id;
                }
            }
        }

        /// <summary>
        /// Get construction solid associated with this object.
        /// Please note that this is an un-owned object.  Thus, this object
        /// can be modified by some other source, and not be cleaned up, 
        /// so do not, under any circumstances, try to change or clean up
        /// this object.
        /// </summary>
        /// <returns>The solid associate with this body</returns>
        public Element Element
        {
            get
            {
                if (mElementId == null)
                {
                    return null;
                }
                // The element is looked up again on every read; null comes back when the id no
                // longer resolves.
                Element element = BrxElementId.getElement(mElementId);
                if (element == null)
                {
                    return null;
                }
                return element;
            }
        }
        #endregion


        #region Other Interface
        /// <summary>
        /// Implement IData comparative test.
        /// </summary>
        /// <returns>-1 this < obj, 0 equal, 1 this > obj</returns>
        public virtual int CompareTo(object obj, int context)
        {
            return CompareTo(obj);
        }

        /// <summary>
        /// Simple way to do compare without the context data. See CompareTo 
        /// method.
        /// </summary>   
        public virtual int CompareTo(object obj)
        {
            int otherId;
            if (obj == null)
            {
                // Any object sorts after null.
                return 1;
            }
            if (mElementId == null)
            {
                // -10 rather than -1: a null own id sorts first; callers should test only the
                // sign.
                return -10;
            }

            // Compare element ids.  This method handles objects of this
            // class and their subclasses, elements, element ids and numbers.
            // For any other object we return 1 because at least we will
            // know the objects are different.
            //
            if (obj.GetType() == typeof(BrxUpdaterElementData) ||
                obj.GetType().IsSubclassOf(typeof(BrxUpdaterElementData)))
            {
                // Another data object with no id counts as smaller than this one.
                if ((obj as BrxUpdaterElementData).mElementId == null)
                {
                    return 1;
                }
                otherId = (obj as BrxUpdaterElementData).mElementId.IntegerValue;
            }
            else if (obj.GetType() == typeof(Element) ||
                obj.GetType().IsSubclassOf(typeof(Element)))
            {
                otherId = (obj as Element).Id.IntegerValue;
            }
            else if (obj.GetType() == typeof(ElementId) ||
                obj.GetType().IsSubclassOf(typeof(ElementId)))
            {
                if ((obj as ElementId) == null)
                {
                    return 1;
                }
                otherId = (obj as ElementId).IntegerValue;
            }
            else if (obj.GetType() == typeof(System.Int32))
            {
                // A boxed int is compared directly as an element id value, e.g. id 42 against 42
                // gives 0.
                otherId = (System.Int32)obj;
            }
            else
            {
                // Any other type returns 1, meaning only "not equal", not a real ordering.
                return 1;
            }

            int myId = mElementId.IntegerValue;
            return (myId.CompareTo(otherId));
        }

        /// <summary>
        /// Return unique id, if the one is available.
        /// </summary>
        /// <returns>Unique data id, if one exists</returns>
        public virtual Object getDataId(int context)
        {
            // Returns null if no element id has been set.
            if (mElementId == null)
            {
                return null;
            }
            return(mElementId.IntegerValue);
        }

        /// <summary>
        /// Create a new IData object.  The objects should be equal, and each
        /// one should be able to be modified without affecting the other.
        /// </summary>
        /// <returns>Newly created object</returns>
        public virtual Object createNew(BrxEnums.NewDataType newDataType) 
        {
            // The new object is blank; its id must be set separately, for example through
            // copyFrom.
            BrxUpdaterElementData newData  = new BrxUpdaterElementData();
            return (newData);
        }

        /// <summary>
        /// Copy this object from the specified object.
        /// </summary>
        public virtual void copyFrom(object obj, int context) 
        {
            var newData = (obj as BrxUpdaterElementData);
            if (newData != null)
            {
                // Only the id is copied; status and parent keep their current values.
                mElementId = newData.mElementId;
            }
            return;
        }

        /// <summary>
        /// Implement IUpdater 
        /// Return update status.
        /// </summary>
        public virtual BrxEnums.UpdateStatus getUpdateStatus()
        {
            return(mUpdateStatus);
        }

        /// <summary>
        /// Set update status.
        /// </summary>
        public virtual void setUpdateStatus(BrxEnums.UpdateStatus status)
        {
            mUpdateStatus = status;
            BrxIUpdater updateParent = mUpdateParent;
            if (updateParent != null)
            {
                // Only NEEDS_CLEANUP goes up to the parent; other statuses stay local.
                if (status == BrxEnums.UpdateStatus.kNotUpdated)
                {
                    // The parent is called only if not already NEEDS_CLEANUP, which stops the
                    // climb at the first marked ancestor and avoids repeated calls up the chain.
                    if (updateParent.getUpdateStatus() 
                        != BrxEnums.UpdateStatus.kNotUpdated)
                    {
                        mUpdateParent.setUpdateStatus(BrxEnums.UpdateStatus.
                            kNotUpdated);
                    }
                }
            }
        }

        /// <summary>
        /// Common way for an object to update itself.
        /// </summary>
        public virtual BrxEnums.ResultStatus update(BrxUpdateContextData  
            updateContext) 
        {
            // The base update has no work to do and always succeeds.
            mUpdateStatus = BrxEnums.UpdateStatus.kUpdated;
            return(BrxEnums.ResultStatus.kOk);
        }
        
        /// <summary>
        /// Get parent updater.
        /// </summary>
        /// <remarks>
        /// return mParent object.  This object is not owned by this BrxBody.
        /// </remarks>
        public virtual BrxIUpdater getUpdateParent()
        {
            return(mUpdateParent);
        }

        /// <summary>
        /// Set parent updater.
        /// </summary>
        public virtual void setUpdateParent(BrxIUpdater updater)
        {
            // The parent is not owned here and is never disposed by this object.
            mUpdateParent = updater;
        }

        /// <summary>
        /// Called to reset elements back to known state.
        /// </summary>
        public virtual void reset()
        {
            // Goes through setUpdateStatus so the parent is also marked for cleanup.
            setUpdateStatus(BrxEnums.UpdateStatus.kNotUpdated);
        }
        #endregion

        #region Obsolete methods
        /// <summary>
        /// Get a list of elements that the type of update sensitizes.
        /// </summary>   
        /// <param name="elems">list of elements to add our elements</param>
        /// <returns>Status</returns>
        public virtual BrxEnums.ResultStatus getWorkingElements(
            ElementArray addedElems, ElementArray elems) 
        { 
            // These overloads return INVALID_CALL here; subclasses that take part in element
            // collection override them.
            return(BrxEnums.ResultStatus.kNotExecutable); 
        }

        /// <summary>
        /// Get a list of working elements that affect how this body is 
        /// computed.
        /// </summary>
        public virtual BrxEnums.ResultStatus getWorkingElements(
            Autodesk.Revit.DB.Document document, ElementArray elems) 
        { 
            return(BrxEnums.ResultStatus.kNotExecutable);         
        }
        #endregion

        #region Obsolete Updater methods

        /// <summary>
        /// Determine if element is available for processing based on node
        /// availability analysis.
        /// </summary>
        /// <returns>True if element is available, false otherwise</returns>
        public virtual bool isAvailable() 
        {
            // The base never reports itself as available.
            return(false);
        }

        #endregion
    }
}
