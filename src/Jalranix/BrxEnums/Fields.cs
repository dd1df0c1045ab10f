/*
 * Gives every schedule field of the building-part data a fixed integer, grouped by the Begin and
 * End markers into walls, curtain elements, floors, ceilings, roofs, stairs, ramps, railings,
 * foundations and more. A member's identity is its number, not its position, so groups are listed
 * in one order while their numbers interleave, and a gap inside one group is often taken by a
 * member of another. Below kSize the numbers reach 471, one short of kSize at 472, and a separate
 * block sits at 700 to 714, past the 473 to 534 range of GeneralFields. kFirst and the first
 * option field share 0, and no other two names share a value.
 */
using System.Runtime.CompilerServices;

namespace Jalranix.BrxEnums
{
  /// <summary>
  /// Values are fixed numbers, not positions, so the groups below are out of numeric order and new
  /// entries must take an unused number rather than the next value in the list. The numbers below
  /// kSize are all taken, so the later entries stand in one block after kSize, from 700 up, clear
  /// of GeneralFields (473 up). The fields manager holds definitions only for numbers below kSize,
  /// so these get none: a quantity configuration that lists one drops it once all data is
  /// registered, and a data object creates fields only for defined entries.
  /// </summary>
  public enum Fields
  {
    /// <summary>
    /// kInvalid is the only negative member, so any declared name with a value below kFirst (0) is
    /// this one.
    /// </summary>
    kInvalid = -1,
    /// <summary>
    /// kFirst shares 0 with kBbiDeuOptionsWallIgnoreByAreaEnabled below. C# permits this, but
    /// turning 0 back into a name, as ToString or Enum.GetName do, may give either name, so compare
    /// values rather than names.
    /// </summary>
    kFirst = 0,
    /// Begin BbiDeuOptions
    kBbiDeuOptionsWallIgnoreByAreaEnabled = 0,
    /// <summary>
    /// The wall option fields run 0 to 3, while the matching floor option fields further down run
    /// 187 to 190, so one group can be split across distant numbers.
    /// </summary>
    kBbiDeuOptionsWallIgnoreByAreaMaxValue = 1,
    kBbiDeuOptionsWallIgnoreByVolumeEnabled = 2,
    kBbiDeuOptionsWallIgnoreByVolumeMaxValue = 3,

    kBbiDeuOptionsFloorIgnoreByAreaEnabled = 187,
    kBbiDeuOptionsFloorIgnoreByAreaMaxValue = 188,
    kBbiDeuOptionsFloorIgnoreByVolumeEnabled = 189,
    kBbiDeuOptionsFloorIgnoreByVolumeMaxValue = 190,
    /// End BbiDeuOptions

    /// Begin BbiBuildingPartsScheduleWall
    kBbiWallName = 4,
    kBbiWallLayers = 5,
    /// <summary>
    /// kBbiWallQuantityId, listed here with the wall fields, is 28, which comes after the whole
    /// subarea run 14 to 27. List order inside a group says nothing about numeric order.
    /// </summary>
    kBbiWallHostQuantityId = 6,
    kBbiWallQuantityId = 28,

    // Begin BbiBuildingPartsScheduleWallLayer
    kBbiWallLayerMaterial = 7,
    kBbiWallLayerSubareas = 8,
    kBbiWallLayerArea = 9,
    kBbiWallLayerVolume = 10,
    /// <summary>
    /// The _NotUsed suffix does not free 11. The member still holds it, and a new member given 11
    /// would make both names the same value.
    /// </summary>
    kBbiWallLayerQuantityId_NotUsed = 11,
    kBbiWallLayerIgnore = 12,
    kBbiWallLayerQuantityType = 13,
    /// <summary>
    /// The reveal fields take 94 and 95, far from the layer's other numbers 7 to 13. The matching
    /// subarea reveals sit at 96 and 97.
    /// </summary>
    kBbiWallLayerInnerReveals = 94,
    kBbiWallLayerOuterReveals = 95,
    /// <summary>
    /// UNUSED_ is part of the name, and like every such member this one keeps its number, here 115,
    /// so that number is not open to a new field.
    /// </summary>
    UNUSED_kBbiWallLayerExteriorArea = 115,

