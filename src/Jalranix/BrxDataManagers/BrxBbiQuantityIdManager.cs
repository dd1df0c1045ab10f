/*
 * Keeps one process-wide cache of quantity id tags, each an anchor family instance with a tag
 * element and optional material label tags tied to an owning model element, and offers lookup,
 * creation, flushing, deletion and visibility over them. The cache is filled lazily from the
 * anchor instances found in the project the first time checkIdsCache runs, and most methods call
 * it first. resetIdsCache empties the cache and clears its flag, so the next call rescans. New
 * tags get the lowest free number, a tag type chosen by digit count and a position on the owner's
 * level, and are added to the cache in state kNew. flushTagData later calls flushData on the
 * cached entries and applies the collected tag type changes in one batch.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;


namespace Jalranix.BrxDataManagers
{

public partial class BrxBbiQuantityIdManager : BrxIClonedElements, IDisposable
{
    /// <summary>
    /// Created by the first instance() call and returned by every later one.
    /// </summary>
    private static BrxBbiQuantityIdManager mpManager = null;

    private readonly BrxBbiQuantityIDFamily mQuantityIdFamily;
    private readonly BrxBbiFinishAnchorFamily mFinishAnchorFamily;
    private readonly BrxFamily mFinishMaterialFamily;
    /// <summary>
    /// Cached quantity id data, one entry per anchor loaded from the project or created here.
    /// getNextAvailableQuantityId depends on the index order following tag numbers, so that index i
    /// holds number i + 1 when there are no gaps.
    /// </summary>
    private readonly BrxArrayContext mIdsCache;
    /// <summary>
    /// False until the first checkIdsCache scan starts; only resetIdsCache sets it back to false.
    /// </summary>
    private bool mbIdsCacheChecked;
    private readonly BrxElementIdArray mUsedMaterialTags;
    /// <summary>
    /// Resolved lazily by ParameterQidExtendedData and cleared again by resetIdsCache.
    /// </summary>
    private BrxParameterDefinitionShared mParameterQidExtendedData;
    /// <summary>
    /// Optional progress reporter; flushTagData touches it only when it is not null.
    /// </summary>
    private BrxAlgorithm mAlgorithm;
    /// <summary>
    /// Cached by getSharedParameterDefinitionBBIQuantityId; resetIdsCache does not clear this field
    /// or the extended one below.
    /// </summary>
    private BrxParameterDefinitionShared mParameterDefinitionSharedBBIQuantityId;
    private BrxParameterDefinitionShared mParameterDefinitionSharedBBIQuantityIdExtended;
    /// <summary>
    /// flushTagData clears this map before walking the cache and, after the loop, applies whatever
    /// it holds as bulk tag type changes.
    /// </summary>
    private readonly BrxElementIdToElementIdArrayMap mQIDTypeToQIDArrayMap;

    public BrxFamily QuantityIdFamily
    {
        get { return mQuantityIdFamily; }
    }

    public BrxFamily FinishMaterialFamily
    {
        get { return mFinishMaterialFamily; }
    }

    public BrxFamily FinishSymbolFamily
    {
        get { return mFinishAnchorFamily; }
    }

    public BrxParameterDefinitionShared ParameterQidExtendedData
    {
        get
        {
            // When no shared definition is found, the field stays null and the lookup runs again
            // on the next access.
            if (mParameterQidExtendedData == null)
            {
                BrxParameterDefinition definition = null;
                BrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParBbiQuantityIdExtendedData, ref definition);
                mParameterQidExtendedData = definition as BrxParameterDefinitionShared;
            }
            return mParameterQidExtendedData;
        }
    }

    public BrxAlgorithm Algorithm
    {
        get { return mAlgorithm; }
        set { mAlgorithm = value; }
    }

    public BrxElementIdToElementIdArrayMap QIDTypeToQIDArrayMap
    {
        get { return mQIDTypeToQIDArrayMap; }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false nothing is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }
        // Each nested try/finally makes sure every owned object gets its Dispose call even when an
        // earlier one throws. If several throw, the exception from the last one to fail is the one
        // that propagates. The order is: map, material tag ids, cache, then the material, anchor
        // and quantity id families.
        try
        {
            ((IDisposable)mQIDTypeToQIDArrayMap).Dispose();
        }
        finally
        {
            try
            {
                ((IDisposable)mUsedMaterialTags).Dispose();
            }
            finally
            {
                try
                {
                    ((IDisposable)mIdsCache).Dispose();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mFinishMaterialFamily).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)mFinishAnchorFamily).Dispose();
                        }
                        finally
                        {
                            ((IDisposable)mQuantityIdFamily).Dispose();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For cloned elements, adds the quantity id family to handlerData as one more element handler.
    /// In any other context it adds nothing and still reports kOk, and a null handlerData is
    /// rejected only in the cloned-elements context.
    /// </summary>
    public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, BrxElementHandlerManagerData handlerData)
    {
        if (context == WorkingElementDataContext.kClonedElements)
        {
            if (handlerData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxElementHandlerData elementHandlerData = new BrxElementHandlerData();
            elementHandlerData.ElementHandler = mQuantityIdFamily;
            handlerData.ElementHandlerArray.add(elementHandlerData);
        }
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads the quantity id data stored in a cloned element's parameters. The type test is exact,
    /// so only elements whose runtime type is AnnotationSymbol itself qualify. Any other element
    /// gives kNotThatKindOfElement with data set to null. If reading the parameters fails, data is
    /// left unchanged and the failure status is returned.
    /// </summary>
    public virtual ResultStatus getData(WorkingElementDataContext context, Element element, ref object data)
    {
        ResultStatus result;
        if (element == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (context != WorkingElementDataContext.kClonedElements)
        {
            return ResultStatus.kNotImplementedYet;
        }
        if (element.GetType() == typeof(AnnotationSymbol))
        {
            BrxBbiQuantityIdData quantityIdData = new BrxBbiQuantityIdData();
            using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                if (quantityIdData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                persistencyContext.Element = element;
                result = quantityIdData.getParameters(persistencyContext);
                if (result != ResultStatus.kOk)
                {
                    return result;
                }
                data = quantityIdData;
            }
        }
        else
        {
            result = ResultStatus.kNotThatKindOfElement;
            data = null;
        }
        return result;
    }

    /// <summary>
    /// Rebuilds a cloned quantity id tag. It creates a fresh instance of the family's first type at
    /// the old anchor's point, deletes the old anchor, tag and material tags, then gives the data a
    /// new number and writes it onto the new instance. The new instance is made before anything is
    /// deleted, so an early failure leaves the old elements in place. The returned status is the
    /// deletion result; the data is not added to the cache here.
    /// </summary>
    public virtual ResultStatus fixClonedElementData(BrxParametersData data)
    {
        FamilyInstance newInstance = null;
        Level level = null;
        if (data == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (data.Element == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // Exact type match: subclasses of BrxBbiQuantityIdData are refused.
        if (data.GetType() != typeof(BrxBbiQuantityIdData))
        {
            return ResultStatus.kNotThatKindOfElement;
        }
        BrxBbiQuantityIdData quantityIdData = data as BrxBbiQuantityIdData;
        if (quantityIdData == null)
        {
            return ResultStatus.kInvalidInput;
        }
        FamilySymbol firstSymbol = mQuantityIdFamily.FirstSymbol;
        using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
        {
            FamilyInstance oldInstance = quantityIdData.ElementId.getElement() as FamilyInstance;
            if (oldInstance == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Assumes a point-located anchor; any other kind of location makes this line throw.
            XYZ point = ((LocationPoint)oldInstance.Location).Point;
            if (firstSymbol == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The new anchor goes on the current view's level, which need not be the old anchor's
            // level.
            BrxUtil.getLevel(BrxContext.currentContext().view(), ref level);
            BrxUtil.createFamilyInstance(point, firstSymbol, level, StructuralType.NonStructural, ref newInstance);
            if (newInstance == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus deleteResult = deleteQidElements(quantityIdData, true);
            quantityIdData.reset();
            // getNextAvailableQuantityId overwrites Id with the lowest number not in use in the
            // cache, replacing the number carried over from the original.
            getNextAvailableQuantityId(quantityIdData);
            persistencyContext.Element = newInstance;
            quantityIdData.setParameters(persistencyContext);
            return deleteResult;
        }
    }

    public static BrxBbiQuantityIdManager instance()
    {
        if (mpManager == null) { mpManager = new BrxBbiQuantityIdManager(); }
        return mpManager;
    }

    /// <summary>
    /// The families are bound by their resource names; the cache is ordered by tag id and keyed
    /// as well by owning element (selector 6) and by leader position in plan (selector 9).
    /// </summary>
    private BrxBbiQuantityIdManager()
    {
        mQuantityIdFamily = new BrxBbiQuantityIDFamily();
        mFinishAnchorFamily = new BrxBbiFinishAnchorFamily();
        mFinishMaterialFamily = new BrxFamily("BbiFileFamily_MaterialLabel", "", BrxFamily.Type.kSpecialtyEquipmentType);
        mIdsCache = new BrxArrayContext(true, 0, false, 6, false, 9);
        mUsedMaterialTags = new BrxElementIdArray();
        mQIDTypeToQIDArrayMap = new BrxElementIdToElementIdArrayMap();
    }

    /// <summary>
    /// Finds the cached tag of owningElement; with a body centroid, only a tag made for that
    /// centroid matches. A match returns kAlreadyInList, so the caller reuses it instead of
    /// creating another; otherwise kNotFound and quantityIdData is left as it was.
    /// </summary>
    public ResultStatus getQuantityId(Element owningElement, XYZ bodyCentroid, ref BrxBbiQuantityIdData quantityIdData)
    {
        if (owningElement == null)
        {
            return ResultStatus.kInvalidInput;
        }
        ResultStatus result = checkIdsCache();
        if (result != ResultStatus.kOk)
        {
            return result;
        }
        int count = mIdsCache.size();
        for (int index = 0; index < count; index++)
        {
            BrxBbiQuantityIdData data = mIdsCache.getAt(index) as BrxBbiQuantityIdData;
            // Entries marked kDelete are ignored, so a tag pending deletion is never handed back
            // for reuse.
            if (data == null || data.State == BrxIdTagState.kDelete || !owningElement.Id.Equals(data.OwningElementId.ElementId))
            {
                continue;
            }
            // An entry stored without a centroid never matches a given centroid.
            if (bodyCentroid != null && (data.BodyCentroid == null || !data.BodyCentroid.IsAlmostEqualTo(bodyCentroid)))
            {
                continue;
            }
            quantityIdData = data;
            return ResultStatus.kAlreadyInList;
        }
        return ResultStatus.kNotFound;
    }

    /// <summary>
    /// Shows or hides the tags in the current view. Quantity id tags (anchor and tag element)
    /// follow the checker's answer for their owning element; material tags follow the options'
    /// material id visibility for the owner's filter category (an owner without one counts as
    /// walls, as in the checker). Each flag says whether that kind of tag is touched at all.
    /// </summary>
    public unsafe ResultStatus applyVisibility(bool bMaterialIds, bool bQuantityIds, BrxTagsVisibilityChecker checker)
    {
        if (checker == null)
        {
            return ResultStatus.kInvalidInput;
        }
        View view = BrxContext.currentContext().view();
        if (view == null)
        {
            return ResultStatus.kInvalidInput;
        }
        ResultStatus result = checkIdsCache();
        if (result != ResultStatus.kOk)
        {
            return result;
        }
        BrxBuildingBookOptionsData options = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
        BrxVisibilityIds ids = new BrxVisibilityIds();
        int count = mIdsCache.size();
        for (int index = 0; index < count; index++)
        {
            BrxBbiQuantityIdData quantityIdData = mIdsCache.getAt(index) as BrxBbiQuantityIdData;
            // Entries without a resolvable owning element are skipped entirely, so their tags keep
            // whatever visibility they have.
            Element owner = quantityIdData?.OwningElement;
            if (owner == null)
            {
                continue;
            }
            if (bQuantityIds)
            {
                bool visible = true;
                // visible starts true, so the anchor and the tag stay shown if the checker leaves
                // the flag untouched. Both elements share this one answer.
                checker.checkQIDVisibility(owner, &visible);
                addVisibilityId(ids, visible, quantityIdData.ElementId.getElement());
                addVisibilityId(ids, visible, quantityIdData.TagElement);
            }
            // Material tags are handled only when options are available. The visibility found for
            // the owner's category applies to every material tag of that owner.
            if (bMaterialIds && options != null && quantityIdData.MaterialTags != null)
            {
                EFilterCategory category = BrxBuildingbookUtil.getElementFilterCategory(owner);
                bool visible = options[(-1 == (int)category) ? EFilterCategory.kBasic_Walls : category];
                for (int tagIndex = 0; tagIndex < quantityIdData.MaterialTags.size(); tagIndex++)
                {
                    BrxBbiFinishMaterialData materialData = quantityIdData.MaterialTags.getAt(tagIndex) as BrxBbiFinishMaterialData;
                    if (materialData != null)
                    {
                        addVisibilityId(ids, visible, materialData.ElementId.getElement());
                    }
                }
            }
        }
        // Hiding and unhiding each happen in one batched call per run, and a call is skipped when
        // its list is empty.
        if (ids.idsVisibleOff.Count > 0)
        {
            view.HideElements(ids.idsVisibleOff);
        }
        if (ids.idsVisibleOn.Count > 0)
        {
            view.UnhideElements(ids.idsVisibleOn);
        }
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Puts one element into the show list or the hide list; a null element is dropped.
    /// </summary>
    private static void addVisibilityId(BrxVisibilityIds ids, bool visible, Element element)
    {
        if (element != null)
        {
            (visible ? ids.idsVisibleOn : ids.idsVisibleOff).Add(element.Id);
        }
    }

    /// <summary>
    /// default(XYZ) is null, so this overload returns the owner's first non-deleted tag, whatever
    /// its centroid.
    /// </summary>
    public ResultStatus getQuantityId(Element owningElement, ref BrxBbiQuantityIdData quantityIdData)
    {
        return getQuantityId(owningElement, default(XYZ), ref quantityIdData);
    }

    /// <summary>
    /// Builds a new quantity id entry for owningElement and adds it to the cache as kNew. The
    /// caller's reference is set to the new data before any check, so after a failure it holds an
    /// object that is not in the cache. The steps are: a number from getNextAvailableQuantityId, a
    /// tag type by digit count, placement from getTagLocation, an elevation, and finally the first
    /// floor plan at that height.
    /// </summary>
    public ResultStatus createQuantityId(Element owningElement, XYZ bodyCentroid, Level hostLevel, ref BrxBbiQuantityIdData quantityIdData)
    {
        string typeName;
        Level level;
        Element typeElement = null;
        View planView = null;
        XYZ direction = null;
        XYZ anchorPoint = null;
        BrxResourceManager resourceManager = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project, BrxUtil.getCommonAssembly());
        if (resourceManager == null)
        {
            return ResultStatus.kInvalidInput;
        }
        BrxBbiQuantityIdData newData = new BrxBbiQuantityIdData();
        quantityIdData = newData;
        if (newData == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // The anchor family's types are loaded before its first type is taken as the anchor
        // symbol.
        mFinishAnchorFamily.getFamilyTypes();
        FamilySymbol anchorSymbol = mFinishAnchorFamily.FirstSymbol;
        if (anchorSymbol == null)
        {
            return ResultStatus.kInvalidInput;
        }
        quantityIdData.OwningElement = owningElement;
        quantityIdData.BodyCentroid = bodyCentroid;
        getNextAvailableQuantityId(quantityIdData);
        // The tag type depends on how many digits the number has. Numbers with 3 to 7 digits map
        // to the Qid3 to Qid7 types, and all others, including 1, 2 or 8 and more digits, map to
        // Qid2. For example, Id 42 has two digits and gets Qid2, while Id 1234 gets Qid4.
        switch (quantityIdData.Id.ToString().Length)
        {
            case 3:
                typeName = resourceManager.getString("BbiFamilyType_QuantityIdTag_Qid3");
                break;
            case 4:
                typeName = resourceManager.getString("BbiFamilyType_QuantityIdTag_Qid4");
                break;
            case 5:
                typeName = resourceManager.getString("BbiFamilyType_QuantityIdTag_Qid5");
                break;
            case 6:
                typeName = resourceManager.getString("BbiFamilyType_QuantityIdTag_Qid6");
                break;
            case 7:
                typeName = resourceManager.getString("BbiFamilyType_QuantityIdTag_Qid7");
                break;
            default:
                typeName = resourceManager.getString("BbiFamilyType_QuantityIdTag_Qid2");
                break;
        }
        if (typeName == null)
        {
            return ResultStatus.kInvalidInput;
        }
        mQuantityIdFamily.getFamilyTypes();
        mQuantityIdFamily.getFamilyType(typeName, ref typeElement);
        FamilySymbol tagSymbol = typeElement as FamilySymbol;
        // If the named type is not loaded, the family's first type is used instead, so a missing
        // type changes the tag's look rather than failing.
        if (tagSymbol == null)
        {
            if (mQuantityIdFamily.Types.Size > 0)
            {
                typeElement = mQuantityIdFamily.Types[0];
                tagSymbol = typeElement as FamilySymbol;
            }
            if (tagSymbol == null)
            {
                return ResultStatus.kInvalidInput;
            }
        }
        // getTagLocation supplies both the anchor point and the direction in which the tag is
        // pushed away from it; if either is missing, creation stops.
        quantityIdData.getTagLocation(ref anchorPoint, ref direction);
        if (direction == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (anchorPoint == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // The tag sits a fixed distance along direction from the anchor, then a fixed amount
        // further in plan Y. The Y offset does not turn with direction.
        XYZ tagPoint = anchorPoint + direction * 1.3123359580052494;
        XYZ offset = new XYZ(0.0, 0.0492125984, 0.0);
        tagPoint = tagPoint.Add(offset);
        // The elevation comes from the owner's LEVEL_PARAM level, from getLevelForElement when
        // that parameter is absent, then from hostLevel, and last from the owner's own location.
        // When LEVEL_PARAM exists but does not name a level, getLevelForElement is not tried.
        Parameter levelParameter = owningElement.get_Parameter(BuiltInParameter.LEVEL_PARAM);
        if (levelParameter != null)
        {
            ElementId levelId = levelParameter.AsElementId();
            level = BrxContext.currentContext().document().GetElement(levelId) as Level;
        }
        else
        {
            level = BrxUtil.getLevelForElement(owningElement);
        }
        if (level != null)
        {
            // Both points are pinned to the level's project elevation, so the floor plan lookup
            // below uses that height.
            tagPoint = new XYZ(tagPoint.X, tagPoint.Y, level.ProjectElevation);
            anchorPoint = new XYZ(anchorPoint.X, anchorPoint.Y, level.ProjectElevation);
        }
        else if (hostLevel != null)
        {
            tagPoint = new XYZ(tagPoint.X, tagPoint.Y, hostLevel.ProjectElevation);
            anchorPoint = new XYZ(anchorPoint.X, anchorPoint.Y, hostLevel.ProjectElevation);
        }
        else
        {
            // Without any level, Z comes from the start point of a location curve or from a
            // location point. An owner with neither is placed at elevation 0.
            LocationCurve locationCurve = owningElement.Location as LocationCurve;
            double elevation = 0.0;
            if (locationCurve != null)
            {
                elevation = locationCurve.Curve.GetEndPoint(0).Z;
            }
            else
            {
                LocationPoint locationPoint = owningElement.Location as LocationPoint;
                if (locationPoint != null)
                {
                    elevation = locationPoint.Point.Z;
                }
            }
            tagPoint = new XYZ(tagPoint.X, tagPoint.Y, elevation);
            anchorPoint = new XYZ(anchorPoint.X, anchorPoint.Y, elevation);
        }
        // The tag's view is the first floor plan found for the tag's elevation; a failure here
        // returns before anything is added to the cache.
        ResultStatus result = BrxUtil.getFirstFloorPlanViewByHeight(tagPoint.Z, ref planView);
        if (result != ResultStatus.kOk)
        {
            return result;
        }
        if (planView == null)
        {
            return ResultStatus.kInvalidInput;
        }
        quantityIdData.setTagParameters(tagPoint, anchorPoint, tagSymbol, anchorSymbol, planView);
        quantityIdData.State = BrxIdTagState.kNew;
        // The caller sees the result of the cache add; the entry's element id is cleared only
        // after it is in the cache.
        result = mIdsCache.add(quantityIdData);
        quantityIdData.ElementId.reset();
        return result;
    }

    /// <summary>
    /// Passes a null centroid, so the new entry carries no body centroid.
    /// </summary>
    public ResultStatus createQuantityId(Element owningElement, Level hostLevel, ref BrxBbiQuantityIdData quantityIdData)
    {
        return createQuantityId(owningElement, default(XYZ), hostLevel, ref quantityIdData);
    }

    /// <summary>
    /// Finds the first material tag whose Index equals fmd.Index, deletes the tag element through
    /// fmd and removes that entry from the list. It always returns kOk, even when nothing matched.
    /// qidData and its MaterialTags must not be null.
    /// </summary>
    public ResultStatus deleteMaterialTagAndData(BrxBbiQuantityIdData qidData, BrxBbiFinishMaterialData fmd)
    {
        for (int index = 0; index < qidData.MaterialTags.size(); index++)
        {
            BrxBbiFinishMaterialData materialData = qidData.MaterialTags.getAt(index) as BrxBbiFinishMaterialData;
            if (materialData != null && materialData.Index == fmd.Index)
            {
                fmd.deleteMaterialTag();
                qidData.MaterialTags.removeAt(index);
                break;
            }
        }
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Loads the family types if none are known yet, then deletes the family that owns the first
    /// type. The cache and the family object are not reset here.
    /// </summary>
    public ResultStatus unloadQuantityIdFamily()
    {
        if (mQuantityIdFamily.Types.Size == 0)
        {
            mQuantityIdFamily.getFamilyTypes();
        }
        if (mQuantityIdFamily.FirstSymbol == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (mQuantityIdFamily.FirstSymbol.Family == null)
        {
            return ResultStatus.kInvalidInput;
        }
        BrxUtil.deleteElement(mQuantityIdFamily.FirstSymbol.Family);
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Forces a full reload: the cache is emptied and the checked flag cleared, so the next
    /// checkIdsCache rescans the project. QIDTypeToQIDArrayMap and the two shared definitions
    /// cached by the getSharedParameterDefinition methods are kept.
    /// </summary>
    public void resetIdsCache()
    {
        mIdsCache.removeAll();
        mbIdsCacheChecked = false;
        mQuantityIdFamily.reset();
        mFinishAnchorFamily.reset();
        mFinishMaterialFamily.reset();
        mParameterQidExtendedData = null;
        mUsedMaterialTags.Clear();
    }

    /// <summary>
    /// Looks the entry up by tag number through the cache's default key. qid is set to null first,
    /// so it stays null on every failure path.
    /// </summary>
    public ResultStatus getQuantityIdFromId(int id, ref Element qid)
    {
        qid = null;
        if (checkIdsCache() != ResultStatus.kOk)
        {
            return checkIdsCache();
        }
        BrxBbiQuantityIdData quantityIdData = mIdsCache.get(id) as BrxBbiQuantityIdData;
        if (quantityIdData == null)
        {
            return ResultStatus.kNotFound;
        }
        qid = quantityIdData.ElementId.getElement();
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Same lookup by tag number as getQuantityIdFromId, but returns the owning element instead of
    /// the anchor.
    /// </summary>
    public ResultStatus getOwningElementFromId(int id, ref Element elem)
    {
        elem = null;
        if (checkIdsCache() != ResultStatus.kOk)
        {
            return checkIdsCache();
        }
        BrxBbiQuantityIdData quantityIdData = mIdsCache.get(id) as BrxBbiQuantityIdData;
        if (quantityIdData == null)
        {
            return ResultStatus.kNotFound;
        }
        elem = quantityIdData.OwningElement;
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Unlike the two getters above, qidData is left untouched when the cache check fails; for a
    /// missing number it becomes null.
    /// </summary>
    public ResultStatus getQuantityIdDataFromId(int id, ref BrxBbiQuantityIdData qidData)
    {
        if (checkIdsCache() != ResultStatus.kOk)
        {
            return checkIdsCache();
        }
        qidData = mIdsCache.get(id) as BrxBbiQuantityIdData;
        ResultStatus result;
        if (qidData != null)
        {
            result = ResultStatus.kOk;
        }
        else
        {
            result = ResultStatus.kNotFound;
        }
        return result;
    }

    /// <summary>
    /// elemId is matched through selector 6, the owning element key, not against the anchor's own
    /// id.
    /// </summary>
    public ResultStatus getQuantityIdDataFromElementId(ElementId elemId, ref BrxBbiQuantityIdData qidData)
    {
        if (checkIdsCache() != ResultStatus.kOk)
        {
            return checkIdsCache();
        }
        qidData = mIdsCache.get(elemId, 6) as BrxBbiQuantityIdData;
        ResultStatus result;
        if (qidData != null)
        {
            result = ResultStatus.kOk;
        }
        else
        {
            result = ResultStatus.kNotFound;
        }
        return result;
    }

    /// <summary>
    /// Writes cached tag data back to the model. Entries whose number is not in qidsToFlush (when
    /// given) are skipped; the others are flushed if valid and, when idList is given, their
    /// owner's id is in idList. Every other entry that is not skipped has its elements deleted.
    /// idList must be sorted ascending for BinarySearch. Passing null for both lists flushes
    /// every valid entry.
    /// </summary>
    public ResultStatus flushTagData(List<int> qidsToFlush, List<int> idList)
    {
        Element typeElement = null;
        ResultStatus result = ResultStatus.kOk;
        int stepCount = 0;
        int processedCount = 0;
        // Loads the cache if needed; the flush goes on with whatever entries the cache holds.
        checkIdsCache();
        int count = mIdsCache.size();
        // Cleared before the loop, so the batch after the loop applies only what is added to the
        // map while the loop runs.
        mQIDTypeToQIDArrayMap.clear();
        WorksetTable worksetTable = BrxContext.currentContext().document().GetWorksetTable();
        BrxLogManager.instance().WriteLine("START Flush qid tags; Count: " + count);
        if (mAlgorithm != null)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            mAlgorithm.resetProgressBar2(count, resourceManager.getString("Progress_GenerateBbiQuantityIds"));
        }
        for (int index = 0; index < count; index++)
        {
            processedCount++;
            stepCount++;
            // A progress line is logged every ten visits: once stepCount reaches 10, the count is
            // logged and stepCount starts again. With 25 entries the log shows 10, 20 and, after
            // the loop, 25. A removed entry makes the loop visit its slot again, so processedCount
            // can exceed the starting size.
            if (stepCount > 9)
            {
                BrxLogManager.instance().WriteLine(processedCount + " done...");
                stepCount = 0;
            }
            mAlgorithm?.makeStep2();
            BrxBbiQuantityIdData quantityIdData = mIdsCache.getAt(index) as BrxBbiQuantityIdData;
            if (quantityIdData == null)
            {
                continue;
            }
            // Entries whose number is not in qidsToFlush are left alone: they are neither flushed
            // nor deleted.
            if (qidsToFlush != null && !qidsToFlush.Contains(quantityIdData.Id))
            {
                continue;
            }
            bool flush = false;
            if (idList == null)
            {
                flush = true;
            }
            else if (idList.BinarySearch(quantityIdData.OwningElementId.ElementId.IntegerValue) >= 0)
            {
                flush = true;
            }
            if (quantityIdData.IsValid && flush)
            {
                // A valid entry whose owner is in a workset that is not editable is skipped, with
                // no flush and no deletion.
                if (worksetTable != null)
                {
                    Workset workset = worksetTable.GetWorkset(quantityIdData.OwningElementId.getElement().WorksetId);
                    if (workset != null && !workset.IsEditable)
                    {
                        continue;
                    }
                }
                result = quantityIdData.flushData();
                // When flushData reports kRemoved, the entry leaves the cache. index steps back
                // and count is read again, so the entry that moves into this slot is still
                // visited. For example, removing index 3 of 8 leaves 7 entries, and the loop looks
                // at index 3 again.
                if (result == ResultStatus.kRemoved)
                {
                    mIdsCache.remove(quantityIdData);
                    index--;
                    count = mIdsCache.size();
                }
            }
            else
            {
                // Invalid or unselected entries lose their anchor, tag and material tag elements,
                // but their data stays in the cache.
                deleteQidElements(quantityIdData, true);
            }
        }
        BrxLogManager.instance().WriteLine(processedCount + " done...");
        List<ElementId> tagIds = new List<ElementId>();
        BrxLogManager.instance().WriteLine("END Flush qid tags;");
        BrxLogManager.instance().WriteLine("set quantity id tag type with more performant method on Element class, set type for an array of tags at once");
        // Applies the collected type changes with one ChangeTypeId call per tag type, walking the
        // map from its last entry down. Groups with no type or no tag ids are skipped.
        for (int mapIndex = mQIDTypeToQIDArrayMap.Count - 1; mapIndex >= 0; mapIndex--)
        {
            tagIds.Clear();
            mQIDTypeToQIDArrayMap.getAt(mapIndex, ref typeElement, tagIds);
            if (typeElement != null && tagIds.Count != 0)
            {
                Element.ChangeTypeId(BrxContext.currentContext().document(), tagIds, typeElement.Id);
            }
        }
        mQIDTypeToQIDArrayMap.clear();
        // Regenerates once after all changes. The returned status is that of the last flushData
        // call, or kOk if none ran.
        BrxUtil.documentRegenerate(null);
        mAlgorithm?.makeStep();
        mAlgorithm?.completeProgressBar2();
        return result;
    }

    /// <summary>
    /// With both lists null, every valid entry is flushed and the elements of invalid ones are
    /// deleted.
    /// </summary>
    public ResultStatus flushTagData()
    {
        return flushTagData(null, null);
    }

    /// <summary>
    /// Works only on entries already in the cache; unlike most methods here, it does not load the
    /// cache first.
    /// </summary>
    public ResultStatus deleteMaterialTags()
    {
        int count = mIdsCache.size();
        for (int index = 0; index < count; index++)
        {
            BrxBbiQuantityIdData quantityIdData = mIdsCache.getAt(index) as BrxBbiQuantityIdData;
            if (quantityIdData != null)
            {
                quantityIdData.deleteMaterialTags();
            }
        }
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Numbers not found in the cache are ignored. Only the state changes; no elements are touched.
    /// </summary>
    public ResultStatus setQidTagState(List<int> qidNumbers, BrxIdTagState tagState)
    {
        ResultStatus result = checkIdsCache();
        if (result != ResultStatus.kOk)
        {
            return result;
        }
        foreach (int qidNumber in qidNumbers)
        {
            BrxBbiQuantityIdData quantityIdData = mIdsCache.get(qidNumber) as BrxBbiQuantityIdData;
            if (quantityIdData != null)
            {
                quantityIdData.State = tagState;
            }
        }
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Resets all three families but returns only the material label family's status.
    /// </summary>
    public ResultStatus resetProjectResource()
    {
        mQuantityIdFamily.resetProjectResource();
        mFinishAnchorFamily.resetProjectResource();
        return mFinishMaterialFamily.resetProjectResource();
    }

    /// <summary>
    /// Applies the culture to all three families but returns only the material label family's
    /// status.
    /// </summary>
    public ResultStatus setCultureToProjectResource(Culture culture)
    {
        mQuantityIdFamily.setCultureToProjectResource(culture);
        mFinishAnchorFamily.setCultureToProjectResource(culture);
        return mFinishMaterialFamily.setCultureToProjectResource(culture);
    }

    /// <summary>
    /// Returns the quantity id's existing material tag whose Index equals intIdData.Id. Otherwise
    /// it creates one with a label type chosen by materialType and writes the quantity id data back
    /// onto its anchor. An unknown quantity number gives kInvalidInput, and reusing an existing tag
    /// returns kOk with no model change.
    /// </summary>
    public ResultStatus createMaterialTag(BrxQuantityIntIdData intIdData, int quantityId, BuildingBookExportToSchedule materialType, BrxBbiFinishMaterialData.EOwnerType ownerType, ref BrxBbiFinishMaterialData finishMaterialData, bool bIsSubareaTag)
    {
        ResultStatus result = ResultStatus.kOk;
        BrxBbiQuantityIdData quantityIdData = null;
        Element typeElement = null;
        checkIdsCache();
        getQuantityIdDataFromId(quantityId, ref quantityIdData);
        if (quantityIdData == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // After the loop, finishMaterialData is null unless a match was found, because each entry
        // that does not match resets it. With no material tags the loop never runs and the
        // incoming value is kept; in that case a new tag is made only when that value is null.
        for (int index = 0; index < quantityIdData.MaterialTags.size(); index++)
        {
            BrxBbiFinishMaterialData materialData = quantityIdData.MaterialTags.getAt(index) as BrxBbiFinishMaterialData;
            finishMaterialData = materialData;
            if (materialData != null)
            {
                if (finishMaterialData.Index == intIdData.Id)
                {
                    break;
                }
                finishMaterialData = null;
            }
        }
        if (finishMaterialData == null)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project, BrxUtil.getCommonAssembly());
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mFinishMaterialFamily.getFamilyTypes();
            // Walls is the default label type; any material type not listed below also gets it.
            string key = resourceManager.getString("BbiFamilyType_MaterialLabel_Walls");
            if (materialType == BuildingBookExportToSchedule.kMultiElementPartData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_MultiElementParts");
            }
            else if (materialType == BuildingBookExportToSchedule.kWindowData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Windows");
            }
            else if (materialType == BuildingBookExportToSchedule.kDoorData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Doors");
            }
            else if (materialType == BuildingBookExportToSchedule.kOpeningData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Openings");
            }
            else if (materialType == BuildingBookExportToSchedule.kCurtailWallMullionData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_CurtainWallMullions");
            }
            else if (materialType == BuildingBookExportToSchedule.kCurtailPanelsData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_CurtainCurtainPanels");
            }
            else if (materialType == BuildingBookExportToSchedule.kCurtainSystemsData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_CurtainCurtainSystems");
            }
            else if (materialType == BuildingBookExportToSchedule.kStructuralFramingData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_StructuralFraming");
            }
            else if (materialType == BuildingBookExportToSchedule.kBeamSystemData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_BeamSystems");
            }
            else if (materialType == BuildingBookExportToSchedule.kTrussData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_StructuralTrusses");
            }
            else if (materialType == BuildingBookExportToSchedule.kFloorData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Floors");
            }
            else if (materialType == BuildingBookExportToSchedule.kColumnData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Columns");
            }
            else if (materialType == BuildingBookExportToSchedule.kStructuralColumnData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_StructuralColumns");
            }
            else if (materialType == BuildingBookExportToSchedule.kCeilingData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Ceilings");
            }
            else if (materialType == BuildingBookExportToSchedule.kRoofData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Roofs");
            }
            else if (materialType == BuildingBookExportToSchedule.kRoofSoffitData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_RoofsSoffit");
            }
            else if (materialType == BuildingBookExportToSchedule.kStructuralFoundationSlabData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_StructuralFoundations");
            }
            else if (materialType == BuildingBookExportToSchedule.kStairData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Stairs");
            }
            else if (materialType == BuildingBookExportToSchedule.kRampData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Ramps");
            }
            else if (materialType == BuildingBookExportToSchedule.kRailingData)
            {
                key = resourceManager.getString("BbiFamilyType_MaterialLabel_Railings");
            }
            if (key == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mFinishMaterialFamily.getFamilyType(key, ref typeElement);
            FamilySymbol materialSymbol = typeElement as FamilySymbol;
            if (materialSymbol == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (quantityIdData.createNewMaterialTag(ref finishMaterialData, materialSymbol, bIsSubareaTag) == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The Index set here is what later calls with the same intIdData.Id match on, so they
            // reuse this tag.
            finishMaterialData.Index = intIdData.Id;
            using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
            {
                // After the new tag is created, the quantity id data is written back to the
                // anchor's parameters, and the status of that write is returned.
                persistencyContext.Element = quantityIdData.ElementId.getElement();
                result = quantityIdData.setParameters(persistencyContext);
            }
        }
        return result;
    }

    /// <summary>
    /// Moves location along direction in fixed steps until no other cached tag occupies its plan
    /// position under selector 9. forData is not counted, so a tag does not collide with itself.
    /// Each step is 0.0287 m converted to feet. For example, if the first two positions are taken,
    /// location ends two steps, 0.0574 m, further along direction. Z is not checked.
    /// </summary>
    public ResultStatus resolveTagLocation(ref XYZ location, XYZ direction, BrxBbiQuantityIdData forData)
    {
        ResultStatus result;
        int first = 0;
        int last = 0;
        if (location == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (direction == null)
        {
            return ResultStatus.kInvalidInput;
        }
        UV point = new UV(location.X, location.Y);
        double step = BrxContext.currentContext().units().convertMeterToFeetLength(0.0287);
        checkIdsCache();
        if (point == null)
        {
            return ResultStatus.kInvalidInput;
        }
        while (true)
        {
            // getInterval gives the selector-9 index range of entries at this plan point. An empty
            // range (first greater than last) means the spot is free. A failure is returned as is,
            // with location possibly already moved.
            result = mIdsCache.getInterval(point, ref first, ref last, 9);
            if (result != ResultStatus.kOk || first > last)
            {
                return result;
            }
            bool occupied = false;
            for (int index = first; index <= last; index++)
            {
                BrxBbiQuantityIdData other = mIdsCache.getAt(index, 9) as BrxBbiQuantityIdData;
                if (other != null && other != forData)
                {
                    occupied = true;
                    break;
                }
            }
            if (!occupied)
            {
                return result;
            }
            location = location + direction * step;
            if (location == null)
            {
                return ResultStatus.kInvalidInput;
            }
            point = new UV(location.X, location.Y);
        }
    }

    /// <summary>
    /// Doors, windows, elements whose exact type is Opening, and embedded curtain walls count as
    /// fillings. An element without a category is never one, even an Opening.
    /// </summary>
    public bool isFilling(Element elem)
    {
        if (elem.Category == null)
        {
            return false;
        }
        if (elem.Category.BuiltInCategory != BuiltInCategory.OST_Doors && elem.Category.BuiltInCategory != BuiltInCategory.OST_Windows && elem.GetType() != typeof(Opening) && !BrxUtil.isElementEmbededCurtainWall(elem))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Looks the definition up once in the schedule group and keeps it. When the group is missing,
    /// the out value is left untouched; when the definition is missing, the out value is set to
    /// null.
    /// </summary>
    public ResultStatus getSharedParameterDefinitionBBIQuantityId(ref BrxParameterDefinitionShared parameterDefinitionShared)
    {
        if (mParameterDefinitionSharedBBIQuantityId == null)
        {
            BrxParameterDefinitionGroup group = BrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kBuildingBookSchedule);
            if (group == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxParameterDefinitionShared definition = group.get_ItemById(Parameters.kBbiScheduleQuantityID) as BrxParameterDefinitionShared;
            parameterDefinitionShared = definition;
            if (definition == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mParameterDefinitionSharedBBIQuantityId = definition;
        }
        parameterDefinitionShared = mParameterDefinitionSharedBBIQuantityId;
        return ResultStatus.kOk;
    }

    /// <summary>
    /// The same caching for the extended-data definition, kept in its own field apart from
    /// ParameterQidExtendedData and not cleared by resetIdsCache.
    /// </summary>
    public ResultStatus getSharedParameterDefinitionBBIQuantityIdExtended(ref BrxParameterDefinitionShared parameterDefinitionShared)
    {
        if (mParameterDefinitionSharedBBIQuantityIdExtended == null)
        {
            BrxParameterDefinition definition = null;
            BrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParBbiQuantityIdExtendedData, ref definition);
            BrxParameterDefinitionShared sharedDefinition = definition as BrxParameterDefinitionShared;
            parameterDefinitionShared = sharedDefinition;
            if (sharedDefinition == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mParameterDefinitionSharedBBIQuantityIdExtended = sharedDefinition;
        }
        parameterDefinitionShared = mParameterDefinitionSharedBBIQuantityIdExtended;
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Deletes the model elements of every entry marked kDelete. The entries stay in the cache,
    /// still marked kDelete.
    /// </summary>
    public ResultStatus deleteMarkedQids()
    {
        using (ElementArray elemArray = new ElementArray())
        {
            checkIdsCache();
            int count = mIdsCache.size();
            for (int index = 0; index < count; index++)
            {
                BrxBbiQuantityIdData quantityIdData = mIdsCache.getAt(index) as BrxBbiQuantityIdData;
                if (quantityIdData != null && quantityIdData.State == BrxIdTagState.kDelete)
                {
                    deleteQidElements(quantityIdData, true);
                }
            }
            return ResultStatus.kOk;
        }
    }

    /// <summary>
    /// Deletes the anchor and the tag, if they still exist, and then all material tag elements. The
    /// result reflects the material tag deletion whenever MaterialTags is set. removeFromCache is
    /// not read here.
    /// </summary>
    public ResultStatus deleteQidElements(BrxBbiQuantityIdData data, bool removeFromCache)
    {
        ResultStatus result = ResultStatus.kOk;
        if (data == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // Each deletion is tried on its own, so a missing anchor does not stop the tag or the
        // material tags from being deleted.
        Element element = data.ElementId.getElement();
        if (element != null)
        {
            result = BrxUtil.deleteElement(element);
        }
        Element tag = data.TagElement;
        if (tag != null)
        {
            result = BrxUtil.deleteElement(tag);
        }
        if (data.MaterialTags != null)
        {
            result = BrxBbiFinishMaterialData.deleteElements(data.MaterialTags);
        }
        return result;
    }

    /// <summary>
    /// Returns entries marked kDelete to kOld. It only changes their state and does not restore
    /// elements already deleted by deleteMarkedQids.
    /// </summary>
    public ResultStatus undoDeleteQids()
    {
        checkIdsCache();
        int count = mIdsCache.size();
        for (int index = 0; index < count; index++)
        {
            BrxBbiQuantityIdData quantityIdData = mIdsCache.getAt(index) as BrxBbiQuantityIdData;
            if (quantityIdData != null && quantityIdData.State == BrxIdTagState.kDelete)
            {
                quantityIdData.State = BrxIdTagState.kOld;
            }
        }
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Builds the cache on first use from every anchor family instance in the project. The
    /// neutral-culture resource manager must exist before anything happens. Only then is the flag
    /// set, and it is set before scanning, so a scan that returns early is not retried until
    /// resetIdsCache.
    /// </summary>
    private ResultStatus checkIdsCache(bool flushOldQids)
    {
        BrxParameterDefinitionShared definition = null;
        ResultStatus result = ResultStatus.kOk;
        if (!mbIdsCacheChecked)
        {
            BrxResourceManager projectResourceManager = BrxResourceManagerProvider.getProjectResourceManager(Modules.kBrxBase_Project, BrxUtil.getCommonAssembly(), Culture.kNeutral);
            if (projectResourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mbIdsCacheChecked = true;
            using (ElementArray elemArray = new ElementArray())
            {
                instance().getSharedParameterDefinitionBBIQuantityId(ref definition);
                if (definition == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                result = mFinishAnchorFamily.getAllElementsInProject(elemArray);
                if (result != ResultStatus.kOk)
                {
                    return result;
                }
                ElementArrayIterator iterator = elemArray.ForwardIterator();
                while (iterator.MoveNext())
                {
                    BrxBbiQuantityIdData quantityIdData = new BrxBbiQuantityIdData();
                    // The direct cast throws if an element is not a FamilyInstance; the null test
                    // below covers only null entries.
                    FamilyInstance familyInstance = (FamilyInstance)iterator.Current;
                    using (BrxPersistencyContext persistencyContext = new BrxPersistencyContext(PersistencyType.kElementParameters))
                    {
                        if (familyInstance == null)
                        {
                            continue;
                        }
                        persistencyContext.Element = familyInstance;
                        result = quantityIdData.getParameters(persistencyContext);
                        // Anchors whose stored data is invalid have their elements deleted and are
                        // left out of the cache.
                        if (!quantityIdData.IsValid)
                        {
                            deleteQidElements(quantityIdData, true);
                            continue;
                        }
                        // When the read reports kNotFound, the entry's number is written to the
                        // anchor's quantity id parameter. Any other failure from the read or the
                        // write stops the scan and returns that status, keeping the entries read
                        // so far.
                        if (result == ResultStatus.kNotFound)
                        {
                            result = definition.setParameter(familyInstance, quantityIdData.Id);
                        }
                        if (result != ResultStatus.kOk)
                        {
                            return result;
                        }
                        result = mIdsCache.add(quantityIdData);
                    }
                }
            }
        }
        return result;
    }

    public ResultStatus checkIdsCache()
    {
        return checkIdsCache(false);
    }

    /// <summary>
    /// Picks the lowest positive number not in use, relying on the cache being ordered by tag
    /// number. The entry at index i is expected to hold i + 1, and the first mismatch marks the
    /// gap. For example, numbers 1, 2, 4 give 3, and numbers 1, 2, 3 give 4. A null entry counts as
    /// filling its slot. The number is only stored in qidData, so two calls without adding to the
    /// cache in between give the same number.
    /// </summary>
    private ResultStatus getNextAvailableQuantityId(BrxBbiQuantityIdData qidData)
    {
        if (qidData == null)
        {
            return ResultStatus.kInvalidInput;
        }
        checkIdsCache();
        int nextId = 1;
        int count = mIdsCache.size();
        while (nextId <= count)
        {
            BrxBbiQuantityIdData quantityIdData = mIdsCache.getAt(nextId - 1) as BrxBbiQuantityIdData;
            if (quantityIdData != null && quantityIdData.Id != nextId)
            {
                break;
            }
            nextId++;
        }
        qidData.Id = nextId;
        return ResultStatus.kOk;
    }
}

}
