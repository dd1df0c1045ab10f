/*
 * Describes a field whose value is an array of doubles: it builds the field's UI property, moves
 * its value to and from element parameter buffers, and creates and copies its field data. Both
 * parameter methods find their value at position mnDataIndex in the BrxQuantityData passed as the
 * context's additional data. setParameters writes the data field id as a short, a presence flag
 * and then the array if there is one. getParameters reads a presence flag and then the array, so
 * both sides must keep that order.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	public class BrxFieldDefinitionDataDoubleArray : BrxFieldDefinitionData
	{
		public enum EFormatType
		{
			kDoubleArray
		}

		/// <summary>
		/// Starts as an empty string and is only stored and returned here.
		/// </summary>
		private string msDefaultValue;

		/// <summary>
		/// Picks the kind of property createProperties builds; its single value, kDoubleArray,
		/// gives a string property.
		/// </summary>
		private EFormatType mUiFormatType;

		/// <summary>
		/// When true, createFieldData starts new field data with a BrxDoubleSortedArray instead of
		/// a plain BrxDoubleArray.
		/// </summary>
		private bool mbSorted;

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
			// Marshals the bool as a single byte for the getter's return and the setter's
			// parameter.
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
		/// The flag stays false only if a step throws, and the finally block then disposes the base
		/// before the exception leaves the constructor.
		/// </summary>
		public BrxFieldDefinitionDataDoubleArray()
		{
			bool constructed = false;
			try
			{
				mFieldType = FieldTypes.kDoubleArray;
				mUiFormatType = EFormatType.kDoubleArray;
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
		/// Returns kOk without adding anything when the field is not UI editable; every other
		/// failure gives kInvalidInput.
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
			BrxPropertyArray ppProperty = null;
			BrxFieldDefinitionGroupData mUiGroupData = this.mUiGroupData;
			if (mUiGroupData == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Looks up the group's property array by the group name and creates it at the group's
			// index if it is missing, so fields of one group share a single array.
			properties.getPropertyArray(ref ppProperty, mUiGroupData.Name.StringValue);
			if (ppProperty == null)
			{
				properties.createPropertyArray(ref ppProperty, mUiGroupData.Name.StringValue, mUiGroupData.Index);
				if (ppProperty == null)
				{
					return ResultStatus.kInvalidInput;
				}
			}
			if (mUiFormatType == EFormatType.kDoubleArray)
			{
				brxPropertyBase = BrxPropertyString.createProperty(mName.StringValue, ppProperty, mnUiIndex, mbUiMultiEdit);
			}
			if (brxPropertyBase == null)
			{
				return ResultStatus.kInvalidInput;
			}
			brxPropertyBase.DataField = mDataField;
			int i = 0;
			// Items that are not BrxDataValidation are skipped rather than reported.
			for (int count = mUiValidationArray.Items.Count; i < count; i++)
			{
				BrxDataValidation brxDataValidation = mUiValidationArray.Items[i] as BrxDataValidation;
				if (brxDataValidation != null)
				{
					brxPropertyBase.ValidationArray.add(brxDataValidation);
				}
			}
			brxPropertyBase.CanBeHidden = mbUIColumnCanBeHidden;
			brxPropertyBase.VisibleByDefault = mbUIVisibleByDefault;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// For XML the method only checks that a parser exists and returns kOk without reading
		/// anything.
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
				bool hasValues = true;
				// A direct cast, so a non-null AdditionalData of another type throws
				// InvalidCastException instead of reaching the null check.
				BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
				if (brxQuantityData == null)
				{
					BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDoubleArray::getParameters, context additional data must be BrxQuantityData!");
					return ResultStatus.kInvalidData;
				}
				if (bufferData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxFieldData brxFieldData = brxQuantityData.FieldArray[mnDataIndex];
				// The exact type must match, so a subclass of BrxFieldDataDoubleArray is reported
				// as invalid field data.
				if (brxFieldData != null && brxFieldData.GetType() == typeof(BrxFieldDataDoubleArray))
				{
					BrxFieldDataDoubleArray brxFieldDataDoubleArray = (BrxFieldDataDoubleArray)brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldDataDoubleArray == null)
					{
						return ResultStatus.kInvalidInput;
					}
					// If the flag reads false, the field keeps its current value and ValueNotSet
					// is left unchanged.
					result = bufferData.getParameter(ref hasValues);
					if (hasValues)
					{
						BrxDoubleArray brxDoubleArray = new BrxDoubleArray();
						if (brxDoubleArray == null)
						{
							return ResultStatus.kInvalidInput;
						}
						// The status of this read replaces the status of the flag read, so only
						// the last read is returned.
						result = bufferData.getParameter(brxDoubleArray);
						brxFieldDataDoubleArray.Value = brxDoubleArray;
						brxFieldDataDoubleArray.ValueNotSet = false;
					}
				}
				else
				{
					BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDoubleArray::getParameters, invalid field data type!");
					result = ResultStatus.kInvalidData;
				}
			}
			return result;
		}

		public override ResultStatus setParameters(BrxPersistencyContext context)
		{
			ResultStatus result = ResultStatus.kOk;
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Taken as a whole the condition only holds for kElementParameters; for XML and other
			// types nothing is written and kOk is returned.
			if (context.Type != PersistencyType.kXML && context.Type == PersistencyType.kElementParameters)
			{
				BrxParameterBufferData bufferData = context.BufferData;
				BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
				if (brxQuantityData == null)
				{
					BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDoubleArray::setParameters, context additional data must be BrxQuantityData!");
					return ResultStatus.kInvalidData;
				}
				if (bufferData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxFieldData brxFieldData = brxQuantityData.FieldArray[mnDataIndex];
				if (brxFieldData != null && brxFieldData.GetType() == typeof(BrxFieldDataDoubleArray))
				{
					BrxFieldDataDoubleArray brxFieldDataDoubleArray = (BrxFieldDataDoubleArray)brxQuantityData.FieldArray[mnDataIndex];
					if (brxFieldDataDoubleArray == null)
					{
						return ResultStatus.kInvalidInput;
					}
					// The status of this write is discarded; only the later writes set the result.
					bufferData.addParameter((short)mDataField);
					// A null array writes just a false flag, which getParameters reads and then
					// skips the array.
					bool hasValues = brxFieldDataDoubleArray.Value != null;
					result = bufferData.addParameter(hasValues);
					if (hasValues)
					{
						result = bufferData.addParameter(brxFieldDataDoubleArray.Value);
					}
				}
				else
				{
					BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDoubleArray::setParameters, invalid field data type!");
					result = ResultStatus.kInvalidData;
				}
			}
			return result;
		}

		/// <summary>
		/// The returned field data always holds an empty array, whose kind depends on mbSorted.
		/// </summary>
		public override BrxFieldData createFieldData()
		{
			BrxFieldDataDoubleArray brxFieldDataDoubleArray = new BrxFieldDataDoubleArray();
			if (brxFieldDataDoubleArray == null)
			{
				return null;
			}
			if (mbSorted)
			{
				brxFieldDataDoubleArray.Value = new BrxDoubleSortedArray();
			}
			else
			{
				brxFieldDataDoubleArray.Value = new BrxDoubleArray();
			}
			if (brxFieldDataDoubleArray.Value == null)
			{
				return brxFieldDataDoubleArray;
			}
			return brxFieldDataDoubleArray;
		}

		public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
		{
			BrxFieldDataDoubleArray target = fieldDataTo as BrxFieldDataDoubleArray;
			BrxFieldDataDoubleArray source = fieldDataFrom as BrxFieldDataDoubleArray;
			if (target != null && source != null)
			{
				// The target gets its own array of the source's kind, so edits through either
				// field are not seen by the other.
				target.Value = source.Value == null ? null : source.Value is BrxDoubleSortedArray ? new BrxDoubleSortedArray() : new BrxDoubleArray();
				target.Value?.AddRange(source.Value);
				// Carries over whether the source value was ever set, along with the copied items.
				target.ValueNotSet = source.ValueNotSet;
			}
		}

		/// <summary>
		/// Has no resources of its own, so both paths only pass the disposing flag on to the base
		/// class.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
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
