// Revit API stand-in: a stacked wall's member walls.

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
