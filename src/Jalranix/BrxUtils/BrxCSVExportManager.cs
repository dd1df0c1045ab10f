/*
 * Holds one shared CSV export state, reached through instance(): an output path and file name, an
 * on/off output flag and a BrxCsvFiler that collects cells by row and column. insertStr and
 * removeColumn accept a column as a letter or as a zero-based number and pass the work to the
 * filer. They do so only when IsCSVOutput is true and a filer exists, so init or clearFiler must
 * run and the flag must be set first. Otherwise they return kInvalidInput. setOutputFilename
 * builds the target name from CSVPath.
 */
using System;
using System.IO;


using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// A CSV Export Manager.
    /// </summary>
    public class BrxCSVExportManager
    {
        /// <summary>
        /// Created on the first call to instance(), so every caller of instance() shares the same
        /// filer, flag and file settings.
        /// </summary>
        private static BrxCSVExportManager mpManager = null;

        /// <summary>
        /// The CSV export file name.
        /// </summary>
        private string mCSVFileName;

        /// <summary>
        /// The CSV export file path.
        /// </summary>
        private string mCSVPath;

        /// <summary>
        /// The stream writer of the CSV export.
        /// </summary>
        private StreamWriter mStringWriter;

        /// <summary>
        /// The CSV filer of the export.
        /// </summary>
        private BrxCsvFiler mCSVFiler;

        /// <summary>
        /// Whether or not to output to a CSV file.
        /// </summary>
        private bool mIsCSVOutput;

        /// <summary>
        /// Constructor of the BrxCSVExportManager class.
        /// </summary>
        public BrxCSVExportManager()
        {
        }

        /// <summary>
        /// Create an object of BrxCSVExportManager.
        /// <return> The pointer of the instance</return>
        /// </summary>
        public static BrxCSVExportManager instance()
        {
            // Lazy creation. The constructor is public, so objects made with new are separate from
            // this shared one.
            if (null == BrxCSVExportManager.mpManager)
            {
                BrxCSVExportManager.mpManager = new BrxCSVExportManager();
            }
            return BrxCSVExportManager.mpManager;
        }

        public string CSVPath
        {
            get { return mCSVPath; }
            set { mCSVPath = value; }
        }

        public string CSVFileName
        {
            get { return mCSVFileName; }
            set { mCSVFileName = value; }
        }

        public BrxCsvFiler CSVFiler
        {
            get { return mCSVFiler; }
            set { mCSVFiler = value; }
        }

        public bool IsCSVOutput
        {
            get { return mIsCSVOutput; }
            set { mIsCSVOutput = value; }
        }

        public ResultStatus insertStr(int row, string col, string s)
        {
            int intCol;

            if (col == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Only the first character is read, so "A" gives 0, "C" gives 2 and "AB" also gives 0.
            // An empty string has no first character and throws IndexOutOfRangeException.
            intCol = col[0] - 'A';

            return insertStr(row, intCol, s);
        }

        public ResultStatus insertStr(int row, int col, string s)
        {
            BrxCsvFiler oFiler;
            ResultStatus rc = ResultStatus.kOk;

            // The filer pre-fills each new row with 100 cells, so col must be 0 to 99. The filer
            // replaces the cell at that index in place.
            if (mIsCSVOutput)
            {
                oFiler = mCSVFiler;
                if (null != oFiler)
                {
                    oFiler.insertStr(row, col, s);
                    return rc;
                }
            }

            rc = ResultStatus.kInvalidInput;

            return rc;
        }

        public ResultStatus clearFiler()
        {
            // Replaces the filer with an empty one, dropping every row inserted so far. This has
            // the same effect as init.
            mCSVFiler = new BrxCsvFiler();

            return ResultStatus.kOk;
        }


        /// <summary>
        /// Initialize the CSVExportManager by setting up
        /// a new CSV filer.
        /// </summary>
        /// <return> The result status </return>
        public ResultStatus init()
        {
            mCSVFiler = new BrxCsvFiler();

            return ResultStatus.kOk;
        }

        public ResultStatus close()
        {
            // The writer field is left set after closing.
            if (null != mStringWriter)
            {
                mStringWriter.Close();
            }

            return ResultStatus.kOk;
        }

        public ResultStatus setOutputFilename(string fileName)
        {

            if (fileName == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A name with no slash or backslash is joined to CSVPath by plain concatenation, so
            // CSVPath needs a trailing separator: "C:\out\" plus "a.csv" gives "C:\out\a.csv".
            // CSVPath is read at this call, so set it beforehand.
            if ((fileName.IndexOf(@"\") < 0) &&
                (fileName.IndexOf(@"/") < 0))
            {
                mCSVFileName = mCSVPath + fileName;
            }
            else
            {
                mCSVFileName = fileName;
            }

            return ResultStatus.kOk;

        }

        public ResultStatus removeColumn(string col)
        {
            if (col == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Same letter-to-index rule as insertStr: only the first character counts.
            int iCol = col[0] - 'A';

            return removeColumn(iCol);
        }

        public ResultStatus removeColumn(int col)
        {
            BrxCsvFiler oFiler;
            ResultStatus rc = ResultStatus.kOk;

            if (mIsCSVOutput)
            {
                oFiler = mCSVFiler;
                if (null != oFiler)
                {
                    // Removing a column shifts later cells left in every row that has enough
                    // cells.
                    oFiler.removeColumn(col);
                    return rc;
                }
            }

            rc = ResultStatus.kInvalidInput;

            return rc;
        }

        private ResultStatus write(string str)
        {
            ResultStatus rc = ResultStatus.kOk;

            // Returns kFail when output is off or no writer is set.
            if (mIsCSVOutput)
            {
                if (null != mStringWriter)
                {
                    mStringWriter.Write(str);
                    return rc;
                }
            }

            rc = ResultStatus.kFail;

            return rc;
        }

    }
}
