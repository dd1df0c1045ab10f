/*
 * Defines the enumerations used for element and data kinds, calculation options, geometry modes,
 * dialog and document events, commands and cultures. Most start with a member at -1 so that the
 * first real member is 0. Several end with kSize, which in most of them is one past the last real
 * member and so equals the count of members numbered from 0. A few set explicit values that break
 * this plain counting; those members are commented where it matters.
 */
namespace Jalranix.BrxEnums
{
    public enum AlgorithmType
    {
        kInvalid = -1,
        kBbiBuildingBookCalculation,
        kBbiWall,
        kBbiDetectElements,
        kBbiQuantityIDs,
        kBbiScheduleExport,
        kBbiMultiElementParts,
        kBbiCurtainWall,
        kBbiWDOWindow,
        kBbiWDODoor,
        kBbiWDOOpening,
        kBbiCurtainMullion,
        kBbiCurtainSystem,
        kBbiCurtainPanel,
        kBbiStackedWall,
        kBbiFloor,
        kBbiFoundationSlab,
        kBbiIsolatedFoundation,
        kBbiStructuralFraming,
        kBbiColumn,
        kBbiBeamSystem,
        kBbiTruss,
        kBbiBasicCeiling,
        kBbiCeiling,
        kBbiRoof,
        kBbiGlazingRoof,
        kBbiRoofSoffit,
        kBbiStair,
        kBbiRamp,
        kBbiRailings,
        kBbiDeuWall,
        kBbiDeuFloor,
        /// <summary>
        /// Counting from kBbiBuildingBookCalculation at 0, kBbiDeuFloor is 30, so kSize is 31, the
        /// number of algorithm kinds with kInvalid not counted.
        /// </summary>
        kSize,
    }

    public enum AreaCalculationType
    {
        /// <summary>
        /// Values run from kLiving at 0 to kFLA_NFA at 9, and there is no kSize member to give the
        /// count.
        /// </summary>
        kInvalid = -1,
        kLiving,
        kLivingNoReduction,
        kUnfinished,
        kUnfinishedFixedReduction,
        kReal,
        kUnfinishedLivingReal,
        kLivingReal,
        kFLA_2BV,
        kFLA_2BVForm,
        kFLA_NFA
    }

    public enum BodyTouchComputeMode
    {
        /// <summary>
        /// kDefault is 0 and every other member is a single bit, so modes combine with bitwise OR
        /// and are tested with AND. For example, kIgnoreHorizontal | kIgnoreUpFaces is 5, which has
        /// no member of its own and is checked with (mode &amp; kIgnoreUpFaces) != 0.
        /// </summary>
        kDefault,
        kIgnoreHorizontal = 1,
        kIgnoreVertical = 2,
        kIgnoreUpFaces = 4,
        kGetDownFaces = 8,
        kGetOuterContour = 16,
        kIgnoreInsideFaces = 32
    }

    public enum BrxBodyInterferenceType
    {
        /// <summary>
        /// No explicit values are set, so kBodiesDoNotInterfere is 0, which is the default of an
        /// uninitialised field of this type, and kInlaying is 4.
        /// </summary>
        kBodiesDoNotInterfere,
        kBodiesTouch,
        kBodiesInterfere,
        kContained,
        kInlaying
    }

    public enum BrxBoolOperType
    {
        /// <summary>
        /// kBoolOperUnite is 0 and so is the default value; subtract is 1 and intersect is 2.
        /// </summary>
        kBoolOperUnite,
        kBoolOperSubtract,
        kBoolOperIntersect
    }

    public enum BuildingBookConsideredHeightWidth
    {
        /// <summary>
        /// Because kUndefined is -1, a default-initialised value is kHeightWidth (0), not
        /// kUndefined.
        /// </summary>
        kUndefined = -1,
        kHeightWidth,
        kRoughHeightWidth,
        kGeometryBased

    }

    public enum BuildingBookExportToSchedule
    {

        /// <summary>
        /// kGenerateProjectData is 0, kBbiSchedule is 22, kExportToAll is 23 and kSize is 24, so
        /// kSize counts every member from 0 with kExportToAll included.
        /// </summary>
        kInvalid = -1,
        kGenerateProjectData,
        kWallData,
        kWindowData,
        kDoorData,
        kOpeningData,
        kFloorData,
        kCeilingData,
        kRoofData,
        kRoofSoffitData,
        kColumnData,
        kStructuralColumnData,
        kStructuralFramingData,
        kStructuralFoundationSlabData,
        kTrussData,
        kBeamSystemData,
        kCurtainSystemsData,
        kCurtailPanelsData,
        kCurtailWallMullionData,
        kStairData,
        kRampData,
        kRailingData,
        kMultiElementPartData,
        kBbiSchedule,
        kExportToAll,
        kSize,
    }

