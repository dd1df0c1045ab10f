using System;
using System.Linq;

namespace Jalranix.DrxEnums
{
   /// <summary>
   /// Enumeration of DRX module names
   /// For command (function) and parameter handling
   /// </summary>
   public enum Modules
   {
      /// <summary>
      /// kNone sits outside the index range, so test for it before using a module value as an array
      /// index.
      /// </summary>
      kNone = -1,
      kAreaCalculation = 0,
      kWinderStair = 1,
      kDrxBase = 2,
      kRoomQuantities = 3,
      kRoomBookInternational = 4,
      kRoomBookInternational_Excel = 5,
      kBaseUi = 6,
      kDrxBase_Project = 7,
      kAreaCalculationInternational = 8,
      kAreaCalculationInternational_Excel = 9,
      /// <summary>
      /// kSize equals the count of real modules and can size per-module arrays. New modules go
      /// before it, and kSize must be raised to match.
      /// </summary>
      kSize = 10 // Must stand always at end
   };

   /// <summary>
   /// Enumeration of available projects
   /// </summary>
   /// 
   public enum Projects
   {
      /// <summary>
      /// Unlike Modules, kNone here is 0, so the real projects run from 1 to 4 while kSize is 5. An
      /// array sized by kSize has a slot 0 for kNone.
      /// </summary>
      kNone = 0,
      kAreaCalculation = 1,
      kRoomBook = 2,
      kBuildingParts = 3,
      kBuildingBook = 4,
      kSize = 5 // Must stand always at end! Represents length of enumeration
   };

   public enum Operations
   {
      kNone = -1,
      kAdd = 0,
      kEdit = 1,
      kDelete = 2
   };

   /// <summary>
   /// Enumeration of command names for user interface
   /// For command (function) and parameter handling
   /// </summary>
   public enum Commands
   {
      /// <summary>
      /// Real commands run from 0 to 7, which matches kSize = 8. kNone is -1 and must be filtered
      /// out before indexing.
      /// </summary>
      kNone = -1,
      kAreabook_AreaCalculation = 0,
      kAreabook_ChangeUILanguage = 1,
      kAreabook_AreaCalculationOptions = 2,
      kAreabook_FloorAreaAdd = 3,
      kAreabook_RoomAssignmentsEdit = 4,
      kAreabook_RoomEdit = 5,
      kAreabook_RoomGroupAdd = 6,
      kAreabook_RoomGroupEdit = 7,
      kSize = 8, // Must stand always at end! Represents length of enumeration
      // Commands of the framework the area calculation's options name (after kSize: no
      // area book command of their own).
      kCommandFormulaEvaluate = 9,
      kCommandSelectRooms = 10,
      kCommandCreateRooms = 11
   };

   public enum Parameters
   {
      kParInvalid = -1,
      /// <summary>
      /// Several names share one value to mark block bounds. kParFirst, kParACLRoomFirst and
      /// kParACLRoomCategory are all 0, so a switch over this enum cannot list both alias and
      /// member.
      /// </summary>
      kParFirst = 0,
      // Area Calculation: ACL
      kParACLRoomFirst = 0,
      kParACLRoomCategory = 0,
      kParACLRoomAccountability = 1,
      kParACLRoomLivingArea = 2,
      kParACLRoomUnfinishedArea = 3,
      kParACLRoomRealArea = 4,
      kParACLRoomFixedReductionGlobal = 5,
      kParACLRoomCircumference = 6,
      kParACLRoomRange = 7,
      kParACLRoomVersion = 8,
      kParACLRoomNFADivisionDIN277_2 = 9,
      kParACLRoomUseTypeDIN277_2 = 10,
      kParACLRoomAreaTypeDIN277_1 = 11,
      kParACLRoomHeightUnderRoofLineIds = 12,
      kParACLRoomExtendedData = 13,
      kParACLRoomRedundant = 14,
      kParACLRoomProportionalReduction = 15, // No parameter for Revit 2014; is calculated by AreaBook!
      kParACLRoomReductionType = 16,
      /// <summary>
      /// A new ACL room parameter must be placed here, with kParACLRoomLast moved up. Otherwise
      /// range loops skip it, and every later value shifts.
      /// </summary>
      kParACLRoomLast = 16,

      kParACLAreaCalculationOptions = 17,
      kParACLProjProjectVars = 18,
      kParACLProjAreaOutputSelectionData = 19,
      kParACLHeightUnderRoofStairData = 20,
      kParACLGenericAnnotation = 21,

      kParACLAreaCalculationBuildNumber = 22,
      /// <summary>
      /// Values are probably stored or used as indexes, so existing numbers should not be
      /// renumbered. New entries are added by extending a block and its Last marker.
      /// </summary>
      kParACLAreaCalculationLast = 22,

