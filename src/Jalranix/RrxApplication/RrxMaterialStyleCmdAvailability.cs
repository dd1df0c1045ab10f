/*
 * Tells Revit when the material style command is enabled. It is enabled only when an application
 * object is given and the selected category set exists and is empty, so any selection or null
 * argument disables it.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace Jalranix.RrxApplication
{
    /// <summary>
    /// Material style IsCommandAvailable
    /// </summary>
    public class RrxMaterialStyleCmdAvailability : Autodesk.Revit.UI.IExternalCommandAvailability
    {
        /// <summary>
        /// IsCommandAvailable
        /// </summary>
        /// <param name="applicationData">Revit fill in</param>
        /// <param name="selectedCategories">class data</param>
        /// <returns></returns>
        public virtual bool IsCommandAvailable(UIApplication applicationData,
                CategorySet selectedCategories)
        {
            if (null == applicationData)
            {
                return false;
            }

            if (null == selectedCategories)
            {
                return false;
            }

            // An empty category set is the only case that returns true.
            if (true == selectedCategories.IsEmpty)
            {
                return true;
            }

            return false;
        }
    }
}