    // Begin BbiBuildingPartsScheduleWallLayerSubarea
    kBbiWallLayerSubareaCount = 14,
    kBbiWallLayerSubareaName = 15,
    kBbiWallLayerSubareaSign = 16,
    kBbiWallLayerSubareaThickness = 17,
    kBbiWallLayerSubareaLength = 18,
    kBbiWallLayerSubareaHeight = 19,
    kBbiWallLayerSubareaArea = 20,
    kBbiWallLayerSubareaVolume = 21,
    /// <summary>
    /// 116 follows 115 above, so the layer and subarea UNUSED_ exterior-area members sit side by
    /// side in number even though they are listed in different groups.
    /// </summary>
    UNUSED_kBbiWallLayerSubareaExteriorArea = 116,
    kBbiWallLayerSubareaQuantityId = 22,
    kBbiWallLayerSubareaIgnore = 23,
    kBbiWallLayerSubareaQuantityType = 24,
    kBbiWallLayerSubareaHostQuantityId = 25,
    kBbiWallLayerSubareaAreaVOB = 26,
    kBbiWallLayerSubareaVolumeVOB = 27,
    kBbiWallLayerSubareaInnerReveals = 96,
    kBbiWallLayerSubareaOuterReveals = 97,
    /// <summary>
    /// 171 and 172 start a run of UNUSED_ exterior length and height pairs that continues with 173
    /// to 178 in the multi-element-part, curtain wall and curtain system groups.
    /// </summary>
    UNUSED_kBbiWallLayerSubareaExteriorLength = 171,
    UNUSED_kBbiWallLayerSubareaExteriorHeight = 172,
    // End BbiBuildingPartsScheduleWallLayerSubarea
    // End BbiBuildingPartsScheduleWallLayer
    /// End BbiBuildingPartsScheduleWall

    /// Begin BbiBuildingPartsScheduleMultiElementPart
    kBbiMultiElementPartName = 29,
    kBbiMultiElementPartMaterial = 30,
    kBbiMultiElementPartArea = 31,
    kBbiMultiElementPartVolume = 32,
    UNUSED_kBbiMultiElementPartExteriorArea = 127,
    kBbiMultiElementPartLength = 33,
    kBbiMultiElementPartHeight = 34,
    UNUSED_kBbiMultiElementPartExteriorLength = 173,
    UNUSED_kBbiMultiElementPartExteriorHeight = 174,
    kBbiMultiElementPartQuantityId = 35,
    kBbiMultiElementPartIgnore = 36,
    kBbiMultiElementPartOriginalCategory = 37,
    kBbiMultiElementPartOriginalFamily = 38,
    kBbiMultiElementPartOriginalType = 39,
    kBbiMultiElementPartLevel = 40,
    kBbiMultiElementPartConstruction = 41,
    kBbiMultiElementPartThickness = 42,
    /// End BbiBuildingPartsScheduleMultiElementPart

    /// Begin BbiBuildingPartsScheduleWDO
    kBbiWDOName = 43,
    kBbiWDOLevel = 44,
    kBbiWDOQuantityId = 45,
    /// <summary>
    /// Numbering skips from 45 to 47 here. 46 belongs to kBbiCeilingSurface in the block before
    /// kSize, so a gap inside a group can already be owned by a member of another group.
    /// </summary>
    kBbiWDOWidth = 47,
    kBbiWDOHeight = 48,
    kBbiWDOArea = 49,
    kBbiWDOElementArea = 50,
    kBbiWDOCircumference = 51,
    kBbiWDOElementCircumference = 52,
    kBbiWDOIgnore = 53,
    kBbiWDOHostQuantityId = 54,

    // Begin BbiBuildingPartsScheduleWDOWindow
    kBbiWindowHost = 55,
    /// <summary>
    /// Window jumps from 55 to 58, and door below jumps from 59 to 62. 56, 57, 60 and 61 are
    /// ceiling fields in the later block, and the window and door comments fields sit at 179 and
    /// 180.
    /// </summary>
    kBbiWindowMaterials = 58,
    kBbiWindowComments = 179,
    // End BbiBuildingPartsScheduleWDOWindow
    // Begin BbiBuildingPartsScheduleWDODoor
    kBbiDoorHost = 59,
    kBbiDoorMaterials = 62,
    kBbiDoorComments = 180,
    kBbiDoorDIN = 63,
    // End BbiBuildingPartsScheduleWDODoor
    /// End BbiBuildingPartsScheduleWDO

    /// Begin BbiBuildingPartsScheduleOpening
    kBbiOpeningElementCut = 64,
    /// <summary>
    /// Opening jumps from 64 to 67, because 65 and 66 are kBbiFloorSurface and kBbiFloorVolume.
    /// </summary>
    kBbiOpeningDepth = 67,
    kBbiOpeningVolume = 68,
    /// End BbiBuildingPartsScheduleOpening

    /// Begin BbiBuildingPartsScheduleCurtainWall
    kBbiCurtainWallName = 69,
    kBbiCurtainWallComponents = 70,
    kBbiCurtainWallArea = 71,
    UNUSED_kBbiCurtainWallExteriorArea = 126,
    /// <summary>
    /// The curtain wall numbers skip 72 and 77, both floor fields. The group ends at 79, and 80 is
    /// kBbiFloorIgnore.
    /// </summary>
    kBbiCurtainWallIgnore = 73,
    kBbiCurtainWallCircumference = 74,
    kBbiCurtainWallLength = 75,
    kBbiCurtainWallHeight = 76,
    UNUSED_kBbiCurtainWallExteriorLength = 175,
    UNUSED_kBbiCurtainWallExteriorHeight = 176,
    kBbiCurtainWallQuantityId = 78,
    kBbiCurtainWallHostQuantityId = 79,
    // End BbiBuildingPartsScheduleCurtainWall

