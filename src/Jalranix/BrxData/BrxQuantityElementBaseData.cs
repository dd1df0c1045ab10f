using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Extends integer-id quantity data with a Revit element reference, shared-string name indexes
    /// and highlight geometry; subclasses pass their own quantity configuration to the protected
    /// registerData overload.
    /// </summary>
    public class BrxQuantityElementBaseData : BrxQuantityIntIdData
    {
        /// <summary>
        /// On configuration load, process filters out any item whose Id is at or above this bound,
        /// e.g. an Id of 3000000 gives kFilterOut, while 2999999 passes this test.
        /// </summary>
        private const int kQuantityIdBoundaryMax = 3000000;

        /// <summary>
        /// Field indexes read through getGeneralFieldValue and getGeneralFieldValueExt; the
        /// highlight parameter indexes are chosen per highlight method in process and checked by
        /// checkHighlightParam, and 486 to 490 are not used here.
        /// </summary>
        private const int kFieldQuantityIdDataPtrs = 475;
        private const int kFieldHighlightPlanSectionFaceParam = 476;
        private const int kFieldHighlightElevationSectionFaceParam = 477;
        private const int kFieldHighlightMiddleSectionFaceParam = 478;
        private const int kFieldHighlightSectionFaceParam = 479;
        private const int kFieldHighlightSectionParam = 480;
        private const int kFieldHighlightRoomParam = 481;
        private const int kFieldHighlightSpaceParam = 482;
        private const int kFieldHighlightLevelParam = 483;
        private const int kFieldIgnoreData = 484;
        private const int kFieldHostedDataPtrs = 485;
        private const int kFieldStructural = 491;
        private const int kFieldStructuralUsage = 492;
        private const int kFieldFunction = 493;
        private const int kFieldHaveSubelements = 494;
        private const int kFieldLevel = 495;
        private const int kFieldHighlightPartsParam = 496;
        private const int kFieldHighlightMaterialParam = 497;
        private const int kFieldHighlightCategoryParam = 498;
        private const int kFieldHighlightLayersParam = 499;
        private const int kFieldHighlightFinishesParam = 500;
        private const int kFieldHighlightCutsParam = 501;
        private const int kFieldHighlightZonesParam = 502;
        private const int kFieldHighlightPhasesParam = 503;
        private const int kFieldHighlightWorksetsParam = 504;
        private const int kFieldHighlightGroupsParam = 505;
        private const int kFieldHighlightAssembliesParam = 506;
        private const int kFieldHighlightOpeningsParam = 507;

        /// <summary>
        /// Sort positions of the hidden columns declared in createInvisiblePropertiesToDialog,
        /// keeping family, type and the flags in a fixed order.
        /// </summary>
        private const int kSortIndexFamily = 100;
        private const int kSortIndexType = 101;
        private const int kSortIndexFamilyAndType = 102;
        private const int kSortIndexHaveOverride = 103;
        private const int kSortIndexStructural = 104;
        private const int kSortIndexStructuralUsage = 105;
        private const int kSortIndexFunction = 106;
        private const int kSortIndexHaveSubElements = 107;

        /// <summary>
        /// Readonly, so copyFrom copies into these id objects with setElement instead of replacing
        /// them; Dispose releases both.
        /// </summary>
        protected readonly BrxElementId mElementId = new BrxElementId();
        protected readonly BrxElementId mElementTypeId = new BrxElementId();
        /// <summary>
        /// Shared-string index of the level name; a negative value makes getLevel show the
        /// localized non-associated text. Unlike family and type it starts at 0, so it only turns
        /// negative through setSharedStrings with no level or through the setter.
        /// </summary>
        protected short mSharedStringsLevel;
        // -1: no family or type name stored (a part of an element, a layer, has none of its own).
        protected short mSharedStringsFamily = -1;
        /// <summary>
        /// Same rule as the family index: a negative value sends getType to the parent element
        /// data.
        /// </summary>
        protected short mSharedStringsType = -1;
        /// <summary>
        /// Face loops used by the plan and elevation section-face highlight methods; created on the
        /// first add, so null means no face was ever stored.
        /// </summary>
        protected BrxFaceDataArray mFaces;
        /// <summary>
        /// Geometry used by the section highlight method; filled by setGeometry when face geometry
        /// is not requested.
        /// </summary>
        protected BrxFaceDataArray mSolids;
        /// <summary>
        /// When false, a configuration load filters the item out, unless the highlight method is
        /// kElement, which returns before this flag is read.
        /// </summary>
        protected bool mbIsValid;

        /// <summary>
        /// Context 2 asks for the element id object; every other context gets the integer id held
        /// by the base class.
        /// </summary>
        public override object getDataId(int context)
        {
            if (context == 2)
                return mElementId;

            return mnId;
        }

        /// <summary>
        /// Data of any other type is ignored and the base copy is skipped as well. The face and
        /// solid arrays are assigned by reference, so after a copy both objects share the same
        /// arrays and faces added through one appear in the other.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            BrxQuantityElementBaseData pEntity = obj as BrxQuantityElementBaseData;
            if (pEntity == null)
                return;

            mElementId.setElement(pEntity.mElementId);
            mElementTypeId.setElement(pEntity.mElementTypeId);
            mSharedStringsLevel = pEntity.mSharedStringsLevel;
            mSharedStringsFamily = pEntity.mSharedStringsFamily;
            mSharedStringsType = pEntity.mSharedStringsType;
            mFaces = pEntity.mFaces;
            mSolids = pEntity.mSolids;
            mbIsValid = pEntity.mbIsValid;

            // Copy data from parent
            base.copyFrom(obj, context);
        }

        /// <summary>
        /// Pushes the override state from isOverriden(true) into the FieldHaveOverride property
        /// with no group name.
        /// </summary>
        public override ResultStatus getAdditionalDataFromDialog(BrxPropertiesContext context)
        {
            bool bValue = isOverriden(true);
            return BrxBuildingbookUtil.boolParameterSetDataToDialog(context, bValue, "FieldHaveOverride", null, false, false);
        }

        /// <summary>
        /// Runs in one of two modes. With CountFacesForHighlightEnabled it only adds the number of
        /// stored faces (plan or elevation face methods) or solids (section method) to the running
        /// total, e.g. 3 faces and a total of 10 give 13, and draws nothing. Otherwise, if
        /// HighlightElements is set, kElement adds the element id and the face or section methods
        /// emit hatch lines.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext pContext = obj as BrxHighlightContext;
            if (pContext == null) return ResultStatus.kInvalidInput;

            BrxFaceDataArray faceDataArr;
            BrxFaceDataArray solidsArr;
            // The curve array is created on every call, including counting calls, and is disposed
            // when the using block ends, after addCurves has consumed it.
            using (CurveArray curveArray = new CurveArray())
            {
                if (pContext.CountFacesForHighlightEnabled == true)
                {
                    if (pContext.HighlightMethod == HighlightMethod.kHighlightByPlanSectionFace ||
                        pContext.HighlightMethod == HighlightMethod.kHighlightByElevationSectionFace)
                    {
                        faceDataArr = mFaces;
                        if (faceDataArr == null) return ResultStatus.kOk;

                        pContext.TotalCountOfFacesForHighlight = faceDataArr.Count + pContext.TotalCountOfFacesForHighlight;
                        return ResultStatus.kOk;
                    }
                    else if (pContext.HighlightMethod == HighlightMethod.kHighlightBySection)
                    {
                        solidsArr = mSolids;
                        if (solidsArr == null) return ResultStatus.kOk;

                        pContext.TotalCountOfFacesForHighlight = solidsArr.Count + pContext.TotalCountOfFacesForHighlight;
                        return ResultStatus.kOk;
                    }
                    else
                    {
                        return ResultStatus.kOk;
                    }
                }

                // The counting branch has already returned, so a single call never both counts and
                // draws.
                if (pContext.HighlightElements == false)
                    return ResultStatus.kOk;

                if (pContext.HighlightMethod == HighlightMethod.kElement)
                {
                    pContext.ElementIds.add(mElementId.ElementId);
                    return ResultStatus.kOk;
                }

                // Highlight methods other than those tested here, such as by level or by room,
                // fall through to kOk without drawing.
                if (pContext.HighlightMethod == HighlightMethod.kHighlightByPlanSectionFace || 
                    pContext.HighlightMethod == HighlightMethod.kHighlightByElevationSectionFace)
                {
                    faceDataArr = mFaces;
                    if (faceDataArr == null) return ResultStatus.kOk;

                    // generateHashLines fills curveArray, and addCurves then receives those curves
                    // together with the face count.
                    faceDataArr.generateHashLines(pContext, curveArray);
                    pContext.addCurves(curveArray, mFaces.Count);
                    return ResultStatus.kOk;
                }

                if (pContext.HighlightMethod == HighlightMethod.kHighlightBySection)
                {
                    solidsArr = mSolids;
                    if (solidsArr == null) return ResultStatus.kOk;

                    solidsArr.generateHashLines(pContext, curveArray);
                    pContext.addCurves(curveArray, mSolids.Count);
                    return ResultStatus.kOk;
                }

                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// SkipCalculation is set while an edited calculation type exists whose UI is not yet
        /// updated; it is set before the hidden check, so hidden contexts carry the flag as well.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null) return ResultStatus.kInvalidInput;

            BrxBuildingBookCalculationTypeData editedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
            context.SkipCalculation = editedCalculationType != null && !editedCalculationType.UiUpdated;

            if (context.Type == PropertiesContextType.kHidden)
                return ResultStatus.kOk;

            return base.createProperties(context);
        }

        /// <summary>
        /// The ignore flag comes from field 484; if the field cannot be read, ignoreData stays
        /// false and the context is told not to ignore.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            if (context == null) return ResultStatus.kInvalidInput;

            bool ignoreData = false;
            getGeneralFieldValueExt(kFieldIgnoreData, ref ignoreData);
            context.IgnoreData = ignoreData;

            return base.setDataToDialog(context);
        }

        /// <summary>
        /// Registers a plain new instance in the cache as the prototype of this data type.
        /// Internationalization and configuration registration follow. Only the cache result is
        /// returned, so failures of the later two registrations do not show in the result.
        /// </summary>
        protected ResultStatus registerData(BrxRegisterContextData registerContextData, Jalranix.CyvivikData.CyvivikQuantityConfigurationData quantityConfigurationData)
        {
            DataType dataType = getDataType();
            ResultStatus ret = BrxCacheManager.registerObject(dataType, createNew(NewDataType.kNewInstance));
            if (registerContextData != null && registerContextData.InternationalizationManager != null)
                registerContextData.InternationalizationManager.registerQuantityData(dataType);
            // Quantity configuration registration runs even when registerContextData is null,
            // unlike the internationalization step.
            Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().registerQuantityData(dataType, quantityConfigurationData);
            return ret;
        }

        /// <summary>
        /// A priority query only reports element-level priority and registers nothing. Any other
        /// call registers the base hierarchy first, then the override, structural and sub-element
        /// field definitions as UI-editable.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            // Register data in upper hierarchy
            base.registerData(registerContextData);

            // Register fields
            BrxFieldsManager pBrxFieldsManager = BrxFieldsManager.instance();
            // Without a fields manager the base registration still stands; only the field
            // definitions are skipped.
            if (pBrxFieldsManager == null) return;

            BrxFieldDefinitionDataString pHaveElementOverrideDefDataEx = new BrxFieldDefinitionDataString();
            if (pHaveElementOverrideDefDataEx != null)
            {
                pHaveElementOverrideDefDataEx.UiEditable = true;
                pBrxFieldsManager.addFieldDefinition(Fields.kBbiHaveOverride, pHaveElementOverrideDefDataEx);
            }

            BrxFieldDefinitionDataString pBrxStructuralFieldDefDataEx = new BrxFieldDefinitionDataString();
            if (pBrxStructuralFieldDefDataEx != null)
            {
                pBrxStructuralFieldDefDataEx.UiEditable = true;
                pBrxFieldsManager.addFieldDefinition(Fields.kBbiStructural, pBrxStructuralFieldDefDataEx);
            }

            BrxFieldDefinitionDataString pBrxHaveSubelementsFieldDefDataEx = new BrxFieldDefinitionDataString();
            if (pBrxHaveSubelementsFieldDefDataEx != null)
            {
                pBrxHaveSubelementsFieldDefDataEx.UiEditable = true;
                pBrxFieldsManager.addFieldDefinition(Fields.kBbiHaveSubelements, pBrxHaveSubelementsFieldDefDataEx);
            }
        }

        /// <summary>
        /// Handles the element lookup callback and the configuration load; for any other process
        /// type the base runs and this method returns kOk whatever the base returned.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            // Lookup by element id: a match stores this object in ExtraData and sets FoundData. A
            // miss also returns kOk, so callers must read FoundData rather than the status.
            if (processType == ProcessType.kProcessTypeIdApplicationCallback9)
            {
                if (context == null) return ResultStatus.kInvalidInput;

                if (mElementId.CompareTo(context.IntValue) == 0)
                {
                    context.ExtraData = this;
                    context.FoundData = true;
                }

                return ResultStatus.kOk;
            }

            // Configuration load decides, for the highlight method in IntValue, whether the item
            // is kept, in three steps: forward to hosted data (except for kElement), check the
            // method's highlight field, then apply the id bound and the validity flag.
            if (processType == ProcessType.kConfigurationLoad15)
            {
                HighlightMethod eHiglightMethod = (HighlightMethod)context.IntValue;
                ResultStatus rsRet = ResultStatus.kOk;

                switch (eHiglightMethod)
                {
                    case HighlightMethod.kElement:
                        break;
                    default:
                        {
                            BrxQuantityDataArray pHostedQuantityDataArr = null;
                            if (getGeneralFieldValueExt(kFieldHostedDataPtrs, ref pHostedQuantityDataArr) == ResultStatus.kOk &&
                                pHostedQuantityDataArr != null && pHostedQuantityDataArr.size() > 0)
                            {
                                bool bFoundData = false;
                                BrxQuantityData pHostedQuantityData;
                                for (int i = 0; i < pHostedQuantityDataArr.size(); ++i)
                                {
                                    pHostedQuantityData = pHostedQuantityDataArr.getAt(i) as BrxQuantityData;
                                    if (pHostedQuantityData == null)
                                        continue;

                                    ResultStatus nFind = pHostedQuantityData.process(ProcessType.kConfigurationLoad15, context);
                                    // An aborted transaction stops at once. Invalid data or a
                                    // missing value from a hosted item is ignored, kOk marks that
                                    // something was found, and any other code is kept in rsRet,
                                    // with the last one winning.
                                    switch (nFind)
                                    {
                                        case ResultStatus.kTransactionAborted:
                                            return nFind;
                                        case ResultStatus.kInvalidData:
                                        case ResultStatus.kParameterHasNoValue:
                                            break;
                                        case ResultStatus.kOk:
                                            bFoundData = true;
                                            break;
                                        default:
                                            rsRet = nFind;
                                            break;
                                    }
                                }

                                // One successful hosted item outweighs any failure code, e.g.
                                // hosted results kFilterOut then kOk leave rsRet as kOk.
                                if (bFoundData == true)
                                    rsRet = ResultStatus.kOk;
                            }
                            break;
                        }
                }

                ResultStatus rsCheck = ResultStatus.kOk;
                // Methods that are not listed keep rsCheck as kOk and go straight to the id and
                // validity test.
                switch (eHiglightMethod)
                {
                    case HighlightMethod.kHighlightBySection:
                        rsCheck = checkHighlightParam(kFieldHighlightSectionParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByElevationSectionFace:
                        rsCheck = checkHighlightParam(kFieldHighlightElevationSectionFaceParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByMiddleSectionFace:
                        rsCheck = checkHighlightParam(kFieldHighlightMiddleSectionFaceParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightBySectionFace:
                        rsCheck = checkHighlightParam(kFieldHighlightSectionFaceParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByPlanSectionFace:
                        rsCheck = checkHighlightParam(kFieldHighlightPlanSectionFaceParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByLevel:
                        rsCheck = checkHighlightParam(kFieldHighlightLevelParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByRoom:
                        rsCheck = checkHighlightParam(kFieldHighlightRoomParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightBySpace:
                        rsCheck = checkHighlightParam(kFieldHighlightSpaceParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByMaterial:
                        rsCheck = checkHighlightParam(kFieldHighlightMaterialParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByCategory:
                        rsCheck = checkHighlightParam(kFieldHighlightCategoryParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByLayers:
                        rsCheck = checkHighlightParam(kFieldHighlightLayersParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByCuts:
                        rsCheck = checkHighlightParam(kFieldHighlightCutsParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByFinishes:
                        rsCheck = checkHighlightParam(kFieldHighlightFinishesParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByZones:
                        rsCheck = checkHighlightParam(kFieldHighlightZonesParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByPhases:
                        rsCheck = checkHighlightParam(kFieldHighlightPhasesParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByWorksets:
                        rsCheck = checkHighlightParam(kFieldHighlightWorksetsParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByGroups:
                        rsCheck = checkHighlightParam(kFieldHighlightGroupsParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByAssemblies:
                        rsCheck = checkHighlightParam(kFieldHighlightAssembliesParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByOpenings:
                        rsCheck = checkHighlightParam(kFieldHighlightOpeningsParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    case HighlightMethod.kHighlightByParts:
                        rsCheck = checkHighlightParam(kFieldHighlightPartsParam, ResultStatus.kInvalidData, ResultStatus.kParameterHasNoValue);
                        break;
                    // kElement skips the hosted loop, so rsRet is still kOk here; the item is
                    // filtered out only when its element can no longer be resolved.
                    case HighlightMethod.kElement:
                        if (ElementId.getElement() == null) return ResultStatus.kFilterOut;
                        return rsRet;
                }

                // A failed field check returns its own code, such as kParameterHasNoValue, before
                // the id bound and validity are looked at.
                if (rsCheck != ResultStatus.kOk)
                    return rsCheck;

                if (Id >= kQuantityIdBoundaryMax || !IsValid)
                    return ResultStatus.kFilterOut;

                return rsRet;
            }

            base.process(processType, context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the field as a double. kInvalidData maps to rsNotValid and an abort passes
        /// through. A found value equal to zero maps to rsNotSet, while a missing field or a
        /// nonzero value gives kOk. For example, field 480 read as 0 yields kParameterHasNoValue at
        /// the call sites in process, which are exactly the codes the hosted loop there treats as
        /// nothing found.
        /// </summary>
        private ResultStatus checkHighlightParam(int nFieldIndex, ResultStatus rsNotValid, ResultStatus rsNotSet)
        {
            double dValue = 0;
            ResultStatus eRetCode = getGeneralFieldValueExt(nFieldIndex, ref dValue);

            if (eRetCode == ResultStatus.kInvalidData)
                return rsNotValid;

            if (eRetCode == ResultStatus.kTransactionAborted)
                return ResultStatus.kTransactionAborted;

            if (eRetCode != ResultStatus.kNotFound && BrxUtilDb.compare(dValue, 0d) == CompareStatus.kEquals)
                return rsNotSet;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The level, family and type fields are answered, and the result is eNoData even when
        /// sValue was set. Callers must read sValue rather than rely on the return code.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            // Indexes other than these three leave sValue unchanged, and no base lookup is made.
            if (nIndex == kFieldLevel)
                sValue = BrxUtil.getLevelAsString(mElementId.getElement());
            else if (nIndex == (int)GeneralFields.kFamilyName)
                sValue = getFamily();
            else if (nIndex == (int)GeneralFields.kTypeName)
                sValue = getType();

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Adds this element's quantity id to the id array held in field 475. Without the array the
        /// call fails with kInvalidInput. An existing id is reused; only when none exists and
        /// bCreateUniqueQuantityId is set is one created, using the element's level. With the flag
        /// off, nothing is added yet kOk is returned. Ids already present are not added twice.
        /// </summary>
        public ResultStatus setQuantityId(Element elem, bool bCreateUniqueQuantityId)
        {
            if (elem == null) return ResultStatus.kInvalidInput;

            BrxIntArray quantityIdArr = null;
            getGeneralFieldValue(kFieldQuantityIdDataPtrs, ref quantityIdArr);
            if (quantityIdArr == null) return ResultStatus.kInvalidInput;

            BrxBbiQuantityIdData pQuantityIdData = null;
            if (bCreateUniqueQuantityId == true)
            {
                if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elem.Id, ref pQuantityIdData) != ResultStatus.kOk || pQuantityIdData == null)
                {
                    Level pLevel = null;
                    BrxUtil.getLevel(elem, ref pLevel);
                    BrxBbiQuantityIdManager.instance().createQuantityId(elem, pLevel, ref pQuantityIdData);
                }
            }

            if (pQuantityIdData != null)
            {
                if (quantityIdArr.Contains(pQuantityIdData.Id) == false)
                    quantityIdArr.Add(pQuantityIdData.Id);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// A negative index defers to the parent element data, which may in turn defer to its own
        /// parent. An empty string means there is no calculation context or type, while a single
        /// space means the lookup gave nothing, so the two cases can be told apart.
        /// </summary>
        public virtual string getFamily()
        {
            // A layer without a name of its own shows its element's.
            if (mSharedStringsFamily < 0 && mParentData is BrxQuantityElementBaseData parent)
                return parent.getFamily();
            string sValue = null;
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null) return "";
            BrxBuildingBookCalculationTypeData calculationTypeData = calculationContextData.CurrentCalculationType;
            if (calculationTypeData == null) return "";
            sValue = null;
            calculationTypeData.BuildingData.SharedStringsData.getString(mSharedStringsFamily, ref sValue);
            if (string.IsNullOrEmpty(sValue))
                sValue = " ";

            return sValue;
        }

        /// <summary>
        /// Works the same way as getFamily, using the type index and the parent's getType.
        /// </summary>
        public virtual string getType()
        {
            // A layer without a name of its own shows its element's.
            if (mSharedStringsType < 0 && mParentData is BrxQuantityElementBaseData parent)
                return parent.getType();
            string sValue = null;
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null) return "";
            BrxBuildingBookCalculationTypeData calculationTypeData = calculationContextData.CurrentCalculationType;
            if (calculationTypeData == null) return "";
            sValue = null;
            calculationTypeData.BuildingData.SharedStringsData.getString(mSharedStringsType, ref sValue);
            if (string.IsNullOrEmpty(sValue))
                sValue = " ";

            return sValue;
        }

        /// <summary>
        /// Unlike family and type there is no parent fallback. A negative index gives the localized
        /// non-associated level text, and the result is empty whenever the international resource
        /// manager is missing, even if the index is valid.
        /// </summary>
        public virtual string getLevel()
        {
            string sValue = null;
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null) return "";
            BrxBuildingBookCalculationTypeData calculationTypeData = calculationContextData.CurrentCalculationType;
            if (calculationTypeData == null) return "";
            BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (pResourceManager == null) return "";

            sValue = null;
            short nSharedStringsLevel = mSharedStringsLevel;
            if (nSharedStringsLevel < 0)
                sValue = pResourceManager.getString("Str_Non_Associated_Level");
            else
                calculationTypeData.BuildingData.SharedStringsData.getString(nSharedStringsLevel, ref sValue);

            return sValue;
        }

        /// <summary>
        /// Builds a new context menu and installs it on the grid, replacing any menu already there.
        /// Add and Delete are enabled only while no calculation type is being edited or the edited
        /// one has its UI updated. Separators close the add/delete group and the highlight item,
        /// split expand/collapse from the go-to items, and precede the override pair when a go-to
        /// item exists. With only bHighlight set, the menu is Highlight followed by one separator.
        /// </summary>
        public ResultStatus createContextMenu(BrxPropertiesContext context, bool bAdd, bool bRemove, bool bHighlight, bool bExpandCollapse, bool bGotoElement, bool bGotoHostElement, bool bSetRemoveOverride)
        {
            BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            bool bMenuItemPresented = false;
            bool bEditable = true;

            if (context.Properties.DataGridView == null)
                return ResultStatus.kInvalidInput;

            if (pResourceManager == null)
                return ResultStatus.kInvalidInput;

            BrxIUiContextMenu uiContextMenu = context.Properties.DataGridView as BrxIUiContextMenu;
            if (uiContextMenu == null) return ResultStatus.kInvalidInput;

            System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();

            // get edited calculation type
            BrxBuildingBookCalculationTypeData editedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
            if (editedCalculationType != null)
                bEditable = editedCalculationType.UiUpdated;

            if (bAdd == true)
            {
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_AddRow"), MenuItems.kAdd, bEditable, context.Properties.getImageForIndex(0));
                bMenuItemPresented = true;
            }
            if (bRemove == true)
            {
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_DeleteRow"), MenuItems.kDelete, bEditable, context.Properties.getImageForIndex(1));
            }
            // The flag is reset so that from here on it tracks only the go-to items, which decide
            // the separator before the override pair.
            if (bRemove == true || bMenuItemPresented == true)
            {
                BrxUiMenuItem.addMenuItemSeparator(menu);
                bMenuItemPresented = false;
            }

            if (bHighlight == true)
            {
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_Highlight"), MenuItems.kHighlight, context.Properties.getImageForIndex(2));
                BrxUiMenuItem.addMenuItemSeparator(menu);
            }

            if (bExpandCollapse == true)
            {
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_ExpandAll"), MenuItems.kExpandAll, context.Properties.getImageForIndex(0));
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_CollapseAll"), MenuItems.kCollapseAll, context.Properties.getImageForIndex(1));

                if (bGotoElement == true || bGotoHostElement == true)
                    BrxUiMenuItem.addMenuItemSeparator(menu);
            }

            if (bGotoElement == true)
            {
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_GoToElement"), MenuItems.kGoToElement, context.Properties.getImageForIndex(6));
                bMenuItemPresented = true;
            }

            if (bGotoHostElement == true)
            {
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_GoToHostElement"), MenuItems.kGoToHostElement, context.Properties.getImageForIndex(7));
                bMenuItemPresented = true;
            }

            if (bSetRemoveOverride == true)
            {
                if (bMenuItemPresented == true)
                    BrxUiMenuItem.addMenuItemSeparator(menu);
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_SetOverride"), MenuItems.kSetOverride, context.Properties.getImageForIndex(3));
                BrxUiMenuItem.addMenuItem(menu, uiContextMenu, pResourceManager.getString("MenuItem_RemoveOverride"), MenuItems.kRemoveOverride, context.Properties.getImageForIndex(4));
            }

            context.Properties.DataGridView.ContextMenuStrip = menu;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// FieldHaveOverride is always declared; the other columns depend on the flags. The field
        /// names and sort indexes must match those filled by addInvisiblePropertiesToDialog.
        /// </summary>
        public ResultStatus createInvisiblePropertiesToDialog(string groupName, BrxPropertiesContext context, BrxInvisibleColumnsData invisibleColumns)
        {
            if (invisibleColumns == null) return ResultStatus.kInvalidInput;

            if (invisibleColumns.AddFamilyAndType == true)
            {
                BrxBuildingbookUtil.stringParameterCreateProperty(context, "FieldFamily", groupName, kSortIndexFamily, false);
                BrxBuildingbookUtil.stringParameterCreateProperty(context, "FieldType", groupName, kSortIndexType, false);
                BrxBuildingbookUtil.stringParameterCreateProperty(context, "FieldFamilyAndType", groupName, kSortIndexFamilyAndType, false);
            }

            BrxBuildingbookUtil.boolParameterCreateProperty(context, "FieldHaveOverride", groupName, kSortIndexHaveOverride, Fields.kBbiHaveOverride, false, true);

            if (invisibleColumns.AddStructural == true)
            {
                BrxBuildingbookUtil.boolParameterCreateProperty(context, "FieldStructural", groupName, kSortIndexStructural, Fields.kBbiStructural, false, true);
            }

            if (invisibleColumns.AddStructuralUsage == true)
            {
                BrxBuildingbookUtil.stringParameterCreateProperty(context, "FieldStructuralUsage", groupName, kSortIndexStructuralUsage, false);
            }

            if (invisibleColumns.AddFunction == true)
            {
                BrxBuildingbookUtil.stringParameterCreateProperty(context, "FieldFunction", groupName, kSortIndexFunction, false);
            }

            if (invisibleColumns.AddHaveSubelements == true)
            {
                BrxBuildingbookUtil.boolParameterCreateProperty(context, "FieldHaveSubElements", groupName, kSortIndexHaveSubElements, Fields.kBbiHaveSubelements, false, true);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets AddFamilyAndType; the other columns follow the defaults of a new
        /// BrxInvisibleColumnsData.
        /// </summary>
        public ResultStatus createInvisiblePropertiesToDialog(string groupName, BrxPropertiesContext context)
        {
            BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData();
            invisibleColumns.AddFamilyAndType = true;

            return createInvisiblePropertiesToDialog(groupName, context, invisibleColumns);
        }

        /// <summary>
        /// Fills the hidden columns in the order they were declared and returns the first failing
        /// status, leaving the later columns unfilled.
        /// </summary>
        public ResultStatus addInvisiblePropertiesToDialog(string groupName, BrxPropertiesContext context, BrxInvisibleColumnsData invisibleColumns)
        {
            ResultStatus rsResult;
            string sValue = null;
            string sFamily, sType, sFamilyAndType;

            if (invisibleColumns == null) return ResultStatus.kInvalidInput;

            if (invisibleColumns.AddFamilyAndType == true)
            {
                sFamily = getFamily();
                sType = getType();
                // With both names missing, each is a single space, so " :  " trims to ":" and is
                // then shown as a single space. With only the family missing the text is ": Type".
                sFamilyAndType = string.Format("{0}: {1}", sFamily, sType);
                sFamilyAndType = sFamilyAndType.Trim();
                if (sFamilyAndType == ":")
                    sFamilyAndType = " ";

                // A column whose text is blank, including the single-space placeholder, is made
                // read-only.
                bool bIsReadOnly = string.IsNullOrWhiteSpace(sFamily);
                rsResult = BrxBuildingbookUtil.stringParameterSetDataToDialog(context, sFamily, "FieldFamily", groupName, false, true, bIsReadOnly);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;

                bIsReadOnly = string.IsNullOrWhiteSpace(sType);
                rsResult = BrxBuildingbookUtil.stringParameterSetDataToDialog(context, sType, "FieldType", groupName, false, true, bIsReadOnly);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;

                bIsReadOnly = string.IsNullOrWhiteSpace(sFamilyAndType);
                rsResult = BrxBuildingbookUtil.stringParameterSetDataToDialog(context, sFamilyAndType, "FieldFamilyAndType", groupName, false, true, bIsReadOnly);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;
            }

            // The override flag is always filled, matching the column that
            // createInvisiblePropertiesToDialog always declares.
            bool bIsVisible = isOverriden(true);
            rsResult = BrxBuildingbookUtil.boolParameterSetDataToDialog(context, bIsVisible, "FieldHaveOverride", groupName, true, false);
            if (rsResult != ResultStatus.kOk)
                return rsResult;

            if (invisibleColumns.AddStructural == true)
            {
                bool bStructural = false;
                // The read status is ignored, so a missing field shows as false or as an empty,
                // read-only text.
                getGeneralFieldValue(kFieldStructural, ref bStructural);
                rsResult = BrxBuildingbookUtil.boolParameterSetDataToDialog(context, bStructural, "FieldStructural", groupName, true, false);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;
            }

            if (invisibleColumns.AddStructuralUsage == true)
            {
                sValue = null;
                getGeneralFieldValue(kFieldStructuralUsage, ref sValue);
                bool bIsReadOnly = string.IsNullOrWhiteSpace(sValue);
                rsResult = BrxBuildingbookUtil.stringParameterSetDataToDialog(context, sValue, "FieldStructuralUsage", groupName, false, true, bIsReadOnly);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;
            }

            if (invisibleColumns.AddFunction == true)
            {
                sValue = null;
                getGeneralFieldValue(kFieldFunction, ref sValue);
                bool bIsReadOnly = string.IsNullOrWhiteSpace(sValue);
                rsResult = BrxBuildingbookUtil.stringParameterSetDataToDialog(context, sValue, "FieldFunction", groupName, false, true, bIsReadOnly);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;
            }

            if (invisibleColumns.AddHaveSubelements == true)
            {
                bool bHaveSubElements = false;
                getGeneralFieldValue(kFieldHaveSubelements, ref bHaveSubElements);
                rsResult = BrxBuildingbookUtil.boolParameterSetDataToDialog(context, bHaveSubElements, "FieldHaveSubElements", groupName, true, false);
                if (rsResult != ResultStatus.kOk)
                    return rsResult;
            }

            return ResultStatus.kOk;
        }

        public ResultStatus addInvisiblePropertiesToDialog(string groupName, BrxPropertiesContext context)
        {
            BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData();
            invisibleColumns.AddFamilyAndType = true;

            return addInvisiblePropertiesToDialog(groupName, context, invisibleColumns);
        }

        /// <summary>
        /// Stores the loops exactly as given, with no conversion or orientation, and with no curve
        /// or normal. The face is added even when every loop is null. It is added to the list
        /// before its loops are filled, so the list holds the finished face.
        /// </summary>
        public ResultStatus addFaces(CurveArrArray curveArrArray, EFaceType faceType)
        {
            BrxFaceData faceData = new BrxFaceData();
            if (curveArrArray == null) return ResultStatus.kInvalidInput;

            if (mFaces == null) mFaces = new BrxFaceDataArray();

            BrxFaceDataArray faces = mFaces;
            if (faces == null) return ResultStatus.kInvalidInput;

            faces.Add(faceData);
            faceData.Info = (byte)faceType;

            foreach (CurveArray curveArray in curveArrArray)
            {
                if (curveArray == null) continue;

                faceData.addLoop(curveArray);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds one face after normalizing the loops: curves become lines and arcs, loops are
        /// optionally rebuilt, then oriented, then collinear pieces are joined. joinCollinearCurves
        /// may replace the reference curve through its ref argument, and the face stores that
        /// result rather than the curve passed in.
        /// </summary>
        public ResultStatus addFaces(CurveArrArray curveArrArray, Curve curve, XYZ normal, EFaceType faceType, bool bGetCurveLoops)
        {
            BrxFaceData faceData = new BrxFaceData();

            Curve noTransformCurve = curve;

            if (curveArrArray == null) return ResultStatus.kInvalidInput;

            if (mFaces == null) mFaces = new BrxFaceDataArray();

            BrxFaceDataArray faces = mFaces;
            if (faces == null) return ResultStatus.kInvalidInput;
            faces.Add(faceData);

            BrxGeometryUtils.convertCurveArrayToLinesAndArcs(curveArrArray);

            if (bGetCurveLoops == true)
            {
                BrxGeometryUtils.getCurveLoops(curveArrArray, true);
            }

            // orient created loops in Curve Arrays
            BrxGeometryUtils.orientCurves(curveArrArray);

            // join collinear curves in Curve Arrays
            BrxGeometryUtils.joinCollinearCurves(curveArrArray, true, true, ref noTransformCurve);

            foreach (CurveArray curveArray in curveArrArray)
            {
                if (curveArray == null) continue;

                faceData.addLoop(curveArray);
            }

            faceData.Curve = noTransformCurve;
            faceData.Normal = normal;
            faceData.Info = (byte)faceType;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gathers the edge loops of every non-null face into one curve set, so the whole array
        /// becomes a single face data with loop rebuilding on.
        /// </summary>
        public ResultStatus addFaces(FaceArray faceArray, Curve curve, XYZ normal, EFaceType faceType)
        {
            using (CurveArrArray curveArrArray = new CurveArrArray())
            {
                if (faceArray == null) return ResultStatus.kInvalidInput;

                foreach (Face curFace in faceArray)
                {
                    if (curFace == null)
                        continue;

                    // A variable declared in a using statement is read-only and cannot be passed
                    // by ref, so an alias to the same array is passed instead.
                    CurveArrArray curveArrArrayAlias = curveArrArray;
                    BrxUtil.convertEdgeArrayArrayToCurveArrayArray(curFace.EdgeLoops, curFace, false, ref curveArrArrayAlias);
                }

                return addFaces(curveArrArray, curve, normal, faceType, true);
            }
        }

        /// <summary>
        /// Splits the solid into disjoint bodies and stores one face data per body, so an empty
        /// split adds nothing and still returns kOk. When ignoreAnglesList is null, the vectors
        /// list is not used either.
        /// </summary>
        public ResultStatus addMiddleSectionFace(BrxSolid solid, List<double> ignoreAnglesList, List<XYZ> ignoreAnglesVectorsList)
        {
            BrxFaceData faceData;

            if (solid == null) return ResultStatus.kInvalidInput;

            // get list of disjoint solids for the source solid
            using (BrxArray solidArray = new BrxArray())
            {
                solid.splitInDistinctBodyArray(solidArray);

                // separate face data for each solid
                for (int i = 0; i < solidArray.size(); ++i)
                {
                    BrxSolid curSolid = solidArray.getAt(i) as BrxSolid;
                    if (curSolid == null)
                        continue;

                    faceData = new BrxFaceData();
                    if (mFaces == null) mFaces = new BrxFaceDataArray();

                    BrxFaceDataArray faces = mFaces;
                    if (faces == null) return ResultStatus.kInvalidInput;

                    faces.Add(faceData);

                    if (ignoreAnglesList != null)
                        faceData.setGeometryMiddle(curSolid, ignoreAnglesList, ignoreAnglesVectorsList);
                    else
                        faceData.setGeometryMiddle(curSolid);

                    // A middle face with loops but neither a curve nor a normal is typed kNone;
                    // any other face keeps whatever type setGeometryMiddle left.
                    if (faceData.Loops.Count > 0 && faceData.Curve == null && faceData.Normal == null)
                    {
                        faceData.Info = (byte)EFaceType.kNone;
                    }
                }
            }

            return ResultStatus.kOk;
        }

        public ResultStatus addMiddleSectionFace(BrxSolid solid)
        {
            return addMiddleSectionFace(solid, null, null);
        }

        /// <summary>
        /// Adds the faces where solid touches otherSolid, each as one face of faceType; their area
        /// is added to dSurface and their loops are appended to curveArrArray.
        /// </summary>
        public ResultStatus addTouchingFaces(BrxSolid solid, BrxSolid otherSolid, EFaceType faceType, ref double dSurface, CurveArrArray curveArrArray)
        {
            // A failed touching-area query returns its status before dSurface is changed.
            if (!BrxSolid.isValid(solid) || !BrxSolid.isValid(otherSolid) || curveArrArray == null)
                return ResultStatus.kInvalidInput;

            double dArea = 0.0;
            List<CurveArrArray> touchingCurves = new List<CurveArrArray>();
            List<Curve> faceCurves = new List<Curve>();
            List<XYZ> faceNormals = new List<XYZ>();
            List<CurveArrArray> extraCurves = new List<CurveArrArray>();
            using (FaceArray extraFaces = new FaceArray())
            {
                ResultStatus status = solid.getTouchingArea(otherSolid, HatchDetailLevel.kUndefined, ref dArea, touchingCurves, faceCurves, faceNormals, extraCurves, extraFaces);
                if (status != ResultStatus.kOk)
                    return status;

                // faceCurves and faceNormals are read at the same index as touchingCurves, so
                // getTouchingArea must fill them in step. The loops appended to curveArrArray are
                // read after addFaces has handled each set.
                for (int i = 0; i < touchingCurves.Count; ++i)
                {
                    addFaces(touchingCurves[i], faceCurves[i], faceNormals[i], faceType, false);
                    foreach (CurveArray loop in touchingCurves[i])
                        curveArrArray.Append(loop);
                }
                // Extra curve sets are stored through the plain overload with no curve or normal,
                // and extra faces through the FaceArray overload with a null curve and normal.
                foreach (CurveArrArray extra in extraCurves)
                {
                    addFaces(extra, faceType);
                    foreach (CurveArray loop in extra)
                        curveArrArray.Append(loop);
                }
                if (extraFaces.Size > 0)
                    addFaces(extraFaces, null, null, faceType);
            }

            // The area accumulates, e.g. a dSurface of 2.5 and a touching area of 1.0 leave 3.5.
            dSurface += dArea;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// After filling, every face in mFaces gets faceType, including faces added earlier by
        /// other methods. This happens even if the inner setGeometry failed.
        /// </summary>
        public ResultStatus setGeometry(BrxSolid solid, bool bSetFaceGeometry, EFaceType faceType)
        {
            ResultStatus ret = setGeometry(solid, bSetFaceGeometry);

            if (bSetFaceGeometry == true)
            {
                BrxFaceDataArray faceDataArray = mFaces;
                if (faceDataArray != null)
                {
                    byte faceInfo = (byte)faceType;
                    foreach (BrxFaceData faceData in faceDataArray)
                    {
                        faceData.Info = faceInfo;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The flag chooses the target: face geometry goes to mFaces for face highlighting,
        /// otherwise to mSolids for section highlighting, with each array created on first use.
        /// </summary>
        public ResultStatus setGeometry(BrxSolid solid, bool bSetFaceGeometry)
        {
            if (solid == null) return ResultStatus.kInvalidInput;

            if (bSetFaceGeometry == true)
            {
                if (mFaces == null) mFaces = new BrxFaceDataArray();

                BrxFaceDataArray faces = mFaces;
                if (faces == null) return ResultStatus.kInvalidInput;

                return faces.setGeometry(solid);
            }
            else
            {
                if (mSolids == null) mSolids = new BrxFaceDataArray();

                BrxFaceDataArray solids = mSolids;
                if (solids == null) return ResultStatus.kInvalidInput;

                return solids.setGeometry(solid);
            }
        }

        /// <summary>
        /// Stores the names of the element's level, type and family (those asked for) in the
        /// building's shared strings and keeps their indexes. With no level the level index is -1.
        /// The type is elemType or else the element's own type; a host type hands back its
        /// compound structure.
        /// </summary>
        protected ResultStatus setSharedStrings(Element elem, bool bLevel, Level level, bool bType, ElementType elemType, bool bFamily, BrxBuildingData buildingData, ref CompoundStructure structure)
        {
            if (elem == null || buildingData == null)
                return ResultStatus.kInvalidInput;
            BrxSharedStringsData sharedStrings = buildingData.SharedStringsData;
            if (sharedStrings == null)
                return ResultStatus.kInvalidInput;

            // A null level stores -1, which getLevel shows as the non-associated level.
            if (bLevel)
                mSharedStringsLevel = level != null ? sharedStrings.addString(level.Id, level.Name) : (short)-1;

            // The type is looked up even when bType is false, because the family name is also
            // taken from it.
            if (elemType == null && elem.Document != null)
                elemType = elem.Document.GetElement(elem.GetTypeId()) as ElementType;

            if (bType && elemType != null)
            {
                mSharedStringsType = sharedStrings.addString(elemType.Id, elemType.Name);
                HostObjAttributes hostType = elemType as HostObjAttributes;
                // structure is only written for host types when the type is requested; otherwise
                // the caller's value stays as it was.
                if (hostType != null)
                    structure = hostType.GetCompoundStructure();
            }

            if (bFamily && elemType != null)
            {
                FamilySymbol symbol = elemType as FamilySymbol;
                // For a family symbol the family's own id keys the name; any other type uses its
                // own id, with its FamilyName as the text.
                Autodesk.Revit.DB.ElementId familyId = symbol != null && symbol.Family != null ? symbol.Family.Id : elemType.Id;
                mSharedStringsFamily = sharedStrings.addString(familyId, elemType.FamilyName);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Stores level, type and family and discards the compound structure.
        /// </summary>
        public ResultStatus setSharedStringLevelTypeFamily(Element elem, Level level, ElementType elemType, BrxBuildingData buildingData)
        {
            CompoundStructure tmp = null;
            return setSharedStrings(elem, true, level, true, elemType, true, buildingData, ref tmp);
        }

        public ResultStatus setSharedStringLevelTypeFamily(Element elem, Level level, ElementType elemType, BrxBuildingData buildingData, ref CompoundStructure structure)
        {
            return setSharedStrings(elem, true, level, true, elemType, true, buildingData, ref structure);
        }

        /// <summary>
        /// Stores only the level; the type lookup still runs but nothing is kept from it.
        /// </summary>
        public ResultStatus setSharedStringLevel(Element elem, Level level, BrxBuildingData buildingData)
        {
            CompoundStructure tmp = null;
            return setSharedStrings(elem, true, level, false, null, false, buildingData, ref tmp);
        }

        /// <summary>
        /// Stores level and type without the family and hands back the compound structure of a host
        /// type.
        /// </summary>
        public ResultStatus setSharedStringLevelType(Element elem, Level level, ElementType elemType, BrxBuildingData buildingData, ref CompoundStructure structure)
        {
            return setSharedStrings(elem, true, level, true, elemType, false, buildingData, ref structure);
        }

        public ResultStatus setSharedStringLevelType(Element elem, Level level, ElementType elemType, BrxBuildingData buildingData)
        {
            CompoundStructure tmp = null;
            return setSharedStrings(elem, true, level, true, elemType, false, buildingData, ref tmp);
        }

        /// <summary>
        /// Overwrites the three outputs for one host. A host missing from the current document
        /// leaves id and name untouched, yet its quantity id is still looked up. A missing quantity
        /// id gives kInvalidInput even when id and name were set.
        /// </summary>
        public ResultStatus getHostNameIdQID(ElementId hostId, ref string sHostElementIds, ref string sHostQIDs, ref string sHostName)
        {
            Element pHostElement;
            BrxBbiQuantityIdData pHostQuantityIdData = null;

            if (hostId == null) return ResultStatus.kInvalidInput;

            if (BrxBuildingBookManager.instance().CurrentEditedCalculationType != null)
            {
                BrxBuildingData buildingData =
                    BrxBuildingBookManager.instance().CurrentEditedCalculationType.BuildingData;
            }

            pHostElement = BrxContext.currentContext().document().GetElement(hostId);
            if (pHostElement != null)
            {
                sHostElementIds = pHostElement.Id.ToString();
                string sName = string.Empty;

                BrxBuildingBookManager.instance().formatElementName(pHostElement, 0, ref sName);
                sHostName = sName;
            }

            pHostQuantityIdData = null;
            BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(hostId, ref pHostQuantityIdData);
            if (pHostQuantityIdData == null) return ResultStatus.kInvalidInput;

            sHostQIDs = pHostQuantityIdData.Id.ToString();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends to the caller's strings with ", " separators instead of overwriting them. Hosts
        /// without an element or without a quantity id are skipped in their own list, so positions
        /// in the three strings may not line up. For example, host 10 with QID 5 and host 11 with
        /// no QID give ids "10, 11" and QIDs "5".
        /// </summary>
        public ResultStatus getHostNameIdQID(BrxElementIdArray hostIDs, ref string sHostElementIds, ref string sHostQIDs, ref string sHostName)
        {
            Element pHostElement;
            BrxBbiQuantityIdData pHostQuantityIdData = null;

            if (hostIDs == null) return ResultStatus.kInvalidInput;

            if (BrxBuildingBookManager.instance().CurrentEditedCalculationType != null)
            {
                BrxBuildingData buildingData =
                    BrxBuildingBookManager.instance().CurrentEditedCalculationType.BuildingData;
            }

            for (int i = 0; i < hostIDs.Size; ++i)
            {
                ElementId curHostId = hostIDs.getElementIdAt(i);

                pHostElement = BrxContext.currentContext().document().GetElement(curHostId);
                if (pHostElement != null)
                {
                    if (string.IsNullOrEmpty(sHostElementIds) == true)
                    {
                        sHostElementIds = pHostElement.Id.ToString();
                    }
                    else
                    {
                        sHostElementIds = sHostElementIds + ", " + pHostElement.Id.ToString();
                    }

                    string sName = string.Empty;
                    BrxBuildingBookManager.instance().formatElementName(pHostElement, 0, ref sName);
                    if (string.IsNullOrEmpty(sHostName) == true)
                    {
                        sHostName = sName;
                    }
                    else
                    {
                        sHostName = sHostName + ", " + sName;
                    }
                }

                pHostQuantityIdData = null;

                BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curHostId, ref pHostQuantityIdData);
                if (pHostQuantityIdData != null)
                {
                    if (string.IsNullOrEmpty(sHostQIDs) == true)
                    {
                        sHostQIDs = pHostQuantityIdData.Id.ToString();
                    }
                    else
                    {
                        sHostQIDs = sHostQIDs + ", " + pHostQuantityIdData.Id.ToString();
                    }
                }
            }


            return ResultStatus.kOk;
        }

        /// <summary>
        /// Falls back to the manager's no-material element, which becomes null if that element is
        /// not a Material; the status is always kOk.
        /// </summary>
        public static ResultStatus getElementMaterial(Element elem, bool bGetMaterialFromType, ref Material material)
        {
            BrxUtil.getElementMaterial(elem, bGetMaterialFromType, true, ref material);

            if (material == null) material = BrxBuildingBookManager.instance().NoMaterialElement as Material;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Both properties return the held id objects themselves, so calling setElement on the
        /// result changes this data.
        /// </summary>
        public BrxElementId ElementId { get { return mElementId; } }
        public BrxElementId ElementTypeId { get { return mElementTypeId; } }

        /// <summary>
        /// The setters bypass setSharedStrings; a negative family or type index turns on the parent
        /// fallback in getFamily and getType.
        /// </summary>
        public short SharedStringsLevel { get { return mSharedStringsLevel; } set { mSharedStringsLevel = value; } }
        public short SharedStringsFamily { get { return mSharedStringsFamily; } set { mSharedStringsFamily = value; } }
        public short SharedStringsType { get { return mSharedStringsType; } set { mSharedStringsType = value; } }
        public BrxFaceDataArray Faces { get { return mFaces; } set { mFaces = value; } }

        public BrxFaceDataArray Solids { get { return mSolids; } set { mSolids = value; } }
        public bool IsValid { get { return mbIsValid; } set { mbIsValid = value; } }

        /// <summary>
        /// Stored type ids decide when both are set. Otherwise the live elements are compared: a
        /// missing element sorts first (~0 is -1) and two missing elements are equal. Next come the
        /// Revit type ids, then, if asked, the wall structural usage text of this element against
        /// data's. The last step orders a missing type id before a present one.
        /// </summary>
        protected int compareElementType(BrxQuantityElementBaseData data, bool bCompareWallStructuralUsageParam)
        {
            if (data == null)
                return 1;

            if (!mElementTypeId.isNull() && !data.mElementTypeId.isNull())
            {
                return mElementTypeId.CompareTo(data.mElementTypeId);
            }

            Element elem = mElementId.getElement();
            Element elemOut = data.mElementId.getElement();

            if (elem == null)
                return elemOut != null ? ~0 : 0;

            if (elemOut == null)
                return 1;

            ElementId elemTypeId = elem.GetTypeId();
            ElementId elemOutTypeId = elemOut.GetTypeId();
            if (elemTypeId != null && elemOutTypeId != null)
            {
                int iRet = (int)BrxUtilDb.compare(elemTypeId.IntegerValue, elemOutTypeId.IntegerValue);
                if (iRet != 0)
                    return iRet;
            }

            if (bCompareWallStructuralUsageParam == true)
            {
                Parameter parameterOut = elem.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_USAGE_PARAM);
                string soutWallUsage = parameterOut != null ? parameterOut.AsString() : "";

                Parameter parameter = elemOut.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_USAGE_PARAM);
                string sWallUsage = parameter != null ? parameter.AsString() : "";

                int iRet = (int)BrxUtilDb.compare(soutWallUsage, sWallUsage);
                if (iRet != 0)
                    return iRet;
            }

            if (elemTypeId == null)
                return elemOutTypeId != null ? ~0 : 0;

            return elemOutTypeId != null ? 0 : 1;
        }

        /// <summary>
        /// Disposes the base first and then the type id and element id, using nested finally blocks
        /// so that both ids are released even if an earlier step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(disposing);
                }
                finally
                {
                    try
                    {
                        mElementTypeId.Dispose();
                    }
                    finally
                    {
                        mElementId.Dispose();
                    }
                }
                return;
            }
            base.Dispose(disposing);
        }
    }
}
