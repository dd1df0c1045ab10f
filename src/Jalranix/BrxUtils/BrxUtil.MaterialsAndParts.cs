/*
 * Finds a material for a Revit element and walks the source-element trees of Revit parts. Material
 * lookup tries the element's own material ids first, then an element-type parameter, and then the
 * category material. The part methods recurse through Part.GetSourceElementIds and keep only
 * sources with a valid host id. The export and display methods reduce the originals found to text.
 * They fill a fresh BrxElementIdArray with getPartOriginalElementIds, then read each element back
 * by index, so that array must be filled before the strings are built.
 * elementsAreEqualByParameters compares two elements by the writable parameters of the first one.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUtils
{
    public partial class BrxUtil : Jalranix.BrxUtils.BrxUtilDb
    {
        #region ElementsMaterial
        /// <summary>
        /// The material comes from a chain of fallbacks, and each one runs only while the result is
        /// still null. The element's material ids come first, then its own ELEMENT_MATERIAL_PARAM
        /// if it is an ElementType. The type's parameter follows when bGetMaterialFromType is set,
        /// and the category material when bGetMaterialFromCategory is set. Only a null element
        /// gives kNullReference, and in that case material is left untouched.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getElementMaterial(Autodesk.Revit.DB.Element elem, [MarshalAs(UnmanagedType.U1)] bool bGetMaterialFromType, [MarshalAs(UnmanagedType.U1)] bool bGetMaterialFromCategory, ref Autodesk.Revit.DB.Material material)
        {
            if (elem == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            var elementMaterialIds = elem.GetMaterialIds(false);
            // Clearing the ref argument keeps a value the caller passed in from counting as found,
            // because every later fallback tests for null.
            material = null;
            if ((elementMaterialIds != null) && (elementMaterialIds.Count > 0))
            {
                foreach (var materialId in elementMaterialIds)
                {
                    // Ids that do not resolve to a Material leave material null, and the loop goes
                    // on to the next id.
                    if (materialId == null) continue;
                    material = Jalranix.BrxData.BrxElementId.getElement(materialId) as Autodesk.Revit.DB.Material;
                    if (material != null) break;
                }
            }
            // IsSubclassOf is strict, so only objects of a class derived from ElementType enter
            // here. When the parameter exists, its lookup replaces whatever the id loop found,
            // even when that lookup gives null.
            if (elem.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.ElementType)) == true)
            {
                var paramMaterialId = elem.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ELEMENT_MATERIAL_PARAM);
                if (paramMaterialId != null)
                    material = Jalranix.BrxData.BrxElementId.getElement(paramMaterialId.AsElementId()) as Autodesk.Revit.DB.Material;
            }
            // Try get element material from it's type
            if (bGetMaterialFromType && (material == null))
            {
                // If the type id does not resolve to an ElementType, this fallback adds nothing
                // and the category step decides.
                var elemType = Jalranix.BrxData.BrxElementId.getElement(elem.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                if (elemType != null)
                {
                    var paramMaterialId = elemType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ELEMENT_MATERIAL_PARAM);
                    if (paramMaterialId != null)
                        material = Jalranix.BrxData.BrxElementId.getElement(paramMaterialId.AsElementId()) as Autodesk.Revit.DB.Material;
                }
            }
            // The category material is the last resort and may itself be null.
            if (bGetMaterialFromCategory && (material == null) && (elem.Category != null))
            {
                material = elem.Category.Material;
            }
            // kOk is returned even when no material was found, so callers must test material for
            // null.
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Only the element's own material ids are used here, with no type or category fallback.
        /// Unlike getElementMaterial, material is not cleared first. With no ids it keeps the
        /// caller's value. Otherwise it holds the last failed cast (null) when kError is returned.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getPanelMaterial(Autodesk.Revit.DB.Element elem, ref Autodesk.Revit.DB.Material material)
        {
            if (elem == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            var elementMaterialIds = elem.GetMaterialIds(false);
            if ((elementMaterialIds != null) && (elementMaterialIds.Count > 0))
            {
                foreach (var materialId in elementMaterialIds)
                {
                    if (materialId == null) continue;
                    material = Jalranix.BrxData.BrxElementId.getElement(materialId) as Autodesk.Revit.DB.Material;
                    if (material != null) return Jalranix.BrxEnums.ResultStatus.kOk;
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kError;
        }
        #endregion

        #region Multipart
        /// <summary>
        /// Recursion flattens nested parts down to the non-part elements they came from. For
        /// example, part P made from part Q, which was cut from wall W, adds only W's id. The array
        /// is appended to and never cleared. The status of the recursive calls is ignored.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getPartOriginalElementIds(Autodesk.Revit.DB.Part part, Jalranix.BrxData.BrxElementIdArray originalElementIds)
        {
            if (part == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            if (originalElementIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;

            var theSourceElementIds = part.GetSourceElementIds();
            if (theSourceElementIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            foreach (var elementId in theSourceElementIds)
            {
                // A source whose HostElementId is InvalidElementId is skipped, so only elements in
                // the host document are collected.
                if (elementId.HostElementId.Compare(Autodesk.Revit.DB.ElementId.InvalidElementId) != 0)
                {
                    var elem = Jalranix.BrxData.BrxElementId.getElement(elementId.HostElementId);
                    if (isPart(elem))
                        getPartOriginalElementIds(elem as Autodesk.Revit.DB.Part, originalElementIds);
                    else
                        originalElementIds.add(elementId.HostElementId);
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// A source that is itself a merged part is expanded only when the part passed in is a
        /// merged part or has associated parts. Otherwise the part's own id is added in place of
        /// its sources, and the walk stops. The ref flag is shared across the recursion: each call
        /// sets it true on entry, and only the break branch sets it false.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getPartOriginalPartIds(Autodesk.Revit.DB.Part part, ref bool bIsPartConstructedOnlyFromMergedParts, Jalranix.BrxData.BrxElementIdArray originalElementIds)
        {
            if (part == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            if (originalElementIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;

            var theSourceElementIds = part.GetSourceElementIds();
            // HasAssociatedParts looks in the document of the current BrxContext, so that context
            // must refer to the document that owns the part.
            bool bPartIsMadeOfMergedParts =
                Autodesk.Revit.DB.PartUtils.IsMergedPart(part) ||
                Autodesk.Revit.DB.PartUtils.HasAssociatedParts(BrxContext.currentContext().document(), part.Id);
            // On this early return the ref flag keeps the caller's value.
            if (theSourceElementIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            bIsPartConstructedOnlyFromMergedParts = true;
            foreach (var elementId in theSourceElementIds)
            {
                if (elementId == null) continue;
                if (elementId.HostElementId.Compare(Autodesk.Revit.DB.ElementId.InvalidElementId) != 0)
                {
                    var elem = Jalranix.BrxData.BrxElementId.getElement(elementId.HostElementId);
                    if (isPart(elem) && Autodesk.Revit.DB.PartUtils.IsMergedPart(elem as Autodesk.Revit.DB.Part))
                    {
                        // Example: merged part M has sources A (a merged part) and W (a wall). A
                        // is expanded recursively, and W's id is added directly.
                        if (bPartIsMadeOfMergedParts)
                            getPartOriginalPartIds(elem as Autodesk.Revit.DB.Part, ref bIsPartConstructedOnlyFromMergedParts, originalElementIds);
                        else
                        {
                            // The part's own id stands for the whole part, and break skips its
                            // other sources, so ids added before this point stay in the array.
                            originalElementIds.add(part.Id);
                            bIsPartConstructedOnlyFromMergedParts = false;
                            break;
                        }
                    }
                    else
                        originalElementIds.add(elementId.HostElementId);
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Only one level is examined, with no recursion. Direct sources that are merged parts are
        /// added, and other sources are ignored.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getPartMergedSubPartIds(Autodesk.Revit.DB.Part part, Jalranix.BrxData.BrxElementIdArray mergedSubPartIds)
        {
            if (part == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            if (mergedSubPartIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;

            var theSourceElementIds = part.GetSourceElementIds();
            if (theSourceElementIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            foreach (var elementId in theSourceElementIds)
            {
                // A null source id ends the call with kNullReference, and ids already appended
                // stay in the array.
                if (elementId == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
                if (elementId.HostElementId.Compare(Autodesk.Revit.DB.ElementId.InvalidElementId) != 0)
                {
                    var elem = Jalranix.BrxData.BrxElementId.getElement(elementId.HostElementId);
                    if (isPart(elem) && Autodesk.Revit.DB.PartUtils.IsMergedPart(elem as Autodesk.Revit.DB.Part))
                        mergedSubPartIds.add(elementId.HostElementId);
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// strForExport must be non-null on entry; an empty string is fine. The array is disposed
        /// by the using block on every return path.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getMultiPartRevitIDsForExport(Autodesk.Revit.DB.Part part, ref string strForExport)
        {
            if (part == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            if (strForExport == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;

            using (var originalElementIds = new Jalranix.BrxData.BrxElementIdArray())
            {
                var rv = getPartOriginalElementIds(part, originalElementIds);
                // With no originals found, kAlreadyInList is returned and strForExport keeps its
                // input value. This also covers a null source list, because that leaves the fresh
                // array empty. So any call that gets past this check returns kOk from rv.
                if (originalElementIds.Size <= 0) return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;

                var elements = originalElementIds;
                var Size = elements.Size;
                strForExport = System.String.Empty;
                // Entries are joined with ", ". For example, originals 101 and 202 give "A: 101,
                // B: 202", where A and B are what getElementNameByCategory returns for each
                // element.
                for (int ii = 0; ii < Size; ++ii)
                {
                    var element = elements.getElementAt(ii);
                    var strElement = (element != null && element.Id != null) ?
                        System.String.Format("{0}: {1}", Jalranix.BrxUi.BrxUiCmnStringResources.instance().getElementNameByCategory(element), element.Id) :
                        "UnKnOwN: 0";
                    if (!string.IsNullOrEmpty(strForExport))
                        strForExport += ", ";
                    strForExport += strElement;
                }
                return rv;
            }
        }

        /// <summary>
        /// The four outputs are set to empty only after the originals are found. On kAlreadyInList
        /// or kNullReference they keep their input values. The category text is built in two
        /// phases: column and framing labels are added while the loop runs, and the other
        /// categories are added after it.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getMultiPartStrings(Autodesk.Revit.DB.Part part,
          ref string strCategory, ref string strFamily, ref string strType, ref string strConstruction)
        {
            if (part == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            using (var originalElementIds = new Jalranix.BrxData.BrxElementIdArray())
            {
                var rv = getPartOriginalElementIds(part, originalElementIds);
                if (originalElementIds.Size <= 0) return Jalranix.BrxEnums.ResultStatus.kAlreadyInList;

                // There are two kinds of flag. Walls, floors, ceilings, roofs, foundations and
                // soffits stay set once any element matches. The column, framing and beam flags
                // are cleared at the end of each pass, so they describe only the current element.
                var Size = originalElementIds.Size;
                string strName = null;
                bool bHasWalls = false;
                bool bHasFloors = false;
                bool bHasCeilings = false;
                bool bHasRoofs = false;
                bool bHasColumns = false;
                bool bHasStructuralColumns = false;
                bool bHasStructuralFraming = false;
                bool bHasStructuralBeams = false;
                bool bHasStructuralFoundations = false;
                bool bHasSoffits = false;
                bool bHasStructColumn = false;

                using (var families = new Jalranix.BrxUtils.BrxArray(false, true, -1))
                using (var types = new Jalranix.BrxUtils.BrxArray(false, true, -1))
                using (var constructionList = new Jalranix.BrxUtils.BrxArray(false, true, -1))
                {
                    strConstruction = strType = strFamily = strCategory = System.String.Empty;
                    for (int ii = 0; ii < Size; ++ii)
                    {
                        var element = originalElementIds.getElementAt(ii);
                        if (element == null)
                            continue;

                        if (!bHasWalls && isWall(element)) bHasWalls = true;
                        if (!bHasFloors && isFloor(element)) bHasFloors = true;
                        if (!bHasRoofs && isRoof(element)) bHasRoofs = true;
                        if (!bHasCeilings && isCeiling(element)) bHasCeilings = true;
                        // These four tests run for every element and are not guarded by the flag's
                        // current value, because the flags are reset each pass.
                        if (isColumnOrStructuralColumn(element)) bHasColumns = true;
                        if (isStructuralColumn(element)) bHasStructuralColumns = true;
                        if (isStructuralFraming(element)) bHasStructuralFraming = true;
                        if (isElementBeam(element)) bHasStructuralBeams = true;
                        if (!bHasStructuralFoundations && isStructuralFoundation(element)) bHasStructuralFoundations = true;
                        if (!bHasSoffits && isRoofSoffit(element)) bHasSoffits = true;

                        // strName is shared with the type label below, so the family call and then
                        // the type format each overwrite it before it is added.
                        Jalranix.BrxUi.BrxUiUtil.getElementFamilyName(element, ref strName);
                        families.add(strName);

                        var pType = getElementType(element);
                        if (pType != null)
                        {
                            strName = System.String.Format("{0}: {1}", Jalranix.BrxUi.BrxUiCmnStringResources.instance().getElementNameByCategory(element), pType.Name);
                            types.add(strName);
                        }

                        // A structural column takes priority over a plain column for the same
                        // element, and each label is added only once through the Contains check.
                        if (bHasStructuralColumns)
                        {
                            var strColumn = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementStructuralColumn);
                            if (!strCategory.Contains(strColumn))
                            {
                                if (!string.IsNullOrEmpty(strCategory))
                                    strCategory += ", ";
                                strCategory += strColumn;
                                // This flag is never reset, so it records that the structural
                                // label is already in strCategory for the rest of the loop.
                                bHasStructColumn = true;
                            }
                        }
                        else if (bHasColumns)
                        {
                            var strColumn = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementColumn);
                            // Once the structural column label is present, Contains alone could
                            // match the plain column label inside it. The second test therefore
                            // looks for the plain label as its own ", "-separated entry.
                            if (!strCategory.Contains(strColumn) || (bHasStructColumn && !strCategory.Contains(", " + strColumn)))
                            {
                                if (!string.IsNullOrEmpty(strCategory))
                                    strCategory += ", ";
                                strCategory += strColumn;
                            }
                        }
                        // Structural framing takes priority over beam for one element. Both use
                        // the same label variable but different resource strings.
                        if (bHasStructuralFraming)
                        {
                            var strSFraming = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementStructuralFraming);
                            if (!strCategory.Contains(strSFraming))
                            {
                                if (!string.IsNullOrEmpty(strCategory))
                                    strCategory += ", ";
                                strCategory += strSFraming;
                            }
                        }
                        else if (bHasStructuralBeams)
                        {
                            var strSFraming = Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementBeam);
                            if (!strCategory.Contains(strSFraming))
                            {
                                if (!string.IsNullOrEmpty(strCategory))
                                    strCategory += ", ";
                                strCategory += strSFraming;
                            }
                        }
                        // These resets make the labels above depend on each element alone. Without
                        // them, one column early in the list would keep its label in play on every
                        // later pass.
                        bHasStructuralFraming = false;
                        bHasStructuralColumns = false;
                        bHasStructuralBeams = false;
                        bHasColumns = false;
                    }
                    // The remaining categories are added once each, in a fixed order after any
                    // column or framing labels. For example, a wall followed by a structural
                    // column gives the structural column label first, then the walls label.
                    if (bHasWalls)
                    {
                        if (!string.IsNullOrEmpty(strCategory))
                            strCategory += ", ";
                        strCategory += Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryWalls);
                    }
                    if (bHasFloors)
                    {
                        if (!string.IsNullOrEmpty(strCategory))
                            strCategory += ", ";
                        strCategory += Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryFloors);
                    }
                    if (bHasCeilings)
                    {
                        if (!string.IsNullOrEmpty(strCategory))
                            strCategory += ", ";
                        strCategory += Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryCeilings);
                    }
                    if (bHasRoofs)
                    {
                        if (!string.IsNullOrEmpty(strCategory))
                            strCategory += ", ";
                        strCategory += Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryRoofs);
                    }
                    if (bHasStructuralFoundations)
                    {
                        if (!string.IsNullOrEmpty(strCategory))
                            strCategory += ", ";
                        strCategory += Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryStructuralFoundations);
                    }
                    if (bHasSoffits)
                    {
                        if (!string.IsNullOrEmpty(strCategory))
                            strCategory += ", ";
                        strCategory += Jalranix.BrxUi.BrxUiCmnStringResources.getString(Jalranix.BrxUi.BrxUiCmnStringResources.EStrings.kElementCategoryRoofsSoffit);
                    }
                    // families and types are joined with "," without a space, while strCategory
                    // uses ", ".
                    strFamily = families.toString(",");
                    strType = types.toString(",");
                    // rv is replaced here, so the status returned is that of the construction-list
                    // walk, not that of the originals lookup.
                    rv = getMultiPartConstructionList(part, constructionList);
                    strConstruction = constructionList.toString(",");
                }
                return rv;
            }
        }

        /// <summary>
        /// A part that is not merged adds its own UNIFIED_CONSTRUCTION_TYPE_PARAM string and stops.
        /// A merged part recurses into each source that is a Part, so non-part sources add nothing.
        /// For example, merged M made of parts P1 and P2 adds P1's construction string and then
        /// P2's.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus getMultiPartConstructionList(Autodesk.Revit.DB.Part part, Jalranix.BrxUtils.BrxArray constructionList)
        {
            if (part == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            if (constructionList == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;

            if (!Autodesk.Revit.DB.PartUtils.IsMergedPart(part))
            {
                var param = part.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.UNIFIED_CONSTRUCTION_TYPE_PARAM);
                if (param != null) constructionList.add(param.AsString());
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }

            var theSourceElementIds = part.GetSourceElementIds();
            if (theSourceElementIds == null) return Jalranix.BrxEnums.ResultStatus.kNullReference;
            foreach (var elementId in theSourceElementIds)
            {
                if (elementId.HostElementId.Compare(Autodesk.Revit.DB.ElementId.InvalidElementId) != 0)
                {
                    var elem = Jalranix.BrxData.BrxElementId.getElement(elementId.HostElementId);
                    if (isPart(elem))
                        getMultiPartConstructionList(elem as Autodesk.Revit.DB.Part, constructionList);
                }
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        #endregion

        #region Api17.0 Utils
        /// <summary>
        /// The comparison is one-directional. It checks only elem1's writable parameters, so a
        /// parameter present only on elem2 does not affect the result. A famManager narrows the
        /// check to parameters the family manager knows by name. Both parameter sets null counts as
        /// equal, and exactly one null counts as unequal.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool elementsAreEqualByParameters(Autodesk.Revit.DB.Element elem1, Autodesk.Revit.DB.Element elem2, [MarshalAs(UnmanagedType.U1)] bool bConsiderOnlyDoubleAndInteger, Autodesk.Revit.DB.FamilyManager famManager)
        {
            if (elem1 == null) return false;
            if (elem2 == null) return false;
            if ((elem1.Parameters == null) && (elem2.Parameters == null))
                return true;
            if ((elem1.Parameters != null) && (elem2.Parameters != null))
            {
                foreach (Autodesk.Revit.DB.Parameter param1 in elem1.Parameters)
                {
                    if (param1 == null) continue;
                    if (param1.IsReadOnly == true) continue;
                    if ((famManager != null) && (famManager.get_Parameter(param1.Definition.Name) == null)) continue;

                    // The lookup uses the same Definition, and a missing counterpart on elem2
                    // makes the elements unequal at once.
                    var param2 = elem2.get_Parameter(param1.Definition);
                    if (param2 == null) { return false; }
                    // Only param1's StorageType decides how both values are read, so param2 is
                    // read with the same accessor.
                    switch (param1.StorageType)
                    {
                        case Autodesk.Revit.DB.StorageType.Integer:
                            {
                                if (param1.AsInteger() != param2.AsInteger())
                                    return false;
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.Double:
                            {
                                // Doubles are compared through BrxUtilDb.isEqual, not with ==,
                                // while integers are compared exactly.
                                if (!Jalranix.BrxUtils.BrxUtilDb.isEqual(param1.AsDouble(), param2.AsDouble()))
                                    return false;
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.String:
                            {
                                // This break only leaves the switch, so string parameters are
                                // skipped without ending the loop. The same applies to the
                                // ElementId case.
                                if (bConsiderOnlyDoubleAndInteger)
                                    break;
                                // String.Compare treats two null strings as equal and a null
                                // string as less than any other string, so a missing value on only
                                // one side makes the elements unequal.
                                if (String.Compare(param1.AsString(), param2.AsString()) != 0)
                                    return false;
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.ElementId:
                            {
                                if (bConsiderOnlyDoubleAndInteger)
                                    break;

                                var paramId1 = param1.AsElementId();
                                var paramId2 = param2.AsElementId();
                                // A null id on exactly one side counts as a mismatch. Two null ids
                                // count as equal.
                                if ((paramId1 == null) && (paramId2 != null)) { return false; }
                                if ((paramId1 != null) && (paramId2 == null)) { return false; }
                                if ((paramId1 != null) && (paramId2 != null) &&
                                     (paramId1.Compare(paramId2) != 0))
                                { return false; }
                            }
                            break;
                        case Autodesk.Revit.DB.StorageType.None:
                            break;
                    }
                }
                return true;
            }
            // Reached only when exactly one element has a null Parameters collection.
            return false;
        }
        #endregion
    }// end class
} // end namespace
