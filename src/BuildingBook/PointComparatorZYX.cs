/*
 * Orders points by Z, then Y, then X, each ascending. For example, (5,0,1) sorts before (0,0,2)
 * because Z decides first.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace BuildingBook;

class PointComparatorZYX : IComparer<XYZ>
{
    public virtual int Compare(XYZ p0, XYZ p1)
    {
        if (p0.Z < p1.Z) { return -1; }
        if (p0.Z > p1.Z) { return 1; }
        if (p0.Y < p1.Y) { return -1; }
        if (p0.Y > p1.Y) { return 1; }
        if (p0.X < p1.X) { return -1; }
        if (p0.X > p1.X) { return 1; }
        return 0;
    }
}
