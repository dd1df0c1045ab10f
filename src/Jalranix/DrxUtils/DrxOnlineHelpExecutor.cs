/*
 * Shows help for a context identifier by handing it to Revit's ContextualHelp as a context ID and
 * launching it.
 */
using Autodesk.Revit.UI;

namespace Jalranix.DrxUtils
{
    public class DrxOnlineHelpExecutor : DrxIHelpExecutor
    {
        public DrxOnlineHelpExecutor()
        {
        }

        /// <summary>
        /// Virtual, so subclasses can override how help is shown.
        /// </summary>
        public virtual void runHelp(string contextId)
        {
            var contextualHelp = new ContextualHelp(ContextualHelpType.ContextId, contextId);
            contextualHelp.Launch();
        }
    }
}
