/*
 * Tests for the application lifecycle and for 2D profile geometry. The first test runs
 * RrxCommonApp startup and shutdown against a host built on a fresh Revit application. The second
 * opens a model given as markup with both applications loaded, runs a command, and only then
 * starts counting DocumentChanged events. The remaining tests build squares with the square helper
 * and check the areas of boolean operations, how a hole is handled, and how scrambled curves are
 * regrouped into closed triangle loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p014
{
    public class RrxStartupAndProfileTests
    {
        [Fact]
        public void CommonAppStartsAndShutsDownThroughTheHostPath()
        {
            RrxCommonApp app = new RrxCommonApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            // The test expects getApplication to hand back the very instance whose OnStartup ran,
            // not some other instance.
            Assert.Same(app, RrxCommonApp.getApplication());
            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
        }

        // After a Room Book command, the framework's build-number handler meets the next change
        // of the model inside DocumentChanged, where no transaction may start: the change commits
        // once, with one notification.
        [Fact]
        public void AChangeAfterARoomBookCommandIsNotifiedOnce()
        {
            Host.Open("<model title=\"p014\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/></model>", uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                string message = "";
                // The command runs before the handler is attached, so any notification the command
                // itself triggers is not counted.
                new RrxCalculationToggleQIDCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
                int notified = 0;
                uiapp.Application.DocumentChanged += (s, e) => notified++;
                using (Transaction transaction = new Transaction(document, "Rename"))
                {
                    transaction.Start();
                    // Id 20 is the level declared in the model markup, so the rename touches only
                    // that level.
                    document.GetElement(new ElementId(20)).Name = "Ground";
                    Assert.Equal(TransactionStatus.Committed, transaction.Commit());
                }
                Assert.Equal(1, notified);
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }

        /// <summary>
        /// Builds a one-ring square with its lower-left corner at (x, y) on z = 0. The corners go
        /// counterclockwise, and the start point is repeated at the end so the five points close
        /// four segments.
        /// </summary>
        static RrxGeProfile square(double x, double y, double size)
        {
            RrxGeProfile profile = new RrxGeProfile();
            profile.addRing(RrxGeRing.createFromSortedSegmentCurves(new List<XYZ> {
                new XYZ(x, y, 0), new XYZ(x + size, y, 0), new XYZ(x + size, y + size, 0), new XYZ(x, y + size, 0), new XYZ(x, y, 0) }));
            return profile;
        }

        [Fact]
        public void OverlappingProfilesUniteIntersectAndSubtract()
        {
            // a covers [0,2]×[0,2] and b covers [1,3]×[1,3]. They overlap in [1,2]×[1,2] with area
            // 1, so the union is 4 + 4 − 1 = 7 and a minus b leaves 4 − 1 = 3.
            RrxGeProfile a = square(0, 0, 2), b = square(1, 1, 2);
            Assert.Equal(4.0, a.Area, 9);
            Assert.Equal(7.0, a.unionWith(b).Area, 9);
            Assert.Equal(1.0, a.intersectWith(b).Area, 9);
            RrxGeProfile rest = a.subtractProfile(b);
            Assert.Equal(3.0, rest.Area, 9);
            // (1.5, 1.5) lies in the overlap that was cut away, while (0.5, 0.5) lies in the part
            // of a that is left.
            Assert.False(rest.isPointInsideContour(new UV(1.5, 1.5)));
            Assert.True(rest.isPointInsideContour(new UV(0.5, 0.5)));
        }

        [Fact]
        public void ProfileWithAHoleKeepsItsInsidePointOutOfTheHole()
        {
            RrxGeProfile outer = square(0, 0, 4);
            // The 2×2 square at (1, 1) lies strictly inside the 4×4 one, so the result has an
            // outer ring and a hole ring, with area 16 − 4 = 12.
            RrxGeProfile withHole = outer.subtractProfile(square(1, 1, 2));
            Assert.Equal(2, withHole.RingCount);
            Assert.Equal(12.0, withHole.Area, 9);
            // The point is expected to lie inside the outer ring but outside the hole, which
            // isPointInsideContour2 checks.
            UV inside = withHole.pointInsideProfile();
            Assert.True(withHole.isPointInsideContour2(inside));
            // getOuterContour keeps only the outer ring and drops the hole.
            Assert.Equal(1, withHole.getOuterContour().RingCount);
        }

        [Fact]
        public void LooseCurvesAreRegroupedIntoLoops()
        {
            // Each array holds the three edges of one triangle. In the first, the edges are out of
            // order: the second edge starts at (1,1), not where the first one ends. In the second
            // array the edges already chain end to start.
            CurveArray first = new CurveArray(), second = new CurveArray();
            first.Append(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)));
            second.Append(Line.CreateBound(new XYZ(5, 5, 0), new XYZ(6, 5, 0)));
            first.Append(Line.CreateBound(new XYZ(1, 1, 0), new XYZ(0, 0, 0)));
            second.Append(Line.CreateBound(new XYZ(6, 5, 0), new XYZ(5, 6, 0)));
            first.Append(Line.CreateBound(new XYZ(1, 0, 0), new XYZ(1, 1, 0)));
            second.Append(Line.CreateBound(new XYZ(5, 6, 0), new XYZ(5, 5, 0)));
            CurveArrArray curves = new CurveArrArray();
            curves.Append(first);
            curves.Append(second);
            // After regrouping, the test expects the same two loops of three curves each.
            Assert.Equal(Jalranix.RrxEnums.ResultStatus.kOk, RrxGeometryUtils.getCurveLoops(curves, true));
            Assert.Equal(2, curves.Size);
            Assert.Equal(3, curves[0].Size);
            Assert.Equal(3, curves[1].Size);
            RrxGeProfile profile = RrxGeProfile.createFromCurves(curves);
            Assert.Equal(2, profile.RingCount);
            Assert.True(profile[0].isClosed() && profile[1].isClosed());
            // Each triangle has two legs of length 1, so its area is 0.5. Abs keeps the sign of
            // the ring area out of the check.
            Assert.Equal(0.5, System.Math.Abs(profile[0].Area), 9);
            Assert.Equal(0.5, System.Math.Abs(profile[1].Area), 9);
        }
    }
}
