/*
 * Computes ceiling surface quantities. For each room in the current calculation style's room
 * selection, each slab cached for that room gets one automatic slab surface: its area inside the
 * room, depth, width and diameter, the clipped profile and the touched faces, with its materials
 * taken from the slab's downward face. init sets the progress step count, runAlgorithmStandard
 * does the work and end finishes through the base class; all three read the calculation manager
 * singleton's current style and caches. computeArea takes the dimensions from the slab's plan
 * profile cut by the room profile and the area from the slab body cut by the room extrusion, after
 * thickening a near-flat body with makeBodyThicker. Nothing is computed when ceiling calculation
 * is switched off.
 */
using Autodesk.Revit.DB;
using System.Windows;
using Autodesk.Revit.DB.Architecture;
using System.Security;

namespace Jalranix.RrxDataManagers
{
    /// ***********************************************************************************************/

    public class RrxAlgorithmComputeSlabSurfaces : RrxAlgorithmStandard
    {
        /*****************************************************************************************/
        public RrxAlgorithmComputeSlabSurfaces()
        {
            // mnId is inherited; it holds this algorithm's enum value cast to int.
            mnId = (int)Jalranix.RrxEnums.RoomBookAlgorithm.kAlgorithmComputeSlabSurfaces;
        }
        #region Methods

