/*
 * Returns the ElementId held in pointer_ to callers of this partial handle class.
 */
using Autodesk.Revit.DB;
using System;
using System.Diagnostics;

namespace Jalranix.BrxUtils
{
    internal partial class ElementHandle : IDisposable
    {
        public ElementId GetElementId()
        {
            // Checked only in debug builds; otherwise a null pointer_ is returned unchanged.
            Debug.Assert(pointer_ != null);
            return pointer_;
        }
    }
}
