/*
 * Quantity data for a curtain wall element: fields are held in slots numbered by EFields (name,
 * component array, area, circumference, length, height, ignore flag, quantity ids), their
 * definitions are registered with the fields manager, and general field ids are mapped onto those
 * slots. Complete instances come from createInstance, which takes a cached prototype and has the
 * standard manager build the data through createNew. registerData builds the quantity
 * configuration and then calls registerFields, whose DataIndex values must equal the EFields
 * ordinals that getFieldValue, CompareTo and highlight read. CompareTo orders entries in context 5
 * by overrides, area, element type and component count. highlight writes components, related
 * elements and the host into a shared BrxHighlightContext and puts back the context settings it
 * changes.
 */
namespace Jalranix
{
  namespace BrxData
  {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Autodesk.Revit.DB;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using Jalranix.BrxData.BrxProperties;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;

    /// <summary>
    /// Holds no fields of its own: field values, mElementId and mElementTypeId are inherited, and
    /// every value read here goes through getFieldValue or getFieldValueExt with an EFields index.
    /// </summary>
    [Guid("8F4D5729-01ED-467A-8530-B5FBD8EF8B67")]
    public class BrxCurtainWallData : BrxQuantityElementBaseData
    {
      /// <summary>
      /// Bare instance used by createNew for kNewInstance; complete data are built through the
      /// standard manager instead.
      /// </summary>
      public BrxCurtainWallData()
      {
      }
      #region
      /// <summary>
      /// Ordinals are the field slots; kName through kHostQuantityId (0 to 8) equal the DataIndex
      /// values given in registerFields, while kSize, kWidth and kIsUnique (9 to 11) get no
      /// definition there, and kNone (-1) names no slot.
      /// </summary>
      public enum EFields
      {
        kNone = -1,
        kName = 0,
        kComponents,
        kArea,
        kCircumference,
        kLength,
        kHeight,
        kIgnore,
        kQuantityId,
        kHostQuantityId,
        kSize,
        kWidth,
        kIsUnique
      }
      #endregion
      #region
      /// <summary>
      /// Only context 5 does more than the base comparison; there the order of tests is overrides,
      /// area, element type, then component count, and the first difference found decides the
      /// result.
      /// </summary>
      public override int CompareTo ( object obj,  int context )
      {
        // Kept as the fallback result for other contexts, for a non curtain wall object and for
        // unequal areas.
        int status = base.CompareTo ( obj, context );
        if (context != 5)
        {
          return status;
        }
        // A nonzero overrides result wins before any field is read, so two walls with different
        // overrides never reach the area test.
        int overridesState = CompareOverrides ( obj );
        if (overridesState != 0)
        {
          return overridesState;
        }
        // Anything that is not curtain wall data keeps the base result, even in context 5.
        BrxCurtainWallData data = obj as BrxCurtainWallData;
        if (data == null)
        {
          return status;
        }
        BrxQuantityDataArray arrComponentsSelf = null;
        BrxQuantityDataArray arrComponentsOther = null;
        arrComponentsSelf = null;
        arrComponentsOther = null;
        double areaSelf = 0;
        double areaOther = 0;
        // The literal 2 is the kArea slot and the literal 1 further down is kComponents; both
        // sides are read the same way so the values are comparable.
        base.getFieldValue ( 2, ref areaSelf);
        data.getFieldValue ( 2, ref areaOther);
        // Unequal areas return the base status, or the order of the areas where the base status
        // is 0 (two walls of one id), so walls with different areas never compare as equal.
        if (BrxUtilDb.compare ( areaSelf, areaOther ) != CompareStatus.kEquals)
        {
          return status != 0 ? status : (int)BrxUtilDb.compare ( areaSelf, areaOther );
        }
        // Reached only with equal areas; the true argument is passed as given and any nonzero
        // result ends the comparison.
        status = compareElementType ( data, true );
        if (status != 0)
        {
          return status;
        }
        base.getFieldValue ( 1, ref arrComponentsSelf );
        data.getFieldValue ( 1, ref arrComponentsOther );
        // A missing component array on either side gives -1, so such an entry sorts before the
        // other whichever side it is on.
        if (arrComponentsSelf == null)
        {
          return -1;
        }
        if (arrComponentsOther == null)
        {
          return -1;
        }
        // Two entries whose components differ in count compare as different here.
        if (BrxUtilDb.compare ( arrComponentsSelf.size(), arrComponentsOther.size() ) != CompareStatus.kEquals)
        {
          // Example: 3 components against 5 gives -1, 5 against 3 gives 1.
          return arrComponentsSelf.size() < arrComponentsOther.size() ? -1 : 1;
        }
        // Equal area, type and component count make the entries equal; the components themselves
        // are not compared, only their count.
        return 0;
      }
      /// <summary>
      /// kNewInstance yields a bare object; any other request goes through the standard manager,
      /// and the result must be curtain wall data or null is returned after a debug message.
      /// </summary>
      public override object createNew ( NewDataType newDataType )
      {
        if (newDataType == NewDataType.kNewInstance)
        {
          return new BrxCurtainWallData ();
        }
        BrxIData data = null;
        // The standard manager comes from the internationalization manager singleton; without it
        // no data can be created and null is returned.
        BrxIStandardManager standardManagerIntf = BrxBuildingBookInternationalizationManager.instance ().StandardManager;
        if (standardManagerIntf == null)
        {
          BrxUtil.dbgMessage ( string.Format ( "{0}::createInstance; standard manager not set!", "BrxCurtainWallData" ) );
          return null;
        }
        // The data type passed here is the same tag getDataType returns, so the manager builds an
        // object of this class.
        standardManagerIntf.createData ( ref data, DataType.kBbiCurtainWallData );
        BrxCurtainWallData curtainWallData = data as BrxCurtainWallData;
        if (curtainWallData == null)
        {
          BrxUtil.dbgMessage ( string.Format ( "{0}::createInstance; failed!", "BrxCurtainWallData" ) );
          return null;
        }
        return curtainWallData;
      }
      /// <summary>
      /// Copies only from curtain wall data and does nothing for any other type; all copying is
      /// done by the base class.
      /// </summary>
      public override void copyFrom ( object obj, int context )
      {
        if (obj is BrxCurtainWallData)
        {
          base.copyFrom ( obj, context );
        }
      }
      /// <summary>
      /// Each step stops at the first status other than kOk: the context chain is checked, the
      /// context menu built, base properties added, then the component count and level rows and the
      /// hidden columns in the curtain wall group.
      /// </summary>
      public override ResultStatus createProperties ( BrxPropertiesContext context )
      {
        if (context == null)
        {
          return ResultStatus.kNullReference;
        }
        if (context.Properties == null)
        {
          return ResultStatus.kNullReference;
        }
        if (context.Properties.DataGridView == null)
        {
          return ResultStatus.kNullReference;
        }
        ResultStatus status = createContextMenu ( context
                                                , false
                                                , false
                                                , true
                                                , true
                                                , true
                                                , true
                                                , true );
        if (status != ResultStatus.kOk)
        {
          return status;
        }
        status = base.createProperties ( context );
        if (status != ResultStatus.kOk)
        {
          return status;
        }
        // The arguments 3 and 10 are the UiIndex values that registerFields leaves unused between
        // its own fields.
        BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiCurtainWall", 3);
        BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiCurtainWall", 10);
        // The same column flags are used in setAdditionalDataToDialog so both dialog paths hide
        // the same columns.
        BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData(true, true, true, true, false);
        return createInvisiblePropertiesToDialog("FieldGroupBbiCurtainWall", context, invisibleColumnsData);
      }
      /// <summary>
      /// Returns kOk whatever the base call reports.
      /// </summary>
      public override ResultStatus setDataToDialog ( BrxPropertiesContext context )
      {
        ResultStatus status = base.setDataToDialog ( context );
        return ResultStatus.kOk;
      }
      /// <summary>
      /// The base handler runs first; after the property, its parent chain, grid and current value
      /// are checked, an edit on a row whose current data is a subcomponent is handed to that
      /// subcomponent, and any other row ends with kOk.
      /// </summary>
      public override ResultStatus onPropertyModified (
          BrxProperties.BrxPropertyBase propertyModified,
          BrxPropertiesContext          context )
      {
        ResultStatus status = base.onPropertyModified ( propertyModified, context );
        if (status != ResultStatus.kOk)
        {
          return status;
        }
        if (propertyModified == null)
        {
          return ResultStatus.kNullReference;
        }
        if (propertyModified.Parent == null)
        {
          return ResultStatus.kNullReference;
        }
        BrxPropertyArrayArray properties = propertyModified.Parent.Parent;
        if (properties == null)
        {
          return ResultStatus.kNullReference;
        }
        if (properties.DataGridView == null)
        {
          return ResultStatus.kNullReference;
        }
        if (propertyModified.Value == null)
        {
          return ResultStatus.kNullReference;
        }
        if (propertyModified.Value.ValueCurrent == null)
        {
          return ResultStatus.kNullReference;
        }
        BrxSubcomponentData subComponentData = properties.CurrentData as BrxSubcomponentData;
        if (subComponentData != null)
        {
          return subComponentData.onPropertyModified(propertyModified, context);
        }
        return ResultStatus.kOk;
      }

