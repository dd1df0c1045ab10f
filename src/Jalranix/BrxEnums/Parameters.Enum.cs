/*
 * Numbers the parameter identifiers as contiguous ranges, each bracketed by First and Last aliases
 * that share a value with a real entry. C# gives an implicit member the previous value plus one,
 * even when the previous member is an alias, so the ranges follow each other without gaps. The
 * BuildingBook schedule block spans 4 to 87, its follow-on block spans 88 to 89, the BPQ schedule
 * block spans 93 to 115, and kParSize ends at 154. A test between a First and a Last stays correct
 * only while new members go inside those brackets.
 */
namespace Jalranix.BrxEnums
{
    // Enum                        : kParSomeName
    // Else must be, start with    : kPar SomeName
    // Else mustn't, start with    : k  SomeName
    public enum Parameters
    {
        /// <summary>
        /// At -1 it lies outside every range that starts at kParFirst.
        /// </summary>
        kParInvalid = -1,

        kParFirst = 0,

        kBuildingBookFirst = kParFirst,

        /// <summary>
        /// kParFirst, kBuildingBookFirst and kBbiBuildNumber all equal 0, so Enum.ToString on 0 may
        /// return any one of these names.
        /// </summary>
        kBbiBuildNumber = kBuildingBookFirst,
        kBbiOptions,
        kBbiDictionaryCalculationType,

        /// <summary>
        /// Value 3 is inside the BuildingBook range but comes before kBuildingBookScheduleFirst, so
        /// a test between the schedule First and Last excludes it.
        /// </summary>
        kParBbiQuantityIdExtendedData,
        /// <summary>
        /// Takes the value 4, and kBbiScheduleQuantityID aliases it so that the schedule block
        /// starts on a real entry.
        /// </summary>
        kBuildingBookScheduleFirst,

        kBbiScheduleQuantityID = kBuildingBookScheduleFirst,
        kBbiScheduleAddin,
        kBbiScheduleAddinID,
        kBbiSheduleMaterialLabel,
        kBbiScheduleMaterial,
        kBbiScheduleMaterialText,
        kBbiScheduleAreaNet,
        kBbiScheduleAreaGross,
        kBbiScheduleVolumeNet,
        kBbiScheduleVolumeGross,
        kBbiScheduleMeasurements,
        kBbiScheduleLength,
        kBbiScheduleHeight,
        kBbiScheduleThickness,
        kBbiScheduleFunction,
        kBbiScheduleStructuralUsage,
        kBbiScheduleHostElementName,
        kBbiScheduleHostElementID,
        kBbiScheduleHostQuantityID,
        kBbiScheduleCircumference,
        kBbiScheduleComponentName,
        kBbiScheduleComponentFunction,
        kBbiScheduleFamily,
        kBbiScheduleType,
        kBbiScheduleSubelementFamily,
        kBbiScheduleSubelementType,
        kBbiScheduleSubelementName,
        kBbiScheduleSubelementID,
        kBbiScheduleCategory,
        kBbiScheduleCategoryID,
        kBbiScheduleSubcategory,
        kBbiScheduleSubcategoryID,
        kBbiScheduleQuantityType,
        kBbiScheduleQuantityTypeID,
        kBbiScheduleQuantityDetectionType,
        kBbiScheduleComments,
        kBbiScheduleDescription,
        kBbiScheduleProject,
        kBbiScheduleLevel,
        kBbiScheduleConstruction,
        kBbiScheduleElementName,
        kBbiScheduleOriginalCategory,
        kBbiScheduleOriginalFamily,
        kBbiScheduleOriginalType,
        kBbiScheduleOriginalElementRevitIDs, 
        kBbiScheduleInnerReveals,
        kBbiScheduleOuterReveals,
        kBbiScheduleLocationFunction,
        kBbiScheduleElementID,
        kBbiScheduleWidth,
        kBbiScheduleStop,
        kBbiScheduleDepth,
        kBbiSchedulePhaseCreated,
        kBbiSchedulePhaseDemolished,
        kBbiScheduleHaveOverrides, 
        kBbiScheduleColumnStyle, 
        kBbiScheduleSideArea, 
        kBbiScheduleIsStructure,
        kBbiScheduleElementCount,
        kBbiScheduleComponentCount, 

