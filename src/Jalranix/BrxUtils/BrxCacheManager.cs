/*
 * Caches elements of the current Revit document and answers lookups by id, category, class, level,
 * family, sweep host, stacked wall and curtain panel, and also keeps a static table of default
 * data per data type. One shared instance comes from instance(). Level lookups and getElementById
 * build the level maps on first use through initElementCache, guarded by mbIsCacheInitialized; on
 * a cache miss, id lookups fall back to BrxElementId.getElement. onEvent calls reset on every
 * document change, which empties or nulls the cached maps so each is built again when next asked
 * for. insertElementToElementArray and removeElementFromElementArray keep the id map and the
 * grouping maps (type GUID, level, family, category) in step, and the static collector helpers
 * work without any instance state.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.BrxUtils
{
    public partial class BrxCacheManager : BrxIEvents, IDisposable
    {
        /// <summary>
        /// Each value is an index into mElementArrayMaps, and kSize (5) is the number of groupings,
        /// which matches the constructor's loop bound of 5.
        /// </summary>
        public enum EType
        {
            kByType = 0,
            kByCategoryElements = 1,
            kByCategoryElementTypes = 2,
            kByLevel = 3,
            kByFamily = 4,
            kSize = 5,
        };

        /// <summary>
        /// Creates every readonly map and gives mElementArrayMaps one slot per EType. The level,
        /// sweep, stacked-wall, curtain and elevation caches stay null until their builders run.
        /// </summary>
        public BrxCacheManager()
        {
            mUniqueIdToElement = new BrxMap();
            mCategoryIds = new BrxMap();

            mElementIdToElementMap = new BrxMap();
            mFamilyNameToElementMap = new BrxMap();
            mElementReferencesMap = new BrxMap();
            // Placeholders go in first because List indexing needs existing entries; assigning
            // mElementArrayMaps[3] on an empty list would throw ArgumentOutOfRangeException.
            for (int i = 0; i < 5; i++)
            {
                mElementArrayMaps.Add(null);
            }

            mElementArrayMaps[(int)EType.kByType] = new BrxMap();
            mElementArrayMaps[(int)EType.kByCategoryElements] = new BrxMap();
            mElementArrayMaps[(int)EType.kByCategoryElementTypes] = new BrxMap();
            mElementArrayMaps[(int)EType.kByLevel] = new BrxMap();
            mElementArrayMaps[(int)EType.kByFamily] = new BrxMap();
            
            // The per-document data object is created once here and is not touched by reset, so it
            // keeps receiving forwarded events after the caches are cleared.
            mDocumentDataArray = new BrxDocumentMap();
        }

        /// <summary>
        /// On a document change the caches are cleared before the event is passed on. Every event,
        /// whatever its type, then goes to mDocumentDataArray. The method returns kOk in all cases,
        /// so a status from the forwarded call is not passed back to the dispatcher.
        /// </summary>
        public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
        {
            if (eventType == EventType.kDocumentChanged)
            {
                reset();
            }

            if (mDocumentDataArray != null)
            {
                mDocumentDataArray.onEvent(obj, args, eventType);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the protected mId field as this object's handler identity.
        /// </summary>
        public virtual Guid getEventHandlerId()
        {
            return mId;
        }

        /// <summary>
        /// Creates the shared manager on the first call and returns that same object on every later
        /// call. Dispose does not clear mpManager, so a disposed manager would still be returned
        /// here.
        /// </summary>
        public static BrxCacheManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new BrxCacheManager();
            }

            if (mpManager == null)
            {
                return null;
            }

            return mpManager;
        }
    
        // This function needs to be called if elements are
        // moved or deleted in the document.
        public void reset()
        {
            // The flag is cleared first, so the next getElementById, getElementsByLevel or
            // initElementCache call scans the document again. Maps built by lazy getters are set
            // to null rather than emptied, because getSweepRevealsForElement and
            // getLevelElevationArray rebuild only when their map is null. The readonly maps are
            // emptied in place. mCacheAlgorithmData, the static data-type table and mObjectTypes
            // are left untouched.
            mbIsCacheInitialized = false;
            mUniqueIdToElement.removeAll();
            mElementIdToElementMap.removeAll();
            mFamilyNameToElementMap.removeAll();
            mElementReferencesMap.removeAll();
            for (int i = 0; i < mElementArrayMaps.Count; i++)
            {
                if (mElementArrayMaps[i] != null)
                {
                    mElementArrayMaps[i].removeAll();
                }
            }
            mStackedWallToWallsMap = null;
            mWallToStackedWallMap = null;
            mWallToSweepRevealMap = null;
            mLevelElementsMap = null;
            mNoLevelElements = null;
            mCurtainPanelMap = null;
            // This list is readonly, so it is emptied in place instead of being set to null.
            mCurtainGridDataArray.Clear();
            mCurtainSystemToInsertIdsMap = null;
            mInvalidCurtainPanelIds = null;
            mCategoryIds.removeAll();
            mLevelElevationArray = null;
        }

    //##**************************************************************************
    //##**************************************************************************
    //
    //*                      BrxUniqueIdArray
        public BrxMap getUniqueIdToElementSortedArray()
        {
            // Returns the field itself, so callers see later additions, and reset empties the same
            // map they hold.
            return mUniqueIdToElement;
        }

    //##**************************************************************************
    //##**************************************************************************
    //
    //*                      BrxElementIdArray
        public Element getElementById(int id)
        {
            // An invalid id returns null before the cache is built, so a lookup that cannot
            // succeed never triggers the full document scan in initElementCache.
            if (id == ElementId.InvalidElementId.IntegerValue)
            {
                return null;
            }
            if (!mbIsCacheInitialized)
            {
                initElementCache();
            }
            // mElementIdToElementMap is filled by insertElementToElementArray. An element found
            // through the fallback below is not added to the map, so later misses for the same id
            // query the document again.
            Element element = mElementIdToElementMap.getValue(id) as Element;

            if (element == null)
            {
                // If cache not found, attempt to use Revit to get element
                element = BrxElementId.getElement(new ElementId(id));

                if (element == null)
                {
                    return null;
                }
            }
            return element;
        }

        /// <summary>
        /// Unlike getElementById, this does not call initElementCache; it reads whatever the id map
        /// holds and falls back to the document for each miss. Null ids and ids that resolve to no
        /// element are skipped without any error. Once both arguments are non-null the status is
        /// always kOk. Found elements are appended after any the array already holds.
        /// </summary>
        public ResultStatus getElementsByIds(ICollection<ElementId> ids, ElementArray elements)
        {
            Element element;

            ResultStatus eStatus = ResultStatus.kOk;

            if (ids == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (elements == null)
            {
                return ResultStatus.kNullReference;  
            }

            foreach (ElementId id in ids)
            {
                if (id == null)
                {
                    continue;
                }

                element = mElementIdToElementMap.getValue(id.IntegerValue) as Element;

                // If cache not found, attempt to use Revit to get element
                if (element == null)
                {
                    // If cache not found, attempt to use Revit to get element.
                    element = BrxElementId.getElement(id);

                    if (element == null)
                    {
                        continue;
                    }
                }

                elements.Append(element);
            }


            return eStatus;
        }
    
        /// <summary>
        /// Queries the current document afresh on every call and appends to the caller's array:
        /// instances first, then types. The returned status is that of the last add that ran, so an
        /// earlier failed add can be hidden by a later successful one. Nothing here reads or writes
        /// the instance caches.
        /// </summary>
        public static ResultStatus getElementsByCategory(BuiltInCategory category, [MarshalAs(UnmanagedType.U1)]bool bIncludeElements, [MarshalAs(UnmanagedType.U1)]bool bIncludeTypes, BrxElementIdArray elements)
        {
            var eStatus = ResultStatus.kOk;

            if (elements == null)
            {
                return ResultStatus.kNullReference;  
            }

            FilteredElementCollector collector = new FilteredElementCollector(BrxContext.currentContext().document());
            if (collector == null) 
            {
                return ResultStatus.kNullReference;  
            }

            if (bIncludeElements)
            {
                // get the elements from the document
                FilteredElementCollector elementCollector = new FilteredElementCollector(BrxContext.currentContext().document());
                if (elementCollector == null)
                {
                    return ResultStatus.kNullReference;
                }

                // WhereElementIsNotElementType limits this pass to instances; the type pass below
                // uses the same category with WhereElementIsElementType.
                elementCollector.WhereElementIsNotElementType().OfCategory(category);
                ICollection<ElementId> ids = elementCollector.ToElementIds();
                if (ids == null)
                {
                    return ResultStatus.kNullReference;
                }

                eStatus = elements.add(ids);
                // Rooms get extra filtering so the result matches initElementCache, where a Room
                // with no level or no location is left out of both level lists.
                if (category == BuiltInCategory.OST_Rooms)
                {
                    // The array is walked from the end so that removeAt does not shift entries
                    // that have not yet been visited.
                    for (int index = elements.Count - 1; index >= 0; index--)
                    {
                        Room room = elements.getElementAt(index) as Room;
                        if (room == null)
                        {
                            elements.removeAt(index);
                            continue;
                        }
                        if (room.Level == null || room.Location == null)
                        {
                            elements.removeAt(index);
                            continue;
                        }
                    }
                }
            }
        

            if (bIncludeTypes)
            {
                // get the element types from the document
                FilteredElementCollector typeCollector = new FilteredElementCollector(BrxContext.currentContext().document());
                if (typeCollector == null)
                {
                    return ResultStatus.kNullReference;
                }

                typeCollector.WhereElementIsElementType().OfCategory(category);
                ICollection<ElementId> types = typeCollector.ToElementIds();
                if (types == null)
                {
                    return ResultStatus.kNullReference;
                }

                eStatus = elements.add(types);
                
            }

            return eStatus;
        }
    
        /// <summary>
        /// Works like getElementsByCategory but filters by .NET class. The exact-type check means a
        /// request for a base class returns only elements whose runtime type is exactly that class,
        /// and none of its subclasses, whenever the parent-class path is taken.
        /// </summary>
        public static ResultStatus getElementsByClass(Type type, [MarshalAs(UnmanagedType.U1)]bool bIncludeElements, [MarshalAs(UnmanagedType.U1)]bool bIncludeTypes, BrxElementIdArray elements)
        {
            var eStatus = ResultStatus.kOk;
            Type parentType = null;

            if (elements == null)
            {
                return ResultStatus.kNullReference;
            }

            if (type == null)
            {
                return ResultStatus.kNullReference;
            }

            FilteredElementCollector collector = new FilteredElementCollector(BrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kNullReference;
            }

            if (bIncludeElements)
            {
                // get the elements from the document
                FilteredElementCollector elementCollector = new FilteredElementCollector(BrxContext.currentContext().document());
                if (elementCollector == null)
                {
                    return ResultStatus.kNullReference;
                }
                // Only these two types use the parent-class route. Any other type goes straight to
                // OfClass, and the type pass below always uses OfClass(type) directly.
                if (type == typeof(DetailLine) || type == typeof(DetailArc))
                {
                    // DetailLines and DetailArcs are filtered by OfClass(CurveElement);
                    // the exact type check below removes the other curve elements
                    parentType = typeof(CurveElement);
                }

                if (parentType != null)
                {
                    elementCollector.WhereElementIsNotElementType().OfClass(parentType);
                }
                else
                {
                    elementCollector.WhereElementIsNotElementType().OfClass(type);
                }

                // With a parent class this holds every non-type CurveElement, for example model
                // lines and detail arcs, which the exact GetType() comparison below narrows to the
                // requested class.
                ICollection<ElementId> ids = elementCollector.ToElementIds();
                if (ids == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (parentType != null)
                {
                    foreach (ElementId id in ids)
                    {
                        if (id == null)
                        {
                            continue;
                        }

                        var element = BrxElementId.getElement(id);
                        if (element == null)
                        {
                            continue;
                        }
                        // Exact equality, not an is test. Asking for DetailArc drops DetailLine
                        // and every other curve element collected above.
                        if (element.GetType() == type)
                        {
                            // The status is overwritten on each add, so it reports only the last
                            // matching id.
                            eStatus = elements.add(id);
                        }
                    }
                }
                else
                {
                    eStatus = elements.add(ids);
                }
            }

            if (bIncludeTypes)
            {
                // get the element types from the document
                FilteredElementCollector typeCollector = new FilteredElementCollector(BrxContext.currentContext().document());
                if (typeCollector == null)
                {
                    return ResultStatus.kNullReference;
                }

                typeCollector.WhereElementIsElementType().OfClass(type);
                ICollection<ElementId> types = typeCollector.ToElementIds();
                if (types == null)
                {
                    return ResultStatus.kNullReference;
                }

                eStatus = elements.add(types);
            }

            return eStatus;
        }

        /// <summary>
        /// A null level means elements without a level: they come from mNoLevelElements, which
        /// initElementCache fills. A non-null level is looked up in mLevelElementsMap.
        /// </summary>
        public ResultStatus getElementsByLevel(Level level, BrxElementIdArray elements)
        {
            if (!mbIsCacheInitialized)
            {
                initElementCache();
            }

            if (level == null)
            {
                // Only the null-level branch checks the output array; the level branch passes
                // elements straight to getAt.
                if (elements == null)
                {
                    return ResultStatus.kNullReference;  
                }

                return elements.add(mNoLevelElements);
            }
            
            // Both level caches stay null if initElementCache returned early, for example after a
            // failed collector query. The flag is still set in that case, so they remain null
            // until reset.
            if (mLevelElementsMap == null)
            {
                return ResultStatus.kNullReference;  
            }

            return mLevelElementsMap.getAt(level, elements);
        }

    //##**************************************************************************
    //##**************************************************************************
    //
    //*                      BrxCacheManager
    
        // This function sets up the cache for fast element retrieval by caching up the elements
        // in the first call to a BrxBCM get*Elements(...) call.
        public ResultStatus initElementCache()
        {
            // Makes one pass over every instance and every element type in the current document
            // and sorts each into mLevelElementsMap by level, or into mNoLevelElements when no
            // level is found. It does not fill mElementIdToElementMap or the EType grouping maps.
            // The returned status is from the last getLevel or add call that ran, not a summary of
            // the whole pass.
            Element element = null;
            Level level = null;
            ResultStatus resultStatus = ResultStatus.kOk;

            // Have we done this already?
            if (mbIsCacheInitialized)
            {
                return ResultStatus.kOk;
            }

            mbIsCacheInitialized = true;  // if something goes bad in this function, nothing will ever get set below
            IList<Element> elements;

            // FilteredElementCollector is much closer to the object model than element iterators

            // first get the elements
            FilteredElementCollector collector = new FilteredElementCollector(BrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kNullReference;
            }

            // Types are appended to this same list below, so one loop handles instances and types
            // alike.
            elements = collector.WhereElementIsNotElementType().ToElements();
            if (elements == null)
            {
                return ResultStatus.kNullReference;
            }

            // then get the types
            collector = new FilteredElementCollector(BrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kNullReference;
            }

            IList<Element> types = collector.WhereElementIsElementType().ToElements();
            if (types == null)
            {
                return ResultStatus.kNullReference;
            }

            for (int index = 0; index < types.Count; index++)
            {
                elements.Add(types[index]);
            }
        
            // for each BuiltInCategory that has constraints on what levels it can work from
            // we need to gather a data structure that will allow us to match Element to the appropriate
            // Level 
            mLevelElementsMap = new BrxElementIdToElementIdArrayMap();
            if (mLevelElementsMap == null)
            {
                return ResultStatus.kNullReference;
            }

            mNoLevelElements = new BrxElementIdArray();
            if (mNoLevelElements == null)
            {
                return ResultStatus.kNullReference;
            }

            int nCount = elements.Count;
            // The try/catch wraps each element separately. An exception from one element skips
            // only that element, which then ends up in neither level list, and the scan continues.
            for (int i = 0; i < nCount; i++)
            {
                try
                {
                    element = elements[i];
                    if (element == null)
                    {
                        continue;
                    }

                    // elements of these categories are fetched again by their id
                    if (element.Category != null && element.Category.Id != null)
                    {
                        // Three raw category ids and the shaft-opening category cause a fresh
                        // fetch by id. If that fetch returns null, using the element below throws,
                        // and the catch skips it.
                        if (element.Category.Id.IntegerValue == -2000997 ||
                            element.Category.Id.IntegerValue == -2000999 ||
                            element.Category.Id.IntegerValue == -2000898 ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ShaftOpening
                            )
                        {
                            element = BrxElementId.getElement(element.Id);
                        }
                    }

                    // level is reset on each pass because getLevel takes it by ref and might leave
                    // it unchanged. Without the reset, one element could inherit the previous
                    // element's level.
                    level = null;
                    resultStatus = BrxUtil.getLevel(element, ref level);
                    // This is an exact type test. A Room with no level or no location goes into
                    // neither list, so getElementsByLevel(null) does not return it either.
                    if (element.GetType() == typeof(Room))
                    {
                        // if you do not place a room inside an enclosed space the result of
                        // element.getLevel() is a level that Revit fabricated. We want it to be treated 
                        // as a Level that was not set. The first way to figure this out is
                        // that the location of the Room is null. This happens on older projects.
                        // The second problem is that if you have a valid placement 
                        // room->getLevel() returns level 0. We work around this by using GetLevelId()
                        // on room.
                        if (level == null || element.Location == null)
                        {
                            // do nothing
                            continue;
                        }
                    }
                    if (level != null)
                    {
                        // The status is overwritten for each element, so only the last add or
                        // getLevel result reaches the caller.
                        resultStatus = mLevelElementsMap.add(level, element);
                    }
                    else
                    {
                        mNoLevelElements.add(element);
                    }
                }
                catch (Exception e)
                {
                } 
            }

            return resultStatus;
        }
    
        // This function allows you to query for a category via its ID
        public ResultStatus getCategory(BuiltInCategory categoryID, ref Category category)
        {
            // See if the Category with the ID is already in the cache
            Category foundCategory = mCategoryIds.getValue((int)categoryID) as Category;
            // Lookup is cache-first, keyed by the int value of the BuiltInCategory. A miss reads
            // the document's Settings.Categories, and a non-null result is stored until reset
            // empties mCategoryIds. A category the document lacks is never cached, so it is
            // queried again on every call.
            category = foundCategory;
            if (foundCategory == null)
            {
                // If not attempt to retrieve it using Revit
                Category revitCategory = BrxContext.currentContext().document().Settings.Categories[categoryID];
                category = revitCategory;

                if (revitCategory == null)
                {
                    return ResultStatus.kNullReference;
                }

                mCategoryIds.add((int)categoryID, revitCategory);
            }

            return ResultStatus.kOk;
        }
     
        /// <summary>
        /// Undoes insertElementToElementArray: it removes the element from the id map and from each
        /// grouping map it would have joined, namely type GUID, level, annotation family, and
        /// category or type category. The level is worked out again here instead of being passed
        /// in, so removal from the level list depends on getLevel giving the same level that was
        /// used at insertion. The status is that of the last step that set it.
        /// </summary>
        public ResultStatus removeElementFromElementArray(Element element)
        {
            ResultStatus eStatus;
            ElementArray elements;
            Level level;
            Guid typeGuid;

            AnnotationSymbol  annotationSymbol = null;

            if (element == null)
            {
                return ResultStatus.kNullReference;
            }

            mElementIdToElementMap.remove(element.Id.IntegerValue);

            // GetType().GUID is the CLR type's GUID, the same key insertElementToElementArray uses
            // for the kByType map.
            typeGuid = element.GetType().GUID;

            elements = mElementArrayMaps[(int)EType.kByType].getValue(typeGuid) as ElementArray;
            if (elements != null)
            {
                BrxUtil.remove(elements, element);
            }

            // If element has a level also remove it from the ElementArray based on Level
            level = null;
            // The true argument matches the getLevel call in insertElementCategoryToElementArray,
            // so both sides should arrive at the same level key.
            eStatus = BrxUtil.getLevel(element, true, ref level);
            if (level != null)
            {
                elements = mElementArrayMaps[(int)EType.kByLevel].getValue(level.Id.IntegerValue) as ElementArray;

                if (elements != null)
                {
                    eStatus = BrxUtil.remove(elements, element);
                }
            }

            // Only elements whose exact runtime type is AnnotationSymbol are grouped by family.
            // The key is the annotation symbol type's family id, as on insert.
            if (element.GetType() == typeof(AnnotationSymbol))
            {
                annotationSymbol = element as AnnotationSymbol;

                if (annotationSymbol == null)
                {
                    return ResultStatus.kNullReference;  
                }

                elements = mElementArrayMaps[(int)EType.kByFamily].getValue(annotationSymbol.AnnotationSymbolType.Family.Id.IntegerValue) as ElementArray;

                if (elements != null)
                {
                    eStatus = BrxUtil.remove(elements, annotationSymbol);
                }

            }

            if (element.Category != null)
            {
                // The split matches insertion. A wall instance is taken from kByCategoryElements,
                // while its WallType, being an ElementType, is taken from kByCategoryElementTypes
                // under the same category id.
                if (!(element is ElementType))
                {
                    // If element has a category remove it from the ElementArray based on category
                    elements = mElementArrayMaps[(int)EType.kByCategoryElements].getValue(element.Category.Id.IntegerValue) as ElementArray;
                    if (elements != null)
                    {
                        eStatus = BrxUtil.remove(elements, element);
                    }

                }
                else
                {
                    elements = mElementArrayMaps[(int)EType.kByCategoryElementTypes].getValue(element.Category.Id.IntegerValue) as ElementArray;
                    if (elements != null)
                    {
                        eStatus = BrxUtil.remove(elements, element);
                    }
                }
            }
        
            return eStatus;
        }
    
        /// <summary>
        /// The element is added to the id map and then to each grouping map through
        /// BrxElementSortedArray.addElementInMap, one key per grouping. A null level skips the
        /// level grouping. An annotation symbol with no type or no family returns kNullReference
        /// after it is already in the id, type and level maps but before the category map, so it is
        /// then only partly inserted.
        /// </summary>
        public ResultStatus insertElementToElementArray(Element element, Level level)
        {
            if (element == null)
            {
                return ResultStatus.kNullReference;  
            }

            mElementIdToElementMap.add(element.Id.IntegerValue, element);

            ResultStatus eStatus;
            Guid typeGuid;
            typeGuid = element.GetType().GUID;
            // Every element goes into the type grouping, keyed by its CLR type GUID. Two elements
            // of the same .NET class share one list, whatever their category.
            eStatus = BrxElementSortedArray.addElementInMap(element, typeGuid, mElementArrayMaps[(int)EType.kByType]);

            if (level != null)
            {
                eStatus = BrxElementSortedArray.addElementInMap(element, level.Id.IntegerValue, mElementArrayMaps[(int)EType.kByLevel]);
            }

            if (element.GetType() == typeof(AnnotationSymbol))
            {
                AnnotationSymbol annotationSymbol = element as AnnotationSymbol;

                if (annotationSymbol == null)
                {
                    return ResultStatus.kNullReference;  
                }

                if (annotationSymbol.AnnotationSymbolType == null)
                {
                    return ResultStatus.kNullReference;  
                }

                if (annotationSymbol.AnnotationSymbolType.Family == null)
                {
                    return ResultStatus.kNullReference;  
                }

                eStatus = BrxElementSortedArray.addElementInMap(element, annotationSymbol.AnnotationSymbolType.Family.Id.IntegerValue, mElementArrayMaps[(int)EType.kByFamily]);
            }

            if (element.Category != null)
            {
                // ElementType objects and instances of the same category are kept in separate
                // maps, so a category query can ask for either kind alone.
                if (!(element is ElementType))
                {
                    eStatus = BrxElementSortedArray.addElementInMap(element, element.Category.Id.IntegerValue, mElementArrayMaps[(int)EType.kByCategoryElements]);
                }
                else
                {
                    eStatus = BrxElementSortedArray.addElementInMap(element, element.Category.Id.IntegerValue, mElementArrayMaps[(int)EType.kByCategoryElementTypes]);
                }
            }
        

            return eStatus;
        }


        /// <summary>
        /// Reads every element of one category, both instances and types, works out its level, and
        /// inserts it into all grouping maps. An empty category returns kOk; otherwise the status
        /// comes from the last insert.
        /// </summary>
        public ResultStatus insertElementCategoryToElementArray(BuiltInCategory category)
        {
            Element element;
            Level level = null;

            ResultStatus eStatus = ResultStatus.kOk;

            // get the elements from the document
            ElementId categoryID = new ElementId(category);
            // use a category filter rather than iterating over all the elements in the document
            level = null;
            FilteredElementCollector collector = new FilteredElementCollector(BrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kNullReference;
            }

            // No type filter is applied, so instances and ElementTypes both arrive here, and
            // insertElementToElementArray sorts them into the two category maps.
            IList<Element> elements = collector.OfCategoryId(categoryID).ToElements();
            if (elements == null)
            {
                return ResultStatus.kNullReference;
            }
            
            int nCount = elements.Count;
            for (int i = 0; i < nCount; i++)
            {
                element = elements[i];
                if (element != null)
                {
                    eStatus = BrxUtil.getLevel(element, true, ref level);
                    eStatus = insertElementToElementArray(element, level);
                }
            }
            return eStatus;
        }
    
    //##**************************************************************************
    //##**************************************************************************
    //
    //*                      BrxObjectArray
        // This function registers default data for a specified data type
        public static ResultStatus registerObject(DataType dataType, object obj)
        {
            // A static registry that needs no instance. The first call with a non-null object
            // creates 50 BrxDataInfo slots and the GUID map. The slot indexed by dataType has its
            // DefaultData replaced, and the same slot is also stored under the object's CLR type
            // GUID so getObject(ref Guid) can find it. A null object is rejected before this
            // setup, so the table stays empty after such a call.
            if (obj == null)
            {
                return ResultStatus.kNullReference;  
            }

            // First-time use of this function
            if (mDataInfoArray.Count == 0)
            {
                // Only the number of iterations matters: 50 slots, reachable as indices 0 to 49.
                for (int i = 49; i >= 0; i--)
                {
                    BrxDataInfo pDataInfo = new BrxDataInfo();
                    if (pDataInfo == null)
                    {
                        return ResultStatus.kNullReference;  
                    }

                    mDataInfoArray.Add(pDataInfo);
                }
            
                mObjectTypes = new BrxMap();
            }

            // For example, with 50 slots (DataType)49 is accepted and (DataType)50 returns
            // kOutOfRange without changing anything.
            if ((int)dataType >= 0 && (int)dataType < mDataInfoArray.Count)
            {
                BrxDataInfo pDataInfo = mDataInfoArray[(int)dataType];
                if (pDataInfo == null)
                {
                    return ResultStatus.kNullReference;  
                }

                pDataInfo.DefaultData = obj;

                if (mObjectTypes == null)
                {
                    return ResultStatus.kNullReference;  
                }

                Guid typeGuid = obj.GetType().GUID;
                return mObjectTypes.add(typeGuid, pDataInfo);
            }
            return ResultStatus.kOutOfRange;  
        }
    
        // This funtion allows you to get information about a specific data type
        public static ResultStatus getDataInfo(DataType dataType, ref BrxDataInfo data)
        {
            // Until the first successful registerObject call the table is empty, so every data
            // type returns kOutOfRange and the ref argument keeps whatever value the caller passed
            // in.
            if ((int)dataType >= 0 && (int)dataType < mDataInfoArray.Count)
            {
                var dataInfo = mDataInfoArray[(int)dataType];
                data = dataInfo;
                return dataInfo == null ? ResultStatus.kNullReference : ResultStatus.kOk;
            }
            return ResultStatus.kOutOfRange;  
        }

        /// <summary>
        /// Ignores the status. It returns null for an out-of-range type and for a slot that was
        /// created but never given a default.
        /// </summary>
        public static object getObject(DataType dataType)
        {
            BrxDataInfo data = null;
            getDataInfo(dataType, ref data);
            if (data == null)
            {
                return null;
            }

            return data.DefaultData;
        }

        // This function allows you to retrieve default data for an object using the type's guid
        public static ResultStatus getObject(ref Guid guid, ref object obj)
        {
            // mObjectTypes is created only by the first registerObject call, so before that every
            // call returns kNullReference, and obj keeps the caller's value.
            if (mObjectTypes == null)
            {
                return ResultStatus.kNullReference;  
            }
            BrxDataInfo foundDataInfo = mObjectTypes.getValue(guid) as BrxDataInfo;
        
            if (foundDataInfo == null)
            {
                return ResultStatus.kNullReference;  
            }
            obj = foundDataInfo.DefaultData;
            return obj == null ? ResultStatus.kNullReference : ResultStatus.kOk;
        }

        // This function allows you to retieve the type stored in an BrxObject based
        // on the object's binary representation
        public static ResultStatus getTypeOfObject(byte[] bytes, ref Guid guid)
        {
            // Scans the registered type GUIDs one by one and compares each GUID's ToByteArray form
            // with the input. SequenceEqual also requires equal length, so only a buffer of
            // exactly those 16 bytes matches; a longer buffer that merely starts with them does
            // not. The bytes must follow ToByteArray's field layout, not the order of the GUID's
            // text form.
            Guid guidType;
            byte[] byteComp;
            int nCount;

            guidType = new Guid();
            IComparable comp = null;
            object obj = null;

            if (bytes == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (mObjectTypes == null)
            {
                return ResultStatus.kNullReference;  
            }

            nCount = mObjectTypes.size();
            for (int i = 0; i < nCount; i++)
            {
                mObjectTypes.getAt(i, ref comp, ref obj);
                // The cast holds because registerObject is the only code shown that adds to
                // mObjectTypes, and it always uses a Guid key.
                guidType = (Guid)comp;
                byteComp = guidType.ToByteArray();
                if (byteComp != null)
                {
                    if (bytes.SequenceEqual(byteComp))
                    {
                        guid = guidType;
                        return ResultStatus.kOk;
                    }
                }
            }
            return ResultStatus.kNotFound;  
        }

        //##**************************************************************************
        //##**************************************************************************
        //
        //*                      BrxDB
        public ResultStatus getSweepRevealsForElement(Element elem, BrxElementIdArray ids, [MarshalAs(UnmanagedType.U1)]bool force)
        {
            // Looks up which wall sweeps and reveals are hosted by elem, appending their ids to
            // the caller's array. The host-to-sweep map is built on the first call and kept until
            // reset clears it or force is true; passing force=true throws away the old map and
            // scans again.
            WallSweep wallSweep;
            BrxElementIdArray sweeps = null;

            if (elem == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (ids == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (mWallToSweepRevealMap == null || force)
            {
                mWallToSweepRevealMap = new BrxElementIdToElementIdArrayMap();  

                if (mWallToSweepRevealMap == null)
                {
                    return ResultStatus.kNullReference;  
                }

                // The using block disposes the temporary id array once every host entry has been
                // copied into the map.
                using (sweeps = new BrxElementIdArray())
                {
                    // first get the ids of all of the sweeps 
                    getElementsByCategory(BuiltInCategory.OST_Cornices, true, false, sweeps);
                    getElementsByCategory(BuiltInCategory.OST_Reveals, true, false, sweeps);

                    // now go through all the sweeps and create a entry in the map for all the hostIds for that sweep
                    for (int index = sweeps.Size - 1; index >= 0; index--)
                    {
                        wallSweep = sweeps.getElementAt(index) as WallSweep;
                        if (wallSweep != null)
                        {
                            IList<ElementId> hostIds = wallSweep.GetHostIds();
                            if (hostIds != null)
                            {
                                for (int hostIndex = hostIds.Count - 1; hostIndex >= 0; hostIndex--)
                                {
                                    if (hostIds[hostIndex] != null)
                                    {
                                        mWallToSweepRevealMap.add(hostIds[hostIndex], wallSweep.Id);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (mWallToSweepRevealMap == null)
            {
                return ResultStatus.kNullReference;  
            }

            // An elem with no sweeps returns whatever getAt reports, with nothing appended to ids.
            return mWallToSweepRevealMap.getAt(elem, ids);
        }

    
        // Revit 2014 VoidModels or UI model closure masses in the exchange file
        // are now actually stored as solid+mesh at the host level.  We use the below
        // function to check shaft crossover to remove items that would have previous
        // been removed by using: if (it->getPath() == level && it->getCategory() != BuiltInCategory::OST_ModelProfile)
        public ResultStatus  getShaftOpeningsForElement(Element elem, BrxElementIdArray ids)
        {

            // Finds every shaft opening, takes elem's bounding box in a temporary 3D view, and
            // appends each opening whose solid is valid and whose box overlaps elem's box.
            // Openings with no valid solid are left out. Entries are appended to ids, which is not
            // cleared. The result is the view manager's status, so a match does not by itself make
            // the return kOk.
            Element element;
            BrxElementIdArray array;
            if (elem == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (ids == null)
            {
                return ResultStatus.kNullReference;  
            }

            array = new BrxElementIdArray();

            getElementsByCategory(BuiltInCategory.OST_ShaftOpening, true, false, array);

            View view = null;

            var viewMangerResult = BrxViewsManager.instance().getTemporary3DView(ref view);
            if (view == null)
            {
                return ResultStatus.kNullReference;  
            }

            // The box is taken in the temporary 3D view, so visibility settings of other views do
            // not affect it.
            BoundingBoxXYZ boundingBox = elem.get_BoundingBox(view);
            if (boundingBox == null)
            {
                return ResultStatus.kNullReference;  
            }

            for (int index = array.Size - 1; index >= 0; index--)
            {
                element = array.getElementAt(index);
                if (element != null)
                {
                    var solid = BrxBodyManager.instance().getSolidRef(element);
                    if (BrxGeometry.BrxSolid.isValid(solid))
                    {
                        BrxGeometry.BrxBoundingBoxXYZ solidBoundingBox = solid.BoundingBox;
                        // A valid solid with no bounding box is counted as overlapping, so such
                        // openings are always included.
                        if (solidBoundingBox == null || BrxGeometryUtils.boxesIntersectXYZ(boundingBox, solidBoundingBox) == true)
                        {
                            ids.add(element.Id);
                        }
                    }
                }
            }


            return viewMangerResult;
        }
    
        /// <summary>
        /// Stores the given collection itself, keyed by the element's integer id, and replaces any
        /// earlier entry for that element. getElementReferences reads the entry back as a List of
        /// ElementId, so a collection of any other type, such as a HashSet, will later read as
        /// null.
        /// </summary>
        public ResultStatus setElementReferences(Element elem, ICollection<ElementId> refs)
        {
            ResultStatus eStatus = ResultStatus.kOk;
            int nIndex = 0;

            if (elem == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (refs == null)
            {
                return ResultStatus.kNullReference;  
            }

            // see if there is already element references in the map for this element
            if (mElementReferencesMap.find(elem.Id.IntegerValue, ref nIndex))
            {
                // replace the value if there already is something in the bucket
                mElementReferencesMap.Values[nIndex] = refs;
            }
            else
            {
                // we are adding a map entry 
                eStatus = mElementReferencesMap.add(elem.Id.IntegerValue, refs);
            }
            return eStatus;

        }

        /// <summary>
        /// Returns kOk even when nothing is stored, in which case refs becomes null. Callers must
        /// check refs itself, not the status.
        /// </summary>
        public ResultStatus getElementReferences(Element elem, ref List<ElementId> refs)
        {
            if (elem == null)
            {
                return ResultStatus.kNullReference;  
            }

            refs = mElementReferencesMap.getValue(elem.Id.IntegerValue) as List<ElementId>;
            return ResultStatus.kOk;
        }

        public ResultStatus getStackedWallWalls(Element stackedWall, ElementArray walls)
        {
            if (stackedWall == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (walls == null)
            {
                return ResultStatus.kNullReference;
            }

            // reset sets both stacked-wall maps to null, so a map that is still null after this
            // call is reported as kNullReference rather than as an empty result.
            initStackedWallToWallsMap();
            if (mStackedWallToWallsMap == null)
            {
                return ResultStatus.kNullReference;  
            }

            return mStackedWallToWallsMap.getAt(stackedWall, walls);
        }

        public ResultStatus getWallStackedWall(Element wall, ref Element stackedWall)
        {
            // The using block disposes the temporary array on every return path, including the
            // early returns.
            using (BrxElementIdArray ids = new BrxElementIdArray())
            {
                if (wall == null)
                {
                    return ResultStatus.kNullReference;  
                }

                initStackedWallToWallsMap();
                if (mWallToStackedWallMap == null)
                {
                    return ResultStatus.kNullReference;
                }

                // A wall needs exactly one owning stacked wall. For example, a wall with no entry
                // or with two entries gives a count of 0 or 2, which sets stackedWall to null and
                // returns kNotFound.
                mWallToStackedWallMap.getAt(wall, ids);
                // We have to handle the case where a heterogeneous stacked wall was created in Revit
                if (ids.Count != 1)
                {
                    // Revit 2013 Heterogeneous Wall
                    stackedWall = null;
                    return ResultStatus.kNotFound;
                }

                // Revit 2012 Homogeneous Wall
                stackedWall = ids.getElementAt(0);
                if (stackedWall == null)
                {
                    return ResultStatus.kNullReference;  
                }
            }
            return ResultStatus.kOk;
        }
   
        /// <summary>
        /// Gets a wall's curtain panel ids and appends them to curtainPanelIds. If requested, each
        /// panel is replaced by the elements inserted into it, and invalid panel ids can be removed
        /// afterwards. The wall must resolve to a Wall with a curtain grid, otherwise
        /// kNullReference. A grid with no panels returns the status from initCurtainPanelsMap
        /// instead of kOk.
        /// </summary>
        public ResultStatus getCurtainWallCurtainPanels(ElementId wallId, [MarshalAs(UnmanagedType.U1)]bool bIncludeCurtainPanelInsertElementIds, [MarshalAs(UnmanagedType.U1)]bool bExcludeInvalidCurtainPanelIds, BrxElementIdArray curtainPanelIds)
        {
            if (wallId == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (curtainPanelIds == null)
            {
                return ResultStatus.kNullReference;
            }

            // Retrieve all the curtain matries for each wall
            ResultStatus resultStatus = initCurtainPanelsMap();
            if (mCurtainPanelMap == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (mInvalidCurtainPanelIds == null)
            {
                return ResultStatus.kNullReference;  
            }

            Wall wall = BrxElementId.getElement(wallId) as Wall;
            if (wall == null)
            {
                return ResultStatus.kNullReference;  
            }
            CurtainGrid curtainGrid = BrxUtil.getWallCurtainGrid(wall);

            if (curtainGrid == null)
            {
                return ResultStatus.kNullReference;  
            }
            ICollection<ElementId> panelIds = BrxUtil.getCurtainGridPanelIds(curtainGrid);

            if (panelIds != null && panelIds.Count != 0)
            {
                if (bIncludeCurtainPanelInsertElementIds)
                {
                    // See if there is a matrix in the array for each panel id
                    foreach (ElementId id in panelIds)
                    {
                        if (id == null)
                            continue;

                        // The array's size is recorded before the lookup so the code can tell
                        // whether the panel had any insert ids. For example, if panel A maps to
                        // inserts X and Y, then X and Y are appended and A is not; if panel B has
                        // no entry, the size is unchanged and B itself is appended.
                        int nLastNonParentMullionCount = curtainPanelIds.Size;
                        resultStatus = mCurtainPanelMap.getAt(id, curtainPanelIds);
                        if (nLastNonParentMullionCount == curtainPanelIds.Size)
                        {
                            // This panel may be a curtain panel instance
                            curtainPanelIds.add(id);
                        }
                    }
                }
                else
                {
                    // Possibly all panels or just the panels
                    curtainPanelIds.add(panelIds);
                }


                if (bExcludeInvalidCurtainPanelIds)
                {
                    // Removal applies to the whole output array, including ids the caller put
                    // there before this call.
                    curtainPanelIds.remove(mInvalidCurtainPanelIds);
                }

                return ResultStatus.kOk;
            }

            return resultStatus;
        }
    
        /// <summary>
        /// Appends the ids of the elements inserted into one curtain panel. The status from
        /// initCurtainPanelsMap is ignored, and a panel with no entry gets whatever getAt reports.
        /// </summary>
        public ResultStatus getCurtainPanelInsertElements(ElementId curtainPanelId, BrxElementIdArray insertPanelIds)
        {
            if (curtainPanelId == null)
            {
                return ResultStatus.kNullReference;  
            }

            if (insertPanelIds == null)
            {
                return ResultStatus.kNullReference;  
            }

            initCurtainPanelsMap();
            if (mCurtainPanelMap == null)
            {
                return ResultStatus.kNullReference;  
            }

            return mCurtainPanelMap.getAt(curtainPanelId, insertPanelIds);
        }

        /// <summary>
        /// Built once and then returned until reset sets it to null. It holds one entry per Level
        /// element: its integer id in Id1 and its Elevation, in Revit internal units, in Id2. A
        /// document with no levels still produces an empty, non-null array, which is not rebuilt
        /// until reset.
        /// </summary>
        public BrxArray getLevelElevationArray()
        {
            if (mLevelElevationArray == null)
            {
                using (BrxElementIdArray levels = new BrxElementIdArray())
                {
                    mLevelElevationArray = new BrxArray(true, false, 10);
                    if (mLevelElevationArray == null)
                    {
                        return null;  
                    }

                    getElementsByCategory(BuiltInCategory.OST_Levels, true, false, levels);
                    for (int index = 0; index < levels.Size; ++index)
                    {
                        Level pLevel = levels.getElementAt(index) as Level;
                        if (pLevel != null)
                        {
                            BrxIntDoubleId data = new BrxIntDoubleId();   
                            if (data != null)
                            {
                                data.Id1 = pLevel.Id.IntegerValue;
                                data.Id2 = pLevel.Elevation;
                                mLevelElevationArray.add(data);
                            }
                        }
                    }
                }
            }
            return mLevelElevationArray;
        }
    
        /// <summary>
        /// Created on first use and never cleared by reset, so the same object lasts across
        /// document changes.
        /// </summary>
        public Jalranix.BrxData.BrxCacheAlgorithmData getCacheAlgorithmData()
        {
            if (mCacheAlgorithmData == null)
            {
                mCacheAlgorithmData = new Jalranix.BrxData.BrxCacheAlgorithmData();   
                if (mCacheAlgorithmData == null)
                {
                    return null;
                }
            }

            return mCacheAlgorithmData;
        }

        //
        //##**************************************************************************
        //##**************************************************************************
        // protected members
        protected Guid mId;

        // private members
        private readonly BrxMap mUniqueIdToElement;

        /// <summary>
        /// BuiltInCategory integer value to Category, filled by getCategory.
        /// </summary>
        private readonly BrxMap mCategoryIds;

        private Jalranix.BrxData.BrxCacheAlgorithmData mCacheAlgorithmData;

        /// <summary>
        /// Integer element id to Element, kept in step by insertElementToElementArray and
        /// removeElementFromElementArray.
        /// </summary>
        private readonly BrxMap mElementIdToElementMap;
        /// <summary>
        /// Indexed by EType. Each map is keyed by type GUID, category id, level id or family id,
        /// depending on its slot.
        /// </summary>
        private readonly List<BrxMap> mElementArrayMaps = new List<BrxMap>();
        private readonly BrxMap mFamilyNameToElementMap;
        /// <summary>
        /// Integer element id to the reference collection given to setElementReferences.
        /// </summary>
        private readonly BrxMap mElementReferencesMap;
        /// <summary>
        /// Both stacked-wall maps are null until initStackedWallToWallsMap runs, and reset sets
        /// them back to null.
        /// </summary>
        private Jalranix.BrxData.BrxElementIdToElementIdArrayMap mStackedWallToWallsMap = null; 
        private Jalranix.BrxData.BrxElementIdToElementIdArrayMap mWallToStackedWallMap = null; 
        /// <summary>
        /// Host element id to the ids of sweeps and reveals on it, built by
        /// getSweepRevealsForElement.
        /// </summary>
        private Jalranix.BrxData.BrxElementIdToElementIdArrayMap mWallToSweepRevealMap = null;
        /// <summary>
        /// Level to element ids, filled by initElementCache; elements without a level go into
        /// mNoLevelElements instead.
        /// </summary>
        private Jalranix.BrxData.BrxElementIdToElementIdArrayMap mLevelElementsMap = null;
        private Jalranix.BrxData.BrxElementIdArray mNoLevelElements = null;
        /// <summary>
        /// Curtain panel id to the ids of elements inserted into it, read by the curtain panel
        /// getters.
        /// </summary>
        private Jalranix.BrxData.BrxElementIdToElementIdArrayMap mCurtainPanelMap = null;
        private readonly List<Jalranix.BrxData.BrxCurtainGridData> mCurtainGridDataArray = new List<BrxCurtainGridData>();

        private BrxElementIdToElementIdArrayMap mCurtainSystemToInsertIdsMap = null;
        private Jalranix.BrxData.BrxElementIdArray mInvalidCurtainPanelIds = null;

        private BrxArray mLevelElevationArray = null;

        /// <summary>
        /// Receives every event forwarded by onEvent and is not emptied by reset.
        /// </summary>
        private Jalranix.BrxData.BrxDocumentMap mDocumentDataArray;

        /// <summary>
        /// True once initElementCache has started, even if it returned early; only reset sets it
        /// back to false.
        /// </summary>
        private bool mbIsCacheInitialized;

        /// <summary>
        /// The shared instance created by instance().
        /// </summary>
        private static BrxCacheManager mpManager = null;
        /// <summary>
        /// Static map from CLR type GUID to BrxDataInfo. It is created by the first registerObject
        /// call and is not cleared by reset.
        /// </summary>
        private static BrxMap mObjectTypes = null;
       
        /// <summary>
        /// These properties return the live cache objects, which are null before their builder runs
        /// and again after reset.
        /// </summary>
        public Jalranix.BrxData.BrxElementIdToElementIdArrayMap StackedWallToWallsMap
        {
            get {  return mStackedWallToWallsMap;  }
        }
        
        public Jalranix.BrxData.BrxElementIdToElementIdArrayMap CurtainPanelMap
        {
            get {  return mCurtainPanelMap;  }
        }
        
        public Jalranix.BrxData.BrxElementIdArray InvalidCurtainPanelIds
        {
            get {  return mInvalidCurtainPanelIds;  }
        }
        
        public Jalranix.BrxData.BrxDocumentMap DocumentDataArray
        {
            get { return mDocumentDataArray;   }
        }

        /// <summary>
        /// Static table of BrxDataInfo, indexed by DataType. It stays empty until the first
        /// registerObject call and then holds 50 slots.
        /// </summary>
        private static readonly List<BrxDataInfo> mDataInfoArray = new List<BrxDataInfo>();

        // Provide a "do nothing" entry point for modules that still call us.

        public void no()
        {
        }

        /// <summary>
        /// The nested try/finally blocks make sure that each later map is still disposed when an
        /// earlier Dispose throws. The order is the references map, the family-name map, the id
        /// map, the category map and finally the unique-id map.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ((IDisposable)mElementReferencesMap).Dispose();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mFamilyNameToElementMap).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)mElementIdToElementMap).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable)mCategoryIds).Dispose();
                            }
                            finally
                            {
                                ((IDisposable)mUniqueIdToElement).Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the maps and tells the garbage collector not to finalize this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
