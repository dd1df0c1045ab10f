// Revit API stand-in: Autodesk.Revit.DB geometry (XYZ, UV, Transform, curves, faces, solids, boxes).
// Plain real arithmetic; curves are lines, arcs and ellipses; faces and solids are flat polygons.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);
        readonly double mX, mY, mZ;
        public XYZ() { }
        public XYZ(double x, double y, double z) { mX = x; mY = y; mZ = z; }
        public double X => mX;
        public double Y => mY;
        public double Z => mZ;
        /// <summary>
        /// Any index other than 0 or 1 gives Z here, and there is no range check; the Revit API
        /// throws ArgumentOutOfRangeException for an index outside 0 to 2.
        /// </summary>
        public double this[int i] => i == 0 ? mX : i == 1 ? mY : mZ;
        public double GetLength() => Math.Sqrt(mX * mX + mY * mY + mZ * mZ);
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? this : new XYZ(mX / l, mY / l, mZ / l); }
        public XYZ Add(XYZ o) => new XYZ(mX + o.mX, mY + o.mY, mZ + o.mZ);
        public XYZ Subtract(XYZ o) => new XYZ(mX - o.mX, mY - o.mY, mZ - o.mZ);
        public XYZ Multiply(double d) => new XYZ(mX * d, mY * d, mZ * d);
        public XYZ Divide(double d) => new XYZ(mX / d, mY / d, mZ / d);
        public XYZ Negate() => new XYZ(-mX, -mY, -mZ);
        public double DotProduct(XYZ o) => mX * o.mX + mY * o.mY + mZ * o.mZ;
        public XYZ CrossProduct(XYZ o) => new XYZ(mY * o.mZ - mZ * o.mY, mZ * o.mX - mX * o.mZ, mX * o.mY - mY * o.mX);
        public double TripleProduct(XYZ m, XYZ n) => DotProduct(m.CrossProduct(n));
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public double AngleTo(XYZ o)
        {
            double d = GetLength() * o.GetLength();
            if (d == 0) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / d)));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            double a = Math.Atan2(normal.DotProduct(CrossProduct(right)), DotProduct(right));
            return a < 0 ? a + 2 * Math.PI : a;
        }
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tol) => DistanceTo(o) <= tol;
        public bool IsZeroLength() => GetLength() == 0;
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator *(double d, XYZ a) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);
        public override string ToString() => "(" + mX + ", " + mY + ", " + mZ + ")";
    }

    public partial class UV
    {
        public static readonly UV Zero = new UV(0, 0);
        readonly double mU, mV;
        public UV() { }
        public UV(double u, double v) { mU = u; mV = v; }
        public double U => mU;
        public double V => mV;
        public double this[int i] => i == 0 ? mU : mV;
        public double GetLength() => Math.Sqrt(mU * mU + mV * mV);
        public UV Normalize() { double l = GetLength(); return l == 0 ? this : new UV(mU / l, mV / l); }
        public UV Add(UV o) => new UV(mU + o.mU, mV + o.mV);
        public UV Subtract(UV o) => new UV(mU - o.mU, mV - o.mV);
        public UV Multiply(double d) => new UV(mU * d, mV * d);
        public UV Divide(double d) => new UV(mU / d, mV / d);
        public UV Negate() => new UV(-mU, -mV);
        public double DotProduct(UV o) => mU * o.mU + mV * o.mV;
        public double CrossProduct(UV o) => mU * o.mV - mV * o.mU;
        public double DistanceTo(UV o) => Subtract(o).GetLength();
        public double AngleTo(UV o) { double a = Math.Atan2(CrossProduct(o), DotProduct(o)); return a < 0 ? a + 2 * Math.PI : a; }
        public bool IsAlmostEqualTo(UV o) => DistanceTo(o) <= 1e-9;
        public bool IsAlmostEqualTo(UV o, double tol) => DistanceTo(o) <= tol;
        public bool IsZeroLength() => GetLength() == 0;
        public static UV operator +(UV a, UV b) => a.Add(b);
        public static UV operator -(UV a, UV b) => a.Subtract(b);
        public static UV operator -(UV a) => a.Negate();
        public static UV operator *(UV a, double d) => a.Multiply(d);
        public static UV operator *(double d, UV a) => a.Multiply(d);
        public static UV operator /(UV a, double d) => a.Divide(d);
        public override string ToString() => "(" + mU + ", " + mV + ")";
    }

    /// <summary>Affine transform: Origin plus BasisX/Y/Z columns.</summary>
    public partial class Transform
    {
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
        Transform() { }
        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ a = axis.Normalize();
            XYZ Rot(XYZ v) => v * Math.Cos(angle) + a.CrossProduct(v) * Math.Sin(angle) + a * (a.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = Rot(XYZ.BasisX), BasisY = Rot(XYZ.BasisY), BasisZ = Rot(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }
        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            XYZ R(XYZ v) => v - n * (2 * n.DotProduct(v));
            var t = new Transform { BasisX = R(XYZ.BasisX), BasisY = R(XYZ.BasisY), BasisZ = R(XYZ.BasisZ) };
            t.Origin = n * (2 * n.DotProduct(plane.Origin));
            return t;
        }
        public double Scale => BasisX.GetLength();
        public double Determinant => BasisX.TripleProduct(BasisY, BasisZ);
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform r)
            => new Transform { BasisX = OfVector(r.BasisX), BasisY = OfVector(r.BasisY), BasisZ = OfVector(r.BasisZ), Origin = OfPoint(r.Origin) };
        public static Transform operator *(Transform l, Transform r) => l.Multiply(r);
        public Transform Inverse
        {
            get
            {
                // A zero determinant is not checked here, so division by zero fills the inverse
                // with infinities or NaN; Revit throws an InvalidOperationException for a
                // transform that cannot be inverted.
                double det = Determinant;
                XYZ c0 = BasisY.CrossProduct(BasisZ) / det, c1 = BasisZ.CrossProduct(BasisX) / det, c2 = BasisX.CrossProduct(BasisY) / det;
                // rows of the inverse are c0, c1, c2
                var t = new Transform { BasisX = new XYZ(c0.X, c1.X, c2.X), BasisY = new XYZ(c0.Y, c1.Y, c2.Y), BasisZ = new XYZ(c0.Z, c1.Z, c2.Z) };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
    }

    public partial class Plane : GeometryObject
    {
        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
        Plane() { }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : n.CrossProduct(XYZ.BasisX).Normalize().CrossProduct(n).Normalize();
            if (Math.Abs(n.Z) >= 0.9) x = XYZ.BasisY.CrossProduct(n).Normalize();
            return new Plane { Origin = origin, Normal = n, XVec = x, YVec = n.CrossProduct(x) };
        }
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
            => new Plane { Origin = origin, XVec = basisX.Normalize(), YVec = basisY.Normalize(), Normal = basisX.CrossProduct(basisY).Normalize() };
        public void Project(XYZ p, out UV uv, out double distance)
        {
            XYZ d = p - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
    }

    public partial class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
    }

    public partial class BoundingBoxUV : APIObject
    {
        public UV Min { get; set; } = UV.Zero;
        public UV Max { get; set; } = UV.Zero;
        public BoundingBoxUV() { }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
    }

    public partial class GeometryObject
    {
        /// <summary>Given by an element's geometry (a geometry element holds it); made by code otherwise.</summary>
        public bool IsElementGeometry { get; internal set; }
        public int Id { get; internal set; } = -1;
        public Visibility Visibility { get; set; } = Visibility.Visible;
    }

    public enum Visibility { Invisible = 0, Visible = 1 }
    public enum SetComparisonResult { Disjoint = 4, Overlap = 8, Subset = 16, Superset = 32, Equal = 64, LeftEmpty = 1, RightEmpty = 2, BothEmpty = 3 }
    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE, REFERENCE_TYPE_FOREIGN, REFERENCE_TYPE_INSTANCE, REFERENCE_TYPE_CUT_EDGE, REFERENCE_TYPE_MESH }
    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    public partial class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public View View { get; set; }
    }

    public partial class IntersectionResult
    {
        public XYZ XYZPoint { get; set; }
        public UV UVPoint { get; set; }
        public double Parameter { get; set; }
        public double Distance { get; set; }
    }

    public partial class Reference
    {
        public ElementId ElementId { get; }
        public ElementReferenceType ElementReferenceType { get; }
        public XYZ GlobalPoint { get; set; }
        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;
        public Reference(Element e) { ElementId = e.Id; ElementReferenceType = ElementReferenceType.REFERENCE_TYPE_NONE; }
        internal Reference(ElementId id, ElementReferenceType type) { ElementId = id; ElementReferenceType = type; }
    }
}
