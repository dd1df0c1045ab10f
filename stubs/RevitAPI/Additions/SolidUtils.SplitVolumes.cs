// Revit API stand-in: SolidUtils.Clone and SolidUtils.SplitVolumes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static partial class SolidUtils
    {
        public static Solid Clone(Solid solid) => solid.CreateTransformed(Transform.Identity);

        /// <summary>The solid's separate volumes: its boxes or slab stack's pieces, else its faces grouped by shared corners.</summary>
        public static IList<Solid> SplitVolumes(Solid solid)
        {
            // A solid of boxes: its boxes grouped by the faces they share.
            if (solid.mBoxes != null)
            {
                var boxes = solid.mBoxes;
                var owner = Enumerable.Range(0, boxes.Count).ToArray();
                int top(int i) { while (owner[i] != i) i = owner[i] = owner[owner[i]]; return i; }
                for (int i = 0; i < boxes.Count; i++)
                    for (int j = i + 1; j < boxes.Count; j++)
                        if (Solid.Touch(boxes[i], boxes[j])) owner[top(i)] = top(j);
                return Enumerable.Range(0, boxes.Count).GroupBy(top).Select(g => Solid.FromBoxes(g.Select(i => boxes[i]).ToList())).ToList();
            }
            // A solid of extruded planar profiles: the pieces of its slab stack.
            var stack = solid.Stack();
            if (stack != null)
            {
                var pieces = stack.pieces();
                if (pieces.Count != 1) return pieces.Select(Solid.FromStack).ToList();
                var whole = new Solid();
                whole.mFaces.AddRange(solid.mFaces);
                return new List<Solid> { whole };
            }
            var faces = solid.mFaces;
            var group = Enumerable.Range(0, faces.Count).ToArray();
            int root(int i) { while (group[i] != i) i = group[i] = group[group[i]]; return i; }
            var pts = faces.Select(f => f.mLoops.SelectMany(l => l).ToList()).ToList();
            for (int i = 0; i < faces.Count; i++)
                for (int j = i + 1; j < faces.Count; j++)
                    if (root(i) != root(j) && pts[i].Any(p => pts[j].Any(q => p.IsAlmostEqualTo(q))))
                        group[root(i)] = root(j);
            var result = new List<Solid>();
            foreach (var g in Enumerable.Range(0, faces.Count).GroupBy(root))
            {
                var s = new Solid();
                s.mFaces.AddRange(g.Select(i => faces[i]));
                result.Add(s);
            }
            return result;
        }
    }
}
