/*
 * Holds a dissection number string and a room that is kept only as an element id in a holder the
 * object owns. The room reads as null while its id is invalid. When disposing, ReleaseResources
 * runs first, then the base disposal, then the holder's; each step sits in finally, so one that
 * throws does not skip the later ones. On the finalizer path only the base runs.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    [Guid("1AF91F38-11A9-4b42-9F83-4DA19DE10688")]
    public class DrxDissectionNumberData : DrxParametersData
    {
        private string msNumber;
        /// <summary>
        /// This holder is set through the Room setter and is disposed last.
        /// </summary>
        private readonly DrxElementId mRoom = new DrxElementId();

        public string Number
        {
            get { return msNumber; }
            set { msNumber = value; }
        }

        public Autodesk.Revit.DB.Element Room
        {
            get
            {
                // An invalid id means no room was set, so null comes back without a lookup.
                if (mRoom.ElementId != ElementId.InvalidElementId)
                {
                    return mRoom.getElement();
                }

                return null;
            }
            set { mRoom.setElement(value); }
        }

        public void ReleaseResources()
        {
        }

        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((System.IDisposable) mRoom).Dispose();
                    }
                }
            }
            else
            {
                // Finalizer path: the holder is left alone and only the base gets false.
                base.Dispose(false);
            }
        }
    }
}
