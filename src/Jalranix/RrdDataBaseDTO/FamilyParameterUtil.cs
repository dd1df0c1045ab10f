/*
 * Checks whether a Revit family symbol has the parameters a material group needs in a given
 * culture. Culture-specific names come from the materials data, standard-independent names come
 * from the caller, and each name is looked up on the symbol through a shared utility.
 */
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxUtils;

namespace Jalranix.RrdDataBaseDTO
{
    internal static class FamilyParameterUtil
    {
        /// <summary>
        /// Returns true if the family symbol has the source parameter (culture specific or
        /// standard independent) and, for every material number from 1 to materialNumber,
        /// the material parameter (culture specific or standard independent).
        /// </summary>
        internal static bool isFamilyParamsCompatibleWithTheGroupInCulture2(FamilySymbol familySymbol, Jalranix.RrxEnums.MaterialType materialType, Jalranix.RrxEnums.Culture culture, string sSourceStandardIndependent, string sMaterialStandardIndependent, int materialNumber)
        {
            Parameter sourceParameter = null;
            Parameter sourceParameterIndependent = null;
            Parameter materialParameter = null;
            Parameter materialParameterIndependent = null;

            // These names depend on both material type and culture.
            string sSourceParameterName = RrxMaterialsData.getSourceParameterName(materialType, culture);
            string sMaterialParameterName = RrxMaterialsData.getMaterialParameterName(materialType, culture);

            RrxUtil.getParameterByName(familySymbol, sSourceParameterName, ref sourceParameter);
            RrxUtil.getParameterByName(familySymbol, sSourceStandardIndependent, ref sourceParameterIndependent);
            // Either name is enough for the source parameter.
            if (sourceParameter == null && sourceParameterIndependent == null)
                return false;

            // Indexes start at 1. For a base name N and materialNumber 3, the names N 1, N 2 and N
            // 3 are checked. At 0 or below, the loop is skipped and only the source check decides.
            for (int i = 1; i <= materialNumber; i++)
            {
                RrxUtil.getParameterByName(familySymbol, sMaterialParameterName + " " + i.ToString(), ref materialParameter);
                RrxUtil.getParameterByName(familySymbol, sMaterialStandardIndependent + " " + i.ToString(), ref materialParameterIndependent);
                // The first index with neither name found ends the check with false.
                if (materialParameter == null && materialParameterIndependent == null)
                    return false;
            }
            return true;
        }
    }
}
