/*
 * Static helpers that build and fill the columns of a building-book property table from Revit
 * elements, and that turn elements and category selections into display text. Each column is added
 * by a CreateProperty method, which finds the property group in a BrxPropertiesContext and creates
 * a string or checkbox property whose label is a resource string. The matching SetDataToDialog
 * method later finds that property again through the same resource key and writes one value
 * through a BrxPropertyParameters, so the column must be created first or the write returns
 * kInvalidInput. Other helpers classify an element into an EFilterCategory, format its category,
 * index, family and type into a display name, group element ids by category and type or by name,
 * and summarise a set of selected filter categories as text. The only shared state is the static
 * mElementFamilyName table, which the first name-formatting call fills and later calls read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Autodesk.Revit.DB;
using RDB = Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Apart from the disposal members, every member is static, so callers use the class without an
    /// instance. The lazily built mElementFamilyName table is the one piece of state that calls
    /// share.
    /// </summary>
    public class BrxBuildingbookUtil : IDisposable
    {
        #region Properties

        #region Level

        /// <summary>
        /// Adds a visible, hideable string column labelled by the resource string for the key
        /// "FieldLevel". levelParameterSetDataToDialog finds the column again with the same key, so
        /// the two ids must stay identical.
        /// </summary>
        public static ResultStatus levelParameterCreateProperty(BrxPropertiesContext context, string sPropertyGroupName, Int32 nPropertyIndex)
        {
            string slevelPropertyNameId = "FieldLevel";
            return stringParameterCreateProperty(context, slevelPropertyNameId, sPropertyGroupName, nPropertyIndex);
        }

        /// <summary>
        /// Appends the element's level, as text, to the "FieldLevel" column as an available value
        /// (bAdd true, bNotAvailable false).
        /// </summary>
        public static ResultStatus levelParameterSetDataToDialog(BrxPropertiesContext context, string sPropertyGroupName, RDB.Element element, bool bChangeCurrentRow)
        {
            string slevelValue = BrxUtil.getLevelAsString(element);
            string slevelPropertyNameId = "FieldLevel";

            // Because bNotAvailable is false, a null string from getLevelAsString makes
            // stringParameterSetDataToDialog return kInvalidInput, and nothing is written.
            return stringParameterSetDataToDialog(context, slevelValue, slevelPropertyNameId, sPropertyGroupName, bChangeCurrentRow, true, false);
        }

        /// <summary>
        /// Writes an empty value flagged as not available into the property whose label is the
        /// resource string for sPropertyName. The lookup and row handling follow
        /// stringParameterSetDataToDialog, but no value is needed from the caller.
        /// </summary>
        public static ResultStatus notAvailableSetDataToDialog(BrxPropertiesContext context, string sPropertyName, string sPropertyGroupName, bool bChangeCurrentRow)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            var localizeResources = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid);
            // Any missing input or resource manager ends the call with kInvalidInput before the
            // table is touched.
            if (context == null)
                return ResultStatus.kInvalidInput;
            if (context.Properties == null)
                return ResultStatus.kInvalidInput;
            if (localizeResources == null)
                return ResultStatus.kInvalidInput;
            if (resourceManager == null)
                return ResultStatus.kInvalidInput;

            // A null sPropertyGroupName is accepted here; getPropertyGroup then falls back to the
            // first group in the context.
            BrxPropertyArray propertyGroup = getPropertyGroup(context, sPropertyGroupName);
            if (propertyGroup == null)
                return ResultStatus.kInvalidInput;


            //1. Focus the corresponding properties for the current Revit element
            var parameterProperty = propertyGroup.get(resourceManager.getString(sPropertyName)) as BrxPropertyBase;
            if (parameterProperty == null)
                return ResultStatus.kInvalidInput;

            // The current row moves to the index of the property's last existing value, and this
            // happens before the new value is added. With three values the row becomes index 2.
            // With no values, -1 is passed.
            if (bChangeCurrentRow)
                context.Properties.setCurrentRowByIndex(parameterProperty.Values.size() - 1);

            //2. add this value to the table and set the data
            
            using (BrxPropertyParameters ppv = new BrxPropertyParameters())
            {
                // Passes the same flags that stringParameterSetDataToDialog passes, with sValue ""
                // and bAdd and bNotAvailable both true, so a new not-available entry is appended.
                ppv.setStringValue("", true, true, true);
                // The status from setValue is returned as is; the using block disposes ppv after
                // the value has been handed over.
                return parameterProperty.setValue(ppv);
            }

        }

        #endregion

        #region Function

        /// <summary>
        /// Adds a visible, hideable string column for the key "FieldFunction", which
        /// functionParameterSetDataToDialog looks up again.
        /// </summary>
        public static ResultStatus functionParameterCreateProperty(BrxPropertiesContext context, string sPropertyGroupName, Int32 nPropertyIndex)
        {
            string sfunctionPropertyNameId = "FieldFunction";
            return stringParameterCreateProperty(context, sfunctionPropertyNameId, sPropertyGroupName, nPropertyIndex);
        }

        /// <summary>
        /// Reads FUNCTION_PARAM from the element's type and converts it to text only for wall and
        /// floor types. A null element gets the localized deleted-element text instead. Any other
        /// type, or a type without the parameter, leaves the value null.
        /// </summary>
        public static ResultStatus functionParameterSetDataToDialog(BrxPropertiesContext context, string sPropertyGroupName, RDB.Element element, bool bChangeCurrentRow)
        {
            string sfunctionValue = null;
            if (element != null)
            {
                RDB.ElementType elementType = BrxUtil.getElementType(element);
                if (elementType != null)
                {
                    RDB.Parameter parameter = elementType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                    if (parameter != null)
                    {
                        // The type is compared exactly with GetType(), not with "is", so only
                        // objects whose runtime type is exactly WallType or FloorType are
                        // converted.
                        if (elementType.GetType() == typeof(WallType))
                        {
                            // The wall converter takes the stored integer cast to the WallFunction
                            // enum, while the floor converter takes the raw integer.
                            BrxUtil.convertWallFunctionToString((WallFunction)parameter.AsInteger(), ref sfunctionValue);
                        }
                        else if (elementType.GetType() == typeof(FloorType))
                        {
                            BrxUtil.convertFloorFunctionToString(parameter.AsInteger(), ref sfunctionValue);
                        }
                    }
                }
            }
            else
            {
                // With no resource manager, sfunctionValue stays null. The write still goes
                // through because bNotAvailable is true below.
                BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
                if (resourceManager != null)
                {
                    sfunctionValue = resourceManager.getString("FieldValue_DeletedElement");
                }
            }
            string sfunctionPropertyNameId = "FieldFunction";
            // bNotAvailable is true, so a null value from an unsupported type or a missing
            // parameter does not make the call fail with kInvalidInput.
            return stringParameterSetDataToDialog(context, sfunctionValue, sfunctionPropertyNameId, sPropertyGroupName, bChangeCurrentRow, true, true);
        }

        #endregion

        #region StructuralUsage

        /// <summary>
        /// Creates the "FieldStructuralUsage" column visible and hideable. These are the same flags
        /// the shorter overload would pass.
        /// </summary>
        public static ResultStatus structuralUsageParameterCreateProperty(BrxPropertiesContext context, string sPropertyGroupName, Int32 nPropertyIndex)
        {
            string sstructuralUsagePropertyNameId = "FieldStructuralUsage";
            return stringParameterCreateProperty(context, sstructuralUsagePropertyNameId, sPropertyGroupName, nPropertyIndex, true, true);
        }

        /// <summary>
        /// Only Wall elements yield a structural usage. Any other element, including a null one,
        /// gets the localized "FieldValue_DeletedElement" text.
        /// </summary>
        public static ResultStatus structuralUsageParameterSetDataToDialog(BrxPropertiesContext context, string sPropertyGroupName, RDB.Element element, bool bChangeCurrentRow)
        {
            string ssturcturalUsageValue = null;
            Wall wall;
            // The "as" cast gives null for both a null element and a non-wall element, so both
            // take the else branch.
            wall = element as Wall;
            if (wall != null)
            {
                BrxUtil.convertStructuralWallUsageToString(wall.StructuralUsage, ref ssturcturalUsageValue);
            }
            else
            {
                BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
                if (resourceManager != null)
                {
                    ssturcturalUsageValue = resourceManager.getString("FieldValue_DeletedElement");
                }
            }
            string sfstructuralUsagePropertyNameId = "FieldStructuralUsage";
            // bNotAvailable is true, so the value may be null when no resource manager could be
            // found.
            return stringParameterSetDataToDialog(context, ssturcturalUsageValue, sfstructuralUsagePropertyNameId, sPropertyGroupName, bChangeCurrentRow, true, true);
        }


        #endregion

        #region ComponentCount

        /// <summary>
        /// Creates the "FieldComponentCount" column as a string column, so the count is stored as
        /// text.
        /// </summary>
        public static ResultStatus componentCountParameterCreateProperty(BrxPropertiesContext context, string sPropertyGroupName, Int32 nPropertyIndex)
        {
            string scomponentCountPropertyNameId = "FieldComponentCount";
            return stringParameterCreateProperty(context, scomponentCountPropertyNameId, sPropertyGroupName, nPropertyIndex, true, true);
        }

        /// <summary>
        /// Writes the component count as text. The caller decides whether the entry is flagged not
        /// available.
        /// </summary>
        public static ResultStatus componentCountParameterSetDataToDialog(BrxPropertiesContext context, string sPropertyGroupName, Int32 nComponentCount, bool bChangeCurrentRow, bool bNotAvailable)
        {
            Int32 ncomponentCountValue = nComponentCount;
            string scomponentCountPropertyNameId = "FieldComponentCount";
            // ToString() uses the current culture, although plain integers such as 12 print as
            // "12" in every culture.
            return stringParameterSetDataToDialog(context, ncomponentCountValue.ToString(), scomponentCountPropertyNameId, sPropertyGroupName, bChangeCurrentRow, true, bNotAvailable);
        }

        #endregion

        #endregion

        #region Helper Methods

        /// <summary>
        /// Splits the ids into groups of one category and one type each, appended to sorted in the
        /// order the groups are first met; ids of no element are skipped.
        /// </summary>
        public static void sortElementsByCategoryAndType(BrxElementIdArray elementIds, List<BrxElementIdArray> sorted)
        {
            // If either argument is null the call returns without doing anything, and no error is
            // reported.
            if (elementIds == null || sorted == null)
                return;

            // Local to the call, so a second call with the same sorted list appends new groups
            // rather than merging ids into groups from an earlier call.
            Dictionary<string, BrxElementIdArray> groups = new Dictionary<string, BrxElementIdArray>();
            for (int i = 0; i < elementIds.Count; i++)
            {
                Element element = elementIds.getElementAt(i);
                // Ids that resolve to no element are skipped and end up in no group.
                if (element == null)
                    continue;

                // Example: category id 5 and type id 42 give "5:42". An element without a
                // category, with type id 42, gives "-1:42". The ":" keeps "1" + "23" apart from
                // "12" + "3".
                string key = (element.Category != null ? element.Category.Id.IntegerValue : -1) + ":" + element.GetTypeId().IntegerValue;
                BrxElementIdArray group;
                // The same BrxElementIdArray object goes into both the dictionary and sorted, so
                // ids added later through the dictionary also appear in the list.
                if (!groups.TryGetValue(key, out group))
                {
                    group = new BrxElementIdArray();
                    groups.Add(key, group);
                    sorted.Add(group);
                }
                group.add(element.Id);
            }
        }

        /// <summary>
        /// Passes null for the category and family text, so both are derived from the element
        /// inside the full overload.
        /// </summary>
        public static string formatNameParameterCategoryIndexFamilyType(Element element, EElementCategory elementCategory, bool bPrefixElementInvalid, Int32 nIndex)
        {
            return formatNameParameterCategoryIndexFamilyType(element, elementCategory, bPrefixElementInvalid, null, nIndex, null);
        }

        /// <summary>
        /// Builds "{category}{index}: {family}: {type}". With "Walls", 3, "Basic Wall" and
        /// "Generic" this gives "Walls3: Basic Wall: Generic". With bPrefixElementInvalid, the
        /// kElementInvalid string and " - " come before it. Non-null sElementCategory or
        /// sElementFamily arguments are used as given.
        /// </summary>
        public static string formatNameParameterCategoryIndexFamilyType(Element element, EElementCategory elementCategory, bool bPrefixElementInvalid, string sElementCategory, Int32 nIndex, string sElementFamily)
        {
            string toBeReturned = string.Empty;
            // Stays "---" when the element has no type, so the type part of the name is never
            // empty.
            string cardName = "---";

            // The table is built on the first call, even when element is null, and kept in the
            // static field for all later calls.
            if (mElementFamilyName == null)
            {
                mElementFamilyName = new List<BrxUiCmnStringResources.EStrings>();

                if (mElementFamilyName == null)
                    return toBeReturned;

                // Adds kSize - 1 entries, all set to kInvalid, so valid indices run from 0 to
                // kSize - 2. The assignments below then overwrite only the categories that have a
                // family string.
                for (uint i = (uint)EElementCategory.kSize - 1; i > 0; --i)	// i > 0 because all elements (index = 0) must be to manually fill
                    mElementFamilyName.Add(BrxUiCmnStringResources.EStrings.kInvalid);

                // Categories not listed here keep kInvalid, which the lookup further down treats
                // as having no family text.
                mElementFamilyName[(int)EElementCategory.kFirst] = BrxUiCmnStringResources.EStrings.kElementFamilyWallBasic;
                mElementFamilyName[(int)EElementCategory.kStackedWalls] = BrxUiCmnStringResources.EStrings.kElementFamilyWallStacked;
                mElementFamilyName[(int)EElementCategory.kCurtainWalls] = BrxUiCmnStringResources.EStrings.kElementFamilyWallCurtain;
                mElementFamilyName[(int)EElementCategory.kDoors] = BrxUiCmnStringResources.EStrings.kElementDoor;
                mElementFamilyName[(int)EElementCategory.kFloors] = BrxUiCmnStringResources.EStrings.kElementFamilyFloor;
                mElementFamilyName[(int)EElementCategory.kOpenings] = BrxUiCmnStringResources.EStrings.kElementWallOpening;
                mElementFamilyName[(int)EElementCategory.kStairs] = BrxUiCmnStringResources.EStrings.kElementStair;
                mElementFamilyName[(int)EElementCategory.kCurtainSystems] = BrxUiCmnStringResources.EStrings.kElementFamilyCurtainSystem;
                mElementFamilyName[(int)EElementCategory.kCurtainPanels] = BrxUiCmnStringResources.EStrings.kElementCategoryCurtainPanels;
                mElementFamilyName[(int)EElementCategory.kCurtainMullions] = BrxUiCmnStringResources.EStrings.kElementCategoryCurtainMullions;
                mElementFamilyName[(int)EElementCategory.kCeilingsBasic] = BrxUiCmnStringResources.EStrings.kElementFamilyCeilingBasic;
                mElementFamilyName[(int)EElementCategory.kRoofsBasic] = BrxUiCmnStringResources.EStrings.kElementFamilyRoofBasic;
            }

            // A null element returns the empty string, but only after the table has been built.
            if (element == null)
            {
                return toBeReturned;
            }

            // Card name
            RDB.ElementType elementType = BrxUtil.getElementType(element);
            // Without an element type, cardName keeps the "---" placeholder.
            if (elementType != null)
            {
                cardName = elementType.Name;
            }
            if (sElementCategory == null)
            {
                // The element categories' names are the filter categories' (the element category
                // handler's tables are numbered by other categories).
                BrxBuildingbookFilterCategoryEnumHandleData elementEnum = new BrxBuildingbookFilterCategoryEnumHandleData();

                // kNone is replaced by the element's real category. The resolved value stays in
                // elementCategory, so the family lookup below reuses it and does not resolve the
                // category a second time.
                if (elementCategory == EElementCategory.kNone)
                {
                    // get category category
                    BrxBuildingBookManager.instance(); //the utilities is in the manager
                    elementCategory = BrxBuildingBookManager.getElementCategory(element);
                }
                // Element category
                sElementCategory = elementEnum.convertEnumItemToString((Int32)BrxBuildingbookFilterCategoryEnumHandleData.elementCategoryToFilterCategory(elementCategory));
            }

            if (sElementFamily == null)
            {
                // Element family type
                if (elementCategory == Jalranix.BrxData.EElementCategory.kStairs)
                {
                    // For stairs the family text comes from the type's STAIRS_TREAD_FAMILY_NAME
                    // parameter. If the parameter is missing or has no value, sElementFamily stays
                    // null, and string.Format prints null as empty text.
                    if (elementType != null)
                    {
                        RDB.Parameter parameter = elementType.get_Parameter(BuiltInParameter.STAIRS_TREAD_FAMILY_NAME);
                        if (parameter != null && parameter.HasValue)
                            sElementFamily = parameter.AsString();
                    }
                }
                else
                {
                    // get category category
                    if (elementCategory == EElementCategory.kNone)
                    {
                        BrxBuildingBookManager.instance(); //the utilities is in the manager
                        elementCategory = BrxBuildingBookManager.getElementCategory(element);
                    }

                    // get element family name
                    if (mElementFamilyName[(int)elementCategory] != BrxUiCmnStringResources.EStrings.kInvalid)
                    {
                        // instance() is called first so that the resource singleton exists before
                        // the static getString is used.
                        BrxUiCmnStringResources.instance();
                        sElementFamily = BrxUiCmnStringResources.getString(mElementFamilyName[(int)elementCategory]);
                    }
                }
            }

            if (bPrefixElementInvalid)
            {
                BrxUiCmnStringResources.instance();
                // Example: the result has the shape "<invalid text> - Walls3: Basic Wall:
                // Generic", where the first part is whatever kElementInvalid resolves to.
                toBeReturned = string.Format("{0} - {1}{2}: {3}: {4}", BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElementInvalid),
                                                                          sElementCategory,
                                                                          nIndex,
                                                                          sElementFamily,
                                                                          cardName);
            }
            else
            {
                toBeReturned = string.Format("{0}{1}: {2}: {3}", sElementCategory,
                                                                 nIndex,
                                                                 sElementFamily,
                                                                 cardName);
            }

            return toBeReturned;
        }

        /// <summary>
        /// Builds "{category}: {type}", for example "Doors: 900 x 2100", using the same category
        /// text as the longer formatter but with no index or family. A null element gives the empty
        /// string.
        /// </summary>
        public static string formatNameParameterCategoryType(Element element, EElementCategory elementCategory)
        {
            string toBeReturned = string.Empty;
            string cardName = "---";
            BrxBuildingbookFilterCategoryEnumHandleData elementEnum = new BrxBuildingbookFilterCategoryEnumHandleData();
            if (element == null)
            {
                return toBeReturned;
            }

            // Card name
            RDB.ElementType elementType = BrxUtil.getElementType(element);
            if (elementType != null)
            {
                cardName = elementType.Name;
            }

            // kNone is resolved through the building book manager, as in
            // formatNameParameterCategoryIndexFamilyType.
            if (elementCategory == EElementCategory.kNone)
            {
                // Get category category
                BrxBuildingBookManager.instance();
                elementCategory = BrxBuildingBookManager.getElementCategory(element);
            }

            // Element category
            string sElementCategory = elementEnum.convertEnumItemToString((Int32)BrxBuildingbookFilterCategoryEnumHandleData.elementCategoryToFilterCategory(elementCategory));

            toBeReturned = string.Format("{0}: {1}", sElementCategory, cardName);
            return toBeReturned;
        }

        /// <summary>
        /// Maps an element to the filter category used by the category filter. kNbr serves as the
        /// result for a null element, for categories that match no branch, and for several
        /// categories that are mapped to it on purpose.
        /// </summary>
        public static BrxData.EFilterCategory getElementFilterCategory(Element elem)
        {
            if (elem == null)
            {
                return EFilterCategory.kNbr;
            }

            EFilterCategory category = EFilterCategory.kNbr;

            // A part is classified by what it was cut from. Several source elements give
            // kMultiElments at once. With exactly one source, the host element of that source
            // replaces elem, and the checks below classify the host.
            if (BrxUtil.isPart(elem))
            {
                Part part = elem as Part;
                if (part != null)
                {
                    ICollection<LinkElementId> sources = part.GetSourceElementIds();

                    if (sources != null && sources.Count > 1)
                        return EFilterCategory.kMultiElments;
                    else if (sources.Count == 1)
                    {
                        LinkElementId source = null;
                        // The collection has no indexer, so the single source is read through its
                        // enumerator.
                        IEnumerator enu = sources.GetEnumerator();
                        if (enu.MoveNext())
                        {
                            source = enu.Current as LinkElementId;
                        }
                        if (source != null)
                        {
                            elem = BrxElementId.getElement(source.HostElementId);
                        }
                    }
                }
            }

            // The branches are tested in order and the first match wins. Curtain and stacked walls
            // are tested before the plain wall test, so an element that passes more than one wall
            // test gets the more specific category.
            if (BrxUtil.isElementCurtainWall(elem))
            {
                category = EFilterCategory.kCurtain_Walls;
            }
            else if (BrxUtil.isElementStackedWall(elem))
            {
                category = EFilterCategory.kStacked_Walls;
            }
            else if (BrxUtil.isWall(elem))
            {
                category = EFilterCategory.kBasic_Walls;
            }
            else if (BrxUtil.isCurtainSystem(elem))
            {
                category = EFilterCategory.kCurtain_Systems;
            }
            else if (BrxUtil.isCurtainWallPanel(elem))
            {
                category = EFilterCategory.kPanels;
            }
            else if (BrxUtil.isCurtainWallMullion(elem))
            {
                category = EFilterCategory.kMullions;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_ShaftOpening)
            {
                category = EFilterCategory.kShaft_Openings;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_RoofOpening)
            {
                category = EFilterCategory.kRoofOpening_Openings;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_CeilingOpening)
            {
                // Ceiling openings, structural framing and column openings, and generic models are
                // mapped explicitly to kNbr, the same value as an element that matches no branch.
                category = EFilterCategory.kNbr;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_FloorOpening)
            {
                category = EFilterCategory.kFloor_Openings;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_StructuralFramingOpening ||
                     elem.Category.BuiltInCategory == BuiltInCategory.OST_ColumnOpening)
            {
                category = EFilterCategory.kNbr;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_SWallRectOpening ||
                     elem.Category.BuiltInCategory == BuiltInCategory.OST_ArcWallRectOpening)
            {
                category = EFilterCategory.kWall_Openings;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel)
            {
                category = EFilterCategory.kNbr;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Doors)
            {
                category = EFilterCategory.kDoors;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Windows)
            {
                category = EFilterCategory.kWindows;
            }
            // Floor, slab
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Floors)
            {
                category = EFilterCategory.kFloors;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Columns)
            {
                category = EFilterCategory.kColumns;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_StructuralColumns)
            {
                category = EFilterCategory.kStructuralColumns;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_StructuralFraming)
            {
                category = EFilterCategory.kStructuralFramings;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_StructuralTruss)
            {
                category = EFilterCategory.kTrusses;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_StructuralFramingSystem)
            {
                category = EFilterCategory.kBeamSystems;
            }
            else if (elem.GetType() == typeof(SlabEdge))
            {
                category = EFilterCategory.kFloors;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Ceilings)
            {
                // Ceilings are split by whether isBasicCeiling holds, into basic and compound.
                category = BrxUtil.isBasicCeiling(elem) ? EFilterCategory.kCeilings_Basic : EFilterCategory.kCeilings_Compound;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Roofs)
            {
                // Only basic roofs get a filter category; every other roof maps to kNbr.
                category = BrxUtil.isBasicRoof(elem) ? EFilterCategory.kRoofs_Basic : EFilterCategory.kNbr;
            }
            else if (elem.Category.BuiltInCategory == (BuiltInCategory)(-2001393))
            {
                category = EFilterCategory.kNbr;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_StructuralFoundation)
            {
                // Only elements whose runtime type is exactly FamilyInstance count as isolated
                // foundations. Any other structural foundation gives kNbr.
                category = (elem.GetType() == typeof(FamilyInstance) ? EFilterCategory.kIsolated_Foundations : EFilterCategory.kNbr);
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Stairs)
            {
                category = EFilterCategory.kStairs;
            }
            else if (elem.Category.BuiltInCategory == BuiltInCategory.OST_Ramps)
            {
                category = EFilterCategory.kRamps;
            }
            else if (elem.Category.BuiltInCategory == (BuiltInCategory)(-2000175) ||
                     elem.Category.BuiltInCategory == BuiltInCategory.OST_StairsRailing)
            {
                // Stair railings share kRailings with the other category tested in this branch.
                category = EFilterCategory.kRailings;
            }

            return category;
        }

        #endregion


        #region Dynamic Property Editing Methods

        /// <summary>
        /// Returns the group named sPropertyGroupName or, when the name is null, the first group in
        /// the context. A missing context, missing properties or a missing resource manager gives
        /// null. The group name is used as given and is not resolved through resources, unlike
        /// property names.
        /// </summary>
        public static BrxPropertyArray getPropertyGroup(BrxPropertiesContext context, string sPropertyGroupName)
        {
            BrxPropertyArray propertyGroup = null;
            if (context == null)
            {
                return null;
            }
            if (context.Properties == null)
            {
                return null;
            }

            propertyGroup = null;
            var localizeResources = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid);
            var resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (localizeResources == null)
                return null;
            if (resourceManager == null)
                return null;

            if (sPropertyGroupName != null)
            {
                // propertyGroup is filled through the ref argument; it is still null from the line
                // above unless getPropertyArray assigns it.
                context.Properties.getPropertyArray(ref propertyGroup, sPropertyGroupName);
            }
            else if (context.Properties.size() > 0)
            {
                // With a null name and an empty property collection, neither branch runs and null
                // is returned.
                context.Properties.getPropertyArray(ref propertyGroup, 0);
            }

            return propertyGroup;
        }

        /// <summary>
        /// Creates a string property labelled with the resource string for sPropertyName at
        /// nPropertyIndex in the named group. Unlike getPropertyGroup, this method requires a
        /// non-null group name. When the group is not found, nothing is created and kOk is
        /// returned.
        /// </summary>
        public static ResultStatus stringParameterCreateProperty(BrxPropertiesContext context, string sPropertyName, string sPropertyGroupName, Int32 nPropertyIndex, bool bVisible, bool bCanBeHidden)
        {
            var resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

            if (sPropertyName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (sPropertyGroupName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (resourceManager == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArray propertyGroup = getPropertyGroup(context, sPropertyGroupName);
            
            if (propertyGroup != null)
            {
                // The label is the localized string, and the SetDataToDialog methods look the
                // property up by that same localized string.
                var newProperty = BrxPropertyString.createProperty(resourceManager.getString(sPropertyName), propertyGroup, nPropertyIndex, false);
                if (newProperty == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // CanBeHidden is false only for a visible column that may not be hidden. The pairs
                // (true,false), (true,true), (false,true) and (false,false) give false, true, true
                // and true, so a column that starts hidden always stays hideable.
                newProperty.CanBeHidden = !(bVisible && !bCanBeHidden);
                newProperty.VisibleByDefault = bVisible;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Overload that keeps the column hideable and lets the caller choose only whether it
        /// starts visible.
        /// </summary>
        public static ResultStatus stringParameterCreateProperty(BrxPropertiesContext context, string sPropertyName, string sPropertyGroupName, Int32 nPropertyIndex, bool bVisible)
        {
            return stringParameterCreateProperty(context, sPropertyName, sPropertyGroupName, nPropertyIndex, bVisible, true);
        }

        /// <summary>
        /// Overload that creates a visible, hideable column, as most callers in this class need.
        /// </summary>
        public static ResultStatus stringParameterCreateProperty(BrxPropertiesContext context, string sPropertyName, string sPropertyGroupName, Int32 nPropertyIndex )
        {
            return stringParameterCreateProperty(context, sPropertyName, sPropertyGroupName, nPropertyIndex, true, true);
        }

        /// <summary>
        /// Writes one value into the property labelled by the resource string for sPropertyName. A
        /// null sValue is accepted only when bNotAvailable is true. bAdd is passed to
        /// setStringValue, and the other flag there is fixed to true.
        /// </summary>
        public static ResultStatus stringParameterSetDataToDialog(BrxPropertiesContext context, string sValue, string sPropertyName, string sPropertyGroupName, bool bChangeCurrentRow, bool bAdd, bool bNotAvailable)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            var localizeResources = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid);
            // This check comes before the context checks, so a null value with bNotAvailable false
            // fails even when the context is valid.
            if (bNotAvailable == false && sValue == null)
                return ResultStatus.kInvalidInput;
            if (context == null)
                return ResultStatus.kInvalidInput;
            if (context.Properties == null)
                return ResultStatus.kInvalidInput;
            if (localizeResources == null)
                return ResultStatus.kInvalidInput;
            if (resourceManager == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArray propertyGroup = getPropertyGroup(context, sPropertyGroupName);

            if (propertyGroup == null)
                return ResultStatus.kInvalidInput;

            //1. Focus the corresponding properties for the current Revit element
            var parameterProperty = propertyGroup.get(resourceManager.getString(sPropertyName)) as BrxPropertyBase;
            if (parameterProperty == null)
                return ResultStatus.kInvalidInput;

            if (bChangeCurrentRow)
            {
                // The row is chosen before the new value is added, so it points at the property's
                // last existing value. A property with three values gives row 2.
                context.Properties.setCurrentRowByIndex(parameterProperty.Values.size() - 1);
            }

            //2. add this value to the table and set the data
            using (BrxPropertyParameters ppv = new BrxPropertyParameters())
            {
                // The flags mean the same as in notAvailableSetDataToDialog, which passes "" with
                // bAdd and bNotAvailable set to true.
                ppv.setStringValue(sValue, bAdd, true, bNotAvailable);
                return parameterProperty.setValue(ppv);
            }
        }

        /// <summary>
        /// Creates a checkbox property, binds it to the given data field and attaches the shared
        /// boolean validator. The rules for the group and for visibility are the same as in
        /// stringParameterCreateProperty, including kOk when the group is not found.
        /// </summary>
        public static ResultStatus boolParameterCreateProperty(BrxPropertiesContext context, string sPropertyName, string sPropertyGroupName, Int32 nPropertyIndex, Fields field, bool bVisible, bool bCanBeHidden)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            
            if (sPropertyName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (sPropertyGroupName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (resourceManager == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArray propertyGroup = getPropertyGroup(context, sPropertyGroupName);

            if (propertyGroup != null)
            {
                var prop = BrxPropertyCheckBox.createProperty(resourceManager.getString(sPropertyName), propertyGroup, nPropertyIndex, false);
                if (prop == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                prop.DataField = field;
                // The validator comes from the BrxFieldsManager singleton and is appended to the
                // new property's validation list.
                prop.ValidationArray.add(BrxFieldsManager.instance().ValidatorBool);
                // The same visibility rule as for string columns: only a visible column that may
                // not be hidden becomes non-hideable.
                prop.CanBeHidden = !(bVisible && !bCanBeHidden);
                prop.VisibleByDefault = bVisible;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes a boolean into the named checkbox property. Unlike the string version, it never
        /// flags the value as not available. The argument order puts bAdd before bChangeCurrentRow,
        /// the reverse of stringParameterSetDataToDialog.
        /// </summary>
        public static ResultStatus boolParameterSetDataToDialog(BrxPropertiesContext context, bool bValue, string sPropertyName, string sPropertyGroupName, bool bAdd,bool bChangeCurrentRow)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            var localizeResources = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid);
            if (localizeResources == null)
                return ResultStatus.kInvalidInput;

            if (context == null)
                return ResultStatus.kInvalidInput;
            if (context.Properties == null)
                return ResultStatus.kInvalidInput;
            if (resourceManager == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArray propertyGroup = getPropertyGroup(context, sPropertyGroupName);

            if (propertyGroup == null)
                return ResultStatus.kInvalidInput;

            //1. Focus the corresponding properties for the current Revit element
            var parameterProperty = propertyGroup.get(resourceManager.getString(sPropertyName)) as BrxPropertyBase;
            if (parameterProperty == null)
                return ResultStatus.kInvalidInput;

            if (bChangeCurrentRow)
            {
                context.Properties.setCurrentRowByIndex(parameterProperty.Values.size() - 1);
            }

            //2. add this value to the table and set the data
            using (BrxPropertyParameters ppv = new BrxPropertyParameters())
            {
                // The last three arguments are fixed to false, false and null; only the value and
                // bAdd come from the caller.
                ppv.setValue(bValue, bAdd, false, false, null);
                return parameterProperty.setValue(ppv);
            }
        }


        /// <summary>
        /// Turns the selected filter-category flags into display text: a comma-separated list of
        /// names, or the all-categories, no-category or "N categories" text. The passes below also
        /// set flags on mCategoriesFlag, so the caller's object changes. A null flag set gives the
        /// empty string, while a failed index lookup gives null.
        /// </summary>
        public static string getSelectedCategorieAsString(BrxBitFlag mCategoriesFlag, bool bIsolatedFoundationsChecked)
        {
            string strCategs = string.Empty;
            if (mCategoriesFlag == null)
            {
                return string.Empty;
            }

            // concanate all selected names together
            strCategs = string.Empty;
            int filterSelectedNumber = 0;
            int categoryNumber = 0;
            string onlyCategInStrCategs = string.Empty;
			string onlyFamilyInstanceCategInStrCategs = string.Empty;
			string onlyGenericModelCategInStrCategs = string.Empty;
			string onlyMassFloorOrRoofFloorCategInStrCategs = string.Empty;
			string onlyStandardFoundationCategInStrCategs = string.Empty;
			int onlyCategNumber = 0;
			int onlyCategNumberFamilyInstance = 0;
			int nOnlyCategNumberGenericModel = 0;
			int nOnlyCategNumberMassFloorOrRoofFloor = 0;
            int nOnlyCategNumberStandardFoundation = 0;
            bool bAllCategIsSet = true;
            bool bAllOnlyCategIsSet = true;
            bool bAllFamilyInstanceCategIsSet = true;
            bool bAllGenericModelCategIsSet = true;
            bool bAllMassFloorOrRoofFloorCategIsSet = true;
            bool bStandardFoundationIsSelected = false;
            bool bIsolatedFoundationIsSelected;            
            bool bNoCategIsSet = true;
            BrxBuildingbookFilterCategoryEnumHandleData filterCategoryEnum = new BrxBuildingbookFilterCategoryEnumHandleData();
            BrxIntArray indexes = null;
            // The index list is returned through the ref argument. When none can be obtained the
            // method returns null, not an empty string.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kNbr, ref indexes);
            if (indexes == null)
                return null;
            for (int i = 0; i < indexes.Count; ++i)
            {
                int categ = indexes[i];
                if (mCategoriesFlag.isSetFlag((uint)categ))
                {
                    if (String.IsNullOrEmpty(onlyCategInStrCategs) == false)
                    {
                        onlyCategInStrCategs += ", ";
                    }

                    onlyCategInStrCategs += filterCategoryEnum.convertEnumItemToString(categ);
					bNoCategIsSet = false;
 					++filterSelectedNumber;
					++onlyCategNumber;
					// Each selected index also sets a flag on the caller's mCategoriesFlag object,
					// and later checks in this method read that changed state.
					mCategoriesFlag.setFlag((Int32)EFilterCategory.kNbr, true);
                }
                else
                {
                    bAllCategIsSet = false;
                    bAllOnlyCategIsSet = false;
                }
            }
			

            // The index list is fetched again before each pass, and a null result ends the method
            // with null.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kNbr, ref indexes);
            if (indexes == null)
                return null;
            for (int i = 0; i < indexes.Count; ++i)
            {
                int categ = indexes[i];
                if (mCategoriesFlag.isSetFlag((uint)categ))
                {
                    if (String.IsNullOrEmpty(onlyFamilyInstanceCategInStrCategs) == false)
                    {
                        onlyFamilyInstanceCategInStrCategs += ", ";
                    }

                    onlyFamilyInstanceCategInStrCategs += filterCategoryEnum.convertEnumItemToString(categ);
					bNoCategIsSet = false;
					++filterSelectedNumber;
					++onlyCategNumberFamilyInstance;
					mCategoriesFlag.setFlag((Int32)EFilterCategory.kNbr, true);
                }
                else
                {
                    bAllCategIsSet = false;
                    bAllFamilyInstanceCategIsSet = false;
                }
            }

            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kNbr, ref indexes);
            if (indexes == null)
                return null;
            for (int i = 0; i < indexes.Count; ++i)
            {
                int categ = indexes[i];
                if (mCategoriesFlag.isSetFlag((uint)categ))
                {
                    if (String.IsNullOrEmpty(onlyGenericModelCategInStrCategs) == false)
                    {
                        onlyGenericModelCategInStrCategs += ", ";
                    }

                    onlyGenericModelCategInStrCategs += filterCategoryEnum.convertEnumItemToString(categ);
                    bNoCategIsSet = false;
                    ++filterSelectedNumber;
                    ++nOnlyCategNumberGenericModel;
                    mCategoriesFlag.setFlag((Int32)EFilterCategory.kNbr, true);
                }
                else
                {
                    bAllCategIsSet = false;
                    bAllGenericModelCategIsSet = false;
                }
            }

            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.kNbr, ref indexes);
            if (indexes == null)
                return null;
            for (int i = 0; i < indexes.Count; ++i)
            {
                int categ = indexes[i];
                if (mCategoriesFlag.isSetFlag((uint)categ))
                {
                    if (String.IsNullOrEmpty(onlyMassFloorOrRoofFloorCategInStrCategs) == false)
                    {
                        onlyMassFloorOrRoofFloorCategInStrCategs += ", ";
                    }

                    onlyMassFloorOrRoofFloorCategInStrCategs += filterCategoryEnum.convertEnumItemToString(categ);
                    bNoCategIsSet = false;
                    ++filterSelectedNumber;
                    ++nOnlyCategNumberMassFloorOrRoofFloor;
                    mCategoriesFlag.setFlag((Int32)EFilterCategory.kNbr, true);
                }
                else
                {
                    bAllCategIsSet = false;
                    bAllMassFloorOrRoofFloorCategIsSet = false;
                }
            }

            // The name added here goes into onlyStandardFoundationCategInStrCategs, and
            // bStandardFoundationIsSelected records whether this branch ran for the next check.
            if (mCategoriesFlag.isSetFlag(((Int32)EFilterCategory.kNbr)))
            {
                if (String.IsNullOrEmpty(onlyStandardFoundationCategInStrCategs) == false)
                {
                    onlyStandardFoundationCategInStrCategs += ", ";
                }

                onlyStandardFoundationCategInStrCategs += filterCategoryEnum.convertEnumItemToString(((Int32)EFilterCategory.kNbr));
                bNoCategIsSet = false;
                ++filterSelectedNumber;
                ++nOnlyCategNumberStandardFoundation;
                mCategoriesFlag.setFlag((Int32)EFilterCategory.kNbr, true);
                bStandardFoundationIsSelected = true;
            }
            else
            {
                bAllCategIsSet = false;
            }

            // Isolated foundations count only when the flag is set and the caller passed
            // bIsolatedFoundationsChecked. The isolated flag is kept true only if the standard
            // branch above also ran.
            if (mCategoriesFlag.isSetFlag((Int32)(EFilterCategory.kNbr)) && bIsolatedFoundationsChecked)
            {
                if (String.IsNullOrEmpty(onlyStandardFoundationCategInStrCategs) == false)
                {
                    onlyStandardFoundationCategInStrCategs += ", ";
                }

                onlyStandardFoundationCategInStrCategs += filterCategoryEnum.convertEnumItemToString(((Int32)EFilterCategory.kIsolated_Foundations));
                bNoCategIsSet = false;
                ++filterSelectedNumber;
                ++nOnlyCategNumberStandardFoundation;
                mCategoriesFlag.setFlag((Int32)EFilterCategory.kNbr, true);
                if (bStandardFoundationIsSelected==true)
                    bIsolatedFoundationIsSelected = true;
                else
                    bIsolatedFoundationIsSelected = false;
            }
            else
            {
                bAllCategIsSet = false;
                bIsolatedFoundationIsSelected = false;
            }

            bool bIsolatedFoundationIsSelectedTmp;
            bIsolatedFoundationIsSelectedTmp = (bIsolatedFoundationIsSelected == true) ? true : false;

            // The final pass walks the categAll_Result indices, builds strCategs, and totals
            // categoryNumber from these indices and the partial counts collected above.
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref indexes);
            if (indexes == null)
                return null;
            for (int i = 0; i < indexes.Count; ++i)
            {
                int categ = indexes[i];
                if (mCategoriesFlag.isSetFlag((uint)categ))
                {
                    // A separator is added only once strCategs already holds text, so the list
                    // never starts with ", ".
                    if (String.IsNullOrEmpty(strCategs) == false)
                    {
                        strCategs += ", ";
                    }
                    if (categ == (Int32)EFilterCategory.kNbr)
                    {
                        if (bAllOnlyCategIsSet == false)
                        {
                            strCategs += onlyCategInStrCategs;
                            categoryNumber += onlyCategNumber;
                        }
                        else
                        {
                            strCategs += filterCategoryEnum.convertEnumItemToString(categ);
                            ++categoryNumber;
                        }
                    }
                    else if (categ == (Int32)EFilterCategory.kNbr)
                    {
                        if (bAllFamilyInstanceCategIsSet == false)
                        {
                            strCategs += onlyFamilyInstanceCategInStrCategs;
                            categoryNumber += onlyCategNumberFamilyInstance;
                        }
                        else
                        {
                            strCategs += filterCategoryEnum.convertEnumItemToString(categ);
                            ++categoryNumber;
                        }
                    }
                    else if (categ == (Int32)EFilterCategory.kNbr)
                    {
                        if (bAllGenericModelCategIsSet == false)
                        {
                            strCategs += onlyGenericModelCategInStrCategs;
                            categoryNumber += nOnlyCategNumberGenericModel;
                        }
                        else
                        {
                            strCategs += filterCategoryEnum.convertEnumItemToString(categ);
                            ++categoryNumber;
                        }
                    }
                    else if (categ == (Int32)EFilterCategory.kNbr)
                    {
                        if (bAllMassFloorOrRoofFloorCategIsSet == false)
                        {
                            strCategs += onlyMassFloorOrRoofFloorCategInStrCategs;
                            categoryNumber += nOnlyCategNumberMassFloorOrRoofFloor;
                        }
                        else
                        {
                            strCategs += filterCategoryEnum.convertEnumItemToString(categ);
                            ++categoryNumber;
                        }
                    }
                    else if (categ == (Int32)EFilterCategory.kNbr)
                    {
                        if (bIsolatedFoundationIsSelectedTmp == false)
                        {
                            strCategs += onlyStandardFoundationCategInStrCategs;
                            categoryNumber += nOnlyCategNumberStandardFoundation;
                        }
                        else
                        {
                            strCategs += filterCategoryEnum.convertEnumItemToString(categ);
                            ++categoryNumber;
                        }
                    }
                    else
                    {
                        strCategs += filterCategoryEnum.convertEnumItemToString(categ);

                        if ((categ != (Int32)EFilterCategory.kNbr)
                            && (categ != (Int32)EFilterCategory.kNbr)
                            && (categ != (Int32)EFilterCategory.kNbr)
                            && (categ != (Int32)EFilterCategory.kNbr)
                            && (categ != (Int32)EFilterCategory.kNbr)
                            )
                        {
                            ++filterSelectedNumber;
                        }
                        ++categoryNumber;
                    }

                    bNoCategIsSet = false;
                }
                else
                {
                    bAllCategIsSet = false;
                }                    
            }

            // The checks run in this order. "All categories" replaces the list only when no flag
            // tested in any pass was clear.
            if (bAllCategIsSet)
            {
                strCategs = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_CategoryFilter_ALL_CATEGORIES);
            }

            // This runs after the all-categories check, so when nothing was selected the
            // no-category text wins.
            if (bNoCategIsSet)
            {
                strCategs = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_CategoryFilter_NO_CATEGORY);
            }

            // Past three counted names, the list is replaced by a count. For example,
            // categoryNumber 5 with filterSelectedNumber 7 gives "7 " followed by the categories
            // text. The count shown is filterSelectedNumber, not categoryNumber.
            if (categoryNumber > 3 && bAllCategIsSet == false)
            {
                strCategs = filterSelectedNumber.ToString() + " " + BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_CategoryFilter_CATEGORIES);
            }


            return strCategs;
        }

        /// <summary>
        /// Groups elements by the family-and-type name the building book manager formats for each
        /// one. elementsGrouped is cleared only when elementCollection is non-null, and it must
        /// itself be non-null.
        /// </summary>
        public static void groupElementCollectionByName(BrxElementIdArray elementCollection, Dictionary<string, BrxElementIdArray> elementsGrouped)
        {
            if (elementCollection != null)
            {
                elementsGrouped.Clear();

                for (int i = 0; i < elementCollection.Size; ++i)
                {
                    var element = elementCollection.getElementAt(i);
                    string cardName = null;
                    // The formatted name becomes the dictionary key. Dictionary keys cannot be
                    // null, so formatElementFamilyAndTypeName must set cardName for every element.
                    BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(element, ref cardName);

                    // Elements with the same name are added to the array already stored for that
                    // name, so each name maps to one array in collection order.
                    if (elementsGrouped.ContainsKey(cardName))
                    {
                        elementsGrouped[cardName].add(element);
                    }
                    else
                    {
                        BrxElementIdArray elements = new BrxElementIdArray();
                        elements.add(element);
                        elementsGrouped.Add(cardName, elements);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Returns the name of the element's demolished phase or, when none can be found, the
        /// localized "Str_None_String" text. A null element or a null resource manager gives "".
        /// </summary>
        public static string getDemolishedPhaseName(Element elem, BrxResourceManager resMgr)
        {
            string res = "";

            if (elem == null)
                return res;
            if (resMgr == null)
                return res;
            // The id is resolved through BrxElementId.getElement, and a null result takes the none
            // branch.
            Element demolishedPhase = BrxElementId.getElement(elem.DemolishedPhaseId);
            if (demolishedPhase != null) //invalid element is also none
            {
                res = demolishedPhase.Name;
            }
            else
            {
                res = resMgr.getString("Str_None_String");
            }
            return res;
        }
        /// <summary>
        /// Returns the name of the level found by BrxUtil.getLevel or, when none is found, the
        /// localized "Str_None_String" text. Null arguments give "".
        /// </summary>
        public static string getElementLevelName(Element elem, BrxResourceManager resMgr)
        {
            string res = "";
            
            if (elem == null)
                return res;
            if (resMgr == null)
                return res;
            Level level = null;
            // getLevel returns the level through the ref argument, and level stays null when it
            // sets nothing.
            BrxUtil.getLevel(elem, ref level);
            if (level != null) //invalid element is also none
            {
                res = level.Name;
            }
            else
            {
                res = resMgr.getString("Str_None_String");
            }
            return res;
        }
        #endregion
        
        #region Dispose
        private void releaseResources()
        {
        }

        /// <summary>
        /// Standard dispose pattern: releaseResources runs only on an explicit Dispose, never from
        /// a finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                releaseResources();
            }
        }

        /// <summary>
        /// Disposes and then tells the garbage collector that no finalizer needs to run for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose

        #region Attribute

        /// <summary>
        /// Maps each (int)EElementCategory to the string id of its family name, with kInvalid
        /// meaning no family text. It stays null until the first call to
        /// formatNameParameterCategoryIndexFamilyType, is then shared by every later call, and is
        /// visible to derived classes.
        /// </summary>
        protected static List<BrxUiCmnStringResources.EStrings> mElementFamilyName = null;

        #endregion Attribute
    }
}
