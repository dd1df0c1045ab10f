using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxApplication
{
    /// <summary>
    /// The command driver of the module commands.
    /// </summary>
    public partial class RrxExternalCommand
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

            using (RrxContext context = new RrxContext(project, commandData.Application, true))
            {
                // The command's work stands in one transaction under the command's name (the
                // commands commit it and go on in a new one).
                RrxUtil.transactionComitAndNew(name());
                RrxApplicationManager.instance().commandStarted(mApplication);
                try
                {
                    mResult = run();
                }
                finally
                {
                    RrxUtil.transactionComit();
                    RrxApplicationManager.instance().commandEnded(mApplication);
                    mActiveCommand = null;
                }
            }

            message = msMessage;
            return mResult;
        }
    }
}
