/*
 * The stair-specific release step that Dispose calls; its body returns without doing anything.
 */
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
    partial class BrxAlgorithmStair
    {
        private void ReleaseResources()
        {
            return;
        }
    }
}
