using System;

using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

namespace Jalranix.BrxUi {
	/// <summary>
	/// Base for enum-to-text converters. Subclasses override only the directions they support.
	/// </summary>
	public class BrxEnumHandleData {
		/// <summary>
		/// Converts a numeric value that is belonged to enum to string
		/// SHOULD BE implemented only for methods which are not easily implemented
		/// , e.g. using indexing
		/// </summary>
		/// <param name="item">Enum item</param>
		/// <returns>String or empty string</returns>
		public virtual string convertEnumItemToString(int item) {
			// The default is null, which callers formatting with String.Format render as empty
			// text.
			return null;
		}

		/// <summary>
		/// Convert a string which corresponds particular enum item to its value
		/// </summary>
		/// <param name="str">a string with enum item</param>
		/// <returns>Value of enum item</returns>

		public virtual int convertStringToEnumItem(string str) {
			// -1 is the default for "no matching item".
			return -1;
		}

		/// <summary>
		/// Stores all string values related to enum data
		/// NOT IMPLEMENTED HERE SINCE operation may simply FAIL
		/// </summary>
		/// <param name="arr">array of strings</param>

		public virtual void getAllEnumItemStrings(BrxArray arr) {
		}
	}
}
