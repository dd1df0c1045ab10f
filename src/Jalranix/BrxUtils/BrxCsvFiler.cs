using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// A CSV file manager.
    /// </summary>

    public class BrxCsvFiler : IDisposable
    {

        /// <summary>
        /// The string builder content.
        /// </summary>
        private StringBuilder mStringBuilderContent;

        /// <summary>
        /// Rows keyed by row index and kept in ascending order, so output follows row numbers
        /// whatever order cells were inserted in.
        /// </summary>
        private SortedList<int, List<string>> mContent;

        private string mSeparator;

        /// <summary>
        /// Constructor of CSV Filer object
        /// </summary>
        public BrxCsvFiler()
        {
            mStringBuilderContent = new StringBuilder();

            mContent = new SortedList<int, List<string>>();

            CultureInfo ci = CultureInfo.CurrentCulture;

            // In cultures where the decimal separator is a comma, such as 1,5 for one and a half,
            // a comma field separator would split numbers, so a semicolon is used instead.
            if (ci != null && ci.NumberFormat != null && 
                ci.NumberFormat.NumberDecimalSeparator == ",")
            {
                // comma is a decimal separator for some languages
                // so we will use ';'
                mSeparator = ";";
            }
            else
            {
                // comma is not a decimal sepator, so use it
                mSeparator = ",";
            }
        }

        /// <summary>
        /// not implemented for .net
        /// </summary>
        private void destroy() { }



        public ResultStatus insertStr(int row, int col, string s)
        {
            ResultStatus rc = ResultStatus.kOk;
            List<string> oRow = null;

            int numTmp;
            string emptyStr;

            // get list 
            try
            {
                // A missing row throws KeyNotFoundException, which is caught and treated as a new
                // row.
                oRow = mContent[row];
            }
            catch (KeyNotFoundException)
            {
                oRow = null;
            }

            if (oRow == null)
            {
                oRow = new List<string>();

                // A new row is padded to 100 single-space cells so any column from 0 to 99 can be
                // replaced in place; a column of 100 or more, or below 0, throws.
                numTmp = 100;
                do
                {
                    emptyStr = " ";
                    oRow.Add(emptyStr);
                    numTmp--;
                } while (numTmp > 0);
                // Remove then insert keeps the row length unchanged, so replacing column 3 leaves
                // cells 0 to 2 and 4 onward where they were.
                oRow.RemoveAt(col);
                oRow.Insert(col, s);
                mContent[row] = oRow;
            }
            else
            {
                // row exist
                oRow.RemoveAt(col);
                oRow.Insert(col, s);
            }

            return rc;
        }

        /// <summary>
        /// Write the content of the CSV filer to a string builder.
        /// </summary>
        /// <returns>The result status.</returns>
        public ResultStatus writeToStringBuilder()
        {
            string outStr;
            ResultStatus rc = ResultStatus.kOk;

            // Each call appends every row again; repeated calls without a fresh builder duplicate
            // the output.
            foreach (KeyValuePair<int, List<string>> kv in mContent)
            {
                outStr = "";
                foreach (string tmp in kv.Value)
                {
                    // Every cell is followed by the separator, so each line ends with a trailing
                    // separator; a 100-cell row yields 100 separators.
                    outStr += tmp + mSeparator;
                }

                mStringBuilderContent.AppendLine(outStr);
            }

            return rc;
        }

        /// <summary>
        /// Remove the content in a particular column of the CSV filer.
        /// </summary>
        /// <param name="col">Column to be removed.</param>
        /// <returns>The result status.</returns>
        public ResultStatus removeColumn(int col)
        {
            ResultStatus rc = ResultStatus.kOk;

            foreach (KeyValuePair<int, List<string>> kv in mContent)
            {
                // Rows shorter than the column are left untouched, so rows can end up with
                // different lengths and misaligned columns.
                if (kv.Value.Count > col)
                {
                    kv.Value.RemoveAt(col);
                }
            }

            return rc;
        }

        public bool IsEmpty
        {
            get
            {
                // Only a filer holding no rows counts as empty.
                if (mContent.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public int RowCount
        {
            get
            {
                return mContent.Count;
            }
        }

        /// <summary>
        /// The string builder content.
        /// </summary>
        public StringBuilder StringBuilderContent
        {
            get { return mStringBuilderContent; }
            set { mStringBuilderContent = value; }
        }

        #region IDisposable Members

        /// <summary>
        /// The Dispose method.
        /// </summary>
        /// <param name="disposing">Whether or not to dispose the string builder content.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release disposable objects
                destroy();
            }
        }

        /// <summary>
        /// The Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
