using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Xunit;
namespace Jalranix.Tests.zz
{
    public class Scratch
    {
        [Fact]
        public void Touch()
        {
            RrxBody room = new RrxBody();
            room.extrude(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 15, 0), new XYZ(0, 15, 0) }, new XYZ(0, 0, 10));
            RrxBody wall = new RrxBody();
            wall.extrude(new List<XYZ> { new XYZ(-1, -1, 0), new XYZ(32, -1, 0), new XYZ(32, 0, 0), new XYZ(-1, 0, 0) }, new XYZ(0, 0, 10));
            System.Console.WriteLine("vol " + room.Volume + " " + wall.Volume + " usesolid " + room.UseSolid);
            RrxArray arr = new RrxArray(false, false, -1);
            RrxArray profiles = new RrxArray();
            room.getBodyTouchIntersection(wall, BodyTouchComputeMode.kIgnoreHorizontal, profiles);
            System.Console.WriteLine("intersection " + profiles.size());
            for (int i = 0; i < profiles.size(); i++) { var t = profiles.getAt(i) as RrxBodyTouchData; System.Console.WriteLine(" " + t.BothBodyHaveFaces); }
            var st = room.getTouchingProfiles(wall, arr, BodyTouchComputeMode.kIgnoreHorizontal, false);
            System.Console.WriteLine("touch " + st + " " + arr.size());
            for (int i = 0; i < arr.size(); i++) { var t = arr.getAt(i) as RrxBodyTouchData; System.Console.WriteLine(" area " + t.Profile?.Area); }
        }
    }
}
namespace Jalranix.Tests.zz
{
    public class Scratch2
    {
        [Fact]
        public void Faces()
        {
            RrxBody room = new RrxBody();
            room.extrude(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 15, 0), new XYZ(0, 15, 0) }, new XYZ(0, 0, 10));
            RrxBody wall = new RrxBody();
            wall.extrude(new List<XYZ> { new XYZ(-1, -1, 0), new XYZ(32, -1, 0), new XYZ(32, 0, 0), new XYZ(-1, 0, 0) }, new XYZ(0, 0, 10));
            foreach (RrxBody b in new[] { room, wall })
                foreach (Face f in b.getSolidFaces())
                {
                    CurveArray ca = new CurveArray();
                    foreach (Edge e in f.EdgeLoops.get_Item(0)) ca.Append(e.AsCurve());
                    Plane p = null;
                    Jalranix.RrxUtils.RrxGeometryUtils.getPlaneFromCurves(ca, ref p);
                    RrxBodyTouchData t = new RrxBodyTouchData();
                    t.setPlane(p.Normal, p.Origin);
                    System.Console.WriteLine("face n " + p.Normal + " o " + p.Origin + " id " + t.getDataId(-1));
                }
        }
    }
}
