/*
 * Connects a field whose value is an array of element ids to a properties dialog and to
 * element-parameter persistence. createFieldData makes the matching data object and copyFieldData
 * copies one into another. createProperties registers a string property in the field's UI group,
 * then setDataToDialog fills it with the formatted ids, the default array or a not-set
 * placeholder, while getDataFromDialog reads nothing back. getParameters and setParameters move
 * the ids between a parameter buffer and the field at mnDataIndex of a BrxQuantityData, and for
 * XML they only check their input. All methods work from the base definition's fields such as
 * mName, mnDataIndex and the UI flags.
 */
using System;

using Jalranix.BrxUtils;
using Jalranix.BrxParameters;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	/////////////////////////////////////////////////////////////////////
	/// Class BrxFieldDefinitionDataElementIdArray
	/// Element Id array field value definition
	/////////////////////////////////////////////////////////////////////
	public class BrxFieldDefinitionDataElementIdArray : BrxFieldDefinitionData
	{
		/// <summary>
		/// Created once and owned by this definition; setDataToDialog shows it when the context
		/// asks for default data or says data is not available, and Dispose releases it.
		/// </summary>
		readonly BrxElementIdArray mDefaultValue = new BrxElementIdArray(); // Default value of the field
		
		/// <summary>
		/// Read-only property returning the same instance, so callers fill the default in place
		/// rather than replace it.
		/// </summary>
		public BrxElementIdArray DefaultValue
		{
			get { return mDefaultValue; }
		}

#region Destructor

		/// <summary>
		/// When disposing, the finally block disposes the default array even if the base Dispose
		/// throws; the finalizer path (false) touches no managed member.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					((IDisposable)this.mDefaultValue).Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

#endregion

		/// <summary>
		/// Pairs this definition with BrxFieldDataElementIdArray, the only data type the other
		/// methods here accept.
		/// </summary>
		public override BrxFieldData createFieldData()
		{
			return new BrxFieldDataElementIdArray();
		}

		/// <summary>
		/// The context is not used; if either object is not the element-id-array type, nothing is
		/// copied and no error is reported. The ids are copied into the target's own array with
		/// copyFrom, not shared, and then the not-set flag is mirrored.
		/// </summary>
		public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
		{
			BrxFieldDataElementIdArray target = fieldDataTo as BrxFieldDataElementIdArray;
			BrxFieldDataElementIdArray source = fieldDataFrom as BrxFieldDataElementIdArray;
			if (target == null || source == null)
			{
				return;
			}
			target.Value.copyFrom(source.Value);
			target.ValueNotSet = source.ValueNotSet;
		}

		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			ResultStatus result;
			// A field that is not UI-editable gets no property, and the call still reports
			// success.
			if (!this.mbUiEditable)
			{
				result = ResultStatus.kOk;
			}
			else
			{
				if (context == null)
				{
					result = ResultStatus.kInvalidInput;
				}
				else
				{
					BrxPropertyArrayArray properties = context.Properties;
					if (properties == null)
					{
						result = ResultStatus.kInvalidInput;
					}
					else
					{
						BrxPropertyArray brxPropertyArray = null;
						BrxFieldDefinitionGroupData uiGroupData = this.mUiGroupData;
						if (uiGroupData == null)
						{
							result = ResultStatus.kInvalidInput;
						}
						else
						{
							// Looks the group up by name and creates it with its name and index if
							// absent; setDataToDialog later finds the group by index, so both must
							// refer to the same group.
							properties.getPropertyArray(ref brxPropertyArray, uiGroupData.Name.StringValue);
							if (brxPropertyArray == null)
							{
								properties.createPropertyArray(ref brxPropertyArray, this.mUiGroupData.Name.StringValue, this.mUiGroupData.Index);
								if (brxPropertyArray == null)
								{
									result = ResultStatus.kInvalidInput;
									return result;
								}
							}
							// The ids are shown as one string property named after the field,
							// placed at mnUiIndex within the group.
							BrxPropertyString brxPropertyString = BrxPropertyString.createProperty(this.mName.StringValue, brxPropertyArray, this.mnUiIndex, this.mbUiMultiEdit);
							if (brxPropertyString == null)
							{
								result = ResultStatus.kInvalidInput;
							}
							else
							{
								brxPropertyString.DataField = this.mDataField;
								int i = 0;
								// Only entries that are BrxDataValidation are attached to the
								// property; any other item is skipped.
								int count = this.mUiValidationArray.Items.Count;
								while (i < count)
								{
									BrxDataValidation brxDataValidation = this.mUiValidationArray.Items[i] as BrxDataValidation;
									if (brxDataValidation != null)
									{
										brxPropertyString.ValidationArray.add(brxDataValidation);
									}
									i++;
								}
								brxPropertyString.CanBeHidden = this.mbUIColumnCanBeHidden;
								brxPropertyString.VisibleByDefault = this.mbUIVisibleByDefault;
								result = ResultStatus.kOk;
							}
						}
					}
				}
			}
			return result;
		}

		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			ResultStatus result;
			// The using block disposes the parameters object on every return path, including the
			// early error returns.
			using (BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters())
			{
				if (!this.mbUiEditable)
				{
					result = ResultStatus.kOk;
				}
				else
				{
					if (context == null)
					{
						result = ResultStatus.kInvalidInput;
					}
					else
					{
						BrxPropertyArrayArray properties = context.Properties;
						if (properties == null)
						{
							result = ResultStatus.kInvalidInput;
						}
						else
						{
							BrxPropertyArray brxPropertyArray = null;
							BrxFieldDefinitionGroupData uiGroupData = this.mUiGroupData;
							if (uiGroupData == null)
							{
								result = ResultStatus.kInvalidInput;
							}
							else
							{
								// Found by group index; if createProperties has not created the
								// group yet, this returns kInvalidInput.
								properties.getPropertyArray(ref brxPropertyArray, uiGroupData.Index);
								if (brxPropertyArray == null)
								{
									result = ResultStatus.kInvalidInput;
								}
								else
								{
									BrxElementIdArray brxElementIdArray;
									BrxQuantityData brxQuantityData;
									BrxFieldDataElementIdArray brxFieldDataElementIdArray;
									// In default or not-available mode the default array is shown
									// and no quantity data is needed for the value.
									if (context.DefaultData || context.DataNotAvailable)
									{
										brxElementIdArray = this.mDefaultValue;
									}
									else
									{
										brxQuantityData = context.ExtraData as BrxQuantityData;
										if (brxQuantityData == null)
										{
											BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementIdArray::setDataToDialog, context extra data must be BrxQuantityData!");
											result = ResultStatus.kInvalidData;
											return result;
										}
										int dataIndex = this.mnDataIndex;
										// An index at or past the field count means the quantity
										// has no such field, so the call reports kInvalidData.
										if (dataIndex >= brxQuantityData.FieldArray.Count)
										{
											BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", this.mName.ToString(), dataIndex.ToString()));
											result = ResultStatus.kInvalidData;
											return result;
										}
										BrxFieldData brxFieldData = brxQuantityData.FieldArray[dataIndex];
										// Exact type comparison, so a subclass of
										// BrxFieldDataElementIdArray is rejected here.
										if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataElementIdArray))
										{
											BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementIdArray::setDataToDialog, invalid field data type!");
											result = ResultStatus.kInvalidData;
											return result;
										}
										brxFieldDataElementIdArray = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataElementIdArray;
										if (brxFieldDataElementIdArray == null)
										{
											result = ResultStatus.kInvalidInput;
											return result;
										}
										brxElementIdArray = brxFieldDataElementIdArray.Value;
									}
									if (brxElementIdArray == null)
									{
										result = ResultStatus.kInvalidInput;
										return result;
									}
									string strData = BrxUtil.convertElementIdArrayToFormatedString(brxElementIdArray);
									// The field data is fetched again even in default mode, so a
									// placeholder can still apply: with DefaultData set and
									// ExtraData whose field has ValueNotSet true, the placeholder
									// is shown instead of the default string.
									brxQuantityData = context.ExtraData as BrxQuantityData;
									brxFieldDataElementIdArray = null;
									if (brxQuantityData != null && this.mnDataIndex < brxQuantityData.FieldArray.Count)
									{
										brxFieldDataElementIdArray = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataElementIdArray;
									}
									// A missing field object is tolerated only in default or
									// not-available mode; otherwise it is an error.
									if (brxFieldDataElementIdArray == null && !(context.DefaultData || context.DataNotAvailable))
									{
										result = ResultStatus.kInvalidInput;
										return result;
									}
									object defaultValue;
									// A not-set value with a configured placeholder shows the
									// placeholder: a string resource as its text, any other object
									// as it is, and the parameters are flagged
									// kInitialValueNotSet.
									if (brxFieldDataElementIdArray != null && brxFieldDataElementIdArray.ValueNotSet && (defaultValue = this.mUiShowWhenValueNotSet) != null)
									{
										BrxStringResource brxStringResource = defaultValue as BrxStringResource;
										if (brxStringResource != null)
										{
											brxPropertyParameters.setValue(brxStringResource.StringValue, context.Add, isUiReadOnly(brxQuantityData, context), context.DataNotAvailable, null);
										}
										else
										{
											brxPropertyParameters.setValue(defaultValue, context.Add, isUiReadOnly(brxQuantityData, context), context.DataNotAvailable, null);
										}
										brxPropertyParameters[PropertyParametersStatus.kInitialValueNotSet] = true;
									}
									else
									{
										// Otherwise the formatted ids are shown, marked null when
										// data is unavailable or the quantity reports this field's
										// UI as not available.
										bool isNull = context.DataNotAvailable || (brxQuantityData != null && isUiNotAvailable(brxQuantityData));
										brxPropertyParameters.setStringValue(strData, context.Add, isUiReadOnly(brxQuantityData, context), isNull);
									}
									// Writes the prepared value into the property named after the
									// field inside the group found above.
									BrxPropertyBase.setPropertyValue(this.mName.StringValue, brxPropertyArray, brxPropertyParameters);
									result = ResultStatus.kOk;
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
		{
			// Edits in the dialog are not read back into field data; this always returns kOk.
			return ResultStatus.kOk;
		}

		public override ResultStatus getParameters(BrxPersistencyContext context)
		{
			ResultStatus result = ResultStatus.kOk;
			if (context == null)
			{
				result = ResultStatus.kInvalidInput;
			}
			else
			{
				// For XML only the parser's presence is checked; no value is read.
				if (context.Type == PersistencyType.kXML)
				{
					if (context.XMLParser == null)
					{
						result = ResultStatus.kInvalidInput;
						return result;
					}
				}
				else if (context.Type == PersistencyType.kElementParameters)
				{
					BrxParameterBufferData bufferData = context.BufferData;
					// A direct cast: a non-null AdditionalData of another type throws
					// InvalidCastException, while null passes the cast and is reported below.
					BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
					if (brxQuantityData == null)
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementIdArray::getParameters, context additional data must be BrxQuantityData!");
						result = ResultStatus.kInvalidData;
						return result;
					}
					if (bufferData == null)
					{
						result = ResultStatus.kInvalidInput;
						return result;
					}
					BrxFieldData brxFieldData = brxQuantityData.FieldArray[this.mnDataIndex];
					if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataElementIdArray))
					{
						BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementIdArray::getParameters, invalid field data type!");
						result = ResultStatus.kInvalidData;
						return result;
					}
					BrxFieldDataElementIdArray brxFieldDataElementIdArray = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataElementIdArray;
					if (brxFieldDataElementIdArray == null)
					{
						result = ResultStatus.kInvalidInput;
						return result;
					}
					// Reads the ids from the context into the field's existing array; ValueNotSet
					// is cleared only when at least one id was read, so an empty result keeps the
					// field marked not set. The status from the read is returned.
					result = brxFieldDataElementIdArray.Value.getParameters(context);
					if (brxFieldDataElementIdArray.Value.Count > 0)
					{
						brxFieldDataElementIdArray.ValueNotSet = false;
					}
				}
			}
			return result;
		}

		public override ResultStatus setParameters(BrxPersistencyContext context)
		{
			ResultStatus result = ResultStatus.kOk;
			if (context == null)
			{
				result = ResultStatus.kInvalidInput;
			}
			else
			{
				// For XML nothing is written and the result stays kOk.
				if (context.Type != PersistencyType.kXML)
				{
					if (context.Type == PersistencyType.kElementParameters)
					{
						BrxParameterBufferData bufferData = context.BufferData;
						BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
						if (brxQuantityData == null)
						{
							BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementIdArray::setParameters, context additional data must be BrxQuantityData!");
							result = ResultStatus.kInvalidData;
							return result;
						}
						if (bufferData == null)
						{
							result = ResultStatus.kInvalidInput;
							return result;
						}
						BrxFieldData brxFieldData = brxQuantityData.FieldArray[this.mnDataIndex];
						if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataElementIdArray))
						{
							BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementIdArray::setParameters, invalid field data type!");
							result = ResultStatus.kInvalidData;
							return result;
						}
						BrxFieldDataElementIdArray brxFieldDataElementIdArray = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataElementIdArray;
						if (brxFieldDataElementIdArray == null)
						{
							result = ResultStatus.kInvalidInput;
							return result;
						}
						// The data field id is written as a short ahead of the array, so whatever
						// reads the buffer sees the tag before the ids.
						bufferData.addParameter((short)this.mDataField);
						// With no array on the field, an empty temporary one is written so the
						// buffer still holds an array entry after the tag; it is disposed when the
						// using block ends.
						if (brxFieldDataElementIdArray.Value == null)
						{
							using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
							{
								result = brxElementIdArray.setParameters(context);
								return result;
							}
						}
						result = brxFieldDataElementIdArray.Value.setParameters(context);
					}
				}
			}
			return result;
		}
	}
}
