using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p014
{
    public class RrxGeometryTests
    {
        [Fact]
        public void BoundingBoxUVGrowsFromTheFirstPointAndTouchingBoxesIntersect()
        {
            RrxBoundingBoxUV box = new RrxBoundingBoxUV();
            box.Include(new UV(3, -1));
            box.Include(Line.CreateBound(new XYZ(1, 2, 5), new XYZ(4, 0, 5)));
            Assert.Equal(1.0, box.Min.U, 9);
            Assert.Equal(-1.0, box.Min.V, 9);
            Assert.Equal(4.0, box.Max.U, 9);
            Assert.Equal(2.0, box.Max.V, 9);
            Assert.Equal(3.0, box.LengthU, 9);

            RrxBoundingBoxUV touching = new RrxBoundingBoxUV();
            touching.Include(4, 2);
            touching.Include(6, 5);
            RrxBoundingBoxUV apart = new RrxBoundingBoxUV();
            apart.Include(4.5, 2.5);
            apart.Include(6, 5);
            Assert.True(box.intersect(touching));
            Assert.False(box.intersect(apart));
            Assert.False(box.intersect(null));
        }

        // A half circle of radius 2 above the X axis, closed by its chord, turned a quarter turn
        // by the box's transform: the arc is turned with its chord, to the left of the Y axis.
        [Fact]
        public void ArcIsMappedThroughTheBoxTransformAsItsChordIs()
        {
            RrxBoundingBoxUV box = new RrxBoundingBoxUV();
            box.Transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, XYZ.Zero);
            box.Include(Line.CreateBound(new XYZ(-2, 0, 0), new XYZ(2, 0, 0)));
            box.Include(Arc.Create(XYZ.Zero, 2, 0, Math.PI, XYZ.BasisX, XYZ.BasisY));
            Assert.Equal(-2.0, box.Min.U, 6);
            Assert.Equal(0.0, box.Max.U, 6);
            Assert.Equal(-2.0, box.Min.V, 6);
            Assert.Equal(2.0, box.Max.V, 6);
        }

        [Fact]
        public void RangeIncludesValuesAndGivesTheOverlap()
        {
            using (RrxRange range = new RrxRange())
            {
                range.Include(4.0);
                range.Include(0.0);
                range.Include(2.0);
                Assert.Equal(0.0, range.Min);
                Assert.Equal(4.0, range.Max);
                Assert.True(range.contains(4.0));
                Assert.False(range.contains(4.5));

                using (RrxRange other = new RrxRange())
                {
                    other.Include(2.0);
                    other.Include(9.0);
                    RrxRange overlap = null;
                    Assert.True(range.intersect(other, ref overlap));
                    Assert.Equal(2.0, overlap.Min);
                    Assert.Equal(4.0, overlap.Max);
                }
                Assert.False(range.intersect(5.0, 6.0));
                Assert.True(range.intersect(4.0, 6.0));
            }
        }

        [Fact]
        public void SectionAtZCutsASlopedLineAtTheHeight()
        {
            // A line rising from 0 to 10 crosses the height 4 at 0.4 of its length: the lower piece
            // runs from its start to (4, 0, 4).
            CurveArray result = null;
            Line line = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 10));
            Assert.Equal(PlaneSectionType.kIntersect, RrxFullGeometryManager.instance().sectionCurveAtZ(line, 4, false, ref result));
            Assert.Equal(1, result.Size);
            Assert.True(result.get_Item(0).GetEndPoint(1).IsAlmostEqualTo(new XYZ(4, 0, 4)));
        }

        [Fact]
        public void BoundingBoxOfAnArcReachesItsExtremesBetweenItsEnds()
        {
            // A half circle of radius 1 from 45 to 225 degrees passes x = -1 and y = 1.
            Arc arc = Arc.Create(XYZ.Zero, 1, Math.PI / 4, Math.PI * 5 / 4, XYZ.BasisX, XYZ.BasisY);
            using (RrxBoundingBoxXYZ box = new RrxBoundingBoxXYZ())
            {
                box.add(arc);
                Assert.Equal(-1.0, box.Min.X, 6);
                Assert.Equal(1.0, box.Max.Y, 6);
            }
        }

        // Asking for the walls the room's boundary refers to finds all four walls (the room of
        // BrxUtilsTests, its south wall stopping halfway).
        [Fact]
        public void BoundaryReferencesOfTheWallTypeAreTheRoomsWalls()
        {
            Host.Open(p002.BrxUtilsTests.RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new RrxContext(doc))
                {
                    Room room = (Room)doc.GetElement(new ElementId(200));
                    RrxElementIdArray walls = new RrxElementIdArray();
                    Assert.Equal(ResultStatus.kOk, RrxGeometryUtils.getReferences(room.GetBoundarySegments(new SpatialElementBoundaryOptions()), typeof(Wall), walls));
                    Assert.Equal(4, walls.Count);
                }
            });
        }

        // The segment with no element of its own that goes on straight from the short south wall
        // counts as that wall's, beside the wall's own segment.
        [Fact]
        public void RoomSegmentsOfAWallTakeTheUnlinkedSegmentThatGoesOnFromIt()
        {
            Host.Open(p002.BrxUtilsTests.RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new RrxContext(doc))
                {
                    IList<BoundarySegment> segments = null;
                    RrxUtil.getRoomSegments(doc.GetElement(new ElementId(100)), doc.GetElement(new ElementId(200)), ref segments);
                    Assert.Equal(2, segments.Count);
                    Assert.True(segments[1].GetCurve().GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
                }
            });
        }
    }
}
