/*
 * Collects CSV cell text through one shared DrxCSVExportManager that forwards edits to a
 * DrxCsvFiler grid. The filer stays null until init, clearFiler or the CSVFiler setter supplies
 * one. IsCSVOutput starts false, so insertStr and removeColumn report kInvalidData until both are
 * in place. setOutputFilename builds the target name from CSVPath when it is given a bare file
 * name.
 */
using System;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using System.IO;
using System.Runtime.InteropServices;

namespace Jalranix.DrxUtils
{
	public class DrxCSVExportManager
	{
		public DrxCSVExportManager()
		{
		}
		/// <summary>
		/// Shared instance handed out by both instance overloads; it is created on first request,
		/// with no locking.
		/// </summary>
		static DrxCSVExportManager mpManager = null;
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public static DrxCSVExportManager instance()
		{
			if(mpManager == null) mpManager = new DrxCSVExportManager();
			if(mpManager == null) return null;
			return mpManager;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public string CSVPath
		{
			get
			{
				return this.mCSVPath;
			}
			set
			{
				this.mCSVPath = value;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public string CSVFileName
		{
			get
			{
				return this.mCSVFileName;
			}
			set
			{
				this.mCSVFileName = value;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxCsvFiler CSVFiler
		{
			get
			{
				return this.mCSVFiler;
			}
			set
			{
				this.mCSVFiler = value;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public bool IsCSVOutput
		{
			// The flag is marshalled as a one-byte value when it crosses interop.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mIsCSVOutput;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mIsCSVOutput = value;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus insertStr(
			int row,
			int col,
			string s)
		{
			ResultStatus rStatus = ResultStatus.kOk;
			// The output flag is checked before the filer; if either is missing, the cell is
			// dropped and kInvalidData is returned.
			if(this.mIsCSVOutput)
			{
				DrxCsvFiler pFiler = CSVFiler;
				if(pFiler != null)
				{
					// The filer's own status is not passed back, so kOk only means the call was
					// forwarded.
					pFiler.insertStr(row, col, s);
				}
				else
				{
					rStatus = ResultStatus.kInvalidData;
				}
			}
			else
			{
				rStatus = ResultStatus.kInvalidData;
			}

			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus clearFiler()
		{
			ResultStatus rStatus = ResultStatus.kOk;

			// Replaces the grid with a new empty filer; the old rows are discarded, not written
			// anywhere.
			mCSVFiler = new DrxCsvFiler();
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus init()
		{
			ResultStatus rStatus = ResultStatus.kOk;

			// Same effect as clearFiler; the output flag, path and file name are left as they are.
			mCSVFiler = new DrxCsvFiler();
			
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus close()
		{
			ResultStatus rStatus = ResultStatus.kOk;

			if(mStringWriter != null) mStringWriter.Close();
			
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		static DrxCSVExportManager instance(
			string fileName)
		{
			ResultStatus rStatus = ResultStatus.kOk;

			// Same lazy creation as the public overload, then the name is applied; the status from
			// setOutputFilename is discarded.
			if(mpManager == null)
			{
				mpManager = new DrxCSVExportManager();
			}
			if(mpManager == null)
			{
				return null;
			}
			rStatus = mpManager.setOutputFilename(fileName);
			return mpManager;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus setOutputFilename(
			string fileName)
		{
			ResultStatus rStatus = ResultStatus.kOk;
			// A null name gives kFail and leaves the current file name unchanged.
			if(fileName == null) return ResultStatus.kFail;
			// A name with no slash or backslash counts as bare and gets CSVPath prepended by plain
			// concatenation, so the path must end in a separator: path C:\out\ with name a.csv
			// gives C:\out\a.csv, and a null path adds nothing.
			if(fileName.IndexOf(@"\") < 0 && fileName.IndexOf(@"/") < 0)
			{
				this.mCSVFileName = this.mCSVPath + fileName;
			}
			else
			{
				// Any name containing a separator, relative or absolute, is used unchanged.
				this.mCSVFileName = fileName;
			}
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus removeColumn(
			int col)
		{
			ResultStatus rStatus = ResultStatus.kOk;
			// Same guards and status rules as insertStr.
			if(this.mIsCSVOutput)
			{
				DrxCsvFiler pFiler = CSVFiler;
				if(pFiler != null)
				{
					pFiler.removeColumn(col);
				}
				else
				{
					rStatus = ResultStatus.kInvalidData;
				}
			}
			else
			{
				rStatus = ResultStatus.kInvalidData;
			}

			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		ResultStatus write(
			string str)
		{
			ResultStatus rStatus = ResultStatus.kOk;

			// Reports kError, not kInvalidData, when output is off or no stream is set.
			if(this.mIsCSVOutput)
			{
				StreamWriter outStream = mStringWriter;
				if(outStream != null)
				{
					outStream.Write(str);
				}
				else
				{
					rStatus = ResultStatus.kError;
				}
			}
			else
			{
				rStatus = ResultStatus.kError;
			}
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		string mCSVFileName;
		string mCSVPath;
		/// <summary>
		/// Stream used by write and close; neither of them opens it.
		/// </summary>
		StreamWriter mStringWriter;
		DrxCsvFiler mCSVFiler;
		bool mIsCSVOutput;
	}
}
