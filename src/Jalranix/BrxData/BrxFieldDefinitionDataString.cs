/*
 * Describes one string-typed field: it builds the field's property in a properties dialog, moves
 * the field's value between a BrxQuantityData record and that property, and writes or reads the
 * value in element parameter buffers. createProperties makes the property inside its group's
 * property array. setDataToDialog later fills that property from the quantity data, or from the
 * default value. getDataFromDialog reads it back and records the field as modified.
 * createProperties has to run first, since the other two look the property up by group and name
 * and return kFail when it is absent. Every data path uses the same mnDataIndex slot of
 * quantityData.FieldArray, while mDataField identifies the field in ModifiedFields and in the
 * parameter buffer.
 */
using System;
using System.Windows.Forms;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Definition of String type field data. This Field definition can create a lot of properties in 
    /// the Properties Dialog, all of these properties correspond to the same field, but they are
    /// created with different formats. That means that there are different formats to input the same string. 
    /// The available formats are: Regular String and Tree.
    /// </summary>
    public class BrxFieldDefinitionDataString : BrxFieldDefinitionData
    {
        /// <summary>
        /// Possible formats of the Properties to be created.
        /// </summary>
        public enum EFormatType
        {
            /// <summary>
            /// The constructor sets this value. createProperties builds a BrxPropertyString for it.
            /// </summary>
            kString = 0,	// Regular BrxPropertyString
            /// <summary>
            /// createProperties builds a BrxPropertyTreeGrid for this value.
            /// </summary>
            kTree = 1,
            /// <summary>
            /// This member and every member below it have no case in the createProperties switch,
            /// so choosing any of them leaves prop null and createProperties returns kFail.
            /// </summary>
            kAlfanumeric,
            kElement,
            kEllipsis,
            kExternalLink,
            kFormatOutdated,
            kFormatReadOnlyTextBox,
            kFormatTypeIcon,
            kHyperlink,
            kInternal,
            kLabel,
            kLocal,
            kNameAndIdFormat,
            kNone,
            kNumber,
            kResource,
            kTrimSerial,
            kUrl		// BrxPropertyTreeGrid
        }

        /// <summary>
        /// Read only by the switch in createProperties, so changing it through UiFormatType affects
        /// only properties created afterwards.
        /// </summary>
        private EFormatType mUiFormatType;        // Format of the properties to be created
        /// <summary>
        /// Shown by setDataToDialog only in its default-data or data-not-available branch. The
        /// constructor starts it empty.
        /// </summary>
        private string msDefaultValue;
        //--------------------------------------------------------------------------
        /// <summary>
        /// Sets the default values.
        /// </summary>
        public BrxFieldDefinitionDataString()
        {
            // Fixes this definition's field type as string, whatever format is later chosen for
            // its property.
            mFieldType = BrxEnums.FieldTypes.kString;
            mUiFormatType = EFormatType.kString;
            msDefaultValue = "";
        }
        //------------------------------------------------------------------------------
        private void destroy()
        {
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Create properties of the specified format and fill in validation lists and other properties.
        /// Adds the properties to the master collection in the BrxPropertiesContext object
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Status of creation</returns>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            // A field that is not editable in the UI gets no property and reports success.
            // setDataToDialog and getDataFromDialog have the same guard, so they never look for a
            // property that was not built.
            if (!mbUiEditable)
                return ResultStatus.kOk;

            if ( null == context )
                return ResultStatus.kFail;

            BrxPropertyArrayArray propAry = context.Properties;
            if ( null == propAry )
                return ResultStatus.kFail;

            if ( null == mUiGroupData )
                return ResultStatus.kFail;

            BrxPropertyArray propArrayGroup = null;
            // Groups are found by name here. The group's array is created with its Index only when
            // the lookup fails, so the first field of a group creates it and later fields of that
            // group reuse it.
            propAry.getPropertyArray( ref propArrayGroup, mUiGroupData.Name.StringValue );
            if(null == propArrayGroup)
            {
                propAry.createPropertyArray( ref propArrayGroup, mUiGroupData.Name.StringValue, mUiGroupData.Index );
                if ( null == propArrayGroup)
                    return ResultStatus.kFail;
            }

            BrxPropertyBase prop = null;
            // The property class depends only on mUiFormatType. Both factories get the field name,
            // the group array, the UI index and the multi-edit flag.
            switch (mUiFormatType)
            {
                case EFormatType.kString:
                    prop = BrxPropertyString.createProperty( mName.StringValue, propArrayGroup, mnUiIndex, mbUiMultiEdit );
                    break;
                case EFormatType.kTree:
                    prop = BrxPropertyTreeGrid.createProperty( mName.StringValue, propArrayGroup, mnUiIndex, mbUiMultiEdit );
                    break;
            }
            // Null here means either an unhandled format value or a factory that could not create
            // the property.
            if (null == prop )
                return ResultStatus.kFail;

            // Links the property back to this field's identifier.
            prop.DataField = mDataField;

            // Copies every configured validation onto the new property. Items that are not
            // BrxDataValidation are skipped without an error.
            for (int i = 0; i < mUiValidationArray.Items.Count; i++)
            {
                BrxDataValidation dataValidation = mUiValidationArray.Items[i] as BrxDataValidation;
                if (null != dataValidation)
                {
                    prop.ValidationArray.add( dataValidation );
                }
            }

            // Column visibility options are copied last, and only when the property was created.
            prop.CanBeHidden = mbUIColumnCanBeHidden;
            prop.VisibleByDefault = mbUIVisibleByDefault;

            return ResultStatus.kOk;
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Sets the data to the Property created.
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Status of the operation.</returns>
        public override ResultStatus setDataToDialog( BrxPropertiesContext context )
        {
            //------------------------------------------------------
            // Populate some data
            using (BrxPropertyParameters propParams = new BrxPropertyParameters())
            {
                // This return and the later ones sit inside the using block, so propParams is
                // still disposed on every exit.
                if (!mbUiEditable)
                    return ResultStatus.kOk;

                if ( null == context )
                    return ResultStatus.kFail;

                BrxPropertyArrayArray propAry = context.Properties;
                if ( null == propAry )
                    return ResultStatus.kFail;

                BrxQuantityData quantityData = null;
                if (null == mUiGroupData)
                    return ResultStatus.kFail;

                BrxPropertyArray groupPropAry = null;
                // This method finds the group by its Index, while createProperties and
                // getDataFromDialog find it by name.
                propAry.getPropertyArray( ref groupPropAry, mUiGroupData.Index );

                if( null == groupPropAry )
                    return ResultStatus.kFail;

                // Real field data is read only when the context asks for neither defaults nor
                // unavailable data. Otherwise the else branch shows msDefaultValue.
                if ( !context.DefaultData && !context.DataNotAvailable )
                {


                    // A direct cast: the null check catches missing extra data, but extra data of
                    // another type throws InvalidCastException before that check.
                    quantityData = (BrxQuantityData)context.ExtraData;

                    if( null == quantityData)
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::setDataToDialog, context extra data must be BrxQuantityData!");
                        return ResultStatus.kInvalidInput;
                    }

                    // Only the upper bound of mnDataIndex is checked. With 5 fields, index 5 or
                    // higher returns kInvalidInput.
                    if(mnDataIndex >= quantityData.FieldArray.Count)
                    {
                        int id = mnDataIndex;
                        BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}",
                            mName.ToString(), id.ToString()));
                        return ResultStatus.kInvalidInput;
                    }

                    BrxFieldData fieldData = quantityData.FieldArray[mnDataIndex];

                    // An exact type comparison, so an instance of a class derived from
                    // BrxFieldDataString takes the invalid-type branch.
                    if( null != fieldData && fieldData.GetType() == typeof( BrxFieldDataString ) )
                    {
                        BrxFieldDataString fieldStringData = quantityData.FieldArray[mnDataIndex] as BrxFieldDataString;

                        if( null == fieldStringData )
                            return ResultStatus.kFail;

                        // The placeholder is used only when the value is unset and a placeholder
                        // is configured. An unset value with no placeholder falls to the else
                        // branch and shows fieldStringData.Value as it is.
                        if( fieldStringData.ValueNotSet && mUiShowWhenValueNotSet != null)
                        {
                            // Show placeholder if the value for this field has not been set yet
                            object placeholder = mUiShowWhenValueNotSet;
                            if (placeholder != null) // We need to set the data with the placeholder as the actual data
                            {
                                // A BrxStringResource placeholder contributes its StringValue. Any
                                // other placeholder object is passed to setValue unchanged.
                                if (placeholder is BrxStringResource)
                                {
                                    BrxStringResource placeholderResource = placeholder as BrxStringResource;
                                    propParams.setValue(placeholderResource.StringValue, context.Add, isUiReadOnly(quantityData,context), context.DataNotAvailable, null);
                                }
                                else
                                {
                                    object bjPlaceholder = placeholder;
                                    propParams.setValue(bjPlaceholder, context.Add, isUiReadOnly(quantityData,context), context.DataNotAvailable, null);
                                }
                                // Validation is switched off when either the filtered-value object
                                // or the placeholder is not a double. A text placeholder, for
                                // example, is then shown without running the property's
                                // validations.
                                if ( (mUiShowWhenFilteredValue != null && mUiShowWhenFilteredValue.GetType() != typeof(double)) ||
                                    (placeholder != null && placeholder.GetType()!=typeof(double) ) )
                                    propParams[PropertyParametersStatus.kIgnoreValidation] = true;

                            }

                        }
                        else// If the value was already set, we can now show it
                        {
                            // The stored value is shown, with read-only and not-available states
                            // taken from the quantity data and the context.
                            propParams.setStringValue(fieldStringData.Value, context.Add, isUiReadOnly( quantityData, context ), isUiNotAvailable(quantityData));
                        }

                        // kShowModifiedValue is set for every such field. The forced-modified ring
                        // is added only when ModifiedFields contains mDataField, which
                        // getDataFromDialog adds after a dialog edit.
                        if(mbUiProcessModified)
                        { 
                            // put grayish (modified)
                            propParams[PropertyParametersStatus.kShowModifiedValue] = true;
                            int loc = 0;
                            // Searches ModifiedFields from position 0. loc receives the found
                            // position and is not used afterwards.
                            if(quantityData.ModifiedFields.find((int)mDataField, 0, ref loc))
                            {
                                // ring around (overridden)
                                propParams[PropertyParametersStatus.kForceValueModified] = true;
                                if(mbUiCanBeOverriden)
                                {
                                    // This false survives only when context.SkipCalculation is
                                    // true. Otherwise the else branch below overwrites
                                    // kCanBeOverriden with mbUiCanBeOverriden.
                                    propParams[PropertyParametersStatus.kCanBeOverriden] = false;
                                }
                            }
                        }

                        // If wait for calculations...
                        if (context.SkipCalculation)
                        {
                            // don't do anything, or you may loose value!!!!!
                        }
                        else
                        {
                            // Outside a skip-calculation pass, whether the user may override the
                            // value comes straight from the definition flag.
                            propParams[PropertyParametersStatus.kCanBeOverriden] = mbUiCanBeOverriden;

                        }
                    }
                    else
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::setDataToDialog, invalid field data type!");
                        return ResultStatus.kInvalidInput;
                    }

                }
                else
                {
                    // Uninitialized usually multiple different values
                    propParams.setStringValue(msDefaultValue, context.Add,isUiReadOnly( quantityData, context ),context.DataNotAvailable);
                }

                // The collected parameters are applied to the property with this field's name
                // inside the group found above.
                BrxPropertyBase.setPropertyValue( mName.StringValue, groupPropAry, propParams );

                // On a grid redisplay the property is reconnected to the context's DataGridView,
                // and only when both the property and the grid exist.
                if ( context.Type == BrxEnums.PropertiesContextType.kRedisplayGridData )
                {
                    BrxPropertyBase property = groupPropAry.get( mName.StringValue ) as BrxPropertyBase;

                    if (null != property && null != context.Properties && null != context.Properties.DataGridView)
                        property.connectToControl( context.Properties.DataGridView, context );
                }

            }

            return ResultStatus.kOk;
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets the data from the dialog and puts it into the Takeoff Data.
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns></returns>
        public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            if (!mbUiEditable)
                return ResultStatus.kOk;

            if ( null == context )
                return ResultStatus.kFail;

            BrxPropertyArrayArray propAry = context.Properties;
            if ( null == propAry )
                return ResultStatus.kFail;


            if( null == mUiGroupData)
                return ResultStatus.kFail;

            // Same direct cast as in setDataToDialog. Extra data of another type throws instead of
            // reaching the null check.
            BrxQuantityData quantityData = (BrxQuantityData)context.ExtraData;

            if (null == quantityData)
            {

                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::setDataToDialog, context extra data must be BrxQuantityData!");
                return ResultStatus.kInvalidInput;

            }

            // The same upper-bound check on mnDataIndex as in setDataToDialog.
            if(mnDataIndex >= quantityData.FieldArray.Count)
            {
                int id = mnDataIndex;
                BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}",
                    mName.ToString(), id.ToString()));
                return ResultStatus.kInvalidInput;
            }

            BrxFieldData fieldData = quantityData.FieldArray[mnDataIndex];

            if( null != fieldData && fieldData.GetType() == typeof( BrxFieldDataString ) )
            {
                BrxFieldDataString fieldStringData = quantityData.FieldArray[mnDataIndex] as BrxFieldDataString;

                if( null == fieldStringData )
                    return ResultStatus.kFail;


                BrxPropertyArray groupPropAry = null;
                // This lookup is by group name, matching how createProperties registered the
                // group.
                propAry.getPropertyArray( ref groupPropAry, mUiGroupData.Name.StringValue );
                if (null == groupPropAry)
                    return ResultStatus.kFail;

                // If the property under this name is not a BrxPropertyString, the cast gives null
                // and the method returns kFail.
                BrxPropertyString prop = groupPropAry.get(mName.StringValue) as BrxPropertyString;
                if (null == prop)
                    return ResultStatus.kFail;

                string sValue = null;
                // sValue receives the edited text, and the returned status tells whether the
                // property changed.
                ResultStatus status = BrxPropertyString.getPropertyValue( ref sValue, mName.StringValue, groupPropAry );
                // The value is written back when the read succeeded, or when the property is not
                // marked not-available and the field can be overridden. In that second case an
                // unmodified property still gets its current value copied into the field.
                if( ResultStatus.kOk == status || (!prop.Value[PropertyStatus.kNotAvailable] && mbUiCanBeOverriden))
                {
                    if( ResultStatus.kNotModified == status )
                    {
                        // With kNotModified the dialog's current value is used. If that value is
                        // not a string, as gives null and null is stored.
                        sValue = prop.Value.ValueCurrent as string;
                    }
                    fieldStringData.Value = sValue;
                    // Clearing ValueNotSet stops setDataToDialog from showing the placeholder for
                    // this field from then on.
                    fieldStringData.ValueNotSet = false;
                    // Records the field as user-modified. setDataToDialog looks this entry up with
                    // find to draw the overridden ring.
                    quantityData.ModifiedFields.addSorted((int)mDataField);
                }
            }
            else
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::setDataToDialog, invalid field data type!");
                return ResultStatus.kInvalidInput;
            }

            return ResultStatus.kOk;
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Gets parameters from the persitency context and store it into the Takeoff Data.
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns></returns>
        public override ResultStatus getParameters(BrxPersistencyContext context)
        {
            ResultStatus resStatus = ResultStatus.kOk;

            if( null == context )
                return ResultStatus.kFail;

            // The XML branch only checks that a parser exists. It reads nothing and returns kOk.
            if (context.Type == PersistencyType.kXML)
            {
                if( null == context.XMLParser )
                    return ResultStatus.kFail;
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData bufferData = context.BufferData;
                string sValue = null;

                // The quantity data comes from AdditionalData here, not ExtraData. The direct cast
                // throws if that object has another type.
                BrxQuantityData quantityData = (BrxQuantityData)context.AdditionalData;

                if (null == quantityData)
                {
                   BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::getParameters, context additional data must be BrxQuantityData!");
                    return ResultStatus.kInvalidInput;
                }

                if( null == bufferData )
                    return ResultStatus.kFail;

                BrxFieldData fieldData = quantityData.FieldArray[mnDataIndex];

                if( null != fieldData && fieldData.GetType() == typeof( BrxFieldDataString ) )
                {
                    BrxFieldDataString fieldStringData = quantityData.FieldArray[mnDataIndex] as BrxFieldDataString;

                    if( null == fieldStringData )
                        return ResultStatus.kFail;

                    // Only the string value is read. The short field id that setParameters writes
                    // before it is not read here.
                    resStatus = bufferData.getParameter( ref sValue );

                    // The value is stored and marked as set even when getParameter did not return
                    // kOk. That status is passed to the caller as the result.
                    fieldStringData.Value = sValue;
                    fieldStringData.ValueNotSet = false;
                }
                else
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::getParameters, invalid field data type!");
                    return ResultStatus.kInvalidInput;
                }
            }

            return resStatus;
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Takes the data from the Takeoff Data and stores it into the persitency context.
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns></returns>
        public override ResultStatus setParameters(BrxPersistencyContext context)
        {
            ResultStatus resStatus = ResultStatus.kOk;

            if( null == context )
                return ResultStatus.kFail;

            // Only element-parameter persistence writes anything. Every other context type returns
            // kOk without touching a buffer.
            if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData bufferData = context.BufferData;

                BrxQuantityData quantityData = (BrxQuantityData)context.AdditionalData;

                if (null == quantityData)
                {
                   BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::setParameters, context additional data must be BrxQuantityData!");
                    return ResultStatus.kInvalidInput;
                }

                if( null == bufferData )
                    return ResultStatus.kFail;

                BrxFieldData fieldData = quantityData.FieldArray[mnDataIndex];

                if( null != fieldData && fieldData.GetType() == typeof( BrxFieldDataString ) )
                {
                    BrxFieldDataString fieldStringData = quantityData.FieldArray[mnDataIndex] as BrxFieldDataString;

                    if( null == fieldStringData )
                        return ResultStatus.kFail;

                    // The field id goes into the buffer ahead of its value. The status of this
                    // write is not kept; resStatus reflects only the value write.
                    bufferData.addParameter((short)this.mDataField);

                    resStatus = bufferData.addParameter( fieldStringData.Value );
                }
                else
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataString::setParameters, invalid field data type!");
                    return ResultStatus.kInvalidInput;
                }
            }

            return resStatus;
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Create a BrxFieldDataString.
        /// </summary>
        /// <returns>Created BrxFieldDataString</returns>
        public override BrxFieldData createFieldData()
        {
            return new BrxFieldDataString();
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Copy the data in a BrxFieldDataString into another BrxFieldDataString.
        /// </summary>
        /// <param name="fieldDataTo">Field to be copied to</param>
        /// <param name="fieldDataFrom">Field to be copied from</param>
        /// <param name="context">Context</param>
        public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
        {
            // Both arguments must be BrxFieldDataString. If either is not, the method returns
            // without copying and without reporting anything.
            BrxFieldDataString fieldStringDataTo = fieldDataTo as BrxFieldDataString;
            BrxFieldDataString fieldStringDataFrom = fieldDataFrom as BrxFieldDataString;

            if( null != fieldStringDataTo && null != fieldStringDataFrom )
            {
                fieldStringDataTo.Value = fieldStringDataFrom.Value;
                // Copying the ValueNotSet flag along with the value keeps an unset source unset,
                // so the copy still shows the placeholder.
                fieldStringDataTo.ValueNotSet = fieldStringDataFrom.ValueNotSet;
            }
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// What format to create the Property.
        /// </summary>
        public EFormatType UiFormatType
        {
            get
            {
                return mUiFormatType;
            }
            set
            {
                // Set this before createProperties runs, since the format is read only there.
                mUiFormatType = value;
            }
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// Default value in the dialog for this kind of field.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return msDefaultValue;
            }
            set
            {
                // Takes effect the next time setDataToDialog runs its default-data branch.
                msDefaultValue = value;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// On .NET Framework this attribute lets handlers in this method see corrupted-state
        /// exceptions.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches end in base.Dispose with the same flag. In the disposing branch the
            // finally block makes sure the base call runs.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
