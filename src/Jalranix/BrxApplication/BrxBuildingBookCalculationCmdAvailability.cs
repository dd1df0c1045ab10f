using Jalranix.BrxEnums;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Jalranix.BrxApplication
{
    public class BrxBuildingBookCalculationCmdAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// The command is available when no category is selected or when the walls category is selected.
        /// </summary>
        public virtual System.Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {

            // If either argument is null, the command is unavailable.
            if (applicationData is null)
                  return false;

            if (selectedCategories is null)
                return false;

            // An empty category set means nothing is selected, so the command is available.
            if (selectedCategories.IsEmpty)
                return true;


            foreach (Category cat in selectedCategories)
            {
                // One wall category is enough, even when other categories are selected along with
                // it.
                if (cat.BuiltInCategory == BuiltInCategory.OST_Walls )
                {
                    return true;

                }
            }

            return false;

        }

    }
}
