using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Checks the family groups share. Written from its caller (the material style family group):
    /// no copy of it stands in the project.
    /// </summary>
    public static class RrxFamilyGroupFunctions
    {
        /// <summary>
        /// True when the family type holds the material source and material parameters of the
        /// material type, under their names in the culture (sourceName and materialName when the
        /// culture names none). maxLength is not needed for the lookup by name.
        /// </summary>
        public static bool isFamilyParamsCompatibleWithTheGroupInCulture2(FamilySymbol familySymbol, MaterialType materialType, Culture culture, string sourceName, string materialName, int maxLength)
        {
            if (familySymbol == null)
                return false;
            string source = RrxMaterialsData.getSourceParameterName(materialType, culture);
            string material = RrxMaterialsData.getMaterialParameterName(materialType, culture);
            if (string.IsNullOrEmpty(source))
                source = sourceName;
            if (string.IsNullOrEmpty(material))
                material = materialName;
            return familySymbol.LookupParameter(source) != null && familySymbol.LookupParameter(material) != null;
        }
    }
}