    /// Begin BbiBuildingPartsScheduleCurtainMullion
    kBbiCurtainMullionName = 98,
    kBbiCurtainMullionMaterial = 99,
    /// <summary>
    /// Mullion fields take 98 to 104, plus 167 for the host quantity id, while the mullion subarea
    /// fields start at 106. 105 in between is kBbiSlabLayerMass.
    /// </summary>
    kBbiCurtainMullionSubareas = 100,
    kBbiCurtainMullionLength = 101,
    kBbiCurtainMullionVolume = 102,
    kBbiCurtainMullionQuantityId = 103,
    kBbiCurtainMullionIgnore = 104,
    kBbiCurtainMullionHostQuantityId = 167,

    // Begin BbiBuildingPartsScheduleCurtainMullionSubarea
    kBbiCurtainMullionSubareaCount = 106,
    kBbiCurtainMullionSubareaName = 107,
    kBbiCurtainMullionSubareaSign = 108,
    kBbiCurtainMullionSubareaLength = 109,
    kBbiCurtainMullionSubareaVolume = 110,
    kBbiCurtainMullionSubareaQuantityId = 111,
    kBbiCurtainMullionSubareaIgnore = 112,
    kBbiCurtainMullionSubareaQuantityType = 113,
    kBbiCurtainMullionSubareaHostQuantityId = 114,
    // End BbiBuildingPartsScheduleCurtainMullionSubarea
    /// End BbiBuildingPartsScheduleCurtainMullion

    /// Begin BbiBuildingPartsScheduleCurtainPanel
    kBbiCurtainPanelName = 128,
    /// <summary>
    /// Panel numbering goes from 128 to 131, and 130 is kBbiStructuralFramingIgnore in the later
    /// block.
    /// </summary>
    kBbiCurtainPanelMaterial = 131,
    kBbiCurtainPanelQuantityId = 132,
    kBbiCurtainPanelSubareas = 133,
    kBbiCurtainPanelWidth = 134,
    kBbiCurtainPanelHeight = 135,
    kBbiCurtainPanelThickness = 136,
    kBbiCurtainPanelArea = 137,
    kBbiCurtainPanelVolume = 138,
    kBbiCurtainPanelCircumference = 139,
    kBbiCurtainPanelIgnore = 140,
    kBbiCurtainPanelHostQuantityId = 141,

    // Begin BbiBuildingPartsScheduleCurtainPanelSubarea
    kBbiCurtainPanelSubareaName = 142,
    kBbiCurtainPanelSubareaQuantityId = 143,
    kBbiCurtainPanelSubareaWidth = 144,
    kBbiCurtainPanelSubareaHeight = 145,
    kBbiCurtainPanelSubareaThickness = 146,
    kBbiCurtainPanelSubareaArea = 147,
    kBbiCurtainPanelSubareaVolume = 148,
    kBbiCurtainPanelSubareaCircumference = 149,
    kBbiCurtainPanelSubareaIgnore = 150,
    kBbiCurtainPanelSubareaHostQuantityId = 151,
    kBbiCurtainPanelSubareaSign = 152,
    /// <summary>
    /// Panel subarea quantity type and count, at 165 and 166, come right after 163 and 164, which
    /// are kBbiWallCode and kBbiWallClass.
    /// </summary>
    kBbiCurtainPanelSubareaQuantityType = 165,
    kBbiCurtainPanelSubareaCount = 166,
    // End BbiBuildingPartsScheduleCurtainPanelSubarea
    /// End BbiBuildingPartsScheduleCurtainPanel

    /// Begin BbiBuildingPartsScheduleStackedWall
    kBbiStackedWallName = 117,
    kBbiStackedWallArea = 118,
    /// <summary>
    /// Stacked wall numbers interleave with other groups. Volume 170, length 168 and host quantity
    /// id 169 come well after the rest of the group at 117 to 122.
    /// </summary>
    kBbiStackedWallVolume = 170,
    kBbiStackedWallHeight = 119,
    kBbiStackedWallLength = 168,
    UNUSED_kBbiStackedWallExteriorArea = 125,
    kBbiStackedWallIgnore = 120,
    kBbiStackedWallQuantityId = 121,
    kBbiStackedWallSubElements = 122,
    kBbiStackedWallHostQuantityId = 169,

    // Begin BbiBuildingPartsScheduleSubcomponent
    kBbiSubcomponentName = 123,
    kBbiSubcomponentQuantityId = 124,
    // End BbiBuildingPartsScheduleSubcomponent
    /// End BbiBuildingPartsScheduleStackedWall

