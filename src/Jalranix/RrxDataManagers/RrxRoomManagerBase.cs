using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxParameters;
using Jalranix.RrxUtils;


namespace Jalranix.RrxDataManagers
{
  using Jalranix.RrxData;



  /**
  * This class provides information about the rooms of a Revit project.
  */
  public partial class RrxRoomManagerBase : RrxIContourDetection
  {
    public RrxRoomManagerBase()
    {
      mbReadFromAreaCalculationInternational = false;
    }

    /// <summary>
    /// Lazily creates the shared instance unless a subclass instance was installed through
    /// setInstanceBase.
    /// </summary>
    public static RrxRoomManagerBase instanceBase()
    {
      if(mpManager == null)
        mpManager = new RrxRoomManagerBase();

      return mpManager;
    }

    public static void setInstanceBase(RrxRoomManagerBase mgr)
    {
      if(mgr != null)
        mpManager = mgr;
    }

    /**
     * Compute the height of a room.
     *
     * @param room The room to be queried.
     * @return The room's height.
     *
     * @ingroup RrxRoomManager
     */
    public static double getRoomHeight(Room room)
    {
      return RrxUtil.getRoomHeight(room);
    }

    /**
     * Has to be called e.g. when the project is closed.
     *
     * @ingroup RrxRoomManager
     */
    public void reset()
    {
        // Clear all caches when the document is reseted
        mRepresentationCacheOfLinesAndGroups.Clear();
        // Marking the cache dirty makes the next representation check rebuild it.
        mbRepresentationCacheOfLinesAndGroupsIsDirty = true;
    }

    /**
     * Retrieve all elements that could qualify as being Revit-Rooms in a given Revit project.
     *
     * This function retrieves an enumerator of all placed instances of elements of category Room.
     * The client should be aware that this function does not retrieve unplaced rooms and rooms
     * that are part of a group.
     * @param elements The elements read.
     *
     * @return Ok if rooms have been found. warn if group exists without rooms. error in any other case
     */
    public ResultStatus getAllRoomsInProject(ElementArray elements, bool includeLink)
    {
      // A null array is an error; otherwise the array is always cleared before it is filled.
      if (elements == null)
      {
        return ResultStatus.kError;
      }

      int nGroupCount = 0;

      List<Element> enumerator = null;
      Group pGroup = null;

      enumerator = new List<Element>();
      pGroup = null;

      RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Rooms, true, false, includeLink, ref enumerator);
      // now filter only the rooms with valid location
      elements.Clear();
      foreach(Element el in enumerator)
      {
        Room room = el as Room;
        // Rooms without a location are unplaced and are skipped without being counted.
        if ((room != null) && (room.Location != null))
        {
          // check for each room if it is part of a group
          if (RrxUtil.getGroup(room, ref pGroup) == ResultStatus.kOk && pGroup != null)
          {
             // Grouped rooms are counted but never returned, so callers can tell "no rooms" from
             // "only grouped rooms".
             ++nGroupCount;
          }
          else
          {
            elements.Append(room);
          }
        }
      }

      // With no usable rooms the warning says whether grouped rooms were the cause; with some
      // rooms, grouped ones still yield a warning instead of Ok.
      if (elements.Size == 0)
      {
        if (nGroupCount != 0)
        {
          return ResultStatus.kAllRoomsInProjectAreGrouped;
        }
        return ResultStatus.kNoRoomsInProject;
      }

      return (nGroupCount > 0) ? ResultStatus.kSomeRoomsInProjectAreGrouped : ResultStatus.kOk;
    }

    /**
     * Retrieve all elements that could qualify as being Revit-Rooms in a given Revit project.
     *
     * This function retrieves an enumerator of all placed instances of elements of category Room.
     * The client should be aware that this function does not retrieve unplaced rooms.
     * @param elements The elements read.
     *
     * @ingroup RrxRoomManager
     */
    public ResultStatus getAllRoomsInProject(ElementArray elements)
    {
      // Here we do not want to include the link.
      return getAllRoomsInProject(elements, false);
    }

