// Revit API stand-in: GeometryCreationUtilities.CreateSweptGeometry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static partial class GeometryCreationUtilities
    {
        /// <summary>
        /// Sweeps the profile loops, drawn at the attachment point of the path, along the path
        /// plainly: for each path curve the profile is turned (about the path's plane normal) from
        /// the attachment curve's direction onto that curve's chord, carried to its start and
        /// extruded along the chord; the pieces are united.
        /// </summary>
        public static Solid CreateSweptGeometry(CurveLoop pathCurve, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops)
        {
            List<Curve> curves = pathCurve.ToList();
            if (curves.Count == 0 || pathAttachmentCrvIdx < 0 || pathAttachmentCrvIdx >= curves.Count)
                throw new ArgumentException("pathAttachmentCrvIdx");
            XYZ Dir(Curve c) => (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
            Curve att = curves[pathAttachmentCrvIdx];
            XYZ p0 = att.Evaluate(pathAttachmentParam, false), t0 = Dir(att);
            XYZ n = XYZ.Zero;
            for (int i = 0; i < curves.Count; i++)
                n = n + Dir(curves[i]).CrossProduct(Dir(curves[(i + 1) % curves.Count]));
            if (n.GetLength() < 1e-9)
                n = Math.Abs(t0.Z) < 0.9 ? t0.CrossProduct(XYZ.BasisZ) : t0.CrossProduct(XYZ.BasisX);
            n = n.Normalize();
            Solid result = null;
            foreach (Curve c in curves)
            {
                XYZ s = c.GetEndPoint(0), chord = c.GetEndPoint(1) - s;
                double len = chord.GetLength();
                if (len < 1e-9)
                    continue;
                XYZ t = chord / len;
                double angle = Math.Atan2(t0.CrossProduct(t).DotProduct(n), t0.DotProduct(t));
                Transform rot = Transform.CreateRotationAtPoint(n, angle, p0);
                Transform place = Transform.CreateTranslation(s - p0).Multiply(rot);
                var loops = profileLoops.Select(l => CurveLoop.Create(l.Select(k => k.CreateTransformed(place)).ToList())).ToList();
                Solid piece = Solid.Extrude(loops, t, len);
                result = result == null ? piece : BooleanOperationsUtils.ExecuteBooleanOperation(result, piece, BooleanOperationsType.Union);
            }
            return result ?? new Solid();
        }
    }
}
