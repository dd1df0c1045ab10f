using System.IO;

using Jalranix.RrxEnums;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace Jalranix.RrxUtils
{
	/// <summary>
	/// 
	///     This is the singleton manager class that writes the output CSV file.
	///     It stores the CSV file path, the CSV file name, the CSV filer, and the
	///     StreamWriter that output the CSV file.
	/// 
	/// </summary>
	public class RrxCSVExportManager
	{
		private static RrxCSVExportManager mpManager = null;


        /// <summary>
        /// 
        /// Constructor.
        /// 
        /// </summary>
        public RrxCSVExportManager()
		{
		}


		/// <summary>
		/// 
		/// Static member function that creates the singleton instance.
		/// if (RrxCSVExportManager.instance() == null) return 0;
		/// 
		/// </summary>
		public static RrxCSVExportManager instance()
		{
			// Lazily creates the shared instance on first call; there is no locking, so two
			// threads calling this at once could each create one.
			if (mpManager == null)
				mpManager = new RrxCSVExportManager();
			
			if (mpManager == null)
				return (null);

			return (mpManager);
		} //instance()


		/// <summary>
		/// 
		/// CSVPath property.
		/// 
		/// </summary>		
		public string CSVPath
		{
			get { return mCSVPath; }
			set { this.mCSVPath = value; }
		} //CSVPath()


		/// <summary>
		/// 
		/// CSVFileName property.
		/// 
		/// </summary>		
		public string CSVFileName
		{
			get { return mCSVFileName; }
			set { this.mCSVFileName = value; }
		} //CSVFileName()


		/// <summary>
		/// 
		/// CSVFiler property.
		/// 
		/// </summary>		
		public RrxCsvFiler CSVFiler
		{
			get { return mCSVFiler; }
			set { this.mCSVFiler = value; }
		} //CSVFiler()


		/// <summary>
		/// 
		/// IsCSVOutput property.
		/// 
		/// </summary>		
		public bool IsCSVOutput
		{
			get { return mIsCSVOutput; }
			set { this.mIsCSVOutput = value; }
		} //IsCSVOutput()


		/// <summary>
		/// 
		/// Insert cell string function.
		/// 
		/// </summary>
		/// <param name="row">Input row number.</param>
		/// <param name="col">Input column number.</param>
		/// <param name="s">Input string to be inserted.</param>
		public ResultStatus insertStr(int row, int col, string s)
		{
			ResultStatus result = ResultStatus.kOk;

			// Cells are only accepted while CSV output is on; with output off or no filer the call
			// reports InvalidOperation and the cell is dropped.
			if (this.mIsCSVOutput == true)
			{
				if (mCSVFiler != null)
				{
					mCSVFiler.insertStr(row, col, s);
				}
				else
					result = ResultStatus.kNotImplementable;
			}
			else
				result = ResultStatus.kNotImplementable;

			return (result);
		} //insertStr()


		/// <summary>
		/// 
		/// Output the CSV file.
		/// 
		/// </summary>		
		public ResultStatus writeToFile()
		{
			ResultStatus result = ResultStatus.kOk;

			if (this.mIsCSVOutput == true)
			{
				// The writer is created here and released only by close(); call close() after
				// writeToFile() or the file content may stay in the writer's buffer and the file
				// handle stays open.
				mStringWriter = new StreamWriter(this.mCSVFileName);

				// The filer must build its text before it is read on the next line, otherwise
				// StringBuilderContent would not hold the current cells.
				this.mCSVFiler.writeToStringBuilder();

				mStringWriter.Write(mCSVFiler.StringBuilderContent.ToString());
			}
			else
				result = ResultStatus.kOk;

			return (result);
		} //writeToFile()


		/// <summary>
		/// 
		/// Clear the CSV filer.
		/// 
		/// </summary>		
		public ResultStatus clearFiler()
		{
			// Replaces the filer with an empty one, discarding every cell inserted so far.
			mCSVFiler = new RrxCsvFiler();

			return (ResultStatus.kOk);
		} //clearFiler()


		/// <summary>
		/// 
		/// Init function.
		/// 
		/// </summary>		
		public ResultStatus init()
		{
			// Must run before insertStr or removeColumn, which report InvalidOperation while the
			// filer is null.
			mCSVFiler = new RrxCsvFiler();

			return (ResultStatus.kOk);
		} //init()


		/// <summary>
		/// 
		/// Close function.
		/// 
		/// </summary>	
		public ResultStatus close()
		{
			if (mStringWriter != null)
				mStringWriter.Close();

			return (ResultStatus.kOk);
		} //close()


		/// <summary>
		///
		/// Set the CSV output file name.
		/// 
		/// </summary>
		/// <param name="fileName">Input file name.</param>
		public ResultStatus setOutputFilename(string fileName)
		{
			// The path is joined by plain concatenation, so CSVPath must already end with a
			// directory separator, e.g. "C:\out\" + "a.csv".
			this.mCSVFileName = this.mCSVPath + fileName;

			return (ResultStatus.kOk);
		} //setOutputFilename()


		/// <summary>
		/// 
		/// Remove really duplicated column.
		/// 
		/// </summary>
		/// <param name="col">Input column number.</param>
		public ResultStatus removeColumn(int col)
		{
			ResultStatus result = ResultStatus.kOk;

			if (this.mIsCSVOutput == true)
			{
				if (mCSVFiler != null)
				{
					mCSVFiler.removeColumn(col);
				}
				else
					result = ResultStatus.kNotImplementable;
			}
			else
				result = ResultStatus.kNotImplementable;

			return (result);
		} //removeColumn()


		/// <summary>
		/// 
		/// Push the string into the file.
		/// 
		/// </summary>
		/// <param name="s">Input string.</param>
		private ResultStatus write(string s)
		{
			ResultStatus result = ResultStatus.kOk;

			if (this.mIsCSVOutput == true)
			{
				if (mStringWriter != null)
					mStringWriter.Write(s);
				else
					result = ResultStatus.kOk;
			}
			else
				result = ResultStatus.kOk;

			return (result);
		} //write()


		private string mCSVFileName;
		private string mCSVPath;
		private StreamWriter mStringWriter;

		private RrxCsvFiler mCSVFiler;
		private bool mIsCSVOutput;
	} //RrxCSVExportManager
}
