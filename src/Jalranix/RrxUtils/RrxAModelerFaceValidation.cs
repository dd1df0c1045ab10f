/*
 * Holds the inputs for a face check: a curve, a normal vector and a flag for applying a minimum
 * face area, each exposed through a read/write property. The constructor starts all three unset,
 * and nothing in this class reads them, so callers must fill the values in.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;

namespace Jalranix.RrxUtils
{
    public class RrxAModelerFaceValidation : Jalranix.RrxData.RrxProperties.RrxIDataValidation
    {
        protected Autodesk.Revit.DB.Curve mCurve;
        protected Autodesk.Revit.DB.XYZ mNormal;
        protected bool mbUseFaceMinimumArea;

        public RrxAModelerFaceValidation()
        {
            mCurve = null;
            mNormal = null;
            mbUseFaceMinimumArea = false;
        }
        public Autodesk.Revit.DB.Curve Curve 
        { 
            get{ return mCurve; } 
            set{ mCurve = value; }
        }
        public Autodesk.Revit.DB.XYZ Normal 
        { 
            get{ return mNormal; }
            set{ mNormal = value; }
        }
        public bool UseFaceMinimumArea 
        { 
            get{ return mbUseFaceMinimumArea; } 
            set{ mbUseFaceMinimumArea = value; }
        }
    }
}
