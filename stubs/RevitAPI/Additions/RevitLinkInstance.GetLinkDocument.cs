// Revit API stand-in: a link's document.

namespace Autodesk.Revit.DB
{
    public partial class RevitLinkInstance
    {
        /// <summary>The stand-in's models hold no linked models: a link is never loaded.</summary>
        public Document GetLinkDocument() => null;
    }
}
