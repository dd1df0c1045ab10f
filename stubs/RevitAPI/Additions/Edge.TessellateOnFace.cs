// Revit API stand-in: Edge.TessellateOnFace.

namespace Autodesk.Revit.DB
{
    public partial class Edge
    {
        /// <summary>The edge's tessellation in the face's parameters (its points projected on the face's plane).</summary>
        public System.Collections.Generic.IList<UV> TessellateOnFace(Face face)
        {
            var points = new System.Collections.Generic.List<UV>();
            foreach (XYZ p in Tessellate())
            {
                XYZ d = p - face.mOrigin;
                points.Add(new UV(d.DotProduct(face.mXVec), d.DotProduct(face.mYVec)));
            }
            return points;
        }
    }
}
