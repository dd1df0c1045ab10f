/*
 * Collects static helpers: three-way comparisons for integers, strings and tolerance-based
 * doubles, with boolean wrappers over the double comparison, numbered-name building and parsing,
 * and a help-file launcher located relative to the executing assembly. It also keeps a set of
 * debug flags in a per-user registry key. getDebugFlags reads those flags once into the static
 * mDebugFlags, and saveDebugFlags writes that cached object back, so saving has effect only after
 * getDebugFlags has run. Both build their key from getRegistryPath, which depends on the current
 * project reported by RrxResourceManagerProvider.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

using System.Windows.Forms;

namespace Jalranix.RrxUtils
{
    public class RrxUtilDb
    {
        // --------------------------------------------------------------------
        #region comparission function
        // --------------------------------------------------------------------
        public static RrxEnums.CompareStatus compare(long x, long y)
        {
            // Unequal values map to -1 or 1 cast to CompareStatus; because x differs from y here,
            // x >= y means x > y. compare(3, 7) gives -1 and compare(7, 3) gives 1.
            if (x == y) return CompareStatus.kEquals;
            else
            {
                int result = -1;
                if (x >= y) result = -result;

                return (CompareStatus)(result);
            }
        }

        //--------------------------------------------------------------------
        public static RrxEnums.CompareStatus compare(int x, int y)
        {
            if (x == y) return CompareStatus.kEquals;
            else
            {
                int result = -1;
                if (x >= y) result = -result;

                return (CompareStatus)(result);
            }
        }

        //--------------------------------------------------------------------
        public static RrxEnums.CompareStatus compare(string x, string y, bool bCaseSensitive)
        {
            // Two nulls are equal, a non-null x against a null y gives kBigger, and a null x
            // against a string returns the bitwise complement of kEquals.
            if (x == null)
            {
                return (y == null) ? CompareStatus.kEquals : ~CompareStatus.kEquals;
            }
            else
            {
                if (y == null)
                {
                    return CompareStatus.kBigger;
                }
                else
                {
                    // The third argument of string.Compare means ignore case, hence the negation,
                    // and only the sign of its result is kept; compare("abc", "ABC", false) gives
                    // kEquals.
                    int comp = string.Compare(x, y, bCaseSensitive == false);
                    if (comp == 0)
                        return CompareStatus.kEquals;
                    else
                    {
                        int result = -1;
                        if (comp >= 0) result = -result;

                        return (CompareStatus)(result);
                    }
                }
            }
        }

        //--------------------------------------------------------------------
        public static RrxEnums.CompareStatus compare(string x, string y)
        {
            return compare(x, y, true);
        }

        //--------------------------------------------------------------------
        public static RrxEnums.CompareStatus compare(double d1, double d2)
        {
            double msg = d1 - d2;
            // Differences smaller than the distance tolerance count as equal whatever their sign.
            // A NaN operand makes the difference NaN, which fails this test and reaches the branch
            // below.
            if (Math.Abs(msg) < RrxTolerance.tolerance().distanceTolerance()) return RrxEnums.CompareStatus.kEquals;
            if (Double.IsNaN(msg)) {
                // Two NaNs are equal, and a NaN on one side sorts as smaller: compare(NaN, 1)
                // gives -1 and compare(1, NaN) gives 1.
                if (Double.IsNaN(d1) && Double.IsNaN(d2)) return CompareStatus.kEquals;
                else
                {
                    int result = -1;
                    if (!Double.IsNaN(d1)) result = -result;

                    return (CompareStatus)(result);
                }
            } else {
                // Otherwise the sign of the difference is the result, so compare(5, 2) gives 1
                // when 3 exceeds the tolerance.
                return (CompareStatus)(Math.Sign(msg));
            }
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isSmaller(double d1, double d2)
        {
            // These wrappers inherit the tolerance, so isSmaller is false and isEqual is true for
            // values within tolerance of each other.
            return compare(d1, d2) == CompareStatus.kSmaller;
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isSmallerOrEqual(double d1, double d2)
        {
            return ((compare(d1, d2) == CompareStatus.kSmaller) || (compare(d1, d2) == CompareStatus.kEquals));
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isEqual(double d1, double d2)
        {
            return compare(d1, d2) == CompareStatus.kEquals;
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isBigger(double d1, double d2)
        {
            return compare(d1, d2) == CompareStatus.kBigger;
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isBiggerOrEqual(double d1, double d2)
        {
            CompareStatus comp = compare(d1, d2);
            return comp == CompareStatus.kBigger ||
                   comp == CompareStatus.kEquals;
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool equals(List<int> arr1, List<int> arr2)
        {
            // A null list on either side gives false, even when both are null. Otherwise lists
            // match only with the same count and the same values in the same order, so [1,2] and
            // [2,1] differ.
            if (arr1 == null) return false;
            if (arr2 == null) return false;

            if (arr1.Count != arr2.Count) return false;

            for (int i = 0, count = arr1.Count; i < count; i++)
            {
                if (arr1[i] != arr2[i]) return false;
            }

            return true;
        }
        #endregion

        // --------------------------------------------------------------------
        public static RrxUnitBase unitConverter = new RrxUnit();

        // --------------------------------------------------------------------
        /// <summary>
        /// some C# Application may need RTE from another Project. Since ResourceManager.RTEMap is Managed , we would need 2 ResourceManagers to 
        //  keep track of those RTEMaps.
        /// Even worse: if those 2 Projects use the same manged intefaces, we would actually need 3 ResourceManagers.( at least if we want those two
        /// C#-Projects to work correct together with it possible to open 2 Revit-Projects with 2 differnent C#-Proejcts as Add_Ins.
        /// So: we provide here the Path of the addind. So Specific C#-Managers have different pathes(Adin.dlls)
        /// </summary>
        public static string getRevitExtendedApplicationPath()
        {
            // For an assembly at C:\App\Bin\X.dll the result is C:\App\Bin\ with the trailing
            // backslash, so callers can append file names directly.
            string assembly = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (assembly == null) return null;
            assembly = System.IO.Path.GetDirectoryName(assembly) + @"\";
            if (assembly == null) return null;
            return assembly;
        }

        // --------------------------------------------------------------------
        public static void showHelpPage(System.Windows.Forms.Control sender, string helpFile, string helpPage)
        {
            string path = getRevitExtendedApplicationPath();
            // If any argument or the path is null, no help is shown and nothing reports it.
            if (sender != null && helpFile != null && helpPage != null && path != null)
            {
                path = path.ToLower();

                if (path != null)
                {
                    // Because path ends in a backslash, Directory.GetParent returns the assembly
                    // folder itself, and Parent then steps one level up. For an assembly in
                    // C:\App\Bin, the help file is c:\app\Help\ followed by helpFile, with only
                    // the assembly part lowercased.
                    DirectoryInfo dirInfoParent = Directory.GetParent(path);
                    if (dirInfoParent != null)
                    {
                        dirInfoParent = dirInfoParent.Parent;
                        if (dirInfoParent != null)
                        {
                            string fullName = dirInfoParent.FullName + @"\Help\" + helpFile;
                            if (fullName != null)
                            {
                                System.Windows.Forms.Help.ShowHelp(sender, fullName, helpPage);
                            }
                        }
                    }
                }
            }
        }

        // --------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool isNumber(char ch)
        {
            // Only the ASCII digits 0 to 9 count; other Unicode digits give false.
            return "0123456789".IndexOf(ch) >= 0;
        }

        // --------------------------------------------------------------------
        public static string buildFormatedText(string prefix, string suffix, int leadingZeros, int nr)
        {
            string result = "";
            if (leadingZeros > 0)
            {
                // PadLeft on the empty string produces exactly leadingZeros zeros, which are
                // prepended whatever the number's width: prefix R, suffix a, leadingZeros 2 and nr
                // 7 give R007a, and nr 123 gives R00123a.
                result = result.PadLeft(leadingZeros, '0');
            }
            result += nr.ToString();
            if (!string.IsNullOrEmpty(prefix))
            {
                result = prefix + result;
            }
            if (!string.IsNullOrEmpty(suffix))
            {
                result += suffix;
            }
            return result;
        }

        // --------------------------------------------------------------------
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
            // The prefix test is ordinal and case-sensitive, so "wall 3" does not match "Wall".
            if (!str.StartsWith(matchStr, StringComparison.Ordinal))
            {
                return ResultStatus.kNotFound;
            }
            // Trim lets both "Wall 3" and "Wall3" match. At most nine digits are accepted, so nr
            // stays at or below 999999999 and cannot overflow int. An exact "Wall" leaves nothing
            // and "Wallpaper" leaves non-digits, and both give kNotNumeric.
            string rest = str.Substring(matchStr.Length).Trim();
            if (rest.Length == 0 || rest.Length > 9)
            {
                return ResultStatus.kNotNumeric;
            }
            int nr = 0;
            foreach (char ch in rest)
            {
                if (!isNumber(ch))
                {
                    return ResultStatus.kNotNumeric;
                }
                nr = nr * 10 + (ch - '0');
            }
            // maxIndex only grows: with maxIndex 5, "Wall 12" raises it to 12 and "Wall 3" leaves
            // it at 5, and both return kOk.
            if (nr > maxIndex)
            {
                maxIndex = nr;
            }
            return ResultStatus.kOk;
        }

        // --------------------------------------------------------------------
        /// <summary>
        /// text followed by the first number from startNumber on ("Office 2", "Office 3", ...) that
        /// names does not hold yet.
        /// </summary>
        public static string getNextNumberedText(string text, RrxArray names, int startNumber)
        {
            // Numbers are tried upward from startNumber. With names holding "Office 2" and "Office
            // 3" and startNumber 2, the result is "Office 4"; a null names returns text, a space
            // and startNumber at once.
            int nr = startNumber;
            string candidate = text + " " + nr;
            while (names != null && names.find(candidate))
            {
                nr++;
                candidate = text + " " + nr;
            }
            return candidate;
        }

        // -------------------------------------------------------------------
        public static RrxBitFlag getDebugFlags()
        {
            // Only the first call reads the registry; later calls return the cached object
            // unchanged.
            if (mDebugFlags == null)
            {
                // The flag count comes from kSize. Without the registry key or an integer value,
                // the flags keep whatever the new RrxBitFlag starts with.
                mDebugFlags = new RrxBitFlag((UInt32)(RrxUtilDb.EDebugFlags.kSize));
                object key = null;
                string nameOfKey = "DebugFlags"; //value

                RegistryKey regkey = Registry.CurrentUser.OpenSubKey(getRegistryPath() + @"\_Debug_Status_");
                if (regkey != null)
                {
                    // The default passed to GetValue is a bool, so a missing value returns true
                    // and fails the Int32 test. Only a value that the registry API returns as
                    // Int32 is copied into the flags.
                    key = regkey.GetValue(nameOfKey, true);
                    if (key != null && key.GetType() == typeof(Int32))
                    {
                        int flags = (Int32)key;
                        mDebugFlags.op_Assign(flags);
                    }
                }
            }
            return mDebugFlags;
        }

        // --------------------------------------------------------------------
        public static string debugFlagToString(EDebugFlags flag)
        {
            // kFirst shares value 0 with kGeneric_IgnoreAllASSERTS and so gets its label; kSize
            // and any value outside the list give null.
            if (flag == EDebugFlags.kGeneric_IgnoreAllASSERTS)
            {
                return "Generic : Ignore all ASSERT messages";
            }
            else if (flag == EDebugFlags.kGeneric_ShowDebugTexts)
            {
                return "Generic : show debug messages";
            }
            else if (flag == EDebugFlags.kRoombook_CalculationTypeListAllParameters)
            {
                return "RoomBook : calculation type list all parameters";
            }
            else if (flag == EDebugFlags.kRoombook_CalculationTypeProfiling)
            {
                return "RoomBook : calculation profiling";
            }
            else if (flag == EDebugFlags.kRoombook_CalculationTypeShowStopwatch)
            {
                return "RoomBook : show StopWatch after calculation";
            }
            else if (flag == EDebugFlags.kRoombook_SchemeStorage)
            {
                return "RoomBook : Old storage mechanism for ObjectIdData  ";
            }
            return null;
        }

        // --------------------------------------------------------------------
        public static void saveDebugFlags()
        {
            // Nothing is written until getDebugFlags has created the cached flags. CreateSubKey
            // opens the key or creates it, so the first save also creates the key.
            if (mDebugFlags != null)
            {
                RegistryKey regkey = Registry.CurrentUser.CreateSubKey(getRegistryPath() + @"\_Debug_Status_");
                if (regkey != null)
                {
                    string nameOfKey = "DebugFlags"; //value
                    regkey.SetValue(nameOfKey, mDebugFlags.toInt());
                }
            }
        }

        // --------------------------------------------------------------------
        protected static RrxBitFlag mDebugFlags = null;
        /// <summary>
        /// Entries 0 to 5 identify individual flags, and kSize follows the last one, giving the
        /// count that sizes the RrxBitFlag in getDebugFlags. New flags belong before kSize so that
        /// the count grows with them.
        /// </summary>
        public enum EDebugFlags : int
        {
            kFirst = 0,
            kGeneric_IgnoreAllASSERTS = 0,
            kGeneric_ShowDebugTexts = 1,

            kRoombook_CalculationTypeListAllParameters = 2,
            kRoombook_CalculationTypeProfiling = 3,
            kRoombook_CalculationTypeShowStopwatch = 4,
            kRoombook_SchemeStorage =5,
            kSize
        }

        // --------------------------------------------------------------------
        public static string getRegistryPath()
        {
            string path = @"SOFTWARE\Autodesk\";
            Projects project = RrxResourceManagerProvider.getCurrentProject();
            // Each project gets its own subkey, so flags saved under one project are not read
            // under the other; any other project falls back to a fixed placeholder subkey.
            if (project == Projects.kRoomBook)
            {
                path += @"RoombookRevit\27.0";
            }
            else if (project == Projects.kAreaCalculation)
            {
                path += @"AreabookRevit\27.0";
            }
            else
            {
                path += @"UnKnOwN_ReViT_PrOjEcT";
            }
            return path;
        }
    }
}
