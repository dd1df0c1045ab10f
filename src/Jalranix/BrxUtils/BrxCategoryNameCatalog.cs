/*
 * Maps built-in category ids to their enum member names. The static constructor fills the table
 * once from every BuiltInCategory value, and the lookup methods only read it afterwards.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.BrxUtils
{
    public class BrxCategoryNameCatalog
    {
        static Dictionary<int, string> mBuiltinCategoryNames = null;

        static BrxCategoryNameCatalog()
        {
            mBuiltinCategoryNames = new Dictionary<int, string>();

            foreach (int val in Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory)))
            {
                mBuiltinCategoryNames[val] = Enum.GetName(typeof(Autodesk.Revit.DB.BuiltInCategory), val);
            }
        }

        public static string GetNameForElementCategory(Element e)
        {
            return GetNameForCategory(e.Category);
        }

        public static string GetNameForCategory(Category cat)
        {
            string rv = null;

            if (cat == null)
            {
                return "Unknown";
            }

            int catId = cat.Id.IntegerValue;

            rv = null;
            // An id that is not a BuiltInCategory value leaves rv null, so this returns null,
            // while a null category returns "Unknown" above.
            mBuiltinCategoryNames.TryGetValue(catId, out rv);
            return rv;
        }

        public static string GetNameForCategory(int cat)
        {
            string rv = null;
            mBuiltinCategoryNames.TryGetValue(cat, out rv);
            return rv;
        }
    }
}
