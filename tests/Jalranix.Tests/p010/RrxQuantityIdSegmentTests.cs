/*
 * Checks the kind, end and midpoint that a curve core keeps for a half-circle arc and for a
 * two-point line.
 */
using Autodesk.Revit.DB;
using Jalranix.RrxGeometry;
using Xunit;

namespace Jalranix.Tests.p010
{
    public class RrxQuantityIdSegmentTests
    {
        [Fact]
        public void OwningSegmentKeepsKindEndsAndThePointHalfwayAlongTheCurve()
        {
            // The arc runs from (1,0,0) to (-1,0,0) through (0,1,0), so its halfway point is
            // (0,1,0), where the chord's would be the origin.
            Arc arc = Arc.Create(new XYZ(1, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0));
            RrxCurveCore segment = new RrxCurveCore(arc);
            Assert.Equal(RrxCurveType.kArc, segment.type);
            Assert.True(segment.midPoint.IsAlmostEqualTo(new XYZ(0, 1, 0), 1e-9));
            Assert.True(segment.endPoint.IsAlmostEqualTo(new XYZ(-1, 0, 0), 1e-9));

            RrxCurveCore wall = new RrxCurveCore(new XYZ(0, 0, 0), new XYZ(4, 2, 0));
            Assert.Equal(RrxCurveType.kLine, wall.type);
            Assert.True(wall.midPoint.IsAlmostEqualTo(new XYZ(2, 1, 0), 1e-9));
        }
    }
}
