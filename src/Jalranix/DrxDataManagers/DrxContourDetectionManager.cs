/*
 * Finds closed plan contours from three sources: a wall or curtain system with the walls, columns
 * and curtain systems on its storey; the rings of a single curtain system; and chains of joined
 * model or detail curves. Wall detection merges the projected rings of every qualifying element
 * into the initial wall's profile and bridges small gaps by union or stretching. It then picks the
 * smallest solid ring around a point of the initial wall that encloses a void ring. Curve
 * detection walks joins at both curve ends recursively and builds rings from the curves returned
 * by getGeometryCurveFor2DEngine. The shared instance keeps a sorted list of level elevations,
 * built on first use and dropped at the end of each wall detection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxData;

namespace Jalranix.DrxDataManagers
{
    public class DrxContourDetectionManager
    {
        /// <summary>
        /// Created on the first instance() call and reused afterwards; the public constructor still
        /// allows separate instances, each with its own cache.
        /// </summary>
        private static DrxContourDetectionManager mpInstance = null;
        /// <summary>
        /// Ascending elevations of all levels, filled lazily by getLevelRestrictions; null means
        /// the list has not been built yet.
        /// </summary>
        private List<double> mLevelHeightsCache;

        public DrxContourDetectionManager()
        {
            mLevelHeightsCache = null;
        }

        static public DrxContourDetectionManager instance()
        {
            if (mpInstance == null)
            {
                mpInstance = new DrxContourDetectionManager();
            }

            return mpInstance;
        }

        /// <summary>
        /// Accepts only elements whose exact runtime type is Wall or CurtainSystem; subclasses get
        /// kInvalidInput. On success, detectedContour is the chosen ring, initialWall is appended
        /// to detectedWalls and kOk is returned. Once the level is known, every failure leaves
        /// detectedContour null and returns kInvalidData.
        /// </summary>
        public ResultStatus detectWallCountour(Element initialWall, ElementArray detectedWalls, ref DrxGeRing detectedContour)
        {
            if (initialWall.GetType() != typeof(Autodesk.Revit.DB.Wall) && initialWall.GetType() != typeof(Autodesk.Revit.DB.CurtainSystem))
            {
                return ResultStatus.kInvalidInput;
            }

            DrxGeProfile geometricContour = null;
            Autodesk.Revit.DB.Options geoOptions = new Autodesk.Revit.DB.Options();

            Element nextElement;
            DrxGeRing nearestContour = null;

            List<DrxGeRing> curtainContours = new List<DrxGeRing>();
            Level level = null;

            ResultStatus status = ResultStatus.kInvalidData;

            if (null == initialWall)
            {
                return ResultStatus.kNullReference;
            }

            // Curtain systems skip this first lookup, so their level comes only from the branch
            // below.
            if (initialWall.GetType() != typeof(Autodesk.Revit.DB.CurtainSystem))
            {
                status = DrxUtil.getLevel(initialWall, ref level);

                if (null == level)
                {
                    return ResultStatus.kNullReference;
                }
            }

            // Get our level for the floor to be at.
            // This is either from our curtain grid, or our Wall
            View activeview = null;

            // The level is taken again from the bottom of the element's bounding box in the
            // temporary 3D view, replacing the level found above. Only when no such view is
            // available does it fall back to DrxUtil.getLevel.
            if (DrxViewsManager.instance().getTemporary3DView(ref activeview) == ResultStatus.kOk && null != activeview)
            {
                level = Jalranix.DrxUtils.DrxUtil.getLevelAtHeight(initialWall.get_BoundingBox(activeview).Min.Z);
            }
            else
            {
                status = DrxUtil.getLevel(initialWall, true, ref level);

                if (status != ResultStatus.kOk)
                {
                    return status;
                }
            }

			if (null == level)
            {
                return ResultStatus.kNullReference;
            }

            detectedContour = null;
            // Only a contour found below succeeds (the level lookup's kOk stood until the end).
            status = ResultStatus.kInvalidData;

            // The initial wall's projected outline. Its outer contour seeds the profile into which
            // the rings of every neighbour are merged.
            DrxGeProfile outerProfile = DrxFullGeometryManager.instance().getProjectedProfile(initialWall, true);

            if ( null == outerProfile )
            {
                return ResultStatus.kInvalidData;
            }

            DrxGeProfile innerProfile = outerProfile.getOuterContour();
			
            if( null == innerProfile )
            {
                return ResultStatus.kInvalidData;
            }

            // Ring 0 is forced solid so that the wall's own outline takes part in the unions and
            // in the final selection as a solid ring rather than a hole.
            if (innerProfile[0].IsVoid == true)
            {
                innerProfile[0].IsVoid = false;
            }

            // Taken from the initial wall's profile before any neighbour is merged; the final
            // contour must contain this point.
            UV pointInProfile = outerProfile.pointInsideProfile();

            // The collector passes walls, column and structural column family instances, and
            // curtain systems; the loop below tests the same classes again by exact runtime type.
            ElementClassFilter wallFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Wall));
            ElementClassFilter nonMechanicalEquipment = new ElementClassFilter(typeof(FamilyInstance));
            ElementClassFilter nonCurtainSystem = new ElementClassFilter(typeof(CurtainSystem));

            ElementCategoryFilter columnCategory = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
            ElementCategoryFilter structuralColumnCategory = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);

            LogicalAndFilter columnAndMep = new LogicalAndFilter(nonMechanicalEquipment, columnCategory);
            LogicalAndFilter structuralColumnAndMep = new LogicalAndFilter(nonMechanicalEquipment, structuralColumnCategory);

            LogicalOrFilter totalFilter1 = new LogicalOrFilter(wallFilter, columnAndMep);
            LogicalOrFilter totalFilter2 = new LogicalOrFilter(totalFilter1, structuralColumnAndMep);
            LogicalOrFilter totalFilter3 = new LogicalOrFilter(totalFilter2, nonCurtainSystem);

            // Scans the whole current document; the storey test is applied to each element
            // afterwards.
            FilteredElementIterator it = new FilteredElementCollector(DrxContext.currentContext().document()).WherePasses(totalFilter3).GetElementIterator();

            if (it == null)
            {
                return ResultStatus.kInvalidData;
            }

            using (ElementArray checkedElements = new ElementArray())
            {
                it.Reset();

                while (it.MoveNext())
                {
                    nextElement = it.Current;

                    if (null == nextElement)
                    {
                        continue;
                    }

                    if (nextElement.Id.Equals(initialWall.Id))
                    {
                        continue; // Initial wall should be treated separately
                    }

                    if (nextElement.GetType() != typeof(Autodesk.Revit.DB.Wall) &&
                        (!(nextElement.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance) && nextElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) &&
                        !(nextElement.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance) && nextElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns) &&
                         !(nextElement.GetType() == typeof(Autodesk.Revit.DB.CurtainSystem))))
                    {
                        continue;
                    }

                    // Keeps only elements whose bounding box overlaps the band from the wall's
                    // level up to the next level.
                    if (!elementCutsLevel(nextElement, level))
                    {
                        continue;
                    }

                    checkedElements.Append(nextElement);
                }

                foreach (Element pElem in checkedElements)
                {
                    outerProfile = DrxFullGeometryManager.instance().getProjectedProfile(pElem, true);

                    if (null == outerProfile)
                    {
                        continue;
                    }

                    geometricContour = outerProfile.getOuterContour();

                    if (null == geometricContour)
                    {
                        continue;
                    }

                    if (geometricContour.RingCount == 0)
                    {
                        continue;
                    }

                    if (geometricContour[0].IsVoid == true)
                    {
                        geometricContour[0].IsVoid = false;
                    }

                    // Each neighbour's rings are joined here, and the merged profile is joined
                    // once more after the loop.
                    geometricContour.joinCollinearSegments(false);

                    // Curtain walls and curtain systems mark all their rings as curtain contours,
                    // and those rings are later joined to neighbours whatever the gap. Columns and
                    // ordinary walls are never marked.
                    bool isCurtainWall = false;

                    if (pElem.GetType() == typeof(Autodesk.Revit.DB.Wall))
                    {
                        isCurtainWall = false;
                        Autodesk.Revit.DB.Wall w = pElem as Autodesk.Revit.DB.Wall;
                        if (w != null && w.WallType.Kind == WallKind.Curtain)
                        {
                            isCurtainWall = true;
                        }
                    }
                    else if (pElem.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
                    {
                        if (pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                        {
                            isCurtainWall = false;
                        }
                        else if (pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
                        {
                            isCurtainWall = false;
                        }
                    }
                    else if (pElem.GetType() == typeof(Autodesk.Revit.DB.CurtainSystem))
                    {
                        isCurtainWall = true;
                    }

                    for (int i = 0; i < geometricContour.RingCount; i++ )
                    {
                        if (isCurtainWall)
                        {
                            curtainContours.Add(geometricContour[i]);
                        }
                    }

                    // After this call, rings from every neighbour sit in innerProfile alongside
                    // the initial wall's outline.
                    innerProfile.transferRingsFrom(ref geometricContour);
                }

                innerProfile.joinCollinearSegments(false);

                // For each ring, looks from both ends of its middle curve for the closest other
                // ring within 0.2 at each end, then tries to close the gap to it.
                for (int l = 0; l < innerProfile.RingCount; l++)
                {
                    DrxGeRing theRing = innerProfile[l];

                    if (theRing == null)
                    {
                        continue;
                    }

                    DrxGeRing nearestFrontRing = null, nearestBackRing = null;

                    // Rings that have no middle curve, or whose middle curve is unbound, are left
                    // as they are.
                    Autodesk.Revit.DB.Curve middle = theRing.getMiddleCurve();

                    if (null == middle)
                    {
                        continue;
                    }

                    if (false == middle.IsBound)
                    {
                        continue;
                    }

                    double minFront = double.MaxValue, minBack = double.MaxValue;

                    XYZ from = middle.GetEndPoint(0);
                    XYZ to = middle.GetEndPoint(1);

                    for (int m = 0; m < innerProfile.RingCount; m++)
                    {
                        if (l == m)
                        {
                            continue;
                        }

                        DrxGeRing outerRing = innerProfile[m];

                        if (outerRing == null)
                        {
                            continue;
                        }

                        double currentF = outerRing.distanceFromPointToRing(from);
                        double currentB = outerRing.distanceFromPointToRing(to);

                        // A neighbour must lie under 0.2 in absolute distance and be closer than
                        // the best one found so far. Signed values are compared, so with 0.15 and
                        // -0.05 both in range, -0.05 wins.
                        if ((DrxUtilDb.compare(System.Math.Abs(currentF), 0.2) == CompareStatus.kSmaller) && (DrxUtilDb.compare(currentF, minFront) == CompareStatus.kSmaller))
                        {
                            nearestFrontRing = outerRing;
                            minFront = currentF;
                        }

                        if ((DrxUtilDb.compare(System.Math.Abs(currentB), 0.2) == CompareStatus.kSmaller) && (DrxUtilDb.compare(currentB, minBack) == CompareStatus.kSmaller))
                        {
                            nearestBackRing = outerRing;
                            minBack = currentB;
                        }
                    }

                    // When the ring or its neighbour comes from a curtain element, the gap is
                    // bridged regardless of distance; otherwise the two rings must be closer than
                    // 0.0164.
                    bool fromCurtain = curtainContours.Contains(theRing);

                    if (nearestFrontRing != null)
                    {
                        bool frontCurtain = curtainContours.Contains(nearestFrontRing);

                        if (fromCurtain || frontCurtain || theRing.distanceTo(nearestFrontRing) < 0.0164)
                        {
                            // The returned list is only used to judge the union. One ring, or two
                            // rings of which exactly one is void, counts as success. Any other
                            // outcome, such as two disjoint solid rings, makes theRing stretch to
                            // the neighbour instead.
                            List<DrxGeRing> rings = theRing.unionWith(nearestFrontRing);

                            bool isUnionSucceeded = false;

                            if (rings.Count() == 1)
                            {
                                isUnionSucceeded = true;
                            }
                            else if (rings.Count() == 2)
                            {
                                if (((rings[0].IsVoid ? 1 : 0) ^ (rings[1].IsVoid ? 1 : 0)) == 0)
                                {
                                    isUnionSucceeded = false;
                                }
                                else
                                {
                                    isUnionSucceeded = true;
                                }
                            }

                            if (!isUnionSucceeded)
                            {
                                theRing.stretchToRing(nearestFrontRing);
                            }
                        }
                    }

                    // The back end repeats the front-end logic, so a ring can be stretched twice,
                    // toward two different neighbours.
                    if (nearestBackRing != null)
                    {
                        bool backCurtain = curtainContours.Contains(nearestBackRing);

                        if (fromCurtain || backCurtain || (theRing.distanceTo(nearestBackRing) < 0.0164))
                        {
                            List<DrxGeRing> rings = theRing.unionWith(nearestBackRing);

                            bool isUnionSucceeded = false;

                            if (rings.Count() == 1)
                            {
                                isUnionSucceeded = true;
                            }
                            else if (rings.Count() == 2)
                            {
                                if (((rings[0].IsVoid ? 1 : 0) ^ (rings[1].IsVoid ? 1 : 0)) == 0)
                                {
                                    isUnionSucceeded = false;
                                }
                                else
                                {
                                    isUnionSucceeded = true;
                                }
                            }

                            if (!isUnionSucceeded)
                            {
                                theRing.stretchToRing(nearestBackRing);
                            }
                        }
                    }
                }

                // Walks backwards so that removing a ring does not shift the indices still to be
                // visited.
                for (int j = innerProfile.RingCount - 1; j >= 0; j--)
                {
                    if (false == innerProfile[j].isValidRing())
                    {
                        innerProfile.removeRingAt(j);
                    }
                }

                innerProfile.uniteAllRings(false);

                // Among solid rings that contain the wall's interior point, the one with the
                // smallest area wins; for example, areas 120 and 45 both containing the point give
                // the 45 ring.
                for (int j = 0; j < innerProfile.RingCount; j++)
                {
                    DrxGeRing current = innerProfile[j];

                    if (current.IsVoid)
                    {
                        continue;
                    }

                    if (current.isPointInsideRing(pointInProfile))
                    {
                        if (null == nearestContour)
                        {
                            nearestContour = current;
                        }
                        else if (current.Area < nearestContour.Area)
                        {
                            nearestContour = current;
                        }
                    }
                }

                // The chosen ring is accepted only if some void ring lies inside it; otherwise
                // status stays kInvalidData and detectedContour stays null.
                if (nearestContour != null)
                {
                    for (int p = 0; p < innerProfile.RingCount; p++)
                    {
                        if (innerProfile[p].IsVoid)
                        {
                            if (innerProfile[p].isInsideOf(nearestContour))
                            {
                                detectedContour = nearestContour;
                                detectedWalls.Append(initialWall);

                                status = ResultStatus.kOk;

                                break;
                            }
                        }
                    }
                }

                // Every path that can fill the level cache passes here, so the next detection
                // reads the project's levels afresh.
                mLevelHeightsCache = null; // we don't need it anymore
            }

            return status;
        }

        /// <summary>
        /// Stretches each ring of the curtain system's projected profile toward its two nearest
        /// other rings, then returns the first ring of the resulting outer contour. On failure
        /// detectedContour is left unchanged and kInvalidData is returned.
        /// </summary>
        public ResultStatus detectCurtainSystemCountour(CurtainSystem curtainSystem, ref DrxGeRing detectedContour)
        {
            ResultStatus status = ResultStatus.kInvalidData;

            DrxGeProfile curtainContour = DrxFullGeometryManager.instance().getProjectedProfile(curtainSystem, true);

            if (null == curtainContour)
            {
                return ResultStatus.kInvalidData;
            }

            DrxGeRing current, nearestFront, nearestBack;
            DrxGeProfile outerContour;

            double distance;

            for (int i = 0; i < curtainContour.RingCount; i++)
            {
                current = curtainContour[i];

                if (null == current)
                {
                    continue;
                }

                nearestFront = nearestBack = null;
                double minDistanceFornearestFront = double.MaxValue;
                double minDistanceFornearestBack = double.MaxValue;

                for (int j = 0; j < curtainContour.RingCount; j++)
                {
                    if (i == j) continue;

                    DrxGeRing iter = curtainContour[j];

                    if (null == iter) continue;

                    distance = current.distanceTo(iter);

                    // Keeps the nearest ring in nearestFront and the second nearest in
                    // nearestBack. For example, distances 5, 3 and 7 leave front at 3 and back at
                    // 5. With only one other ring, nearestBack stays null; with none, both stay
                    // null.
                    if (distance < minDistanceFornearestFront)
                    {
                        if (minDistanceFornearestFront < minDistanceFornearestBack)
                        {
                            nearestBack = nearestFront;
                            minDistanceFornearestBack = minDistanceFornearestFront;
                        }

                        nearestFront = iter;
                        minDistanceFornearestFront = distance;
                    }
                    else if (distance < minDistanceFornearestBack)
                    {
                        nearestBack = iter;
                        minDistanceFornearestBack = distance;
                    }
                }

                current.stretchToRing(nearestFront);
                current.stretchToRing(nearestBack);
            }
            outerContour = curtainContour.getOuterContour();

            if ((outerContour != null) && (outerContour.RingCount > 0))
            {
                detectedContour = outerContour[0];
                status = ResultStatus.kOk;
            }

            return status;
        }

        /// <summary>
        /// Accepts model curves or detail curves and follows joins only to lines and arcs of the
        /// same kind (model or detail). All joined curves are turned into a profile, and the call
        /// succeeds only when its first ring is closed. detectedCurves then receives only
        /// initialCurve, not the other joined curves.
        /// </summary>
        public ResultStatus detectCurveCountour(Element initialCurve, ElementArray detectedCurves, ref DrxGeRing detectedContour, DrxIContourDetection iContourDetection)
        {
            List<System.Type> allowedTypes = new List<Type>();

            if (initialCurve.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.ModelCurve)))
            {
                allowedTypes.Add(typeof(Autodesk.Revit.DB.ModelLine));
                allowedTypes.Add(typeof(Autodesk.Revit.DB.ModelArc));
            }
            else if (initialCurve.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.DetailCurve)))
            {
                allowedTypes.Add(typeof(Autodesk.Revit.DB.DetailLine));
                allowedTypes.Add(typeof(Autodesk.Revit.DB.DetailArc));
            }
            else
            {
                return ResultStatus.kInvalidInput;
            }

            List<Element> joinedElements = new List<Element>();
            CurveArray curves = new CurveArray();

            // The start curve is listed first so the recursion treats it as already visited.
            joinedElements.Add(initialCurve);

            recursiveFindJoinedElements(allowedTypes, initialCurve, joinedElements, iContourDetection);

            foreach (Element element in joinedElements)
            {
                Autodesk.Revit.DB.Curve currentCurve = getGeometryCurveFor2DEngine(element);

                if (currentCurve == null)
                {
                    continue;
                }

                curves.Append(currentCurve);
            }

            DrxGeProfile resultContours = DrxGeProfile.createFromCurves(curves, true);

            if (resultContours != null)
            {
                if (resultContours.RingCount > 0)
                {
                    if (resultContours[0].isClosed())
                    {
                        detectedContour = resultContours[0];
                        detectedCurves.Append(initialCurve);

                        return ResultStatus.kOk;
                    }
                }
            }

            return ResultStatus.kInvalidData;
        }

        /// <summary>
        /// Builds rings from all given curves at once. For each closed, valid ring it appends the
        /// ring to detectedContours, and at the same index in detectedCurves the source elements
        /// whose curves are collinear with and overlap it, so one curve can appear under several
        /// rings. Returns kOk if any ring qualified, kFail if none did, and kInvalidData if no
        /// profile could be built.
        /// </summary>
        public ResultStatus filterCurveCountours(ElementArray allCurves, List<ElementArray> detectedCurves, List<DrxGeRing> detectedContours)
        {
            var status = ResultStatus.kFail;

            CurveArray allCurvesForOperation = new CurveArray();

            // We convert current lines to Revits curves to find all curves collinear with the contour found

            foreach (Element element in allCurves)
            {
                if (element == null)
                {
                    continue;
                }

                Autodesk.Revit.DB.Curve currentCurve = getGeometryCurveFor2DEngine(element);

                if (currentCurve == null)
                {
                    continue;
                }

                allCurvesForOperation.Append(currentCurve);
            }

            DrxGeProfile resultContours = DrxGeProfile.createFromCurves(allCurvesForOperation, false);

            if (resultContours == null)
            {
                return ResultStatus.kInvalidData;
            }

            for (int i = 0; i < resultContours.RingCount; i++)
            {
                if (resultContours[i].isClosed() && resultContours[i].isValidRing())
                {
                    detectedContours.Add(resultContours[i]);
                    status = ResultStatus.kOk;

                    ElementArray currentCurves = new ElementArray();

                    foreach (Element element in allCurves)
                    {
                        // Every element's curve is recomputed for each qualifying ring, so the
                        // cost grows with the number of rings times the number of curves.
                        Autodesk.Revit.DB.Curve currentCurve = getGeometryCurveFor2DEngine(element);

                        if (currentCurve == null)
                        {
                            continue;
                        }

                        if (resultContours[i].isCurveCollinearAndOverlapping(currentCurve))
                        {
                            currentCurves.Append(element);
                        }
                    }

                    detectedCurves.Add(currentCurves);
                }
            }

            return status;
        }

        // Utilities functions

        public ResultStatus getJoinedElements(List<System.Type> allowedTypes, Element element, List<Element> joinedElements, DrxIContourDetection iContourDetection)
        {
            // Seeds the list with the element so the recursion never adds it again; always returns
            // kOk, whatever the recursion reports.
            joinedElements.Add(element);
            recursiveFindJoinedElements(allowedTypes, element, joinedElements, iContourDetection);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Depth-first walk over the curves joined at either end of checkedElement's location
        /// curve. Each allowed element not already listed (compared by integer id) is appended and
        /// then recursed into. The list doubles as the visited set, which stops closed loops from
        /// recursing forever, and the depth can reach the length of the chain. An element whose
        /// location is not exactly a LocationCurve ends the walk there with kInvalidData.
        /// </summary>
        private ResultStatus recursiveFindJoinedElements(List<System.Type> allowedTypes, Element checkedElement, List<Element> elements, DrxIContourDetection iContourDetection)
        {
            if (checkedElement.Location.GetType() != typeof(Autodesk.Revit.DB.LocationCurve))
            {
                return ResultStatus.kInvalidData;
            }

            {
                LocationCurve locCurve = (LocationCurve)checkedElement.Location;

                if (null == locCurve)
                {
                    return ResultStatus.kInvalidData;
                }

                if (iContourDetection == null)
                {
                    return ResultStatus.kNullReference;
                }

                // checking for the joints with other elements
                foreach (Element element in locCurve.get_ElementsAtJoin(0))
                {
                    // Only exact types from allowedTypes count, and elements that the detection
                    // interface reports as representation lines or as parts of representation
                    // groups are not followed.
                    if (allowedTypes.Contains(element.GetType()) && (!iContourDetection.isRepresentationLineOrPartOfRepresentationGroup(element)))
                    {
                        bool add = true;
                        foreach (Element existingElement in elements)
                        {
                            if (existingElement.Id.IntegerValue == element.Id.IntegerValue)
                            {
                                add = false;
                                break;
                            }
                        }

                        if (add)
                        {
                            elements.Add(element);

                            recursiveFindJoinedElements(allowedTypes, element, elements, iContourDetection);
                        }
                    }
                }

                // repeating for another end of the line
                foreach (Element element in locCurve.get_ElementsAtJoin(1))
                {
                    if (allowedTypes.Contains(element.GetType()) && (!iContourDetection.isRepresentationLineOrPartOfRepresentationGroup(element)))
                    {
                        bool add = true;
                        foreach (Element existingElement in elements)
                        {
                            if (existingElement.Id.IntegerValue == element.Id.IntegerValue)
                            {
                                add = false;
                                break;
                            }
                        }

                        if (add)
                        {
                            elements.Add(element);
                            recursiveFindJoinedElements(allowedTypes, element, elements, iContourDetection);
                        }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// True when the element's bounding box in the temporary 3D view overlaps the band between
        /// the level and the next higher level, with a 1e-06 tolerance. With levels at 10 and 20, a
        /// box from 0 to 10 is rejected because it only touches from below, 20 to 30 is rejected,
        /// and 5 to 15 is kept. Without the view or a box, the element is rejected.
        /// </summary>
        private bool elementCutsLevel(Element elem, Level level)
        {
            double prevLevelHeight = 0.0;
            double nextLevelHeight = 0.0;
            getLevelRestrictions(level, ref prevLevelHeight, ref nextLevelHeight);

            BoundingBoxXYZ boundingBox;

            View activeView = null;

            if (DrxViewsManager.instance().getTemporary3DView(ref activeView) == ResultStatus.kOk && null != activeView)
            {
                boundingBox = elem.get_BoundingBox(activeView);

                if (null == boundingBox)
                {
                    return false;
                }

                if (boundingBox.Max.Z < (prevLevelHeight + 1e-06))
                {
                    return false;
                }

                if (boundingBox.Min.Z > (nextLevelHeight - 1e-06))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// h1 becomes the level's elevation and h2 the next higher elevation in the sorted cache.
        /// With cached elevations 0, 10 and 20, a level at 10 gives h2 = 20. A level at 20, or one
        /// matching none of the entries before the last, leaves j at the last index and gives h2 =
        /// double.MaxValue. With an empty cache, h2 is left as passed in.
        /// </summary>
        private void getLevelRestrictions(Level level, ref double h1, ref double h2)
        {
            h1 = level.ProjectElevation;

            if (null == mLevelHeightsCache)
            {
                mLevelHeightsCache = new List<double>();

                using (var allLevels = new DrxElementIdArray())
                {
                    DrxCacheManager.instance();
                    DrxCacheManager.getElementsByClass(typeof(Level), true, false, allLevels);

					for (int i = 0; i < allLevels.Size; i++)
                    {
                        Level nextLevel = (Level)allLevels.getElementAt(i);

                        if (null != nextLevel)
                        {
                            mLevelHeightsCache.Add(nextLevel.ProjectElevation);
                        }
                    }

                    // Sorted ascending so the entry after the level's own elevation is the next
                    // level up. Two levels at the same elevation, as in 0, 10, 10, 20, give h2 =
                    // 10 and a band of zero height.
                    mLevelHeightsCache.Sort();
                }
            }

            int j;

            for (j = 0; j < (mLevelHeightsCache.Count - 1); j++)
            {
                if (System.Math.Abs(mLevelHeightsCache[j] - h1) < 1e-06)
                {
                    break;
                }
            }

            if (j < (mLevelHeightsCache.Count - 1))
            {
                h2 = mLevelHeightsCache[j + 1];
			}
			
            if (j == (mLevelHeightsCache.Count - 1))
            {
                h2 = double.MaxValue;
            }
        }

        /// <summary>
        /// Returns the element's geometry curve for model and detail curves only, and null
        /// otherwise. When the sketch plane's normal is not along plus or minus Z, the curve is
        /// rotated by the angle between Z and the normal, about the axis Z × normal through the
        /// origin. Curves on horizontal planes are returned unchanged.
        /// </summary>
        private Autodesk.Revit.DB.Curve getGeometryCurveFor2DEngine(Element el)
        {
            if (!el.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.ModelCurve)) && !el.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.DetailCurve)))
            {
                return null;
            }

            Autodesk.Revit.DB.CurveElement currentToProcess = el as Autodesk.Revit.DB.CurveElement;

            if (currentToProcess == null)
            {
                return null;
            }

            Autodesk.Revit.DB.Curve currentCurve = currentToProcess.GeometryCurve;

            if (currentCurve == null)
            {
                return null;
            }

            if ((false == currentToProcess.SketchPlane.GetPlane().Normal.IsAlmostEqualTo(XYZ.BasisZ)) && (false == currentToProcess.SketchPlane.GetPlane().Normal.IsAlmostEqualTo(-XYZ.BasisZ)))
            {
                double angle = XYZ.BasisZ.AngleTo(currentToProcess.SketchPlane.GetPlane().Normal);

                if (DrxUtilDb.compare(angle, 0.0) != CompareStatus.kEquals)
                {
                    Transform currentTransform = Transform.CreateRotationAtPoint(XYZ.BasisZ.CrossProduct(currentToProcess.SketchPlane.GetPlane().Normal), angle, XYZ.Zero);
                    currentCurve = currentCurve.CreateTransformed(currentTransform);
                }

                return currentCurve;
            }

            return currentCurve;
        }
    }
}
