using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// Enables the calculation options command when nothing is selected or when walls are among the
    /// selected categories.
    /// </summary>
    public class BrxBuildingBookCalcOptCmdAvailability : IExternalCommandAvailability
    {
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
            {
                return false;
            }

            if (selectedCategories == null)
            {
                return false;
            }

            // An empty selection counts as available, so the command can be run without picking
            // anything first.
            if (selectedCategories.IsEmpty)
            {
                return true;
            }

            // One wall category is enough. Any mix without walls makes the command unavailable.
            foreach (Category category in selectedCategories)
            {
                if (category.BuiltInCategory == BuiltInCategory.OST_Walls)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
