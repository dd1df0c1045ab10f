using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxGeometry;
using Xunit;

namespace Jalranix.Tests.p005
{
    public class DrxGeometryTests
    {
        private static DrxGeRing Rect(double x0, double y0, double x1, double y1)
        {
            return DrxGeRing.createFromSortedSegmentCurves(new List<XYZ> {
                new XYZ(x0, y0, 0), new XYZ(x1, y0, 0), new XYZ(x1, y1, 0), new XYZ(x0, y1, 0) });
        }

        // A ring built from its corners: closed, its area by the shoelace formula, and which
        // points lie inside it.
        [Fact]
        public void RingFromCornersHasItsAreaAndContainsItsInside()
        {
            using (DrxGeRing ring = Rect(0, 0, 4, 3))
            {
                Assert.True(ring.isClosed());
                Assert.Equal(4, ring.SegmentCount);
                Assert.Equal(12.0, ring.Area, 9);
                Assert.Equal(14.0, ring.Perimeter, 9);
                Assert.True(ring.isPointInsideRing(new UV(1, 1)));
                Assert.False(ring.isPointInsideRing(new UV(5, 1)));
            }
        }

        // A hole lowers the profile's area, and a point in the hole is outside the profile.
        [Fact]
        public void ProfileWithHoleSubtractsItsArea()
        {
            using (DrxGeProfile profile = new DrxGeProfile())
            {
                profile.addRing(Rect(0, 0, 10, 10));
                DrxGeRing hole = Rect(2, 2, 4, 4);
                hole.IsVoid = true;
                profile.addRing(hole);
                Assert.Equal(96.0, profile.Area, 9);
                Assert.False(profile.isPointInsideContour2(new UV(3, 3)));
                Assert.True(profile.isPointInsideContour2(new UV(6, 6)));
            }
        }

        // Two overlapping squares unite into one ring; cutting one from the other leaves the rest.
        [Fact]
        public void ProfilesUniteAndSubtract()
        {
            DrxGeProfile a = new DrxGeProfile(), b = new DrxGeProfile();
            a.addRing(Rect(0, 0, 2, 2));
            b.addRing(Rect(1, 1, 3, 3));
            DrxGeProfile union = a.unionWith(b);
            Assert.Equal(1, union.RingCount);
            Assert.Equal(7.0, union.Area, 6);
            Assert.Equal(3.0, a.subtractProfile(b).Area, 6);
            Assert.Equal(1.0, a.intersectWith(b).Area, 6);
        }
            // The plan projection of an element's faces: the loops' union as one profile, and the
        // vertical span of the faces as its height.
        [Fact]
        public void FacesProjectToTheirPlanProfileAndHeight()
        {
            List<CurveArrArray> faces = new List<CurveArrArray>();
            foreach (double z in new[] { 0.0, 3.0 })
            {
                CurveArray loop = new CurveArray();
                XYZ[] p = { new XYZ(0, 0, z), new XYZ(2, 0, z), new XYZ(2, 2, z), new XYZ(0, 2, z) };
                for (int i = 0; i < 4; i++)
                    loop.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
                CurveArrArray face = new CurveArrArray();
                face.Append(loop);
                faces.Add(face);
            }
            DrxGeProfile profile = null;
            double height = 0;
            DrxFullGeometryManager.instance().projectCurvesToProfile(faces, ref profile, ref height);
            Assert.Equal(1, profile.RingCount);
            Assert.Equal(4.0, profile.Area, 6);
            Assert.Equal(3.0, height, 9);
        }
            // A room's boundary becomes its profile: the clockwise inner loop (a column) is a hole
        // and is taken off the area.
        [Fact]
        public void RoomBoundaryProfileKeepsItsHole()
        {
            withHall(new double[] { 4, 4, 4, 6, 6, 6, 6, 4 }, room =>
            {
                using (DrxGeProfile profile = new DrxGeProfile())
                {
                    Assert.Equal(Jalranix.DrxEnums.ResultStatus.kOk, profile.addRingsFrom(room.GetBoundarySegments(new SpatialElementBoundaryOptions())));
                    Assert.Equal(2, profile.RingCount);
                    Assert.Equal(96.0, profile.Area, 6);
                    Assert.False(profile.isPointInsideContour2(new UV(5, 5)));
                }
            });
        }

