/*
 * Decides whether an element's quantity ID tag is shown. It looks up the element's filter category
 * in the per-category quantity ID visibility flags of the building book options data, which comes
 * from the internationalization manager singleton.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    public class BrxBbiTagsVisibilityChecker : BrxTagsVisibilityChecker
    {
        private BrxBuildingBookOptionsData optionsData;

        public BrxBbiTagsVisibilityChecker()
        {
            // Taken once, at construction. If the manager has no building book options data at
            // that moment, this stays null and every later check returns kInvalidInput.
            optionsData = BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
        }

        // Check if a quantity ID should be visible for a graphical object
        public override unsafe Jalranix.BrxEnums.ResultStatus checkQIDVisibility(Autodesk.Revit.DB.Element elem, bool* isVisible)
        {
            // Set the default value for visibility
            *isVisible = true;

            // On either invalid-input return, *isVisible keeps the default true set above.
            if (null == elem)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            if (null == optionsData)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            // Retrieve the quantity id visibility mode
            EFilterCategory filterCategory = BrxBuildingbookUtil.getElementFilterCategory(elem);

            // An unresolved category (-1) falls back to the walls flag. For example, an element
            // with no filter category shows its ID exactly when walls do.
            EFilterCategory categoryInput = (-1 == (int)filterCategory) ? EFilterCategory.kBasic_Walls : filterCategory;

            *isVisible = optionsData.get_QuantityIdVisibilityByCategory(categoryInput);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
    }
}
