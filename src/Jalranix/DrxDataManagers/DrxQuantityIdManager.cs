/*
 * Keeps numbered quantity-id tags, which are annotation symbol instances of one family, in step
 * with an in-memory cache of their data. The cache is built lazily from the project's instances,
 * and invalid tags are deleted while it is built. Every lookup, creation and id allocation then
 * goes through the cache, and a new tag takes the lowest free positive number. A new tag is placed
 * at an offset from its owner's tag location, in a floor plan view chosen by height, and is
 * recorded in the cache and in every open recording scope. endRecordingNewIds can later delete the
 * tags in a scope. The cloned-element hooks read tag data from copied symbols and rebuild each
 * copy as a fresh instance with a new number.
 */
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#pragma warning disable 0108
namespace Jalranix.DrxDataManagers
{
    public partial class DrxQuantityIdManager : DrxIClonedElements, IDisposable
    {
        /// <summary>
        /// The tag family: its first annotation symbol type is the type every tag here is created
        /// with, and its instances in the project are what the cache is built from.
        /// </summary>
        private readonly DrxFamily mQuantityIdFamily;
        /// <summary>
        /// Tag data cache; null means not loaded, and checkIdsCache rebuilds it from the project
        /// the next time a method needs it. resetIdsCache puts it back to null.
        /// </summary>
        private List<DrxQuantityIdData> mIdsCache;
        /// <summary>
        /// Stack of recording scopes, with the innermost as the last list. Each created tag is
        /// appended to every list on the stack, so an outer scope also holds the tags made in its
        /// inner scopes.
        /// </summary>
        private readonly List<List<DrxQuantityIdData>> mStackNewIdsCache;
        /// <summary>
        /// Inverted by toggleHide before it is passed to setVisible.
        /// </summary>
        private bool mbIsVisible;
        /// <summary>
        /// Backing field for instance(); created on first call and never cleared here.
        /// </summary>
        private static DrxQuantityIdManager mpManager = null;

