/*
 * Holds the data of one window element and copies it into schedule parameters. For schedule
 * persistence, setParameters reads the window's quantity id from its stored fields. It then has
 * the quantity-id manager create a material tag and writes the window's level, sizes, quantity,
 * cost, host, type, production rates and phases onto that tag's element. Registration adds the
 * three window-only fields (host, materials, comments) after the eleven shared ones from
 * BrxWDOBaseData. createInstance and createNew build new objects through the cache and the
 * standard manager. CompareTo adds a materials tie-break when ordering info bubble data.
 */
using System;

namespace Jalranix.BrxData
{
    /// @brief Class definition for window data.
    [System.Runtime.InteropServices.Guid("8FBFF348-B7B2-4F30-9FF5-5DCD1054BE8B")]
    public class BrxWDOWindowData : BrxWDOBaseData
    {
        /// @brief Class default constructor.
        public BrxWDOWindowData() : base()
        {
        }

        /// @brief Implementation of the setter for all fields.
        /// @param[in] context Persistency context where the xpath and subparameter must be retrieved from. @ref BrxPersistencyContext.
        /// @return @ref Jalranix.BrxEnums.ResultStatus.
        public override Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            using (Jalranix.BrxParameters.BrxParameterBufferData h = new Jalranix.BrxParameters.BrxParameterBufferData())
            {
                // A null context is rejected before the base parameters are read, so nothing is
                // written in that case.
                if (null == context)
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                // Read base parameters
                base.setParameters(context);

                // Only schedule persistence writes anything beyond the base parameters. Every
                // other persistency type falls through to the final kOk.
                if (context.Type == Jalranix.BrxEnums.PersistencyType.kSchedule)
                {
                    // mgr is the schedule-parameters manager that every setParameter call below
                    // writes through. If it is null, the method stops before any write.
                    var mgr = Jalranix.BrxDataManagers.BrxBuildingBookScheduleParametersManager.instance();

                    var resourceManagerMgr = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
                    var resourceManager = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);

                    var bbContext = context as BrxBuildingBookPersistencyContext;

                    Autodesk.Revit.DB.Element qId = null;
                    Autodesk.Revit.DB.ProjectInfo pinfo = Jalranix.BrxUtils.BrxContext.currentContext().document().ProjectInformation;
                    Jalranix.BrxUtils.BrxIntArray data = null;
                    int bbQId = 0;
                    double val = 0;
                    string str = null;

                    // The context must be a building-book persistency context, because its
                    // UpdateSchedule is read below.
                    if (bbContext == null || mgr == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    var bContext = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().CurrentEditedCalculationType;
                    // When a calculation type is being edited and its filter does not include
                    // windows, the window is skipped with kOk rather than an error. This way
                    // excluded windows do not fail the whole run.
                    if (bContext != null)
                    {
                        if (!bContext[EFilterCategory.kWindows])
                            return Jalranix.BrxEnums.ResultStatus.kOk;

                        _ = Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().CurrentEditedCalculationType.BuildingData;
                    }

                    // host is the Revit element this data belongs to. Its id, type, phases and
                    // hosting element are all read from it further down.
                    var host = mElementId.getElement();
                    if (host == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    getFieldValue((int)BrxWDOBaseData.EFields.kQuantityIds, ref data);

                    // Only the first stored quantity id is used. With an empty array bbQId stays
                    // 0, and the lookup below then decides whether that id is usable.
                    if (data.Count != 0)
                        bbQId = data[0];

                    // In-place family windows skip the width and height writes. They also keep
                    // empty doc-title and host-quantity-id values instead of the fallback text.
                    bool inPlaceWindow = false;
                    var instance = host as Autodesk.Revit.DB.FamilyInstance;
                    if (instance != null)
                    {
                        inPlaceWindow = instance.Symbol != null && instance.Symbol.Family != null && instance.Symbol.Family.IsInPlace;
                    }

                    // The quantity id must resolve to an element; otherwise the window is rejected
                    // as invalid input before any tag is created.
                    Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdFromId(bbQId, ref qId);

                    if (qId == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    var updateSchedule = bbContext.UpdateSchedule;
                    BrxBbiQuantityIdData bbQIdData = null;
                    Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(bbQId, ref bbQIdData);
                    if (bbQIdData == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    // The quantity-id data must carry a material tag collection before a new tag
                    // is created for this window.
                    if (bbQIdData.MaterialTags == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    int bbQIdCnt = bbQIdData.MaterialTags.size();

                    BrxBbiFinishMaterialData material = null;
                    // Creates the material tag for this window under the BBI schedule. The tag's
                    // element becomes the target of every parameter write below.
                    Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().createMaterialTag(this, bbQId, Jalranix.BrxEnums.BuildingBookExportToSchedule.kBbiSchedule, BrxBbiFinishMaterialData.EOwnerType.kOwnerRegularMaterial, ref material, false);
                    if (material == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    bool markAsOriented = false;
                    base.getFieldValue((int)BrxWDOBaseData.EFields.kOriented, ref markAsOriented);
                    // A window marked as oriented gets no schedule row. The tag just created is
                    // deleted again together with its data, and the method returns kOk.
                    if (markAsOriented)
                    {
                        BrxBbiQuantityIdData qData = null;
                        Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(bbQId, ref qData);

                        if (qData == null)
                            return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                        Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().deleteMaterialTagAndData(qData, material);
                        return Jalranix.BrxEnums.ResultStatus.kOk;
                    }
                    // From here on qId points at the material tag's element, not at the
                    // quantity-id element looked up earlier.
                    qId = material.ElementId.getElement();
                    if (qId == null)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    string strLogicInfo = null;
                    // The names of the fields the user has overridden are stored as the logic-info
                    // parameter on the tag.
                    base.getOverridenFieldsAsString(ref strLogicInfo);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kLogicInfo, strLogicInfo);

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleCategory, resourceManager.getString("Bbi_ScheduleAddinName"));
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kSummaryLevel, (int)Jalranix.BrxEnums.ESummaryLevel.GROUPED);

                    string category = string.Empty;
                    // The general-material label name for this host and quantity id is stored as
                    // the applicable category.
                    Jalranix.BrxDataManagers.BrxBuildingBookScheduleParametersManager.instance().GetMaterialLabelName(host, bbQId, (int)Jalranix.BrxEnums.LabelType.GENERAL_MATERIAL, false, ref category);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kApplicableCategory, category);
                    string levelName = "";

                    Autodesk.Revit.DB.ElementId levelId = null;
                    getFieldValue((int)BrxWDOBaseData.EFields.kLevel, ref levelId);
                    if (levelId != null)
                    {
                        Autodesk.Revit.DB.Element levelElem = BrxElementId.getElement(levelId);
                        if (levelElem != null)
                            levelName = levelElem.Name;
                    }

                    // Both a missing level field and a level element without a name end in the
                    // same non-associated fallback text.
                    if (string.IsNullOrEmpty(levelName))
                        levelName = resourceManagerMgr.getString("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED");

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleLevel, levelName);


                    // levelName is reused here to carry the materials field. The level was already
                    // written above, so the materials text becomes the category type.
                    getFieldValue((int)EFields.kMaterials, ref levelName);

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kCategoryType, levelName);

                    if (!inPlaceWindow)
                    {
                        // A measured width is written only when it was read and is positive, or
                        // when the field is not found at all. For example, a width read as 0 with
                        // kOk is not written, so any earlier value on the tag stays.
                        var ret = getFieldValueExt((int)BrxWDOBaseData.EFields.kMeasuredWidth, ref val);
                        if ((ret == Jalranix.BrxEnums.ResultStatus.kOk && val > 0) || ret == Jalranix.BrxEnums.ResultStatus.kNotFound)
                            mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleWidth, val);

                        // val is reset so a failed height read does not carry the width over.
                        val = 0;
                        ret = getFieldValueExt((int)BrxWDOBaseData.EFields.kMeasuredHeight, ref val);
                        if ((ret == Jalranix.BrxEnums.ResultStatus.kOk && val > 0) || ret == Jalranix.BrxEnums.ResultStatus.kNotFound)
                            mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleHeight, val);
                    }

