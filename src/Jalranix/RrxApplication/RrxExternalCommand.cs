/*
 * Base class for Revit commands. It holds the command data, message, element set, application,
 * transaction and result that a derived command works with. Its virtual run, name,
 * externalApplication and onCommandCompleted methods give fallback answers for subclasses to
 * override. Static accessors expose the active command and a flag for turning off warnings; this
 * class only reads both. Disposal follows the standard Dispose(bool) pattern.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using RevitCom = Autodesk.Revit.ApplicationServices;

using Jalranix.RrxEnums;

namespace Jalranix.RrxApplication
{
    public partial class RrxExternalCommand : IDisposable
    {
        /// <summary>
        /// Shared by every command instance and returned by getActiveCommand; it starts as null.
        /// </summary>
        protected static RrxExternalCommand mActiveCommand = null;
        protected static bool mDisableWarnings = false;

        protected ExternalCommandData mCommandData;
        protected string msMessage;
        protected ElementSet mElements;
        protected RrxExternalApplication mApplication;
        protected Transaction mTransaction;
        protected Result mResult;
        protected string msSharedParameterFileName;

        public RrxExternalCommand() :
            base() // Object()
        {
            mCommandData = null;
            msMessage = null;
            mElements = null;
            mApplication = null;
            mTransaction = null;
            // Result has no setter, so a command reports Succeeded unless mResult is changed from
            // inside the class.
            mResult = Result.Succeeded;
        }
        private void ReleaseResources()
        {
        }

        /// <summary>
        /// The fallback reports Failed, so a subclass that does not override run never reports
        /// success from it.
        /// </summary>
        public virtual Result run()
        {
            return Result.Failed;
        }
        public virtual string name()
        {
            return string.Empty;
        }
        public virtual RrxExternalApplication externalApplication()
        {
            return null;
        }
        public virtual ResultStatus onCommandCompleted()
        {
            return ResultStatus.kOk;
        }

        public static RrxExternalCommand getActiveCommand()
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

        #region IDynamicDisposable

        // http://msdn.microsoft.com/en-us/library/b1yfkh5e%28v=vs.71%29.aspx
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path passes true, so ReleaseResources is called from
            // Dispose and not from any finalizer path.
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
