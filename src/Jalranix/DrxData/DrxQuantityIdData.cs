/*
 * Keeps the data for one quantity-id annotation tag and writes it into the Revit document.
 * setTagParameters records where the tag head and leader end go, and flushData then acts on
 * mState: a kNew tag is created as an AnnotationSymbol with a leader and receives its parameters,
 * while a kExisting tag is repositioned through DrxQuantityIdManager. When the record is not valid
 * or the state is kUndefined, any existing tag element is deleted instead. getTagLocation derives
 * the leader point and an offset direction from the owning segment, or from the owning element's
 * location point, curve or bounding box, with Z moved to the room's level elevation in the point
 * and curve cases. Element references are held in DrxElementId wrappers, which Dispose releases
 * one by one.
 */
using System;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Runtime.InteropServices;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxData
{
    [Guid("134bf805-a66f-4b3b-9540-bb8fc8ef5e40")]
    public class DrxQuantityIdData : DrxParametersData
    {
        #region Members

        /// <summary>
        /// Only values above 0 make the record valid (see IsValid); reset puts it back to 0.
        /// </summary>
        private int mId;
        private readonly DrxElementId mOwningElement = new DrxElementId();
        private readonly DrxElementId mOwningRoom = new DrxElementId();
        /// <summary>
        /// When set, its midpoint and a direction derived from its start-to-end vector take
        /// priority over any location computed from the owning element.
        /// </summary>
        private DrxCurveCore mOwningSegment;
        /// <summary>
        /// Tag head and leader end positions, in the feet units produced by
        /// convertMeterToFeetLength; a new tag is only created when both are non-null.
        /// </summary>
        private XYZ mTagPosition;
        private XYZ mLeaderPosition;
        private readonly DrxElementId mTagElement = new DrxElementId();
        private readonly DrxElementId mTagType = new DrxElementId();
        private readonly DrxElementId mPlanView = new DrxElementId();
        /// <summary>
        /// Selects what flushData does: kNew creates a tag, kExisting moves it, kUndefined removes
        /// any existing tag.
        /// </summary>
        DrxIdTagState mState;
        #endregion


        #region Methods

        /// <summary>
        /// Clears the id, owners, segment and tag element but keeps the positions, tag type, plan
        /// view and state; right after reset IsValid is false and there is no tag element, so
        /// flushData returns kError.
        /// </summary>
        public void reset()
        {
            mId = 0;
            mOwningElement.reset();
            mOwningRoom.reset();
            mOwningSegment = null;
            mTagElement.reset();
        }


        /// <summary>
        /// Fills in missing positions: the leader from getTagLocation, then the tag head 0.4 m
        /// (about 1.312 ft) along the direction; for example, a leader at (10,5,0) with direction
        /// BasisX gives a tag head at about (11.312,5,0).
        /// </summary>
        public void setTagParameters(XYZ tagPosition, XYZ leaderPosition, AnnotationSymbolType tagType, View planView)
        {
            // Used when getTagLocation leaves the direction unchanged, and whenever a leader
            // position is passed in.
            XYZ direction = XYZ.BasisX;

            if (leaderPosition == null)
            {
                getTagLocation(ref leaderPosition, ref direction);
            }

            mLeaderPosition = leaderPosition;
            if (tagPosition == null)
            {
                // move slightly away from leader point
                double offset     = DrxContext.currentContext().units().convertMeterToFeetLength(0.4);
                mTagPosition = leaderPosition + direction * offset;
            }
            else
                mTagPosition = tagPosition;

            mTagType.setElement(tagType);
            mPlanView.setElement(planView);

        }

        /// <summary>
        /// Applies the stored data to the document and reports kOk, kRemoved, kInvalidInput or
        /// kError; positions are recomputed from the owners on every flush of an existing tag.
        /// </summary>
        public ResultStatus flushData()
        {

            double offset = DrxContext.currentContext().units().convertMeterToFeetLength(0.4);

            AnnotationSymbol tag = null;

            DrxPersistencyContext context = null;

            XYZ direction = null;
            direction = XYZ.BasisX;
            Element tagElement = mTagElement.getElement();

            // A tag element that can no longer be resolved is recreated, because kExisting falls
            // back to kNew.
            if (tagElement == null && mState == DrxIdTagState.kExisting)
            {
                mState = DrxIdTagState.kNew;
            }

            if (mState != DrxIdTagState.kUndefined && IsValid)
            {

                switch (mState)
                {
                    case DrxIdTagState.kExisting:
                        {
                            // The segment wins over the owning element: the leader sits at the
                            // segment midpoint and the head is offset sideways from it.
                            if (OwningSegment != null)
                            {
                                mLeaderPosition = OwningSegment.midPoint;
                                direction = OwningSegment.endPoint - OwningSegment.startPoint;
                                direction = DrxUtil.perpendicular(direction).Normalize();
                                mTagPosition = mLeaderPosition + direction * offset;
                            }
                            else if (OwningElement != null)
                            {


                                // Overwrites mLeaderPosition by ref; if the owner has no usable
                                // location it keeps its previous value and the direction stays
                                // BasisX.
                                getTagLocation(ref mLeaderPosition, ref direction);
                                mTagPosition = (mLeaderPosition + direction * offset);

                            }

                            View planView = mPlanView.getElement() as View;

                            DrxQuantityIdManager.instance().setQuantityIdPosition(tagElement,
                                                                                         planView,
                                                                                         mTagPosition,
                                                                                         mLeaderPosition);
                            break;
                        }
                    case DrxIdTagState.kNew:
                        {
                            AnnotationSymbolType tagType = mTagType.getElementAnnotationSymbolType();
                            View planView = mPlanView.getElementView();


                            // The context is disposed by the using block, including on the early
                            // returns inside it.
                            context = new DrxPersistencyContext(PersistencyType.kElementParameters);
                            using (context)
                            {
                                if (mTagPosition == null || mLeaderPosition == null || tagType == null || planView == null)
                                {
                                    return ResultStatus.kInvalidInput;
                                }

                                // Creates the symbol at the tag position in the stored plan view.
                                tag = DrxContext.currentContext().document().Create.NewFamilyInstance(mTagPosition, tagType, planView) as AnnotationSymbol;
                                if (tag == null)
                                {
                                    return ResultStatus.kError;
                                }
                                tag.addLeader();
                                var leaders = tag.GetLeaders();
                                // Only the first leader is pinned to the leader position.
                                if (null != leaders) leaders.First().End = mLeaderPosition;
                                // The context must point at the new tag before setParameters so
                                // the parameters are written onto it.
                                context.Element = tag;
                                setParameters(context);
                                Element = tag;
                                TagElement = tag;

                                // Marks the tag as created, so later flushes move it instead of
                                // creating another one.
                                State = DrxIdTagState.kExisting;
                            }

                            break;
                        }
                } // switch end



                // handle view right direction change
                View view = mPlanView.getElementView();
                // Tags are created aligned with the model X axis, so in a view whose right
                // direction differs they are turned to match it.
                if (DrxUtil.compare(view.RightDirection, XYZ.BasisX) != CompareStatus.kEquals)
                {
                    if (tag == null)
                    {
                        // In the kExisting path no new tag exists, so the resolved tag element is
                        // rotated instead.
                        tag = tagElement as AnnotationSymbol;
                        if (tag == null)
                        {
                            return ResultStatus.kError;
                        }
                    }

                    // rotate about Z axis at left corner
                    Line line = Line.CreateBound(mTagPosition, mTagPosition + XYZ.BasisZ);
                    // Angle from the view's right direction to BasisX, measured counterclockwise
                    // about Z; for example, a right direction of BasisY gives 3π/2.
                    double angle = view.RightDirection.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ);

                    ElementTransformUtils.RotateElement(DrxContext.currentContext().document(), tag.Id, line, angle);

                    var leaders = tag.GetLeaders();

                    // Rotation also swings the leader end, so it is put back on the leader
                    // position.
                    if (null != leaders) leaders.First().End = mLeaderPosition;

                }

                return ResultStatus.kOk;

            }
            else if (tagElement != null)
            {

                // Reached when the record is invalid or the state is kUndefined, but a tag exists.
                DrxUtil.deleteElement(tagElement, false);
                return ResultStatus.kRemoved;

            }

            return ResultStatus.kError;
        }


        /// <summary>
        /// Bound curves are sampled at normalized parameter 0.5, their parametric middle; unbound
        /// curves at raw parameter 0. The direction is derived from the first derivative (BasisX of
        /// the derivative transform) and normalized.
        /// </summary>
        ResultStatus getTagLocation(Curve curve, ref XYZ location, ref XYZ direction)
        {
            if (curve == null)
            {
                return ResultStatus.kError;
            }

            Transform transform = null;

            if (curve.IsBound)
            {
                location = curve.Evaluate(0.5, true);
                transform = curve.ComputeDerivatives(0.5, true);
            }
            else
            {
                location = curve.Evaluate(0.0, false);
                transform = curve.ComputeDerivatives(0.0, false);
            }

            if (transform == null)
            {
                return ResultStatus.kError;
            }

            direction = DrxUtil.perpendicular(transform.BasisX).Normalize();

            return ResultStatus.kOk;

        }

        /// <summary>
        /// Writes location and direction only on success; on kNotFound (no owner or no Location)
        /// both keep the caller's values, and on a kError from the bounding-box path only direction
        /// may have changed.
        /// </summary>
        public ResultStatus getTagLocation(ref XYZ location, ref XYZ direction)
        {
            Element wall = OwningElement;
            XYZ owningSegmentMidpoint = null;
            XYZ planeForYaxis = null;

            if (mOwningSegment != null)
            {
                owningSegmentMidpoint = mOwningSegment.midPoint;
                planeForYaxis = mOwningSegment.endPoint - mOwningSegment.startPoint;
                // Skips the normalization for a zero-length segment, which leaves planeForYaxis
                // unnormalized so it still counts as an override below.
                if ((planeForYaxis != null) && (planeForYaxis.GetLength() > 0.0))
                    planeForYaxis = DrxUtil.perpendicular(planeForYaxis).Normalize();

            }

            // Stays 0 when there is no room or its level cannot be found.
            double level_Z = 0.0;
            if (OwningRoom != null)
            {
                Level level = null;
                if (DrxUtil.getLevel(OwningRoom, ref level) == ResultStatus.kOk && level != null)
                {
                    level_Z = level.Elevation;
                }

            }



            XYZ originInZeroLevel;

            // owner can be a floor or a wall
            if (wall != null && wall.Location != null)
            {

                direction = XYZ.BasisX;

                LocationPoint location_point = wall.Location as LocationPoint;
                if (location_point != null)
                {
                    XYZ point = location_point.Point;
                    location = point;
                    // add level to floor point
                    XYZ adder = new XYZ(0.0, 0.0, level_Z - point.Z);
                    location = location.Add(adder);

                    // Exact type match, so subclasses of FamilyInstance keep the BasisX direction.
                    if (wall.GetType() == typeof(FamilyInstance))
                    {
                        FamilyInstance family_instance = wall as FamilyInstance;

                        if (family_instance.FacingOrientation != null)
                        {
                            direction = family_instance.FacingOrientation;
                        }
                    }

                    // The segment overrides X, Y and direction but keeps the level-based Z.
                    if (owningSegmentMidpoint != null && planeForYaxis != null)
                    {
                        location = new XYZ(owningSegmentMidpoint.X, owningSegmentMidpoint.Y, location.Z);
                        direction = planeForYaxis;
                    }
                    return ResultStatus.kOk;
                }

                LocationCurve location_curve = wall.Location as LocationCurve;
                if (location_curve != null)
                {
                    // The result is ignored; if the curve is null, location keeps its incoming
                    // value before the Z adjustment.
                    getTagLocation(location_curve.Curve, ref location, ref direction);

                    XYZ adder22 = new XYZ(0.0, 0.0, level_Z - location.Z);
                    XYZ mtagLoc = location.Add(adder22);
                    location = mtagLoc;

                    if (owningSegmentMidpoint != null && planeForYaxis != null)
                    {
                        location = new XYZ(owningSegmentMidpoint.X, owningSegmentMidpoint.Y, mtagLoc.Z);
                        direction = planeForYaxis;
                    }
                    return ResultStatus.kOk;
                }

                View tmpView = null;
                DrxViewsManager.instance().getTemporary3DView(ref tmpView);
                if (tmpView == null)
                {
                    return ResultStatus.kError;
                }

                // Fallback for owners with neither a point nor a curve location, measured in a
                // temporary 3D view.
                BoundingBoxXYZ boundingBox = wall.get_BoundingBox(tmpView);

                if (boundingBox != null)
                {
                    // Takes the centre in plan at the box's bottom, not at the level: Min (0,0,0)
                    // and Max (4,2,3) give (2,1,0).
                    XYZ midPoint = (boundingBox.Min + boundingBox.Max) / 2;
                    XYZ zeroLevel = new XYZ(midPoint.X, midPoint.Y, boundingBox.Min.Z);
                    originInZeroLevel = zeroLevel;

                    location = originInZeroLevel;
                    if (owningSegmentMidpoint != null && planeForYaxis != null)
                    {
                        location = new XYZ(owningSegmentMidpoint.X, owningSegmentMidpoint.Y, originInZeroLevel.Z);
                        direction = planeForYaxis;
                    }
                    return ResultStatus.kOk;

                }

            }

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Called first by Dispose(true), before the base class and the element wrappers are
        /// disposed.
        /// </summary>
        public void ReleaseManagedResources()
        {
        }

        /// <summary>
        /// Each nested finally makes sure every later wrapper is still disposed if an earlier step
        /// throws; on the finalizer path only the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }

            try
            {
                ReleaseManagedResources();
            }
            finally
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        mPlanView.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mTagType.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mTagElement.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mOwningRoom.Dispose();
                                }
                                finally
                                {
                                    mOwningElement.Dispose();
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Properties

        public Int32 Id { get { return mId; } set { mId = value; } }

        /// <summary>
        /// Reads and writes go through the DrxElementId wrapper rather than holding the Element
        /// directly.
        /// </summary>
        public Element TagElement { get { return mTagElement.getElement(); } set { mTagElement.setElement(value); } }

        public Element OwningElement { get { return mOwningElement.getElement(); } set { mOwningElement.setElement(value); } }

        public Element OwningRoom { get { return mOwningRoom.getElement(); } set { mOwningRoom.setElement(value); } }

        public DrxCurveCore OwningSegment { get { return mOwningSegment; } set { mOwningSegment = value; } }

        public DrxIdTagState State { get { return mState; } set { mState = value; } }

        /// <summary>
        /// Gates flushData: without a positive id and a resolvable owning element, no tag is
        /// created or moved.
        /// </summary>
        public bool IsValid { get { return (mId > 0 && OwningElement != null); } }

        #endregion

    }
}
