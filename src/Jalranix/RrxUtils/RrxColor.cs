/*
 * Maps the Colors enumeration onto Revit Color values through a static nine-entry palette that is
 * filled on the first call to getColor and shared afterwards. The nine named colors index into
 * that palette. kNone gives Color.InvalidColorValue, and any other value gives null.
 */
using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// This class wraps a Revit API color.
    /// </summary>
    public class RrxColor : IDisposable
    {
        private static readonly List<Color> mColors = new List<Color>();

        public RrxColor()
        {
        }

        /// <summary>
        /// Colors enumeration is the RrxPadLibary indexes for the pad colors, so use it to index to colors.
        /// </summary>
        public static Color getColor(Colors color)
        {
            // The palette is filled only while it is empty and is never cleared, so each later
            // call reuses the same Color objects.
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
            switch (color)
            {
                case Colors.kRed:
                case Colors.kYellow:
                case Colors.kGreen:
                case Colors.kCyan:
                case Colors.kBlue:
                case Colors.kMagenta:
                case Colors.kDarkGray:
                case Colors.kLightGray:
                case Colors.kBlack:
                    // The enum value is used directly as a list index, so each named member's
                    // integer value must match its position in the fill order above. For example,
                    // value 3 returns (0,255,255).
                    return mColors[(int) color];
                case Colors.kNone:
                    return Color.InvalidColorValue;
                default:
                    return null;
            }
        }

        /// <summary>
        /// There is nothing to release. This exists so the public Dispose follows the standard
        /// disposable pattern and derived classes can override it.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
