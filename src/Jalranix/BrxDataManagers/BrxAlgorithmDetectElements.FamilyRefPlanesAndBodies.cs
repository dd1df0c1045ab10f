/*
 * Reads family documents to gather geometry for host inserts and floor decks, and matches window,
 * door and opening elements to their host's opening bodies. For each family instance, the family
 * is opened with EditFamily, and each reference plane that a chain of dimensions ties to a wall is
 * stored with its signed distance, wall side and labeling parameters. Floors and foundation slabs
 * have the deck profile families of their composite structural deck layers read into profile
 * curves, with length and height. Opening bodies are matched by solid interference first, then by
 * a line through the element. Family documents are closed without saving unless the caller keeps
 * them open, and the second progress bar is reset, stepped per element and then completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxUi;
using Autodesk.Revit.DB;
using Jalranix.BrxGeometry;
using Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
  {

    /// <summary>
    /// Failures of single families do not stop the loop, and the method returns kOk in every case.
    /// </summary>
    protected ResultStatus getInsertRefPlanesFromFamilies()
    {
      using (var elements = new BrxElementIdArray())
      {
        BrxCacheManager.instance();
        BrxCacheManager.getElementsByClass(typeof(FamilyInstance), true, false, elements);

        // The second progress bar is stepped once per non-null element in the loop below and
        // closed by completeProgressBar2 after it.
        resetProgressBar2(elements.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetInsertRefPlanesFromFamilies));

        foreach (Element elem in elements)
        {
          if (elem == null) continue;

          makeStep2();

          // Each instance gets its own wrap data to receive the family's filling reference planes.
          var wallCache = new BrxCacheWallWrapData();
          ResultStatus retval = getInsertRefPlanesFromFamily(elem, false, wallCache);
        }

        completeProgressBar2();
      }

      return ResultStatus.kOk;
    }


    /// <summary>
    /// Scans floors in a first pass (k = 0) and foundation slabs in a second (k = 1). For every
    /// composite structural deck layer in a floor type's compound structure, the deck profile's
    /// family symbol is read through getProfileCurvesFromFamily, and the family document is closed
    /// after each read.
    /// </summary>
    protected ResultStatus getProfileCurvesFromFamilies()
    {
      BrxBuildingBookCalculationContextData calcCtxtData =
        BrxBuildingBookManager.instance().CalculationContextData;

      resetProgressBar2(calcCtxtData.FloorIds.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetProfileCurvesFromFamilies));

      BrxCacheProfileFamilyData familyData = null;

      for (int k = 0; k < 2; k++)
      {
        BrxElementIdArray elemIds = null;
        if (k == 0)
          elemIds = calcCtxtData.FloorIds;
        else if (k == 1)
          elemIds = calcCtxtData.FoundationSlabIds;

        if (elemIds == null)
          continue;

        foreach (Element elem in elemIds)
        {
          if (elem == null)
            continue;

          // The bar steps before the Floor cast, so every non-null element counts, even one that
          // is then skipped.
          makeStep2();

          Floor floor = elem as Floor;
          if (floor == null)
            continue;

          if (floor.FloorType == null)
            continue;

          CompoundStructure cs = floor.FloorType.GetCompoundStructure();
          if (cs == null)
            continue;

          IList<CompoundStructureLayer> layers = cs.GetLayers();
          if (layers == null)
            continue;

          foreach (CompoundStructureLayer layer in layers)
          {
            // Only structural deck layers with composite embedding carry a profile family here;
            // other layers are skipped.
            if (layer.Function != MaterialFunctionAssignment.StructuralDeck ||
                layer.DeckEmbeddingType != StructDeckEmbeddingType.Composite)
              continue;

            ElementId profileId = layer.DeckProfileId;
            if (profileId == null)
              continue;

            Element profileElem = BrxElementId.getElement(profileId);
            if (profileElem == null)
              continue;

            FamilySymbol profileFamSymbol = profileElem as FamilySymbol;
            if (profileFamSymbol == null)
              continue;

            // New profile data is made for each qualifying layer, so familyData holds only the
            // last profile read when the loops end.
            familyData = new BrxCacheProfileFamilyData();
            ResultStatus retval = getProfileCurvesFromFamily(profileFamSymbol, false, ref familyData);
          }
        }
      }

      completeProgressBar2();

      return ResultStatus.kOk;
    }


    /// <summary>
    /// Returns in dist the distance from point to its projection on curve, made negative when the
    /// projection lies at a greater Y than the point. For a curve along X at Y = 0, the point (1,
    /// -2) projects to (1, 0) and gets -2, while (1, 3) gets 3.
    /// </summary>
    protected ResultStatus getSignedDistanceFromCurve(Autodesk.Revit.DB.Curve curve, Autodesk.Revit.DB.XYZ point, ref double dist)
    {
      if (curve == null)
        return ResultStatus.kInvalidInput;

      if (point == null)
        return ResultStatus.kInvalidInput;

      IntersectionResult proj = curve.Project(point);
      if (proj == null)
        return ResultStatus.kInvalidInput;

      dist = proj.Distance;
      if (proj.XYZPoint.Y > point.Y)
        dist = -dist;

      return ResultStatus.kOk;
    }


    /// <summary>
    /// Finds, recursively, how el sits relative to a wall of famDoc, writing into refPlaneData a
    /// signed distance, a wall side code and signed counts of labeling parameters. It sets locked
    /// when a dimension ties el to a wall face or to a reference plane that is itself locked. elIds
    /// is the path of visited elements. The result is kOk even when nothing was locked, so callers
    /// must check locked.
    /// </summary>
    protected ResultStatus getElementDistToWallComponent(Autodesk.Revit.DB.Document famDoc,
                                                         Autodesk.Revit.DB.Element el,
                                                         List<ElementId> elIds,
                                                         ref BrxCacheRefPlaneWrapData refPlaneData)
    {
      if (el == null) return ResultStatus.kInvalidInput;
      if (famDoc == null) return ResultStatus.kInvalidInput;
      // The recursive call passes null, so each level gets its own result object here.
      if (refPlaneData == null)
        refPlaneData = new BrxCacheRefPlaneWrapData();

      Autodesk.Revit.DB.XYZ pointEl = null;

      // The reference point of el is a reference plane's origin, a location point, or the midpoint
      // (normalized parameter 0.5) of a location curve.
      if (el.GetType() == typeof(Autodesk.Revit.DB.ReferencePlane))
      {
        pointEl = (el as ReferencePlane).GetPlane().Origin;
      }
      else
      {
        Autodesk.Revit.DB.Location loc = el.Location;
        if (loc == null) return ResultStatus.kInvalidInput;

        if (loc.GetType() == typeof(Autodesk.Revit.DB.LocationPoint))
        {
          pointEl = (loc as LocationPoint).Point;
        }
        else
        {
          Autodesk.Revit.DB.LocationCurve locCurve = loc as Autodesk.Revit.DB.LocationCurve;
          if (locCurve == null) return ResultStatus.kInvalidInput;

          pointEl = locCurve.Curve.Evaluate(0.5, true);
        }
      }

      ResultStatus retval = ResultStatus.kOk;

      // Check walls first and set the DistFrom parameter
      var wallclassfilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Wall));
      // The first wall whose location curve gives a projection sets a default signed distance; a
      // dimension handled below overwrites it.
      var collector = new Autodesk.Revit.DB.FilteredElementCollector(famDoc);
      foreach (var e in collector.WherePasses(wallclassfilter).ToElements())
      {
        Autodesk.Revit.DB.Wall wall = e as Autodesk.Revit.DB.Wall;
        if (wall == null) continue;

        Autodesk.Revit.DB.LocationCurve locWallCurve = wall.Location as Autodesk.Revit.DB.LocationCurve;
        if (locWallCurve == null) continue;

        if (getSignedDistanceFromCurve(locWallCurve.Curve, pointEl, ref refPlaneData.mDistFrom) != ResultStatus.kOk) continue;

        break;
      }


      // Check explicit (weak) dimensions

      var dimclassfilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Dimension));
      collector = new Autodesk.Revit.DB.FilteredElementCollector(famDoc);

      foreach (var e in collector.WherePasses(dimclassfilter).ToElements())
      {
        if (e == null) continue;

        Autodesk.Revit.DB.Dimension dim = e as Autodesk.Revit.DB.Dimension;
        if (dim == null) continue;

        double dist = 0;
        Autodesk.Revit.DB.FamilyParameter fp = null;
        Autodesk.Revit.DB.Reference thereferEnc = null;

        // Only dimensions that measure from el to exactly one other reference are used, and that
        // other reference decides the branch taken.
        if (parseDimension(dim, el.Id, elIds, ref dist, ref fp, ref thereferEnc) != ResultStatus.kOk) continue;

        if (thereferEnc == null) continue;

        if (elIds.Contains(thereferEnc.ElementId)) continue;  // Avoid potential cyclic dependencies

        Autodesk.Revit.DB.Element elNext = famDoc.GetElement(thereferEnc.ElementId);
        if (elNext == null) continue;

        // A dimension to a wall face locks el to that wall and ends the search in either branch
        // below.
        if (elNext.GetType() == typeof(Autodesk.Revit.DB.Wall))
        {
          var geometryObject = elNext.GetGeometryObjectFromReference(thereferEnc);
          if (geometryObject == null) continue;

          if (thereferEnc.ElementReferenceType != Autodesk.Revit.DB.ElementReferenceType.REFERENCE_TYPE_SURFACE)
            continue;

          // An unlabeled dimension gives the distance directly. A labeled one adds no fixed
          // length: the distance is 0 and its parameter name gets weight 1 in mParamMap.
          if (fp == null)
          {
            refPlaneData.mDistFrom = dist;
          }
          else
          {
            refPlaneData.mDistFrom = 0;

            if (refPlaneData.mParamMap.ContainsKey(fp.Definition.Name) == false)
              refPlaneData.mParamMap.Add(fp.Definition.Name, 1);
            else
              refPlaneData.mParamMap[fp.Definition.Name] += 1;
          }

          // mWallSide stays 0 unless the planar-face branch below sets it to 1 or 2.
          refPlaneData.mWallSide = 0;
          Autodesk.Revit.DB.Wall wall = elNext as Autodesk.Revit.DB.Wall;
          if (wall == null) continue;
          if (wall.Location == null) continue;
          Autodesk.Revit.DB.LocationCurve loc = wall.Location as Autodesk.Revit.DB.LocationCurve;
          if (loc == null) continue;
          Autodesk.Revit.DB.Curve curve = loc.Curve;
          if (curve == null) continue;
          Autodesk.Revit.DB.XYZ curvePoint = curve.Evaluate(0.5, true);
          if (curvePoint == null) continue;

          // Only a planar face whose normal is parallel to Y is used here. A projection of el's
          // point at greater Y than the point negates the distance and every parameter weight.
          if (geometryObject.GetType() == typeof(Autodesk.Revit.DB.PlanarFace))
          {
            var planarFace = geometryObject as Autodesk.Revit.DB.PlanarFace;
            if (planarFace == null) continue;

            if (!BrxGeometryUtils.isVectorsParallel(planarFace.FaceNormal, Autodesk.Revit.DB.XYZ.BasisY))
            {
             continue;
            }

            using( var plane = new BrxPlane(planarFace.FaceNormal, planarFace.Origin))
            {
              var proj = plane.project(pointEl);
              if (proj == null) continue;
              if (proj.Y > pointEl.Y)
              {
                refPlaneData.mDistFrom = -refPlaneData.mDistFrom;
                refPlaneData.negateParamMap();
              }

              var proj1 = plane.project(curvePoint);
              if (proj1 == null) continue;

              // The side is 1 when the vector from the wall's midline midpoint to its projection
              // on the face points along +Y, and 2 otherwise.
              if (proj1.Subtract(curvePoint).Normalize().IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisY))
                refPlaneData.mWallSide = 1;
              else
                refPlaneData.mWallSide = 2;

              refPlaneData.locked = true; // ReflPlane locked to wall
              return retval;
            }
          }

          // For a face that is not planar, the sign comes from the signed distance of el's point
          // to the wall's location curve: a negative value negates the distance and the parameter
          // weights.
          double dist1 = 0;
          if (getSignedDistanceFromCurve(curve, pointEl, ref dist1) == ResultStatus.kOk)
          {
            if (dist1 < 0)
            {
              refPlaneData.mDistFrom = -refPlaneData.mDistFrom;
              refPlaneData.negateParamMap();
            }
          }

          refPlaneData.locked = true; // ReflPlane locked to wall
          return retval;

        }

        // A dimension to another reference plane chains. If that plane is locked, by recursion, el
        // takes its wall side and its distance, adjusted by this dimension.
        if (elNext.GetType() == typeof(Autodesk.Revit.DB.ReferencePlane))
        {
          var refPlaneEncumbering = elNext as Autodesk.Revit.DB.ReferencePlane;
          var refPlane = el as Autodesk.Revit.DB.ReferencePlane;

          // Only reference planes with parallel normals are chained.
          if (refPlaneEncumbering != null && refPlane != null && !BrxGeometryUtils.isVectorsParallel(refPlaneEncumbering.Normal, refPlane.Normal))
            continue;

          BrxCacheRefPlaneWrapData encRefPlaneData = null;
          // el joins the path before recursing, so the check above keeps the recursive call from
          // coming back to el. The list is shared and keeps these ids after the call returns.
          elIds.Add(el.Id);
          if (getElementDistToWallComponent(famDoc, elNext, elIds, ref encRefPlaneData) != ResultStatus.kOk || encRefPlaneData.locked != true)
            continue;

          Autodesk.Revit.DB.XYZ pointfrom = null;
          if (elNext.GetType() == typeof(Autodesk.Revit.DB.ReferencePlane))
          {
            pointfrom = (elNext as Autodesk.Revit.DB.ReferencePlane).GetPlane().Origin;
          }
          else
          {
            Autodesk.Revit.DB.Location loc = elNext.Location;
            if (loc == null) return ResultStatus.kInvalidInput;

            if (loc.GetType() == typeof(Autodesk.Revit.DB.LocationPoint))
            {
              pointfrom = (loc as LocationPoint).Point;
            }
            else
            {
              Autodesk.Revit.DB.LocationCurve locCurve = loc as Autodesk.Revit.DB.LocationCurve;
              if (locCurve == null) return ResultStatus.kInvalidInput;

              pointfrom = locCurve.Curve.Evaluate(0.5, true);
            }
          }

          // When the other plane's origin lies at greater Y than el's point, the dimension counts
          // negatively. For example, a plane 10 from the wall with a 4 dimension to el below it
          // gives el 10 + (-4) = 6.
          double paramMapSign = 1;
          if (pointfrom.Y > pointEl.Y)
          {
            dist = -dist;
            paramMapSign = -1;
          }

          refPlaneData.mWallSide = encRefPlaneData.mWallSide;
          if (fp == null)
          {
            refPlaneData.mDistFrom = encRefPlaneData.mDistFrom + dist;
          }
          else
          {
            // A labeled dimension adds no fixed length: el takes the other plane's distance, and
            // the parameter gets weight +1 or -1 by side.
            refPlaneData.mDistFrom = encRefPlaneData.mDistFrom;

            if (refPlaneData.mParamMap.ContainsKey(fp.Definition.Name) == false)
              refPlaneData.mParamMap.Add(fp.Definition.Name, paramMapSign);
            else
              refPlaneData.mParamMap[fp.Definition.Name] += paramMapSign;
          }

          refPlaneData.locked = true; // ReflPlane locked to other refPlane encumbering them
          return retval;
        }
      }

      return retval;
    }


    /// <summary>
    /// Lists in solidIndices the opening bodies the element takes. With elemBody, a body counts
    /// when the two interfere or are in an inlaying relation. The elemLine pass, counting each body
    /// the line crosses, runs only when that first pass finds nothing. Returns kOk when
    /// solidIndices ends non-empty and kError otherwise; the list is not cleared, so entries the
    /// caller put in beforehand also count.
    /// </summary>
    protected ResultStatus findIntersectingBodies(ref BrxArray openingBodies,
                                                  BrxSolid elemBody,
                                                  Autodesk.Revit.DB.Line elemLine,
                                                  BrxCacheHostElementData hostCacheData,
                                                  ref List<int> solidIndices,
                                                  List<BrxSolid> solidBodies,
                                                  bool substractFromHostBody)
    {
      if (openingBodies == null) { return ResultStatus.kInvalidInput; }

      if (solidBodies != null) { solidBodies.Clear(); }

      bool useOpeningBodiesAsCutter = true;
      // The flag turns false only for a WDO host with a single opening body whose volume equals
      // that of its solid without windows, doors and openings. The overlap pieces are then also
      // cut by the host's solid.
      if (hostCacheData != null && hostCacheData.GetType() == typeof(BrxCacheWDOHostData))
      {
        BrxCacheWDOHostData wdoHostData = (BrxCacheWDOHostData)hostCacheData;
        if (wdoHostData.OpeningBodies.size() == 1)
        {
          BrxSolid openningBody = wdoHostData.OpeningBodies.getAt(0) as BrxSolid;
          if (BrxUtilDb.compare(openningBody.Volume, wdoHostData.SolidWithoutWindowsDoorsOpenings.Volume) != CompareStatus.kEquals)
          {
            useOpeningBodiesAsCutter = true;
          }
          else
          {
            useOpeningBodiesAsCutter = false;
          }
        }
      }

      if (elemBody != null)
      {
        for (int i = 0; i < openingBodies.size(); i++)
        {
          BrxSolid currOpeningBody = openingBodies.getAt(i) as BrxSolid;
          if (!BrxSolid.isValid(currOpeningBody)) { continue; }

          BrxBodyInterferenceType result = elemBody.bodyInterfere3(currOpeningBody);
          if (result == BrxBodyInterferenceType.kInlaying || result == BrxBodyInterferenceType.kBodiesInterfere)
          {
            if (solidBodies != null)
            {
              // Interfering bodies contribute only their intersection with the element. With
              // substractFromHostBody set, boolOper2 also subtracts the element's body from the
              // array's opening body.
              if (result == BrxBodyInterferenceType.kBodiesInterfere)
              {
                BrxSolid overlaping = currOpeningBody.boolOper(elemBody, BrxBoolOperType.kBoolOperIntersect);
                if (!useOpeningBodiesAsCutter)
                {
                  overlaping = overlaping.boolOper(hostCacheData.Solid, BrxBoolOperType.kBoolOperSubtract);
                }
                if (overlaping != null)
                {
                  solidBodies.Add(overlaping);
                }
                if (substractFromHostBody)
                {
                  currOpeningBody.boolOper2(elemBody, BrxBoolOperType.kBoolOperSubtract);
                }
              }
              else
              {
                // A body in an inlaying relation is added whole, as a new solid built from its
                // geometry.
                solidBodies.Add(new BrxSolid(currOpeningBody.getSolid()));
              }
            }
            if (solidIndices == null)
            {
              solidIndices = new List<int>();
            }
            solidIndices.Add(i);
          }
        }
      }
      if (solidIndices != null && solidIndices.Count > 0)
        return ResultStatus.kOk;
      // Without a line there is no second pass, so a miss in the solid pass ends in kError.
      if (elemLine == null)
      {
        return ResultStatus.kError;
      }
      for (int i = 0; i < openingBodies.size(); i++)
      {
        BrxSolid currOpeningBody = openingBodies.getAt(i) as BrxSolid;
        if (!BrxSolid.isValid(currOpeningBody)) { continue; }

        if (currOpeningBody.intersectsCurve(elemLine))
        {
          if (solidIndices == null)
          {
            solidIndices = new List<int>();
          }
          solidIndices.Add(i);
          if (solidBodies != null)
          {
            // The line pass adds the array's own body objects, not new solids.
            solidBodies.Add(currOpeningBody);
          }
        }
      }
      if (solidIndices != null && solidIndices.Count > 0)
        return ResultStatus.kOk;
      return ResultStatus.kError;
    }

    /// <summary>
    /// Finds the bodies of the array that the element (an insert of host) takes: those its solid
    /// overlaps or holds, else those its location line (or the diagonal of its bounding box, for
    /// an element without a line) runs through. bodyIndexes gets their indices and solidBodies, when
    /// given, the shares. Returns kOk when one or more bodies are found, kNotFound otherwise.
    /// </summary>
    protected ResultStatus findBodyForElement(ref BrxArray bodies, Element element, Element host,
                                              BrxCacheHostElementData hostCacheData, ref List<int> bodyIndexes,
                                              List<BrxSolid> solidBodies = null)
    {
      if (bodies == null || element == null)
        return ResultStatus.kInvalidInput;

      // An invalid solid is passed on as null, which skips the solid pass and leaves only the line
      // test.
      BrxSolid elemBody = BrxBodyManager.instance().getSolid(element);
      Line elemLine = null;
      LocationCurve location = element.Location as LocationCurve;
      if (location != null)
        elemLine = location.Curve as Line;
      if (elemLine == null)
      {
        // The bounding box diagonal stands in when the location is not a straight line; a diagonal
        // of 1e-9 or less gives no line.
        BoundingBoxXYZ box = element.get_BoundingBox(null);
        if (box != null && box.Min.DistanceTo(box.Max) > 1e-9)
          elemLine = Line.CreateBound(box.Min, box.Max);
      }

      // substractFromHostBody is false, so the host's opening bodies are not subtracted from.
      ResultStatus status = findIntersectingBodies(ref bodies, BrxSolid.isValid(elemBody) ? elemBody : null, elemLine,
                                                   hostCacheData, ref bodyIndexes, solidBodies, false);
      return status == ResultStatus.kOk ? ResultStatus.kOk : ResultStatus.kNotFound;
    }

    /// <summary>
    /// Gives the window, door or opening element its opening bodies in host: the host's opening
    /// bodies the element takes (findBodyForElement) go, as copies, into the element's opening
    /// cache data. openingElementIds holds, per host opening body, the first element that took
    /// it; a body already taken by another element is shared, and both keep it.
    /// </summary>
    protected ResultStatus getSolidForElement(Element element, Element host, BrxCacheWDOHostData hostData,
                                              ref ElementId[] openingElementIds, BrxBuildingBookCalculationContextData calculationContextData)
    {
      if (element == null || host == null || hostData == null || calculationContextData == null)
        return ResultStatus.kInvalidInput;

      BrxArray bodies = hostData.OpeningBodies;
      // A missing or mis-sized array is replaced by a new one with one entry per opening body,
      // which drops any owners recorded before.
      if (openingElementIds == null || openingElementIds.Length != bodies.size())
        openingElementIds = new ElementId[bodies.size()];

      List<int> bodyIndexes = null;
      ResultStatus status = findBodyForElement(ref bodies, element, host, hostData, ref bodyIndexes);
      if (status != ResultStatus.kOk)
        return status;

      BrxCacheWDOWindowDoorOpeningData wdoData = calculationContextData.getWDOWindowDoorOpeningCacheData(element, host);
      if (wdoData == null)
        return ResultStatus.kFail;

      foreach (int index in bodyIndexes)
      {
        BrxSolid body = bodies.getAt(index) as BrxSolid;
        if (!BrxSolid.isValid(body))
          continue;
        // Only the first element to take a body is recorded; later ones still get their own copies
        // below.
        if (openingElementIds[index] == null)
          openingElementIds[index] = element.Id;
        // Each list gets its own BrxSolid built from the body's geometry.
        wdoData.OpeningBodies.Add(new BrxSolid(body.getSolid()));
        wdoData.OpeningBodiesWithoutCuts.Add(new BrxSolid(body.getSolid()));
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads the reference planes of the insert's family: each one that a dimension ties to a
    /// wall of the family (getElementDistToWallComponent) goes, with its distance from the wall,
    /// into the wrap data's filling reference planes. The family document is closed after unless
    /// bKeepFamilyDocumentOpen. In-place families are not read.
    /// </summary>
    protected ResultStatus getInsertRefPlanesFromFamily(Element elem, bool bKeepFamilyDocumentOpen, BrxCacheWallWrapData wrapData)
    {
      Family family = (elem as FamilyInstance)?.Symbol?.Family;
      if (family == null || family.IsInPlace || wrapData == null)
        return ResultStatus.kInvalidInput;

      // EditFamily opens the family as a separate document. The finally block closes it without
      // saving, even when reading throws.
      Document famDoc = BrxContext.currentContext().document().EditFamily(family);
      if (famDoc == null)
        return ResultStatus.kFail;
      try
      {
        foreach (Element refPlane in new FilteredElementCollector(famDoc).OfClass(typeof(ReferencePlane)).ToElements())
        {
          BrxCacheRefPlaneWrapData refPlaneData = null;
          // Each reference plane starts with a new path list and new data, and only planes that
          // end up locked are kept.
          if (getElementDistToWallComponent(famDoc, refPlane, new List<ElementId>(), ref refPlaneData) == ResultStatus.kOk && refPlaneData.locked)
            wrapData.FillingRefPlanes.Add(refPlaneData);
        }
      }
      finally
      {
        if (!bKeepFamilyDocumentOpen)
          famDoc.Close(false);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads the profile of a deck profile family: the curves of its curve elements go, as one
    /// curve array, into familyData's profile curves, with their extent along X as its length
    /// and along Y as its height. The family document is closed after unless
    /// bKeepFamilyDocumentOpen.
    /// </summary>
    protected ResultStatus getProfileCurvesFromFamily(FamilySymbol profileSymbol, bool bKeepFamilyDocumentOpen, ref BrxCacheProfileFamilyData familyData)
    {
      if (profileSymbol == null || profileSymbol.Family == null)
        return ResultStatus.kInvalidInput;
      if (familyData == null)
        familyData = new BrxCacheProfileFamilyData();

      Document famDoc = BrxContext.currentContext().document().EditFamily(profileSymbol.Family);
      if (famDoc == null)
        return ResultStatus.kFail;
      try
      {
        CurveArray curves = new CurveArray();
        // The X and Y bounds of all tessellated points give the profile size. For example, curves
        // through (0,0), (2,0) and (2,1) give a length of 2 and a height of 1.
        double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
        foreach (Element e in new FilteredElementCollector(famDoc).OfClass(typeof(CurveElement)).ToElements())
        {
          Curve curve = (e as CurveElement)?.GeometryCurve;
          if (curve == null)
            continue;
          curves.Append(curve);
          foreach (XYZ p in curve.Tessellate())
          {
            minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
            minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
          }
        }
        // With no curve elements nothing is stored, and the finally block still closes the
        // document.
        if (curves.Size == 0)
          return ResultStatus.kNotFound;
        familyData.ProfileCurves.Append(curves);
        familyData.Length = maxX - minX;
        familyData.Height = maxY - minY;
      }
      finally
      {
        if (!bKeepFamilyDocumentOpen)
          famDoc.Close(false);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads a dimension of a family document that measures from the element elId to one other
    /// reference: dist gets its value, fp the family parameter that labels it (null when none)
    /// and otherRef that other reference. Returns kNotFound for a dimension that does not
    /// measure between elId and exactly one other reference. elIds (the ids on the caller's
    /// path) is the caller's to check.
    /// </summary>
    protected ResultStatus parseDimension(Dimension dim, ElementId elId, List<ElementId> elIds, ref double dist, ref FamilyParameter fp, ref Reference otherRef)
    {
      if (dim == null || elId == null)
        return ResultStatus.kInvalidInput;
      ReferenceArray references = dim.References;
      // Dimensions with other than two references, or with no single value, are not used.
      if (references == null || references.Size != 2 || !dim.Value.HasValue)
        return ResultStatus.kNotFound;

      // Whichever reference belongs to elId, the other becomes otherRef; if both belong to elId,
      // the second is taken.
      if (references.get_Item(0).ElementId == elId)
        otherRef = references.get_Item(1);
      else if (references.get_Item(1).ElementId == elId)
        otherRef = references.get_Item(0);
      else
        return ResultStatus.kNotFound;

      dist = dim.Value.Value;
      // Callers treat a null label as a fixed distance and a non-null label as a parameter weight.
      fp = dim.FamilyLabel;
      return ResultStatus.kOk;
    }

  } // class BrxAlgorithmDetectElements
} // namespace Jalranix.BrxDataManagers
