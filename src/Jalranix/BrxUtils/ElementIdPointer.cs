/*
 * Returns the held ElementId, asserting in debug builds that it is non-null.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    partial class ElementIdPointer : IDisposable
    {
        public ElementId @get()
        {
            String msg = "pointer_ != nullptr";
            Debug.Assert(pointer_ != null, msg);
            
            // Keeps this object reachable until the field is read.
            GC.KeepAlive(this);
            return pointer_;
        }
    }
}
