/*
 * Holds a room's sector (one of three ranges shown as "a", "b" or "c") and three text
 * classifications, and moves them between this object and the property grids of three dialog
 * kinds. createProperties adds the rows for the dialog kind given by context.Type and shifts
 * existing indices to make room for them. setDataToDialog then fills those rows from the fields,
 * and getDataFromDialog reads them back. All three find groups and rows by the same localized
 * names, so those names must agree across the methods. Two static converters map the sector
 * between the enum and its letter, and importParameter sets one field chosen by a numeric code.
 */
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData.DrxDeu
{
  [Guid("A218923F-BCDA-4092-9839-E2B793A3FF9E")]
  public class DrxDeuRoomCategoryData : DrxCustomData
  {
    /// <summary>
    /// Shared instance built with the constructor defaults. As a public static field it is one
    /// object for all callers, so a change made through it is seen everywhere.
    /// </summary>
    public static DrxDeuRoomCategoryData mDefaultData = new DrxDeuRoomCategoryData();

    private string mAreaTypeDIN277_1;

    private string mUseTypeDIN277_2;

    private string mNFADivisionDIN277_2;

    /// <summary>
    /// Sector range, stored as the enum and turned into its letter only when it is shown in or read
    /// from a dialog.
    /// </summary>
    private RoomAreaRange mRange;

    public DrxDeuRoomCategoryData()
    {
      try
      {
        // The fields are first set to empty strings and kRangeA, so they hold a value even when no
        // resource manager is found. When one is found, the three text fields take its not-defined
        // placeholder instead.
        this.mAreaTypeDIN277_1 = string.Empty;
        this.mUseTypeDIN277_2 = string.Empty;
        this.mNFADivisionDIN277_2 = string.Empty;
        this.mRange = RoomAreaRange.kRangeA;
        DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        if (resourceManager != null)
        {
          this.mAreaTypeDIN277_1 = resourceManager.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
          this.mUseTypeDIN277_2 = resourceManager.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
          this.mNFADivisionDIN277_2 = resourceManager.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
        }
      }
      catch
      {
        // If any step above throws, the base part is disposed before the exception is rethrown,
        // because the caller never receives the half-built object and so cannot dispose it.
        base.Dispose(true);
        throw;
      }
    }

    private void cleanUp()
    {
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // On an explicit dispose, cleanUp runs first, and the finally makes sure base.Dispose(true)
      // still runs even though the try returns or cleanUp throws. Only the non-disposing path
      // reaches base.Dispose(false).
      if (disposing)
      {
        try
        {
          this.cleanUp();
          return;
        }
        finally
        {
          base.Dispose(true);
        }
      }
      base.Dispose(false);
    }

    public string AreaTypeDIN277_1
    {
      get
      {
        return this.mAreaTypeDIN277_1;
      }
      set
      {
        this.mAreaTypeDIN277_1 = value;
      }
    }

    public string UseTypeDIN277_2
    {
      get
      {
        return this.mUseTypeDIN277_2;
      }
      set
      {
        this.mUseTypeDIN277_2 = value;
      }
    }

    public string NFADivisionDIN277_2
    {
      get
      {
        return this.mNFADivisionDIN277_2;
      }
      set
      {
        this.mNFADivisionDIN277_2 = value;
      }
    }

    public RoomAreaRange Range
    {
      get
      {
        return this.mRange;
      }
      set
      {
        this.mRange = value;
      }
    }

    public override int CompareTo(object obj, int context)
    {
      return -10;
    }

    public override int CompareTo(object obj)
    {
      return -10;
    }

    public override object getDataId(int context)
    {
      return null;
    }

    public override object createNew()
    {
      // Returns a fresh default instance, not a copy of this one. Taking over the values needs a
      // separate copyFrom call.
      return new DrxDeuRoomCategoryData();
    }

    public override void copyFrom(object obj, int context)
    {
      DrxDeuRoomCategoryData drxDeuRoomCategoryData = obj as DrxDeuRoomCategoryData;
      // Base state is copied for any object. The four fields below are copied only when obj is a
      // DrxDeuRoomCategoryData, so an object of another type leaves them as they were.
      base.copyFrom(obj, context);
      if (drxDeuRoomCategoryData != null)
      {
        this.mAreaTypeDIN277_1 = drxDeuRoomCategoryData.mAreaTypeDIN277_1;
        this.mUseTypeDIN277_2 = drxDeuRoomCategoryData.mUseTypeDIN277_2;
        this.mNFADivisionDIN277_2 = drxDeuRoomCategoryData.mNFADivisionDIN277_2;
        this.mRange = drxDeuRoomCategoryData.mRange;
      }
    }

    public override ResultStatus createProperties(DrxPropertiesContext context)
    {
      // A null context, or a context without a property collection, returns kInvalidInput before
      // anything is added.
      if (context == null)
      {
        return ResultStatus.kInvalidInput;
      }
      DrxPropertyArrayArray drxPropertyArrayArray = context.Properties;
      if (drxPropertyArrayArray == null)
      {
        return ResultStatus.kInvalidInput;
      }
      DrxPropertyArray drxPropertyArray = null;
      DrxArray drxArray = null;
      DrxPropertyArrayArray roomEditProperties = null;
      DrxPropertyArray propertyGroup = null;
      // The group count is taken before any branch runs. The default branch uses it as the
      // position of the group it creates.
      int count = drxPropertyArrayArray.size();
      roomEditProperties = null;
      // These are the fixed sector choices for the NFA and default branches, using the same
      // letters that convertRangeToString produces. The room-edit branch uses the lists from the
      // context instead. The finally disposes this list once the rows have been made.
      DrxArray sectorChoices = new DrxArray();
      try
      {
        drxArray = sectorChoices;
        drxArray.add("a");
        drxArray.add("b");
        drxArray.add("c");
        ParametersType type = (ParametersType)context.Type;
        if (type == ParametersType.kDlgRoomEdit)
        {
          DrxArray sectors = null;
          DrxArray areaTypesDIN277_1 = null;
          DrxArray useTypesDIN277_2 = null;
          DrxArray nfaDivisionsDIN277_2 = null;
          // Only a DrxPropertiesContextDeuRoomEdit carries the choice lists. Any other context of
          // this type leaves all four lists null, and the rows are created without choices.
          DrxPropertiesContextDeuRoomEdit drxPropertiesContextDeuRoomEdit = context as DrxPropertiesContextDeuRoomEdit;
          if (drxPropertiesContextDeuRoomEdit != null)
          {
            sectors = drxPropertiesContextDeuRoomEdit.Sector;
            areaTypesDIN277_1 = drxPropertiesContextDeuRoomEdit.AreaTypeDIN277_1;
            useTypesDIN277_2 = drxPropertiesContextDeuRoomEdit.UseTypeDIN277_2;
            nfaDivisionsDIN277_2 = drxPropertiesContextDeuRoomEdit.NFADivisionDIN277_2;
          }
          drxPropertyArray = null;
          roomEditProperties = context.Properties;
          if (roomEditProperties == null)
          {
            return ResultStatus.kInvalidInput;
          }
          int count2 = roomEditProperties.size();
          // Looks up the room category group by its localized name and creates it at the end of
          // the collection if it is absent. The sector list is then appended as its last row.
          roomEditProperties.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom));
          if (drxPropertyArray == null)
          {
            roomEditProperties.createPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom), count2);
          }
          if (drxPropertyArray != null)
          {
            int count3 = drxPropertyArray.size();
            DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditPropRoomSector), drxPropertyArray, count3, sectors, false);
          }
          // Moves every group at index 2 or later up by two, which opens indices 2 and 3 for the
          // two groups created next. Example: groups at 0, 1, 2 and 3 end at 0, 1, 4 and 5.
          int num = 0;
          int count4 = roomEditProperties.size();
          while (num < count4)
          {
            drxPropertyArray = (roomEditProperties.getAt(num) as DrxPropertyArray);
            if (drxPropertyArray != null && drxPropertyArray.Index >= 2)
            {
              drxPropertyArray.Index += 2;
            }
            num++;
          }
          // The variable is reused through ref, and createPropertyArray replaces it with the new
          // group at index 2. The null check skips the row when no group comes back.
          roomEditProperties.createPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_1), 2);
          if (drxPropertyArray != null)
          {
            int count5 = drxPropertyArray.size();
            DrxPropertyStringList drxPropertyStringList = DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_1_Usage), drxPropertyArray, count5, areaTypesDIN277_1, false) as DrxPropertyStringList;
            if (drxPropertyStringList != null)
            {
              // AddNewStringEntry is set on the usage and division lists below, but not on the
              // sector list above.
              drxPropertyStringList.AddNewStringEntry = true;
            }
          }
          roomEditProperties.createPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_2), 3);
          if (drxPropertyArray != null)
          {
            // Usage goes in the next free row and the NFA division in the row after it, so both
            // follow any rows the group already had. Example: a group with 0 rows gets usage at 0
            // and division at 1.
            int nfaDivisionRow = drxPropertyArray.size();
            int index = nfaDivisionRow;
            nfaDivisionRow++;
            DrxPropertyStringList usageList = DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_2_Usage), drxPropertyArray, index, useTypesDIN277_2, false) as DrxPropertyStringList;
            if (usageList != null)
            {
              usageList.AddNewStringEntry = true;
            }
            DrxPropertyStringList nfaDivisionList = DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_2_NFADiv), drxPropertyArray, nfaDivisionRow, nfaDivisionsDIN277_2, false) as DrxPropertyStringList;
            if (nfaDivisionList != null)
            {
              nfaDivisionList.AddNewStringEntry = true;
            }
          }
        }
        else if (type == ParametersType.kDlgNFA)
        {
          propertyGroup = null;
          int count6 = drxPropertyArrayArray.size();
          // The NFA group is appended after all existing groups.
          drxPropertyArrayArray.createPropertyArray(ref propertyGroup, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup), count6);
          if (propertyGroup != null)
          {
            // Entries at index 4 or later are moved up before the four new rows take indices 4 to
            // 7, so no new row shares an index with an older one.
            int rowIndex = 0;
            int rowCount = propertyGroup.size();
            while (rowIndex < rowCount)
            {
              DrxPropertyBase drxPropertyBase = propertyGroup.getAt(rowIndex) as DrxPropertyBase;
              if (drxPropertyBase != null && drxPropertyBase.Index >= 4)
              {
                drxPropertyBase.Index += 5;
              }
              rowIndex++;
            }
            // Only the sector is a choice list here, built from the fixed letters. The other three
            // rows are plain strings.
            DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFASector), propertyGroup, 4, drxArray, false);
            DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFADin277_1_Usage), propertyGroup, 5, false);
            DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFADin277_2_UsageGroup), propertyGroup, 6, false);
            DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFADin277_2_NFADiv), propertyGroup, 7, false);
          }
        }
        else
        {
          // Default branch: the new group goes at position count, the size read before any branch
          // ran.
          drxPropertyArrayArray.createPropertyArray(ref propertyGroup, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup), count);
          if (propertyGroup != null)
          {
            // Rows at index 2 or later move up by four, so the sector and the three text rows can
            // take indices 2 to 5. Example: a row at 2 becomes 6, while a row at 1 stays where it
            // is.
            int rowIndex = 0;
            int rowCount = propertyGroup.size();
            while (rowIndex < rowCount)
            {
              DrxPropertyBase drxPropertyBase = propertyGroup.getAt(rowIndex) as DrxPropertyBase;
              if (drxPropertyBase != null && drxPropertyBase.Index >= 2)
              {
                drxPropertyBase.Index += 4;
              }
              rowIndex++;
            }
            DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentSector), propertyGroup, 2, drxArray, false);
            DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentAreaTypeDIN277_1), propertyGroup, 3, false);
            DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentUseTypeDIN277_2), propertyGroup, 4, false);
            DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentNFADivisionDIN277_2), propertyGroup, 5, false);
          }
        }
      }
      finally
      {
        if (sectorChoices != null)
        {
          sectorChoices.Dispose();
        }
      }
      // Returns kOk whichever branch ran, including when no group came back.
      return ResultStatus.kOk;
    }

    public override ResultStatus setDataToDialog(DrxPropertiesContext context)
    {
      // One parameter object is reused for every row: each setStringValue overwrites its value
      // before the next setPropertyValue. The finally disposes it on every exit, early returns
      // included.
      DrxPropertyParameters drxPropertyParameters = new DrxPropertyParameters();
      DrxPropertyArray drxPropertyArray = null;
      string defaultValue = null;
      try
      {
        if (context == null)
        {
          return ResultStatus.kInvalidInput;
        }
        DrxPropertyArrayArray drxPropertyArrayArray = context.Properties;
        // context.Add is passed unchanged into every value written below.
        bool add = context.Add;
        if (drxPropertyArrayArray == null)
        {
          return ResultStatus.kInvalidInput;
        }
        ParametersType type = (ParametersType)context.Type;
        if (type == ParametersType.kDlgRoomEdit)
        {
          // Each group is fetched by the same name createProperties used. A group that is not
          // found is skipped, and its rows stay unset.
          drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom));
          if (drxPropertyArray != null)
          {
            // The sector is written as its letter, so the list row shows a, b or c rather than the
            // enum value.
            ResultStatus resultStatus = DrxDeuRoomCategoryData.convertRangeToString(this.Range, ref defaultValue);
            if (resultStatus != ResultStatus.kOk)
            {
              return resultStatus;
            }
            drxPropertyParameters.setStringValue(defaultValue, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditPropRoomSector), drxPropertyArray, drxPropertyParameters);
          }
          drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_1));
          if (drxPropertyArray != null)
          {
            drxPropertyParameters.setStringValue(this.mAreaTypeDIN277_1, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_1_Usage), drxPropertyArray, drxPropertyParameters);
          }
          drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_2));
          if (drxPropertyArray != null)
          {
            drxPropertyParameters.setStringValue(this.mUseTypeDIN277_2, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_2_Usage), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mNFADivisionDIN277_2, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_2_NFADiv), drxPropertyArray, drxPropertyParameters);
          }
        }
        else if (type == ParametersType.kDlgNFA)
        {
          drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup));
          if (drxPropertyArray != null)
          {
            // In the NFA dialog the sector is passed true unless ExtraData supplies a bool. A
            // non-null ExtraData that is not a bool makes the unboxing cast throw
            // InvalidCastException. The three text rows are always passed true in that same
            // position.
            bool bSectorReadOnly = true;
            if (context.ExtraData != null)
            {
              bSectorReadOnly = (bool)context.ExtraData;
            }
            DrxDeuRoomCategoryData.convertRangeToString(this.Range, ref defaultValue);
            drxPropertyParameters.setStringValue(defaultValue, add, bSectorReadOnly, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFASector), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mAreaTypeDIN277_1, add, true, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFADin277_1_Usage), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mUseTypeDIN277_2, add, true, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFADin277_2_UsageGroup), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mNFADivisionDIN277_2, add, true, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFADin277_2_NFADiv), drxPropertyArray, drxPropertyParameters);
          }
        }
        else
        {
          // Default branch: the same four values go into the assignment group, each passed false
          // in the third position.
          drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup));
          if (drxPropertyArray != null)
          {
            DrxDeuRoomCategoryData.convertRangeToString(this.mRange, ref defaultValue);
            drxPropertyParameters.setStringValue(defaultValue, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentSector), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mAreaTypeDIN277_1, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentAreaTypeDIN277_1), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mUseTypeDIN277_2, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentUseTypeDIN277_2), drxPropertyArray, drxPropertyParameters);
            drxPropertyParameters.setStringValue(this.mNFADivisionDIN277_2, add, false, false);
            DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentNFADivisionDIN277_2), drxPropertyArray, drxPropertyParameters);
          }
        }
      }
      finally
      {
        if (drxPropertyParameters != null)
        {
          drxPropertyParameters.Dispose();
        }
      }
      return ResultStatus.kOk;
    }

    public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
    {
      if (context == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // As in the other two methods, a null context or a null property collection yields
      // kInvalidInput. Every other path returns kOk.
      DrxPropertyArrayArray drxPropertyArrayArray = context.Properties;
      if (drxPropertyArrayArray == null)
      {
        return ResultStatus.kInvalidInput;
      }
      DrxPropertyArray drxPropertyArray = null;
      // One string receives each value in turn. A field is overwritten only when its read returns
      // kOk, so a missing group or row keeps the current value.
      string empty = string.Empty;
      ParametersType type = (ParametersType)context.Type;
      if (type == ParametersType.kDlgRoomEdit)
      {
        drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom));
        if (drxPropertyArray != null && DrxPropertyStringList.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditPropRoomSector), drxPropertyArray) == ResultStatus.kOk)
        {
          // The letter is parsed into a local and then assigned. An unrecognised letter therefore
          // sets the range to kRangeA instead of leaving it unchanged.
          RoomAreaRange roomAreaRange = RoomAreaRange.kRangeA;
          DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(empty, ref roomAreaRange);
          this.Range = roomAreaRange;
        }
        drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_1));
        if (drxPropertyArray != null && DrxPropertyStringList.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_1_Usage), drxPropertyArray) == ResultStatus.kOk)
        {
          this.mAreaTypeDIN277_1 = empty;
        }
        drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_2));
        if (drxPropertyArray != null)
        {
          if (DrxPropertyStringList.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_2_Usage), drxPropertyArray) == ResultStatus.kOk)
          {
            this.mUseTypeDIN277_2 = empty;
          }
          if (DrxPropertyStringList.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditProp_DIN277_2_NFADiv), drxPropertyArray) == ResultStatus.kOk)
          {
            this.mNFADivisionDIN277_2 = empty;
            return ResultStatus.kOk;
          }
          return ResultStatus.kOk;
        }
      }
      else if (type == ParametersType.kDlgNFA)
      {
        // The NFA dialog reads back only the sector. The three text rows shown there are not
        // copied into the fields.
        drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup));
        if (drxPropertyArray != null && DrxPropertyStringList.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFASector), drxPropertyArray) == ResultStatus.kOk)
        {
          // Parses straight into the field, so an unrecognised letter resets the range to kRangeA.
          DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(empty, ref this.mRange);
          return ResultStatus.kOk;
        }
      }
      else
      {
        // Default branch: reads the sector and the three text rows through the same guarded
        // pattern. The sector is read as a string list and the others as plain strings, matching
        // how createProperties made them.
        drxPropertyArrayArray.getPropertyArray(ref drxPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup));
        if (drxPropertyArray != null)
        {
          if (DrxPropertyStringList.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentSector), drxPropertyArray) == ResultStatus.kOk)
          {
            DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(empty, ref this.mRange);
          }
          if (DrxPropertyString.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentAreaTypeDIN277_1), drxPropertyArray) == ResultStatus.kOk)
          {
            this.mAreaTypeDIN277_1 = empty;
          }
          if (DrxPropertyString.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentUseTypeDIN277_2), drxPropertyArray) == ResultStatus.kOk)
          {
            this.mUseTypeDIN277_2 = empty;
          }
          if (DrxPropertyString.getPropertyValue(ref empty, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentNFADivisionDIN277_2), drxPropertyArray) == ResultStatus.kOk)
          {
            this.mNFADivisionDIN277_2 = empty;
          }
        }
      }
      return ResultStatus.kOk;
    }

    public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
    {
      // Returns kInvalidInput unless the property has a parent, a grandparent, and a DataGridView
      // on that grandparent. Otherwise it returns kOk without changing any field.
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
      if (propertyModified.Parent.Parent.DataGridView == null)
      {
        return ResultStatus.kInvalidInput;
      }
      string propertyGroupName = this.getPropertyGroupName();
      bool flag = propertyModified.Parent.Name == propertyGroupName;
      return ResultStatus.kOk;
    }

    public ResultStatus importParameter(int parameterType, object parameterValue)
    {
      // Codes 0 to 3 select the sector, area type, use type and NFA division. Any other code
      // changes nothing and still returns kOk. Values go through "as string", so a non-string
      // becomes null; for code 0 that leaves the range at kRangeA.
      if (parameterType == 1)
      {
        this.mAreaTypeDIN277_1 = (parameterValue as string);
      }
      else if (parameterType == 0)
      {
        DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(parameterValue as string, ref this.mRange);
      }
      else if (parameterType == 2)
      {
        this.mUseTypeDIN277_2 = (parameterValue as string);
      }
      else if (parameterType == 3)
      {
        this.mNFADivisionDIN277_2 = (parameterValue as string);
      }
      return ResultStatus.kOk;
    }

    public static ResultStatus convertRangeToString(RoomAreaRange fromRoomRange, ref string toStr)
    {
      // Starts at "a", so kRangeA and any value other than kRangeB or kRangeC map to "a". The
      // method always returns kOk.
      toStr = "a";
      if (fromRoomRange == RoomAreaRange.kRangeB)
      {
        toStr = "b";
      }
      else if (fromRoomRange == RoomAreaRange.kRangeC)
      {
        toStr = "c";
      }
      return ResultStatus.kOk;
    }

    public static ResultStatus convertRangeToRoomAreaRange(string fromStr, ref RoomAreaRange toRoomRange)
    {
      // The result is reset to kRangeA first. Null returns kInvalidInput with kRangeA, and any
      // string other than a, b or c returns kOk with kRangeA. Example: "B" becomes kRangeB, while
      // "bb" or " b" becomes kRangeA.
      toRoomRange = RoomAreaRange.kRangeA;
      if (fromStr == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // ToLower uses the current culture and makes the comparison case-insensitive. Only an exact
      // single-letter match selects a range.
      if (fromStr.ToLower().CompareTo("a") == 0)
      {
        toRoomRange = RoomAreaRange.kRangeA;
      }
      else if (fromStr.ToLower().CompareTo("b") == 0)
      {
        toRoomRange = RoomAreaRange.kRangeB;
      }
      else if (fromStr.ToLower().CompareTo("c") == 0)
      {
        toRoomRange = RoomAreaRange.kRangeC;
      }
      return ResultStatus.kOk;
    }

    protected string getPropertyGroupName()
    {
      return null;
    }
  }
}
