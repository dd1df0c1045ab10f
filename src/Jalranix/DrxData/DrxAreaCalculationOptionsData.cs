/*
 * Holds a project's area calculation options. These are two height lines, a switch for the second
 * line, and three integer percentage factors for the zones below, between and above the lines. It
 * also holds level plan view data, a DIN 277 (2016) status, the last used room group number and a
 * flag for whether the calculation has run. Values come from constructor defaults and
 * resetToDefault, from the standards XML file read record by record through getParameters under a
 * stack of parser statuses, and from the project's element parameters written by setParameters and
 * read back through the room manager. The property dialog is built by createProperties, filled by
 * setDataToDialog and read by getDataFromDialog, all finding rows by the same display strings. The
 * working-family overrides describe one family, the room assignment type, whose XML id and default
 * file family depend on the current standard.
 */
namespace Jalranix.DrxData
{
    using Jalranix.DrxDataManagers;
    using Jalranix.DrxEnums;
    using Jalranix.DrxParameters;
    using Jalranix.DrxUi;
    using Jalranix.DrxUtils;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The fixed GuidAttribute gives the class a stable COM identity; changing the value changes
    /// that identity.
    /// </summary>
    [Guid("A9FE7138-DE72-431a-A0DA-620552E22E64")]
    public class DrxAreaCalculationOptionsData : DrxOptionsData    
    {
        /// <summary>
        /// Stored in the length unit returned by convertMeterToFeetLength; defaults and XML values
        /// arrive in meters and are converted before they are stored.
        /// </summary>
        private double mdHeightLine1;
        private double mdHeightLine2;
        private bool mbUseHeightLine2;
        private int mnUnderH1;
        /// <summary>
        /// Percentage for the zone between the two height lines, default 50, with the same
        /// dialog-only range check.
        /// </summary>
        private int mnBetweenH1andH2;
        private int mnAboveH2;
        /// <summary>
        /// Reset to true by initGraphics, not initCalculation, so restoreDefaultsCalculation leaves
        /// it alone.
        /// </summary>
        private bool mbCopyDataOnLevelPlanViewChange;
        /// <summary>
        /// Created once and never replaced: copyFrom assigns into it with op_Assign,
        /// restoreDefaultsGraphics resets it, and Dispose disposes it after the base class.
        /// </summary>
        private readonly DrxLevelPlanViewData mLevelPlanViewData = new DrxLevelPlanViewData();
        /// <summary>
        /// No default is set, so a new object holds the enum's zero value; setParameters writes it
        /// as an integer.
        /// </summary>
        private EDIN277_2016Status mDIN277_2016Status;
        /// <summary>
        /// May be null; setParameters writes null as an empty field so the field count stays the
        /// same.
        /// </summary>
        private string mRoomGroupLastUsedNumber;
        private YesNo mAreaCalculationFirstTimeExecuted;

        public DrxAreaCalculationOptionsData()
        {
            // Sets calculation and graphics defaults only; the standards XML is read later,
            // through getAreaCalculationStandard in resetToDefault.
            this.init();
        }
                
        /// <summary>
        /// Empty; it runs as the first step of Dispose(true).
        /// </summary>
        private void disposeManagedResources()
        {
        }

