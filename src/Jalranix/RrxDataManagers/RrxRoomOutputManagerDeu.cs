/*
 * Gives the room quantity output a single shared manager, created on first request, that keeps
 * two-decimal number formats and passes a template file path down to RrxRoomOutputManagerInt for
 * writing.
 */
using System.Windows.Forms;

using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Microsoft.Win32;

namespace Jalranix.RrxDataManagers
{
	public class RrxRoomOutputManagerDeu : RrxIRoomOutputManager
	{
		protected static string sFormatLength;
		protected static string sFormatArea;
		protected static unsafe global::COleVariant* formatNumberLength;
		protected static unsafe global::COleVariant* formatNumberArea;
		protected static RrxIRoomOutputManager mInstance;

		public RrxRoomOutputManagerDeu()
			: base()
		{
		}

		/// <summary>
		/// The number formats of lengths and areas in the output.
		/// </summary>
		public virtual void initData()
		{
			// The "0.00" pattern keeps two decimal places, so a length of 3.456 appears as 3.46.
			sFormatLength = "0.00";
			sFormatArea = "0.00";
		}

		/// <summary>
		/// The rooms as the international output lays them out, from this standard's template.
		/// </summary>
		public virtual ResultStatus doRoomQntOutput(string xltFile, RrxRoomQuantityCalculationStyle style)
		{
			// The template name is joined to the output folder with a backslash, for example
			// "Rooms.xlt" becomes "<output folder>\Rooms.xlt".
			return RrxRoomOutputManagerInt.writeRoomQntOutput(getOutputFullPath() + @"\" + xltFile, style);
		}

		public virtual string getOutputFullPath()
		{
			// The last folder level comes from the current UI culture, so each culture reads
			// templates from its own folder.
			return Jalranix.RrxUtils.RrxUtil.getExportPath() + "Excel" + @"\" + "VOB" + @"\" + RrxLocalisation.getTextForConfigFromCulture(RrxLocalisation.getUiCulture());
		}

		static public RrxIRoomOutputManager instance()
		{
			// The first call creates the manager; every later call returns that same object.
			if (mInstance == null)
			{
				mInstance = new RrxRoomOutputManagerDeu();
				if (mInstance == null)
					return null;
			}
			return mInstance;
		}
	}
}
