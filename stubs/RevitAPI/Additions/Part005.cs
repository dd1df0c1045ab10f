// Revit API stand-in: members part 005 calls
using System;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>
        /// Loads a family file (the model's XML &lt;family&gt; form, see ModelReader): the family, named
        /// after the file, with its category, types and parameters (a family of that name already in
        /// the document is returned as it is).
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename))
                return false;
            string name = System.IO.Path.GetFileNameWithoutExtension(filename);
            foreach (Element e in mElements.Values)
            {
                if (e is Family existing && existing.Name == name)
                {
                    family = existing;
                    return true;
                }
            }
            family = ModelReader.ReadFamily(this, filename);
            return true;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Wall
    {
        /// <summary>
        /// The member walls of a stacked wall; the stand-in's models hold stacked walls without
        /// separate members.
        /// </summary>
        public System.Collections.Generic.IList<ElementId> GetStackedWallMemberIds()
        {
            return new System.Collections.Generic.List<ElementId>();
        }
    }
}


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
