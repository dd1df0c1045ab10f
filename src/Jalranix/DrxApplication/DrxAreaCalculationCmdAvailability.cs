/*
 * Decides whether the area calculation command is enabled. A null application or null category set
 * disables it, an empty selection enables it, and otherwise it is enabled only when a wall
 * category is among the selected categories.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.DrxApplication
{
    public class DrxAreaCalculationCmdAvailability : IExternalCommandAvailability
    {
        #region Public methods

        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (null == applicationData)
            {
                return false;
            }

            if (null == selectedCategories)
            {
                return false;
            }

            if (selectedCategories.IsEmpty)
            {
                return true; // empty selectedCategories means that entire thing is selected
            }

            // Return true if walls are selected
            foreach (Category category in selectedCategories)
            {
                // Each category's integer id is compared with the wall built-in category value,
                // and the first match ends the scan.
                if ((int)BuiltInCategory.OST_Walls == category.Id.IntegerValue)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
