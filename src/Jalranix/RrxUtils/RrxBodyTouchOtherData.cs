using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Analysis;
using Jalranix.RrxEnums;
using RrxGeom = Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// The container that holds the box and curves for use later in the
    /// calculation to see if the body touches any other bodies.
    /// </summary>
    public class RrxBodyTouchOtherData : IDisposable
    {
        /// <summary>
        /// The main body's THIS box
        /// </summary>
        public readonly RrxGeom.RrxBoundingBoxXYZ mBox = new RrxGeom.RrxBoundingBoxXYZ();

        /// <summary>
        /// The points that make up the ouline of the main body's THIS box
        /// as it intersects a THAT body.
        /// </summary>
        public readonly Autodesk.Revit.DB.CurveArrArray mCurves = new Autodesk.Revit.DB.CurveArrArray();

        public void ResetState()
        {
        }

        /// <summary>
        /// The box is disposed in finally, so it is still released if disposing the curves throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    mCurves.Dispose();
                }
                finally
                {
                    mBox.Dispose();
                }
            }
        }

        /// <summary>
        /// Only the managed path runs. The class has no finalizer, so SuppressFinalize has nothing
        /// to skip.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);              // Dispose of managed objects
            GC.SuppressFinalize(this);  // This object will already be cleaned up
        }
    }
}
