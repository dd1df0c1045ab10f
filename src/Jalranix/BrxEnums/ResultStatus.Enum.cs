/*
 * Lists the status codes that operations return, grouped into general outcomes, unit conversion,
 * validation, highlight refusals and BuildingBook quantity checks. kOk is the only member with an
 * explicit value. Every other member follows it in declaration order, so each number depends on
 * the member's position.
 */
namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum ResultStatus
    {
        /// <summary>
        /// kOk is the only member equal to zero, so default(ResultStatus) and an unassigned
        /// ResultStatus field both read as kOk.
        /// </summary>
        kOk = 0,
        kError,
        kCommandDataNotSet,
        kNullReference,
        kEmptyArray,
        kInvalidInput,
        kFail,
        /// <summary>
        /// kNotFound is 7 and kFound is 8, and neither equals kOk, so a test for kOk alone does not
        /// count a successful search as success.
        /// </summary>
        kNotFound, 
        kFound,
        kFoundElementIdCloned, // used in BrxElement.insertClonedRevitElement
        kNotImplementedYet,
        kNotImplementable,
        kNotThatKindOfElement,
        kNotSet,
        kValueOverridden,
        kNoSelection,
        kNotModified,
        kNullReferencesFound,
        kASmallerThanB,
        kProfileWithLoops,
        kNotAdded,
        kAdded,
        kNotJalranixElement,
        kIgnoreElement,
        kInvalidData,
        kParameterNotInitialized,
        kParameterHasNoValue,
        kSharedParameterDefinitionNotFound,
        kSharedParameterDefinitionHasAllGuidNull,
        kFamilyNotFound,
        kNoRoomsInProject,
        kAllRoomsInProjectAreGrouped,
        kSomeRoomsInProjectAreGrouped,
        kRoomIsInRevitGroup,
        kElementCloned,
        kFileNotFound,
        kTransactionAborted,
        kElementReferencesLost,
        kSharedParameterFileNotfound,
        kNotExecutable,

        kOffsetNegativeToLarge, // used in BrxRoomBase.updateLocationPoint()
        kElementParameterIsNull, // used in BrxRoomBase.updateLocationPoint()

        // Unit conversions
        kConvertSameUnit,
        /// <summary>
        /// Converting between identical units has its own code, kConvertSameUnit, rather than kOk,
        /// and it is distinct from both failure codes here.
        /// </summary>
        kConversionFailed,
        kConvertWrongUnitType,

        // Validation routine stati
        kOutOfRange, 
        /// <summary>
        /// These four codes separate a value below the bound from one above it, and an open bound
        /// from a closed one.
        /// </summary>
        kRangeOpenSmaller,
        kRangeOpenLarger,
        kRangeClosedSmaller,
        kRangeClosedLarger,
        kAlreadyInList,
        kNotNumeric,
        kNotInteger,
        kNotAlphaNumeric,
        kEmptyString,
        kContainsSpecialChars,
        kNotCompatible,
        kRemoved,
        kCommittFailed,
        kEqualValues, 
        kFileInUse, 
        kDataGrouped,
        kDataNotGrouped,

		/// <summary>
		/// Each quantity in this block has both a Zero code and an NA code;
		/// kNoHighlightInvalidElement, kNoHighlightNotCalculated, kNoHighlightValueOverriden and
		/// kNoHighlightNumericValue are the only unpaired members.
		/// </summary>
		kNoHighlightAreaZero,
		kNoHighlightAreaNA,
		kNoHighlightSurfaceZero,
		kNoHighlightSurfaceNA,
		kNoHighlightExteriorSurfaceZero,
		kNoHighlightExteriorSurfaceNA,
		kNoHighlightInteriorSurfaceZero,
		kNoHighlightInteriorSurfaceNA,
		kNoHighlightVolumeZero,
		kNoHighlightVolumeNA,
		kNoHighlightInnerRevealsZero,
		kNoHighlightInnerRevealsNA,
		kNoHighlightOuterRevealsZero,
		kNoHighlightOuterRevealsNA,
		kNoHighlightSideAreaZero,
		kNoHighlightSideAreaNA,
		kNoHighlightInvalidElement,
		kNoHighlightNotCalculated,
		kNoHighlightValueOverriden,
		kNoHighlightNumericValue,
		kNoHighlightFootingAreaNA, // no Highlight possible   "n.a."     added for BPQ
		kNoHighlightGirthedAreaNA, // no Highlight possible   "n.a."     added for BPQ
		kNoHighlightFootingAreaZero, // no Highlight possible  "0.00 m2" added for BPQ
		kNoHighlightGirthedAreaZero, // no Highlight possible  "0.00 m2" added for BPQ
		kNoHighlightFreeFacesAreaZero, //BuildingBook
		kNoHighlightFreeFacesAreaNA, //BuildingBook
		kNoHighlightFrontFacesAreaZero, //BuildingBook
		kNoHighlightFrontFacesAreaNA, //BuildingBook
		kNoHighlightUpperFacesAreaZero, //BuildingBook
		kNoHighlightUpperFacesAreaNA, //BuildingBook
		kNoHighlightCircumferenceZero, //BuildingBook
		kNoHighlightCircumferenceNA, //BuildingBook
		kNoHighlightGableLengthZero, //BuildingBook
		kNoHighlightGableLengthNA, //BuildingBook
		kNoHighlightEaveLengthZero, //BuildingBook
		kNoHighlightEaveLengthNA, //BuildingBook
		kNoHighlightRidgeLengthZero, //BuildingBook
		kNoHighlightRidgeLengthNA, //BuildingBook
		kNoHighlightHipRafterLengthZero, //BuildingBook
		kNoHighlightHipRafterLengthNA, //BuildingBook
		kNoHighlightValleyLengthZero, //BuildingBook
		kNoHighlightValleyLengthNA, //BuildingBook
		kNoHighlightFootprintAreaZero, //BuildingBook
		kNoHighlightFootprintAreaNA, //BuildingBook

		kFilterOut, 
		kDoNotFilterOut,
		/// <summary>
		/// From this member to the end the names run in alphabetical order, and a member inserted
		/// in that order shifts the value of every later member.
		/// </summary>
		kAreaIncreased,
		kAreaMerged,
		kBbiAttemptingToModifyObsoleteCalculationType,
		/// <summary>
		/// Six codes per quantity, for Carbon, Cost, Ghg, Isvt, Leed and Mass: a Density and a
		/// plain variant of each of ExistanceIsZero, NotAvail and NotValid.
		/// </summary>
		kBbiCarbonDensityExistanceIsZero,
		kBbiCarbonDensityNotAvail,
		kBbiCarbonDensityNotValid,
		kBbiCarbonExistanceIsZero,
		kBbiCarbonNotAvail,
		kBbiCarbonNotValid,
		kBbiCostDensityExistanceIsZero,
		kBbiCostDensityNotAvail,
		kBbiCostDensityNotValid,
		kBbiCostExistanceIsZero,
		kBbiCostNotAvail,
		kBbiCostNotValid,
		kBbiGhgDensityExistanceIsZero,
		kBbiGhgDensityNotAvail,
		kBbiGhgDensityNotValid,
		kBbiGhgExistanceIsZero,
		kBbiGhgNotAvail,
		kBbiGhgNotValid,
		kBbiIsvtDensityExistanceIsZero,
		kBbiIsvtDensityNotAvail,
		kBbiIsvtDensityNotValid,
		kBbiIsvtExistanceIsZero,
		kBbiIsvtNotAvail,
		kBbiIsvtNotValid,
		kBbiLeedDensityExistanceIsZero,
		kBbiLeedDensityNotAvail,
		kBbiLeedDensityNotValid,
		kBbiLeedExistanceIsZero,
		kBbiLeedNotAvail,
		kBbiLeedNotValid,
		kBbiMassDensityExistanceIsZero,
		kBbiMassDensityNotAvail,
		kBbiMassDensityNotValid,
		kBbiMassExistanceIsZero,
		kBbiMassNotAvail,
		kBbiMassNotValid,
		kBrxStatusTooFewSegments,
		kDefault,
		kDegenerate,
		kDoubleDefinition,
		kElementInvalid,
		kFailedButSubcomponentNotFound,
		kFailedToGetRawData,
		kHilightNo,
		kInClass,
		kIncomplete,
		kIsNoQuantityTypeModifiable,
		kMixed,
		kMultipleBodies,
		kNoIntersection,
		kNotDependent,
		kNotEditableByTolerance,
		kNotJoined,
		kNotProcessed,
		kNotUniqueResults,
		kOKNotEditable,
		kOkNotInProject,
		kOwningElementChanged,
		kQuantDataCanBeHighlighted,
		kReparent,
		kSucceededButCannotApply,
		kUnsucsessfullHighlightSearch,
		/// <summary>
		/// Because this is the last member, new members added after it leave every existing value
		/// unchanged.
		/// </summary>
		kValueCalculateOnDemand
	}
}
