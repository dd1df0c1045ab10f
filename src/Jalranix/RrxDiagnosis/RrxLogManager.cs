//============================================================================//
// Additional Namespaces Required for this Document
using System;
using System.IO;
using Microsoft.Win32;

//============================================================================//

namespace Jalranix.RrxDiagnosis
{
    public partial class RrxLogManager : IDisposable
    {
        //--------------------------------------------------------------------//
        //  CONSTRUCTION
        //--------------------------------------------------------------------//
        public RrxLogManager()
        {
            // Holds a single log manager for the process, reached through the lazily created
            // static instance(). The constructor leaves logging uninitialised and disabled, and no
            // output file is open. mFilePath and mFile describe the current output file. IsEnabled
            // reads the per-user registry setting again on every call rather than caching it in
            // mEnabled. Disposing closes the open writer, if there is one.
            mInit = 0;
            mEnabled = 0;
            mFile = null;
        }

        //--------------------------------------------------------------------//
        //  PUBLIC INTERFACE
        //--------------------------------------------------------------------//
        public static RrxLogManager instance()
        {
            // The first call creates the manager, and every later call returns that same object.
            if(null == mInstance)
                mInstance = new RrxLogManager();
            return mInstance;
        }
        
        public int IsEnabled()
        {
            int value;
            value = 0;
            
            // OpenSubKey returns null when the key does not exist, and the result then stays 0.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ExampleVendor\\RrxLog2018");
            if( null != key )
            {
                // The default passed here is a Boolean, so a missing "Enabled" value fails the
                // Int32 check below and 0 is returned. Only a DWORD value, which is read as Int32,
                // is used; for example, 1 returns 1.
                object o = key.GetValue("Enabled", true);
                if( null != o && o.GetType() == typeof(Int32) )
                    value = (Int32)o;
            }
            return value;
        }
        
        //--------------------------------------------------------------------//
        //  PRIVATE
        //--------------------------------------------------------------------//
        static RrxLogManager mInstance = null;
        
        int mInit;
        int mEnabled;
        //--------------------------------------------------------------------//
        //  Current output file
        //--------------------------------------------------------------------//
        String mFilePath;
        StreamWriter mFile;

        #region IDisposable Members

        protected virtual void Dispose(bool bDisposing)
        {
            // Only the writer is closed. mInstance still points at this object afterwards, so
            // instance() goes on returning it.
            if (bDisposing)
            {
                if (null != mFile)
                    mFile.Close();
            }
            else
            {
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize (this);
        }

        #endregion
    }
}
