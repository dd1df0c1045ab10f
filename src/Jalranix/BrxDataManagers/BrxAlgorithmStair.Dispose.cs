/*
 * When disposing, the stair algorithm releases its own resources first, then disposes the base
 * inside a finally block. That way the base cleanup still runs if the release throws.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmStair : BrxAlgorithmStandard
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }

            base.Dispose(disposing: false);
        }
    }
}