        /*****************************************************************************************/
        ///<Summary>Initializes the algorithm</Summary>
        public override Jalranix.RrxEnums.ResultStatus init()
        {
            // Without a current calculation style there is nothing to count, so kNullReference is
            // returned.
            Jalranix.RrxData.RrxRoomQuantityCalculationStyle oCalcStyle = RrxDataManagers.RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
            if (oCalcStyle == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }
            // With ceilings switched off the status is still kOk, but mStepNumber is left
            // unchanged and runAlgorithmStandard will do no work.
            if (oCalcStyle.CalculationRangeStyle.get_Calculate(Jalranix.RrxEnums.RoomSurfaceType.kCeiling) == false)
            {
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
            // One step per selected element, because runAlgorithmStandard calls makeStep once for
            // each element of the same selection, rooms or not.
            mStepNumber = oCalcStyle.Selection.RoomSelection.Size;
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /*****************************************************************************************/
        /// <summary>
        /// The ceiling surfaces of each selected room: per ceiling over it, its area inside the
        /// room.
        /// </summary>
        public override Jalranix.RrxEnums.ResultStatus runAlgorithmStandard()
        {
            // The style and the ceiling switch are checked again here and give the same early
            // returns as in init.
            Jalranix.RrxData.RrxRoomQuantityCalculationStyle oCalcStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
            if (oCalcStyle == null)
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            if (!oCalcStyle.CalculationRangeStyle.get_Calculate(Jalranix.RrxEnums.RoomSurfaceType.kCeiling))
                return Jalranix.RrxEnums.ResultStatus.kOk;
            foreach (Element element in oCalcStyle.Selection.RoomSelection)
            {
                // makeStep comes before any skip, so the steps made add up to mStepNumber even
                // when elements are not rooms or have no cached data.
                makeStep();
                Room room = element as Room;
                RrxData.RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
                // Quantity data is only requested for rooms; a non-room element gets null and is
                // skipped below.
                RrxData.RrxRoomQuantityData data = room != null ? oCalcStyle.getRoomQuantityData(room, true) : null;
                if (roomCacheData == null || data == null)
                    continue;
                // The room's earlier slab surfaces are removed first, so a rerun does not add the
                // same slabs again.
                data.SlabSurfaces.removeAll();
                foreach (Element slab in roomCacheData.SlabElements)
                {
                    double dArea = 0.0, dWidth = 0.0, dDepth = 0.0, dDiameter = 0.0;
                    RrxGeometry.RrxGeProfile profile = null;
                    // A fresh touch-data array per slab; computeArea fills it through ref and it
                    // is then handed to the new slab surface.
                    RrxUtils.RrxArray bodyTouchDataArray = new RrxUtils.RrxArray(false, false, -1);
                    // A null slab or any computeArea status other than kOk leaves that slab
                    // without a surface in this room, and the loop moves on to the next slab.
                    if (slab == null || computeArea(slab, room, ref dArea, ref dWidth, ref dDepth, ref dDiameter, ref profile, ref bodyTouchDataArray) != Jalranix.RrxEnums.ResultStatus.kOk)
                        continue;
                    RrxData.RrxSlabFaceData faceData = null;
                    // faceData receives the created face data through ref; if it stays null the
                    // material loop below does nothing.
                    data.addSlabSurface(slab, null, Jalranix.RrxEnums.SurfaceType.kSurfaceAreaAutomatic, dArea, dWidth, dDepth, dDiameter, profile, bodyTouchDataArray, null, true, true, ref faceData);
                    // Its material that of the ceiling's underside, the face the room sees (as the
                    // slab surfaces added from touched faces take theirs), on its subareas too.
                    foreach (Face face in RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(slab).BodyWithoutSubtractions.getSolidFaces())
                        if (faceData != null && face.ComputeNormal(new UV()).Z < 0)
                        {
                            // The first face whose normal at parameter (0,0) has a negative Z is
                            // used; the break stops later downward faces from overwriting it. The
                            // cache data read for this loop exists, since computeArea only returns
                            // kOk after finding it.
                            faceData.setMaterials(face);
                            faceData.setMaterialsToSubAreas();
                            break;
                        }
                }
            }
            // The status is kOk even when some rooms or slabs were skipped.
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /*****************************************************************************************/
        ///return 0 if computed (or not necessary to compute)
        public override Jalranix.RrxEnums.ResultStatus end()
        {
            // base.end runs first; whatever it returns is dropped and kOk is returned.
            base.end();
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }
         
        /*****************************************************************************************/
        ///<Summary>Compute the area of a slab in a room</Summary>
        protected Jalranix.RrxEnums.ResultStatus computeArea(Autodesk.Revit.DB.Element slabElem, Autodesk.Revit.DB.Architecture.Room room, ref double dArea, ref double dWidth, ref double dDepth, ref double dDiameter, ref RrxGeometry.RrxGeProfile pSlabProfileInRoom, ref RrxUtils.RrxArray bodyTouchDataArray)
        {
            RrxGeometry.RrxGeProfile pSlabProfile = null;
            RrxGeometry.RrxGeProfile pOuterContour = null;
            RrxUtils.RrxBody pBodyModified = null, pRoomExtr = null;
            RrxData.RrxRoomCacheData RoomData = null;
            RrxUtils.RrxBodyTouchData pBodyTouchData;
            RrxUtils.RrxArray bodyTouchDataArr;
            RrxData.RrxCacheFloorCeilingData pFloorCeilingData;
            Autodesk.Revit.DB.BoundingBoxXYZ ObjBBox = null;

            Jalranix.RrxEnums.ResultStatus eResult = Jalranix.RrxEnums.ResultStatus.kOk;

            // Dimensions are measured along this direction: the family instance's hand orientation
            // when the slab is one, otherwise the Y axis.
            XYZ FamilyHandOrientation = XYZ.BasisY;
            FamilyInstance fi = null;

            // Each missing input or cache entry ends the computation with kNullReference before
            // any output value is written.
            if (slabElem == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }
            if (room == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // get pointer on body + the room cache informations
            pFloorCeilingData = RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(slabElem);
            if (pFloorCeilingData == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }
            RoomData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
            if (RoomData == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }
            
            // hand 
            fi = slabElem as FamilyInstance;
            if (fi != null)
            {
                FamilyHandOrientation = fi.HandOrientation;
            }

            //compute profile
            RrxGeometry.RrxGeProfile pGeProfile = RrxGeometry.RrxFullGeometryManager.instance().getProjectedProfile(slabElem, true, ObjBBox);
            if (pGeProfile == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }

            // compute intersect with room profile
            pSlabProfile = pGeProfile.intersectWith(RoomData.RoomProfile);
            if (pSlabProfile != null)
            {
                // The caller receives the clipped profile only when it exists; otherwise its
                // reference stays as passed in.
                pSlabProfileInRoom = pSlabProfile;
                // only for room profile (the slab profile has no hole)
                pOuterContour = pSlabProfile.getOuterContour();
                if (pOuterContour == null)
                {
                    return Jalranix.RrxEnums.ResultStatus.kNullReference;
                }
                if (pOuterContour.RingCount == 0)
                {
                    return Jalranix.RrxEnums.ResultStatus.kEmptyArray;
                }
                // get depth, width, diamter
                eResult = pOuterContour.getDepthWidthDiameter(FamilyHandOrientation, ref dDepth, ref dWidth, ref dDiameter);
            }

            // now take less precies method to get area 
            //- - - - - - - - - - - - - - - - - - - - - - - - - - - -  
            // make body touch with extrusion of room : we don't take into account subtractions
            pBodyModified = new Jalranix.RrxUtils.RrxBody();
            pBodyModified.copyFrom(pFloorCeilingData.BodyWithoutSubtractions);
            // The status of makeBodyThicker is not checked; if lifting fails, the thin copy is
            // used as it is.
            makeBodyThicker(ref pBodyModified);
            bool bBodyTooSmall = false;
            if (pBodyModified == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }
            // The room extrusion belongs to the room cache and is not disposed here, unlike the
            // modified body.
            pRoomExtr = RoomData.RoomExtrusion;
            if (pRoomExtr == null)
            {
                pBodyModified.Dispose();
                return Jalranix.RrxEnums.ResultStatus.kNullReference;
            }
            // After this, the body holds only the part of the slab that lies inside the room's
            // extruded volume.
            pBodyModified.boolOper2(pRoomExtr, (RrxEnums.RrxBoolOperType.kBoolOperIntersect));

            // get the face area for this body inside the room extrusion
            // The floor and ceiling computing mode: the body's own horizontal faces facing down,
            // with no reference geometry (the body alone is valid geometry).
            RrxData.RrxRoomCacheData.getElementSurfaceArea(pBodyModified, null, RrxEnums.BodyTouchComputeMode.kIgnoreVertical | RrxEnums.BodyTouchComputeMode.kGetDownFaces
                | RrxEnums.BodyTouchComputeMode.kIgnoreInsideFaces | RrxEnums.BodyTouchComputeMode.kGetFaceMaterial, ref dArea, //For FloorBase there can be only one face
                null, ref bodyTouchDataArray, null, ref bBodyTooSmall);

            // The modified body is disposed once its area and touch data have been read.
            if (pBodyModified != null)
            {
                pBodyModified.Dispose();
                pBodyModified = null;
            }

            bodyTouchDataArr = bodyTouchDataArray;
            if ( bodyTouchDataArr!= null )
            {
                // Only with exactly one touched face are the dimensions recomputed from that
                // face's profile; with none or several, the profile-based values from above stay.
                // This second call's status does not go into eResult.
                if ( bodyTouchDataArr.size() == 1 )
                {
                    pBodyTouchData = bodyTouchDataArray.getAt( 0 ) as RrxUtils.RrxBodyTouchData;
                    if ( pBodyTouchData != null )
                    {
                        // compute width and depth relative to direction of the slab
                        // (this is not possible with the slab facing profile because the slab surface is not rectangular)
                        pBodyTouchData.Profile.getDepthWidthDiameter(FamilyHandOrientation, ref dDepth, ref dWidth, ref dDiameter);
                    }
                }
            }

            // clean
            pGeProfile.Dispose();
            if (pOuterContour != null)
            {
                pOuterContour.Dispose();
            }
            // eResult reflects only the outer-contour dimension call; the area computation
            // contributes no status.
            return eResult;
        }


        /*****************************************************************************************/
        protected Jalranix.RrxEnums.ResultStatus makeBodyThicker(ref RrxUtils.RrxBody body)
        {
            // A body above the volume threshold is kept as it is and the reference is not touched.
            RrxUtils.RrxBody pBody = body;
            if (pBody.Volume > 0.001) // minimum guaranted by body intersect computation
            {
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
            pBody = body;
            // The lifted copy is built first; if that fails, the original body stays in place and
            // kFail is returned.
            RrxUtils.RrxBody pBodyThicker = pBody.getLiftedBody(0.463436);
            if (pBodyThicker == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kFail;
            }
            pBody = body;
            if (pBody != null)
            {
                // The original body is disposed and the reference replaced, so the caller must
                // pass a body it owns, such as computeArea's copy.
                pBody.Dispose();
                body = null;
            }
            body = pBodyThicker;
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }


        /*****************************************************************************************/
        ///<Summary> Compute FaceData </Summary>
        protected Jalranix.RrxEnums.ResultStatus computeFaceData(Autodesk.Revit.DB.Element slabElem, Autodesk.Revit.DB.Architecture.Room room, RrxUtils.RrxArray bodyTouchDataArray,
               ref double dArea, ref double dWidth, ref double dDepth, ref double dDiameter)
        {
            // Builds the area and dimensions from touch data already computed, instead of from new
            // geometry.
            if (slabElem == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            if (bodyTouchDataArray == null) { return Jalranix.RrxEnums.ResultStatus.kNullReference; }
            
            Jalranix.RrxEnums.ResultStatus eResult = Jalranix.RrxEnums.ResultStatus.kOk;

            using (RrxGeometry.RrxGeProfile pSlabProfile = new RrxGeometry.RrxGeProfile())
            {
                // dArea is reset, then becomes the sum of the profile areas: faces of 3.0 and 2.0
                // give 5.0. This sum, not the area of the union, is the area returned.
                dArea = 0;
                for (int j = bodyTouchDataArray.size() - 1; j >= 0; j--)
                {
                    RrxUtils.RrxBodyTouchData pBodyTouchData = bodyTouchDataArray.getAt(j) as RrxUtils.RrxBodyTouchData;
                    if (pBodyTouchData != null && pBodyTouchData.Profile != null)
                    {
                        dArea += pBodyTouchData.Profile.Area;
                        pSlabProfile.unionWith2(pBodyTouchData.Profile);
                    }
                }
                // When no profile contributes area, kEmptyArray is returned and the dimensions are
                // left as passed in.
                if (RrxUtils.RrxUtilDb.isEqual(dArea, 0) == true)
                {
                    return Jalranix.RrxEnums.ResultStatus.kEmptyArray;
                }

                // for slab(floor/ceil/floorBase) we take fi.handOrientation in count to compute the width and depth so that better meets the design intent of user.

                FamilyInstance fi = slabElem as FamilyInstance;
                // The dimensions come from the union of all profiles, measured along the hand
                // orientation or the Y axis.
                XYZ FamilyHandOrientation = (fi != null) ? fi.HandOrientation : XYZ.BasisY;
                // eResult is the status of this dimension call alone.
                eResult = pSlabProfile.getDepthWidthDiameter(FamilyHandOrientation, ref dDepth, ref dWidth, ref dDiameter);
            }
            return eResult;
        }
        #endregion // Methods
    } // Class

}  // Namespace 
