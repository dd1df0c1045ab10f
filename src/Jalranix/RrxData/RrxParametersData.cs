/*
 * Abstract base for parameter records tied to one Revit element. Subclasses read their values from
 * an element in getParameters and write them back in setParameters, while the base keeps the
 * element reference in an RrxElementId and disposes it. Until a subclass overrides them, the
 * comparison, id, factory and context-copy members return -1 or null, or do nothing. A companion
 * list type groups records.
 */
using Autodesk.Revit.DB;

using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData
{
    public abstract class RrxParametersData : RrxIData, IDisposable
    {
        /// <summary>
        /// Holds the element reference that the Element and ElementId properties read and replace;
        /// Dispose(true) disposes it.
        /// </summary>
        readonly RrxElementId mElement = new RrxElementId();

        public abstract ResultStatus getParameters(Element elem);

        public abstract ResultStatus setParameters(Element elem);

        public virtual Int32 CompareTo(object obj, Int32 context)
        {
            return -1;
        }

        public virtual Int32 CompareTo(Object obj)
        {
            return -1;
        }

        public virtual Object getDataId(Int32 context)
        {
            return null;
        }

        public virtual Object createNew()
        {
            return null;
        }

        /// <summary>
        /// Copies only the element reference held by data; a subclass must override this to copy
        /// its own values, and a null data leaves this record unchanged.
        /// </summary>
        public virtual void copyFrom(RrxParametersData data)
        {
            if (data != null)
            {
                mElement.setElement(data.mElement);
            }
        }

        public virtual void copyFrom(Object obj, Int32 context)
        {

        }

        public Element Element
        {
            get { return mElement.getElement(); }
            set { mElement.setElement(value); }
        }

        public ElementId ElementId
        {
            get { return mElement.ElementId; }
            set { mElement.setElement(value); }
        }

        public RrxElementId DachElementId {  get { return mElement; } }

        public void ClearState()
        {
        }

        /// <summary>
        /// Releases the element holder only when called through Dispose(); with disposing false
        /// nothing is released.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                ((IDisposable)mElement).Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The list holds no resources of its own: Dispose leaves the records it contains undisposed.
    /// </summary>
    [DefaultMember("Item")]
    public class RrxParametersDataArray : List<RrxParametersData>, IDisposable
    {
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
