/*
 * Checks extruded geometry built from square outlines: RrxSolid volume, centroid, slicing and
 * union, then RrxBody interference classes and minimum distance. The last two cases open the
 * shared room model through Host.Open and work inside an RrxContext on that document, reading the
 * room with id 200 and the wall with id 100.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p014
{
    public class RrxSolidBodyTests
    {
        /// <summary>
        /// Gives the four corners of a size by size square at z = 0, counterclockwise seen from
        /// above, starting at (x, y); every extrude here takes its outline from it.
        /// </summary>
        static List<XYZ> square(double x, double y, double size)
        {
            return new List<XYZ> { new XYZ(x, y, 0), new XYZ(x + size, y, 0), new XYZ(x + size, y + size, 0), new XYZ(x, y + size, 0) };
        }

        [Fact]
        public void ExtrudedSolidSlicesAndUnites()
        {
            RrxSolid solid = new RrxSolid();
            // A 2 x 2 square pushed 3 up: volume 2 * 2 * 3 = 12, centroid halfway up at z = 1.5.
            Assert.Equal(ResultStatus.kOk, solid.extrude(square(0, 0, 2), new XYZ(0, 0, 3)));
            Assert.Equal(12.0, solid.Volume, 6);
            Assert.Equal(1.5, solid.Centroid.Z, 6);

            RrxSolid above = null;
            // The cut plane holds the line at z = 1 and has BasisZ as its normal; the piece given
            // back is 2 * 2 * (3 - 1) = 8.
            Assert.Equal(ResultStatus.kOk, solid.slice(Line.CreateBound(new XYZ(0, 0, 1), new XYZ(1, 0, 1)), XYZ.BasisZ, ref above));
            Assert.Equal(8.0, above.Volume, 6);

            RrxSolid other = new RrxSolid();
            other.extrude(square(1, 0, 2), new XYZ(0, 0, 3));
            // The second block spans x 1 to 3 and shares a 1 x 2 x 3 = 6 slab with the first, so
            // the union is 12 + 12 - 6 = 18; the next line checks that neither slice nor boolOper
            // changed the first solid.
            Assert.Equal(18.0, solid.boolOper(other, RrxBoolOperType.kBoolOperUnite).Volume, 6);
            Assert.Equal(12.0, solid.Volume, 6);
        }

        [Fact]
        public void BodiesInterfereTouchOrStayApart()
        {
            RrxBody body = new RrxBody();
            body.extrude(square(0, 0, 2), new XYZ(0, 0, 2));
            Assert.Equal(8.0, body.Volume, 6);
            Assert.Equal(2.0, body.BoundingBox.Width, 6);

            RrxBody overlapping = new RrxBody(), touching = new RrxBody(), apart = new RrxBody();
            // Against body's x and y range of 0 to 2, the first block overlaps by a 1 x 1 column,
            // the second shares only the face at x = 2, and the third starts at (5, 5).
            overlapping.extrude(square(1, 1, 2), new XYZ(0, 0, 2));
            touching.extrude(square(2, 0, 2), new XYZ(0, 0, 2));
            apart.extrude(square(5, 5, 1), new XYZ(0, 0, 2));
            Assert.Equal(RrxBodyInterferenceType.kBodiesInterfere, body.bodyInterfere(overlapping));
            Assert.Equal(RrxBodyInterferenceType.kBodiesTouch, body.bodyInterfere(touching));
            Assert.Equal(RrxBodyInterferenceType.kBodiesDoNotInterfere, body.bodyInterfere(apart));

            double dDistance = 0;
            Assert.Equal(ResultStatus.kOk, body.getMinimumDistance(apart, ref dDistance));
            // The nearest points are the corners (2, 2) and (5, 5), 3 apart in both x and y, so
            // the distance is sqrt(9 + 9).
            Assert.Equal(System.Math.Sqrt(18), dDistance, 6);
        }

        // A room's boundary loops extruded into a new body, which holds nothing yet: the body
        // takes the room's extrusion.
        [Fact]
        public void BoundaryLoopsExtrudeIntoANewBody()
        {
            Host.Open(p002.BrxUtilsTests.RoomModel, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new RrxContext(doc))
                {
                    RrxBody body = new RrxBody();
                    Autodesk.Revit.DB.Architecture.Room room = (Autodesk.Revit.DB.Architecture.Room)doc.GetElement(new ElementId(200));
                    Assert.Equal(ResultStatus.kOk, body.extrude(room.GetBoundarySegments(new SpatialElementBoundaryOptions()), new XYZ(0, 0, 3), 0.0));
                    // At a height of 3, a volume of 300 means the room's boundary loops enclose an
                    // area of 100.
                    Assert.Equal(300.0, body.Volume, 6);
                }
            });
        }

        // A 2 x 2 ft box across the short south wall, tested against the wall (in the add-ins'
        // 3D view) with a minimum volume and no body of its own given: the wall's body is taken,
        // and they interfere.
        [Fact]
        public void ElementWithoutAGivenBodyInterferesByItsOwnBody()
        {
            Host.Open(p002.BrxUtilsTests.RoomModel.Replace("</model>", "<view id=\"500\" name=\"{3D - Jalranix}\" viewType=\"ThreeD\"/></model>"), uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new RrxContext(doc))
                {
                    RrxElementGeometry geometry = new RrxElementGeometry();
                    RrxBody box = new RrxBody();
                    // The box spans x 1 to 3, y -1 to 1 and z 0 to 2.
                    box.extrude(square(1, -1, 2), new XYZ(0, 0, 2));
                    geometry.setBodyReference(box, 0);
                    Assert.Equal(RrxBodyInterferenceType.kBodiesInterfere, geometry.elementInterfere(doc.GetElement(new ElementId(100)), null, 0.1));
                    // The wall's body stays the body manager's: its cache is emptied as a
                    // command's end does.
                    Jalranix.RrxDataManagers.RrxBodyManager.instance().reset();
                }
            });
        }
    }
}
