/*
 * Answers Revit's family-load prompts for an already loaded family or shared family with false and
 * no parameter overwrite, so the existing family is kept instead of being reloaded.
 */
namespace Jalranix.DrxUtils
{
    using Autodesk.Revit.DB;

    public class DrxFamilyLoadOptions : IFamilyLoadOptions
    {
        public virtual bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = default(bool);
            return false;
        }

        public virtual bool OnSharedFamilyFound(Autodesk.Revit.DB.Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
        {
            source = default(FamilySource);
            overwriteParameterValues = default(bool);
            return false;
        }
    }
}
