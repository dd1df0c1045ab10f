/*
 * Static helpers turn booleans and enum values into the strings shown in the UI and parse them
 * back. Localized texts come from the kBaseUi resource manager, fetched anew on every call. When
 * that manager is unavailable, the to-string methods return null and the parsers fall back to a
 * default: false, kNo, kNone or kUndefined. The sign helpers use fixed "+" and "-" texts and need
 * no resources. Parsing uses exact, case-sensitive equality, except in yesNoToBool, which ignores
 * case and also accepts the literal "yes". Dispose has nothing to release.
 */
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using System;

namespace Jalranix.RrxUi
{
	public class RrxUiConvert : IDisposable
	{
		public RrxUiConvert()
		{
		}

		/// <summary>
		/// Returns the localized TaskDialog_Yes or TaskDialog_No text, or null if the kBaseUi
		/// resource manager cannot be obtained.
		/// </summary>
		public static string boolToYesNo(bool value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else
			{
				if (value)
				{
					result = resourceManager.getString("TaskDialog_Yes");
				}
				else
				{
					result = resourceManager.getString("TaskDialog_No");
				}
			}
			return result;
		}

		/// <summary>
		/// The resource manager check comes first, so without a manager even "yes" gives false;
		/// null input also gives false.
		/// </summary>
		public static bool yesNoToBool(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			bool result;
			if (resourceManager == null)
			{
				result = false;
			}
			else if (value == null)
			{
				result = false;
			}
			else if (string.Compare(value, resourceManager.getString("TaskDialog_Yes"), true) == 0 || string.Compare(value, "yes", true) == 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True maps to "+" and false to "-"; stringToSign is the inverse.
		/// </summary>
		public static string signToString(bool bPositive)
		{
			string result;
			if (bPositive)
			{
				result = "+";
			}
			else
			{
				result = "-";
			}
			return result;
		}

		/// <summary>
		/// Only the exact string "+" gives true; null, "-", " +" or any other text gives false.
		/// </summary>
		public static bool stringToSign(string value)
		{
			bool result;
			if (value == null)
			{
				result = false;
			}
			else if (value == "+")
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Any value other than YesNo.kYes, including undefined enum values, is written as "-".
		/// </summary>
		public static string signYesNoToString(YesNo value)
		{
			string result;
			if (YesNo.kYes == value)
			{
				result = "+";
			}
			else
			{
				result = "-";
			}
			return result;
		}

		/// <summary>
		/// Mirrors signYesNoToString: only "+" gives kYes and everything else, including null,
		/// gives kNo, so an undefined YesNo written as "-" reads back as kNo.
		/// </summary>
		public static YesNo stringToSignYesNo(string value)
		{
			YesNo result;
			if (value == null)
			{
				result = YesNo.kNo;
			}
			else if (value == "+")
			{
				result = YesNo.kYes;
			}
			else
			{
				result = YesNo.kNo;
			}
			return result;
		}

		/// <summary>
		/// Any value other than kYes, including undefined enum values, is shown with the localized
		/// no text, so those values cannot be told apart from kNo once written.
		/// </summary>
		public static string yesNoToString(YesNo value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else
			{
				if (YesNo.kYes == value)
				{
					result = resourceManager.getString("TaskDialog_Yes");
				}
				else
				{
					result = resourceManager.getString("TaskDialog_No");
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike yesNoToBool, this matches only the localized yes text, exactly and
		/// case-sensitively, so "yes" under another UI language, or "Yes" with different casing,
		/// yields kNo.
		/// </summary>
		public static YesNo stringToYesNo(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			YesNo result;
			if (value == null)
			{
				result = YesNo.kNo;
			}
			else if (resourceManager == null)
			{
				result = YesNo.kNo;
			}
			else if (value == resourceManager.getString("TaskDialog_Yes"))
			{
				result = YesNo.kYes;
			}
			else
			{
				result = YesNo.kNo;
			}
			return result;
		}

		/// <summary>
		/// Each of the seven named values has its own resource key; any other value falls back to
		/// the same text as kNone.
		/// </summary>
		public static string isolateAndSectionBoxToString(IsolateAndSectionBox value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else if (IsolateAndSectionBox.kNone == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_None");
			}
			else if (IsolateAndSectionBox.kSelectedIsolateOnly == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolate");
			}
			else if (IsolateAndSectionBox.kSelectedSectionBoxOnly == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_SelectedSectionBox");
			}
			else if (IsolateAndSectionBox.kSelectedIsolateAndSectionBox == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolateAndSectionBox");
			}
			else if (IsolateAndSectionBox.kRoomIsolateOnly == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_RoomIsolate");
			}
			else if (IsolateAndSectionBox.kRoomSectionBoxOnly == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_RoomSectionBox");
			}
			else if (IsolateAndSectionBox.kRoomIsolateAndSectionBox == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_RoomIsolateAndSectionBox");
			}
			else
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_None");
			}
			return result;
		}

		/// <summary>
		/// Compares value with each localized label in the same order as
		/// isolateAndSectionBoxToString, calling getString again for each test, and the first equal
		/// label wins. Example: the exact RoomSectionBox text gives kRoomSectionBoxOnly, while the
		/// same text with other casing, null or unmatched input all give kNone.
		/// </summary>
		public static IsolateAndSectionBox stringToIsolateAndSectionBox(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			IsolateAndSectionBox result;
			if (value == null)
			{
				result = IsolateAndSectionBox.kNone;
			}
			else if (resourceManager == null)
			{
				result = IsolateAndSectionBox.kNone;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_None"))
			{
				result = IsolateAndSectionBox.kNone;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolate"))
			{
				result = IsolateAndSectionBox.kSelectedIsolateOnly;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_SelectedSectionBox"))
			{
				result = IsolateAndSectionBox.kSelectedSectionBoxOnly;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolateAndSectionBox"))
			{
				result = IsolateAndSectionBox.kSelectedIsolateAndSectionBox;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_RoomIsolate"))
			{
				result = IsolateAndSectionBox.kRoomIsolateOnly;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_RoomSectionBox"))
			{
				result = IsolateAndSectionBox.kRoomSectionBoxOnly;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_RoomIsolateAndSectionBox"))
			{
				result = IsolateAndSectionBox.kRoomIsolateAndSectionBox;
			}
			else
			{
				result = IsolateAndSectionBox.kNone;
			}
			return result;
		}

		/// <summary>
		/// Values other than kRoomAndSelected and kSelectedOnly give an empty string rather than
		/// null; null is returned only when the resource manager is missing.
		/// </summary>
		public static string highlightFilterToString(HighlightFilter value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else if (HighlightFilter.kRoomAndSelected == value)
			{
				result = resourceManager.getString("UiHighlightFilter_RoomAndSelected");
			}
			else if (HighlightFilter.kSelectedOnly == value)
			{
				result = resourceManager.getString("UiHighlightFilter_SelectedOnly");
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Null input, a missing resource manager, or text not exactly equal to either localized
		/// label gives kUndefined rather than a real filter.
		/// </summary>
		public static HighlightFilter stringToHighlightFilter(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			HighlightFilter result;
			if (value == null)
			{
				result = HighlightFilter.kUndefined;
			}
			else if (resourceManager == null)
			{
				result = HighlightFilter.kUndefined;
			}
			else if (value == resourceManager.getString("UiHighlightFilter_RoomAndSelected"))
			{
				result = HighlightFilter.kRoomAndSelected;
			}
			else if (value == resourceManager.getString("UiHighlightFilter_SelectedOnly"))
			{
				result = HighlightFilter.kSelectedOnly;
			}
			else
			{
				result = HighlightFilter.kUndefined;
			}
			return result;
		}

		/// <summary>
		/// Uses the same scheme as highlightFilterToString: Lines and Fill have labels, other
		/// values give an empty string, and a missing manager gives null.
		/// </summary>
		public static string highlightModeToString(HighlightMode value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else if (HighlightMode.kLines == value)
			{
				result = resourceManager.getString("UiHighlightMode_Lines");
			}
			else if (HighlightMode.kFill == value)
			{
				result = resourceManager.getString("UiHighlightMode_Fill");
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Matches exactly on the Lines or Fill label; anything else, including null, gives
		/// kUndefined.
		/// </summary>
		public static HighlightMode stringToHighlightMode(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			HighlightMode result;
			if (value == null)
			{
				result = HighlightMode.kUndefined;
			}
			else if (resourceManager == null)
			{
				result = HighlightMode.kUndefined;
			}
			else if (value == resourceManager.getString("UiHighlightMode_Lines"))
			{
				result = HighlightMode.kLines;
			}
			else if (value == resourceManager.getString("UiHighlightMode_Fill"))
			{
				result = HighlightMode.kFill;
			}
			else
			{
				result = HighlightMode.kUndefined;
			}
			return result;
		}

		/// <summary>
		/// Empty hook that derived classes can override; Dispose() calls it with true and then
		/// suppresses finalization.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
