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
    /// Builds the wrap solids and curves for each wall in the list, at its free ends and around its
    /// inserts, and adds clones of them to each layer's WallWrapDataArray. Returns kInvalidInput
    /// for a null list. Otherwise it returns the status of the last wrap or boolean step that ran,
    /// or kSucceeded if none ran.
    /// </summary>
    protected ResultStatus getWallsWrappingGeometry(List<ElementId> wallList)
    {
      BrxCacheWallWrapData brxCacheWallWrapDatum = null;

      if (wallList == null)
      {
        return ResultStatus.kInvalidInput;
      }

      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsWrappingGeometry");

      ResultStatus resultStatu = ResultStatus.kOk;
      UV uV = null;
      Document doc = BrxContext.currentContext().document();
      BrxBuildingBookCalculationContextData brxBuildingBookCalculationContextDatum = BrxBuildingBookManager.instance().CalculationContextData;
      BrxCacheManager brxCacheManager = BrxCacheManager.instance();
      // The progress bar is sized to the whole list and advanced once per wall, including walls
      // that are skipped.
      resetProgressBar2(wallList.Count, BrxUiConvertBuildingBook.progressOperationString(Jalranix.BrxData.EProgressOperations.kGetWallsWrappingGeometry));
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

        // Walls already computed, or kept as the original with parts, are left untouched.
        if (elementCacheData == null || elementCacheData.Computed || elementCacheData.OriginalWithParts)
        {
          continue;
        }

        if (element.Location == null)
        {
          continue;
        }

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
        uV = new UV(0, element.Width * -0.5);
        // Called with no insert id, so this returns the wrap data for the free wall ends.
        getWrapGeometry(element, null, ref brxCacheWallWrapDatum, brxCacheWallWrapData);

        // The layer loops below index elementCacheData.Layers with the wrap data index. The wrap
        // data must therefore never hold more entries than the wall has layers.
        if (brxCacheWallWrapDatum != null && brxCacheWallWrapDatum.LayerWrapData.Count > 0 && brxCacheWallWrapDatum.LayerWrapData.Count <= elementCacheData.Layers.Count)
        {
          bool size = elementCacheData.EndsJoiningWallsIdsS.Size > 0;
          bool size1 = elementCacheData.EndsJoiningWallsIdsE.Size > 0;

          #region Start

          // A start end with joining walls is covered by the joins, so only a free start end gets
          // a wrap.
          if (!size)
          {
            #region Right/Exterior Side

            Transform xYZ = geometryCurve.ComputeDerivatives(flipped ? 1 : 0, true);

            if (xYZ == null)
            {
              continue;
            }

            // On a flipped wall the start is the curve's end parameter and the tangent is
            // reversed, so the profile always faces outward from the wall.
            XYZ xYZ1 = (flipped ? -1 : 1) * xYZ.BasisX;

            if (xYZ1 == null)
            {
              continue;
            }

            // Angle in the XY plane from the X axis to the outward direction, measured about Z.
            double rad = XYZ.BasisX.AngleOnPlaneTo(xYZ1, XYZ.BasisZ);
            XYZ endPoint = geometryCurve.GetEndPoint(flipped ? 1 : 0);
            UV uV1 = new UV(endPoint.X, endPoint.Y);
            // Maps wrap-local coordinates to the model. First shift by uV, which is half the wall
            // width toward negative V, then rotate, then move to the end point. For a width of 0.4
            // that is (0, -0.2). The profile steps below apply the same three moves in the same
            // order, so the curves and the solids stay aligned.
            Transform transforms = Transform.CreateTranslation(endPoint) * Transform.CreateRotationAtPoint(XYZ.BasisZ, rad, XYZ.Zero) * Transform.CreateTranslation(new XYZ(uV.U, uV.V, 0));
            BrxCacheLayerDataArray layers = elementCacheData.Layers;

            for (int i = 0; i < brxCacheWallWrapDatum.LayerWrapData.Count; ++i)
            {
              BrxCacheLayerData brxCacheLayerDatum = layers[i];

              if (brxCacheLayerDatum == null)
              {
                continue;
              }
              BrxCacheLayerWrapData item1 = brxCacheWallWrapDatum.LayerWrapData[i];

              if (item1 == null || !item1.mWraps)
              {
                continue;
              }

              brxCacheLayerDatum.computeSolids();
              BrxSolid solid = brxCacheLayerDatum.Solid;

              if (solid == null)
              {
                continue;
              }

              // The extrusion runs from the bottom to the top of the layer body at the wall end,
              // so the wrap solid matches the layer's height there.
              BrxBoundingBoxXYZ boundingBox = solid.BoundingBox;
              XYZ xYZ2 = solid.closestPointOnBody(new XYZ(endPoint.X, endPoint.Y, boundingBox.Min.Z));
              XYZ point = solid.closestPointOnBody(new XYZ(endPoint.X, endPoint.Y, boundingBox.Max.Z));

              // The three profiles are copied so that the wrap data keeps its local, untransformed
              // profiles for later walls and ends.
              BrxGeProfile wrapProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              wrapProfile.addRingsFrom(item1.mProfile);
              BrxGeProfile brxGeProfilePtr = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              brxGeProfilePtr.addRingsFrom(item1.mHalfProfile);
              BrxGeProfile brxGeProfilePtr1 = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              brxGeProfilePtr1.addRingsFrom(item1.mHalfCutProfile);
              wrapProfile.translateBy(uV);
              wrapProfile.rotateBy(UV.Zero, rad);
              wrapProfile.translateBy(uV1);
              brxGeProfilePtr.translateBy(uV);
              brxGeProfilePtr.rotateBy(UV.Zero, rad);
              brxGeProfilePtr.translateBy(uV1);
              brxGeProfilePtr1.translateBy(uV);
              brxGeProfilePtr1.rotateBy(UV.Zero, rad);
              brxGeProfilePtr1.translateBy(uV1);
              item1.mSolid = new BrxSolid();
              item1.mSolid.extrude(wrapProfile, XYZ.BasisZ * (point.Z - xYZ2.Z), xYZ2.Z);
              item1.mHalfSolid = new BrxSolid();
              item1.mHalfSolid.extrude(brxGeProfilePtr, XYZ.BasisZ * (point.Z - xYZ2.Z), xYZ2.Z);
              item1.mHalfCutSolid = new BrxSolid();
              item1.mHalfCutSolid.extrude(brxGeProfilePtr1, XYZ.BasisZ * (point.Z - xYZ2.Z), xYZ2.Z);
              Curve curve = null;
              Curve mHalfCurve = item1.mHalfCurve;

              if (mHalfCurve != null)
              {
                curve = mHalfCurve.CreateTransformed(transforms);
              }

              item1.mHalfNormal = XYZ.BasisZ;
              // The stored clone carries the transformed curve. item1 itself keeps its local
              // mHalfCurve, which the end branch below reuses.
              BrxCacheLayerWrapData brxCacheLayerWrapDatum = item1.cloneWithGeometry();
              brxCacheLayerWrapDatum.mHalfCurve = curve;
              brxCacheLayerDatum.WallWrapDataArray.Add(brxCacheLayerWrapDatum);
            }

            // Each call overwrites the status, so only the last result is returned.
            resultStatu = manageWrapGeometry(elementCacheData, brxCacheWallWrapDatum, false);
            #endregion
          }

          #endregion

          #region End

          if (!size1)
          {
            #region Left/Interior Side

            Transform xYZ3 = geometryCurve.ComputeDerivatives(flipped ? 0 : 1, true);

            if (xYZ3 == null)
            {
              continue;
            }

            // The sign is the reverse of the start case, and the direction is negated again when
            // the angle is taken. The rotation therefore follows the tangent, and the reflection
            // across X = 0 turns the profile to face past the end.
            XYZ xYZ4 = (flipped ? 1 : -1) * xYZ3.BasisX;

            if (xYZ4 == null)
            {
              continue;
            }

            double num1 = XYZ.BasisX.AngleOnPlaneTo(-xYZ4, XYZ.BasisZ);
            XYZ endPoint1 = geometryCurve.GetEndPoint(flipped ? 0 : 1);
            UV uV2 = new UV(endPoint1.X, endPoint1.Y);
            // The same chain as at the start, with a reflection across the YZ plane applied first.
            // This mirrors the start-side local shape for the opposite end.
            Transform transforms1 = Transform.CreateTranslation(endPoint1) * Transform.CreateRotationAtPoint(XYZ.BasisZ, num1, XYZ.Zero) * Transform.CreateTranslation(new XYZ(uV.U, uV.V, 0)) * Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero));
            BrxCacheLayerDataArray brxCacheLayerDataArray = elementCacheData.Layers;

            for (int j = 0; j < brxCacheWallWrapDatum.LayerWrapData.Count; ++j)
            {
              BrxCacheLayerData item2 = brxCacheLayerDataArray[j];

              if (item2 == null)
              {
                continue;
              }
              BrxCacheLayerWrapData item3 = brxCacheWallWrapDatum.LayerWrapData[j];

              if (item3 == null || !item3.mWraps)
              {
                continue;
              }

              item2.computeSolids();
              BrxSolid brxSolidPtr = item2.Solid;

              if (brxSolidPtr == null)
              {
                continue;
              }

              BrxBoundingBoxXYZ brxBoundingBoxXYZ = brxSolidPtr.BoundingBox;
              XYZ xYZ5 = brxSolidPtr.closestPointOnBody(new XYZ(endPoint1.X, endPoint1.Y, brxBoundingBoxXYZ.Min.Z));

              if (xYZ5 == null)
              {
                continue;
              }

              XYZ xYZ6 = brxSolidPtr.closestPointOnBody(new XYZ(endPoint1.X, endPoint1.Y, brxBoundingBoxXYZ.Max.Z));

              if (xYZ6 == null)
              {
                continue;
              }

              BrxGeProfile brxGeProfilePtr2 = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              // Profiles are mirrored about the local Y axis to match the reflection in
              // transforms1.
              item3.mProfile.mirror(Line.CreateBound(XYZ.Zero, XYZ.BasisY), ref brxGeProfilePtr2);
              BrxGeProfile brxGeProfilePtr3 = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              item3.mHalfProfile.mirror(Line.CreateBound(XYZ.Zero, XYZ.BasisY), ref brxGeProfilePtr3);
              BrxGeProfile brxGeProfilePtr4 = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
              item3.mHalfCutProfile.mirror(Line.CreateBound(XYZ.Zero, XYZ.BasisY), ref brxGeProfilePtr4);
              brxGeProfilePtr2.translateBy(uV);
              brxGeProfilePtr2.rotateBy(UV.Zero, num1);
              brxGeProfilePtr2.translateBy(uV2);
              brxGeProfilePtr3.translateBy(uV);
              brxGeProfilePtr3.rotateBy(UV.Zero, num1);
              brxGeProfilePtr3.translateBy(uV2);
              brxGeProfilePtr4.translateBy(uV);
              brxGeProfilePtr4.rotateBy(UV.Zero, num1);
              brxGeProfilePtr4.translateBy(uV2);
              item3.mSolid = new BrxSolid();
              item3.mSolid.extrude(brxGeProfilePtr2, XYZ.BasisZ * (xYZ6.Z - xYZ5.Z), xYZ5.Z);
              item3.mHalfSolid = new BrxSolid();
              item3.mHalfSolid.extrude(brxGeProfilePtr3, XYZ.BasisZ * (xYZ6.Z - xYZ5.Z), xYZ5.Z);
              item3.mHalfCutSolid = new BrxSolid();
              item3.mHalfCutSolid.extrude(brxGeProfilePtr4, XYZ.BasisZ * (xYZ6.Z - xYZ5.Z), xYZ5.Z);
              Curve curve1 = null;
              Curve mHalfCurve1 = item3.mHalfCurve;

              if (mHalfCurve1 != null)
              {
                // The extra reflection across a plane through the curve midpoint, normal to Y,
                // keeps the half curve's direction consistent after the first mirror.
                curve1 = item3.mHalfCurve.CreateTransformed(transforms1 * Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisY, mHalfCurve1.Evaluate(0.5, true))));
              }

              item3.mHalfNormal = XYZ.BasisZ;
              BrxCacheLayerWrapData brxCacheLayerWrapDatum1 = item3.cloneWithGeometry();
              brxCacheLayerWrapDatum1.mHalfCurve = curve1;
              item2.WallWrapDataArray.Add(brxCacheLayerWrapDatum1);
            }

            resultStatu = manageWrapGeometry(elementCacheData, brxCacheWallWrapDatum, false);
            #endregion
          }

          #endregion
        }

        List<BrxCacheInsertWrapData> brxCacheInsertWrapData = new List<BrxCacheInsertWrapData>();
        foreach (BrxCacheInsertData insert in elementCacheData.Inserts)
        {
          if (insert == null)
          {
            continue;
          }

          // Collects one wrap record per non-null insert, with location, curve parameter, height
          // and opening profile.
          getInsertWrapData(element, insert, brxCacheInsertWrapData);
        }

        foreach (BrxCacheInsertWrapData brxCacheInsertWrapDatum in brxCacheInsertWrapData)
        {
          brxCacheWallWrapDatum = null;
          getWrapGeometry(element, brxCacheInsertWrapDatum.mInsertId.ElementId, ref brxCacheWallWrapDatum, brxCacheWallWrapData);

          // Niches are only wrapped on straight walls. On a curved wall the niche is skipped.
          if (brxCacheWallWrapDatum == null || (brxCacheWallWrapDatum.IsNiche && geometryCurve.GetType() != typeof(Line)))
          {
            continue;
          }

          // The filling profile is replaced with the insert's opening outline on every pass,
          // because the wrap data can be reused.
          brxCacheWallWrapDatum.FillingProfile.Clear();
          brxCacheWallWrapDatum.FillingProfile.AddRange(brxCacheInsertWrapDatum.mInsertProfile);


          if (brxCacheWallWrapDatum == null || brxCacheWallWrapDatum.LayerWrapData.Count > elementCacheData.Layers.Count || brxCacheWallWrapDatum.FillingProfile == null || brxCacheWallWrapDatum.FillingProfile.Count <= 0 || brxCacheInsertWrapDatum.mLocationPoint == null)
          {
            continue;
          }

          Transform xYZ7 = geometryCurve.ComputeDerivatives(brxCacheInsertWrapDatum.mCurveParameter, false);

          if (xYZ7 == null)
          {
            continue;
          }

          XYZ xYZ8 = (flipped ? -1 : 1) * xYZ7.BasisX;

          if (xYZ8 == null)
          {
            continue;
          }

          double num2 = XYZ.BasisX.AngleOnPlaneTo(xYZ8, XYZ.BasisZ);
          // The per-insert correction is added to the tangent angle so the profile lines up with
          // the insert's own orientation.
          num2 = brxCacheInsertWrapDatum.mAngleCorrection + num2;
          UV uV3 = new UV(brxCacheInsertWrapDatum.mLocationPoint.X, brxCacheInsertWrapDatum.mLocationPoint.Y);
          // The origin is the insert's location raised to half its height, which is the centre of
          // the opening.
          Transform transforms2 = Transform.CreateTranslation(brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5)) *
                                  Transform.CreateRotationAtPoint(XYZ.BasisZ, num2, XYZ.Zero) * Transform.CreateTranslation(new XYZ(uV.U, uV.V, 0));
          BrxCacheLayerDataArray layers1 = elementCacheData.Layers;

          for (int k = 0; k < brxCacheWallWrapDatum.LayerWrapData.Count; ++k)
          {
            BrxCacheLayerData brxCacheLayerDatum1 = layers1[k];

            if (brxCacheLayerDatum1 == null)
            {
              continue;
            }
            BrxCacheLayerWrapData item4 = brxCacheWallWrapDatum.LayerWrapData[k];

            if (item4 == null || !item4.mWraps)
            {
              continue;
            }

            // Cleared so that an earlier insert's filling profile never carries over if no new one
            // is built below.
            item4.mHalfFillingProfile = null;
            brxCacheLayerDatum1.computeSolids();
            BrxSolid solid1 = brxCacheLayerDatum1.Solid;

            if (solid1 == null)
            {
              continue;
            }

            BrxBoundingBoxXYZ boundingBox1 = solid1.BoundingBox;
            XYZ xYZ9 = solid1.closestPointOnBody(new XYZ(brxCacheInsertWrapDatum.mLocationPoint.X, brxCacheInsertWrapDatum.mLocationPoint.Y, boundingBox1.Min.Z));
            XYZ xYZ10 = solid1.closestPointOnBody(new XYZ(brxCacheInsertWrapDatum.mLocationPoint.X, brxCacheInsertWrapDatum.mLocationPoint.Y, boundingBox1.Max.Z));

            BrxGeProfile mProfile = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
            mProfile.addRingsFrom(item4.mProfile);
            BrxGeProfile brxGeProfilePtr5 = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
            brxGeProfilePtr5.addRingsFrom(item4.mHalfProfile);
            BrxGeProfile brxGeProfilePtr6 = new BrxGeProfile(); // Even if this starts being filled in code, just create a new one.
            brxGeProfilePtr6.addRingsFrom(item4.mHalfCutProfile);
            mProfile.translateBy(uV);
            mProfile.rotateBy(UV.Zero, num2);
            mProfile.translateBy(uV3);
            brxGeProfilePtr5.translateBy(uV);
            brxGeProfilePtr5.rotateBy(UV.Zero, num2);
            brxGeProfilePtr5.translateBy(uV3);
            brxGeProfilePtr6.translateBy(uV);
            brxGeProfilePtr6.rotateBy(UV.Zero, num2);
            brxGeProfilePtr6.translateBy(uV3);

            CurveArrArray curveArrArray = new CurveArrArray();
            mProfile.getCurves(curveArrArray);
            CurveArrArray curveArrArray1 = new CurveArrArray();
            brxGeProfilePtr5.getCurves(curveArrArray1);
            CurveArrArray curveArrArray2 = new CurveArrArray();
            brxGeProfilePtr6.getCurves(curveArrArray2);

            var xyz = brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5);
            // Only Z is lifted here. X and Y were already placed by the translate/rotate/translate
            // steps, so the loops sit at the opening's mid-height.
            var undulado = Transform.CreateTranslation(XYZ.BasisZ * xyz.Z);
            BrxGeometryUtils.transformCurves(curveArrArray, undulado);
            BrxGeometryUtils.transformCurves(curveArrArray1, undulado);
            BrxGeometryUtils.transformCurves(curveArrArray2, undulado);

            List<CurveLoop> curveLoops = new List<CurveLoop>();
            foreach (CurveArray curves in curveArrArray)
            {
              CurveLoop curveLoop = new CurveLoop();
              foreach (Curve curve in curves)
              {
                curveLoop.Append(curve);
              }
              curveLoops.Add(curveLoop);
            }
            List<CurveLoop> curveLoops1 = new List<CurveLoop>();
            foreach (CurveArray curveArray in curveArrArray1)
            {
              CurveLoop curveLoop1 = new CurveLoop();
              foreach (Curve curve1 in curveArray)
              {
                curveLoop1.Append(curve1);
              }
              curveLoops1.Add(curveLoop1);
            }
            List<CurveLoop> curveLoops2 = new List<CurveLoop>();
            foreach (CurveArray curveArray1 in curveArrArray2)
            {
              CurveLoop curveLoop2 = new CurveLoop();
              foreach (Curve curve2 in curveArray1)
              {
                curveLoop2.Append(curve2);
              }
              curveLoops2.Add(curveLoop2);
            }
            // The first loop of the filling profile is the sweep path. The nearest curve to the
            // opening centre, and its parameter, become the start of the sweep, so the profile is
            // swept from where it was placed.
            CurveLoop item5 = brxCacheWallWrapDatum.FillingProfile[0];
            int num3 = 0;
            int num4 = 0;
            double num5 = 0;
            double num6 = Double.MaxValue;

            foreach (Curve curve3 in item5)
            {
              if (curve3 != null && curve3.Distance(brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5)) < num6)
              {
                IntersectionResult intersectionResult = curve3.Project(brxCacheInsertWrapDatum.mLocationPoint + XYZ.BasisZ * (brxCacheInsertWrapDatum.mInsertHeight * 0.5));

                if (intersectionResult != null)
                {
                  num6 = intersectionResult.Distance;
                  num3 = num4;
                  num5 = intersectionResult.Parameter;
                }
              }

              ++num4;
            }

            item4.mSolid = new BrxSolid();
            item4.mSolid.sweep(item5, num3, num5, curveLoops);

            // A failed sweep marks the whole wall invalid and clears its solid. The check after
            // this loop then stops processing every remaining wall.
            if (!BrxSolid.isValid(item4.mSolid))
            {
              elementCacheData.IsValid = false;
              elementCacheData.Solid.reset();
              break;
            }

            item4.mHalfSolid = new BrxSolid();
            item4.mHalfSolid.sweep(item5, num3, num5, curveLoops1);
            item4.mHalfCutSolid = new BrxSolid();
            item4.mHalfCutSolid.sweep(item5, num3, num5, curveLoops2);
            Curve curve4 = null;
            Curve mHalfCurve2 = item4.mHalfCurve;

            if (mHalfCurve2 != null)
            {
              curve4 = mHalfCurve2.CreateTransformed(transforms2);
              // The half normal is the direction of the transformed half curve, from its start to
              // its end.
              item4.mHalfNormal = (curve4.GetEndPoint(1) - curve4.GetEndPoint(0)).Normalize();
            }

            CurveArray curveArray2 = new CurveArray();

            foreach (Curve fillingCurve in item5)
            {
              curveArray2.Append(fillingCurve);
            }

            using (CurveArrArray curveArrArray3 = new CurveArrArray())
            {
              curveArrArray3.Append(curveArray2);
              Plane plane = null;
              BrxGeometryUtils.getPlaneFromCurves(curveArray2, ref plane);
              Transform transforms3 = null;

              if (plane != null)
              {
                // Rotates the filling plane's normal onto Z. The translation below then moves the
                // plane through the origin, so the outline can be offset as a flat 2D profile.
                transforms3 = Transform.CreateRotationAtPoint(plane.Normal.CrossProduct(XYZ.BasisZ), plane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);

                using (BrxPlane brxPlane = new BrxPlane(plane.Normal, plane.Origin))
                {
                  transforms3 = transforms3 * Transform.CreateTranslation(-brxPlane.project(XYZ.Zero));

                  BrxGeProfile extrufile = null;
                  BrxGeometryUtils.projectOnPlane(curveArrArray3, transforms3, ref extrufile);

                  if (extrufile != null && curve4 != null)
                  {
                    Line line = Line.CreateUnbound(curve4.GetEndPoint(0), curve4.GetEndPoint(1) - curve4.GetEndPoint(0));
                    XYZ xYZptr = null;

                    // The first filling curve whose start projects onto the half-curve line gives
                    // a reference point. The smallest distance from that point to the filling
                    // curves is then used as the offset of the outline.
                    foreach (Curve curve5 in item5)
                    {
                      if (curve5 == null)
                      {
                        continue;
                      }

                      IntersectionResult intersectionResult1 = line.Project(curve5.GetEndPoint(0));

                      if (intersectionResult1 == null)
                      {
                        continue;
                      }

                      xYZptr = intersectionResult1.XYZPoint;

                      break;
                    }

                    if (xYZptr != null)
                    {
                      double num7 = Double.MaxValue;

                      foreach (Curve curve6 in item5)
                      {
                        if (curve6 == null)
                        {
                          continue;
                        }

                        IntersectionResult intersectionResult2 = curve6.Project(xYZptr);

                        if (intersectionResult2 == null)
                        {
                          continue;
                        }

                        if (intersectionResult2.Distance >= num7)
                        {
                          continue;
                        }

                        num7 = intersectionResult2.Distance;
                      }

                      BrxGeProfile brxGeProfilePtr7 = null;
                      extrufile.offset(num7, ref brxGeProfilePtr7);

                      if (brxGeProfilePtr7 != null)
                      {
                        curveArrArray3.Clear();
                        brxGeProfilePtr7.getCurves(curveArrArray3);
                        // Offset curves are mapped back from the flat plane to model space.
                        BrxGeometryUtils.transformCurves(curveArrArray3, transforms3.Inverse);

                        if (curveArrArray3.Size > 0)
                        {
                          item4.mHalfFillingProfile = curveArrArray3[0];
                        }
                      }
                    }
                  }
                }
              }

              // Always set to a non-null array, so the niche back curve can be appended and the
              // clone never carries null.
              if (item4.mHalfFillingProfile == null)
              {
                item4.mHalfFillingProfile = new CurveArray();
              }

              if (brxCacheWallWrapDatum.IsNiche && plane != null)
              {
                using (BrxPlane brxPlane1 = new BrxPlane(plane.Normal, plane.Origin))
                {
                  XYZ xYZ11 = brxCacheInsertWrapDatum.mDistinctOpeningSolid.Centroid;
                  XYZ xYZ12 = brxPlane1.project(xYZ11);
                  XYZ normalize = (xYZ11 - xYZ12).Normalize();
                  double num8 = 0;

                  if (item4.mExterior)
                  {
                    // Depth of the layers between this layer and the wall face. Exterior layers
                    // sum the widths before k, and interior layers sum the widths after k. For
                    // layer 1 of widths 0.1, 0.2 and 0.15 that is 0.1 exterior or 0.15 interior.
                    for (int l = 0; l < k; ++l)
                    {
                      num8 = brxCacheWallWrapDatum.LayerWrapData[l].mWidth + num8;
                    }
                  }
                  else
                  {
                    for (int l = k + 1; l < brxCacheWallWrapDatum.LayerWrapData.Count; ++l)
                    {
                      num8 = brxCacheWallWrapDatum.LayerWrapData[l].mWidth + num8;
                    }
                  }

                  // Twice the distance from the opening's centroid to the filling plane, plus the
                  // covered layer depth. It is measured along the direction from the plane to the
                  // centroid.
                  double num9 = xYZ12.DistanceTo(xYZ11) * 2 + num8;

                  // Only a niche shallower than half the wall width, less a small tolerance, gets
                  // a back piece.
                  if (num9 < element.Width * 0.5 - 0.000001)
                  {
                    BrxSolid depSolid = new BrxSolid();
                    CurveArray curveArray4 = new CurveArray();
                    foreach (Curve curve7 in item5)
                    {
                      curveArray4.Append(curve7);
                    }

                    curveArrArray3.Clear();
                    curveArrArray3.Append(curveArray4);

                    BrxGeProfile brxGeProfile = null;
                    BrxGeometryUtils.projectOnPlane(curveArrArray3, transforms3, ref brxGeProfile);

                    if (brxGeProfile != null)
                    {
                      BrxGeProfile brxGeProfilePtr8 = null;
                      // The outline is grown by half this layer's width plus the layers outside
                      // it, so the cut covers this layer at the niche back.
                      brxGeProfile.offset(item4.mWidth * 0.5 + num8, ref brxGeProfilePtr8);

                      if (brxGeProfilePtr8 != null)
                      {
                        curveArrArray3.Clear();
                        brxGeProfilePtr8.getCurves(curveArrArray3);
                        BrxGeometryUtils.transformCurves(curveArrArray3, transforms3.Inverse);

                        if (curveArrArray3.Size > 0)
                        {
                          curveArray4 = curveArrArray3[0];
                        }
                      }
                    }

                    Transform transforms4 = Transform.CreateTranslation(normalize * num9);
                    BrxGeometryUtils.transformCurves(curveArrArray3, transforms4);

                    // The cut depth never exceeds the layer width or the room left to the wall
                    // centre. For a width of 0.4, num9 = 0.15 and mWidth = 0.1, this gives
                    // min(0.1, 0.05) = 0.05.
                    double num10 = Math.Min(item4.mWidth, (element.Width * 0.5 - num9));
                    depSolid.reset();
                    depSolid.extrude(curveArray4, normalize * num10, 0, false, false);
                    if (BrxSolid.isValid(depSolid))
                    {
                      item4.mSolid = item4.mSolid.boolOper(depSolid, BrxBoolOperType.kBoolOperSubtract);
                    }

                    depSolid.reset();
                    // The half-cut solid is trimmed by half that depth only.
                    double num11 = num10 * 0.5;
                    depSolid.extrude(curveArray4, normalize * num11, 0, false, false);
                    if (BrxSolid.isValid(depSolid))
                    {
                      item4.mHalfCutSolid = item4.mHalfCutSolid.boolOper(depSolid, BrxBoolOperType.kBoolOperSubtract);
                    }

                    IntersectionResult intersectionResult3 = geometryCurve.Project(xYZ12);

                    if (intersectionResult3 != null)
                    {
                      Curve curve8 = null;
                      // A copy of the wall curve is offset to the middle of the cut layer at the
                      // niche back. It becomes an extra filling curve, and mHasNicheBack records
                      // it.
                      BrxGeometryUtils.getCurveOffset(geometryCurve, xYZ12 - intersectionResult3.XYZPoint + normalize * (num9 + num11), geometryCurve.GetEndPoint(0), ref curve8);

                      if (curve8 != null)
                      {
                        item4.mHalfFillingProfile.Append(curve8);
                        item4.mHasNicheBack = true;
                      }
                    }
                  }
                }
              }

              BrxCacheLayerWrapData brxCacheLayerWrapDatum2 = item4.cloneWithGeometry();

              brxCacheLayerWrapDatum2.mHalfCurve = curve4;
              brxCacheLayerDatum1.WallWrapDataArray.Add(brxCacheLayerWrapDatum2);
              // The status is that of intersecting the half solid with the wall solid, and the
              // next step overwrites it.
              resultStatu = item4.mHalfSolid.boolOper2(elementCacheData.Solid, BrxBoolOperType.kBoolOperIntersect);
            }
          }

          if (!elementCacheData.IsValid)
          {
            break;
          }

          // Passing true marks this as insert wrap data rather than end wrap data.
          resultStatu = manageWrapGeometry(elementCacheData, brxCacheWallWrapDatum, true);
        }
      }

      BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsWrappingGeometry done");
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
      wrapData = null;
      WallType wallType = wall?.WallType;
      CompoundStructure structure = wallType?.GetCompoundStructure();
      if (structure == null || wrapCache == null)
        return ResultStatus.kInvalidInput;

      Element insert = insertId == null ? null : BrxElementId.getElement(insertId);
      ElementId fillingTypeId = insert == null ? ElementId.InvalidElementId : insert.GetTypeId();
      foreach (BrxCacheWallWrapData cached in wrapCache)
      {
        if (cached.WallTypeId.CompareTo(wallType.Id) == 0 && cached.FillingTypeId.CompareTo(fillingTypeId) == 0 && cached.Flipped == wall.Flipped)
        {
          wrapData = cached;
          return ResultStatus.kOk;
        }
      }

      // A niche: the insert's opening body reaches less deep into the wall than the wall is wide.
      double wallWidth = structure.GetWidth();
      double nicheDepth = 0.0;
      BrxCacheWallData wallData = BrxCacheWallData.getCacheWallData(wall, false);
      BrxCacheInsertData insertData = insert == null || wallData == null ? null : wallData.getInsertCacheData(insertId);
      if (insertData != null && BrxSolid.isValid(insertData.Solid) && insertData.Solid.BoundingBox != null)
      {
        BrxBoundingBoxXYZ box = insertData.Solid.BoundingBox;
        XYZ diagonal = box.Max - box.Min;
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
      bool exteriorWraps = insert == null
        ? structure.EndCap == EndCapCondition.EndCapExterior
        : structure.OpeningWrapping == OpeningWrappingCondition.Exterior || structure.OpeningWrapping == OpeningWrappingCondition.ExteriorAndInterior;
      bool interiorWraps = insert == null
        ? structure.EndCap == EndCapCondition.EndCapInterior
        : structure.OpeningWrapping == OpeningWrappingCondition.Interior || structure.OpeningWrapping == OpeningWrappingCondition.ExteriorAndInterior;

      for (int i = 0; i < layers.Count; i++)
      {
        BrxCacheLayerWrapData layerWrap = new BrxCacheLayerWrapData();
        layerWrap.mExterior = i < firstCore;
        layerWrap.mWidth = layers[i].Width;
        layerWrap.mFunction = layers[i].Function;
        layerWrap.mWraps = structure.ParticipatesInWrapping(i) && (i < firstCore ? exteriorWraps : i > lastCore && interiorWraps);
        layerWrap.mProfile = new BrxGeProfile();
        layerWrap.mHalfProfile = new BrxGeProfile();
        layerWrap.mHalfCutProfile = new BrxGeProfile();
        wrapData.LayerWrapData.Add(layerWrap);
      }

      if (wrapData.IsNiche)
        computeWrapGeometryProfilesNiche(wrapData, wallWidth, layers.Count, firstCore, lastCore, wallWidth, null, nicheDepth);
      else
        computeWrapGeometryProfiles(wrapData, wallWidth, layers.Count, firstCore, lastCore, wallWidth, null, null);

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

      BrxSolid opening = BrxSolid.isValid(insertData.Solid) ? insertData.Solid : BrxBodyManager.instance().getSolid(insert);
      BrxBoundingBoxXYZ box = BrxSolid.isValid(opening) ? opening.BoundingBox : null;
      if (box == null)
        return ResultStatus.kInvalidInput;

      XYZ location = (insert.Location as LocationPoint)?.Point ?? (box.Min + box.Max) * 0.5;
      IntersectionResult projection = wallCurve.Project(new XYZ(location.X, location.Y, wallCurve.GetEndPoint(0).Z));
      if (projection == null)
        return ResultStatus.kInvalidInput;

      XYZ onCurve = projection.XYZPoint;
      XYZ along = wallCurve.ComputeDerivatives(projection.Parameter, false).BasisX.Normalize();
      double halfWidth = Math.Abs((box.Max - box.Min).DotProduct(along)) * 0.5;
      XYZ bottom = new XYZ(onCurve.X, onCurve.Y, box.Min.Z);
      XYZ top = new XYZ(onCurve.X, onCurve.Y, box.Max.Z);
      XYZ p0 = bottom - along * halfWidth, p1 = bottom + along * halfWidth, p2 = top + along * halfWidth, p3 = top - along * halfWidth;

      BrxCacheInsertWrapData wrap = new BrxCacheInsertWrapData();
      wrap.mInsertId = new BrxElementId(insert.Id);
      wrap.mDistinctOpeningSolid = new BrxSolid(opening.getSolid());
      wrap.mLocationPoint = bottom;
      wrap.mCurveParameter = projection.Parameter;
      wrap.mInsertHeight = box.Max.Z - box.Min.Z;
      wrap.mInsertProfile.Add(CurveLoop.Create(new List<Curve> { Line.CreateBound(p0, p1), Line.CreateBound(p1, p2), Line.CreateBound(p2, p3), Line.CreateBound(p3, p0) }));
      insertWrapData.Add(wrap);
      return ResultStatus.kOk;
    }
  }
}
