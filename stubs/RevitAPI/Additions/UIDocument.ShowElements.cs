// Revit API stand-in: UIDocument.ShowElements for an element set.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public void ShowElements(Autodesk.Revit.DB.ElementSet elements)
        {
            var ids = new List<Autodesk.Revit.DB.ElementId>();
            foreach (Autodesk.Revit.DB.Element e in elements) ids.Add(e.Id);
            ShowElements(ids);
        }
    }
}
