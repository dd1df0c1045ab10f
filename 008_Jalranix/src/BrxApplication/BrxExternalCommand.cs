using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.CyvivikApplication;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// This base class provides basic member variables and access methods for external commands
    /// </summary>
    public class BrxExternalCommand : IDisposable
    {
        protected static BrxExternalCommand mActiveCommand = null;
        protected static bool mDisableWarnings = false;

        protected ExternalCommandData mCommandData;
        protected string msMessage;
        protected ElementSet mElements;
        protected BrxExternalApplication mApplication;
        protected Transaction mTransaction;
        protected Result mResult;
        protected Commands mCommand;

        public BrxExternalCommand()
        {
            mCommandData = null;
            msMessage = null;
            mElements = null;
            mApplication = null;
            mTransaction = null;
            mResult = Result.Succeeded;
            mCommand = Commands.kNone;
        }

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

        /// <summary>
        /// The base run reports failure, so a command that does not override it never counts as
        /// succeeded.
        /// </summary>
        public virtual Result run()
        {
            return Result.Failed;
        }

        public virtual string name()
        {
            return string.Empty;
        }

        public virtual BrxExternalApplication externalApplication()
        {
            return null;
        }

        public static BrxExternalCommand getActiveCommand()
        {
            return mActiveCommand;
        }

        public static bool isWarningsDisabled()
        {
            return mDisableWarnings;
        }

        public Transaction Transaction
        {
            get { return mTransaction; }
            set { mTransaction = value; }
        }

        public Result Result
        {
            get { return mResult; }
        }

        public Commands Command
        {
            get { return mCommand; }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
