using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// The area calculation's room manager (DrxRoomManagerBase with what the area
   /// calculation adds): the cache of the rooms read in the current command with their room data,
   /// the room tag families, the room categories, the readers of the stored room and subarea data,
   /// and the area calculation over a set of rooms.
   /// </summary>
   public class DrxRoomManager : DrxRoomManagerBase, DrxIClonedElements, DrxIImportData, IDisposable
   {
      private static DrxRoomManager mpManager = null;

      private readonly DrxRoomTagMap mRoomTagMap = new DrxRoomTagMap();
      private readonly DrxSortedElementMap mCacheRooms = new DrxSortedElementMap();
      private readonly Dictionary<int, DrxCacheInsertData> mCacheInserts = new Dictionary<int, DrxCacheInsertData>();
      private readonly List<DrxRoomCategoryData> mRoomCategories = new List<DrxRoomCategoryData>();
      private bool mbJustImportedProject = false;
      private bool mbCheckUseCalculationOnlyOnce = false;
      private YesNo mRoomAssignmentsFileFound = YesNo.kNone;
      private double mdComputationHeight = 0.0;

      public static DrxRoomManager instance()
      {
         if (mpManager == null)
         {
            mpManager = new DrxRoomManager();
            // The base's callers (options, quantity ids) reach the area calculation's readers.
            setInstanceBase(mpManager);
         }
         return mpManager;
      }

      #region cache of the rooms

      /// <summary>
      /// The cache entry of a room, made (with the room's stored data) on first request.
      /// </summary>
      public ResultStatus getRoomFromCache(Element elem, ref DrxCacheRoomData cachedData)
      {
         cachedData = null;
         Room room = elem as Room;
         if (room == null)
            return ResultStatus.kInvalidInput;
         cachedData = mCacheRooms.getAt(room) as DrxCacheRoomData;
         if (cachedData != null)
            return ResultStatus.kOk;

         PrilavelRoomData roomData = new PrilavelRoomData();
         using (DrxPersistencyContext context = new DrxPersistencyContext(PersistencyType.kXML))
         {
            context.Element = room;
            roomData.getParameters(context);
         }
         roomData.Element = room;
         cachedData = new DrxCacheRoomData(room, roomData);
         return mCacheRooms.insertSorted(room, cachedData);
      }

      /// <summary>
      /// The cache entry of a room when it was read already in this command, else null.
      /// </summary>
      public DrxCacheRoomData getCachedRoomData(Element elem)
      {
         return elem == null ? null : mCacheRooms.getAt(elem) as DrxCacheRoomData;
      }

      public ResultStatus getRoomData(Element elem, ref PrilavelRoomData roomData)
      {
         DrxCacheRoomData cachedData = null;
         ResultStatus status = getRoomFromCache(elem, ref cachedData);
         roomData = cachedData?.mRoomData;
         return roomData == null ? ResultStatus.kNotFound : status;
      }

      /// <summary>
      /// The room's data for an output: a copy of the cached data of the room, with the room group
      /// it is put out in (none for a room no group holds).
      /// </summary>
      public ResultStatus getRoomDataForExport(Element room, Element roomGroup, ref DrxRoomDataForExport roomData)
      {
         PrilavelRoomData cached = null;
         ResultStatus status = getRoomData(room, ref cached);
         roomData = null;
         if (cached == null)
            return status;
         roomData = new DrxRoomDataForExport();
         roomData.copyFrom(cached);
         roomData.GroupId.setElement(roomGroup);
         return status;
      }

      /// <summary>
      /// The facing and the host of a door or window (a niche), read once per command.
      /// </summary>
      public DrxCacheInsertData getInsertCacheData(ElementId insertId)
      {
         if (insertId == null)
            return null;
         DrxCacheInsertData data;
         if (mCacheInserts.TryGetValue(insertId.IntegerValue, out data))
            return data;
         FamilyInstance insert = DrxContext.currentContext().document().GetElement(insertId) as FamilyInstance;
         if (insert == null)
            return null;
         data = new DrxCacheInsertData(insert);
         mCacheInserts[insertId.IntegerValue] = data;
         return data;
      }

      public DrxSortedElementMap CacheRooms
      {
         get { return mCacheRooms; }
      }

      #endregion

      #region area calculation

      /// <summary>
      /// Computes the rooms of the calculation type's selection (all rooms of the project when it
      /// selects none), writes their areas to them, computes its room groups, exports both to the
      /// area schedules when it generates project data and marks the calculation done (in the options kept in the project).
      /// </summary>
      public ResultStatus computeAreaCalculation(DrxAreaCalculationType areaCalculationType)
      {
         if (areaCalculationType == null)
            return ResultStatus.kInvalidInput;
         using (ElementArray rooms = new ElementArray())
         {
            areaCalculationType.Selection.updateRoomSelection();
            DrxUtil.copy(rooms, areaCalculationType.Selection.RoomSelection);
            if (rooms.Size == 0)
               getAllRoomsInProject(rooms);
            using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
            {
               ResultStatus status = computeRoomDatas(context, rooms);
               foreach (Element room in rooms)
               {
                  DrxCacheRoomData cachedData = getCachedRoomData(room);
                  if (cachedData == null || !cachedData.Computed)
                     continue;
                  using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kXML))
                  {
                     persistencyContext.Element = room;
                     if (cachedData.mRoomData.setParameters(persistencyContext) != ResultStatus.kOk)
                        status = ResultStatus.kFail;
                  }
               }
               DrxAreaCalculationManager.instance().LastCalculatedAreaCalculationType = areaCalculationType;
               // The selection's room groups sum their rooms' areas; then, when the calculation
               // type generates project data, the rows of the rooms and groups go to the area
               // schedules (the export's purge takes its tags whose room or group is gone), as the
               // calculation's last step.
               foreach (Element roomGroup in areaCalculationType.Selection.RoomGroups)
               {
                  DrxRoomGroupData roomGroupData = null;
                  DrxRoomGroupManager.instance().getRoomGroupData(roomGroup, false, ref roomGroupData);
               }
               DrxRoomGroupManager.instance().computeRoomGroupDatas();
               if (areaCalculationType.ExportToSchedule.isSetFlag((uint)AreaBookExportToSchedule.kGenerateProjectData))
               {
                  using (DrxAlgorithmExportToSchedule export = new DrxAlgorithmExportToSchedule())
                  {
                     if (export.init() != ResultStatus.kOk || export.run() != ResultStatus.kOk)
                        status = ResultStatus.kFail;
                     export.end();
                  }
               }
               completeAreaCalculation();
               // The calculation ran: the options kept in the project say so (Output reads it).
               DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
               if (status == ResultStatus.kOk && options != null)
               {
                  options.AreaCalculationFirstTimeExecuted = YesNo.kYes;
                  using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
                     options.setParameters(persistencyContext);
               }
               return status;
            }
         }
      }

      /// <summary>
      /// Computes each placed room's areas from its subareas (PrilavelRoomData.computeArea).
      /// </summary>
      public ResultStatus computeRoomDatas(DrxAreaCalculationContext context, ElementArray rooms)
      {
         if (context == null || rooms == null)
            return ResultStatus.kInvalidInput;
         ResultStatus status = ResultStatus.kOk;
         foreach (Element elem in rooms)
         {
            Room room = elem as Room;
            if (room == null || !isRoomNotDeleted(room))
               continue;
            DrxCacheRoomData cachedData = null;
            if (getRoomFromCache(room, ref cachedData) != ResultStatus.kOk || cachedData == null
               || cachedData.mRoomData.computeArea(context) != ResultStatus.kOk)
            {
               status = ResultStatus.kFail;
               continue;
            }
            cachedData.Computed = true;
         }
         return status;
      }

      /// <summary>
      /// The cache entries of this calculation are done; the next calculation reads them again.
      /// </summary>
      public void completeAreaCalculation()
      {
         mbCheckUseCalculationOnlyOnce = false;
      }

      /// <summary>
      /// The computation height the height lines under the roof were drawn with; the number of
      /// heights counts up.
      /// </summary>
      public void setComputationHeights(double dComputationHeight, ref int nHeightNumber)
      {
         mdComputationHeight = dComputationHeight;
         ++nHeightNumber;
      }

      /// <summary>
      /// Every calculation type of the project is checked against the current standard: the last
      /// edited one must still exist.
      /// </summary>
      public void checkLastAreaCalculationTypes()
      {
         DrxAreaCalculationManager manager = DrxAreaCalculationManager.instance();
         if (manager.LastEditedAreaCalculationType == null)
            manager.LastEditedAreaCalculationType = DrxAreaCalculationType.mDefaultData;
      }

      /// <summary>
      /// Whether the options' level plan views changed against oldData: kOk when each level kept
      /// its view, kParameterValueAltered when one took another.
      /// </summary>
      public ResultStatus checkLevelViewPlans(DrxLevelPlanViewData oldData)
      {
         DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
         if (oldData == null || options == null)
            return ResultStatus.kInvalidInput;
         return oldData.getLevelViewPlanChanges(options.LevelPlanViewData) == null ? ResultStatus.kOk : ResultStatus.kParameterValueAltered;
      }

      #endregion

      #region room categories and tags

      /// <summary>
      /// The room assignments file is looked for again by the next check.
      /// </summary>
      public void forceRoomAssignmentsFileToBeChecked()
      {
         mRoomAssignmentsFileFound = YesNo.kNone;
      }

      /// <summary>
      /// The room tag of a room in the current document, if it has one.
      /// </summary>
      public ResultStatus getRoomTag(Room room, ref RoomTag roomTag)
      {
         roomTag = null;
         if (room == null)
            return ResultStatus.kInvalidInput;
         foreach (Element elem in new FilteredElementCollector(DrxContext.currentContext().document()).OfClass(typeof(RoomTag)))
         {
            RoomTag tag = elem as RoomTag;
            if (tag != null && tag.Room != null && tag.Room.Id == room.Id)
            {
               roomTag = tag;
               return ResultStatus.kOk;
            }
         }
         return ResultStatus.kNotFound;
      }

      /// <summary>
      /// The room tag families are found again in the next project.
      /// </summary>
      public void resetProjectResource()
      {
         mRoomTagMap.reset();
      }

      public DrxRoomTagMap RoomTagMap { get { return mRoomTagMap; } }

      /// <summary>
      /// The room categories: the room assignment types of the project (the items of the room
      /// assignment dictionary, read from its family's types), read anew on each call.
      /// </summary>
      public List<DrxRoomCategoryData> RoomCategories
      {
         get
         {
            mRoomCategories.Clear();
            DrxDictionaryBaseData dictionary = DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE");
            DrxArrayContext items = dictionary?.getDictionaryItems();
            for (int i = 0; items != null && i < items.size(); ++i)
            {
               DrxRoomCategoryData category = (items.getAt(i) as DrxRoomCategoryDictionaryItemData)?.RoomCategoryData;
               if (category != null)
                  mRoomCategories.Add(category);
            }
            return mRoomCategories;
         }
      }

      public YesNo RoomAssignmentsFileFound { get { return mRoomAssignmentsFileFound; } }

      public bool JustImportedProject
      {
         get { return mbJustImportedProject; }
         set { mbJustImportedProject = value; }
      }

      public bool CheckUseCalculationOnlyOnce
      {
         get { return mbCheckUseCalculationOnlyOnce; }
         set { mbCheckUseCalculationOnlyOnce = value; }
      }

      #endregion

      #region readers of the stored room and subarea data

      /// <summary>
      /// Reads the subarea tag's name, areas and circumference; the other values stay as passed in.
      /// </summary>
      public ResultStatus getSubRoomDataParameters(DrxPersistencyContext context, ref string sName, ref double dLivingArea,
         ref double dUnfinishedArea, ref double dRealArea, ref double dCircumference, ref YesNo signPositive,
         ref int nAccountability, ref YesNo heightComputable, ElementArray elements, ref Element profileGroup,
         ref SubRoomType subRoomType, ref YesNo ignore, ref int nOtherData, ref Element room, DrxGeProfile profile,
         ref double dFixedReduction, ref double dUnfinishedFixedReductionArea, ref bool bIsReductionByEdges,
         List<double> byEdgesReduction, ref byte[] overrideFlags, DrxElementIdArray elementTypes, DrxElementId scheduleElementId)
      {
         Element elem = context?.Element;
         if (elem == null)
            return ResultStatus.kInvalidInput;
         DrxResourceManager resMgr = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project, DrxUtil.getCommonAssembly());
         if (resMgr == null)
            return ResultStatus.kError;

         // Results of these reads are ignored; a missing parameter leaves the caller's value unchanged.
         DrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagName"), ref sName);
         DrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagLivingArea"), ref dLivingArea);
         DrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagUnfinishedArea"), ref dUnfinishedArea);
         DrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagRealArea"), ref dRealArea);
         DrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagCircumference"), ref dCircumference);
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Reads a room's name, areas and circumference from the host room; the other values stay as
      /// passed in.
      /// </summary>
      public ResultStatus getRoomDataParameters(DrxPersistencyContext context, ElementArray subRoomElements, ref Element dissectionGroup,
         ref RoomTag roomTag, DrxElementMap oldRoomTagTypes, DrxElementId scheduleElementId, DrxElementId scheduleElementIdFloorArea,
         DrxElementIdArray roomHostGroupIds, ref string sName, ref double dLivingArea, ref double dUnfinishedArea, ref double dRealArea,
         ref double dCircumference, ref YesNo signPositive, ref int nAccountability, ref YesNo heightComputable, ElementArray elements,
         ref Element profileGroup, ref SubRoomType subRoomType, ref YesNo ignore, ref int nOtherData, ref Element room,
         DrxGeProfile profile, ref double dFixedReduction, ref double dUnfinishedFixedReductionArea, ref bool bIsReductionByEdges,
         List<double> byEdgesReduction, ref int reductionType, DrxElementId mainScheduleElementId)
      {
         Room revitRoom = context?.Element as Room;
         if (revitRoom == null)
            return ResultStatus.kInvalidInput;
         room = revitRoom;
         sName = revitRoom.Name;
         dRealArea = revitRoom.Area;
         dCircumference = revitRoom.Perimeter;
         getRoomTag(revitRoom, ref roomTag);
         return ResultStatus.kOk;
      }

      #endregion

      /// <summary>
      /// Reads the area calculation's options kept in the project's options parameter, in the
      /// order DrxAreaCalculationOptionsData.setParameters writes them; kNotFound (the values as
      /// passed in) when the project holds none yet.
      /// </summary>
      public override ResultStatus getAreaCalculationOptionsDataParameters(DrxPersistencyContext context, DrxOptionsData options,
         ref double dHeightLine1, ref double dHeightLine2, ref bool bUseHeightLine2, DrxLevelPlanViewData levelPlanViewData,
         ref int nUnderH1, ref int nBetweenH1andH2, ref int nAboveH2, ref string roomGroupLastUsedNumber,
         ref YesNo areaCalculationFirstTimeExecuted, ref bool bCopyDataOnLevelPlanViewChange, ref EDIN277_2016Status DIN277_2016Status)
      {
         if (options == null)
            return ResultStatus.kInvalidInput;
         string text = null;
         DrxParametersManager.instance().getParameter(DrxContext.currentContext().document().ProjectInformation, options.Parameter, ref text);
         string[] values = string.IsNullOrEmpty(text) ? new string[0] : text.Split(';');
         if (values.Length < 11)
            return ResultStatus.kNotFound;
         System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
         options.CurrentStandard = int.Parse(values[0], invariant);
         dHeightLine1 = double.Parse(values[1], invariant);
         dHeightLine2 = double.Parse(values[2], invariant);
         bUseHeightLine2 = bool.Parse(values[3]);
         nUnderH1 = int.Parse(values[4], invariant);
         nBetweenH1andH2 = int.Parse(values[5], invariant);
         nAboveH2 = int.Parse(values[6], invariant);
         bCopyDataOnLevelPlanViewChange = bool.Parse(values[7]);
         DIN277_2016Status = (EDIN277_2016Status)int.Parse(values[8], invariant);
         areaCalculationFirstTimeExecuted = (YesNo)int.Parse(values[9], invariant);
         roomGroupLastUsedNumber = values[10];
         // The standard's own options (its custom data) read theirs from what follows.
         context.AdditionalData = new Queue<string>(System.Linq.Enumerable.Skip(values, 11));
         for (int i = 0; i < options.CustomDataArray.size(); i++)
            (options.CustomDataArray.getAt(i) as DrxCustomData)?.getParameters(context);
         return ResultStatus.kOk;
      }

      #region DrxIImportData, DrxIClonedElements

      /// <summary>
      /// Rooms themselves are the host's; only their tag families are mapped (cloning maps each to
      /// itself, legacy import maps the legacy families onto the current ones).
      /// </summary>
      public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData)
      {
         if (elementHandlerManagerData == null)
            return ResultStatus.kInvalidData;
         if (context == WorkingElementDataContext.kClonedElements)
         {
            elementHandlerManagerData.add(mRoomTagMap.RoomFamily, mRoomTagMap.RoomFamily);
            elementHandlerManagerData.add(mRoomTagMap.SubRoomFamily, mRoomTagMap.SubRoomFamily);
         }
         else if (context == WorkingElementDataContext.kImportData)
         {
            elementHandlerManagerData.add(mRoomTagMap.RoomFamilyACL, mRoomTagMap.RoomFamily);
            elementHandlerManagerData.add(mRoomTagMap.SubRoomFamilyACL, mRoomTagMap.SubRoomFamily);
         }
         return ResultStatus.kOk;
      }

      public virtual ResultStatus getData(WorkingElementDataContext context, Element elem, ref object data)
      {
         PrilavelRoomData roomData = null;
         ResultStatus status = getRoomData(elem, ref roomData);
         data = roomData;
         return roomData == null ? ResultStatus.kNotExecutable : status;
      }

      /// <summary>
      /// A cloned room keeps its room (the host's) but gives up the references its data copied
      /// from the original: the original's schedule tag and room groups (the next calculation
      /// exports its own row); its data is written to it again.
      /// </summary>
      public virtual ResultStatus fixClonedElementData(DrxParametersData data)
      {
         if (data == null || data.Element == null)
            return ResultStatus.kInvalidData;
         PrilavelRoomData roomData = data as PrilavelRoomData;
         if (data.GetType() != typeof(PrilavelRoomData))
            return ResultStatus.kNotCompatible;
         roomData.ScheduleElementId.reset();
         roomData.RoomGroupIds.Clear();
         using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kXML))
         {
            persistencyContext.Element = data.Element;
            return roomData.setParameters(persistencyContext);
         }
      }

      /// <summary>
      /// Imported (or cloned) room data is written to its room in the module's own form; the
      /// room itself stays, and the pass that updates references has nothing to do for it.
      /// </summary>
      public virtual ResultStatus setData(WorkingElementDataContext context, DrxImportData data)
      {
         if (data == null)
            return ResultStatus.kInvalidData;
         PrilavelRoomData roomData = data.ParametersData as PrilavelRoomData;
         if ((context != WorkingElementDataContext.kImportData && context != WorkingElementDataContext.kClonedElements) || roomData?.Element == null)
            return ResultStatus.kOk;
         using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kXML))
         {
            persistencyContext.Element = roomData.Element;
            return roomData.setParameters(persistencyContext);
         }
      }

      public virtual ResultStatus validateData(WorkingElementDataContext context, object data)
      {
         return ResultStatus.kOk;
      }

      public virtual ResultStatus endSetData(WorkingElementDataContext context)
      {
         return ResultStatus.kOk;
      }

      #endregion

      /// <summary>
      /// Clears what was read in the command (the base's representation cache too).
      /// </summary>
      public new void reset()
      {
         base.reset();
         mCacheRooms.reset();
         mCacheInserts.Clear();
      }

      public void Dispose()
      {
         mRoomTagMap.Dispose();
         mCacheRooms.Dispose();
      }
   }

   /// <summary>
   /// A door or window as the niche detection reads it: its facing and its host.
   /// </summary>
   public class DrxCacheInsertData
   {
      private readonly XYZ mFacingOrientation;
      private readonly DrxElementId mHost = new DrxElementId();

      public DrxCacheInsertData(FamilyInstance insert)
      {
         mFacingOrientation = insert.FacingOrientation;
         mHost.setElement(insert.Host);
      }

      public XYZ FacingOrientation { get { return mFacingOrientation; } }

      public DrxElementId Host { get { return mHost; } }
   }
}
