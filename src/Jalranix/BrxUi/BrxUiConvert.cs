using System;

using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;

namespace Jalranix.BrxUi {
	/// <summary>
	/// static functions for type conversion
	/// 
	/// </summary>
	public class BrxUiConvert : IDisposable
	{
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				cleanup();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void cleanup() {
		}
		/// <summary>
		/// Convert a boolean to strings such as Yes and No (English).
		/// </summary>
		/// <param name="value">An input boolean.</param>
		/// <returns>A string representation of localized Yes/No.</returns>
		public static string boolToYesNo(bool value){
			BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if(rm == null){
				return null;
			}
			
			// The result depends on the current UI language. For any resource-manager failure the
			// caller gets null.
			return value ? rm.getString("TaskDialog_Yes") : rm.getString("TaskDialog_No");		
		}

		/// <summary>
		/// Check if the input string is EXACTLY "Yes" in the current language.
		/// </summary>
		/// <param name="value">The string to check.</param>
		/// <returns>True if the input string is "Yes" </returns>

		public static bool yesNoToBool(string value) {
			// Input is accepted in either the current language or English, so text typed as
			// English "Yes" still counts under another UI language.
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			BrxResourceManager rm2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi, Culture.kNeutral);
			if (resourceManager == null) {
				return false;
			}
			if (rm2 == null) {
				return false;
			}
			// Null, unknown text and a missing resource manager all read as false.
			if (value == null) {
				return false;
			}
			// Comparison is exact and case-sensitive, so "yes" or " Yes" is false.
			if (value != resourceManager.getString("TaskDialog_Yes") &&
				value != rm2.getString("TaskDialog_Yes")) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Convert a boolean to a string of Sign "+" (positive) and "-" (negative).
		/// </summary>
		/// <param name="bPositive">An input boolean.</param>
		/// <returns>The sign.</returns>
		public static string signToString(bool bPositive){
			return bPositive ? "+" : "-";
		}

		/// <summary>
		/// Check if the input string is EXACTLY "+".
		/// </summary>
		/// <param name="value">The string to check.</param>
		/// <returns>True if the input string is "+" </returns>
		public static bool stringToSign(string value) {
			if (value == null) {
				return false;
			}
			// Only the exact string "+" is true. "-", "", " +" and anything else are false.
			return value == "+" ? true : false;
		}

		/// <summary>
		/// Convert YesNo values (NO_and YES) to Sign +("+" or "Yes") and -("-" or "No").
		/// </summary>
		/// <param name="value">An input YesNo.</param>
		/// <returns>The sign.</returns>
		public static string signYesNoToString(YesNo value) {
			// Any value other than YES, including unknown enum values, becomes "-".
			return (YesNo.kYes == value) ? "+" : "-";
		}

		/// <summary>
		/// Convert YesNo values (Sign - and +) to YesNo (NO_and YES).
		/// </summary>
		/// <param name="value">An input Sign.</param>
		/// <returns>The YesNo.</returns>

		public static YesNo stringToSignYesNo(string value) {
			if (value == null) {
				return YesNo.kNo;
			}
			// As with stringToSign, anything except exactly "+" gives NO.
			return value == "+" ? YesNo.kYes : YesNo.kNo;
		}

		/// <summary>
		/// Convert YesNo values (NO_and YES) to strings such as Yes and No (English).
		/// </summary>
		/// <param name="value">An input YesNo.</param>
		/// <returns>A string representation of localized Yes/No.</returns>

		public static string yesNoToString(YesNo value) {
			BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (rm == null) {
				return null;
			}
			return YesNo.kYes == value ? rm.getString("TaskDialog_Yes") : rm.getString("TaskDialog_No"); 
		}

		/// <summary>
		/// Convert strings (localized Yes and No) to YesNo values (YES and NO).
		/// </summary>
		/// <param name="value">An input string (localized Yes/No) .</param>
		/// <returns>A YesNo.</returns>

		public static YesNo stringToYesNo(string value) {
			// Unlike yesNoToBool, this matches only the current language, so an English "Yes"
			// under another UI language gives NO.
			BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (value == null) {
				return YesNo.kNo;
			}
			if (rm == null) {
				return YesNo.kNo;
			}
			// Exact case-sensitive match. All other text, including the localized "No", gives NO.
			return value == rm.getString("TaskDialog_Yes") ? YesNo.kYes : YesNo.kNo;


		}
	}
}