      // Area Calculation: ACI
      kParACIRoomFirst = 23,
      kParACIRoomCategory = 23,
      kParACIRoomAccountability = 24,
      kParACIRoomLivingArea = 25,
      kParACIRoomUnfinishedArea = 26,
      kParACIRoomRealArea = 27,
      kParACIRoomFixedReductionGlobal = 28,
      kParACIRoomCircumference = 29,
      kParACIRoomRange = 30,
      kParACIRoomNFADivisionDIN277_2 = 31,
      kParACIRoomUseTypeDIN277_2 = 32,
      kParACIRoomAreaTypeDIN277_1 = 33,
      kParACIRoomEnclosureDIN277_2016 = 34,
      kParACIRoomAreaTypeDIN277_2016 = 35,
      kParACIRoomNRASubdivisionDIN277_2016 = 36,
      kParACIRoomNetAreaDIN277_2016 = 37,
      kParACIRoomHeightUnderRoofLineIds = 38,
      kParACIRoomExtendedData = 39,
      kParACIRoomRedundant = 40,
      kParACIRoomProportionalReduction = 41, // No parameter for Revit 2014; is calculated by AreaBook!
      kParACIRoomReductionType = 42,
      kParACIRoomGroupName = 43,
      kParACIRoomLast = 43,

      kParACIAreaCalculationOptions = 44,
      kParACIDictionaryAreaCalculationType = 45,
      kParACIGenericAnnotationExtendedData = 46,
      kParACIHeightUnderRoofStairData = 47,
      kParACIBuildNumber = 48,
      kParACILast = 48,

      // Room Quantities: RBI
      kParSharedFirst = 49,
      kParRbiRoomMaterialType = 49,
      kParRbiOptions = 50,
      kParRbiBuildNumber = 51,
      kParRbiDictionaryMaterialType = 52,
      kParRbiDictionaryCalculationType = 53,
      kParRbiQuantityIdExtendedData = 54,

      // Room Quantities: RMQ
      kParRmqBuildNumber = 55,
      kParRmqOptions = 56,
      kParRmqRoomMaterialType = 57,
      kParRmqDictionaryMaterialType = 58,
      kParRmqDictionaryCalculationType = 59,

      // Room Schedule: RBI
      kRoombookScheduleFirst = 60,
      kRbiScheduleQuantityElementId = 60,
      kRbiScheduleHostElementId = 61,
      kRbiScheduleHostFaceId = 62,
      kRbiScheduleHostElementName = 63,
      kRbiScheduleMainCategory = 64,
      kRbiScheduleSubcategory = 65,
      kRbiScheduleMaterialFinishing = 66,
      kRbiScheduleRoomNumber = 67,
      kRbiScheduleRoomName = 68,
      kRbiScheduleRoomGroup = 69,
      kRbiScheduleRoomCategory = 70,
      kRbiScheduleRoomLevel = 71,
      kRbiScheduleRoomId = 72,
      kRbiScheduleQuantityId = 73,
      kRbiScheduleMaterialId = 74,
      kRbiScheduleHostElementSurfaceName = 75,
      kRbiScheduleSubareaName = 76,
      kRbiScheduleSubareaSurfaceName = 77,
      kRbiScheduleQuantityType = 78,
      kRbiScheduleQuantityDetectionType = 79,
      kRbiScheduleHeightDepth = 80,
      kRbiScheduleDiameter = 81,
      kRbiScheduleSurfaceNet = 82,
      kRbiScheduleSurfaceGross = 83,
      kRbiScheduleSurfaceVob = 84,
      kRbiScheduleMeasurements = 85,
      kRbiScheduleInnerReveals = 86,
      kRbiScheduleThresholdArea = 87,
      kRbiScheduleComments = 88,
      kRbiScheduleDescription = 89,
      kRbiScheduleCount = 90,
      kRbiScheduleLengthWidth = 91,
      kRoombookScheduleLast = 91,

