using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.CyvivikApplication;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// The command driver of the module commands (the rest of the class stands in BrxExternalCommand.cs).
    /// </summary>
    public partial class BrxExternalCommand
    {
        /// <summary>
        /// Runs the command as the host calls it: sets up the context of the project, opens the
        /// command's transaction, tells the applications that a command starts, runs run(),
        /// commits and tells them that it ended.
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
                // The command's work, and the options written as it ends, stand in one transaction
                // under the command's name (the commands commit it and go on in a new one).
                BrxTransaction.transactionComitAndNew(name(), isWarningsDisabled());
                CyvivikApplicationManager.instance().commandStarted(mApplication);
                try
                {
                    mResult = run();
                }
                finally
                {
                    CyvivikApplicationManager.instance().commandEnding(mApplication, mResult == Result.Succeeded);
                    BrxTransaction.transactionComit();
                    CyvivikApplicationManager.instance().commandEnded(mApplication);
                    mActiveCommand = null;
                }
            }

            message = msMessage;
            return mResult;
        }
    }
}
