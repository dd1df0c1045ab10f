// Stand-in for the native 2D contour kernel (contour2d) behind the three families' rings:
// a contour is a list of 2D segments kept by its address, a segment
// an arc where it carries a bulge; only the members the callers use.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static unsafe class NativeGeometry
{
    sealed class Contour
    {
        public readonly List<double[]> Segments = new List<double[]>(); // x0, y0, x1, y1
        public bool Closed;
        public bool? Void; // unset: a clockwise contour is void
    }

    static readonly Dictionary<IntPtr, Contour> sContours = new Dictionary<IntPtr, Contour>();
    static double sTolLen = 1e-08;
    static double sTolAng = 1e-08;

    public static contour2d* newContour()
    {
        contour2d* c = (contour2d*)Marshal.AllocHGlobal(sizeof(contour2d));
        sContours[(IntPtr)c] = new Contour();
        return c;
    }

    public static void deleteContour(contour2d* c)
    {
        if (c == null) return;
        sContours.Remove((IntPtr)c);
        Marshal.FreeHGlobal((IntPtr)c);
    }

    static Contour get(contour2d* c)
    {
        Contour contour;
        return (c != null && sContours.TryGetValue((IntPtr)c, out contour)) ? contour : null;
    }

    public static void addSegment(contour2d* c, int index, double x0, double y0, double x1, double y1)
    {
        Contour contour = get(c);
        if (contour == null) return;
        double[] seg = new double[] { x0, y0, x1, y1 };
        if (index < 0 || index > contour.Segments.Count) contour.Segments.Add(seg);
        else contour.Segments.Insert(index, seg);
    }

    /// <summary>Makes a segment an arc: bulge is the tangent of a quarter of its sweep, counter-clockwise positive.</summary>
    public static void setSegmentBulge(contour2d* c, int index, double bulge)
    {
        Contour contour = get(c);
        if (contour == null || index < 0 || index >= contour.Segments.Count) return;
        double[] s = contour.Segments[index];
        contour.Segments[index] = new double[] { s[0], s[1], s[2], s[3], bulge };
    }

    public static double[] getSegment(contour2d* c, int index)
    {
        Contour contour = get(c);
        return (contour != null && index >= 0 && index < contour.Segments.Count) ? contour.Segments[index] : null;
    }

    public static double getTolLen() { return sTolLen; }
    public static double getTolAng() { return sTolAng; }
    public static void setTolerance(double tolLen, double tolAng) { sTolLen = tolLen; sTolAng = tolAng; }

    public static int getCurveCountOfContour(contour2d* c)
    {
        Contour contour = get(c);
        return contour == null ? 0 : contour.Segments.Count;
    }

    public static double getContourPerimeter(contour2d* c)
    {
        Contour contour = get(c);
        if (contour == null) return 0.0;
        double length = 0.0;
        foreach (double[] s in contour.Segments)
        {
            double chord = Math.Sqrt((s[2] - s[0]) * (s[2] - s[0]) + (s[3] - s[1]) * (s[3] - s[1]));
            double sweep = s.Length > 4 ? 4 * Math.Atan(Math.Abs(s[4])) : 0.0;
            length += sweep > 1e-12 ? chord * sweep / (2 * Math.Sin(sweep / 2)) : chord;
        }
        return length;
    }

    static bool same(double ax, double ay, double bx, double by)
    {
        return Math.Abs(ax - bx) <= sTolLen && Math.Abs(ay - by) <= sTolLen;
    }

    /// <summary>Closed when flagged so or when each segment ends where the next starts, the last at the first.</summary>
    public static int isContourClosed(contour2d* c)
    {
        Contour contour = get(c);
        if (contour == null || contour.Segments.Count == 0) return 0;
        if (contour.Closed) return 1;
        int n = contour.Segments.Count;
        for (int i = 0; i < n; i++)
        {
            double[] a = contour.Segments[i], b = contour.Segments[(i + 1) % n];
            if (!same(a[2], a[3], b[0], b[1])) return 0;
        }
        return 1;
    }

    public static void setContourClosed(contour2d* c)
    {
        Contour contour = get(c);
        if (contour == null || contour.Segments.Count == 0) return;
        double[] first = contour.Segments[0], last = contour.Segments[contour.Segments.Count - 1];
        if (!same(last[2], last[3], first[0], first[1]))
            contour.Segments.Add(new double[] { last[2], last[3], first[0], first[1] });
        contour.Closed = true;
    }

    /// <summary>True when two segments that do not follow each other cross.</summary>
    public static int isContourSelfIntersecting(contour2d* c)
    {
        Contour contour = get(c);
        if (contour == null) return 0;
        int n = contour.Segments.Count;
        for (int i = 0; i < n; i++)
            for (int j = i + 2; j < n; j++)
            {
                if (i == 0 && j == n - 1) continue;
                if (cross(contour.Segments[i], contour.Segments[j])) return 1;
            }
        return 0;
    }

    static bool cross(double[] p, double[] q)
    {
        double d1 = orient(q[0], q[1], q[2], q[3], p[0], p[1]);
        double d2 = orient(q[0], q[1], q[2], q[3], p[2], p[3]);
        double d3 = orient(p[0], p[1], p[2], p[3], q[0], q[1]);
        double d4 = orient(p[0], p[1], p[2], p[3], q[2], q[3]);
        return d1 * d2 < 0 && d3 * d4 < 0;
    }

    static double orient(double ax, double ay, double bx, double by, double cx, double cy)
    {
        return (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
    }

    public static int isContourValid(contour2d* c)
    {
        Contour contour = get(c);
        return (contour != null && contour.Segments.Count > 0 && isContourSelfIntersecting(c) == 0) ? 1 : 0;
    }

    /// <summary>Void as set; a contour never set is void when it runs clockwise (holes of a boundary do).</summary>
    public static int isContourVoid(contour2d* c)
    {
        Contour contour = get(c);
        if (contour == null) return 0;
        if (contour.Void.HasValue) return contour.Void.Value ? 1 : 0;
        double a = 0.0;
        foreach (double[] s in contour.Segments) a += s[0] * s[3] - s[2] * s[1];
        return a < 0.0 ? 1 : 0;
    }

    /// <summary>A void contour runs clockwise, a solid one counter-clockwise: it is turned round when it runs the other way.</summary>
    public static void setContourVoid(contour2d* c, int value)
    {
        Contour contour = get(c);
        if (contour == null) return;
        contour.Void = value != 0;
        double a = 0.0;
        foreach (double[] s in contour.Segments) a += s[0] * s[3] - s[2] * s[1];
        if (a != 0.0 && (a < 0.0) != (value != 0))
        {
            contour.Segments.Reverse();
            foreach (double[] s in contour.Segments) { double x = s[0], y = s[1]; s[0] = s[2]; s[1] = s[3]; s[2] = x; s[3] = y; }
        }
    }

    /// <summary>Each segment's start is set to the previous segment's end.</summary>
    public static void setStartEqualToEndOfCurvesOnContour(contour2d* c)
    {
        Contour contour = get(c);
        if (contour == null) return;
        for (int i = 1; i < contour.Segments.Count; i++)
        {
            contour.Segments[i][0] = contour.Segments[i - 1][2];
            contour.Segments[i][1] = contour.Segments[i - 1][3];
        }
    }

    /// <summary>The Rrx rings pass the flag as 0 or 1.</summary>
    public static void joinCollinearCurvesOnContour(contour2d* c, int bCheckInfo) { joinCollinearCurvesOnContour(c, bCheckInfo != 0); }

    /// <summary>Joins consecutive segments that lie on one line into one.</summary>
    public static void joinCollinearCurvesOnContour(contour2d* c, bool bCheckInfo)
    {
        Contour contour = get(c);
        if (contour == null) return;
        for (int i = contour.Segments.Count - 1; i > 0; i--)
        {
            double[] a = contour.Segments[i - 1], b = contour.Segments[i];
            if (same(a[2], a[3], b[0], b[1]) && Math.Abs(orient(a[0], a[1], a[2], a[3], b[2], b[3])) <= sTolLen)
            {
                a[2] = b[2]; a[3] = b[3];
                contour.Segments.RemoveAt(i);
            }
        }
    }
}