        kBbiScheduleEaveLength,
        kBbiScheduleOverhang,
        kBbiScheduleExteriorSurfaceGross,
        kBbiScheduleExteriorSurfaceNet,
        kBbiScheduleFootingArea,
        kBbiScheduleFootprintArea,
        kBbiScheduleFreeSurface,
        kBbiScheduleFrontFacesArea,
        kBbiScheduleGableOverhang,
        kBbiScheduleGableLength,
        kBbiScheduleGirthedArea,
        kBbiScheduleHipRafterLength,
        kBbiScheduleInteriorSurfaceGross,
        kBbiScheduleInteriorSurfaceNet,
        kBbiScheduleRidgeHeight,
        kBbiScheduleRidgeLength,
        kBbiScheduleRiserHeight,
        kBbiScheduleSlope, 
        kBbiScheduleSteps,
        kBbiScheduleTreadDepth,
        kBbiScheduleTouchingFaceArea,
        kBbiScheduleValleyLength,
        kBbiScheduleVerticalArea,

        /// <summary>
        /// Value 87; a schedule member added after this one also needs kBuildingBookScheduleLast
        /// moved, or it falls outside the schedule range.
        /// </summary>
        kBbiScheduleMultistoryTopLevel,
        kBuildingBookScheduleLast = kBbiScheduleMultistoryTopLevel,

        /// <summary>
        /// Implicitly 88, one past the alias above it, so this block follows the schedule block
        /// directly.
        /// </summary>
        kBuildingBookScheduleDEUFirst,

        kBbiScheduleAreaVOB = kBuildingBookScheduleDEUFirst,
        kBbiScheduleVolumeVOB,

        kBuildingBookScheduleDEULast = kBbiScheduleVolumeVOB,

        /// <summary>
        /// Equals 89, so the whole BuildingBook range runs from 0 to 89 and includes both members
        /// of the block above.
        /// </summary>
        kBuildingBookLast = kBuildingBookScheduleDEULast,

        /// <summary>
        /// These three members take 90 to 92 and belong to neither the BuildingBook range nor the
        /// BPQ schedule range.
        /// </summary>
        kParBPQQuantityIdExtendedData,
        kParBPQDictionaryCalculationType,
        kParBPQBuildNumber,

        kBPQScheduleFirst,

        kBPQScheduleElementName = kBPQScheduleFirst,
        kBPQScheduleOpeningCategory,
        kBPQScheduleLevel,
        kBPQScheduleQuantityID,
        kBPQScheduleFamily,
        kBPQScheduleType,
        kBPQScheduleMaterials,
        kBPQScheduleCount,
        kBPQScheduleHeight,
        kBPQScheduleWidth,
        kBPQScheduleArea,
        kBPQScheduleCircumference,
        kBPQScheduleStopLeftRight,
        kBPQScheduleDepth, 
        kBPQScheduleVolume, 
        kBPQScheduleQuntityElementID, 
        kBPQScheduleElementCutName,
        kBPQScheduleElementCutID,
        kBPQScheduleHostElementName,
        kBPQScheduleHostElementID,
        kBPQScheduleCategory,
        kBPQScheduleCategoryID,
        kBPQScheduleLabel,

        kBPQScheduleLast = kBPQScheduleLabel,

        /// <summary>
        /// kParLast equals 115, the last BPQ schedule entry, so the members below take 116 onward
        /// and lie beyond kParLast.
        /// </summary>
        kParLast = kBPQScheduleLast,
        kApplicableCategory,
        kCategoryPartType,
        kCategoryType,
        kComplexSchedule,
        kCost,
        kDocTitle,
        kError,
        kErrorCode,
        kEstimateOrigin,
        kFilterCategory,
        kFilterFamileId,
        kFilterFamilyName,
        kHostedElementCurrentIndex,
        kHostedElementID,
        kHostedElementName,
        kInstanceName,
        kLogicInfo,
        kManufacturerReference,
        kMasterModelTitle,
        kMaterials,
        kNamePartType,
        kObjectCategoryIndex,
        kObjectType,
        kOverridenFieldsString,
        kPartType,
        kProjectName,
        kProjectNumber,
        kQuantity,
        kResultsType,
        kRowType,
        kScheduleName,
        kSecondaryArea,
        kSummaryLevel,
        kSwingAreaTypeEnum,
        kTypeMark,
        kUniqueIdRevit,
        kWindowProductionRatePerDay,
        kWindowProductionRatePerHour,
        /// <summary>
        /// Value 154, one more than kWindowProductionRatePerHour, which equals the number of
        /// distinct values from 0 to 153.
        /// </summary>
        kParSize,
    };
}
