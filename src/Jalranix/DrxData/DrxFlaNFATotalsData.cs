using System.Runtime.InteropServices;
using Jalranix.DrxEnums;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxUtils;
namespace Jalranix.DrxData
{
    /// <summary>
    /// Stores Net Floor Area totals data grouped by Height computable.
    /// </summary>
    public class DrxFlaNFATotalsData
    {
        /// <summary>
        /// Totals are kept apart by height computable: rooms marked yes go to mHigh, every other
        /// value, including anything that is not yes, goes to mLow.
        /// </summary>
        private DrxFloorDataBase mLow;
        private DrxFloorDataBase mHigh;

        public DrxFlaNFATotalsData()
        {
            mLow = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
            mHigh = DrxFloorDataBase.createInstance() ?? new DrxFloorDataBase();
            reset();
        }

        /// <summary>
        /// Resets all internal fields to their initial values.
        /// </summary>
        public void reset()
        {
            mLow.reset();
            mHigh.reset();          
        }

        /// <summary>
        /// Stores the given area and height computable for the totals data.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="heightComputable"></param>
        public void addAreaAndHeightComputable(double area, double areaWORed, int pieces, YesNo heightComputable)
        {
            // Any value other than YesNo.kYes counts as low, so an unset flag adds to mLow rather
            // than being dropped.
            if (heightComputable == YesNo.kYes)
                mHigh.addArea(area, areaWORed, pieces);
            else
                mLow.addArea(area, areaWORed, pieces);            
        }

        /// <summary>
        /// Stores the given area and height computable for the totals data.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="heightComputable"></param>
        public void addAreaAndHeightComputable(double area, YesNo heightComputable)
        {
            if (heightComputable == YesNo.kYes)
                mHigh.addArea(area);
            else
                mLow.addArea(area);            
        }

        /// <summary>
        /// Gets the area for the totals data.
        /// </summary>
        /// <param name="heightComputable"></param>
        public double getAreaAndHeightComputable(ref double areaWORed, ref int pieces, YesNo heightComputable)
        {
            // The ref outputs are always overwritten from the chosen bucket, so values the caller
            // passes in are discarded.
            double area;
            if (heightComputable == YesNo.kYes)
            {
                areaWORed = mHigh.AreaWOReduction;
                pieces = mHigh.Pieces;
                area = mHigh.getArea();
            }
            else
            {
                areaWORed = mLow.AreaWOReduction;
                pieces = mLow.Pieces;
                area = mLow.getArea();
            }
            return area;
        }

        /// <summary>
        /// Gets the area for the totals data.
        /// </summary>
        /// <param name="heightComputable"></param>
        public double getAreaAndHeightComputable(YesNo heightComputable)
        {
            return heightComputable == YesNo.kYes ? mHigh.getArea() : mLow.getArea();
        }

        /// <summary>
        /// Determines whether there exists any totals data with an area of that height computable.
        /// </summary>
        /// <param name="heightComputable"></param>
        /// <param name="arr"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool hasAreaByHeightComputable(YesNo heightComputable, DrxStringArray arr)
        {
            int i;
            string str = null;
            object info = null;
            // Returns true on the first entry whose totals hold an area for that height; entries
            // with a null key or with info that is not a totals object are skipped.
            for (i = 0; i < arr.Count; ++i)            
            {
                arr.getAt(i, ref str, ref info);
                if (str != null)
                {
                    DrxFlaNFATotalsData data = info as DrxFlaNFATotalsData;
                    if (data != null)
                    {
                        if (data.hasAreaByHeightComputable(heightComputable))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the totals data has an area of that height computable.
        /// </summary>
        /// <param name="heightComputable"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool hasAreaByHeightComputable(YesNo heightComputable)
        {
            return heightComputable == YesNo.kYes ? mHigh.hasArea() : mLow.hasArea();
        }

        /// <summary>
        /// Obtains the format data totals for an string as info.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="arr"></param>
        /// <returns></returns>
        static public DrxFlaNFATotalsData getFromStringArrayAsInfo(string str, DrxStringArray arr)
        {
            // A null key yields null without touching the array, so callers must treat null as a
            // failure.
            if (str == null)
            {
                return null;
            }

            object info = arr.getAt(str);

            DrxFlaNFATotalsData data;

            // The entry is created and inserted in sorted order on first use, so repeated calls
            // with the same key add to one shared totals object.
            if (info == null)
            {
                data = new DrxFlaNFATotalsData();
                arr.insertSorted(str, data, DrxStringArray.getStringComparer());
            }
            else
            {
                // If the key already maps to info of another type, this yields null rather than
                // replacing it.
                data = info as DrxFlaNFATotalsData;
            }

            return data;
        }
    }
}