    public enum BuildingBookSelectionMethod
    {
        kUndefined = -1,
        kFilterElementsOnDialog,
        kSelectGraphicallyInProject,
        kLevel,
        kWhole
    }
    public enum BuildingBookStandard
    {
        kInvalid = -1,
        /// <summary>
        /// kInternational is 0xc9 (201), so kDeu follows at 202. kSize is set to 0xca, also 202,
        /// and the two members after it continue at 203 and 204. kSize here is neither a count nor
        /// the last value, and kDeu and kSize compare equal.
        /// </summary>
        kInternational = 0xc9,
        kDeu,
        kSize = 0xca,
        kBrxTimberStandard,
        kTypeDimensioning
    }

    public enum BuildingPartType
    {
        /// <summary>
        /// kNone is 0, not -1, so default(BuildingPartType) is kNone; kVoid is 6.
        /// </summary>
        kInvalid = -1,
        kNone,
        kElementAutomatic,
        kLayerAutomatic,
        kMainSubAreaAutomatic,
        kSubAreaAutomatic,
        kSubAreaNumerical,
        kVoid
    }

    public enum CellEvent
    {
        /// <summary>
        /// Before and after events alternate, so each kBefore value is even and its kAfter partner
        /// is the next odd value, for example kBeforeCollapse 2 and kAfterCollapse 3.
        /// </summary>
        kInvalid = -1,
        kBeforeExpand,
        kAfterExpand,
        kBeforeCollapse,
        kAfterCollapse,
        kBeforeExpandAll,
        kAfterExpandAll,
        kBeforeCollapseAll,
        kAfterCollapseAll
    }

    public enum Commands
    {
        /// <summary>
        /// kBuildingbook_Calculate is 0 and kBuildingbook_PurgeBPQ2014 is 10, so kSize is 11, the
        /// number of commands.
        /// </summary>
        kNone = -1,
        kBuildingbook_Calculate,
        kBuildingbook_ChangeUILanguage,
        kBuildingbook_CalculationOptions,
        kBuildingbook_QIDsShow,
        kBuildingbook_QIDsHide,
        kBuildingbook_MaterialIDsShow,
        kBuildingbook_MaterialIDsHide,
        kBuildingbook_SelectByQID,
        kBuildingbook_HideShowByCategory,
        kBuildingbook_CategoryAssignment,
        kBuildingbook_PurgeBPQ2014,
        kSize
    }

    public enum CompareStatus
    {
        /// <summary>
        /// The three real values follow the sign convention of IComparable.CompareTo. CompareTo may
        /// return any negative or positive number, though, so casting its result gives a named
        /// member only for -1, 0 or 1; kInvalid at -2 lies outside that range.
        /// </summary>
        kInvalid = -2,
        kSmaller = -1,
        kEquals = 0,
        kBigger = 1
    }

    public enum ComputationHeight
    {
        kUndefined = -1,
        kByLevel,
        kByFloor
    }

    public enum ControlEvent
    {
        kInvalid = -1,
        kPropertyGridViewCellClick,
        kPropertyGridViewCellValidating,
        kPropertyGridViewCellEndEdit,
        kPropertyGridViewCellMultiEditFinished,
        kPropertyGridViewCellSelected,
        kStatusChanged
    }

    public enum Culture
    {
        kInvalid = -1,
        kFirst = 0,
        kFirstProject = 0,
        kNeutral = 0,
        /// <summary>
        /// kGerman follows kNeutral, so it is 1, the same value as kLastProject; the range
        /// kFirstProject to kLastProject therefore holds only 0 and 1.
        /// </summary>
        kGerman,
        kLastProject = 1,
        /// <summary>
        /// An implicit value follows the member just above it, so kRussian is kLastProject + 1 = 2.
        /// Polish, Brazil and French get 3, 4 and 5, and kLast equals kFrench, so kFirst to kLast
        /// spans six cultures.
        /// </summary>
        kRussian,
        kPolish,
        kBrazil,
        kFrench,
        kLast = 5
    }