        // Opens a model whose room 20 (Hall) is bounded by a 10 ft square and a second loop
        // through the given corners (x, y pairs, in order), and runs the test on the room.
        static void withHall(double[] corners, System.Action<Autodesk.Revit.DB.Architecture.Room> test)
        {
            string Seg(double x0, double y0, double x1, double y1)
            {
                return "<segment><line from=\"" + x0 + "," + y0 + ",0\" to=\"" + x1 + "," + y1 + ",0\"/></segment>";
            }
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p005_" + System.Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(path, "<model title=\"p005\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/><room id=\"20\" level=\"10\" name=\"Hall\" number=\"1\">"
                + "<loop>" + Seg(0, 0, 10, 0) + Seg(10, 0, 10, 10) + Seg(10, 10, 0, 10) + Seg(0, 10, 0, 0) + "</loop>"
                + "<loop>" + Seg(corners[0], corners[1], corners[2], corners[3]) + Seg(corners[2], corners[3], corners[4], corners[5])
                + Seg(corners[4], corners[5], corners[6], corners[7]) + Seg(corners[6], corners[7], corners[0], corners[1]) + "</loop></room></model>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new Jalranix.DrxUtils.DrxContext(document))
                    test((Autodesk.Revit.DB.Architecture.Room)document.GetElement(new ElementId(20)));
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
            // Curves of two separate squares handed over in one mixed-up array come back as two
        // closed loops.
        [Fact]
        public void CurvesAreSortedIntoTheirLoops()
        {
            CurveArray mixed = new CurveArray();
            foreach (double x in new[] { 0.0, 5.0 })
            {
                XYZ[] p = { new XYZ(x, 0, 0), new XYZ(x + 1, 0, 0), new XYZ(x + 1, 1, 0), new XYZ(x, 1, 0) };
                mixed.Append(Line.CreateBound(p[2], p[3]));
                mixed.Append(Line.CreateBound(p[0], p[1]));
                mixed.Append(Line.CreateBound(p[3], p[0]));
                mixed.Append(Line.CreateBound(p[1], p[2]));
            }
            CurveArrArray curves = new CurveArrArray();
            curves.Append(mixed);
            Assert.Equal(Jalranix.DrxEnums.ResultStatus.kOk, Jalranix.DrxUtils.DrxGeometryUtils.getCurveLoops(curves, false));
            Assert.Equal(2, curves.Size);
            foreach (CurveArray loop in curves)
            {
                Assert.Equal(4, loop.Size);
                CurveArrArray single = new CurveArrArray();
                single.Append(loop);
                Assert.Equal(1.0, DrxGeProfile.createFromCurves(single).Area, 6);
            }
        }

        // A room's boundary loops extruded into a new, empty solid: the first loop becomes the
        // solid, the next is united with it.
        [Fact]
        public void BoundaryLoopsExtrudeIntoAnEmptySolid()
        {
            withHall(new double[] { 20, 0, 22, 0, 22, 2, 20, 2 }, room =>
            {
                using (Jalranix.PrilavelGeometry.PrilavelSolid solid = new Jalranix.PrilavelGeometry.PrilavelSolid())
                {
                    Assert.Equal(Jalranix.DrxEnums.ResultStatus.kOk, solid.extrude(room.GetBoundarySegments(new SpatialElementBoundaryOptions()), new XYZ(0, 0, 3), 0.0));
                    Assert.Equal(312.0, solid.Volume, 6);
                }
            });
        }

        // A circle of two half arcs, turned 45 degrees, extruded into a cylinder: its box reaches
        // the circle, not only the start and middle of each arc.
        [Fact]
        public void CylinderBoundingBoxReachesItsCircle()
        {
            XYZ x = new XYZ(1, 1, 0).Normalize(), y = new XYZ(-1, 1, 0).Normalize();
            CurveArray circle = new CurveArray();
            circle.Append(Arc.Create(XYZ.Zero, 1.0, 0.0, System.Math.PI, x, y));
            circle.Append(Arc.Create(XYZ.Zero, 1.0, System.Math.PI, 2 * System.Math.PI, x, y));
            CurveArrArray loops = new CurveArrArray();
            loops.Append(circle);
            using (Jalranix.PrilavelGeometry.PrilavelSolid solid = new Jalranix.PrilavelGeometry.PrilavelSolid())
            {
                Assert.Equal(Jalranix.DrxEnums.ResultStatus.kOk, solid.extrude(loops, new XYZ(0, 0, 2), 0.0, true, true));
                Assert.Equal(-1.0, solid.BoundingBox.RangeX.Min, 6);
                Assert.Equal(1.0, solid.BoundingBox.RangeY.Max, 6);
            }
        }
    }
}
