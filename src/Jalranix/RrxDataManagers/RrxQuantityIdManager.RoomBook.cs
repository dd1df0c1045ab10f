using System.Collections.Generic;
using Autodesk.Revit.DB;

using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// The room book's share of the quantity id manager: showing and hiding the quantity ids and
    /// the finish symbols (material tags) in the active view, for the toggle commands.
    /// </summary>
    public partial class RrxQuantityIdManager
    {
        /// <summary>
        /// Hides the quantity id tags (bFinishSymbols false) or the finish symbols of the quantity
        /// ids (true) in the active view when any of them is shown, else shows them all again.
        /// </summary>
        public ResultStatus toggleHide(bool bFinishSymbols)
        {
            RrxContext context = RrxContext.currentContext();
            View view = context == null || context.document() == null ? null : context.document().ActiveView;
            if (view == null)
                return ResultStatus.kInvalidInput;
            checkIdsCache();
            List<ElementId> ids = new List<ElementId>();
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                RrxQuantityIdData data = mIdsCache[index];
                if (data == null)
                    continue;
                if (!bFinishSymbols)
                {
                    if (data.TagElement != null)
                        ids.Add(data.TagElement.Id);
                    continue;
                }
                if (data.Element != null)
                    ids.Add(data.Element.Id);
                for (int tag = 0; tag < data.MaterialTags.size(); tag++)
                {
                    RrxFinishMaterialData materialData = data.MaterialTags.getAt(tag) as RrxFinishMaterialData;
                    if (materialData == null)
                        continue;
                    foreach (object item in materialData.MaterialTags)
                    {
                        RrxElementId id = item as RrxElementId;
                        if (id != null && id.ElementId != null && id.ElementId != ElementId.InvalidElementId)
                            ids.Add(id.ElementId);
                    }
                }
            }
            if (ids.Count == 0)
                return ResultStatus.kNotFound;
            bool anyShown = ids.Exists(id => !view.IsHidden(id));
            // The toggle command's transaction is open.
            if (anyShown)
                view.HideElements(ids);
            else
                view.UnhideElements(ids);
            return ResultStatus.kOk;
        }

        // The room book's quantity-id state: the algorithm that asks for ids, the tag families of
        // the finish symbols and finish materials, and the ids created while a dialog records.
        private RrxAlgorithm mAlgorithm;
        private readonly RrxFinishSymbolFamily mFinishSymbolFamily = new RrxFinishSymbolFamily();
        private readonly RrxFamily mFinishMaterialFamily = new RrxFamily("FileFamilyFinishMaterial", "", RrxFamily.Type.kSpecialtyEquipmentType);
        private List<RrxQuantityIdData> mRecordedNewIds;

        public RrxAlgorithm Algorithm
        {
            get { return mAlgorithm; }
            set { mAlgorithm = value; }
        }

        public RrxFamily FinishSymbolFamily
        {
            get { return mFinishSymbolFamily; }
        }

        public RrxFamily FinishMaterialFamily
        {
            get { return mFinishMaterialFamily; }
        }

        /// <summary>
        /// The module's own tag instances (quantity ids, finish symbols and finish materials) are
        /// no room elements: the prompts skip them.
        /// </summary>
        public bool isCADSoftTag(Element element)
        {
            if (element == null)
                return false;
            return mQuantityIdFamily.isFamilyInstances(element) || mFinishSymbolFamily.isFamilyInstances(element)
                || mFinishMaterialFamily.isFamilyInstances(element);
        }

        public ResultStatus resetProjectResource()
        {
            mQuantityIdFamily.resetProjectResource();
            mFinishSymbolFamily.resetProjectResource();
            return mFinishMaterialFamily.resetProjectResource();
        }

        public ResultStatus setCultureToProjectResource(Culture culture)
        {
            mQuantityIdFamily.setCultureToProjectResource(culture, null);
            mFinishSymbolFamily.setCultureToProjectResource(culture, null);
            return mFinishMaterialFamily.setCultureToProjectResource(culture, null);
        }

        /// <summary>
        /// Ids created from now on are recorded, so endRecordingNewIds can take them back when
        /// the dialog is cancelled.
        /// </summary>
        public void startRecordingNewIds()
        {
            mRecordedNewIds = new List<RrxQuantityIdData>();
        }

        /// <summary>
        /// Stops recording; with bUndo the ids created meanwhile are removed with their tags.
        /// </summary>
        public void endRecordingNewIds(bool bUndo)
        {
            List<RrxQuantityIdData> recorded = mRecordedNewIds;
            mRecordedNewIds = null;
            if (!bUndo || recorded == null)
                return;
            foreach (RrxQuantityIdData data in recorded)
            {
                ElementId created = null;
                ElementId inView = null;
                data.State = 0;
                if (data.TagElement != null)
                    data.flushData(ref created, ref inView);
                mIdsCache.Remove(data);
            }
        }

        /// <summary>
        /// Ids marked for deletion (state 0) and not yet flushed are kept after all.
        /// </summary>
        public void undoDeleteQids()
        {
            checkIdsCache();
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                RrxQuantityIdData data = mIdsCache[index];
                if (data != null && data.State == 0)
                    data.State = 1;
            }
        }

        /// <summary>
        /// Writes the pending state of every cached id (or of the given ids) to the model: new tags
        /// are placed, moved ones repositioned, deleted ones removed.
        /// </summary>
        public ResultStatus flushTagData()
        {
            return flushTagData(null);
        }

        public ResultStatus flushTagData(List<int> ids)
        {
            checkIdsCache();
            ResultStatus status = ResultStatus.kOk;
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                RrxQuantityIdData data = mIdsCache[index];
                if (data == null || (ids != null && !ids.Contains(data.Id)))
                    continue;
                ElementId created = null;
                ElementId inView = null;
                ResultStatus result = data.flushData(ref created, ref inView);
                if (result == ResultStatus.kOk && created != null && inView != null)
                    result = createTag(data, created, inView);
                if (result != ResultStatus.kOk && result != ResultStatus.kRemoved)
                    status = result;
            }
            return status;
        }

        /// <summary>
        /// The finish symbol created (or found without its tag) by a flush gets its quantity id in
        /// the view, its leader ending at the symbol; the symbol keeps the id's data.
        /// </summary>
        private ResultStatus createTag(RrxQuantityIdData data, ElementId symbolId, ElementId viewId)
        {
            Document document = RrxContext.currentContext().document();
            Element symbol = document.GetElement(symbolId);
            View view = document.GetElement(viewId) as View;
            AnnotationSymbolType tagType = mQuantityIdFamily.FirstAnnotationSymbolType;
            if (symbol == null || view == null || tagType == null || data.TagPosition == null)
                return ResultStatus.kInvalidInput;
            AnnotationSymbol tag = document.Create.NewFamilyInstance(data.TagPosition, tagType, view) as AnnotationSymbol;
            if (tag == null)
                return ResultStatus.kError;
            tag.addLeader();
            foreach (Leader leader in tag.GetLeaders())
                leader.End = data.LeaderPosition;
            data.TagElement = tag;
            data.State = 1;
            return data.setParameters(symbol);
        }

        /// <summary>
        /// Ends a calculation: a cancelled one takes back the ids it created, a finished one
        /// writes them all.
        /// </summary>
        public ResultStatus finishAllRoomQuantities(bool finalCalculation, bool wasCancelled)
        {
            if (wasCancelled)
            {
                endRecordingNewIds(true);
                return ResultStatus.kOk;
            }
            return finalCalculation ? flushTagData() : ResultStatus.kOk;
        }

        public ResultStatus getQuantityIdDataFromId(int id, ref RrxQuantityIdData data)
        {
            checkIdsCache();
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                if (mIdsCache[index] != null && mIdsCache[index].Id == id)
                {
                    data = mIdsCache[index];
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }

        // The lookups: an id belongs to its owning element in its room, and where the caller
        // names one, to the surface (its id) or the boundary segment it was made for. A found id
        // gives kNotModified.
        private RrxQuantityIdData findQuantityId(Element elem, Element room, int surfaceId, RrxCurveCore segment)
        {
            if (elem == null)
                return null;
            checkIdsCache();
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                RrxQuantityIdData data = mIdsCache[index];
                if (data == null || data.State == 0 || data.OwningElementId != elem.Id)
                    continue;
                if (room != null && (data.OwningRoom == null || data.OwningRoom.Id != room.Id))
                    continue;
                if (surfaceId >= 0 && data.OwningUniqueId != surfaceId)
                    continue;
                if (segment != null && data.OwningSegment != null
                    && !(data.OwningSegment.startPoint.IsAlmostEqualTo(segment.startPoint) && data.OwningSegment.endPoint.IsAlmostEqualTo(segment.endPoint)))
                    continue;
                return data;
            }
            return null;
        }

        private RrxQuantityIdData addQuantityId(Element elem, Element room, int surfaceId, RrxCurveCore segment, Transform trans)
        {
            checkIdsCache();
            int next = 0;
            for (int index = 0; index < mIdsCache.Count; index++)
                if (mIdsCache[index] != null && mIdsCache[index].Id > next)
                    next = mIdsCache[index].Id;
            RrxQuantityIdData data = new RrxQuantityIdData();
            data.Id = next + 1;
            data.OwningElement = elem;
            data.OwningRoom = room;
            data.OwningUniqueId = surfaceId;
            data.OwningSegment = segment;
            data.Trans = trans;
            // The tag and the finish symbol are the first types of their families, shown in the
            // floor plan of the room's level.
            Level level = null;
            View planView = null;
            if (room != null)
                RrxUtil.getLevel(room, ref level);
            RrxUtil.getFirstFloorPlanViewByHeight(level == null ? 0.0 : level.ProjectElevation, ref planView);
            mQuantityIdFamily.getFamilyTypes();
            mFinishSymbolFamily.getFamilyTypes();
            data.setTagParameters(null, null, mQuantityIdFamily.FirstSymbol, mFinishSymbolFamily.FirstSymbol, planView);
            // A new id gets its tag at the next flush.
            data.State = 2;
            mIdsCache.Add(data);
            if (mRecordedNewIds != null)
                mRecordedNewIds.Add(data);
            return data;
        }

        public ResultStatus getQuantityId(int surfaceId, Element elem, Element room, ref RrxQuantityIdData data)
        {
            data = findQuantityId(elem, room, surfaceId, null);
            return data == null ? ResultStatus.kNotFound : ResultStatus.kNotModified;
        }

        public ResultStatus getQuantityId(RrxArray touchingProfile, Element elem, Element parent, object surface, ref RrxQuantityIdData data)
        {
            data = findQuantityId(elem, parent, -1, null);
            return data == null ? ResultStatus.kNotFound : ResultStatus.kNotModified;
        }

        public ResultStatus getQuantityId(RrxCurveCore segment, int surfaceId, Element elem, Element parent, ref RrxQuantityIdData data)
        {
            data = findQuantityId(elem, parent, surfaceId, segment);
            return data == null ? ResultStatus.kNotFound : ResultStatus.kNotModified;
        }

        /// <summary>
        /// All ids of the element in the room; kNotModified when there is one at least (a found id,
        /// as the other lookups answer and setQuantityId takes it).
        /// </summary>
        public ResultStatus getQuantityId(Element elem, Element room, Transform trans, ref RrxArray ids)
        {
            return getQuantityId(elem, room, ref ids);
        }

        public ResultStatus getQuantityId(Element elem, Element room, ref RrxArray ids)
        {
            if (elem == null || ids == null)
                return ResultStatus.kInvalidInput;
            checkIdsCache();
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                RrxQuantityIdData data = mIdsCache[index];
                if (data != null && data.State != 0 && data.OwningElementId == elem.Id
                    && (room == null || (data.OwningRoom != null && data.OwningRoom.Id == room.Id)))
                    ids.add(data);
            }
            return ids.size() > 0 ? ResultStatus.kNotModified : ResultStatus.kNotFound;
        }

        public ResultStatus createQuantityId(int surfaceId, Element elem, Element room, ref RrxQuantityIdData data)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            data = addQuantityId(elem, room, surfaceId, null, null);
            return ResultStatus.kOk;
        }

        public ResultStatus createQuantityId(RrxArray touchingProfile, Element elem, Element parent, object surface, ref RrxQuantityIdData data)
        {
            return createQuantityId(-1, elem, parent, ref data);
        }

        public ResultStatus createQuantityId(RrxCurveCore segment, int surfaceId, Element elem, Element parent, ref RrxQuantityIdData data)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            data = addQuantityId(elem, parent, surfaceId, segment, null);
            return ResultStatus.kOk;
        }

        public ResultStatus createQuantityId(Element elem, Element room, Transform trans, ref RrxArray ids)
        {
            if (elem == null || ids == null)
                return ResultStatus.kInvalidInput;
            ids.add(addQuantityId(elem, room, -1, null, trans));
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A manual area holds one quantity id per element it counts: missing ids are created for
        /// the element, ids beyond the count are dropped from the list.
        /// </summary>
        public ResultStatus updateQidsForManualAreas(List<int> quantityIds, Element elem, int count, Element room)
        {
            if (quantityIds == null || elem == null)
                return ResultStatus.kInvalidInput;
            while (quantityIds.Count > count)
                quantityIds.RemoveAt(quantityIds.Count - 1);
            while (quantityIds.Count < count)
                quantityIds.Add(addQuantityId(elem, room, -1, null, null).Id);
            return ResultStatus.kOk;
        }

        public ResultStatus updateQidsForManualAreas(List<int> quantityIds, RrxArray elements, Element room)
        {
            if (quantityIds == null || elements == null)
                return ResultStatus.kInvalidInput;
            int count = 0;
            for (int index = 0; index < elements.size(); index++)
            {
                object item = elements.getAt(index);
                Element elem = item as Element;
                if (elem == null && item is RrxElementId)
                    elem = ((RrxElementId)item).getElement();
                if (elem == null)
                    continue;
                if (count >= quantityIds.Count)
                    quantityIds.Add(addQuantityId(elem, room, -1, null, null).Id);
                count++;
            }
            while (quantityIds.Count > count)
                quantityIds.RemoveAt(quantityIds.Count - 1);
            return ResultStatus.kOk;
        }
    }
}
