/*
 * Holds the state a module command carries while it runs and the defaults a derived command
 * overrides: run fails, name is empty and externalApplication is null until replaced. init, in the
 * other part of the class, fills the instance fields from the host's call, calls run and keeps its
 * Result. The static fields are shared by every command; mActiveCommand is set only while init
 * runs a command, so getActiveCommand gives null outside one. Dispose only calls the empty
 * ReleaseResources.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// Base of the module commands: the active command, the warnings switch and the command's
    /// Revit data. Partial, so the command driver can stand in its own file.
    /// </summary>
    public partial class BrxExternalCommand : IDisposable
    {
        /// <summary>
        /// Set by init just before the command's transaction opens and cleared in its finally, so
        /// it stays null after run throws too.
        /// </summary>
        protected static BrxExternalCommand mActiveCommand = null;
        /// <summary>
        /// Read through isWarningsDisabled, which init passes when it opens the command's
        /// transaction.
        /// </summary>
        protected static bool mDisableWarnings = false;

        protected ExternalCommandData mCommandData;
        protected string msMessage;
        protected ElementSet mElements;
        protected BrxExternalApplication mApplication;
        protected Transaction mTransaction;
        /// <summary>
        /// Starts as Succeeded; init overwrites it with run's result and tells the applications
        /// that the command succeeded only when it equals Succeeded.
        /// </summary>
        protected Result mResult;
        protected string msSharedParameterFileName;
        protected Commands mCommand = Commands.kNone;

        public BrxExternalCommand() :
            base() // Object()
        {
            mCommandData = null;
            msMessage = null;
            mElements = null;
            mApplication = null;
            mTransaction = null;
            mResult = Result.Succeeded;
        }
        private void ReleaseResources()
        {
        }

        /// <summary>
        /// The base fails, so a command that does not override run reports failure.
        /// </summary>
        public virtual Result run()
        {
            return Result.Failed;
        }
        public virtual string name()
        {
            return string.Empty;
        }
        /// <summary>
        /// init stores this in mApplication and passes it to the application manager as the command
        /// starts, ends and has ended.
        /// </summary>
        public virtual BrxExternalApplication externalApplication()
        {
            return null;
        }
        public virtual ResultStatus onCommandCompleted()
        {
            return ResultStatus.kOk;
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

        /// <summary>
        /// The command this is, for the checks that differ per command.
        /// </summary>
        public Commands Command
        {
            get { return mCommand; }
            set { mCommand = value; }
        }

        #region IDynamicDisposable

        // http://msdn.microsoft.com/en-us/library/b1yfkh5e%28v=vs.71%29.aspx
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }
        public void Dispose()
        { 
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
