/*
 * Holds a ceiling's quantity data as numbered fields, chief among them an array of subarea
 * records, and answers the framework's compare, create, copy, dialog, highlight and process calls
 * for it. Most methods fetch that array with getFieldValue and EFields.kSubareas and walk it by
 * index, so its order affects comparison and highlighting, where the first entry supplies the base
 * faces. registerData publishes the field list and then calls registerFields, which builds the
 * definitions whose DataIndex values come from EFields. addSubareaNumerical and update work as a
 * pair: subareas created by the former carry a marker value that update looks for when it carries
 * them over from old data, and a full recalculation follows.
 */
using System;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Enums = Jalranix.BrxEnums;


namespace Jalranix.BrxData
{
  /// <summary>
  /// Fixes the type's GUID, so Type.GUID and COM interop see this value instead of one generated
  /// from the type's name and assembly.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("4FB05397-182C-4ECB-B7C6-9E2EC80E4FAC")]
  public class BrxBasicCeilingData : BrxQuantityElementBaseData
  {
    /// <summary>
    /// Data indices of the stored fields; registerFields sets each definition's DataIndex from
    /// these values, while grid order is set separately through UiIndex, so reordering members
    /// moves where values are stored, not where columns appear.
    /// </summary>
    public enum EFields
    {
      /// <summary>
      /// -1 marks no field, so the first real field, kName, gets data index 0.
      /// </summary>
      kNone = -1,
      kName,
      kSubareas,
      kMaterial,
      kQuantityId,
      kSurface,
      kCircumference,
      kIgnore,
      kHostQuantityId,
      /// <summary>
      /// Placed last, kSize equals the number of real fields: kName is 0 and kHostQuantityId is 7,
      /// so kSize is 8.
      /// </summary>
      kSize
    }

    public BrxBasicCeilingData()
      : base()
    {
    }