        /// <summary>
        /// Reads the options from one persistence source per call. For XML it is called once per
        /// record, and the parser's status stack tells which section the record belongs to. Each
        /// branch matches a status and a record name, and a record that matches none changes
        /// nothing here. For element parameters, DataType 0 goes to the base class and any other
        /// value lets the room manager fill the fields by reference.
        /// </summary>
        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            using (DrxParameterBufferData data = new DrxParameterBufferData())
            {
                // These scratch values are reused across branches. A field is written only when
                // its attribute read returns kOk, so a missing or malformed attribute keeps the
                // previous value.
                int num = 0;
                int intValue = 0;
                double doubleValue = 0.0;
                bool flag = true;
                string pStandard = null;
                ResultStatus status = ResultStatus.kOk;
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
                    // Itemlist records are handled only at parser status 0, and each names one
                    // standard by its UID.
                    if (context.XMLParser.isStatus(0) && (context.XMLParser.CurrentRecordName == "Itemlist"))
                    {
                        status = context.XMLParser.getAttributeValue("UID", ref num);
                        Jalranix.DrxUtils.DrxArray stringArray;
                        AreaCalculationStandard standard = (AreaCalculationStandard)num;
                        if (status == ResultStatus.kOk)
                        {
                            // Only the standard equal to mnCurrentStandard pushes
                            // kAreaCalculationStandard, so the Default, Item and Property records
                            // of other standards match no branch below. Example: with
                            // mnCurrentStandard 5, an Itemlist with UID 5 is followed, while one
                            // with UID 6 is only added to StandardNameArray.
                            if (this.mnCurrentStandard == num)
                            {
                                context.XMLParser.pushStatus((int)EXMLStatus.kAreaCalculationStandard);
                            }
                            // Every listed standard with a UID other than -1 is appended to the
                            // manager's shared StandardNameArray, whether or not it is current.
                            if ((int)standard != -1)
                            {
                                stringArray = DrxAreaCalculationInternationalizationManager.instance().StandardNameArray;
                                if (stringArray != null)
                                {
                                    stringArray.add(standard);
                                }
                            }
                        }
                    }
                    else if (context.XMLParser.isStatus((int)EXMLStatus.kAreaCalculationStandard) && (context.XMLParser.CurrentRecordName == "Default"))
                    {
                        // The project language becomes a culture only when the attribute reads as
                        // kOk and is non-null; otherwise mFirstProjectCulture keeps its value.
                        if ((context.XMLParser.getAttributeValue("ProjectLanguage", ref pStandard) == ResultStatus.kOk) && (pStandard != null))
                        {
                            this.mFirstProjectCulture = DrxLocalisation.getCultureFromText(pStandard);
                        }
                    }
                    else if (context.XMLParser.isStatus((int)EXMLStatus.kAreaCalculationStandard) && (context.XMLParser.CurrentRecordName == "Item"))
                    {
                        // Item UIDs choose the section for the following Property records. UID
                        // 0x25f is the id getWorkingFamiliesModuleXMLId returns, and it pushes
                        // status 1, which no branch in this method reads.
                        if (context.XMLParser.getAttributeValue("UID", ref num) == ResultStatus.kOk)
                        {
                            if (num == 0x25d)
                            {
                                context.XMLParser.pushStatus((int)EXMLStatus.kHeightLines);
                            }
                            else if (num == 0x25e)
                            {
                                context.XMLParser.pushStatus((int)EXMLStatus.kFactorsUnderRoof);
                            }
                            else if (num == 0x25f)
                            {
                                context.XMLParser.pushStatus(1);
                            }
                        }
                    }
                    else if (context.XMLParser.isStatus((int)EXMLStatus.kHeightLines) && (context.XMLParser.CurrentRecordName == "Property"))
                    {
                        if (context.XMLParser.getAttributeValue("UID", ref num) == ResultStatus.kOk)
                        {
                            // Height values in the file are meters. They go through the same
                            // conversion initCalculation uses for its 1 and 2 meter defaults.
                            if (num == 0xbbd)
                            {
                                if (context.XMLParser.getAttributeValue("Value", ref doubleValue) == ResultStatus.kOk)
                                {
                                    this.mdHeightLine1 = DrxContext.currentContext().units().convertMeterToFeetLength(doubleValue);
                                }
                            }
                            else if (num == 0x7d1)
                            {
                                if (context.XMLParser.getAttributeValue("Value", ref flag) == ResultStatus.kOk)
                                {
                                    this.mbUseHeightLine2 = flag;
                                }
                            }
                            else if ((num == 0xbbe) && (context.XMLParser.getAttributeValue("Value", ref doubleValue) == ResultStatus.kOk))
                            {
                                this.mdHeightLine2 = DrxContext.currentContext().units().convertMeterToFeetLength(doubleValue);
                            }
                        }
                    }
                    else if (context.XMLParser.isStatus((int)EXMLStatus.kFactorsUnderRoof) && (context.XMLParser.CurrentRecordName == "Property"))
                    {
                        if (context.XMLParser.getAttributeValue("UID", ref num) == ResultStatus.kOk)
                        {
                            // Factors are stored as read, without the 0 to 100 range the dialog
                            // enforces.
                            if (num == 0xbbf)
                            {
                                if (context.XMLParser.getAttributeValue("Value", ref intValue) == ResultStatus.kOk)
                                {
                                    this.mnUnderH1 = intValue;
                                }
                            }
                            else if (num == 0xbc0)
                            {
                                if (context.XMLParser.getAttributeValue("Value", ref intValue) == ResultStatus.kOk)
                                {
                                    this.mnBetweenH1andH2 = intValue;
                                }
                            }
                            else if ((num == 0xbc1) && (context.XMLParser.getAttributeValue("Value", ref intValue) == ResultStatus.kOk))
                            {
                                this.mnAboveH2 = intValue;
                            }
                        }
                    }
                    // Runs for every XML record after any branch above, and its result replaces
                    // the status from the UID read and becomes the return value.
                    status = base.getParameters(context);
                }
                else if (context.Type == PersistencyType.kElementParameters)
                {
                    if (context.DataType == 0)
                    {
                        status = base.getParameters(context);
                    }
                    else
                    {
                        // The room manager receives this object and each field by reference, so
                        // the fields are changed in place by that call.
                        status = DrxRoomManagerBase.instanceBase().getAreaCalculationOptionsDataParameters(context, this, ref this.mdHeightLine1, ref this.mdHeightLine2, ref this.mbUseHeightLine2, this.mLevelPlanViewData, ref this.mnUnderH1, ref this.mnBetweenH1andH2, ref this.mnAboveH2, ref this.mRoomGroupLastUsedNumber, ref this.mAreaCalculationFirstTimeExecuted, ref this.mbCopyDataOnLevelPlanViewChange, ref this.mDIN277_2016Status);
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Keeps the options in the project (kElementParameters): the standard, the height lines,
        /// the factors under the roof, whether level plan view data is copied, the DIN 277 (2016)
        /// status, whether the area calculation ran and the last used room group number, in this
        /// order, in the options parameter of the project information, where the room manager
        /// reads them (getAreaCalculationOptionsDataParameters).
        /// </summary>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (context.Type != PersistencyType.kElementParameters)
            {
                return base.setParameters(context);
            }
            // Enums are added as integers, and a null room group number as an empty string, so
            // every call yields the same number of leading fields.
            System.Collections.Generic.List<object> values = new System.Collections.Generic.List<object> { this.CurrentStandard, this.mdHeightLine1, this.mdHeightLine2, this.mbUseHeightLine2, this.mnUnderH1, this.mnBetweenH1andH2,
                this.mnAboveH2, this.mbCopyDataOnLevelPlanViewChange, (int)this.mDIN277_2016Status, (int)this.mAreaCalculationFirstTimeExecuted, this.mRoomGroupLastUsedNumber ?? string.Empty };
            // The standard's own options (its custom data) follow, each adding its values.
            context.AdditionalData = values;
            for (int i = 0; i < CustomDataArray.size(); i++)
                (CustomDataArray.getAt(i) as DrxCustomData)?.setParameters(context);
            // The invariant culture keeps a '.' decimal separator and True/False for booleans in
            // any locale. Example: standard 7, heights 3.5 and 6.5, default factors and flags,
            // both statuses 0 and no room group number give "7;3.5;6.5;True;0;50;100;True;0;0;",
            // followed by any custom data values.
            string text = string.Join(";", values.ConvertAll(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
            // The whole string goes into the single parameter named by the base's Parameter on the
            // document's project information, and the setter's status is returned.
            return DrxParametersManager.instance().setParameter(DrxContext.currentContext().document().ProjectInformation, this.Parameter, text);
        }

        public override object createNew()
        {
            return new DrxAreaCalculationOptionsData();
        }

        public override void copyFrom(object obj, int context)
        {
            // Context 4 copies only the level plan view data and skips the base copy. An object of
            // another type is ignored, and every other context goes to the base class.
            if (context == 4)
            {
                DrxAreaCalculationOptionsData data = obj as DrxAreaCalculationOptionsData;
                if (data != null)
                {
                    this.mLevelPlanViewData.op_Assign(data.mLevelPlanViewData);
                }
            }
            else
            {
                base.copyFrom(obj, context);
            }
        }

        /// <summary>
        /// Builds the dialog layout. The display names used here are the keys that setDataToDialog
        /// and getDataFromDialog use to find each row, so all three must stay in step.
        /// </summary>
        public override ResultStatus createProperties(DrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            DrxProperties.DrxPropertyArrayArray properties = context.Properties;
            if (properties == null)
            {
                return ResultStatus.kInvalidInput;
            }
            DrxProperties.DrxPropertyArray pPropArray = null;
            // Base properties are created first, and their status is not checked.
            base.createProperties(context);
            int pos = 0;
            properties.createPropertyArray(ref pPropArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupHeightLines), 1);
            if (pPropArray != null)
            {
                DrxProperties.DrxPropertyBase heightLine1Property = DrxProperties.DrxPropertyFloat.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine1), pPropArray, 0, Units.kLength, false);
                // Both heights accept 0 to 1,000,000 inclusive in length units. Each range and its
                // error provider are linked to each other before the range is attached to the
                // property.
                DrxProperties.DrxDataValidationFloatRange heightLine1Range = new DrxProperties.DrxDataValidationFloatRange(0.0, 1000000.0, ValidationRangeType.kLeftClosedRightClosed, true, Units.kLength);
                DrxProperties.DrxErrorProvider provider = new DrxProperties.DrxErrorProvider();
                heightLine1Range.ErrorProvider = provider;
                provider.Validator = heightLine1Range;
                heightLine1Property.ValidationArray.add(heightLine1Range, heightLine1Property);
                DrxProperties.DrxPropertyUtil.createPropertyStringListYesNo(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUseHeightLine2), pPropArray, 1, false);
                // pos marks the first row of the factors group: 3 after the height-line rows, or 0
                // if the height-line group could not be created.
                pos = 3;
                DrxProperties.DrxPropertyBase heightLine2Property = DrxProperties.DrxPropertyFloat.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine2), pPropArray, 2, Units.kLength, false);
                DrxProperties.DrxDataValidationFloatRange heightLine2Range = new DrxProperties.DrxDataValidationFloatRange(0.0, 1000000.0, ValidationRangeType.kLeftClosedRightClosed, true, Units.kLength);
                DrxProperties.DrxErrorProvider heightLine2Provider = new DrxProperties.DrxErrorProvider();
                heightLine2Range.ErrorProvider = heightLine2Provider;
                heightLine2Provider.Validator = heightLine2Range;
                heightLine2Property.ValidationArray.add(heightLine2Range, heightLine2Property);
            }
            // The factor group depends on the standard in the internationalization manager's
            // shared options, not on this instance. setDataToDialog and getDataFromDialog make the
            // same check, so the three must change together.
            if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeu)
            {
                properties.createPropertyArray(ref pPropArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupFactors), 2);
                if (pPropArray != null)
                {
                    // Traced with pos 3: underH1Row is 3, pos becomes 4 for the between row, and
                    // pos + 1 gives 5 for the above row. With pos 0 the rows are 0, 1 and 2.
                    int underH1Row = pos;
                    pos++;
                    DrxProperties.DrxPropertyBase underH1Property = DrxProperties.DrxPropertyInteger.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUnderH1), pPropArray, underH1Row, false);
                    // Each factor accepts whole percentages from 0 to 100 inclusive.
                    DrxProperties.DrxDataValidationIntRange underH1Range = new DrxProperties.DrxDataValidationIntRange(0, 100, ValidationRangeType.kLeftClosedRightClosed, true, Units.kPercent);
                    DrxProperties.DrxErrorProvider underH1Provider = new DrxProperties.DrxErrorProvider();
                    underH1Range.ErrorProvider = underH1Provider;
                    underH1Provider.Validator = underH1Range;
                    underH1Property.ValidationArray.add(underH1Range, underH1Property);
                    DrxProperties.DrxPropertyBase betweenH1andH2Property = DrxProperties.DrxPropertyInteger.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropBetweenH1andH2), pPropArray, pos, false);
                    DrxProperties.DrxDataValidationIntRange betweenH1andH2Range = new DrxProperties.DrxDataValidationIntRange(0, 100, ValidationRangeType.kLeftClosedRightClosed, true, Units.kPercent);
                    DrxProperties.DrxErrorProvider betweenH1andH2Provider = new DrxProperties.DrxErrorProvider();
                    betweenH1andH2Range.ErrorProvider = betweenH1andH2Provider;
                    betweenH1andH2Provider.Validator = betweenH1andH2Range;
                    betweenH1andH2Property.ValidationArray.add(betweenH1andH2Range, betweenH1andH2Property);
                    DrxProperties.DrxPropertyBase aboveH2Property = DrxProperties.DrxPropertyInteger.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAboveH2), pPropArray, pos + 1, false);
                    DrxProperties.DrxDataValidationIntRange aboveH2Range = new DrxProperties.DrxDataValidationIntRange(0, 100, ValidationRangeType.kLeftClosedRightClosed, true, Units.kPercent);
                    DrxProperties.DrxErrorProvider aboveH2Provider = new DrxProperties.DrxErrorProvider();
                    aboveH2Range.ErrorProvider = aboveH2Provider;
                    aboveH2Provider.Validator = aboveH2Range;
                    aboveH2Property.ValidationArray.add(aboveH2Range, aboveH2Property);
                }
            }
            // Returns kOk even when a group could not be created; that group is then simply
            // absent.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the fields into rows found by display name; a missing group is skipped without
        /// error.
        /// </summary>
        public override ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            using (DrxProperties.DrxPropertyParameters parameters = new DrxProperties.DrxPropertyParameters())
            {
                DrxProperties.DrxPropertyArray propertyGroup = null;
                if (context == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                bool add = context.Add;
                DrxProperties.DrxPropertyArrayArray properties = context.Properties;
                if (properties == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // beginSetingData is called with this object and the context's Add flag before the
                // base class writes its own rows.
                properties.beginSetingData(this, context.Add);
                base.setDataToDialog(context);
                properties.getPropertyArray(ref propertyGroup, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupHeightLines));
                if (propertyGroup != null)
                {
                    parameters.setFloatValue(this.mdHeightLine1, add, false, false, null);
                    DrxProperties.DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine1), propertyGroup, parameters);
                    DrxProperties.DrxPropertyUtil.setPropertyValueStringListYesNo(this.mbUseHeightLine2, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUseHeightLine2), propertyGroup, add);
                    parameters.setFloatValue(this.mdHeightLine2, add, !this.mbUseHeightLine2, false, null);
                    DrxProperties.DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine2), propertyGroup, parameters);
                }
                if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeu)
                {
                    properties.getPropertyArray(ref propertyGroup, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupFactors));
                    if (propertyGroup != null)
                    {
                        parameters.setIntValue(this.mnUnderH1, add, false, false, null);
                        DrxProperties.DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUnderH1), propertyGroup, parameters);
                        parameters.setIntValue(this.mnBetweenH1andH2, add, false, false, null);
                        DrxProperties.DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropBetweenH1andH2), propertyGroup, parameters);
                        parameters.setIntValue(this.mnAboveH2, add, false, false, null);
                        DrxProperties.DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAboveH2), propertyGroup, parameters);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the dialog back in the order setDataToDialog writes it. Each read writes straight
        /// into its field by reference, so when a later read fails and returns early, fields read
        /// before it may already hold new values.
        /// </summary>
        public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            ResultStatus status = 0;
            DrxProperties.DrxPropertyArray propertyGroup = null;
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // A value left unmodified in the dialog (kNotModified) counts as success here and in
            // every read below. Only other statuses stop the read.
            status = base.getDataFromDialog(context);
            if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
            {
                return status;
            }
            DrxProperties.DrxPropertyArrayArray properties = context.Properties;
            if (properties == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Without the property grid nothing is read, and kInvalidInput is returned.
            if (properties.DataGridView == null)
            {
                return ResultStatus.kInvalidInput;
            }
            properties.getPropertyArray(ref propertyGroup, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupHeightLines));
            if (propertyGroup != null)
            {
                status = DrxProperties.DrxPropertyFloat.getPropertyValue(ref this.mdHeightLine1, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine1), propertyGroup, true);
                if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
                {
                    return status;
                }
                status = DrxProperties.DrxPropertyUtil.getPropertyValueStringListYesNo(ref this.mbUseHeightLine2, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUseHeightLine2), propertyGroup);
                if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
                {
                    return status;
                }
                status = DrxProperties.DrxPropertyFloat.getPropertyValue(ref this.mdHeightLine2, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightLine2), propertyGroup, true);
                if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
                {
                    return status;
                }
            }
            // Factors are read only under the same kDeu condition used when their rows were
            // created; otherwise the fields keep their values.
            if (DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.AreaCalculationCurrentStandard == AreaCalculationStandard.kDeu)
            {
                properties.getPropertyArray(ref propertyGroup, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupFactors));
                if (propertyGroup != null)
                {
                    status = DrxProperties.DrxPropertyInteger.getPropertyValue(ref this.mnUnderH1, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropUnderH1), propertyGroup, true);
                    if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
                    {
                        return status;
                    }
                    status = DrxProperties.DrxPropertyInteger.getPropertyValue(ref this.mnBetweenH1andH2, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropBetweenH1andH2), propertyGroup, true);
                    if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
                    {
                        return status;
                    }
                    status = DrxProperties.DrxPropertyInteger.getPropertyValue(ref this.mnAboveH2, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAboveH2), propertyGroup, true);
                    if ((status != ResultStatus.kOk) && (status != ResultStatus.kNotModified))
                    {
                        return status;
                    }
                }
            }
            // Returns kOk rather than the last status, so a final kNotModified is reported as kOk.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Changes no options. It only checks that the property sits two levels below an object
        /// with a DataGridView, returning kInvalidInput at the first missing link.
        /// </summary>
        public override ResultStatus onPropertyModified(DrxProperties.DrxPropertyBase propertyModified)
        {
            if (propertyModified == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (propertyModified.Parent == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (propertyModified.Parent.Parent == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return ((propertyModified.Parent.Parent.DataGridView != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput);
        }

        /// <summary>
        /// Marshalled as a one-byte bool; working families are enabled for these options in every
        /// case.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isWorkingFamiliesEnabled()
        {
            return true;
        }

        /// <summary>
        /// There is one family, so the methods below accept only workingFamilyId 0 and return -1 or
        /// null for any other id.
        /// </summary>
        public override int getWorkingFamiliesCount()
        {
            return 1;
        }

        /// <summary>
        /// Same value as the Item UID that getParameters answers by pushing parser status 1.
        /// </summary>
        public override int getWorkingFamiliesModuleXMLId()
        {
            return 0x25f;
        }

        public override int getWorkingFamiliesFamilyXMLId(int workingFamilyId)
        {
            if (workingFamilyId == 0)
            {
                int num;
                // Standard 0x99 selects 0xbc3 and every other standard 0xbc2;
                // getWorkingFamiliesDefaultFamilyName makes the same split.
                if (this.CurrentStandard != 0x99)
                {
                    num = 0xbc2;
                }
                else
                {
                    num = 0xbc3;
                }
                return num;
            }
            return -1;
        }

        public override string getWorkingFamiliesModuleEditName()
        {
            return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupWorkingFamilies);
        }

        public override int getWorkingFamiliesModuleEditIndex()
        {
            return 0;
        }

        public override string getWorkingFamiliesFamilyEditName(int workingFamilyId)
        {
            if (workingFamilyId == 0)
            {
                return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationOptions_PropRoomAssignmentType);
            }
            return null;
        }

        public override string getWorkingFamiliesDictionaryName(int workingFamilyId)
        {
            if (workingFamilyId == 0)
            {
                // The dictionary name does not depend on the current standard.
                return "JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE";
            }
            return null;
        }

        public override string getWorkingFamiliesDefaultFamilyName(int workingFamilyId)
        {
            if (workingFamilyId == 0)
            {
                // The DIN277-2016 family name pairs with XML id 0xbc3 from
                // getWorkingFamiliesFamilyXMLId.
                if (this.CurrentStandard == 0x99)
                {
                    return "FileFamilyRoomAssignmentTypeDIN277-2016";
                }
                return "FileFamilyRoomAssignmentType";
            }
            return null;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isWorkingFamiliesWarningEnabled(Commands command)
        {
            // Warnings are enabled for formula evaluation, room selection and room creation, and
            // for no other command.
            if (((command == Commands.kCommandFormulaEvaluate) || (command == Commands.kCommandSelectRooms)) || (command == Commands.kCommandCreateRooms))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order matters. Defaults are set first so that values read from the standards file by
        /// getAreaCalculationStandard replace them, and base.resetToDefault runs last. The returned
        /// status comes from getAreaCalculationStandard, not from the base call.
        /// </summary>
        public override ResultStatus resetToDefault()
        {
            this.restoreDefaults();
            ResultStatus status = this.getAreaCalculationStandard();
            base.resetToDefault();
            return status;
        }

        /// <summary>
        /// Resets calculation and graphics defaults, including the level plan view data, and
        /// returns kOk in every case.
        /// </summary>
        public ResultStatus restoreDefaults()
        {
            this.restoreDefaultsCalculation();
            this.restoreDefaultsGraphics();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Leaves mbCopyDataOnLevelPlanViewChange and the level plan view data untouched.
        /// </summary>
        public ResultStatus restoreDefaultsCalculation()
        {
            this.initCalculation();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Unlike the constructor path, this also resets the level plan view data.
        /// </summary>
        public ResultStatus restoreDefaultsGraphics()
        {
            this.initGraphics();
            this.mLevelPlanViewData.reset();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Parses the standards file with this object set as the parser's data reader. A null file
        /// name returns kInvalidInput, and the using block still disposes the parser. An exception
        /// from init or getData is shown in an error task dialog naming the file, after which the
        /// method returns kOk.
        /// </summary>
        public ResultStatus getAreaCalculationStandard()
        {
            using (DrxXMLParser parser = new DrxXMLParser())
            {
                DrxResourceManager manager;
                string xMLStandardsFile = DrxAreaCalculationManager.instance().getXMLStandardsFile();
                try
                {
                    parser.DataReader = this;
                    if (xMLStandardsFile == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    parser.init(xMLStandardsFile);
                    parser.getData();
                }
                catch (Exception)
                {
                    manager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
                    DrxUiManager.instance().showTaskDialog_Error(DrxUiManager.instance().getCurrentDialog(), manager.getString("Task_Dialog_Error_XML"), string.Format(manager.getString("Task_Dialog_Error_XML"), manager.getString("ModuleNameBase")), xMLStandardsFile + " " + manager.getString("Task_Dialog_Error_XML_Desc"));
                }
            }
            return ResultStatus.kOk;
        }

        public ResultStatus setWorkingFamilyLoaded()
        {
            // Marks the room assignment type family as loaded only when mWorkingFamilies holds it
            // as DrxWorkingFamilyData; otherwise nothing changes and kOk is still returned.
            DrxWorkingFamilyData data = this.mWorkingFamilies.get(EWorkingFamilies.kRoomAssignmentType) as DrxWorkingFamilyData;
            if (data != null)
            {
                data.IsLoaded = true;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Casts the base's integer standard to and from the enum without a range check.
        /// </summary>
        public AreaCalculationStandard AreaCalculationCurrentStandard
        {
            get
            {
                return (AreaCalculationStandard)this.mnCurrentStandard;
            }
            set
            {
                this.mnCurrentStandard = (int)value;
            }
        }

        /// <summary>
        /// The setters of both height lines store the value as given, with no unit conversion and
        /// no range check.
        /// </summary>
        public double HeightLine1
        {
            get
            {
                return this.mdHeightLine1;
            }
            set
            {
                this.mdHeightLine1 = value;
            }
        }

        public double HeightLine2
        {
            get
            {
                return this.mdHeightLine2;
            }
            set
            {
                this.mdHeightLine2 = value;
            }
        }

        public bool UseHeightLine2
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbUseHeightLine2;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbUseHeightLine2 = value;
            }
        }

        /// <summary>
        /// No 0 to 100 check is made in these factor setters; only the dialog enforces that range.
        /// </summary>
        public int UnderH1
        {
            get
            {
                return this.mnUnderH1;
            }
            set
            {
                this.mnUnderH1 = value;
            }
        }

        public int BetweenH1andH2
        {
            get
            {
                return this.mnBetweenH1andH2;
            }
            set
            {
                this.mnBetweenH1andH2 = value;
            }
        }

        public int AboveH2
        {
            get
            {
                return this.mnAboveH2;
            }
            set
            {
                this.mnAboveH2 = value;
            }
        }

        public bool CopyDataOnLevelPlanViewChange
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbCopyDataOnLevelPlanViewChange;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbCopyDataOnLevelPlanViewChange = value;
            }
        }

        /// <summary>
        /// Returns the owned instance itself, so callers change it in place.
        /// </summary>
        public DrxLevelPlanViewData LevelPlanViewData
        {
            get
            {
                return this.mLevelPlanViewData;
            }
        }

        public string RoomGroupLastUsedNumber
        {
            get
            {
                return this.mRoomGroupLastUsedNumber;
            }
            set
            {
                this.mRoomGroupLastUsedNumber = value;
            }
        }

        public YesNo AreaCalculationFirstTimeExecuted
        {
            get
            {
                return this.mAreaCalculationFirstTimeExecuted;
            }
            set
            {
                this.mAreaCalculationFirstTimeExecuted = value;
            }
        }

        /// <summary>
        /// Each read runs process with kRuledComputationHeightValue on a fresh
        /// DrxAlgorithmContextData and returns the mdValue it leaves; nothing is cached.
        /// </summary>
        public double RuledComputationHeightValue
        {
            get
            {
                DrxAlgorithmContextData context = new DrxAlgorithmContextData();
                this.process(Jalranix.DrxEnums.ProcessType.kRuledComputationHeightValue, context);
                return context.mdValue;
            }
        }

        public string CurrentFamilyRoomAssignmentType
        {
            get
            {
                // Null when mWorkingFamilies has no DrxWorkingFamilyData under the room assignment
                // type key.
                DrxWorkingFamilyData data = this.mWorkingFamilies.get(EWorkingFamilies.kRoomAssignmentType) as DrxWorkingFamilyData;
                if (data == null)
                {
                    return null;
                }
                return data.FamilyName;
            }
        }

        public EDIN277_2016Status DIN277_2016Status
        {
            get
            {
                return this.mDIN277_2016Status;
            }
            set
            {
                this.mDIN277_2016Status = value;
            }
        }

        /// <summary>
        /// Sets only the calculation and graphics fields; the level plan view data keeps the state
        /// its field initializer gave it.
        /// </summary>
        private void init()
        {
            this.initCalculation();
            this.initGraphics();
        }

        private void initCalculation()
        {
            // The unit conversions run while a DrxTolerance of 1E-12 exists, and the using block
            // disposes it afterwards.
            using (DrxTolerance tolerance = new DrxTolerance(1E-12))
            {
                this.mdHeightLine1 = DrxContext.currentContext().units().convertMeterToFeetLength(1.0);
                this.mdHeightLine2 = DrxContext.currentContext().units().convertMeterToFeetLength(2.0);
                this.mbUseHeightLine2 = true;
                this.mnUnderH1 = 0;
                this.mnBetweenH1andH2 = 50;
                this.mnAboveH2 = 100;
            }
        }

        private void initGraphics()
        {
            this.mbCopyDataOnLevelPlanViewChange = true;
        }

        /// <summary>
        /// The nested finally blocks make base.Dispose(true) and then the disposal of
        /// mLevelPlanViewData run even if an earlier step throws. On the finalizer path only
        /// base.Dispose(false) runs, and the level plan view data is not touched.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.disposeManagedResources();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        this.mLevelPlanViewData.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }


        /// <summary>
        /// kHeightLines and kFactors equal the literals 1 and 2 passed to createPropertyArray, and
        /// kSize is the count, 3.
        /// </summary>
        public enum EPropertyGroupIndex
        {
            kWorkingFamilies,
            kHeightLines,
            kFactors,
            kSize
        }

        /// <summary>
        /// kRoomAssignmentType is 0, the only workingFamilyId the family methods accept, and the
        /// key passed to mWorkingFamilies.get.
        /// </summary>
        public enum EWorkingFamilies
        {
            kRoomAssignmentType,
            kSize
        }

        /// <summary>
        /// Parser status codes pushed by getParameters. They start at 2 because getParameters
        /// checks status 0 for Itemlist records and pushes 1 for Item UID 0x25f.
        /// </summary>
        public enum EXMLStatus
        {
            kAreaCalculationStandard = 2,
            kHeightLines = 3,
            kFactorsUnderRoof = 4
        }
    }
}
