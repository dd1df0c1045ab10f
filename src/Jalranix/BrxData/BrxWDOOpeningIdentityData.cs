/*
 * Defines two building-book data records. The first holds a door's data and, for schedule
 * persistence, writes its values as parameters onto the material tag element of its quantity id.
 * The second identifies an opening by an element id and a body centroid. For the door,
 * registerData first adds the base and door fields to a quantity configuration and then calls
 * registerFields, which builds the UI field definitions on the EFields data indexes. setParameters
 * reads those same indexes back when writing a schedule row. CompareTo, createNew and
 * createInstance let managers match door data and create new door data through the standard
 * manager or the cache.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Jalranix.BrxDataManagers;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
  /// <summary>
  /// Door data of the building book
  /// </summary>
  [Guid("D2996364-2F5B-47D1-9619-BD10777A7B83")]
  public class BrxWDODoorData : BrxWDOBaseData
  {
    #region Public enums

    /// <summary>
    /// Data indexes of the door-specific fields, as used by getFieldValue and by the field
    /// definitions. kHost is 11 and each later member adds one: kMaterials 12, kComments 13, kDIN
    /// 14 and kSize 15.
    /// </summary>
    public enum EFields
    {
      kNone = -1,

      kHost = 11, kMaterials, kComments, kDIN, kSize,
    }
    #endregion

    #region Public ctor and dtor

    /// <summary>
    /// Constructor for the data
    /// </summary>
    public BrxWDODoorData()
      : base()
    {
    }

    #endregion

    #region Public Overridden methods

    /// <summary>
    /// Compare the current data to the given object at the given context
    /// </summary>
    /// <param name="obj">The data to compare</param>
    /// <param name="context">The context in which the comparison is done</param>
    /// <returns></returns>
    public override int CompareTo(object obj, int context)
    {
      int nBase;
      int nRetVal;

      int nDin = 0;
      int nThis = 0;
      string sMaterials = null;
      string sMaterialsObj = null;

      // The base comparison runs for every context; outside context 5 it is the whole result.
      nBase = base.CompareTo(obj, context);
      // -1 is the result for every mismatch in context 5, including an obj that is not door data.
      // Context 5 therefore reports equal or not equal, never a greater-than order of its own.
      nRetVal = -1;

      // In context 5 the base data must match first, then the DIN values, then the material texts.
      // Example: both DIN values are 2 and the materials are "Oak" and "oak", so the result is -1.
      if (context == 5)
      {
        // done the identification is done on base data
        if (nBase != 0)
          return nBase;
        BrxWDODoorData brxWDODoorData = obj as BrxWDODoorData;
        // When the base says equal but obj is not door data, the result is still -1.
        if (brxWDODoorData == null)
          return nRetVal;
        base.getFieldValue((int)EFields.kDIN, ref nDin);
        brxWDODoorData.getFieldValue((int)EFields.kDIN, ref nThis);
        // Any DIN difference gives -1, whichever value is larger.
        if (BrxUtilDb.compare(nDin, nThis) != CompareStatus.kEquals)
          return nRetVal;
        // Both texts are reset to null before being filled by ref, so a field with no value stays
        // null.
        sMaterials = null;
        sMaterialsObj = null;
        base.getFieldValue((int)EFields.kMaterials, ref sMaterials);
        brxWDODoorData.getFieldValue((int)EFields.kMaterials, ref sMaterialsObj);
        // nComp starts at -1 and becomes 0 only when the texts match.
        int nComp = nRetVal;
        // The materials are compared as exact, case-sensitive strings; a missing (null) text
        // equals only another missing one.
        if (string.Compare(sMaterials, sMaterialsObj) == 0)
        {
          nComp = 0;
        }
        return nComp;
      }

      return nBase;
    }

    /// <summary>
    /// Create a new instance of the data
    /// </summary>
    /// <returns></returns>
    /// <param name="newDataType">The creating goal </param>
    public override object createNew(NewDataType newDataType)
    {
      // A plain instance is built directly. Every other request, such as the kNewCompleteData used
      // by createInstance, goes through the standard manager so that the data arrives set up for
      // the door data type.
      if (newDataType == NewDataType.kNewInstance)
        return new BrxWDODoorData();

      BrxIData clone = null;
      BrxIStandardManager pStdManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
      // Without a standard manager, a debug message is written and null is returned.
      if (pStdManager == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxWDODoorData"));
        return null;
      }

      // The manager fills clone by ref with new data of the door data type.
      pStdManager.createData(ref clone,
      DataType.kBbiDoors);
      BrxWDODoorData pData = clone as BrxWDODoorData;
      // If the manager gives nothing, or something that is not door data, the result is null.
      if (pData == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxWDODoorData"));
        return null;
      }

      return pData;
    }

    /// <summary>
    /// do process to each data provided with a context
    /// </summary>
    /// <returns></returns>
    /// <param name="context">the context to be treated</param>
    public override ResultStatus setParameters(BrxPersistencyContext context)
    {
      bool bClear = false;
      ResultStatus eRetVal = ResultStatus.kOk;
      Autodesk.Revit.DB.Element pTargetElt = null;
      // The parameter buffer is disposed on every return path of this method.
      using (var stParamBuffer = new BrxParameterBufferData())
      {
        if (context == null)
          return ResultStatus.kInvalidInput;
        // The base writes its own parameters first. Its status is not used, and the door part runs
        // only for schedule contexts.
        base.setParameters(context);

        if (context.Type != PersistencyType.kSchedule)
          return eRetVal;

        BrxBuildingBookScheduleParametersManager stStdMgr = BrxBuildingBookScheduleParametersManager.instance();
        // The root resources give the "non associated" fallback text. The building-book resources
        // give the row type name.
        BrxResourceManager brxRootResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
        BrxResourceManager brxBbiResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
        BrxBuildingBookPersistencyContext pBbiContext = context as BrxBuildingBookPersistencyContext;
        pTargetElt = null;

        Autodesk.Revit.DB.Document pDoc = BrxContext.currentContext().document();
        Autodesk.Revit.DB.ProjectInfo pPrjInfo = pDoc.ProjectInformation;

        int nDin = 0;
        BrxIntArray qnts = null;
        int idQID = 0;

        double dVal = 0;
        string sVal = null;

        // A building-book persistency context and the schedule parameters manager are both
        // required.
        if (pBbiContext == null || stStdMgr == null)
          return ResultStatus.kInvalidInput;

        BrxBuildingBookCalculationTypeData pCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
        // While a calculation type is being edited and it has the door category switched off,
        // nothing is written and kOk is returned.
        if (pCalculationType != null)
        {
          if (!pCalculationType[EFilterCategory.kDoors])
            return ResultStatus.kOk;

          BrxBuildingData pRuleSets = BrxBuildingBookManager.instance().CurrentEditedCalculationType.BuildingData;
        }

        // The element behind this data must exist. It gives the host index, comments, category and
        // phases written below.
        Autodesk.Revit.DB.Element pElt = mElementId.getElement();
        if (pElt == null)
          return ResultStatus.kInvalidInput;

        // Field 2 holds quantity ids. Its first entry is the quantity id used from here on, and an
        // empty list leaves it at 0.
        base.getFieldValue(2, ref qnts);
        if (qnts.Count != 0)
          idQID = qnts[0];

        bool bIsBodyBased = false;
        Autodesk.Revit.DB.FamilyInstance pFI = pElt as Autodesk.Revit.DB.FamilyInstance;
        if (pFI != null)
        {
          // An in-place family marks the door as body-based. For such a door the width and field 3
          // values are not written, and an empty host name gets no fallback text.
          bIsBodyBased = pFI.Symbol != null && pFI.Symbol.Family != null && pFI.Symbol.Family.IsInPlace;
        }

        // The quantity id must resolve both to an element and to quantity id data that has
        // material tags.
        BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdFromId(idQID, ref pTargetElt);
        if (pTargetElt == null)
          return ResultStatus.kInvalidInput;

        BrxBbiQuantityIdData pIntIdData = null;
        BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(idQID, ref pIntIdData);
        if (pIntIdData == null)
          return ResultStatus.kInvalidInput;

        if (pIntIdData.MaterialTags == null)
          return ResultStatus.kInvalidInput;

        int nNbMaterials = pIntIdData.MaterialTags.size();

        BrxBbiFinishMaterialData pMat = null;
        // Gets the material tag for this data and quantity id, exported to all and owned by a
        // quantity line. Its element becomes the target of every parameter written below.
        BrxDataManagers.BrxBbiQuantityIdManager.instance().createMaterialTag(this, idQID,
        BuildingBookExportToSchedule.kExportToAll, BrxBbiFinishMaterialData.EOwnerType.kQuantityLine, ref pMat, false);
        if (pMat == null)
          return ResultStatus.kInvalidInput;

        // When field 9 is set, the material tag and its data are deleted instead of written, and
        // the method ends with kOk.
        base.getFieldValue(9, ref bClear);
        if (bClear == true)
        {
          BrxBbiQuantityIdData pIdData = null;
          Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(idQID, ref pIdData);
          if (pIdData == null)
            return ResultStatus.kInvalidInput;
          BrxDataManagers.BrxBbiQuantityIdManager.instance().deleteMaterialTagAndData(pIdData, pMat);
          return ResultStatus.kOk;
        }

        // The target switches from the quantity element to the material tag's element.
        pTargetElt = pMat.ElementId.getElement();
        if (pTargetElt == null)
          return ResultStatus.kInvalidInput;

        string sOverridenFields = null;
        // The names of the fields whose values are overridden are joined into one string and
        // stored on the row.
        base.getOverridenFieldsAsString(ref sOverridenFields);
        stStdMgr.setParameter(pTargetElt, Parameters.kOverridenFieldsString, sOverridenFields);

        string sRowTypeName = brxBbiResourceManager.getString("Bbi_ScheduleAddinName");
        stStdMgr.setParameter(pTargetElt, Parameters.kRowType, sRowTypeName);

        stStdMgr.setParameter(pTargetElt, Parameters.kResultsType, 3);

        string sSymbNameType = string.Empty;
        // The label name is built from the element and the quantity id and returned by ref.
        BrxBuildingBookScheduleParametersManager.instance().GetMaterialLabelName(pElt, idQID,
        1, false, ref sSymbNameType);
        stStdMgr.setParameter(pTargetElt, Parameters.kTypeMark, sSymbNameType);

        // General fields 486 and 487 give the project number and project name. sVal is reused for
        // both.
        this.getGeneralFieldValue(486, ref sVal);
        stStdMgr.setParameter(pTargetElt, Parameters.kProjectNumber, sVal);

        this.getGeneralFieldValue(487, ref sVal);
        stStdMgr.setParameter(pTargetElt, Parameters.kProjectName, sVal);

        // sVal is cleared so that a missing level, or a level element that cannot be found, leads
        // to the fallback text.
        sVal = "";
        Autodesk.Revit.DB.ElementId pLevelId = null;
        base.getFieldValue(1, ref pLevelId);
        if (pLevelId != null)
        {
          Autodesk.Revit.DB.Element pElemFrom = BrxElementId.getElement(pLevelId);
          if (pElemFrom != null)
          {
            sVal = pElemFrom.Name;
          }
        }
        if (string.IsNullOrEmpty(sVal))
          sVal = brxRootResourceManager.getString("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED");
        stStdMgr.setParameter(pTargetElt, Parameters.kBbiScheduleLevel, sVal);

        // The quantity id is stored as text in the unique id parameter.
        int emQuantityId = idQID;
        stStdMgr.setParameter(pTargetElt, Parameters.kUniqueIdRevit, emQuantityId.ToString());

        base.getFieldValue(12, ref sVal);
        stStdMgr.setParameter(pTargetElt, Parameters.kBbiScheduleComments, sVal);

        if (!bIsBodyBased)
        {
          // Width comes from field 4 and the value written to kManufacturerReference comes from
          // field 3. Each is written only when it was read as kOk and is above zero, or when it is
          // overridden. Example: kOk with 0.0 is skipped, while kValueOverridden with 0.0 is
          // written.
          ResultStatus eStatus = base.getFieldValueExt(4, ref dVal);
          if ((eStatus == ResultStatus.kOk && dVal > 0) || eStatus == ResultStatus.kValueOverridden)
          {
            stStdMgr.setParameter(pTargetElt, Parameters.kBbiScheduleWidth, dVal);
          }

          eRetVal = base.getFieldValueExt(3, ref dVal);
          if ((eRetVal == ResultStatus.kOk && dVal > 0) || eRetVal == ResultStatus.kValueOverridden)
          {
            stStdMgr.setParameter(pTargetElt, Parameters.kManufacturerReference, dVal);
          }
        }

        // Fields 5 and 7 are written without any check on their status.
        base.getFieldValue(5, ref dVal);

        stStdMgr.setParameter(pTargetElt, Parameters.kScheduleName, dVal);

        base.getFieldValue(7, ref dVal);
        stStdMgr.setParameter(pTargetElt, Parameters.kSecondaryArea, dVal);
        stStdMgr.setParameter(pTargetElt, Parameters.kObjectType, 1);
        // The stored DIN integer is turned into its enum item text by the door DIN enum handler,
        // the same one registerFields attaches to the DIN field.
        BrxDoorDINEnumHandleData pEnum = new BrxDoorDINEnumHandleData();
        base.getFieldValue((int)EFields.kDIN, ref nDin);
        stStdMgr.setParameter(pTargetElt, Parameters.kSwingAreaTypeEnum,
        pEnum.convertEnumItemToString(nDin));

        sVal = string.Empty;
        BrxElementIdArray arrIdsFrom = null;
        // The host element ids are resolved into a category name, a category and a name, which are
        // returned by ref.
        base.getFieldValueExt((int)EFields.kHost, ref arrIdsFrom);

        string sFromCatName = string.Empty;
        string sFromCat = string.Empty;
        string sFromName = string.Empty;
        getHostNameIdQID(arrIdsFrom, ref sFromCatName, ref sFromCat, ref sFromName);

        stStdMgr.setParameter(pTargetElt, Parameters.kHostedElementID, sFromCat);
        stStdMgr.setParameter(pTargetElt, Parameters.kHostedElementName, sFromCatName);

        // An empty host name gets the "non associated" text only when the door is not body-based.
        // A body-based door keeps the empty name.
        if (string.IsNullOrEmpty(sFromName) && !bIsBodyBased)
          sFromName = brxRootResourceManager.getString("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED");
        stStdMgr.setParameter(pTargetElt, Parameters.kBbiScheduleHostElementName, sFromName);

        string sRequiresSurfaceTreatment = string.Empty;
        base.getFieldValue(0, ref sRequiresSurfaceTreatment);
        stStdMgr.setParameter(pTargetElt, Parameters.kMaterials, sRequiresSurfaceTreatment);

        // The row keeps the integer id of the door element itself, not of the tag element.
        stStdMgr.setParameter(pTargetElt, Parameters.kHostedElementCurrentIndex, pElt.Id.IntegerValue);

        base.getFieldValue(10, ref qnts);

        int emBbiRowType = idQID;
        stStdMgr.setParameter(pTargetElt, Parameters.kUniqueIdRevit, emBbiRowType.ToString());

        BrxUi.BrxUiCmnStringResources.instance();
        string sEnumTypeDoorNumb = BrxUi.BrxUiCmnStringResources.getString(
          BrxUi.BrxUiCmnStringResources.EStrings.kUiWDODoorRowTypeLabel);
        // The door row-type label text goes into kError, and code 4 goes into kErrorCode.
        stStdMgr.setParameter(pTargetElt, Parameters.kError, sEnumTypeDoorNumb);

        stStdMgr.setParameter(pTargetElt, Parameters.kErrorCode, 4);
        // the title of the model that contains this element
        sVal = BrxContext.currentContext().document().Title;
        stStdMgr.setParameter(pTargetElt, Parameters.kMasterModelTitle, sVal);

        string sFamily = string.Empty;
        string sType = string.Empty;
        // sFamily ends up with the instance comments and sType with the comments of the element's
        // type. They are written to kBbiScheduleType and kInstanceName.
        Autodesk.Revit.DB.Parameter pParFamily = pElt.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        if (pParFamily != null)
        {
          sFamily = pParFamily.AsString();
        }
        Autodesk.Revit.DB.Parameter pParType = pElt.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        if (pParType != null)
        {
          sFamily = pParType.AsString();
        }
        if (pElt.GetTypeId() != null)
          pParType = BrxElementId.getElement(pElt.GetTypeId()).get_Parameter(
          Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
        if (pParType != null)
        {
          sType = pParType.AsString();
        }

        stStdMgr.setParameter(pTargetElt, Parameters.kBbiScheduleType, sFamily);
        stStdMgr.setParameter(pTargetElt, Parameters.kInstanceName, sType);

        sVal = "";
        // The category text comes from the UI string resources, chosen by the element's category.
        sVal = BrxUi.BrxUiCmnStringResources.instance().getElementNameByCategory(pElt);
        stStdMgr.setParameter(pTargetElt, Parameters.kBbiScheduleCategory, sVal);

        stStdMgr.setParameter(pTargetElt, Parameters.kObjectCategoryIndex, 1);
        BrxBuildingPartTypeEnumHandleData pBuildingPartTypeEnum = new BrxBuildingPartTypeEnumHandleData();
        // Item 4 of the building part type enum is converted to its text for the part type
        // parameter.
        sVal = pBuildingPartTypeEnum.convertEnumItemToString(4);
        stStdMgr.setParameter(pTargetElt, Parameters.kPartType, sVal);

        sVal = "";
        // The name of the phase the element was created in, or an empty text when no phase element
        // is found.
        Autodesk.Revit.DB.Element pPhaseCreated = BrxElementId.getElement(pElt.CreatedPhaseId);
        if (pPhaseCreated != null)
        {
          sVal = pPhaseCreated.Name;
        }
        stStdMgr.setParameter(pTargetElt, Parameters.kBbiSchedulePhaseCreated, sVal);

        sVal = BrxBuildingbookUtil.getDemolishedPhaseName(pElt, brxRootResourceManager);
        // The method returns the status of this last setParameter call.
        eRetVal = stStdMgr.setParameter(pTargetElt, Parameters.kBbiSchedulePhaseDemolished, sVal);

        return eRetVal;
      }
    }

    /// <summary>
    /// Register the data for the given context (quantities, export to schedule)
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      // A request for the registration priority is answered with element-data priority and returns
      // without registering anything. Every other call, including one with null, goes on to full
      // registration.
      if (registerContextData != null)
      {
        if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
        {
          registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
          return;
        }

      }
      Jalranix.CyvivikData.CyvivikQuantityConfigurationData pQuantityConfiguration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

      // create different fields
      if (pQuantityConfiguration != null)
      {
        // The eleven kBbiWDO* fields are the shared ones BrxWDOBaseData defines (data indexes 0 to
        // 10); the door's host, materials, comments and DIN follow.
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOName);
        // Fields are added in this fixed order to the international standard. The configuration is
        // then passed to the base registerData overload, and registerFields follows.
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOQuantityId);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOHeight);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOLevel);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOWidth);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Jalranix.BrxEnums.Fields.kBbiWDOArea);

        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOElementArea);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOCircumference);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOElementCircumference);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOIgnore);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOHostQuantityId);

        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiDoorHost);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiDoorMaterials);
        // The comments field, the same one the comments field definition in registerFields uses.
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiDoorComments);
        pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiDoorDIN);
      }

      // register through base
      registerData(registerContextData, pQuantityConfiguration);

      // register fields specific to this data
      registerFields();
    }

    /// <summary>
    /// When an import into the database has finished, the context receives the extra data [5, 0]
    /// and base processing is skipped. Every other process type is handled by the base.
    /// </summary>
    public override ResultStatus process(BrxEnums.ProcessType processType, BrxProcessContextData context)
    {
      // tuning import fields
      if (processType == ProcessType.kImportToDatabaseDone)
      {
        BrxIntArray arr = new BrxIntArray();
        arr.Add(5);
        arr.Add(0);
        context.ExtraData = arr;
        return ResultStatus.kOk;
      }

      // do default process
      return base.process(processType, context);
    }

    public override DataType getDataType()
    {
      // The same data type is used by createNew through the standard manager and by createInstance
      // for its cache lookup.
      return DataType.kBbiDoors;
    }

    /// <summary>
    /// Adds one flat UI group for doors and four field definitions in it: host, materials, comments
    /// and DIN. Each one is bound to its EFields data index. eRetVal keeps only the status of the
    /// last add call.
    /// </summary>
    public static ResultStatus registerFields()
    {
      // register standard field
      ResultStatus eRetVal = ResultStatus.kOk;
      BrxFieldsManager pMgr = BrxFieldsManager.instance();
      BrxDoorDINEnumHandleData pEnum = new BrxDoorDINEnumHandleData();

      // One shared "value not available" text. The materials field shows it when its value is not
      // set.
      BrxStringResource strDefaultNotAvailable = new BrxStringResource();
      if (strDefaultNotAvailable == null)
        return ResultStatus.kInvalidInput;

      strDefaultNotAvailable.@set("StrValueNotAvailable", true, Modules.kBaseUi, Culture.kInvalid);

      BrxFieldDefinitionGroupData ficheBbiWDODoorData = new BrxFieldDefinitionGroupData();
      if (ficheBbiWDODoorData != null)
      {
        // The group name is a resource key with no module. Index 1 places the group, and a tree
        // level of 0 makes it flat.
        ficheBbiWDODoorData.Name.@set("FieldGroupBbiWDODoor", false, Modules.kNone, Culture.kInvalid);
        ficheBbiWDODoorData.Index = 1;
        ficheBbiWDODoorData.TreeLevels = 0; // flat

        eRetVal = pMgr.addFieldDefinitionGroup(FieldGroups.kBbiWDODoor,
        Jalranix.BrxEnums.DataType.kBbiDoors, ficheBbiWDODoorData);

        // The host field holds element ids at UI position 15, and it is editable and
        // multi-editable.
        BrxFieldDefinitionDataElementIdArray pFieldElementId = new BrxFieldDefinitionDataElementIdArray();
        if (pFieldElementId != null)
        {
          pFieldElementId.Name.@set("FieldHost", true, Modules.kBaseUi, Culture.kInvalid);
          pFieldElementId.UiGroupData = ficheBbiWDODoorData;
          pFieldElementId.UiIndex = 15;
          pFieldElementId.DataIndex = (int)EFields.kHost;
          pFieldElementId.UiEditable = true;
          pFieldElementId.UiMultiEdit = true;

          eRetVal = pMgr.addFieldDefinition(Fields.kBbiDoorHost,
          pFieldElementId);
        }

        // The materials field is a plain string at UI position 1.
        BrxFieldDefinitionDataString pField = new BrxFieldDefinitionDataString();
        if (pField != null)
        {
          pField.Name.@set("FieldMaterials", true, Modules.kBaseUi, Culture.kInvalid);
          pField.UiGroupData = ficheBbiWDODoorData;
          pField.UiIndex = 1;
          pField.DataIndex = (int)EFields.kMaterials;
          pField.UiEditable = true;
          pField.UiMultiEdit = true;
          pField.UiShowWhenValueNotSet = strDefaultNotAvailable;

          pField.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;

          eRetVal = pMgr.addFieldDefinition(Fields.kBbiDoorMaterials, pField);
        }

        // The comments field is not editable in the UI and is marked read-only for processing. It
        // has no UiIndex set here.
        BrxFieldDefinitionDataString prtDesc = new BrxFieldDefinitionDataString();
        if (prtDesc != null)
        {
          prtDesc.Name.@set("FieldComments", true, Modules.kBaseUi, Culture.kInvalid);
          prtDesc.UiGroupData = ficheBbiWDODoorData;
          prtDesc.DataIndex = (int)EFields.kComments;
          prtDesc.UiEditable = false;
          prtDesc.UiReadOnly = false;
          prtDesc.UiProcessReadOnly = true;
          prtDesc.UiMultiEdit = true;

          prtDesc.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;

          eRetVal = pMgr.addFieldDefinition(Fields.kBbiDoorComments, prtDesc);
        }

        // The DIN field stores an integer at UI position 8 and displays it as an item of the door
        // DIN enum.
        BrxFieldDefinitionDataInteger prtCateg = new BrxFieldDefinitionDataInteger();
        if (prtCateg != null)
        {
          prtCateg.Name.@set("FieldDIN", true, Modules.kBaseUi, Culture.kInvalid);
          prtCateg.UiGroupData = ficheBbiWDODoorData;
          prtCateg.UiIndex = 8;
          prtCateg.DataIndex = (int)EFields.kDIN;
          prtCateg.UiEditable = true;

          prtCateg.UiFormatType = (BrxFieldDefinitionDataInteger.EFormatType.kEnumItem);
          prtCateg.EnumHandleData = pEnum;

          eRetVal = pMgr.addFieldDefinition(Fields.kBbiDoorDIN, prtCateg);
        }
      }
      // Only the status of the last addFieldDefinition call reaches the caller.
      return eRetVal;
    }

    #endregion

    #region Public  Methods

    public static BrxWDODoorData createInstance()
    {
      // A cached prototype of the door data type is required. null is returned when the cache
      // holds none, or holds something that is not door data.
      BrxWDODoorData pData = BrxCacheManager.getObject(Jalranix.BrxEnums.DataType.kBbiDoors) as BrxWDODoorData;
      if (pData == null)
        return null;

      // The prototype builds complete data through createNew, so this path depends on the standard
      // manager.
      return pData.createNew(NewDataType.kNewCompleteData) as BrxWDODoorData;
    }

    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {

      // For index 488, sValue is first filled with the formatted host element ids. The call still
      // goes on to the base, which receives that text through the same ref argument, and the
      // base's status is returned.
      if (nIndex == 488)
      {
        BrxElementIdArray arrIds = null;
        base.getFieldValueExt((int)EFields.kHost, ref arrIds);
        sValue = BrxUtil.convertElementIdArrayToFormatedString(arrIds);
      }

      return base.getGeneralFieldValueExt(nIndex, ref sValue);
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// On managed disposal the door data is reset first. The finally block makes sure the base is
    /// disposed even if the reset throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (disposing)
          {
            resetBbiWDODoorData();
          }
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

    #region Private Methods
    private void resetBbiWDODoorData()
    {

    }
    #endregion

  }

  /// <summary>
  /// Identifies an opening by an element id and a body centroid. It compares and copies on those
  /// two values and disposes the element id it owns.
  /// </summary>
  public class BrxWDOOpeningIdentityData : BrxIData, System.IDisposable
  {
    /// <summary>
    /// Created in the constructor and never replaced. copyFrom writes into this same instance, and
    /// Dispose releases it.
    /// </summary>
    readonly protected BrxElementId mElementId = null;

    /// <summary>
    /// May be null. Both CompareTo and copyFrom handle a null centroid.
    /// </summary>
    protected Autodesk.Revit.DB.XYZ mBodyCentroid = null;

    /// <summary>
    /// The identity of an opening: its body centroid and a copy of its element id.
    /// </summary>
    public BrxWDOOpeningIdentityData(Autodesk.Revit.DB.XYZ bodyCentroid, BrxElementId elementId)
    {
      mElementId = new BrxElementId();
      mElementId.setElement(elementId);
      // The centroid is stored as the given reference. copyFrom, by contrast, builds a new XYZ.
      mBodyCentroid = bodyCentroid;
    }

    #region IData
    /// <summary>
    /// CompareTo
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public virtual int CompareTo(object obj, int context)
    {
      // Any obj that is not an opening identity gives -1. Element ids are compared first, and
      // their order decides whenever they differ. The context is not used.
      if (obj is BrxWDOOpeningIdentityData)
      {
        BrxWDOOpeningIdentityData ent = (BrxWDOOpeningIdentityData)obj;

        // compare element Id
        int val = mElementId.CompareTo(ent.mElementId);

        // Check whether Ids are same
        if (val != 0)
          return val;

        // Now compare 
        if ((mBodyCentroid != null) && (ent.mBodyCentroid != null))
        {
          // With the same element id, centroids closer than 1e-6 count as equal.
          if (mBodyCentroid.DistanceTo(ent.mBodyCentroid) < 1e-6)
          {
            return 0;
          }
          // Otherwise the centroid farther from the origin is greater. Example: (0,0,5) against
          // (0,0,3) gives 1. Two centroids at equal distance from the origin, such as (3,4,0) and
          // (0,0,5), give -1.
          if (mBodyCentroid.DistanceTo(Autodesk.Revit.DB.XYZ.Zero) > ent.mBodyCentroid.DistanceTo(Autodesk.Revit.DB.XYZ.Zero))
            return 1;
          return -1;
        }

        // With the same element id and either centroid null, the identities count as equal.
        return 0;
      }
      return -1;
    }
    #endregion

    #region IData
    /// <summary>
    /// CompareTo
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public virtual int CompareTo(object obj)
    {
      // Passes context -1, which an overriding CompareTo receives.
      return CompareTo(obj, -1);
    }
    #endregion

    #region IData
    public virtual object getDataId(int context)
    {
      // Returns a boxed -1 as the data id for every context.
      return -1;
    }
    #endregion

    #region IData
    public virtual object createNew(NewDataType newDataType)
    {
      // This class creates no new data for any request.
      return null;
    }
    #endregion

    #region IData
    /// <summary>
    /// An obj of another type is ignored. The element id is set into the existing owned instance,
    /// and the centroid is copied into a new XYZ or set to null.
    /// </summary>
    public virtual void copyFrom(object obj, int context)
    {
      if (obj is BrxWDOOpeningIdentityData)
      {
        BrxWDOOpeningIdentityData ent = (BrxWDOOpeningIdentityData)obj;
        mElementId.setElement(ent.mElementId);
        if (ent.mBodyCentroid != null)
          mBodyCentroid = new Autodesk.Revit.DB.XYZ(ent.mBodyCentroid.X, ent.mBodyCentroid.Y, ent.mBodyCentroid.Z);
        else
          mBodyCentroid = null;
      }
    }
    #endregion

    /// <summary>
    /// The setter stores the given reference as it is, with no copy.
    /// </summary>
    public Autodesk.Revit.DB.XYZ BodyCentroid
    {
      get
      {
        return mBodyCentroid;
      }
      set
      {
        mBodyCentroid = value;
      }
    }

    /// <summary>
    /// Returns the instance this object owns and disposes in Dispose.
    /// </summary>
    public BrxElementId ElementId
    {
      get
      {
        return mElementId;
      }
    }

    public void resetOpeningIdentityData()
    {
    }

    #region IDisposable Support
    /// <summary>
    /// Only managed disposal releases the element id. A call with false does nothing.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        mElementId.Dispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // The finalizer is suppressed once the owned element id has been disposed.
      System.GC.SuppressFinalize(this);
    }
    #endregion
  }
}