    /// <summary>
    /// Only context 5 adds ceiling-specific checks; every other context returns the base result
    /// unchanged. In context 5 the order is overrides, then element type, then subarea count, then
    /// each subarea pair by position using the same context.
    /// </summary>
    public override int CompareTo(object obj, int context)
    {
      int compSubareaIndex;
      int compareResult = base.CompareTo(obj, context);

      if (context != 5)
      {
        return compareResult;
      }

      int compareOverrides = CompareOverrides(obj);
      if (compareOverrides != 0)
      {
        return compareOverrides;
      }

      // When obj is not a ceiling, the base result from the start of the method stands.
      BrxBasicCeilingData other = obj as BrxBasicCeilingData;
      if (other == null)
      {
        return compareResult;
      }

      BrxQuantityDataArray subareas = null;
      BrxQuantityDataArray otherSubareas = null;

      // Field: Type
      compareResult = compareElementType(other, false);
      if (compareResult != 0)
      {
        return compareResult;
      }

      // Field: Subareas
      getFieldValue((int)EFields.kSubareas, ref subareas);
      other.getFieldValue((int)EFields.kSubareas, ref otherSubareas);

      // A missing subarea array on either side ends the comparison with -1.
      if (subareas == null)
        return -1;
      if (otherSubareas == null)
        return -1;

      // Counts are compared before contents, so arrays of different length never reach the loop,
      // which reads otherSubareas at the same index as subareas.
      Enums.CompareStatus result = BrxUtilDb.compare(subareas.size(), otherSubareas.size());
      if (result != Enums.CompareStatus.kEquals)
      {
        return (int)result;
      }

      // Pairs are matched by position; an entry that is not a BrxQuantityData on either side is
      // skipped and compares as equal.
      for (compSubareaIndex = 0; compSubareaIndex < subareas.size(); ++compSubareaIndex)
      {
        BrxQuantityData subareaData = subareas.getAt(compSubareaIndex) as BrxQuantityData;
        if (subareaData != null)
        {
          BrxQuantityData otherSubareaData = otherSubareas.getAt(compSubareaIndex) as BrxQuantityData;
          if (otherSubareaData != null)
          {
            if (subareaData.CompareTo(otherSubareaData, 5) != 0)
            {
              return compareResult;
            }
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// kNewInstance builds a plain object directly; any other request goes through the standard
    /// manager, which decides the concrete object created for kBbiBasicCeilingData. Null is
    /// returned when no manager is set or the result is not a BrxBasicCeilingData.
    /// </summary>
    public override object createNew(Enums.NewDataType newDataType)
    {
      if (newDataType == Enums.NewDataType.kNewInstance)
      {
        return new BrxBasicCeilingData();
      }
      else
      {
        BrxIData newData = null;

        BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
        if (standardManager == null)
        {
          BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", nameof(BrxBasicCeilingData)));
          return null;
        }
        standardManager.createData(ref newData, Enums.DataType.kBbiBasicCeilingData);

        // The as cast also accepts a subclass returned by the manager, so callers may receive a
        // more derived type.
        BrxBasicCeilingData newCeilingBase = newData as BrxBasicCeilingData;
        if (newCeilingBase == null)
        {
          BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", nameof(BrxBasicCeilingData)));
          return null;
        }

        return newCeilingBase;
      }
    }

    public override void copyFrom(object obj, int context)
    {
      // A source that is not a ceiling is ignored entirely, including the base copy.
      if (obj is BrxBasicCeilingData)
      {
        base.copyFrom(obj, context);

        BrxQuantityDataArray subareas = null;

        // After the base copy, the subareas reached through this object's own field are repointed
        // to this object as their parent.
        getFieldValue((int)EFields.kSubareas, ref subareas);

        if (subareas != null)
        {
          for (int i = 0; i < subareas.size(); ++i)
          {
            BrxQuantityData quantityData = subareas.getAt(i) as BrxQuantityData;
            if (quantityData != null)
              quantityData.ParentData = this;
          }
        }
      }
    }

    /// <summary>
    /// Validates the context down to its grid, adds the context menu, lets the base add its rows,
    /// and then adds the level parameter and hidden columns under FieldGroupBbiBasicCeiling, the
    /// same group name registerFields registers.
    /// </summary>
    public override Enums.ResultStatus createProperties(BrxPropertiesContext context)
    {
      if (context == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      if (context.Properties == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      if (context.Properties.DataGridView == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      Enums.ResultStatus result = createContextMenu(context, false, false, true, true, true, true, true);
      if (result != Enums.ResultStatus.kOk)
        return result;

      result = base.createProperties(context);
      if (result != Enums.ResultStatus.kOk)
      {
        return result;
      }

      // A missing resource manager stops here, after the menu and the base rows have already been
      // added.
      if (BrxResourceManagerProvider.getResourceManager(Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid) == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      // The level parameter gets UI position 6, which registerFields leaves free between quantity
      // ids (5) and ignore (7).
      BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiBasicCeiling", 6);

      // These column flags must match the ones setAdditionalDataToDialog passes, since that method
      // fills the same group.
      BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData(true, false, false, false, true);

      return createInvisiblePropertiesToDialog("FieldGroupBbiBasicCeiling", context, invisibleColumns);
    }

    public override Enums.ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      return base.setDataToDialog(context);
    }

    /// <summary>
    /// Runs the base handling first, then checks that the modified property, its grandparent array
    /// with its grid, and its current value all exist; any missing piece yields kInvalidInput even
    /// though the base has already run.
    /// </summary>
    public override Enums.ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      Enums.ResultStatus result = base.onPropertyModified(propertyModified, context);
      if (result != Enums.ResultStatus.kOk)
        return result;

      if (propertyModified == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      if (propertyModified.Parent == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      BrxPropertyArrayArray parent = propertyModified.Parent.Parent;
      if (parent == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      if (parent.DataGridView == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      if (propertyModified.Value == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      if (propertyModified.Value.ValueCurrent == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      BrxQuantityDataArray quantityDataArray = parent.CurrentData as BrxQuantityDataArray;
      return Enums.ResultStatus.kOk;
    }

    /// <summary>
    /// Returns kInvalidInput unless obj is a BrxHighlightContext. In counting mode only the face
    /// total is raised; otherwise, when element highlighting is on, the method decides the work:
    /// outline adds this element's id and skips the base highlight, boundary/opening change merges
    /// subarea loops into this ceiling's faces, and grid lines collects subarea grid curves. Owner
    /// isolation and the base highlight run afterwards in either mode.
    /// </summary>
    public override Enums.ResultStatus highlight(object obj)
    {
      BrxHighlightContext context = obj as BrxHighlightContext;
      bool highlightBase = true;
      BrxQuantityDataArray subareaArray = null;

      if (context != null)
      {
        if (context.CountFacesForHighlightEnabled)
        {
          // Counting is done only for grid-line highlighting; other methods count nothing here,
          // but the isolation check and base.highlight below still run.
          if (context.HighlightMethod == Enums.HighlightMethod.kGridLines)
          {
            subareaArray = null;
            getFieldValue((int)EFields.kSubareas, ref subareaArray);

            if (subareaArray != null)
            {
              for (int i = 0; i < subareaArray.size(); ++i)
              {
                BrxBasicCeilingSubareaData subareaData = subareaArray.getAt(i) as BrxBasicCeilingSubareaData;
                if ((subareaData != null) && (subareaData.FaceCircumference.GridLines != null) && (subareaData.FaceCircumference.GridLines.Size > 0))
                {
                  // Adds one per subarea that has grid lines: with three subareas of which two
                  // have grid lines, the total rises by 2.
                  context.TotalCountOfFacesForHighlight = context.TotalCountOfFacesForHighlight + 1;
                }
              }
            }
          }
        }
        else if ((context).HighlightElements == true)
        {
          bool isTypeDimensioning = false;

          BrxBuildingBookOptionsData buildingbookOptions = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
          if (buildingbookOptions != null)
          {
            // Stays false when the options data is missing, so field 8 is then never consulted.
            isTypeDimensioning = buildingbookOptions.CurrentStandard == (int)Enums.BuildingBookStandard.kTypeDimensioning;
          }

          if ((context).HighlightMethod == Enums.HighlightMethod.kOutline)
          {
            highlightBase = false;
            // highlightBase is cleared so the base adds nothing on top of this element id; outline
            // also skips the related-element pass below.
            context.ElementIds.add(ElementId.ElementId);
          }
          else if ((context).HighlightMethod == Enums.HighlightMethod.kBoundaryOpeningChange)
          {
            subareaArray = null;
            getFieldValue((int)EFields.kSubareas, ref subareaArray);

            // Faces is rebuilt only when subareas exist and Faces is missing, empty, or its first
            // face's Info is not 3; otherwise the existing faces are kept as they are.
            if ((subareaArray != null) && (subareaArray.size() > 0) && ((Faces == null) || (Faces.Count == 0) || (Faces[0].Info != 3)))
            {
              if (Faces == null)
              {
                Faces = new BrxFaceDataArray();
              }

              // The first subarea supplies the starting faces, which is why the merge loop below
              // starts at index 1.
              BrxBasicCeilingSubareaData firstSubareaData = subareaArray.getAt(0) as BrxBasicCeilingSubareaData;
              Faces.Clear();
              if (firstSubareaData.Faces != null)
              {
                Faces.copyFrom(firstSubareaData.Faces);
              }

              bool loopsAdded = false;
              for (int i = 1; i < subareaArray.size(); ++i)
              {
                BrxBasicCeilingSubareaData subareaData = subareaArray.getAt(i) as BrxBasicCeilingSubareaData;
                if (subareaData != null)
                {
                  // ignore defaults to false and include to true, so they decide nothing unless
                  // the reads overwrite them; field 8 is read only under type dimensioning.
                  bool ignore = false;
                  bool include = true;
                  subareaData.getFieldValue(5, ref ignore);
                  if (isTypeDimensioning)
                  {
                    subareaData.getFieldValue(8, ref include);
                  }

                  if (!ignore && include && (subareaData.Faces != null))
                  {
                    loopsAdded = true;
                    // Every loop of every face of the subarea is appended, as a new BrxLoop over
                    // its curve array, to each face of Faces whose Info is 1; with two such faces
                    // and a subarea face of two loops, each face gains two loops.
                    foreach (BrxFaceData face in Faces)
                    {
                      if (face.Info == 1)
                      {
                        foreach (BrxFaceData subareaFace in subareaData.Faces)
                        {
                          foreach (BrxLoop loop in subareaFace.Loops)
                          {
                            face.Loops.Add(new BrxLoop(loop.CurveArray));
                          }
                        }
                      }
                    }
                  }
                }
              }

              // Overlap trimming runs only if some subarea contributed loops; for each Info-1 face
              // all its loops' curve arrays are gathered into one Revit CurveArrArray and passed
              // in a single call, then disposed.
              if (loopsAdded)
              {
                foreach (BrxFaceData face in Faces)
                {
                  if (face.Info == 1)
                  {
                    using (CurveArrArray loopCurves = new CurveArrArray())
                    {
                      foreach (BrxLoop loop in face.Loops)
                      {
                        loopCurves.Append(loop.CurveArray);
                      }
                      BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(loopCurves);
                    }
                  }
                }
              }
            }
          }
          else if ((context).HighlightMethod == Enums.HighlightMethod.kGridLines)
          {
            subareaArray = null;
            getFieldValue((int)EFields.kSubareas, ref subareaArray);

            if (subareaArray != null)
            {
              for (int i = 0; i < subareaArray.size(); ++i)
              {
                BrxBasicCeilingSubareaData subareaData = subareaArray.getAt(i) as BrxBasicCeilingSubareaData;
                if (subareaData != null  )
                {
                  bool ignore = false;
                  // A subarea whose field 5, read as ignore, is true contributes no grid curves.
                  subareaData.getFieldValue(5, ref ignore);
                  if (!ignore)
                  {
                    context.addCurves(subareaData.FaceCircumference.GridLines, true, 1);
                  }
                }
              }
            }
          }

          // For every method except outline, related elements become transparency targets and the
          // subareas are highlighted as well.
          if ((context).HighlightMethod != Enums.HighlightMethod.kOutline)
          {
            using (BrxElementIdArray relatedElementIds = new BrxElementIdArray())
            {
              BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElementIds);
              BrxBuildingBookManager.instance().getElementsForIsolate(relatedElementIds, context.ElementToSetTransparencyIds);

              // HighlightMethod and IsolateElements are saved, neutralised for the subarea pass
              // and restored afterwards; without the restore, the isolation check below would
              // always see IsolateElements as false.
              Enums.HighlightMethod bkpHighlightMethod = context.HighlightMethod;
              context.HighlightMethod = Enums.HighlightMethod.kUndefined; // DESHABILITA
              bool bkpIsolateElements = context.IsolateElements;
              context.IsolateElements = false;
              subareaArray = null;
              getFieldValue((int)EFields.kSubareas, ref subareaArray);
              context.highlightQuantityDataArray(subareaArray, false, false);
              context.HighlightMethod = bkpHighlightMethod;
              context.IsolateElements = bkpIsolateElements;
            }
          }
        }

        // Owner isolation runs in counting mode too; related elements go to the isolate list and
        // the subareas are passed with the first flag true, unlike the transparency pass above.
        if ((context).IsolateElements && (context).HighlightIsolateMethod == Enums.HighlightIsolateMethod.kIsolateOwnerElement)
        {
          using (BrxElementIdArray relatedElementIds = new BrxElementIdArray())
          {
            BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElementIds);
            BrxBuildingBookManager.instance().getElementsForIsolate(relatedElementIds, (context).ElementToIsolateIds);

            subareaArray = null;
            getFieldValue((int)EFields.kSubareas, ref subareaArray);
            context.highlightQuantityDataArray(subareaArray, true, false);
          }
        }
        if (highlightBase)
        {
          base.highlight(obj);
        }
      }
      else
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      return Enums.ResultStatus.kOk;
    }

    /// <summary>
    /// A priority query only sets the priority; any other call, including one with a null context,
    /// builds a configuration listing the eight ceiling fields for the international standard,
    /// registers it and then builds the field definitions.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
      }
      else
      {
        Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
        if (configurationData != null)
        {
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingName);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingSubareas);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingMaterial);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingQuantityId);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingSurface);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingCircumference);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingIgnore);
          configurationData.addField(Enums.BuildingBookStandard.kInternational, Enums.Fields.kBbiBasicCeilingHostQuantityId);
        }
        registerData(registerContextData, configurationData);
        registerFields();
      }
    }

    /// <summary>
    /// Handles calculate, highlight bits, editability, rule fields and subarea ids here; every
    /// other process type goes to the base.
    /// </summary>
    public override Enums.ResultStatus process(Enums.ProcessType processType, BrxProcessContextData context)
    {
      if (processType == Enums.ProcessType.kCalculate)
      {
        calculateAllFieldValues(null, null);

        return Enums.ResultStatus.kOk;
      }

      if (processType == Enums.ProcessType.kGetHighlightBits)
      {
        // The base result is discarded; this case reports kOk in every case.
        base.process(Enums.ProcessType.kGetHighlightBits, context);
        return Enums.ResultStatus.kOk;
      }

      if (processType == Enums.ProcessType.kIsEditable)
      {
        // Writes 1 to report the data as editable; context must not be null for this case or the
        // next one.
        context.IntValue = 1;
        return Enums.ResultStatus.kOk;
      }

      if (processType == Enums.ProcessType.kGetFieldsForRule)
      {
        // The rule field list is the fixed indices 5, 1 and 15, handed back through ExtraData.
        BrxIntArray fields = new BrxIntArray();
        fields.Add(5);
        fields.Add(1);
        fields.Add(15);

        context.ExtraData = fields;

        return Enums.ResultStatus.kOk;
      }

      if (processType == Enums.ProcessType.kGetCeilingSubareaIds)
      {
        if (context == null)
        {
          return Enums.ResultStatus.kInvalidInput;
        }

        // The caller supplies the array to fill through ExtraData; the element ids of each ceiling
        // subarea are appended to it, and entries of other types or without ids are skipped.
        BrxElementIdArray relatedIds = context.ExtraData as BrxElementIdArray;
        if (relatedIds == null)
        {
          return Enums.ResultStatus.kInvalidInput;
        }

        BrxQuantityDataArray quantitiesData = null;
        getFieldValue((int)EFields.kSubareas, ref quantitiesData);
        if (quantitiesData != null)
        {
          int length = quantitiesData.size();
          for (int i = 0; i < length; i++)
          {
            BrxBasicCeilingSubareaData quantityData = quantitiesData.getAt(i) as BrxBasicCeilingSubareaData;
            if (quantityData != null && quantityData.ElementIds != null)
              relatedIds.add(quantityData.ElementIds);
          }
        }

        return Enums.ResultStatus.kOk;
      }
      return base.process(processType, context);
    }

    public override Enums.DataType getDataType()
    {
      return Enums.DataType.kBbiBasicCeilingData;
    }

    /// <summary>
    /// Maps general field indices onto this class's own EFields indices, one overload per value
    /// type; any index not listed returns kNotImplementedYet. Here 485 reads the subarea array.
    /// </summary>
    public override Enums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      switch (nIndex)
      {
        case 485:
          return base.getFieldValueExt((int)EFields.kSubareas, ref arr);
        default:
        return Enums.ResultStatus.kNotImplementedYet;
      }
    }

