// Revit API stand-in: members part 014 calls.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Wall
    {
        /// <summary>The stacked wall this wall is a member of; InvalidElementId for a wall on its own.</summary>
        public ElementId StackedWallOwnerId { get; internal set; } = ElementId.InvalidElementId;

        public bool IsStackedWallMember => StackedWallOwnerId != null && StackedWallOwnerId != ElementId.InvalidElementId;
    }

    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Elevation, Section, Schedule, Legend, Drafting }

    /// <summary>The type a view is created from; one per view family.</summary>
    public partial class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public partial class Document
    {
        /// <summary>
        /// Loading a family file puts a family named after the file into the document; a family of
        /// that name already there is returned and false reports that nothing was loaded.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(filename);
            foreach (Element e in mElements.Values)
            {
                if (e is Family existing && existing.Name == name) { family = existing; return false; }
            }
            family = Add(new Family { mName = name }, BuiltInCategory.INVALID);
            return true;
        }
    }
}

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
