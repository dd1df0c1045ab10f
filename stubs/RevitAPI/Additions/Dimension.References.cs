// Revit API stand-in: a dimension's references and label.

namespace Autodesk.Revit.DB
{
    public partial class ReferenceArray : ObjectArray<Reference> { }

    public partial class Dimension
    {
        /// <summary>The references the dimension measures between (the model file sets them).</summary>
        public ReferenceArray References { get; internal set; } = new ReferenceArray();
        /// <summary>The family parameter that labels the dimension; null when none does.</summary>
        public FamilyParameter FamilyLabel { get; set; }
    }
}