    /// <summary>
    /// 475 reads quantity ids and 489 reads host quantity ids.
    /// </summary>
    public override Enums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      switch (nIndex)
      {
        case 475:
          return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
        case 489:
          return base.getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
        default:
        return Enums.ResultStatus.kNotImplementedYet;
      }
    }

    /// <summary>
    /// 474 reads the material element id.
    /// </summary>
    public override Enums.ResultStatus getGeneralFieldValueExt(int nIndex, ref ElementId elemId)
    {
      switch (nIndex)
      {
        case 474:
          return base.getFieldValueExt((int)EFields.kMaterial, ref elemId);
        default:
        return Enums.ResultStatus.kNotImplementedYet;
      }
    }

    /// <summary>
    /// 477 reads the surface and 507 the circumference.
    /// </summary>
    public override Enums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      switch (nIndex)
      {
        case 477:
          return base.getFieldValueExt((int)EFields.kSurface, ref dValue);
        case 507:
          return base.getFieldValueExt((int)EFields.kCircumference, ref dValue);
        default:
        return Enums.ResultStatus.kNotImplementedYet;
      }
    }

    /// <summary>
    /// 484 reads the ignore flag; 494 is computed instead of stored.
    /// </summary>
    public override Enums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      switch (nIndex)
      {
        case 484:
          return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
        case 494:
          {
            bValue = false;

            BrxQuantityDataArray subareas = null;
            getFieldValue((int)EFields.kSubareas, ref subareas);

            if (subareas == null)
              return Enums.ResultStatus.kInvalidInput;

            // True only for more than one subarea: 2 subareas give true, 1 gives false; with no
            // array bValue stays false and kInvalidInput is returned.
            bValue = subareas.size() > 1;

            return Enums.ResultStatus.kOk;
          }
        default:
        return Enums.ResultStatus.kNotImplementedYet;
      }
    }

    /// <summary>
    /// Runs the base update, then appends to this ceiling's subareas each subarea of oldData whose
    /// field 7 equals 5, the value addSubareaNumerical stores; other subareas of oldData are not
    /// carried over. Despite the names, subareaSrc belongs to this object and receives entries,
    /// while subareaDst comes from oldData and supplies them. A full recalculation ends the method.
    /// </summary>
    public override Enums.ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
      BrxBasicCeilingSubareaData newSubareaData;
      Enums.ResultStatus result;
      BrxQuantityDataArray subareaSrc = null;
      BrxQuantityDataArray subareaDst = null;
      BrxBasicCeilingData oldQuantityData = oldData as BrxBasicCeilingData;
      int tipoQuantity = -1;
      int modifiedFieldIndex = 0;

      // The base result is not checked; the ceiling-specific steps run whatever it returns.
      base.update(oldData, context);

      if (oldQuantityData == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      result = base.getFieldValue((int)EFields.kSubareas, ref subareaSrc);
      if (subareaSrc == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      oldQuantityData.getFieldValue((int)EFields.kSubareas, ref subareaDst);
      if (subareaDst == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      for (int i = 0, max = subareaDst.size(); i < max; i++)
      {
        newSubareaData = subareaDst.getAt(i) as BrxBasicCeilingSubareaData;
        if (newSubareaData != null)
        {
          newSubareaData.getFieldValue(7, ref tipoQuantity);
          if (tipoQuantity == 5)
          {
            // Carried-over ids are shifted by 100000, so id 12 becomes 100012.
            newSubareaData.Id = newSubareaData.Id + 100000;
            subareaSrc.add(newSubareaData);
            /// Se palda el quantityId
            BrxIntArray ids = null;
            newSubareaData.getFieldValue(2, ref ids);
            if (ids != null && ids.Count > 0)
            {
              BrxBbiQuantityIdData quantityIdData = null;
              // Only the first id in the subarea's quantity id array is looked up and marked as
              // existing.
              BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(ids[0], ref quantityIdData);
              if (quantityIdData != null)
              {
                quantityIdData.markAsExisting();
              }
            }
            // Unless field 330 is recorded as modified on the subarea, its name is rebuilt from
            // the localised user-area text and the first run of digits in the old name; a name
            // with no digits keeps its value. The name must not be null here, because Regex.Match
            // throws on null input.
            if (!newSubareaData.ModifiedFields.find(330, 0, ref modifiedFieldIndex))
            {
              string subareaValue = null;
              newSubareaData.getFieldValue(1, ref subareaValue);
              // Obtenermos solo los numeros del dato sin el "user area"
              Match m1 = Regex.Match(subareaValue, @"(\d+)");
              if (m1.Success)
              {
                subareaValue = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea ) + " " + m1.Groups[1].Value;
                newSubareaData.setFieldValue(1, subareaValue);
              }
            }
            newSubareaData.ParentData = this;
          }
        }
      }
      // Recalculation runs once, after all carried-over subareas are in place, so totals include
      // them.
      process(Enums.ProcessType.kCalculate, null);

      return Enums.ResultStatus.kOk;
    }

    /// <summary>
    /// Fills the level parameter and hidden-column rows under the same group name and column flags
    /// that createProperties used to create them.
    /// </summary>
    public override Enums.ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
    {
      if (context == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiBasicCeiling", mElementId.getElement(), true);

      BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData(true, false, false, false, true);

      return addInvisiblePropertiesToDialog("FieldGroupBbiBasicCeiling", context, invisibleColumns);
    }

    /// <summary>
    /// Returns an empty string when the module's resource manager is missing, otherwise the
    /// localised text for the FamilyCeilingBasic key.
    /// </summary>
    public override string getFamily()
    {
      BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Enums.Modules.kBuildingBookInternational);

      if (resourceManager == null)
      {
        return "";
      }

      return resourceManager.getString("FamilyCeilingBasic");
    }

    /// <summary>
    /// The cached object for kBbiBasicCeilingData serves only as a factory; kNewCached is not
    /// kNewInstance, so createNew takes the standard manager path. The result is null if nothing is
    /// cached or creation fails.
    /// </summary>
    public static BrxBasicCeilingData createInstance()
    {
      BrxBasicCeilingData data = BrxCacheManager.getObject(Enums.DataType.kBbiBasicCeilingData) as BrxBasicCeilingData;
      if (data == null)
      {
        return null;
      }

      return data.createNew(Enums.NewDataType.kNewCached) as BrxBasicCeilingData;
    }

    /// <summary>
    /// Registers one field group and eight field definitions with the fields manager. Each
    /// DataIndex comes from EFields, while UiIndex sets grid order: name 0, material 1, subareas 2,
    /// surface 3, circumference 4, quantity ids 5, ignore 7, host quantity ids 8. Only the result
    /// of the last registration call is returned, so earlier failures are not reported.
    /// </summary>
    public static Enums.ResultStatus registerFields()
    {
      Enums.ResultStatus result = Enums.ResultStatus.kOk;

      BrxFieldsManager fieldsManager = BrxFieldsManager.instance();
      BrxBuildingPartTypeEnumHandleData qtyEnumHandle = new BrxBuildingPartTypeEnumHandleData();

      if (fieldsManager == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      /*
       *  1) BrxFieldDefinitionGroupData: FieldGroupBbiBasicCeiling.
       */
      BrxFieldDefinitionGroupData fieldGroupBbiBasicCeiling = new BrxFieldDefinitionGroupData();
      if (fieldGroupBbiBasicCeiling != null)
      {
        fieldGroupBbiBasicCeiling.Name.set("FieldGroupBbiBasicCeiling", false, Enums.Modules.kNone, Enums.Culture.kInvalid);
        fieldGroupBbiBasicCeiling.Index = 0;
        fieldGroupBbiBasicCeiling.TreeLevels = 0;
        result = fieldsManager.addFieldDefinitionGroup(Enums.FieldGroups.kBbiBasicCeiling, Enums.DataType.kBbiBasicCeilingData, fieldGroupBbiBasicCeiling);
      }

      /*
       * String showOnEmpty
       */
      BrxStringResource strValueNotAvailable = new BrxStringResource();
      if (strValueNotAvailable == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }
      // Shared not-available text, shown by material, quantity ids and circumference when they
      // have no value; host quantity ids use their own resource with the same key.
      strValueNotAvailable.set("StrValueNotAvailable", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);


      /* 2) BrxFieldDefinitionDataString: FieldName. */
      BrxFieldDefinitionDataString field_kName = new BrxFieldDefinitionDataString();
      if (field_kName != null)
      {
        field_kName.Name.set("FieldElement", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kName.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kName.UiIndex = (int)EFields.kName;
        field_kName.DataIndex = (int)EFields.kName;
        field_kName.UiEditable = true;
        field_kName.UiProcessModified = false;
        field_kName.UiReadOnly = false;
        field_kName.UiProcessReadOnly = true;
        field_kName.UiMultiEdit = true;
        field_kName.UIColumnCanBeHidden = false;
        field_kName.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingName, field_kName);
      }

      /*
      * 3) BrxFieldDefinitionQuantityDataArray: FieldSubareas
      */
      BrxFieldDefinitionQuantityDataArray field_kSubareas = new BrxFieldDefinitionQuantityDataArray();
      if (field_kSubareas != null)
      {
        field_kSubareas.Name.set("FieldSubareas", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kSubareas.UiGroupData = fieldGroupBbiBasicCeiling;
        // Subareas show third in the grid (UiIndex 2) although their data index is 1.
        field_kSubareas.UiIndex = 2;
        field_kSubareas.DataIndex = (int)EFields.kSubareas;
        field_kSubareas.UiEditable = true;
        field_kSubareas.DefaultDataType = Enums.DataType.kBbiBasicCeilingSubareaData;
        field_kSubareas.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
        field_kSubareas.UiReadOnly = false;
        field_kSubareas.UiProcessReadOnly = true;
        field_kSubareas.UIColumnCanBeHidden = false;
        field_kSubareas.UiText.set("...", false, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingSubareas, field_kSubareas);
        // Links the group to the subarea array as its child data field, whose entries default to
        // the ceiling subarea data type.
        fieldGroupBbiBasicCeiling.ChildDataArrayFieldDefinitionData = field_kSubareas;
      }

      /*
       * 4) BrxElementId: FieldMaterial
       */
      BrxFieldDefinitionDataElementId field_kMaterial = new BrxFieldDefinitionDataElementId();
      if (field_kMaterial != null)
      {
        field_kMaterial.Name.set("FieldMaterial", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kMaterial.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kMaterial.UiIndex = 1;
        field_kMaterial.DataIndex = (int)EFields.kMaterial;
        field_kMaterial.UiEditable = true;
        field_kMaterial.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kStringLayerMaterial;
        field_kMaterial.UiShowWhenValueNotSet = strValueNotAvailable;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingMaterial, field_kMaterial);
      }

      /*
       * 5) BrxFieldDefinitionDataArrayInteger: FieldQuantityIds
       */
      BrxFieldDefinitionDataIntegerArray field_kQuantityIds = new BrxFieldDefinitionDataIntegerArray();
      if (field_kQuantityIds != null)
      {
        field_kQuantityIds.Name.set("FieldQuantityId", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kQuantityIds.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kQuantityIds.UiIndex = 5;
        field_kQuantityIds.DataIndex = (int)EFields.kQuantityId;
        field_kQuantityIds.UiEditable = true;
        field_kQuantityIds.Sorted = true;
        field_kQuantityIds.UiShowWhenValueNotSet = strValueNotAvailable;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingQuantityId, field_kQuantityIds);
      }

      /*
       * 6) BrxFieldDefinitionDataDouble: field_kSurface
       */

      BrxFieldDefinitionDataDouble field_kSurface = new BrxFieldDefinitionDataDouble();
      // Surface is tied to a surface calculation over the subarea surface field; the calculation
      // is pointed back at this definition before being assigned to it.
      BrxFieldCalculationData calcSurface = BrxFieldCalculationData.getFieldCalculationData(Enums.Fields.kBbiBasicCeilingSubareaSurface, BrxFieldCalculationData.EType.kSurface);

      if (calcSurface != null)
      {
        calcSurface.ParentFieldDefinitionData = field_kSurface;
      }

      if (field_kSurface != null)
      {
        field_kSurface.Name.set("FieldSurface", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kSurface.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kSurface.UiIndex = 3;
        field_kSurface.DataIndex = (int)EFields.kSurface;
        field_kSurface.UiEditable = true;
        field_kSurface.UiProcessReadOnly = true;
        field_kSurface.UiProcessModified = true;
        field_kSurface.UiCanBeOverriden = true;
        field_kSurface.UiProcessCanBeOverriden = true;
        // Shown read-only as a calculated area, while UiCanBeOverriden still lets the user
        // override the value.
        field_kSurface.UiReadOnly = true;
        field_kSurface.UiUnits = Enums.Units.kArea;
        field_kSurface.UiNotAvailable = false;
        field_kSurface.UiValidationArray.add(fieldsManager.ValidatorArea);
        field_kSurface.FieldCalculationData = calcSurface;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingSurface, field_kSurface);
      }

      /*
       * 7) BrxFieldDefinitionDataDouble: field_kCircumference
       */

      BrxFieldDefinitionDataDouble field_kCircumference = new BrxFieldDefinitionDataDouble();
      // Circumference follows the same pattern as surface, calculating over the subarea
      // circumference field with length units.
      BrxFieldCalculationData calcCircumferenceData = BrxFieldCalculationData.getFieldCalculationData(Enums.Fields.kBbiBasicCeilingSubareaCircumference, BrxFieldCalculationData.EType.kCircumference);
      if (calcCircumferenceData != null)
      {
        calcCircumferenceData.ParentFieldDefinitionData = field_kCircumference;
      }

      if (field_kCircumference != null)
      {
        field_kCircumference.Name.set("FieldCircumference", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kCircumference.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kCircumference.UiIndex = 4;
        field_kCircumference.DataIndex = (int)EFields.kCircumference;
        field_kCircumference.UiEditable = true;
        field_kCircumference.UiProcessModified = true;
        field_kCircumference.UiCanBeOverriden = true;
        field_kCircumference.UiReadOnly = true;
        field_kCircumference.UiProcessReadOnly = true;
        field_kCircumference.UiUnits = Enums.Units.kLength;
        field_kCircumference.UiNotAvailable = false;
        field_kCircumference.UiShowWhenValueNotSet = strValueNotAvailable;
        field_kCircumference.UiValidationArray.add(fieldsManager.ValidatorLength);
        field_kCircumference.FieldCalculationData = calcCircumferenceData;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingCircumference, field_kCircumference);
      }

      /*
       * 8) BrxFieldDefinitionDataBoolean: FieldIgnore.
       */
      BrxFieldDefinitionDataBoolean field_kIgnore = new BrxFieldDefinitionDataBoolean();
      if (field_kIgnore != null)
      {
        field_kIgnore.Name.set("FieldIgnore", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kIgnore.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kIgnore.UiIndex = 7;
        field_kIgnore.DataIndex = (int)EFields.kIgnore;
        field_kIgnore.UiEditable = true;
        field_kIgnore.UiReadOnly = false;
        field_kIgnore.UiProcessReadOnly = true;
        field_kIgnore.UiProcessModified = true;
        field_kIgnore.UiMultiEdit = true;
        field_kIgnore.UiValidationArray.add(fieldsManager.ValidatorBool);
        field_kIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
        field_kIgnore.UIColumnCanBeHidden = false;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingIgnore, field_kIgnore);
        // Marks this definition as the group's ignore field.
        fieldGroupBbiBasicCeiling.IgnoreFieldDefinitionData = field_kIgnore;
      }

      /*
       * 9) BrxFieldDefinitionDataArrayInteger: FieldHostQuantityIds
       */
      BrxFieldDefinitionDataIntegerArray field_kHostQuantityIds = new BrxFieldDefinitionDataIntegerArray();
      if (field_kHostQuantityIds != null)
      {
        field_kHostQuantityIds.Name.set("FieldHostQuantityId", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kHostQuantityIds.UiGroupData = fieldGroupBbiBasicCeiling;
        field_kHostQuantityIds.UiIndex = 8;
        field_kHostQuantityIds.DataIndex = (int)EFields.kHostQuantityId;
        field_kHostQuantityIds.UiEditable = true;
        BrxStringResource showOnEmpty = new BrxStringResource();
        if (showOnEmpty == null)
        {
          return Enums.ResultStatus.kInvalidInput;
        }
        showOnEmpty.set("StrValueNotAvailable", true, Enums.Modules.kBuildingBookInternational, Enums.Culture.kInvalid);
        field_kHostQuantityIds.UiShowWhenValueNotSet = showOnEmpty;

        result = fieldsManager.addFieldDefinition(Enums.Fields.kBbiBasicCeilingHostQuantityId, field_kHostQuantityIds);
      }

      return result;
    }

    /// <summary>
    /// Creates a subarea with default values and a fresh quantity id and appends it to the subarea
    /// array. Both ref parameters are reset to null first, so anything not created reads as null.
    /// The ceiling's parent must be a BrxBuildingData, because it supplies the new subarea's id.
    /// </summary>
    public Enums.ResultStatus addSubareaNumerical(ref BrxBasicCeilingSubareaData basicCeilingSubareaData, ref BrxBbiQuantityIdData quantityIdData)
    {
      BrxQuantityDataArray subareaArray = null;
      basicCeilingSubareaData = null;
      quantityIdData = null;
      Enums.ResultStatus result = getFieldValue((int)EFields.kSubareas, ref subareaArray);
      if (subareaArray == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      BrxBasicCeilingSubareaData newBasicCeilingSubareaData = BrxBasicCeilingSubareaData.createInstance();
      // The subarea is handed out before the parent check, so on the kInvalidInput return below
      // the caller still receives a subarea that was created but not added.
      basicCeilingSubareaData = newBasicCeilingSubareaData;
      if (newBasicCeilingSubareaData == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }

      BrxBuildingData parentData = ParentData as BrxBuildingData;
      if (parentData == null)
      {
        return Enums.ResultStatus.kInvalidInput;
      }
      newBasicCeilingSubareaData.ParentData = this;
      newBasicCeilingSubareaData.Id = parentData.NextDataID;

      string strName = getUserAreaName(subareaArray);

      BrxIntArray tmpIntArray = new BrxIntArray();
      int qIdValue = -1;
      // Without an element no quantity id is created, and result still holds the getFieldValue
      // status; qIdValue then stays -1.
      Element elem = ElementId.getElement();
      if (elem != null)
      {
        Level level = null;
        BrxUtil.getLevel(elem, ref level);
        result = BrxBbiQuantityIdManager.instance().createQuantityId(elem, level, ref quantityIdData);
      }

      if (result == Enums.ResultStatus.kOk)
      {
        BrxBbiQuantityIdData tmpQuantityId = quantityIdData;
        if (tmpQuantityId != null)
        {
          qIdValue = tmpQuantityId.Id;
        }
      }
      // The id array always holds exactly one entry, -1 when no quantity id was obtained.
      tmpIntArray.Add(qIdValue);
      newBasicCeilingSubareaData.setFieldValue(0, 1);
      newBasicCeilingSubareaData.setFieldValue(1, strName);
      newBasicCeilingSubareaData.setFieldValue(2, tmpIntArray);
      newBasicCeilingSubareaData.setFieldValue(3, 0.0);
      newBasicCeilingSubareaData.setFieldValue(4, 0.0);
      newBasicCeilingSubareaData.setFieldValue(5, false);
      newBasicCeilingSubareaData.setFieldValue(6, false);
      // Field 7 set to 5 is the marker update looks for when carrying subareas over from old data.
      newBasicCeilingSubareaData.setFieldValue(7, 5);

      // Field 8 is set only under type dimensioning, the only standard under which highlight reads
      // it; the options data must exist here.
      if (BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard == (int)Enums.BuildingBookStandard.kTypeDimensioning)
      {
        newBasicCeilingSubareaData.setFieldValue(8, true);
      }
      subareaArray.add(newBasicCeilingSubareaData);

      return Enums.ResultStatus.kOk;
    }

    /// <summary>
    /// Returns the first name made of the user-area text, a space and a number, counting from 1,
    /// that no subarea in the array already uses; with numbers 1 and 2 taken it returns number 3.
    /// The array must not be null.
    /// </summary>
    public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
    {
      int i;
      string baseUserArea = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea);
      string userAreaName = baseUserArea;
      for (int digit = 1; digit > 0; ++digit)
      {
        userAreaName = baseUserArea + " " + digit;
        for (i = 0; i < quantityDataArray.size(); ++i)
        {
          BrxBasicCeilingSubareaData subData = quantityDataArray.getAt(i) as BrxBasicCeilingSubareaData;
          if (subData != null)
          {
            string subName = null;
            subData.getFieldValue(1, ref subName);
            // A candidate counts as taken when String.Compare, which is case- and
            // culture-sensitive, returns the kEquals value for it.
            if ((String.Compare(userAreaName, subName) == (int)Enums.CompareStatus.kEquals))
            {
              // Breaking leaves i below the array size, which the check after the inner loop reads
              // as a taken name.
              break;

            }
          }
        }
        // Only a full pass with no match reaches i equal to the size, so that candidate is
        // returned.
        if (i == quantityDataArray.size())
        {
          return userAreaName;
        }
      }
      return userAreaName;
    }
  }
}
