/*
 * Collects, for a room quantity calculation, the geometry each selected room needs, and provides
 * helpers that reshape a room's closed shell. init sizes the progress step count from the room
 * selection and the enabled surface types. runAlgorithmStandard then fills the room, wall and
 * floor/ceiling caches held by RrxRoomQuantityCalculationManager and registers a profile per room.
 * The protected helpers read those caches and profiles for one RrxRoomCacheData at a time: they
 * cut floor bodies or lifted element bodies out of a room shell, add curtain system outlines to
 * the full shell, pair walls that meet as T or overlapping walls, and attach reveals and sweeps to
 * their walls.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
#region class RrxAlgorithmDetectRoomElements
public class RrxAlgorithmDetectRoomElements :
  RrxAlgorithmStandard
{
  #region Protected Member Variables

  /// <summary>
  /// Disposed together with mRoomReferenceElements in Dispose.
  /// </summary>
  protected readonly RrxMap mRoomsByHeightMap = new RrxMap();

  /// <summary>
  /// Height that subtractBodyFromRoomClosedShell lifts bodies above: an element is moved so its
  /// bottom sits 1% over this value. Starts at 0.
  /// </summary>
  protected double mdSectionBoxZMax = 0;

  protected readonly RrxElementIdArray mRoomReferenceElements = new RrxElementIdArray();

  protected View3D mView3d = null;

  #endregion

  #region Overrides

  //
  //----------------------------------------------------------------------------
  //
  public override ResultStatus init ()
  {
    // init fails when there is no current style or no room selection, because the step count is
    // derived from the selection's size.
    RrxRoomQuantityCalculationStyle a_RoomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance ().CurrentRoomQuantityCalculationStyle;
    if (a_RoomQuantityCalculationStyle == null ||
        a_RoomQuantityCalculationStyle.Selection == null ||
        a_RoomQuantityCalculationStyle.Selection.RoomSelection == null)
      return ResultStatus.kFail;

    // Progress budget of five steps per selected room plus seven. Example: 4 rooms give 4 * 5 + 7
    // = 27 steps.
    mStepNumber = a_RoomQuantityCalculationStyle.Selection.RoomSelection.Size * 5 + 7;

    // Set when none of room circumference, floor, ceiling or wall is to be calculated;
    // bSubtractWallDiv below tests the same four types, so the two reductions apply together.
    bool bSubtractAreaDiv = !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kRoomCircumference) &&
                            !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kFloor) &&
                            !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kCeiling) &&
                            !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kWall);

    bool bSubtractWallDiv = !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kRoomCircumference) &&
                            !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kFloor) &&
                            !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kCeiling) &&
                            !a_RoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate (RoomSurfaceType.kWall);

    // With both reductions, 4 rooms lose 4 * 2 + 3 = 11 and 4 * 2 + 1 = 9 steps, leaving 27 - 20 =
    // 7.
    if (bSubtractAreaDiv)
      mStepNumber += -a_RoomQuantityCalculationStyle.Selection.RoomSelection.Size * 2 - 3;

    if (bSubtractWallDiv)
      mStepNumber += -a_RoomQuantityCalculationStyle.Selection.RoomSelection.Size * 2 - 1;

    return ResultStatus.kOk;
  }

  //
  //----------------------------------------------------------------------------
  //
  /// <summary>
  /// Collects for each selected room what the later steps compute with: the room's profile, its
  /// closed shell (its boundary extruded over its height), the walls bounding it with the doors,
  /// windows and openings they host, the floors under it and the ceilings over it, each cached
  /// with its body.
  /// </summary>
  public override ResultStatus runAlgorithmStandard ()
  {
    // Unlike init, a missing style gives kNullReference here.
    RrxRoomQuantityCalculationStyle a_Style = RrxRoomQuantityCalculationManager.instance ().CurrentRoomQuantityCalculationStyle;
    if (a_Style == null)
      return ResultStatus.kNullReference;
    RrxRoomQuantityCalculationManager a_Manager = RrxRoomQuantityCalculationManager.instance ();
    Document a_Document = RrxContext.currentContext ().document ();

    foreach (Element a_Elem in a_Style.Selection.RoomSelection)
    {
      // The step is taken before the room is filtered, so skipped elements still advance progress
      // by one.
      makeStep ();
      Room a_Room = a_Elem as Room;
      // Elements that are not rooms, rooms without a level and rooms with no boundary loops are
      // skipped with nothing cached.
      if (a_Room == null || a_Room.Level == null)
        continue;
      IList<IList<BoundarySegment>> a_Loops = a_Room.GetBoundarySegments (new SpatialElementBoundaryOptions ());
      if (a_Loops == null || a_Loops.Count == 0)
        continue;
      // Cache entry for the room, into which the walls, floors and slabs found below are
      // collected.
      RrxRoomCacheData a_RoomCacheData = a_Manager.getRoomCacheData (a_Room, true);

      // The profile is built from all boundary loops and registered with the manager;
      // subtractFloorBodiesFromRoomBodies later looks it up by room to get its outer contour.
      RrxGeRoomProfile a_Profile = new RrxGeRoomProfile ();
      a_Profile.Room = a_Room;
      a_Profile.addRingsFrom (a_Loops);
      a_Manager.RoomProfiles.add (a_Profile);

      // Absolute elevation of the room's bottom, used to classify floors and ceilings. Example: a
      // level at 10.0 with base offset 0.5 gives 10.5.
      double a_dBase = a_Room.Level.Elevation + a_Room.BaseOffset;
      a_RoomCacheData.RoomHeight = a_Room.UnboundedHeight;
      // Each boundary loop becomes one CurveArray, and the loops are extruded upward by the room's
      // unbounded height with the base offset as start height; the local body is disposed when the
      // using block ends, after it has been handed to the cache.
      using (RrxBody a_Shell = new RrxBody ())
      {
        CurveArrArray a_Curves = new CurveArrArray ();
        foreach (IList<BoundarySegment> a_Loop in a_Loops)
        {
          CurveArray a_LoopCurves = new CurveArray ();
          foreach (BoundarySegment a_Segment in a_Loop)
            a_LoopCurves.Append (a_Segment.GetCurve ());
          a_Curves.Append (a_LoopCurves);
        }
        a_Shell.extrude (a_Curves, new XYZ (0, 0, a_Room.UnboundedHeight), a_Room.BaseOffset);
        a_RoomCacheData.setRoomClosedShell (a_Shell);
      }

      // The walls bounding the room, with what they host.
      foreach (IList<BoundarySegment> a_Loop in a_Loops)
      {
        foreach (BoundarySegment a_Segment in a_Loop)
        {
          // Only segments whose element is a Wall contribute, and a wall already listed for this
          // room through another segment is skipped.
          Wall a_Wall = a_Document.GetElement (a_Segment.ElementId) as Wall;
          int a_nIndex = 0;
          if (a_Wall == null || a_RoomCacheData.WallElements.find (a_Wall, ref a_nIndex))
            continue;
          a_RoomCacheData.WallElements.add (a_Wall);
          // Wall cache data is shared between rooms: a wall whose body was already built for an
          // earlier room is listed for this room but not prepared again, so its hosted elements
          // are collected only once.
          RrxCacheWallData a_WallCacheData = a_Manager.getWallCacheData (a_Wall);
          if (a_WallCacheData == null || a_WallCacheData.Body != null)
            continue;
          a_WallCacheData.getBody ();
          if (a_WallCacheData.Body == null)
            continue;
          // The wall with its openings filled: the opening bodies are what it has more than the
          // wall as it stands.
          Solid a_WithoutSubtractions = getSolidWithoutInserts (a_Wall) ?? a_WallCacheData.Body.getSolid ();
          a_WallCacheData.BodyWithoutSubtractions.setGeometryFromSolid (a_WithoutSubtractions, true);
          a_WallCacheData.BodyWithRevealsSweeps.setGeometryFromSolid (a_WithoutSubtractions, true);
          // Every family instance in the document is scanned for each newly prepared wall and kept
          // when its host has this wall's id.
          foreach (FamilyInstance a_Instance in new FilteredElementCollector (a_Document).OfClass (typeof (FamilyInstance)))
          {
            if (a_Instance.Host != null && a_Instance.Host.Id.IntegerValue == a_Wall.Id.IntegerValue)
              a_WallCacheData.addHostedElement (a_Instance);
          }
        }
      }

      // The floors under the room (their top at its base) and the ceilings over it (their
      // underside within its height), where their outlines meet the room's.
      BoundingBoxXYZ a_RoomBox = a_RoomCacheData.RoomClosedShell.getSolid () != null ? a_RoomCacheData.RoomClosedShell.getSolid ().GetBoundingBox () : null;
      // Without a shell solid there is no box to compare with, and the room gets no floors or
      // ceilings.
      if (a_RoomBox == null)
        continue;
      // All floors and ceilings in the document are candidates for every room; a plan test on
      // bounding boxes comes first.
      List<Element> a_Hosts = new List<Element> (new FilteredElementCollector (a_Document).OfClass (typeof (Floor)));
      a_Hosts.AddRange (new FilteredElementCollector (a_Document).OfClass (typeof (Ceiling)));
      foreach (Element a_Host in a_Hosts)
      {
        BoundingBoxXYZ a_Box = a_Host.get_BoundingBox (null);
        // Boxes must overlap strictly in X and Y; a host whose box only touches the room's box
        // edge to edge is rejected.
        if (a_Box == null || a_Box.Min.X >= a_RoomBox.Max.X || a_Box.Max.X <= a_RoomBox.Min.X || a_Box.Min.Y >= a_RoomBox.Max.Y || a_Box.Max.Y <= a_RoomBox.Min.Y)
          continue;
        RrxElementIdArray a_Elements = null;
        // A floor qualifies when its top equals the room's base within RrxUtilDb.isEqual; a
        // ceiling when its bottom lies strictly between base and base plus height. Example: base
        // 10.5, height 9.0: a ceiling bottom at 18.0 goes to SlabElements, one at 19.5 is skipped,
        // and a floor topped at 10.5 goes to FloorElements.
        if (a_Host is Floor && RrxUtilDb.isEqual (a_Box.Max.Z, a_dBase))
          a_Elements = a_RoomCacheData.FloorElements;
        else if (a_Host is Ceiling && a_Box.Min.Z > a_dBase && a_Box.Min.Z < a_dBase + a_Room.UnboundedHeight)
          a_Elements = a_RoomCacheData.SlabElements;
        if (a_Elements == null)
          continue;
        a_Elements.add (a_Host);
        // As with walls, a host's bodies are built once and reused by later rooms; the host is
        // still listed for this room.
        RrxCacheFloorCeilingData a_HostCacheData = a_Manager.getFloorCeilingCacheData (a_Host);
        if (a_HostCacheData == null || a_HostCacheData.Body != null)
          continue;
        a_HostCacheData.getBody ();
        if (a_HostCacheData.Body == null)
          continue;
        // The four derived bodies all start from the same solid of the host's body.
        foreach (RrxBody a_Copy in new[] { a_HostCacheData.BodyWithoutSubtractions, a_HostCacheData.BodyWithoutColumns,
                                           a_HostCacheData.LiftedBodyWithoutSubtractions, a_HostCacheData.LiftedBodyWithoutSubtractionsAsFloor })
          a_Copy.setGeometryFromSolid (a_HostCacheData.Body.getSolid (), true);
      }
    }
    return ResultStatus.kOk;
  }

  //
  //----------------------------------------------------------------------------
  //
  /// <summary>
  /// The host's solid without the cuts its inserts (doors, windows, openings) make in it: read
  /// with the inserts deleted in a sub-transaction that is rolled back (the union of its solids);
  /// null where it hosts none or no sub-transaction can start.
  /// </summary>
  protected internal static Solid getSolidWithoutInserts (HostObject a_Host)
  {
    // FindInserts includes rectangular openings, embedded walls and shared embedded inserts but
    // not shadows.
    Document a_Document = a_Host.Document;
    IList<ElementId> a_Inserts = a_Host.FindInserts (true, false, true, true);
    // A sub-transaction needs an open transaction, so a document that cannot be modified also
    // gives null.
    if (a_Inserts.Count == 0 || !a_Document.IsModifiable)
      return null;
    using (SubTransaction a_SubTransaction = new SubTransaction (a_Document))
    {
      if (a_SubTransaction.Start () != TransactionStatus.Started)
        return null;
      try
      {
        // Regenerate makes the host's geometry reflect the deletion before it is read.
        a_Document.Delete (a_Inserts);
        a_Document.Regenerate ();
        List<Solid> a_Solids = new List<Solid> ();
        RrxGeometryUtils.getSolidsOrdered (a_Host.get_Geometry (RrxBodyManager.instance ().getGeometryOptions ()), false, 1e-6, null, a_Solids);
        // The first solid is copied and each further one united into the running result, so a host
        // made of several solids yields one solid; an empty list gives null.
        Solid a_United = null;
        foreach (Solid a_Solid in a_Solids)
          a_United = a_United == null ? RrxSolid.copySolid (a_Solid) : BooleanOperationsUtils.ExecuteBooleanOperation (a_United, a_Solid, BooleanOperationsType.Union);
        return a_United;
      }
      finally
      {
        // Rolling back restores the deleted inserts, also when reading the geometry throws, so the
        // document is left as it was found.
        a_SubTransaction.RollBack ();
      }
    }
  }

  //
  //----------------------------------------------------------------------------
  //
  public override ResultStatus end ()
  {
    // The base result is ignored; end always reports kOk.
    base.end ();
    return ResultStatus.kOk;
  }

  //
  //----------------------------------------------------------------------------
  //
  protected ResultStatus detectRevealsSweeps (RrxElementIdArray walls, RrxElementIdArray curtainWalls)
  {
    // No step changes this status, so the method returns kOk in every path.
    ResultStatus a_rsStatus = ResultStatus.kOk;

    foreach (Element a_Elem in walls)
    {
      RrxCacheWallData a_CacheWallData = RrxRoomQuantityCalculationManager.instance ().getWallCacheData (a_Elem);
      if (a_CacheWallData == null)
        continue;

      List<ElementId> a_Hosts = null;
      // References come from the cache manager; a wall without a reference list is skipped.
      RrxCacheManager.instance ().getReferences (a_Elem, ref a_Hosts);
      if (a_Hosts == null)
        continue;

      foreach (ElementId a_ElemId in a_Hosts)
      {
        Element a_ElemHost = RrxContext.currentContext ().document ().GetElement (a_ElemId);
        if (a_ElemHost == null)
          continue;
        if (a_ElemHost.Category == null)
          continue;

        // Only sweeps and reveals are linked: the reveal/sweep cache gets the wall as a host, the
        // wall cache gets the element as hosted, and the element is appended to the curtainWalls
        // array passed in.
        if (RrxUtil.isSweep(a_ElemHost) ||
            RrxUtil.isReveal (a_ElemHost))
        {
          RrxCacheRevealSweepData a_CacheRevealSweepData = RrxRoomQuantityCalculationManager.instance ().getRevealSweepCacheData (a_ElemHost);
          if (a_CacheRevealSweepData != null)
            a_CacheRevealSweepData.Hosts.Append (a_Elem);

          a_CacheWallData.addHostedElement (a_ElemHost);
          curtainWalls.add (a_ElemHost);
        }
      }
    }

    return a_rsStatus;
  }

  //
  //----------------------------------------------------------------------------
  //
  protected ResultStatus subtractElementFromRoomClosedShell (Element elem,
                                                             RrxBody roomClosedShell,
                                                             ref RrxBody elemBody)
  {
    // Cleared first so callers see null when the element or shell is missing; when a body exists
    // it is returned even if the subtraction then fails.
    elemBody = null;

    if (elem == null)
      return ResultStatus.kFail;

    if (roomClosedShell == null)
      return ResultStatus.kFail;

    RrxBody a_Body = RrxBodyManager.instance ().getBody (elem);
    elemBody = a_Body;

    if (a_Body == null)
      return ResultStatus.kFail;

    return subtractBodyFromRoomClosedShell (a_Body, roomClosedShell, elem);
  }
  
  //
  //----------------------------------------------------------------------------
  //
  protected ResultStatus subtractBodyFromRoomClosedShell (RrxBody bodyElem,
                                                          RrxBody roomClosedShell,
                                                          Element elem)
  {
    ResultStatus a_rsStatus = ResultStatus.kOk;

    if (bodyElem == null)
      return ResultStatus.kFail;

    if (roomClosedShell == null)
      return ResultStatus.kFail;

    // Only interfering bodies are cut; any other interference result returns kTransactionAborted
    // without touching the shell.
    RrxBodyInterferenceType a_eInterferenceType = roomClosedShell.bodyInterfere (bodyElem);
    if (a_eInterferenceType == RrxBodyInterferenceType.kBodiesInterfere)
    {
      RrxBoundingBoxXYZ a_BoundingBoxElem = bodyElem.BoundingBox;
      if (a_BoundingBoxElem == null)
        return ResultStatus.kFail;

      RrxBoundingBoxXYZ a_BoundingBoxRoom = roomClosedShell.BoundingBox;
      if (a_BoundingBoxRoom == null)
        return ResultStatus.kFail;

      // The element must reach more than 0.5 above the room's bottom; lower ones leave the shell
      // unchanged while still returning kOk.
      if (RrxUtilDb.isBigger (a_BoundingBoxElem.RangeZ.Max - a_BoundingBoxRoom.RangeZ.Min, 0.5))
      {
        //
        // Move the element up
        //
        double dLift = mdSectionBoxZMax * (1.0 + 0.01);
        RrxBody a_BodyElemLifted = bodyElem.getLiftedBody (dLift - a_BoundingBoxElem.Min.Z);
        if (a_BodyElemLifted == null)
          return ResultStatus.kFail;

        // The lifted copy, not the element's own body, is subtracted and disposed right after; the
        // status of the subtraction is returned.
        a_rsStatus = roomClosedShell.boolOper2 (a_BodyElemLifted, RrxBoolOperType.kBoolOperSubtract);

        a_BodyElemLifted.Dispose ();
      }

      return a_rsStatus;
    }

    return ResultStatus.kTransactionAborted;
  }
  
  //
  //----------------------------------------------------------------------------
  //
  protected ResultStatus detectTWallsSubareas (RrxElementIdArray  elemTOwners,                                               // INPUT
                                               RrxElementIdArray  elemTs,                                                    // INPUT
                                               RrxElementIdArray  elemsWithOneEndPointInsideRoom,                            // INPUT: T walls owners and reference elements with an end point inside Room
                                               RrxElementIdArray  elemsWithMoreEndPointsInsideRoom,                          // INPUT: "all" T walls owners and reference elements
                                               RrxRoomCacheData   roomCacheData,                                             // OUTPUT
                                               int                ringIndex,                                                 // INPUT
                                               bool               bDetectTWalls)                                             // INPUT
  {
    // Pairs each owner wall with each other wall in elemTs whose body meets it, and records
    // qualifying pairs as RrxWallTData in TWallElements when bDetectTWalls is set, otherwise in
    // HWallElements. a_Bodies is reused for the split pieces of every pair and disposed with the
    // using block.
    using (RrxArray a_Bodies = new RrxArray ())
    {
      Curve a_Curve = null;
      Curve a_Curve1 = null;

      List<XYZ> a_lPoints = new List<XYZ> ();
      int iIndex0 = 0;

      if (elemTOwners == null)  return ResultStatus.kFail;
      if (elemTs == null)       return ResultStatus.kFail;
      if (elemsWithOneEndPointInsideRoom == null) return ResultStatus.kFail;
      if (elemsWithMoreEndPointsInsideRoom == null) return ResultStatus.kFail;
      if (roomCacheData == null) return ResultStatus.kFail;

      // Working copy of the room shell used only for interference tests and disposed at the end,
      // so the cached shell is not changed.
      RrxBody a_BodyRoomClosedShell = new RrxBody (roomCacheData.RoomClosedShell);

      foreach (Element a_ElemTOwnerItem in elemTOwners)
      {
        Element a_ElemTOwner = a_ElemTOwnerItem;

        if (a_ElemTOwner == null) continue;
        RrxCacheWallData a_CacheWallDataTOwner = RrxRoomQuantityCalculationManager.instance ().getWallCacheData (a_ElemTOwner);
        if (a_CacheWallDataTOwner == null) continue;
        if (a_CacheWallDataTOwner.BodyWithoutSubtractions == null) continue;
        // The owner's axis curve is read on first need and reused for all its candidates.
        a_Curve = null;

        foreach (Element a_ElemTItem in elemTs)
        {
          Element a_ElemT = a_ElemTItem;

          if (a_ElemT == null) continue;
          if (a_ElemTOwner.Id == a_ElemT.Id) continue; // We are processing the same wall.

          // Pairs that RrxWallTData.contains reports as already in TWallElements are not tested
          // again.
          if (RrxWallTData.contains (a_ElemT, a_ElemTOwner, roomCacheData.TWallElements))
          {
            // Once we have found that a_Elem is a T Wall or is owned by there is no nead to continue an additional intersection.
            // Until now it is more efficient calling the boolean operation.
            continue;
          }

          RrxCacheWallData a_CacheWallDataTs = RrxRoomQuantityCalculationManager.instance ().getWallCacheData (a_ElemT);
          if (a_CacheWallDataTs == null) continue;
          if (a_CacheWallDataTs.Body == null) continue;

          RrxBodyInterferenceType eTOverlapsTOwner = a_CacheWallDataTOwner.Body.bodyInterfere(a_CacheWallDataTs.Body);

          // T walls with very distant bounding boxes are getting a fast response
          if (eTOverlapsTOwner == RrxBodyInterferenceType.kBodiesDoNotInterfere)
            continue;

          RrxBody a_BodyOverlapTs;
          // When the bodies interfere the whole candidate body is copied; for any other result
          // that is not disjoint, the candidate minus the owner is used. Either way a new body is
          // created, held here until handed to RrxWallTData or disposed.
          if (eTOverlapsTOwner == RrxBodyInterferenceType.kBodiesInterfere)
            a_BodyOverlapTs = new RrxBody (a_CacheWallDataTs.Body);
          else
            a_BodyOverlapTs = a_CacheWallDataTs.Body.boolOper (a_CacheWallDataTOwner.Body, RrxBoolOperType.kBoolOperSubtract);

          if (a_BodyOverlapTs == null)
            continue;

          a_Bodies.removeAll ();
          // The overlap body is split into its separate pieces, and the pair is kept as soon as
          // one piece passes; each piece is disposed right after its room test, whose result is
          // all that is used later.
          ResultStatus rs = a_BodyOverlapTs.splitInDistinctBodyArray (a_Bodies);
          bool bFound = false;
          for (int i = 0, n = a_Bodies.size(); i < n; ++i)
          {
            RrxBody a_BodyElem = a_Bodies.getAt (i) as RrxBody;

            RrxBodyInterferenceType eGeoInterference = a_BodyRoomClosedShell.bodyInterfere (a_BodyElem);
            if (a_BodyElem != null)
              a_BodyElem.Dispose ();

            if (bDetectTWalls && eGeoInterference == RrxBodyInterferenceType.kBodiesDoNotInterfere) // Neither is T Wall
              continue;

            //
            // There can be intersections between Ts
            // and they can be T walls -> we do another check
            if (a_Curve == null)
              rs = RrxUtil.getCurveFromElement (a_ElemTOwner, ref a_Curve);
            if (a_Curve == null)
              continue;

            // The candidate's curve is read for each piece; failing to get either curve skips the
            // piece.
            rs = RrxUtil.getCurveFromElement (a_ElemT, ref a_Curve1);
            if (a_Curve1 == null)
              continue;

            rs = RrxProfile.intersectCurves (a_Curve,                   // INPUT
                                             a_Curve1,
                                             a_lPoints);
            if (bDetectTWalls)
            {
              // In T mode a piece qualifies unless the axes meet in exactly one point lying on an
              // end of the owner's curve; a failed intersection, or zero or several points, also
              // qualifies.
              if (rs != ResultStatus.kOk ||
                  a_lPoints.Count != 1 ||
                  RrxUtil.compare (a_lPoints[0], a_Curve.GetEndPoint (0)) != CompareStatus.kEquals && RrxUtil.compare (a_lPoints[0], a_Curve.GetEndPoint (1)) != CompareStatus.kEquals)   // OUTPUT
              {
                bFound = true;
                break;
              }
            }
            else // !bDetectTWalls
            {
              Transform a_TransformC1 = null;
              Transform a_TransformC2 = null;
              IntersectionResult a_IntersectionResult = null;
              double a_dAngle = 0.0;

              // In the other mode, when the axes cross in one point, their tangents there are
              // compared; a piece whose directions differ by more than pi/36 (5 degrees) is
              // skipped, so only near-parallel pairs, or pairs without a single crossing, go on to
              // the room test.
              if (rs == ResultStatus.kOk && a_lPoints.Count == 1)
              {
                a_IntersectionResult = a_Curve.Project (a_lPoints[0]);        // INPUT
                if (a_IntersectionResult != null)
                {
                  a_TransformC1 = a_Curve.ComputeDerivatives (a_IntersectionResult.Parameter, false); // INPUT
                }
                a_IntersectionResult = a_Curve1.Project (a_lPoints[0]);       // INPUT
                if (a_IntersectionResult != null)
                {
                  a_TransformC2 = a_Curve1.ComputeDerivatives (a_IntersectionResult.Parameter, false); // INPUT
                }

                if (a_TransformC1 != null && a_TransformC2 != null)
                {
                  a_dAngle = a_TransformC1.BasisX.AngleTo (a_TransformC2.BasisX);
                  if (RrxUtilDb.isBigger (a_dAngle, Math.PI / 36.0))
                    continue;
                }
              }

              // Remaining pieces qualify when the room shell does not report them as disjoint from
              // it.
              if (eGeoInterference != RrxBodyInterferenceType.kBodiesDoNotInterfere) // T Wall or Overlaping
              {
                bFound = true;
                break;
              }
            }
          }

          // Without a qualifying piece the overlap body is released and the next candidate is
          // tried.
          if (!bFound)
          {
            if (a_BodyOverlapTs != null)
              a_BodyOverlapTs.Dispose ();
            continue;
          }

          RrxWallTData a_ElemObject = new RrxWallTData ();
          if (a_ElemObject == null)
            continue;

          int iOverloadingId = 0;
          Element pElem = null;

          // On the first ring in T mode each wall gets a rank: 1 if listed with one end point
          // inside the room, 2 if listed with more, 0 otherwise. When the owner outranks the
          // candidate their roles swap and the stored body becomes a copy of the former owner's
          // body. Example: candidate rank 0, owner rank 1 gives a swap; equal ranks keep the
          // roles.
          if (bDetectTWalls && ringIndex == 0)
          {
            int iOverload0 = 0;

            if (elemsWithOneEndPointInsideRoom.find (a_ElemT, ref iIndex0))
            {
              iOverload0 = 1;
            }
            else
            {
              if (elemsWithMoreEndPointsInsideRoom.find (a_ElemT, ref iIndex0))
              {
                iOverload0 = 2;
              }
            }

            if (elemsWithOneEndPointInsideRoom.find (a_ElemTOwner, ref iIndex0))
            {
              iOverloadingId = 1;
            }
            else
            {
              if (elemsWithMoreEndPointsInsideRoom.find (a_ElemTOwner, ref iIndex0))
              {
                iOverloadingId = 2; 
              }
            }

            if (iOverloadingId > iOverload0) // Exchange
            {
              pElem = a_ElemT;
              a_ElemT = a_ElemTOwner;
              a_ElemTOwner = pElem;

              if (a_BodyOverlapTs != null)
                a_BodyOverlapTs.Dispose ();
              a_BodyOverlapTs = new RrxBody (a_CacheWallDataTOwner.Body);
            }
          }

          // The record takes over a_BodyOverlapTs; it is not disposed here.
          a_ElemObject.WallTId.setElement (a_ElemT);
          a_ElemObject.WallOwnerTId.setElement (a_ElemTOwner);
          a_ElemObject.Body = a_BodyOverlapTs;

          if (bDetectTWalls)
            rs = roomCacheData.TWallElements.add (a_ElemObject);
          else
            rs = roomCacheData.HWallElements.add (a_ElemObject);
        }
      }

      if (a_BodyRoomClosedShell != null)
        a_BodyRoomClosedShell.Dispose ();

      return ResultStatus.kOk;
    }
  }
  
  //
  //----------------------------------------------------------------------------
  //
  protected ResultStatus subtractFloorBodiesFromRoomBodies (RrxRoomCacheData    roomCacheData,                  // OUTPUT
                                                            bool                bSubtractFromRoomClosedShell)   // INPUT
  {
    RrxGeProfile a_ProfileContour0 = null;
    RrxGeProfile a_Profile2Intersect = null;
    RrxGeProfile a_ProfileIntersection = null;

    XYZ a_PointOfTheTop = null;

    XYZ a_FaceNormal = null;

    if (roomCacheData == null)
      return ResultStatus.kFail;

    Room a_Room = roomCacheData.Room;
    // Uses the profile runAlgorithmStandard registered for this room; without it, or without an
    // outer contour, nothing is cut.
    RrxGeRoomProfile a_GeRoomProfile = RrxRoomQuantityCalculationManager.instance ().RoomProfiles.get (a_Room) as RrxGeRoomProfile;
    if (a_GeRoomProfile == null)
      return ResultStatus.kFail;

    a_ProfileContour0 = a_GeRoomProfile.getOuterContour ();
    if (a_ProfileContour0 == null)
      return ResultStatus.kFail;

    //
    //----------------------------------------------------------------------
    //

    foreach (Element a_Elem0 in roomCacheData.FloorElements)
    {
      if (a_Elem0 == null) continue;

      // Elements without cache data are skipped; the cached body is what gets subtracted in the
      // fallback below.
      RrxCacheElementData a_CacheElementData = RrxRoomQuantityCalculationManager.instance ().getElementCacheData (a_Elem0);
      if (a_CacheElementData == null) continue;

      Floor a_FloorA = a_Elem0 as Floor;
      if (a_FloorA != null)
      {
        // For a Floor, its plan outline is intersected with the room's outer contour; when the
        // overlap's area equals the contour's, the floor covers the whole room.
        a_Profile2Intersect = RrxFullGeometryManager.instance ().getProjectedProfile (a_Elem0, true);
        if (a_Profile2Intersect != null)
        {
          a_ProfileIntersection = a_Profile2Intersect.intersectWith (a_ProfileContour0);
          if (a_ProfileIntersection != null)
          {
            if (RrxUtilDb.isEqual (a_ProfileIntersection.Area, a_ProfileContour0.Area))
            {
              // A point inside the overlap is projected onto the floor's top face, and the face
              // normal there defines the cutting plane.
              UV a_UV = a_ProfileIntersection.pointInsideProfile ();
              XYZ a_PtUv = null;
              if (a_UV != null)
                a_PtUv = new XYZ (a_UV.U, a_UV.V, 0.0);

              a_PointOfTheTop = null;
              if (a_PtUv != null)
                a_PointOfTheTop = a_FloorA.GetVerticalProjectionPoint (a_PtUv, FloorFace.Top);

              a_FaceNormal = null;
              if (a_PointOfTheTop != null)
                a_FaceNormal = a_FloorA.GetNormalAtVerticalProjectionPoint (a_PointOfTheTop, FloorFace.Top);

              if (a_FaceNormal != null)
              {
                // The plane passes through the top point with the reversed top-face normal, so the
                // shell is sectioned along the floor's top surface, sloped or not, instead of by a
                // boolean cut; the shell chosen follows bSubtractFromRoomClosedShell.
                Plane a_PlaneA = Plane.CreateByNormalAndOrigin (-a_FaceNormal, a_PointOfTheTop);
                if (bSubtractFromRoomClosedShell)
                  roomCacheData.RoomClosedShell.section (a_PlaneA);
                else
                  roomCacheData.FullRoomClosedShell.section (a_PlaneA);

                a_ProfileIntersection.Dispose ();
                a_ProfileIntersection = null;
                
                // Go to the next Floor
                continue;
              }
            }

            a_ProfileIntersection.Dispose ();
            a_ProfileIntersection = null;
          }

          a_Profile2Intersect.Dispose ();
        }
      }

      // Any element that is not a Floor, a floor not covering the whole room, or one whose top
      // point or normal cannot be found is cut out with its cached body.
      if (bSubtractFromRoomClosedShell)
        roomCacheData.RoomClosedShell.boolOper2 (a_CacheElementData.Body, RrxBoolOperType.kBoolOperSubtract);
      else
        roomCacheData.FullRoomClosedShell.boolOper2 (a_CacheElementData.Body, RrxBoolOperType.kBoolOperSubtract);
    }

    // The outer contour is disposed once all floors are done.
    if (a_ProfileContour0 != null)
      a_ProfileContour0.Dispose ();

    return ResultStatus.kOk;
  }
  
  //
  //----------------------------------------------------------------------------
  //
  protected ResultStatus addCurtainSystemBodies (RrxRoomCacheData      roomCacheData)              // INPUT
  {
    // rs is reset to kOk at each boundary segment, so only the statuses set while handling the
    // last segment reach the caller.
    ResultStatus rs = ResultStatus.kOk;
    View a_View = null;
    IList<IList<BoundarySegment>> a_BoundarySegments = null;

    List<CurveArrArray> a_CurveArrArrays = null;
    RrxGeProfile a_ProfileAcc = null;
    RrxGeProfile a_Profile = null;
    RrxObjectInstance a_ProfileInstance = null;
    RrxBody a_ElemExtrusion = null;
    XYZ a_Offset;
    Element a_Elem;

    if (roomCacheData == null)
      return ResultStatus.kFail;

    Room a_Room = roomCacheData.Room;
    if (a_Room == null)
      return ResultStatus.kFail;

    SpatialElementBoundaryOptions a_SpatialElementBoundaryOptions = new SpatialElementBoundaryOptions ();

    a_View = null;
    Options a_GeometryOptions = null;
    a_CurveArrArrays = null;

    Document a_Doc = RrxContext.currentContext ().document ();
    if (a_Doc == null) return ResultStatus.kFail;
    if (a_SpatialElementBoundaryOptions == null) return ResultStatus.kFail;

    a_BoundarySegments = a_Room.GetBoundarySegments (a_SpatialElementBoundaryOptions);
    if (a_BoundarySegments == null)
      return ResultStatus.kFail;

    foreach (IList<BoundarySegment> a_BoundarySegmentLoop in a_BoundarySegments)
    {
      if (a_BoundarySegmentLoop == null) continue;

      foreach (BoundarySegment a_Segment in a_BoundarySegmentLoop)
      {
        if (a_Segment == null) continue;

        rs = ResultStatus.kOk;

        a_Elem = a_Doc.GetElement (a_Segment.ElementId);
        // Exact type comparison: only elements whose runtime type is CurtainSystem itself are
        // handled, not derived types.
        if (a_Elem != null &&
            a_Elem.GetType () == typeof (CurtainSystem))
        {
          a_Profile = null;

          // The temporary 3D view and geometry options are fetched once, on the first curtain
          // system, and reused; geometry is read in that view without references.
          if (a_View == null)
          {
            rs = RrxViewsManager.instance ().getTemporary3DView (ref a_View);

            View3D a_View3d = a_View as View3D;
            if (a_View3d != null)
            {
              a_GeometryOptions = RrxContext.currentContext ().application ().Create.NewGeometryOptions ();
              if (a_GeometryOptions == null)
                return ResultStatus.kFail;

              a_GeometryOptions.View = a_View3d;
              a_GeometryOptions.ComputeReferences = false;
            }
          }

          a_CurveArrArrays = null;
          // Curves are taken from the element's geometry without a transform; a null result skips
          // the element.
          RrxFullGeometryManager.instance ().getCurvesFromGeometry (a_Elem,
                                                                    a_GeometryOptions,           // INPUT
                                                                    ref a_CurveArrArrays,       // OUTPUT
                                                                    Transform.Identity,
                                                                    null);
          if (a_CurveArrArrays == null)
            continue;

          a_ProfileAcc = null;
          // Each curve set is projected to a plan profile and united into a_ProfileAcc. The first
          // profile becomes the accumulator directly; afterwards the previous accumulator is
          // placed in a_ProfileInstance before the union, so disposing the instance in finally
          // releases it once the union has produced a new one.
          foreach (CurveArrArray a_CurveArrArray in a_CurveArrArrays)
          {
            a_ProfileInstance = new RrxObjectInstance ();
            try
            {
              RrxUtil.projectOnPlane (a_CurveArrArray,      // INPUT
                                      Transform.Identity,
                                      ref a_Profile);        // OUTPUT

              if (a_ProfileAcc == null)
              {
                a_ProfileAcc = a_Profile;
                continue;
              }

              a_ProfileInstance.Instance = a_ProfileAcc;

              a_ProfileAcc = a_ProfileAcc.unionWith (a_Profile);          // Be carefull: don't dispose a_ProfileAcc - It is handled in a_ProfileInstance
            }
            finally
            {
              if (a_ProfileInstance != null)
                a_ProfileInstance.Dispose ();
            }
          }

          if (a_ProfileAcc != null)
          {
            // The united outline is extruded upward by the room height from the room's elevation
            // and united into FullRoomClosedShell, leaving RoomClosedShell untouched; the
            // extrusion is disposed right after.
            a_Offset = new XYZ (0.0, 0.0, roomCacheData.RoomHeight);
            RrxBody a_BodyExtrusion = new RrxBody ();
            try
            {
              a_ElemExtrusion = a_BodyExtrusion;
              rs = a_ElemExtrusion.extrude (a_ProfileAcc, a_Offset, RrxUtil.getRoomElevation (a_Room));
              roomCacheData.FullRoomClosedShell.boolOper2 (a_ElemExtrusion, RrxBoolOperType.kBoolOperUnite);
            }
            finally
            {
              if (a_ElemExtrusion != null)
                a_ElemExtrusion.Dispose ();
            }
          }
        }
      }
    }

    return rs;
  }

  #endregion // Overrides

  #region Dispose Pattern Implementation

  //
  //----------------------------------------------------------------------------
  //
  [HandleProcessCorruptedStateExceptions]
  protected override void Dispose (bool disposing)
  {
    // Members are released only on the disposing path; the other path only reaches the base.
    if (disposing)
    {
      // Nested try/finally blocks dispose the base, mRoomReferenceElements and mRoomsByHeightMap
      // in that order, each even if an earlier disposal throws.
      try
      {
        base.Dispose (true);
      }
      finally
      {
        try
        {
          mRoomReferenceElements.Dispose ();
        }
        finally
        {
          mRoomsByHeightMap.Dispose ();
        }
      }
    }
    else
    {
      base.Dispose (false);
    }
  }

  #endregion // Dispose Pattern Implementation
};
#endregion // class RrxAlgorithmDetectRoomElements

}    // namespace Jalranix.RrxDataManagers
