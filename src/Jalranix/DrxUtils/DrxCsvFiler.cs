/*
 * Keeps CSV cells as rows of strings keyed and sorted by row number, then renders them into a
 * StringBuilder. insertStr creates a row on first use, padded with 100 single-space cells, and
 * replaces one cell. removeColumn deletes one cell index from every row. writeToStringBuilder
 * appends the rows in ascending row order, using a separator chosen from the culture current at
 * construction.
 */
using System;
using System.Collections.Generic;
using Jalranix.DrxEnums;
using System.Text;

namespace Jalranix.DrxUtils
{
	public class DrxCsvFiler : IDisposable
	{
		public DrxCsvFiler()
		{
			mStringBuilderContent = new StringBuilder();
			mContent = new SortedList<int, List<string>>();
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// Cultures that use a comma as decimal separator get a semicolon, so a number like 1,5
			// stays in one field; all other cultures use a comma.
			if(culture != null
				&& culture.NumberFormat != null
				&& culture.NumberFormat.NumberDecimalSeparator == @",")
			{
				mSeparator = @";";
			}
			else
			{
				mSeparator = @",";
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private void destroy()
		{
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus insertStr(
			int row,
			int col,
			string s)
		{
			ResultStatus rStatus = ResultStatus.kOk;
			List < string > list = null;

			try
			{
				// A missing row makes the indexer throw KeyNotFoundException; it is caught and
				// treated as a new row.
				list = mContent[row];
			}
			catch(KeyNotFoundException)
			{
				list = null;
			}
			if(list == null)
			{
				list = new List<string>();
				// New rows hold 100 cells, indices 0 to 99; a col outside that range makes
				// RemoveAt throw ArgumentOutOfRangeException.
				for(uint i = 100; i > 0; i--)
				{
					list.Add(" ");
				}
				// Removing then inserting at the same index keeps the row length: col 3 replaces
				// the fourth space with s.
				list.RemoveAt(col);
				list.Insert(col, s);
				mContent[row] = list;
			}
			else
			{
				list.RemoveAt(col);
				list.Insert(col, s);
			}
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public bool IsEmpty
		{
			get
			{
				// Any row counts as content.
				if(mContent.Count > 0) return false; else  return true;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public int RowCount
		{
			get
			{
				return mContent.Count;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus writeToStringBuilder()
		{
			ResultStatus rStatus = ResultStatus.kOk;
			foreach(KeyValuePair<int, List<string>> kvp in this.mContent)
			{
				string stringRow = "";
				foreach(String str in kvp.Value)
				{
					// Every cell, including the last, is followed by the separator, so a 100-cell
					// row ends with a trailing separator and unset cells are written as single
					// spaces.
					stringRow = stringRow + str + mSeparator;
				}
				// Appends to existing content without clearing it, so a second call writes all
				// rows again.
				mStringBuilderContent.AppendLine(stringRow);
			}
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ResultStatus removeColumn(int col)
		{
			ResultStatus rStatus = ResultStatus.kOk;
			foreach(KeyValuePair<int, List<string>> kvp in this.mContent)
			{
				// Rows shorter than col+1 are skipped; in the others later cells shift one place
				// left, so their indices drop by one.
				if(kvp.Value.Count > col)
				{
					kvp.Value.RemoveAt(col);
				}
			}
			return rStatus;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private StringBuilder mStringBuilderContent;
		private SortedList<int, List<string>> mContent;
		private string mSeparator;
		public StringBuilder StringBuilderContent
		{
			get
			{
				return this.mStringBuilderContent;
			}
			set
			{
				this.mStringBuilderContent = value;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				destroy();
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
