/*
 * Holds the state of a selection filter for model elements: a selection method, one list of
 * checked family type ids per element kind, the checked levels, graphically picked elements, a
 * 37-bit set of checked categories and several flags. initData and
 * readAvailableElementFamilyAndTypes fill the type lists by scanning the model through
 * BrxCacheManager and keeping each element's type id. createProperties builds a property group
 * that setDataToDialog and getDataFromDialog later find by the same localized name, so it has to
 * run first. setDataToDialog also rebuilds the list of all used types and drops checked types that
 * are no longer in it. getParameters and setParameters read and write one fixed sequence of
 * values, and copyFrom and Dispose walk the same fields, so a new field has to be added to all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxUi;
using Autodesk.Revit.DB;


namespace Jalranix.BrxData
{
    public partial class BrxSelectionFilterData : BrxIPersistency, IDisposable
    {
        /// <summary>
        /// Every element category starts checked.
        /// </summary>
        public BrxSelectionFilterData()
        {
            // Field initializers run before this body, so the 37-bit flag already exists here.
            // With every bit set, every index the indexer accepts (0 to 36) reads as checked until
            // getParameters, copyFrom or the indexer changes it.
            mElementCategoryChecked.setAllModified(true);
        }

        /// <summary>
        /// Clears the arrays and fills each with the types the model's elements of that category
        /// use; the argument order is the callers' order.
        /// </summary>
        public static void readAvailableElementFamilyAndTypes(BrxElementIdArray walls, BrxElementIdArray curtainWalls, BrxElementIdArray stackedWalls, BrxElementIdArray curtainSystems, BrxElementIdArray curtainPanels, BrxElementIdArray curtainMullions, BrxElementIdArray windows, BrxElementIdArray doors, BrxElementIdArray openingGenericModels, BrxElementIdArray floors, BrxElementIdArray columns, BrxElementIdArray structuralColumns, BrxElementIdArray structuralFramings, BrxElementIdArray trusses, BrxElementIdArray beamSystems, BrxElementIdArray ceilingsBasic, BrxElementIdArray ceilingsCompound, BrxElementIdArray roofsBasic, BrxElementIdArray roofsGlazing, BrxElementIdArray roofsSoffit, BrxElementIdArray foundationSlabs, BrxElementIdArray isolatedFoundations, BrxElementIdArray stairs, BrxElementIdArray ramps, BrxElementIdArray railings)
        {
            // Grouping the 25 arrays lets one loop clear them. A null argument is skipped here and
            // again in addType, so a caller can pass null for kinds it does not want.
            BrxElementIdArray[] all = { walls, curtainWalls, stackedWalls, curtainSystems, curtainPanels, curtainMullions, windows, doors, openingGenericModels, floors, columns, structuralColumns, structuralFramings, trusses, beamSystems, ceilingsBasic, ceilingsCompound, roofsBasic, roofsGlazing, roofsSoffit, foundationSlabs, isolatedFoundations, stairs, ramps, railings };
            foreach (BrxElementIdArray arr in all)
                arr?.clear();

            // Walls are split three ways and tested in this order: a stacked wall goes to
            // stackedWalls, otherwise a curtain wall goes to curtainWalls, otherwise the wall goes
            // to walls. A wall for which isWallInsideStackedWall is true lands in no array at all.
            foreach (Element element in elementsOf(BuiltInCategory.OST_Walls))
            {
                if (BrxUtil.isElementStackedWall(element)) addType(stackedWalls, element);
                else if (BrxUtil.isElementCurtainWall(element)) addType(curtainWalls, element);
                else if (!BrxUtil.isWallInsideStackedWall(element)) addType(walls, element);
            }
            // Categories handled by addTypes have no extra test, so every resolved element's type
            // goes to a single array.
            addTypes(curtainSystems, BuiltInCategory.OST_CurtaSystem);
            addTypes(curtainPanels, BuiltInCategory.OST_CurtainWallPanels);
            addTypes(curtainMullions, BuiltInCategory.OST_CurtainWallMullions);
            addTypes(windows, BuiltInCategory.OST_Windows);
            addTypes(doors, BuiltInCategory.OST_Doors);
            // Only generic models that isGenericModelOpening accepts are kept; other generic
            // models are listed nowhere.
            foreach (Element element in elementsOf(BuiltInCategory.OST_GenericModel))
                if (BrxUtil.isGenericModelOpening(element)) addType(openingGenericModels, element);
            addTypes(floors, BuiltInCategory.OST_Floors);
            addTypes(columns, BuiltInCategory.OST_Columns);
            addTypes(structuralColumns, BuiltInCategory.OST_StructuralColumns);
            addTypes(structuralFramings, BuiltInCategory.OST_StructuralFraming);
            addTypes(trusses, BuiltInCategory.OST_StructuralTruss);
            addTypes(beamSystems, BuiltInCategory.OST_StructuralFramingSystem);
            // Every ceiling lands in exactly one of the two ceiling arrays: basic when
            // isBasicCeiling says so, compound otherwise. Roofs in the next step split the same
            // way between glazing and basic.
            foreach (Element element in elementsOf(BuiltInCategory.OST_Ceilings))
                addType(BrxUtil.isBasicCeiling(element) ? ceilingsBasic : ceilingsCompound, element);
            foreach (Element element in elementsOf(BuiltInCategory.OST_Roofs))
                addType(BrxUtil.isElementGlazingRoof(element) ? roofsGlazing : roofsBasic, element);
            addTypes(roofsSoffit, BuiltInCategory.OST_RoofSoffit);
            // Structural foundations that are Floor instances count as slabs. Any other element of
            // this category goes to isolatedFoundations, which initData then tests to set
            // mbNoIsolatedFoundation.
            foreach (Element element in elementsOf(BuiltInCategory.OST_StructuralFoundation))
                addType(element is Floor ? foundationSlabs : isolatedFoundations, element);
            addTypes(stairs, BuiltInCategory.OST_Stairs);
            addTypes(ramps, BuiltInCategory.OST_Ramps);
            addTypes(railings, BuiltInCategory.OST_StairsRailing);
        }

        /// <summary>
        /// Lazy iterator over the resolved elements of one category. Because it yields,
        /// BrxCacheManager is queried only when the first element is requested. The temporary id
        /// array is disposed when the caller's foreach finishes or leaves early.
        /// </summary>
        private static IEnumerable<Element> elementsOf(BuiltInCategory category)
        {
            using (BrxElementIdArray ids = new BrxElementIdArray())
            {
                BrxCacheManager.getElementsByCategory(category, true, false, ids);
                for (int i = 0; i < ids.Count; i++)
                {
                    Element element = ids.getElementAt(i);
                    // Ids whose element cannot be resolved (getElementAt returns null) are
                    // skipped, so callers never receive null.
                    if (element != null)
                        yield return element;
                }
            }
        }

        /// <summary>
        /// Unfiltered case: every resolved element of the category adds its type.
        /// </summary>
        private static void addTypes(BrxElementIdArray arr, BuiltInCategory category)
        {
            foreach (Element element in elementsOf(category))
                addType(arr, element);
        }

        /// <summary>
        /// Adds the element's type id, not the element's own id, so the arrays hold types. Ten
        /// walls sharing one type lead to ten add calls with the same id.
        /// </summary>
        private static void addType(BrxElementIdArray arr, Element element)
        {
            ElementId typeId = element.GetTypeId();
            // Elements without a type report InvalidElementId and are left out, and nothing is
            // added when arr is null.
            if (arr != null && typeId != null && typeId != ElementId.InvalidElementId)
                arr.add(typeId);
        }

        /// <summary>
        /// The element id arrays in the order copyFrom copies them.
        /// </summary>
        private BrxElementIdArray[] elementIdArrays()
        {
            // A new array is built on each call. Its order is the storage order used by
            // getParameters and setParameters, so inserting or moving an entry makes previously
            // stored data load into the wrong lists.
            return new[] { mSelectedWallFamiliesAndTypes, mSelectedStackedWallFamiliesAndTypes, mSelectedCurtainWallFamiliesAndTypes, mSelectedCurtainSystemFamiliesAndTypes,
                mSelectedCurtainPanelFamiliesAndTypes, mSelectedCurtainMullionFamiliesAndTypes, mSelectedWindowFamiliesAndTypes, mSelectedDoorFamiliesAndTypes,
                mSelectedFloorFamiliesAndTypes, mSelectedColumnFamiliesAndTypes, mSelectedStructuralColumnFamiliesAndTypes, mSelectedStructuralFramingFamiliesAndTypes,
                mSelectedTrussesFamiliesAndTypes, mSelectedBeamSystemFamiliesAndTypes, mSelectedCeilingBasicFamiliesAndTypes, mSelectedCeilingCompoundFamiliesAndTypes,
                mSelectedRoofBasicFamiliesAndTypes, mSelectedRoofGlazingFamiliesAndTypes, mSelectedRoofSoffitFamiliesAndTypes, mSelectedFoundationSlabFamiliesAndTypes,
                mSelectedIsolatedFoundationFamiliesAndTypes, mSelectedStairFamiliesAndTypes, mSelectedRampFamiliesAndTypes, mSelectedRailingFamiliesAndTypes,
                mSelectedOpeningGenericModelFamiliesAndTypes, mSelectedLevels, mAllUsedElementFamiliesAndTypes, mAllLevels, mSelectedElements };
        }

        /// <summary>
        /// Reads from the context's buffer the settings setParameters writes there (the
        /// calculation type stored with the project).
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            // Without a context or buffer nothing is read, and every field keeps its value.
            Jalranix.BrxParameters.BrxParameterBufferData buffer = context?.BufferData;
            if (buffer == null)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            // The enum travels as an int. The current value seeds the ref argument, and the result
            // is cast back after the call whatever status it returned.
            int method = (int)mSelectionMethod;
            ResultStatus status = buffer.getParameter(ref method);
            mSelectionMethod = (BuildingBookSelectionMethod)method;
            // Each later read runs only while all earlier ones succeeded. The sequence of method,
            // three flags, category bits and two more flags must match setParameters exactly.
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref mbAutocheckNewUsedElementFamiliesAndTypes);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref mbAutocheckNewLevels);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref mbHideUncheckedTypes);
            if (status == ResultStatus.kOk) status = buffer.getParameter(mElementCategoryChecked.Bits);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref mbNonAssociatedLevelChecked);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref mbNoIsolatedFoundation);
            // Each array is cleared even after a failed read, so every array after the failing one
            // ends up empty rather than keeping old content. The first failing status is what gets
            // returned.
            foreach (BrxElementIdArray ids in elementIdArrays())
            {
                ids.clear();
                if (status == ResultStatus.kOk) status = ids.getParameters(context);
            }
            return status;
        }

        /// <summary>
        /// Writes the values in the order getParameters reads them: the method as an int, the two
        /// autocheck flags, the hide flag, the category bits, the non-associated-level and
        /// isolated-foundation flags, then the 29 arrays from elementIdArrays.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            Jalranix.BrxParameters.BrxParameterBufferData buffer = context?.BufferData;
            if (buffer == null)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            // The scalar values are added without checking any status; only the array writes
            // report one.
            buffer.addParameter((int)mSelectionMethod);
            buffer.addParameter(mbAutocheckNewUsedElementFamiliesAndTypes);
            buffer.addParameter(mbAutocheckNewLevels);
            buffer.addParameter(mbHideUncheckedTypes);
            buffer.addParameter(mElementCategoryChecked.Bits);
            buffer.addParameter(mbNonAssociatedLevelChecked);
            buffer.addParameter(mbNoIsolatedFoundation);
            ResultStatus status = ResultStatus.kOk;
            foreach (BrxElementIdArray ids in elementIdArrays())
            {
                // Array writing stops at the first array whose setParameters fails, and that
                // status is returned, so later arrays are not written.
                if (status == ResultStatus.kOk) status = ids.setParameters(context);
            }
            return status;
        }

        /// <summary>
        /// Copies every setting from another BrxSelectionFilterData; any other object, or null,
        /// leaves this instance untouched. Each array is cleared and then given all of the other's
        /// ids, so the result mirrors the source instead of merging with the old content.
        /// </summary>
        public void copyFrom(object obj, int context)
        {
            BrxSelectionFilterData otherPropertyArray = obj as BrxSelectionFilterData;
            if (otherPropertyArray != null)
            {
                // Selection method, selected and all places and levels
                mSelectionMethod = otherPropertyArray.mSelectionMethod;

                mbAutocheckNewUsedElementFamiliesAndTypes = otherPropertyArray.mbAutocheckNewUsedElementFamiliesAndTypes;
                mbAutocheckNewLevels = otherPropertyArray.mbAutocheckNewLevels;
                mbHideUncheckedTypes = otherPropertyArray.mbHideUncheckedTypes;

                // The flag is updated through op_Assign rather than replaced, since the field is
                // readonly.
                mElementCategoryChecked.op_Assign(otherPropertyArray.mElementCategoryChecked);
                mbNonAssociatedLevelChecked = otherPropertyArray.mbNonAssociatedLevelChecked;
                mbNoIsolatedFoundation = otherPropertyArray.mbNoIsolatedFoundation;

                // Arrays are handled in the same order elementIdArrays lists them. The readonly
                // fields keep their own objects, and only their contents change.
                mSelectedWallFamiliesAndTypes.clear();
                mSelectedWallFamiliesAndTypes.add(otherPropertyArray.mSelectedWallFamiliesAndTypes);

                mSelectedStackedWallFamiliesAndTypes.clear();
                mSelectedStackedWallFamiliesAndTypes.add(otherPropertyArray.mSelectedStackedWallFamiliesAndTypes);

                mSelectedCurtainWallFamiliesAndTypes.clear();
                mSelectedCurtainWallFamiliesAndTypes.add(otherPropertyArray.mSelectedCurtainWallFamiliesAndTypes);

                mSelectedCurtainSystemFamiliesAndTypes.clear();
                mSelectedCurtainSystemFamiliesAndTypes.add(otherPropertyArray.mSelectedCurtainSystemFamiliesAndTypes);

                mSelectedCurtainPanelFamiliesAndTypes.clear();
                mSelectedCurtainPanelFamiliesAndTypes.add(otherPropertyArray.mSelectedCurtainPanelFamiliesAndTypes);

                mSelectedCurtainMullionFamiliesAndTypes.clear();
                mSelectedCurtainMullionFamiliesAndTypes.add(otherPropertyArray.mSelectedCurtainMullionFamiliesAndTypes);

                mSelectedWindowFamiliesAndTypes.clear();
                mSelectedWindowFamiliesAndTypes.add(otherPropertyArray.mSelectedWindowFamiliesAndTypes);

                mSelectedDoorFamiliesAndTypes.clear();
                mSelectedDoorFamiliesAndTypes.add(otherPropertyArray.mSelectedDoorFamiliesAndTypes);

                mSelectedFloorFamiliesAndTypes.clear();
                mSelectedFloorFamiliesAndTypes.add(otherPropertyArray.mSelectedFloorFamiliesAndTypes);

                mSelectedColumnFamiliesAndTypes.clear();
                mSelectedColumnFamiliesAndTypes.add(otherPropertyArray.mSelectedColumnFamiliesAndTypes);

                mSelectedStructuralColumnFamiliesAndTypes.clear();
                mSelectedStructuralColumnFamiliesAndTypes.add(otherPropertyArray.mSelectedStructuralColumnFamiliesAndTypes);

                mSelectedStructuralFramingFamiliesAndTypes.clear();
                mSelectedStructuralFramingFamiliesAndTypes.add(otherPropertyArray.mSelectedStructuralFramingFamiliesAndTypes);

                mSelectedTrussesFamiliesAndTypes.clear();
                mSelectedTrussesFamiliesAndTypes.add(otherPropertyArray.mSelectedTrussesFamiliesAndTypes);

                mSelectedBeamSystemFamiliesAndTypes.clear();
                mSelectedBeamSystemFamiliesAndTypes.add(otherPropertyArray.mSelectedBeamSystemFamiliesAndTypes);

                mSelectedCeilingBasicFamiliesAndTypes.clear();
                mSelectedCeilingBasicFamiliesAndTypes.add(otherPropertyArray.mSelectedCeilingBasicFamiliesAndTypes);

                mSelectedCeilingCompoundFamiliesAndTypes.clear();
                mSelectedCeilingCompoundFamiliesAndTypes.add(otherPropertyArray.mSelectedCeilingCompoundFamiliesAndTypes);

                mSelectedRoofBasicFamiliesAndTypes.clear();
                mSelectedRoofBasicFamiliesAndTypes.add(otherPropertyArray.mSelectedRoofBasicFamiliesAndTypes);

                mSelectedRoofGlazingFamiliesAndTypes.clear();
                mSelectedRoofGlazingFamiliesAndTypes.add(otherPropertyArray.mSelectedRoofGlazingFamiliesAndTypes);

                mSelectedRoofSoffitFamiliesAndTypes.clear();
                mSelectedRoofSoffitFamiliesAndTypes.add(otherPropertyArray.mSelectedRoofSoffitFamiliesAndTypes);

                mSelectedFoundationSlabFamiliesAndTypes.clear();
                mSelectedFoundationSlabFamiliesAndTypes.add(otherPropertyArray.mSelectedFoundationSlabFamiliesAndTypes);

                mSelectedIsolatedFoundationFamiliesAndTypes.clear();
                mSelectedIsolatedFoundationFamiliesAndTypes.add(otherPropertyArray.mSelectedIsolatedFoundationFamiliesAndTypes);

                mSelectedStairFamiliesAndTypes.clear();
                mSelectedStairFamiliesAndTypes.add(otherPropertyArray.mSelectedStairFamiliesAndTypes);

                mSelectedRampFamiliesAndTypes.clear();
                mSelectedRampFamiliesAndTypes.add(otherPropertyArray.mSelectedRampFamiliesAndTypes);

                mSelectedRailingFamiliesAndTypes.clear();
                mSelectedRailingFamiliesAndTypes.add(otherPropertyArray.mSelectedRailingFamiliesAndTypes);

                mSelectedOpeningGenericModelFamiliesAndTypes.clear();
                mSelectedOpeningGenericModelFamiliesAndTypes.add(otherPropertyArray.mSelectedOpeningGenericModelFamiliesAndTypes);

                mSelectedLevels.clear();
                mSelectedLevels.add(otherPropertyArray.mSelectedLevels);

                mAllUsedElementFamiliesAndTypes.clear();
                mAllUsedElementFamiliesAndTypes.add(otherPropertyArray.mAllUsedElementFamiliesAndTypes);

                mAllLevels.clear();
                mAllLevels.add(otherPropertyArray.mAllLevels);

                mSelectedElements.clear();
                mSelectedElements.add(otherPropertyArray.mSelectedElements);
            }
        }

        /// <summary>
        /// Builds the selection property group and its four entries. setDataToDialog and
        /// getDataFromDialog find the group again by the same localized name, so this must run
        /// before them.
        /// </summary>
        public ResultStatus createProperties(BrxPropertyArrayArray propertyArrayArray)
        {
            BrxPropertyArray propGroupCalculationType;

            propGroupCalculationType = null;

            if (propertyArrayArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The current size of the outer array is passed as the last argument, and the created
            // group comes back through the ref parameter. If the group stays null, the entries are
            // skipped but kOk is still returned.
            propertyArrayArray.createPropertyArray(ref propGroupCalculationType, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection), propertyArrayArray.size());

            if (propGroupCalculationType != null)
            {
                // The combo box values are disposed when this block ends.
                using (BrxArray comboBoxValues = new BrxArray(false, true, -1))
                {
                    BrxUiConvertBuildingBook.selectionMethods(comboBoxValues);
                    // Entry 0 is a string list of the selection methods filled by
                    // selectionMethods. Entries 1 to 3 are button properties for the type filter,
                    // the level filter and the graphical selection, each starting with "..." as
                    // its text.
                    BrxPropertyStringList.createProperty(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethod), propGroupCalculationType, 0, comboBoxValues, false);
                    BrxPropertyStringButton.createProperty(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter), propGroupCalculationType, 1, "...", true);
                    BrxPropertyStringButton.createProperty(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter), propGroupCalculationType, 2, "...", true);
                    BrxPropertyStringButton.createProperty(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems), propGroupCalculationType, 3, "...", true);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Pushes the current settings into the dialog's selection group. Before showing them it
        /// refreshes mAllUsedElementFamiliesAndTypes from the model and drops checked types that
        /// are no longer used, so it changes this object and not only the dialog. If the group is
        /// missing, nothing changes and kOk is returned.
        /// </summary>
        public ResultStatus setDataToDialog(BrxPropertyArrayArray propertyArrayArray, bool bAdd)
        {
            using (BrxPropertyParameters properties = new BrxPropertyParameters())
            {
                // Check input parameters
                if (propertyArrayArray == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                BrxPropertyArray propGroupCalculationType = null;
                // Looked up by the same string resource that createProperties used as the group
                // name.
                propertyArrayArray.getPropertyArray(ref propGroupCalculationType, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection));
                if (propGroupCalculationType != null)
                {
                    // clear and read all available elements, filtered or not, shown as families and types
                    mAllUsedElementFamiliesAndTypes.clear();
                    // Twenty-five temporary arrays, one per element kind, gather the model's types
                    // before they are merged into mAllUsedElementFamiliesAndTypes. All are
                    // disposed when the block ends.
                    using (BrxElementIdArray wallEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray curtainWallEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray stackedWallEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray curtainSystemEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray curtainPanelEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray curtainMullionEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray windowEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray doorEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray floorEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray columnEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray structuralColumnEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray structuralFramingEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray trussesEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray beamSystemEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray ceilingBasicEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray ceilingCompoundEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray roofBasicEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray roofGlazingEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray roofSoffitEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray foundationSlabEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray isolatedFoundationEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray stairEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray rampEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray railingEleIds = new BrxElementIdArray())
                    using (BrxElementIdArray openingGenericModelEleIds = new BrxElementIdArray())
                    {
                        // The arguments follow the parameter order of
                        // readAvailableElementFamilyAndTypes, which differs from the declaration
                        // order above: openings come before floors there.
                        readAvailableElementFamilyAndTypes(wallEleIds, curtainWallEleIds, stackedWallEleIds, curtainSystemEleIds, curtainPanelEleIds, curtainMullionEleIds, windowEleIds, doorEleIds, openingGenericModelEleIds, floorEleIds, columnEleIds, structuralColumnEleIds, structuralFramingEleIds, trussesEleIds, beamSystemEleIds, ceilingBasicEleIds, ceilingCompoundEleIds, roofBasicEleIds, roofGlazingEleIds, roofSoffitEleIds, foundationSlabEleIds, isolatedFoundationEleIds, stairEleIds, rampEleIds, railingEleIds);
                        // The merged list holds every kind in one array and is the reference that
                        // checkSelectedElementFamilyAndTypes compares against.
                        mAllUsedElementFamiliesAndTypes.add(wallEleIds);
                        mAllUsedElementFamiliesAndTypes.add(curtainWallEleIds);
                        mAllUsedElementFamiliesAndTypes.add(stackedWallEleIds);
                        mAllUsedElementFamiliesAndTypes.add(curtainSystemEleIds);
                        mAllUsedElementFamiliesAndTypes.add(curtainPanelEleIds);
                        mAllUsedElementFamiliesAndTypes.add(curtainMullionEleIds);
                        mAllUsedElementFamiliesAndTypes.add(windowEleIds);
                        mAllUsedElementFamiliesAndTypes.add(doorEleIds);
                        mAllUsedElementFamiliesAndTypes.add(openingGenericModelEleIds);
                        mAllUsedElementFamiliesAndTypes.add(floorEleIds);
                        mAllUsedElementFamiliesAndTypes.add(columnEleIds);
                        mAllUsedElementFamiliesAndTypes.add(structuralColumnEleIds);
                        mAllUsedElementFamiliesAndTypes.add(structuralFramingEleIds);
                        mAllUsedElementFamiliesAndTypes.add(trussesEleIds);
                        mAllUsedElementFamiliesAndTypes.add(beamSystemEleIds);
                        mAllUsedElementFamiliesAndTypes.add(ceilingBasicEleIds);
                        mAllUsedElementFamiliesAndTypes.add(ceilingCompoundEleIds);
                        mAllUsedElementFamiliesAndTypes.add(roofBasicEleIds);
                        mAllUsedElementFamiliesAndTypes.add(roofGlazingEleIds);
                        mAllUsedElementFamiliesAndTypes.add(roofSoffitEleIds);
                        mAllUsedElementFamiliesAndTypes.add(foundationSlabEleIds);
                        mAllUsedElementFamiliesAndTypes.add(isolatedFoundationEleIds);
                        mAllUsedElementFamiliesAndTypes.add(stairEleIds);
                        mAllUsedElementFamiliesAndTypes.add(rampEleIds);
                        mAllUsedElementFamiliesAndTypes.add(railingEleIds);
                        // Pruning runs only after the merge is complete. A type is removed
                        // whenever find does not locate it, so running against an incomplete list
                        // would drop valid selections.
                        checkSelectedElementFamilyAndTypes();
                    }

                    // A method that was never set (the field's default kUndefined) is replaced by
                    // kFilterElementsOnDialog and stored, so the dialog always shows a concrete
                    // method.
                    if (mSelectionMethod == BuildingBookSelectionMethod.kUndefined)
                    {
                        mSelectionMethod = BuildingBookSelectionMethod.kFilterElementsOnDialog;
                    }

                    // One BrxPropertyParameters object is reused. Each set call replaces its value
                    // before setPropertyValue hands it to the property named by the resource
                    // string.
                    properties.setStringValue(BrxUiConvertBuildingBook.selectionMethodToString(mSelectionMethod), bAdd, false, false);
                    BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethod), propGroupCalculationType, properties);

                    // The three display strings are built first; the level string queries the
                    // current document through BrxContext.
                    string selectedElementFamilyAndTypes = getSelectedElementFamilyAndTypesAsString();
                    string selectedLevels = getSelectedLevelsAsString();
                    string graphicalSelection = getGraphicalSelectionAsString();

                    properties.setTextButtonValue(selectedElementFamilyAndTypes, bAdd, false, false, true, true);
                    BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter), propGroupCalculationType, properties);

                    properties.setTextButtonValue(selectedLevels, bAdd, false, false, true, true);
                    BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropLevelFilter), propGroupCalculationType, properties);

                    properties.setTextButtonValue(graphicalSelection, bAdd, false, false, true, true);
                    BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropGraphicallySelectedItems), propGroupCalculationType, properties);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only the selection method is read back; the three button entries are not read here. If
        /// the group is missing or the read fails, the method keeps its value.
        /// </summary>
        public ResultStatus getDataFromDialog(BrxPropertyArrayArray propertyArrayArray)
        {
            // Check input parameters
            if (propertyArrayArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxPropertyArray propGroupCalculationType = null;
            propertyArrayArray.getPropertyArray(ref propGroupCalculationType, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookCalculationType_PropGroupSelection));

            string value = null;
            if ((propGroupCalculationType != null) &&
                (BrxPropertyStringList.getPropertyValue(ref value, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_PropSelectionMethod), propGroupCalculationType) == ResultStatus.kOk))
            {
                // stringToSelectionMethod maps the displayed text back to the enum.
                mSelectionMethod = BrxUiConvertBuildingBook.stringToSelectionMethod(value);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Starts a filter with everything selected: the model's levels go into mSelectedLevels and
        /// every used type of every kind goes into its selected array. mbNoIsolatedFoundation then
        /// records whether the model had isolated foundation types. Always returns kOk.
        /// </summary>
        public ResultStatus initData()
        {
            // The returned instance is discarded; the call comes before the cache is queried
            // through the static getElementsByCategory.
            BrxCacheManager.instance();
            BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Levels, true, false, mSelectedLevels);

            // clear and read available elements, filtered, shown as families and types
            readAvailableElementFamilyAndTypes(mSelectedWallFamiliesAndTypes, mSelectedCurtainWallFamiliesAndTypes, mSelectedStackedWallFamiliesAndTypes, mSelectedCurtainSystemFamiliesAndTypes, mSelectedCurtainPanelFamiliesAndTypes, mSelectedCurtainMullionFamiliesAndTypes, mSelectedWindowFamiliesAndTypes, mSelectedDoorFamiliesAndTypes, mSelectedOpeningGenericModelFamiliesAndTypes, mSelectedFloorFamiliesAndTypes, mSelectedColumnFamiliesAndTypes, mSelectedStructuralColumnFamiliesAndTypes, mSelectedStructuralFramingFamiliesAndTypes, mSelectedTrussesFamiliesAndTypes, mSelectedBeamSystemFamiliesAndTypes, mSelectedCeilingBasicFamiliesAndTypes, mSelectedCeilingCompoundFamiliesAndTypes, mSelectedRoofBasicFamiliesAndTypes, mSelectedRoofGlazingFamiliesAndTypes, mSelectedRoofSoffitFamiliesAndTypes, mSelectedFoundationSlabFamiliesAndTypes, mSelectedIsolatedFoundationFamiliesAndTypes, mSelectedStairFamiliesAndTypes, mSelectedRampFamiliesAndTypes, mSelectedRailingFamiliesAndTypes);
            // Example: if the model's isolated foundations use two types, the array's count is 2
            // and the flag becomes false; with none, the flag stays true.
            if (mSelectedIsolatedFoundationFamiliesAndTypes.Count > 0)
            {
                mbNoIsolatedFoundation = false;
            }
            else
            {
                mbNoIsolatedFoundation = true;
            }

            return ResultStatus.kOk;
        }

        public string getSelectedElementFamilyAndTypesAsString()
        {
            // The second argument is false only when no isolated foundation types are selected
            // while mbNoIsolatedFoundation is false, as initData sets it when the model had some.
            // In every other case it is true.
            return BrxBuildingbookUtil.getSelectedCategorieAsString(mElementCategoryChecked, (mSelectedIsolatedFoundationFamiliesAndTypes.Count > 0) || mbNoIsolatedFoundation);
        }

        /// <summary>
        /// Builds the level text by comparing the number of selected levels with the number of
        /// Level elements in the current document. The result is none, all (equal counts), or an
        /// elevation-sorted list, and each case adds the non-associated marker when
        /// mbNonAssociatedLevelChecked is set.
        /// </summary>
        public string getSelectedLevelsAsString()
        {
            string strLevel = string.Empty;
            ICollection<Element> allLevels = new FilteredElementCollector(BrxContext.currentContext().document()).OfClass(typeof(Level)).ToElements();
            // With no levels selected, the flag alone picks between the non-associated-only
            // message and the no-levels message.
            if (mSelectedLevels.Size == 0)
            {
                if (mbNonAssociatedLevelChecked)
                {
                    strLevel = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED_ONLY);
                }
                else
                {
                    strLevel = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_StrSelectedLevels_NO_LEVELS);
                }
            }
            else if (mSelectedLevels.Size == allLevels.Count)
            {
                // Equal counts are treated as all levels selected; the ids themselves are not
                // compared.
                if (mbNonAssociatedLevelChecked)
                {
                    strLevel = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_StrSelectedLevels_ALL_LEVELS_AND_NON_ASSOCIATED);
                }
                else
                {
                    strLevel = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_StrSelectedLevels_ALL_LEVELS);
                }
            }
            else
            {
                // Insertion sort by ascending elevation; entries that are not Level objects are
                // skipped.
                List<Level> sortedLevel = new List<Level>();
                foreach (var element in mSelectedLevels)
                {
                    Level level = element as Level;
                    if (level == null)
                    {
                        continue;
                    }
                    if (sortedLevel.Count <= 0)
                    {
                        sortedLevel.Add(level);
                    }
                    else
                    {
                        // i stops at the first level that is strictly higher, so a level at an
                        // equal elevation goes after those already there. Example: with elevations
                        // [0, 3], inserting another 3 gives i = 2, while inserting 1 gives i = 1.
                        int i = 0;
                        foreach (Level lvl in sortedLevel)
                        {
                            if (lvl == null)
                            {
                                continue;
                            }
                            if (lvl.Elevation > level.Elevation)
                            {
                                break;
                            }
                            i++;
                        }
                        sortedLevel.Insert(i, level);
                    }
                }
                foreach (Level level in sortedLevel)
                {
                    if (level != null)
                    {
                        strLevel += "; " + level.Name;
                    }
                }
                if (strLevel.Length > 0)
                {
                    // Every name was prefixed with "; ", so dropping the first two characters
                    // removes the leading separator: "; L1; L2" becomes "L1; L2".
                    strLevel = strLevel.Substring(2);
                }
                // The non-associated marker is appended after the sorted names, using the same
                // separator.
                if (mbNonAssociatedLevelChecked)
                {
                    strLevel += "; " + BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED);
                }
            }
            return strLevel;
        }

        /// <summary>
        /// Formats the graphical selection summary from a localized resource; without a resource
        /// manager the result is an empty string.
        /// </summary>
        public string getGraphicalSelectionAsString()
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return "";
            }

            // Only the element count comes from stored data. The format receives it as a string,
            // followed by the face and edge counts.
            int numSelectedEleIds = mSelectedElements.Size;
            int numSelectedFaces = 0;
            int numSelectedEdges = 0;

            return string.Format(resourceManager.getString("BuildingBookSelection_PropGraphicallySelectedItems_Value"), numSelectedEleIds.ToString(), numSelectedFaces, numSelectedEdges);
        }

        /// <summary>
        /// Removes from arr every type that resolves to an element not found in
        /// mAllUsedElementFamiliesAndTypes; ids that no longer resolve are kept. The result only
        /// makes sense after the used list has been filled, as setDataToDialog does. Returns
        /// kInvalidInput only for a null array.
        /// </summary>
        public ResultStatus checkSelectedElementFamilyAndTypes(BrxElementIdArray arr)
        {
            if (arr == null)
            {
                return ResultStatus.kInvalidInput;
            }

            int index = 0;
            for (int i = 0, size = arr.Count; i < size; ++i)
            {
                Element type = arr.getElementAt(i);
                if (type != null)
                {
                    if (!mAllUsedElementFamiliesAndTypes.find(type, ref index))
                    {
                        // After a removal the later entries shift down one place, so i and size
                        // are both reduced and the next pass checks the entry that moved into slot
                        // i. Example: for [A, B, C] with B unused, at i = 1 B is removed, i
                        // becomes 0 and size 2, and ++i gives 1, which now holds C.
                        arr.remove(type);
                        --i;
                        --size;
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Prunes each of the 25 selected type arrays against the used list; mSelectedLevels is not
        /// touched. Only the last call's status is returned, and since the readonly fields are
        /// never null, every call yields kOk.
        /// </summary>
        public ResultStatus checkSelectedElementFamilyAndTypes()
        {
            checkSelectedElementFamilyAndTypes(mSelectedWallFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedCurtainWallFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedStackedWallFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedCurtainSystemFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedCurtainPanelFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedCurtainMullionFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedWindowFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedDoorFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedOpeningGenericModelFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedFloorFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedColumnFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedStructuralColumnFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedStructuralFramingFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedTrussesFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedBeamSystemFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedCeilingBasicFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedCeilingCompoundFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedRoofBasicFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedRoofGlazingFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedRoofSoffitFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedFoundationSlabFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedIsolatedFoundationFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedStairFamiliesAndTypes);
            checkSelectedElementFamilyAndTypes(mSelectedRampFamiliesAndTypes);
            return checkSelectedElementFamilyAndTypes(mSelectedRailingFamiliesAndTypes);
        }

        public BrxBitFlag getElementCategoryCheckedBitFlags()
        {
            // Returns a new BrxBitFlag built from the field, not the field itself, so the caller
            // owns the returned object and its disposal.
            return new BrxBitFlag(mElementCategoryChecked);
        }

        /// <summary>
        /// Setting kUndefined is allowed; setDataToDialog replaces it with kFilterElementsOnDialog
        /// the next time it runs.
        /// </summary>
        public BuildingBookSelectionMethod SelectionMethod
        {
            get
            {
                return mSelectionMethod;
            }
            set
            {
                mSelectionMethod = value;
            }
        }

        /// <summary>
        /// These getters hand out the live readonly arrays, so callers edit this filter's
        /// selections in place. Those edits are what setParameters stores and
        /// checkSelectedElementFamilyAndTypes prunes.
        /// </summary>
        public BrxElementIdArray SelectedWallFamiliesAndTypes
        {
            get
            {
                return mSelectedWallFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedCurtainWallFamiliesAndTypes
        {
            get
            {
                return mSelectedCurtainWallFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedStackedWallFamiliesAndTypes
        {
            get
            {
                return mSelectedStackedWallFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedCurtainSystemFamiliesAndTypes
        {
            get
            {
                return mSelectedCurtainSystemFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedCurtainPanelFamiliesAndTypes
        {
            get
            {
                return mSelectedCurtainPanelFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedCurtainMullionFamiliesAndTypes
        {
            get
            {
                return mSelectedCurtainMullionFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedWindowFamiliesAndTypes
        {
            get
            {
                return mSelectedWindowFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedDoorFamiliesAndTypes
        {
            get
            {
                return mSelectedDoorFamiliesAndTypes;
            }
        }
        public BrxElementIdArray SelectedOpeningGenericModelFamiliesAndTypes
        {
            get
            {
                return mSelectedOpeningGenericModelFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedFloorFamiliesAndTypes
        {
            get
            {
                return mSelectedFloorFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedColumnFamiliesAndTypes
        {
            get
            {
                return mSelectedColumnFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedStructuralColumnFamiliesAndTypes
        {
            get
            {
                return mSelectedStructuralColumnFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedStructuralFramingFamiliesAndTypes
        {
            get
            {
                return mSelectedStructuralFramingFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedTrussesFamiliesAndTypes
        {
            get
            {
                return mSelectedTrussesFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedBeamSystemFamiliesAndTypes
        {
            get
            {
                return mSelectedBeamSystemFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedCeilingBasicFamiliesAndTypes
        {
            get
            {
                return mSelectedCeilingBasicFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedCeilingCompoundFamiliesAndTypes
        {
            get
            {
                return mSelectedCeilingCompoundFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedRoofBasicFamiliesAndTypes
        {
            get
            {
                return mSelectedRoofBasicFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedRoofGlazingFamiliesAndTypes
        {
            get
            {
                return mSelectedRoofGlazingFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedRoofSoffitFamiliesAndTypes
        {
            get
            {
                return mSelectedRoofSoffitFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedFoundationSlabFamiliesAndTypes
        {
            get
            {
                return mSelectedFoundationSlabFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedIsolatedFoundationFamiliesAndTypes
        {
            get
            {
                return mSelectedIsolatedFoundationFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedStairFamiliesAndTypes
        {
            get
            {
                return mSelectedStairFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedRampFamiliesAndTypes
        {
            get
            {
                return mSelectedRampFamiliesAndTypes;
            }
        }

        public BrxElementIdArray SelectedRailingFamiliesAndTypes
        {
            get
            {
                return mSelectedRailingFamiliesAndTypes;
            }
        }

        /// <summary>
        /// initData fills this with every model level. getSelectedLevelsAsString compares only its
        /// size with the document's level count.
        /// </summary>
        public BrxElementIdArray SelectedLevels
        {
            get
            {
                return mSelectedLevels;
            }
        }

        public bool AutocheckNewLevels
        {
            get
            {
                return mbAutocheckNewLevels;
            }
            set
            {
                mbAutocheckNewLevels = value;
            }
        }

        public bool AutocheckNewUsedElementFamiliesAndTypes
        {
            get
            {
                return mbAutocheckNewUsedElementFamiliesAndTypes;
            }
            set
            {
                mbAutocheckNewUsedElementFamiliesAndTypes = value;
            }
        }

        /// <summary>
        /// Its Size is the element count shown by getGraphicalSelectionAsString.
        /// </summary>
        public BrxElementIdArray SelectedElements
        {
            get
            {
                return mSelectedElements;
            }
        }

        public bool HideUncheckedTypes
        {
            get
            {
                return mbHideUncheckedTypes;
            }
            set
            {
                mbHideUncheckedTypes = value;
            }
        }

        /// <summary>
        /// Exposes single bits of mElementCategoryChecked by category. The uint cast turns negative
        /// enum values into large numbers, so anything outside 0 to 36 fails the check: reads
        /// return false and writes are ignored. Index 36 is the last of the 37 bits allocated in
        /// the field.
        /// </summary>
        [IndexerName("ElementCategoryChecked")]
        public bool this[EFilterCategory filterCategory]
        {
            get
            {
                if ((uint)filterCategory <= 36u)
                {
                    return mElementCategoryChecked.isModified((uint)filterCategory);
                }
                return false;
            }
            set
            {
                if ((uint)filterCategory <= 36u)
                {
                    mElementCategoryChecked.setModified((uint)filterCategory, value);
                }
            }
        }

        /// <summary>
        /// Adds the non-associated entry to the level text and, when no levels are selected,
        /// chooses between the two empty-selection messages.
        /// </summary>
        public bool NonAssociatedLevelChecked
        {
            get
            {
                return mbNonAssociatedLevelChecked;
            }
            set
            {
                mbNonAssociatedLevelChecked = value;
            }
        }

        /// <summary>
        /// Disposes the category flag and all 29 arrays; with disposing false nothing is released.
        /// The readonly fields still reference the disposed objects afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose all managed resources here.
                mElementCategoryChecked.Dispose();
                mSelectedElements.Dispose();
                mAllLevels.Dispose();
                mAllUsedElementFamiliesAndTypes.Dispose();
                mSelectedLevels.Dispose();
                mSelectedRailingFamiliesAndTypes.Dispose();
                mSelectedRampFamiliesAndTypes.Dispose();
                mSelectedStairFamiliesAndTypes.Dispose();
                mSelectedIsolatedFoundationFamiliesAndTypes.Dispose();
                mSelectedFoundationSlabFamiliesAndTypes.Dispose();
                mSelectedRoofSoffitFamiliesAndTypes.Dispose();
                mSelectedRoofGlazingFamiliesAndTypes.Dispose();
                mSelectedRoofBasicFamiliesAndTypes.Dispose();
                mSelectedCeilingCompoundFamiliesAndTypes.Dispose();
                mSelectedCeilingBasicFamiliesAndTypes.Dispose();
                mSelectedBeamSystemFamiliesAndTypes.Dispose();
                mSelectedTrussesFamiliesAndTypes.Dispose();
                mSelectedStructuralFramingFamiliesAndTypes.Dispose();
                mSelectedStructuralColumnFamiliesAndTypes.Dispose();
                mSelectedColumnFamiliesAndTypes.Dispose();
                mSelectedFloorFamiliesAndTypes.Dispose();
                mSelectedOpeningGenericModelFamiliesAndTypes.Dispose();
                mSelectedDoorFamiliesAndTypes.Dispose();
                mSelectedWindowFamiliesAndTypes.Dispose();
                mSelectedCurtainMullionFamiliesAndTypes.Dispose();
                mSelectedCurtainPanelFamiliesAndTypes.Dispose();
                mSelectedCurtainSystemFamiliesAndTypes.Dispose();
                mSelectedStackedWallFamiliesAndTypes.Dispose();
                mSelectedCurtainWallFamiliesAndTypes.Dispose();
                mSelectedWallFamiliesAndTypes.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize tells the runtime not to run a finalizer for this object once it
            // has been disposed.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Stays kUndefined until setDataToDialog, getParameters, copyFrom or the setter assigns a
        /// method.
        /// </summary>
        protected BuildingBookSelectionMethod mSelectionMethod = BuildingBookSelectionMethod.kUndefined;
        /// <summary>
        /// One array of checked type ids per element kind, filled by initData and pruned by
        /// checkSelectedElementFamilyAndTypes. All are persisted in elementIdArrays order.
        /// </summary>
        protected readonly BrxElementIdArray mSelectedWallFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedCurtainWallFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedStackedWallFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedCurtainSystemFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedCurtainPanelFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedCurtainMullionFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedWindowFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedDoorFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedOpeningGenericModelFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedFloorFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedColumnFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedStructuralColumnFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedStructuralFramingFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedTrussesFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedBeamSystemFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedCeilingBasicFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedCeilingCompoundFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedRoofBasicFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedRoofGlazingFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedRoofSoffitFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedFoundationSlabFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedIsolatedFoundationFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedStairFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedRampFamiliesAndTypes = new BrxElementIdArray();
        protected readonly BrxElementIdArray mSelectedRailingFamiliesAndTypes = new BrxElementIdArray();
        /// <summary>
        /// Level ids selected for the filter; initData fills it with every level in the model.
        /// </summary>
        protected readonly BrxElementIdArray mSelectedLevels = new BrxElementIdArray();
        /// <summary>
        /// Both autocheck flags default to true and are persisted and copied with the other
        /// settings.
        /// </summary>
        protected bool mbAutocheckNewUsedElementFamiliesAndTypes = true;
        protected bool mbAutocheckNewLevels = true;
        /// <summary>
        /// All types used in the model across every kind, rebuilt by setDataToDialog; it is the
        /// reference list for pruning selections.
        /// </summary>
        protected readonly BrxElementIdArray mAllUsedElementFamiliesAndTypes = new BrxElementIdArray();
        /// <summary>
        /// Persisted, copied and disposed together with the other arrays.
        /// </summary>
        protected readonly BrxElementIdArray mAllLevels = new BrxElementIdArray();
        /// <summary>
        /// Elements picked graphically; its size feeds the graphical selection text.
        /// </summary>
        protected readonly BrxElementIdArray mSelectedElements = new BrxElementIdArray();
        /// <summary>
        /// Defaults to true and is persisted and copied with the other flags.
        /// </summary>
        protected bool mbHideUncheckedTypes = true;
        /// <summary>
        /// 37 bits, one per category index 0 to 36 that the indexer accepts; the constructor sets
        /// all of them.
        /// </summary>
        protected readonly BrxBitFlag mElementCategoryChecked = new BrxBitFlag(37);
        /// <summary>
        /// Defaults to true, so a new filter shows the non-associated entry as checked in the level
        /// text.
        /// </summary>
        protected bool mbNonAssociatedLevelChecked = true;
        /// <summary>
        /// True when the model had no isolated foundation types at the last initData.
        /// getSelectedElementFamilyAndTypesAsString uses it when none are selected, and it is
        /// persisted with the other flags.
        /// </summary>
        protected bool mbNoIsolatedFoundation = true;
    }
}
