// The members of BrxBoundingBoxXYZ that reach the part's solids and drawing helpers; they stay
// out of the build with BrxSolid and BrxGeometryUtils.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxBoundingBoxXYZ
    {
        public ResultStatus add(BrxSolid solid)
        {
            if (solid == null)
                return ResultStatus.kNullReference;
            return add(solid.getSolid());
        }

        /// <summary>Draws the box's twelve edges in the current view.</summary>
        public void Display(Colors color)
        {
            XYZ a = Min, b = Max;
            if (a == null || b == null)
                return;
            XYZ[] c =
            {
                new XYZ(a.X, a.Y, a.Z), new XYZ(b.X, a.Y, a.Z), new XYZ(b.X, b.Y, a.Z), new XYZ(a.X, b.Y, a.Z),
                new XYZ(a.X, a.Y, b.Z), new XYZ(b.X, a.Y, b.Z), new XYZ(b.X, b.Y, b.Z), new XYZ(a.X, b.Y, b.Z),
            };
            List<XYZ> lines = new List<XYZ>();
            for (int i = 0; i < 4; i++)
            {
                lines.Add(c[i]); lines.Add(c[(i + 1) % 4]);
                lines.Add(c[i + 4]); lines.Add(c[(i + 1) % 4 + 4]);
                lines.Add(c[i]); lines.Add(c[i + 4]);
            }
            BrxGeometryUtils.DrawLines(lines, color);
        }
    }
}