    /// Begin BbiBuildingPartsScheduleCurtainSystem
    kBbiCurtainSystemName = 153,
    kBbiCurtainSystemComponents = 154,
    kBbiCurtainSystemArea = 155,
    UNUSED_kBbiCurtainSystemExteriorArea = 156,
    kBbiCurtainSystemIgnore = 157,
    kBbiCurtainSystemLength = 158,
    kBbiCurtainSystemHeight = 159,
    UNUSED_kBbiCurtainSystemExteriorLength = 177,
    UNUSED_kBbiCurtainSystemExteriorHeight = 178,
    kBbiCurtainSystemCircumference = 160,
    kBbiCurtainSystemQuantityId = 161,
    kBbiCurtainSystemHostQuantityId = 162,
    /// End BbiBuildingPartsScheduleCurtainSystem

    /// Begin BbiBuildingPartsScheduleFloor
    kBbiFloorName = 212,
    kBbiFloorLayers = 213,
    /// <summary>
    /// The floor group, its layers and its subareas form one consecutive run from 212 to 237, so
    /// here list order and numeric order match.
    /// </summary>
    kBbiFloorHostQuantityId = 214,
    kBbiFloorQuantityId = 215,

    // Begin BbiBuildingPartsScheduleFloorLayer
    kBbiFloorLayerMaterial = 216,
    kBbiFloorLayerSubareas = 217,
    kBbiFloorLayerSurface = 218,
    kBbiFloorLayerVolume = 219,
    kBbiFloorLayerSideArea = 220,
    kBbiFloorLayerCircumference = 221,
    kBbiFloorLayerIgnore = 222,
    kBbiFloorLayerQuantityType = 223,

    // Begin BbiBuildingPartsScheduleFloorLayerSubarea
    kBbiFloorLayerSubareaCount = 224,
    kBbiFloorLayerSubareaName = 225,
    kBbiFloorLayerSubareaSign = 226,
    kBbiFloorLayerSubareaThickness = 227,
    kBbiFloorLayerSubareaSurface = 228,
    kBbiFloorLayerSubareaVolume = 229,
    kBbiFloorLayerSubareaSideArea = 230,
    kBbiFloorLayerSubareaCircumference = 231,
    kBbiFloorLayerSubareaQuantityId = 232,
    kBbiFloorLayerSubareaIgnore = 233,
    kBbiFloorLayerSubareaQuantityType = 234,
    kBbiFloorLayerSubareaHostQuantityId = 235,
    kBbiFloorLayerSubareaSurfaceVOB = 236,
    kBbiFloorLayerSubareaVolumeVOB = 237,
    // End BbiBuildingPartsScheduleFloorLayerSubarea
    // End BbiBuildingPartsScheduleFloorLayer
    /// End BbiBuildingPartsScheduleFloor


    /// Begin BbiBuildingPartsScheduleStructuralFraming
    kBbiStructuralFramingName = 191,
    kBbiStructuralFramingLayers = 192,
    kBbiStructuralFramingLength = 193,
    kBbiStructuralFramingFreeSurface = 194,
    kBbiStructuralFramingUpperFace = 195,
    kBbiStructuralFramingGirthedArea = 196,
    kBbiStructuralFramingFrontFaces = 197,
    kBbiStructuralFramingCircumference = 198,
    /// <summary>
    /// Framing width and depth at 251 and 252, and layer count at 253, follow column depth 250.
    /// Framing layer area 247 sits between beam system width 246 and column height 248.
    /// </summary>
    kBbiStructuralFramingWidth = 251,
    kBbiStructuralFramingDepth = 252,
    kBbiStructuralFramingHostQuantityId = 199,
    kBbiStructuralFramingQuantityId = 200,
    kBbiStructuralFramingLayerVolume = 201,
    kBbiStructuralFramingLayerIgnore = 202,
    kBbiStructuralFramingLayerMaterial = 203,
    kBbiStructuralFramingLayerQuantityType = 204,
    kBbiStructuralFramingLayerArea = 247,
    kBbiStructuralFramingLayerCount = 253,
    /// End BbiBuildingPartsScheduleStructuralFraming

    /// Begin BbiBuildingPartsScheduleBeamSystem
    kBbiBeamSystem_Name = 205,
    kBbiBeamSystem_Components = 206,
    kBbiBeamSystem_Area = 207,
    kBbiBeamSystem_Circumference = 208,
    kBbiBeamSystem_Length = 245,
    kBbiBeamSystem_Width = 246,
    kBbiBeamSystem_Ignore = 209,
    kBbiBeamSystem_QuantityId = 210,
    kBbiBeamSystem_HostQuantityId = 211,
    /// End BbiBuildingPartsScheduleBeamSystem

    /// Begin BbiBuildingPartsScheduleCategoryAssignment
    kBbiCategoryAssignmentFamilyName = 181,
    kBbiCategoryAssignmentJALRANIXCategory = 182,
    kBbiCategoryAssignmentArrayRevitCategory = 183,
    kBbiCategoryAssignmentArrayCategoryAssignments = 184,
    /// <summary>
    /// 185 ends the category assignment group. kBbiHaveOverride, right after it, takes 186, just
    /// below the floor option fields at 187 to 190, and stands in no Begin and End group.
    /// </summary>
    kBbiCategoryAssignmentArrayArrayCategoryAssignments = 185,
    /// End BbiBuildingPartsScheduleCategoryAssignment

