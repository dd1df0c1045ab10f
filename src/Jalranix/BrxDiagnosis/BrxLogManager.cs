/*
 * Writes timestamped lines to a numbered text file when a per-user registry switch is on. A lazily
 * created singleton checks the switch on the first write and opens a new file in a Log folder
 * found by walking up from the assembly's directory. It then appends and flushes each line.
 * BrxLogWriter brackets a scope by writing a Start line on construction or Start() and a matching
 * End line on dispose.
 */
using System;
using System.IO;

using Microsoft.Win32;


using Jalranix.BrxUtils;
using System.Reflection;

namespace Jalranix.BrxDiagnosis
{
    public class BrxLogManager : IDisposable
	{
		private static BrxLogManager mInstance = null;
		private int mInit;
		private int mEnabled;
		private string mFilePath;
		private StreamWriter mFile;

		public BrxLogManager()
		{
			mInit = 0;
			mEnabled = 0;
			mFile = null;
		}

		public static BrxLogManager instance()
		{
			if(mInstance == null)
				mInstance = new BrxLogManager();

			return mInstance;
		}

        public void WriteLine(string line)
		{
			// While the switch is off, mInit stays 0, so the registry is read again on every call
			// and logging begins as soon as the switch turns on.
			if (mInit == 0)
			{
				mEnabled = IsEnabled();

				if (mEnabled != 0)
				{
					string basePath = string.Empty;
					string? assemLocation = Path.GetDirectoryName(typeof(BrxUtilDb).Assembly.Location);
					if (assemLocation != null)
					{
						basePath = assemLocation + @"\";
						string? parentPath = Directory.GetParent(basePath)?.Parent?.FullName;
						if (parentPath != null)
						{
							string logPath = parentPath + @"\Log\";
							if (!Directory.Exists(logPath))
								Directory.CreateDirectory(logPath);

							// Each session gets a new file. Example: three existing .txt files
							// give count 4 and the name RrxLog00004.txt.
							uint count = (uint)Directory.GetFiles(logPath, "*.txt", SearchOption.TopDirectoryOnly).Length + 1;

							string date = "RrxLog" + string.Format("{0:00000}", count) + ".txt";
							string path = logPath + date;

							mFilePath = path;

							if (!string.IsNullOrEmpty(path))
								mFile = new StreamWriter(mFilePath, true);
						}
						mInit = 1;
					}
				}
			}

			if ((mEnabled != 0) && (mFile != null))
			{
				DateTime moment = DateTime.Now;

                string date = moment.ToShortDateString();
                string time = moment.ToLongTimeString();

                string? milli;

				// Zero-pads each part by hand. Example: 9:05:03 and 7 ms become "09:05:03:007".
				if (moment.Millisecond < 100)
				{
					if (moment.Millisecond < 10)
						milli = "00";
					else
						milli = "0";
				}
				else
					milli = "";

				string? seconds;
				if (moment.Second < 10)
					seconds = "0";
				else
					seconds = "";

				string? minutes;
				if (moment.Minute < 10)
					minutes = "0";
				else
					minutes = "";

				string? hours;
				if (moment.Hour < 10)
					hours = "0";
				else
					hours = "";

				line = "[" + date + " " + hours + moment.Hour + ":" + minutes + moment.Minute + ":" + seconds + moment.Second + ":" + milli + moment.Millisecond + "]" + " " + line;

				mFile.WriteLine(line);
				// Flushed after each line so the text reaches the file at once.
				mFile.Flush();				
			}
		}

		public int IsEnabled()
		{
			int result = 0;

            RegistryKey? key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Autodesk\\BrxLog2014");

            if (key != null)
			{
				// Only a DWORD (Int32) value counts. A missing value returns the bool default,
				// which fails the type test and leaves logging off; DWORD 1 turns it on.
				object? value = key.GetValue("Enabled", true);
				if ((value != null) && value.GetType() == typeof(Int32))
					result = (int)value;
			}

			return result;
		}

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mFile != null)
                    mFile.Close();
            }
        }

        public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
	public class BrxLogWriter : IDisposable
	{
		public BrxLogWriter(string header)
		{
			m_Header = header;

			BrxLogManager.instance().WriteLine("Start" + "\t" + header);
		}

		public BrxLogWriter()
		{
			m_Header = string.Empty;
		}

		public void Start(string header)
		{
			m_Header = header;

			BrxLogManager.instance().WriteLine("Start" + "\t" + header);
		}

		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Writes End only when a header was given, so an instance made with the
                // parameterless constructor and never started logs nothing.
                if (!string.IsNullOrEmpty(m_Header))
                    BrxLogManager.instance().WriteLine("End" + "\t" + m_Header);
            }
        }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		private string m_Header;
	}
}
