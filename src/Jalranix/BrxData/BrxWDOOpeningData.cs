/*
 * Quantity data for openings in a Revit model. It extends BrxWDOBaseData with the element the
 * opening cuts, a body centroid and an opening category. CompareTo orders openings by category and
 * then by the text of field 0; only in checking context does it also compare the base data,
 * offsets, volume and element type. New objects come from createNew or createInstance, either
 * directly or through the standard manager. registerData reports the quantity fields, and
 * registerFields defines the depth, volume and cut-element fields that share the EFields data
 * indexes.
 */
using System;

using Autodesk.Revit.DB;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
  [System.Runtime.InteropServices.Guid("5D5D3EB5-36C5-4AA5-86AC-044F0EC84C3E")]
  public class BrxWDOOpeningData : BrxWDOBaseData
  {
    /// <summary>
    /// Data indexes for this class's own fields. They start at 11, above the base class's indexes.
    /// Members without a value continue by implicit numbering, so kOfsX is 15, kOfsZ is 16,
    /// kPerimeter is 17 and kArea is 18.
    /// </summary>
    public enum EFields
    {
      kNone = -1,
      kElementCut = 11,
      kDepth = 12,
      kVolume = 13,
      kSize = 14,
      kOfsX,
      kOfsZ,
      kPerimeter,
      kArea
    }

    private BrxElementId  mElementCut;
    /// <summary>
    /// Stays null until it is set or copied. getDataId passes it into the identity object for the
    /// identity context.
    /// </summary>
    private Autodesk.Revit.DB.XYZ mBodyCentroid;

    /// <summary>
    /// Set to kNbr by the constructor. It is the first key in CompareTo, compared as its integer
    /// value.
    /// </summary>
    private EFilterCategory mOpeningCategory;

    public BrxWDOOpeningData() : base()
    {
      mOpeningCategory = EFilterCategory.kNbr;
      mBodyCentroid    = null;
    }

    /// <summary>
    /// Returns -999 when obj is not an opening. Otherwise it first orders by category, then by
    /// field 0, and in checking context it goes on to a stricter comparison.
    /// </summary>
    public override int CompareTo(object obj, int context)
    {
      int status ;

      BrxWDOOpeningData other = obj as BrxWDOOpeningData;

      if (null == other)
          return -999;

      // The category values are subtracted as integers. For example, 2 - 5 gives -3, so this
      // opening sorts before the other.
      status = (int)this.mOpeningCategory - (int)other.mOpeningCategory;
      if(status == 0)
      {
          string str = null;
          string otherstr = null;
          getFieldValue(0, ref str);
          other.getFieldValue(0, ref otherstr);
          // When this opening's field 0 text is null, status stays 0 and the two openings tie on
          // category alone.
          if(str != null)
              status = str.CompareTo(otherstr);
      }

      // In every context except checking, the category-and-text order is the result.
      if(context != (int)QuantityDataContextTypes.kChecking)
          return status;

      // In checking context the earlier status is discarded, and any difference found by the base
      // comparison is returned as is.
      status = base.CompareTo(obj, context);
      if(status!=0)
       return status;

      // The same pair of doubles is reused for each field, refilled by each getFieldValue call.
      double doublevalue = 0.0;
      double doublevalOther = 0.0;

      // Each check below that finds a difference in category, X offset, Z offset or volume returns
      // 0. The element type comparison gives the result only when all of them match.
      if(BrxUtilDb.compare((int)this.mOpeningCategory,(int)other.mOpeningCategory)!=CompareStatus.kEquals)
          return 0;

      getFieldValue((int)EFields.kOfsX, ref doublevalue);
      other.getFieldValue((int)EFields.kOfsX, ref doublevalOther);
      if(BrxUtilDb.compare(doublevalue, doublevalOther) != CompareStatus.kEquals)
          return 0;

      getFieldValue((int)EFields.kOfsZ, ref doublevalue);
      other.getFieldValue((int)EFields.kOfsZ, ref doublevalOther);
      if(BrxUtilDb.compare(doublevalue, doublevalOther) != CompareStatus.kEquals)
          return 0;

      getFieldValue((int)EFields.kVolume, ref doublevalue);
      other.getFieldValue((int)EFields.kVolume, ref doublevalOther);
      if(BrxUtilDb.compare(doublevalue, doublevalOther) != CompareStatus.kEquals)
          return 0;

      status = compareElementType(other ,false);
      return status;
    }
    /// <summary>
    /// kNewInstance returns a bare object built by the constructor. Any other request asks the
    /// standard manager for kBbiOpenings data. It returns null, with a debug message, when no
    /// manager is set or the created data is not an opening.
    /// </summary>
    public override object createNew(NewDataType newDataType)
    {
      BrxWDOOpeningData newOpening;

      if(newDataType == NewDataType.kNewInstance)
          return new BrxWDOOpeningData();
      else
      {
          BrxIData newBrxIData = null;
          BrxIStandardManager standardManager =
          BrxBuildingBookInternationalizationManager.instance().StandardManager;

          if(standardManager == null)
          {
              BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxWDOOpeningData"));
              return null;
          }

          standardManager.createData(ref newBrxIData, DataType.kBbiOpenings);
          newOpening = newBrxIData as BrxWDOOpeningData;

          if(newOpening == null)
          {
              BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxWDOOpeningData"));
              return null;
          }

          return newOpening;
      }
    }
    /// <summary>
    /// Anything that is not an opening is ignored, and the base copy is skipped for it too.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
      BrxWDOOpeningData other = obj as BrxWDOOpeningData;

      if (null != other)
      {
        this.mOpeningCategory = other.mOpeningCategory;

        if (null != other.mBodyCentroid)
        {
          // A new XYZ is built so that the two objects do not share one centroid instance.
          this.mBodyCentroid = new Autodesk.Revit.DB.XYZ(
              other.mBodyCentroid.X, 
              other.mBodyCentroid.Y, 
              other.mBodyCentroid.Z
              );
        }
        else
        {
            this.mBodyCentroid = null;
        }

        // The base copy runs last, after the category and centroid have been taken.
        base.copyFrom(obj, context);
      }
    }
    /// <summary>
    /// The identity context gets a new identity object built from the centroid and the element id.
    /// Every other context gets mnId.
    /// </summary>
    public override object getDataId(int context)
    {
      if (context == (int)QuantityDataContextTypes.kIdentity)
        return new BrxWDOOpeningIdentityData(mBodyCentroid, this.mElementId);

      return this.mnId;
    }
    public override void registerData(BrxRegisterContextData registerContextData)
    {
        // A priority query is answered with kElementData, and nothing is registered during that
        // call.
        if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
        {
            registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            return;
        }

        Jalranix.CyvivikData.CyvivikQuantityConfigurationData quantityData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
        if(quantityData!=null)
        {
            // These are the quantity fields reported for openings: the eleven kBbiWDO* fields
            // BrxWDOBaseData defines (data indexes 0 to 10), then the opening's own. The
            // configuration is ordered by data index once all data is registered.
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOQuantityId);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOLevel);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOName);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOElementArea);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOElementCircumference);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOIgnore);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOHostQuantityId);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOCircumference);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOArea);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOWidth);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiWDOHeight);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiOpeningElementCut);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiOpeningDepth);
            quantityData.addField(BuildingBookStandard.kInternational, Fields.kBbiOpeningVolume);
        }
        // registerFields runs on every call that is not a priority query, after the configuration
        // has been passed on.
        registerData(registerContextData, quantityData);
        registerFields();
        return;

    }

    /// <summary>
    /// A compound request is answered here without calling the base. The base handles all other
    /// process types.
    /// </summary>
    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      ResultStatus status = ResultStatus.kOk;

      if(processType == ProcessType.kCompound)
      {
          BrxIntArray arrayinfo = new BrxIntArray();
          // The list holds data indexes: 15 for the X offset and 17 for the perimeter, plus 18 for
          // the area when context.FoundData is set. For example, FoundData true gives [15, 17,
          // 18].
          arrayinfo.Add((int)EFields.kOfsX);
          arrayinfo.Add((int)EFields.kPerimeter);

          if(context.FoundData)
              arrayinfo.Add((int)EFields.kArea);

          context.ExtraData = arrayinfo;
          return status;
      }

      status = base.process(processType, context);
      return status;
    }

    public override DataType getDataType()
    {
        return DataType.kBbiOpenings;
    }

    /// <summary>
    /// A request for the general list opening width is answered with the value from the measured
    /// width field.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
        if (nIndex == (int)GeneralFields.kOpeningWidth)
            return getFieldValueExt((int)BrxWDOBaseData.EFields.kMeasuredWidth, ref dValue);

        return base.getGeneralFieldValueExt(nIndex, ref dValue);
    }
    /// <summary>
    /// Adds one field group and three field definitions, for depth, volume and the cut element. The
    /// returned status is that of the last add call.
    /// </summary>
    public static ResultStatus registerFields()
    {
        ResultStatus status = ResultStatus.kOk;
        BrxFieldsManager fieldsManager = BrxFieldsManager.instance();

        BrxFieldDefinitionGroupData definedGroup = new BrxFieldDefinitionGroupData();
        BrxFieldDefinitionData definedData;
        BrxFieldDefinitionDataElementId definedFieldData;

        if(definedGroup != null)
        {
            definedGroup.Name.set("FieldGroupBbiWDOOpening", false, Modules.kNone, Culture.kInvalid);
            // The group is stored under FieldGroups.kBbiWDOOpening for kBbiOpenings data, and
            // every definition below points at it through UiGroupData.
            definedGroup.Index = 1;
            definedGroup.TreeLevels = 0;
            status = fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiWDOOpening, DataType.kBbiOpenings, definedGroup);

            definedData             = new BrxFieldDefinitionDataDouble();
            if(definedData!=null)
            {
                definedData.Name.set("FieldDepth", true, Modules.kBrxBase, Culture.kInvalid);
                definedData.UiGroupData = definedGroup;
                definedData.UiIndex = 4;
                // DataIndex ties the definition to EFields, so data index 12 is the depth that
                // getFieldValue reads.
                definedData.DataIndex = (int)EFields.kDepth;
                definedData.UiEditable = true;
                definedData.UiProcessModified = true;
                definedData.UiCanBeOverriden = true;
                definedData.UiReadOnly = true;
                definedData.UiProcessReadOnly = true;
                definedData.UiProcessNotAvailable = true;
                // Depth uses length units and the length validator, while volume below uses volume
                // units and the volume validator.
                definedData.UiUnits = Jalranix.BrxEnums.Units.kLength;
                definedData.UiValidationArray.add(fieldsManager.ValidatorLength);
                status = fieldsManager.addFieldDefinition(Fields.kBbiOpeningDepth, definedData);
            }

            definedData             = new BrxFieldDefinitionDataDouble();
            if (definedData != null)
            {
                definedData.Name.set("FieldVolume", true, Modules.kBrxBase, Culture.kInvalid);
                definedData.UiGroupData = definedGroup;
                definedData.UiIndex = 6;
                definedData.DataIndex = (int)EFields.kVolume;
                definedData.UiEditable = true;
                definedData.UiProcessModified = true;
                definedData.UiCanBeOverriden = true;
                definedData.UiReadOnly = true;
                definedData.UiProcessReadOnly = true;
                definedData.UiProcessNotAvailable = true;
                definedData.UiUnits = Jalranix.BrxEnums.Units.kVolume;
                definedData.UiValidationArray.add(fieldsManager.ValidatorVolume);
                status = fieldsManager.addFieldDefinition(Fields.kBbiOpeningVolume, definedData);
            }

            definedFieldData = new BrxFieldDefinitionDataElementId();
            if(definedFieldData!=null)
            {
                definedFieldData.Name.set("FieldElementCut", true, Modules.kBrxBase, Culture.kInvalid);
                definedFieldData.UiGroupData = definedGroup;
                definedFieldData.UiIndex = 16;
                definedFieldData.DataIndex = (int)EFields.kElementCut;
                definedFieldData.UiEditable = true;
                // The cut element is displayed with the kTreated format and is not given the
                // read-only flags set on depth and volume.
                definedFieldData.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kTreated;
                status = fieldsManager.addFieldDefinition(Fields.kBbiOpeningElementCut, definedFieldData);
            }
        }
        return status;
    }

    /// <summary>
    /// Looks up the cached kBbiOpenings object and returns null if there is none or it is not an
    /// opening. It then calls createNew with kNewCompleteData, which goes through the standard
    /// manager, so the result can also be null.
    /// </summary>
    public static BrxWDOOpeningData createInstance()
    {
        BrxWDOOpeningData opening = BrxCacheManager.getObject(DataType.kBbiOpenings) as BrxWDOOpeningData;
        if (opening == null)
            return null;

        return opening.createNew(NewDataType.kNewCompleteData) as BrxWDOOpeningData;
    }

    public BrxElementId ElementCut
    {
        get { return this.mElementCut; }
        set { this.mElementCut = value; }
    }

    /// <summary>
    /// The setter stores the given XYZ reference as it is, unlike copyFrom, which builds a new XYZ.
    /// </summary>
    public Autodesk.Revit.DB.XYZ BodyCentroid
    {
        get { return this.mBodyCentroid; }
        set { this.mBodyCentroid = value; }
    }
    
    public EFilterCategory OpeningCategory
    {
      get { return this.mOpeningCategory; }
      set { this.mOpeningCategory = value; }
    }
  }
}
