/*
 * Static Revit helpers that work on openings, their host elements and curtain grids. The helpers
 * build an opening's boundary loop and normal, extrude a box solid, and read door or window sizes
 * through a chain of fallback parameters. getRelatedElements gathers an element with its host, its
 * referenced elements and its cutting elements by recursing into a shared id array;
 * findHostForElement supplies wall hosts to that walk. The curtain-grid getters turn API
 * exceptions into null. The id-array formatter joins element names into a single string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxUtils
{
    public partial class BrxUtil : BrxUtilDb
    {
        #region Methods : Element Utilities

        /// <summary>
        /// Fills pCurves with the opening's closed boundary, transformed by pTransform when one is
        /// given, and sets pNormal to the boundary plane's normal. pCurves is cleared, or created
        /// when null, so callers may pass either. Generic-model openings return kNotImplementedYet
        /// before anything is touched. Rectangular openings need pHost to have a line or arc
        /// location curve, otherwise kInvalidInput or kNotFound is returned.
        /// </summary>
        public static ResultStatus getOpeningBoundaryCurves(
            Element pOpeningElem,
            Element pHost,
            Transform pTransform,
            ref CurveArray pCurves, ref XYZ pNormal)
        {
            if (pOpeningElem == null) return ResultStatus.kInvalidInput;
            if (isGenericModelOpening(pOpeningElem)) return ResultStatus.kNotImplementedYet;

            Opening openingElem = pOpeningElem as Opening;
            if (openingElem == null) return ResultStatus.kInvalidInput;

            // Cleared only after the input checks pass, so an early return leaves the caller's
            // array untouched.
            if (pCurves != null)
                pCurves.Clear();
            else
                pCurves = new CurveArray();

            if (openingElem.IsRectBoundary == true)
            {
                // The rectangle is given by two points at indices 0 and 1, which the code treats
                // as opposite corners. The two missing corners are derived from the host's
                // location curve.
                IList<XYZ> pTransformedPoints = openingElem.BoundaryRect;
                if (null != pTransformedPoints && pTransformedPoints.Any())
                {
                    if (null == pHost)
                        return ResultStatus.kInvalidInput;
                    Autodesk.Revit.DB.Location location = pHost.Location;
                    if (null == location)
                        return ResultStatus.kInvalidInput;
                    LocationCurve locCurve = location as LocationCurve;
                    if (null == locCurve)
                        return ResultStatus.kNotFound;

                    XYZ vectorP = XYZ.Zero;
                    XYZ vectorQ = XYZ.Zero;
                    XYZ vectorN = XYZ.Zero;
                    // For an arc wall, N is the arc's axis and Q lies across the diagonal within
                    // the arc plane. For a straight wall, Q is the diagonal crossed with the wall
                    // direction, which is the wall's through-thickness direction, and N is the
                    // wall direction crossed with Q, which is the opening's second in-plane axis.
                    // Example: a wall along X with corners (2,0,1) and (5,0,4) gives Q=(0,1,0) and
                    // N=(0,0,1).
                    var arcWall = locCurve.Curve as Arc;
                    if (null != arcWall)
                    {
                        vectorN = arcWall.Normal;
                        vectorQ = vectorN.CrossProduct(pTransformedPoints[1] - pTransformedPoints[0]);
                    }
                    else
                    {
                        var line = locCurve.Curve as Line;
                        if (null == line)
                            return ResultStatus.kNotFound;
                        vectorQ = (pTransformedPoints[1] - pTransformedPoints[0]).CrossProduct(line.GetEndPoint(1) - line.GetEndPoint(0));
                        vectorN = (line.GetEndPoint(1) - line.GetEndPoint(0)).CrossProduct(vectorQ);
                    }
                    vectorQ = vectorQ.Normalize();
                    vectorN = vectorN.Normalize();

                    // The diagonal is projected onto N and onto U = Q×N to get corners 2 and 3.
                    // Example continued: the diagonal is (3,0,3), which gives corner 2 = (2,0,4),
                    // U=(1,0,0) and corner 3 = (5,0,1).
                    pTransformedPoints.Add(vectorN * (vectorN.DotProduct(pTransformedPoints[1] - pTransformedPoints[0])) + pTransformedPoints[0]);
                    var vectorU = vectorQ.CrossProduct(vectorN).Normalize();
                    pTransformedPoints.Add(vectorU * (vectorU.DotProduct(pTransformedPoints[1] - pTransformedPoints[0])) + pTransformedPoints[0]);

                    // The edges run 0→2→1→3→0, which traces the rectangle without crossing the
                    // diagonal. The same variable is reused for each edge, and an edge is appended
                    // only when it is still a Line after the optional transform.
                    Line transformedLine = null;
                    BrxGeometryUtils.createNewLine(pTransformedPoints[0], pTransformedPoints[2], ref transformedLine);
                    if (null != pTransform)
                        transformedLine = transformedLine.CreateTransformed(pTransform) as Line;
                    if (null != transformedLine)
                        pCurves.Append(transformedLine);

                    BrxGeometryUtils.createNewLine(pTransformedPoints[2], pTransformedPoints[1], ref transformedLine);
                    if (null != pTransform)
                        transformedLine = transformedLine.CreateTransformed(pTransform) as Line;
                    if (null != transformedLine)
                        pCurves.Append(transformedLine);

                    BrxGeometryUtils.createNewLine(pTransformedPoints[1], pTransformedPoints[3], ref transformedLine);
                    if (null != pTransform)
                        transformedLine = transformedLine.CreateTransformed(pTransform) as Line;
                    if (null != transformedLine)
                        pCurves.Append(transformedLine);

                    BrxGeometryUtils.createNewLine(pTransformedPoints[3], pTransformedPoints[0], ref transformedLine);
                    if (null != pTransform)
                        transformedLine = transformedLine.CreateTransformed(pTransform) as Line;
                    if (null != transformedLine)
                        pCurves.Append(transformedLine);

                    // The normal is taken from the untransformed corners 0, 2 and 1. In the
                    // example this is (0,0,-3)×(3,0,0), normalized to (0,-1,0).
                    pNormal = (pTransformedPoints[0] - pTransformedPoints[2]).CrossProduct(pTransformedPoints[1] - pTransformedPoints[2]).Normalize();

                    return ResultStatus.kOk;
                }
                else
                    return ResultStatus.kNotFound;
            }

            // For non-rectangular openings, the boundary curves are copied as they are,
            // transformed when pTransform is set.
            foreach (Curve curve in openingElem.BoundaryCurves)
            {
                if (null != pTransform)
                    pCurves.Append(curve.CreateTransformed(pTransform));
                else
                    pCurves.Append(curve);
            }

            Plane plane = null;
            // A plane is fitted to the collected curves. If no plane is found, pNormal keeps the
            // value the caller passed in, and kOk is still returned.
            BrxGeometryUtils.getPlaneFromCurves(pCurves, ref plane);
            if (plane != null)
            {
                pNormal = plane.Normal;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds a box solid from the bounding box by extruding its bottom rectangle upward.
        /// Returns null for a null box or when any dimension is below 1e-6. Example: Min (0,0,0)
        /// and Max (2,3,4) give a 2×3 rectangle at z=0, extruded along +Z by RangeZ.Distance, which
        /// is 4 here.
        /// </summary>
        public static Solid createSolid(BrxBoundingBoxXYZ bBox)
        {
            if (null == bBox ||
                bBox.Width < 0.000001 ||
                bBox.Depth < 0.000001 ||
                bBox.Height < 0.000001)
                return null;
            IList<CurveLoop> loops = new List<CurveLoop>();
            CurveLoop curveLoop = new CurveLoop();
            loops.Add(curveLoop);
            var v1 = new XYZ(bBox.Min.X, bBox.Min.Y, bBox.Min.Z);
            var v2 = new XYZ(bBox.Min.X, bBox.Max.Y, bBox.Min.Z);
            var v3 = new XYZ(bBox.Max.X, bBox.Max.Y, bBox.Min.Z);
            var v4 = new XYZ(bBox.Max.X, bBox.Min.Y, bBox.Min.Z);
            curveLoop.Append(Autodesk.Revit.DB.Line.CreateBound(v1, v2));
            curveLoop.Append(Autodesk.Revit.DB.Line.CreateBound(v2, v3));
            curveLoop.Append(Autodesk.Revit.DB.Line.CreateBound(v3, v4));
            curveLoop.Append(Autodesk.Revit.DB.Line.CreateBound(v4, v1));

            return GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, bBox.RangeZ.Distance);
        }

        /// <summary>
        /// Reads a door or window opening size into dWidth and dHeight. paramH ends up holding the
        /// width and paramW the height. Each lookup stops at the first parameter that exists and is
        /// non-zero. bGetRough sets the order: rough width or height first, then the nominal door
        /// size, then type parameters looked up by name. Without it, the nominal size comes first
        /// and rough values are the fallback. Returns kOk for any non-null element, even when
        /// nothing is found.
        /// </summary>
        public static ResultStatus getWidthHeightForWindowAndDoor(
            Element elem, [MarshalAs(UnmanagedType.U1)] bool bGetRough,
            ref double dWidth, ref double dHeight)
        {
            if (null == elem)
                return ResultStatus.kInvalidInput;
            Parameter paramW = null;
            Parameter paramH = null;

            // The element type is fetched once. Each fallback that needs it is skipped when it is
            // null, so instance parameters still work without a type.
            Autodesk.Revit.DB.ElementType elemType = getElementType(elem);

            if (bGetRough == true)
            {
                // Rough chain: instance rough width, then type rough width, then instance and type
                // DOOR_WIDTH, then the two named type parameters. Example: instance rough width 0
                // and type rough width 0.9 gives a width of 0.9.
                paramH = elem.get_Parameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
                if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                {
                    if (null != elemType)
                        paramH = elemType.get_Parameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
                }
                if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                {
                    paramH = elem.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                    if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                    {
                        if (null != elemType)
                            paramH = elemType.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                    }
                    if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Largeur brute", ref paramH);
                    }
                    if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Largeur", ref paramH);
                    }
                }

                // The height follows the same order as the width, using the rough height,
                // DOOR_HEIGHT and the named height parameters.
                paramW = elem.get_Parameter(BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
                if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                {
                    if (null != elemType)
                        paramW = elemType.get_Parameter(BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
                }
                if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                {
                    paramW = elem.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            paramW = elemType.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                    }
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            paramW = elemType.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                    }
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Hauteur brute", ref paramW);
                    }
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Hauteur", ref paramW);
                    }
                }
            }
            else
            {
                // Nominal chain: DOOR_WIDTH on the instance and then on the type come before the
                // rough width and the named parameters.
                paramH = elem.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                {
                    if (null != elemType)
                        paramH = elemType.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                }
                if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                {
                    paramH = elem.get_Parameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
                    if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                    {
                        if (null != elemType)
                            paramH = elemType.get_Parameter(BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM);
                    }
                    if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Largeur", ref paramH);
                    }
                    if (null == paramH || BrxUtilDb.isEqual(paramH.AsDouble(), 0) == true || null == paramH)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Largeur brute", ref paramH);
                    }
                }

                paramW = elem.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                {
                    if (null != elemType)
                        paramW = elemType.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                }
                if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                {
                    paramW = elem.get_Parameter(BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            paramW = elemType.get_Parameter(BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM);
                    }
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Hauteur", ref paramW);
                    }
                    if (null == paramW || BrxUtilDb.isEqual(paramW.AsDouble(), 0) == true || null == paramW)
                    {
                        if (null != elemType)
                            getParameterByName(elemType, "Hauteur brute", ref paramW);
                    }
                }
            }

            // Values at or below 1e-7 count as missing and are reported as -1.0. Callers must test
            // for a negative result rather than the return status.
            if (null != paramH && paramH.AsDouble() > 0.0000001)
                dWidth = paramH.AsDouble();
            else
                dWidth = -1.0;
            if (null != paramW && paramW.AsDouble() > 0.0000001)
                dHeight = paramW.AsDouble();
            else
                dHeight = -1.0;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds elem and the elements tied to it to relatedElements, recursing as it goes. The
        /// shared array also acts as the visited set: an id already present stops the call at once.
        /// When findForHost finds a host, the method restarts from that host and returns its
        /// result, so elem itself is not added by this call. previouslySearchedIdList lets a
        /// recursive call skip walking the same reference list again.
        /// </summary>
        public static ResultStatus getRelatedElements(
            Element elem, 
            [MarshalAs(UnmanagedType.U1)] bool findForHost, 
            [MarshalAs(UnmanagedType.U1)] bool findCutElements, 
            List<ElementId> previouslySearchedIdList, 
            BrxElementIdArray relatedElements)
        {
            // Always true, so cutting elements are gathered whenever findCutElements is true.
            bool bDoCuts = true;

            if (null == elem)
                return ResultStatus.kInvalidInput;
            if (relatedElements == null)
                return ResultStatus.kInvalidInput;

            int searchIndex = 0;
            // Because elem is added before any recursion, cycles through references or cuts end
            // here.
            if (relatedElements.find(elem.Id, ref searchIndex) == true)
                return ResultStatus.kOk;// Already added ... no need to add it or do a search again

            // Find the host element, if possible, and include it as a related element
            if (findForHost == true)
            {
                if (elem.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance) ||
                    elem.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.FamilyInstance)) == true)
                {
                    FamilyInstance fi = elem as FamilyInstance;
                    if (null == fi)
                        return ResultStatus.kInvalidInput;
                    // Hosts that are levels are ignored, so level-hosted instances are treated as
                    // their own root.
                    if (null != fi.Host && fi.Host.GetType() != typeof(Level))
                    {
                        return getRelatedElements(fi.Host, true, findCutElements, previouslySearchedIdList, relatedElements);
                    }
                }
                else if (elem.GetType() == typeof(Autodesk.Revit.DB.Opening) ||
                    elem.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.Opening)) == true)
                {
                    Opening op = elem as Opening;
                    if (null == op)
                        return ResultStatus.kInvalidInput;
                    if (null != op.Host)
                    {
                        return getRelatedElements(op.Host, true, findCutElements, previouslySearchedIdList, relatedElements);
                    }
                }
                else if (isWall(elem) == true)
                {
                    // A wall can sit as an insert in another host object. That host is found by
                    // bounding-box search and becomes the new starting point.
                    Element hostElem = null;
                    findHostForElement(elem, ref hostElem);
                    if (null != hostElem)
                        return getRelatedElements(hostElem, true, findCutElements, previouslySearchedIdList, relatedElements);
                }
                else if (isElementTruss(elem) == true)
                {
                    var pTruss = elem as Truss;
                    if (null == pTruss)
                        return ResultStatus.kInvalidInput;
                    // Trusses, beam systems, railings and stair parts add their members or host
                    // ids directly, then continue on to add elem itself.
                    relatedElements.add(pTruss.Members);
                }
                else if (isBeamSystem(elem) == true)
                {
                    var pBeamSystem = elem as BeamSystem;
                    if (null == pBeamSystem)
                        return ResultStatus.kInvalidInput;
                    relatedElements.add(pBeamSystem.GetBeamIds());
                }
                else if (isStairsRailing(elem.Id) == true)
                {
                    var railing = elem as Railing;
                    if (null != railing)
                    {
                        if (railing.HasHost == true && null != railing.HostId && railing.HostId != ElementId.InvalidElementId)
                            relatedElements.add(railing.HostId);
                    }
                }
                else if (isElementStairStringerCarriage(elem) == true ||
                    isElementStairLanding(elem) == true ||
                    isElementStairRun(elem) == true)
                {
                    Element hostElement = findHostForStairComponent(elem);
                    if (null != hostElement)
                        relatedElements.add(hostElement.Id);
                }
            }
            relatedElements.add(elem.Id);

            List<Autodesk.Revit.DB.ElementId> refOverrideIds = null;
            // The cache can return ids that elem references. Each one is walked without host
            // lookup, and the list is passed down so nested calls holding the same list instance
            // do not iterate it again.
            BrxCacheManager.instance().getElementReferences(elem, ref refOverrideIds);
            if (null != refOverrideIds)
            {
                // Beware a recursive call
                if (null == previouslySearchedIdList ||
                    refOverrideIds != previouslySearchedIdList)
                {
                    foreach (var id in refOverrideIds)
                    {
                        // Skips null ids and elem's own id so the element does not recurse into
                        // itself.
                        if (id == null || elem.Id.Compare(id) == 0)
                            continue;
                        getRelatedElements(BrxElementId.getElement(id), false, findCutElements, refOverrideIds, relatedElements);// refOverrideIds is just passed to avoid a few iterations but is not actually used in this function for any real computation.
                    }
                }
            }

            if (findCutElements == bDoCuts)
            {
                // Find the elements cutting this element
                ICollection<ElementId> cutElemIds = SolidSolidCutUtils.GetCuttingSolids(elem);
                if (null != cutElemIds)
                {
                    foreach (var id in cutElemIds)
                    {
                        if (id == null)
                            continue;
                        // Cutting elements are walked with findCutElements false, so only direct
                        // cutters are collected, not cutters of cutters. A null element from
                        // getElement makes that inner call return kInvalidInput, and the result is
                        // ignored.
                        getRelatedElements(BrxElementId.getElement(id), false, false, previouslySearchedIdList, relatedElements);
                    }
                }
            }

            return ResultStatus.kOk;
        }
        /// <summary>
        /// Entry point that starts the walk with no previously searched reference list.
        /// </summary>
        public static ResultStatus getRelatedElements(Element elem, [MarshalAs(UnmanagedType.U1)]  bool findForHost, [MarshalAs(UnmanagedType.U1)]  bool findCutElements, BrxElementIdArray relatedElements)
        {
            return getRelatedElements(elem, findForHost, findCutElements, null, relatedElements);
        }

        /// <summary>
        /// Finds the host object whose inserts include elem. It searches host objects whose
        /// bounding boxes meet elem's box in the temporary 3D view. The first match in collector
        /// order is returned with kOk. kNotFound is returned if none lists elem, and kInvalidInput
        /// if the view or the box is missing.
        /// </summary>
        public static ResultStatus findHostForElement(Element elem, ref Element host)
        {
            View view3d = null;
            BrxViewsManager.instance().getTemporary3DView(ref view3d);
            if (null == view3d)
                return ResultStatus.kInvalidInput;

            BoundingBoxXYZ bound = elem.get_BoundingBox(view3d);
            if (null == bound)
                return ResultStatus.kInvalidInput;

            Outline outline = new Outline(bound.Min, bound.Max);
            if (null == outline)
                return ResultStatus.kInvalidInput;

            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            if (null == boundingBoxIntersectsFilter)
                return ResultStatus.kInvalidInput;

            FilteredElementCollector collector = new FilteredElementCollector(BrxContext.currentContext().document());
            if (null == collector)
                return ResultStatus.kInvalidInput;

            var hostElems = collector.OfClass(typeof(HostObject)).WherePasses(boundingBoxIntersectsFilter).ToElements();
            if (null == hostElems)
                return ResultStatus.kInvalidInput;

            // Each candidate's inserts are listed, including openings, shadows, embedded walls and
            // shared embedded inserts. elem counts as hosted only when its id appears there. elem
            // itself is skipped because its own box always overlaps.
            foreach (var hostElem in hostElems)
            {
                HostObject hostObject = hostElem as HostObject;
                if (null == hostObject)
                    continue;
                if (hostElem.Id.Compare(elem.Id) == 0)
                    continue;
                ICollection<ElementId> elemIds = hostObject.FindInserts(true, true, true, true);
                if (null == elemIds)
                    continue;
                foreach (var elemId in elemIds)
                {
                    if (null == elemId)
                        continue;
                    if (elemId.Compare(elem.Id) == 0)
                    {
                        host = hostElem;
                        return ResultStatus.kOk;
                    }
                }
            }

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Returns the wall's curtain grid, or null for a null wall. Any exception from the API is
        /// swallowed and also gives null.
        /// </summary>
        public static CurtainGrid getWallCurtainGrid(Autodesk.Revit.DB.Wall wall)
        {
            CurtainGrid curtainGrid = null;

            if (null == wall)
                return null;

            try
            {
                curtainGrid = wall.CurtainGrid;
            }
            catch (Exception)
            {
            }
            return (curtainGrid);
        }

        /// <summary>
        /// Returns the grid's mullion ids, or null for a null grid or when the call throws.
        /// </summary>
        public static ICollection<ElementId> getCurtainGridMullionIds(CurtainGrid curtainGrid)
        {
            ICollection<ElementId> mullionIds = null;

            if (null == curtainGrid)
                return null;

            try
            {
                mullionIds = curtainGrid.GetMullionIds();
            }
            catch (Exception)
            {
            }

            return (mullionIds);
        }

        /// <summary>
        /// Returns the grid's panel ids, or null for a null grid or when the call throws.
        /// </summary>
        public static ICollection<ElementId> getCurtainGridPanelIds(CurtainGrid curtainGrid)
        {
            ICollection<ElementId> panelIds = null;

            if (null == curtainGrid)
                return null;

            try
            {
                panelIds = curtainGrid.GetPanelIds();
            }
            catch (Exception)
            {
            }

            return (panelIds);
        }

        /// <summary>
        /// Treats two curtain panels as equal when both their width and height parameters compare
        /// as equal under BrxUtilDb.compare. A null instance or any missing size parameter gives
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool arePanelsFamilyInstancesEqual(FamilyInstance fi1, FamilyInstance fi2)
        {
            if (null == fi1)
                return false;
            if (null == fi2)
                return false;
            Parameter fi1_width = fi1.get_Parameter(BuiltInParameter.CURTAIN_WALL_PANELS_WIDTH);
            Parameter fi1_height = fi1.get_Parameter(BuiltInParameter.CURTAIN_WALL_PANELS_HEIGHT);
            Parameter fi2_width = fi2.get_Parameter(BuiltInParameter.CURTAIN_WALL_PANELS_WIDTH);
            Parameter fi2_height = fi2.get_Parameter(BuiltInParameter.CURTAIN_WALL_PANELS_HEIGHT);
            if (null == fi1_width)
                return false;
            if (null == fi1_height)
                return false;
            if (null == fi2_width)
                return false;
            if (null == fi2_height)
                return false;
            if (BrxUtilDb.compare(fi1_width.AsDouble(), fi2_width.AsDouble()) == CompareStatus.kEquals &&
                BrxUtilDb.compare(fi1_height.AsDouble(), fi2_height.AsDouble()) == CompareStatus.kEquals)
                return true;
            return false;
        }

        /// <summary>
        /// Joins the formatted names of the array's elements with ", ". Ids whose element is null
        /// are skipped without leaving an empty slot. Example: three ids where the middle one
        /// resolves to null give "A, C". Returns an empty string when nothing resolves, and null
        /// for a null array.
        /// </summary>
        public static string convertElementIdArrayToFormatedString(BrxElementIdArray elemIdArr)
        {
            if (null == elemIdArr)
                return null;

            string formatedStr = "";

            // The formatter is disposed by the using block after the loop, so it is built once per
            // call and set to string output before any name is formatted.
            using (BrxFieldDefinitionDataElementId dataMethod = new BrxFieldDefinitionDataElementId())
            {
                dataMethod.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;

                int i = 0;
                int nSize = elemIdArr.Size;
                for (; i < nSize; ++i)
                {
                    Element currElem = elemIdArr.getElementAt(i);
                    if (null != currElem)
                    {
                        string tmpStr = dataMethod.formatName(currElem);
                        if (!string.IsNullOrEmpty(formatedStr))
                            formatedStr += ", ";
                        formatedStr += tmpStr;
                    }
                }
            }

            return formatedStr;
        }
        #endregion // Methods
    }
}