    /**
     * Count the number of rooms that are not deleted
     */
    public int countNotDeletedRooms(ElementArray elements)
    {
      int nCount = 0;
      foreach (Element el in elements)
      {
        Room room = el as Room;
        // A null or non-room element counts as deleted, since isRoomNotDeleted returns false for
        // null.
        if (!isRoomNotDeleted(room))
        {
          continue;
        }
        ++nCount;
      }
      return nCount;
    }

    /**
     * Indicates whether the specified room is not a deleted room
     *
     * @param room The room to check.
     * @returns Boolean whether the specified room is placed and not in a group
     */
    public bool isRoomNotDeleted(Room room)
    {
      // Note: room can be null!
      if (room == null)
      {
        return false;
      }

      // Has a group?
      Group pGroup = null;
      // The result status is ignored; only whether a group was set decides the outcome.
      RrxUtil.getGroup(room, ref pGroup);

      // Is placed and not in a group?
      if (room.Location != null && pGroup == null)
      {
        return true;
      }
      // Unplaced or part of a group
      return false;
    }

    /**
     * Check if the passed element is a representation line, that means it is part of a representation
     * line group or the group itself
     *
     * @param el The Element to question
     * @returns bool whether the element is a representation line or part of a representation line group
     */
    public virtual bool isRepresentationLineOrPartOfRepresentationGroup(Element el)
    {
      Group pGroup = null;

      // If the representation data is dirty update it.
      if (mbRepresentationCacheOfLinesAndGroupsIsDirty == true)
      {
        // The cache is rebuilt lazily on the first check after it was marked dirty.
        updateRepresentationCache();
      }

      // Check the group?
      if (mRepresentationCacheOfLinesAndGroups.Contains(el.Id) == true)
      {
        // PART of group
        return true;
      }
      else
      {
        // Check the Line, if it is part of the group
        pGroup = null;
        // Otherwise the element counts when its enclosing group is cached; an ungrouped element
        // does not.
        RrxUtil.getGroup(el, ref pGroup);
        if (pGroup == null)
        {
          return false;
        }
        if (mRepresentationCacheOfLinesAndGroups.Contains(pGroup.Id) == true)
        {
          return true;
        }
      }

      return false;
    }

    #region Caching

    /*
    * ! Set a flag that the cach is outdated, e.g. caused by change of line count or doc reset for the doc that the
    * cache was created for
    */
    public void setRepresentationCacheOfLinesAndGroupsAsDirty()
    {
      mbRepresentationCacheOfLinesAndGroupsIsDirty = true;
    }

    /*
    * ! Flag that the cach is outdated, e.g. caused by change of line count or doc reset for the doc that the
    * cache was created for
    */
    public bool RepresentationCacheOfLinesAndGroupsIsDirty
    {
      get { return mbRepresentationCacheOfLinesAndGroupsIsDirty; }
      set { mbRepresentationCacheOfLinesAndGroupsIsDirty = value; }
    }

    /*
    * ! Update the cache of lines and groups that contain representations
    */
    public virtual ResultStatus updateRepresentationCache()
    {
      // The base class only clears the flag; derived classes fill the cache through
      // addToRepresentationCacheOfLinesAndGroups.
      mbRepresentationCacheOfLinesAndGroupsIsDirty = false;

      return ResultStatus.kOk;
    }

    /*
    * ! Add a id to the cache of all the representation lines and groups
    */
    public void addToRepresentationCacheOfLinesAndGroups(ElementId elId)
    {
      // Duplicates are not filtered, and entries stay until reset clears the list.
      mRepresentationCacheOfLinesAndGroups.Add(elId);
    }

    #endregion


