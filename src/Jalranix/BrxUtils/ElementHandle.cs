/*
 * Holds one Revit ElementId. Whenever the id is replaced through reset or op_Assign, the
 * previously held id is first passed to a new BrxMaterialDeleter. Disposing resets to null, so the
 * held id goes to the deleter and the handle ends up empty, and explicit disposal suppresses
 * finalization.
 */
using Autodesk.Revit.DB;
using System;
using BrxProcessUtils;

namespace Jalranix.BrxUtils
{
    internal partial class ElementHandle : IDisposable
    {
        private ElementId pointer_;

        public ElementHandle(ElementId ptr)
        {
            pointer_ = ptr;
        }

        private void ReleaseHandle()
        {
            reset(null);
        }

        private void ClearHandle()
        {
            reset(null);
        }

        public void reset(ElementId new_object)
        {
            // Resetting to an id equal to the one held does nothing, so the deleter is not handed
            // the id being kept.
            if (new_object != pointer_)
            {
                var mat_deleter = new BrxMaterialDeleter();
                mat_deleter.op_FunctionCall(pointer_);
                pointer_ = new_object;
            }
        }
        public void op_Assign(ElementId new_ptr)
        {
            reset(new_ptr);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both branches reset to null, so the held id is passed to the deleter on either
                // disposal path.
                reset(null);
            }
            else
            {
                reset(null);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
