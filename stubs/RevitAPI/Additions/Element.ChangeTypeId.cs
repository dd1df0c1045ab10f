// Revit API stand-in: Element.ChangeTypeId for several elements.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>
        /// Changes the type of each element of the document to typeId; the map holds the ids of the
        /// elements changed (the stand-in keeps their ids).
        /// </summary>
        public static IDictionary<ElementId, ElementId> ChangeTypeId(Document document, ICollection<ElementId> elementIds, ElementId typeId)
        {
            var changed = new Dictionary<ElementId, ElementId>();
            foreach (ElementId id in elementIds)
            {
                Element element = document.GetElement(id);
                if (element == null)
                    continue;
                element.ChangeTypeId(typeId);
                changed[id] = id;
            }
            return changed;
        }
    }
}
