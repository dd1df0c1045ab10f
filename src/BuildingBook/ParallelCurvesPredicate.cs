/*
 * Tests whether an element id refers to a model curve whose geometry is parallel to the reference
 * curve fixed at construction.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxUtils;

namespace BuildingBook;

struct ParallelCurvesPredicate
{
    public ParallelCurvesPredicate(Curve referenceCurve) => mReferenceCurve = referenceCurve;

    public bool op_FunctionCall(ElementId eid)
    {
        if ((BrxElementId.getElement(eid) is ModelCurve modelCurve) && modelCurve.GeometryCurve != null)
        {
            return BrxGeometryUtils.isCurvesParallel(mReferenceCurve, modelCurve.GeometryCurve);
        }

        // Other element kinds, and model curves without a geometry curve, count as not parallel.
        return false;
    }

    // Members
    private readonly Curve mReferenceCurve;
}
