/*
 * Tests the utility layer: the CSV filer's row and column handling, the numeric range, boundary
 * helpers on a small room model, the left or right location of a vector, and placing a family
 * instance. RoomModel is the XML model that these tests and the data holder tests open through
 * Host.Open. Its south side is a short wall plus a segment with no element of its own. Model tests
 * wrap their calls in a BrxContext for the open document.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p002
{
    public class BrxUtilsTests
    {
        [Fact]
        public void CsvFilerWritesRowsInRowOrderAndRemovesColumns()
        {
            // The thread culture is set to invariant for the test and restored in finally, so the
            // written text does not depend on the machine's culture.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (var csv = new BrxCsvFiler())
                {
                    // Cells are inserted out of order, row 1 before row 0, and row 0 gets column 2
                    // with column 1 left empty.
                    csv.insertStr(1, 0, "b");
                    csv.insertStr(0, 0, "a");
                    csv.insertStr(0, 2, "c");
                    // Removing column 1 takes out the empty middle column, so c moves next to a.
                    Assert.Equal(ResultStatus.kOk, csv.removeColumn(1));
                    csv.writeToStringBuilder();
                    string[] lines = csv.StringBuilderContent.ToString().Split('\n');
                    // Row 0 comes first although it was inserted after row 1; StartsWith is used
                    // because the text after the cells is not checked.
                    Assert.StartsWith("a,c, ,", lines[0]);
                    Assert.StartsWith("b, ,", lines[1]);
                    Assert.Equal(2, csv.RowCount);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void RangeGrowsIntersectsAndScalesAboutItsMiddle()
        {
            var range = new BrxRange();
            // Values go in out of order; Min and Max end at the smallest and largest, 0 and 10.
            range.add(10.0);
            range.add(0.0);
            range.add(5.0);
            Assert.Equal(0.0, range.Min);
            Assert.Equal(10.0, range.Max);
            // contains includes the end point 10 but not 10.5.
            Assert.True(range.contains(10.0));
            Assert.False(range.contains(10.5));

            var other = new BrxRange();
            other.add(5.0);
            other.add(20.0);
            BrxRange overlap = null;
            // [0,10] and [5,20] overlap in [5,10], which is returned through ref.
            Assert.True(range.intersect(other, ref overlap));
            Assert.Equal(5.0, overlap.Min);
            Assert.Equal(10.0, overlap.Max);

            // Scaling by 2 about the middle, 5, doubles the half-width from 5 to 10, giving
            // [-5,15].
            range.scale(2.0);
            Assert.Equal(-5.0, range.Min);
            Assert.Equal(15.0, range.Max);
        }

        // A room of four walls whose south wall stops halfway, the rest of that side a segment
        // with no element of its own.
        internal const string RoomModel = "<model title=\"p002\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\"/></wallType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"5,0,0\"/></wall>"
            + "<wall id=\"101\" type=\"30\" level=\"20\" height=\"10\"><line from=\"10,0,0\" to=\"10,10,0\"/></wall>"
            + "<wall id=\"102\" type=\"30\" level=\"20\" height=\"10\"><line from=\"10,10,0\" to=\"0,10,0\"/></wall>"
            + "<wall id=\"103\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,10,0\" to=\"0,0,0\"/></wall>"
            + "<room id=\"200\" name=\"Office\" number=\"1\" level=\"20\"><loop>"
            + "<segment element=\"100\"><line from=\"0,0,0\" to=\"5,0,0\"/></segment><segment><line from=\"5,0,0\" to=\"10,0,0\"/></segment>"
            + "<segment element=\"101\"><line from=\"10,0,0\" to=\"10,10,0\"/></segment><segment element=\"102\"><line from=\"10,10,0\" to=\"0,10,0\"/></segment>"
            + "<segment element=\"103\"><line from=\"0,10,0\" to=\"0,0,0\"/></segment></loop></room></model>";

        // Asking for the walls the room's boundary refers to finds all four walls.
        [Fact]
        public void BoundaryReferencesOfTheWallTypeAreTheRoomsWalls()
        {
            Host.Open(RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new BrxContext(doc))
                {
                    Room room = (Room)doc.GetElement(new ElementId(200));
                    BrxElementIdArray walls = new BrxElementIdArray();
                    // Segments come from the helper's boundary options, and Wall references go
                    // into walls; the segment with no element adds none, leaving four.
                    Assert.Equal(ResultStatus.kOk, BrxGeometryUtils.getReferences(room.GetBoundarySegments(BrxGeometryUtils.getSpatialElementBoundaryOptions()), typeof(Wall), walls));
                    Assert.Equal(4, walls.Count);
                }
            });
        }

        // The segment with no element of its own that goes on straight from the short south wall
        // counts as that wall's, beside the wall's own segment.
        [Fact]
        public void RoomSegmentsOfAWallTakeTheUnlinkedSegmentThatGoesOnFromIt()
        {
            Host.Open(RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new BrxContext(doc))
                {
                    IList<BoundarySegment> segments = null;
                    BrxUtil.getRoomSegments(doc.GetElement(new ElementId(100)), doc.GetElement(new ElementId(200)), ref segments);
                    // The two are wall 100's own segment and the unlinked segment after it, whose
                    // end is checked at (10,0,0).
                    Assert.Equal(2, segments.Count);
                    Assert.True(segments[1].GetCurve().GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
                }
            });
        }

        // In plan, +Y lies to the left of a +X axis and -Y to its right.
        [Fact]
        public void LocationOfAVectorCounterclockwiseOfTheAxisIsLeft()
        {
            // The first argument is the vector tested and the second the axis.
            Assert.Equal(Jalranix.BrxEnums.Location.kLeft, BrxUtil.getLocation(new XYZ(0, 1, 0), new XYZ(1, 0, 0)));
            Assert.Equal(Jalranix.BrxEnums.Location.kRight, BrxUtil.getLocation(new XYZ(0, -1, 0), new XYZ(1, 0, 0)));
        }

        // Placing an instance of a type that is not in the document throws inside; that is an
        // error, with no instance, not success.
        [Fact]
        public void PlacingAFamilyInstanceThatFailsReportsAnError()
        {
            // A new project document is made with null as its template.
            Document doc = new Autodesk.Revit.ApplicationServices.Application().NewProjectDocument(null);
            using (new BrxContext(doc))
            {
                FamilyInstance instance = null;
                // A bare new FamilySymbol is not in this document; the failure comes back as
                // kError, and instance stays null.
                Assert.Equal(ResultStatus.kError, BrxUtil.createFamilyInstance(XYZ.Zero, new FamilySymbol(), Level.Create(doc, 0), Autodesk.Revit.DB.Structure.StructuralType.NonStructural, ref instance));
                Assert.Null(instance);
            }
        }
    }
}
