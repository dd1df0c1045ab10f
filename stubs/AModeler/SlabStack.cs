// Stand-in part shared by the native AModeler kernel's stand-in (AModelerDrx.cs, in Jalranix.dll)
// and the Revit API stand-in's solid booleans and SplitVolumes (stubs/RevitAPI compiles this file
// too): a solid of extruded planar profiles (every face horizontal or vertical) as a stack of
// horizontal slabs, each a plan region between two heights, combined slab by slab by Clipper2.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace AModeler
{
    internal sealed class SlabStack
    {
        public const double kTol = 1e-6;
        public const int kPrecision = 6;

        public readonly List<double> Levels = new List<double>();
        public readonly List<PathsD> Regions = new List<PathsD>(); // Regions[i]: Levels[i] to Levels[i + 1]

        /// <summary>
        /// The stack of the faces, each given by its corners in plan and its lowest and highest
        /// height. A point is inside where an odd number of horizontal faces lie below it, so the
        /// region of each slab is the exclusive-or of the faces at and under its floor. Null
        /// unless every face is horizontal or vertical and there are two heights at least.
        /// </summary>
        public static SlabStack of(IEnumerable<(PathD plan, double zMin, double zMax)> faces)
        {
            SortedDictionary<double, PathsD> caps = new SortedDictionary<double, PathsD>();
            foreach ((PathD loop, double zMin, double zMax) in faces)
            {
                if (loop.Count < 3)
                    continue;
                if (zMax - zMin > kTol)
                {
                    // A side face: vertical when its points lie on one line in plan.
                    PointD a = loop[0], b = a;
                    foreach (PointD p in loop)
                        if (Math.Abs(p.x - a.x) + Math.Abs(p.y - a.y) > Math.Abs(b.x - a.x) + Math.Abs(b.y - a.y)) b = p;
                    foreach (PointD p in loop)
                        if (Math.Abs((b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x)) > kTol * Math.Max(1.0, Math.Abs(b.x - a.x) + Math.Abs(b.y - a.y)))
                            return null;
                    continue;
                }
                double z = Math.Round(zMin / kTol) * kTol;
                PathsD face = Clipper.Union(new PathsD { loop }, new PathsD(), FillRule.EvenOdd, kPrecision);
                caps[z] = caps.ContainsKey(z) ? Clipper.Xor(caps[z], face, FillRule.NonZero, kPrecision) : face;
            }
            if (caps.Count < 2)
                return null;
            SlabStack s = new SlabStack();
            PathsD region = new PathsD();
            foreach (KeyValuePair<double, PathsD> cap in caps)
            {
                if (s.Levels.Count > 0)
                    s.Regions.Add(region);
                s.Levels.Add(cap.Key);
                region = Clipper.Xor(region, cap.Value, FillRule.NonZero, kPrecision);
            }
            return s;
        }

        public PathsD regionAt(double z)
        {
            for (int i = 0; i < Regions.Count; i++)
                if (z > Levels[i] && z < Levels[i + 1])
                    return Regions[i];
            return new PathsD();
        }

        public double volume()
        {
            double v = 0.0;
            for (int i = 0; i < Regions.Count; i++)
                v += Math.Abs(Clipper.Area(Regions[i])) * (Levels[i + 1] - Levels[i]);
            return v;
        }

        /// <summary>Union (0), difference (1) or intersection (2) of two plan regions.</summary>
        public static PathsD op(PathsD a, PathsD b, int type)
        {
            ClipType clip = type == 0 ? ClipType.Union : type == 1 ? ClipType.Difference : ClipType.Intersection;
            return Clipper.BooleanOp(clip, a, b, FillRule.NonZero, kPrecision);
        }

        static double xorArea(PathsD a, PathsD b)
        {
            return Math.Abs(Clipper.Area(Clipper.Xor(a, b, FillRule.NonZero, kPrecision)));
        }

        /// <summary>The slabs of a and b at the heights of both, each combined by op.</summary>
        public static SlabStack combine(SlabStack a, SlabStack b, int type)
        {
            SortedSet<double> levels = new SortedSet<double>(a.Levels);
            levels.UnionWith(b.Levels);
            SlabStack r = new SlabStack();
            double last = double.NaN;
            foreach (double z in levels)
            {
                if (!double.IsNaN(last))
                {
                    double mid = 0.5 * (last + z);
                    r.Regions.Add(op(a.regionAt(mid), b.regionAt(mid), type));
                }
                r.Levels.Add(z);
                last = z;
            }
            return r;
        }

        /// <summary>
        /// The stack with slabs of the same region joined and empty slabs at the bottom and top
        /// dropped; null when nothing is left.
        /// </summary>
        public SlabStack joined()
        {
            SlabStack r = new SlabStack();
            for (int i = 0; i < Regions.Count; i++)
            {
                bool empty = Math.Abs(Clipper.Area(Regions[i])) < kTol;
                if (r.Regions.Count > 0 && xorArea(r.Regions[r.Regions.Count - 1], Regions[i]) < kTol)
                    r.Levels[r.Levels.Count - 1] = Levels[i + 1];
                else if (empty && r.Regions.Count == 0)
                    continue;
                else
                {
                    if (r.Levels.Count == 0) r.Levels.Add(Levels[i]);
                    r.Regions.Add(Regions[i]);
                    r.Levels.Add(Levels[i + 1]);
                }
            }
            while (r.Regions.Count > 0 && Math.Abs(Clipper.Area(r.Regions[r.Regions.Count - 1])) < kTol)
            {
                r.Regions.RemoveAt(r.Regions.Count - 1);
                r.Levels.RemoveAt(r.Levels.Count - 1);
            }
            return r.Regions.Count == 0 ? null : r;
        }

        /// <summary>Each outer boundary of the region with its holes (islands in holes as outer boundaries of their own).</summary>
        public static List<PathsD> parts(PathsD region)
        {
            PolyTreeD tree = new PolyTreeD();
            ClipperD clipper = new ClipperD(kPrecision);
            clipper.AddSubject(region);
            clipper.Execute(ClipType.Union, FillRule.NonZero, tree);
            List<PathsD> result = new List<PathsD>();
            parts(tree, result);
            return result;
        }

        static void parts(PolyPathD node, List<PathsD> result)
        {
            for (int i = 0; i < node.Count; i++)
            {
                PathsD part = new PathsD { node[i].Polygon };
                for (int j = 0; j < node[i].Count; j++)
                {
                    part.Add(node[i][j].Polygon);
                    parts(node[i][j], result);
                }
                result.Add(part);
            }
        }

        /// <summary>
        /// The stack's separate pieces: the parts of the slabs' regions, each joined to the parts
        /// of the slabs above and below that it overlaps.
        /// </summary>
        public List<SlabStack> pieces()
        {
            List<int> slab = new List<int>();
            List<PathsD> all = new List<PathsD>();
            for (int i = 0; i < Regions.Count; i++)
                foreach (PathsD part in parts(Regions[i])) { slab.Add(i); all.Add(part); }
            int[] owner = new int[all.Count];
            for (int i = 0; i < owner.Length; i++) owner[i] = i;
            int top(int i) { while (owner[i] != i) i = owner[i] = owner[owner[i]]; return i; }
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (slab[j] == slab[i] + 1 && Math.Abs(Clipper.Area(op(all[i], all[j], 2))) > kTol)
                        owner[top(i)] = top(j);
            Dictionary<int, SlabStack> byOwner = new Dictionary<int, SlabStack>();
            List<SlabStack> result = new List<SlabStack>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!byOwner.TryGetValue(top(i), out SlabStack piece))
                {
                    piece = new SlabStack();
                    piece.Levels.AddRange(Levels);
                    foreach (PathsD unused in Regions) piece.Regions.Add(new PathsD());
                    byOwner[top(i)] = piece;
                    result.Add(piece);
                }
                piece.Regions[slab[i]].AddRange(all[i]);
            }
            return result;
        }
    }
}
