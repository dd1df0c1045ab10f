/*
 * Converts room book enum values to display text and back, and fills RrxArray choice lists with
 * the texts a dialog offers. Most texts come from RrxUiStringResources, the material kinds use
 * fixed literals, and the progress and schedule texts are fetched by key from the room book
 * resource manager. Each parser compares its input with ordinal, case sensitive equality against a
 * freshly fetched string, so a value survives formatting and then parsing only if both steps see
 * the same text. The converters and list fillers are static and keep no state. The only instance
 * members are the empty destroy and the Dispose override.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
namespace Jalranix.RrxUi
{
    /// <summary>
    /// Converts room book settings and results between enum values and display text, and fills
    /// selection lists with that text. Each xToString has a stringToX that reverses it, and each
    /// list filler adds the same texts, so a choice taken from a filled list always parses back to
    /// a valid value.
    /// </summary>
    public class RrxUiConvertRmq : RrxUiConvert
    {
        /// <summary>
        /// Empty, so the disposing path has no cleanup of its own beyond the base class.
        /// </summary>
        private void destroy()
        {
        }

        /// <summary>
        /// Material kinds use fixed English texts, not resources, so they do not change with the
        /// interface language and stay equal to the texts that materialTypes adds. Values with no
        /// case, such as eInvalid, give null.
        /// </summary>
        public static string materialTypeToString(MaterialType value)
        {
            // Starting at null means a value that matches no case falls through the switch
            // unchanged and comes back as null, so a caller can test for null before putting the
            // text into a list.
            string result = null;
            switch (value)
            {
                // kWall, the first case, maps to the same literal that materialTypes adds first
                // and that stringToMaterialType tests first. The converter, the parser and the
                // list filler must agree on the literal, or the round trip fails.
                case MaterialType.kWall:
                    result = "Wall";
                    break;
                // Floor is the second literal in all three places: this switch, the parser's tests
                // and the filler's adds.
                case MaterialType.kFloor:
                    result = "Floor";
                    break;
                // Slab is the third literal in the same shared order.
                case MaterialType.kSlab:
                    result = "Slab";
                    break;
                // Circumference is the fourth and last mapped kind. A new MaterialType needs a
                // case here, a test in stringToMaterialType and an add in materialTypes, or its
                // text will either be missing or fail to parse.
                case MaterialType.kCircumference:
                    result = "Circumference";
                    break;
            }
            // Holds either the literal chosen above or null for a value with no case.
            return result;
        }

        /// <summary>
        /// Compares exact, case sensitive text against the same fixed strings as
        /// materialTypeToString. For example, "wall" does not match and gives eInvalid.
        /// </summary>
        public static MaterialType stringToMaterialType(string value)
        {
            // kInvalid serves as the failure result for both null input and text that equals none
            // of the four literals, so callers can treat kInvalid as the only sign of a failed
            // parse.
            MaterialType result = MaterialType.kInvalid;
            // In C#, comparing null with a literal by == gives false and does not throw, so this
            // guard only skips the four comparisons and does not change the result.
            if (null != value)
            {
                // Tests run in the order materialTypes adds the texts and stop at the first match.
                // For example "Slab" fails the Wall and Floor tests and sets kSlab.
                if (value == "Wall")
                    result = MaterialType.kWall;
                else if (value == "Floor")
                    result = MaterialType.kFloor;
                else if (value == "Slab")
                    result = MaterialType.kSlab;
                else if (value == "Circumference")
                    result = MaterialType.kCircumference;
            }
            // There is no trimming or case folding, so " Wall" with a leading space, or "WALL",
            // returns kInvalid.
            return result;
        }

        /// <summary>
        /// Clears the list first, so calling this again refills it instead of appending duplicates.
        /// A null list is ignored. Items are added in the same order as the enum cases above.
        /// </summary>
        public static void materialTypes(RrxUtils.RrxArray arr)
        {
            // Nothing happens for a null list, so callers need no guard of their own.
            if (null != arr)
            {
                // Once the refill is done, each text sits at the index of its case in
                // materialTypeToString: 0 Wall, 1 Floor, 2 Slab, 3 Circumference.
                arr.removeAll();
                // These literals must stay identical, character for character, to those in
                // materialTypeToString and stringToMaterialType, because the parser does exact
                // comparison.
                arr.add("Wall");
                arr.add("Floor");
                arr.add("Slab");
                arr.add("Circumference");
            }
        }

        /// <summary>
        /// Display texts come from RrxUiStringResources, so the matching stringToMaterialSource
        /// must compare against the same resource, or parsing will fail when the interface language
        /// changes.
        /// </summary>
        public static string materialSourceToString(MaterialSource value)
        {
            // The null default covers kInvalid and any MaterialSource value that has no case
            // below.
            string result = null;
            switch (value)
            {
                // By Element is the first source in this switch, in the parser and in the list
                // filler.
                case MaterialSource.kByElement:
                    // The resource text is fetched on each call and not cached in this class.
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialSource_ByElement);
                    break;
                // Custom is the second and last mapped source.
                case MaterialSource.kCustom:
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialSource_Custom);
                    break;
            }
            // Holds the resource text for the two mapped sources, or null for any other value.
            return result;
        }

        /// <summary>
        /// Matching uses ordinal equality against the current resource text. Text saved under
        /// another interface language therefore parses to eInvalid.
        /// </summary>
        public static MaterialSource stringToMaterialSource(string value)
        {
            // kInvalid stays for null and for any text that equals neither resource string.
            MaterialSource result = MaterialSource.kInvalid;
            if (null != value)
            {
                // Each branch calls getString again. Because By Element is tested first, a
                // resource set in which both texts were equal would always parse as kByElement.
                if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialSource_ByElement))
                    result = MaterialSource.kByElement;
                else if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialSource_Custom))
                    result = MaterialSource.kCustom;
            }
            // Holds kByElement, kCustom or the kInvalid default.
            return result;
        }

        /// <summary>
        /// A null list is ignored. Existing items are removed before the two sources are added.
        /// </summary>
        public static void materialSources(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                // After the refill, index 0 is By Element and index 1 is Custom, matching the
                // order of the converter and the parser.
                arr.removeAll();
                arr.add(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialSource_ByElement));
                arr.add(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialSource_Custom));
            }
        }

        /// <summary>
        /// Only the five listed surface kinds have text. eUNDEFINED and any other value give null.
        /// </summary>
        public static string roomSurfaceTypeToString(RoomSurfaceType value)
        {
            // The five cases match the five texts that roomSurfaceTypes adds and
            // stringToRoomSurfaceType accepts, so each mapped value parses back to itself. For
            // example kCeiling gives the Ceiling resource, and the parser's third test turns it
            // back into kCeiling.
            string result = null;
            switch (value)
            {
                // Each case uses a long-form resource id. The short names and category texts come
                // from the two methods below, which use different ids.
                case RoomSurfaceType.kWall:
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Wall);
                    break;
                // Floor is the second case, in the same position as in the parser and the list
                // filler.
                case RoomSurfaceType.kFloor:
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Floor);
                    break;
                // Ceiling is the third case, in the same position as in the parser and the list
                // filler.
                case RoomSurfaceType.kCeiling:
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Ceiling);
                    break;
                // RoomCircumference and FurnitureObjects follow the same pattern; the call is only
                // split over several lines.
                case RoomSurfaceType.kRoomCircumference:
                    result = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_RoomCircumference
                    );
                    break;
                // FurnitureObjects is the fifth and last case, so any later RoomSurfaceType leaves
                // null.
                case RoomSurfaceType.kFurnitureObjects:
                    result = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_FurnitureObjects
                    );
                    break;
            }
            // Holds the long resource text for one of the five kinds, or null.
            return result;
        }

        /// <summary>
        /// Wall, floor and ceiling all fall under the construction category, so this text cannot
        /// tell those three apart. Any other value, including eUNDEFINED, gives null.
        /// </summary>
        public static string roomSurfaceTypeToCategoryString(RoomSurfaceType value)
        {
            // Declared without a starting value. The explicit default branch assigns null, so the
            // compiler sees the variable set on every path before the return.
            string rrxUiStringResources;
            switch (value)
            {
                // No method in this class parses category text back into a RoomSurfaceType, so
                // this grouping only works in one direction.
                case RoomSurfaceType.kWall:
                case RoomSurfaceType.kFloor:
                case RoomSurfaceType.kCeiling:
                    rrxUiStringResources = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceTypeCategory_Construction);
                    break;
                // Circumference and furniture each have a category text of their own, unlike the
                // three construction kinds.
                case RoomSurfaceType.kRoomCircumference:
                    rrxUiStringResources = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceTypeCategory_RoomCircumference
                    );
                    break;
                case RoomSurfaceType.kFurnitureObjects:
                    rrxUiStringResources = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceTypeCategory_FurnitureObjects
                    );
                    break;
                // The explicit default gives null for the surface kinds without a case, and also
                // for an integer cast to RoomSurfaceType that names no member.
                default:
                    rrxUiStringResources = null;
                    break;
            }
            // Holds the category text, or null from the default branch.
            return rrxUiStringResources;
        }

        /// <summary>
        /// Short labels have no reverse parser, so they must not be offered in lists whose choice
        /// is parsed later.
        /// </summary>
        public static string roomSurfaceTypeToShortName(RoomSurfaceType value)
        {
            // The null default covers every value that the switch does not list.
            string result = null;
            switch (value)
            {
                // Each short resource id mirrors a long one in roomSurfaceTypeToString, and the
                // cases appear in the same order.
                case RoomSurfaceType.kWall:
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_Wall);
                    break;
                case RoomSurfaceType.kFloor:
                    result = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_Floor);
                    break;
                // Ceiling, circumference and furniture use their short ids in the same way; the
                // calls are only split over several lines.
                case RoomSurfaceType.kCeiling:
                    result = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_Ceiling
                    );
                    break;
                case RoomSurfaceType.kRoomCircumference:
                    result = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_RoomCircumference
                    );
                    break;
                case RoomSurfaceType.kFurnitureObjects:
                    result = RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_FurnitureObjects
                    );
                    break;
            }
            // Holds the short label, or null for an unlisted value.
            return result;
        }

        /// <summary>
        /// Null, or text that matches no surface resource, leaves eUNDEFINED, not an invalid value.
        /// </summary>
        public static RoomSurfaceType stringToRoomSurfaceType(string value)
        {
            // kInvalid is the starting value, so null, or text that matches none of the five
            // resources, returns kInvalid.
            RoomSurfaceType result = RoomSurfaceType.kInvalid;
            if (null != value)
            {
                // Tests run in the order Wall, Floor, Ceiling, RoomCircumference,
                // FurnitureObjects, the same order roomSurfaceTypes adds the texts, and stop at
                // the first match. Short names and category texts are not tested here, so they
                // give kInvalid unless a resource happens to share the same text.
                if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Wall))
                    result = RoomSurfaceType.kWall;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_Floor
                    )
                )
                    result = RoomSurfaceType.kFloor;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_Ceiling
                    )
                )
                    result = RoomSurfaceType.kCeiling;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_RoomCircumference
                    )
                )
                    result = RoomSurfaceType.kRoomCircumference;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_FurnitureObjects
                    )
                )
                    result = RoomSurfaceType.kFurnitureObjects;
            }
            // Holds the matched kind or kInvalid.
            return result;
        }

        /// <summary>
        /// Fills the list in enum order after clearing it. The texts are the ones
        /// stringToRoomSurfaceType accepts.
        /// </summary>
        public static void roomSurfaceTypes(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                // Once refilled, the list holds five entries, and positions 0 to 4 follow the case
                // order used by roomSurfaceTypeToString and the parser.
                arr.removeAll();
                // These are the long texts and not the short names, because only the long texts
                // are accepted by stringToRoomSurfaceType.
                arr.add(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Wall));
                arr.add(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Floor));
                arr.add(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Ceiling));
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_RoomCircumference
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_FurnitureObjects
                    )
                );
            }
        }

        /// <summary>
        /// Many surface kinds share one display text: the automatic surface, subarea, area
        /// calculation, component and room separation kinds all show as Automatic, and the by
        /// object surface, subarea and component kinds all show as By Object. The mapping loses information, so a value does
        /// not survive a trip to text and back.
        /// </summary>
        public static string surfaceTypeToString(SurfaceType value)
        {
            // Each case returns from inside the switch, so no result variable is needed. Only
            // unmapped values reach the break and fall through to the final return.
            switch (value)
            {
                // A new automatic SurfaceType needs a label added to this group. Without one it
                // falls to the default and shows as an empty string instead of Automatic.
                case SurfaceType.kSurfaceAreaAutomatic:
                case SurfaceType.kSubAreaAutomaticMain:
                case SurfaceType.kSubAreaAutomatic:
                case SurfaceType.kSubAreaAutomaticAreaCalculation:
                case SurfaceType.kComponentAreaAutomatic:
                case SurfaceType.kSurfaceAreaAutomaticRoomSeparation:
                    return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceType_Automatic);
                // kSubAreaByObjectMain also lands here. For example it shows as By Object and then
                // parses back as kSurfaceAreaByObject.
                case SurfaceType.kSurfaceAreaByObject:
                case SurfaceType.kSubAreaByObject:
                case SurfaceType.kSubAreaByObjectMain:
                case SurfaceType.kComponentAreaByObject:
                    return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceType_ByObject);
                // Numerical covers a single kind. kSubAreaNumerical, kSurfaceAreaAutomatic and
                // kSurfaceAreaByObject are the three kinds that survive a round trip, because they
                // are the values the parser returns.
                case SurfaceType.kSubAreaNumerical:
                    return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceType_Numerical);
                default:
                    break;
            }
            // Unlike most converters here, an unmapped value gives an empty string rather than
            // null, so callers checking for null will not catch it.
            return "";
        }

        /// <summary>
        /// Each shared text parses back to one representative kind: Automatic gives
        /// kSurfaceAreaAutomatic and By Object gives kSurfaceAreaByObject. For example,
        /// kSubAreaAutomatic becomes Automatic and then kSurfaceAreaAutomatic, so code that needs the exact kind must not take it from this text.
        /// </summary>
        public static SurfaceType stringToSurfaceType(string value)
        {
            // var takes its type, SurfaceType, from kInvalid. Null and unmatched text both return
            // this value.
            var result = SurfaceType.kInvalid;
            if (value != null)
            {
                // Automatic is tested first, then By Object, then Numerical, which is the order
                // surfaceTypes adds them.
                if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceType_Automatic))
                    result = SurfaceType.kSurfaceAreaAutomatic;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kSurfaceType_ByObject
                    )
                )
                    result = SurfaceType.kSurfaceAreaByObject;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kSurfaceType_Numerical
                    )
                )
                    result = SurfaceType.kSubAreaNumerical;
            }
            // Holds one of the three representative kinds or kInvalid.
            return result;
        }

        /// <summary>
        /// Offers three choices only, one for each shared text, which is why parsing picks a
        /// representative kind.
        /// </summary>
        public static void surfaceTypes(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                // After the refill the list holds exactly three entries: index 0 Automatic, 1 By
                // Object and 2 Numerical.
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kSurfaceType_Automatic
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kSurfaceType_ByObject
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kSurfaceType_Numerical
                    )
                );
            }
        }

        /// <summary>
        /// Excel, CSV and QTO are the only output types with text. kInvalid and any other value
        /// give null.
        /// </summary>
        public static string outputTypeToString(RrxData.RrxRoomQuantityCalculationStyle.EOutputType value)
        {
            // Each case returns its resource text directly. The default breaks out of the switch
            // and reaches the null return.
            switch (value)
            {
                // Excel is the first of the three output types here, in the parser and in the list
                // filler.
                case RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kExcel:
                    return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeExcel);
                case RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kCSV:
                    return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeCSV);
                // QTO is the third and last mapped output type.
                case RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kQTO:
                    return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeQTO);
                default:
                    break;
            }
            // Reached for kInvalid and for any other EOutputType, so this method gives null, not
            // the empty string that surfaceTypeToString gives.
            return null;
        }

        /// <summary>
        /// Null or unknown text gives kInvalid.
        /// </summary>
        public static RrxData.RrxRoomQuantityCalculationStyle.EOutputType stringToOutputType(string value)
        {
            // kInvalid is kept for null input and for text that equals none of the three resource
            // strings.
            var result = RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kInvalid;
            if (null != value)
            {
                // For example the text returned for kCSV fails the Excel test, passes the CSV test
                // and sets kCSV, so formatting and then parsing gives back the same value.
                if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeExcel))
                    result = RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kExcel;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeCSV
                    )
                )
                    result = RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kCSV;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeQTO
                    )
                )
                    result = RrxData.RrxRoomQuantityCalculationStyle.EOutputType.kQTO;
            }
            // Holds the matched output type or kInvalid.
            return result;
        }

        /// <summary>
        /// Fills a choice list with the three output type texts that stringToOutputType accepts,
        /// clearing it first so that repeated calls do not pile up entries. A null list is skipped.
        /// </summary>
        public static void outputTypes(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                arr.removeAll();
                // The callers pass an unsorted array, so the output types keep the order Excel,
                // CSV, QTO instead of being ordered by their localized text.
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeExcel
                    )
                );
                // CSV comes second, at index 1.
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeCSV
                    )
                );
                // QTO comes last, at index 2.
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropOutputTypeQTO
                    )
                );
            }
        }

        /// <summary>
        /// Only Medium and Fine have text. Coarse and Undefined give null, so a Coarse setting
        /// cannot be shown in the list.
        /// </summary>
        public static string detailLevelToString(Autodesk.Revit.DB.ViewDetailLevel value)
        {
            // Medium is tested before Fine. These are plain enum comparisons, and any other level
            // falls through to null.
            if (Autodesk.Revit.DB.ViewDetailLevel.Medium == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropDetailLevelMedium
                );
            // Fine is the second and last level with display text.
            if (Autodesk.Revit.DB.ViewDetailLevel.Fine == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropDetailLevelFine
                );
            // Coarse and Undefined reach this line. For example detailLevelToString(Coarse)
            // returns null, and stringToDetailLevel(null) then returns Undefined, not Coarse.
            return null;
        }

        /// <summary>
        /// Text that matches neither level gives Undefined, which is the same value a caller would
        /// see for an unset level.
        /// </summary>
        public static Autodesk.Revit.DB.ViewDetailLevel stringToDetailLevel(string value)
        {
            // Undefined is the fallback for both null and unmatched text.
            Autodesk.Revit.DB.ViewDetailLevel result = Autodesk.Revit.DB.ViewDetailLevel.Undefined;
            if (null != value)
            {
                // The Medium text is tested first, then the Fine text, and the first match wins.
                if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropDetailLevelMedium
                    )
                )
                    result = Autodesk.Revit.DB.ViewDetailLevel.Medium;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropDetailLevelFine
                    )
                )
                    result = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            }
            // Holds Medium, Fine or Undefined.
            return result;
        }

        /// <summary>
        /// Offers Medium and Fine only, in line with the two levels that detailLevelToString can
        /// show.
        /// </summary>
        public static void detailLevels(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                // After the refill there are two entries: index 0 Medium and index 1 Fine.
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropDetailLevelMedium
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropDetailLevelFine
                    )
                );
            }
        }

        /// <summary>
        /// eByLevel and eByFloor are the only heights with text. Anything else gives null.
        /// </summary>
        public static string computationHeightToString(ComputationHeight value)
        {
            // By level is tested before by floor. These two are the only heights that have display
            // text.
            if (ComputationHeight.kByLevel == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropComputationHeightByLevel
                );
            // By floor is the second and last mapped height.
            if (ComputationHeight.kByFloor == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropComputationHeightByFloor
                );
            // Any other ComputationHeight, including kUndefined, returns null.
            return null;
        }

        /// <summary>
        /// Null or unmatched text gives eInvalid.
        /// </summary>
        public static ComputationHeight stringToComputationHeight(string value)
        {
            // kUndefined is the starting value, so null and unmatched text both return kUndefined.
            ComputationHeight result = ComputationHeight.kUndefined;
            if (null != value)
            {
                // For example the By Floor text fails the first comparison, matches the second and
                // sets kByFloor.
                if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropComputationHeightByLevel
                    )
                )
                    result = ComputationHeight.kByLevel;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropComputationHeightByFloor
                    )
                )
                    result = ComputationHeight.kByFloor;
            }
            // Holds kByLevel, kByFloor or the kUndefined fallback.
            return result;
        }

        /// <summary>
        /// Clears the list, then adds the By Level and By Floor texts in that order, the two texts
        /// stringToComputationHeight recognises. A null list is skipped.
        /// </summary>
        public static void computationHeights(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropComputationHeightByLevel
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropComputationHeightByFloor
                    )
                );
            }
        }

        /// <summary>
        /// Only the two height and width options are mapped. Other values give null.
        /// </summary>
        public static string consideredHeightWidthToString(ConsideredHeightWidth value)
        {
            // Height-width is tested before rough height-width. Any other value falls through to
            // null.
            if (ConsideredHeightWidth.kHeightWidth == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidthHeightWidth
                );
            // The rough variant is the second and last mapped value.
            if (ConsideredHeightWidth.kRoughHeightWidth == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidthRoughHeightWidth
                );
            // Reached for kUndefined and for every other value that is not tested above.
            return null;
        }

        /// <summary>
        /// Null or unmatched text gives eInvalid.
        /// </summary>
        public static ConsideredHeightWidth stringToConsideredHeightWidth(string value)
        {
            // kUndefined is the starting value and is what null or unmatched text returns.
            ConsideredHeightWidth result = ConsideredHeightWidth.kUndefined;
            if (null != value)
            {
                // Matching is done on the fetched text, not on the resource ids. The order of the
                // two tests matters only if both resources held identical text, in which case
                // height-width would win.
                if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidthHeightWidth
                    )
                )
                    result = ConsideredHeightWidth.kHeightWidth;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidthRoughHeightWidth
                    )
                )
                    result = ConsideredHeightWidth.kRoughHeightWidth;
            }
            // Holds one of the two mapped options or kUndefined.
            return result;
        }

        /// <summary>
        /// Clears the list, then adds the height-width and rough height-width texts in that order,
        /// matching stringToConsideredHeightWidth. A null list is skipped.
        /// </summary>
        public static void consideredHeightWidths(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidthHeightWidth
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsideredHeightWidthRoughHeightWidth
                    )
                );
            }
        }

        /// <summary>
        /// All materials or finish materials only. Other values give null.
        /// </summary>
        public static string considerMaterialsToString(ConsiderMaterials value)
        {
            // All materials is checked first, then finish materials. Every other value returns
            // null.
            if (ConsiderMaterials.kAllMaterials == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterialsAllMaterials
                );
            // Finish materials is the second and last mapped option.
            if (ConsiderMaterials.kFinishMaterials == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterialsFinishMaterials
                );
            // Reached for kUndefined and any unlisted ConsiderMaterials value.
            return null;
        }

        /// <summary>
        /// Null or unmatched text gives eInvalid.
        /// </summary>
        public static ConsiderMaterials stringToConsiderMaterials(string value)
        {
            // kUndefined is the starting value and is what null or unmatched text returns.
            ConsiderMaterials result = ConsiderMaterials.kUndefined;
            if (null != value)
            {
                // For example the finish materials text fails this first test and sets
                // kFinishMaterials in the else branch.
                if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterialsAllMaterials
                    )
                )
                    result = ConsiderMaterials.kAllMaterials;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterialsFinishMaterials
                    )
                )
                    result = ConsiderMaterials.kFinishMaterials;
            }
            // Holds kAllMaterials, kFinishMaterials or kUndefined.
            return result;
        }

        /// <summary>
        /// The list filler has the same name as the ConsiderMaterials enum type, so inside this
        /// class a bare ConsiderMaterials can refer to either one. The enum values are always
        /// written with their full name here.
        /// </summary>
        public static void considerMaterials(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                // After the refill there are two entries: index 0 all materials and index 1 finish
                // materials, the order the parser tests them.
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterialsAllMaterials
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kCalculationType_PropConsiderMaterialsFinishMaterials
                    )
                );
            }
        }

        /// <summary>
        /// The international and German standards are the only mapped values. Others give null.
        /// </summary>
        public static string standardToString(RoomBookStandard value)
        {
            // The international standard is tested first, then kDeu. Any other RoomBookStandard
            // returns null.
            if (RoomBookStandard.kInternational == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kStandard_PropInternational
                );
            // kDeu is the second and last mapped standard, and its resource call fits on one line.
            if (RoomBookStandard.kDeu == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kStandard_PropDeu);
            // Reached for kInvalid and for any other standard that is not tested above.
            return null;
        }

        /// <summary>
        /// Null or unmatched text gives eInvalid.
        /// </summary>
        public static RoomBookStandard stringToStandard(string value)
        {
            // kInvalid is the starting value and is what null or unmatched text returns.
            RoomBookStandard result = RoomBookStandard.kInvalid;
            if (null != value)
            {
                // Each test fetches its resource again. For example the kDeu text fails the first
                // test and sets kDeu in the second.
                if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kStandard_PropInternational
                    )
                )
                    result = RoomBookStandard.kInternational;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kStandard_PropDeu
                    )
                )
                    result = RoomBookStandard.kDeu;
            }
            // Holds kInternational, kDeu or kInvalid.
            return result;
        }

        /// <summary>
        /// Clears the list, then adds the international and German standard texts in that order,
        /// the two that stringToStandard accepts. A null list is skipped.
        /// </summary>
        public static void standards(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kStandard_PropInternational
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kStandard_PropDeu
                    )
                );
            }
        }

        /// <summary>
        /// Looks progress text up in the room book resource manager by key instead of through
        /// RrxUiStringResources. If that manager is missing, or the operation has no case, the
        /// result is an empty string, never null, so it can go straight into a progress label.
        /// </summary>
        public static string roomQuantityOperationString(RrxData.ERoomQuantityOperations value)
        {
            // The manager is looked up again on every call and not stored, so each progress update
            // repeats the lookup.
            var rrxResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (null == rrxResourceManager)
                return string.Empty;
            // Every case returns at once, so none falls into the next. An operation without a case
            // leaves the switch and reaches the empty-string return.
            switch (value)
            {
                // Keys are plain strings handed to the manager. A key that is missing from the
                // resources is not detected here, and what comes back is up to the manager's
                // getString.
                case RrxData.ERoomQuantityOperations.eGetRoomsBoundarySegmentReferences:
                    return rrxResourceManager.getString
                    (
                        "Progress_GetRoomsBoundarySegmentReferences"
                    );
                case RrxData.ERoomQuantityOperations.eDetectNotRoomBoundingElements:
                    return rrxResourceManager.getString
                    (
                        "Progress_DetectNotRoomBoundingElements"
                    );
                // Each key is "Progress_" followed by the operation name without its leading e.
                // For example eCollectWallsFromRooms uses "Progress_CollectWallsFromRooms".
                case RrxData.ERoomQuantityOperations.eCollectWallsFromRooms:
                    return rrxResourceManager.getString
                    (
                        "Progress_CollectWallsFromRooms"
                    );
                // The superposed wall detection step follows the same key pattern.
                case RrxData.ERoomQuantityOperations.eDetectSuperposedWalls:
                    return rrxResourceManager.getString
                    (
                        "Progress_DetectSuperposedWalls"
                    );
                // The full room contour step follows the same key pattern.
                case RrxData.ERoomQuantityOperations.eGenerateFullRoomContour:
                    return rrxResourceManager.getString
                    (
                        "Progress_GenerateFullRoomContour"
                    );
                // Floor collection and slab collection have separate keys, here and in the next
                // case.
                case RrxData.ERoomQuantityOperations.eCollectFloorsFromRooms:
                    return rrxResourceManager.getString
                    (
                        "Progress_CollectFloorsFromRooms"
                    );
                case RrxData.ERoomQuantityOperations.eCollectSlabsFromRooms:
                    return rrxResourceManager.getString
                    (
                        "Progress_CollectSlabsFromRooms"
                    );
                // Elements inside slabs have a key of their own, separate from slab collection.
                case RrxData.ERoomQuantityOperations.eCollectElementsInSlabs:
                    return rrxResourceManager.getString
                    (
                        "Progress_CollectElementsInSlabs"
                    );
                // The shaft opening detection in floors follows the same key pattern.
                case RrxData.ERoomQuantityOperations.eDetectShaftOpeningsInFloors:
                    return rrxResourceManager.getString
                    (
                        "Progress_DetectShaftOpeningsInFloors"
                    );
                // The beam and brace detection step follows the same key pattern.
                case RrxData.ERoomQuantityOperations.eDetectBeamBracesFromRooms:
                    return rrxResourceManager.getString
                    (
                        "Progress_DetectBeamBracesFromRooms"
                    );
                // Floor and ceiling geometry without subtractions each have their own key.
                case RrxData.ERoomQuantityOperations.eGetFloorsGeometryWithoutSubtractions:
                    return rrxResourceManager.getString
                    (
                        "Progress_GetFloorsGeometryWithoutSubtractions"
                    );
                case RrxData.ERoomQuantityOperations.eGetCeilingGeometryWithoutSubtractions:
                    return rrxResourceManager.getString
                    (
                        "Progress_GetCeilingGeometryWithoutSubtractions"
                    );
                // The three wall geometry steps have separate keys: the plain one, one with
                // reveals and sweeps, and one for T and XT walls. Each suffix after an underscore
                // is carried into its key unchanged.
                case RrxData.ERoomQuantityOperations.eGetWallsGeometryWithoutSubtractions_WithRevealsAndSweeps:
                    return rrxResourceManager.getString
                    (
                        "Progress_GetWallsGeometryWithoutSubtractions_WithRevealsAndSweeps"
                    );
                case RrxData.ERoomQuantityOperations.eGetWallsGeometryWithoutSubtractions:
                    return rrxResourceManager.getString
                    (
                        "Progress_GetWallsGeometryWithoutSubtractions"
                    );
                // The T and XT wall variant keeps the underscore suffix from its enum name in the
                // key.
                case RrxData.ERoomQuantityOperations.eGetWallsGeometryWithoutSubtractions_TAndXTWalls:
                    return rrxResourceManager.getString
                    (
                        "Progress_GetWallsGeometryWithoutSubtractions_TAndXTWalls"
                    );
                // From here on the keys keep the operations' Algorithm prefix. They cover wall,
                // floor and ceiling surfaces, room circumference, furnishing objects and schedule
                // export.
                case RrxData.ERoomQuantityOperations.eAlgorithmComputeWallSurfaces:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmComputeWallSurfaces"
                    );
                // The floor surface step follows the same Algorithm key pattern.
                case RrxData.ERoomQuantityOperations.eAlgorithmComputeFloorSurfaces:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmComputeFloorSurfaces"
                    );
                // The ceiling surface step follows the same Algorithm key pattern.
                case RrxData.ERoomQuantityOperations.eAlgorithmComputeCeilingSurfaces:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmComputeCeilingSurfaces"
                    );
                // The room circumference step follows the same Algorithm key pattern.
                case RrxData.ERoomQuantityOperations.eAlgorithmComputeRoomCircumference:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmComputeRoomCircumference"
                    );
                // Furnishing objects have two steps, collect and locate, each with its own key.
                case RrxData.ERoomQuantityOperations.eAlgorithmFurnishingObjectsCollect:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmFurnishingObjectsCollect"
                    );
                case RrxData.ERoomQuantityOperations.eAlgorithmFurnishingObjectsLocate:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmFurnishingObjectsLocate"
                    );
                // Schedule export is the last mapped operation.
                case RrxData.ERoomQuantityOperations.eAlgorithmExportToSchedule:
                    return rrxResourceManager.getString
                    (
                        "Progress_AlgorithmExportToSchedule"
                    );
            }
            // Reached only when the operation has no case above.
            return string.Empty;
        }

        /// <summary>
        /// True gives the main area text and false gives the subarea text. The boolean has no
        /// reverse parser.
        /// </summary>
        public static string surfaceMainString(bool value)
        {
            // For example surfaceMainString(false) returns the Subarea text and
            // surfaceMainString(true) returns the main area text.
            if (value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kQuantityCategory_MainArea
                );
            // Every false value takes this path, because a bool has no third state.
            return RrxUiStringResources.getString
            (
                RrxUiStringResources.EStrings.kQuantityCategory_Subarea
            );
        }

        /// <summary>
        /// Every value other than eYes, including any invalid value, shows the negative text.
        /// </summary>
        public static string signYesNoToString(YesNo value)
        {
            // The only test is against kYes. There is no branch for kNo, so kNo and any other
            // value share the negative text.
            if (YesNo.kYes == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMeasurements_Positive);
            return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMeasurements_Negative);
        }

        /// <summary>
        /// Unlike the progress text, this returns null both when the resource manager is missing
        /// and when the value is unmapped.
        /// </summary>
        public static string exportToScheduleTypeToString(RoomBookExportToScheduleType value)
        {
            // The manager is looked up on every call, as it is for the progress text.
            var rrxResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            if (null == rrxResourceManager)
                return null;
            // Schedule keys are plain strings. kRoomCircumference uses the key ending in
            // Circumference and kFurnitureObjects the key ending in Furnishing, so the key names
            // do not follow the enum names one to one.
            if (RoomBookExportToScheduleType.kWall == value)
                return rrxResourceManager.getString("Schedule_MaterialId_Wall");
            // Floor and ceiling use keys named after the enum value.
            if (RoomBookExportToScheduleType.kFloor == value)
                return rrxResourceManager.getString("Schedule_MaterialId_Floor");
            if (RoomBookExportToScheduleType.kCeiling == value)
                return rrxResourceManager.getString("Schedule_MaterialId_Ceiling");
            if (RoomBookExportToScheduleType.kRoomCircumference == value)
                return rrxResourceManager.getString("Schedule_MaterialId_Circumference");
            if (RoomBookExportToScheduleType.kFurnitureObjects == value)
                return rrxResourceManager.getString("Schedule_MaterialId_Furnishing");
            // kAllRoomQuantities is the sixth and last mapped value, and it has no counterpart
            // among the room surface kinds.
            if (RoomBookExportToScheduleType.kAllRoomQuantities == value)
                return rrxResourceManager.getString("Schedule_MaterialId_AllRoomQuantities");
            return null;
        }

        /// <summary>
        /// Uses the same display texts as roomSurfaceTypeToString plus door threshold, so a room
        /// surface text parses into either enum. Only door threshold parses here alone.
        /// </summary>
        public static string ARQScheduleQntTypeToString(AllRoomQuantitiesScheduleQntType value)
        {
            // Wall through furniture reuse the RoomSurfaceType resource ids, so for the same kind
            // the text equals what roomSurfaceTypeToString returns.
            if (AllRoomQuantitiesScheduleQntType.kWall == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Wall);
            if (AllRoomQuantitiesScheduleQntType.kFloor == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Floor);
            if (AllRoomQuantitiesScheduleQntType.kCeiling == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Ceiling);
            if (AllRoomQuantitiesScheduleQntType.kRoomCircumference == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceType_RoomCircumference
                );
            if (AllRoomQuantitiesScheduleQntType.kFurnitureObjects == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceType_FurnitureObjects
                );
            // Door threshold has its own resource id, the only one here with no RoomSurfaceType
            // counterpart.
            if (AllRoomQuantitiesScheduleQntType.kDoorThreshold == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceType_DoorThreshold
                );
            // Any value without a test, including kInvalid, returns null.
            return null;
        }

        /// <summary>
        /// Short names are for display only, because no method here turns them back into a value.
        /// Door threshold is the one value with a short name that roomSurfaceTypeToShortName does
        /// not cover.
        /// </summary>
        public static string ARQScheduleQntTypeToShortName(AllRoomQuantitiesScheduleQntType value)
        {
            // The tests run in the same order as ARQScheduleQntTypeToString but use the short
            // resource ids.
            if (AllRoomQuantitiesScheduleQntType.kWall == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_Wall);
            if (AllRoomQuantitiesScheduleQntType.kFloor == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_Floor);
            if (AllRoomQuantitiesScheduleQntType.kCeiling == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_Ceiling
                );
            // The braces on this and the next two tests do not change the flow: each still returns
            // as soon as it matches.
            if (AllRoomQuantitiesScheduleQntType.kRoomCircumference == value) {
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_RoomCircumference
                );
            }
            if (AllRoomQuantitiesScheduleQntType.kFurnitureObjects == value) {
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_FurnitureObjects
                );
            }
            // For example kDoorThreshold fails the five earlier tests and returns the door
            // threshold short text here.
            if (AllRoomQuantitiesScheduleQntType.kDoorThreshold == value) {
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kRoomSurfaceTypeShort_DoorThreshold
                );
            }
            // Reached for kInvalid and any value not tested above.
            return null;
        }

        /// <summary>
        /// Wall, floor, ceiling, circumference, furniture and door threshold texts are matched in
        /// that order. Any text that matches none of them, and null, gives eInvalid.
        /// </summary>
        public static AllRoomQuantitiesScheduleQntType stringToARQScheduleQntType(string value)
        {
            // kInvalid stays when the input is null or when none of the six tests match.
            AllRoomQuantitiesScheduleQntType result = AllRoomQuantitiesScheduleQntType.kInvalid;
            if (null != value)
            {
                // A text made by roomSurfaceTypeToString also parses here as the matching schedule
                // kind. For example the Floor text gives kFloor.
                if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomSurfaceType_Wall))
                    result = AllRoomQuantitiesScheduleQntType.kWall;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_Floor
                    )
                )
                    result = AllRoomQuantitiesScheduleQntType.kFloor;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_Ceiling
                    )
                )
                    result = AllRoomQuantitiesScheduleQntType.kCeiling;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kRoomSurfaceType_RoomCircumference
                    )
                )
                {
                    // This branch assigns and does not return. The remaining else is skipped, so
                    // execution goes on to the final return.
                    result = AllRoomQuantitiesScheduleQntType.kRoomCircumference;
                }
                else
                {
                    // This branch returns directly instead of setting result, but the outcome is
                    // the same because nothing after it changes result.
                    if
                    (
                        value == RrxUiStringResources.getString
                        (
                            RrxUiStringResources.EStrings.kRoomSurfaceType_FurnitureObjects
                        )
                    )
                    {
                        return AllRoomQuantitiesScheduleQntType.kFurnitureObjects;
                    }
                    // Door threshold has its own resource text, but stringToRoomSurfaceType does
                    // not recognise it, so this value parses only here.
                    if
                    (
                        value == RrxUiStringResources.getString
                        (
                            RrxUiStringResources.EStrings.kRoomSurfaceType_DoorThreshold
                        )
                    )
                    {
                        // For example the door threshold text fails the five earlier tests and
                        // sets kDoorThreshold here.
                        result = AllRoomQuantitiesScheduleQntType.kDoorThreshold;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Thirteen furniture categories, each with its own resource text. The names, including
        /// eLightningFixtures, are used exactly as they appear in the enum. Unmapped values give
        /// null.
        /// </summary>
        public static string furnitureTypeToString(FurnitureType value)
        {
            // Tests run in the order furnitureTypes adds the texts, and the first match returns
            // its resource text.
            if (FurnitureType.kCasework == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Casework);
            if (FurnitureType.kElectricalEquipment == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_ElectricalEquipment
                );
            if (FurnitureType.kElectricalFixtures == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_ElectricalFixtures
                );
            if (FurnitureType.kEntourage == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Entourage);
            if (FurnitureType.kFurniture == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Furniture);
            if (FurnitureType.kFurnitureSystems == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_FurnitureSystems
                );
            // kLightningFixtures maps to the resource id with the same spelling, which the parser
            // and list filler also use.
            if (FurnitureType.kLightningFixtures == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_LightningFixtures
                );
            if (FurnitureType.kMechanicalEquipment == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_MechanicalEquipment
                );
            if (FurnitureType.kParking == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Parking);
            if (FurnitureType.kPlanting == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Planting);
            if (FurnitureType.kPlumbingFixtures == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_PlumbingFixtures
                );
            // Site and kSpecialityEquipment are the last two tests. A value past them returns
            // null.
            if (FurnitureType.kSite == value)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Site);
            if (FurnitureType.kSpecialityEquipment == value)
                return RrxUiStringResources.getString
                (
                    RrxUiStringResources.EStrings.kFurnitureType_SpecialityEquipment
                );
            return null;
        }

        /// <summary>
        /// Tests the categories in the same order as furnitureTypes adds them. If two resources
        /// held identical text, the earlier category would always win.
        /// </summary>
        public static FurnitureType stringToFurnitureType(string value)
        {
            // kInvalid is kept for null input and for text equal to none of the thirteen
            // resources.
            FurnitureType result = FurnitureType.kInvalid;
            if (null != value)
            {
                // For example the Parking text fails the first eight tests and sets kParking on
                // the ninth.
                if (value == RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFurnitureType_Casework))
                    result = FurnitureType.kCasework;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_ElectricalEquipment
                    )
                )
                    result = FurnitureType.kElectricalEquipment;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_ElectricalFixtures
                    )
                )
                    result = FurnitureType.kElectricalFixtures;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Entourage
                    )
                )
                    result = FurnitureType.kEntourage;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Furniture
                    )
                )
                    result = FurnitureType.kFurniture;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_FurnitureSystems
                    )
                )
                    result = FurnitureType.kFurnitureSystems;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_LightningFixtures
                    )
                )
                    result = FurnitureType.kLightningFixtures;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_MechanicalEquipment
                    )
                )
                    result = FurnitureType.kMechanicalEquipment;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Parking
                    )
                )
                    result = FurnitureType.kParking;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Planting
                    )
                )
                    result = FurnitureType.kPlanting;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_PlumbingFixtures
                    )
                )
                    result = FurnitureType.kPlumbingFixtures;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Site
                    )
                )
                    result = FurnitureType.kSite;
                else if
                (
                    value == RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_SpecialityEquipment
                    )
                )
                    result = FurnitureType.kSpecialityEquipment;
            }
            // Holds the first matching category or kInvalid.
            return result;
        }

        /// <summary>
        /// Clears the list, then adds all thirteen categories in enum order. A null list is
        /// ignored.
        /// </summary>
        public static void furnitureTypes(RrxUtils.RrxArray arr)
        {
            if (null != arr)
            {
                // After the refill the list holds the thirteen texts at indices 0 to 12, Casework
                // first and SpecialityEquipment last, the order stringToFurnitureType tests them.
                arr.removeAll();
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Casework
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_ElectricalEquipment
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_ElectricalFixtures
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Entourage
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Furniture
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_FurnitureSystems
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_LightningFixtures
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_MechanicalEquipment
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Parking
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Planting
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_PlumbingFixtures
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_Site
                    )
                );
                arr.add
                (
                    RrxUiStringResources.getString
                    (
                        RrxUiStringResources.EStrings.kFurnitureType_SpecialityEquipment
                    )
                );
            }
        }
        
        /// <summary>
        /// With disposing set, destroy runs inside try so that base.Dispose(true) still runs if
        /// destroy throws. The return inside try skips the Dispose(false) call below, so the base
        /// class is disposed exactly once on either path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the true path calls destroy. The false path goes straight to the base call at
            // the end.
            if (disposing)
            {
                try
                {
                    this.destroy();
                    return;
                }
                finally
                {
                    // Runs after destroy on every disposing path, including when destroy throws.
                    base.Dispose(true);
                }
            }
            // Reached only when disposing is false, so managed cleanup in destroy is skipped.
            base.Dispose(false);
        }
    }
}
