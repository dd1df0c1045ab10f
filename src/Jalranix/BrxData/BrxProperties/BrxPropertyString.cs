/*
 * A property whose value is a string: it checks edits against the validation array, pushes string
 * values to its control, compares and filters strings, and reads current values back for callers.
 * validate runs the validation rules first and restores the control to the current value when they
 * fail. It hands the text to the base only when it differs from the current one. connectToControl
 * binds through the base and then shows the current value, and the static helpers find or create
 * the property by name in a BrxPropertyArray and read its value.
 */
using System;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData.BrxProperties
{
	public class BrxPropertyString : BrxPropertyBase
	{
		private void releaseResources()
		{
		}

		public override ResultStatus validate(object value, BrxPropertiesContext context)
		{
			string text = value as string;
			BrxPropertyValue propertyValue = base.Value;
			// The value check comes before the input check, so a missing value reports
			// kNullReference whatever is passed.
			if (propertyValue == null)
			{
				return ResultStatus.kNullReference;
			}
			if (text == null)
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			ResultStatus resultStatus;
			string currentText;
			object converted = null;
			// A rejected text sends the stored current value back to the control, so it stops
			// showing the rejected input.
			resultStatus = mValidationArray.validate(text, this, context, ref converted);
			if (resultStatus != 0)
			{
				setValueToControl(propertyValue.ValueCurrent, context);
				GC.KeepAlive(this);
				return resultStatus;
			}
			currentText = propertyValue.ValueCurrent as string;
			// A current value that is not a string is reported as kParameterNotInitialized rather
			// than compared.
			if (currentText == null)
			{
				GC.KeepAlive(this);
				return ResultStatus.kParameterNotInitialized;
			}
			// Text equal to the current value under a culture-sensitive compare returns kOk
			// without calling the base, so the base sees only real changes.
			if (currentText.CompareTo(text) != 0)
			{
				resultStatus = base.validate(text, context);
				if (resultStatus != 0)
				{
					return resultStatus;
				}
			}
			return ResultStatus.kOk;
		}

		public override ResultStatus getFilterOperators(ref BrxIntArray filterOps)
		{
			BrxIntArray brxIntArray = filterOps;
			if (brxIntArray == null)
			{
				return ResultStatus.kNullReference;
			}
			// Replaces the caller's list contents with the four codes 0 to 3; a null list gives
			// kNullReference instead.
			brxIntArray.Clear();
			filterOps.Add(0);
			filterOps.Add(1);
			filterOps.Add(2);
			filterOps.Add(3);
			GC.KeepAlive(this);
			return ResultStatus.kOk;
		}

		public override ResultStatus isValueFilteredOut(object value, string filter, FilterOperator filterOperator)
		{
			if (value == null)
			{
				return ResultStatus.kNullReference;
			}
			if (filter == null)
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			// A non-string value is treated like a null one.
			if (!(value is string strA))
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			// kEquals and kDiffers compare case-sensitively in the current culture, while
			// kContains and kDoesNotContain ignore case. Example: value "Alpha" with filter
			// "alpha" is filtered out by kEquals but kept by kContains.
			if (filterOperator == FilterOperator.kEquals)
			{
				if (string.Compare(strA, filter) == 0)
				{
					GC.KeepAlive(this);
					return ResultStatus.kDoNotFilterOut;
				}
				return ResultStatus.kFilterOut;
			}
			if (filterOperator == FilterOperator.kDiffers)
			{
				if (string.Compare(strA, filter) != 0)
				{
					GC.KeepAlive(this);
					return ResultStatus.kDoNotFilterOut;
				}
				return ResultStatus.kFilterOut;
			}
			if (filterOperator == FilterOperator.kContains)
			{
				if (strA.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
				{
					GC.KeepAlive(this);
					return ResultStatus.kDoNotFilterOut;
				}
				return ResultStatus.kFilterOut;
			}
			if (filterOperator == FilterOperator.kDoesNotContain)
			{
				if (strA.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) < 0)
				{
					GC.KeepAlive(this);
					return ResultStatus.kDoNotFilterOut;
				}
				return ResultStatus.kFilterOut;
			}
			// Any other operator keeps the value.
			return ResultStatus.kDoNotFilterOut;
		}

		public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
		{
			// The base connection runs first, but a missing value reports kNullReference even if
			// the base failed; only after that is the base's failure returned.
			ResultStatus result = base.connectToControl(control, context);
			BrxPropertyValue value = base.Value;
			if (value == null)
			{
				return ResultStatus.kNullReference;
			}
			if (result != 0)
			{
				return result;
			}
			ResultStatus status = setValueToControl(value.ValueCurrent, context);
			GC.KeepAlive(this);
			return status;
		}

		public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
		{
			// Null and non-string values are rejected before reaching the base.
			if (!(value is string text))
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			return base.setValueToControl(text, context);
		}

		public override int compareValues(object data1, object data2, BrxPropertiesContext context)
		{
			// A non-string first value sorts as -1. A non-string second value becomes null, which
			// every string sorts after, giving 1.
			if (!(data1 is string text))
			{
				GC.KeepAlive(this);
				return -1;
			}
			string otherText = data2 as string;
			int result = text.CompareTo(otherText);
			GC.KeepAlive(this);
			return result;
		}

		public static BrxPropertyString createProperty(string name, BrxPropertyArray properties, int index, bool multiEdit)
		{
			if (name == null)
			{
				return null;
			}
			if (properties == null)
			{
				return null;
			}
			// An existing string property under this name is returned unchanged, so index and
			// multiEdit apply only to a newly created one.
			if (!(properties.get(name) is BrxPropertyString brxPropertyString))
			{
				brxPropertyString = new BrxPropertyString();
				if (brxPropertyString == null)
				{
					return null;
				}
				brxPropertyString.msName = name;
				brxPropertyString.mnIndex = index;
				brxPropertyString.msControlName = name;
				brxPropertyString.mbMultiEdit = multiEdit;
				properties.add(brxPropertyString);
			}
			return brxPropertyString;
		}

		public static ResultStatus getPropertyValue(ref string value, string name, BrxPropertyArray properties)
		{
			if (name == null)
			{
				return ResultStatus.kNullReference;
			}
			if (properties == null)
			{
				return ResultStatus.kNullReference;
			}
			if (!(properties.get(name) is BrxPropertyString brxPropertyString))
			{
				return ResultStatus.kNullReference;
			}
			// The caller's string is written only when the value is modified or has ResetOverride;
			// otherwise it is left as is and kNotModified is returned. A non-string current value
			// writes null and gives kParameterNotInitialized.
			if (brxPropertyString.Value != null && (brxPropertyString.Value[PropertyStatus.kModified] || brxPropertyString.Value.ResetOverride))
			{
				string text = (value = brxPropertyString.Value.ValueCurrent as string);
				return (!(text == null)) ? ResultStatus.kOk : ResultStatus.kParameterNotInitialized;
			}
			return ResultStatus.kNotModified;
		}

		public ResultStatus getMaxIndex(string matchStr, ref int maxIndex)
		{
			int count = mValues.size();
			int i = 0;
			ResultStatus result = ResultStatus.kOk;
			if (matchStr == null)
			{
				GC.KeepAlive(this);
				return ResultStatus.kNullReference;
			}
			// maxIndex starts at 0, and each string current value in mValues is passed to
			// BrxUtilDb.getMaxIndex with the same ref, so every call sees the previous call's
			// result. The returned status is that of the last string value examined, or kOk when
			// there is none.
			maxIndex = 0;
			if (0 < count)
			{
				do
				{
					if (mValues.getAt(i) is BrxPropertyValue brxPropertyValue && brxPropertyValue.ValueCurrent is string text)
					{
						result = BrxUtilDb.getMaxIndex(text, matchStr, ref maxIndex);
					}
					i++;
				}
				while (i < count);
			}
			GC.KeepAlive(this);
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
