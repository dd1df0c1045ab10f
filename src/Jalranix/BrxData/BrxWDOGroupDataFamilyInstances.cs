/*
 * Holds one group of family instances whose parameter sets compared equal, plus values computed
 * for the group: opening bodies, geometry, boundary curves, width, height, area, circumference,
 * void extrusion and opening counts, a highlight profile and plane, and materials. ElemParams
 * keeps the parameter set that serves as the group's key; BrxWDOGroupDataFamilyType.add compares
 * new elements against it. All members are plain get/set storage, and Dispose runs only the empty
 * denit hook.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxWDOGroupDataFamilyInstances : IDisposable
    {
        public BrxWDOGroupDataFamilyInstances()
        {
            // Containers start empty and counters at zero, so a new group can be filled at once.
            // Width, height, the flags and ElemParams keep their defaults (0, false, null) until
            // set.
            mElements = new BrxElementIdArray();
            mComputedOpeningBodies = new List<BrxSolid>();
            mComputedGeometry = new List<BrxSolid>();
            mBoundaryCurves = new CurveArrArray();
            mMaterials = new List<string>();
            mdComputedArea = 0;
            mdComputedCircumference = 0;
            mnVoidExtrusionsCount = 0;
            mnOpeningsCount = 0;
            mHighlightProfile = null;
            mHighlightPlane = null;
        }

        void denit()
        {

        }

        /// <summary>
        /// The property is read-only, so new members are added to this array in place.
        /// </summary>
        public BrxElementIdArray Elements { get { return mElements; } }

        /// <summary>
        /// The computed lists and curves can be replaced as a whole through their setters.
        /// </summary>
        public List<BrxSolid> ComputedOpeningBodies { get { return mComputedOpeningBodies; } set { mComputedOpeningBodies = value; } }

        public List<BrxSolid> ComputedGeometry { get { return mComputedGeometry; } set { mComputedGeometry = value; } }

        public CurveArrArray BoundaryCurves { get { return mBoundaryCurves; } set { mBoundaryCurves = value; } }

        public double ComputedWidth { get { return mdComputedWidth; } set { mdComputedWidth = value; } }

        public double ComputedHeight { get { return mdComputedHeight; } set { mdComputedHeight = value; } }

        public double ComputedArea { get { return mdComputedArea; } set { mdComputedArea = value; } }

        public double ComputedCircumference { get { return mdComputedCircumference; } set { mdComputedCircumference = value; } }

        public int VoidExtrusionsCount { get { return mnVoidExtrusionsCount; } set { mnVoidExtrusionsCount = value; } }

        public int OpeningsCount { get { return mnOpeningsCount; } set { mnOpeningsCount = value; } }

        public bool_t ComputeOpeningsFromFamilyFailed { get { return mbComputeOpeningsFromFamilyFailed; } set { mbComputeOpeningsFromFamilyFailed = value; } }

        public BrxGeProfile HighlightProfile { get { return mHighlightProfile; } set { mHighlightProfile = value; } }

        public Plane HighlightPlane { get { return mHighlightPlane; } set { mHighlightPlane = value; } }

        public bool_t ParametersFromFamilyGeometry { get { return mbParametersFromFamilyGeometry; } set { mbParametersFromFamilyGeometry = value; } }

        public List<string> Materials { get { return mMaterials; } set { mMaterials = value; } }

        /// <summary>
        /// BrxWDOGroupDataFamilyType.add sets this when it creates the group; later elements join
        /// the group only when their parameter set compares equal to it.
        /// </summary>
        public BrxParameterArray ElemParams { get { return mElemParams; } set { mElemParams = value; } }

        /// <summary>
        /// Disposing only calls denit, which is empty.
        /// </summary>
        protected virtual void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                denit();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // These types store all family instances with consistent parameters.

        private BrxElementIdArray mElements;

        private List<BrxSolid> mComputedOpeningBodies;

        private List<BrxSolid> mComputedGeometry;

        private CurveArrArray mBoundaryCurves;

        private double mdComputedWidth;
        private double mdComputedHeight;
        private double mdComputedArea;

        private double mdComputedCircumference;

        private int mnVoidExtrusionsCount;
        private int mnOpeningsCount;

        private bool_t mbComputeOpeningsFromFamilyFailed;

        private BrxGeProfile mHighlightProfile;
        private Plane mHighlightPlane;

        private bool_t mbParametersFromFamilyGeometry;

        private List<string> mMaterials;

        private BrxParameterArray mElemParams;
    }
}
