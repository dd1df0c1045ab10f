/*
 * Enables a Revit external command only when nothing is selected: the command is available just
 * when the supplied category set is empty.
 */
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;

namespace Jalranix.RrxApplication
{
    public class RrxTestCmdAvailability : IExternalCommandAvailability
    {
        #region from IExternalCommandAvailability
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // A null argument disables the command rather than throwing.
            if (applicationData == null)
                return false;
            if (selectedCategories == null)
                return false;
            return (!selectedCategories.IsEmpty) ? false : true;
        }
        #endregion
    }
}
