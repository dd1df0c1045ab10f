/*
 * Holds double keys and info objects in two lists, plus a unique-names flag that starts true;
 * disposal follows the standard pattern through an empty virtual Dispose(bool).
 */
using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.RrxUtils
{
    public class KeyedInfoList : IDisposable
    {
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {

            Dispose(true);
            // Suppressing finalization after Dispose(true) keeps a finalizer in a derived type
            // from running once cleanup is done.
            GC.SuppressFinalize(this);

        }

        private bool mbUniqueNames;
        private readonly List<double> mKeys = new List<double>();
        private readonly List<object> mInfos = new List<object>();


        public KeyedInfoList()
        {
            mbUniqueNames = true;
        }
    }
}
