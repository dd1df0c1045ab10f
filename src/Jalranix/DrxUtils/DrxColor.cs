/*
 * Maps a DrxEnums.Colors value to a Revit Color, taken from a static table of nine entries that
 * getColor fills on its first call. Instances hold no state; the class is used through its static
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Jalranix.DrxUtils
{
    public class DrxColor : IDisposable
    {
        public DrxColor()
        {
        }

        public static Color getColor(DrxEnums.Colors color)
        {
            // The table is filled only while it is empty, so later calls reuse the same Color
            // objects.
            if (mColors.Count == 0)
            {
                mColors.Add(new Color(255, 0, 0));
                mColors.Add(new Color(255, 255, 0));
                mColors.Add(new Color(0, 255, 0));
                mColors.Add(new Color(0, 255, 255));
                mColors.Add(new Color(0, 0, 255));
                mColors.Add(new Color(255, 0, 255));
                mColors.Add(new Color(128, 128, 128));
                mColors.Add(new Color(192, 192, 192));
                mColors.Add(new Color(0, 0, 0));
            }

            // Values from 0 up to kNone pass the check. kNone gives Color.InvalidColorValue, and
            // any other value in range is used as a list index, so enum values below kNone must
            // fall within the nine entries. Values outside the range return null.
            if ((int)color >= 0 && (int)color <= (int)DrxEnums.Colors.kNone)
            {
                if (color == DrxEnums.Colors.kNone)
                {
                    return Color.InvalidColorValue;
                }
                return mColors[(int)color];
            }

            return null;
        }

        #region " Private Member Methods "

        private static readonly List<Color> mColors = new List<Color>();

        #endregion

        #region " Protected Member Methods "

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
            else
            {
                
            }
        }

        #endregion

        #region " IDisposable Implementation "

        public void Dispose()
        {
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