    kBbiHaveOverride = 186,

    /// Begin BbiBuildingPartsScheduleColumn
    kBbiColumnName = 238,
    kBbiColumnLayers = 239,
    kBbiColumnCircumference = 240,
    kBbiColumnGirthedArea = 241,
    kBbiColumnFootingArea = 242,
    kBbiColumnQuantityId = 243,
    kBbiColumnHostQuantityId = 244,
    kBbiColumnHeight = 248,
    kBbiColumnWidth = 249,
    kBbiColumnDepth = 250,
    /// End BbiBuildingPartsScheduleColumn

    kBbiTruss_Height = 254,
    kBbiStructural = 255,
    kBbiHaveSubelements = 256,


    /// Begin BbiBuildingPartsScheduleCeiling
    kBbiCeilingName = 257,
    kBbiCeilingLayers = 258,
    /// <summary>
    /// Like floor, the ceiling group with its layers and subareas runs 257 to 282 without gaps, and
    /// slab below does the same from 338 to 363.
    /// </summary>
    kBbiCeilingHostQuantityId = 259,
    kBbiCeilingQuantityId = 260,

    // Begin BbiBuildingPartsScheduleCeilingLayer
    kBbiCeilingLayerMaterial = 261,
    kBbiCeilingLayerSubareas = 262,
    kBbiCeilingLayerSurface = 263,
    kBbiCeilingLayerVolume = 264,
    kBbiCeilingLayerSideArea = 265,
    kBbiCeilingLayerCircumference = 266,
    kBbiCeilingLayerIgnore = 267,
    kBbiCeilingLayerQuantityType = 268,

    // Begin BbiBuildingPartsScheduleCeilingLayerSubarea
    kBbiCeilingLayerSubareaCount = 269,
    kBbiCeilingLayerSubareaName = 270,
    kBbiCeilingLayerSubareaSign = 271,
    kBbiCeilingLayerSubareaThickness = 272,
    kBbiCeilingLayerSubareaSurface = 273,
    kBbiCeilingLayerSubareaVolume = 274,
    kBbiCeilingLayerSubareaSideArea = 275,
    kBbiCeilingLayerSubareaCircumference = 276,
    kBbiCeilingLayerSubareaQuantityId = 277,
    kBbiCeilingLayerSubareaIgnore = 278,
    kBbiCeilingLayerSubareaQuantityType = 279,
    kBbiCeilingLayerSubareaHostQuantityId = 280,
    kBbiCeilingLayerSubareaSurfaceVOB = 281,
    kBbiCeilingLayerSubareaVolumeVOB = 282,
    // End BbiBuildingPartsScheduleCeilingLayerSubarea
    // End BbiBuildingPartsScheduleCeilingLayer
    /// End BbiBuildingPartsScheduleCeiling

    /// Begin BbiBuildingPartsScheduleRoof
    kBbiRoofName = 283,
    kBbiRoofLayers = 284,
    kBbiRoofHostQuantityId = 285,
    kBbiRoofQuantityId = 286,
    kBbiRoofRidgeHeight = 287,
    kBbiRoofGableLength = 288,
    kBbiRoofEaveLength = 289,
    kBbiRoofRidgeLength = 290,
    kBbiRoofHipRafterLength = 291,
    kBbiRoofValleyLength = 292,
    kBbiRoofSlope = 293,
    kBbiRoofExtension = 294,
    kBbiRoofGableExtension = 295,

    // Begin BbiBuildingPartsScheduleRoofLayer
    kBbiRoofLayerMaterial = 296,
    kBbiRoofLayerSubareas = 297,
    kBbiRoofLayerExteriorSurface = 298,
    kBbiRoofLayerInteriorSurface = 299,
    kBbiRoofLayerVolume = 300,
    kBbiRoofLayerIgnore = 301,
    kBbiRoofLayerQuantityType = 302,

    // Begin BbiBuildingPartsScheduleRoofLayerSubarea
    kBbiRoofLayerSubareaCount = 303,
    kBbiRoofLayerSubareaName = 304,
    kBbiRoofLayerSubareaSign = 305,
    kBbiRoofLayerSubareaThickness = 306,
    kBbiRoofLayerSubareaExteriorSurface = 307,
    kBbiRoofLayerSubareaInteriorSurface = 308,
    kBbiRoofLayerSubareaVolume = 309,
    /// <summary>
    /// Subarea quantity id jumps from 309 to 315, because 310 to 312 are wall class and keynote
    /// fields in the later block.
    /// </summary>
    kBbiRoofLayerSubareaQuantityId = 315,
    kBbiRoofLayerSubareaIgnore = 316,
    kBbiRoofLayerSubareaQuantityType = 317,
    kBbiRoofLayerSubareaHostQuantityId = 318,
    kBbiRoofLayerSubareaSurfaceVOB = 319,
    kBbiRoofLayerSubareaVolumeVOB = 320,
    // End BbiBuildingPartsScheduleRoofLayerSubarea
    // End BbiBuildingPartsScheduleRoofLayer
    /// End BbiBuildingPartsScheduleRoof