      // Area Book Schedule: ABI
      kAreaBookScheduleFirst = 92,
      kABRoomID = 92,
      kABRoomName = 93,
      kABRoomNumber = 94,
      kABRoomLevel = 95,
      kABRoomType = 96,
      kABRoomCalculationFactor = 97,
      kABRoomReductionType = 98,
      kABRoomReductionProportional = 99,
      kABRoomReductionFixed = 100,
      kABRoomGroupID = 101,
      kABRoomGroupName = 102,
      kABRoomGroupNumber = 103,
      kABRoomGroupLevel = 104,
      kABHostRoomGroupID = 105,
      kABHostRoomGroupName = 106,
      kABHostRoomGroupNumber = 107,
      kABHostRoomGroupLevel = 108,
      kABSubareaID = 109,
      kABSubareaElementID = 110,
      kABSubareaName = 111,
      kABSubareaElement = 112,
      kABSubareaType = 113,
      kABSubareaSign = 114,
      kABSubareaSignID = 115,
      kABSubareaFactor = 116,
      kABSubareaFixedReduction = 117,
      kABSubareaDissection = 118,
      kABAttached = 119,
      kABSubcategory = 120,
      kABComments = 121,
      kABLivingArea = 122,
      kABUnfinishedArea = 123,
      kABRealArea = 124,
      kABNetAreaDIN277_2016 = 125,
      kABCircumference = 126,
      kABFloorAreaGFA = 127,
      kABFloorAreaCFA = 128,
      kABFloorAreaNFA = 129,
      kABFloorAreaNRA = 130,
      kABFloorAreaType = 131,
      kABFloorAreaLevel = 132,
      kABFloorAreaName = 133,
      kABFloorAreaSign = 134,
      kABRoomSector = 135,
      kABRoomUsageTypeDIN2771 = 136,
      kABRoomAreaTypeDIN277_2016 = 137,
      kABRoomUsageGroupDIN2772 = 138,
      kABRoomNRASubdivisionDIN277_2016 = 139,
      kABRoomNFADivisionDIN2772 = 140,
      kABRoomEnclosure = 141,
      kABSubareaHeight = 142,

      kABFloorAreaCFAa = 143,
      kABFloorAreaCFAb = 144,
      kABFloorAreaCFAc = 145,
      kABFloorAreaCFARegularCaseR = 146,
      kABFloorAreaCFASpecialCaseS = 147,

      kABFloorAreaGFAa = 148,
      kABFloorAreaGFAb = 149,
      kABFloorAreaGFAc = 150,
      kABFloorAreaGFARegularCaseR = 151,
      kABFloorAreaGFASpecialCaseS = 152,

      kABFloorAreaNFAa = 153,
      kABFloorAreaNFAb = 154,
      kABFloorAreaNFAc = 155,
      kABFloorAreaNRARegularCaseR = 156,
      kABFloorAreaNRASpecialCaseS = 157,

      kABLabel = 158,
      kAreaBookScheduleLast = 158,
      /// <summary>
      /// kParSharedLast, kAreaBookScheduleLast and kParLast all equal 158. Adding a parameter past
      /// it means moving all three and kParSize.
      /// </summary>
      kParSharedLast= 158,

      kParLast = 158,
      /// <summary>
      /// kParSize is kParLast + 1, which is 159, and can size an array indexed by parameter.
      /// kParInvalid at -1 has no slot.
      /// </summary>
      kParSize = 159
   };

   public enum ParametersType
   {
      kInvalid = -1,
      kDlgRoomEdit = 0, 
      kDlgNFA = 1,      
      kDlgGFA = 2,      
      kDlgCFA = 3       
   };

   public enum ParameterGroups
   {
      kInvalid = -1,
      kAreaCalculation = 0, 
      kStair = 1,           
      kRoomQuantities = 2,  
      kRoomBookInternational = 3, 
      kRoombookSchedule = 4,      
      kAreabookSchedule = 5       
   };

   /// <summary>
   /// The purpose of FamilyId is to implicitly identify DRX elements in the Revit model
   /// that responds to the Family DRX parameter.
   /// </summary>
   public enum FamilyId
   {
      /// <summary>
      /// Values are fixed per family, so renumbering would misidentify elements already tagged with
      /// a family value.
      /// </summary>
      kInvalid = -1,                   // kInvalid not used yet
      kACLRoomAssignmentType = 0,      // first release of AreaCalculation
      kACLDissectionTag = 1,
      kACLDissectionNumber = 2,
      kACLHeightUnderRoof = 3,
      kACLFloorArea = 4,
      kACLRoom = 5,
      kACLSubRoom = 6,

      /// <summary>
      /// The ACI families follow on at 8, after the ACL room group at 7. Their member order differs
      /// from the ACL set, since floor area and height under roof are swapped.
      /// </summary>
      kACLRoomGroup=7,

      kACIRoomAssignmentType = 8,
      kACIDissectionTag = 9,
      kACIDissectionNumber = 10,
      kACIFloorArea = 11,
      kACIHeightUnderRoof = 12,
      kACIRoom = 13,
      kACISubRoom = 14,
      kACIQuantityId = 15,
      kACIRoomGroup = 16,
      kACIAreaTag = 17
   };

