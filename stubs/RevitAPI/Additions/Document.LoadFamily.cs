// Revit API stand-in: Document.LoadFamily.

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
