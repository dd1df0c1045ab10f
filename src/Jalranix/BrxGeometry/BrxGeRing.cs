/*
 * Holds a closed or open 2D outline as a native contour2d list and passes every geometric query
 * (closed, self-intersecting, valid, void, perimeter, segment count) to NativeGeometry. The native
 * length tolerance is global state. Building from points and reading or writing IsVoid save that
 * tolerance, apply this ring's dRevitCurvesTol, make the call, then put the saved value back.
 * transferSegmentsFrom moves ownership of the native list between rings. Dispose(true) releases it
 * through releaseSegments. Two static flags are shared by every ring.
 */
namespace Jalranix.BrxGeometry
{
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System.Runtime.InteropServices;


[Guid("A89A7F11-B05A-49f6-A4DF-C9B98BD36813")]
public partial class BrxGeRing : IDisposable
{
    /// <summary>
    /// Native segment list that every query receives; null until segments are added or transferred
    /// in.
    /// </summary>
    private unsafe contour2d* mSegments;
    /// <summary>
    /// Optional second list; when it is non-null, Perimeter measures it instead of mSegments.
    /// </summary>
    private unsafe contour2d* mSegmentsUntessellated;
    /// <summary>
    /// Length tolerance applied to NativeGeometry around tolerance-sensitive calls; 1e-08 unless
    /// the constructor is given a value.
    /// </summary>
    private double dRevitCurvesTol;

    public unsafe BrxGeRing(double dTol)
    {

        this.mSegments = null;
        this.mSegmentsUntessellated = null;
        this.dRevitCurvesTol = dTol;
    }

    // Constructors
    public unsafe BrxGeRing()
    {

        this.mSegments = null;
        this.mSegmentsUntessellated = null;
        this.dRevitCurvesTol = 1e-08;

    }

    public void dbgDisplayRing()
    {
    }

    public void dbgDisplayRing(Colors ringColor, Colors voidColor, double height)
    {
    }

    public void dbgDisplayUntessellatedRing(Colors ringColor, Colors voidColor, double height)
    {
    }

    public void displayRing(Colors ringColor, Colors voidColor, double height, List<ElementId> elemIdList)
    {
        this.displayRing(ringColor, voidColor, height, BrxContext.currentContext().view(), elemIdList);
    }

