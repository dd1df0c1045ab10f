/*
 * Translates category assignment values to display strings and back, for a list where generic
 * model families can be assigned to a building book category. Values that have a matching filter
 * category are named by the building book filter category handler, found via
 * convertToEFilterCategory. The family assignment values are named through the index table
 * mAssignmentNames, and the tickbox and project parameter values have their own resource strings.
 * convertStringToEnumItem reverses this in a fixed order of checks and falls back to kText when
 * nothing matches. getAllEnumItemStrings fills a list with just the family assignment names.
 */
using System;
using System.Linq;
using System.Windows.Forms;


using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    public class BrxCategoryAssignmentEnumHandleData : BrxEnumHandleData
    {
        public BrxCategoryAssignmentEnumHandleData()
            : base()
        {
        }

        /// <summary>
        /// kAllElements from convertToEFilterCategory means the value has no filter category
        /// counterpart, so only then are the special cases below tried. A fresh filter category
        /// handler is created on each call.
        /// </summary>
        public override String convertEnumItemToString(int item)
        {
            // Categories from available types in Building book
            EFilterCategory efilterCategoryInItem = convertToEFilterCategory((ECategoryAssignment)item);
            if (efilterCategoryInItem != EFilterCategory.kAllElements)
            {
                BrxBuildingbookFilterCategoryEnumHandleData enumBuildingbookOption = new BrxBuildingbookFilterCategoryEnumHandleData();
                return enumBuildingbookOption.convertEnumItemToString((int)efilterCategoryInItem);
            }

            // Special types
            switch ((ECategoryAssignment)item)
            {
                // The list of the generic model families, and the building book categories they
                // can be counted as
                case ECategoryAssignment.kIdNoSubarea:
                case ECategoryAssignment.kDefault:
                case ECategoryAssignment.kAsWall:
                case ECategoryAssignment.kAsWindow:
                case ECategoryAssignment.kAsDoor:
                case ECategoryAssignment.kAsFloor:
                case ECategoryAssignment.kAsCurtainPanel:
                case ECategoryAssignment.kAsCurtainMullion:
                    // The enum value is used directly as an index into mAssignmentNames, so each
                    // of these values must point at its own entry in that table.
                    return BrxUiCmnStringResources.getString(mAssignmentNames[item]);

                // Project Parameter
                case ECategoryAssignment.kProjectparameterrules:
                    return BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.kIdsFqProjectParameters));

                // TRIVIAL/TICKBOX
                case ECategoryAssignment.kTickbox:
                    return BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.kIdsWySet));    // label: "Ja/wahr"

                default:
                    // Values outside every case give null, not an empty string.
                    return null;
            }
        }

        /// <summary>
        /// Checks run in order: family assignment names, then filter category names, then the
        /// tickbox label, then the project parameter label. A string matching more than one is
        /// resolved by the earliest check, and a string matching none becomes kText.
        /// </summary>
        public override int convertStringToEnumItem(String str)
        {
            int item = -1;
            for (int assignment = (int)ECategoryAssignment.kIdNoSubarea; assignment <= (int)ECategoryAssignment.kAsCurtainMullion; assignment++)
            {
                // Entries marked kInvalid have no label and are skipped, so they can never match a
                // string.
                if (mAssignmentNames[assignment] != BrxUiCmnStringResources.EStrings.kInvalid &&
                    string.Compare(str, BrxUiCmnStringResources.getString(mAssignmentNames[assignment])) == 0)
                    return assignment;
            }
            BrxBuildingbookFilterCategoryEnumHandleData enumCategoryAssignment = new BrxBuildingbookFilterCategoryEnumHandleData();
            item = enumCategoryAssignment.convertStringToEnumItem(str);

            // This switch is the inverse of convertToEFilterCategory. For example, the building
            // storey label gives kBuildingStoreyNew from the filter handler and so kStorey here.
            // Filter results with no case below fall through to the remaining checks.
            switch ((EFilterCategory)item)
            {
                case EFilterCategory.kTextParameters:
                    return (int)ECategoryAssignment.kText;

                case EFilterCategory.kAdmin:
                    return (int)ECategoryAssignment.kHeaddata;

                case EFilterCategory.kDocumentProperties:
                    return (int)ECategoryAssignment.kDocument;

                case EFilterCategory.kExtendedArchicadParameters:
                    return (int)ECategoryAssignment.kArchicad;

                case EFilterCategory.kBuilding:
                    return (int)ECategoryAssignment.kBuilding;

                case EFilterCategory.kBuildingComplexNew:
                    return (int)ECategoryAssignment.kComplex;

                case EFilterCategory.kBuildingLocationNew:
                    return (int)ECategoryAssignment.kLocation;

                case EFilterCategory.kBuildingSiteNew:
                    return (int)ECategoryAssignment.kSite;

                case EFilterCategory.kBuildingStoreyNew:
                    return (int)ECategoryAssignment.kStorey;

                case EFilterCategory.kBuildingFacilityNew:
                    return (int)ECategoryAssignment.kFacility;

                case EFilterCategory.kRoom:
                    return (int)ECategoryAssignment.kRoom;

                case EFilterCategory.kQuantityModel:
                    return (int)ECategoryAssignment.kQuantityModel;

                case EFilterCategory.kFamilyElement:
                    return (int)ECategoryAssignment.kFamilyelem;
            }

            // TRIVIAL/TICKBOX
            if (string.Compare(str, BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.kIdsWySet))) == 0)
            {
                return (int)ECategoryAssignment.kTickbox;
            }

            // Project Parameter
            if (string.Compare(str, BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.kIdsFqProjectParameters))) == 0)
            {
                return (int)ECategoryAssignment.kProjectparameterrules;
            }

            // An unrecognised string ends up as the plain text assignment, the same value that
            // convertToEFilterCategory maps to kTextParameters.
            return (int)ECategoryAssignment.kText;
        }

        /// <summary>
        /// Fills the list with the building book categories a family can be counted as, the
        /// default (it stays an opening) first.
        /// </summary>
        public override void getAllEnumItemStrings(BrxArray arr)
        {
            if (arr != null)
            {
                // The loop starts at kDefault, so kIdNoSubarea is handled by the converters but
                // never offered in this list. A null array is ignored.
                for (int assignment = (int)ECategoryAssignment.kDefault; assignment <= (int)ECategoryAssignment.kAsCurtainMullion; assignment++)
                    arr.add(convertEnumItemToString(assignment));
            }
        }

        /// <summary>
        /// The names of the assignment list and of the categories, by ECategoryAssignment value.
        /// </summary>
        private static readonly BrxUiCmnStringResources.EStrings[] mAssignmentNames =
        {
            BrxUiCmnStringResources.EStrings.kElementGenericModelOpening,
            BrxUiCmnStringResources.EStrings.kInvalid,
            BrxUiCmnStringResources.EStrings.kElementOpening,
            BrxUiCmnStringResources.EStrings.kElementWall,
            BrxUiCmnStringResources.EStrings.kElementWindow,
            BrxUiCmnStringResources.EStrings.kElementDoor,
            BrxUiCmnStringResources.EStrings.kElementFloor,
            BrxUiCmnStringResources.EStrings.kElementCategoryCurtainPanels,
            BrxUiCmnStringResources.EStrings.kElementCategoryCurtainMullions
        };

        /// <summary>
        /// Returns kAllElements as the no-match result for any assignment without a filter
        /// counterpart, such as kTickbox, kProjectparameterrules or the family assignments.
        /// convertEnumItemToString relies on that result to pick its special cases.
        /// </summary>
        public static EFilterCategory convertToEFilterCategory(ECategoryAssignment type)
        {
            switch (type)
            {
                case ECategoryAssignment.kText:
                    return EFilterCategory.kTextParameters;

                case ECategoryAssignment.kHeaddata:
                    return EFilterCategory.kAdmin;

                case ECategoryAssignment.kDocument:
                    return EFilterCategory.kDocumentProperties;

                case ECategoryAssignment.kArchicad:
                    return EFilterCategory.kExtendedArchicadParameters;

                case ECategoryAssignment.kBuilding:
                    return EFilterCategory.kBuilding;

                case ECategoryAssignment.kComplex:
                    return EFilterCategory.kBuildingComplexNew;

                case ECategoryAssignment.kLocation:
                    return EFilterCategory.kBuildingLocationNew;

                case ECategoryAssignment.kSite:
                    return EFilterCategory.kBuildingSiteNew;

                case ECategoryAssignment.kStorey:
                    return EFilterCategory.kBuildingStoreyNew;

                case ECategoryAssignment.kFacility:
                    return EFilterCategory.kBuildingFacilityNew;

                case ECategoryAssignment.kRoom:
                    return EFilterCategory.kRoom;

                case ECategoryAssignment.kQuantityModel:
                    return EFilterCategory.kQuantityModel;

                case ECategoryAssignment.kFamilyelem:
                    return EFilterCategory.kFamilyElement;
            }

            return EFilterCategory.kAllElements;
        }
    }
}
