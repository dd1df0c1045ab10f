using System;
using System.IO;

namespace Jalranix.RrxDiagnosis
{
    public partial class RrxLogManager
    {
        /// <summary>
        /// Appends a time-stamped line to the log when logging is enabled in the registry. The
        /// setting is read and the file (RrxLog2018.log in the temporary folder) opened with the
        /// first line.
        /// </summary>
        public void WriteLine(String line)
        {
            if (0 == mInit)
            {
                mInit = 1;
                mEnabled = IsEnabled();
                if (0 != mEnabled)
                {
                    mFilePath = Path.Combine(Path.GetTempPath(), "RrxLog2018.log");
                    mFile = new StreamWriter(mFilePath, true);
                }
            }
            if (0 == mEnabled || null == mFile)
                return;
            mFile.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "\t" + line);
            mFile.Flush();
        }
    }
}
