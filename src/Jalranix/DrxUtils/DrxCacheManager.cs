/*
 * Caches Revit elements, categories, families and registered objects for the document returned by
 * DrxContext.currentContext(), filling each cache on the first lookup that needs it. Lookups by id
 * check mElementIdToElementMap first and fall back to the document. initElementCache builds the
 * level map, and initStackedWallToWallsMap builds the stacked-wall maps. A document-changed event
 * sent to onEvent calls reset, which empties the element caches and drops the lazily built maps so
 * the next lookup rebuilds them. The static collector helpers query the document directly and use
 * none of the caches. One shared manager is reached through instance().
 */
namespace Jalranix.DrxUtils
{
    using System;
    using System.Runtime.ExceptionServices;
    using Jalranix.DrxData;
    using Jalranix.DrxDataManagers;
    using Jalranix.DrxEnums;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    public partial class DrxCacheManager : IDisposable, DrxIEvents
    {
        /// <summary>
        /// Identifier handed out by getEventHandlerId.
        /// </summary>
        protected Guid mId;
        /// <summary>
        /// Shared manager, created on the first instance() call.
        /// </summary>
        private static DrxCacheManager mpManager = null;
        /// <summary>
        /// Exposed through getUniqueIdToElementSortedArray and emptied by reset.
        /// </summary>
        private readonly DrxMap mUniqueIdToElement = new DrxMap();
        /// <summary>
        /// Maps BuiltInCategory values cast to int to Category objects for getCategory; reset
        /// leaves it intact.
        /// </summary>
        private readonly DrxMap mCategoryIds = new DrxMap();
        /// <summary>
        /// Objects keyed by the Type.GUID of their runtime type. registerObject fills it, getObject
        /// and getTypeOfObject search it, and it survives reset.
        /// </summary>
        private readonly DrxMap mObjectTypes = new DrxMap();
        /// <summary>
        /// Maps integer element ids to Elements. insertElementToElementArray adds entries and
        /// removeElementFromElementArray removes them; getElementById and getElementsByIds read it
        /// before asking the document.
        /// </summary>
        private readonly DrxMap mElementIdToElementMap = new DrxMap();
        /// <summary>
        /// Sorted element arrays indexed in EType order: 0 by type GUID, 1 by category of
        /// instances, 2 by category of element types, 3 by level id, 4 by annotation family id.
        /// reset empties each map but keeps the list entries in place.
        /// </summary>
        private readonly System.Collections.Generic.List<DrxMap> mElementArrayMaps = new System.Collections.Generic.List<DrxMap>();
        private readonly DrxMap mFamilyNameToElementMap = new DrxMap();
        /// <summary>
        /// Maps an element id to the reference collection given to setElementReferences.
        /// </summary>
        private readonly DrxMap mElementReferencesMap = new DrxMap();
        /// <summary>
        /// Maps a stacked wall to its member walls; the next field holds the inverse. Both are null
        /// until initStackedWallToWallsMap runs, and null again after reset.
        /// </summary>
        private DrxElementIdToElementIdArrayMap mStackedWallToWallsMap;
        private DrxElementIdToElementIdArrayMap mWallToStackedWallMap;
        /// <summary>
        /// Maps each level to the elements on it; initElementCache builds it and reset drops it.
        /// </summary>
        private DrxElementIdToElementIdArrayMap mLevelElementsMap;
        /// <summary>
        /// Set by initElementCache and cleared by reset. getElementById and getElementsByLevel call
        /// initElementCache while it is false.
        /// </summary>
        private bool mbIsCacheInitialized;

        /// <summary>
        /// Every event type returns kOk. Only kDocumentChanged clears the caches, so the next
        /// lookup rebuilds them from the current document.
        /// </summary>
        public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
        {
            if (eventType == EventType.kDocumentChanged)
            {
                this.reset();
            }
            return ResultStatus.kOk;
        }

        public virtual Guid getEventHandlerId()
        {
            return this.mId;
        }

        /// <summary>
        /// Creates the manager on the first call and returns that same object on every later call.
        /// </summary>
        public static DrxCacheManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new DrxCacheManager();
            }
            if (mpManager == null)
            {
                return null;
            }
            return mpManager;
        }

        /// <summary>
        /// mCategoryIds and mObjectTypes are not cleared, so categories and registered objects
        /// survive a document change. The three lazily built maps are set to null rather than
        /// emptied, so the next stacked-wall lookup or initElementCache builds fresh ones.
        /// </summary>
        public void reset()
        {
            this.mbIsCacheInitialized = false;
            this.mUniqueIdToElement.removeAll();
            this.mElementIdToElementMap.removeAll();
            this.mFamilyNameToElementMap.removeAll();
            this.mElementReferencesMap.removeAll();
            // Null slots are skipped, and the list keeps its length, so the EType indices still
            // line up.
            for (int index = 0; index < this.mElementArrayMaps.Count; index++)
            {
                if (this.mElementArrayMaps[index] != null)
                {
                    this.mElementArrayMaps[index].removeAll();
                }
            }
            this.mStackedWallToWallsMap = null;
            this.mWallToStackedWallMap = null;
            this.mLevelElementsMap = null;
        }

        public DrxMap getUniqueIdToElementSortedArray()
        {
            return this.mUniqueIdToElement;
        }

        /// <summary>
        /// An id equal to the integer value of InvalidElementId returns null without touching the
        /// cache. Otherwise initElementCache runs on first use, then the id map is checked, and on
        /// a miss the element is fetched from the document. The fetched element is not added to the
        /// map.
        /// </summary>
        public Autodesk.Revit.DB.Element getElementById(int id)
        {
            if (id == ElementId.InvalidElementId.IntegerValue)
            {
                return null;
            }
            if (!this.mbIsCacheInitialized)
            {
                this.initElementCache();
            }
            Autodesk.Revit.DB.Element element = this.mElementIdToElementMap.getValue(id) as Autodesk.Revit.DB.Element;
            if (element == null)
            {
                Autodesk.Revit.DB.ElementId elementId = new Autodesk.Revit.DB.ElementId(id);
                element = DrxContext.currentContext().document().GetElement(elementId);
                if (element == null)
                {
                    return null;
                }
            }
            return element;
        }

        /// <summary>
        /// Appends, in the order of ids, each element found in the id map or else in the document.
        /// Null ids and ids that resolve to nothing are skipped. Unlike getElementById, it never
        /// calls initElementCache, and it returns kOk even when nothing is appended.
        /// </summary>
        public ResultStatus getElementsByIds(System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> ids, ElementArray elements)
        {
            if (ids == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (Autodesk.Revit.DB.ElementId elementIdToAdd in ids)
            {
                if (elementIdToAdd == null)
                {
                    continue;
                }
                Autodesk.Revit.DB.Element element;
                element = this.mElementIdToElementMap.getValue(elementIdToAdd.IntegerValue) as Autodesk.Revit.DB.Element;
                if (element == null)
                {
                    element = DrxContext.currentContext().document().GetElement(elementIdToAdd);
                }
                if (element == null)
                {
                    continue;
                }
                elements.Append(element);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Static query on the current document that appends instance ids, type ids or both for one
        /// category into elements. The returned status is that of the last add call, or kOk when
        /// neither flag is set.
        /// </summary>
        public static ResultStatus getElementsByCategory(BuiltInCategory category, bool bIncludeElements, bool bIncludeTypes, DrxElementIdArray elements)
        {
            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (new FilteredElementCollector(DrxContext.currentContext().document()) == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = ResultStatus.kOk;
            if (bIncludeElements)
            {
                FilteredElementCollector collector = new FilteredElementCollector(DrxContext.currentContext().document());
                if (collector == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                collector.WhereElementIsNotElementType().OfCategory(category);

                System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> eids = collector.ToElementIds();
                if (eids == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                status = elements.add(eids);
                // Drops every entry that is not a Room, or is a Room without a level or location.
                // The loop runs backwards so removeAt does not shift entries not yet visited. It
                // walks the whole array, so entries that were in elements before this call are
                // filtered too.
                if (category == BuiltInCategory.OST_Rooms)
                {
                    for (int i = elements.Count - 1; i >= 0; i--)
                    {
                        Room element = elements.getElementAt(i) as Room;
                        if (element == null)
                        {
                            elements.removeAt(i);
                        }
                        else
                        {
                            if ((element.Level == null) || (element.Location == null))
                            {
                                elements.removeAt(i);
                            }
                        }
                    }
                }
            }
            // Type ids are added after the room filter, so the filter never removes them.
            if (bIncludeTypes)
            {
                FilteredElementCollector collector2 = new FilteredElementCollector(DrxContext.currentContext().document());
                if (collector2 == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                collector2.WhereElementIsElementType().OfCategory(category);

                System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> eids = collector2.ToElementIds();
                if (eids == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                status = elements.add(eids);
            }
            return status;
        }

        /// <summary>
        /// Works like getElementsByCategory but filters by class. The status is that of the last
        /// add, and stays kOk when the narrowed branch matches nothing.
        /// </summary>
        public static ResultStatus getElementsByClass(Type type, bool bIncludeElements, bool bIncludeTypes, DrxElementIdArray elements)
        {
            Type filterByType = null;
            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (type == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (new FilteredElementCollector(DrxContext.currentContext().document()) == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = ResultStatus.kOk;
            if (bIncludeElements)
            {
                FilteredElementCollector collector = new FilteredElementCollector(DrxContext.currentContext().document());
                if (collector == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // DetailLine and DetailArc are collected as CurveElement and narrowed afterwards
                // by exact runtime type. Example: for DetailArc, every CurveElement instance is
                // gathered, then only those whose GetType() equals DetailArc are kept, so
                // subclasses of the requested type are not added.
                if (type == typeof(DetailLine) || type == typeof(DetailArc))
                {
                    filterByType = typeof(CurveElement);
                }
                if (filterByType != null)
                {
                    collector.WhereElementIsNotElementType().OfClass(filterByType);
                }
                else
                {
                    collector.WhereElementIsNotElementType().OfClass(type);
                }

                System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> eids = collector.ToElementIds();
                if (eids == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (filterByType != null)
                {
                    foreach (Autodesk.Revit.DB.ElementId elementId in eids)
                    {
                        if (elementId == null)
                        {
                            continue;
                        }
                        Autodesk.Revit.DB.Element element;
                        element = DrxContext.currentContext().document().GetElement(elementId);
                        if (element == null)
                        {
                            continue;
                        }
                        if (element.GetType() == type)
                        {
                            status = elements.add(elementId);
                        }
                    }
                }
                else
                {
                    status = elements.add(eids);
                }
            }
            if (bIncludeTypes)
            {
                FilteredElementCollector collector2 = new FilteredElementCollector(DrxContext.currentContext().document());
                if (collector2 == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // The type branch filters on the requested class directly, without the
                // CurveElement substitution.
                collector2.WhereElementIsElementType().OfClass(type);

                System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> eids = collector2.ToElementIds();
                if (eids == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                status = elements.add(eids);
            }
            return status;
        }

        /// <summary>
        /// Reads the level map that initElementCache builds; the map's getAt fills elements.
        /// </summary>
        public ResultStatus getElementsByLevel(Autodesk.Revit.DB.Level level, DrxElementIdArray elements)
        {
            if (level == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (!this.mbIsCacheInitialized)
            {
                this.initElementCache();
            }
            DrxElementIdToElementIdArrayMap levelElementsMap = this.mLevelElementsMap;
            if (levelElementsMap == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return levelElementsMap.getAt(level, elements);
        }

        /// <summary>
        /// Builds mLevelElementsMap from every element and element type of the document; it does
        /// not fill mElementIdToElementMap. If the cache is already built, it returns kOk at once.
        /// </summary>
        public ResultStatus initElementCache()
        {
            Autodesk.Revit.DB.Level level = null;
            string str = string.Empty;
            if (this.mbIsCacheInitialized)
            {
                return ResultStatus.kOk;
            }
            // The flag is set before any collection runs, so an early return below still leaves
            // the cache marked built until reset.
            this.mbIsCacheInitialized = true;
            FilteredElementCollector collector = new FilteredElementCollector(DrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kInvalidInput;
            }

            System.Collections.Generic.IList<Autodesk.Revit.DB.Element> list = collector.WhereElementIsNotElementType().ToElements();
            if (list == null)
            {
                return ResultStatus.kInvalidInput;
            }
            collector = new FilteredElementCollector(DrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kInvalidInput;
            }

            System.Collections.Generic.IList<Autodesk.Revit.DB.Element> elementTypes = collector.WhereElementIsElementType().ToElements();
            if (elementTypes == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Types are appended to the instance list so one pass handles both.
            for (int i = 0; i < elementTypes.Count; i++)
            {
                list.Add(elementTypes[i]);
            }
            this.mLevelElementsMap = new DrxElementIdToElementIdArrayMap();
            if (this.mLevelElementsMap == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = ResultStatus.kOk;
            for (int j = 0; j < list.Count; j++)
            {
                Autodesk.Revit.DB.Element element = list[j];
                if (element == null)
                {
                    continue;
                }
                // Elements in these four category ids are fetched again from the document by id
                // before their level is read.
                if (((element.Category != null) && (element.Category.Id != null)) && (((element.Category.Id.IntegerValue == -2000997) || (element.Category.Id.IntegerValue == -2000999)) || ((element.Category.Id.IntegerValue == -2000898) || (element.Category.Id.IntegerValue == -2000996))))
                {
                    element = DrxContext.currentContext().document().GetElement(element.Id);
                }
                level = null;
                status = DrxUtil.getLevel(element, ref level);
                // Rooms without a level or location are left out, matching the room filter in
                // getElementsByCategory. The returned status is that of the last getLevel or add
                // call.
                if ((element.GetType() == typeof(Room)) && ((level == null) || (element.Location == null)))
                {
                    continue;
                }
                if (level != null)
                {
                    status = this.mLevelElementsMap.add(level, element);
                }
            }
            return status;
        }

        /// <summary>
        /// On a cache miss the category is read from the document settings and cached under the
        /// BuiltInCategory value cast to int. A category the document lacks leaves category null
        /// and returns kInvalidInput.
        /// </summary>
        public ResultStatus getCategory(BuiltInCategory categoryID, ref Autodesk.Revit.DB.Category category)
        {
            Autodesk.Revit.DB.Category cachedCategory = this.mCategoryIds.getValue((int)categoryID) as Autodesk.Revit.DB.Category;
            category = cachedCategory;
            if (cachedCategory == null)
            {
                Autodesk.Revit.DB.Category documentCategory = DrxContext.currentContext().document().Settings.Categories.get_Item(categoryID);
                category = documentCategory;
                if (documentCategory == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                this.mCategoryIds.add((int)categoryID, documentCategory);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Undoes insertElementToElementArray by removing the element from the id map and from each
        /// sorted array under the same keys insert used, so keys added in one must be mirrored in
        /// the other. The level is looked up again through DrxUtil.getLevel rather than passed in.
        /// Returns the status of the last removal run, or of getLevel when none runs; the status of
        /// the type-array removal is not kept.
        /// </summary>
        public ResultStatus removeElementFromElementArray(Autodesk.Revit.DB.Element element)
        {
            if (element == null)
            {
                return ResultStatus.kInvalidInput;
            }
            this.mElementIdToElementMap.remove(element.Id.IntegerValue);
            Guid gUID = element.GetType().GUID;
            ElementArray array = this.mElementArrayMaps[0].getValue(gUID) as ElementArray;
            if (array != null)
            {
                DrxUtil.remove(array, element);
            }
            Autodesk.Revit.DB.Level level = null;
            ResultStatus eStatus = DrxUtil.getLevel(element, true, ref level);
            if (level != null)
            {
                array = this.mElementArrayMaps[3].getValue(level.Id.IntegerValue) as ElementArray;
                if (array != null)
                {
                    eStatus = DrxUtil.remove(array, element);
                }
            }
            // Only an element whose runtime type is exactly AnnotationSymbol is removed from the
            // family-keyed array.
            if (element.GetType() == typeof(AnnotationSymbol))
            {
                AnnotationSymbol symbol = element as AnnotationSymbol;
                if (symbol == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                array = this.mElementArrayMaps[4].getValue(symbol.AnnotationSymbolType.Family.Id.IntegerValue) as ElementArray;
                if (array != null)
                {
                    eStatus = DrxUtil.remove(array, symbol);
                }
            }

            // Element types and instances sit in separate category arrays, at indices 2 and 1.
            if (element.Category != null)
            {
                if (element is ElementType)
                {
                    array = this.mElementArrayMaps[2].getValue(element.Category.Id.IntegerValue) as ElementArray;
                    if (array != null)
                    {
                        eStatus = DrxUtil.remove(array, element);
                    }
                }
                else
                {
                    array = this.mElementArrayMaps[1].getValue(element.Category.Id.IntegerValue) as ElementArray;
                    if (array != null)
                    {
                        eStatus = DrxUtil.remove(array, element);
                    }
                }
            }
            return eStatus;
        }

        /// <summary>
        /// Adds the element to the id map and to sorted arrays keyed by runtime type GUID, by the
        /// given level's id when level is not null, by annotation family id for an
        /// AnnotationSymbol, and by category for types or instances. The status is that of the last
        /// addElementInMap call.
        /// </summary>
        public ResultStatus insertElementToElementArray(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Level level)
        {
            if (element == null)
            {
                return ResultStatus.kInvalidInput;
            }
            this.mElementIdToElementMap.add(element.Id.IntegerValue, element);
            Guid gUID = element.GetType().GUID;
            ResultStatus eStatus = DrxElementSortedArray.addElementInMap(element, gUID, this.mElementArrayMaps[0]);
            if (level != null)
            {
                eStatus = DrxElementSortedArray.addElementInMap(element, level.Id.IntegerValue, this.mElementArrayMaps[3]);
            }

            // An AnnotationSymbol missing its type or family returns kInvalidInput after the id,
            // type and level entries are already made, and before any category entry.
            if (element.GetType() == typeof(AnnotationSymbol))
            {
                AnnotationSymbol symbol = element as AnnotationSymbol;
                if (symbol == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (symbol.AnnotationSymbolType == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (symbol.AnnotationSymbolType.Family == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                eStatus = DrxElementSortedArray.addElementInMap(element, symbol.AnnotationSymbolType.Family.Id.IntegerValue, this.mElementArrayMaps[4]);
            }
            if (element.Category != null)
            {
                if (element is ElementType)
                {
                    eStatus = DrxElementSortedArray.addElementInMap(element, element.Category.Id.IntegerValue, this.mElementArrayMaps[2]);
                }
                else
                {
                    eStatus = DrxElementSortedArray.addElementInMap(element, element.Category.Id.IntegerValue, this.mElementArrayMaps[1]);
                }
            }
            return eStatus;
        }

        /// <summary>
        /// Loads every element of one category, instances and types alike, into the sorted arrays
        /// through insertElementToElementArray, looking up each element's level first. An empty
        /// category returns kOk; otherwise the status is that of the last insert.
        /// </summary>
        public ResultStatus insertElementCategoryToElementArray(BuiltInCategory category)
        {
            ResultStatus status = ResultStatus.kOk;
            ElementId categoryId = new ElementId(category);
            Autodesk.Revit.DB.Level level = null;
            FilteredElementCollector collector = new FilteredElementCollector(DrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kInvalidInput;
            }

            System.Collections.Generic.IList<Autodesk.Revit.DB.Element> list = collector.OfCategoryId(categoryId).ToElements();
            if (list == null)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (Autodesk.Revit.DB.Element element in list)
            {
                if (element == null)
                {
                    continue;
                }

                DrxUtil.getLevel(element, true, ref level);
                status = insertElementToElementArray(element, level);
            }

            return status;
        }

        /// <summary>
        /// Registers the object under its runtime type's GUID, the key that getObject and
        /// getTypeOfObject use.
        /// </summary>
        public ResultStatus registerObject(object @object)
        {
            if (@object == null)
            {
                return ResultStatus.kInvalidInput;
            }
            Guid gUID = @object.GetType().GUID;
            return this.mObjectTypes.add(gUID, @object);
        }

        public ResultStatus getObject(ref Guid guid, ref object @object)
        {
            object value = this.mObjectTypes.getValue(guid);
            @object = value;
            ResultStatus status = ResultStatus.kOk;
            if (value == null)
            {
                status = ResultStatus.kInvalidInput;
            }
            return status;
        }

        /// <summary>
        /// Scans the registered type GUIDs in order, comparing bytes against the 16-byte form from
        /// Guid.ToByteArray. The first match sets guid and returns kOk; with no match, guid is left
        /// as it was and kNotCompatible is returned.
        /// </summary>
        public ResultStatus getTypeOfObject(byte[] bytes, ref Guid guid)
        {
            Guid typeGuid = new Guid();
            System.IComparable key = null;
            object info = null;
            if (bytes == null)
            {
                return ResultStatus.kInvalidInput;
            }
            for (int i = 0; i < this.mObjectTypes.size(); i++)
            {
                this.mObjectTypes.getAt(i, ref key, ref info);
                typeGuid = (Guid)key;
                byte[] buffer = typeGuid.ToByteArray();
                if ((buffer != null) && System.Linq.Enumerable.SequenceEqual(bytes, buffer))
                {
                    guid = typeGuid;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotCompatible;
        }

        /// <summary>
        /// When the element id is already a key, the stored collection is replaced in place;
        /// otherwise a new entry is added. A second call for the same element therefore replaces
        /// the first collection.
        /// </summary>
        public ResultStatus setElementReferences(Autodesk.Revit.DB.Element elem, System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> refs)
        {
            ResultStatus status = ResultStatus.kOk;
            int index = 0;
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (refs == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (this.mElementReferencesMap.find(elem.Id.IntegerValue, ref index))
            {
                this.mElementReferencesMap.Values[index] = refs;
                return status;
            }
            status = this.mElementReferencesMap.add(elem.Id.IntegerValue, refs);
            return status;
        }

        /// <summary>
        /// Returns kOk even when nothing is stored. refs is then null, and it is also null when the
        /// stored collection is not a List&lt;ElementId&gt;.
        /// </summary>
        public ResultStatus getElementReferences(Autodesk.Revit.DB.Element elem, ref System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> refs)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            refs = this.mElementReferencesMap.getValue(elem.Id.IntegerValue) as System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the stacked-wall maps on first use, then fills walls with the member walls
        /// recorded for stackedWall.
        /// </summary>
        public ResultStatus getStackedWallWalls(Autodesk.Revit.DB.Element stackedWall, ElementArray walls)
        {
            if (stackedWall == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (walls == null)
            {
                return ResultStatus.kInvalidInput;
            }
            this.initStackedWallToWallsMap();
            DrxElementIdToElementIdArrayMap stackedWallToWallsMap = this.mStackedWallToWallsMap;
            if (stackedWallToWallsMap == null)
            {
                return ResultStatus.kInvalidInput;
            }
            return stackedWallToWallsMap.getAt(stackedWall, walls);
        }

        /// <summary>
        /// Succeeds only when the wall maps to exactly one stacked wall. Example: a member wall
        /// with one entry sets stackedWall to it and returns kOk, while a wall with no entry sets
        /// stackedWall to null and returns kNotCompatible. The using block disposes the temporary
        /// id array on every return.
        /// </summary>
        public ResultStatus getWallStackedWall(Autodesk.Revit.DB.Element wall, ref Autodesk.Revit.DB.Element stackedWall)
        {
            using (DrxElementIdArray array = new DrxElementIdArray())
            {
                if (wall == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                this.initStackedWallToWallsMap();

                DrxElementIdToElementIdArrayMap map = this.mWallToStackedWallMap;
                if (map == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                map.getAt(wall, array);
                if (array.Count == 1)
                {
                    Autodesk.Revit.DB.Element element;
                    element = array.getElementAt(0);
                    stackedWall = element;
                    if (element == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    return ResultStatus.kOk;
                }
                stackedWall = null;
                return ResultStatus.kNotCompatible;
            }
        }

        /// <summary>
        /// Builds the stacked wall to member walls map and its inverse once; reset drops them.
        /// </summary>
        private void initStackedWallToWallsMap()
        {
            // Both maps are created before the document check, so a null document leaves two empty
            // maps that count as built until reset.
            if (this.mStackedWallToWallsMap != null && this.mWallToStackedWallMap != null)
            {
                return;
            }
            this.mStackedWallToWallsMap = new DrxElementIdToElementIdArrayMap();
            this.mWallToStackedWallMap = new DrxElementIdToElementIdArrayMap();
            Document document = DrxContext.currentContext().document();
            if (document == null)
            {
                return;
            }
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Wall)))
            {
                Wall stackedWall = element as Wall;
                if (stackedWall == null || !stackedWall.IsStackedWall)
                {
                    continue;
                }
                // Each member is recorded in both directions, so getWallStackedWall can go from a
                // member back to its stacked wall.
                foreach (ElementId memberId in stackedWall.GetStackedWallMemberIds())
                {
                    Element member = document.GetElement(memberId);
                    if (member == null)
                    {
                        continue;
                    }
                    this.mStackedWallToWallsMap.add(stackedWall, member);
                    this.mWallToStackedWallMap.add(member, stackedWall);
                }
            }
        }

        /// <summary>
        /// The loaded family of that name, cached by name.
        /// </summary>
        public ResultStatus getFamilyByName(string familyName, ref Family family)
        {
            // The name comparison is exact and case-sensitive. Only hits are cached, so a name
            // that is not found causes a full family scan on every call.
            if (familyName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            family = this.mFamilyNameToElementMap.getValue(familyName) as Family;
            if (family != null)
            {
                return ResultStatus.kOk;
            }
            foreach (Element element in new FilteredElementCollector(DrxContext.currentContext().document()).OfClass(typeof(Family)))
            {
                if (element.Name == familyName)
                {
                    family = (Family)element;
                    this.mFamilyNameToElementMap.add(familyName, family);
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kFamilyNotFound;
        }

        /// <summary>
        /// Appends the placed elements whose type is a symbol of family.
        /// </summary>
        public ResultStatus getElementsOfFamily(Family family, ref ElementArray elements)
        {
            if (family == null || elements == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Every non-type element is scanned and its type resolved through GetTypeId. Elements
            // whose type is not a FamilySymbol are skipped, and families are matched by Id.
            Document document = DrxContext.currentContext().document();
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType())
            {
                FamilySymbol symbol = document.GetElement(element.GetTypeId()) as FamilySymbol;
                if (symbol != null && symbol.Family != null && symbol.Family.Id == family.Id)
                {
                    elements.Append(element);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// kOk with hostElem set when a wall of the document holds elem among its embedded inserts;
        /// kNotFound otherwise.
        /// </summary>
        public ResultStatus isEmbeddedCurtainWall(Element elem, ref Element hostElem)
        {
            // hostElem is cleared first, so it is null on every failure return.
            hostElem = null;
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            foreach (Element element in new FilteredElementCollector(DrxContext.currentContext().document()).OfClass(typeof(Wall)))
            {
                Wall wall = element as Wall;
                // elem itself is skipped when it is a wall.
                if (wall == null || wall.Id == elem.Id)
                {
                    continue;
                }
                // The FindInserts arguments ask for embedded walls only, excluding rectangular
                // openings, shadows and shared embedded inserts. The first wall that lists elem
                // wins.
                if (wall.FindInserts(false, false, true, false).Contains(elem.Id))
                {
                    hostElem = wall;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Null until getStackedWallWalls or getWallStackedWall builds the map, and null again
        /// after reset.
        /// </summary>
        public DrxElementIdToElementIdArrayMap StackedWallToWallsMap
        {
            get
            {
                return this.mStackedWallToWallsMap;
            }
        }
        /// <summary>
        /// The values line up with the mElementArrayMaps indices used by the insert and remove
        /// methods; kSize is their count, 5.
        /// </summary>
        public enum EType
        {
            kByType,
            kByCategoryElements,
            kByCategoryElementTypes,
            kByLevel,
            kByFamily,
            kSize
        }

        public void adc() { }

        #region IDisposable Support
        // IDisposable
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Each map is disposed in its own finally chain, so an exception from one Dispose
            // still lets the later ones run.
            if (disposing)
            {
                try
                {
                    mElementReferencesMap.Dispose();
                }
                finally
                {
                    try
                    {
                        mFamilyNameToElementMap.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mElementIdToElementMap.Dispose();

                        }
                        finally
                        {
                            try
                            {
                                mObjectTypes.Dispose();

                            }
                            finally
                            {
                                try
                                {
                                    mCategoryIds.Dispose();

                                }
                                finally
                                {
                                    try
                                    {
                                        mUniqueIdToElement.Dispose();

                                    }
                                    finally
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
