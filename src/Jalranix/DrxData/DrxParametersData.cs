using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Base for parameter data tied to one element. Identity and ordering come from the wrapped
    /// element id.
    /// </summary>
    public abstract class DrxParametersData : DrxIData, DrxIPersistency, IDisposable
    {
        protected readonly DrxElementId mElement = new DrxElementId();

        #region DrxIData Members

        /// <summary>
        /// Compares to another object.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <param name="context">The context in which this comparison is made.</param>
        /// <returns>A number less then zero, zero or greater then zero if appropriate is pressent before, equal or behind.</returns>
        /// <remarks>All derived classes should implement this method.</remarks>
        public virtual int CompareTo(object obj, int context)
        {
            // The context is ignored unless a derived class overrides this.
            return this.CompareTo(obj);
        }

        /// <summary>
        /// Compares to another object.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>A number less then zero, zero or greater then zero if appropriate is pressent before, equal or behind.</returns>
        /// <remarks>All derived classes should implement this method.</remarks>
        public virtual int CompareTo(object obj)
        {
            DrxParametersData casted = obj as DrxParametersData;
            if (casted != null) return this.mElement.CompareTo(casted.mElement);
            // Any other object is compared directly against the element id, so an Element,
            // ElementId or int can be used as a key.
            return this.mElement.CompareTo(obj);
        }

        public virtual object getDataId(int context)
        {
            return this.mElement;
        }

        public virtual object createNew()
        {
            return null;
        }

        /// <summary>
        /// Only the element id is copied; derived classes copy their own data.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            DrxParametersData entityData = obj as DrxParametersData;
            if (entityData != null)
            {
                mElement.setElement(entityData.mElement);
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// These stubs return NOT_IMPLEMENTED_YET; derived classes override them to persist their
        /// data.
        /// </summary>
        public virtual ResultStatus getParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }


        #endregion

        #region Properties

        public Element Element 
        {
            get 
            {
                // Only a null inner id is checked here, and getElement() still returns null for
                // ids of zero or below.
                if (this.mElement.ElementId != null)
                {
                    return this.mElement.getElement();
                }
                else
                {
                    return null;
                }
            }
            // Setting null is ignored and keeps the current id.
            set 
            {
                this.mElement.setElement(value);
            }
        }
        public ElementId ElementId
        {
            get
            {
                return this.mElement.ElementId;
            }
            // Setting null is ignored here too.
            set
            {
                this.mElement.setElement(value);
            }
        }

        public DrxElementId ElementIdDrx { get { return mElement; } }

        #endregion

        #region IDisposable Members

        public void disposeManaged() { }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    return;
                }
                finally
                {
                    this.mElement.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
