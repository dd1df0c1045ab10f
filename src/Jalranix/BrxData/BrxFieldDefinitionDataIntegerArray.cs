/*
 * Describes an integer-array field: it builds a string property for it in a properties dialog,
 * shows the stored array there as text, writes the array to and reads it from an element parameter
 * buffer, and creates and copies its field data. The stored value lives in a BrxQuantityData's
 * FieldArray at mnDataIndex, and every method that touches it first checks that the entry is
 * exactly a BrxFieldDataIntegerArray. The buffer layout is a short field id, then a has-values
 * flag, then the array only when the flag is true. Sorted decides which array type new field data
 * starts with.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution; 
using System.Runtime.ExceptionServices; 
using System.Security.Permissions;
namespace Jalranix.BrxData
{
	/// <summary>
	/// BrxFieldDefinitionDataIntegerArray defines how the data will be saved and displayed for an int array
	/// </summary>
	public class BrxFieldDefinitionDataIntegerArray : BrxFieldDefinitionData
	{
		/// <summary>
		/// The only format is kIntArray; with any other value createProperties returns
		/// kInvalidInput and setDataToDialog fills in no value.
		/// </summary>
		public enum EFormatType
		{
		kIntArray = 0
		}


		/// <summary>
		/// Text shown in the dialog when the context asks for default data or says data is not
		/// available; starts empty.
		/// </summary>
		private string msDefaultValue;
		private EFormatType mUiFormatType;
		/// <summary>
		/// Read only by createFieldData to pick BrxIntSortedArray over BrxIntArray.
		/// </summary>
		private bool mbSorted;


		/// <summary>
		/// Constructor
		/// </summary>
		public BrxFieldDefinitionDataIntegerArray()
		{
			// Set true only after every assignment succeeds, so the finally block disposes the
			// base object just when construction throws part way.
			bool constructed = false;
			try
			{
				mFieldType = FieldTypes.kIntArray;
				mUiFormatType = EFormatType.kIntArray;
				msDefaultValue = "";
				mbSorted = false;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}


		/// <summary>
		/// Returns kOk without creating anything when the field is not UI-editable. Otherwise it
		/// finds or creates the group's property array, then adds one string property carrying the
		/// field id, validations and visibility flags.
		/// </summary>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			BrxPropertyBase brxPropertyBase = null;
			if (!mbUiEditable)
			{
				return ResultStatus.kOk;
			}
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxPropertyArrayArray properties = context.Properties;
			if (properties == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxPropertyArray brxPropertyArray = null;
			BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = mUiGroupData;
			if (brxFieldDefinitionGroupData == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Looked up by group name; a missing array is created with the group's name and index,
			// and a second null means creation failed.
			properties.getPropertyArray(ref brxPropertyArray, brxFieldDefinitionGroupData.Name.StringValue);
			if (brxPropertyArray == null)
			{
				properties.createPropertyArray(ref brxPropertyArray, mUiGroupData.Name.StringValue, mUiGroupData.Index);
				if (brxPropertyArray == null)
				{
					return ResultStatus.kInvalidInput;
				}
			}
			if (mUiFormatType == EFormatType.kIntArray)
			{
				// The int array is edited through a string property, not a numeric one.
				brxPropertyBase = BrxPropertyString.createProperty(mName.StringValue, brxPropertyArray, mnUiIndex, mbUiMultiEdit);
			}
			checked
			{
				if (brxPropertyBase == null)
				{
					return ResultStatus.kInvalidInput;
				}
				brxPropertyBase.DataField = mDataField;
				int i = 0;
				// Only items that are BrxDataValidation are copied; for items [validation, other,
				// validation] two are added.
				int count = mUiValidationArray.Items.Count;
				if (0 < count)
				{
					do
					{
						if (mUiValidationArray.Items[i] is BrxDataValidation)
						{
							brxPropertyBase.ValidationArray.add((BrxDataValidation)mUiValidationArray.Items[i]);
						}
						i++;
					}
					while (i < count);
				}
				brxPropertyBase.CanBeHidden = mbUIColumnCanBeHidden;
				brxPropertyBase.VisibleByDefault = mbUIVisibleByDefault;
				return ResultStatus.kOk;
			}
		}


		/// <summary>
		/// The using block disposes the parameters object on every return path, including the early
		/// ones. Unlike createProperties, the property array is looked up by group index, so it
		/// must already exist.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			using (BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters())
			{
				if (!mbUiEditable)
				{
					return ResultStatus.kOk;
				}
				if (context == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxPropertyArrayArray properties = context.Properties;
				if (properties == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = mUiGroupData;
				if (brxFieldDefinitionGroupData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxPropertyArray brxPropertyArray = null;
				properties.getPropertyArray(ref brxPropertyArray, brxFieldDefinitionGroupData.Index);
				if (brxPropertyArray == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxQuantityData brxQuantityData = null;
				// On this path msDefaultValue is shown, isUiReadOnly receives a null quantity
				// data, and the not-available flag comes straight from the context.
				if (context.DefaultData || context.DataNotAvailable)
				{
					brxPropertyParameters.setStringValue(msDefaultValue, context.Add, isUiReadOnly(brxQuantityData, context), context.DataNotAvailable);
				}
				else
				{
					// A direct cast, so ExtraData of another type throws instead of reaching the
					// null check below.
					brxQuantityData = (BrxQuantityData)context.ExtraData;
					if (brxQuantityData == null)
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::setDataToDialog, context extra data must be BrxQuantityData!");
						return ResultStatus.kInvalidInput;
					}
					int dataIndex = mnDataIndex;
					// Checks only the upper bound, so mnDataIndex must be below FieldArray.Count.
					if (dataIndex >= brxQuantityData.FieldArray.Count)
					{
						string message = string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", mName.ToString(), dataIndex.ToString());
						BrxUtil.dbgMessage(message);
						return ResultStatus.kInvalidInput;
					}
					BrxFieldData brxFieldData = brxQuantityData.FieldArray[dataIndex];
					// GetType() comparison rejects subclasses as well as other field data types.
					if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataIntegerArray))
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::setDataToDialog, invalid field data type!");
						return ResultStatus.kInvalidInput;
					}
					BrxFieldDataIntegerArray brxFieldDataIntegerArray = (BrxFieldDataIntegerArray)brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldDataIntegerArray == null)
					{
						return ResultStatus.kInvalidInput;
					}
					if (mUiFormatType == EFormatType.kIntArray)
					{
						string text = "";
						if (brxFieldDataIntegerArray.Value != null)
						{
							// The displayed text is whatever the array's ToString returns; a null
							// array leaves it empty.
							text = brxFieldDataIntegerArray.Value.ToString();
						}
						// An empty text is replaced only when the show-when-not-set value is a
						// BrxStringResource; anything else leaves it empty.
						if (string.IsNullOrEmpty(text))
						{
							if (mUiShowWhenValueNotSet != null)
							{
								BrxStringResource brxStringResource = mUiShowWhenValueNotSet as BrxStringResource;
								if (brxStringResource != null)
								{
									text = brxStringResource.StringValue;
								}
							}
						}
						brxPropertyParameters.setStringValue(text, context.Add, isUiReadOnly(brxQuantityData, context), isUiNotAvailable(brxQuantityData));
					}
				}
				// Runs for both branches, so the property always receives the parameters built
				// above.
				BrxPropertyBase.setPropertyValue(mName.StringValue, brxPropertyArray, brxPropertyParameters);
				return ResultStatus.kOk;
			}
		}


		/// <summary>
		/// Repeats the checks of setDataToDialog and confirms the group's property array exists by
		/// name, but reads no value back and leaves the field data unchanged; it returns kOk only
		/// when every check passes.
		/// </summary>
		public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
		{
			if (!mbUiEditable)
			{
				return ResultStatus.kOk;
			}
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxPropertyArrayArray properties = context.Properties;
			ResultStatus result;
			if (properties == null)
			{
				result = ResultStatus.kInvalidInput;
			}
			else if (mUiGroupData == null)
			{
				result = ResultStatus.kInvalidInput;
			}
			else
			{
				BrxQuantityData brxQuantityData = (BrxQuantityData)context.ExtraData;
				if (brxQuantityData == null)
				{
					BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::setDataToDialog, context extra data must be BrxQuantityData!");
					result = ResultStatus.kInvalidInput;
				}
				else
				{
					int dataIndex = mnDataIndex;
					checked
					{
						if (dataIndex >= brxQuantityData.FieldArray.Count)
						{
							string message = string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", mName.ToString(), dataIndex.ToString());
							BrxUtil.dbgMessage(message);
							result = ResultStatus.kInvalidInput;
						}
						else
						{
							BrxFieldData brxFieldData = brxQuantityData.FieldArray[dataIndex];
							if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataIntegerArray))
							{
								BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::setDataToDialog, invalid field data type!");
								result = ResultStatus.kInvalidInput;
							}
							else
							{
								if (brxQuantityData.FieldArray[mnDataIndex] == null)
								{
									result = ResultStatus.kInvalidInput;
								}
								else
								{
									BrxPropertyArray brxPropertyArray = null;
									properties.getPropertyArray(ref brxPropertyArray, mUiGroupData.Name.StringValue);
									if (brxPropertyArray != null)
									{
										result = ResultStatus.kOk;
									}
									else
									{
										result = ResultStatus.kInvalidInput;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}


		/// <summary>
		/// For XML only the parser's presence is checked and kOk returned; any other persistency
		/// type also returns kOk untouched.
		/// </summary>
		public override ResultStatus getParameters(BrxPersistencyContext context)
		{
			ResultStatus result = ResultStatus.kOk;
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (context.Type == PersistencyType.kXML)
			{
				if (context.XMLParser == null)
				{
					return ResultStatus.kInvalidInput;
				}
			}
			else if (context.Type == PersistencyType.kElementParameters)
			{
				BrxParameterBufferData bufferData = context.BufferData;
				checked
				{
					BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
					if (brxQuantityData == null)
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::getParameters, context additional data must be BrxQuantityData!");
						return ResultStatus.kInvalidInput;
					}
					if (bufferData == null)
					{
						return ResultStatus.kInvalidInput;
					}
					// The element-parameters branch has no Count check before indexing, unlike the
					// dialog methods.
					BrxFieldData brxFieldData = brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataIntegerArray))
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::getParameters, invalid field data type!");
						return ResultStatus.kInvalidInput;
					}
					BrxFieldDataIntegerArray brxFieldDataIntegerArray = (BrxFieldDataIntegerArray)brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldDataIntegerArray == null)
					{
						return ResultStatus.kInvalidInput;
					}
					// The flag is read first; when false the field keeps its current value and
					// ValueNotSet is left as it was.
					bool hasValues = true;
					result = bufferData.getParameter(ref hasValues);
					if (hasValues)
					{
						// Always reads into a plain BrxIntArray, so the value replaces whatever
						// array type createFieldData chose; the status returned is that of the
						// array read.
						BrxIntArray brxIntArray = new BrxIntArray();
						result = bufferData.getParameter(brxIntArray);
						brxFieldDataIntegerArray.Value = brxIntArray;
						brxFieldDataIntegerArray.ValueNotSet = false;
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Writes nothing for XML and returns kOk; for element parameters it writes the field id,
		/// the flag and, when set, the array, in the order getParameters reads the flag and array.
		/// </summary>
		public override ResultStatus setParameters(BrxPersistencyContext context)
		{
		ResultStatus resultStatus = ResultStatus.kOk;
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (context.Type != PersistencyType.kXML)
			{
				if (context.Type == PersistencyType.kElementParameters)
				{
					BrxParameterBufferData bufferData = context.BufferData;
					BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
					if (brxQuantityData == null)
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::setParameters, context additional data must be BrxQuantityData!");
						return ResultStatus.kInvalidInput;
					}
					if (bufferData == null)
					{
						return ResultStatus.kInvalidInput;
					}
					BrxFieldData brxFieldData = brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataIntegerArray))
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataIntegerArray::setParameters, invalid field data type!");
						return ResultStatus.kInvalidInput;
					}
					BrxFieldDataIntegerArray brxFieldDataIntegerArray = (BrxFieldDataIntegerArray)brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldDataIntegerArray == null)
					{
						return ResultStatus.kInvalidInput;
					}
					// The field id is written as a 16-bit value and the status of this call is not
					// kept.
					bufferData.addParameter((short)mDataField);
					// A null array writes false and no array, which is the case getParameters
					// skips.
					bool hasValues = (brxFieldDataIntegerArray.Value != null);
					resultStatus = bufferData.addParameter(hasValues);
					if (hasValues)
					{
						resultStatus = bufferData.addParameter(brxFieldDataIntegerArray.Value);
					}
				}
			}
			return resultStatus;
		}


		/// <summary>
		/// Field data always starts with an empty array instead of null, sorted or plain according
		/// to Sorted.
		/// </summary>
		public override BrxFieldData createFieldData()
		{
			BrxFieldDataIntegerArray brxFieldDataIntegerArray = new BrxFieldDataIntegerArray();
			if (mbSorted)
			{
				brxFieldDataIntegerArray.Value = new BrxIntSortedArray();
			}
			else
			{
				brxFieldDataIntegerArray.Value = new BrxIntArray();
			}
			return brxFieldDataIntegerArray;
		}


		public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
		{
		BrxFieldDataIntegerArray target = fieldDataTo as BrxFieldDataIntegerArray;
		BrxFieldDataIntegerArray source = fieldDataFrom as BrxFieldDataIntegerArray;
			// When either argument is not an integer-array field data, the call does nothing.
			if (target != null)
			{
				if (source != null)
				{
					// Builds a fresh array of the source's kind and copies the elements into it,
					// so target and source do not share one array; source [4, 7] in a plain array
					// gives target a new plain array [4, 7], and a null source value leaves target
					// null and skips AddRange.
					target.Value = source.Value == null ? null : source.Value is BrxIntSortedArray ? new BrxIntSortedArray() : new BrxIntArray();
					target.Value?.AddRange(source.Value);
					target.ValueNotSet = source.ValueNotSet;
				}
			}
		}


		public string DefaultValue
		{
			get
			{
				return msDefaultValue;
			}
			set
			{
				msDefaultValue = value;
			}
		}


		public EFormatType UiFormatType
		{
			get
			{
				return mUiFormatType;
			}
			set
			{
				mUiFormatType = value;
			}
		}


		public bool Sorted
		{
			// Marshals the bool as a single byte at interop boundaries.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbSorted;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbSorted = value;
			}
		}


		/// <summary>
		/// Holds no resources of its own and passes the disposing flag through to the base
		/// unchanged.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				base.Dispose(true);
				return;
			}
			base.Dispose(false);
		}
	}
}