        /// <summary>
        /// Only the cloned-elements context does any work, by registering the tag family with no
        /// extra data in the supplied handler manager. Any other context returns kOk without
        /// touching the manager.
        /// </summary>
        public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData)
        {
            if (context == WorkingElementDataContext.kClonedElements)
            {
                if (elementHandlerManagerData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // Add the element handler for the quantity op id data
                elementHandlerManagerData.add(mQuantityIdFamily, null);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Turns a copied tag element into a DrxQuantityIdData read from its parameters. The type
        /// test is exact, so a type derived from AnnotationSymbol falls into the
        /// kNotThatKindOfElement branch.
        /// </summary>
        public virtual ResultStatus getData(WorkingElementDataContext context, Element elem, ref object data)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = ResultStatus.kOk;
            if (context == WorkingElementDataContext.kClonedElements)
            {
                if (elem.GetType() == typeof(AnnotationSymbol))
                {
                    DrxQuantityIdData qidData = new DrxQuantityIdData();
                    using (DrxPersistencyContext persCxt = new DrxPersistencyContext(PersistencyType.kElementParameters))
                    {
                        if (qidData == null)
                        {
                            return ResultStatus.kInvalidInput;
                        }
                        persCxt.Element = elem;
                        // If the read fails, the status is returned and the caller's data keeps
                        // whatever it held before.
                        status = qidData.getParameters(persCxt);
                        if (status != ResultStatus.kOk)
                        {
                            return status;
                        }
                        data = qidData; // update stream data we received as parameter
                    }
                }
                else
                {
                    status = ResultStatus.kNotThatKindOfElement;
                    data = null;
                }
            }
            else
            {
                // Other contexts leave data unchanged.
                status = ResultStatus.kNotImplementedYet;
            }
            return status;
        }

        /// <summary>
        /// Replaces a cloned tag with a fresh instance of the family's first symbol type at the
        /// same point, in the current view. The data is given a new number, written onto the new
        /// instance, and the copied tag is deleted; the returned status is the result of that
        /// delete.
        /// </summary>
        public virtual ResultStatus fixClonedElementData(DrxParametersData data)
        {
            if (data == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (data.Element == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status;
            // Exact type comparison: data types derived from DrxQuantityIdData are rejected as
            // kNotThatKindOfElement.
            if (data.GetType() == typeof(DrxQuantityIdData))
            {
                DrxQuantityIdData qidData = data as DrxQuantityIdData;
                if (qidData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                AnnotationSymbolType symbolType = mQuantityIdFamily.FirstAnnotationSymbolType;
                using (DrxPersistencyContext persCxt = new DrxPersistencyContext(PersistencyType.kElementParameters))
                {
                    // Clone the tag element to restore onto newly created element
                    AnnotationSymbol tagElem = qidData.Element as AnnotationSymbol;
                    if (tagElem == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    // Only the point is carried over from the copy; the rest of the tag's state
                    // comes from qidData after the reset below.
                    XYZ pt = (tagElem.Location as LocationPoint).Point;
                    if (symbolType == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    // Create a new family instance for the new born tag
                    FamilyInstance newTagElem = DrxContext.currentContext().document().Create.NewFamilyInstance(pt, symbolType, DrxContext.currentContext().view());
                    if (newTagElem == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    // Get a next available id for the new tag
                    qidData.reset();
                    // The number is chosen from the cache, so a cloned tag never reuses a number
                    // already held by a cached tag. For example, with cached ids 1, 2 and 4 the
                    // clone gets 3.
                    getNextAvailableQuantityId(qidData);

                    // Set parameters for new tag element
                    persCxt.Element = newTagElem;
                    // Parameters must be written before the copy is deleted, because qidData still
                    // refers to the old element until then.
                    qidData.setParameters(persCxt);

                    // Delete old tag element
                    status = DrxUtil.deleteElement(tagElem, true);
                }
            }
            else
            {
                status = ResultStatus.kNotThatKindOfElement;
            }
            return status;
        }
        /// <summary>
        /// Returns the shared manager, creating it on the first call; every later call returns the
        /// same object.
        /// </summary>
        public static DrxQuantityIdManager instance()
        {
            if (mpManager == null)
                mpManager = new DrxQuantityIdManager();
            return mpManager;
        }
        /// <summary>
        /// Core creation path used by the public overloads. quantityIdData is replaced by a new
        /// object before any check, so on a failure return the caller holds a fresh, partly filled
        /// object rather than its old value.
        /// </summary>
        protected ResultStatus createQuantityId(Element owningElement, Element owningRoom, Curve owningSegment, ref DrxQuantityIdData quantityIdData)
        {
            // Setup quantityIdData 
            quantityIdData = new DrxQuantityIdData();
            if (quantityIdData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Reloads the family types from the project before FirstAnnotationSymbolType is read,
            // as unloadQuantityIdFamily does when its list is empty.
            mQuantityIdFamily.getFamilyTypes();
            AnnotationSymbolType symbolType = mQuantityIdFamily.FirstAnnotationSymbolType;
            View view = null;
            XYZ center = null;
            XYZ orientation = null;

            // Compute tag location
            // Offsetting 0.x meter above ring to set the initial tag location.
            double delta = DrxContext.currentContext().units().convertMeterToFeetLength(0.4);

            if (symbolType == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The owners and the optional segment are stored before the location is asked for. A
            // null segment, as passed by the array and manual-area paths, leaves OwningSegment
            // unset.
            quantityIdData.OwningElement = owningElement;
            quantityIdData.OwningRoom = owningRoom;
            if (owningSegment != null)
                quantityIdData.OwningSegment = new DrxCurveCore(owningSegment);

            // The number is taken before this entry is added to mIdsCache, so the scan cannot see
            // the entry itself. If a later check fails, the entry is never cached and its number
            // stays free for the next call.
            getNextAvailableQuantityId(quantityIdData);

            // Get the tag's center point and orientation vector (from which we want to slightly offset it in order to create it)
            quantityIdData.getTagLocation(ref center, ref orientation);

            // Both vectors must come back from getTagLocation, otherwise creation stops with
            // kInvalidInput.
            if (orientation == null)
            {
                return ResultStatus.kInvalidInput;
            }
            else if (center == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Get Location of tag (slightly offseted)
            XYZ location = center + (orientation * delta);

            // Get floor plan view to set tags into
            ResultStatus status = DrxUtil.getFirstFloorPlanViewByHeight(location.Z, ref view);

            // The view is picked from location.Z, so a horizontal orientation keeps the center's
            // height. For example, center (10, 0, 3) with orientation (0, 1, 0) gives location
            // (10, delta, 3), and the view is looked up for height 3.
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            else if (view == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Set parameters for new quantity id data
            quantityIdData.setTagParameters(location, center, symbolType, view);
            // kNew marks a tag created by this manager. The public ring overload promotes it to
            // kExisting the first time its owner asks again.
            quantityIdData.State = DrxIdTagState.kNew;
            mIdsCache.Add(quantityIdData);

            // Update cached new ids
            // Note that we may have nested transactions
            var enumer = mStackNewIdsCache.GetEnumerator();
            if (enumer.MoveNext())
            {
                do
                {
                    var newIdsCache = enumer.Current;
                    if (newIdsCache == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    newIdsCache.Add(quantityIdData);
                } while (enumer.MoveNext());
            }
            // The returned data keeps its number and tag parameters but no Element.
            // getQuantityIdFromId then yields null for this number, and endRecordingNewIds skips
            // deleting an element, unless Element is set again elsewhere.
            quantityIdData.Element = null; // Release
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Reuses a cached tag of the element that is in use (new or existing, not an old one)
        /// when one is found; otherwise creates a tag bound to the segment curve resolved from the
        /// ring.
        /// </summary>
        public ResultStatus createQuantityId(Element owningElement, DrxGeRingSegment owningSegment, Element owningRoom, DrxGeRing ring, ref DrxQuantityIdData quantityIdData)
        {
            if (owningSegment == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (owningElement == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The segment is resolved to a concrete curve before the cache is touched. A null
            // curve rejects the call without creating anything.
            Curve actualCurve = getActualCurveFromRing(owningSegment, ring, owningElement, owningRoom);
            if (actualCurve == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Check first of all if not already created for current floor instance
            checkIdsCache();
            // mIdsCache stays null only when checkIdsCache failed before it could create the list.
            if (mIdsCache == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            // Only the first matching entry is used. A null or invalid entry is skipped even if it
            // belongs to the same owner.
            for (int i = 0, num = mIdsCache.Count; i < num; i++)
            {
                DrxQuantityIdData qidData = mIdsCache[i];
                if (qidData != null && qidData.IsValid)
                {
                    // Check area tag 
                    if (qidData.OwningElement.Id.Equals(owningElement.Id) && qidData.State != DrxIdTagState.kOld)
                    {
                        // kExisting stays kExisting. Only kNew is promoted, so a second request
                        // for the same owner returns the same data in state kExisting.
                        if (qidData.State == DrxIdTagState.kNew)
                        {
                            qidData.State = DrxIdTagState.kExisting;
                        }
                        // The reused tag is rebound to the curve resolved on this call, replacing
                        // any earlier segment.
                        qidData.OwningSegment = new DrxCurveCore(actualCurve);
                        quantityIdData = qidData;
                        return ResultStatus.kOk;
                    }
                }
            }

            // Here if no match found
            return createQuantityId(owningElement, owningRoom, actualCurve, ref quantityIdData);
        }
        /// <summary>
        /// Creates one tag with no segment and appends it to quantityIdDataArray, creating the
        /// array when null.
        /// </summary>
        public ResultStatus createQuantityId(Element owningElement, Element owningRoom, ref DrxArray quantityIdDataArray)
        {
            DrxQuantityIdData qidData = null;

            if (owningElement == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (quantityIdDataArray == null)
            {
                quantityIdDataArray = new DrxArray();
            }

            // Create new Ids
            ResultStatus status = createQuantityId(owningElement, owningRoom, null, ref qidData);
            // The inner overload always assigns qidData first, so a non-null object is appended
            // whatever status comes back. Callers must check the returned status to know whether
            // the appended entry was set up fully.
            quantityIdDataArray.add(qidData);

            return status;
        }
        /// <summary>
        /// Deletes the Family element behind the first annotation symbol type. The type list is
        /// refreshed from the project first only when it is empty.
        /// </summary>
        public ResultStatus unloadQuantityIdFamily()
        {
            if (mQuantityIdFamily.Types.Size == 0)
            {
                // Update from project
                mQuantityIdFamily.getFamilyTypes();
            }
            AnnotationSymbolType symbolType = mQuantityIdFamily.FirstAnnotationSymbolType;
            if (symbolType == null)
            {
                return ResultStatus.kInvalidInput;
            }
            Family family = symbolType.Family;
            if (family == null)
            {
                return ResultStatus.kInvalidInput;
            }
            DrxUtil.deleteElement(family, true);

            return ResultStatus.kOk;
        }
        /// <summary>
        /// Drops the cache so the next call rebuilds it from the project. Recording scopes are left
        /// as they are.
        /// </summary>
        public void resetIdsCache()
        {
            mIdsCache = null;
            mQuantityIdFamily.reset();
        }
        /// <summary>
        /// Flips the stored visibility and returns whatever setVisible reports.
        /// </summary>
        public ResultStatus toggleHide()
        {
            return setVisible(!mbIsVisible);
        }
        /// <summary>
        /// Opens a nested recording scope. Each call must be matched by one endRecordingNewIds,
        /// which closes the most recent scope.
        /// </summary>
        public ResultStatus startRecordingNewIds()
        {
            List<DrxQuantityIdData> cache = new List<DrxQuantityIdData>();
            mStackNewIdsCache.Add(cache);
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Closes the innermost scope. With bDeleteFromProject it also removes each tag recorded in
        /// that scope from the cache, from every outer scope, and from the project when it has an
        /// element. With no open scope it returns kInvalidInput and nothing is removed.
        /// </summary>
        public ResultStatus endRecordingNewIds([MarshalAs(UnmanagedType.U1)] bool bDeleteFromProject)
        {
            DrxQuantityIdData qid = null;

            // Note that we may have nested transactions.
            // That means we have an "old" ptr in stack containing all the nested 
            // new ids added afterward...
            // That said removal of an existing data from an old scope has to be updated into sub scopes
            List<DrxQuantityIdData> cache = null;
            if (mStackNewIdsCache.Count > 0)
            {
                cache = mStackNewIdsCache[mStackNewIdsCache.Count - 1];
            }
            if (cache == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // For example, with scopes [A, B] open, a tag created inside B is in both A and B.
            // Ending B with delete removes it from mIdsCache and from A. Ending B without delete
            // leaves it in A, so A can still delete it later.
            for (int i = 0, count = cache.Count; i < count; i++)
            {
                qid = cache[i];
                if (qid != null && bDeleteFromProject == true)
                {
                    mIdsCache.Remove(qid);

                    // Update new ids cache scope
                    // Avoid removing from oneself who called (mStackNewIdsCache.Count - 1) as a working referece...
                    for (int stackNum = 0, num = (mStackNewIdsCache.Count - 1); stackNum < num; stackNum++)
                    {
                        List<DrxQuantityIdData> stackNewIdsCache = mStackNewIdsCache[stackNum];
                        if (stackNewIdsCache == null)
                        {
                            // A null outer list aborts here, before the innermost scope is popped.
                            return ResultStatus.kInvalidInput;
                        }
                        stackNewIdsCache.Remove(qid);
                    }

                    if (qid.Element != null)
                    {
                        DrxUtil.deleteElement(qid.Element, true);
                    }
                }
            }

            // Remove latest pushed cache at the end
            if (mStackNewIdsCache.Count > 0)
            {
                // The scope is popped whether or not deletion was requested.
                mStackNewIdsCache.RemoveAt(mStackNewIdsCache.Count - 1);
            }

            return ResultStatus.kOk;
        }
        /// <summary>
        /// Linear search for the first valid cached tag with this number, returning its element
        /// (which may be null) or kNotFound. A cache load failure is returned as is.
        /// </summary>
        public ResultStatus getQuantityIdFromId(int id, ref Element qid)
        {
            qid = null;
            ResultStatus status = ResultStatus.kNotFound;
            ResultStatus cacheStatus = checkIdsCache();
            if (cacheStatus != ResultStatus.kOk)
            {
                return cacheStatus;
            }

            for (int i = 0, num = mIdsCache.Count; i < num; i++)
            {
                if (mIdsCache[i].IsValid && (mIdsCache[i].Id == id))
                {
                    qid = mIdsCache[i].Element;
                    status = ResultStatus.kOk;
                    break;
                }
            }
            return status;
        }
        /// <summary>
        /// Same search as getQuantityIdFromId, but returns the cached data object itself rather
        /// than a copy, so changes to it affect the cache.
        /// </summary>
        public ResultStatus getQuantityIdDataFromId(int id, ref DrxQuantityIdData qidData)
        {
            qidData = null;
            ResultStatus status = ResultStatus.kNotFound;
            ResultStatus cacheStatus = checkIdsCache();
            if (cacheStatus != ResultStatus.kOk)
            {
                return cacheStatus;
            }

            for (int i = 0, num = mIdsCache.Count; i < num; i++)
            {
                if (mIdsCache[i].IsValid && (mIdsCache[i].Id == id))
                {
                    qidData = mIdsCache[i];
                    status = ResultStatus.kOk;
                    break;
                }
            }
            return status;
        }
        /// <summary>
        /// Pushes cached tag data to the project for the numbers listed, or for every entry when
        /// qidsToFlush is null. For an invalid entry the tag element is deleted but the entry stays
        /// in the cache.
        /// </summary>
        public ResultStatus flushTagData(List<int> qidsToFlush)
        {
            ResultStatus status = ResultStatus.kOk;
            checkIdsCache();
            if (mIdsCache == null)
            {
                return ResultStatus.kInvalidInput;
            }

            for (int i = 0, num = mIdsCache.Count; i < num; i++)
            {
                DrxQuantityIdData qid = mIdsCache[i];
                if (qid != null)
                {
                    if (qidsToFlush != null)
                    {
                        if (!qidsToFlush.Contains(mIdsCache[i].Id))
                        {
                            continue;
                        }
                    }
                    if (qid.IsValid == false)
                    {
                        if (qid.Element != null)
                        {
                            DrxUtil.deleteElement(qid.Element, true);
                        }
                    }
                    else
                    {
                        // The returned status is the result of the last flushData call, or kOk if
                        // none ran, so an earlier failure can be masked by a later success.
                        status = qid.flushData();
                        if (status == ResultStatus.kRemoved)
                        {
                            // Tag element has been removed from project
                            // Remove also this tagging element data
                            mIdsCache.RemoveAt(i);
                            // Steps back so the element that moved into slot i is not skipped. For
                            // example, with entries [a, b, c], removing b at i = 1 leaves [a, c],
                            // i becomes 0, and the next pass reads c at index 1 with num now 2.
                            i--;
                            num = mIdsCache.Count;
                        }
                    }
                }
            }

            // Don't know why but that feels necessary at this place in order to
            // get the tag parameters updated.
            DrxContext.currentContext().document().Regenerate();
            return status;
        }
        public ResultStatus flushTagData()
        {
            return flushTagData(null);
        }
        /// <summary>
        /// Sets tagState on each valid cached tag whose number is listed. Numbers with no match are
        /// skipped silently, and the method returns kOk once the cache is loaded.
        /// </summary>
        public ResultStatus setQidTagState(List<int> qidNumbers, DrxIdTagState tagState)
        {
            DrxQuantityIdData qidData = null;

            ResultStatus status = checkIdsCache();
            if (status != ResultStatus.kOk)
            {
                return status;
            }

            foreach (int number in qidNumbers)
            {
                int i = 0;
                for (int num = mIdsCache.Count; i < num; i++)
                {
                    qidData = mIdsCache[i];
                    if (qidData != null && qidData.IsValid)
                    {
                        if (qidData.Id == number)
                        {
                            break;
                        }
                    }
                }

                // i equal to the count means the scan ran to the end with no match. qidData then
                // still holds the last entry scanned, so the index test is the one that decides.
                if ((qidData != null) && (i != mIdsCache.Count))
                {
                    qidData.State = tagState;
                }
            }

            return ResultStatus.kOk;
        }
        /// <summary>
        /// Reconciles one tag number per selected element. Known numbers become kExisting; unknown
        /// positions either get new tags or are dropped, depending on how many known numbers cover
        /// elementCount.
        /// </summary>
        public ResultStatus updateQidsForManualAreas(List<int> qidNumbers, Element element, int elementCount, Element room)
        {
            using (DrxIntSortedArray qidsToAdd = new DrxIntSortedArray())
            {
                int numField = 0;

                ResultStatus status = checkIdsCache();
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
                DrxQuantityIdData qidData = null;

                // qidNumbers has same capacity size of elements selected.
                // for each QID entry that already exists, set its tag state to existing, else
                // add it to the array of qids that need to be added
                for (int num = 0, count = qidNumbers.Count; num < count; num++)
                {
                    int qidnumber = qidNumbers[num];
                    int i = 0;
                    for (int cacheCount = mIdsCache.Count; i < cacheCount; i++)
                    {
                        qidData = mIdsCache[i];
                        if (qidData != null && qidData.IsValid && qidData.Id == qidnumber)
                        {
                            break;
                        }
                    }

                    // As in setQidTagState, a match is shown by i stopping short of the cache
                    // count.
                    if (qidData != null && i != mIdsCache.Count)
                    {
                        // qid already exists
                        qidData.State = DrxIdTagState.kExisting;
                        numField++;
                    }
                    else
                    {
                        // qid does not exist and needs to be created
                        qidsToAdd.addSorted(num);
                    }
                }

                // qidsToAdd at this point should have the indexes of QIDs that
                // need to be added.

                // all the selected elements already have qid's,
                // so leave now
                if (qidsToAdd.Count <= 0)
                {
                    // Nothing is missing, so status is the kOk from loading the cache.
                    return status;
                }

                // create new qid tags
                int baseindex = 0;
                int addCount = qidsToAdd.Count;
                // Fewer known tags than elements means every missing position gets a newly created
                // tag with no segment. For example, [3, 9, 4] with 9 unknown, elementCount 3 and
                // cached ids 1 to 4 becomes [3, 5, 4].
                if (numField < elementCount)
                {
                    if (addCount <= 0)
                    {
                        return status;
                    }

                    int j = baseindex;
                    while (j < addCount)
                    {
                        int position = qidsToAdd[j];
                        qidData = null;
                        status = createQuantityId(element, room, null, ref qidData);
                        // qidData is always non-null after the call, so its Id is written even
                        // when creation failed. The method returns only the status of the last
                        // creation.
                        qidNumbers[position] = qidData.Id;
                        j++;
                    }
                    return status;
                }

                // a QID for the room already exists, so we probably want 
                // to dupe it for the extra rooms instead of making new ones.
                // remove the extra tags
                for (int k = addCount - 1; k >= 0; k--)
                {
                    // Removal runs from the highest position down so earlier positions keep their
                    // indices. For example, [3, 9, 4] with 9 unknown and elementCount 2 becomes
                    // [3, 4].
                    int qidDataToRemove = (int)qidsToAdd[k];
                    qidNumbers.RemoveAt(qidDataToRemove);
                }
                return status;
            }
        }

        public DrxFamily QuantityIdFamily
        {
            get { return mQuantityIdFamily; }
        }
        /// <summary>
        /// The innermost recording scope's list, or null when no scope is open. It is the live
        /// list, so tags created later keep appearing in it.
        /// </summary>
        public List<DrxQuantityIdData> NewIds
        {
            get
            {
                // Last pushed
                List<DrxQuantityIdData> newIds = null;
                if (mStackNewIdsCache.Count > 0)
                {
                    newIds = mStackNewIdsCache[mStackNewIdsCache.Count - 1];
                }
                return newIds;
            }
        }
        /// <summary>
        /// Gives qidData the smallest positive number not already used by a cache entry. Every
        /// entry's number counts as taken, whatever its validity or state.
        /// </summary>
        private ResultStatus getNextAvailableQuantityId(DrxQuantityIdData qidData)
        {
            if (qidData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            checkIdsCache();
            if (mIdsCache == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Extract all qid
            ArrayList iDs = new ArrayList();
            foreach (DrxQuantityIdData tmpqidData in mIdsCache)
            {
                if (!iDs.Contains(tmpqidData.Id))
                {
                    iDs.Add(tmpqidData.Id);
                }
            }
            // Sort list of Ids
            iDs.Sort();

            // Get next available one
            int nextid = 1;
            if (iDs.Count > 0)
            {
                if (1 <= iDs.Count)
                {
                    // The sorted distinct numbers are walked while position k holds k + 1. With
                    // [1, 2, 4] the walk stops at 3. With [1, 2, 3] it passes the end and returns
                    // 4. With [2, 5] it stops at once and returns 1.
                    while ((int)iDs[nextid - 1] == nextid)
                    {
                        nextid++;
                        if (nextid > iDs.Count)
                        {
                            break;
                        }
                    }
                }
            }
            qidData.Id = nextid;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Builds mIdsCache from the family's instances in the project, but only when it is null.
        /// Once the list exists, later calls return kOk without rescanning, even if the first scan
        /// stopped early.
        /// </summary>
        private ResultStatus checkIdsCache()
        {
            ResultStatus status = ResultStatus.kOk;
            ElementArray tagElemList = null;

            // Check elements
            if (mIdsCache == null)
            {
                // A missing resource manager returns before the list is created, so the next call
                // tries the whole load again.
                DrxResourceManager rm = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
                if (rm == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // The list is assigned before the scan, so a failure below leaves a non-null,
                // possibly partial cache that later calls treat as loaded.
                mIdsCache = new List<DrxQuantityIdData>();
                // Make sure we iterate through all elements in project (we use chance at program's start to check
                // whether any id has been removed breaking up sequence of current ones...)
                using (tagElemList = new ElementArray())
                {
                    status = mQuantityIdFamily.getAllElementsInProject(tagElemList);
                    if (status != ResultStatus.kOk)
                    {
                        return status;
                    }

                    ElementArrayIterator it = tagElemList.ForwardIterator();
                    if (it.MoveNext())
                    {
                        do
                        {
                            DrxQuantityIdData qidData = new DrxQuantityIdData();
                            // continue inside this do-while jumps to the it.MoveNext() condition,
                            // so skipped or deleted tags do not end the loop.
                            AnnotationSymbol tagElem = (AnnotationSymbol)it.Current;
                            using (DrxPersistencyContext persCxt = new DrxPersistencyContext(PersistencyType.kElementParameters))
                            {
                                if (tagElem == null)
                                {
                                    continue;
                                }
                                persCxt.Element = tagElem;
                                status = qidData.getParameters(persCxt);
                                // Invalid tags are deleted from the project and never cached.
                                if (qidData.IsValid == false)
                                {
                                    // Remove id Tag element
                                    DrxUtil.deleteElement(tagElem, true);
                                    continue;
                                }

                                // Last chance to update id number if necessary
                                if (status == ResultStatus.kNotFound)
                                {
                                    // A kNotFound read writes the data's Id back to the element
                                    // under the parameter name taken from the project resource
                                    // strings.
                                    status = DrxParametersManager.instance().setParameter(tagElem, rm.getString("ParamQuantityID"), qidData.Id);
                                }
                                // Cache element
                                // And cleanup parameters and update from file if still valid data
                                if (status != ResultStatus.kOk)
                                {
                                    // Any status other than kOk stops the scan and is returned,
                                    // leaving the cache holding only the tags read so far.
                                    break;
                                }
                                mIdsCache.Add(qidData);
                            }
                        } while (it.MoveNext());
                    }
                }
            }
            return status;
        }

        public void EmptyHandler()
        {
        }

        /// <summary>
        /// Only an explicit dispose releases the family; with disposing false nothing is freed. The
        /// attribute lets this method catch corrupted-state exceptions on the .NET Framework.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                mQuantityIdFamily.Dispose();
            }
        }

        /// <summary>
        /// Standard dispose pattern: releases the family, then tells the garbage collector that
        /// finalization is not needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
#pragma warning restore 0108
