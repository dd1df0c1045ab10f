using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Contains Lanvatro classification functions
    /// </summary>
    public partial class BrxUtil : BrxUtilDb
    {
        /// <summary>
        /// Creates a set of element types from the given set of element IDs
        /// </summary>
        /// <param name="elementIds"> A given set of element IDs</param>
        /// <param name="elementTypeIds">Out parameter - a set of element types</param>
        public static ResultStatus getElementTypes(BrxElementIdArray elementIds, BrxElementIdArray elementTypeIds)
        {
            if (elementIds == null)
            {
                return ResultStatus.kError;
            }
            if (elementTypeIds == null)
            {
                return ResultStatus.kError;
            }
            // Indices are walked from the last to the first, so type ids are added in reverse
            // order. Duplicate type ids are added again, once for each element.
            for (int i = elementIds.Size - 1; i >= 0; --i)
            {
                Element el = elementIds.getElementAt(i);
                if (el != null)
                {
                    ElementId et = el.GetTypeId();
                    if (et != null)
                    {
                        // Results are appended, so any ids already in elementTypeIds are kept.
                        elementTypeIds.add(et);
                    }
                }
            }
            return ResultStatus.kOk;
        }
        public static void dbgShowElementParameters(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null || elem.Parameters == null)
            {
                return;
            }
            string outstr = string.Empty;

            foreach (Parameter param in elem.Parameters)
            {
                if (param == null)
                {
                    continue;
                }

                // Each line shows the name, then the built-in parameter when there is one, then
                // the storage type, then the value, separated by " | ".
                outstr += param.Definition.Name + " | ";

                if (param.Definition is Autodesk.Revit.DB.InternalDefinition)
                {
                    var paramdef = ((Autodesk.Revit.DB.InternalDefinition)param.Definition).BuiltInParameter;
                    outstr += paramdef.ToString() + " | ";
                }
                outstr += param.StorageType.ToString() + " | ";
                switch (param.StorageType)
                {
                    case Autodesk.Revit.DB.StorageType.Integer:
                        {
                            outstr += param.AsInteger();
                        }
                        break;

                    case Autodesk.Revit.DB.StorageType.Double:
                        {
                            outstr += param.AsDouble();
                        }
                        break;

                    case Autodesk.Revit.DB.StorageType.String:
                        {
                            outstr += param.AsString();
                        }
                        break;

                    case Autodesk.Revit.DB.StorageType.ElementId:
                        {
                            ElementId extElId = param.AsElementId();
                            if (extElId != null)
                            {
                                outstr += extElId.IntegerValue;
                                // For an id value, the referenced element's name is appended when
                                // it can be resolved.
                                Autodesk.Revit.DB.Element elemExt = BrxElementId.getElement(extElId);
                                if (elemExt != null)
                                {
                                    outstr += " | " + elemExt.Name;
                                }
                            }
                        }
                        break;

                    default:
                        {
                        }
                        break;
                }
                outstr += Environment.NewLine;
            }
            // Shows every parameter in one blocking message box.
            System.Windows.Forms.MessageBox.Show(outstr);
        }
        /// <summary>
        /// Indicate (true / false) that the wall replacement, created from demolished cur
        /// </summary>
        /// <param name="elem">element</param>
        /// <returns>boolean result</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isWallReplacementOfDemolishedFilling(Autodesk.Revit.DB.Element elem)
        {
            var wall = elem as Autodesk.Revit.DB.Wall;
            if (wall == null)
            {
                return false;
            }

            bool id_hostid = false,
                 id_createphaseid = false,
                 id_refhphaseid = false,
                 id_issameasbase = false,
                 id_isinscheduletable = false;

            if (wall.Parameters == null)
            {
                return false;
            }

            ParameterSetIterator paramIter = wall.Parameters.ForwardIterator();
            if (paramIter==null)
            {
                return false;
            }               

            paramIter.Reset();
            if (paramIter.MoveNext())
            {
                do
                {
                    var element = paramIter.Current as Parameter;
                    if (element!=null)
                    {
                        if (element.Definition!=null)
                        {
                            if (element.Definition is Autodesk.Revit.DB.InternalDefinition)
                            {
                                var elementApi = (Autodesk.Revit.DB.InternalDefinition)element.Definition;
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_BASE_CONSTRAINT)
                                {
                                    id_hostid = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_HEIGHT_TYPE)
                                {
                                    id_createphaseid = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_KEY_REF_PARAM)
                                {
                                    id_refhphaseid = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_TOP_OFFSET)
                                {
                                    id_issameasbase = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_ATTR_ROOM_BOUNDING)
                                {
                                    id_isinscheduletable = true;
                                }
                            }                            
                        }
                    }
                } while (paramIter.MoveNext());

                // If any one of the five built-in parameters is present, the result is false.
                if (id_hostid || id_createphaseid || id_refhphaseid || id_issameasbase || id_isinscheduletable)
                {
                    return false;
                }
            }
            // Also reached when the wall has no parameters to iterate.
            return true;
        }
        /// <summary>
        /// Indicate (true / false) that the wall replacement inside stacked wall
        /// </summary>
        /// <param name="elem">element</param>
        /// <returns>boolean result</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isWallInsideStackedWall(Autodesk.Revit.DB.Element elem)
        {
            var wall = elem as Autodesk.Revit.DB.Wall;
            if (wall == null)
            {
                return false;
            }

            bool id_stackedwallid=false,
                 id_stackeddouwallid=false,
                 id_stackedlevelwallid = false,
                 id_istacked = false,
                 id_isinscheduletable = false;

            if (wall.Parameters == null)
            {
                return false;
            }

            ParameterSetIterator paramIter = wall.Parameters.ForwardIterator();
            if (paramIter == null)
            {
                return false;
            }

            paramIter.Reset();
            if (paramIter.MoveNext())
            {
                do
                {
                    var element = paramIter.Current as Parameter;
                    if (element != null)
                    {
                        if (element.Definition != null)
                        {
                            if (element.Definition is Autodesk.Revit.DB.InternalDefinition)
                            {
                                var elementApi = (Autodesk.Revit.DB.InternalDefinition)element.Definition;
                                
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_BASE_CONSTRAINT)
                                {
                                    id_stackedwallid = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_HEIGHT_TYPE)
                                {
                                    id_stackeddouwallid = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_KEY_REF_PARAM)
                                {
                                    id_stackedlevelwallid = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_TOP_OFFSET)
                                {
                                    id_istacked = true;
                                }
                                if (elementApi.BuiltInParameter == BuiltInParameter.WALL_ATTR_ROOM_BOUNDING)
                                {
                                    id_isinscheduletable = true;
                                }
                            }
                        }
                    }
                } while (paramIter.MoveNext());

                // All of these must hold together: three parameters present and two absent.
                if (id_stackedwallid && id_stackeddouwallid && !id_stackedlevelwallid && !id_istacked && id_isinscheduletable)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Get height of a given room
        /// </summary>
        /// <param name="room">A given room</param>
        /// <returns> the height in internal measurement units</returns>
        public static double getRoomHeight(Room room)
        {
            double roomHeightUpperOffset = 0.0;
            if (room == null)
            {
                return 0;
            }

            if (room.UpperLimit != null)
            {
                // A room that has an upper limit but no level gives 0 instead of a partial height.
                if (room.Level == null)
                {
                    return 0;
                }

                // With an upper limit level, the height adds the difference between the two level
                // elevations. Example: base level at 0, upper level at 10, LimitOffset 2 and
                // BaseOffset 1 give 2 - 1 + 10 = 11.
                roomHeightUpperOffset = room.UpperLimit.Elevation - room.Level.Elevation;
            }

            // Without an upper limit, the height is only LimitOffset minus BaseOffset.
            return room.LimitOffset - room.BaseOffset + roomHeightUpperOffset;
        }
        /// <summary>
        /// Get room segments that match given element
        /// </summary>
        /// <param name="element">A given element</param>
        /// <param name="room">The host room</param>
        /// <param name="boundaryArray">A list of element segments</param>
        /// <returns>Status result</returns>
        public static ResultStatus getRoomSegments(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Element room, ref IList<Autodesk.Revit.DB.BoundarySegment> boundaryArray)
        {
            ResultStatus status;
            Autodesk.Revit.DB.Element matchElement = null;

            if(room == null)
            {
                return ResultStatus.kError;
            }
            if (element == null)
            {
                return ResultStatus.kError;
            }
            Room roomBrx = room as Room;
            if (roomBrx == null)
            {
                return ResultStatus.kError;
            }

            // Matching segments are appended, so a list passed in keeps its earlier entries.
            if (boundaryArray == null)
            {
                boundaryArray = new List<Autodesk.Revit.DB.BoundarySegment>();
            }

            status = ResultStatus.kOk;
            matchElement = null;
            SpatialElementBoundaryOptions options = Jalranix.BrxUtils.BrxGeometryUtils.getSpatialElementBoundaryOptions();
            if (options == null)
            {
                return ResultStatus.kError;
            }
            foreach (IList<BoundarySegment> boundary in roomBrx.GetBoundarySegments(options))
            {
                // A null loop ends the whole search at once; segments already added to
                // boundaryArray stay there.
                if (boundary == null)
                {
                    return ResultStatus.kError;
                }
                foreach (BoundarySegment segment in boundary)
                {
                    if (segment == null)
                    {
                        continue;
                    }
                    // The status is reset for every segment, so the value returned reflects the
                    // last segment processed, not the worst one.
                    status = ResultStatus.kOk;
                    // An element found directly by the segment's ElementId is used first; only
                    // segments with no element go through the neighbour search.
                    matchElement = BrxContext.currentContext().document().GetElement(segment.ElementId);
                    if (matchElement == null)
                    {
                        // The neighbour search reports a wall it found with kFound, or with
                        // kNotImplementedYet when only the forward pass found one, never with kOk,
                        // so the segment is skipped only when no wall came back.
                        status = getBoundarySegmentElement(segment, boundary, ref matchElement);
                        if (matchElement == null)
                        {
                            continue;
                        }
                    }
                    // Elements are matched by UniqueId rather than by reference.
                    if (matchElement.UniqueId.Equals(element.UniqueId))
                    {
                        boundaryArray.Add(segment);
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// Get elements from room boundary
        /// </summary>
        /// <param name="room">The host room</param>
        /// <param name="elemIdArray">A set of segments</param>
        /// <returns>Status result</returns>
        public static ResultStatus getRoomBoundaryElements(Autodesk.Revit.DB.Element room, BrxElementIdArray elemIdArray)
        {
            Room roomBrx = room as Room;
            Autodesk.Revit.DB.Element segmentElement = null;
            Autodesk.Revit.DB.SpatialElementBoundaryOptions options = Jalranix.BrxUtils.BrxGeometryUtils.getSpatialElementBoundaryOptions();
            Autodesk.Revit.DB.Document brxDwgPtr = BrxContext.currentContext().document();

            if (brxDwgPtr == null)
            {
                return ResultStatus.kError;
            }

            if (elemIdArray == null)
            {
                return ResultStatus.kError;
            }

            if (roomBrx == null)
            {
                return ResultStatus.kError;
            }

            if (options == null)
            {
                return ResultStatus.kError;
            }
            
            var boundarySegments = roomBrx.GetBoundarySegments(options);
            foreach (var boundary in boundarySegments)
            {
                // Unlike getRoomSegments, a null loop is skipped here and does not end the search.
                if (boundary == null)
                {
                    continue;
                }
                // Every segment adds one entry, so an element bounding the room along several
                // segments is added more than once.
                foreach (var segment in boundary)
                {
                    if (segment == null)
                    {
                        continue;
                    }
                    var segmentElementId = brxDwgPtr.GetElement(segment.ElementId);
                    if (segmentElementId != null)
                    {
                        // When the cache maps a boundary element to a stacked wall, that stacked
                        // wall is added in place of the element itself.
                        if (BrxCacheManager.instance().getWallStackedWall(segmentElementId, ref segmentElement) == ResultStatus.kOk && segmentElement != null)
                        {
                            elemIdArray.add(segmentElement);
                        }
                        else
                        {
                            elemIdArray.add(segmentElementId);
                        }    
                    }
                }
            }
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Get matching segment element
        /// </summary>
        /// <param name="segment">The given segment</param>
        /// <param name="boundary">Array of boundary segments</param>
        /// <param name="segmentElement">The given element</param>
        /// <returns>Status result</returns>
        public static ResultStatus getBoundarySegmentElement(Autodesk.Revit.DB.BoundarySegment segment, IList<Autodesk.Revit.DB.BoundarySegment> boundary, ref Autodesk.Revit.DB.Element segmentElement)
        {
            int i;
            int pos;
            Autodesk.Revit.DB.BoundarySegment segNext;
            Autodesk.Revit.DB.BoundarySegment pSeg;
            int boundarySize;
            int bi;
            int rightWallBi;
            Autodesk.Revit.DB.Element pel;
            int j;
            Autodesk.Revit.DB.Document brxDwgPtr = BrxContext.currentContext().document();

            if (brxDwgPtr == null)
            {
                return ResultStatus.kError;
            }
            if (segment == null)
            {
                return ResultStatus.kError;
            }
            // segmentElement is always overwritten here, so a value passed in by the caller never
            // survives.
            var segmentElementTmp = BrxContext.currentContext().document().GetElement(segment.ElementId);
            segmentElement = segmentElementTmp;
            if (segmentElementTmp == null)
            {
                if (segment.GetCurve() == null)
                {
                    return ResultStatus.kError;
                }

                if (boundary == null)
                {
                    return ResultStatus.kError;
                }
                var initCrv = segment.GetCurve();
                // Unbound curves have no endpoints from which to build the chord used below.
                if (!initCrv.IsBound)
                {
                    return ResultStatus.kNotImplementedYet;
                }
                // The chord from start to end gives the segment's direction for the angle test.
                var initVec = initCrv.GetEndPoint(1) - initCrv.GetEndPoint(0);
                pSeg = null;
                // Find where the segment sits in its loop by matching curves; if nothing matches,
                // pos ends at boundarySize and the search below is skipped.
                for (pos = 0, boundarySize = boundary.Count; pos < boundarySize; ++pos)
                {
                    pSeg = boundary[pos];
                    if (pSeg != null && compare(pSeg.GetCurve(), segment.GetCurve()) == CompareStatus.kEquals)
                        break;
                }
                if (pSeg != null && pos != boundarySize)
                {
                    rightWallBi = 0;
                    // Two passes around the loop from the matched position: i = 1 walks forward,
                    // then i = -1 walks backward. Both wrap at the ends, so in a loop of 5
                    // starting at pos 4 the forward pass visits 0, 1, 2, 3.
                    for (i = 1; i > -2; i-=2)
                    {
                        // The neighbour index wraps instead of leaving the list: pos + 1 ==
                        // boundarySize becomes 0, and pos - 1 == -1 becomes the last index.
                        bi = i + pos;
                        if (bi == boundarySize)
                        {
                            bi = 0;
                        }
                        else if (bi == -1)
                        {
                            bi = boundarySize - 1;
                        }
                        // j counts the steps taken from pos, so the forward and backward
                        // candidates can be compared by distance.
                        j = 0;
                        // A loop of one segment has no neighbour to search, because bi wraps back
                        // onto pos.
                        if(bi != pos)
                        {
                            do
                            {
                                segNext = boundary[bi];
                                pel = brxDwgPtr.GetElement(segNext.ElementId);
                                if (segNext != null && pel != null)
                                {
                                    // Only the exact Wall type with a bound curve is considered;
                                    // other elements and unbound curves are passed over and the
                                    // walk goes on.
                                    if (pel.GetType() == typeof(Autodesk.Revit.DB.Wall) && segNext.GetCurve().IsBound)
                                    {
                                        Autodesk.Revit.DB.Curve nextCrv;
                                        nextCrv = segNext.GetCurve();
                                        if (nextCrv != null)
                                        {
                                            Transform trans;
                                            // The tangent at the start of the neighbour's curve is
                                            // compared with the chord of the unlinked segment.
                                            trans = nextCrv.ComputeDerivatives(0, true);
                                            if (trans != null)
                                            {
                                                var pVec2 = trans.BasisX;
                                                // The plane normal flips with the direction of the
                                                // walk, so the angle is measured with the same
                                                // handedness on both sides of the segment.
                                                var dAngle = initVec.AngleOnPlaneTo(pVec2, -i * Autodesk.Revit.DB.XYZ.BasisZ);
                                                // A wall is accepted only when the angle to it is
                                                // below PI.
                                                if ((int)compare(dAngle, Math.PI) == -1)
                                                {
                                                    // A forward match is only recorded together with its
                                                    // distance; the backward pass still runs and may
                                                    // replace it.
                                                    if (i == 1)
                                                    {
                                                        segmentElement = brxDwgPtr.GetElement(segNext.ElementId);
                                                        rightWallBi = j;
                                                    }
                                                    else
                                                    {
                                                        // On a backward match the nearer wall wins. The
                                                        // forward wall is kept only when it is strictly
                                                        // nearer; on a tie the backward wall is taken. The
                                                        // method then reports eFound rather than eOk.
                                                        if (segmentElement == null || rightWallBi > j)
                                                        {
                                                            segmentElement = brxDwgPtr.GetElement(segNext.ElementId);
                                                        }
                                                        return ResultStatus.kFound;
                                                    }

                                                }
                                                // Each pass stops at the first wall with a bound
                                                // curve, whether or not its angle qualified, so
                                                // walls farther away are never tried.
                                                break;
                                            }
                                        }
                                    }

                                }
                                // Step in the direction of the pass, with the same wrap-around as
                                // the first neighbour.
                                bi += i;
                                if (bi == boundarySize)
                                {
                                    bi = 0;
                                }
                                else if (bi == -1)
                                {
                                    bi = boundarySize - 1;
                                }
                                j += 1;
                            }
                            while (bi != pos); // pseg is circle detect
                        }
                    }
                    // Reached when the backward pass found no qualifying wall, even if the forward
                    // pass already set segmentElement.
                    return ResultStatus.kNotImplementedYet;
                }
                // No segment in the loop matched the given segment's curve.
                return ResultStatus.kNotImplementedYet;
            }
            // The segment already names an element, so it is returned as is in segmentElement.
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Check to see if element is a stair element
        /// </summary>
        /// <param name="elementToCheck"> A given element</param>
        /// <returns>The result for success in identifying as stair element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementStair(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null )
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000120)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a stair run element
        /// </summary>
        /// <param name="elementToCheck"> A given element</param>
        /// <returns>The result for success in identifying as stair run element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementStairRun(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null)
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000919)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a stair landing element
        /// </summary>
        /// <param name="elementToCheck"> A given element</param>
        /// <returns>The result for success in identifying as stair landing element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementStairLanding(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null)
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000920)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a stair support element
        /// </summary>
        /// <param name="elementToCheck"> A given element</param>
        /// <returns>The result for success in identifying as stair support element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementStairSupport(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null)
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000952)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a stair stringer carriage element
        /// </summary>
        /// <param name="elementToCheck"> A given element </param>
        /// <returns>The result for success in identifying as stair stringer carriage element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementStairStringerCarriage(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null)
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000123)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a ramp element
        /// </summary>
        /// <param name="elementToCheck"> A given element</param>
        /// <returns>The result for success in identifying as ramp element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementRamp(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null)
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000180)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a railing support element
        /// </summary>
        /// <param name="elementToCheck"> A given element</param>
        /// <returns>The result for success in identifying as railing support element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementRailingSupport(Autodesk.Revit.DB.Element elementToCheck)
        {
            if (elementToCheck != null)
            {
                if (elementToCheck.Category != null)
                {
                    if (elementToCheck.Category.Id.IntegerValue == -2000948)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a beam element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as beam element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementBeam(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }
            if (elem.Category.Id.IntegerValue != -2001320 && elem.Category.Id.IntegerValue != -2001327)
            {
                return false;
            }
            var familyInst = elem as FamilyInstance;
            if (familyInst == null)
            {
                return false;
            }
            // Beam and brace both share this category test and differ only in StructuralType.
            return (familyInst.StructuralType == StructuralType.Beam) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a brace element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as brace element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementBrace(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }
            if (elem.Category.Id.IntegerValue != -2001320 && elem.Category.Id.IntegerValue != -2001327)
            {
                return false;
            }
            var familyInst = elem as FamilyInstance;
            if (familyInst == null)
            {
                return false;
            }

            return (familyInst.StructuralType == StructuralType.Brace) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a curtain wall with embeded wall element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as curtain wall with embeded wall element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementEmbededCurtainWall(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }
            if (elem.Category.Id.IntegerValue != -2000011)
            {
                return false;
            }

            // Only elements in the wall category are checked, unlike isElementCurtainWall, which
            // looks only at the type.
            var typeelem = BrxElementId.getElement(elem.GetTypeId()) as Autodesk.Revit.DB.WallType;
            if (typeelem != null)
            {
                if (typeelem.Kind == WallKind.Curtain)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a curtain wall element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as curtain wall element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementCurtainWall(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            var typeelem = getElementType(elem) as Autodesk.Revit.DB.WallType;
            if (typeelem != null && typeelem.Kind == WallKind.Curtain)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a glazing roof type element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as glazing roof type element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementGlazingRoof(Autodesk.Revit.DB.Element elem)
        {
            // Exact RoofBase or any subclass of it. Only footprint and extrusion roofs can pass,
            // and only when they expose curtain grids.
            if (elem.GetType() == typeof(Autodesk.Revit.DB.RoofBase) ||
                 elem.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.RoofBase)))
            {
                var roofelem = elem as FootPrintRoof;
                if (roofelem != null && roofelem.CurtainGrids != null)
                {
                    return true;
                }
                var extrRoofelem = elem as ExtrusionRoof;
                if (extrRoofelem != null && extrRoofelem.CurtainGrids != null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a stacked wall element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as stacked wall element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementStackedWall(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            var typeelem = BrxElementId.getElement(elem.GetTypeId()) as Autodesk.Revit.DB.WallType;
            if (typeelem != null)
            {
                if (typeelem.Kind == WallKind.Stacked)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a arc wall element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as arc wall element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementArcWall(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            var locationCurve = elem.Location as Autodesk.Revit.DB.LocationCurve;
            if (locationCurve == null)
            {
                return false;
            }
            var crv = locationCurve.Curve;
            if (crv == null)
            {
                return false;
            }

            // Any curve that is not a Line counts, so arcs, splines and ellipses all return true.
            return (crv.GetType() != typeof(Autodesk.Revit.DB.Line)) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a Generic Model Opening element (mullion shapes)
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as Generic Model Opening element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isGenericModelOpening(Autodesk.Revit.DB.Element elem)
        {
            var fi = elem as FamilyInstance;
            // Matches the category itself or any subcategory whose parent has the same id.
            if (fi != null && fi.Category != null && 
                (fi.Category.Id.IntegerValue == -2000151 || (fi.Category.Parent != null && fi.Category.Parent.Id.IntegerValue == -2000151)))
            {                
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a reveal element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as reveal element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isElementReveal(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }

            return (elem.Category.Id.IntegerValue == -2000182) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a wall element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as wall element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isWall(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }

            if (elem.Category.Id.IntegerValue == -2000011 || elem.Category.Id.IntegerValue == -2003500)
            {
                return true;
            }
            else if(elem.Category.Id.IntegerValue == -2000321 && elem.GetType() != typeof(Autodesk.Revit.DB.CurtainGridLine))
            {
                return true;
            }
            else if (elem.Category.Id.IntegerValue == -2000170 && elem.GetType() == typeof(Autodesk.Revit.DB.Wall))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a floor element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as floor element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isFloor(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }

            return (elem.Category.Id.IntegerValue == -2000032) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a structural foundation element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as structural foundation element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isStructuralFoundation(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }

            return (elem.Category.Id.IntegerValue == -2001300) ? true : false;
        }    
        /// <summary>
        /// Check to see if element is a isolated foundation element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as Isolated foundation element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isIsolatedFoundation(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }
            // Exact type match, so subclasses of FamilyInstance do not count.
            if (elem.Category.Id.IntegerValue == -2001300 && elem.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a wall foundation element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as wall foundation element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isWallFoundation(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }
            if (elem.Category.Id.IntegerValue == -2001300 && elem.GetType() == typeof(Autodesk.Revit.DB.WallFoundation))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check to see if element is a ceiling element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as ceiling element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isCeiling(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }

            return (elem.Category.Id.IntegerValue == -2000038) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a basic ceiling element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as basic ceiling element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isBasicCeiling(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }
            // Basic ceilings are a subset of isCeiling.
            if (isCeiling(elem) == false)
            {
                return false;
            }
            var elemId = elem.GetTypeId();
            if (elemId == null)
            {
                return false;
            }
            var ceilingType = elem.Document.GetElement(elemId) as Autodesk.Revit.DB.CeilingType;
            if (ceilingType == null)
            {
                return false;
            }

            // A ceiling type with no compound structure counts as basic.
            return (ceilingType.GetCompoundStructure() == null ) ? true : false;
        }
        /// <summary>
        /// Check to see if element is a roof element
        /// </summary>
        /// <param name="elem"> A given element</param>
        /// <returns>The result for success in identifying as roof element or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isRoof(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }
            if (elem.Category == null)
            {
                return false;
            }

            return (elem.Category.Id.IntegerValue == -2000035) ? true : false;
        }
    }
}
