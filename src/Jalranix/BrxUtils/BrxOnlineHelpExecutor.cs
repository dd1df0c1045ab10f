/*
 * Opens help for a context by handing the context id to Revit's contextual help as a URL to
 * launch.
 */
using System;
using Autodesk.Revit.UI;

namespace Jalranix.BrxUtils
{
    public class BrxOnlineHelpExecutor : BrxIHelpExecutor
    {
        public BrxOnlineHelpExecutor()
        {
        }

        public virtual void runHelp(String contextId)
        {
            // With the Url type, contextId itself is the address opened, not a topic key.
            ContextualHelp help = new ContextualHelp(ContextualHelpType.Url, contextId);
            help.Launch();
        }
    }
}
