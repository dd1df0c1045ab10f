/*
 * Typed DrxArray for room selection entries whose only set-up is pointing the inherited default
 * element at the shared DrxRoomSelectionData.mDefaultData; disposal chains to the base class.
 */
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;
using Jalranix.DrxData.DrxProperties;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxData
{
    public class DrxRoomSelectionDataArray : DrxArray
    {
        public DrxRoomSelectionDataArray()
          : base()
        {
            bool constructed = false;

            try
            {
                // Set the default element
                mDefaultData = DrxRoomSelectionData.mDefaultData;
                constructed         = true;
            }
            finally
            {
                // If the assignment throws, constructed is still false, so the base is disposed
                // before the exception leaves the constructor.
                if (!constructed)
                {
                    base.Dispose( true );
                }
            }
        }

        private void releaseResources()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The base is disposed in finally, so it runs even if releaseResources throws.
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
