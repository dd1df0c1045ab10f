/*
 * A list of type layer entries that can search itself by material; its Dispose runs only the empty
 * cleanup and leaves the entries as they are.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
    [DefaultMember("Item")]
    public class BrxCacheTypeLayerDataArray : List<BrxCacheTypeLayerData>, IDisposable
    {
        public BrxCacheTypeLayerDataArray()
        {
        }

        private void cleanup()
        {
        }

        /// <summary>
        /// Linear scan that matches against NewMaterialId, not MaterialId, and returns the first
        /// hit. Example: entries with new ids A, B, B and a search for B set index to 1 and return
        /// kFound. On kNotFound, including for an empty list, index is left untouched.
        /// </summary>
        public ResultStatus findLayerByMaterial(ElementId materialId, ref int index)
        {
            int i = 0;
            int nElementsCount = this.Count;
            if (0 < nElementsCount)
            {
                do
                {
                    BrxCacheTypeLayerData pData = this[i];
                    if (pData != null && pData.NewMaterialId.CompareTo(materialId) == 0)
                    {
                        index = i;
                        return ResultStatus.kFound;
                    }

                    i++;
                } while (i < nElementsCount);
            }
            return ResultStatus.kNotFound;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