    /// Begin BbiBuildingPartsScheduleBasicCeiling
    kBbiBasicCeilingName = 321,
    kBbiBasicCeilingSubareas = 322,
    kBbiBasicCeilingMaterial = 323,
    kBbiBasicCeilingQuantityId = 324,
    kBbiBasicCeilingSurface = 325,
    kBbiBasicCeilingCircumference = 326,
    kBbiBasicCeilingIgnore = 327,
    kBbiBasicCeilingHostQuantityId = 328,

    // Begin BbiBuildingPartsScheduleBasicCeilingSubarea
    kBbiBasicCeilingSubareaCount = 329,
    kBbiBasicCeilingSubareaName = 330,
    kBbiBasicCeilingSubareaSign = 331,
    kBbiBasicCeilingSubareaSurface = 332,
    kBbiBasicCeilingSubareaCircumference = 333,
    kBbiBasicCeilingSubareaQuantityId = 334,
    kBbiBasicCeilingSubareaIgnore = 335,
    kBbiBasicCeilingSubareaQuantityType = 336,
    kBbiBasicCeilingSubareaHostQuantityId = 337,
    /// <summary>
    /// kBbiBasicCeilingSubareaSurfaceVOB is 437, which falls among the stair numbers 431 to 438
    /// rather than next to this group's 321 to 337.
    /// </summary>
    kBbiBasicCeilingSubareaSurfaceVOB = 437,
    // End BbiBuildingPartsScheduleBasicCeilingSubarea
    /// End BbiBuildingPartsScheduleBasicCeiling

    /// Begin BbiBuildingPartsScheduleSlab
    kBbiSlabName = 338,
    kBbiSlabLayers = 339,
    kBbiSlabHostQuantityId = 340,
    kBbiSlabQuantityId = 341,

    // Begin BbiBuildingPartsScheduleSlabLayer
    kBbiSlabLayerMaterial = 342,
    kBbiSlabLayerSubareas = 343,
    kBbiSlabLayerSurface = 344,
    kBbiSlabLayerVolume = 345,
    kBbiSlabLayerSideArea = 346,
    kBbiSlabLayerCircumference = 347,
    kBbiSlabLayerIgnore = 348,
    kBbiSlabLayerQuantityType = 349,

    // Begin BbiBuildingPartsScheduleSlabLayerSubarea
    kBbiSlabLayerSubareaCount = 350,
    kBbiSlabLayerSubareaName = 351,
    kBbiSlabLayerSubareaSign = 352,
    kBbiSlabLayerSubareaThickness = 353,
    kBbiSlabLayerSubareaSurface = 354,
    kBbiSlabLayerSubareaVolume = 355,
    kBbiSlabLayerSubareaSideArea = 356,
    kBbiSlabLayerSubareaCircumference = 357,
    kBbiSlabLayerSubareaQuantityId = 358,
    kBbiSlabLayerSubareaIgnore = 359,
    kBbiSlabLayerSubareaQuantityType = 360,
    kBbiSlabLayerSubareaHostQuantityId = 361,
    kBbiSlabLayerSubareaSurfaceVOB = 362,
    kBbiSlabLayerSubareaVolumeVOB = 363,
    // End BbiBuildingPartsScheduleSlabLayerSubarea
    // End BbiBuildingPartsScheduleSlabLayer
    /// End BbiBuildingPartsScheduleSlab

    /// Begin BbiBuildingPartsScheduleStair
    kBbiStair_Name = 364,
    kBbiStair_Components = 365,
    kBbiStair_QuantityId = 366,
    kBbiStair_HostQuantityId = 367,
    kBbiStair_Ignore = 368,
    kBbiStair_Area = 369,
    kBbiStair_Height = 370,
    kBbiStair_Length = 371,
    /// <summary>
    /// Stair numbers continue at 431 to 434, 438 and 469 after the first run 364 to 371. They
    /// interleave with the stair subcomponent, basic ceiling and ramp fields.
    /// </summary>
    kBbiStair_StepsCount = 431,
    kBbiStair_RiserHeight = 432,
    kBbiStair_TreadDepth = 433,
    kBbiStair_Width = 434,
    kBbiStair_FootprintArea = 438,
    kBbiStair_MultistoryTopLevel = 469,
    /// End BbiBuildingPartsScheduleStair

