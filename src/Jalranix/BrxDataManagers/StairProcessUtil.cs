/*
 * Supports stair post-processing with comparison, ordering and cleanup helpers.
 * BrxStairPostprocessDataEqComparer treats two post-process entries as equal when their
 * Subcomponent values are equal, which makes it usable as a dictionary or set key.
 * BrxStairProcessData carries per-stair values, and ParallelCurvesPredicate and PointComparatorZYX
 * filter model curves and order points. Material cleanup is a chain: disposing a
 * BrxParamMaterialMap passes each entry to BrxParamWithMaterialPairDeleter, which hands the
 * material id to BrxMaterialDeleter. That deleter removes the element from BrxContext's current
 * document.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using BrxTrussUtils;
    using BrxProcessUtils;
    using Jalranix.BrxGeometry;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    //*****************************************************
    // class BrxStairPostprocessDataEqComparer
    //*****************************************************
    internal class BrxStairPostprocessDataEqComparer : IEqualityComparer<BrxStairSubcomponentPostProcessData>
    {
        //*****************************************************
        // Equals
        //*****************************************************
        public virtual bool Equals(BrxStairSubcomponentPostProcessData data0, BrxStairSubcomponentPostProcessData data1) =>
            data0.Subcomponent.Equals(data1.Subcomponent);
        //*****************************************************
        // GetHashCode
        //*****************************************************
        public virtual int GetHashCode(BrxStairSubcomponentPostProcessData data) =>
            data.Subcomponent.GetHashCode();
    }
}

namespace BrxProcessUtils
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Jalranix.BrxData;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUtils;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Jalranix.BrxDataManagers;
    
    //*****************************************************
    // struct BrxMaterialDeleter
    //*****************************************************
    internal struct BrxMaterialDeleter
    {
        //*****************************************************
        // op_FunctionCall
        //*****************************************************
        [SpecialName]
        public void op_FunctionCall(ElementId mtlId)
        {
            // A null or invalid id is skipped without touching the document.
            if ((mtlId != null) && (mtlId != ElementId.InvalidElementId))
            {
                try
                {
                    // An ApplicationException from Delete is swallowed, so one failed deletion
                    // does not stop the rest of a map's cleanup. Other exception types still
                    // propagate.
                    BrxContext.currentContext().document().Delete(mtlId);
                }
                catch (ApplicationException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Per-stair working data. Only the fields below that the constructor sets get values here.
    /// </summary>
    internal class BrxStairProcessData
    {
        public Element StairElement;
        public Stairs Stair;
        /// <summary>
        /// Both instance counts start at 1 rather than 0.
        /// </summary>
        public int GeometryInstancesSingleStair;
        public int GeometryInstancesMultistoryStair;
        public double Height;
        public BrxGeProfile FootprintProfile;
        public Level BaseLevel;
        public Level MultistoryTopLevel;
        public List<double> ProfileElevations;

        //*****************************************************
        // Constructor
        //*****************************************************
        public BrxStairProcessData(Element e)
        {
            this.StairElement = e;
            // Stair is null when the element is not a Stairs, while StairElement keeps the element
            // either way.
            this.Stair = e as Stairs;
            this.GeometryInstancesSingleStair = 1;
            this.GeometryInstancesMultistoryStair = 1;
            // ProfileElevations starts empty, never null. FootprintProfile and both levels start
            // null.
            this.ProfileElevations = new List<double>();
        }
    }

    //*****************************************************
    // struct BrxParamWithMaterialPairDeleter
    //*****************************************************
    internal struct BrxParamWithMaterialPairDeleter
    {
        //*****************************************************
        // op_FunctionCall
        //*****************************************************
        [SpecialName]
        public void op_FunctionCall(KeyValuePair<BuiltInParameter, ElementId> kvp)
        {
            // The parameter key is ignored, and only the material id is passed on for deletion.
            new BrxMaterialDeleter().op_FunctionCall(kvp.Value);
        }
    }

    //*****************************************************
    // struct ParallelCurvesPredicate
    //*****************************************************
    internal struct ParallelCurvesPredicate
    {
        /// <summary>
        /// Captured once at construction and used as the comparison side in every call.
        /// </summary>
        private Curve mReferenceCurve;
        //*****************************************************
        // Constructor
        //*****************************************************
        public ParallelCurvesPredicate(Curve referenceCurve)
        {
            this.mReferenceCurve = referenceCurve;
        }
        //*****************************************************
        // op_FunctionCall
        //*****************************************************
        [SpecialName]
        public bool op_FunctionCall(ElementId eid)
        {
            // An id that does not resolve to a ModelCurve, or one with no GeometryCurve, counts as
            // not parallel.
            ModelCurve element = BrxElementId.getElement(eid) as ModelCurve;
            if ((element != null) && (element.GeometryCurve != null))
            {
                return BrxGeometryUtils.isCurvesParallel(this.mReferenceCurve, element.GeometryCurve);
            }
            return false;
        }
    }

    //*****************************************************
    // class PointComparatorZYX
    //*****************************************************
    internal class PointComparatorZYX : IComparer<XYZ>
    {
        //*****************************************************
        // Compare
        //*****************************************************
        public virtual int Compare(XYZ p0, XYZ p1)
        {
            // Uses exact comparisons with no tolerance. For example, (0,5,1) sorts before (9,0,2)
            // because Z 1 < 2. Points equal in Z and Y are ordered by X, and only identical
            // coordinates return 0.
            if (p0.Z < p1.Z)
            {
                return -1;
            }
            if (p0.Z > p1.Z)
            {
                return 1;
            }
            if (p0.Y < p1.Y)
            {
                return -1;
            }
            if (p0.Y > p1.Y)
            {
                return 1;
            }
            if (p0.X < p1.X)
            {
                return -1;
            }
            if (p0.X > p1.X)
            {
                return 1;
            }
            return 0;
        }
    }
}

/// <summary>
/// Maps a built-in parameter to a material element id. Disposal deletes every mapped material from
/// the current document.
/// </summary>
internal class BrxParamMaterialMap : Dictionary<BuiltInParameter, ElementId>, IDisposable
{
    //*****************************************************
    // releaseManagedResources
    //*****************************************************
    private void releaseManagedResources()
    {
    storageToClear();
    }
    //*****************************************************
    // storageToClear
    //*****************************************************
    private void storageToClear()
    {
    // Each entry goes through the pair deleter in enumeration order. The dictionary keeps its
    // entries after the deletions.
    foreach (KeyValuePair<BuiltInParameter, ElementId> kvp in this)
    {
        new BrxProcessUtils.BrxParamWithMaterialPairDeleter().op_FunctionCall(kvp);
    }
    }

    //*****************************************************
    // Dispose
    //*****************************************************
    protected virtual void Dispose(bool disposing)
    {
        // Both branches end in storageToClear, so the materials are deleted whether disposing is
        // true or false.
        if (disposing)
        {
            releaseManagedResources();
        }
        else
        {
            storageToClear();
        }
    }
    //*****************************************************
    // Dispose
    //*****************************************************
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
