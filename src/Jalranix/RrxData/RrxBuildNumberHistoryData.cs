/*
 * Holds one build-history record (an integer version, its string form and a build number) as
 * freely settable properties, and implements the standard dispose pattern, routing cleanup through
 * ReleaseResources.
 */
using System;

namespace Jalranix.RrxData
{
    public class RrxBuildNumberHistoryData: IDisposable
    {
        int mnDachExtensionVersion;
        string msDachExtensionVersionStr;
        int mnBuildNumber;

        // Constructor with params
        public RrxBuildNumberHistoryData(int nDachExtensionVersion, string sDachExtensionVersionStr, int nBuildNumber)
        {
            // Values are stored as given, with no check that the integer and string versions
            // agree.
            mnDachExtensionVersion = nDachExtensionVersion;
            msDachExtensionVersionStr = sDachExtensionVersionStr;
            mnBuildNumber = nBuildNumber;
        }

        // Default Constructor
        public RrxBuildNumberHistoryData()
        {
            // The defaults keep the integer and string versions matching and start the build
            // number at zero.
            mnDachExtensionVersion = 2018;
            msDachExtensionVersionStr = "2018";
            mnBuildNumber = 0;
        }

        private void ReleaseResources()
        {
        }

        public int DachExtensionVersion
        {
            get { return mnDachExtensionVersion; }
            set { mnDachExtensionVersion = value; }
        }

        public string DachExtensionVersionStr
        {
            get { return msDachExtensionVersionStr; }
            set { msDachExtensionVersionStr = value; }
        }

        public int BuildNumber
        {
            get { return mnBuildNumber; }
            set { mnBuildNumber = value; }
        }

        #region IDisposable for RrxBuildNumberHistoryData object
        /// <summary>
        /// Resources are released only when bDisposing is true, as passed by the public Dispose;
        /// subclasses can override this to add their own cleanup.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that no finalizer needs to run once the object has been disposed
            // explicitly.
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable for RrxBuildNumberHistoryData object
    }
}
