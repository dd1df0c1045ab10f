/*
 * Picks the annotation family that holds room assignment types and checks candidate families
 * against it. The constructor and reset set the family file and signature keys from the current
 * area calculation standard: the DIN277-2016 pair when the standard equals 153, the plain pair
 * otherwise. isFamilyCompatibleWithTheGroup accepts a family only if the base check passes and one
 * of its symbols carries the room type, calculation factor and comments parameters in the neutral
 * culture.
 */
using System;
using System.Collections.Generic;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers;

using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    public class DrxRoomAssignmentTypeFamilyGroup : DrxFamilyGroup
    {
        /// <summary>
        /// Value of CurrentStandard that switches to the DIN277-2016 file and signature keys.
        /// </summary>
        private const int RoomAssignmentStandardDIN277_2016 = 153;

        #region Construction Destruction

        public DrxRoomAssignmentTypeFamilyGroup()
            : base("FileFamilyRoomAssignmentType", "", DrxFamily.Type.kAnnotationSymbolType, "ParamRoomAssignmentsDachSignature", true, FamilyId.kACIRoomAssignmentType)
        {
            // With no options data the plain keys set by the base constructor stay in place.
            DrxAreaCalculationOptionsData lpOptions = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            if (lpOptions == null)
                return;
            if (lpOptions.CurrentStandard != RoomAssignmentStandardDIN277_2016)
                return;
            // Re-initializes over the keys the base constructor already set.
            init("FileFamilyRoomAssignmentTypeDIN277-2016", "", DrxFamily.Type.kAnnotationSymbolType, "ParamRoomAssignmentsDachSignatureDIN277-2016", true, FamilyId.kACIRoomAssignmentType);
        }
        private void Dispose()
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                Dispose();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// A failed base check or a null family returns false before any symbol is read.
        /// </summary>
        public override bool isFamilyCompatibleWithTheGroup(Family fam)
        {
            if (!base.isFamilyCompatibleWithTheGroup(fam))
                return false;

            if (fam == null)
                return false;

            ISet<ElementId> lIDs = fam.GetFamilySymbolIds();
            if (lIDs == null)
                return false;
            ElementId lID = null;
            if (lIDs.Count > 0)
            {
                // Takes the first id that isValidElementId accepts; if none does, lID is left at
                // the last id visited.
                foreach (ElementId lTestID in lIDs)
                {
                    lID = lTestID;
                    if (DrxUtil.isValidElementId(lTestID))
                    {
                        break;
                    }
                }
            }
            // Only a FamilySymbol can be checked; any other element, or none, makes the family
            // incompatible.
            FamilySymbol lFamilySymbol = DrxElementId.getElement(lID) as FamilySymbol;
            if (lFamilySymbol == null)
                return false;

            // The loop runs once, for kNeutral only.
            for (Culture culture = Culture.kNeutral; culture <= Culture.kNeutral; culture++)
            {
                if (isFamilyParamsCompatibleWithTheGroupInCulture(lFamilySymbol, culture))
                {
                    return true;
                }
            }
            return false;
        }

        public override void reset()
        {
            // The base reset runs first; init then reloads the keys from the standard current now,
            // so a changed standard takes effect here and not only at construction.
            base.reset();

            DrxAreaCalculationOptionsData lpOptions = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            if (lpOptions != null && lpOptions.CurrentStandard == RoomAssignmentStandardDIN277_2016)
            {
                init("FileFamilyRoomAssignmentTypeDIN277-2016", "", DrxFamily.Type.kAnnotationSymbolType, "ParamRoomAssignmentsDachSignatureDIN277-2016", true, FamilyId.kACIRoomAssignmentType);
            }
            else
            {
                init("FileFamilyRoomAssignmentType", "", DrxFamily.Type.kAnnotationSymbolType, "ParamRoomAssignmentsDachSignature", true, FamilyId.kACIRoomAssignmentType);
            }
	    }

        /// <summary>
        /// All three parameters must be found on the symbol; the first missing one ends the check
        /// with false.
        /// </summary>
        private bool isFamilyParamsCompatibleWithTheGroupInCulture(FamilySymbol familySymbol, Culture culture)
        {
            string paramNamePropertyDach = DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kRoomType, culture);

            Parameter param = null;
            if (DrxUtil.getParameterByName(familySymbol, paramNamePropertyDach, ref param) == ResultStatus.kOk && param != null)
            {
                string paramNamePropertyAussendach = DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kCalculationFactor, culture);
                if (DrxUtil.getParameterByName(familySymbol, paramNamePropertyAussendach, ref param) == ResultStatus.kOk && param != null)
                {
                    string paramNamePropertyWand = DrxRoomCategoryDictionaryItemData.getRoomAssignmentParameterName(RoomAssignmentType.kComments, culture);
                    if (DrxUtil.getParameterByName(familySymbol, paramNamePropertyWand, ref param) == ResultStatus.kOk && param != null)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            return false;

        }
        #endregion
    }
}
