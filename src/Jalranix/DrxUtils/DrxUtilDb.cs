using System;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// Comparison helpers of the Drx family: each gives kSmaller, kEquals or kBigger for x
    /// against y.
    /// </summary>
    public partial class DrxUtilDb
    {
        /// <summary>
        /// The converter between internal values and the texts shown; a module sets its own.
        /// </summary>
        public static DrxUnitBase unitConverter = new DrxUnit();

        public static CompareStatus compare(long x, long y)
        {
            if (x == y) return CompareStatus.kEquals;
            return (x > y) ? CompareStatus.kBigger : CompareStatus.kSmaller;
        }

        public static CompareStatus compare(int x, int y)
        {
            if (x == y) return CompareStatus.kEquals;
            return (x > y) ? CompareStatus.kBigger : CompareStatus.kSmaller;
        }

        /// <summary>
        /// A null string sorts before any other; only the sign of string.Compare is kept.
        /// </summary>
        public static CompareStatus compare(string x, string y, bool bCaseSensitive)
        {
            if (x == null)
            {
                return (y == null) ? CompareStatus.kEquals : CompareStatus.kSmaller;
            }
            if (y == null)
            {
                return CompareStatus.kBigger;
            }
            int comp = string.Compare(x, y, bCaseSensitive == false);
            if (comp == 0) return CompareStatus.kEquals;
            return (comp > 0) ? CompareStatus.kBigger : CompareStatus.kSmaller;
        }

        /// <summary>
        /// The default comparison is case sensitive.
        /// </summary>
        public static CompareStatus compare(string x, string y)
        {
            return compare(x, y, true);
        }

        /// <summary>
        /// Values closer than the distance tolerance count as equal. Two NaNs are equal, and a
        /// number sorts after NaN.
        /// </summary>
        public static CompareStatus compare(double d1, double d2)
        {
            double diff = d1 - d2;
            if (Math.Abs(diff) < DrxTolerance.tolerance().distanceTolerance()) return CompareStatus.kEquals;
            if (double.IsNaN(diff))
            {
                if (double.IsNaN(d1) && double.IsNaN(d2)) return CompareStatus.kEquals;
                return double.IsNaN(d1) ? CompareStatus.kSmaller : CompareStatus.kBigger;
            }
            return (CompareStatus)Math.Sign(diff);
        }

        /// <summary>
        /// Values within the distance tolerance of each other are equal, never smaller or bigger.
        /// </summary>
        public static bool isSmaller(double d1, double d2)
        {
            return compare(d1, d2) == CompareStatus.kSmaller;
        }

        public static bool isSmallerOrEqual(double d1, double d2)
        {
            return compare(d1, d2) != CompareStatus.kBigger;
        }

        public static bool isEqual(double d1, double d2)
        {
            return compare(d1, d2) == CompareStatus.kEquals;
        }

        public static bool isBigger(double d1, double d2)
        {
            return compare(d1, d2) == CompareStatus.kBigger;
        }

        public static bool isBiggerOrEqual(double d1, double d2)
        {
            return compare(d1, d2) != CompareStatus.kSmaller;
        }
    }
}
