/*
 * Turns a ResultStatus into the localized text of a task dialog. A caller creates an instance,
 * optionally sets UnitType, then calls toString with the status. For out-of-range results it also
 * passes the bounds and range type. It then reads Title, MainInstruction, ContentText and
 * DetailText. Every string comes from the kBaseUi resource manager, and the two protected helpers
 * build the range and unit wording for the out-of-range and wrong-unit cases. Each call rewrites
 * all four text fields, so one instance can be reused for several statuses.
 */
using System;


using RrxEnums = Jalranix.RrxEnums;
using RrxDataMgrs = Jalranix.RrxDataManagers;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
	/// <summary>
	/// Maps a ResultStatus to the title, instruction and content text of a task dialog.
	/// </summary>
	public class RrxTaskDlgResult
	{
		/// <summary>
		/// Nothing is returned; the result is left in the four text properties, first as defaults
		/// and then as per-status overrides. minVal, maxVal and rangeType are read only for
		/// kOutOfRange. For example, kOutOfRange with bounds 0 and 10 and kLeftClosedRightClosed
		/// sets ContentText to the closed-range resource formatted with 0 and 10.
		/// </summary>
		public void toString(RrxEnums.ResultStatus status, Object minVal, Object maxVal, RrxEnums.ValidationRangeType rangeType)
		{
			// Looked up on each call for the executing assembly, so the keys below resolve against
			// that assembly's kBaseUi resources.
			RrxDataMgrs.RrxResourceManager resMgr = RrxDataMgrs.RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kBaseUi, System.Reflection.Assembly.GetExecutingAssembly());

			// These defaults remain for any status not handled by the switch, including kSuccess.
			this.msTitle = resMgr.getString("TaskDialog_Error_Title");
			this.msMainInstruction = "";
			this.msContentText = resMgr.getString("TaskDialog_Error_Content");
			// No case below assigns DetailText, so after toString it is always empty.
			this.msDetailText = "";
			// The cases assign through the properties, whose setters write the same fields as the
			// defaults above. Each handled status therefore replaces the title, instruction and
			// content together.
			switch (status)
			{
				case RrxEnums.ResultStatus.kInvalidInput:
				{
					this.Title = resMgr.getString("TaskDialog_InvalidValue_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_InvalidValue_Instr");
					this.ContentText = resMgr.getString("TaskDialog_InvalidValue_Content");
					break;
				}
				case RrxEnums.ResultStatus.kFail:
					this.Title = resMgr.getString("TaskDialog_Fail_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_Fail_Instr");
					this.ContentText = resMgr.getString("TaskDialog_Fail_Content");
					break;
				case RrxEnums.ResultStatus.kConversionFailed:
					this.Title = resMgr.getString("TaskDialog_ConversionFailed_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_ConversionFailed_Instr");
					this.ContentText = resMgr.getString("TaskDialog_ConversionFailed_Content");
					break;
				case RrxEnums.ResultStatus.kConvertWrongUnitType:
					this.Title = resMgr.getString("TaskDialog_ConvertWrongUnit_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_ConvertWrongUnit_Instr");
					// The content resource takes the unit name as {0}. A unit other than length,
					// area or volume inserts an empty string there.
					string temp = resMgr.getString("TaskDialog_ConvertWrongUnit_Content");
					// The unit name comes from UnitType, which must be set before calling;
					// otherwise the field's default value is used.
					this.ContentText = string.Format(temp, getStringFromUnitType(mUnitType));
					break;
				case RrxEnums.ResultStatus.kOutOfRange:
				{
					this.Title = resMgr.getString("TaskDialog_OutOfRange_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_OutOfRange_Instr");
					// The content lists the allowed bounds, formatted according to the range type.
					this.ContentText = getStringForRange(minVal, maxVal, rangeType);
					break;
				}
				case RrxEnums.ResultStatus.kAlreadyInList:
				{
					this.Title = resMgr.getString("TaskDialog_TypeDuplicate_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_TypeDuplicate_Instr");	
					this.ContentText = resMgr.getString("TaskDialog_TypeDuplicate_Content");
					break;
				}
				case RrxEnums.ResultStatus.kNotNumeric:
					this.Title = resMgr.getString("TaskDialog_NotNumeric_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_NotNumeric_Instr");
					this.ContentText = resMgr.getString("TaskDialog_NotNumeric_Content");
					break;
				case RrxEnums.ResultStatus.kNotInteger:
				{
					this.Title = resMgr.getString("TaskDialog_NotInteger_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_NotInteger_Instr");
					this.ContentText = resMgr.getString("TaskDialog_NotInteger_Content");
					break;
				}
				case RrxEnums.ResultStatus.kNotAlphaNumeric:
					this.Title = resMgr.getString("TaskDialog_NotAlphaNumeric_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_NotAlphaNumeric_Instr");
					this.ContentText = resMgr.getString("TaskDialog_NotAlphaNumeric_Content");
					break;
				case RrxEnums.ResultStatus.kEmptyString:
				{
					this.Title = resMgr.getString("TaskDialog_EmptyString_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_EmptyString_Instr");
					this.ContentText = resMgr.getString("TaskDialog_EmptyString_Content");
					break;
				}
				case RrxEnums.ResultStatus.kContainsSpecialChars:
				{
					this.Title = resMgr.getString("TaskDialog_SpecialChars_Title");
					this.MainInstruction = resMgr.getString("TaskDialog_SpecialChars_Instr");
					// The content is cleared so the default placeholder text is not shown for this
					// status.
					this.ContentText = "";
					break;
				}
			}
		}

		//////////////////////////////////////////////////////////////////////
		//						protected members implementation			//
		//////////////////////////////////////////////////////////////////////

		protected string getStringForRange(Object minVal, Object maxVal, RrxEnums.ValidationRangeType rangeType)
		{
			string sTemp;
			// This is the same module and assembly lookup that toString uses, so range wording and
			// dialog titles come from one resource set.
			RrxDataMgrs.RrxResourceManager resMgr = RrxDataMgrs.RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kBaseUi, System.Reflection.Assembly.GetExecutingAssembly());
			if (RrxEnums.ValidationRangeType.kLeftClosedRightClosed == rangeType)
			{
				sTemp = resMgr.getString("ERROR_NotInRange_LeftClosedRightClosed");
			}
			else if (RrxEnums.ValidationRangeType.kLeftClosedRightOpened == rangeType)
			{
				sTemp = resMgr.getString("ERROR_NotInRange_LeftClosedRightOpened");	
			}
			else if (RrxEnums.ValidationRangeType.kLeftOpenedRightClosed == rangeType)
			{
				sTemp = resMgr.getString("ERROR_NotInRange_LeftOpenedRightClosed");	
			}
			else if (RrxEnums.ValidationRangeType.kLeftOpenedRightOpened == rangeType)
			{
				sTemp = resMgr.getString("ERROR_NotInRange_LeftOpenedRightOpened");
			}
			else
			{
				// Any range type outside the four open and closed combinations lands here,
				// including kDontCare. string.Format renders a null bound as empty text.
				sTemp = resMgr.getString("ERROR_NotInRange");
			}
			// The resource string is expected to use {0} for the minimum and {1} for the maximum.
			return string.Format(sTemp, minVal, maxVal);
		}

		/// <summary>
		/// Builds the unit name inserted into the wrong-unit message, choosing a resource key by
		/// comparing against three enum members in turn.
		/// </summary>
		protected string getStringFromUnitType(RrxEnums.Units type)
		{
			string strUnit;
			RrxDataMgrs.RrxResourceManager resMgr = RrxDataMgrs.RrxResourceManagerProvider.getResourceManager(RrxEnums.Modules.kBaseUi, System.Reflection.Assembly.GetExecutingAssembly());

			// Any unit other than length, area or volume yields an empty string.
			strUnit = "";
			if (RrxEnums.Units.kLength == type)
			{
				strUnit = resMgr.getString("UnitType_Length");
			}
			else if (RrxEnums.Units.kArea == type)
			{
				strUnit = resMgr.getString("UnitType_Area");
			}
			else if (RrxEnums.Units.kVolume == type)
			{
				strUnit = resMgr.getString("UnitType_Volume");
			}
			return strUnit;
		}

		private string msTitle;
		private string msMainInstruction;
		private string msContentText;
		private string msDetailText;
		/// <summary>
		/// Read only by the kConvertWrongUnitType case of toString. Until UnitType is set it holds
		/// the enum's zero value.
		/// </summary>
		private RrxEnums.Units mUnitType;

		/// <summary>
		/// Title, MainInstruction, ContentText and DetailText are plain field accessors with no
		/// validation. A caller may overwrite them after toString, for example to fill DetailText
		/// before showing the dialog.
		/// </summary>
		public string Title
		{
			get {
				return msTitle;
			}
			set {
				msTitle = value;
			}
		}
		public string MainInstruction
		{
			get {
				return msMainInstruction;
			}
			set {
				msMainInstruction = value;
			}
		}
		public string ContentText
		{
			get {
				return msContentText;
			}
			set {
				msContentText = value;
			}
		}
		public string DetailText
		{
			get {
				return msDetailText;
			}
			set {
				msDetailText = value;
			}
		}
		/// <summary>
		/// Setting this after toString has no effect on text already built. It must be set before
		/// the call that uses kConvertWrongUnitType.
		/// </summary>
		public RrxEnums.Units UnitType
		{
			get {
				return mUnitType;
			}
			set {
				mUnitType = value;
			}
		}
	}
}
