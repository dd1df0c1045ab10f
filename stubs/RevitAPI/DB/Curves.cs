// Revit API stand-in: Autodesk.Revit.DB curves (Line, Arc, Ellipse, HermiteSpline) and CurveLoop.
// Each curve maps its raw parameter range [start, end] to points; lengths and tessellation are real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class Curve : GeometryObject
    {
        protected double mStart, mEnd;
        protected bool mBound = true;
        public bool IsBound => mBound;
        /// <summary>
        /// Fixed at false in this stub, unlike Revit, where arcs and ellipses are periodic and
        /// report true.
        /// </summary>
        public bool IsCyclic => false;
        public Reference Reference { get; internal set; }
        public abstract XYZ EvaluateRaw(double t);
        public XYZ Evaluate(double p, bool normalized) => EvaluateRaw(normalized ? mStart + p * (mEnd - mStart) : p);
        public XYZ GetEndPoint(int i) => EvaluateRaw(i == 0 ? mStart : mEnd);
        public double GetEndParameter(int i) => i == 0 ? mStart : mEnd;
        public double ComputeNormalizedParameter(double raw) => (raw - mStart) / (mEnd - mStart);
        public double ComputeRawParameter(double normalized) => mStart + normalized * (mEnd - mStart);
        /// <summary>
        /// Summed over 256 chords of the parameter range in this stub, so an ellipse comes out
        /// slightly short, unlike Revit, which gives the exact length.
        /// </summary>
        public virtual double Length => Tessellated(256).Zip(Tessellated(256).Skip(1), (a, b) => a.DistanceTo(b)).Sum();
        public double ApproximateLength => Length;
        protected virtual int Segments => 24;
        IList<XYZ> Tessellated(int n) => Enumerable.Range(0, n + 1).Select(i => EvaluateRaw(mStart + (mEnd - mStart) * i / n)).ToList();
        public virtual IList<XYZ> Tessellate() => Tessellated(Segments);
        public void MakeBound(double start, double end) { mStart = start; mEnd = end; mBound = true; }
        public void MakeUnbound() { mBound = false; }
        public Curve Clone() => (Curve)MemberwiseClone();
        public Curve CreateReversed() { var c = Reversed(); return c; }
        protected abstract Curve Reversed();
        public abstract Curve CreateTransformed(Transform t);
        public Transform ComputeDerivatives(double p, bool normalized)
        {
            // Derivatives here are central differences with a small step, so BasisX and BasisY
            // only approximate the first and second derivatives, which Revit evaluates exactly.
            double t = normalized ? ComputeRawParameter(p) : p, h = 1e-6 * Math.Max(1, Math.Abs(mEnd - mStart));
            XYZ a = EvaluateRaw(t - h), b = EvaluateRaw(t + h), m = EvaluateRaw(t);
            var tr = Transform.Identity;
            tr.Origin = m; tr.BasisX = (b - a) / (2 * h); tr.BasisY = (b - m * 2 + a) / (h * h);
            return tr;
        }
        /// <summary>Closest point by sampling then refining the parameter.</summary>
        public virtual IntersectionResult Project(XYZ p)
        {
            int n = 200; double best = mStart, bd = double.MaxValue;
            double lo = mBound ? mStart : mStart - 1e4, hi = mBound ? mEnd : mEnd + 1e4;
            for (int i = 0; i <= n; i++) { double t = lo + (hi - lo) * i / n, d = EvaluateRaw(t).DistanceTo(p); if (d < bd) { bd = d; best = t; } }
            double step = (hi - lo) / n;
            for (int k = 0; k < 60; k++)
            {
                foreach (double t in new[] { best - step, best + step })
                    if (t >= lo && t <= hi) { double d = EvaluateRaw(t).DistanceTo(p); if (d < bd) { bd = d; best = t; } }
                step /= 2;
            }
            return new IntersectionResult { XYZPoint = EvaluateRaw(best), Parameter = best, Distance = bd };
        }
        public double Distance(XYZ p) => Project(p).Distance;
        public bool IsInside(double p) => p >= mStart - 1e-9 && p <= mEnd + 1e-9;
        public SetComparisonResult Intersect(Curve other) => Intersect(other, out _);
        /// <summary>Intersections of the two tessellations (exact for lines).</summary>
        public SetComparisonResult Intersect(Curve other, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            if (this is Line && other is Arc || this is Arc && other is Line)
            {
                var line = this as Line ?? (Line)other; var arc = this as Arc ?? (Arc)other;
                foreach (var q in LineArc(line, arc)) Add(results, q, other);
                return results.Size == 0 ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
            }
            // Apart from line–arc pairs, crossings are found between tessellation chords (24 per
            // arc or ellipse), so they only approximate points on curved edges, unlike Revit,
            // which intersects the true curves.
            IList<XYZ> a = Tessellate(), b = other.Tessellate();
            bool overlap = false;
            for (int i = 0; i + 1 < a.Count; i++)
                for (int j = 0; j + 1 < b.Count; j++)
                {
                    XYZ p = a[i], r = a[i + 1] - a[i], q = b[j], s = b[j + 1] - b[j];
                    XYZ rxs = r.CrossProduct(s);
                    double den = rxs.DotProduct(rxs);
                    if (den < 1e-18)
                    {
                        // parallel: overlapping when collinear with shared span
                        if ((q - p).CrossProduct(r).GetLength() < 1e-9 * Math.Max(1, r.GetLength()) && r.GetLength() > 0)
                        {
                            double t0 = (q - p).DotProduct(r) / r.DotProduct(r), t1 = (q + s - p).DotProduct(r) / r.DotProduct(r);
                            if (Math.Max(t0, t1) > 1e-9 && Math.Min(t0, t1) < 1 - 1e-9) overlap = true;
                            else foreach (double t in new[] { t0, t1 }) if (Math.Abs(t) < 1e-9 || Math.Abs(t - 1) < 1e-9) Add(results, p + r * t, other);
                        }
                        continue;
                    }
                    double tt = (q - p).CrossProduct(s).DotProduct(rxs) / den, u = (q - p).CrossProduct(r).DotProduct(rxs) / den;
                    XYZ pa = p + r * tt, pb = q + s * u;
                    if (tt >= -1e-9 && tt <= 1 + 1e-9 && u >= -1e-9 && u <= 1 + 1e-9 && pa.DistanceTo(pb) < 1e-6) Add(results, pa, other);
                }
            if (overlap) return SetComparisonResult.Equal;
            return results.Size == 0 ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }
        /// <summary>Points where a line crosses an arc, both in the arc's plane.</summary>
        static IEnumerable<XYZ> LineArc(Line line, Arc arc)
        {
            XYZ n = arc.Normal, o = line.Origin - arc.Center, d = line.Direction;
            if (Math.Abs(d.DotProduct(n)) > 1e-9 || Math.Abs(o.DotProduct(n)) > 1e-6) yield break;
            double b = o.DotProduct(d), c = o.DotProduct(o) - arc.Radius * arc.Radius, disc = b * b - c;
            if (disc < -1e-12) yield break;
            double r = Math.Sqrt(Math.Max(0, disc));
            foreach (double t in disc < 1e-12 ? new[] { -b } : new[] { -b - r, -b + r })
            {
                if (line.IsBound && !line.IsInside(t)) continue;
                XYZ p = line.EvaluateRaw(t), v = p - arc.Center;
                double ang = Math.Atan2(v.DotProduct(arc.YDirection), v.DotProduct(arc.XDirection));
                double s0 = arc.GetEndParameter(0), s1 = arc.GetEndParameter(1);
                while (ang < s0 - 1e-9) ang += 2 * Math.PI;
                while (ang > s0 + 2 * Math.PI + 1e-9) ang -= 2 * Math.PI;
                if (!arc.IsBound || ang <= s1 + 1e-9) yield return p;
            }
        }
        /// <summary>A meeting point: its parameter on this curve, and as in Revit the UV point holds the
        /// parameters on this curve (U) and on the other (V).</summary>
        void Add(IntersectionResultArray res, XYZ p, Curve other)
        {
            foreach (var r in res) if (r.XYZPoint.IsAlmostEqualTo(p, 1e-6)) return;
            double u = Project(p).Parameter;
            res.Append(new IntersectionResult { XYZPoint = p, Parameter = u, UVPoint = new UV(u, other.Project(p).Parameter) });
        }
    }

    public partial class Line : Curve
    {
        XYZ mOrigin, mDir;
        Line(XYZ origin, XYZ dir, double s, double e, bool bound) { mOrigin = origin; mDir = dir; mStart = s; mEnd = e; mBound = bound; }
        public static Line CreateBound(XYZ a, XYZ b) => new Line(a, (b - a).Normalize(), 0, a.DistanceTo(b), true);
        public static Line CreateUnbound(XYZ origin, XYZ dir) => new Line(origin, dir.Normalize(), 0, 1, false);
        public XYZ Origin => mOrigin;
        public XYZ Direction => mDir;
        public override XYZ EvaluateRaw(double t) => mOrigin + mDir * t;
        public override double Length => mBound ? mEnd - mStart : double.PositiveInfinity;
        public override IntersectionResult Project(XYZ p)
        {
            double t = (p - mOrigin).DotProduct(mDir);
            if (mBound) t = Math.Max(mStart, Math.Min(mEnd, t));
            XYZ q = EvaluateRaw(t);
            return new IntersectionResult { XYZPoint = q, Parameter = t, Distance = q.DistanceTo(p) };
        }
        protected override int Segments => 1;
        protected override Curve Reversed() => CreateBound(GetEndPoint(1), GetEndPoint(0));
        public override Curve CreateTransformed(Transform t)
            => mBound ? CreateBound(t.OfPoint(GetEndPoint(0)), t.OfPoint(GetEndPoint(1))) : CreateUnbound(t.OfPoint(mOrigin), t.OfVector(mDir));
    }

    public partial class Arc : Curve
    {
        XYZ mCenter, mX, mY;
        double mRadius;
        /// <summary>
        /// This stub does no checks: the axes are normalized rather than rejected, and radius and
        /// angle order are taken as given, unlike Revit, which throws for axes that are not unit
        /// length or not orthogonal and for a radius that is not positive.
        /// </summary>
        Arc(XYZ c, double r, double a0, double a1, XYZ x, XYZ y) { mCenter = c; mRadius = r; mStart = a0; mEnd = a1; mX = x.Normalize(); mY = y.Normalize(); }
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
            => new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
            => new Arc(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        /// <summary>Arc through three points: start, end and one on the arc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0, b = pointOnArc, c = end1;
            XYZ ab = b - a, ac = c - a, n = ab.CrossProduct(ac);
            // Collinear points make n zero and the center NaN in this stub, whereas Revit throws
            // for three collinear points.
            XYZ center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n.DotProduct(n));
            XYZ x = (a - center).Normalize(), y = n.Normalize().CrossProduct(x);
            double r = a.DistanceTo(center);
            double Ang(XYZ p) { double t = Math.Atan2((p - center).DotProduct(y), (p - center).DotProduct(x)); return t < 0 ? t + 2 * Math.PI : t; }
            return new Arc(center, r, 0, Ang(c), x, y);
        }
        public XYZ Center => mCenter;
        public double Radius => mRadius;
        public XYZ XDirection => mX;
        public XYZ YDirection => mY;
        public XYZ Normal => mX.CrossProduct(mY);
        public override XYZ EvaluateRaw(double t) => mCenter + mX * (mRadius * Math.Cos(t)) + mY * (mRadius * Math.Sin(t));
        public override double Length => mRadius * Math.Abs(mEnd - mStart);
        protected override Curve Reversed() => new Arc(mCenter, mRadius, -mEnd, -mStart, mX, -mY);
        public override Curve CreateTransformed(Transform t)
            => new Arc(t.OfPoint(mCenter), mRadius * t.Scale, mStart, mEnd, t.OfVector(mX), t.OfVector(mY));
    }

    public partial class Ellipse : Curve
    {
        XYZ mCenter, mX, mY;
        double mRx, mRy;
        Ellipse(XYZ c, double rx, double ry, XYZ x, XYZ y, double a0, double a1) { mCenter = c; mRx = rx; mRy = ry; mX = x.Normalize(); mY = y.Normalize(); mStart = a0; mEnd = a1; }
        public static Ellipse CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParam, double endParam)
            => new Ellipse(center, xRadius, yRadius, xAxis, yAxis, startParam, endParam);
        public XYZ Center => mCenter;
        public XYZ XDirection => mX;
        public XYZ YDirection => mY;
        public XYZ Normal => mX.CrossProduct(mY);
        public override XYZ EvaluateRaw(double t) => mCenter + mX * (mRx * Math.Cos(t)) + mY * (mRy * Math.Sin(t));
        protected override Curve Reversed() => new Ellipse(mCenter, mRx, mRy, mX, -mY, -mEnd, -mStart);
        public override Curve CreateTransformed(Transform t)
            => new Ellipse(t.OfPoint(mCenter), mRx * t.Scale, mRy * t.Scale, t.OfVector(mX), t.OfVector(mY), mStart, mEnd);
    }

    /// <summary>Spline through its control points (polyline through them).</summary>
    public partial class HermiteSpline : Curve
    {
        readonly IList<XYZ> mPoints;
        HermiteSpline(IList<XYZ> pts) { mPoints = pts; mStart = 0; mEnd = pts.Count - 1; }
        /// <summary>
        /// The periodic flag is ignored and the points are joined by straight segments, unlike
        /// Revit's HermiteSpline, which is a smooth cubic curve and can be closed.
        /// </summary>
        public static HermiteSpline Create(IList<XYZ> points, bool periodic) => new HermiteSpline(new List<XYZ>(points));
        public IList<XYZ> ControlPoints => mPoints;
        public override XYZ EvaluateRaw(double t)
        {
            int i = Math.Max(0, Math.Min(mPoints.Count - 2, (int)Math.Floor(t)));
            return mPoints[i] + (mPoints[i + 1] - mPoints[i]) * (t - i);
        }
        public override IList<XYZ> Tessellate() => new List<XYZ>(mPoints);
        protected override Curve Reversed() => new HermiteSpline(mPoints.Reverse().ToList());
        public override Curve CreateTransformed(Transform t) => new HermiteSpline(mPoints.Select(t.OfPoint).ToList());
    }

    public partial class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> mCurves = new List<Curve>();
        /// <summary>
        /// Neither Create nor Append checks that each curve starts where the previous one ends,
        /// unlike Revit, which throws for a curve that breaks the chain.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); l.mCurves.AddRange(curves); return l; }
        public void Append(Curve c) => mCurves.Add(c);
        public double GetExactLength() => mCurves.Sum(c => c.Length);
        public bool IsOpen() => mCurves.Count == 0 || !mCurves[0].GetEndPoint(0).IsAlmostEqualTo(mCurves[mCurves.Count - 1].GetEndPoint(1), 1e-6);
        public void Flip() { var r = mCurves.Select(c => c.CreateReversed()).Reverse().ToList(); mCurves.Clear(); mCurves.AddRange(r); }
        public Plane GetPlane()
        {
            var pts = mCurves.SelectMany(c => c.Tessellate()).ToList();
            XYZ n = XYZ.Zero;
            for (int i = 0; i < pts.Count; i++) n = n + pts[i].CrossProduct(pts[(i + 1) % pts.Count]);
            return Plane.CreateByNormalAndOrigin(n.IsZeroLength() ? XYZ.BasisZ : n, pts[0]);
        }
        public void Transform(Transform t) { var r = mCurves.Select(c => c.CreateTransformed(t)).ToList(); mCurves.Clear(); mCurves.AddRange(r); }
        public IEnumerator<Curve> GetEnumerator() => mCurves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => mCurves.GetEnumerator();
    }
}
