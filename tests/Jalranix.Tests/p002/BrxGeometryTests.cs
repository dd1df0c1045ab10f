using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Xunit;

namespace Jalranix.Tests.p002
{
    public class BrxGeometryTests
    {
        static List<XYZ> corners(double x0, double y0, double x1, double y1)
        {
            return new List<XYZ> { new XYZ(x0, y0, 0), new XYZ(x1, y0, 0), new XYZ(x1, y1, 0), new XYZ(x0, y1, 0) };
        }

        static BrxGeProfile square(double x, double y, double size)
        {
            BrxGeProfile profile = new BrxGeProfile();
            profile.addRing(BrxGeRing.createFromSortedSegmentCurves(corners(x, y, x + size, y + size)));
            return profile;
        }

        // A ring built from its corners: closed, its area by the shoelace formula, which points
        // lie inside it, and the box around it.
        [Fact]
        public void RingFromCornersHasItsAreaInsideAndBox()
        {
            using (BrxGeRing ring = BrxGeRing.createFromSortedSegmentCurves(corners(0, 0, 4, 3)))
            {
                Assert.True(ring.isClosed());
                Assert.Equal(4, ring.SegmentCount);
                Assert.Equal(12.0, ring.Area, 9);
                Assert.Equal(14.0, ring.Perimeter, 9);
                Assert.True(ring.isPointInsideRing(new UV(1, 1)));
                Assert.False(ring.isPointInsideRing(new UV(5, 1)));
                BrxBoundingBoxUV box = new BrxBoundingBoxUV();
                Assert.Equal(ResultStatus.kOk, ring.getBox(box));
                Assert.Equal(4.0, box.LengthU, 9);
                Assert.Equal(3.0, box.LengthV, 9);
            }
        }

        // Two overlapping squares unite, intersect and subtract; the cut-away corner is outside the rest.
        [Fact]
        public void OverlappingProfilesUniteIntersectAndSubtract()
        {
            BrxGeProfile a = square(0, 0, 2), b = square(1, 1, 2);
            Assert.Equal(4.0, a.Area, 9);
            Assert.Equal(7.0, a.unionWith(b).Area, 9);
            Assert.Equal(1.0, a.intersectWith(b).Area, 9);
            BrxGeProfile rest = a.subtractProfile(b);
            Assert.Equal(3.0, rest.Area, 9);
            Assert.False(rest.isPointInsideContour(new UV(1.5, 1.5)));
            Assert.True(rest.isPointInsideContour(new UV(0.5, 0.5)));
        }

        // Cutting a square out of the middle leaves a ring with a hole; a point in the hole is outside.
        [Fact]
        public void ProfileWithAHoleKeepsItsInsidePointOutOfTheHole()
        {
            BrxGeProfile withHole = square(0, 0, 4).subtractProfile(square(1, 1, 2));
            Assert.Equal(2, withHole.RingCount);
            Assert.Equal(12.0, withHole.Area, 9);
            Assert.False(withHole.isPointInsideContour2(new UV(2, 2)));
            Assert.True(withHole.isPointInsideContour2(withHole.pointInsideProfile()));
        }

        // An extruded square has its volume; slicing keeps the part above, uniting adds the overlap once.
        [Fact]
        public void ExtrudedSolidSlicesAndUnites()
        {
            BrxSolid solid = new BrxSolid();
            Assert.Equal(ResultStatus.kOk, solid.extrude(corners(0, 0, 2, 2), new XYZ(0, 0, 3)));
            Assert.Equal(12.0, solid.Volume, 6);
            Assert.Equal(1.5, solid.Centroid.Z, 6);

            BrxSolid above = null;
            Assert.Equal(ResultStatus.kOk, solid.slice(Line.CreateBound(new XYZ(0, 0, 1), new XYZ(1, 0, 1)), XYZ.BasisZ, ref above));
            Assert.Equal(8.0, above.Volume, 6);

            BrxSolid other = new BrxSolid();
            other.extrude(corners(1, 0, 3, 2), new XYZ(0, 0, 3));
            Assert.Equal(18.0, solid.boolOper(other, BrxBoolOperType.kBoolOperUnite).Volume, 6);
            Assert.Equal(12.0, solid.Volume, 6);
        }

        // Two parallel planes at the same distance on either side of the origin are not equal and
        // are ordered apart; the same plane with its normal flipped is still equal.
        [Fact]
        public void ParallelPlanesOnEitherSideOfTheOriginDiffer()
        {
            using (BrxPlane above = new BrxPlane(XYZ.BasisZ, new XYZ(0, 0, 5)))
            using (BrxPlane below = new BrxPlane(XYZ.BasisZ, new XYZ(0, 0, -5)))
            using (BrxPlane flipped = new BrxPlane(-XYZ.BasisZ, new XYZ(1, 2, 5)))
            {
                Assert.False(above.IsEqualTo(below));
                Assert.True(below.CompareTo(above) < 0);
                Assert.True(above.IsEqualTo(flipped));
            }
        }
    }
}
