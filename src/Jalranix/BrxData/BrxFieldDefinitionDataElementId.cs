/*
 * Connects one element-reference field of a quantity to a property grid and to a parameter buffer,
 * using the field's slot mnDataIndex in the quantity's FieldArray for every read and write.
 * createProperties registers a string property in a group found by name, and setDataToDialog later
 * fills it by finding that group by index. setDataToDialog resolves the element from either the
 * owned default id or the quantity's field, turns it into text with formatName, and for
 * layer/material formatting lets the quantity rewrite that text. getParameters and setParameters
 * move the id through an element-parameter buffer, writing the field code before the id. The
 * ValueNotSet flag is kept consistent across saving, loading, copying and display.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;

using Jalranix.BrxEnums;
using Jalranix.BrxParameters;

using Autodesk.Revit.DB;

using Jalranix.BrxUi;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{ 
    /// <summary>
    /// Field definition for element-reference fields: the dialog shows a formatted element name,
    /// and buffer persistence stores the element id.
    /// </summary>
    public class BrxFieldDefinitionDataElementId : BrxFieldDefinitionData {

        /// <summary>
        /// Used by setDataToDialog, where only kStringLayerMaterial changes behaviour; an
        /// unassigned enum field is zero, so this starts as kString.
        /// </summary>
        private BrxFieldDefinitionDataElementId.EFormatType mUiFormatType;
        /// <summary>
        /// Owned by this definition, created once and disposed in Dispose; setDataToDialog shows it
        /// whenever the context asks for default or unavailable data.
        /// </summary>
        private readonly BrxElementId mDefaultValue = new BrxElementId();

        /// <summary>
        /// Adds a read-only-style string property for this field to its UI group, creating the
        /// group on first use at the group's index.
        /// </summary>
        public override BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
        {
            BrxPropertyBase pProp;
            int i;

            Jalranix.BrxData.BrxProperties.BrxPropertyArrayArray pPropertyArrayArray = null;
            BrxPropertyArray pPropertyArray = null;

            // Non-editable fields succeed without adding anything, so they never appear in the
            // property grid.
            if (!mbUiEditable)
            {
                // This test runs before the null checks, so a non-editable field returns kOk even
                // when context is null.
                return BrxEnums.ResultStatus.kOk;
            }
            else if (context == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }
            else if ((pPropertyArrayArray = context.Properties) == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }
            else if (mUiGroupData == null)
            {
                // The group supplies both the name used for lookup and the index used for
                // creation, so it must be set before either step.
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            // Groups are looked up by name here but by index in setDataToDialog; both must
            // identify the same group.
            pPropertyArrayArray.getPropertyArray(
	            ref pPropertyArray,
	            mUiGroupData.Name.StringValue);
            // The lookup reports a missing group by leaving pPropertyArray null; its return value
            // is not used.
            if (pPropertyArray == null)
            {
	            // A group created here gets mUiGroupData.Index, which is what lets setDataToDialog
	            // find it later by index; a null result after creation fails the call.
	            pPropertyArrayArray.createPropertyArray(
		            ref pPropertyArray,
		            mUiGroupData.Name.StringValue,
		            mUiGroupData.Index);
	            if (pPropertyArray == null)
	            {
		            return (BrxEnums.ResultStatus.kInvalidInput);
	            }
            }

            // The property is keyed by mName and placed at mnUiIndex within the group;
            // setDataToDialog and getDataFromDialog find it by that same name.
            pProp = BrxPropertyString.createProperty(mName.StringValue, pPropertyArray, mnUiIndex,
	            mbUiMultiEdit);
            if (pProp == null)
            {
	            return (BrxEnums.ResultStatus.kInvalidInput);
            }

            // The property carries the same field code that setParameters writes to the buffer and
            // setDataToDialog passes to the quantity in pc.IntValue.
            pProp.DataField = mDataField;

            // Only entries that are BrxDataValidation are attached; other items are skipped
            // silently.
            for (i = 0; i < mUiValidationArray.Items.Count; i++)
            {
                BrxDataValidation pDataValidation = mUiValidationArray.Items[i] as BrxDataValidation;
                
                if (pDataValidation != null)
                {
                    pProp.ValidationArray.add(pDataValidation);
                }
            }

            // Column visibility flags are copied after validations are attached; neither step
            // depends on the other.
            pProp.CanBeHidden = mbUIColumnCanBeHidden;
            pProp.VisibleByDefault = mbUIVisibleByDefault;

            return (BrxEnums.ResultStatus.kOk);
        }

        /// <summary>
        /// Fills the dialog string for this field from either the default element or the element
        /// stored in the quantity's field array.
        /// </summary>
        public override BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // Stays null on the default path until it is read again near the end of the method.
            BrxQuantityData uiQuantity = null;
            BrxProcessContextData pc;
            BrxFieldDataElementId field;
            Element pElem = null;

            string str = "";
            Jalranix.BrxData.BrxProperties.BrxPropertyArrayArray pPropertyArrayArray = null;
            BrxPropertyArray pPropertyArray = null;

            // prop is disposed when the using block ends, on the early-return paths as well as on
            // success.
            using (BrxPropertyParameters prop = new BrxPropertyParameters())
            {
                if (!mbUiEditable)
                {
                    return BrxEnums.ResultStatus.kOk;
                }
                else if (context == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }
                else if ((pPropertyArrayArray = context.Properties) == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }
                else if (mUiGroupData == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }

                // Unlike createProperties, the group is found by index here, so a group never
                // created there makes this return kInvalidInput.
                pPropertyArrayArray.getPropertyArray(ref pPropertyArray, mUiGroupData.Index);
                if (pPropertyArray == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }

                // Default or unavailable data shows the definition's default element, and
                // uiQuantity stays null on this path.
                if (context.DefaultData || context.DataNotAvailable)
                {
                    pElem = mDefaultValue.getElement();
                }
                else
                {
                    // This is a direct cast, so ExtraData must be null or a BrxQuantityData; only
                    // the null case reaches the logged kInvalidData return.
                    uiQuantity = (BrxQuantityData)context.ExtraData;
                    if (uiQuantity == null)
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::setDataToDialog, context extra data must be BrxQuantityData!");
                        return BrxEnums.ResultStatus.kInvalidData;
                    }

                    // Only the upper bound is checked; an index equal to Count or larger is logged
                    // and gives kInvalidData.
                    int idx = mnDataIndex;
                    // Guards the index before reading FieldArray; a negative index is not checked
                    // here.
                    if (idx >= uiQuantity.FieldArray.Count)
                    {
                        int errorIdx = idx;
                        BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", mName.ToString(), errorIdx.ToString()));
                        return BrxEnums.ResultStatus.kInvalidData;
                    }

                    // The slot is fetched once for the exact-type test and again with as for the
                    // typed reference.
                    BrxFieldData fieldData = uiQuantity.FieldArray[idx];
                    // Requires the exact type BrxFieldDataElementId; a subclass is rejected as
                    // invalid.
                    if ((fieldData != null) && (fieldData.GetType() == typeof(BrxFieldDataElementId)))
                    {
                        field = uiQuantity.FieldArray[mnDataIndex] as BrxFieldDataElementId;
                        if (field == null)
                        {
                            return BrxEnums.ResultStatus.kInvalidInput;
                        }

                        // getElement resolves the stored id to a Revit Element; the null case is
                        // handled by the formatting guard below.
                        pElem = field.Value.getElement();
                    }
                    else
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::setDataToDialog, invalid field data type!");
                        return BrxEnums.ResultStatus.kInvalidData;
                    }
                }

                // A null element leaves str as the empty string it was declared with, so the grid
                // shows blank text unless the placeholder branch applies.
                if (pElem != null)
                {
                    str = formatName(pElem);
                }

                // Layer/material formatting lets the quantity rewrite the name; a null result
                // keeps the formatted element name.
                if ((mUiFormatType == EFormatType.kStringLayerMaterial) && (uiQuantity != null))
                {
                    // pc carries the field code in IntValue and the formatted name in StringValue
                    // into process with kGetUiFormatFieldData.
                    pc = new BrxProcessContextData();
                    pc.IntValue = (int)mDataField;
                    pc.StringValue = str;
                    uiQuantity.process(ProcessType.kGetUiFormatFieldData, pc);
                    // Only null is tested, so an empty string returned by process still replaces
                    // the formatted name.
                    if (pc.StringValue != null)
                    {
                        str = pc.StringValue;
                    }
                }

                // Reads ExtraData again so the not-set check below works on the default path too,
                // where the earlier branch did not set uiQuantity; there a quantity without this
                // field keeps the default element.
                uiQuantity = context.ExtraData as BrxQuantityData;
                // Reset so a field found on the earlier path is not reused when the new lookup
                // fails.
                field = null;
                // Here the index is bounds-checked and as yields null for another type, so neither
                // case throws.
                if (uiQuantity != null && mnDataIndex < uiQuantity.FieldArray.Count)
                {
                    field = uiQuantity.FieldArray[mnDataIndex] as BrxFieldDataElementId;
                }
                // Example: DefaultData true with ExtraData null leaves field null and skips this
                // return, so the default element is shown; with both flags false, a null field
                // gives kInvalidInput.
                if (field == null && !(context.DefaultData || context.DataNotAvailable))
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }

                // A field never assigned shows the configured placeholder and is flagged
                // overridden instead of showing an element name.
                if (field != null && field.ValueNotSet && (mUiShowWhenValueNotSet != null))
                {
                    // mUiShowWhenValueNotSet is the placeholder; when it is null an unset field
                    // falls through and shows the formatted element name.
                    object pVal = mUiShowWhenValueNotSet;
                    // A string resource placeholder is shown as its text; any other object is
                    // passed through as is.
                    BrxStringResource pRes = pVal as BrxStringResource;
                    if (pRes != null) 
                    {
                        prop.setValue(pRes.StringValue,
                                        context.Add,
                                        isUiReadOnly(uiQuantity, context),
                                        context.DataNotAvailable || isUiNotAvailable(uiQuantity),
                                        null);
                    }
                    else
                    {
                        // Any non-string placeholder goes to the generic setValue, with the same
                        // add, read-only and not-available flags as the string case.
                        prop.setValue(pVal,
                                        context.Add,
                                        isUiReadOnly(uiQuantity, context),
                                        context.DataNotAvailable || isUiNotAvailable(uiQuantity),
                                        null);
                    }

                    prop[PropertyParametersStatus.kForceValueModified] = true;
                }
                else
                {
                    // uiQuantity can be null here on the default path; the not-available state is
                    // true when either the context or isUiNotAvailable reports it.
                    prop.setStringValue(str,
                                        context.Add,
                                        isUiReadOnly(uiQuantity, context),
                                        context.DataNotAvailable || isUiNotAvailable(uiQuantity));
                }

                // Writes to the group found by index, under the property name that
                // createProperties used.
                BrxPropertyBase.setPropertyValue(mName.StringValue, pPropertyArray, prop);
                return BrxEnums.ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Validates the context and field and reads the dialog string, but the element reference
        /// is never updated from it.
        /// </summary>
        public override BrxEnums.ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            BrxQuantityData uiQuantity = null;
            int idx;

            BrxFieldData fieldData;

            Jalranix.BrxData.BrxProperties.BrxPropertyArrayArray pPropertyArrayArray = null;
            BrxPropertyArray pPropertyArray = null;

            // As in createProperties, a non-editable field returns kOk before context is examined.
            if (!mbUiEditable)
            {
                return BrxEnums.ResultStatus.kOk;
            }
            else if (context == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }
            else if ((pPropertyArrayArray = context.Properties) == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            if (mUiGroupData == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            // Direct cast again: ExtraData that is not null must be a BrxQuantityData.
            uiQuantity = (BrxQuantityData)context.ExtraData;
            if (uiQuantity == null)
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::setDataToDialog, context extra data must be BrxQuantityData!");
                return BrxEnums.ResultStatus.kInvalidData;
            }

            // Same upper-bound check as in setDataToDialog; a negative index is not tested.
            idx = mnDataIndex;
            if (idx >= uiQuantity.FieldArray.Count)
            {
                int errorIdx = idx;
                BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", mName.ToString(), errorIdx.ToString()));
                return BrxEnums.ResultStatus.kInvalidData;
            }

            fieldData = uiQuantity.FieldArray[idx];
            if ((fieldData != null) && (fieldData.GetType() == typeof(BrxFieldDataElementId)))
            {
                // Get value from dialog.
                string val = null;
                BrxFieldDataElementId pField = uiQuantity.FieldArray[mnDataIndex] as BrxFieldDataElementId;
                if (pField == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }
                 
                // The group is found by name here, the same way createProperties registers it.
                pPropertyArrayArray.getPropertyArray(ref pPropertyArray,
                                                  mUiGroupData.Name.StringValue);
                if (pPropertyArray == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }

                // val receives the dialog text; the method returns kOk once the group and typed
                // field are found.
                BrxPropertyString.getPropertyValue(ref val, mName.StringValue, pPropertyArray);
                return BrxEnums.ResultStatus.kOk;
            }
            else
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::setDataToDialog, invalid field data type!");
                return BrxEnums.ResultStatus.kInvalidData;
            }
        }

        /// <summary>
        /// Loads the element id from a buffer; XML only checks for a parser and reads nothing.
        /// </summary>
        public override BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            BrxFieldDataElementId field;
            BrxQuantityData pQuantityData;
            BrxFieldData pFieldData;

            // Stays kOk for the XML path with a parser and for any persistency type other than
            // kElementParameters.
            BrxEnums.ResultStatus result = BrxEnums.ResultStatus.kOk;

            if (context == null)
            {
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            // The XML branch only validates that a parser exists before returning the unchanged
            // kOk result.
            if (context.Type == PersistencyType.kXML)
            {
                if (context.XMLParser == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData pBufferData = context.BufferData;
                // AdditionalData must be a BrxQuantityData; null is logged and gives kInvalidData.
                pQuantityData = (BrxQuantityData)context.AdditionalData;
                if (pQuantityData == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::getParameters, context additional data must be BrxQuantityData!");
                    return BrxEnums.ResultStatus.kInvalidData;
                }
                else if (pBufferData == null)
                {
                    return BrxEnums.ResultStatus.kInvalidInput;
                }

                // mnDataIndex must be the same slot setParameters writes from, so a save and a
                // later load address the same field.
                pFieldData = pQuantityData.FieldArray[mnDataIndex];
                if ((pFieldData != null) && (pFieldData.GetType() == typeof(BrxFieldDataElementId)))
                {
                    field = pQuantityData.FieldArray[mnDataIndex] as BrxFieldDataElementId;
                    if (field == null)
                    {
                        return BrxEnums.ResultStatus.kInvalidInput;
                    }

                    // ValueNotSet is cleared only when a non-null id was read, so an invalid
                    // stored id leaves the field unset.
                    result = field.Value.getParameters(context);
                    if (!field.Value.isNull())
                    {
                        field.ValueNotSet = false;
                    }
                }
                else
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::getParameters, invalid field data type!");
                    return BrxEnums.ResultStatus.kInvalidData;
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the field to a buffer as the field code followed by the element id; other
        /// persistency types write nothing.
        /// </summary>
        public override BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            // Stays kOk for persistency types other than kElementParameters, which write nothing.
            BrxEnums.ResultStatus result = BrxEnums.ResultStatus.kOk;
            BrxFieldDataElementId field;
            BrxQuantityData pQuantityData;

            if (context == null)
            {
                return (result = BrxEnums.ResultStatus.kInvalidInput);
            }

            if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData pBufferData = context.BufferData;
                pQuantityData = (BrxQuantityData)context.AdditionalData;
                if (pQuantityData == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::setParameters, context additional data must be BrxQuantityData!");
                    return BrxEnums.ResultStatus.kInvalidData;
                }
                else if (pBufferData == null)
                {
                    return (result = BrxEnums.ResultStatus.kInvalidInput);
                }

                // The field must have exactly the type BrxFieldDataElementId, matching the check
                // in getParameters.
                BrxFieldData fieldData = pQuantityData.FieldArray[mnDataIndex];
                if ((fieldData != null) && (fieldData.GetType() == typeof(BrxFieldDataElementId)))
                {
                    field = pQuantityData.FieldArray[mnDataIndex] as BrxFieldDataElementId;
                    if (field == null)
                    {
                        return (result = BrxEnums.ResultStatus.kInvalidInput);
                    }
                    // The field code goes first as a short, so only its low 16 bits are written;
                    // the id written next completes the record.
                    pBufferData.addParameter((short)mDataField);
                    if (field.ValueNotSet)
                    {
                        // An unset field writes an empty id, so on load getParameters keeps it
                        // marked not set.
                        using (BrxElementId pInvalidElementId = new BrxElementId())
                        {
                            result = pInvalidElementId.setParameters(context); // write invalid element id.
                        }
                    }
                    else
                    {
                        // A set field writes its stored id, so a non-null id clears ValueNotSet
                        // when it is read back.
                        result = field.Value.setParameters(context);
                    }
                }
                else
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataElementId::setParameters, invalid field data type!");
                    return BrxEnums.ResultStatus.kInvalidData;
                }

            }

            return (result);
        }

        public override BrxFieldData createFieldData()
        {
            return new BrxFieldDataElementId();
        }

        /// <summary>
        /// Copies the element reference and the not-set flag together so a copy shows the same
        /// placeholder state; mismatched types are ignored.
        /// </summary>
        public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
        {
            BrxFieldDataElementId pTo = fieldDataTo as BrxFieldDataElementId;
            BrxFieldDataElementId pFrom = fieldDataFrom as BrxFieldDataElementId;
            if (pTo != null && pFrom != null) {
                pTo.Value.setElement(pFrom.Value);
                pTo.ValueNotSet = pFrom.ValueNotSet;
            }
        }

        /// <summary>
        /// Builds "Category: [Super: ][Family: ]Type", skipping empty parts. Example: category
        /// "Doors", family "Single", type "0915 x 2134" gives "Doors: Single: 0915 x 2134".
        /// </summary>
        public string formatName(Element elem)
        {
            string categoryName;
            string familyName = string.Empty;
            string typeName = string.Empty;
            string superName;
            Element typeElem = null;
            Element superComponent = null;

            if (elem == null)
            {
	            return "";
            }

            // A null category label ends formatting early with the element's own name.
            categoryName = BrxUiCmnStringResources.instance().getElementNameByCategory(elem);
            // Elements without a category label fall back to their plain name.
            if (categoryName == null)
            {
                return elem.Name;
            }

            // The status of the family lookup is ignored; IsNullOrEmpty checks below treat a null
            // or empty family name the same way.
            BrxUiUtil.getElementFamilyName(elem, ref familyName);

            // The type name comes from the type element in the element's document; without one,
            // typeName stays empty and hasType is false.
            if (elem.GetTypeId() != null)
            {
                typeElem = elem.Document.GetElement(elem.GetTypeId());
            }
            if (typeElem != null)
            {
                typeName = typeElem.Name;
            }

            // Only a FamilyInstance can supply a parent component; other elements leave
            // superComponent null.
            FamilyInstance familyInstance = elem as FamilyInstance;
            if (familyInstance != null)
            {
                superComponent = familyInstance.SuperComponent;
            }

            // For a nested family instance the parent's own "Category: Family: Type" text is
            // inserted, so the result can repeat a category.
            superName = null;
            if (superComponent != null)
            {
                // If the helper's guards fail, superName stays null and the parent part is left
                // out of the text.
                formatElementFamilyAndTypeName(superComponent, ref superName);
            }

            // Family presence, parent presence and type presence pick one of eight formats below.
            bool hasType = !string.IsNullOrEmpty(typeName);

            if (string.IsNullOrEmpty(familyName))
            {
                if (string.IsNullOrEmpty(superName))
                {
                    // With no family and no parent, the text is "Category: Type", or the category
                    // alone when there is no type name.
                    return hasType
                        ? string.Format("{0}: {1}", categoryName, typeName)
                        : string.Format("{0}", categoryName);
                }

                return hasType
                    ? string.Format("{0}: {1}: {2}", categoryName, superName, typeName)
                    : string.Format("{0}: {1}", categoryName, superName);
            }

            if (string.IsNullOrEmpty(superName))
            {
                return hasType
                    ? string.Format("{0}: {1}: {2}", categoryName, familyName, typeName)
                    : string.Format("{0}: {1}", categoryName, familyName);
            }

            // Example: category "Doors", parent text "Doors: Frame: 36in", family "Panel", type
            // "Glass" gives "Doors: Doors: Frame: 36in: Panel: Glass".
            return hasType
                ? string.Format("{0}: {1}: {2}: {3}", categoryName, superName, familyName, typeName)
                : string.Format("{0}: {1}: {2}", categoryName, superName, familyName);
        }

        /// <summary>
        /// Formats "Category: Family" or "Category: Family: Type"; the out string is left unchanged
        /// when any guard fails.
        /// </summary>
        public ResultStatus formatElementFamilyAndTypeName(Element elem, ref string strFamAndTypeName)
        {
            string categoryName;
            string familyName = string.Empty;
            string typeName = string.Empty;
            Element typeElem = null;
            // Holds the family lookup status, which becomes the return value once all guards pass.
            ResultStatus es;

            if (elem == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            categoryName = BrxUiCmnStringResources.instance().getElementNameByCategory(elem);
            if (categoryName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            es = BrxUiUtil.getElementFamilyName(elem, ref familyName);
            // familyName starts empty, so this only fails if the lookup sets it to null; the out
            // string is then left untouched.
            if (familyName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (elem.GetTypeId() != null)
            {
                typeElem = elem.Document.GetElement(elem.GetTypeId());
            }
            if (typeElem != null)
            {
                typeName = typeElem.Name;
            }

            // Example: category "Windows", family "Fixed", no type element gives "Windows: Fixed".
            if (string.IsNullOrEmpty(typeName))
            {
                strFamAndTypeName = string.Format("{0}: {1}", categoryName, familyName);
            }
            else
            {
                strFamAndTypeName = string.Format("{0}: {1}: {2}", categoryName, familyName, typeName);
            }

            // Returns the family-name lookup status, so a non-success can come with a filled
            // string.
            return es;
        }

        /// <summary>
        /// Reassigning this changes setDataToDialog output only when switching to or from
        /// kStringLayerMaterial.
        /// </summary>
        public BrxFieldDefinitionDataElementId.EFormatType UiFormatType
        {
            get { return mUiFormatType; }
            set { mUiFormatType = value; }
        }

        /// <summary>
        /// Returns the owned instance itself, so changes made through it alter the default shown in
        /// the dialog, and it is disposed together with this definition.
        /// </summary>
        public BrxElementId DefaultValue
        {
            get
            {
                return mDefaultValue;
            }
        }

        /// <summary>
        /// Disposing frees the default element id even if the base dispose throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block disposes mDefaultValue even if base disposal throws.
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mDefaultValue.Dispose();
                }
            }
            else
            {
                // The finalizer path leaves mDefaultValue alone, since another managed object may
                // already have been finalized.
                base.Dispose(false);
            }

        }

        /// <summary>
        /// Members take implicit values 0 to 13 in declaration order, so inserting a member
        /// renumbers every member after it.
        /// </summary>
        public enum EFormatType
            {
                kString,
                kStringLayerMaterial,
                kCategory,
                kCategoryName,
                kElement,
                kElementWithTypeAndLevel,
                kFormatTypeName,
                kIntegerString,
                kName,
                kNameAndId,
                kNameOrId,
                kNone,
                kPickList,
                kTreated
            }
    }


}