    /// Begin BbiBuildingPartsScheduleRamp
    kBbiRamp_Name = 372,
    kBbiRamp_Components = 373,
    kBbiRamp_QuantityId = 374,
    kBbiRamp_HostQuantityId = 375,
    kBbiRamp_Ignore = 376,
    kBbiRamp_Height = 377,
    kBbiRamp_Length = 378,
    kBbiRamp_Area = 379,
    kBbiRamp_Volume = 380,
    /// <summary>
    /// Ramp adds 462 to 465 and 470 to its first run 372 to 380.
    /// </summary>
    kBbiRamp_Material = 462,
    kBbiRamp_FootprintArea = 463,
    kBbiRamp_Width = 464,
    kBbiRamp_Thickness = 465,
    kBbiRamp_MultistoryTopLevel = 470,
    /// End BbiBuildingPartsScheduleRamp

    /// Begin BbiBuildingPartsScheduleRoofSoffit
    kBbiRoofSoffitName = 381,
    kBbiRoofSoffitLayers = 382,
    kBbiRoofSoffitQuantityId = 383,
    kBbiRoofSoffitHostQuantityId = 384,

    // Begin BbiBuildingPartsScheduleRoofSoffitLayer
    kBbiRoofSoffitLayerSurface = 385,
    kBbiRoofSoffitLayerVolume = 386,
    kBbiRoofSoffitLayerSideArea = 387,
    kBbiRoofSoffitLayerCircumference = 388,
    kBbiRoofSoffitLayerIgnore = 389,
    kBbiRoofSoffitLayerMaterial = 390,
    kBbiRoofSoffitLayerSubareas = 391,

    // Begin BbiBuildingPartsScheduleRoofSoffitLayerSubarea
    kBbiRoofSoffitLayerSubareaSurface = 392,
    kBbiRoofSoffitLayerSubareaVolume = 393,
    kBbiRoofSoffitLayerSubareaSideArea = 394,
    kBbiRoofSoffitLayerSubareaCircumference = 395,
    /// <summary>
    /// kBbiRoofSoffitLayerQuantityType, at 396, carries a layer name but is numbered among the
    /// subarea fields 392 to 404. It sits apart from kBbiRoofSoffitLayerSubareaQuantityType at 403.
    /// </summary>
    kBbiRoofSoffitLayerQuantityType = 396,
    kBbiRoofSoffitLayerSubareaName = 397,
    kBbiRoofSoffitLayerSubareaCount = 398,
    kBbiRoofSoffitLayerSubareaSign = 399,
    kBbiRoofSoffitLayerSubareaThickness = 400,
    kBbiRoofSoffitLayerSubareaQuantityId = 401,
    kBbiRoofSoffitLayerSubareaIgnore = 402,
    kBbiRoofSoffitLayerSubareaQuantityType = 403,
    kBbiRoofSoffitLayerSubareaHostQuantityId = 404,
    // End BbiBuildingPartsScheduleRoofSoffitLayerSubarea
    // End BbiBuildingPartsScheduleRoofSoffitLayer
    /// End BbiBuildingPartsScheduleRoofSoffit

    /// Begin BbiBuildingPartsScheduleGlazingRoof
    kBbiGlazingRoofName = 405,
    kBbiGlazingRoofComponents = 406,
    kBbiGlazingRoofSurface = 407,
    kBbiGlazingRoofIgnore = 408,
    kBbiGlazingRoofQuantityId = 409,
    kBbiGlazingRoofHostQuantityId = 410,
    kBbiGlazingRoofRidgeHeight = 411,
    kBbiGlazingRoofGableLength = 412,
    kBbiGlazingRoofEaveLength = 413,
    kBbiGlazingRoofRidgeLength = 414,
    kBbiGlazingRoofHipRafterLength = 415,
    kBbiGlazingRoofValleyLength = 416,
    kBbiGlazingRoofSlope = 417,
    kBbiGlazingRoofExtension = 418,
    kBbiGlazingRoofGableExtension = 419,
    /// End BbiBuildingPartsScheduleGlazingRoof

    /// Begin BbiBuildingPartsScheduleStairSubcomponent
    kBbiStairSubcomponent_Volume = 420,
    kBbiStairSubcomponent_Material = 421,
    kBbiStairSubcomponent_Name = 435,
    kBbiStairSubcomponent_QuantityId = 436,
    kBbiStairSubcomponent_Area = 439,
    kBbiStairSubcomponent_Count = 440,
    /// End BbiBuildingPartsScheduleStairSubcomponent

    /// Begin BbiBuildingPartsScheduleRailing
    kBbiRailing_Name = 422,
    kBbiRailing_Area = 423,
    kBbiRailing_Height = 424,
    kBbiRailing_Length = 425,
    kBbiRailing_Width = 426,
    kBbiRailing_Ignore = 427,
    kBbiRailing_QuantityId = 428,
    kBbiRailing_HostQuantityId = 429,
    kBbiRailing_Components = 430,
    /// <summary>
    /// 471 is the highest field number below kSize, which sits one above it at 472. The value after
    /// that, 473, is already GeneralFields.kFirst.
    /// </summary>
    kBbiRailing_ElementCount = 471,
    /// End BbiBuildingPartsScheduleRailing