    /// <summary>
    /// kSize is the count of data types from kBbiOptionsData (0) to the last member before it.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Every member from kBbiOptionsData to kZone takes an implicit value, so inserting one
        /// moves all later values and kSize up by one.
        /// </summary>
        kInvalid = -1,
        kBbiOptionsData,
        kBbiWallData,
        kBbiWallLayerData,
        kBbiWallLayerSubareaData,
        kBbiMultiElementPartData,
        kBbiWindows,
        kBbiDoors,
        kBbiOpenings,
        kBbiCurtainWallData,
        kBbiCurtainMullionData,
        kBbiCurtainMullionSubareaData,
        kBbiCurtainSystemData,
        kBbiCurtainPanelData,
        kBbiCurtainPanelSubareaData,
        kBbiStackedWallData,
        kBbiSubcomponentData,
        kBbiSubcomponentWithMaterialData,
        kBbiCategoryAssignmentData,
        kBbiCategoryAssignmentDataArray,
        kBbiBuildingbookCategoryAssignmentDataArray,
        kBbiFloorData,
        kBbiFloorLayerData,
        kBbiFloorLayerSubareaData,
        kBbiColumnData,
        kBbiStructuralFramingData,
        kBbiStructuralFramingLayerData,
        kBbiTrussData,
        kBbiBeamSystemData,
        kBbiBasicCeilingData,
        kBbiBasicCeilingSubareaData,
        kBbiCompoundCeilingData,
        kBbiCompoundCeilingLayerData,
        kBbiCompoundCeilingLayerSubareaData,
        kBbiBasicRoofData,
        kBbiBasicRoofLayerData,
        kBbiBasicRoofLayerSubareaData,
        kBbiGlazingRoofData,
        kBbiRoofSoffitData,
        kBbiRoofSoffitLayerData,
        kBbiRoofSoffitLayerSubareaData,
        kBbiFoundationSlabData,
        kBbiFoundationSlabLayerData,
        kBbiFoundationSlabLayerSubareaData,
        kBbiIsolatedFoundationData,
        kBbiStairData,
        kBbiRampData,
        kBbiRailingData,
        kBbiStairSubcomponentData,
        kBbiOptionsQuantityData,
        kBbiIsolatedFoundationSubcomponentData,
        kBasic,
        kBbeGroupsData,
        kBbiGlazingRoofComponent,
        kBdDimensionsSummarize,
        kBdFloatSummarized,
        kBdLengthSummarized,
        kBdNrComputedSummarized,
        kBdNrElemsSummarize,
        kBdNrHaveOverridesSummarized,
        kBdNrInvalidPartsSummary,
        kBdNrLayersSummarized,
        kBdVolumeSummarized,
        kBldgedit,
        kBldgpart,
        kBldgsizehier,
        kBrxQuantityData,
        kCheck,
        kConfigupdt,
        kConfiguration,
        kDataBibSubPartition,
        kDataBibWallArea,
        kImport,
        kLevel,
        kElmttype,
        kMaterial,
        kModel3dview,
        kModelview,
        kNmbring,
        kNmbringopts,
        kObjstrtab,
        kOpening,
        kQuantities,
        kRampEdgeSub,
        kSchedule,
        kScopeview,
        kScriptdir,
        kScriptlib,
        kSpace,
        kSurface,
        kExport,
        kZone,
        /// <summary>
        /// kZone is 90, so kSize is 91.
        /// </summary>
        kSize
    }

    public enum DissectShape
    {
        /// <summary>
        /// kDisUnknownShape is 0 and each shape after it is its own bit, from 1 up to 0x80 (128).
        /// Shapes can therefore be OR-ed into one value, for example kDisSquare | kDisRectangle is
        /// 12, and tested with AND.
        /// </summary>
        kDisUnknownShape,
        kDisTriangle = 1,
        kDisRightTriangle = 2,
        kDisSquare = 0x04,
        kDisRectangle = 0x08,
        kDisParallelogram = 0x10,
        kDisRhombus = 0x20,
        kDisTrapezoid = 0x40,
        kDisCircleSegment = 0x80
    }

    public enum EditMode
    {
        kInvalid = -1,
        kListSingleEdit,
        kListMultiEdit,
        kGridMultiEdit,
        kConstrained
    }

    /// <summary>
    /// kApplicationClosing is pinned to 0 and the rest count up from it, so
    /// kJALRANIXCommandExecutedFirstTime is 27.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// kInvalid is -2, so the value -1 has no member in this enum.
        /// </summary>
        kInvalid = -2,
        kApplicationClosing = 0,
        kDialogBoxShowing,
        kDocumentClosed,
        kDocumentClosing,
        kDocumentCreated,
        kDocumentCreating,
        kDocumentOpened,
        kDocumentOpening,
        kDocumentPrinted,
        kDocumentPrinting,
        kDocumentSaved,
        kDocumentSavedAs,
        kDocumentSaving,
        kDocumentSavingAs,
        kDocumentSynchronizedWithCentral,
        kDocumentSynchronizingWithCentral,
        kDocumentChanged,
        kElementsChanged,
        kFileExported,
        kFileExporting,
        kFileImported,
        kFileImporting,
        kIdling,
        kViewActivated,
        kViewActivating,
        kViewPrinted,
        kViewPrinting,
        kJALRANIXCommandExecutedFirstTime
    }

    public enum FaceType
    {
        /// <summary>
        /// kPlanar is 0 and kRuled is 3, so kSize is 4, the number of face kinds; kNone at -1 is
        /// outside that count.
        /// </summary>
        kNone = -1,
        kPlanar,
        kPlanarWithArcs,
        kCylindrical,
        kRuled,
        kSize
    }

    public enum FamilyId
    {
        /// <summary>
        /// kBBIQuantityId is 0 and is the only member other than kInvalid.
        /// </summary>
        kInvalid = -1,
        kBBIQuantityId
    }

    /// <summary>
    /// kFirst, kBbiFirst and kBbiDeuOptionsWallIgnoreByArea are all 0. Counting on from there,
    /// kBbiIsolatedFoundation is 50, the same value as kBbiLast and kLast, and kSize is 51.
    /// kBrxMultiElementPart (51) lies outside the groups.
    /// </summary>
    public enum FieldGroups
    {
        kInvalid = -1,
        kFirst = 0,
        kBbiFirst = 0,
        kBbiDeuOptionsWallIgnoreByArea = 0,
        kBbiDeuOptionsWallIgnoreByVolume,
        kBbiDeuOptionsFloorIgnoreByArea,
        kBbiDeuOptionsFloorIgnoreByVolume,
        kBbiWall,
        kBbiWallLayer,
        kBbiWallLayerSubarea,
        kBbiWDO,
        kBbiWDOWindow,
        kBbiWDODoor,
        kBbiWDOOpening,
        kBbiCurtainWall,
        kBbiCurtainMullion,
        kBbiCurtainMullionSubarea,
        kBbiCurtainSystem,
        kBbiCurtainPanel,
        kBbiCurtainPanelSubarea,
        kBbiStackedWall,
        kBbiSubcomponent,
        kBbiSubcomponentWithMaterial,
        kBbiBeamSystem,
        kBbiTruss,
        kBbiStructuralFraming,
        kBbiStructuralFramingLayer,
        kBbiColumn,
        kBbiColumnLayer,
        kBbiFloor,
        kBbiFloorLayer,
        kBbiFloorLayerSubarea,
        kBbiSlab,
        kBbiSlabLayer,
        kBbiSlabLayerSubarea,
        kBbiCategoryAssignment,
        kBbiCategoryAssignmentArray,
        kBbiBuildingbookCategoryAssignment,
        kBbiBasicCeiling,
        kBbiBasicCeilingSubarea,
        kBbiCompoundCeiling,
        kBbiCompoundCeilingLayer,
        kBbiCompoundCeilingLayerSubarea,
        kBbiBasicRoof,
        kBbiBasicRoofLayer,
        kBbiBasicRoofLayerSubarea,
        kBbiGlazingRoof,
        kBbiRoofSoffit,
        kBbiRoofSoffitLayer,
        kBbiRoofSoffitLayerSubarea,
        kBbiStair,
        kBbiRamp,
        kBbiRail,
        kBbiIsolatedFoundation,
        kBrxMultiElementPart,
        /// <summary>
        /// kBbiLast and kLast are written as the literal 50. A member inserted above them therefore
        /// moves kBbiIsolatedFoundation and kBrxMultiElementPart up by one, while kBbiLast and
        /// kLast stay 50 and kSize stays 51.
        /// </summary>
        kBbiLast = 50,
        kLast = 50,
        kSize
    }

    public enum FieldTypes
    {
        /// <summary>
        /// kBoolean is 0 and kDoubleArray is 8, so kSize is 9, the number of field types.
        /// </summary>
        kInvalid = -1,
        kBoolean,
        kInt,
        kDouble,
        kString,
        kElementId,
        kElementIdArray,
        kArray,
        kIntArray,
        kDoubleArray,
        kSize
    }
}
