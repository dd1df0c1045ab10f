using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Floor area calculation context.
    /// </summary>
    public class DrxFloorAreaCalculationContext : IDisposable
    {
        // Type of floor area calculation object
        protected FloorAreaCalculationType mFloorAreaCalculationType;

        #region constructors

        /// <summary>
        /// Constructor with params.
        /// </summary>
        /// <param name="value">Type of floor area calculation.</param>
        public DrxFloorAreaCalculationContext(FloorAreaCalculationType value)
        {
            mFloorAreaCalculationType = value;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DrxFloorAreaCalculationContext()
        {
            // The calculation type starts as unknown until a caller sets it.
            mFloorAreaCalculationType = FloorAreaCalculationType.kInvalid;
        }
        #endregion

        #region public member functions

        /// <summary>
        /// Copy from object.
        /// </summary>
        /// <param name="data">Data to copy from.</param>
        public void copyFrom(DrxFloorAreaCalculationContext data)
        {
            if(data != null)
            {
                mFloorAreaCalculationType = data.mFloorAreaCalculationType;
            }
        }

        /// <summary>
        /// Get/set operation on floor area calculation type.
        /// Value should be one of FloorAreaCalculationType.
        /// </summary>
        public FloorAreaCalculationType FloorAreaCalculationType
        {
            get { return mFloorAreaCalculationType; }
            set { mFloorAreaCalculationType = value; }
        }
        #endregion

        #region IDisposable implementation

        private void releaseManagedResources()
        {
        }

        // Dispose method when requested.
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                releaseManagedResources();
            }
        }

        public void Dispose()
        {
            // notify gc that it doesn't need to call destructor, because all resources will be freed
            // in the Dispose() method
            Dispose(true);
            // This class has no finalizer, so suppressing finalization only affects subclasses
            // that declare one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