   public enum SurfaceType
   {
      kInvalid = -1,
      kNone = 0,
      kSubAreaAutomaticMain = 1,        // part of main-area = room (standard)
      kSubAreaAutomatic = 2,            // not part of main-area = niche, height under stair, height under roof (standard)
      kSurfaceAreaByObject = 3,         // part of main-area = room (user-defined)
      kSubAreaByObject = 4,             // not part of main-area = niche, height under stair, height under roof (user-defined)
      kSubAreaNumerical = 5,            // part of main-area
      kSubAreaAutomaticAreaCalculation = 6,
      kComponentAreaAutomaticShared = 7,
      kComponentAreaAutomaticHidden = 8,
      kSurfaceAreaAutomatic = 9,        // selected area is a surface area e.g. basis for an already existing main-area
      kSubAreaAutomaticShared = 10,
      kComponentAreaAutomaticHiddenMain = 11,
      kSubAreaByObjectMain = 12,
      kComponentAreaByObjectHiddenMain = 13,
      kComponentAreaAutomatic = 14,
      kSurfaceAreaAutomaticRoomSeparation = 15,
      kComponentAreaByObject = 16
   };

   public enum SubRoomType
   {
      kNone = -1,
      kMainArea = 0,
      kSubArea = 1,
      kManualArea = 2,
      kHeightUnderRoofArea = 3,
      kHeightUnderStairArea = 4,
      kNicheArea = 5,
      kIgnoredSubAreaByHeight = 6
   };

   public enum RoomSurfaceType
   {
      kInvalid = -1,
      kFirst = 0,
      /// <summary>
      /// kFirst and kWall share 0, so a loop from kFirst to kSize - 1 visits all five surface
      /// types.
      /// </summary>
      kWall = 0,
      kFloor = 1,
      kCeiling = 2,
      kRoomCircumference = 3,
      kFurnitureObjects = 4,
      kSize = 5// Must stand at end
   };

   public enum RoomAssignmentType
   {
      kRoomType = 0,
      kCalculationFactor = 1,
      kComments = 2,
      /// <summary>
      /// kSize is 3 and counts kRoomType, kCalculationFactor and kComments.
      /// </summary>
      kSize = 3 // Must stand always at end! Represents length of enumeration
   };

   public enum AreaCalculationType
   {
      kInvalid = -1,
      kLiving = 0,
      kLivingNoReduction = 1,
      kUnfinished = 2,
      kUnfinishedFixedReduction = 3,
      kReal = 4,
      kUnfinishedLivingReal = 5,
      kLivingReal = 6,
      kFLA_2BV = 7,
      kFLA_2BVForm = 8,
      kFLA_NFA = 9
   };

   public enum AreaCalculationStandard
   {
      kInvalid = -1,
      /// <summary>
      /// The values 151 to 153 are not zero-based, so these members cannot serve directly as array
      /// indexes.
      /// </summary>
      kInternational = 151,
      kDeu = 152,
      kDeuDIN277_2016  = 153,
      /// <summary>
      /// kSize is an alias of the last standard, 153, not a count. Loops should run up to and
      /// including it.
      /// </summary>
      kSize = kDeuDIN277_2016
   };


   public enum FloorAreaType
   {
      kNone = -1,
      kGFA = 0,
      kCFA = 1,
      kNFA = 2
   };

   public enum EDIN277_2016Status
   {
      /// <summary>
      /// kNotActivated_WithActivationChecked separates a standard that is still off but whose
      /// activation has already been checked from one that was never checked.
      /// </summary>
      kNotActivated = 0,
      kNotActivated_WithActivationChecked = 1,
      kActivated = 2,
   };

   public enum AreaBookScheduleTagType
   {
      kInvalid = -1,
      kRoom = 0,
      kRoomGroup = 1,
      kSubArea = 2,
      kFloorArea = 3      
   };

   public enum FloorAreaCalculationType
   {
      kInvalid = -1,
      kForEdit = 0,
      kForOutput = 1      
   };

   public enum AreaBookExportToSchedule
   {
      kInvalid = -1,
      kGenerateProjectData = 0,
      kRoomData = 1,
      kSubroomData = 2,
      kRoomgroupData = 3,
      kFloorData = 4,
      kSize = 5
   };

   public enum ProcessType
   {
      kInvalid = -1,
      kRuledComputationHeightValue = 0,
      kIgnoreSubRoomAreaMin = 1,
      kIgnoreSubRoomHeightMin = 2,
      kIgnoreStairRiserNumber = 3,
      kIgnoreStairRiserNumber1 = 4,
      kIncludeNichesGreater = 5
   };

