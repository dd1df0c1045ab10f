using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using DrxEnums  = Jalranix.DrxEnums;
using DrxData   = Jalranix.DrxData;
using DrxGeometry = Jalranix.DrxGeometry;
using MarshalAs = System.Runtime.InteropServices.MarshalAsAttribute;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// Provides static methods for various geometry tasks for Drx
    /// </summary>
    public partial class DrxGeometryUtils
    {
        protected static SpatialElementBoundaryOptions mSpatialElementBoundaryOptions = null;

        /// <summary>
        /// Checks if 2 XYZ points are identical, with an accuraccy of 1E-10
        /// </summary>
        /// <param name="pt1">Input first XYZ point to check</param>
        /// <param name="pt2">Input second XYZ point to check</param>
        /// <returns>True if the 2 points are identical, false otherwise</returns>
        public static bool equalPoints(XYZ pt1, XYZ pt2) {
            // Each coordinate is compared on its own with a fixed 1E-10, not by distance.
            return Math.Abs(pt1.X - pt2.X) < 1E-10 && Math.Abs(pt1.Y - pt2.Y) < 1E-10 &&
                   Math.Abs(pt1.Z - pt2.Z) < 1E-10;
        }

        /// <summary>
        /// Checks if 2 revit UV bounding boxes intersect
        /// </summary>
        /// <param name="bBox1">Input first bBox to check</param>
        /// <param name="bBox2">Input second bBox to check</param>
        /// <returns>True if the 2 bounding boxes intersect, false otherwise</returns>
        public static bool boxesIntersectUV(BoundingBoxUV bBox1, BoundingBoxUV bBox2) {
            // Boxes that only touch on an edge count as intersecting.
            if (((bBox1.Min.U > bBox2.Max.U) || (bBox1.Min.V > bBox2.Max.V)) || (((bBox2.Min.U > bBox1.Max.U) || 
                (bBox2.Min.V > bBox1.Max.V)))) return false;
                return true;
        }
        
        /// <summary>
        /// Checks if 2 bounding box intersect on X and Y (not Z)
        /// </summary>
        /// <param name="bBox1">Input first bBox to check</param>
        /// <param name="bBox2">Input second bBox to check</param>
        /// <returns>True if the 2 box intersect on X and Y, false otherwise</returns>
        public static bool boxesIntersectXYZnoZ(BoundingBoxXYZ bBox1, BoundingBoxXYZ bBox2) {
            if (bBox1.Min.X > bBox2.Max.X || bBox1.Min.Y > bBox2.Max.Y || bBox2.Min.X > bBox1.Max.X || 
                bBox2.Min.Y > bBox1.Max.Y) return false;
            return true;
        }

        /// <summary>
        /// Adds the max and min X,Y,Z elements of a input list of 2 XYZ points and a box
        /// </summary>
        /// <param name="bBox">Input boundingBox to add to</param>
        /// <param name="pts">Input first point</param>
        /// <param name="pte">Input second point</param>
        public static void addToBBox(BoundingBoxXYZ bBox, XYZ pts, XYZ pte) {
            // The box grows to take in both points; it never shrinks.
            bBox.Max = new XYZ(Math.Max(bBox.Max.X,Math.Max(pts.X, pte.X)),Math.Max(bBox.Max.Y,Math.Max(pts.Y, pte.Y)),
                Math.Max(bBox.Max.Z,Math.Max(pts.Z, pte.Z)));
            bBox.Min = new XYZ(Math.Min(bBox.Min.X,Math.Min(pts.X, pte.X)),Math.Min(bBox.Min.Y,Math.Min(pts.Y, pte.Y)),
                Math.Min(bBox.Min.Z,Math.Min(pts.Z, pte.Z)));
        }

        /// <summary>
        /// Gets the elements of a given input type that are referenced by an input boundary 
        /// </summary>
        /// <param name="boundary">Input boundary segments to check</param>
        /// <param name="referenceType">Input revit type to check (i.e. Floor, Ceiling)</param>
        /// <param name="references">Output list of element ids of the given type referenced by the boundary</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getReferences(IList<IList<BoundarySegment>> boundary, Type referenceType,
            DrxData.DrxElementIdArray references) {
            if (boundary == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (references == null)  return DrxEnums.ResultStatus.kInvalidInput;
            
            foreach (var boundarySegment in boundary) {
                if (boundarySegment == null) continue;
                foreach (var segment in boundarySegment) {
                    if (segment == null) continue;
                    // Elements are looked up in the current context's document; segments whose
                    // element is missing are skipped.
                    var doc = DrxContext.currentContext().document();
                    var elem = doc.GetElement(segment.ElementId);
                    if (elem == null) continue;
                    var foundIt = true;
                    // The element must be of referenceType or a subclass of it. A null
                    // referenceType accepts all.
                    if (referenceType != null && !referenceType.IsInstanceOfType(elem)) foundIt = false;
                    else {
                        var lstatus = references.add(elem);
                    }
                }
            }
       
            return DrxEnums.ResultStatus.kOk;
        }
        
        /// <summary>
        /// Gets the elements of a given input type that are referenced by an input elements geometry 
        /// </summary>
        /// <param name="pGeoObj">Input revit geom element to check</param>
        /// <param name="referenceType">Input revit type to check (i.e. Floor, Ceiling)</param>
        /// <param name="references">Output list of element ids of the given type referenced by the geom element</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getReferences(GeometryObject pGeoObj, Type referenceType,
            DrxData.DrxElementIdArray references) {
            var solid = geometrySolid(pGeoObj);
            if (solid == null)   return DrxEnums.ResultStatus.kInvalidInput; 
            if (references == null)  return DrxEnums.ResultStatus.kInvalidInput;
           
            foreach (Face face in solid.Faces) {
                if (face == null) continue;
                if (face.Reference != null) {
                    var doc = DrxContext.currentContext().document();
                    var elem = doc.GetElement(face.Reference.ElementId);
                    if (elem != null) {
                        var foundIt = true;
                        if (referenceType != null && !referenceType.IsInstanceOfType(elem)) foundIt = false;
                        else {
                            var lstatus = references.add(elem);
                        }
                    }
                }
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Converts a list of Revit boundary segments into a Revit curve array of curves
        /// </summary>
        /// <param name="boundary">Input boundary to convert</param>
        /// <param name="curves">Output curve list</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus convert(IList<BoundarySegment> boundary,CurveArray curves) {
            if (boundary == null) return DrxEnums.ResultStatus.kInvalidInput; 
            if (curves == null)  return DrxEnums.ResultStatus.kInvalidInput;
            // The output is cleared first; on a null segment or curve it is left partly filled.
            curves.Clear();
            foreach (BoundarySegment bSegment in boundary) {
                if (bSegment == null) return DrxEnums.ResultStatus.kInvalidInput;
                var crv = bSegment.GetCurve();
                if (crv == null) return DrxEnums.ResultStatus.kInvalidInput;
                curves.Append(crv);
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Converts a list of a list of Revit boundary segments into a Revit curves array of curve list
        /// </summary>
        /// <param name="boundary">Input boundary to convert</param>
        /// <param name="curves">Output curve list</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus convert(IList<IList<BoundarySegment>> boundary, CurveArrArray curves) {
            if (boundary == null)  return DrxEnums.ResultStatus.kInvalidInput;
            if (curves == null)  return DrxEnums.ResultStatus.kInvalidInput;
            curves.Clear();
            foreach (var segmentList in boundary) {
                if (segmentList == null) return DrxEnums.ResultStatus.kInvalidInput;
                var curveArray = new CurveArray();
                if (curveArray == null) return DrxEnums.ResultStatus.kInvalidInput;
                // A failure in an inner loop is ignored, and its partial array is still appended.
                var lstatus = convert(segmentList, curveArray);
                curves.Append(curveArray);
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Gets the boundary rectangle of an input opening as a curve array
        /// </summary>
        /// <param name="elem">Input element to retrieve boundary from</param>
        /// <param name="curves">Output curve array containing the boundary of the opening</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getOpeningBoundary(Element elem, ref CurveArray curves) {
            Opening oOpening;
            DrxEnums.ResultStatus lstatus = DrxEnums.ResultStatus.kOk;

            Line line      = null;

            oOpening = elem as Opening;
            if (oOpening == null) return DrxEnums.ResultStatus.kInvalidInput;

            curves = DrxContext.currentContext().application().Create.NewCurveArray();
            if  (curves == null) return DrxEnums.ResultStatus.kInvalidInput;
            IList<XYZ> pts; 

            // A rectangular opening gives either two diagonal corners or four corners; other
            // counts return InvalidInput.
            if (oOpening.IsRectBoundary) {
                pts = null;
                var cnt = oOpening.BoundaryRect.Count;
                if (cnt == 2){
                    var p1 = oOpening.BoundaryRect[0];
                    var p2 = oOpening.BoundaryRect[1];
                    if (p1 == null) return DrxEnums.ResultStatus.kInvalidInput;
                    if (p2 == null) return DrxEnums.ResultStatus.kInvalidInput;
                    double z1;
                    double z2;
                    // With two corners, the lower Z becomes the bottom edge and the higher the
                    // top, giving a vertical rectangle between the two plan points.
                    if (DrxUtilDb.isBigger(p1.Z, p2.Z)) {
                        z1 = p2.Z;
                        z2 = p1.Z;
                    } else {
                        z1 = p1.Z;
                        z2 = p2.Z;
                    }
                    pts = new List<XYZ>();
                    if (pts == null) return DrxEnums.ResultStatus.kInvalidInput;
                    pts.Add(new XYZ(p1.X, p1.Y, z1));
                    pts.Add(new XYZ(p2.X, p2.Y, z1));
                    pts.Add(new XYZ(p2.X, p2.Y, z2));
                    pts.Add(new XYZ(p1.X, p1.Y, z2));
                }
                else if (cnt == 4)
                    pts = oOpening.BoundaryRect;
                if (pts == null) return DrxEnums.ResultStatus.kInvalidInput;
                int i;
                // Lines join consecutive corners, and the last line closes back to the first
                // corner; failed lines are skipped and the final status is that of the closing
                // line.
                int cnt2 = pts.Count-1;
                for (i = 0; i < cnt2; ++i) {
                    lstatus = createNewLine(pts[i], pts[i+1], ref line);
                    if (lstatus == DrxEnums.ResultStatus.kOk && line != null) curves.Append(line);
                }
                lstatus = createNewLine(pts[i], pts[0], ref line);
                if (lstatus == DrxEnums.ResultStatus.kOk && line != null) curves.Append(line);
            } else {
                foreach (Curve curve in oOpening.BoundaryCurves) {
                    if (curve == null) continue;
                    // Non-rectangular boundary curves are cloned so the opening's own curves are
                    // not put in the caller's array.
                    curves.Append(curve.Clone());
                }
            }
            return lstatus;
        }

        /// <summary>
        /// Joins collinear curves in an input CurveArray.
        /// </summary>
        /// <param name="curves">Input curves</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus joinCollinearCurves(CurveArray curves) {
            Line newLine = null;
            List<int> newPtLn = null;
            List<int> newPtEnd = null;

            if (curves == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (curves.Size == 0) return DrxEnums.ResultStatus.kInvalidData;

            var lstatus = DrxEnums.ResultStatus.kOk;
            XYZ tmpPt = null;
            object tmp = null;
            int cnt = curves.Size;
            using (var sortedPts = new DrxSortedPointMap()) 
            using (var newCurves = new CurveArray()) 
            using ( var otherCurves = new CurveArray())
            {
                List<int> indx;
                indx = null;
                for (var i = 0; i < cnt; i++) {
                    var crv = curves[i];
                    if (crv == null) continue;
                    if (crv.GetType() != typeof(Line)) {
                        newCurves.Append(crv);
                    }
                    else {

                        otherCurves.Append(crv);
                    }
                }

                // One slot per line in otherCurves, filled with the endpoint index list of its
                // start (0) and end (1), so joins can be done by shared endpoint instead of a full
                // sort.
                List<List<int>> indxLst_0 = new List<List<int>>();   // created sorted array for addition of Lines
                List<List<int>> indxLst_1 = new List<List<int>>();   // so no need to call DrxGeometryUtils::sortCurves with high processing time

                cnt = otherCurves.Size;
                for (var i = 0; i < cnt; ++i)
                {
                    indxLst_0.Add(null);
                    indxLst_1.Add(null);
                    var line = otherCurves[i] as Line;
                    if (line == null) continue;
                    lstatus = addLineToPointCache(line, 0, sortedPts, ref indx);
                    if (indx != null)
                    {
                        indx.Add(i);
                        indxLst_0[i] = indx;
                        lstatus = addLineToPointCache(line, 1, sortedPts, ref indx);
                        if (indx != null)
                        {
                            indx.Add(i);
                            indxLst_1[i] = indx;
                        }
                    }
                }

                int cnt_0;
                cnt = sortedPts.size();
                // Each cached point holds the indexes of all lines touching it; only points shared
                // by two or more lines can yield a join.
                for (var i = 0; i < cnt; ++i) {
                    lstatus = sortedPts.getAt(i, ref tmpPt, ref tmp);
                    indx = tmp as List<int>;
                    if (indx == null || indx.Count < 2) continue;
                    cnt_0 = indx.Count;
                    for (var j = 0; j < cnt_0 - 1; j++) {
                        // An index of -1 marks a line already consumed by an earlier join at this
                        // point.
                        if (indx[j] < 0) continue;

                        var lin_j = otherCurves[indx[j]] as Line;

                        if (lin_j == null) continue;
                        for (var k = j + 1; k < cnt_0; k++) {
                            if (indx[k] < 0) continue;
                            var lin_k = otherCurves[indx[k]] as Line;
                            if (lin_k == null) continue;
                            lstatus = joinCollinearLines(lin_j, lin_k, ref newLine);
                            if (newLine == null) continue;

                            // Both source lines are removed by nulling their slots, which keeps
                            // the indexes held in the point cache valid.
                            otherCurves[indx[j]] = null;
                            otherCurves[indx[k]] = null;
                            indx[j]       = -1;
                            indx[k]       = -1;

                            // The joined line is appended at the end of otherCurves and registered
                            // at both its endpoints, so it can be joined again at a point visited
                            // later in the loop.
                            var idx = otherCurves.Size;
                            otherCurves.Append(newLine);
                            lstatus = addLineToPointCache(newLine, 0, sortedPts, ref newPtLn);
                          
                            if (newPtLn == null) continue;
                            newPtLn.Add(idx);
                            indxLst_0.Add(newPtLn);
                            lstatus = addLineToPointCache(newLine, 1, sortedPts, ref newPtEnd);
                            if (newPtEnd == null) continue;
                            newPtEnd.Add(idx);
                            indxLst_1.Add(newPtEnd);
                            // Setting k to the count ends the inner loop; line j is gone, so no
                            // further partner is sought for it.
                            k = cnt_0;  // jump out of loop

                        }
                    }
                }
                // Non-line curves come first in the result, followed by the surviving and joined
                // lines.
                cnt = otherCurves.Size;
                for (var i = 0; i < cnt; i++) {
                     if (otherCurves[i] != null) newCurves.Append(otherCurves[i]);
                }
                    
               
                curves.Clear();
                cnt = newCurves.Size;
                for (var i = 0; i < cnt; i++) {
                    var crv = newCurves[i];
                    if (crv != null) curves.Append(crv);
                }
            }
            return lstatus;
        }

        /// <summary>
        /// Checks if 2 curves are collinear.
        /// </summary>
        /// <param name="curve1">input first curve</param>
        /// <param name="curve2">Input second curve</param>
        /// <param name="isCollinear">Output bool. True if curves are collinear, false otherwise</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus isCurvesCollinear(Curve curve1, Curve curve2, ref bool isCollinear) {
            isCollinear = false;
            if (curve1 == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (curve2 == null) return DrxEnums.ResultStatus.kInvalidInput;
            var line1 = curve1 as Line;
            var line2 = curve2 as Line;
            if (line1 != null && line2 != null) {
                var transform_1 = curve1.ComputeDerivatives(0.0, false);
                if (transform_1 == null) return DrxEnums.ResultStatus.kInvalidInput;
                var transform_2 = curve2.ComputeDerivatives(0.0, false);
                if (transform_2 == null) return DrxEnums.ResultStatus.kInvalidInput;

                // Lines are collinear when their directions match up to sign and the vector
                // between their origins lies along the first direction.
                isCollinear = (DrxUtil.compare(
                                 transform_1.BasisX.Normalize(),
                                 transform_2.BasisX.Normalize()) ==
                             DrxEnums.CompareStatus.kEquals
                              ||
                              DrxUtil.compare(
                                  transform_1.BasisX.Normalize(),
                                  -transform_2.BasisX.Normalize()) ==
                              DrxEnums.CompareStatus.kEquals) &&
                            (DrxUtil.compare(
                                 (transform_1.Origin - transform_2.Origin).Normalize(),
                                 transform_1.BasisX.Normalize()) ==
                             DrxEnums.CompareStatus.kEquals
                             || 
                             DrxUtil.compare(
                                 (transform_2.Origin - transform_1.Origin).Normalize(),
                                 transform_1.BasisX.Normalize()) ==
                             DrxEnums.CompareStatus.kEquals);
            }
            else {
                Arc arc1 = curve1 as Arc;
                Arc arc2 = curve2 as Arc;
                if (arc1 != null && arc2 != null) {
                    isCollinear = DrxUtil.compare(arc1.Center, arc2.Center) ==
                                  DrxEnums.CompareStatus.kEquals &&
                                  DrxUtilDb.isEqual(arc1.Radius, arc2.Radius);
                }
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Cut overlaping segments from curves. 
        /// </summary>
        /// <param name="curves">Input curve array array </param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus cutOverlapingSegmentsFromCurves(CurveArrArray curves) {
            DrxEnums.ResultStatus lstatus = DrxEnums.ResultStatus.kOk;
           if (curves == null) return DrxEnums.ResultStatus.kInvalidInput;
            foreach (CurveArray cA in curves) {
                if (cA == null) continue;
                lstatus = cutOverlapingSegmentsFromCurves(cA);
            }
            return lstatus;
        }
        
        /// <summary>
        /// Cut overlaping segments from curves. 
        /// </summary>
        /// <param name="curves">Input curve array</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus cutOverlapingSegmentsFromCurves(CurveArray curves) {

            Line newLine = null;
            var crvs = new List<Curve>();

            if (curves == null)     return DrxEnums.ResultStatus.kInvalidInput;
            if (curves.Size < 2)   return DrxEnums.ResultStatus.kOk;
            
            foreach (Curve crv in curves) {
                if (crv == null) continue;            // don't count Null enabled curves
                var length = crv.Length;
                if (DrxUtilDb.isEqual(length, 0.0)) continue;  // don't count 0 length curves
                crvs.Add(crv);
            }
            // The count is taken from crvs, which skips null and zero-length curves.
            var cnt = crvs.Count;
            int i;
            // Each curve is compared with its successor, and the last with the first, treating the
            // list as a closed loop.
            for (i = 0; i < cnt; ++i) {
                int indx;
                if (i == cnt-1) {
                    if (i == 0) break;
                    indx = 0;
                } else indx = i+1;
                var crv1 = crvs[indx];
                if (crv1 == null) continue;
                if (crv1.GetType() != typeof(Line)) continue;
                var crv0 = crvs[i];
                if (crv0 == null) continue;;
                if (crv0.GetType() != typeof(Line)) continue;;
                var line0_len = crv0.Length;
                var line1_len= crv1.Length;
                int indx_0 = 0, indx_1 = 0;
                // Picks which ends to measure between: the ends facing away from the shared point.
                // If no ends coincide, the start of crv1 is measured to the start of crv0.
                if (DrxUtil.compare(crv1.GetEndPoint(0), crv0.GetEndPoint(1)) == DrxEnums.CompareStatus.kEquals) {
                    indx_0 = 1;
                }
                else if (DrxUtil.compare(crv1.GetEndPoint(1), crv0.GetEndPoint(0)) == DrxEnums.CompareStatus.kEquals) {
                    indx_1 = 1;
                }
                else if (DrxUtil.compare(crv1.GetEndPoint(0), crv0.GetEndPoint(0)) == DrxEnums.CompareStatus.kEquals) {
                    indx_0 = 1;
                    indx_1 = 1;
                }
                
                var dist = crv1.GetEndPoint(indx_0).DistanceTo(crv0.GetEndPoint(indx_1));
                // Two equal-length lines whose measured ends coincide overlap exactly and are both
                // dropped.
                if (DrxUtilDb.isEqual(line1_len, line0_len) && DrxUtilDb.isEqual(dist, 0.0)) {
                    crvs.RemoveAt(i);
                    var id = indx != 0 ? i : 0;
                    crvs.RemoveAt(id);
                    --i;
                    --cnt;
                    --cnt;
                  continue;
                } 
                bool bEqual;
                // Overlap test: the longer length equals the gap plus the shorter one (one
                // contains the other), or the gap equals the sum (they meet end to end). E.g.
                // lengths 5 and 3 with gap 2 pass the first test.
                if (DrxUtilDb.isBigger(line1_len, line0_len)) {
                    bEqual = DrxUtilDb.isEqual(line1_len, dist + line0_len);
                } else {
                    bEqual = DrxUtilDb.isEqual(line0_len, dist + line1_len);
                }
                if (bEqual || DrxUtilDb.isEqual(dist, line0_len + line1_len)) 
                {
                    // The pair is replaced by one line between the two measured ends; --i rechecks
                    // the new line against its next neighbour.
                    var lstatus = createNewLine(crv0.GetEndPoint(indx_1), crv1.GetEndPoint(indx_0), ref newLine);
                    if (lstatus == DrxEnums.ResultStatus.kOk) {
                        crvs[i] = newLine;
                        crvs.RemoveAt(indx);
                        --i;
                        --cnt;
                    }
                }
            }

            curves.Clear();
            cnt = crvs.Count;
            for (i = 0; i < cnt; ++i) {
                if (crvs[i] == null) continue;
                curves.Append(crvs[i]);
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Set Matching curve points equal
        /// </summary>
        /// <param name="curves">Input curves</param>
        /// <param name="tol">Input distance within which to match points</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus setConsecutiveLinesPointsEqual(CurveArrArray curves, double tol) {
            if (curves == null)         return DrxEnums.ResultStatus.kInvalidInput;
            DrxEnums.ResultStatus lstatus = DrxEnums.ResultStatus.kOk;
            foreach (CurveArray cA in curves) {
                if (cA == null) continue;
                lstatus = setConsecutiveLinesPointsEqual(cA, tol);
            }
            return lstatus;
        }

        /// <summary>
        /// Set Matching curve points equal
        /// </summary>
        /// <param name="curves">Input curves</param>
        /// <param name="tol">Input distance within which to match points</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus setConsecutiveLinesPointsEqual( CurveArray curves, double tol) {
            Curve cPrev, cCurr;
            Line newLine = null;
            var crvs = new List<Curve>();
            cCurr= null;
            if (curves == null)              return DrxEnums.ResultStatus.kInvalidInput;
            if (curves.Size<2)            return DrxEnums.ResultStatus.kOk;
            // The walk starts from the last curve so that the first curve is checked against it,
            // closing the loop.
            cPrev = curves[curves.Size-1];
            if(cPrev == null)     return DrxEnums.ResultStatus.kInvalidInput;
            
            // Only Lines are handled; any other curve type returns before the array is modified.
            if (cPrev.GetType() != typeof(Line)) return DrxEnums.ResultStatus.kNotImplementable; // not coded yet
            
            foreach (Curve cIt in curves) {
                cCurr = cIt;
                if (cCurr == null) continue;            // don't count Null enabled curves
                
                if (cCurr.GetType() != typeof(Line)) return DrxEnums.ResultStatus.kNotImplementable; // not coded yet
                // When the gap to the previous end is within tol, the current line is rebuilt to
                // start at the previous end point, keeping its own end.
                if (Math.Abs(cPrev.GetEndPoint(1).DistanceTo(cCurr.GetEndPoint(0))) <= tol) {
                    createNewLine(cPrev.GetEndPoint(1), cCurr.GetEndPoint(1), ref newLine);
                    crvs.Add(newLine);
                }
                else {
                    crvs.Add(cIt);
                }
                cPrev = cCurr;
            } 
            curves.Clear();
            int cnt = crvs.Count;
            for (int i = 0; i < cnt; ++i) {
                if (crvs[i] == null) continue;
                curves.Append(crvs[i]);
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Checks if a group of points is collinear
        /// </summary>
        /// <param name="points">Input list of points</param>
        /// <param name="isCollinear">Output bool, true if the points are collinear, false othwerist.</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus isPointsCollinear(List<XYZ> points, ref bool isCollinear) {
            if  (points == null)
                return DrxEnums.ResultStatus.kInvalidInput;
            isCollinear = false;  // '0 points' not deemed collinear
            XYZ pprev, pSecond, pt; 
            pprev = null;
            pSecond = null;
            double len_a = 0, len_b, len_c;

            var lstatus = DrxEnums.ResultStatus.kOk;
            int cnt = points.Count;
            for (int i = 0; i < cnt; ++i) {
                pt = points[i];
                if (pt == null) continue;
                if (pprev == null) { 
                    pprev = pt;
                    continue;
                }
                if (pSecond == null) {
                    len_a = pprev.DistanceTo(pt);
                    if (!DrxUtilDb.isEqual(len_a, 0.0)) pSecond = pt;
                    continue;
                }     
                // len_a is the first pair's distance; each later point forms a triangle with the
                // first two points, and collinearity holds when one side equals the sum of the
                // other two.
                len_b = pprev.DistanceTo(pt);
                // Points that coincide with either reference point give no direction and are
                // ignored.
                if (DrxUtilDb.isEqual(len_b, 0)) continue; // zero length - reset
                len_c = pSecond.DistanceTo(pt);
                if (DrxUtilDb.isEqual(len_c, 0)) continue; // zero length - reset
                if ( DrxUtilDb.isEqual(len_a,len_b+len_c) || DrxUtilDb.isEqual(len_b ,len_a+len_c) || 
                     DrxUtilDb.isEqual(len_c,len_a+len_b)) {
                        // Once a collinear triple is found, a later non-collinear one stops the
                        // walk with NonCompliantCondition, leaving isCollinear true.
                        if (!isCollinear) isCollinear = true;  // caclulated true for 1st time, else still true;
                    }
                    else
                    {
                        if (isCollinear) {
                            lstatus = DrxEnums.ResultStatus.kInvalidData; // 3 mutually non-collinear points on same plane
                            break;
                        } //else isCollinear equals false - will try again
                    }
            }
            return lstatus;
        }

        /// <summary>
        /// Gets a list of points  in a curve array
        /// </summary>
        /// <param name="curves">Input curves</param>
        /// <param name="points">Output points</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getPointsFromCurves(CurveArray curves, List<XYZ> points) {
            if (curves == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (points == null) return DrxEnums.ResultStatus.kInvalidInput;
            points.Clear();
            foreach (Curve curve in curves) {
                if (curve == null) return DrxEnums.ResultStatus.kInvalidInput;
                var tsltd_Pnts = curve.Tessellate();
                if (tsltd_Pnts == null) return DrxEnums.ResultStatus.kInvalidInput;
                foreach (XYZ pt in tsltd_Pnts) {
                    if (pt == null) continue;
                    // Tessellated points are kept only if not within 0.000001 of one already
                    // collected, so shared curve ends appear once.
                    DrxUtil.appendUnique(pt, points, 0.000001);
                }
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Calculates a plane from several curves.
        /// </summary>
        /// <param name="curves">Input curves</param>
        /// <param name="plane">Output plane</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getPlaneFromCurves(CurveArray curves, ref Plane plane) {
            XYZ vec = null;
            XYZ vec_tmp;
            XYZ org = null;
            if (curves == null) return DrxEnums.ResultStatus.kInvalidInput;
            foreach (Curve cur in curves) {
                if (cur == null) return DrxEnums.ResultStatus.kInvalidInput;
                if (DrxUtilDb.isEqual(cur.Length, 0.0)) continue;
                if (vec == null) {
                    org = cur.GetEndPoint(0);
                    if (org == null) continue;
                    // The first non-zero curve gives the origin and a direction; the plane normal
                    // is the cross product with the first later direction that is not parallel to
                    // it.
                    vec = (cur.GetEndPoint(0) - cur.GetEndPoint(1)).Normalize();
                }
                else {
                    vec_tmp = (cur.GetEndPoint(1) - cur.GetEndPoint(0)).Normalize();
                    if (vec_tmp == null) continue;
                    if (DrxUtil.compare(vec, vec_tmp) != DrxEnums.CompareStatus.kEquals && 
                        DrxUtil.compare(vec, -vec_tmp) != DrxEnums.CompareStatus.kEquals) {
                        var pln_tmp = Plane.CreateByNormalAndOrigin(vec.CrossProduct(vec_tmp).Normalize(), org);
                        plane = pln_tmp;
                        if (pln_tmp == null) continue;
                        return DrxEnums.ResultStatus.kOk;
                    }
                }
            }
            // NotFound when all curves are parallel or zero length, since no normal can be formed.
            return DrxEnums.ResultStatus.kNotFound;
        }

        /// <summary>
        /// Finds a loop in a curve_map.
        /// </summary>
        /// <param name="point">Input point around which to get nearest loop</param>
        /// <param name="curveMap">curve_map</param>
        /// <param name="ca">Output loop found</param>
        /// <param name="bConsiderBridges">Input flag to consider bridge connections when looking for a loop</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getLoop(DrxGeometry.DrxPoint point, DrxMap curveMap, CurveArray ca,
            bool bConsiderBridges) {
            DrxGeometry.DrxPoint dPoint = null;
            if (point == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (ca == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (curveMap == null) return DrxEnums.ResultStatus.kInvalidInput;
            int indx = 0;
            // Info 1 marks this point as visited; neighbours whose info is not 0 are not entered
            // again.
            point.setInfo(1);
            if (curveMap.find(point, ref indx) == false) {
                return DrxEnums.ResultStatus.kNotFound;
            }
            var pts_list = curveMap.Values[indx] as DrxArray;
            if (pts_list == null) return DrxEnums.ResultStatus.kInvalidInput;
            int cnt = pts_list.size();

            for (var i = 0; i < cnt; ++i)
            {
                var crv1 = pts_list.getAt(i) as DrxGeometry.DrxCurve;
                if (crv1 == null || crv1.Curve == null) continue;
                // With bridges considered, curves with info of plus or minus 2 are never followed.
                if (bConsiderBridges && Math.Abs(crv1.Info) == 2) continue;
                // A positive info means the curve is not yet in a loop; negating it records that
                // it has been appended.
                if (crv1.Info > 0)
                {
                    ca.Append(crv1.Curve);
                    crv1.Info = -crv1.Info;
                }

                using (var ep = new DrxGeometry.DrxPoint(crv1.getOtherEndPoint(point.Point)))
                {
                    dPoint = curveMap.get(ep) as DrxGeometry.DrxPoint;
                    if (dPoint == null) continue;
                    if (dPoint.getInfo() != 0) continue;
                    getLoop(dPoint, curveMap, ca, bConsiderBridges);
                }
            }
            if (curveMap.find(point, ref indx) == false) {
                return DrxEnums.ResultStatus.kNotFound;
            }
            // The visited point is removed from the map after its curves are walked.
            curveMap.removeAt(indx);
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Gets a list of corresponding curve loops from input curve array array using a curve_map.
        /// </summary>
        /// <param name="curves">Input list of curves</param>
        /// <param name="bConsiderBridges">Input Flag to consider bridge connections when looking for a loop</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getCurveLoops(CurveArrArray curves, bool bConsiderBridges) {
            return getCurveLoops(curves, bConsiderBridges, false, null);
        }

        /// <summary>
        /// Gets the max elevation of a profile, i.e. curves representing a profile (hole or sketch boundary). 
        /// </summary>
        /// <param name="curves">Input curves to check for max elevation</param>
        /// <param name="elevation">Output max elevation</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus getProfileElevation(CurveArrArray curves, ref XYZ elevation) {
            DrxEnums.ResultStatus lstatus = DrxEnums.ResultStatus.kOk;

            if (curves == null) return DrxEnums.ResultStatus.kInvalidInput;
            // Only the first array and its first curve are checked for emptiness; the highest end
            // point over all curves is returned as an XYZ.
            if (curves.Size > 0 && curves[0].Size > 0)
            {
                XYZ elev = curves[0][0].GetEndPoint(0);
                foreach (CurveArray crvArray in curves)
                {
                    foreach (Curve crv in crvArray)
                    {
                        if (elev.Z < crv.GetEndPoint(0).Z) elev = crv.GetEndPoint(0);
                        if (elev.Z < crv.GetEndPoint(1).Z) elev = crv.GetEndPoint(1);
                    }
                }
                elevation = elev;
            }
            else lstatus = DrxEnums.ResultStatus.kNotImplementable;

            return lstatus;
        }

        /// <summary>
        /// Verifies that a doc geometry object is really valid.
        /// </summary>
        /// <param name="geometryInstance">Input geometry instance to check</param>
        /// <returns>True if geometry object is valid, false otherwise</returns>
        public static bool isGeometryInstanceValid(GeometryInstance geometryInstance) {
            if (geometryInstance == null) return false;
            if (geometryInstance.SymbolGeometry == null) return false;
            var geoSet = geometryInstance.SymbolGeometry.GetEnumerator();
            if (geoSet == null) return false;
            while (geoSet.MoveNext()) {
                var solid = geoSet.Current as Solid;
                // Valid only if the symbol geometry holds at least one solid of positive volume.
                if (solid != null && DrxUtilDb.isBigger(solid.Volume, 0.0))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares 2 input sets of curves, and returns comparison info
        /// </summary>
        /// <param name="curves1">Input first set of curves</param>
        /// <param name="curves2">Input second set of curves</param>
        /// <returns>-1 of curves1 &lt; curves2, 0 if they are identical, 1 otherwise</returns>
        public static DrxEnums.CompareStatus compare(CurveArray curves1, CurveArray curves2) {
            if (curves1 == null) return DrxEnums.CompareStatus.kSmaller;
            if (curves2 == null) return DrxEnums.CompareStatus.kBigger;

                DrxEnums.CompareStatus cs;

                // Order is decided first by curve count, then by total length, then by matching
                // each curve of the first set to some curve of the second.
                if ((cs = (DrxEnums.CompareStatus) curves1.Size.CompareTo(curves2.Size)) !=
                    DrxEnums.CompareStatus.kEquals)
                    return cs;

                var len1 = getLength(curves1);
                var len2 = getLength(curves2);
                if ((cs = DrxUtilDb.compare(len1, len2)) != DrxEnums.CompareStatus.kEquals)
                    return cs;

                foreach (Curve curruve1 in curves1) {
                    if (curruve1 == null) return DrxEnums.CompareStatus.kSmaller;
                    var bFound = false;
                    foreach (Curve curruve2 in curves2) {
                        if (curruve2 == null) return DrxEnums.CompareStatus.kBigger;
                        cs = DrxUtil.compare(curruve1, curruve2);
                        if (cs == DrxEnums.CompareStatus.kEquals) {
                            bFound = true;
                            break;
                        }
                    }
                    // Any unmatched curve gives LessThan regardless of which set is larger.
                    if (!bFound) return DrxEnums.CompareStatus.kSmaller;
                }
                return DrxEnums.CompareStatus.kEquals;
        }

        /// <summary>
        /// Gets the total length of all curves in a list of curves
        /// </summary>
        /// <param name="curves">Input curves to add length of</param>
        /// <returns>The total length of the curves</returns>
        public static double getLength(CurveArray curves) {
            if (curves == null) return 0.0;
            double len = 0.0;
            foreach(Curve curve in curves)
            {
                if (curve == null) continue;
                len += curve.Length;
            }
            return len;
        }

        /// <summary>
        /// Checks if 2 vectors are parallel
        /// </summary>
        /// <param name="vector1">Input first vector to check</param>
        /// <param name="vector2">Input second vector to check</param>
        /// <returns>True if the vectors are parallel, false otherwise</returns>
        public static bool isVectorsParallel(XYZ vector1, XYZ vector2) {
            if (vector1 == null) return false;
            if (vector2 == null) return false;
            var angle = vector1.AngleTo(vector2);
            // Opposite directions (angle pi) also count as parallel.
            return DrxUtilDb.isEqual(angle, 0.0) || DrxUtilDb.isEqual(angle, Math.PI);
        }

        /// <summary>
        /// Checks if 2 curves are parallel
        /// </summary>
        /// <param name="curve1">Input first curve to check</param>
        /// <param name="curve2">Input second curve to check</param>
        /// <returns>True if the curves are parallel, false otherwise</returns>
        public static bool isCurvesParallel(Curve curve1, Curve curve2) {
            bool bParallel = false;
            if (curve1 == null) return false;
            if (curve2 == null) return false;
            if (curve1.GetType() == typeof(Line))
            {
                if (curve2.GetType() == typeof(Line))
                {
                    bParallel = isVectorsParallel(curve1.GetEndPoint(1) - curve1.GetEndPoint(0),
                        curve2.GetEndPoint(1) - curve2.GetEndPoint(0));
                }
            }
            else if (curve1.GetType() == typeof(Arc)  && curve2.GetType() == typeof(Arc))
            {
                var arc1 = (Arc) curve1;
                var arc2 = (Arc) curve2;
                if (arc1 == null) return false;
                if (arc2 == null) return false;
                // Two arcs count as parallel when they share a center, whatever their radii.
                bParallel = DrxUtil.compare(arc1.Center, arc2.Center) == DrxEnums.CompareStatus.kEquals;
            }
            return bParallel;
        }

        /// <summary>
        /// Sorts curves into one cluster
        /// </summary>
        /// <param name="curves">In/Out. Curves to sort, and sorted curves when the function returns</param>
        /// <param name="tolerance">Out. Tolerance used for curve comparisons.</param>
        /// <param name="infoArray">Optional. Sorted Info array</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static unsafe DrxEnums.ResultStatus sortCurves(ref CurveArray curves, ref double tolerance, List<int> infoArray) {
            // In/out form: the caller's CurveArray is refilled with the sorted chain
            // and the computed tolerance is written back through the second argument.
            int i, j, cnt;

            if (curves == null)  return DrxEnums.ResultStatus.kInvalidInput;
            cnt = 0;
            foreach (Curve curve in curves) {
                if (curve == null) return DrxEnums.ResultStatus.kInvalidInput;
                if (curve.GetType() != typeof(Line)) cnt++;
            }
            if (curves.Size >= 2) {
                // Two lines alone are not sorted; two curves are sorted only when at least one is
                // not a Line.
                if (curves.Size >= 3 || cnt != 0) {
                    CurveArrayIterator iter1 = curves.ForwardIterator();
                    CurveArrayIterator iter2 = curves.ForwardIterator();
                    double tol = double.MinValue;

                    // calculate optimal tolerance based on the set's geometry, this is overkill for most sets
                    // but more than worth it for sets with very small gaps or overlaps
            
                    while (iter1.MoveNext())
                    {
                        // The tolerance is the largest, over all curves, of the nearest gap at
                        // each of its two ends, so every curve can reach some neighbour within it.
                        var curve1 = (Curve) iter1.Current;
                        if (curve1 == null) continue;
                        double tolMin = double.MaxValue, tolMax = double.MaxValue;

                        iter2.Reset();
                        
                        while (iter2.MoveNext())
                        {
                            var curve2 = (Curve)iter2.Current;
                            if (curve2 == null) continue;
                            // Skip comparing a curve with itself, which would give a gap of zero
                            // at both ends.
                            if (curve1.Equals(curve2)) continue;
                            
                            double tolMinC = Math.Min(curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(0)), curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(1)));
                            double tolMaxC = Math.Min(curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(0)), curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(1)));

                            if (tolMinC < tolMin)
                            {
                                tolMin = tolMinC;
                            }

                            if (tolMaxC < tolMax)
                            {
                                // Keep the smallest end-to-end distance from this curve's end 1 to
                                // any other curve.
                                tolMax = tolMaxC;
                            }
                                
                        }

                        if (tolMin > tol)
                        {
                            tol = tolMin;
                        }

                        if (tolMax > tol)
                        {
                            tol = tolMax;
                        }
                    }

                    // Floor of 1E-8 applies when every endpoint touches a neighbour exactly;
                    // otherwise the widest gap is grown by 0.01%, e.g. a widest gap of 0.002 gives
                    // 0.0020002, so that gap itself still passes the "not greater" test below.
                    if (tol < 1E-8)
                    {
                        tol = 1E-8;
                    }
                    else
                    {
                        tol *= 1.0001;
                    }

                    tolerance = tol;
                    var sortedCurves = new CurveArray();
                    List<int> sortedInfoArray = null;
                    if (infoArray != null)
                        sortedInfoArray = new List<int>();  // nb need keep a list aligned with sortedCurves - which are the same as curves only sorted
                    // The chain is seeded with the first curve and walked from its end point 1;
                    // the source slot is set to null so it is never picked again.
                    sortedCurves.Append(curves[0]);
                    if (sortedInfoArray != null) sortedInfoArray.Add(infoArray[0]);
                    var pt = curves[0].GetEndPoint(1);
                    curves[0] = null;
                    j = 1;
                    if (sortedCurves.Size != curves.Size) {
                        while (j < curves.Size) {
                            var candidate = curves[j];
                            if (candidate == null) {
                                ++j;
                                continue;
                            }
                            var dist = Math.Min(candidate.GetEndPoint(0).DistanceTo(pt), candidate.GetEndPoint(1).DistanceTo(pt));
                            // A curve joins the chain when either of its ends lies within the
                            // tolerance of the current chain end; the chain end then moves to its
                            // far end.
                            if (DrxUtilDb.compare(dist, tolerance) != DrxEnums.CompareStatus.kBigger) {
                                sortedCurves.Append(candidate);
                                if (sortedInfoArray != null)
                                    sortedInfoArray.Add(infoArray[j]);
                                if (DrxUtilDb.compare(candidate.GetEndPoint(0).DistanceTo(pt), tolerance) !=
                                    DrxEnums.CompareStatus.kBigger) {
                                    pt = candidate.GetEndPoint(1);
                                }
                                else
                                    pt = candidate.GetEndPoint(0);
                                curves[j] = null;
                                 // Restart the scan from index 1 after each match, because a curve
                                 // skipped earlier may now touch the new chain end.
                                 j = 1;
                            }
                            else
                                ++j;

                            // Stop once every input curve has been moved into the chain.
                            if (sortedCurves.Size == curves.Size) break;
                        }
                    }
                    
                    cnt = sortedCurves.Size;
                    
                    // Fails when no end of the first curve lies within tolerance of either end of
                    // the last curve, i.e. the chain does not close; the input array is left
                    // holding nulls in the taken slots.
                    if (DrxUtilDb.compare(sortedCurves[0].GetEndPoint(0).DistanceTo(sortedCurves[cnt - 1].
                            GetEndPoint(0)), tolerance) == DrxEnums.CompareStatus.kBigger && DrxUtilDb.compare( sortedCurves[0].GetEndPoint(1).DistanceTo(sortedCurves[cnt-1].GetEndPoint(0)), tolerance) == DrxEnums.CompareStatus.kBigger &&  DrxUtilDb.compare(sortedCurves[0].GetEndPoint(0).DistanceTo(sortedCurves[cnt-1].GetEndPoint(1)),tolerance) == DrxEnums.CompareStatus.kBigger && DrxUtilDb.compare(sortedCurves[0].GetEndPoint(1).DistanceTo(sortedCurves[cnt-1].GetEndPoint(1)),tolerance) == DrxEnums.CompareStatus.kBigger)
                        return DrxEnums.ResultStatus.kNotImplementable;
                    curves.Clear();
                 
                    if (infoArray != null)
                        infoArray.Clear();
                    // Null slots are skipped, and infoArray is rebuilt in the same order so each
                    // entry stays aligned with its curve.
                    for (i = 0; i < cnt; ++i) {
                        var crv = sortedCurves[i];
                        if (crv == null) continue;
                        curves.Append(crv);
                        if (sortedInfoArray != null)
                            infoArray.Add(sortedInfoArray[i]);
                    }
                    return DrxEnums.ResultStatus.kOk;
                }
            }

            // Reached for fewer than two curves, or for exactly two Lines.
            return DrxEnums.ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Sorts curves into one cluster
        /// </summary>
        /// <param name="curves">In/Out. Curves to sort, and sorted curves when the function returns</param>
        /// <param name="tolerance">Out. Tolerance used for curve comparisons.</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static unsafe DrxEnums.ResultStatus sortCurves(ref CurveArray curves, ref double tolerance) {
            return sortCurves(ref curves, ref tolerance, null);
        }

        /// <summary>
        /// Gets the static member SpatialElementBoundaryOptions, used to setup 
        /// options for getting element boundary.
        /// This function also generates the static if it doesnt exist yet.
        /// </summary>
        /// <returns>The static SpatialElementBoundaryOptions member.</returns>
        public static SpatialElementBoundaryOptions getSpatialElementBoundaryOptions() {
            // Created once and shared by all callers until replaced by
            // setSpatialElementBoundaryOptions.
            if (mSpatialElementBoundaryOptions == null) {
                mSpatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
                if (mSpatialElementBoundaryOptions == null) {
                    DrxUtil.dbgMessage(
                        "DrxGeometryUtils::getSpatialElementBoundaryOptions, fail to create Revit::DB::SpatialElementBoundaryOptions object!");
                }
            }
            return mSpatialElementBoundaryOptions;
        }

        /// <summary>
        /// Sets the static member SpatialElementBoundaryOptions, used to setup 
        /// options for getting element boundary.
        /// </summary>
        /// <param name="options">Input, the static Boundary 
        /// options class</param>
        public static void setSpatialElementBoundaryOptions(
            SpatialElementBoundaryOptions options) {
            // A null argument keeps the current options.
            if (options != null) mSpatialElementBoundaryOptions = options;
        }

        /// <summary>
        /// Offsets a curve on X direction (plan view) with a positive or negative value
        /// </summary>
        /// <param name="curve">Input curve to be offset</param>
        /// <param name="dXDirectionOffset">Input offset value in x (for positive this should be to the outside of
        /// the curve and inside for negative)</param>
        /// <param name="bSetCurveToXOYPlane">True if the 2 end points of the offset curve need to
        /// be on the XOY plane</param>
        /// <param name="offsetCurve">Output offset curve.</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        public static DrxEnums.ResultStatus offsetCurveEndPoints(Curve curve, double dXDirectionOffset, 
            bool bSetCurveToXOYPlane, ref Curve offsetCurve) { 
            XYZ endPt, startPt;
            Line offsetCurveLine = null;
  
            if (curve == null)                          return DrxEnums.ResultStatus.kInvalidInput;
            if (curve.GetType() == typeof(Line)) {
                var vec = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                var curveLengthTmp = curve.Length;
                if (vec == null) return DrxEnums.ResultStatus.kInvalidInput;
                // Despite the name, a line is extended along its own direction by the offset at
                // both ends; e.g. length 10 with offset 1 gives length 12. Non-line curves are
                // returned unchanged.
                startPt = curve.GetEndPoint(0) - vec * dXDirectionOffset;
                endPt = curve.GetEndPoint(1) + vec * dXDirectionOffset;
                if (startPt == null) return DrxEnums.ResultStatus.kInvalidInput;
                if (endPt == null) return DrxEnums.ResultStatus.kInvalidInput;
                if (bSetCurveToXOYPlane) {
                    startPt = new XYZ(startPt.X, startPt.Y, 0);
                    endPt = new XYZ(endPt.X, endPt.Y, 0);
                    if (startPt == null) return DrxEnums.ResultStatus.kInvalidInput;
                    if (endPt == null) return DrxEnums.ResultStatus.kInvalidInput;
                }
                createNewLine(startPt, endPt, ref offsetCurveLine);
                if (offsetCurveLine == null) return DrxEnums.ResultStatus.kInvalidInput;
                offsetCurve = offsetCurveLine;
            }
            else {
                 offsetCurve = curve;
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Projects a point on a curve and returns the closest point.
        /// </summary>
        /// <param name="point">Input point to project</param>
        /// <param name="curve">Input curve to project the point on</param>
        /// <param name="intersectionPoint">Output projected point</param>
        /// <returns>Success if all goes well, InvalidInput otherwise, or NoIntersection if there is no projection</returns>
        public static DrxEnums.ResultStatus projectPointOnCurve(XYZ point, Curve curve, ref XYZ intersectionPoint) {
            if (point == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (curve == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (curve.GetType() == typeof(Arc))
            {
                Arc arc = curve as Arc;
                if (arc == null) return DrxEnums.ResultStatus.kInvalidInput;
                if (!arc.IsBound)
                {
                        // An unbound arc is rebuilt as a full circle so Project can act on a bound
                        // curve.
                        var arc2 = Arc.Create(arc.Center, arc.Radius, 0, 2*Math.PI, arc.XDirection,
                            arc.YDirection);
                        if (arc2 == null) return DrxEnums.ResultStatus.kInvalidInput;
                        curve = arc2;
                }
                else if (DrxUtilDb.isEqual((arc.Length/arc.Radius),Math.PI)){

                    var p = arc.Evaluate(0.5, true);
                    intersectionPoint = p;
                    return p == null ? DrxEnums.ResultStatus.kInvalidInput : DrxEnums.ResultStatus.kOk;
                }
            }
            var resPoint = curve.Project(point);
            if (resPoint != null) {
                var p = resPoint.XYZPoint;
                intersectionPoint = p;
                return p == null ? DrxEnums.ResultStatus.kInvalidInput : DrxEnums.ResultStatus.kOk;
            }
            return DrxEnums.ResultStatus.kNotFound;
        }

        /// <summary>
        /// Gets the elevation value from the bottom faces of an input solid array
        /// </summary>
        /// <param name="solidArray">Input array of solids</param>
        /// <param name="dElevation">Output max elevation of the bottom faces of a solid array</param>
        /// <returns>Success if all goes well, OperationNotSupported if the solid array is null or empty.</returns>
        public static DrxEnums.ResultStatus getTopElevationOfBottomFaces(List<Solid> solidArray, ref double dElevation) {
            using (DrxRange range = new DrxRange())
            {
                if (solidArray == null) return DrxEnums.ResultStatus.kNotImplementable;
                if (solidArray.Count == 0) return DrxEnums.ResultStatus.kNotImplementable;

                var downVec = -XYZ.BasisZ;

                // Only planar faces whose normal points straight down count; the result is the
                // highest of their Z values.
                for (var i = solidArray.Count-1; i >= 0; --i)
                {
                    var solid = solidArray[i];
                    if (solid == null) continue;
                    var faceArray = solid.Faces;
                    if (faceArray == null) continue;
                    for (var j = faceArray.Size-1; j >= 0; --j)
                    {
                        var face = faceArray[j];
                        if (face == null) continue;
                        if (face.GetType() != typeof(PlanarFace)) continue;
                        var planarFace = face as PlanarFace;
                        if (planarFace == null) continue;
                        if (DrxUtil.compare(planarFace.FaceNormal, downVec) != DrxEnums.CompareStatus.kEquals) continue;
                        range.Include(planarFace.Origin.Z);
                    }
                }
                // When no downward face is found, the range's default Max is returned with
                // Success.
                dElevation = range.Max;
                return DrxEnums.ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Adds a line to point cache.
        /// </summary>
        /// <param name="line">Input line to add</param>
        /// <param name="endPoint">Input index</param>
        /// <param name="objSortedCurves">in/out Array of currently sorted curves and index pts</param>
        /// <param name="curveIndexes">out line index</param>
        /// <returns>Success if all goes well, InvalidInput otherwise</returns>
        static DrxEnums.ResultStatus addLineToPointCache(Line line, int endPoint, object objSortedCurves, ref List<int> curveIndexes) {
            List<int> tmp;
            DrxSortedPointMap sortedCurves = objSortedCurves as DrxSortedPointMap;
            if (sortedCurves == null) return DrxEnums.ResultStatus.kInvalidInput;
            if (line == null) return DrxEnums.ResultStatus.kInvalidInput;
            XYZ prt = line.GetEndPoint(endPoint);
            if (prt == null) return DrxEnums.ResultStatus.kInvalidInput;
            // Returns the existing index list for this point, or inserts an empty one, so all
            // lines sharing an end point share one list.
            object tmpVal = sortedCurves.getAt(prt);
            if (tmpVal == null)
            {
                tmp = new List<int>();
                curveIndexes = tmp;
                if (tmp == null) return DrxEnums.ResultStatus.kInvalidInput;
                sortedCurves.insertSorted(prt, tmp);
            }
            else {
                tmp = tmpVal as List<int>;
                curveIndexes = tmp;
                if (tmp == null) return DrxEnums.ResultStatus.kInvalidInput;
            }
            return DrxEnums.ResultStatus.kOk;
        }
    }
}