      /// <summary>
      /// Three paths share one context: face counting highlights only components and returns,
      /// element highlighting adds the element, related elements and host, and isolation then adds
      /// elements to isolate.
      /// </summary>
      public override ResultStatus highlight ( object obj )
      {
        BrxHighlightContext highlightContext = obj as BrxHighlightContext;

        BrxQuantityDataArray arrComponents = null;

        if (highlightContext == null)
        {
          return ResultStatus.kNullReference;
        }
        // The face count path returns here, so neither element highlighting nor isolation runs for
        // it.
        if ( highlightContext.CountFacesForHighlightEnabled )
        {
          if ( highlightContext.HighlightMethod == HighlightMethod.kUndefined || highlightContext.HighlightMethod == HighlightMethod.kCurve)
          {
            base.getFieldValue ( (int)EFields.kComponents, ref arrComponents );
            highlightContext.highlightQuantityDataArray ( arrComponents, false, false );
          }

          return ResultStatus.kOk;
        }
        // For the element method the wall's own id is added before its components; undefined and
        // curve methods highlight the components only.
        if ( highlightContext.HighlightElements )
        {
          if ( highlightContext.HighlightMethod == HighlightMethod.kUndefined || highlightContext.HighlightMethod == HighlightMethod.kCurve)
          {
            base.getFieldValue ( (int)EFields.kComponents, ref arrComponents );
            highlightContext.highlightQuantityDataArray ( arrComponents, false, false );
          }
          else if (highlightContext.HighlightMethod == HighlightMethod.kElement)
          {
            highlightContext.ElementIds.add ( mElementId.ElementId );
            base.getFieldValue ( (int)EFields.kComponents, ref arrComponents );
            highlightContext.highlightQuantityDataArray ( arrComponents, false, false );
          }
          // Every method except kElement also gets the related elements for transparency and the
          // host highlight.
          if (highlightContext.HighlightMethod != HighlightMethod.kElement)
          {
            // The temporary id array is disposed when the block ends.
            using (BrxElementIdArray relatedElements = new BrxElementIdArray ())
            {
              BrxUtil.getRelatedElements ( mElementId.getElement (), true, true, relatedElements );
              BrxBuildingBookManager.instance().getElementsForIsolate ( relatedElements, highlightContext.ElementToSetTransparencyIds );
              // The caller's method and isolate flag are saved, replaced for one component
              // highlight under pre-selection without isolation, and restored before the host is
              // handled, so the caller sees its own settings again.
              HighlightMethod savedHightlightMethod = highlightContext.HighlightMethod;
              // The isolate pre-selection value is stored as a HighlightMethod through its
              // underlying number.
              highlightContext.HighlightMethod = (HighlightMethod)HighlightIsolateMethod.kPreSelection;
              bool savedIsolateDisplayMode = highlightContext.IsolateElements;
              highlightContext.IsolateElements = false;
              base.getFieldValue ( (int)EFields.kComponents, ref arrComponents );
              highlightContext.highlightQuantityDataArray ( arrComponents, false, false );
              highlightContext.HighlightMethod = savedHightlightMethod;
              highlightContext.IsolateElements = savedIsolateDisplayMode;
              BrxAlgorithmBuildingBookWall.highlightIsolateHost ( ParentData as BrxBuildingData, this, false, highlightContext );
            }
          }

        }
        // Runs after the element path as well when isolation is on and no isolate method is set;
        // related elements go to the isolate list and the components and host are highlighted with
        // the isolate flag set.
        if (highlightContext.IsolateElements && (highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kNone))
        {
          using (BrxElementIdArray relatedElements = new BrxElementIdArray ())
          {
            BrxUtil.getRelatedElements ( mElementId.getElement (), true, true, relatedElements );
            BrxBuildingBookManager.instance().getElementsForIsolate ( relatedElements, highlightContext.ElementToIsolateIds );
            base.getFieldValue ( (int)EFields.kComponents, ref arrComponents );
            highlightContext.highlightQuantityDataArray ( arrComponents, true, false );
            BrxAlgorithmBuildingBookWall.highlightIsolateHost ( ParentData as BrxBuildingData, this, true, highlightContext );
          }
        }

        return ResultStatus.kOk;
      }
      /// <summary>
      /// A priority request is answered with kElementData and nothing is registered; any other call
      /// builds the configuration and registers the field definitions.
      /// </summary>
      public override void registerData ( BrxRegisterContextData registerContextData )
      {
        if (registerContextData != null && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
        {
          registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
          return;
        }
        Jalranix.CyvivikData.CyvivikQuantityConfigurationData newQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData ();
        if (newQuantityConfigurationData != null)
        {
          // The nine fields are added in EFields order from kName to kHostQuantityId for the
          // international standard.
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallName );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallComponents );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallArea );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallCircumference );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallLength );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallHeight );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallIgnore );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallQuantityId );
          newQuantityConfigurationData.addField ( BuildingBookStandard.kInternational, Fields.kBbiCurtainWallHostQuantityId );
        }
        registerData ( registerContextData, newQuantityConfigurationData );
        // Field definitions are registered on every non priority call of this method.
        registerFields ();
      }

      /// <summary>
      /// Geometry update and algorithm steps do nothing here and report kOk; other types, apart
      /// from populate, go to the base class.
      /// </summary>
      public override ResultStatus process ( ProcessType processType, BrxProcessContextData context )
      {
        switch (processType)
        {
          case ProcessType.kUpdateGeometry:
            break;
          case ProcessType.kAlgorithm:
            break;
          case ProcessType.kPopulate:
            {
              // Populate hands the caller an int array of 5 then 0 through ExtraData, so context
              // must not be null for this case.
              BrxIntArray arrFields = new BrxIntArray ();
              arrFields.Add ( 5 );
              arrFields.Add ( 0 );
              context.ExtraData = arrFields;
            }
            break;
          default:
            return base.process ( processType, context );
        }
        return ResultStatus.kOk;
      }
      /// <summary>
      /// Same tag used by createNew and as the cache key in createInstance.
      /// </summary>
      public override DataType getDataType ()
      {
        return DataType.kBbiCurtainWallData;
      }

      /// <summary>
      /// Structural and structural usage values are answered here and return kOk with an empty
      /// string when the element is not a wall or lacks the data.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt ( int nIndex, ref string sValue )
      {
        if (nIndex == (int)Fields.kBbiStructural)
        {
          sValue = "";
          Wall wallElement = mElementId.getElement () as Wall;
          if (wallElement != null)
          {
            // The structural parameter is an integer, turned into text by the shared conversion
            // helper.
            Parameter paramStructuralUsage = wallElement.get_Parameter ( BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT );
            if (paramStructuralUsage != null)
            {
              BrxUtil.convertSlabStructuralToString ( paramStructuralUsage.AsInteger (), ref sValue );
            }
          }
          return ResultStatus.kOk;
        }

        if (nIndex == (int)GeneralFields.kStructuralUsage)
        {
          sValue = "";
          Wall revitWall = mElementId.getElement () as Wall;
          if (revitWall != null)
          {
            BrxUtil.convertStructuralWallUsageToString ( revitWall.StructuralUsage, ref sValue );
          }
          return ResultStatus.kOk;
        }
        // Function is read from the wall's type element and only when the parameter has a value;
        // this branch does not return, so the base call below still runs after sValue is set.
        if (nIndex == (int)GeneralFields.kFunction)
        {
          sValue = "";
          Element    element       = mElementId.getElement ();
          if ( element != null )
          {
            Element      elemType;
            elemType = BrxElementId.getElement ( element.GetTypeId () );
            if (elemType != null)
            {
              Parameter paramFunction = elemType.get_Parameter ( BuiltInParameter.FUNCTION_PARAM );
              if (paramFunction != null && paramFunction.HasValue)
              {
                BrxUtil.convertWallFunctionToString ( (WallFunction)paramFunction.AsInteger (), ref sValue );
              }
            }
          }
        }
        return base.getGeneralFieldValueExt ( nIndex, ref sValue );
      }
      /// <summary>
      /// Ignore is read from the kIgnore slot; structural is true only when the parameter equals 1,
      /// and bValue is left untouched when there is no wall or no parameter; other ids give
      /// kInvalidInput without the base class.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt ( int nIndex, ref bool bValue )
      {
        if (nIndex == (int)Fields.kBbiCurtainWallIgnore)
        {
          return base.getFieldValueExt ( (int)EFields.kIgnore, ref bValue );
        }

        if (nIndex == (int)Fields.kBbiStructural)
        {
          Wall wallElement = mElementId.getElement () as Wall;
          if (wallElement != null)
          {
            Parameter paramStructuralUsage = wallElement.get_Parameter ( BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT );
            if (paramStructuralUsage != null)
            {
              bValue = paramStructuralUsage.AsInteger () == 1;
            }
          }
          return ResultStatus.kOk;
        }

        return ResultStatus.kInvalidInput;
      }
      /// <summary>
      /// Only the components id is served, from the kComponents slot.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt ( int nIndex, ref BrxQuantityDataArray arr )
      {
        if (nIndex == (int)Fields.kBbiCurtainWallComponents)
        {
          return getFieldValue ( (int)EFields.kComponents, ref arr );
        } 
        return ResultStatus.kInvalidInput;
      }
      /// <summary>
      /// The general quantity id and host quantity id map to slots 7 and 8; other ids give
      /// kInvalidInput.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt ( int nIndex, ref BrxIntArray intArray )
      {
        if (nIndex == (int)GeneralFields.kQuantityId)
        {
          return getFieldValueExt ( (int)EFields.kQuantityId, ref intArray );
        }
        if (nIndex == (int)GeneralFields.kHostQuantityId)
        {
          return getFieldValueExt ( (int)EFields.kHostQuantityId, ref intArray );
        }
        return ResultStatus.kInvalidInput;
      }
      /// <summary>
      /// Only area is served here; length, height and circumference ids give kInvalidInput.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt ( int nIndex, ref double dValue )
      {
        if (nIndex == (int)Fields.kBbiCurtainWallArea)
        {
          return getFieldValueExt ( (int)EFields.kArea, ref dValue );
        }         
        return ResultStatus.kInvalidInput;
      }

      /// <summary>
      /// Old data of another type gives kNullReference; a changed element type returns kOk without
      /// copying anything from the old data.
      /// </summary>
      public override ResultStatus update ( BrxQuantityData oldData, BrxPropertiesContext context )
      {
        BrxCurtainWallData oldCurtainWallData = oldData as BrxCurtainWallData;
        if (oldCurtainWallData == null)
        {
          return ResultStatus.kNullReference;
        }
        if (mElementTypeId.CompareTo ( oldCurtainWallData.mElementTypeId ) != 0)
        {
          return ResultStatus.kOk;
        }
        
        // The base result is not checked; the geometry step afterwards is a no-op case in process,
        // which is why a null context is allowed there.
        base.update ( oldData, context );

        process ( ProcessType.kUpdateGeometry, null );

        return ResultStatus.kOk;
      }
      /// <summary>
      /// Fills the rows that createProperties made: component count and level for this element,
      /// then the hidden columns with the same flags.
      /// </summary>
      public override ResultStatus setAdditionalDataToDialog ( BrxPropertiesContext context )
      {
        if (context == null)
        {
          return ResultStatus.kNullReference;
        }

        BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, "FieldGroupBbiCurtainWall", 1, true, true);

        BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiCurtainWall", this.mElementId.getElement (), true);

        BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData(true, true, true, true, false);
        return addInvisiblePropertiesToDialog("FieldGroupBbiCurtainWall", context, invisibleColumnsData); ;
      }

      /// <summary>
      /// Localized family name from the base module resources, or an empty string when no resource
      /// manager is available.
      /// </summary>
      public override string getFamily()
      {
        BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
        if (resourceManager == null)
        {
          return "";
        }
        return resourceManager.getString("FamilyWallCurtain");
      }

      /// <summary>
      /// Null when no prototype is cached for this data type or when creation through the standard
      /// manager fails.
      /// </summary>
      public static BrxCurtainWallData createInstance ()
      {
        BrxCurtainWallData e = BrxCacheManager.getObject ( DataType.kBbiCurtainWallData ) as BrxCurtainWallData;
        if (e == null)
        {
          return null;
        }
        return e.createNew ( NewDataType.kNewCompleteData ) as BrxCurtainWallData;
      }

      /// <summary>
      /// Registers the group and nine field definitions; status is overwritten by each add, so the
      /// value returned is that of the last definition added, or kNullReference on an early return.
      /// </summary>
      public static ResultStatus registerFields ()
      {
        BrxFieldsManager fieldsManager = BrxFieldsManager.instance();
        if (fieldsManager == null)
        {        
          return ResultStatus.kNullReference;
        }
        ResultStatus status = ResultStatus.kOk;
        BrxFieldDefinitionGroupData fieldDefinitionGroupData = new BrxFieldDefinitionGroupData ();
        if (fieldDefinitionGroupData != null)
        {
          // The group name must be the same string the dialog methods pass as their group.
          fieldDefinitionGroupData.Name.set("FieldGroupBbiCurtainWall", false, Modules.kNone, Culture.kInvalid);
          fieldDefinitionGroupData.Index = 0;
          fieldDefinitionGroupData.TreeLevels = 0;
          status = fieldsManager.addFieldDefinitionGroup ( FieldGroups.kBbiCurtainWall, DataType.kBbiCurtainWallData, fieldDefinitionGroupData );
          BrxFieldDefinitionDataString fieldElement = new BrxFieldDefinitionDataString ();
          if (fieldElement != null)
          {
            // Name sits in slot 0, is editable with multi-edit and cannot be hidden.
            fieldElement.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldElement.UiGroupData = fieldDefinitionGroupData;
            fieldElement.UiIndex = 2;
            fieldElement.DataIndex = 0;
            fieldElement.UiEditable = true;
            fieldElement.UiProcessReadOnly = true;
            fieldElement.UiProcessModified = false;
            fieldElement.UiReadOnly = false;
            fieldElement.UiMultiEdit = true;
            fieldElement.UIColumnCanBeHidden = false;
            fieldElement.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kElement; 
            // The name field, at DataIndex 0, is registered under the name field id, matching the
            // first addField call in registerData.
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallName, fieldElement );
          }
          BrxFieldDefinitionQuantityDataArray fieldComponents = new BrxFieldDefinitionQuantityDataArray ();
          if (fieldComponents != null)
          {
            fieldComponents.Name.set("FieldComponents", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldComponents.UiGroupData = fieldDefinitionGroupData;
            fieldComponents.UiIndex = 1;
            fieldComponents.DataIndex = 1;
            fieldComponents.UiEditable = true;
            // Components default to curtain wall data and are shown by adding their data to the
            // dialog.
            fieldComponents.DefaultDataType = DataType.kBbiCurtainWallData;
            fieldComponents.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
            fieldComponents.UIColumnCanBeHidden = false;
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallComponents, fieldComponents );
          }
          BrxFieldDefinitionDataDouble fieldArea = new BrxFieldDefinitionDataDouble ();
          if (fieldArea != null)
          {
            fieldArea.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldArea.UiGroupData = fieldDefinitionGroupData;
            fieldArea.UiIndex = 4;
            fieldArea.DataIndex = 2;
            // Area is read only in the grid but can be overridden, and values are checked with the
            // area validator.
            fieldArea.UiEditable = true;
            fieldArea.UiProcessReadOnly = true;
            fieldArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
            fieldArea.UiProcessNotAvailable = true;
            fieldArea.UiProcessModified = true;
            fieldArea.UiCanBeOverriden = true;
            fieldArea.UiReadOnly = true;
            fieldArea.UiValidationArray.add ( fieldsManager.ValidatorArea );
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallArea, fieldArea );
          }
          BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean ();
          if (fieldIgnore != null)
          {
            fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldIgnore.UiGroupData = fieldDefinitionGroupData;
            fieldIgnore.UiIndex = 11;
            fieldIgnore.DataIndex = 6;
            fieldIgnore.UiEditable = true;
            fieldIgnore.UiReadOnly = false;
            fieldIgnore.UiProcessReadOnly = true;
            fieldIgnore.UiProcessModified = true;
            fieldIgnore.UiMultiEdit = true;
            fieldIgnore.UiValidationArray.add ( fieldsManager.ValidatorBool );
            fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo; 
            fieldIgnore.UIColumnCanBeHidden = false;
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallIgnore, fieldIgnore );
            // The ignore definition also becomes the group's ignore field.
            fieldDefinitionGroupData.IgnoreFieldDefinitionData = fieldIgnore;
          }
          BrxFieldDefinitionDataDouble fieldLength = new BrxFieldDefinitionDataDouble ();
          if (fieldLength != null)
          {
            fieldLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldLength.UiGroupData = fieldDefinitionGroupData;
            fieldLength.UiIndex = 6;
            fieldLength.DataIndex = 4;
            fieldLength.UiEditable = true;
            fieldLength.UiUnits = Jalranix.BrxEnums.Units.kLength;
            fieldLength.UiProcessNotAvailable = true;
            fieldLength.UiProcessModified = true;
            fieldLength.UiCanBeOverriden = true;
            fieldLength.UiReadOnly = true;
            fieldLength.UiProcessReadOnly = true;
            fieldLength.UiValidationArray.add ( fieldsManager.ValidatorLength );
            // Shown in place of a length that is not set; each field gets its own resource
            // instance.
            BrxStringResource strValueNotAvailable = new BrxStringResource ();
            if ( strValueNotAvailable == null )
            {
              return ResultStatus.kNullReference;
            }
            strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldLength.UiShowWhenValueNotSet = strValueNotAvailable;
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallLength, fieldLength );
          }
          BrxFieldDefinitionDataDouble fieldHeight = new BrxFieldDefinitionDataDouble ();
          if (fieldHeight != null)
          {
            fieldHeight.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldHeight.UiGroupData = fieldDefinitionGroupData;
            fieldHeight.UiIndex = 7;
            fieldHeight.DataIndex = 5;
            fieldHeight.UiEditable = true;
            fieldHeight.UiUnits = Jalranix.BrxEnums.Units.kLength;
            fieldHeight.UiProcessNotAvailable = true;
            fieldHeight.UiProcessModified = true;
            fieldHeight.UiCanBeOverriden = true;
            fieldHeight.UiReadOnly = true;
            fieldHeight.UiProcessReadOnly = true;
            fieldHeight.UiValidationArray.add ( fieldsManager.ValidatorLength );
            BrxStringResource strValueNotAvailable = new BrxStringResource ();
            if ( strValueNotAvailable == null )
            {
              return ResultStatus.kNullReference;
            }
            strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldHeight.UiShowWhenValueNotSet = strValueNotAvailable;
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallHeight, fieldHeight );
          }
          BrxFieldDefinitionDataDouble fieldCircumference = new BrxFieldDefinitionDataDouble ();
          if (fieldCircumference != null)
          {
            fieldCircumference.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldCircumference.UiGroupData = fieldDefinitionGroupData;
            fieldCircumference.UiIndex = 5;
            fieldCircumference.DataIndex = 3;
            fieldCircumference.UiEditable = true;
            fieldCircumference.UiProcessModified = true;
            fieldCircumference.UiCanBeOverriden = true;
            fieldCircumference.UiReadOnly = true;
            fieldCircumference.UiProcessReadOnly = true;
            fieldCircumference.UiUnits = Jalranix.BrxEnums.Units.kLength;
            fieldCircumference.UiProcessNotAvailable = true;
            fieldCircumference.UiValidationArray.add ( fieldsManager.ValidatorLength );
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallCircumference, fieldCircumference );
          }
          BrxFieldDefinitionDataIntegerArray fieldQuantityId = new BrxFieldDefinitionDataIntegerArray ();
          if (fieldQuantityId != null)
          {
            fieldQuantityId.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldQuantityId.UiGroupData = fieldDefinitionGroupData;
            fieldQuantityId.UiIndex = 9;
            fieldQuantityId.DataIndex = 7;
            fieldQuantityId.UiEditable = true;
            // Quantity ids are marked sorted; host quantity ids below are not.
            fieldQuantityId.Sorted = true;
            BrxStringResource strValueNotAvailable = new BrxStringResource ();
            if ( strValueNotAvailable == null )
            {
              return ResultStatus.kNullReference;
            }
            strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldQuantityId.UiShowWhenValueNotSet = strValueNotAvailable;
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallQuantityId, fieldQuantityId );
          }
          BrxFieldDefinitionDataIntegerArray fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray ();
          if (fieldHostQuantityId != null)
          {
            fieldHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldHostQuantityId.UiGroupData = fieldDefinitionGroupData;
            fieldHostQuantityId.UiIndex = 12;
            fieldHostQuantityId.DataIndex = 8;
            fieldHostQuantityId.UiEditable = true;
            BrxStringResource strValueNotAvailable = new BrxStringResource ();
            if ( strValueNotAvailable == null )
            {
              return ResultStatus.kNullReference;
            }
            strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldHostQuantityId.UiShowWhenValueNotSet = strValueNotAvailable;
            status = fieldsManager.addFieldDefinition ( Fields.kBbiCurtainWallHostQuantityId, fieldHostQuantityId );
          }
        }
        return status;
      }
    }
    #endregion
  }
} 
