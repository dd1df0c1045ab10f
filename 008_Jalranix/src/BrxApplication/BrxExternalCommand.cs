using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.CyvivikApplication;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// The command driver of the module commands (the rest of the class stands in 002).
    /// </summary>
    public partial class BrxExternalCommand
    {
        /// <summary>
        /// Runs the command as the host calls it: sets up the context of the project, tells the
        /// applications that a command starts, runs run() and tells them that it ended.
        /// </summary>
        protected Result init(Projects project, ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            mCommandData = commandData;
            msMessage = message;
            mElements = elements;
            mApplication = externalApplication();
            mActiveCommand = this;

            using (BrxContext context = new BrxContext(project, commandData, true))
            {
                CyvivikApplicationManager.instance().commandStarted(mApplication);
                try
                {
                    mResult = run();
                }
                finally
                {
                    CyvivikApplicationManager.instance().commandEnding(mApplication, mResult == Result.Succeeded);
                    CyvivikApplicationManager.instance().commandEnded(mApplication);
                    mActiveCommand = null;
                }
            }

            message = msMessage;
            return mResult;
        }
    }
}
