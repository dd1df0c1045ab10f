using System;
using System.IO;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// The Drx family's DrxUtilDb: numbered names and the help pages
    /// (getMaxIndex and showHelpPage).
    /// </summary>
    public partial class DrxUtilDb
    {
        /// <summary>
        /// Whether the host is the 2017 release.
        /// </summary>
        public static bool isAR2017()
        {
            Autodesk.Revit.ApplicationServices.Application application = DrxContext.currentContext().application();
            return application != null && application.VersionNumber == "2017";
        }

        /// <summary>
        /// Where str is matchStr followed by a number ("Wall 3" for "Wall"), maxIndex is raised to
        /// that number; any other str leaves it as it is.
        /// </summary>
        public static ResultStatus getMaxIndex(string str, string matchStr, ref int maxIndex)
        {
            if (str == null || matchStr == null)
            {
                return ResultStatus.kNullReference;
            }
            if (!str.StartsWith(matchStr, StringComparison.Ordinal))
            {
                return ResultStatus.kNotFound;
            }
            string rest = str.Substring(matchStr.Length).Trim();
            if (rest.Length == 0 || rest.Length > 9)
            {
                return ResultStatus.kNotNumeric;
            }
            int nr = 0;
            foreach (char ch in rest)
            {
                if (ch < '0' || ch > '9')
                {
                    return ResultStatus.kNotNumeric;
                }
                nr = nr * 10 + (ch - '0');
            }
            if (nr > maxIndex)
            {
                maxIndex = nr;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// text followed by the first number from startNumber on ("Office 2", "Office 3", ...) that
        /// names does not hold yet.
        /// </summary>
        public static string getNextNumberedText(string text, DrxArray names, int startNumber)
        {
            int nr = startNumber;
            string candidate = text + " " + nr;
            while (names != null && names.find(candidate))
            {
                nr++;
                candidate = text + " " + nr;
            }
            return candidate;
        }

        /// <summary>
        /// Shows helpPage of helpFile, which is looked for in the Help folder beside the add-in's
        /// folder; nothing is shown when an argument or the add-in path is missing.
        /// </summary>
        public static void showHelpPage(System.Windows.Forms.Control sender, string helpFile, string helpPage)
        {
            string path = getRevitExtendedApplicationPath();
            if (sender != null && helpFile != null && helpPage != null && path != null)
            {
                DirectoryInfo dirInfoParent = Directory.GetParent(path.ToLower());
                if (dirInfoParent != null && dirInfoParent.Parent != null)
                {
                    System.Windows.Forms.Help.ShowHelp(sender, dirInfoParent.Parent.FullName + @"\Help\" + helpFile, helpPage);
                }
            }
        }
    }
}
