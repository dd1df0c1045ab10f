//============================================================================//
// Additional Namespaces Required for this Document
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using System.Runtime.InteropServices;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    // be sure to change the GUID if you create a copy
    [Guid("A89A7F11-B05A-49f6-A4DF-C9B98BD36813")]
    public unsafe partial class DrxGeRing : DrxIPersistency, System.IDisposable
    {
        #region public member functions
        /// <summary>
        /// Builds an empty ring whose length tolerance dTol is swapped into NativeGeometry, in
        /// place of the global length tolerance, while segments are built in
        /// createFromSortedSegmentCurves and while the void flag is read or set in IsVoid. The
        /// angle tolerance is left unchanged.
        /// </summary>
        public DrxGeRing( double dTol )
        {
            this.mSegments = null;
            this.mSegmentsUntessellated = null;
            
            this.dRevitCurvesTol = dTol;
        }

        /// <summary>
        /// Same as the other constructor, with the length tolerance fixed at 1e-08.
        /// </summary>
        public DrxGeRing()
        {
            this.mSegments = null;
            this.mSegmentsUntessellated = null;
            
            this.dRevitCurvesTol = 1e-08;
        }

        public void dbgDisplayRing()
        {
        }

        public void dbgDisplayRing( Colors ringColor, Colors voidColor, double height)
        {
        }

        public void dbgDisplayUntessellatedRing( Colors ringColor, Colors voidColor, double height)
        {
        }

        /// <summary>
        /// Draws into the view of DrxContext.currentContext(), which must be non-null.
        /// </summary>
        public void displayRing
        ( 
            Colors                          ringColor, 
            Colors                          voidColor, 
            Double                          height,
            List<ElementId>                 elemIdList
        )
        {
            // Forwards to the displayRing overload that takes a view, passing the current
            // context's view.
            this.displayRing(
                ringColor, voidColor, height, DrxContext.currentContext().view(), elemIdList );
        }

        public void createModelCurves
        (  
            XYZ                             insertPoint, 
            XYZ                             normal,
            Transform                       matTrans,
            List<ElementId>                 elemIdList
        )
        {
            // Forwards to the full overload, with true and null for its two extra arguments.
            this.createModelCurves( insertPoint, normal, matTrans, true, null, elemIdList );
        }
        
        public void joinCollinearSegments(bool bCheckInfo)
        {
            // The native call takes an int flag, so the bool is passed as 1 or 0.
            int val = bCheckInfo ? 1 : 0;
            NativeGeometry.joinCollinearCurvesOnContour(mSegments, val);
            
        }
        
        public bool isClosed()
        {
            // The native check returns an int; any non-zero value counts as closed.
            return NativeGeometry.isContourClosed(this.mSegments) != 0;
        }

        public bool isSelfIntersecting()
        {
            return NativeGeometry.isContourSelfIntersecting(this.mSegments) != 0;
        }
        
        public bool isValidRing()
        {
            return NativeGeometry.isContourValid(this.mSegments) != 0;
        }
        
        public Boolean isEqual(DrxGeRing ring)
        {
            // A null ring is never equal to this one.
            if (null == ring)
                return false;
            // Equality is decided at profile level: each ring is added to its own temporary
            // profile, the two profiles are compared, and the using blocks dispose both profiles
            // even when the comparison returns early.
            using (DrxGeProfile ring1Profile = new DrxGeProfile())
            {
                using (DrxGeProfile ring2Profile = new DrxGeProfile())
                {
                    ring1Profile.addRingCopy(this);
                    ring2Profile.addRingCopy(ring);
                    
                    return ring1Profile.isEqual(ring2Profile);
                }
            }
        }
        
        public unsafe ResultStatus addSegment(Curve segment)
        {
            // Passes the same -2 index that createFromSortedSegmentCurves uses when it appends
            // point pairs.
            return addSegmentAt( -2, segment, null );
        }
        
        public unsafe ResultStatus addSegmentAt(int index, Curve segment)
        {
            return addSegmentAt( index, segment, null );
        }
        
        public static DrxGeRing createFromCurves(CurveArray curves)
        {
            return createFromCurves( curves, null );
        }

        /// <summary>
        /// Joins consecutive points into straight segments, so n points give n-1 segments before
        /// closeRing runs. For example, points p0..p3 give p0p1, p1p2 and p2p3. With zero or one
        /// point the loop never runs and closeRing is called on an empty ring.
        /// </summary>
        public static DrxGeRing createFromSortedSegmentCurves( IList<XYZ> curves )
        {
            List<XYZ> segment;
            DrxGeRing ring = new DrxGeRing();
            int i;

            // Saves the global length tolerance so that it can be put back once the ring's own
            // tolerance is no longer needed.
            double dTol = NativeGeometry.getTolLen();
            NativeGeometry.setTolerance( ring.dRevitCurvesTol, NativeGeometry.getTolAng() );

            segment = new List<XYZ>();
            
            for( i = 0; i < curves.Count-1; i++ )
            {
                // One list is reused for every pair, so it is cleared before the next two points
                // are added.
                segment.Clear();
                segment.Add( curves[ i ] );
                int index = i + 1;
                segment.Add( curves[ index ] );
                ring.addSegmentAt( -2, segment );
            }
            
            ring.closeRing();

            // Puts back the global length tolerance saved before the loop.
            NativeGeometry.setTolerance( dTol, NativeGeometry.getTolAng() );

            return ring;
        }
        #endregion public member functions
        
        ///
        /// Transfer the segments of the input ring inside this ring.
        ///
        public unsafe ResultStatus transferSegmentsFrom(ref DrxGeRing ring)
        {
            // Moves ownership of the native contour pointer to this ring; the source ring is left
            // with no segments. The status is kOk in every case.
            this.mSegments = ring.mSegments;
            
            // we don't want the transferred ring to attempt segments destruction
            ring.mSegments = null;
            return ResultStatus.kOk;
        }
        
        public unsafe ResultStatus rearangeContour()
        {
            NativeGeometry.setStartEqualToEndOfCurvesOnContour(mSegments);
            
            return ResultStatus.kOk;
        }
        
        /// 
        /// Move the end points of this ring's curves to the ring 'ring's curve.
        /// 
        public void stretchToRing(DrxGeRing ring)
        {
            // The other ring's middle curve is the target; when it has none, this ring is left
            // unchanged.
            Curve curve = ring.getMiddleCurve();
            
            if (null != curve)
                stretchToCurve(curve);
        }

        /// <summary>
        /// Calculates the minimum distance from a point to this ring.
        /// </summary>
        public double distanceFromPointToRing(XYZ point)
        {
            // Drops Z and uses the UV overload, the same one pointInsideRing uses for its centre
            // test.
            return distanceFromPointToRing(DrxUtil.XYZtoUV(point));
        }
        
        public unsafe void setClosed()
        {
            NativeGeometry.setContourClosed(mSegments);
        }

        public ResultStatus getDepthWidthDiameter(
                XYZ orientation, ref double dDepth, ref double dWidth, ref double dDiameter )
        {
            // A null orientation is rejected before any box is built.
            if (null == orientation)
                return ResultStatus.kInvalidData;
            
            Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV bbox = new Jalranix.PrilavelGeometry.PrilavelBoundingBoxUV();
            if (null == bbox)
                return ResultStatus.kInvalidData;
            
            // Rotates about Z at the origin by the angle from orientation to the Y axis, so
            // LengthU and LengthV are measured across and along the orientation. An orientation
            // along Y gives an angle of 0, so width is the X extent and depth the Y extent.
            bbox.Transform = Transform.CreateRotationAtPoint(
                    XYZ.BasisZ, orientation.AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ), XYZ.Zero );
            // The box status is what the method returns, but width and depth are read from the box
            // whatever it is.
            ResultStatus status = getBox(bbox);
            
            dWidth = bbox.LengthU;
            dDepth = bbox.LengthV;
            
            dDiameter = 0;
            // When the ring is a circle, isCircle's value is doubled into a diameter (0.5 gives
            // 1.0) and width and depth are zeroed. Callers therefore get either a diameter or a
            // width and depth, not both.
            if (isCircle(ref dDiameter))
            {
                dDiameter *= 2;
                dWidth = 0;
                dDepth = 0;
                return status;
            }
            return status;
        }
        public virtual ResultStatus getParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        #region properties
        
        /// <summary>
        /// The count is read from the native contour each time, not cached.
        /// </summary>
        public int SegmentCount { get { return NativeGeometry.getCurveCountOfContour(this.mSegments); } }
        public double Perimeter
        {
            get
            {
                // Prefers the untessellated contour when one is set; otherwise measures the
                // tessellated segments.
                if (null != mSegmentsUntessellated)
                    return NativeGeometry.getContourPerimeter(mSegmentsUntessellated);
                return NativeGeometry.getContourPerimeter(mSegments);
            }
        }

        /// <summary>
        /// Raw (native) access to he segments. Can be used for calls to the native rrxg APIs.
        /// </summary>
        public unsafe void* Segments { get { return mSegments; } set { mSegments = (contour2d*)value; } }
        /// <summary>
        /// Both the getter and the setter swap in this ring's length tolerance around the native
        /// call and restore the global one afterwards, as createFromSortedSegmentCurves does.
        /// </summary>
        public unsafe bool IsVoid { get { double dTol = NativeGeometry.getTolLen(); NativeGeometry.setTolerance( this.dRevitCurvesTol, NativeGeometry.getTolAng() ); bool result = NativeGeometry.isContourVoid(mSegments) != 0; NativeGeometry.setTolerance( dTol, NativeGeometry.getTolAng() ); return result; } set { double dTol = NativeGeometry.getTolLen(); NativeGeometry.setTolerance( this.dRevitCurvesTol, NativeGeometry.getTolAng() ); NativeGeometry.setContourVoid(mSegments, value?1:0); NativeGeometry.setTolerance( dTol, NativeGeometry.getTolAng() ); } }
        
        public double RevitCurvesTol { get { return this.dRevitCurvesTol; } }
        
        /// <summary>
        /// A static flag shared by every ring; only its getter and setter read or write it here.
        /// </summary>
        static bool mbUseGlobalLengthTolerance = false;
        
        public static bool getUseGlobalLengthTolerance()
        {
            return mbUseGlobalLengthTolerance;
        }
        
        public static void setUseGlobalLengthTolerance(bool val)
        {
            mbUseGlobalLengthTolerance = val;
        }
        #endregion

        #region data

        /// <summary>
        /// The native contour this ring owns: null until segments are added or transferred,
        /// released on Dispose, and handed over by transferSegmentsFrom.
        /// </summary>
        contour2d* mSegments;
        /// <summary>
        /// A second native contour; in this class it is read only by Perimeter.
        /// </summary>
        contour2d* mSegmentsUntessellated;
        /// <summary>
        /// Set only by the constructors, so a ring keeps one tolerance for its lifetime.
        /// </summary>
        double dRevitCurvesTol;

        #endregion data
        #region IDisposable Members

        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // Frees the native segments when called from Dispose().
                releaseSegments();
            }
            else
            {
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Once the native segments are released, finalization is suppressed for this object.
            GC.SuppressFinalize (this);
        }

        #endregion
    }
}