    /**
     * Read the sub room data parameters of the given element.
     */
    public ResultStatus getSubRoomDataParameters
    (
      Element                   elem,
      ref string                sName,
      ref double                dLivingArea,
      ref double                dUnfinishedArea,
      ref double                dRealArea,
      ref double                dCircumference,
      ref YesNo                 signPositive,
      ref int                   nAccountability,
      ref YesNo                 heightComputable,
      ElementArray              elements,
      ref Element              profileGroup,
      ref SubRoomType           subRoomType,
      ref YesNo                 ignore,
      ref int                   nOtherData,
      ref Element              room,
      RrxGeProfile              profile,
      ref double                dFixedReduction,
      ref double                dUnfinishedFixedReductionArea
    )
    {
      RrxResourceManager resMgr = RrxResourceManagerProvider.getProjectResourceManager(Modules.kAreaCalculation, RrxUtil.getCommonAssembly());
      if (resMgr == null)
        return ResultStatus.kError;

      // Results of these reads are ignored; a missing parameter leaves the caller's value
      // unchanged.
      RrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagName"), ref sName);
      RrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagLivingArea"), ref dLivingArea);
      RrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagUnfinishedArea"), ref dUnfinishedArea);
      RrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagRealArea"), ref dRealArea);
      RrxParametersManager.instance().getParameter(elem, resMgr.getString("ParamSubRoomTagCircumference"), ref dCircumference);

      return getSubRoomDataParameters(
        elem,
        null,
        ref sName,
        ref dLivingArea,
        ref dUnfinishedArea,
        ref dRealArea,
        ref dCircumference,
        ref signPositive,
        ref nAccountability,
        ref heightComputable,
        elements,
        ref profileGroup,
        ref subRoomType,
        ref ignore,
        ref nOtherData,
        ref room,
        profile,
        ref dFixedReduction,
        ref dUnfinishedFixedReductionArea
        );
    }

    /**
     * Write the sub room name parameter of the given element.
     */
    public ResultStatus setSubRoomDataParameters
    (
      Element            elem,
      ref string         sName
    )
    {
      // This writer looks the tag name up in the Rrx module resources, while the readers use the
      // SubRoom resources.
      RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
      if (elem == null)
        return ResultStatus.kError;

      if (resMgr == null)
        return ResultStatus.kError;

      if (sName == null)
        return ResultStatus.kError;

      return RrxParametersManager.instance().setParameter(elem, resMgr.getString("ParamSubRoomTagName"), sName);
    }

    /**
     * Read the room data parameters of the given element.
     *
     * @param elem
     * @param subRoomElements
     */
    public ResultStatus getRoomDataParameters
    (
      Element elem,
      ElementArray subRoomElements
      )
    {
      using (RrxElementMap elementMapSubRoom = new RrxElementMap())
      {
        // The placeholders receive outputs this overload does not return; a shared variable passed
        // by ref several times holds only the last write.
        string dummyString = null;
        double dAreaDummy = 0.0d;
        YesNo yesNoDummy = default(YesNo);
        int nOtherData = 0;
        Element room = null;
        RoomTag roomTag = null;

        using (ElementArray profiles = new ElementArray())
        {
          SubRoomType subRoomType = default(SubRoomType);

          using (RrxGeProfile profile = new RrxGeProfile())
          {
            return getRoomDataParameters
              (
              elem,
              subRoomElements,
              ref room,
              ref roomTag,
              elementMapSubRoom,
              ref dummyString,
              ref dAreaDummy,
              ref dAreaDummy,
              ref dAreaDummy,
              ref dAreaDummy,
              ref yesNoDummy,
              ref nOtherData,
              ref yesNoDummy,
              profiles,
              ref room,
              ref subRoomType,
              ref yesNoDummy,
              ref nOtherData,
              ref room,
              profile,
              ref dAreaDummy,
              ref dAreaDummy
              );
          }
        }
      }
    }

