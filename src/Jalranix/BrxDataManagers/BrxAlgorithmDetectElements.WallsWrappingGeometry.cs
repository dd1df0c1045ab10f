/*
 * Builds the wrap geometry that layered walls get at their free ends and around their inserts. For
 * each wall, getWrapGeometry supplies per-layer wrap profiles in a local frame. These are cached
 * in a list shared by every wall of the call and keyed by wall type, filling type and flip.
 * getWallsWrappingGeometry moves the profiles to each unjoined wall end and extrudes them between
 * the layer body's bottom and top. For each insert, getInsertWrapData supplies a rectangular
 * opening outline, and the layer loops are swept along it. Because the cached records are shared
 * and overwritten, each result is stored per layer as a clone before manageWrapGeometry consumes
 * the wrap data.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
  {
    /// <summary>
    /// Returns kInvalidInput for a null list. Otherwise it returns the status last written by
    /// manageWrapGeometry or by the insert-branch intersection, and kOk when neither ran.
    /// </summary>
    protected ResultStatus getWallsWrappingGeometry(List<ElementId> wallList)
    {
      // Receives the wrap data from getWrapGeometry. That method sets it to null before any
      // lookup, so a failed lookup leaves null here.
      BrxCacheWallWrapData brxCacheWallWrapDatum = null;

      if (wallList == null)
      {
        return ResultStatus.kInvalidInput;
      }

      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsWrappingGeometry");

      ResultStatus resultStatu = ResultStatus.kOk;
      // Set for each wall once its location curve is known; the end and insert branches use it as
      // the local-frame shift.
      UV uV = null;
      Document doc = BrxContext.currentContext().document();
      BrxBuildingBookCalculationContextData brxBuildingBookCalculationContextDatum = BrxBuildingBookManager.instance().CalculationContextData;
      BrxCacheManager brxCacheManager = BrxCacheManager.instance();
      // The bar is sized to the whole list and stepped once per wall before any skip, so skipped
      // walls still advance it.
      resetProgressBar2(wallList.Count, BrxUiConvertBuildingBook.progressOperationString(Jalranix.BrxData.EProgressOperations.kGetWallsWrappingGeometry));
      // Cache shared by every wall in this call. Walls with the same type, filling type and flip
      // get the same record, whose solids are overwritten for each wall.
      List<BrxCacheWallWrapData> brxCacheWallWrapData = new List<BrxCacheWallWrapData>();
      brxCacheWallWrapDatum = null;

      foreach (ElementId item in wallList)
      {
        makeStep2();
        Wall element = doc.GetElement(item) as Wall;

        if (element == null)
        {
          continue;
        }

        BrxCacheWallData elementCacheData = brxBuildingBookCalculationContextDatum.getElementCacheData(item, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;

        // Walls without wall cache data, or whose cache data is already computed or
        // OriginalWithParts, get no wrap geometry.
        if (elementCacheData == null || elementCacheData.Computed || elementCacheData.OriginalWithParts)
        {
          continue;
        }

        if (element.Location == null)
        {
          continue;
        }

        // Only walls driven by a location curve are handled; point-located walls are skipped.
        LocationCurve location = element.Location as LocationCurve;

        if (location == null)
        {
          continue;
        }

        Curve geometryCurve = location.Curve;

        if (geometryCurve == null)
        {
          continue;
        }

        bool flipped = element.Flipped;
        // Local profiles are shifted by minus half the wall width along local Y before rotation; a
        // width of 0.3 gives (0, -0.15).
        uV = new UV(0, element.Width * -0.5);
        // A null insert id asks for the free-end wrap data of this wall's type and flip.
        getWrapGeometry(element, null, ref brxCacheWallWrapDatum, brxCacheWallWrapData);

        // Layers are read from the wall cache at the same index as LayerWrapData, so wrap data
        // with more layers than the cache is not used.
        if (brxCacheWallWrapDatum != null && brxCacheWallWrapDatum.LayerWrapData.Count > 0 && brxCacheWallWrapDatum.LayerWrapData.Count <= elementCacheData.Layers.Count)
        {
          // An end that joins other walls gets no end cap; only ends with an empty joining list
          // are wrapped.
          bool hasStartJoins = elementCacheData.EndsJoiningWallsIdsS.Size > 0;
          bool hasEndJoins = elementCacheData.EndsJoiningWallsIdsE.Size > 0;

          #region Start

          if (!hasStartJoins)
          {
            #region Right/Exterior Side

            // Normalized parameters 0 and 1 are the curve's start and end; a flipped wall treats
            // the curve end as its start.
            Transform startDerivatives = geometryCurve.ComputeDerivatives(flipped ? 1 : 0, true);

            if (startDerivatives == null)
            {
              continue;
            }

            // The sign is reversed for flipped walls, so the direction points from the wall's
            // start into the wall.
            XYZ startDirection = (flipped ? -1 : 1) * startDerivatives.BasisX;

            if (startDirection == null)
            {
              continue;
            }

            // The counterclockwise angle about Z from world X to that direction; a direction of
            // (0,1,0) gives pi/2.
            double rad = XYZ.BasisX.AngleOnPlaneTo(startDirection, XYZ.BasisZ);
            XYZ startPoint = geometryCurve.GetEndPoint(flipped ? 1 : 0);
            UV startPointUV = new UV(startPoint.X, startPoint.Y);
            // Read right to left: shift by uV, rotate by rad about the origin, then move to the
            // start point. This is the same order the 2D profiles go through below, and it places
            // the half curve.
            Transform startTransform = Transform.CreateTranslation(startPoint) * Transform.CreateRotationAtPoint(XYZ.BasisZ, rad, XYZ.Zero) * Transform.CreateTranslation(new XYZ(uV.U, uV.V, 0));
            BrxCacheLayerDataArray layers = elementCacheData.Layers;

            for (int i = 0; i < brxCacheWallWrapDatum.LayerWrapData.Count; ++i)
            {
              BrxCacheLayerData brxCacheLayerDatum = layers[i];

              if (brxCacheLayerDatum == null)
              {
                continue;
              }
              BrxCacheLayerWrapData layerWrap = brxCacheWallWrapDatum.LayerWrapData[i];

              if (layerWrap == null || !layerWrap.mWraps)
              {
                continue;
              }

              // Solids are computed before reading Solid so the layer body exists for the height
              // lookup.
              brxCacheLayerDatum.computeSolids();
              BrxSolid solid = brxCacheLayerDatum.Solid;

              if (solid == null)
              {
                continue;
              }

              BrxBoundingBoxXYZ boundingBox = solid.BoundingBox;
              // The closest body points on the vertical through the start point, taken at the
              // box's lowest and highest Z, give the extrusion. For example, bottom Z 0 and top Z
              // 3 extrude 3 upward from 0.
              XYZ bottomPoint = solid.closestPointOnBody(new XYZ(startPoint.X, startPoint.Y, boundingBox.Min.Z));
              XYZ topPoint = solid.closestPointOnBody(new XYZ(startPoint.X, startPoint.Y, boundingBox.Max.Z));

              BrxGeProfile wrapProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              wrapProfile.addRingsFrom(layerWrap.mProfile);
              BrxGeProfile halfProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              halfProfile.addRingsFrom(layerWrap.mHalfProfile);
              BrxGeProfile halfCutProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              halfCutProfile.addRingsFrom(layerWrap.mHalfCutProfile);
              // The uV shift must come before the rotation so the half-width offset follows the
              // wall's direction instead of world Y.
              wrapProfile.translateBy(uV);
              wrapProfile.rotateBy(UV.Zero, rad);
              wrapProfile.translateBy(startPointUV);
              halfProfile.translateBy(uV);
              halfProfile.rotateBy(UV.Zero, rad);
              halfProfile.translateBy(startPointUV);
              halfCutProfile.translateBy(uV);
              halfCutProfile.rotateBy(UV.Zero, rad);
              halfCutProfile.translateBy(startPointUV);
              // These solids sit on the shared cached record and are replaced for this end; the
              // clone taken below keeps them.
              layerWrap.mSolid = new BrxSolid();
              layerWrap.mSolid.extrude(wrapProfile, XYZ.BasisZ * (topPoint.Z - bottomPoint.Z), bottomPoint.Z);
              layerWrap.mHalfSolid = new BrxSolid();
              layerWrap.mHalfSolid.extrude(halfProfile, XYZ.BasisZ * (topPoint.Z - bottomPoint.Z), bottomPoint.Z);
              layerWrap.mHalfCutSolid = new BrxSolid();
              layerWrap.mHalfCutSolid.extrude(halfCutProfile, XYZ.BasisZ * (topPoint.Z - bottomPoint.Z), bottomPoint.Z);
              Curve curve = null;
              Curve mHalfCurve = layerWrap.mHalfCurve;

              if (mHalfCurve != null)
              {
                curve = mHalfCurve.CreateTransformed(startTransform);
              }

              // End caps use Z as the half normal; inserts use the direction of their transformed
              // half curve instead.
              layerWrap.mHalfNormal = XYZ.BasisZ;
              // The stored clone carries the transformed curve. layerWrap itself keeps its local
              // mHalfCurve, which the end branch below reuses.
              BrxCacheLayerWrapData brxCacheLayerWrapDatum = layerWrap.cloneWithGeometry();
              brxCacheLayerWrapDatum.mHalfCurve = curve;
              brxCacheLayerDatum.WallWrapDataArray.Add(brxCacheLayerWrapDatum);
            }

            // False marks this wrap data as an end cap; the insert branch passes true.
            resultStatu = manageWrapGeometry(elementCacheData, brxCacheWallWrapDatum, false);
            #endregion
          }

          #endregion

          #region End

          if (!hasEndJoins)
          {
            #region Left/Interior Side

            // The end uses the opposite curve parameter from the start, again swapped for flipped
            // walls.
            Transform endDerivatives = geometryCurve.ComputeDerivatives(flipped ? 0 : 1, true);

            if (endDerivatives == null)
            {
              continue;
            }

            // With the opposite sign, this points back into the wall from its end; the angle below
            // uses its negation, the outward direction.
            XYZ endDirection = (flipped ? 1 : -1) * endDerivatives.BasisX;

            if (endDirection == null)
            {
              continue;
            }

            // Rotating local X onto the outward direction after mirroring the profile about local
            // Y turns the profile's original +X back into the wall. The end cap is therefore the
            // mirror image of the start cap.
            double endAngle = XYZ.BasisX.AngleOnPlaneTo(-endDirection, XYZ.BasisZ);
            XYZ endPoint = geometryCurve.GetEndPoint(flipped ? 0 : 1);
            UV endPointUV = new UV(endPoint.X, endPoint.Y);
            // The reflection in the plane x = 0 is applied first, matching the profile mirror,
            // then the same shift, rotation and move as at the start.
            Transform endTransform = Transform.CreateTranslation(endPoint) * Transform.CreateRotationAtPoint(XYZ.BasisZ, endAngle, XYZ.Zero) * Transform.CreateTranslation(new XYZ(uV.U, uV.V, 0)) * Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero));
            BrxCacheLayerDataArray brxCacheLayerDataArray = elementCacheData.Layers;

            for (int j = 0; j < brxCacheWallWrapDatum.LayerWrapData.Count; ++j)
            {
              BrxCacheLayerData brxCacheLayerDatum = brxCacheLayerDataArray[j];

              if (brxCacheLayerDatum == null)
              {
                continue;
              }
              BrxCacheLayerWrapData layerWrap = brxCacheWallWrapDatum.LayerWrapData[j];

              if (layerWrap == null || !layerWrap.mWraps)
              {
                continue;
              }

              brxCacheLayerDatum.computeSolids();
              BrxSolid brxSolidPtr = brxCacheLayerDatum.Solid;

              if (brxSolidPtr == null)
              {
                continue;
              }

              BrxBoundingBoxXYZ brxBoundingBoxXYZ = brxSolidPtr.BoundingBox;
              // Here, unlike the start branch, a missing closest point skips the layer.
              XYZ bottomPoint = brxSolidPtr.closestPointOnBody(new XYZ(endPoint.X, endPoint.Y, brxBoundingBoxXYZ.Min.Z));

              if (bottomPoint == null)
              {
                continue;
              }

              XYZ topPoint = brxSolidPtr.closestPointOnBody(new XYZ(endPoint.X, endPoint.Y, brxBoundingBoxXYZ.Max.Z));

              if (topPoint == null)
              {
                continue;
              }

              BrxGeProfile wrapProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              // Profiles are mirrored about the local Y axis to match the reflection in
              // endTransform.
              layerWrap.mProfile.mirror(Line.CreateBound(XYZ.Zero, XYZ.BasisY), ref wrapProfile);
              BrxGeProfile halfProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              layerWrap.mHalfProfile.mirror(Line.CreateBound(XYZ.Zero, XYZ.BasisY), ref halfProfile);
              BrxGeProfile halfCutProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              layerWrap.mHalfCutProfile.mirror(Line.CreateBound(XYZ.Zero, XYZ.BasisY), ref halfCutProfile);
              wrapProfile.translateBy(uV);
              wrapProfile.rotateBy(UV.Zero, endAngle);
              wrapProfile.translateBy(endPointUV);
              halfProfile.translateBy(uV);
              halfProfile.rotateBy(UV.Zero, endAngle);
              halfProfile.translateBy(endPointUV);
              halfCutProfile.translateBy(uV);
              halfCutProfile.rotateBy(UV.Zero, endAngle);
              halfCutProfile.translateBy(endPointUV);
              layerWrap.mSolid = new BrxSolid();
              layerWrap.mSolid.extrude(wrapProfile, XYZ.BasisZ * (topPoint.Z - bottomPoint.Z), bottomPoint.Z);
              layerWrap.mHalfSolid = new BrxSolid();
              layerWrap.mHalfSolid.extrude(halfProfile, XYZ.BasisZ * (topPoint.Z - bottomPoint.Z), bottomPoint.Z);
              layerWrap.mHalfCutSolid = new BrxSolid();
              layerWrap.mHalfCutSolid.extrude(halfCutProfile, XYZ.BasisZ * (topPoint.Z - bottomPoint.Z), bottomPoint.Z);
              Curve curve = null;
              Curve mHalfCurve = layerWrap.mHalfCurve;

              if (mHalfCurve != null)
              {
                // Before endTransform, the half curve is reflected in the plane normal to Y
                // through its own midpoint.
                curve = layerWrap.mHalfCurve.CreateTransformed(endTransform * Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisY, mHalfCurve.Evaluate(0.5, true))));
              }

              layerWrap.mHalfNormal = XYZ.BasisZ;
              BrxCacheLayerWrapData brxCacheLayerWrapDatum = layerWrap.cloneWithGeometry();
              brxCacheLayerWrapDatum.mHalfCurve = curve;
              brxCacheLayerDatum.WallWrapDataArray.Add(brxCacheLayerWrapDatum);
            }

            resultStatu = manageWrapGeometry(elementCacheData, brxCacheWallWrapDatum, false);
            #endregion
          }

          #endregion
        }

        // One opening record is gathered per non-null insert that getInsertWrapData accepts;
        // inserts it rejects add nothing.
        List<BrxCacheInsertWrapData> brxCacheInsertWrapData = new List<BrxCacheInsertWrapData>();
        foreach (BrxCacheInsertData insert in elementCacheData.Inserts)
        {
          if (insert == null)
          {
            continue;
          }

          getInsertWrapData(element, insert, brxCacheInsertWrapData);
        }

        foreach (BrxCacheInsertWrapData brxCacheInsertWrapDatum in brxCacheInsertWrapData)
        {
          // Reset before each lookup so an insert whose lookup fails does not reuse the previous
          // insert's data.
          brxCacheWallWrapDatum = null;
          // Passing the insert id makes the insert's type part of the cache key.
          getWrapGeometry(element, brxCacheInsertWrapDatum.mInsertId.ElementId, ref brxCacheWallWrapDatum, brxCacheWallWrapData);

          // Niches are only wrapped on straight walls; on a curved location curve they are
          // skipped.
          if (brxCacheWallWrapDatum == null || (brxCacheWallWrapDatum.IsNiche && geometryCurve.GetType() != typeof(Line)))
          {
            continue;
          }

          // FillingProfile lives on the shared cached record, so it is replaced with this insert's
          // outline each time.
          brxCacheWallWrapDatum.FillingProfile.Clear();
          brxCacheWallWrapDatum.FillingProfile.AddRange(brxCacheInsertWrapDatum.mInsertProfile);


          if (brxCacheWallWrapDatum == null || brxCacheWallWrapDatum.LayerWrapData.Count > elementCacheData.Layers.Count || brxCacheWallWrapDatum.FillingProfile == null || brxCacheWallWrapDatum.FillingProfile.Count <= 0 || brxCacheInsertWrapDatum.mLocationPoint == null)
          {
            continue;
          }

          // Not normalized: mCurveParameter is the raw parameter returned by Project in
          // getInsertWrapData.
          Transform insertDerivatives = geometryCurve.ComputeDerivatives(brxCacheInsertWrapDatum.mCurveParameter, false);

          if (insertDerivatives == null)
          {
            continue;
          }

          XYZ insertDirection = (flipped ? -1 : 1) * insertDerivatives.BasisX;

          if (insertDirection == null)
          {
            continue;
          }

          double insertAngle = XYZ.BasisX.AngleOnPlaneTo(insertDirection, XYZ.BasisZ);
          // The angle correction stored on the insert record is added to the tangent angle.
          insertAngle = brxCacheInsertWrapDatum.mAngleCorrection + insertAngle;
          UV insertPointUV = new UV(brxCacheInsertWrapDatum.mLocationPoint.X, brxCacheInsertWrapDatum.mLocationPoint.Y);
          // Unlike the end transforms, this one lifts the origin to the insert's mid-height.
          Transform insertTransform = Transform.CreateTranslation(brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5)) *
                                  Transform.CreateRotationAtPoint(XYZ.BasisZ, insertAngle, XYZ.Zero) * Transform.CreateTranslation(new XYZ(uV.U, uV.V, 0));
          BrxCacheLayerDataArray layers = elementCacheData.Layers;

          for (int k = 0; k < brxCacheWallWrapDatum.LayerWrapData.Count; ++k)
          {
            BrxCacheLayerData brxCacheLayerDatum = layers[k];

            if (brxCacheLayerDatum == null)
            {
              continue;
            }
            BrxCacheLayerWrapData layerWrap = brxCacheWallWrapDatum.LayerWrapData[k];

            if (layerWrap == null || !layerWrap.mWraps)
            {
              continue;
            }

            // Cleared so each layer record ends this pass with an outline set below, or an empty
            // array.
            layerWrap.mHalfFillingProfile = null;
            brxCacheLayerDatum.computeSolids();
            BrxSolid solid = brxCacheLayerDatum.Solid;

            if (solid == null)
            {
              continue;
            }

            BrxBoundingBoxXYZ boundingBox = solid.BoundingBox;
            XYZ bottomPoint = solid.closestPointOnBody(new XYZ(brxCacheInsertWrapDatum.mLocationPoint.X, brxCacheInsertWrapDatum.mLocationPoint.Y, boundingBox.Min.Z));
            XYZ topPoint = solid.closestPointOnBody(new XYZ(brxCacheInsertWrapDatum.mLocationPoint.X, brxCacheInsertWrapDatum.mLocationPoint.Y, boundingBox.Max.Z));

            BrxGeProfile wrapProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
            wrapProfile.addRingsFrom(layerWrap.mProfile);
            BrxGeProfile halfProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
            halfProfile.addRingsFrom(layerWrap.mHalfProfile);
            BrxGeProfile halfCutProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
            halfCutProfile.addRingsFrom(layerWrap.mHalfCutProfile);
            wrapProfile.translateBy(uV);
            wrapProfile.rotateBy(UV.Zero, insertAngle);
            wrapProfile.translateBy(insertPointUV);
            halfProfile.translateBy(uV);
            halfProfile.rotateBy(UV.Zero, insertAngle);
            halfProfile.translateBy(insertPointUV);
            halfCutProfile.translateBy(uV);
            halfCutProfile.rotateBy(UV.Zero, insertAngle);
            halfCutProfile.translateBy(insertPointUV);

            // Profiles are turned into curve loops lifted to the insert's mid-height, so they lie
            // across the sweep path.
            CurveArrArray wrapCurves = new CurveArrArray();
            wrapProfile.getCurves(wrapCurves);
            CurveArrArray halfCurves = new CurveArrArray();
            halfProfile.getCurves(halfCurves);
            CurveArrArray halfCutCurves = new CurveArrArray();
            halfCutProfile.getCurves(halfCutCurves);

            var xyz = brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5);
            // Only the Z of the mid-height point is used; the 2D placement was already done on the
            // profiles.
            var undulado = Transform.CreateTranslation(XYZ.BasisZ * xyz.Z);
            BrxGeometryUtils.transformCurves(wrapCurves, undulado);
            BrxGeometryUtils.transformCurves(halfCurves, undulado);
            BrxGeometryUtils.transformCurves(halfCutCurves, undulado);

            // Each ring becomes one CurveLoop; the sweep takes the list of loops as its
            // cross-section.
            List<CurveLoop> wrapLoops = new List<CurveLoop>();
            foreach (CurveArray curves in wrapCurves)
            {
              CurveLoop curveLoop = new CurveLoop();
              foreach (Curve curve in curves)
              {
                curveLoop.Append(curve);
              }
              wrapLoops.Add(curveLoop);
            }
            List<CurveLoop> halfLoops = new List<CurveLoop>();
            foreach (CurveArray curveArray in halfCurves)
            {
              CurveLoop curveLoop = new CurveLoop();
              foreach (Curve curve in curveArray)
              {
                curveLoop.Append(curve);
              }
              halfLoops.Add(curveLoop);
            }
            List<CurveLoop> halfCutLoops = new List<CurveLoop>();
            foreach (CurveArray curveArray in halfCutCurves)
            {
              CurveLoop curveLoop = new CurveLoop();
              foreach (Curve curve in curveArray)
              {
                curveLoop.Append(curve);
              }
              halfCutLoops.Add(curveLoop);
            }
            // The path is the opening rectangle built by getInsertWrapData: bottom, right side,
            // top, left side.
            CurveLoop sweepPath = brxCacheWallWrapDatum.FillingProfile[0];
            int startCurveIndex = 0;
            int curveIndex = 0;
            double startParameter = 0;
            double nearestDistance = Double.MaxValue;

            // The sweep starts at the path curve nearest the opening centre, with a tie keeping
            // the earlier curve. For an opening 0.9 wide and 1.2 high, the bottom is 0.6 away and
            // the right side 0.45, so the right side (index 1) wins at its midpoint parameter.
            foreach (Curve pathCurve in sweepPath)
            {
              if (pathCurve != null && pathCurve.Distance(brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5)) < nearestDistance)
              {
                IntersectionResult intersectionResult = pathCurve.Project(brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5));

                if (intersectionResult != null)
                {
                  nearestDistance = intersectionResult.Distance;
                  startCurveIndex = curveIndex;
                  startParameter = intersectionResult.Parameter;
                }
              }

              ++curveIndex;
            }

            layerWrap.mSolid = new BrxSolid();
            layerWrap.mSolid.sweep(sweepPath, startCurveIndex, startParameter, wrapLoops);

            // An invalid sweep marks the whole wall invalid, clears its solid and stops the layer
            // loop; the check after the loop then stops the insert loop.
            if (!BrxSolid.isValid(layerWrap.mSolid))
            {
              elementCacheData.IsValid = false;
              elementCacheData.Solid.reset();
              break;
            }

            layerWrap.mHalfSolid = new BrxSolid();
            layerWrap.mHalfSolid.sweep(sweepPath, startCurveIndex, startParameter, halfLoops);
            layerWrap.mHalfCutSolid = new BrxSolid();
            layerWrap.mHalfCutSolid.sweep(sweepPath, startCurveIndex, startParameter, halfCutLoops);
            Curve halfCurve = null;
            Curve mHalfCurve = layerWrap.mHalfCurve;

            if (mHalfCurve != null)
            {
              halfCurve = mHalfCurve.CreateTransformed(insertTransform);
              // The half normal becomes the unit direction from the start to the end of the placed
              // half curve.
              layerWrap.mHalfNormal = (halfCurve.GetEndPoint(1) - halfCurve.GetEndPoint(0)).Normalize();
            }

            // The path curves are gathered again into a CurveArray to find the plane of the
            // opening outline.
            CurveArray pathCurves = new CurveArray();

            foreach (Curve fillingCurve in sweepPath)
            {
              pathCurves.Append(fillingCurve);
            }

            using (CurveArrArray outlineCurves = new CurveArrArray())
            {
              outlineCurves.Append(pathCurves);
              Plane plane = null;
              BrxGeometryUtils.getPlaneFromCurves(pathCurves, ref plane);
              Transform toPlaneTransform = null;

              if (plane != null)
              {
                // Combined right to left, the transform first moves the plane's point nearest the
                // origin to the origin. It then rotates the plane normal onto Z, so the outline
                // becomes 2D in XY.
                toPlaneTransform = Transform.CreateRotationAtPoint(plane.Normal.CrossProduct(XYZ.BasisZ), plane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);

                using (BrxPlane brxPlane = new BrxPlane(plane.Normal, plane.Origin))
                {
                  toPlaneTransform = toPlaneTransform * Transform.CreateTranslation(-brxPlane.project(XYZ.Zero));

                  BrxGeProfile extrufile = null;
                  BrxGeometryUtils.projectOnPlane(outlineCurves, toPlaneTransform, ref extrufile);

                  if (extrufile != null && halfCurve != null)
                  {
                    // Unbound line along the placed half curve, used to measure how far the path
                    // lies from it.
                    Line line = Line.CreateUnbound(halfCurve.GetEndPoint(0), halfCurve.GetEndPoint(1) - halfCurve.GetEndPoint(0));
                    XYZ referencePoint = null;

                    // The reference point is the projection, onto that line, of the start point of
                    // the first non-null path curve.
                    foreach (Curve pathCurve in sweepPath)
                    {
                      if (pathCurve == null)
                      {
                        continue;
                      }

                      IntersectionResult startOnHalfLine = line.Project(pathCurve.GetEndPoint(0));

                      if (startOnHalfLine == null)
                      {
                        continue;
                      }

                      referencePoint = startOnHalfLine.XYZPoint;

                      break;
                    }

                    if (referencePoint != null)
                    {
                      // The outline is offset by the smallest distance from the reference point to
                      // any path curve, then mapped back to 3D with the inverse transform.
                      double offsetDistance = Double.MaxValue;

                      foreach (Curve pathCurve in sweepPath)
                      {
                        if (pathCurve == null)
                        {
                          continue;
                        }

                        IntersectionResult projection = pathCurve.Project(referencePoint);

                        if (projection == null)
                        {
                          continue;
                        }

                        if (projection.Distance >= offsetDistance)
                        {
                          continue;
                        }

                        offsetDistance = projection.Distance;
                      }

                      BrxGeProfile offsetProfile = null;
                      extrufile.offset(offsetDistance, ref offsetProfile);

                      if (offsetProfile != null)
                      {
                        outlineCurves.Clear();
                        offsetProfile.getCurves(outlineCurves);
                        BrxGeometryUtils.transformCurves(outlineCurves, toPlaneTransform.Inverse);

                        if (outlineCurves.Size > 0)
                        {
                          // Only the first loop of the offset result is kept as the half filling
                          // outline.
                          layerWrap.mHalfFillingProfile = outlineCurves[0];
                        }
                      }
                    }
                  }
                }
              }

              // Guarantees a non-null array so the niche back curve can be appended and the clone
              // carries an outline.
              if (layerWrap.mHalfFillingProfile == null)
              {
                layerWrap.mHalfFillingProfile = new CurveArray();
              }

              if (brxCacheWallWrapDatum.IsNiche && plane != null)
              {
                using (BrxPlane fillingPlane = new BrxPlane(plane.Normal, plane.Origin))
                {
                  XYZ openingCentroid = brxCacheInsertWrapDatum.mDistinctOpeningSolid.Centroid;
                  XYZ centroidOnPlane = fillingPlane.project(openingCentroid);
                  // Unit vector from the outline plane toward the centroid of the insert's opening
                  // body, giving the side the niche goes into.
                  XYZ normalize = (openingCentroid - centroidOnPlane).Normalize();
                  double coveredLayersDepth = 0;

                  // Sums the widths of the layers between this layer and its own face: earlier
                  // layers for exterior ones, later layers for interior ones. With widths 0.02,
                  // 0.2 and 0.015, layer 0 and layer 2 each get 0.
                  if (layerWrap.mExterior)
                  {
                    for (int l = 0; l < k; ++l)
                    {
                      coveredLayersDepth = brxCacheWallWrapDatum.LayerWrapData[l].mWidth + coveredLayersDepth;
                    }
                  }
                  else
                  {
                    for (int l = k + 1; l < brxCacheWallWrapDatum.LayerWrapData.Count; ++l)
                    {
                      coveredLayersDepth = brxCacheWallWrapDatum.LayerWrapData[l].mWidth + coveredLayersDepth;
                    }
                  }

                  // Twice the centroid's distance from the plane plus the covered depth; a
                  // centroid 0.05 away on layer 0 gives 0.1.
                  double nicheDepth = centroidOnPlane.DistanceTo(openingCentroid) * 2 + coveredLayersDepth;

                  // A back is cut only when the niche stops short of the wall's centre, within
                  // 1e-6. For a width of 0.3, the limit is 0.15 and 0.1 passes.
                  if (nicheDepth < element.Width * 0.5 - 0.000001)
                  {
                    BrxSolid depSolid = new BrxSolid();
                    CurveArray backOutline = new CurveArray();
                    foreach (Curve pathCurve in sweepPath)
                    {
                      backOutline.Append(pathCurve);
                    }

                    outlineCurves.Clear();
                    outlineCurves.Append(backOutline);

                    BrxGeProfile brxGeProfile = null;
                    BrxGeometryUtils.projectOnPlane(outlineCurves, toPlaneTransform, ref brxGeProfile);

                    if (brxGeProfile != null)
                    {
                      BrxGeProfile grownProfile = null;
                      // The outline grows by half the layer width plus the covered depth, so the
                      // back cut reaches across this layer.
                      brxGeProfile.offset(layerWrap.mWidth * 0.5 + coveredLayersDepth, ref grownProfile);

                      if (grownProfile != null)
                      {
                        outlineCurves.Clear();
                        grownProfile.getCurves(outlineCurves);
                        BrxGeometryUtils.transformCurves(outlineCurves, toPlaneTransform.Inverse);

                        if (outlineCurves.Size > 0)
                        {
                          backOutline = outlineCurves[0];
                        }
                      }
                    }

                    // Moves the curves by the niche depth toward the opening side, to the niche
                    // back.
                    Transform nicheBackShift = Transform.CreateTranslation(normalize * nicheDepth);
                    BrxGeometryUtils.transformCurves(outlineCurves, nicheBackShift);

                    // The cut depth never exceeds the layer width or the room left to the wall
                    // centre. For a width of 0.4, nicheDepth = 0.15 and mWidth = 0.1, this gives
                    // min(0.1, 0.05) = 0.05.
                    double cutDepth = Math.Min(layerWrap.mWidth, (element.Width * 0.5 - nicheDepth));
                    depSolid.reset();
                    // Extruded cutDepth along the niche direction and subtracted from the layer
                    // solid; an invalid cut body leaves the solid as it was.
                    depSolid.extrude(backOutline, normalize * cutDepth, 0, false, false);
                    if (BrxSolid.isValid(depSolid))
                    {
                      layerWrap.mSolid = layerWrap.mSolid.boolOper(depSolid, BrxBoolOperType.kBoolOperSubtract);
                    }

                    depSolid.reset();
                    // The half-cut solid loses only half that depth, for example 0.025 when
                    // cutDepth is 0.05.
                    double halfCutDepth = cutDepth * 0.5;
                    depSolid.extrude(backOutline, normalize * halfCutDepth, 0, false, false);
                    if (BrxSolid.isValid(depSolid))
                    {
                      layerWrap.mHalfCutSolid = layerWrap.mHalfCutSolid.boolOper(depSolid, BrxBoolOperType.kBoolOperSubtract);
                    }

                    IntersectionResult centroidOnCurve = geometryCurve.Project(centroidOnPlane);

                    if (centroidOnCurve != null)
                    {
                      Curve nicheBackCurve = null;
                      // The location curve is offset by the vector from the curve to the projected
                      // centroid plus the niche direction times nicheDepth plus halfCutDepth. This
                      // gives a line at the niche back, added to the half filling outline.
                      BrxGeometryUtils.getCurveOffset(geometryCurve, centroidOnPlane - centroidOnCurve.XYZPoint + normalize * (nicheDepth + halfCutDepth), geometryCurve.GetEndPoint(0), ref nicheBackCurve);

                      if (nicheBackCurve != null)
                      {
                        layerWrap.mHalfFillingProfile.Append(nicheBackCurve);
                        layerWrap.mHasNicheBack = true;
                      }
                    }
                  }
                }
              }

              // The clone keeps this insert's solids and outline, while the cached layer record is
              // overwritten by later inserts and walls.
              BrxCacheLayerWrapData brxCacheLayerWrapDatum = layerWrap.cloneWithGeometry();

              brxCacheLayerWrapDatum.mHalfCurve = halfCurve;
              brxCacheLayerDatum.WallWrapDataArray.Add(brxCacheLayerWrapDatum);
              // The intersection status becomes the running result until the manageWrapGeometry
              // call after the layer loop.
              resultStatu = layerWrap.mHalfSolid.boolOper2(elementCacheData.Solid, BrxBoolOperType.kBoolOperIntersect);
            }
          }

          if (!elementCacheData.IsValid)
          {
            break;
          }

          // True marks this wrap data as an insert wrap, as opposed to the end caps.
          resultStatu = manageWrapGeometry(elementCacheData, brxCacheWallWrapDatum, true);
        }
      }

      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsWrappingGeometry done");
      // Closes the bar sized at the start, after every wall has been stepped.
      completeProgressBar2();
      return resultStatu;
    }
    /// <summary>
    /// The wrap data of the wall for its free ends (insertId null) or for the insert insertId:
    /// taken from wrapCache when a wrap data of the same wall type, filling type and flip stands
    /// there, else made and added to it. Each layer of the wall type's structure gets its wrap
    /// record: it wraps when the structure lets it take part in wrapping and the end cap (for
    /// ends) or opening wrapping (for inserts) covers its side of the core; the wrapping layers
    /// get their profiles (computeWrapGeometryProfiles, or computeWrapGeometryProfilesNiche for
    /// an insert whose opening does not go through the wall, a niche). wrapData is null for a
    /// wall without a compound structure.
    /// </summary>
    protected ResultStatus getWrapGeometry(Wall wall, ElementId insertId, ref BrxCacheWallWrapData wrapData, List<BrxCacheWallWrapData> wrapCache)
    {
      // Cleared first, so every early return leaves wrapData null.
      wrapData = null;
      WallType wallType = wall?.WallType;
      CompoundStructure structure = wallType?.GetCompoundStructure();
      if (structure == null || wrapCache == null)
        return ResultStatus.kInvalidInput;

      Element insert = insertId == null ? null : BrxElementId.getElement(insertId);
      // Free ends use InvalidElementId as the filling type, so all ends of one wall type and flip
      // share one cache entry.
      ElementId fillingTypeId = insert == null ? ElementId.InvalidElementId : insert.GetTypeId();
      foreach (BrxCacheWallWrapData cached in wrapCache)
      {
        // The first cached record with the same wall type, filling type and flip is returned as
        // is, shared with every earlier caller.
        if (cached.WallTypeId.CompareTo(wallType.Id) == 0 && cached.FillingTypeId.CompareTo(fillingTypeId) == 0 && cached.Flipped == wall.Flipped)
        {
          wrapData = cached;
          return ResultStatus.kOk;
        }
      }

      // A niche: the insert's opening body reaches less deep into the wall than the wall is wide.
      double wallWidth = structure.GetWidth();
      double nicheDepth = 0.0;
      // Wall and insert cache data are looked up only to measure the opening body's depth.
      BrxCacheWallData wallData = BrxCacheWallData.getCacheWallData(wall, false);
      BrxCacheInsertData insertData = insert == null || wallData == null ? null : wallData.getInsertCacheData(insertId);
      if (insertData != null && BrxSolid.isValid(insertData.Solid) && insertData.Solid.BoundingBox != null)
      {
        BrxBoundingBoxXYZ box = insertData.Solid.BoundingBox;
        XYZ diagonal = box.Max - box.Min;
        // The box diagonal projected on the wall's orientation gives the opening depth. For a wall
        // 0.3 wide, a depth of 0.1 is a niche, and a depth of 0.3 is not, since it must be below
        // 0.3 minus 1e-6.
        double depth = Math.Abs(diagonal.DotProduct(wall.Orientation));
        if (depth > 1e-6 && depth < wallWidth - 1e-6)
          nicheDepth = depth;
      }

      wrapData = new BrxCacheWallWrapData();
      wrapData.WallTypeId.setElement(wallType.Id);
      wrapData.FillingTypeId.setElement(fillingTypeId);
      wrapData.Flipped = wall.Flipped;
      if (insert != null)
        wrapData.FillingCategory = insert.GetType();
      if (nicheDepth > 0.0)
      {
        wrapData.IsNiche = true;
        wrapData.NicheId.setElement(insertId);
      }

      IList<CompoundStructureLayer> layers = structure.GetLayers();
      int firstCore = structure.GetFirstCoreLayerIndex();
      int lastCore = structure.GetLastCoreLayerIndex();
      // Ends follow the structure's end cap condition and inserts its opening wrapping condition.
      // ExteriorAndInterior turns on both sides for inserts.
      bool exteriorWraps = insert == null
        ? structure.EndCap == EndCapCondition.EndCapExterior
        : structure.OpeningWrapping == OpeningWrappingCondition.Exterior || structure.OpeningWrapping == OpeningWrappingCondition.ExteriorAndInterior;
      bool interiorWraps = insert == null
        ? structure.EndCap == EndCapCondition.EndCapInterior
        : structure.OpeningWrapping == OpeningWrappingCondition.Interior || structure.OpeningWrapping == OpeningWrappingCondition.ExteriorAndInterior;

      for (int i = 0; i < layers.Count; i++)
      {
        BrxCacheLayerWrapData layerWrap = new BrxCacheLayerWrapData();
        // Layers before the first core layer count as exterior.
        layerWrap.mExterior = i < firstCore;
        layerWrap.mWidth = layers[i].Width;
        layerWrap.mFunction = layers[i].Function;
        // Core layers never wrap. Layers before the core need exteriorWraps and those after it
        // need interiorWraps, and either must participate in wrapping.
        layerWrap.mWraps = structure.ParticipatesInWrapping(i) && (i < firstCore ? exteriorWraps : i > lastCore && interiorWraps);
        layerWrap.mProfile = new BrxGeProfile();
        layerWrap.mHalfProfile = new BrxGeProfile();
        layerWrap.mHalfCutProfile = new BrxGeProfile();
        wrapData.LayerWrapData.Add(layerWrap);
      }

      // Niches get profiles sized to their measured depth; everything else uses the full wall
      // width.
      if (wrapData.IsNiche)
        computeWrapGeometryProfilesNiche(wrapData, wallWidth, layers.Count, firstCore, lastCore, wallWidth, null, nicheDepth);
      else
        computeWrapGeometryProfiles(wrapData, wallWidth, layers.Count, firstCore, lastCore, wallWidth, null, null);

      // Added so later walls and inserts with the same key reuse this record.
      wrapCache.Add(wrapData);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Adds the wrap record of one insert of the wall to insertWrapData: the insert, its opening
    /// body, its location on the wall's location curve and the curve parameter there, its
    /// height, and its opening outline: a closed loop in the wall's plane around the opening
    /// body, along the wall at the location, from the bottom to the top of the opening.
    /// </summary>
    protected ResultStatus getInsertWrapData(Wall wall, BrxCacheInsertData insertData, List<BrxCacheInsertWrapData> insertWrapData)
    {
      if (wall == null || insertData == null || insertWrapData == null)
        return ResultStatus.kInvalidInput;

      Curve wallCurve = (wall.Location as LocationCurve)?.Curve;
      Element insert = insertData.ElementId.getElement();
      if (wallCurve == null || insert == null)
        return ResultStatus.kInvalidInput;

      // Prefers the cached insert body and falls back to the body manager's solid; without a valid
      // body the insert is rejected.
      BrxSolid opening = BrxSolid.isValid(insertData.Solid) ? insertData.Solid : BrxBodyManager.instance().getSolid(insert);
      BrxBoundingBoxXYZ box = BrxSolid.isValid(opening) ? opening.BoundingBox : null;
      if (box == null)
        return ResultStatus.kInvalidInput;

      // Uses the insert's point location, or the body box centre when the insert is not
      // point-located.
      XYZ location = (insert.Location as LocationPoint)?.Point ?? (box.Min + box.Max) * 0.5;
      // Projected at the curve's start height so only the plan position decides where the insert
      // sits on the curve.
      IntersectionResult projection = wallCurve.Project(new XYZ(location.X, location.Y, wallCurve.GetEndPoint(0).Z));
      if (projection == null)
        return ResultStatus.kInvalidInput;

      XYZ onCurve = projection.XYZPoint;
      // Unit tangent of the wall curve at the insert, the axis the outline runs along.
      XYZ along = wallCurve.ComputeDerivatives(projection.Parameter, false).BasisX.Normalize();
      // Half the box extent along the wall; an extent of 0.9 gives 0.45 on each side of the
      // location.
      double halfWidth = Math.Abs((box.Max - box.Min).DotProduct(along)) * 0.5;
      XYZ bottom = new XYZ(onCurve.X, onCurve.Y, box.Min.Z);
      XYZ top = new XYZ(onCurve.X, onCurve.Y, box.Max.Z);
      // Corners in the wall's vertical plane: bottom-back, bottom-forward, top-forward and
      // top-back along the tangent.
      XYZ p0 = bottom - along * halfWidth, p1 = bottom + along * halfWidth, p2 = top + along * halfWidth, p3 = top - along * halfWidth;

      BrxCacheInsertWrapData wrap = new BrxCacheInsertWrapData();
      wrap.mInsertId = new BrxElementId(insert.Id);
      wrap.mDistinctOpeningSolid = new BrxSolid(opening.getSolid());
      // Stored at the bottom of the body; callers add half mInsertHeight to reach the opening
      // centre.
      wrap.mLocationPoint = bottom;
      wrap.mCurveParameter = projection.Parameter;
      wrap.mInsertHeight = box.Max.Z - box.Min.Z;
      wrap.mInsertProfile.Add(CurveLoop.Create(new List<Curve> { Line.CreateBound(p0, p1), Line.CreateBound(p1, p2), Line.CreateBound(p2, p3), Line.CreateBound(p3, p0) }));
      insertWrapData.Add(wrap);
      return ResultStatus.kOk;
    }
  }
}
