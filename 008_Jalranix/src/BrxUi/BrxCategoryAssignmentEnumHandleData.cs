using System;
using System.Linq;
using System.Windows.Forms;


using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Maps property assignment categories to display names and back, reusing the building book
    /// filter category names for most entries.
    /// </summary>
    public class BrxCategoryAssignmentEnumHandleData : BrxEnumHandleData
    {
        public BrxCategoryAssignmentEnumHandleData()
            : base()
        {
        }

        /// <summary>
        /// Categories with a matching filter category take that category's name; only the remaining
        /// special items are handled by the switch below.
        /// </summary>
        public override String convertEnumItemToString(int item)
        {
            // Categories from available types in Building book
            EFilterCategory efilterCategoryInItem = convertToEFilterCategory((ECategoryAssignment)item);
            // ALL_ELEMENTS marks an item with no filter counterpart, so it falls through to the
            // special cases.
            if (efilterCategoryInItem != EFilterCategory.ALL_ELEMENTS)
            {
                BrxBuildingbookFilterCategoryEnumHandleData enumBuildingbookOption = new BrxBuildingbookFilterCategoryEnumHandleData();
                return enumBuildingbookOption.convertEnumItemToString((int)efilterCategoryInItem);
            }

            // Special types
            switch ((ECategoryAssignment)item)
            {
                // Project Parameter
                case ECategoryAssignment.PROJECTPARAMETERRULES:
                    return BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.IDS_FQ_PROJECT_PARAMETERS));

                // TRIVIAL/TICKBOX
                case ECategoryAssignment.TICKBOX:
                    return BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.IDS_WY_SET));    // label: "Ja/wahr"

                // Items that are neither filter categories nor special entries have no name.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reverse lookup: tries the filter category names first, then the tick box and project
        /// parameter labels, and falls back to TEXT.
        /// </summary>
        public override int convertStringToEnumItem(String str)
        {
            int item = -1;
            BrxBuildingbookFilterCategoryEnumHandleData enumCategoryAssignment = new BrxBuildingbookFilterCategoryEnumHandleData();
            item = enumCategoryAssignment.convertStringToEnumItem(str);

            // The filter categories listed here mirror convertToEFilterCategory in reverse; a
            // category added there also needs a case here, or its name would fall through to TEXT.
            switch ((EFilterCategory)item)
            {
                case EFilterCategory.TEXT_PARAMETERS:
                    return (int)ECategoryAssignment.TEXT;

                case EFilterCategory.ADMIN:
                    return (int)ECategoryAssignment.HEADDATA;

                case EFilterCategory.DOCUMENT_PROPERTIES:
                    return (int)ECategoryAssignment.DOCUMENT;

                case EFilterCategory.EXTENDED_ARCHICAD_PARAMETERS:
                    return (int)ECategoryAssignment.ARCHICAD;

                case EFilterCategory.BUILDING:
                    return (int)ECategoryAssignment.BUILDING;

                case EFilterCategory.BUILDING_COMPLEX_NEW:
                    return (int)ECategoryAssignment.COMPLEX;

                case EFilterCategory.BUILDING_LOCATION_NEW:
                    return (int)ECategoryAssignment.LOCATION;

                case EFilterCategory.BUILDING_SITE_NEW:
                    return (int)ECategoryAssignment.SITE;

                case EFilterCategory.BUILDING_STOREY_NEW:
                    return (int)ECategoryAssignment.STOREY;

                case EFilterCategory.BUILDING_FACILITY_NEW:
                    return (int)ECategoryAssignment.FACILITY;

                case EFilterCategory.ROOM:
                    return (int)ECategoryAssignment.ROOM;

                case EFilterCategory.QUANTITY_MODEL:
                    return (int)ECategoryAssignment.QUANTITY_MODEL;

                case EFilterCategory.FAMILY_ELEMENT:
                    return (int)ECategoryAssignment.FAMILYELEM;
            }

            // TRIVIAL/TICKBOX
            if (string.Compare(str, BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.IDS_WY_SET))) == 0)
            {
                return (int)ECategoryAssignment.TICKBOX;
            }

            // Project Parameter
            if (string.Compare(str, BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.IDS_FQ_PROJECT_PARAMETERS))) == 0)
            {
                return (int)ECategoryAssignment.PROJECTPARAMETERRULES;
            }

            // Unknown or null strings map to TEXT, so a name that is not recognized never produces
            // an error.
            return (int)ECategoryAssignment.TEXT;
        }

        /// <summary>
        /// Fills the list in display order, with the tick box first and project parameters between
        /// facility and room. TEXT and FAMILYELEM are not offered even though they convert.
        /// </summary>
        public override void getAllEnumItemStrings(BrxArray arr)
        {
            BrxBuildingbookFilterCategoryEnumHandleData enumCategoryAssignment = new BrxBuildingbookFilterCategoryEnumHandleData();

            // With a null array nothing is added.
            if (arr != null)
            {
                arr.add(BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.IDS_WY_SET)));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.ADMIN));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.DOCUMENT_PROPERTIES));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.EXTENDED_ARCHICAD_PARAMETERS));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.BUILDING));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.BUILDING_COMPLEX_NEW));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.BUILDING_LOCATION_NEW));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.BUILDING_SITE_NEW));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.BUILDING_STOREY_NEW));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.BUILDING_FACILITY_NEW));
                //Projekt Parameter
                arr.add(BrxUiCmnStringResources.getString((BrxUiCmnStringResources.EStrings.IDS_FQ_PROJECT_PARAMETERS)));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.ROOM));
                arr.add(enumCategoryAssignment.convertEnumItemToString((int)EFilterCategory.QUANTITY_MODEL));
            }
        }

        /// <summary>
        /// Forward mapping from assignment to filter category. Items without a filter counterpart,
        /// such as TICKBOX and PROJECTPARAMETERRULES, return ALL_ELEMENTS.
        /// </summary>
        public static EFilterCategory convertToEFilterCategory(ECategoryAssignment type)
        {
            switch (type)
            {
                case ECategoryAssignment.TEXT:
                    return EFilterCategory.TEXT_PARAMETERS;

                case ECategoryAssignment.HEADDATA:
                    return EFilterCategory.ADMIN;

                case ECategoryAssignment.DOCUMENT:
                    return EFilterCategory.DOCUMENT_PROPERTIES;

                case ECategoryAssignment.ARCHICAD:
                    return EFilterCategory.EXTENDED_ARCHICAD_PARAMETERS;

                case ECategoryAssignment.BUILDING:
                    return EFilterCategory.BUILDING;

                case ECategoryAssignment.COMPLEX:
                    return EFilterCategory.BUILDING_COMPLEX_NEW;

                case ECategoryAssignment.LOCATION:
                    return EFilterCategory.BUILDING_LOCATION_NEW;

                case ECategoryAssignment.SITE:
                    return EFilterCategory.BUILDING_SITE_NEW;

                case ECategoryAssignment.STOREY:
                    return EFilterCategory.BUILDING_STOREY_NEW;

                case ECategoryAssignment.FACILITY:
                    return EFilterCategory.BUILDING_FACILITY_NEW;

                case ECategoryAssignment.ROOM:
                    return EFilterCategory.ROOM;

                case ECategoryAssignment.QUANTITY_MODEL:
                    return EFilterCategory.QUANTITY_MODEL;

                case ECategoryAssignment.FAMILYELEM:
                    return EFilterCategory.FAMILY_ELEMENT;
            }

            return EFilterCategory.ALL_ELEMENTS;
        }
    }
}