   public enum AlgorithmType
   {
      kInvalid = -1,
      kFloorData = 0,
      kMainSubRoom = 1,
      kSize = 2,
   };

   public enum AreaBookScheduleExportStep
   {
      kInvalid    = -1,
      kRoom       = 0,
      kRoomHost   = 1,
      kRoomGroup  = 2,
      kRoomNFAFormula = 3,
      kRoomNFAUpdate = 4,
      kSubArea    = 5,
      kFloorArea  = 6
   };

   public enum CalculationUsage
   {
      kInvalid = -1,
      kForAreaCalculation = 0, 
      kForFloorAreaUpdate = 1, 
      kForOutput = 2           
   };

   public enum RoomReductionType
   {
      kInvalid = -1,
      kNone = 0,
      kProportional = 1,
      kFixedGlobal = 2,
      kFixedBySubareas =3
   };

   public enum RoomEnclosure
   {
      kNoEnclosure = 0,
      kRegularCaseR = 1,
      kSpecialCaseS = 2,
      /// <summary>
      /// kTotal, at 3, sits after the real cases. It can serve as an aggregate slot or a count for
      /// arrays indexed by enclosure.
      /// </summary>
      kTotal = 3
   };

   public enum RoomAreaRange
   {
      kNoRange = 0,
      kRangeA = 1,
      kRangeB = 2,
      kRangeC = 3,
      /// <summary>
      /// kTotal, at 4, follows the ranges in the same way, which gives a five-slot array from
      /// kNoRange to kTotal.
      /// </summary>
      kTotal = 4
   };

   public enum RoomState
   {
      kInvalid = -1,
      kValid = 0,
      kRedundant = 1,
      kNotEnclosed = 2,
      kNotPlaced = 3
   };

    /// <summary>
    /// PropertyStatus, may be used for parameters as well as for properties (e.g. PropertyGridView rows)
    /// </summary>
   public enum PropertyStatus
   {
      kInvalid = -1,
      /// <summary>
      /// kFirst and kNone share 0. kSize, at 10, counts the members from 0 to 9.
      /// </summary>
      kFirst = 0,
      kNone = 0,
      kModified = 1,
      kUiReadOnly = 2,
      kUiVisible = 3,
      kUiCustomValue = 4,
      kUiTextBoxBtnReadOnly = 5,
      kUiTextBoxBtnEnableButton = 6,
      kNotAvailable = 7,
      kShowModifiedValue = 8,
      kForceValueModified = 9,
      kSize = 10// Must stand at end
   };

   /// <summary>
   /// DrxParameterStatus: used for parameters only (not for properties)
   /// </summary>
   public enum PropertyParametersStatus
   {
      kInvalid = -1,
      /// <summary>
      /// This enum shares names with PropertyStatus but not values. kUiTextBoxBtnReadOnly is 5
      /// there and 4 here, so the two must not be cast into each other.
      /// </summary>
      kFirst = 0,
      kNone = 0,
      kReadOnly = 1,
      kAdd = 2,
      kNotAvailable = 3,
      kUiTextBoxBtnReadOnly = 4,
      kUiTextBoxBtnEnableButton = 5, // enable btn only and combo-box for renaming
      kShowModifiedValue = 6, // on modified dialog
      kForceValueModified = 7, // value modified on modified dialog
      kSize = 8// Must stand always at end! Represents length of enumeration
   };

   public enum ResultStatus
   {
      kOk = 0,
      kError = 1,
      kCommandDataNotSet = 2,           // Not able to get the data that a command needs
      kNullReference = 3,               // A reference that every function in question treats as NULL
      kEmptyArray = 4,                  // Array is empty
      kInvalidInput = 5,                // Input value (or string) is incapable

      kFail = 6,                        // Process failed
      kNotFound = 7,                    // Search process failed
      kFound = 8,                       // Search process succeed
      kFoundElementIdCloned = 9,

      kNotImplementedYet = 10,          // Currently process is not implemented yet, but it will be
      kNotImplementable = 11,           // No valid argumentation for implementation is known yet!

      kNotThatKindOfElement = 12,       // Element does not belong to the expected family
      kNotSet = 13,                     // Value is not set
      kNoSelection = 14,                // Did not select any element
      kNotModified = 15,                // process stopped because of non-modification
      kNullReferencesFound = 16,        // A collection has been processed, but found at least one or more NULL items
      /// <summary>
      /// As the existing comment says, the status reads in reverse: returned when the condition is
      /// false.
      /// </summary>
      kASmallerThanB = 17,              // A is smaller than B: Positive condition when false!
      kProfileWithLoops = 18,           // Profile has self-intersections

