/*
 * Holds the quantity data of a Revit ramp element and plugs it into the shared quantity-data
 * framework. Its field values live in the base class and are reached by the EFields indexes.
 * registerData answers a priority query, or else registers the field configuration and then the UI
 * field definitions through registerFields. Instances come either from a plain constructor or from
 * the standard manager, with createInstance going through the cache first. The property dialog is
 * built by createProperties and filled by setAdditionalDataToDialog with the same group name and
 * column flags, while highlight, copyFrom and CompareTo work on the footprint faces, the flight
 * count and the components array.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;


namespace Jalranix.BrxData
{
  /// <summary>
  /// Ramp data type: it adds footprint faces and a flight count to the fields kept by
  /// BrxQuantityElementBaseData, and identifies itself as kBbiRampData in getDataType.
  /// </summary>
  [System.Runtime.InteropServices.Guid("110F96D2-D1D3-4BFC-A551-9759D8C047D9")]
  public class BrxRampData : BrxQuantityElementBaseData
  {
    #region Enumerations
    /// <summary>
    /// Slot indexes into the base field storage; registerFields uses them as DataIndex and the
    /// getters and CompareTo use them to read values.
    /// </summary>
    public enum EFields
    {
      /// <summary>
      /// Marks no field; it sits outside the 0-based range of real slots.
      /// </summary>
      kNone = -1,
      kFootprintArea = 0,
      kName = 1,
      kQuantityId = 2,
      kComponents = 3,
      kHeight = 4,
      kLength = 5,
      kIgnore = 6,
      kHostQuantityId = 7,
      kWidth = 8,
      kThickness = 9,
      kMultistoryTopLevel = 10,
      /// <summary>
      /// Equals the count of real slots, 0 through 10, so it is not itself a field.
      /// </summary>
      kSize = 11
    }
    #endregion

    #region Protected Members
    /// <summary>
    /// Faces drawn as hash lines when highlighting by footprint area; the field is readonly, so
    /// copyFrom replaces its contents rather than the list object.
    /// </summary>
    protected readonly List<BrxFaceData> mFacesFootprintArea = new List<BrxFaceData>();
    #endregion

    #region public members
    /// <summary>
    /// Starts at 1, is shown as the editable component count in the dialog, and is carried over by
    /// copyFrom.
    /// </summary>
    public int RampFlightCount = 1;
    #endregion

    #region Constructor
    public BrxRampData()
      : base()
    {
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Returns the live list, so callers that add or remove faces change what highlight draws.
    /// </summary>
    public List<BrxFaceData> FacesFootprintArea
    {
      get { return mFacesFootprintArea; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// With context 5 the result depends on overrides and component-by-component equality; any
    /// other context returns the base comparison unchanged.
    /// </summary>
    public override int CompareTo(object obj,
      int context)
    {
      BrxQuantityDataArray comps = null;
      int res = base.CompareTo(obj, context);

      // Only context 5 goes on to compare components; every other context stops here with the base
      // result.
      if (context != 5)
      {
        // We compare component array separately.
        return res;
      }

      // A nonzero result from CompareOverrides wins before any component is looked at.
      int overrideResult = CompareOverrides(obj);
      if (overrideResult != 0)
        return overrideResult;


      // A non-ramp object leaves the base result in place.
      BrxRampData dataRamp = obj as BrxRampData;
      if (dataRamp == null) return res;

      comps = null;
      BrxQuantityDataArray otherComponents = null;

      getFieldValue((int)EFields.kComponents, ref comps);
      dataRamp.getFieldValue((int)EFields.kComponents, ref otherComponents);

      // A missing components array on either side sorts this ramp first, whatever the base result
      // was.
      if (comps == null) return -1;
      if (otherComponents == null) return -1;

      // Arrays of different sizes fall back to the base result, for example 3 components against
      // 2.
      if (BrxUtilDb.compare(comps.size(), otherComponents.size()) !=
          CompareStatus.kEquals)
        return res;


      // Entries are matched by position; a null or non-BrxQuantityData entry on either side is
      // skipped rather than counted as a difference.
      for (int i = 0; i < comps.size(); ++i)
      {
        BrxQuantityData comp = comps.getAt(i) as BrxQuantityData;
        if (comp == null)
          continue;
        BrxQuantityData otherComp = otherComponents.getAt(i) as BrxQuantityData;
        if (otherComp == null)
          continue;
        // The first differing pair returns the base result instead of the component comparison.
        if (comp.CompareTo(otherComp, context) != 0)
          return res;
      }

      // Equal-sized arrays with no differing pair return 0 even when the base comparison was
      // nonzero.
      return 0;
    }
    /// <summary>
    /// kNewInstance gives a bare object; every other request goes through the standard manager,
    /// which builds the data for kBbiRampData.
    /// </summary>
    public override object createNew(NewDataType newDataType)
    {
      BrxRampData ramp;

      if (NewDataType.kNewInstance == newDataType)
      {
        // Create a new object.
        return new BrxRampData();
      }

      // Use cache manager, it will be faster.
      BrxIData newData = null;
      BrxIStandardManager stdManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;

      // Without a standard manager nothing can be created, so a debug message is logged and null
      // returned.
      if (stdManager == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", typeof(BrxRampData).Name));
        return null;
      }

      stdManager.createData(ref newData, DataType.kBbiRampData);

      // The manager may return data of another type; the cast turns that into null, which is
      // reported below.
      ramp = newData as BrxRampData;

      if (ramp == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", typeof(BrxRampData).Name));
        return null;
      }

      return ramp;
    }
    /// <summary>
    /// Does nothing unless obj is a BrxRampData; the base copy is skipped too in that case.
    /// </summary>
    public override void copyFrom(object obj,
      int context)
    {
      BrxRampData other = obj as BrxRampData;

      if (null != other)
      {
        // Element and type ids are copied before the base copy runs.
        mElementId.setElement(other.mElementId);
        mElementTypeId.setElement(other.mElementTypeId);

        base.copyFrom(obj, context);

        BrxQuantityDataArray comps = null;
        getFieldValue((int)EFields.kComponents, ref comps);

        // After the base copy, each component found in this ramp's components field gets this ramp
        // as its parent, so parent links point at the copy and not at the source.
        if (comps != null)
        {
          for (int ii = 0; ii < comps.size(); ++ii)
          {
            BrxQuantityData comp = comps.getAt(ii) as BrxQuantityData;

            if (comp != null)
            {
              comp.ParentData = this;
            }
          }
        }

        // Cleared first so repeated copies do not pile up faces; the entries of the source list
        // are added, not deep copies of them.
        mFacesFootprintArea.Clear();
        mFacesFootprintArea.AddRange(other.mFacesFootprintArea);

        RampFlightCount = other.RampFlightCount;
      }
    }
    /// <summary>
    /// Builds the ramp's dialog rows in order: context menu, base rows, component count, level,
    /// then hidden columns; the first failing step's status is returned.
    /// </summary>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      // The context, its properties and their grid must all exist, or kInvalidInput is returned
      // before anything is added.
      if (context == null)
        return ResultStatus.kInvalidInput;
      if (context.Properties == null)
        return ResultStatus.kInvalidInput;
      if (context.Properties.DataGridView == null)
        return ResultStatus.kInvalidInput;

      // The menu offers remove, highlight, isolate, open and select, but no data display override
      // or measure entries.
      ResultStatus res = createContextMenu(context,
                                           false, // createDataDisplayOverrideMenu
                                           false, // createMeasureMenu
                                           true,  // createRemoveMenu
                                           true,  // createHighlightMenu
                                           true,  // createIsolateMenu
                                           true,  // createOpenMenu
                                           true); // createSelectMenu
      if (res != ResultStatus.kOk)
        return res;

      res = base.createProperties(context);
      if (res != ResultStatus.kOk)
        return res;

      // Component Count
      BrxBuildingbookUtil.componentCountParameterCreateProperty(context,
                                                                "FieldGroupBbiRamp",
                                                                (int)EFields.kComponents);

      // Ramp level
      BrxBuildingbookUtil.levelParameterCreateProperty(context,
                                                       "FieldGroupBbiRamp",
                                                       13);

      // Only mark and group hidden columns are populated; setAdditionalDataToDialog passes the
      // same flags so the rows created here line up with the values it fills.
      BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData(true, // populateMarkColumns,
                                                                                 false, // populateKeynoteColumns,
                                                                                 false, // populateCategoryColumns,
                                                                                 true,  // populateGroupColumns,
                                                                                 false);// populateQuantityIdColumns  
      return createInvisiblePropertiesToDialog("FieldGroupBbiRamp",
                                               context,
                                               invisibleColumnsData);
    }
    /// <summary>
    /// Adds nothing of its own; ramp-specific values are filled by setAdditionalDataToDialog.
    /// </summary>
    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      return base.setDataToDialog(context);
    }
    #endregion public methods

    #region Protected Methods
    /// <summary>
    /// Runs the base handler first and returns its status on failure; after that it only checks
    /// that the modified property, its parent chain, the grid and the current value all exist.
    /// </summary>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified,
                                                           BrxPropertiesContext context)
    {
      ResultStatus res = base.onPropertyModified(propertyModified, context);

      if (res != ResultStatus.kOk)
        return res;

      // These checks come after the base call, so the base handler has already run even when
      // kInvalidInput is returned here.
      if (null == propertyModified)
        return ResultStatus.kInvalidInput;
      if (null == propertyModified.Parent)
        return ResultStatus.kInvalidInput;

      BrxPropertyArrayArray parent = propertyModified.Parent.Parent;
      if (parent == null)
        return ResultStatus.kInvalidInput;

      if (parent.DataGridView == null)
        return ResultStatus.kInvalidInput;
      if (propertyModified.Value == null)
        return ResultStatus.kInvalidInput;
      if (propertyModified.Value.ValueCurrent == null)
        return ResultStatus.kInvalidInput;

      _ = parent.CurrentData;

      return ResultStatus.kOk;
    }
    /// <summary>
    /// Collects curves and element ids into the highlight context for the chosen method, then lets
    /// the base class add its part; kOk is returned whatever the base call reports.
    /// </summary>
    public override ResultStatus highlight(object obj)
    {
      BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;

      if (null == brxHighlightContext)
        return ResultStatus.kInvalidInput;

      if (brxHighlightContext.HighlightElements)
      {
        // Footprint mode draws every stored face as hash lines; an empty face list draws nothing.
        if (brxHighlightContext.HighlightMethod == HighlightMethod.kFootprintArea)
        {
          foreach (BrxFaceData face in mFacesFootprintArea)
          {
            // A fresh CurveArray per face is disposed after its curves are handed to the context.
            using (CurveArray curveArray = new CurveArray())
            {
              face.generateHashLines(brxHighlightContext, curveArray);
              brxHighlightContext.addCurves(curveArray, 1);
            }
          }
        }
        else if (brxHighlightContext.HighlightMethod == HighlightMethod.kComponents ||
                 brxHighlightContext.HighlightMethod == HighlightMethod.kComponentsRecursively)
        {
          // Both component modes hand the whole components array to the context; the two false
          // flags are passed as they stand.
          BrxQuantityDataArray mEdgesSketch = null;
          getFieldValueExt((int)EFields.kComponents, ref mEdgesSketch);
          brxHighlightContext.highlightQuantityDataArray(mEdgesSketch, false, false);
        }


        // Highlight the related elements.
        if (brxHighlightContext.HighlightMethod != HighlightMethod.kSelectRecursive)
        {
          using (BrxElementIdArray relatedElementIds = new BrxElementIdArray())
          {
            BrxUtil.getRelatedElements(mElementId.getElement(),
                                                      true, // includeHosting
                                                      true, // includeComponents
                                                      relatedElementIds);

            BrxBuildingBookManager.instance().getElementsForIsolate(relatedElementIds,
                                                                   brxHighlightContext.ElementToSetTransparencyIds);
          }
        }
      } // End of if (brxHighlightContext.HighlightElements)


      // Recursive component isolation is handled separately from element highlighting, so it runs
      // even when HighlightElements is false.
      if (brxHighlightContext.IsolateElements &&
          brxHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kComponentsRecursively)
      {
        BrxQuantityDataArray mComponents = null;
        getFieldValueExt((int)EFields.kComponents, ref mComponents);

        // Add the elements.
        using (BrxElementIdArray compElementIds = new BrxElementIdArray())
        {
          // Each component is read as a BrxStairSubcomponentData and its element ids are appended
          // to one shared array before a single isolate request.
          for (int ii = 0; ii < mComponents.size(); ++ii)
          {
            BrxStairSubcomponentData subcomponent = mComponents.getAt(ii)
                                                    as BrxStairSubcomponentData;
            compElementIds.add(subcomponent.ElementIds);
          }

          BrxBuildingBookManager.instance().getElementsForIsolate(compElementIds,
                                                                 brxHighlightContext.ElementToIsolateIds);
        }
      } // End of if IsolateRecursively

      // Base Class.
      base.highlight(obj);

      return ResultStatus.kOk;
    }
    #endregion

    #region Register Methods
    /// <summary>
    /// A priority query only sets the priority and returns; any other call registers the ramp's
    /// fields.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      // We will be called later if somebody needs us. This is usefull only for
      // anchor data, because they are always loaded.
      if (registerContextData != null && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
        return;
      }

      // Lists the fields that make up the ramp in the international standard; the list is passed
      // to the base registration before the field definitions are built.
      Jalranix.CyvivikData.CyvivikQuantityConfigurationData config = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Slope);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Components);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Height);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Length);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Width);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Ignore);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Mark);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_HostQuantityId);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_FootprintArea);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_Thickness);
      config.addField(BuildingBookStandard.kInternational,
                      Fields.kBbiRamp_MultistoryTopLevel);

      // Base registration runs before registerFields, so the configuration exists before the
      // definitions are added.
      registerData(registerContextData, config);
      registerFields();
    }
    /// <summary>
    /// Builds the ramp field group and one definition per field, each tied to an EFields slot by
    /// DataIndex and placed in the dialog by UiIndex; only the last addFieldDefinition status is
    /// returned, earlier ones are not checked.
    /// </summary>
    public static ResultStatus registerFields()
    {
      BrxFieldsManager stdManager = BrxFieldsManager.instance();
      BrxStringResource StrValueNotAvailable = new BrxStringResource();
      // This resource instance is shared by the length and thickness definitions below.
      StrValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);

      // Field group definition.
      BrxFieldDefinitionGroupData fieldGroupDefRamp = new BrxFieldDefinitionGroupData();
      fieldGroupDefRamp.Name.set("FieldGroupBbiRamp", false, Modules.kNone, Culture.kInvalid);
      fieldGroupDefRamp.Index = 0;
      fieldGroupDefRamp.TreeLevels = 0;
      // Every definition that follows points at this group through UiGroupData.
      stdManager.addFieldDefinitionGroup(FieldGroups.kBbiRamp, DataType.kBbiRampData, fieldGroupDefRamp);

      // Element
      BrxFieldDefinitionDataString fieldDefAssemblyName = new BrxFieldDefinitionDataString();
      fieldDefAssemblyName.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefAssemblyName.UiGroupData = fieldGroupDefRamp;
      // UiIndex sets the row order within the group: name 2, footprint area 7, height 8, width 9,
      // length 10, thickness 11, quantity id 12, top level 14, ignore 15, host quantity id 16.
      fieldDefAssemblyName.UiIndex = 2;
      fieldDefAssemblyName.DataIndex = (int)EFields.kName;
      fieldDefAssemblyName.UiEditable = true;
      fieldDefAssemblyName.UiProcessModified = false;
      fieldDefAssemblyName.UiReadOnly = false;
      fieldDefAssemblyName.UiProcessReadOnly = true;
      fieldDefAssemblyName.UiMultiEdit = true;
      fieldDefAssemblyName.UIColumnCanBeHidden = false;
      fieldDefAssemblyName.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kLocal;
      stdManager.addFieldDefinition(Fields.kBbiRamp_Name, fieldDefAssemblyName);

      // Subcomponent array
      BrxFieldDefinitionQuantityDataArray fieldDefRampEdges = new BrxFieldDefinitionQuantityDataArray();
      fieldDefRampEdges.Name.set("FieldComponents", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefRampEdges.UiGroupData = fieldGroupDefRamp;
      fieldDefRampEdges.DataIndex = (int)EFields.kComponents;
      fieldDefRampEdges.UiEditable = true;
      // Has no UiIndex; new entries default to the ramp edge subcomponent type and are shown by
      // type and proper name.
      fieldDefRampEdges.DefaultDataType = DataType.kRampEdgeSub;
      fieldDefRampEdges.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kTypeAndProperName;
      fieldDefRampEdges.UIColumnCanBeHidden = false;
      stdManager.addFieldDefinition(Fields.kBbiRamp_Components, fieldDefRampEdges);

      // Footprint area.
      BrxFieldDefinitionDataDouble fieldDefFootprintArea = new BrxFieldDefinitionDataDouble();
      fieldDefFootprintArea.Name.set("FieldFootprintArea", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefFootprintArea.UiGroupData = fieldGroupDefRamp;
      fieldDefFootprintArea.UiIndex = 7;
      fieldDefFootprintArea.DataIndex = (int)EFields.kFootprintArea;
      fieldDefFootprintArea.UiEditable = true;
      fieldDefFootprintArea.UiProcessModified = true;
      // The measured double fields are read-only but can be overridden, and entered values go
      // through the area or length validator.
      fieldDefFootprintArea.UiCanBeOverriden = true;
      fieldDefFootprintArea.UiReadOnly = true;
      fieldDefFootprintArea.UiProcessReadOnly = true;
      // Footprint area is the only field in area units; height, width, length and thickness use
      // length units.
      fieldDefFootprintArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
      fieldDefFootprintArea.UiProcessNotAvailable = true;
      fieldDefFootprintArea.UiValidationArray.add(stdManager.ValidatorArea);
      stdManager.addFieldDefinition(Fields.kBbiRamp_FootprintArea, fieldDefFootprintArea);

      // Height.
      BrxFieldDefinitionDataDouble fieldDefRampHeight = new BrxFieldDefinitionDataDouble();
      fieldDefRampHeight.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefRampHeight.UiGroupData = fieldGroupDefRamp;
      fieldDefRampHeight.UiIndex = 8;
      fieldDefRampHeight.DataIndex = (int)EFields.kHeight;
      fieldDefRampHeight.UiEditable = true;
      fieldDefRampHeight.UiProcessModified = true;
      fieldDefRampHeight.UiCanBeOverriden = true;
      fieldDefRampHeight.UiReadOnly = true;
      fieldDefRampHeight.UiProcessReadOnly = true;
      fieldDefRampHeight.UiUnits = Jalranix.BrxEnums.Units.kLength;
      fieldDefRampHeight.UiProcessNotAvailable = true;
      fieldDefRampHeight.UiValidationArray.add(stdManager.ValidatorLength);
      stdManager.addFieldDefinition(Fields.kBbiRamp_Height, fieldDefRampHeight);

      // Width
      BrxFieldDefinitionDataDouble fieldDefWidth = new BrxFieldDefinitionDataDouble();
      fieldDefWidth.Name.set("FieldWidth", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefWidth.UiGroupData = fieldGroupDefRamp;
      fieldDefWidth.UiIndex = 9;
      fieldDefWidth.DataIndex = (int)EFields.kWidth;
      fieldDefWidth.UiEditable = true;
      fieldDefWidth.UiProcessModified = true;
      fieldDefWidth.UiCanBeOverriden = true;
      fieldDefWidth.UiReadOnly = true;
      fieldDefWidth.UiProcessReadOnly = true;
      fieldDefWidth.UiUnits = Jalranix.BrxEnums.Units.kLength;
      fieldDefWidth.UiProcessNotAvailable = true;
      fieldDefWidth.UiValidationArray.add(stdManager.ValidatorLength);
      stdManager.addFieldDefinition(Fields.kBbiRamp_Width, fieldDefWidth);

      // Length.
      BrxFieldDefinitionDataDouble fieldDefLength = new BrxFieldDefinitionDataDouble();
      fieldDefLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefLength.UiGroupData = fieldGroupDefRamp;
      fieldDefLength.UiIndex = 10;
      fieldDefLength.DataIndex = (int)EFields.kLength;
      fieldDefLength.UiEditable = true;
      fieldDefLength.UiUnits = Jalranix.BrxEnums.Units.kLength;
      fieldDefLength.UiProcessModified = true;
      fieldDefLength.UiCanBeOverriden = true;
      fieldDefLength.UiReadOnly = true;
      fieldDefLength.UiProcessReadOnly = true;
      fieldDefLength.UiProcessNotAvailable = true;
      fieldDefLength.UiValidationArray.add(stdManager.ValidatorLength);
      // Length and thickness show the not-available text when unset; height, width and footprint
      // area set no such text.
      fieldDefLength.UiShowWhenValueNotSet = StrValueNotAvailable;
      stdManager.addFieldDefinition(Fields.kBbiRamp_Length, fieldDefLength);

      // Thickness
      BrxFieldDefinitionDataDouble fieldDefThickness = new BrxFieldDefinitionDataDouble();
      fieldDefThickness.Name.set("FieldThickness", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefThickness.UiGroupData = fieldGroupDefRamp;
      fieldDefThickness.UiIndex = 11;
      fieldDefThickness.DataIndex = (int)EFields.kThickness;
      fieldDefThickness.UiEditable = true;
      fieldDefThickness.UiUnits = Jalranix.BrxEnums.Units.kLength;
      fieldDefThickness.UiProcessModified = true;
      fieldDefThickness.UiCanBeOverriden = true;
      fieldDefThickness.UiReadOnly = true;
      fieldDefThickness.UiProcessReadOnly = true;
      fieldDefThickness.UiProcessNotAvailable = true;
      fieldDefThickness.UiValidationArray.add(stdManager.ValidatorLength);
      fieldDefThickness.UiShowWhenValueNotSet = StrValueNotAvailable;
      stdManager.addFieldDefinition(Fields.kBbiRamp_Thickness, fieldDefThickness);

      // Ignore field
      BrxFieldDefinitionDataBoolean fieldDefIgnore = new BrxFieldDefinitionDataBoolean();
      fieldDefIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefIgnore.UiGroupData = fieldGroupDefRamp;
      fieldDefIgnore.UiIndex = 15;
      fieldDefIgnore.DataIndex = (int)EFields.kIgnore;
      fieldDefIgnore.UiEditable = true;
      fieldDefIgnore.UiProcessModified = true;
      fieldDefIgnore.UiReadOnly = false;
      fieldDefIgnore.UiProcessReadOnly = true;
      fieldDefIgnore.UiProcessModified = true;
      fieldDefIgnore.UiMultiEdit = true;
      fieldDefIgnore.UiValidationArray.add(stdManager.ValidatorBool);
      fieldDefIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kLocal;
      fieldDefIgnore.UIColumnCanBeHidden = false;
      stdManager.addFieldDefinition(Fields.kBbiRamp_Ignore, fieldDefIgnore);
      // Set after the definition is registered so the group knows which field carries its ignore
      // flag.
      fieldGroupDefRamp.IgnoreFieldDefinitionData = fieldDefIgnore;

      // Quantity Id
      BrxFieldDefinitionDataIntegerArray fieldDefIdsEdgesSketch = new BrxFieldDefinitionDataIntegerArray();
      fieldDefIdsEdgesSketch.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefIdsEdgesSketch.UiGroupData = fieldGroupDefRamp;
      fieldDefIdsEdgesSketch.UiIndex = 12;
      fieldDefIdsEdgesSketch.DataIndex = (int)EFields.kQuantityId;
      fieldDefIdsEdgesSketch.UiEditable = true;
      // Quantity id lists are kept sorted, as are host quantity id lists below.
      fieldDefIdsEdgesSketch.Sorted = true;

      // A separate resource with the same key is made here rather than reusing the earlier one.
      var strValueNotAvailable = new BrxStringResource();
      strValueNotAvailable.set("StrValueNotAvailable",
                                        true,
                                        Modules.kBuildingBookInternational,
                                        Culture.kNeutral);
      fieldDefIdsEdgesSketch.UiShowWhenValueNotSet = strValueNotAvailable;
      stdManager.addFieldDefinition(Fields.kBbiRamp_QuantityId, fieldDefIdsEdgesSketch);

      // Host Quantity Id
      BrxFieldDefinitionDataIntegerArray fieldDefIdsRampHost = new BrxFieldDefinitionDataIntegerArray();
      fieldDefIdsRampHost.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefIdsRampHost.UiGroupData = fieldGroupDefRamp;
      fieldDefIdsRampHost.UiIndex = 16;
      fieldDefIdsRampHost.DataIndex = (int)EFields.kHostQuantityId;
      fieldDefIdsRampHost.UiEditable = true;
      fieldDefIdsRampHost.Sorted = true;

      var strValueNotAvailableHostQuantity = new BrxStringResource();
      strValueNotAvailableHostQuantity.set("StrValueNotAvailable",
                                        true,
                                        Modules.kBuildingBookInternational,
                                        Culture.kNeutral);
      fieldDefIdsRampHost.UiShowWhenValueNotSet = strValueNotAvailableHostQuantity;
      stdManager.addFieldDefinition(Fields.kBbiRamp_HostQuantityId, fieldDefIdsRampHost);

      // Used only for the top-level field, which shows this text when no level element is set.
      var strValueNone = new BrxStringResource();
      strValueNone.set("StrValueNone",
                                        true,
                                        Modules.kBuildingBookInternational,
                                        Culture.kNeutral);
      // Multistory Top Level
      BrxFieldDefinitionDataElementId fieldDefMultistoryTopLevel = new BrxFieldDefinitionDataElementId();
      fieldDefMultistoryTopLevel.Name.set("FieldMultistoryTopLevel", true, Modules.kBuildingBookInternational, Culture.kNeutral);
      fieldDefMultistoryTopLevel.UiGroupData = fieldGroupDefRamp;
      fieldDefMultistoryTopLevel.UiIndex = 14;
      fieldDefMultistoryTopLevel.DataIndex = (int)EFields.kMultistoryTopLevel;
      fieldDefMultistoryTopLevel.UiEditable = true;
      // The element id is shown as a string in the dialog.
      fieldDefMultistoryTopLevel.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;
      fieldDefMultistoryTopLevel.UiShowWhenValueNotSet = strValueNone;
      return stdManager.addFieldDefinition(Fields.kBbiRamp_MultistoryTopLevel, fieldDefMultistoryTopLevel);
    }
    #endregion

    #region Instance methods
    /// <summary>
    /// Manufacturing requests return a list of attribute kinds in context.ExtraData without calling
    /// the base class; every other process type goes to the base class.
    /// </summary>
    public override ResultStatus process(ProcessType processType,
                                         BrxProcessContextData context)
    {
      if (ProcessType.kManufacturing == processType)
      {
        BrxIntArray mcAttributesHandle = new BrxIntArray();
        // The manufacturing type is always requested.
        mcAttributesHandle.Add((int)BrxDataMcAttachAttributes.kManufacturingType);

        // When data was found, exception, reason and status are requested as well, giving four
        // entries instead of one.
        if (context.FoundData)
        {
          mcAttributesHandle.Add((int)BrxDataMcAttachAttributes.kProductionException);
          mcAttributesHandle.Add((int)BrxDataMcAttachAttributes.kReason);
          mcAttributesHandle.Add((int)BrxDataMcAttachAttributes.kStatus);
        }

        context.ExtraData = mcAttributesHandle;
        return ResultStatus.kOk;
      }

      return base.process(processType, context);
    }
    /// <summary>
    /// Matches the type asked of the standard manager in createNew and of the cache in
    /// createInstance.
    /// </summary>
    public override DataType getDataType()
    {
      return DataType.kBbiRampData;
    }
    /// <summary>
    /// For the function index, sValue is set from the function parameter of the element's type, and
    /// is left as an empty string when the element, type or value is missing.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex,
                                                              ref string sValue)
    {
      if ((int)GeneralFields.kFunction == nIndex)
      {
        sValue = "";

        Element ele = mElementId.getElement();
        if (ele != null)
        {
          Element eleType = BrxElementId.getElement(ele.GetTypeId());
          if (eleType != null)
          {
            Parameter param = eleType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
            if (param != null && param.HasValue)
            {
              // The stored integer is read as a WallFunction and turned into its display text.
              BrxUtil.convertWallFunctionToString((WallFunction)param.AsInteger(), ref sValue);
            }
          }
        }
      }

      // Every index, the function index included, still goes to the base overload, whose status is
      // returned.
      return base.getGeneralFieldValueExt(nIndex, ref sValue);
    }
    public override ResultStatus getGeneralFieldValueExt(int nIndex,
                                                              ref bool bValue)
    {
      // The general ignore flag is taken from the ignore field. Any other boolean index
      // gives kFieldNotFound without asking the base class.
      if ((int)GeneralFields.kIgnore == nIndex)
      {
        return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
      }

      return ResultStatus.kNotFound;
    }
    public override ResultStatus getGeneralFieldValueExt(int nIndex,
                                                              ref BrxQuantityDataArray arr)
    {
      if ((int)GeneralFields.kSubDataArray == nIndex)
      {
        // The general sub-data array is the ramp's components field.
        return base.getFieldValueExt((int)EFields.kComponents, ref arr);
      }

      return ResultStatus.kNotFound;
    }
    /// <summary>
    /// Maps the general quantity id and host quantity id indexes to their ramp slots; other indexes
    /// give kNotFound.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex,
      ref BrxIntArray intArray)
    {
      if ((int)GeneralFields.kQuantityId == nIndex)
      {
        return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
      }
      else if ((int)GeneralFields.kHostQuantityId == nIndex)
      {
        return base.getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
      }

      return ResultStatus.kNotFound;
    }
    public override ResultStatus getGeneralFieldValueExt(int nIndex,
      ref double dValue)
    {
      // Unlike the other overloads, the index is matched against the field id
      // Fields.kBbiRamp_FootprintArea rather than a GeneralFields value.
      if ((int)Fields.kBbiRamp_FootprintArea == nIndex)
      {
        return base.getFieldValueExt((int)EFields.kFootprintArea, ref dValue);
      }
      return ResultStatus.kNotFound;
    }
    /// <summary>
    /// Old data must be a ramp, or kInvalidInput is returned.
    /// </summary>
    public override ResultStatus update(BrxQuantityData oldData,
                                       BrxPropertiesContext context)
    {
      BrxRampData oldRamp = oldData as BrxRampData;

      if (oldRamp == null)
        return ResultStatus.kInvalidInput;

      // When the element type changed, nothing is updated or recalculated and kOk is returned.
      if (mElementTypeId.CompareTo(oldRamp.mElementTypeId) != 0)
      {
        return ResultStatus.kOk;
      }

      // The base update status is not checked; the recalculation then runs through process with a
      // null context, which goes to the base class since it is not a manufacturing request.
      base.update(oldData, context);
      process(ProcessType.kMultiEditRecalculate, null);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Fills the rows that createProperties added: component count from RampFlightCount, the Revit
    /// level of the element, and the hidden columns with the same flags.
    /// </summary>
    public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
    {
      if (context == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // FieldComponentCount.
      BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context,
                                                                 "FieldGroupBbiRamp",
                                                                 RampFlightCount,
                                                                 true,   // editable,
                                                                 false); // processReadOnly


      // Revit Level
      BrxBuildingbookUtil.levelParameterSetDataToDialog(context,
                                                        "FieldGroupBbiRamp",
                                                        mElementId.getElement(),
                                                        true); // editable

      BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData(true, // populateMarkColumns,
                                                                                 false, // populateKeynoteColumns,
                                                                                 false, // populateCategoryColumns,
                                                                                 true,  // populateGroupColumns,
                                                                                 false);// populateQuantityIdColumns  
      return addInvisiblePropertiesToDialog("FieldGroupBbiRamp",
                                            context,
                                            invisibleColumnsData);
    }
    /// <summary>
    /// A base family name that is not empty or whitespace wins; otherwise the module's FamilyRamp
    /// string is used, or an empty string when no resource manager exists.
    /// </summary>
    public override string getFamily()
    {
      // If ramp family is set to a custom name,
      // then use this custom name.
      string family = base.getFamily();
      if (!string.IsNullOrWhiteSpace(family))
        return family;

      BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
      if (resourceManager == null)
        return "";

      return resourceManager.getString("FamilyRamp");
    }
    #endregion

    #region Static methods
    /// <summary>
    /// Takes the cached ramp as a prototype and asks it for complete data, which goes through the
    /// standard manager path of createNew; returns null when the cache holds no ramp.
    /// </summary>
    public static BrxRampData createInstance()
    {
      BrxRampData ramp = BrxCacheManager.getObject(DataType.kBbiRampData) as BrxRampData;

      if (ramp == null)
        return null;

      return ramp.createNew(NewDataType.kNewCompleteData) as BrxRampData;
    }
    /// <summary>
    /// Names a subcomponent after the family and type of the first element in its ElementIds; a
    /// null subcomponent, a missing first element or a null formatted name leaves the name
    /// unchanged.
    /// </summary>
    public static void setSubcomponentProperName(BrxSubcomponentWithMaterialData subcomponentData)
    {
      string elementName = null;

      if (null != subcomponentData)
      {
        Element typeElement = subcomponentData.ElementIds.getElementAt(0);

        if (null != typeElement)
        {
          elementName = null;
          BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(typeElement, ref elementName);

          // The name field is only written when formatting produced a value.
          if (null != elementName)
          {
            subcomponentData.setFieldValue((int)BrxSubcomponentWithMaterialData.EFields.kName, elementName);
          }
        }
      }
    }
    #endregion
  }
}