    /// Begin BbiBuildingPartsScheduleIsolatedFoundation
    kBbiIsolatedFoundationName = 441,
    kBbiIsolatedFoundationMaterial = 442,
    kBbiIsolatedFoundationThickness = 443,
    kBbiIsolatedFoundationWidth = 444,
    kBbiIsolatedFoundationLength = 445,
    kBbiIsolatedFoundationVolume = 446,
    kBbiIsolatedFoundationArea = 447,
    kBbiIsolatedFoundationQuantityId = 448,
    kBbiIsolatedFoundationComponentCount = 449,
    kBbiIsolatedFoundationIgnore = 450,
    kBbiIsolatedFoundationHostQuantityId = 451,
    kBbiIsolatedFoundationComponents = 452,

    // Begin BbiBuildingPartsScheduleIsolatedFoundationSubcomponent
    kBbiIsolatedFoundationSubcomponent_Name = 453,
    kBbiIsolatedFoundationSubcomponent_Material = 454,
    kBbiIsolatedFoundationSubcomponent_Thickness = 455,
    kBbiIsolatedFoundationSubcomponent_Width = 456,
    kBbiIsolatedFoundationSubcomponent_Length = 457,
    kBbiIsolatedFoundationSubcomponent_Volume = 458,
    kBbiIsolatedFoundationSubcomponent_Area = 459,
    kBbiIsolatedFoundationSubcomponent_ElementCount = 460,
    kBbiIsolatedFoundationSubcomponent_Ignore = 461,
    // End BbiBuildingPartsScheduleIsolatedFoundationSubcomponent
    /// End BbiBuildingPartsScheduleIsolatedFoundation

    /// Begin BbiBuildingPartsScheduleSubcomponentWithMaterial
    kBbiSubcomponentWithMaterialName = 466,
    kBbiSubcomponentWithMaterialQuantityId = 467,
    kBbiSubcomponentWithMaterialMaterialId = 468,
    /// End BbiBuildingPartsScheduleSubcomponentWithMaterial
    /// Begin fields the building-part data classes call, each at an unused number below kSize
    kBbiCeilingSurface = 46,
    /// <summary>
    /// The numbers in this block fill gaps left between and inside the earlier groups. For example,
    /// 46 lies between kBbiWDOQuantityId at 45 and kBbiWDOWidth at 47.
    /// </summary>
    kBbiCeilingVolume = 56,
    kBbiCeilingSideArea = 57,
    kBbiCeilingCircumference = 60,
    kBbiCeilingIgnore = 61,
    kBbiFloorSurface = 65,
    kBbiFloorVolume = 66,
    kBbiFloorSideArea = 72,
    kBbiFloorCircumference = 77,
    kBbiFloorIgnore = 80,
    kBbiRoofSoffitSurface = 81,
    kBbiRoofSoffitVolume = 82,
    kBbiRoofSoffitSideArea = 83,
    kBbiRoofSoffitSideAreaFraming = 84,
    kBbiRoofSoffitCircumference = 85,
    kBbiRamp_Slope = 86,
    kBbiRamp_Mark = 87,
    kBbiRoofFilterValue1 = 88,
    kBbiRoofFilterValue2 = 89,
    kBbiRoofFilterValue3 = 90,
    kBbiRoofFilterValue4 = 91,
    /// <summary>
    /// Slab layer quantity ids are 92 and 93, far from the slab group's 338 to 363.
    /// </summary>
    kBbiSlabLayerQuantityId = 92,
    kBbiSlabLayerHostQuantityId = 93,
    kBbiSlabLayerMass = 105,
    kBbiStructuralFramingIgnore = 130,
    kBbiWallCode = 163,
    kBbiWallClass = 164,
    /// <summary>
    /// 310 to 312 lie between roof subarea volume at 309 and roof subarea quantity id at 315.
    /// </summary>
    kBbiWallSubClass = 310,
    kBbiWallSubGroupClass = 311,
    kBbiWallKeynote = 312,
    /// End
    kSize = 472,

    /// Begin fields the building-book data and results dialog call, past kSize and GeneralFields
    kWindowProductionRatePerDay = 700,
    /// <summary>
    /// This block starts at 700, clear of GeneralFields, whose 62 members run 473 to 534, and it
    /// ends at 714 with kNrLayersQTO.
    /// </summary>
    kWindowProductionRatePerHour = 701,
    kFieldNameWorkset = 702,
    kFieldNameRoofFlagImage = 703,
    kFieldNameRoofFlag = 704,
    kLevelOrViewName = 705,
    kAreaQTO = 706,
    kSlopedLengthQTO = 707,
    kVolumeQTO = 708,
    kNrElemsQTO = 709,
    kNrInvalidPartsQTO = 710,
    kDimensionsQTO = 711,
    kNrHaveOverridesQTO = 712,
    kNrComputedQTO = 713,
    kNrLayersQTO = 714
    /// End
  }
}