      kNotAdded = 19,
      kAdded = 20,
      kNotJalranixElement = 21,             // Element is native Revit element; not DRX element
      kIgnoreElement = 22,              // Flag that does not affect the complete process-loop. It should be understood as process warning.
      kInvalidData = 23,
      kParameterNotInitialized = 24,    // Parameter is null or has not any value
      kParameterValueAltered = 25,
      kSharedParameterDefinitionNotFound = 26,
      kSharedParameterDefinitionHasAllGuidNull = 27,  // The SP definition is not complete

      kFamilyNotFound = 28,

      kNoRoomsInProject = 29,
      kAllRoomsInProjectAreGrouped= 30,       // Occurs if a new room created is outside all groups
      kSomeRoomsInProjectAreGrouped = 31,     // Occurs if any room created is outside all groups
      kRoomIsInRevitGroup=32,

      kElementCloned = 33,              // Element has been successful cloned

      kFileNotFound = 34,

      kTransactionAborted = 35,

      kElementReferencesLost = 36,      // Used if an element has not any reference to used others (for example
                                        // it own level reference after clone, or host reference after re-create)
      kSharedParameterFileNotfound = 37,
      kNotExecutable = 38,              // Elements or process is not executable
      kOffsetNegativeToLarge = 39,      // Used for conversion CurveLoop->SketchPlane because the sketch plane can not 
                                        // be go up or down to the the growing and cutting regions are balanced

      kElementParameterIsNull = 40,     // Occours if an element or a paramter or something else is NULL

      kConvertSameUnit = 41,            // means conversion process not lead to a new value, but the new-unit and old-unit are the same
      kConversionFailed = 42,           // Process custom conversion failed
      kConvertWrongUnitType = 43,       // Usually is used if only one unit is given, the specified unit is of wrong unit-type!
      kOutOfRange = 44,                 // Process out of range (DrxValueRange)
      kRangeOpenSmaller = 45,           // Process out of range (DrxValueRange, Open) in smaller direction
      kRangeOpenLarger = 46,            // Process out of range (DrxValueRange, Open) in larger direction
      kRangeClosedSmaller= 47,          // Process out of range (DrxValueRange, Closed) in smaller direction
      kRangeClosedLarger = 48,          // Process out of range (DrxValueRange, Closed) in larger direction

      kAlreadyInList = 49,

      kNotNumeric = 50,                 // For string validation process
      kNotInteger = 51,                 // For string validation process
      kNotAlphaNumeric = 52,            // For string validation process
      kEmptyString = 53,                // For string validation process
      kContainsSpecialChars = 54,       // For string validation process; for example if '*' is not allowed in string

      kNotCompatible = 55,              // 2 elements are not compatible together

      kRemoved = 56,

      kCommittFailed = 57,

      /// <summary>
      /// This flags a comparison that found the values equal even though the requested outcome was
      /// kBigger or kSmaller.
      /// </summary>
      kEqualValues = 58,                // Values are equal (A==B) but enum result is kBigger or kSmaller; Used for comparabale objects

      kFileInUse = 59
   };

   public enum StorageType
   {
      kNone = -1,
      kBool = 0,
      kInt32 = 1,
      kDouble = 2,
      kElementId = 3,
      kString = 4,
      kByteArray = 5, 
      /// <summary>
      /// kBlockStart and kBlockEnd bracket nested groups in a stored sequence, so every start needs
      /// a matching end.
      /// </summary>
      kBlockStart=6,
      kBlockEnd = 7,
      kGuid = 8,
      kInt64 = 9
   }

   // Persitency types used as input for DRX file export and import class
   public enum PersistencyType
   {
      kInvalid = -1,
      kElementParameters = 0,
      kElementParametersImport = 1,
      kXML = 2,
      kSchedule = 3
   }

   /// <summary>
   /// Indicates 8 different bit types for usage as a flag in multiple situations
   /// like Dissector-Dialog
   /// </summary>
   public enum DissectShape
   {
      /// <summary>
      /// Each shape is a single bit, so shapes can be combined with OR and tested with AND. Zero
      /// means no bit is set, so it cannot be found by an AND test.
      /// </summary>
      kDisUnknownShape = 0,

      kDisTriangle = 0x1,
      kDisRightTriangle = 0x2,
      kDisSquare = 0x4,
      kDisRectangle = 0x8,
      kDisParallelogram = 0x10,
      kDisRhombus = 0x20,
      kDisTrapezoid = 0x40,
      kDisCircleSegment = 0x80
   };
   
   /// <summary>
   /// Enumeration of face types
   /// </summary>
   public enum FaceType
   {
      kBottom = 0,
      kTop = 1,
      kTopAndBottom = 2,
      kAll = 3,
      kAllKind = 4
   };

