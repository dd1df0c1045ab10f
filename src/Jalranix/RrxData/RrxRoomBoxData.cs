/*
 * Extends a grid box with the data of one Revit room: its number, its room separation curves and a
 * solid extruded from its boundary. initFromRoom fills these from the room, using the current
 * context's document. RrxBoxData.getSolidFromDistinctSolidArray calls
 * checkIntersectionWithRoomSeparationLines on the room box to cut the body it is visiting along
 * one of those curves.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxApplication;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;

namespace Jalranix.RrxData
{
    public class RrxRoomBoxData : RrxBoxData
    {
        #region Members

        protected readonly RrxElementId mElementId = new RrxElementId();
        protected readonly CurveArray mRoomSeparationLines = new CurveArray();
        protected readonly RrxSolid mRoomSolid = new RrxSolid();
        protected string msNumber;

        /// <summary>
        /// Does nothing without a document or room; the number and curves are set only when the
        /// room returns boundary segments. Only segments whose element passes
        /// RrxUtil.isRoomBoundary add their curve, so a second call appends the curves again.
        /// </summary>
        public void initFromRoom(Room room)
        {
            SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
            Document document = RrxContext.currentContext().document();
            if (document != null && room != null)
            {
                if (spatialElementBoundaryOptions != null)
                {
                    IList<IList<BoundarySegment>> boundarySegments = room.GetBoundarySegments(spatialElementBoundaryOptions);

                    if (boundarySegments != null)
                    {
                        msNumber = room.Number;
                        foreach(IList<BoundarySegment> boundarySegment in boundarySegments)
                        {
                            if (boundarySegment == null)
                                continue;
                            foreach(BoundarySegment segment in boundarySegment)
                            {
                                if (segment == null)
                                    continue;
                                Element e = document.GetElement(segment.ElementId);
                                if (e != null)
                                {
                                    if (RrxUtil.isRoomBoundary(e))
                                    {
                                        mRoomSeparationLines.Append(segment.GetCurve());
                                    }
                                }
                            }
                        }
                        // The boundary loops are extruded along Z by a vector 1000 units long.
                        XYZ extrusionDirection = XYZ.BasisZ * 1000.0;
                        mRoomSolid.extrude(room.GetBoundarySegments(new SpatialElementBoundaryOptions()), extrusionDirection, 0.0);
                    }
                }
            }
        }
        #endregion


        #region Properties
        /// <summary>
        /// Splits the box's distinct solid at index by the first room separation line of this
        /// room that cuts it (a vertical plane through the line); the two pieces go to
        /// subdividedBoxes.
        /// </summary>
        public void checkIntersectionWithRoomSeparationLines(RrxBoxData boxData, int index, List<RrxSolid> subdividedBoxes)
        {
            // Null inputs or an out-of-range index leave subdividedBoxes unchanged, which the
            // caller treats as no cut.
            if (boxData == null || subdividedBoxes == null || index < 0 || index >= boxData.DistinctSolidArray.Count)
                return;
            RrxSolid solid = boxData.DistinctSolidArray[index];
            if (solid == null)
                return;
            foreach (Curve line in mRoomSeparationLines)
            {
                // The cut plane's normal is the line direction crossed with Z, a horizontal vector
                // perpendicular to the line; for a line from (0,0,0) to (10,0,0), (10,0,0) x
                // (0,0,1) = (0,-10,0), normalized to (0,-1,0). Zero-length curves are skipped
                // because they give no direction.
                XYZ direction = line.GetEndPoint(1) - line.GetEndPoint(0);
                if (direction.IsZeroLength())
                    continue;
                RrxSolid other = null;
                if (solid.slice(line, direction.CrossProduct(XYZ.BasisZ).Normalize(), ref other) == ResultStatus.kOk
                    && other != null && RrxSolid.isValid(other))
                {
                    // The sliced body itself and the piece returned in other are both added; only
                    // the first line that yields a valid other piece is used.
                    subdividedBoxes.Add(solid);
                    subdividedBoxes.Add(other);
                    return;
                }
            }
        }

        public RrxElementId ElementId
        {
            get
            {
                return mElementId;
            }
        }
        #endregion

        /// <summary>
        /// The base releases the box solid and id arrays before the room's own solid, curve array
        /// and id are released.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                base.Dispose(true);
                mRoomSolid.Dispose();
                mRoomSeparationLines.Dispose();
                mElementId.Dispose();
            }
            else
                base.Dispose(false);
        }
    }
}
