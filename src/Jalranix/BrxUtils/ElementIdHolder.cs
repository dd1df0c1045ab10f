/*
 * Returns the holder's stored element id, asserting it is set; the DEBUG define keeps that
 * assertion compiled in every build.
 */
#define DEBUG
using System;
using System.Diagnostics;
using Autodesk.Revit.DB;
using BrxStorage = Autodesk.Revit.DB.ExtensibleStorage;

#nullable disable
namespace Jalranix.BrxUtils
{
    internal partial class ElementIdHolder : IDisposable
    {
        public ElementId GetElementId()
        {
            // Stops here if nothing was ever stored, rather than returning null.
            Debug.Assert(pointer_ != null);
            return pointer_;
        }
    }
}