   public enum DrxBodyInterferenceType
   {
      kBodiesDoNotInterfere = 0,
      kBodiesTouch = 1,
      kBodiesInterfere = 2
   };

   public enum CompareStatus
   {
      /// <summary>
      /// kInvalid is -2 so that it stays apart from the -1, 0 and 1 result range of IComparable.
      /// </summary>
      kInvalid = -2,
      kSmaller = -1,
      kEquals = 0,
      kBigger = 1
   };

   /// <summary>
   /// Flags-notation for body touch computation. Can be combined with OR
   /// </summary>
   public enum BodyTouchComputeMode
   {
      /// <summary>
      /// Modes are single bits combined with OR. kDefault, at 0, sets no flag.
      /// </summary>
      kDefault = 0,
      kIgnoreHorizontal = 0x1,
      kIgnoreVertical = 0x2,
      kIgnoreUpFaces = 0x4,
      kGetDownFaces = 0x8,
      kGetOuterContour = 0x10,
      kIgnoreInsideFaces = 0x20
   };

   public enum SurfaceRange
   {
      kInvalid = -1,
      kNone = 0,
      kRangeA = 1,
      kRangeB = 2,
      kRangeC = 3
   };

   public enum DrxBoolOperType
   {
      kBoolOperUnite = 0,
      kBoolOperSubtract = 1,
      kBoolOperIntersect = 2
   }

   /// <summary>
   /// Enumeration for dialog ComboBox controls
   /// </summary>
   public enum Colors
   {
      kRed = 0,
      kYellow = 1,
      kGreen = 2,
      kCyan = 3,
      kBlue = 4,
      kMagenta = 5,
      kDarkGray = 6,
      kLightGray = 7,
      kBlack = 8,
      /// <summary>
      /// kNone sits inside the counted range at 9, so kSize, at 10, includes it as a selectable
      /// entry.
      /// </summary>
      kNone = 9,
      kSize = 10 // Must stand always at end! Represents length of enumeration
   };

   /// <summary>
   /// Enumeration of material type for room book overlay
   /// Because of transparency, surface-areas and circumferences are treated as separate elements
   /// </summary>
   public enum MaterialType
   {
      kInvalid = -1,
      /// <summary>
      /// kNotApplicable is -2, and both negative values have to be excluded before indexing with
      /// kSize.
      /// </summary>
      kNotApplicable = -2,
      kWall = 0,
      kFloor = 1,
      kSlab = 2,
      kCircumference = 3,
      kSize = 4 // Must stand at end
   };

   /// <summary>
   /// determines if the material colors should be picked from DRX element dictionary or Revit material
   /// </summary>
   public enum MaterialSource
   {
      kInvalid = -1,
      kByElement = 0,
      kCustom = 1
   };


   // Enumeration of DRX events used to register the handler of these events
   public enum EventType
   {
      /// <summary>
      /// kInvalid is -2 and so leaves -1 unused.
      /// </summary>
      kInvalid = -2,
      kApplicationClosing = 0,
      kDialogBoxShowing = 1,
      kDocumentClosed = 2,
      kDocumentClosing = 3,
      kDocumentCreated = 4,
      kDocumentCreating = 5,
      kDocumentOpened = 6,
      kDocumentOpening = 7,
      kDocumentPrinted = 8,
      kDocumentPrinting = 9,
      kDocumentSaved = 10,
      kDocumentSavedAs = 11,
      kDocumentSaving = 12,
      kDocumentSavingAs = 13,
      kDocumentSynchronizedWithCentral = 14,
      kDocumentSynchronizingWithCentral = 15,
      kDocumentChanged = 16,
      kElementsChanged = 17,
      kFileExported = 18,
      kFileExporting = 19,
      kFileImported = 20,
      kFileImporting = 21,
      kIdling = 22,
      kViewActivated = 23,
      kViewActivating = 24,
      kViewPrinted = 25,
      kViewPrinting = 26,
      /// <summary>
      /// This event is not a host application event but one raised by the add-in on the first run
      /// of a command.
      /// </summary>
      kJALRANIXCommandExecutedFirstTime = 27
   }
   public enum PromptType
   {
      kNone = -1, 
      kPickOneElement = 0, 
      kSelectElements = 1, 
      kHighlight = 2
   };

   public enum MenuItems
   {
      kInvalid = -1,
      kAdd = 0,
      kAddSelection = 1,
      kAddFaceSelection = 2,
      kDelete = 3,
      kCollapseAll = 4,
      kExpandAll = 5,
      kDeleteOverrides = 6,
      kHighlight = 7
   }

