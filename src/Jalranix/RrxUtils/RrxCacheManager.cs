/*
 * Caches per-document lookups behind a shared instance and answers element queries against the
 * current context's document. Categories by built-in id and families by name are filled on demand:
 * a getter checks its map, then scans the document with a FilteredElementCollector and stores what
 * it finds. The plan-view elevation list is built in one pass on first use. Element references are
 * only stored and read back. A document-changed event reaches onEvent and clears these caches.
 * Dispose clears them the same way and then disposes each map. The static collector helpers keep
 * nothing and append into containers the caller owns.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Per-document lookups kept between calls: categories, element references, families by name,
    /// the floor-plan view elevations and the registered data prototypes. Everything but the
    /// prototypes is dropped by reset, which runs at the end of every command and on every
    /// document change.
    /// </summary>
    public partial class RrxCacheManager : RrxIEvents, IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance, handed out by getEventHandlerId as this handler's identity
        /// when events are dispatched.
        /// </summary>
        protected Guid mId;
        /// <summary>
        /// Created by instance() on its first call; the constructor is public, so other instances
        /// can exist beside this one.
        /// </summary>
        private static RrxCacheManager mpManager = null;
        /// <summary>
        /// Keyed by the BuiltInCategory cast to int.
        /// </summary>
        private readonly RrxMap mCategoryIds = new RrxMap();
        /// <summary>
        /// Keyed by the prototype's type GUID; reset leaves it alone, so only Dispose empties it.
        /// </summary>
        private readonly RrxMap mObjectTypes = new RrxMap();
        /// <summary>
        /// Keyed by the element's integer id; holds whatever collection setElementReferences was
        /// given.
        /// </summary>
        private readonly RrxMap mElementReferencesMap = new RrxMap();
        /// <summary>
        /// Keyed by the exact family name that matched Element.Name.
        /// </summary>
        private readonly RrxMap mFamilyNameToElementMap = new RrxMap();
        /// <summary>
        /// Null until getViewElevationArray builds it; reset disposes it and sets it back to null.
        /// </summary>
        private RrxArray mViewElevationArray;

        public RrxCacheManager()
        {
            mId = Guid.NewGuid();
        }

        /// <summary>
        /// Only kDocumentChanged clears anything; every other event type returns kOk without
        /// touching the caches.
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

        public static RrxCacheManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new RrxCacheManager();
            }
            return mpManager;
        }

        /// <summary>
        /// Clears the category, reference and family maps and drops the view list, but keeps the
        /// registered prototypes in mObjectTypes.
        /// </summary>
        public void reset()
        {
            this.mCategoryIds.removeAll();
            this.mElementReferencesMap.removeAll();
            this.mFamilyNameToElementMap.removeAll();
            if (this.mViewElevationArray != null)
            {
                this.mViewElevationArray.Dispose();
                // Nulling the field makes the next getViewElevationArray call rebuild the list
                // from the document.
                this.mViewElevationArray = null;
            }
        }

        /// <summary>
        /// Appends to elements. Rooms without a level or a location are dropped.
        /// </summary>
        public static ResultStatus getElementsByCategory(BuiltInCategory category, bool bIncludeElements, bool bIncludeTypes, RrxElementIdArray elements)
        {
            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }
            Document document = RrxContext.currentContext().document();
            if (document == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = ResultStatus.kOk;
            if (bIncludeElements)
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WhereElementIsNotElementType().OfCategory(category);
                status = elements.add(collector.ToElementIds());
                if (category == BuiltInCategory.OST_Rooms)
                {
                    // Walks backwards so removeAt does not shift entries not yet visited; with 8
                    // ids, removing index 5 leaves indices 0 to 4 where they were.
                    for (int i = elements.Count - 1; i >= 0; i--)
                    {
                        Room room = elements.getElementAt(i) as Room;
                        if (room == null || room.Level == null || room.Location == null)
                        {
                            elements.removeAt(i);
                        }
                    }
                }
            }
            if (bIncludeTypes)
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WhereElementIsElementType().OfCategory(category);
                // status reports only the last add performed, so a type pass overwrites the result
                // of the element pass.
                status = elements.add(collector.ToElementIds());
            }
            return status;
        }

        /// <summary>
        /// Appends the elements (and types) of the category to elements, with those of the linked
        /// documents where bIncludeLinks is set.
        /// </summary>
        public static ResultStatus getElementsByCategory(BuiltInCategory category, bool bIncludeElements, bool bIncludeTypes, bool bIncludeLinks, ref List<Element> elements)
        {
            if (elements == null)
            {
                // Unlike the other overload, a null list is created here rather than rejected, and
                // the caller receives it through the ref.
                elements = new List<Element>();
            }
            Document document = RrxContext.currentContext().document();
            if (document == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The host document comes first, then each link that has a loaded document; a link
            // whose GetLinkDocument is null is skipped.
            List<Document> documents = new List<Document> { document };
            if (bIncludeLinks)
            {
                foreach (RevitLinkInstance link in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)))
                {
                    if (link.GetLinkDocument() != null)
                    {
                        documents.Add(link.GetLinkDocument());
                    }
                }
            }
            foreach (Document doc in documents)
            {
                if (bIncludeElements)
                {
                    // Linked elements are added as they are in their own document, with no link
                    // transform applied.
                    elements.AddRange(new FilteredElementCollector(doc).WhereElementIsNotElementType().OfCategory(category).ToElements());
                }
                if (bIncludeTypes)
                {
                    elements.AddRange(new FilteredElementCollector(doc).WhereElementIsElementType().OfCategory(category).ToElements());
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the ids of the elements and/or element types of the given class to elements.
        /// </summary>
        public static ResultStatus getElementsByClass(Type type, bool bIncludeElements, bool bIncludeTypes, RrxElementIdArray elements)
        {
            if (elements == null || type == null)
            {
                return ResultStatus.kInvalidInput;
            }
            Document document = RrxContext.currentContext().document();
            if (document == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = ResultStatus.kOk;
            if (bIncludeElements)
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WhereElementIsNotElementType().OfClass(type);
                status = elements.add(collector.ToElementIds());
            }
            if (bIncludeTypes)
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WhereElementIsElementType().OfClass(type);
                status = elements.add(collector.ToElementIds());
            }
            return status;
        }

        /// <summary>
        /// A category that the document does not know is not cached.
        /// </summary>
        public ResultStatus getCategory(BuiltInCategory categoryID, ref Category category)
        {
            // A hit returns at once; the key does not include the document, so an entry serves
            // until reset clears it.
            category = this.mCategoryIds.getValue((int)categoryID) as Category;
            if (category == null)
            {
                category = RrxContext.currentContext().document().Settings.Categories.get_Item(categoryID);
                if (category == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                this.mCategoryIds.add((int)categoryID, category);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A second call for the same element replaces the stored list.
        /// </summary>
        public ResultStatus setElementReferences(Element elem, ICollection<ElementId> refs)
        {
            if (elem == null || refs == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // setValue replaces any list already stored under the element's id.
            return this.mElementReferencesMap.setValue(elem.Id.IntegerValue, refs);
        }

        /// <summary>
        /// refs is null when nothing is stored for the element.
        /// </summary>
        public ResultStatus getReferences(Element elem, ref List<ElementId> refs)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The as-cast gives null for a stored collection that is not a List<ElementId>, for
            // example a HashSet passed to setElementReferences.
            refs = this.mElementReferencesMap.getValue(elem.Id.IntegerValue) as List<ElementId>;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// bFromGroup tells whether the element belongs to a model group.
        /// </summary>
        public ResultStatus getReferences(Element elem, ref bool bFromGroup, ref List<ElementId> refs)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ElementId groupId = elem.GroupId;
            // An element outside any group has GroupId equal to InvalidElementId, which gives
            // false here.
            bFromGroup = groupId != null && groupId != ElementId.InvalidElementId;
            return getReferences(elem, ref refs);
        }

        public ResultStatus getFamilyByName(string familyName, ref Family family)
        {
            if (familyName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The cache is checked first; only a miss pays for the scan below.
            family = this.mFamilyNameToElementMap.getValue(familyName) as Family;
            if (family != null)
            {
                return ResultStatus.kOk;
            }
            FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document());
            // Linear scan over every family; the first name match is cached and returned. A miss
            // caches nothing, so each later call for that name scans again.
            foreach (Element element in collector.OfClass(typeof(Family)))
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
            Document document = RrxContext.currentContext().document();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // Visits every non-type element of the document; an element with no type yields
            // InvalidElementId, GetElement returns null for it, and the symbol test fails.
            foreach (Element element in collector.WhereElementIsNotElementType())
            {
                FamilySymbol symbol = document.GetElement(element.GetTypeId()) as FamilySymbol;
                // Families are compared by Id rather than by reference, so a different Family
                // object for the same element still matches.
                if (symbol != null && symbol.Family != null && symbol.Family.Id == family.Id)
                {
                    elements.Append(element);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Plan views with their level's elevation, as RrxIntDoubleId (view id, elevation); built
        /// on first use after a reset.
        /// </summary>
        public RrxArray getViewElevationArray()
        {
            if (this.mViewElevationArray == null)
            {
                this.mViewElevationArray = new RrxArray(false, false, -1);
                FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document());
                foreach (Element element in collector.OfClass(typeof(ViewPlan)))
                {
                    ViewPlan view = element as ViewPlan;
                    // View templates and views without a generating level are left out, so only
                    // real plans with an elevation are listed.
                    if (view == null || view.IsTemplate || view.GenLevel == null)
                    {
                        continue;
                    }
                    RrxIntDoubleId id = new RrxIntDoubleId();
                    id.mnId = view.Id.IntegerValue;
                    // Level.Elevation is in Revit's internal units (feet).
                    id.mdId = view.GenLevel.Elevation;
                    this.mViewElevationArray.add(id);
                }
            }
            return this.mViewElevationArray;
        }

        /// <summary>
        /// kOk with hostElem set when a wall of the document holds elem among its embedded inserts;
        /// kNotFound otherwise.
        /// </summary>
        public ResultStatus isEmbeddedCurtainWall(Element elem, ref Element hostElem)
        {
            hostElem = null;
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document());
            // Every wall in the document is tried, and FindInserts is called once per wall until
            // one holds elem.
            foreach (Element element in collector.OfClass(typeof(Wall)))
            {
                Wall wall = element as Wall;
                if (wall == null || wall.Id == elem.Id)
                {
                    continue;
                }
                // The arguments ask only for embedded walls: no rectangular openings, no shadows
                // and no shared embedded inserts.
                if (wall.FindInserts(false, false, true, false).Contains(elem.Id))
                {
                    hostElem = wall;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Family instances, openings and panels give their host; a wall that is part of a
        /// stacked wall gives the stacked wall.
        /// </summary>
        public ResultStatus getElementHost(Element elem, ref Element host)
        {
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            host = null;
            // FamilyInstance, Opening and Panel are tried in that order; the first non-null host
            // wins and later checks are skipped.
            FamilyInstance familyInstance = elem as FamilyInstance;
            if (familyInstance != null)
            {
                host = familyInstance.Host;
            }
            Opening opening = elem as Opening;
            if (host == null && opening != null)
            {
                host = opening.Host;
            }
            Panel panel = elem as Panel;
            if (host == null && panel != null)
            {
                host = panel.Host;
            }
            if (host != null)
            {
                Element stackedWall = null;
                // A host that is not a wall makes getWallStackedWall return kInvalidInput, and
                // host stays as it was.
                if (getWallStackedWall(host, ref stackedWall) == ResultStatus.kOk)
                {
                    host = stackedWall;
                }
            }
            return host != null ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// kOk only for a wall that is a member of a stacked wall; stackedWall is null otherwise.
        /// </summary>
        public ResultStatus getWallStackedWall(Element wall, ref Element stackedWall)
        {
            stackedWall = null;
            Wall pWall = wall as Wall;
            if (pWall == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // A plain wall gives kNotFound, which getElementHost reads as keeping the wall itself.
            if (!pWall.IsStackedWallMember)
            {
                return ResultStatus.kNotFound;
            }
            // The owner is looked up in the wall's own document rather than the current context's
            // document.
            stackedWall = pWall.Document.GetElement(pWall.StackedWallOwnerId);
            return stackedWall != null ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// Keeps a prototype per data class, keyed by the class GUID.
        /// </summary>
        public ResultStatus registerObject(object @object)
        {
            if (@object == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // One entry per class: registering a second object of the same class replaces the
            // first.
            return this.mObjectTypes.setValue(@object.GetType().GUID, @object);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // reset runs first so the view list is disposed before the maps themselves are
                // disposed.
                this.reset();
                this.mCategoryIds.Dispose();
                this.mObjectTypes.Dispose();
                this.mElementReferencesMap.Dispose();
                this.mFamilyNameToElementMap.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // With Dispose(true) already done, finalization has nothing left to release.
            GC.SuppressFinalize(this);
        }
    }
}
