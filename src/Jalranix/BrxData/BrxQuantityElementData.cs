using System;
using System.Linq;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
    [System.Runtime.InteropServices.Guid("2803A1F7-35F4-43E1-85BA-3C14EE21B053")]
    public class BrxQuantityElementData : BrxQuantityData
    {
        protected readonly BrxElementId mElementId = new BrxElementId();

        #region Methods

        /// <summary>
        /// Dispose unamanged and managed objects.
        /// </summary>
        new private void Dispose()
        {
        }

        /// <summary>
        /// Dispose this object and the element ID it holds.
        /// </summary>
        /// <param name="disposing">true when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            // Each step runs in its own finally so that a failure in one still lets the base class
            // and the element ID be disposed.
            if (disposing)
            {
                try
                {
                    Dispose();
                }
                finally
                {
                    try
                    {
                        // The base class is disposed before the element ID, so the ID object is
                        // still alive during base cleanup.
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((IDisposable)mElementId).Dispose();
                    }
                }
            }
            else
            {
                // The element ID is left alone on the finalizer path because it may already have
                // been finalized.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Compare with another quantity element data object.
        /// </summary>
        /// <param name="obj">the other object</param>
        /// <param name="context">comparison context</param>
        /// <returns>int</returns>
        public override int CompareTo(object obj, int context)
        {
            return (CompareTo(obj));
        }

        /// <summary>
        /// Compare with another BrxQuantityElementData object or int
        /// </summary>
        /// <param name="obj">the other object</param>
        /// <returns>int</returns>
        public override int CompareTo(object obj)
        {
            // A null argument sorts before this object, so this object compares as greater.
            if (obj == null)
            {
                return (1);
            }
            var data = obj as BrxQuantityElementData;
            if (data != null)
            {
                return mElementId.CompareTo(data.mElementId);
            }
            // Any other argument, such as a raw element ID, is handed to the element ID's own
            // comparison.
            return mElementId.CompareTo(obj);
        }

        /// <summary>
        /// Get the data ID.
        /// </summary>
        /// <param name="context">The ID context.</param>
        /// <returns>System.Object.</returns>
        public override object getDataId(int context)
        {
            // The context argument is ignored and the plain element ID is returned.
            return (mElementId.ElementId);
        }

        /// <summary>
        /// Create a data element object.
        /// </summary>
        /// <param name="newDataType">the data type to create</param>
        /// <returns>Object</returns>
        public override object createNew(NewDataType newDataType)
        {
            // This class never creates new data objects, so callers always get null here.
            return (null);
        }

        /// <summary>
        /// Copy data into this data object.
        /// </summary>
        /// <param name="obj">the data to copy</param>
        /// <param name="context">additional copy context</param>
        public override void copyFrom(object obj, int context)
        {
            // A source of any other type is skipped silently and leaves this object unchanged.
            var data = obj as BrxQuantityElementData;
            if (data == null)
            {
                return;
            }
            base.copyFrom(obj, context);
            // The element ID is copied into the existing ID object rather than replacing the
            // reference, which keeps the field readonly.
            mElementId.setElement(data.mElementId);
        }

        /// <summary>
        /// Get the element ID
        /// </summary>
        public BrxElementId ElementId
        {
            get { return (mElementId); }
        }

        #endregion
    }
}