   public enum Modify
   {
      kNone = 0,
      kCreate = 1,
      kModify = 2,
      kErase = 3
   }

   // <summary>
   // Enumeration of control events used to consider specific events that happen for a control.
   // <seealso cref="Jalranix.DrxData.DrxProperties.DrxIDataPropertiesEditor"/>
   // </summary>
   public enum ControlEvent
   {
      kInvalid = -1,
      kPropertyGridViewCellClick = 0,
      kPropertyGridViewCellValidating = 1,
      kPropertyGridViewCellEndEdit    = 2,
      kPropertyGridViewCellMultiEditFinished = 3
   }

   // <summary>
   // Enumeration of property editor events used to consider specific events that happen related to a  
   // <seealso cref="Jalranix.DrxData.DrxProperties.DrxIDataPropertiesEditor"/>
   // </summary>
   public enum PropertyEvent
   {
      kInvalid = -1,
      kPropertyModified = 0,
      
      kMenuItemStart = 1, // Property editor might need some information because a menu item has been chosen
      kMenuItemFinish = 2, // Property editor might need some information because a menu item has been chosen

      kPropertyDialogComboBoxFamilyChanged = 3,
      kPropertyDialogComboBoxTypeChanged = 4,
      kPropertyDialogButtonLoadClick = 5,
      kPropertyDialogButtonDuplicateClick = 6,
      kPropertyDialogButtonRenameClick = 7,
      kPropertyDialogButtonDeleteClick = 8,
      kPropertyDialogButtonClick_BeforeDelete = 9,
      kPropertyDialogButtonClick_BeforeRename = 10
   }

   /// <summary>
   /// DRX Element edit mode defines what kind of edit user interface is suitable for a DRX element and its parameters.
   /// </summary>
   public enum EditMode
   {
      kInvalid = -1,
      kListSingleEdit = 0,
      kListMultiEdit = 1,
      kGridMultiEdit = 2
   }


   public enum GeometryType
   {
      kLine = 0,
      kArc = 1
   }

   /// <summary>
   /// Indicates location for aligning overlappers on axis by a given factor.
   /// </summary>
   public enum Location
   {
      ///<value> Location invalid </value>
      kInvalid = -2,
      ///<value> Aligns a region to the left a given factor. </value>
      kLeft = 0,
      ///<value> Aligns a region directly on axis. </value>
      kOnAxis = 1,
      ///<value> Aligns a region to the right a given factor. </value>
      kRight = 2
   }

   /// <summary>
   /// Indicates round mode used for factors.
   /// </summary>
   public enum Round
   {
      ///<value> Rounding up, that is for example 49.2f becomes 50.0f using double-precision. </value>
      kUp = 0,
      ///<value> Rounding down, that is for example 49.2f becomes 49.0f using double-precision. </value>
      kDown = 1,
      ///<value> No rounding, that is for example 49.2f remains 49.2f using double-precision. </value>
      kNot = 2
   }

   public enum PointContourPosition
   {
      kOnVertex = 0,
      kOnCurve = 1,
      kInside = 2,
      kOutside = 3,
      kNone = 4
   }

   public enum PlaneSectionType
   {
      kError = -1,
      kAbove = 0,
      kBelow = 1,
      kIntersect = 2
   }

   public enum Culture
   {
      kInvalid = -1,
      kFirst = 0,
      /// <summary>
      /// Aliases mark ranges. Project cultures run from 0 to 1, neutral and German. All cultures
      /// run from 0 to 5.
      /// </summary>
      kFirstProject = 0,
      kNeutral = 0,
      kGerman = 1,
      kLastProject = 1,
      kRussian = 2,
      kPolish = 3,
      kBrazil = 4,
      kFrench = 5,
      kLast = 5,
   }

   /// <summary>
   /// Indicates whether the DRX object is for building level only (independent on levels)
   /// or whether the level parameter has to be used for assignments and other computations.
   /// (Distinguishes between inter-level information and only-this-level information.)
   /// </summary>
   public enum ComputationHeight
   {
      kUndefined = -1,
      ///<value>  Indicates that the DRX object should be computed for this level only.</value>
      kByLevel = 0,
      ///<value>  Indicates that the DRX object should be computed for all levels.</value>
      kByFloor = 1
   };

   /// <summary>
   /// DataType, commonly used in DrxData subassembly
   /// </summary>
   public enum DataType
   {
      kInvalid = -1,
      ///<value>Options data</value>
      kOptionsData = 0,
      /// <summary>
      /// kSize, at 1, counts the data types from kOptionsData upward.
      /// </summary>
      kSize = 1
   }
}
