// Revit API stand-in: a family's category.

namespace Autodesk.Revit.DB
{
    public partial class Family
    {
        /// <summary>The category of the family's instances (the model file's family category).</summary>
        public Category FamilyCategory => mFamilyCategory;
    }
}
