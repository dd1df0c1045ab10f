/*
 * Holds the results for one height-under-roof representation: its type, outline and bottom
 * profiles, area, measured height and the curves used as height lines. Every field is a plain
 * settable property with no checks. The constructor starts with type kNone, zero area and null
 * profiles and lines, and Dispose has nothing of its own to release.
 */
using System;
using Jalranix.DrxGeometry;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    public class DrxHeightUnderRoofData : IDisposable

    {
        // Fields:

        private DrxHeightUnderRoofRepData.HeightUnderRoofRepTypes mRepType;
        private DrxGeProfile mProfile;
        private DrxGeProfile mBottomProfile;
        private double mdArea;

        private double mdMeasuredHeight;
        private CurveArray mHeightLines;

        // Constructors and destructor:

        public DrxHeightUnderRoofData()
        {
            mRepType = DrxHeightUnderRoofRepData.HeightUnderRoofRepTypes.kNone;
            mdArea = 0.0;
            mProfile = null;
            mBottomProfile = null;
            // mdMeasuredHeight is not assigned here and keeps the field default of 0.0.
            mHeightLines = null;
        }

        // C# properties:

        public DrxHeightUnderRoofRepData.HeightUnderRoofRepTypes RepType { get { return mRepType; } set { mRepType = value; } }
        public DrxGeProfile Profile { get { return mProfile; } set { mProfile = value; } }
        public DrxGeProfile BottomProfile { get { return mBottomProfile; } set { mBottomProfile = value; } }
        public double Area { get { return mdArea; } set { mdArea = value; } }

        public double MeasuredHeight { get { return mdMeasuredHeight; } set { mdMeasuredHeight = value; } }
        public CurveArray HeightLines { get { return mHeightLines; } set { mHeightLines = value; } }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