    /**
     * This function determines whether a room is in an illegal situation.
     * A valid room is a room that has at least one boundary segment
     * and a location point resp. a finished area.
     *
     * @param room The room to be queried.
     * @return RoomState value  if function succeeded or another value in case of failure.
     */
    public virtual RoomState getRoomState(Room room)
    {
      if (room == null)
      {
        // A null room is Undefined, which is distinct from Deleted.
        return RoomState.kInvalid;
      }

      RoomState res;
      // Only a room without a location counts as deleted.
      if (room.Location == null)
      {
        res = RoomState.kNotPlaced;
      }
      else
      {
        res = RoomState.kValid;

        Parameter parameter = room.get_Parameter(BuiltInParameter.ROOM_AREA);
        if (parameter == null)
          return RoomState.kInvalid;

        // Area and enclosed area are compared to zero through RrxUtilDb.compare instead of exact
        // equality.
        if (RrxUtilDb.compare(parameter.AsDouble(), 0.0d) == CompareStatus.kEquals)
        {
          Parameter param = room.get_Parameter(BuiltInParameter.ROOM_ENCLOSED_AREA);
          if (param == null)
            return RoomState.kInvalid;

          if (RrxUtilDb.compare(param.AsDouble(), 0.0d) == CompareStatus.kEquals)
          {

            using (SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions())
            {
              // Zero area but existing boundary loops means Redundant; no loops means NotEnclosed.
              IList<IList<BoundarySegment>> loops = room.GetBoundarySegments(opt);

              if (loops != null && loops.Count > 0)
              {
                res = RoomState.kRedundant;
              }
              else
              {
                res = RoomState.kNotEnclosed;
              }
            }
          }
        }
      }

      return res;
    }

    /**
     * This function retrieves the lokalized representation of a given state.
     *
     * @param state The state.
     * @return The state's descriptional string or NULL if an error occured.
     */
    public static string getRoomStateName(RoomState state)
    {
      RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

      string res = null;

      if (resMgr == null)
      {
        return null;
      }

      // Deleted and Undefined have no name, so null is returned for them as well as on error;
      // Valid maps to an empty string.
      if (state == RoomState.kNotEnclosed)
      {
        res = resMgr.getString("StrRoomNotEnclosed");
      }
      else if (state == RoomState.kRedundant)
      {
        res = resMgr.getString("StrRedundant");
      }
      else if (state == RoomState.kValid)
      {
        res = string.Empty;
      }

      return res;
    }

    /**
     * This method retrieves whether the area calculation routines are executed for the first time.
     *
     * @return Value of the project info parameter that holds this value.
     */
    public YesNo areaCalculationFirstTimeExecuted()
    {
      RrxProjectVars prjVars;
      YesNo ret = YesNo.kNone;

      using (RrxPersistencyContext context = new RrxPersistencyContext(PersistencyType.kElementParameters))
      {
        int dummy;
        double dDummy = 0.0d;
        bool bDummy = false;
        dummy = 0;
        using (RrxLevelPlanViewData data = new RrxLevelPlanViewData())
        {
          string sDummy = null;
        
          // FirstTime changes through out release. getAreaCalculationOptionsDataParameters tries to detect wich parameters exist
          mbReadFromAreaCalculationInternational = true;
          if (getAreaCalculationOptionsDataParameters(context, ref dDummy, ref dDummy, ref bDummy, data, ref dummy, ref dummy, ref dummy, ref sDummy, ref ret) != ResultStatus.kOk)
          {
            using (prjVars = new RrxProjectVars())
            {
              prjVars.getParameters(RrxContext.currentContext().document().ProjectInformation);
              // The flag is cleared only on the fallback path, so it stays set when the
              // international read succeeds.
              mbReadFromAreaCalculationInternational = false;
              ret = prjVars.AreaCalculationFirstTimeExecuted;
            }
          }
        }
      }

      return ret;
    }

    private static RrxRoomManagerBase mpManager = null;

    private bool mbRepresentationCacheOfLinesAndGroupsIsDirty;
    private readonly List<ElementId> mRepresentationCacheOfLinesAndGroups = new List<ElementId>();
    private bool mbReadFromAreaCalculationInternational;
  }
}
