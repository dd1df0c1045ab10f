/*
 * Holds the working state of one calculation: element ids sorted into 27 category arrays, two
 * caches of per-element data, a list of level data, a category assignment map keyed by category
 * and family name, and a few scratch values. addElementToCalculation routes each id into its
 * category array, and resolves the category from the element when none is given. The cache getters
 * look entries up by element id and, for the wall/door/window/opening kinds, create and store a
 * missing entry on first request. reset returns every collection to its empty starting state
 * before a new run, and Dispose releases the owned arrays, maps and caches.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
namespace Jalranix.BrxData
{
    public class BrxBuildingBookCalculationContextData : System.IDisposable
    {
        /// <summary>
        /// Calculation type in effect for the current run; reset sets it to null, and other code
        /// reaches it only through CurrentCalculationType.
        /// </summary>
        protected BrxBuildingBookCalculationTypeData mCurrentCalculationType;

        #region Calculation ids
        /// <summary>
        /// Each id array is created once and never replaced, so the references handed out by the
        /// properties below stay valid across reset, which clears them in place.
        /// </summary>
        protected readonly BrxElementIdArray mWallIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mStackedWallIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mCurtainWallIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mCurtainSystemIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mCurtainPanelIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mMultiElementPartIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mWindowIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mDoorIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mOpeningIds = new BrxElementIdArray();
        /// <summary>
        /// No branch of addElementToCalculation adds to this array or to mIsolatedFoundationIds.
        /// </summary>
        protected readonly BrxElementIdArray mWDOHosts = new BrxElementIdArray();
        protected readonly BrxElementIdArray mCurtainMullionIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mFloorIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mFoundationSlabIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mIsolatedFoundationIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mColumnIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mStructuralColumnIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mStructuralFramingIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mTrussIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mBeamSystemIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mBasicCeilingIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mCompoundCeilingIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mBasicRoofIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mGlazingRoofIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mRoofSoffitIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mStairIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mRampIds = new BrxElementIdArray();
        protected readonly BrxElementIdArray mRailingIds = new BrxElementIdArray();
        #endregion // Calculation ids

        #region Cache data
        /// <summary>
        /// Element data cache map.
        /// </summary>
        protected readonly BrxArray mCacheElementData = new BrxArray(); // BrxCacheElementData

        /// <summary>
        /// Element data related to walls, doors, windows and openings.
        /// </summary>
        protected readonly BrxArray mWDOCacheElementData = new BrxArray(); // BrxCacheWDOElementData

        /// <summary>
        /// A list with levels data.
        /// </summary>
        protected readonly List<BrxCacheLevelData> mCacheLevelData = new List<BrxCacheLevelData>();
        #endregion // Cache data

        #region Other data
        /// <summary>
        /// Calculation type from a previous run, kept apart from mCurrentCalculationType; reset
        /// sets it to null.
        /// </summary>
        protected BrxBuildingBookCalculationTypeData mOldCalculationType;
        /// <summary>
        /// A new instance starts with this list empty; reset refills it with 31 zeros, so code that
        /// indexes it needs reset to have run first.
        /// </summary>
        protected readonly BrxIntArray mInvalidElements = new BrxIntArray();
        /// <summary>
        /// getCategoryAssignment reads it with the category cast to int and a family name as keys;
        /// reset empties it.
        /// </summary>
        protected readonly BrxIntInfoSortedArray mCategoryAssignmentMap = new BrxIntInfoSortedArray();
        protected readonly BrxElementIdToElementIdArrayMap mElementHostIdToSubComponentIdsMap = new BrxElementIdToElementIdArrayMap(); // the subcomponents of a host element
        /// <summary>
        /// Null on a new instance and after reset; only the property setter gives it a value, so
        /// readers must handle null.
        /// </summary>
        protected BrxIntInfoSortedArray mPropertyValueBackupArray;
        /// <summary>
        /// Selects which store a cache call uses: kElement goes to mCacheElementData, while the
        /// four WDO kinds all share mWDOCacheElementData and differ only in which entry type
        /// getElementCacheData creates when the id is missing.
        /// </summary>
        public enum ECacheDataType
        {
            kElement = 0,
            kWDOElement,                    // For elements related to walls, doors, windows and openings.
            kWDOWindowDoorOpening,
            kWDOShaftOpening,
            kWDOHost
        }
        #endregion // Other data

        /// <summary>
        /// Stores an already built entry in the store chosen by cacheDataType and returns that
        /// store's own status. A null entry yields kNullReference and an entry whose ElementId is
        /// null yields kInvalidInput, both without touching either store. An integer cast to
        /// ECacheDataType outside the five members matches no branch, so nothing is stored and kOk
        /// is returned.
        /// </summary>
        public ResultStatus addElementCacheData(BrxCacheElementData cacheElementData, ECacheDataType cacheDataType)
        {
            ResultStatus res = ResultStatus.kOk;

            if (cacheElementData == null)
                return ResultStatus.kNullReference;

            if (cacheElementData.ElementId.isNull())
                return ResultStatus.kInvalidInput;

            if (cacheDataType == ECacheDataType.kElement)
            {
                res = mCacheElementData.add(cacheElementData);
            }
            else if ((cacheDataType == ECacheDataType.kWDOElement) ||
                     (cacheDataType == ECacheDataType.kWDOWindowDoorOpening) ||
                     (cacheDataType == ECacheDataType.kWDOShaftOpening) ||
                     (cacheDataType == ECacheDataType.kWDOHost))
            {
                res = mWDOCacheElementData.add(cacheElementData);
            }

            return res;
        }

        /// <summary>
        /// Looks an entry up by element id. For kElement the lookup result is returned as is, null
        /// when absent, and elemId is not checked for null. For the WDO kinds a null id returns
        /// null, and a missing entry is created, given the id and added, so later calls with the
        /// same id return that same object. The lookup does not check the stored kind: an entry
        /// created as kWDOElement comes back unchanged when asked for as kWDOHost, and the typed
        /// wrappers below then get null from their as casts.
        /// </summary>
        public BrxCacheElementData getElementCacheData(Autodesk.Revit.DB.ElementId elemId, ECacheDataType cacheDataType)
        {
            BrxCacheElementData res = null;

            if (cacheDataType == ECacheDataType.kElement)
            {
                res = mCacheElementData.get(elemId) as BrxCacheElementData;
            }
            else if ((cacheDataType == ECacheDataType.kWDOElement) ||
                    (cacheDataType == ECacheDataType.kWDOWindowDoorOpening) ||
                    (cacheDataType == ECacheDataType.kWDOShaftOpening) ||
                    (cacheDataType == ECacheDataType.kWDOHost))
            {
                if (elemId == null)
                    return null;

                BrxCacheWDOElementData cacheWDOData = mWDOCacheElementData.get(elemId) as BrxCacheWDOElementData;
                if (cacheWDOData == null)
                {
                    // The subtype chosen here is fixed for the life of the entry; for example, a
                    // first request with kWDOShaftOpening stores a BrxCacheWDOShaftOpeningData,
                    // and kWDOElement falls through to the plain BrxCacheWDOElementData.
                    if (cacheDataType == ECacheDataType.kWDOWindowDoorOpening)
                    {
                        cacheWDOData = new BrxCacheWDOWindowDoorOpeningData();
                    }
                    else if (cacheDataType == ECacheDataType.kWDOHost)
                    {
                        cacheWDOData = new BrxCacheWDOHostData();
                    }
                    else if (cacheDataType == ECacheDataType.kWDOShaftOpening)
                    {
                        cacheWDOData = new BrxCacheWDOShaftOpeningData();
                    }
                    else
                    {
                        cacheWDOData = new BrxCacheWDOElementData();
                    }

                    if (cacheWDOData == null)
                        return null;

                    // The id is set before the add so that later lookups by this id find the
                    // entry.
                    cacheWDOData.ElementId.setElement(elemId);
                    // Only host entries have getBody called before being stored; the other kinds
                    // are stored as soon as their id is set.
                    if (cacheDataType == ECacheDataType.kWDOHost)
                    {
                        cacheWDOData.getBody();
                    }

                    // Adding before returning makes the created entry the one every later lookup
                    // of this id finds.
                    mWDOCacheElementData.add(cacheWDOData);
                }

                res = cacheWDOData;
            }

            return res;
        }

        /// <summary>
        /// Removes one id from the chosen store. Any of the four WDO kinds removes from the shared
        /// WDO store, whatever kind the entry was created as.
        /// </summary>
        public void deleteElementCacheData(Autodesk.Revit.DB.ElementId elemId, ECacheDataType cacheDataType)
        {
            if (cacheDataType == ECacheDataType.kElement)
            {
                mCacheElementData.remove(elemId);
            }
            else if ((cacheDataType == ECacheDataType.kWDOElement) ||
                    (cacheDataType == ECacheDataType.kWDOWindowDoorOpening) ||
                    (cacheDataType == ECacheDataType.kWDOShaftOpening) ||
                    (cacheDataType == ECacheDataType.kWDOHost))
            {
                mWDOCacheElementData.remove(elemId);
            }
        }

        /// <summary>
        /// Empties a whole store; passing any WDO kind, for example kWDOHost, also clears shaft
        /// opening, window/door/opening and plain WDO entries, since they all share
        /// mWDOCacheElementData.
        /// </summary>
        public void clearElementCacheData(ECacheDataType cacheDataType)
        {
            if (cacheDataType == ECacheDataType.kElement)
            {
                mCacheElementData.removeAll();
            }
            else if ((cacheDataType == ECacheDataType.kWDOElement) ||
                    (cacheDataType == ECacheDataType.kWDOWindowDoorOpening) ||
                    (cacheDataType == ECacheDataType.kWDOShaftOpening) ||
                    (cacheDataType == ECacheDataType.kWDOHost))
            {
                mWDOCacheElementData.removeAll();
            }
        }

  
        /// <summary>
        /// Finds or creates the entry for an element together with its host; both must be non-null
        /// or null is returned. A search object carrying both is built and used as the lookup key.
        /// If nothing matches, that same search object is added to the WDO store and returned, so
        /// the first call creates the entry and later matching calls return it. Unlike the
        /// one-argument overload, this does not go through getElementCacheData.
        /// </summary>
        public BrxCacheWDOWindowDoorOpeningData getWDOWindowDoorOpeningCacheData(Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.Element hostElem)
        {
            if (elem == null)
                return null;

            if (hostElem == null)
                return null;

            // Note: it is considered that each window and door is sub-component of
            // one host element (wall and etc.).
            BrxCacheWDOWindowDoorOpeningData searchCacheWDOData = new BrxCacheWDOWindowDoorOpeningData();
            if (searchCacheWDOData == null)
                return null;

            searchCacheWDOData.ElementId.setElement(elem);
            searchCacheWDOData.Host.setElement(hostElem);

            // The search object, not a bare id, is passed as the key, which is why both ElementId
            // and Host are set before the lookup.
            BrxCacheWDOWindowDoorOpeningData cacheWDOData = mWDOCacheElementData.get(searchCacheWDOData) as BrxCacheWDOWindowDoorOpeningData;
            if (cacheWDOData == null)
            {
                mWDOCacheElementData.add(searchCacheWDOData);
                cacheWDOData = searchCacheWDOData;
            }

            return cacheWDOData;
        }

        /// <summary>
        /// Typed shortcut over getElementCacheData with kWDOWindowDoorOpening; because that call
        /// creates missing entries, null comes back only for a null element or when the id is
        /// already cached as an entry that is not a BrxCacheWDOWindowDoorOpeningData.
        /// </summary>
        public BrxCacheWDOWindowDoorOpeningData getWDOWindowDoorOpeningCacheData(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
                return null;

            BrxCacheWDOWindowDoorOpeningData cacheWDOData = getElementCacheData(elem.Id, ECacheDataType.kWDOWindowDoorOpening) as BrxCacheWDOWindowDoorOpeningData;
            if (cacheWDOData == null)
                return null;

            return cacheWDOData;
        }

        /// <summary>
        /// Same pattern for shaft openings: the entry is created on first request, and null is
        /// returned for a null element or for an existing entry of another type under the same id.
        /// </summary>
        public BrxCacheWDOShaftOpeningData getWDOShaftOpeningCacheData(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
                return null;

            BrxCacheWDOShaftOpeningData cacheData = getElementCacheData(elem.Id, ECacheDataType.kWDOShaftOpening) as BrxCacheWDOShaftOpeningData;
            if (cacheData == null)
                return null;

            return cacheData;
        }

        /// <summary>
        /// Same pattern for hosts; a newly created host entry has already had getBody called inside
        /// getElementCacheData.
        /// </summary>
        public BrxCacheWDOHostData getWDOHostCacheData(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
                return null;

            BrxCacheWDOHostData cacheData = getElementCacheData(elem.Id, ECacheDataType.kWDOHost) as BrxCacheWDOHostData;
            if (cacheData == null)
                return null;

            return cacheData;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers fill it directly and reset empties
        /// it for everyone holding it.
        /// </summary>
        public List<BrxCacheLevelData> getLevelsCacheData()
        {
            return mCacheLevelData;
        }

        /// <summary>
        /// Brings the context back to its starting state between runs. All 27 id arrays, both
        /// caches, the level list, the host-to-subcomponent map and the category map are emptied,
        /// and both calculation types and the property backup are set to null.
        /// </summary>
        public void reset()
        {
            mCurrentCalculationType = null;
            mWallIds.clear();
            mStackedWallIds.clear();
            mCurtainWallIds.clear();
            mMultiElementPartIds.clear();
            mWindowIds.clear();
            mDoorIds.clear();
            mOpeningIds.clear();
            mWDOHosts.clear();

            mCacheElementData.removeAll();
            mWDOCacheElementData.removeAll();

            mCurtainMullionIds.clear();
            mCurtainSystemIds.clear();
            mCurtainPanelIds.clear();
            mFloorIds.clear();
            mFoundationSlabIds.clear();
            mIsolatedFoundationIds.clear();
            mColumnIds.clear();
            mStructuralColumnIds.clear();
            mStructuralFramingIds.clear();
            mTrussIds.clear();
            mBeamSystemIds.clear();
            mBasicCeilingIds.clear();
            mCompoundCeilingIds.clear();
            mBasicRoofIds.clear();
            mGlazingRoofIds.clear();
            mRoofSoffitIds.clear();
            mStairIds.clear();
            mRampIds.clear();
            mRailingIds.clear();

            mCacheLevelData.Clear();

            mOldCalculationType = null;

            mInvalidElements.Clear();
            // The do-while body runs before the test, so starting at 31 it runs 31 times: count
            // goes 31, 30, and so on down to 1, then stops when it reaches 0.
            int count = 31;
            do
            {
                mInvalidElements.Add(0);
                count--;
            } while (count > 0);

            mCategoryAssignmentMap.reset();

            mPropertyValueBackupArray = null;

            mElementHostIdToSubComponentIdsMap.clear();
        }

        /// <summary>
        /// Routes an id into the array for its category and returns kOk for any non-null id. With
        /// kNone, the category is taken from the element that the manager resolves from the id. A
        /// category with no branch, including kNone coming back from that lookup, is dropped
        /// without error and still returns kOk. Repeated ids are passed straight to the array's
        /// add.
        /// </summary>
        public ResultStatus addElementToCalculation(Autodesk.Revit.DB.ElementId elemId, EElementCategory elemCategory)
        {
            if (elemId == null)
                return ResultStatus.kNullReference;

            if (elemCategory == EElementCategory.kNone)
            {
                elemCategory = BrxBuildingBookManager.getElementCategory(BrxElementId.getElement(elemId));
            }

            if (elemCategory == EElementCategory.kStackedWalls)
            {
                mStackedWallIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kCurtainWalls)
            {
                mCurtainWallIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kFirst)
            {
                mWallIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kMultiElementParts)
            {
                mMultiElementPartIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kWindows)
            {
                mWindowIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kDoors)
            {
                mDoorIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kOpenings)
            {
                mOpeningIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kCurtainMullions)
            {
                mCurtainMullionIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kCurtainSystems)
            {
                mCurtainSystemIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kCurtainPanels)
            {
                mCurtainPanelIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kFloors)
            {
                mFloorIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kFoundationSlabs)
            {
                mFoundationSlabIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kColumns)
            {
                mColumnIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kStructuralColumns)
            {
                mStructuralColumnIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kStructuralFramings)
            {
                mStructuralFramingIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kTrusses)
            {
                mTrussIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kBeamSystems)
            {
                mBeamSystemIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kCeilingsBasic)
            {
                mBasicCeilingIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kCeilingsCompound)
            {
                mCompoundCeilingIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kRoofsBasic)
            {
                mBasicRoofIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kRoofsGlazing)
            {
                mGlazingRoofIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kRoofsSoffit)
            {
                mRoofSoffitIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kStairs)
            {
                mStairIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kRamps)
            {
                mRampIds.add(elemId);
            }
            else if (elemCategory == EElementCategory.kRailings)
            {
                mRailingIds.add(elemId);
            }

            return ResultStatus.kOk;
        }

        #region Category Assignment Helpers
        /// <summary>
        /// Returns the assignment stored for a category and family name, and defaults to
        /// kProhibited. The stored value counts only if its runtime type is exactly int; a value
        /// boxed as an enum has a different runtime type and also yields kProhibited. For example,
        /// a family whose name has no entry under the given category gets kProhibited.
        /// </summary>
        public ECategoryAssignment getCategoryAssignment(ECategoryAssignment elemCategory, Autodesk.Revit.DB.Family elemFamily)
        {
            ECategoryAssignment res = ECategoryAssignment.kProhibited;

            if (elemFamily == null)
                return ECategoryAssignment.kProhibited;

            object data = mCategoryAssignmentMap.getAt_StringArray((int)elemCategory, elemFamily.Name);
            if ((data != null) && (data.GetType() == typeof(int)))
            {
                res = (ECategoryAssignment)((int)data);
            }

            return res;
        }

        /// <summary>
        /// Resolves an element to its family through FamilyInstance, Symbol and Family, then does
        /// the same lookup as the family overload. Any element that is not a FamilyInstance, or
        /// whose symbol or family is null, gets kProhibited without a lookup.
        /// </summary>
        public ECategoryAssignment getCategoryAssignment(ECategoryAssignment elemCategory, Autodesk.Revit.DB.Element elem)
        {
            ECategoryAssignment res = ECategoryAssignment.kProhibited;

            if (elem == null)
                return ECategoryAssignment.kProhibited;

            Autodesk.Revit.DB.FamilyInstance famElements = elem as Autodesk.Revit.DB.FamilyInstance;
            if (famElements == null)
                return ECategoryAssignment.kProhibited;

            Autodesk.Revit.DB.FamilySymbol elemSymbol = famElements.Symbol;
            if (elemSymbol == null)
                return ECategoryAssignment.kProhibited;

            Autodesk.Revit.DB.Family elemFamily = elemSymbol.Family;
            if (elemFamily == null)
                return ECategoryAssignment.kProhibited;

            object data = mCategoryAssignmentMap.getAt_StringArray((int)elemCategory, elemFamily.Name);
            if ((data != null) && (data.GetType() == typeof(int)))
            {
                res = (ECategoryAssignment)((int)data);
            }

            return res;
        }
        #endregion // Category Assignment Helpers

        /// <summary>
        /// Logs one line per id array in the form "- Wall ids: 3", using each array's Size; the
        /// stair, ramp, railing and isolated foundation arrays are not among them.
        /// </summary>
        public void dbgMessage()
        {
            const string str = "- {0} ids: {1}";

            BrxUtil.dbgMessage(string.Format(str, "Wall", mWallIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "StackedWall", mStackedWallIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "CurtainWall", mCurtainWallIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "MultiElementPart", mMultiElementPartIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "Window", mWindowIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "Door", mDoorIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "Opening", mOpeningIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "WDOHosts", mWDOHosts.Size));
            BrxUtil.dbgMessage(string.Format(str, "CurtainMullion", mCurtainMullionIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "CurtainSystem", mCurtainSystemIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "CurtainPanel", mCurtainPanelIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "Floor", mFloorIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "Slab", mFoundationSlabIds.Size));

            BrxUtil.dbgMessage(string.Format(str, "Column", mColumnIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "StructuralColumn", mStructuralColumnIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "StructuralFraming", mStructuralFramingIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "Truss", mTrussIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "BeamSystem", mBeamSystemIds.Size));

            BrxUtil.dbgMessage(string.Format(str, "BasicCeiling", mBasicCeilingIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "CompoundCeiling", mCompoundCeilingIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "BasicRoof", mBasicRoofIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "GlazingRoof", mGlazingRoofIds.Size));
            BrxUtil.dbgMessage(string.Format(str, "RoofSoffit", mRoofSoffitIds.Size));
        }

        /// <summary>
        /// Plain get and set with no checks; null is allowed and is what reset leaves.
        /// </summary>
        public BrxBuildingBookCalculationTypeData CurrentCalculationType
        {
            get
            {
                return mCurrentCalculationType;
            }

            set
            {
                mCurrentCalculationType = value;
            }
        }

        #region Calculation ids
        /// <summary>
        /// Each property below returns the owned array itself, so whatever a caller adds or removes
        /// is what the calculation and reset see.
        /// </summary>
        public BrxElementIdArray WallIds
        {
            get
            { 
                return mWallIds;
            }
        }

        public BrxElementIdArray StackedWallIds
        {
            get
            {
                return mStackedWallIds;
            }
        }

        public BrxElementIdArray CurtainWallIds
        {
            get
            {
                return mCurtainWallIds;
            }
        }

        public BrxElementIdArray CurtainSystemIds
        {
            get
            {
                return mCurtainSystemIds;
            }
        }

        public BrxElementIdArray CurtainPanelIds
        {
            get
            {
                return mCurtainPanelIds;
            }
        }

        public BrxElementIdArray MultiElementPartIds
        {
            get
            {
                return mMultiElementPartIds;
            }
        }

        public BrxElementIdArray WindowIds
        {
            get
            {
                return mWindowIds;
            }
        }

        public BrxElementIdArray DoorIds
        {
            get
            {
                return mDoorIds;
            }
        }

        public BrxElementIdArray OpeningIds
        {
            get
            {
                return mOpeningIds;
            }
        }

        public BrxElementIdArray WDOHosts
        {
            get
            {
                return mWDOHosts;
            }
        }

        public BrxElementIdArray CurtainMullionIds
        {
            get
            {
                return mCurtainMullionIds;
            }
        }
        public BrxElementIdArray FloorIds
        {
            get
            {
                return mFloorIds;
            }
        }
        public BrxElementIdArray FoundationSlabIds
        {
            get
            {
                return mFoundationSlabIds;
            }
        }
        public BrxElementIdArray IsolatedFoundationIds
        {
            get
            {
                return mIsolatedFoundationIds;
            }
        }
        public BrxElementIdArray StructuralFramingIds
        {
            get
            {
                return mStructuralFramingIds;
            }
        }
        public BrxElementIdArray ColumnIds
        {
            get
            {
                return mColumnIds;
            }
        }
        public BrxElementIdArray StructuralColumnIds
        {
            get
            {
                return mStructuralColumnIds;
            }
        }
        public BrxElementIdArray BeamSystemIds
        {
            get
            {
                return mBeamSystemIds;
            }
        }
        public BrxElementIdArray TrussIds
        {
            get
            {
                return mTrussIds;
            }
        }
        public BrxElementIdArray BasicCeilingIds
        {
            get
            {
                return mBasicCeilingIds;
            }
        }
        public BrxElementIdArray CompoundCeilingIds
        {
            get
            {
                return mCompoundCeilingIds;
            }
        }
        public BrxElementIdArray BasicRoofIds
        {
            get
            {
                return mBasicRoofIds;
            }
        }
        public BrxElementIdArray GlazingRoofIds
        {
            get
            {
                return mGlazingRoofIds;
            }
        }
        public BrxElementIdArray RoofSoffitIds
        {
            get
            {
                return mRoofSoffitIds;
            }
        }

        public BrxElementIdArray StairIds
        {
            get
            {
                return mStairIds;
            }
        }

        public BrxElementIdArray RampIds
        {
            get
            {
                return mRampIds;
            }
        }

        public BrxElementIdArray RailingIds
        {
            get
            {
                return mRailingIds;
            }
        }
        #endregion // Calculation ids
        #region Other data

        /// <summary>
        /// Plain get and set like CurrentCalculationType; reset also sets this one to null.
        /// </summary>
        public BrxBuildingBookCalculationTypeData OldCalculationType
        {
            get
            {
                return mOldCalculationType;
            }

            set
            {
                mOldCalculationType = value;
            }
        }

        /// <summary>
        /// The list that reset fills with 31 zeros; it is empty on an instance that has never been
        /// reset.
        /// </summary>
        public BrxIntArray InvalidElements
        {
            get
            {
                return mInvalidElements;
            }
        }

        /// <summary>
        /// Returns the map that reset clears; it is created once and never replaced.
        /// </summary>
        public BrxElementIdToElementIdArrayMap ElementHostIdToSubComponentIdsMap
        {
            get
            {
                return mElementHostIdToSubComponentIdsMap;
            }
        }

        public BrxIntInfoSortedArray CategoryAssignmentMap
        {
            get
            {
                return mCategoryAssignmentMap;
            }
        }

        /// <summary>
        /// May be null, both before it is first set and after reset.
        /// </summary>
        public BrxIntInfoSortedArray PropertyValueBackupArray
        {
            get
            {
                return mPropertyValueBackupArray;
            }

            set
            {
                mPropertyValueBackupArray = value;
            }
        }
        #endregion // Other data

        /// <summary>
        /// Disposes the items one after another; each one is disposed even if a previous one fails.
        /// </summary>
        private static void disposeAll(System.IDisposable[] items, int index)
        {
            // Each call advances one index, so the recursion depth equals the array length, which
            // is 31 when called from Dispose(bool).
            if (index >= items.Length)
                return;

            try
            {
                items[index].Dispose();
            }
            finally
            {
                // Disposing the next item inside finally means a throw from one item does not skip
                // the rest. If several items throw, each later exception replaces the earlier one
                // as it leaves a finally block, so the caller sees the last failure; for example,
                // with items 2 and 5 failing, the exception from item 5 propagates.
                disposeAll(items, index + 1);
            }
        }

        /// <summary>
        /// With disposing true, disposes the two maps, both caches and all 27 id arrays, in reverse
        /// of their declaration order; with false it does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                System.IDisposable[] members = new System.IDisposable[]
                {
                    mElementHostIdToSubComponentIdsMap,
                    mCategoryAssignmentMap,
                    mWDOCacheElementData,
                    mCacheElementData,
                    mRailingIds,
                    mRampIds,
                    mStairIds,
                    mRoofSoffitIds,
                    mGlazingRoofIds,
                    mBasicRoofIds,
                    mCompoundCeilingIds,
                    mBasicCeilingIds,
                    mBeamSystemIds,
                    mTrussIds,
                    mStructuralFramingIds,
                    mStructuralColumnIds,
                    mColumnIds,
                    mIsolatedFoundationIds,
                    mFoundationSlabIds,
                    mFloorIds,
                    mCurtainMullionIds,
                    mWDOHosts,
                    mOpeningIds,
                    mDoorIds,
                    mWindowIds,
                    mMultiElementPartIds,
                    mCurtainPanelIds,
                    mCurtainSystemIds,
                    mCurtainWallIds,
                    mStackedWallIds,
                    mWallIds
                };

                disposeAll(members, 0);
            }
        }
        /// <summary>
        /// Public entry point: disposes with disposing set to true, then tells the GC not to run a
        /// finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
