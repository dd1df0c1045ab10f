/*
 * A list of dissection data that copyFrom can refill from another list. A static check tells
 * whether a face is usable input. Disposing calls ReleaseResources, which is empty here.
 */
using System.Collections.Generic;
using Jalranix.DrxEnums;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    [System.Reflection.DefaultMember("Item")]
    public class DrxDisectionDataArray : List<DrxDisectionData>, System.IDisposable
    {
        public DrxDisectionDataArray()
        {
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Only the face's null state is checked: null gives kInvalidInput, anything else gives
        /// kOk, and nothing is stored.
        /// </summary>
        public static ResultStatus init(Face face)
        {
            return face == null ? ResultStatus.kInvalidInput : ResultStatus.kOk;
        }

        public void copyFrom(DrxDisectionDataArray arr)
        {
            // A null source keeps the current items.
            if(arr==null)return;
            Clear();
            // The source's null entries are dropped, and the other entries are added as they are,
            // so both lists hold the same item objects.
            foreach (var data in arr)
            {
                if(data!= null)
                    Add(data);
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