                    // The quantity and cost fields are read into the same val and written straight
                    // after each read.
                    getFieldValue((int)BrxWDOBaseData.EFields.kQuantity, ref val);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kQuantity, val);

                    getFieldValue((int)BrxWDOBaseData.EFields.kCost, ref val);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kCost, val);

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kEstimateOrigin, 1);

                    // The document title is stored as read, even when it is empty.
                    string docTitle = Jalranix.BrxUtils.BrxContext.currentContext().document().Title;

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kDocTitle, docTitle);

                    if (string.IsNullOrEmpty(docTitle) && !inPlaceWindow)
                        docTitle = resourceManagerMgr.getString("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED");

                    string typeName = string.Empty;
                    // The type field is written as the complex-schedule parameter, and the host's
                    // integer element id is written as the schedule element id.
                    getFieldValue((int)BrxWDOBaseData.EFields.kType, ref typeName);

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kComplexSchedule, typeName);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleElementID, host.Id.IntegerValue);

                    BrxElementIdArray host2idArray = null;

                    // Hosts stored in the window's own host field take precedence over the
                    // geometric host that Revit reports.
                    getFieldValueExt((int)EFields.kHost, ref host2idArray);
                    string hostName = string.Empty;
                    string hostId = string.Empty;
                    string hostQId = string.Empty;

                    Autodesk.Revit.DB.Element hostElem = null;

                    if (host2idArray != null && host2idArray.Count > 0)
                    {
                        getHostNameIdQID(host2idArray, ref hostId, ref hostQId, ref hostName);

                        // When the stored hosts give no quantity id, the name of the element Revit
                        // reports as host is used instead.
                        if (string.IsNullOrEmpty(hostQId))
                        {
                            Jalranix.BrxUtils.BrxUtil.getElementHost(host, ref hostElem);
                            if (hostElem != null)
                                hostQId = hostElem.Name;
                        }
                    }
                    else
                    {
                        // With no stored hosts, id, name and quantity id all come from the element
                        // Revit reports as host. If there is none, all three stay empty strings.
                        Jalranix.BrxUtils.BrxUtil.getElementHost(host, ref hostElem);
                        if (hostElem != null)
                            getHostNameIdQID(hostElem.Id, ref hostId, ref hostQId, ref hostName);
                    }

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleHostElementID, hostId);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleHostElementName, hostName);

                    // An empty host quantity id is replaced by the non-associated text, except for
                    // in-place windows, which keep it empty.
                    if (string.IsNullOrEmpty(hostQId) && !inPlaceWindow)
                        hostQId = resourceManagerMgr.getString("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED");

                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleHostQuantityID, hostQId);
                    // The window's own quantity id is written as text, so a missing id is written
                    // as "0".
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleQuantityID, bbQId.ToString());
                    // str is cleared before each general-field read, so a failed read writes an
                    // empty string rather than the previous value.
                    str = "";
                    getGeneralFieldValue((int)Jalranix.BrxEnums.Fields.kWindowProductionRatePerDay, ref str);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kWindowProductionRatePerDay, str);
                    str = "";
                    getGeneralFieldValue((int)Jalranix.BrxEnums.Fields.kWindowProductionRatePerHour, ref str);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kWindowProductionRatePerHour, str);
                    // The filter family name is first written empty and is written again with the
                    // type comments further below.
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kFilterFamilyName, string.Empty);

                    var strRes = Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                    // The family column receives the fixed family-symbol caption from the shared
                    // string resources, not the actual family name.
                    string strFamilySymbol = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kFamilySymbol);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiScheduleFamily, strFamilySymbol);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kFilterCategory, (int)Jalranix.BrxData.EFilterCategory.kWindows);

                    string typeId = string.Empty;
                    string typeValue = string.Empty;

                    // The window type id comes from the instance's built-in window type parameter.
                    // The type comments come from its type element.
                    var paramType = host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.WINDOW_TYPE_ID);
                    if (paramType != null)
                        typeId = paramType.AsString();

                    if (host.GetTypeId() != null)
                    {
                        paramType = BrxElementId.getElement(host.GetTypeId()).get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                        if (paramType != null)
                            typeValue = paramType.AsString();
                    }
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kFilterFamileId, typeId);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kFilterFamilyName, typeValue);

                    str = "";

                    // The category part type is the display name for the host's category. The part
                    // type is written as the automatic element type, both as a number and through
                    // the enum handler's string.
                    str = Jalranix.BrxUi.BrxUiCmnStringResources.instance().getElementNameByCategory(host);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kCategoryPartType, str);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kPartType, 1);
                    str = new Jalranix.BrxUi.BrxBuildingPartTypeEnumHandleData().convertEnumItemToString((int)Jalranix.BrxEnums.BuildingPartType.kElementAutomatic);
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kNamePartType, str);

                    str = "";

                    //Created Phase ------------------------
                    Autodesk.Revit.DB.Element phElementCreated = BrxElementId.getElement(host.CreatedPhaseId);
                    if (phElementCreated != null)
                        str = phElementCreated.Name;
                    mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiSchedulePhaseCreated, str);

                    // The status of this last write, for the demolished-phase name, becomes the
                    // result of the whole schedule branch.
                    str = Jalranix.BrxUtils.BrxBuildingbookUtil.getDemolishedPhaseName(host, resourceManagerMgr);

                    return mgr.setParameter(qId, Jalranix.BrxEnums.Parameters.kBbiSchedulePhaseDemolished, str);
                }

                return Jalranix.BrxEnums.ResultStatus.kOk;
            }
        }

        public override int CompareTo(Object obj, int context)
        {
            // The base comparison decides the order in every context. Only in the info bubble
            // processing context, and only on a tie, are the material strings compared as well.
            int r = base.CompareTo(obj, context);

            var ret = base.CompareTo(obj, context);

            if (context != (int)Jalranix.BrxEnums.ProcessType.kProcessInfoBubbleDataToProcess)
                return r;

            if (r != 0)
                return r;

            BrxWDOWindowData w = obj as BrxWDOWindowData;
            // Comparing against an object that is not window data returns the base result
            // unchanged.
            if (w == null)
                return ret; // failed

            string inst1 = null;
            string inst2 = null;

            // Both sides read their own materials field. For example, "Brick" against "Wood" gives
            // a negative result, so the first window sorts first.
            getFieldValue((int)EFields.kMaterials, ref inst1);
            w.getFieldValue((int)EFields.kMaterials, ref inst2);

            // Returns 0 only when both material strings are equal; otherwise the order of the
            // material strings decides. A null material sorts before any other value.
            return string.Compare(inst1, inst2);
        }

        public override object createNew(Jalranix.BrxEnums.NewDataType newDataType)
        {
            // A new instance is a plain new object (the standard manager asks for one); all other
            // kinds are created through the standard manager so the standard's own window type is
            // used.
            if (Jalranix.BrxEnums.NewDataType.kNewInstance == newDataType)
                return new BrxWDOWindowData();

            BrxIData data = null;

            var manager = Jalranix.BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().StandardManager;
            // Without a standard manager nothing can be created. A debug message is logged and
            // null returned.
            if (null == manager)
            {
                Jalranix.BrxUtils.BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxWDOWindowData"));
                return null;
            }

            // The standard manager creates the data for the window data type. Anything it returns
            // that is not BrxWDOWindowData is treated as failure.
            manager.createData(ref data, Jalranix.BrxEnums.DataType.kBbiWindows);
            BrxWDOWindowData wdoW = data as BrxWDOWindowData;
            if (wdoW == null)
            {
                Jalranix.BrxUtils.BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxWDOWindowData"));
                return null;
            }
            return wdoW;
        }

        /// @brief Gets the handle for field definitions registration.
        /// @param[io] registerContextData Context register data.
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports that windows register at element-data priority and
            // registers no fields.
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            // The configuration lists, for the international standard, which fields window data
            // carries, in the order they are added.
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData bbConfData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

            if (bbConfData != null)
            {
                // The eleven kBbiWDO* fields are the shared ones BrxWDOBaseData defines (data
                // indexes 0 to 10); the window's host, materials and comments follow.
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOName);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOQuantityId);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOHeight);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOWidth);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOArea);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOElementArea);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOCircumference);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOElementCircumference);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOLevel);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOIgnore);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOHostQuantityId);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWindowHost);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWindowMaterials);
                bbConfData.addField(Jalranix.BrxEnums.BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWindowComments);
            }

            // The configuration is handed to the base registration first. The window-only field
            // definitions are then added through the fields manager.
            registerData(registerContextData, bbConfData);
            registerFields();
        }

        public override Jalranix.BrxEnums.ResultStatus process(Jalranix.BrxEnums.ProcessType processType, BrxProcessContextData context)
        {
            Jalranix.BrxUtils.BrxIntArray data;
            Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;

            // For the main processing pass, the context receives the indexes of the quantity and
            // type fields as extra data. Every other process type is handled by the base class.
            if (processType == Jalranix.BrxEnums.ProcessType.kProcessProcess)
            {
                data = new Jalranix.BrxUtils.BrxIntArray();
                data.Add(Convert.ToInt32(BrxWDOBaseData.EFields.kQuantity));
                data.Add(Convert.ToInt32(BrxWDOBaseData.EFields.kType));
                context.ExtraData = data;
            }
            else
                ret = base.process(processType, context);

            return ret;
        }

        public override Jalranix.BrxEnums.DataType getDataType() { return Jalranix.BrxEnums.DataType.kBbiWindows; }

        public static Jalranix.BrxEnums.ResultStatus registerFields()
        {
            BrxFieldDefinitionGroupData groupDefinition;
            BrxFieldDefinitionDataString strDef;
            BrxFieldDefinitionDataElementIdArray hostDef;

            Jalranix.BrxEnums.ResultStatus ret = Jalranix.BrxEnums.ResultStatus.kOk;
            // Adds one field group for windows under the general options group and three field
            // definitions that point into it. ret ends up holding the status of the last
            // definition added.
            var mgr = Jalranix.BrxDataManagers.BrxFieldsManager.instance();

            groupDefinition = new BrxFieldDefinitionGroupData();
            if (groupDefinition != null)
            {
                groupDefinition.Name.set("FieldGroupBbiWDOWindow", false, Jalranix.BrxEnums.Modules.kNone, Jalranix.BrxEnums.Culture.kInvalid);
                groupDefinition.Index = (int)Jalranix.BrxEnums.EOptionsGroupsIndex.kGeneral;
                groupDefinition.TreeLevels = 0;
                ret = mgr.addFieldDefinitionGroup(Jalranix.BrxEnums.FieldGroups.kBbiWDOWindow, Jalranix.BrxEnums.DataType.kBbiWindows, groupDefinition);

                hostDef = new BrxFieldDefinitionDataElementIdArray();
                if (hostDef != null)
                {
                    hostDef.Name.set("FieldHost", true, Jalranix.BrxEnums.Modules.kBaseUi, Jalranix.BrxEnums.Culture.kInvalid);
                    hostDef.UiGroupData = groupDefinition;
                    hostDef.UiIndex = (int)EUserOptionsInfobubbleSequence.kHost;
                    // The data index ties each definition to its slot in EFields, so the host is
                    // stored at index 11 after the base fields.
                    hostDef.DataIndex = (int)EFields.kHost;
                    hostDef.UiEditable = true;
                    hostDef.UiMultiEdit = true;
                    ret = mgr.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiWindowHost, hostDef);
                }

                // Materials is a plain editable string that also allows editing several windows at
                // once.
                strDef = new BrxFieldDefinitionDataString();
                if (strDef != null)
                {
                    strDef.Name.set("FieldMaterials", true, Jalranix.BrxEnums.Modules.kBaseUi, Jalranix.BrxEnums.Culture.kInvalid);
                    strDef.UiGroupData = groupDefinition;
                    strDef.UiIndex = (int)EUserOptionsInfobubbleSequence.kMaterials;
                    strDef.DataIndex = (int)EFields.kMaterials;
                    strDef.UiEditable = true;
                    strDef.UiMultiEdit = true;
                    strDef.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    ret = mgr.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiWindowMaterials, strDef);
                }

                strDef = new BrxFieldDefinitionDataString();
                if (strDef != null)
                {
                    strDef.Name.set("FieldComments", true, Jalranix.BrxEnums.Modules.kBaseUi, Jalranix.BrxEnums.Culture.kInvalid);
                    strDef.UiGroupData = groupDefinition;
                    // Comments has no UI index. It is not editable in the UI and is read-only
                    // during processing.
                    strDef.DataIndex = (int)EFields.kComments;
                    strDef.UiEditable = false;
                    strDef.UiReadOnly = false;
                    strDef.UiProcessReadOnly = true;
                    strDef.UiMultiEdit = true;
                    strDef.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    ret = mgr.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiWindowComments, strDef);
                }
            }
            return ret;
        }

        /// @brief Retrieves a new instance of the class
        /// @return the new instance or null if it could not be created
        public static BrxWDOWindowData createInstance()
        {
            // A cached window object acts only as the source. The returned instance is created as
            // complete data through createNew and hence through the standard manager, or is null
            // when either step fails.
            BrxWDOWindowData wData = Jalranix.BrxUtils.BrxCacheManager.getObject(Jalranix.BrxEnums.DataType.kBbiWindows) as BrxWDOWindowData;
            if (wData == null)
                return null;

            return wData.createNew(Jalranix.BrxEnums.NewDataType.kNewCompleteData) as BrxWDOWindowData;
        }

        /// @brief Gets a general field value as string.
        /// @param[in]  nIndex  Field's enum id value.
        /// @param[io] sValue Field's string value.
        /// @return @ref Jalranix.BrxEnums.ResultStatus.
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            BrxElementIdArray idArray = null;

            // For the general host field the stored hosts are formatted into sValue, but the base
            // call below is still made with the same string and its status is returned.
            if (nIndex == (int)Jalranix.BrxEnums.GeneralFields.kHost)
            {
                // The stored host ids are turned into one formatted string. With no stored hosts
                // the result depends on how the formatter treats an empty or null array.
                var ret = getFieldValueExt((int)EFields.kHost, ref idArray);

                sValue = Jalranix.BrxUtils.BrxUtil.convertElementIdArrayToFormatedString(idArray);
            }

            return base.getGeneralFieldValueExt(nIndex, ref sValue);
        }

        /// @brief Values of the fields.
        public enum EFields
        {
            /// <summary>
            /// Window indexes continue after the base data's slots 0 to 10. kSize is 14, that is 11
            /// shared fields plus the 3 window fields, and gives the total field count.
            /// </summary>
            kNone = -1,  ///< No value.
            kHost = 11,  ///< Host. If not set the host should be calculated on runtime.
            kMaterials = 12,  ///< Materials.
            kComments = 13,  ///< Comments.
            kSize = 14,  ///< Size. Number of fields.
        }
    }
}