    // Methods
    public unsafe void joinCollinearSegments([MarshalAs(UnmanagedType.U1)] bool bCheckInfo)
    {
        // The native call takes an int flag, so true becomes 1 and false becomes 0.
        int bCheckInfo2 = (bCheckInfo) ? 1 : 0;
        NativeGeometry.joinCollinearCurvesOnContour(this.mSegments, bCheckInfo2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isClosed()
    {
        // The native result is an int, and any non-zero value counts as true; the two checks below
        // follow the same rule.
        return NativeGeometry.isContourClosed(this.mSegments) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isSelfIntersecting()
    {
        return NativeGeometry.isContourSelfIntersecting(this.mSegments) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isValidRing()
    {
        return NativeGeometry.isContourValid(this.mSegments) != 0;
    }

    public unsafe ResultStatus addSegment(Curve segment)
    {
        // Passes the same index, -2, that createFromSortedSegmentCurves uses for each consecutive
        // segment, with a null third argument.
        return this.addSegmentAt(-2, segment, null);
    }

    public unsafe ResultStatus addSegmentAt(int index, Curve segment)
    {
        return this.addSegmentAt(index, segment, null);
    }

    public static BrxGeRing createFromCurves(CurveArray curves)
    {
        return createFromCurves(curves, null);
    }

    public static BrxGeRing createFromSortedSegmentCurves(IList<XYZ> curves)
    {
        BrxGeRing ringReturn = new BrxGeRing();

        //Make sure tolerance is set to the ring's tolerance
        double dLocalTolLen = NativeGeometry.getTolLen();
        // Keeps the current global length tolerance and sets the ring's own, leaving the angular
        // tolerance unchanged.
        NativeGeometry.setTolerance(ringReturn.dRevitCurvesTol, NativeGeometry.getTolAng());

        List<XYZ> segment = new List<XYZ>();
        // Pairs consecutive points: points A, B, C give segments AB and BC, so n points give n-1
        // segments, and fewer than two give none before closeRing runs.
        for (int i = 0; i < curves.Count - 1; ++i)
        {
            // The list is reused, so it is cleared to hold exactly two points per segment.
            segment.Clear();
            segment.Add(curves[i]);
            int next = i + 1;
            segment.Add(curves[next]);

            ringReturn.addSegmentAt(-2, segment);

        }

        ringReturn.closeRing();

        //restore the tolerances
       NativeGeometry.setTolerance(dLocalTolLen, NativeGeometry.getTolAng());

        return ringReturn;
    }

    public unsafe ResultStatus transferSegmentsFrom(ref BrxGeRing ring)
    {
        // Takes the pointer and nulls it in the source, so only this ring goes on to release that
        // list.
        mSegments = ring.mSegments;
        ring.mSegments = null;
        return ResultStatus.kOk;
    }

    public unsafe ResultStatus rearangeContour()
    {
        // Returns kOk whatever the native call does.
        NativeGeometry.setStartEqualToEndOfCurvesOnContour(this.mSegments);

        return ResultStatus.kOk;
    }

    public void stretchToRing(BrxGeRing ring)
    {
        Curve middleCrv = ring.getMiddleCurve();

        // If the other ring has no middle curve, this ring is left unchanged.
        if (middleCrv != null)
            this.stretchToCurve(middleCrv);
    }

    public double distanceFromPointToRing(XYZ point)
    {
        return this.distanceFromPointToRing(BrxUtil.XYZtoUV(point));
    }

    public unsafe void setClosed()
    {
        NativeGeometry.setContourClosed(this.mSegments);
    }

    // Get width, depth and diameter for a convenient location.
    // The returned dimensions are relative to orientation. So
    // if orientation represents north, all dimensions will be
    // relative to north.
    //
    // Note that the orientation is in world coordinates.
    public ResultStatus getDepthWidthDiameter(XYZ orientation, ref double dDepth, ref double dWidth,
        ref double dDiameter)
    {
        // A null orientation is rejected before any box work.
        if (orientation == null)
            return ResultStatus.kInvalidInput;

        BrxBoundingBoxUV box = new BrxBoundingBoxUV();
        if (box == null)
            return ResultStatus.kInvalidInput;

        // Compute bounding box
        box.Transform =
            Transform.CreateRotationAtPoint(XYZ.BasisZ, orientation.AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ), XYZ.Zero);
        // The box is rotated about Z by the angle from orientation to world Y, so U and V follow
        // the orientation; orientation along world X gives a rotation of π/2. rs is returned
        // whether or not it is kOk, and the lengths are read in either case.
        ResultStatus rs = getBox(box);

        dWidth = box.LengthU;
        dDepth = box.LengthV;

        dDiameter = 0.0;
        // isCircle fills in the radius, which is doubled here; radius 0.5 gives diameter 1.0 with
        // width and depth both set to 0.
        if (isCircle(ref dDiameter))
        {
            dDiameter *= 2.0;
            dWidth = 0;
            dDepth = 0;
            return rs;
        }

        return rs;
    }

    // Static methods
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool getUseGlobalLengthTolerance()
    {
        return mbUseGlobalLengthTolerance;
    }

    public static void setUseGlobalLengthTolerance([MarshalAs(UnmanagedType.U1)] bool val)
    {
        mbUseGlobalLengthTolerance = val;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool getConvertOtherTypesToArc()
    {
        return mbConvertOtherTypesToArc;
    }

    public static void setConvertOtherTypesToArc([MarshalAs(UnmanagedType.U1)] bool val)
    {
        mbConvertOtherTypesToArc = val;
    }

    /////////////////////////////

    // Properties
    public unsafe int SegmentCount => NativeGeometry.getCurveCountOfContour(this.mSegments);

    public unsafe double Perimeter
    {
        get
        {
            // The untessellated list takes priority over mSegments when it is present.
            if (mSegmentsUntessellated != null)
                return NativeGeometry.getContourPerimeter(this.mSegmentsUntessellated);

            return NativeGeometry.getContourPerimeter(this.mSegments);
        }
    }

    public unsafe void* Segments
    {
        get => this.mSegments;
        // The setter stores the raw pointer as it is and does not release the list it replaces.
        set => this.mSegments = (contour2d*)value;
    }

    public unsafe bool IsVoid
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // Same save, set and restore pattern as createFromSortedSegmentCurves, here wrapped
            // around the void test.
            double dLocalTolLen = NativeGeometry.getTolLen();
            NativeGeometry.setTolerance(dRevitCurvesTol, NativeGeometry.getTolAng());

            bool ret = NativeGeometry.isContourVoid(this.mSegments) != 0;

            //restore the tolerances
            NativeGeometry.setTolerance(dLocalTolLen, NativeGeometry.getTolAng());

            return ret;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            double dLocalTolLen = NativeGeometry.getTolLen();
            NativeGeometry.setTolerance(dRevitCurvesTol, NativeGeometry.getTolAng());

            NativeGeometry.setContourVoid(this.mSegments, value ? 1 : 0);

            //restore the tolerances
            NativeGeometry.setTolerance(dLocalTolLen, NativeGeometry.getTolAng());
        }
    }
    public double RevitCurvesTol => dRevitCurvesTol;

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bO)
    {
        // Native segments are released only when bO is true, which is the case for an explicit
        // Dispose.
        if (bO)
            this.releaseSegments();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void printInfo()
    {
    }
    //////////////////////////////

    static bool mbUseGlobalLengthTolerance = false;
    /// <summary>
    /// Static flags with default false, read and written through the static get and set methods
    /// above.
    /// </summary>
    static bool mbConvertOtherTypesToArc = false;


}
}
