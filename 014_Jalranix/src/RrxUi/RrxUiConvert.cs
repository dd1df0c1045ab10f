using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using System;

namespace Jalranix.RrxUi
{
	/// <summary>
	/// Static converters between setting values and the localized texts shown in the UI. Every
	/// lookup uses the MODULE_UI resource manager, so a texts-to-value round trip only works while
	/// that manager returns the same strings.
	/// </summary>
	public class RrxUiConvert : IDisposable
	{
		public RrxUiConvert()
		{
		}

		/// <summary>
		/// Returns null, not an empty string, when no resource manager is available, so callers
		/// binding the result must accept null.
		/// </summary>
		public static string boolToYesNo(bool value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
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
		/// Only an explicit yes gives true; null input, a missing resource manager and any other
		/// text all give false.
		/// </summary>
		public static bool yesNoToBool(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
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
		/// The sign texts are fixed symbols and are not localized, so they need no resource
		/// manager.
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
		/// Only the exact text "+" is positive; null, "" and " +" all read as negative.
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
		/// Any value other than YesNo.YES, including undefined enum values, is written as "-".
		/// </summary>
		public static string signYesNoToString(YesNo value)
		{
			string result;
			if (YesNo.YES == value)
			{
				result = "+";
			}
			else
			{
				result = "-";
			}
			return result;
		}

		public static YesNo stringToSignYesNo(string value)
		{
			YesNo result;
			if (value == null)
			{
				result = YesNo.NO;
			}
			else if (value == "+")
			{
				result = YesNo.YES;
			}
			else
			{
				result = YesNo.NO;
			}
			return result;
		}

		/// <summary>
		/// Unlike the yes/no reader, the reverse direction below compares with exact case and has
		/// no literal "yes" fallback.
		/// </summary>
		public static string yesNoToString(YesNo value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else
			{
				if (YesNo.YES == value)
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

		public static YesNo stringToYesNo(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			YesNo result;
			if (value == null)
			{
				result = YesNo.NO;
			}
			else if (resourceManager == null)
			{
				result = YesNo.NO;
			}
			else if (value == resourceManager.getString("TaskDialog_Yes"))
			{
				result = YesNo.YES;
			}
			else
			{
				result = YesNo.NO;
			}
			return result;
		}

		/// <summary>
		/// Unknown enum values fall back to the None text, so writing then reading them gives NONE.
		/// </summary>
		public static string isolateAndSectionBoxToString(IsolateAndSectionBox value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else if (IsolateAndSectionBox.NONE == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_None");
			}
			else if (IsolateAndSectionBox.ISOLATE_SELECTED == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolate");
			}
			else if (IsolateAndSectionBox.SECTION_BOX_SELECTED == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_SelectedSectionBox");
			}
			else if (IsolateAndSectionBox.ISOLATE_AND_SECTION_BOX_SELECTED == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolateAndSectionBox");
			}
			else if (IsolateAndSectionBox.ISOLATE_ROOM == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_RoomIsolate");
			}
			else if (IsolateAndSectionBox.SECTION_BOX_ROOM == value)
			{
				result = resourceManager.getString("UiIsolateAndSectionBox_RoomSectionBox");
			}
			else if (IsolateAndSectionBox.ISOLATE_AND_SECTION_BOX_ROOM == value)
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
		/// Each branch must use the same resource key as the writer above; a mismatch silently maps
		/// that option to NONE.
		/// </summary>
		public static IsolateAndSectionBox stringToIsolateAndSectionBox(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			IsolateAndSectionBox result;
			if (value == null)
			{
				result = IsolateAndSectionBox.NONE;
			}
			else if (resourceManager == null)
			{
				result = IsolateAndSectionBox.NONE;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_None"))
			{
				result = IsolateAndSectionBox.NONE;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolate"))
			{
				result = IsolateAndSectionBox.ISOLATE_SELECTED;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_SelectedSectionBox"))
			{
				result = IsolateAndSectionBox.SECTION_BOX_SELECTED;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_SelectedIsolateAndSectionBox"))
			{
				result = IsolateAndSectionBox.ISOLATE_AND_SECTION_BOX_SELECTED;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_RoomIsolate"))
			{
				result = IsolateAndSectionBox.ISOLATE_ROOM;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_RoomSectionBox"))
			{
				result = IsolateAndSectionBox.SECTION_BOX_ROOM;
			}
			else if (value == resourceManager.getString("UiIsolateAndSectionBox_RoomIsolateAndSectionBox"))
			{
				result = IsolateAndSectionBox.ISOLATE_AND_SECTION_BOX_ROOM;
			}
			else
			{
				result = IsolateAndSectionBox.NONE;
			}
			return result;
		}

		public static string highlightFilterToString(HighlightFilter value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else if (HighlightFilter.HIGHLIGHT_FILTER_ROOM_AND_SELECTED == value)
			{
				result = resourceManager.getString("UiHighlightFilter_RoomAndSelected");
			}
			else if (HighlightFilter.HIGHLIGHT_FILTER_SELECTED_ONLY == value)
			{
				result = resourceManager.getString("UiHighlightFilter_SelectedOnly");
			}
			else
			{
				// Values without a text, such as the invalid one, give an empty string rather than
				// null, which is kept separate from the null returned when resources are missing.
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Null, missing resources and unmatched text all map to HIGHLIGHT_FILTER_INVALID so
		/// callers can spot a failed parse.
		/// </summary>
		public static HighlightFilter stringToHighlightFilter(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			HighlightFilter result;
			if (value == null)
			{
				result = HighlightFilter.HIGHLIGHT_FILTER_INVALID;
			}
			else if (resourceManager == null)
			{
				result = HighlightFilter.HIGHLIGHT_FILTER_INVALID;
			}
			else if (value == resourceManager.getString("UiHighlightFilter_RoomAndSelected"))
			{
				result = HighlightFilter.HIGHLIGHT_FILTER_ROOM_AND_SELECTED;
			}
			else if (value == resourceManager.getString("UiHighlightFilter_SelectedOnly"))
			{
				result = HighlightFilter.HIGHLIGHT_FILTER_SELECTED_ONLY;
			}
			else
			{
				result = HighlightFilter.HIGHLIGHT_FILTER_INVALID;
			}
			return result;
		}

		public static string highlightModeToString(HighlightMode value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			string result;
			if (resourceManager == null)
			{
				result = null;
			}
			else if (HighlightMode.HIGHLIGH_MODE_LINES == value)
			{
				result = resourceManager.getString("UiHighlightMode_Lines");
			}
			else if (HighlightMode.HIGHLIGH_MODE_FILL == value)
			{
				result = resourceManager.getString("UiHighlightMode_Fill");
			}
			else
			{
				// Same rule as the filter: unknown modes give an empty string, and the reader maps
				// that back to HIGHLIGHT_MODE_INVALID.
				result = string.Empty;
			}
			return result;
		}

		public static HighlightMode stringToHighlightMode(string value)
		{
			RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.MODULE_UI);
			HighlightMode result;
			if (value == null)
			{
				result = HighlightMode.HIGHLIGHT_MODE_INVALID;
			}
			else if (resourceManager == null)
			{
				result = HighlightMode.HIGHLIGHT_MODE_INVALID;
			}
			else if (value == resourceManager.getString("UiHighlightMode_Lines"))
			{
				result = HighlightMode.HIGHLIGH_MODE_LINES;
			}
			else if (value == resourceManager.getString("UiHighlightMode_Fill"))
			{
				result = HighlightMode.HIGHLIGH_MODE_FILL;
			}
			else
			{
				result = HighlightMode.HIGHLIGHT_MODE_INVALID;
			}
			return result;
		}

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
