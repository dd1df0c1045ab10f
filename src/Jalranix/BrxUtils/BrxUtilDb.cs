/*
 * Static helpers shared across the code: tolerant and null-aware comparisons that return
 * CompareStatus, finding the assembly folder and opening a compiled help file relative to it,
 * digit and label-number helpers, and a lazily loaded set of debug flags kept in the current
 * user's registry. saveDebugFlags only writes the instance that getDebugFlags cached, so a read
 * has to come first. BrxArrayContext extends BrxArray so that one key set is kept in several
 * arrays, each tagged with a context number. Adding, removing and clearing reach every array,
 * while lookups pick one array through a protected context indexer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using Jalranix.BrxEnums;


namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Only static members and static state (unitConverter, mDebugFlags) live here, so any value
    /// set through this class is shared by all callers.
    /// </summary>
    public class BrxUtilDb
    {
        // db database scope

        public static BrxUnitBase unitConverter = new BrxUnit();


        // compare functions for basic types

        public static CompareStatus compare(Int64 x, Int64 y)
        {
            // Equal values return at once; otherwise -1 is flipped to 1 when x is larger, so
            // compare(5, 3) yields 1 and compare(3, 5) yields -1, cast straight to CompareStatus.
            if (x == y) return CompareStatus.kEquals;

            int nResult = -1;
            if (x >= y) nResult = -nResult;
            return (CompareStatus)nResult;
        }

        public static CompareStatus compare(int x, int y)
        {
            // Same -1/0/1 scheme as the Int64 overload: compare(2, 2) returns kEquals before any
            // sign is worked out.
            if (x == y) return CompareStatus.kEquals;

            int nResult = -1;
            if (x >= y) nResult = -nResult;
            return (CompareStatus)nResult;
        }

        public static CompareStatus compare(string x, string y, bool bCaseSensitive)
        {
            // Null sorts before any string: two nulls give 0, equal, while a null x with a
            // non-null y turns 0 into ~0, which is -1, the value used for smaller elsewhere.
            if (x == null)
            {
                int nResult = 0;
                if (y != null)
                {
                    nResult = ~nResult;
                }
                return (CompareStatus)nResult;
            }

            // Only y is null here, so any non-null x counts as bigger, mirroring the branch above.
            if (y == null)
            {
                return CompareStatus.kBigger;
            }

            // Lexicographical comparison
            int cmp = System.String.Compare(x, y, !bCaseSensitive);
            // String.Compare's third argument is ignoreCase, so it receives the negation of
            // bCaseSensitive; the sign of cmp is then folded to -1 or 1, so "b" against "a" gives
            // a positive cmp and thus 1.
            if (cmp == 0)
            {
                return CompareStatus.kEquals;
            }

            int status = -1;
            if (cmp >= 0)
            {
                status = -status;
            }
            return (CompareStatus)status;
        }

        // CompareStatus - compare this string with the other one:
        // kSmaller     - this << other
        // kEquals      - this == other
        // kBigger      - this >> other 
        public static CompareStatus compare(string x, string y)
        {
            // Passes true for bCaseSensitive, so this overload is case-sensitive: "A" and "a" are
            // not equal here.
            return compare(x, y, true);
        }

        /// <summary>
        /// compares two double values with respect to the tolerance. 
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns>kSmaller   -if this < other
        ///          kBigger    -if this > other
        ///          kEquals    -if this == other
        ///</returns>
        public static CompareStatus compare(double d1, double d2)
        {
            CompareStatus compareStatus;

            // The difference is NaN when either operand is NaN, and also when both are infinities
            // of the same sign; a NaN fails the < test, so those cases go on to the NaN branch.
            double dDiff = d1 - d2;
            // Values closer than the shared distance tolerance count as equal; with a tolerance
            // of, say, 0.001, compare(1.0, 1.0005) is kEquals, while compare(1.0, 1.002) takes the
            // sign of -0.002, which is -1.
            if (Math.Abs(dDiff) < BrxTolerance.tolerance().distanceTolerance())
            {
                return CompareStatus.kEquals;
            }

            // The difference is not within tolerance, check for NaN
            if (double.IsNaN(dDiff))
            {
                // Two NaNs compare as equal. Otherwise eNan starts at -1 and flips to 1 when d1 is
                // a number, so a NaN d1 gives -1 and a NaN d2 against a numeric d1 gives 1.
                if (double.IsNaN(d1) && double.IsNaN(d2))
                {
                    compareStatus = CompareStatus.kEquals;
                }
                else
                {
                    int eNan = -1;
                    if (!double.IsNaN(d1))
                        eNan = -eNan;
                    compareStatus = (CompareStatus)eNan;
                }
            }
            else
            {
                // return kSmaller or kBigger
                compareStatus = (CompareStatus)Math.Sign(dDiff);
            }

            return compareStatus;
        }

        /// <summary>
        /// Every predicate here goes through the tolerant compare, so values within tolerance are
        /// never smaller or bigger, only equal.
        /// </summary>
        public static bool isSmaller(double d1, double d2)
        {
            return (compare(d1, d2) == CompareStatus.kSmaller);
        }

        public static bool isSmallerOrEqual(double d1, double d2)
        {
            // Within tolerance counts as equal, so isSmallerOrEqual(1.0005, 1.0) is true under a
            // 0.001 tolerance even though d1 is numerically larger.
            return (compare(d1, d2) == CompareStatus.kSmaller ||
                    compare(d1, d2) == CompareStatus.kEquals);
        }

        public static bool isEqual(double d1, double d2)
        {
            return (compare(d1, d2) == CompareStatus.kEquals);
        }

        public static bool isBigger(double d1, double d2)
        {
            return (compare(d1, d2) == CompareStatus.kBigger);
        }

        public static bool isBiggerOrEqual(double d1, double d2)
        {
            // Following compare's NaN rule, a numeric d1 against a NaN d2 returns true, and a NaN
            // d1 against a number returns false.
            switch (compare(d1, d2))
            {
                case CompareStatus.kBigger:
                case CompareStatus.kEquals:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        // e.g.: (rel revit:) C:\Programme\Autodesk\RevitArchitecture 2019\RevitExtendedApplications\en-us\BrxBuildingBook
        //       (rel autocad:) C:\ProgramData\Autodesk\ApplicationPlugins
        /// </summary>
        public static string getRevitExtendedApplicationPath()
        {
            // The folder comes from where this assembly was loaded, not from the running
            // executable.
            var thisAssembly = typeof(BrxUtilDb).Assembly;
            string path = thisAssembly.Location;
            if (path == null)
                return null;

            // A trailing backslash is added so callers can append file names directly;
            // C:\x\app\bin\Lib.dll becomes C:\x\app\bin\.
            path = Path.GetDirectoryName(path) + '\\';
            if (path == null)
                return null;

            return path;
        }

        /// <summary>
        /// opens the chm help to specific subject
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="helpFile"></param>
        /// <param name="helpPage"></param>
        public static void showHelpPage(Control sender, String helpFile, String helpPage)
        {
            if (sender == null || helpFile == null || helpPage == null)
                return;

            // Any null argument or unresolved folder makes the method return silently without
            // showing anything.
            var path = getRevitExtendedApplicationPath();
            if (path == null)
                return;

            // Lowering the case only changes the string; Windows paths are case-insensitive by
            // default, so the same folder is still found.
            path = path.ToLower();
            if (path == null)
                return;

            // Because the path ends in a separator, GetParent returns the assembly folder itself,
            // and its Parent is one level up; for c:\x\app\bin\ the file resolves to
            // c:\x\app\Help\ followed by helpFile.
            var info = Directory.GetParent(path);
            if (info == null)
                return;
            var parts = info.Parent;
            if (parts == null)
                return;

            var fullHelpFilePath = parts.FullName + @"\Help\" + helpFile;
            if (fullHelpFilePath == null)
                return;

            // helpPage goes in as the ShowHelp keyword argument, and sender is the parent control
            // of the help window.
            Help.ShowHelp(sender, fullHelpFilePath, helpPage);
        }

        // to be directly used within C# projects
        public static bool isNumber(System.Char ch)
        {
            // Only the ASCII digits 0-9 pass, unlike char.IsDigit, which also accepts other
            // Unicode decimal digits.
            bool retBool = true;
            if ("0123456789".IndexOf(ch) < 0)
                retBool = false;

            return retBool;
        }

        /// <summary>
        /// Makes a formatted text including leading zeros, prefix and suffix.
        /// </summary>
        /// <param name="prefix">can be en empty string</param>
        /// <param name="suffix">can be en empty string</param>
        /// <param name="leadingZeros">minLength = length(nr) + leadingZeros</param>
        /// <param name="nr"></param>
        /// <returns></returns>
        public static String buildFormatedText(String prefix, String suffix, int leadingZeros, int nr)
        {
            String retStr = "";
            if (leadingZeros > 0)
            {
                // PadLeft on the empty string yields exactly leadingZeros zeros, and the full
                // number follows, so the zeros are added whatever its length: prefix "R", suffix
                // "a", leadingZeros 2 and nr 7 give "R007a".
                retStr = retStr.PadLeft(leadingZeros, '0');
            }

            int minLength = nr;
            retStr += minLength.ToString();

            // A null or empty prefix or suffix is simply skipped.
            if (!String.IsNullOrEmpty(prefix))
                retStr = prefix + retStr;

            if (!String.IsNullOrEmpty(suffix))
                retStr += suffix;

            return retStr;
        }

        /// <summary>
        /// Where str is matchStr followed by a number (spaces around it allowed), maxIndex is
        /// raised to that number: "Room 3" against "Room" gives at least 3.
        /// </summary>
        public static ResultStatus getMaxIndex(string str, string matchStr, ref int maxIndex)
        {
            // A null input returns kNullReference and leaves maxIndex unchanged.
            if (str == null || matchStr == null)
                return ResultStatus.kNullReference;
            // The ordinal prefix match is case-sensitive, so "room 3" does not match "Room".
            if (!str.StartsWith(matchStr, StringComparison.Ordinal))
                return ResultStatus.kNotFound;
            int nr;
            // TryParse fails on an empty remainder or trailing text, so "Room" and "Room 3a" give
            // kNotNumeric; a signed remainder such as "Room -2" parses.
            if (!int.TryParse(str.Substring(matchStr.Length).Trim(), out nr))
                return ResultStatus.kNotNumeric;
            // maxIndex only ever grows, so calling this over a list keeps the largest match:
            // starting at 0 and seeing "Room 3", "Room 7", "Room 5" ends at 7.
            if (nr > maxIndex)
                maxIndex = nr;
            return ResultStatus.kOk;
        }

        // ======================================================================
        // debug flags


        protected static BrxBitFlag mDebugFlags = null;

        /// <summary>
        /// Each member is a bit position in the BrxBitFlag, and kSize counts them and sizes the
        /// flags. The hex notes are the matching masks, 1 shifted left by the position, so
        /// kRoombook_CalculationTypeProfiling at position 3 is 0x0008. kFirst shares the value of
        /// the first flag.
        /// </summary>
        public enum EDebugFlags : int
        {
            kFirst = 0,
            kGeneric_IgnoreAllASSERTS = kFirst,                  // 0x0001
            kGeneric_ShowDebugTexts,                             // 0x0002

            kRoombook_CalculationTypeListAllParameters,          // 0x0004 : calculation type list all parameters
            kRoombook_CalculationTypeProfiling,                  // 0x0008 : calculation profiling
            kRoombook_CalculationTypeShowStopwatch,              // 0x0010 : show StopWatch after calculation
            kRoombook_SchemeStorage,                             // 0x0020 : Old storage mechanism for ObjectIdData

            kSize
        }

        /**
         * @brief Single instance of debug flags, which are stored in the user's registry profile.
         * The instance is created, if its value is null, and default values are initialized if needed.
         *
         * @return BrxBitFlags debugFlags object
         */
        public static BrxBitFlag getDebugFlags()
        {
            // Created once with kSize bits, then returned unchanged by every later call, and it is
            // the instance saveDebugFlags writes.
            if (mDebugFlags == null)
            {
                mDebugFlags = new BrxBitFlag((uint)EDebugFlags.kSize);

                {
                    Microsoft.Win32.RegistryKey? registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Autodesk\\BuildingbookRevit\\27.0" + "\\_Debug_Status_");
                    object? registryValue;
                    int? debugFlags;

                    // A missing registry key leaves the freshly constructed flags as they are.
                    if (registryKey != null)
                    {
                        // default Value is TRUE, if BrxDB debug tool was never opened
                        registryValue = registryKey.GetValue("DebugFlags", true);
                        // Registry DWORD values come back as int, while the default true is a
                        // bool, so when DebugFlags is absent the type check fails and the
                        // constructed defaults stay.
                        if (registryValue != null && (registryValue.GetType() == typeof(int)))
                        {
                            debugFlags = (int)registryValue;
                            // The whole stored integer is assigned, so each set bit turns on the
                            // flag at that position.
                            mDebugFlags.op_Assign(debugFlags.Value);
                        }
                    }
                }
            }

            return mDebugFlags;
        }

        /**
         * @brief set debug flags to registry
         * Save debugFlags instance to the user's registry
         */
        public static void saveDebugFlags()
        {
            // Nothing is written until getDebugFlags has created the instance.
            if (mDebugFlags != null)
            {
                // save flags
                Microsoft.Win32.RegistryKey? registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Autodesk\\BuildingbookRevit\\27.0" + @"\_Debug_Status_");

                // CreateSubKey opens the key for writing, or creates it, at the same path
                // getDebugFlags reads; SetValue with an int stores a DWORD, which the int check on
                // reading accepts.
                if (registryKey != null)
                {
                    string name = "DebugFlags";
                    registryKey.SetValue(name, mDebugFlags.toInt());
                }
            }
        }

        /**
         * @brief description text of a specific debug flag
         * 
         * @param flag bit
         */
        public static String? debugFlagToString(EDebugFlags flag)
        {
            // kFirst gets the same text as kGeneric_IgnoreAllASSERTS because they share a value;
            // kSize and any undefined value return null.
            if (flag == EDebugFlags.kGeneric_IgnoreAllASSERTS)
                return "Generic : Ignore all ASSERT messages";
            else if (flag == EDebugFlags.kGeneric_ShowDebugTexts)
                return "Generic : show debug messages";

            else if (flag == EDebugFlags.kRoombook_CalculationTypeListAllParameters)
                return "RoomBook : calculation type list all parameters";
            else if (flag == EDebugFlags.kRoombook_CalculationTypeProfiling)
                return "RoomBook : calculation profiling";
            else if (flag == EDebugFlags.kRoombook_CalculationTypeShowStopwatch)
                return "RoomBook : show StopWatch after calculation";
            else if (flag == EDebugFlags.kRoombook_SchemeStorage)
                return "RoomBook : Old storage mechanism for ObjectIdData  ";
            else
                return null;
        }
    }


    /// <summary>
    /// The base object holds the keys for the first context, and mArrays holds one further BrxArray
    /// per extra context, each with its own uniqueness setting.
    /// </summary>
    public class BrxArrayContext : BrxArray
    {

        public BrxArrayContext(Boolean bUniqueNames1, int context1,
                                Boolean bUniqueNames2, int context2,
                                 Boolean bUniqueNames3, int context3
                                )
        {
            // The list is created first because addArray appends to it inside the try block.
            mArrays = new List<BrxArray>();

            // StoreObject may thow an exception but base class is instantiated
            // in this situartion we manualy dispose to avoid a memory leak
            bool isManaged = false;
            // If addArray throws, isManaged stays false, so the finally disposes the half-built
            // object before the exception reaches the caller.
            try
            {
                mbUniqueNames = bUniqueNames1;
                // The base array gets non-double keys, sorted order and context1 as its context,
                // which the indexer checks before mArrays.
                mbKeyIsDouble = false;
                mbIsSorted = true;
                mnContext = context1;
                addArray(bUniqueNames2, context2);
                addArray(bUniqueNames3, context3);
                isManaged = true;
            }
            finally
            {
                if (!isManaged)
                    this.Dispose( true );
            }
        }
        /// <summary>
        /// The same steps as the three-context constructor, with one context array fewer.
        /// </summary>
        public BrxArrayContext(Boolean bUniqueNames1, int context1,
                                Boolean bUniqueNames2, int context2)
        {
            mArrays = new List<BrxArray>();

            // StoreObject may thow an exception but base class is instantiated
            // in this situartion we manualy dispose to avoid a memory leak
            bool isManaged = false;
            try
            {
                mbUniqueNames = bUniqueNames1;
                mbKeyIsDouble = false;
                mbIsSorted = true;
                mnContext = context1;
                addArray(bUniqueNames2, context2);
                isManaged = true;
            }
            finally
            {
                if (!isManaged)
                    this.Dispose( true );
            }
        }

        private void destroy()
        {
        }
        /// <summary>
        /// The key goes into the base array first and then into each context array, with the same
        /// index variable passed along; kOk is returned whatever the individual adds report.
        /// </summary>
        public override ResultStatus add(IComparable key)
        {
            int index = 0;
            base.add(key, ref index);
            foreach (var it in mArrays)
            {
                if (it != null)
                {
                    it.add(key, ref index);
                }
            }
            // GC.KeepAlive(this) keeps the instance reachable up to this point of the call.
            System.GC.KeepAlive(this);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// A null obj or an unknown context gives null; otherwise only the array of that context is
        /// searched.
        /// </summary>
        public IComparable get(Object obj, int context)
        {
            if (obj == null)
                return null;

            var retIComparable = this[context];
            if (retIComparable == null)
                return null;

            IComparable ret = retIComparable.get(obj);
            System.GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Uses the same context routing as get, and how index is range-checked is left to the
        /// chosen array's getAt.
        /// </summary>
        public IComparable getAt(int index, int context)
        {
            var retIComparable = this[context];
            if (retIComparable == null)
                return null;

            IComparable ret = retIComparable.getAt(index);
            System.GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// startIndex and endIndex are filled by the chosen array's getInterval; a null key or an
        /// unknown context returns kNullReference and leaves them unchanged.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus getInterval(Object key, ref int startIndex, ref int endIndex, int context)
        {
            if (key == null)
                return Jalranix.BrxEnums.ResultStatus.kNullReference;

            var pBrxArray = this[context];
            if (pBrxArray == null)
                return Jalranix.BrxEnums.ResultStatus.kNullReference;

            var retResult = pBrxArray.getInterval(key, ref startIndex, ref endIndex);
            System.GC.KeepAlive(this);
            return retResult;
        }

        /// <summary>
        /// The inherited remove(key, ref index) overload acts on the base array, then each context
        /// array removes the key with that index; the result is always kOk.
        /// </summary>
        public override ResultStatus remove(Object key)
        {
            int index = 0;
            remove(key, ref index);
            foreach (var it in mArrays)
            {
                if (it != null)
                {
                    it.remove(key, ref index);
                }
            }
            System.GC.KeepAlive(this);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Clears the base array and then every context array, so no context keeps keys the others
        /// lost.
        /// </summary>
        public override void removeAll()
        {
            base.removeAll();

            foreach (var it in mArrays)
            {
                if (it != null)
                {
                    it.removeAll();
                }
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// deleteAll runs on the base array only, and the context arrays are cleared with
        /// removeAll.
        /// </summary>
        public override void deleteAll()
        {
            base.deleteAll();

            foreach (var it in mArrays)
            {
                if (it != null)
                {
                    it.removeAll();
                }
            }
            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// get array by context
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [IndexerName("ArrayByContext")]
        protected BrxArray? this[int context]
        {
            get
            {
                // The base context is checked first, so it wins over a context array with the same
                // number; otherwise the first matching array is returned, and null means no array
                // has that context.
                if (base.mnContext == context)
                    return this;

                foreach (var it in mArrays)
                {
                    if (it != null && it.Context == context)
                    {
                        System.GC.KeepAlive(this);
                        return it;
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Each context array is built with true as its first argument plus the given uniqueness
        /// and context, and it is appended in call order.
        /// </summary>
        private void addArray(Boolean bUniqueNames, int context)
        {
            // StoreObject may thow an exception but base class is instantiated
            BrxArray pBrxArray = new BrxArray(true, bUniqueNames, context);
            if (pBrxArray != null)
            {
                mArrays.Add(pBrxArray);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Context arrays in constructor order; readonly fixes the list instance, not its contents.
        /// </summary>
        readonly List<BrxArray> mArrays;


        /// <summary>
        /// Both branches pass the disposing flag on to BrxArray.Dispose; this override gives
        /// mArrays no separate handling.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose( true );
                }
            }
            else
            {
                base.Dispose( false );
            }
        }
    }
}
