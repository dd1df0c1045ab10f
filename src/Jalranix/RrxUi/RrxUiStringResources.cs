/*
 * Maps a fixed set of UI text identifiers to localized strings and caches them. The enum gives
 * each text a slot index, and the constructor fills a parallel array of resource-key strings at
 * those slots. One shared static instance holds those keys, a cache array of the same length and a
 * resource manager for the kBaseUi module. getString reads a cache slot and, when it is null or
 * empty, looks the key up through the resource manager and stores the result. resetStrings swaps
 * in a newly obtained manager and an empty cache, so texts load again on their next use.
 */
using System;

using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Contains methods required for a localized application. This class loads and stores globally accessible strings within a static member array. It contains the string member “mStringResources” in which the strings are stored. The second member “mStringKeys” is an array containing the keys for dynamically loading the respective string from resource using the key.
  /// </summary>
  public class RrxUiStringResources : IDisposable
  {
    /// <summary>
    /// Each member's integer value is used directly as an index into both arrays of the shared
    /// instance, so the member order defines the array layout. Adding a text means adding a member
    /// before kSize and a matching SetValue call in the constructor. Without that call the key slot
    /// stays null and getString returns null for the new member.
    /// </summary>
    public enum EStrings
    {
      /// <summary>
      /// Setting this to -1 makes the first real member 0, so the real members run 0, 1, 2 and so
      /// on up to kSize - 1. kInvalid itself is not a valid index: passing it to getString makes
      /// Array.GetValue throw an IndexOutOfRangeException.
      /// </summary>
      kInvalid = -1,
      kRangeType_PropGroup,
      kRangeType_PropName,
      kRangeType_PropCalculateWall,
      kRangeType_PropCalculateFloor,
      kRangeType_PropCalculateCeiling,
      kRangeType_PropCalculateRoomCircumference,
      kRangeType_PropCalculateFurnitureObjects,
      kRangeType_DefaultDictionaryItemName,
      kCalculationType_PropGroupStandard,
      kCalculationType_PropGroupSelection,
      kCalculationType_Standard,
      kCalculationType_RoomNumber,
      kCalculationType_RoomGroupNumber,
      kCalculationType_PropSelection,
      kCalculationType_PropSelectionButton,
      kCalculationType_PropGroupRange,
      kCalculationType_PropGroupOutput,
      kCalculationType_PropGroupExportToSchedule,
      kCalculationType_PropRange,
      kCalculationType_PropOutput,
      kCalculationType_PropOutputType,
      kCalculationType_PropOutputTypeExcel,
      kCalculationType_PropOutputTypeCSV,
      kCalculationType_PropOutputTypeQTO,
      kCalculationType_PropOutputIncludeSketch,
      kCalculationType_PropDetailLevel,
      kCalculationType_PropDetailLevelMedium,
      kCalculationType_PropDetailLevelFine,
      kCalculationType_PropComputationHeight,
      kCalculationType_PropComputationHeightByLevel,
      kCalculationType_PropComputationHeightByFloor,
      kCalculationType_PropConsideredHeightWidth,
      kCalculationType_PropConsideredHeightWidthHeightWidth,
      kCalculationType_PropConsideredHeightWidthRoughHeightWidth,
      kCalculationType_PropConsiderMaterials,
      kCalculationType_PropConsiderMaterialsAllMaterials,
      kCalculationType_PropConsiderMaterialsFinishMaterials,
      kCalculationType_DefaultDictionaryItemName,
      kCalculationType_PropTopCeilingFactor,
      kCalculationType_PropExportToSchedule,
      kCalculationType_PropExportToScheduleWall,
      kCalculationType_PropExportToScheduleFloor,
      kCalculationType_PropExportToScheduleCeiling,
      kCalculationType_PropExportToScheduleRoomCircumference,
      kCalculationType_PropExportToScheduleFurnitureObjects,
      kCalculationType_PropExportToScheduleAllRoomQuantities,
      kMaterialType_PropGroupWall,
      kMaterialType_PropSource,
      kMaterialType_PropMaterials,
      kMaterialType_PropMaterialsButton,
      kMaterialType_PropGroupFloor,
      kMaterialType_PropGroupCeiling,
      kMaterialType_PropGroupRoomCircumference,
      kMaterialType_DefaultDictionaryItemName,
      kRoomMaterial_PropGroup,
      kRoomMaterial_PropRoomName,
      kRoomMaterial_PropRoomNumber,
      kRoomMaterial_PropRoomLevel,
      kRoomMaterial_PropRoomPhase,
      kRoomMaterial_PropMaterialTypeName,
      kRoomMaterial_PropSelected,
      kRoomGroupSelection_PropGroup,
      kRoomGroupSelection_PropSelected,
      kRoomGroupSelection_PropNumber,
      kRoomGroupSelection_PropDescription,
      kRoomGroupSelection_PropLevel,
      kCalculationOptions_PropGroup,
      kCalculationOptions_PropWallArea,
      kCalculationOptions_PropWallMinArea,
      kCalculationOptions_PropFloorSlabArea,
      kCalculationOptions_PropFloorSlabMinArea,
      kCalculationOptions_PropStandard,
      kMaterialSource_Custom,
      kMaterialSource_ByElement,
      kRoomSurfaceType_Wall,
      kRoomSurfaceType_Floor,
      kRoomSurfaceType_Ceiling,
      kRoomSurfaceType_RoomCircumference,
      kRoomSurfaceType_FurnitureObjects,
      kRoomSurfaceType_DoorThreshold,
      kRoomSurfaceTypeShort_Wall,
      kRoomSurfaceTypeShort_Floor,
      kRoomSurfaceTypeShort_Ceiling,
      kRoomSurfaceTypeShort_RoomCircumference,
      kRoomSurfaceTypeShort_FurnitureObjects,
      kRoomSurfaceTypeShort_DoorThreshold,
      kWallSurface_PropGroup,
      kFloorSurface_PropGroup,
      kWallSurface_PropDescription,
      kFloorSurface_PropFloorArea,
      kSurface_PropMaterials,
      kSurface_PropEdit,
      kSurface_PropEditText,
      kSurface_PropEditToolTip,
      kSurface_PropArea,
      kSurface_PropIgnore,
      kSurface_Face,
      kWallSurface_PropHeight,
      kFloorSurface_PropThresholdArea,
      kCircumferenceSurface_PropGroup,
      kCircumferenceSurface_PropLength,
      kFurnitureSurface_PropGroup,
      kSurface_PropId,
      kSurface_PropType,
      kSurfaceType_Automatic,
      kSurfaceType_ByObject,
      kSurfaceType_Numerical,
      kSurfaceType_Shared,
      kSurfaceType_Hidden,
      kSurfaceSubarea_PropGroup,
      kSurfaceSubarea_PropNumber,
      kSurfaceSubarea_PropName,
      kSurfaceSubarea_PropMaterials,
      kSurfaceSubarea_PropSign,
      kSurfaceSubarea_PropArea,
      kSurfaceSubarea_PropCalculationVOB,
      kSurfaceSubarea_PropID,
      kSurfaceSubarea_PropType,
      kSurfaceSubarea_PropIgnore,
      kSurfaceSubarea_Comments,
      kSurfaceSubarea_Notes,
      kSurfaceWallSubarea_PropRoomID,
      kSurfaceWallSubarea_PropRoomID_None,
      kSurfaceWallSubarea_PropLengthWidth,
      kSurfaceWallSubarea_PropHeight,
      kSurfaceWallSubarea_PropRise,
      kSurfaceWallSubarea_PropInnerReveals,
      kSurfaceFloorSlabSubarea_PropWidth,
      kSurfaceFloorSlabSubarea_PropDepth,
      kSurfaceFloorSlabSubarea_PropDiameter,
      kStr_RoomBook,
      kRoomCircumferenceMainLength,
      kStandard_PropInternational,
      kStandard_PropDeu,
      kQuantityCategory_MainArea,
      kQuantityCategory_Subarea,
      kRoomSurfaceTypeCategory_Construction,
      kRoomSurfaceTypeCategory_RoomCircumference,
      kRoomSurfaceTypeCategory_FurnitureObjects,
      kRoomSurfaceTypeCategory_AllRoomsQuantities,
      kMeasurements_Positive,
      kMeasurements_Negative,
      kFurnitureType_Casework,
      kFurnitureType_ElectricalEquipment,
      kFurnitureType_ElectricalFixtures,
      kFurnitureType_Entourage,
      kFurnitureType_Furniture,
      kFurnitureType_FurnitureSystems,
      kFurnitureType_LightningFixtures,
      kFurnitureType_MechanicalEquipment,
      kFurnitureType_Parking,
      kFurnitureType_Planting,
      kFurnitureType_PlumbingFixtures,
      kFurnitureType_Site,
      kFurnitureType_SpecialityEquipment,
      /// <summary>
      /// Because numbering starts at 0 after kInvalid, kSize equals the count of real members,
      /// which is 155 here (kRangeType_PropGroup is 0 and kFurnitureType_SpecialityEquipment is
      /// 154). It sizes both arrays, so it must stay last, and it is itself out of range as a
      /// getString argument.
      /// </summary>
      kSize
    }

    /// <summary>
    /// Resource-key text per enum slot, filled once in the constructor and never replaced,
    /// including by resetStrings. A slot left unset holds null, which getString treats as "no
    /// string".
    /// </summary>
    Array mStringKeys;
    /// <summary>
    /// Cache of looked-up texts, indexed like mStringKeys. It starts with every slot null, so each
    /// text is fetched lazily on its first getString call, and resetStrings replaces it with a new
    /// all-null array.
    /// </summary>
    Array mStringResources; // stores strings from resource file for multilanguage support
    /// <summary>
    /// Source of the localized texts, queried by key in getString. It is replaced by resetStrings,
    /// and when it is null getString returns null for any text not yet cached.
    /// </summary>
    RrxResourceManager mResourceManager;

    /// <summary>
    /// Builds a complete key table and an empty cache. The static methods use only the mInstance
    /// created below, so other instances built through this public constructor have no effect on
    /// what getString returns.
    /// </summary>
    public RrxUiStringResources()
    {
      // The manager is obtained for the kBaseUi module, so every key set below must exist in that
      // module's resources for getString to return text.
      mResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
      // Both arrays are created with length kSize (155) and element type String, giving valid
      // indexes 0 through 154. String elements start as null, which is what marks a slot as unset
      // or not yet loaded.
      mStringKeys = Array.CreateInstance(typeof(String), (int)EStrings.kSize);
      mStringResources = Array.CreateInstance(typeof(String), (int)EStrings.kSize);

      // Each call stores a key string at the slot given by the enum cast to int. Only the slot
      // matters, not the textual order of these calls, so grouping them differently from the enum
      // declaration has no effect. The key text is independent of the member name, so renaming a
      // member does not change which resource is fetched.
      mStringKeys.SetValue("RangeType_PropGroup", (int)EStrings.kRangeType_PropGroup);
      mStringKeys.SetValue("RangeType_PropName", (int)EStrings.kRangeType_PropName);
      mStringKeys.SetValue("RangeType_PropCalculateWall", (int)EStrings.kRangeType_PropCalculateWall);
      mStringKeys.SetValue("RangeType_PropCalculateFloor", (int)EStrings.kRangeType_PropCalculateFloor);
      mStringKeys.SetValue("RangeType_PropCalculateCeiling", (int)EStrings.kRangeType_PropCalculateCeiling);
      mStringKeys.SetValue("RangeType_PropCalculateRoomCircumference", (int)EStrings.kRangeType_PropCalculateRoomCircumference);
      mStringKeys.SetValue("RangeType_PropCalculateFurnitureObjects", (int)EStrings.kRangeType_PropCalculateFurnitureObjects);
      mStringKeys.SetValue("RangeType_DefaultDictionaryItemName", (int)EStrings.kRangeType_DefaultDictionaryItemName);

      mStringKeys.SetValue("CalculationType_PropGroupStandard", (int)EStrings.kCalculationType_PropGroupStandard);
      mStringKeys.SetValue("CalculationType_Standard", (int)EStrings.kCalculationType_Standard);

      mStringKeys.SetValue("CalculationType_PropGroupSelection", (int)EStrings.kCalculationType_PropGroupSelection);
      mStringKeys.SetValue("CalculationType_RoomNumber", (int)EStrings.kCalculationType_RoomNumber);
      mStringKeys.SetValue("CalculationType_RoomGroupNumber", (int)EStrings.kCalculationType_RoomGroupNumber);
      mStringKeys.SetValue("CalculationType_PropSelection", (int)EStrings.kCalculationType_PropSelection);
      mStringKeys.SetValue("CalculationType_PropSelectionButton", (int)EStrings.kCalculationType_PropSelectionButton);

      mStringKeys.SetValue("CalculationType_PropGroupRange", (int)EStrings.kCalculationType_PropGroupRange);
      mStringKeys.SetValue("CalculationType_PropGroupOutput", (int)EStrings.kCalculationType_PropGroupOutput);
      mStringKeys.SetValue("CalculationType_PropGroupExportToSchedule", (int)EStrings.kCalculationType_PropGroupExportToSchedule);
      mStringKeys.SetValue("CalculationType_PropRange", (int)EStrings.kCalculationType_PropRange);
      mStringKeys.SetValue("CalculationType_PropOutput", (int)EStrings.kCalculationType_PropOutput);
      mStringKeys.SetValue("CalculationType_PropOutputType", (int)EStrings.kCalculationType_PropOutputType);
      mStringKeys.SetValue("CalculationType_PropOutputTypeExcel", (int)EStrings.kCalculationType_PropOutputTypeExcel);
      mStringKeys.SetValue("CalculationType_PropOutputTypeCSV", (int)EStrings.kCalculationType_PropOutputTypeCSV);
      mStringKeys.SetValue("CalculationType_PropOutputTypeQTO", (int)EStrings.kCalculationType_PropOutputTypeQTO);
      mStringKeys.SetValue("CalculationType_PropOutputIncludeSketch", (int)EStrings.kCalculationType_PropOutputIncludeSketch);

      mStringKeys.SetValue("CalculationType_PropDetailLevel", (int)EStrings.kCalculationType_PropDetailLevel);
      mStringKeys.SetValue("CalculationType_PropDetailLevelMedium", (int)EStrings.kCalculationType_PropDetailLevelMedium);
      mStringKeys.SetValue("CalculationType_PropDetailLevelFine", (int)EStrings.kCalculationType_PropDetailLevelFine);

      mStringKeys.SetValue("CalculationType_PropComputationHeight", (int)EStrings.kCalculationType_PropComputationHeight);
      mStringKeys.SetValue("CalculationType_PropComputationHeightByLevel", (int)EStrings.kCalculationType_PropComputationHeightByLevel);
      mStringKeys.SetValue("CalculationType_PropComputationHeightByFloor", (int)EStrings.kCalculationType_PropComputationHeightByFloor);

      mStringKeys.SetValue("CalculationType_PropTopCeilingFactor", (int)EStrings.kCalculationType_PropTopCeilingFactor);

      mStringKeys.SetValue("CalculationType_PropExportToSchedule", (int)EStrings.kCalculationType_PropExportToSchedule);
      mStringKeys.SetValue("CalculationType_PropExportToScheduleWall", (int)EStrings.kCalculationType_PropExportToScheduleWall);
      mStringKeys.SetValue("CalculationType_PropExportToScheduleFloor", (int)EStrings.kCalculationType_PropExportToScheduleFloor);
      mStringKeys.SetValue("CalculationType_PropExportToScheduleCeiling", (int)EStrings.kCalculationType_PropExportToScheduleCeiling);
      mStringKeys.SetValue("CalculationType_PropExportToScheduleRoomCircumference", (int)EStrings.kCalculationType_PropExportToScheduleRoomCircumference);
      mStringKeys.SetValue("CalculationType_PropExportToScheduleFurnitureObjects", (int)EStrings.kCalculationType_PropExportToScheduleFurnitureObjects);
      mStringKeys.SetValue("CalculationType_PropExportToScheduleAllRoomQuantities", (int)EStrings.kCalculationType_PropExportToScheduleAllRoomQuantities);

      mStringKeys.SetValue("CalculationType_PropConsideredHeightWidth", (int)EStrings.kCalculationType_PropConsideredHeightWidth);
      mStringKeys.SetValue("CalculationType_PropConsideredHeightWidthHeightWidth", (int)EStrings.kCalculationType_PropConsideredHeightWidthHeightWidth);
      mStringKeys.SetValue("CalculationType_PropConsideredHeightWidthRoughHeightWidth", (int)EStrings.kCalculationType_PropConsideredHeightWidthRoughHeightWidth);

      mStringKeys.SetValue("CalculationType_PropConsiderMaterials", (int)EStrings.kCalculationType_PropConsiderMaterials);
      mStringKeys.SetValue("CalculationType_PropConsiderMaterialsAllMaterials", (int)EStrings.kCalculationType_PropConsiderMaterialsAllMaterials);
      mStringKeys.SetValue("CalculationType_PropConsiderMaterialsFinishMaterials", (int)EStrings.kCalculationType_PropConsiderMaterialsFinishMaterials);

      mStringKeys.SetValue("CalculationType_DefaultDictionaryItemName", (int)EStrings.kCalculationType_DefaultDictionaryItemName);

      mStringKeys.SetValue("MaterialType_PropGroupWall", (int)EStrings.kMaterialType_PropGroupWall);
      mStringKeys.SetValue("MaterialType_PropSource", (int)EStrings.kMaterialType_PropSource);
      mStringKeys.SetValue("MaterialType_PropMaterials", (int)EStrings.kMaterialType_PropMaterials);
      mStringKeys.SetValue("MaterialType_PropMaterialsButton", (int)EStrings.kMaterialType_PropMaterialsButton);
      mStringKeys.SetValue("MaterialType_PropGroupFloor", (int)EStrings.kMaterialType_PropGroupFloor);
      mStringKeys.SetValue("MaterialType_PropGroupCeiling", (int)EStrings.kMaterialType_PropGroupCeiling);
      mStringKeys.SetValue("MaterialType_PropGroupRoomCircumference", (int)EStrings.kMaterialType_PropGroupRoomCircumference);
      mStringKeys.SetValue("MaterialType_DefaultDictionaryItemName", (int)EStrings.kMaterialType_DefaultDictionaryItemName);

      mStringKeys.SetValue("RoomMaterial_PropGroup", (int)EStrings.kRoomMaterial_PropGroup);
      mStringKeys.SetValue("RoomMaterial_PropRoomName", (int)EStrings.kRoomMaterial_PropRoomName);
      mStringKeys.SetValue("RoomMaterial_PropRoomNumber", (int)EStrings.kRoomMaterial_PropRoomNumber);
      mStringKeys.SetValue("RoomMaterial_PropRoomLevel", (int)EStrings.kRoomMaterial_PropRoomLevel);
      mStringKeys.SetValue("RoomMaterial_PropRoomPhase", (int)EStrings.kRoomMaterial_PropRoomPhase);
      mStringKeys.SetValue("RoomMaterial_PropMaterialTypeName", (int)EStrings.kRoomMaterial_PropMaterialTypeName);
      mStringKeys.SetValue("RoomMaterial_PropSelected", (int)EStrings.kRoomMaterial_PropSelected);

      mStringKeys.SetValue("RoomGroupSelection_PropGroup", (int)EStrings.kRoomGroupSelection_PropGroup);
      mStringKeys.SetValue("RoomGroupSelection_PropSelected", (int)EStrings.kRoomGroupSelection_PropSelected);
      mStringKeys.SetValue("RoomGroupSelection_PropNumber", (int)EStrings.kRoomGroupSelection_PropNumber);
      mStringKeys.SetValue("RoomGroupSelection_PropDescription", (int)EStrings.kRoomGroupSelection_PropDescription);
      mStringKeys.SetValue("RoomGroupSelection_PropLevel", (int)EStrings.kRoomGroupSelection_PropLevel);

      mStringKeys.SetValue("CalculationOptions_PropGroup", (int)EStrings.kCalculationOptions_PropGroup);
      mStringKeys.SetValue("CalculationOptions_PropWallArea", (int)EStrings.kCalculationOptions_PropWallArea);
      mStringKeys.SetValue("CalculationOptions_PropWallMinArea", (int)EStrings.kCalculationOptions_PropWallMinArea);
      mStringKeys.SetValue("CalculationOptions_PropFloorSlabArea", (int)EStrings.kCalculationOptions_PropFloorSlabArea);
      mStringKeys.SetValue("CalculationOptions_PropFloorSlabMinArea", (int)EStrings.kCalculationOptions_PropFloorSlabMinArea);
      mStringKeys.SetValue("CalculationOptions_PropStandard", (int)EStrings.kCalculationOptions_PropStandard);

      mStringKeys.SetValue("MaterialSource_Custom", (int)EStrings.kMaterialSource_Custom);
      mStringKeys.SetValue("MaterialSource_ByElement", (int)EStrings.kMaterialSource_ByElement);

      mStringKeys.SetValue("RoomSurfaceType_Wall", (int)EStrings.kRoomSurfaceType_Wall);
      mStringKeys.SetValue("RoomSurfaceType_Floor", (int)EStrings.kRoomSurfaceType_Floor);
      mStringKeys.SetValue("RoomSurfaceType_Ceiling", (int)EStrings.kRoomSurfaceType_Ceiling);
      mStringKeys.SetValue("RoomSurfaceType_RoomCircumference", (int)EStrings.kRoomSurfaceType_RoomCircumference);
      mStringKeys.SetValue("RoomSurfaceType_FurnitureObjects", (int)EStrings.kRoomSurfaceType_FurnitureObjects);
      mStringKeys.SetValue("RoomSurfaceType_DoorThreshold", (int)EStrings.kRoomSurfaceType_DoorThreshold);
      mStringKeys.SetValue("RoomSurfaceTypeShort_Wall", (int)EStrings.kRoomSurfaceTypeShort_Wall);
      mStringKeys.SetValue("RoomSurfaceTypeShort_Floor", (int)EStrings.kRoomSurfaceTypeShort_Floor);
      mStringKeys.SetValue("RoomSurfaceTypeShort_Ceiling", (int)EStrings.kRoomSurfaceTypeShort_Ceiling);
      mStringKeys.SetValue("RoomSurfaceTypeShort_RoomCircumference", (int)EStrings.kRoomSurfaceTypeShort_RoomCircumference);
      mStringKeys.SetValue("RoomSurfaceTypeShort_FurnitureObjects", (int)EStrings.kRoomSurfaceTypeShort_FurnitureObjects);
      mStringKeys.SetValue("RoomSurfaceTypeShort_DoorThreshold", (int)EStrings.kRoomSurfaceTypeShort_DoorThreshold);

      mStringKeys.SetValue("WallSurface_PropGroup", (int)EStrings.kWallSurface_PropGroup);
      mStringKeys.SetValue("FloorSurface_PropGroup", (int)EStrings.kFloorSurface_PropGroup);

      mStringKeys.SetValue("WallSurface_PropDescription", (int)EStrings.kWallSurface_PropDescription);
      mStringKeys.SetValue("FloorSurface_PropFloorArea", (int)EStrings.kFloorSurface_PropFloorArea);
      mStringKeys.SetValue("Surface_PropMaterials", (int)EStrings.kSurface_PropMaterials);
      mStringKeys.SetValue("Surface_PropEdit", (int)EStrings.kSurface_PropEdit);
      mStringKeys.SetValue("Surface_PropEditText", (int)EStrings.kSurface_PropEditText);
      mStringKeys.SetValue("Surface_PropEditToolTip", (int)EStrings.kSurface_PropEditToolTip);
      mStringKeys.SetValue("Surface_PropArea", (int)EStrings.kSurface_PropArea);
      mStringKeys.SetValue("Surface_PropIgnore", (int)EStrings.kSurface_PropIgnore);
      mStringKeys.SetValue("Surface_Face", (int)EStrings.kSurface_Face);
      mStringKeys.SetValue("WallSurface_PropHeight", (int)EStrings.kWallSurface_PropHeight);
      mStringKeys.SetValue("FloorSurface_PropThresholdArea", (int)EStrings.kFloorSurface_PropThresholdArea);

      mStringKeys.SetValue("CircumferenceSurface_PropGroup", (int)EStrings.kCircumferenceSurface_PropGroup);
      mStringKeys.SetValue("CircumferenceSurface_PropLength", (int)EStrings.kCircumferenceSurface_PropLength);

      mStringKeys.SetValue("FurnitureSurface_PropGroup", (int)EStrings.kFurnitureSurface_PropGroup);

      mStringKeys.SetValue("Surface_PropId", (int)EStrings.kSurface_PropId);
      mStringKeys.SetValue("Surface_PropType", (int)EStrings.kSurface_PropType);
      mStringKeys.SetValue("SurfaceType_Automatic", (int)EStrings.kSurfaceType_Automatic);
      mStringKeys.SetValue("SurfaceType_ByObject", (int)EStrings.kSurfaceType_ByObject);
      mStringKeys.SetValue("SurfaceType_Numerical", (int)EStrings.kSurfaceType_Numerical);
      mStringKeys.SetValue("SurfaceType_Shared", (int)EStrings.kSurfaceType_Shared);
      mStringKeys.SetValue("SurfaceType_Hidden", (int)EStrings.kSurfaceType_Hidden);
      mStringKeys.SetValue("SurfaceSubarea_PropGroup", (int)EStrings.kSurfaceSubarea_PropGroup);
      mStringKeys.SetValue("SurfaceSubarea_PropNumber", (int)EStrings.kSurfaceSubarea_PropNumber);
      mStringKeys.SetValue("SurfaceSubarea_PropName", (int)EStrings.kSurfaceSubarea_PropName);
      mStringKeys.SetValue("SurfaceSubarea_PropMaterials", (int)EStrings.kSurfaceSubarea_PropMaterials);
      mStringKeys.SetValue("SurfaceSubarea_PropSign", (int)EStrings.kSurfaceSubarea_PropSign);
      mStringKeys.SetValue("SurfaceSubarea_PropArea", (int)EStrings.kSurfaceSubarea_PropArea);
      mStringKeys.SetValue("SurfaceSubarea_PropCalculationVOB", (int)EStrings.kSurfaceSubarea_PropCalculationVOB);
      mStringKeys.SetValue("SurfaceSubarea_PropID", (int)EStrings.kSurfaceSubarea_PropID);
      mStringKeys.SetValue("SurfaceSubarea_PropType", (int)EStrings.kSurfaceSubarea_PropType);
      mStringKeys.SetValue("SurfaceSubarea_PropIgnore", (int)EStrings.kSurfaceSubarea_PropIgnore);
      mStringKeys.SetValue("SurfaceSubarea_Comments", (int)EStrings.kSurfaceSubarea_Comments);
      mStringKeys.SetValue("SurfaceSubarea_Notes", (int)EStrings.kSurfaceSubarea_Notes);

      mStringKeys.SetValue("SurfaceWallSubarea_PropRoomID", (int)EStrings.kSurfaceWallSubarea_PropRoomID);
      mStringKeys.SetValue("SurfaceWallSubarea_PropRoomID_None", (int)EStrings.kSurfaceWallSubarea_PropRoomID_None);
      mStringKeys.SetValue("SurfaceWallSubarea_PropLengthWidth", (int)EStrings.kSurfaceWallSubarea_PropLengthWidth);
      mStringKeys.SetValue("SurfaceWallSubarea_PropHeight", (int)EStrings.kSurfaceWallSubarea_PropHeight);
      mStringKeys.SetValue("SurfaceWallSubarea_PropRise", (int)EStrings.kSurfaceWallSubarea_PropRise);
      mStringKeys.SetValue("SurfaceWallSubarea_PropInnerReveals", (int)EStrings.kSurfaceWallSubarea_PropInnerReveals);

      mStringKeys.SetValue("SurfaceFloorSlabSubarea_PropWidth", (int)EStrings.kSurfaceFloorSlabSubarea_PropWidth);
      mStringKeys.SetValue("SurfaceFloorSlabSubarea_PropDepth", (int)EStrings.kSurfaceFloorSlabSubarea_PropDepth);
      mStringKeys.SetValue("SurfaceFloorSlabSubarea_PropDiameter", (int)EStrings.kSurfaceFloorSlabSubarea_PropDiameter);

      mStringKeys.SetValue("Str_RoomBook", (int)EStrings.kStr_RoomBook);
      mStringKeys.SetValue("RoomCircumferenceMainLength", (int)EStrings.kRoomCircumferenceMainLength);

      mStringKeys.SetValue("Standard_PropInternational", (int)EStrings.kStandard_PropInternational);
      mStringKeys.SetValue("Standard_PropDeu", (int)EStrings.kStandard_PropDeu);

      // Here the key text differs from the member name: kQuantityCategory_MainArea and
      // kQuantityCategory_Subarea read the resources "SurfaceType_MainArea" and
      // "SurfaceType_Subarea". Renaming either string changes which resource entry is looked up.
      mStringKeys.SetValue("SurfaceType_MainArea", (int)EStrings.kQuantityCategory_MainArea);
      mStringKeys.SetValue("SurfaceType_Subarea", (int)EStrings.kQuantityCategory_Subarea);

      // These four category keys also use names unlike their enum members, for example
      // "SurfaceTypeCategory_Furnishing" for kRoomSurfaceTypeCategory_FurnitureObjects. The
      // resources are found by these strings, not by the member names.
      mStringKeys.SetValue("SurfaceTypeCategory_Construction", (int)EStrings.kRoomSurfaceTypeCategory_Construction);
      mStringKeys.SetValue("SurfaceTypeCategory_Circumference", (int)EStrings.kRoomSurfaceTypeCategory_RoomCircumference);
      mStringKeys.SetValue("SurfaceTypeCategory_Furnishing", (int)EStrings.kRoomSurfaceTypeCategory_FurnitureObjects);
      mStringKeys.SetValue("SurfaceTypeCategory_AllRooms", (int)EStrings.kRoomSurfaceTypeCategory_AllRoomsQuantities);

      mStringKeys.SetValue("Measurements_Positive", (int)EStrings.kMeasurements_Positive);
      mStringKeys.SetValue("Measurements_Negative", (int)EStrings.kMeasurements_Negative);

      mStringKeys.SetValue("FurnitureType_Casework", (int)EStrings.kFurnitureType_Casework);
      mStringKeys.SetValue("FurnitureType_ElectricalEquipment", (int)EStrings.kFurnitureType_ElectricalEquipment);
      mStringKeys.SetValue("FurnitureType_ElectricalFixtures", (int)EStrings.kFurnitureType_ElectricalFixtures);
      mStringKeys.SetValue("FurnitureType_Entourage", (int)EStrings.kFurnitureType_Entourage);
      mStringKeys.SetValue("FurnitureType_Furniture", (int)EStrings.kFurnitureType_Furniture);
      mStringKeys.SetValue("FurnitureType_FurnitureSystems", (int)EStrings.kFurnitureType_FurnitureSystems);
      // The member kFurnitureType_LightningFixtures is stored under the key
      // "FurnitureType_LightingFixtures", so the resource entry must carry this key spelling.
      mStringKeys.SetValue("FurnitureType_LightingFixtures", (int)EStrings.kFurnitureType_LightningFixtures);
      mStringKeys.SetValue("FurnitureType_MechanicalEquipment", (int)EStrings.kFurnitureType_MechanicalEquipment);
      mStringKeys.SetValue("FurnitureType_Parking", (int)EStrings.kFurnitureType_Parking);
      mStringKeys.SetValue("FurnitureType_Planting", (int)EStrings.kFurnitureType_Planting);
      mStringKeys.SetValue("FurnitureType_PlumbingFixtures", (int)EStrings.kFurnitureType_PlumbingFixtures);
      mStringKeys.SetValue("FurnitureType_Site", (int)EStrings.kFurnitureType_Site);
      mStringKeys.SetValue("FurnitureType_SpecialityEquipment", (int)EStrings.kFurnitureType_SpecialityEquipment);
    }

    /// <summary>
    /// Returns the localized string for the given key.
    /// Please call resetStrings when any language setting changes.
    /// </summary>
    public static string getString(EStrings key)
    {
      // Reads the cache slot for the requested member. The "as String" cast yields null for an
      // unloaded slot. For example, for kRangeType_PropName the cast gives index 1, and on the
      // first call slot 1 is null.
      String resource = mInstance.mStringResources.GetValue((int)key) as String;
      // An empty string counts as not loaded, just like null. A resource whose value is empty is
      // therefore stored but fetched again from the manager on every call.
      if (String.IsNullOrEmpty(resource))
      {
        // With no manager, nothing is fetched and nothing is cached. The slot stays unloaded, so a
        // later call after resetStrings can still fill it.
        if (null == mInstance.mResourceManager)
          return null;

        // Slot 1 in the example yields "RangeType_PropName". A member whose slot was never
        // assigned in the constructor returns null here, before the manager is consulted.
        String resKey = mInstance.mStringKeys.GetValue((int)key) as String;
        if (null == resKey)
          return null;

        // The lookup goes through the module-specific manager. Which language it returns is
        // decided by that manager, which is why a language change needs resetStrings to obtain a
        // new one.
        resource = mInstance.mResourceManager.getString(resKey);
        // A missing resource is not cached, so each later call for the same member repeats the
        // lookup until it succeeds.
        if (null == resource)
          return null;

        // Stores the fetched text in the slot. In the example, slot 1 now holds the text, and
        // further calls return it at once without touching the manager until resetStrings clears
        // the cache.
        mInstance.mStringResources.SetValue(resource, (int)key);
      }

      // Either the cached text or the value just fetched. The null exits above mean callers must
      // handle null for a missing manager, key or resource.
      return resource;
    }

    /// <summary>
    /// Makes later getString calls reload texts, for example after a language change. The key table
    /// is kept because keys do not depend on language. Only the manager and the cache are replaced.
    /// </summary>
    public static void resetStrings()
    {
      mInstance.mResourceManager = null;
      // A new manager is requested from the provider for the same kBaseUi module, so lookups made
      // after this point go through it rather than the one captured at construction.
      mInstance.mResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

      mInstance.mStringResources = null;
      // The new cache has the same length kSize and all-null slots. Every text, including ones
      // read before, is fetched again on its next getString call, for example slot 1 for
      // kRangeType_PropName.
      mInstance.mStringResources = Array.CreateInstance(typeof(String), (int)EStrings.kSize);
    }

    /// <summary>
    /// The single shared instance that both static methods dereference. It is built by the type's
    /// static initialization before getString or resetStrings first reads it, so its constructor
    /// runs at most once and fills the key table then.
    /// </summary>
    private static RrxUiStringResources mInstance = new RrxUiStringResources();

    #region IDisposable Support
    /// <summary>
    /// The body is empty, so disposing releases nothing whether disposing is true or false. A
    /// derived class can override this to free its own resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }
    #endregion

    /// <summary>
    /// Disposing an instance leaves the cache, keys and manager in place, so getString keeps
    /// working even if mInstance itself is disposed.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Tells the garbage collector to skip finalization for this object, following the usual
      // dispose pattern; nothing else is done here.
      GC.SuppressFinalize(this);
    }

  }
}
