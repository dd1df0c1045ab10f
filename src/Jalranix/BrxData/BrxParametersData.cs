/*
 * Abstract base for parameter data tied to one element, identified and ordered by a wrapped
 * element id that it owns and disposes. Comparison, copying and the data id all use that id.
 * Reading or writing through a persistency context returns kNotImplementedYet unless a subclass
 * overrides it.
 */
namespace Jalranix.BrxData
{
    using Jalranix.BrxEnums;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public abstract class BrxParametersData : BrxIData, BrxIPersistency, IDisposable
    {
        protected readonly BrxElementId mElement = new BrxElementId();

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.mElement.Dispose();
            }
        }

        public void releaseResources()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Compares element ids with another data object. Any other object, such as a bare id, goes
        /// to the wrapped id's CompareTo, so lookups can use it directly.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxParametersData data = obj as BrxParametersData;
            if (data != null)
            {
                return this.mElement.CompareTo(data.mElement);
            }
            return this.mElement.CompareTo(obj);
        }

        /// <summary>
        /// The context is ignored, so the order is the same for every context.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            return this.CompareTo(obj);
        }

        /// <summary>
        /// Copies only the element id; an object of another type leaves this instance unchanged.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            BrxParametersData data = obj as BrxParametersData;
            if (data != null)
            {
                this.mElement.setElement(data.mElement);
            }
        }

        public virtual object createNew(NewDataType newDataType)
        {
            return null;
        }

        public virtual object getDataId(int context)
        {
            return this.mElement;
        }

        public virtual BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Returns null without a lookup when no id is set; otherwise the element comes from the
        /// wrapped id's getElement. The setter hands the element to setElement.
        /// </summary>
        public Element Element
        {
            get
            {
                if (this.mElement.ElementId != null)
                {
                    return this.mElement.getElement();
                }
                return null;
            }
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
            set
            {
                this.mElement.setElement(value);
            }
        }

        public BrxElementId ElementIdBrx
        {
            get
            {
                return this.mElement;
            }
        }
    }
}
