/*
 * Caches one layer of a layered wall, floor or ceiling as a list of parts, layer-wide gross and
 * net solids and wrap data, and measures membrane faces from that geometry. setLayerSolid fills
 * the parts and solids, and computeSolids unites part solids into any layer-wide solid that is
 * still null. The wrap methods cut a half-layer solid with the wrap solids and collect its faces
 * over wrap curves. Each membrane method reads the parts and type data of sibling layers, picks
 * the nearest non-membrane layer with parts on each side of the given index, and records the faces
 * between them, or the element's outer face where one side has none, into the quantity data while
 * adding to the caller's area and outline outputs.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Jalranix.BrxUtils;
    using Jalranix.BrxDataManagers;

    /// <summary>
    /// Disposing an instance disposes only the part array; the solid fields and the wrap list are
    /// left to whoever holds them.
    /// </summary>
    public class BrxCacheLayerData : IDisposable
    {
        // the parts this layer contain of, just one in most case,
        // just two for skirting(plinth/skirting line, on top of the plinth, which hangs over the plinth)
        // For the doors and windows, the part can be many more, one side.
        private readonly BrxCachePartDataArray mParts = new BrxCachePartDataArray();
        /// <summary>
        /// Type data of this layer. A layer whose type data is null, or whose type data reports a
        /// membrane layer, is never picked as a neighbour by the membrane methods of another layer.
        /// A Type of kSweep makes isWallSweep return true.
        /// </summary>
        BrxCacheTypeLayerData mTypeLayerData;

        /// <summary>
        /// Layer-wide gross solid. It is either set directly by setLayerSolid(false, ...) or the
        /// property, or built by computeSolids as the union of the parts' SolidWithoutSubstraction.
        /// </summary>
        Jalranix.BrxGeometry.BrxSolid mSolidWithoutSubstraction;
        /// <summary>
        /// Only stored and returned through the SolidWithoutWrap property; no method of this class
        /// reads or computes it.
        /// </summary>
        Jalranix.BrxGeometry.BrxSolid mSolidWithoutWrap;

        // solid of the layer
        Jalranix.BrxGeometry.BrxSolid mSolid;

        /// <summary>
        /// Wrap descriptions for this layer, shared by reference through WallWrapDataArray. Null
        /// entries are skipped by both wrap methods, and an empty list makes both of them return
        /// kOk without touching their outputs.
        /// </summary>
        readonly List<BrxCacheLayerWrapData> mWallWrapDataArray = new List<BrxCacheLayerWrapData>();

        private void uninitialize()
        {
        }

        /// <summary>
        /// Builds each layer-wide solid only when its field is still null, so a second call keeps
        /// what the first produced. To force a rebuild, set the field to null through its property
        /// first. Returns kOk on every path, even when no part has a solid and both fields stay
        /// null.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeSolids()
        {
            // The gross solid is united from the parts' solids without subtractions.
            if (mSolidWithoutSubstraction == null)
            {
                // the solid offset to the inside of the wall
                // all the punches with no offsets
                for (int i = 0; i < mParts.Count; i++)
                {
                    // The part array can hold null entries. They add nothing to the union.
                    BrxCachePartData cachePartData = mParts[i];
                    if (cachePartData == null) continue;

                    // The first part whose gross solid is non-null seeds the union. Example: parts
                    // [A without a gross solid, B, C] give B after A and B, then B ∪ C after C.
                    if (mSolidWithoutSubstraction == null)
                        mSolidWithoutSubstraction = cachePartData.SolidWithoutSubstraction;
                    else if (cachePartData.SolidWithoutSubstraction != null)
                    {
                        // When a union result fails BrxSolid.isValid, the previous accumulated
                        // solid is kept, so that part simply adds nothing to the layer solid.
                        Jalranix.BrxGeometry.BrxSolid solid = mSolidWithoutSubstraction.boolOper(cachePartData.SolidWithoutSubstraction, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite);
                        if (Jalranix.BrxGeometry.BrxSolid.isValid(solid))
                            mSolidWithoutSubstraction = solid;

                    }
                }
            }

            // Same seed-then-unite pass as above, over the parts' net solids.
            if (mSolid == null)
            {
                for (int i = 0; i < mParts.Count; i++)
                {
                    // Null parts are skipped here as well.
                    BrxCachePartData cachePartData = mParts[i];
                    if (cachePartData == null) continue;

                    // A part with a null Solid neither seeds nor extends the union. The next part
                    // with a net solid is taken instead.
                    if( mSolid == null)
                        mSolid = cachePartData.Solid;
                    else if( cachePartData.Solid != null)
                    {
                        Jalranix.BrxGeometry.BrxSolid solid = mSolid.boolOper(cachePartData.Solid, 
                            Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite);
                        // An invalid union result leaves mSolid as it was before this part.
                        if (Jalranix.BrxGeometry.BrxSolid.isValid(solid))
                            mSolid = solid;
                    }
                }
            }

            // No status from the boolean operations reaches the caller. Only the fields show what
            // was built.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Intersects the caller's half-layer solid with the half-cut solid of each wrap in list
        /// order and hands the result back through the ref parameter. Example: with wraps W1 and W2
        /// both valid, the caller ends up with solidHalfLayer ∩ W1 ∩ W2.
        /// </summary>
        public ResultStatus addWallWrapGeometry(ref BrxSolid solidHalfLayer)
        {
            // A null input gives kNullReference and leaves the reference as it was.
            if (solidHalfLayer == null)
                return ResultStatus.kNullReference;

            // With no wraps the input solid is returned unchanged.
            if (mWallWrapDataArray.Count == 0)
                return ResultStatus.kOk;

            for (int i = 0; i < mWallWrapDataArray.Count; i++)
            {
                BrxCacheLayerWrapData wrapData = mWallWrapDataArray[i];
                if (wrapData == null)
                    continue;

                // Wraps without a valid half-cut solid are skipped, so they do not trim the solid.
                if (BrxSolid.isValid(wrapData.mHalfCutSolid))
                    solidHalfLayer = solidHalfLayer.boolOper(wrapData.mHalfCutSolid, BrxBoolOperType.kBoolOperIntersect);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// For each wrap, finds the faces of solidHalfLayer lying over the wrap's curve or curves.
        /// Each non-empty result is registered as kWrapSlice in the quantity data and added as its
        /// own FaceArray to faceArrArray. faceArrArray is appended to and never cleared, so results
        /// from earlier calls stay in it.
        /// </summary>
        public ResultStatus getWallWrapFacesOnTopOfCurve(
            BrxSolid solidHalfLayer,
            BrxQuantityElementBaseData quantityElementBaseData,
            List<Autodesk.Revit.DB.FaceArray> faceArrArray)
        {
            // Each of the three inputs is checked before any wrap is read. Any null gives
            // kNullReference with nothing added.
            if (solidHalfLayer == null)
                return ResultStatus.kNullReference;

            if (quantityElementBaseData == null)
                return ResultStatus.kNullReference;

            if (faceArrArray == null)
                return ResultStatus.kNullReference;

            // No wraps means kOk with both outputs untouched.
            if (mWallWrapDataArray.Count == 0)
                return ResultStatus.kOk;

            for (int i = 0; i < mWallWrapDataArray.Count; i++)
            {
                BrxCacheLayerWrapData wrapData = mWallWrapDataArray[i];
                if (wrapData == null)
                    continue;

                // A wrap with a filling profile is handled curve by curve. A wrap without one
                // falls back to its single mHalfCurve in the else branch.
                Autodesk.Revit.DB.CurveArray halfFillShapeArray = wrapData.mHalfFillingProfile;
                if (halfFillShapeArray != null)
                {
                    // Each curve of the profile is searched on its own, so one wrap can add
                    // several face arrays.
                    for (int j = 0; j < halfFillShapeArray.Size; ++j)
                    {
                        // Reads the same profile object as halfFillShapeArray, through the wrap
                        // field again.
                        Autodesk.Revit.DB.Curve fillingHalfCurve = wrapData.mHalfFillingProfile.get_Item(j);
                        if (fillingHalfCurve == null)
                            continue;

                        // A fresh array for each curve keeps the faces of different curves in
                        // separate entries of faceArrArray.
                        Autodesk.Revit.DB.FaceArray oFaceArray = new Autodesk.Revit.DB.FaceArray();
                        var normal = wrapData.mHalfNormal;
                        // Only the last curve of the profile, and only for a wrap with
                        // mHasNicheBack, is searched with the +Z axis instead of mHalfNormal.
                        // Example: for a three-curve profile, j = 2 uses BasisZ and j = 0 and 1
                        // use mHalfNormal.
                        if( j == halfFillShapeArray.Size - 1 && wrapData.mHasNicheBack)
                            normal = Autodesk.Revit.DB.XYZ.BasisZ;
                        // The same normal is passed on to addFaces below, so the faces are
                        // registered with the direction they were searched with.
                        solidHalfLayer.getFacesOnTopOfCurve(fillingHalfCurve, normal, true, false, oFaceArray);
                        // Curves with no face over them are skipped, so faceArrArray holds no
                        // empty arrays.
                        if (oFaceArray.Size == 0)
                            continue;

                        // Add here all the faces on the curve.
                        // They will be categorized later to avoid to add the same area/length twice
                        quantityElementBaseData.addFaces(oFaceArray, fillingHalfCurve, normal, EFaceType.kWrapSlice);
                        // The array is added after addFaces has already been given it, so both the
                        // quantity data and the caller see the same FaceArray object.
                        faceArrArray.Add(oFaceArray);
                    }
                }
                else
                {
                    // Single-curve case: one search with the wrap's own curve and normal.
                    Autodesk.Revit.DB.FaceArray oFaceArray = new Autodesk.Revit.DB.FaceArray();
                    solidHalfLayer.getFacesOnTopOfCurve(wrapData.mHalfCurve, wrapData.mHalfNormal, true, false, oFaceArray);
                    // An empty result skips to the next wrap, so neither the quantity data nor
                    // faceArrArray gets an entry for it.
                    if (oFaceArray.Size == 0)
                        continue;

                    // Add here all the faces on the curve.
                    // They will be categorized later to avoid to add the same area/length twice
                    quantityElementBaseData.addFaces(oFaceArray, wrapData.mHalfCurve, wrapData.mHalfNormal, EFaceType.kWrapSlice);
                    faceArrArray.Add(oFaceArray);
                }
            }
            // kOk is returned even when no wrap produced any face.
            return ResultStatus.kOk;
        }


        // In wall coordinates: in net
        // Collect the quantity info for membranes
        public ResultStatus getWallWrapFacesForMembrane(
            BrxCacheWallData cacheWallData,
            int nLayerIndex,
            BrxQuantityElementBaseData quantityElementBaseData,
            Autodesk.Revit.DB.Curve wallLocationCurve,
            ref double dArea,
            Autodesk.Revit.DB.CurveArrArray curveArrArray)
        {
            // Takes the gross solids of the nearest real layers on each side of layer nLayerIndex,
            // or the whole wall's gross solid where a side has none. It gets their touching faces
            // and a normal per face, then decides which faces to register and count. Area is added
            // to dArea and outlines appended to curveArrArray, so both keep what the caller put
            // in. A wall location curve selects the plane test; without one, the grid-line
            // handling at the end also runs.
            if (cacheWallData == null)
                return ResultStatus.kNullReference;

            if (quantityElementBaseData == null)
                return ResultStatus.kNullReference;

            // A wall with no layers, or an index outside the layer list, ends with kOk and no
            // output. This is not reported as an error.
            if (cacheWallData.Layers.Count <= 0)
                return ResultStatus.kOk;

            if (nLayerIndex < 0 || nLayerIndex >= cacheWallData.Layers.Count)
                return ResultStatus.kOk;

            // The current calculation type comes from the shared building book manager. Its
            // ConsiderWallWrap flag later decides whether faces off the layer plane are counted. A
            // missing context or type ends the call with kNullReference before any geometry work.
            BrxBuildingBookCalculationContextData oCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (oCalculationContextData == null)
                return ResultStatus.kNullReference;

            BrxBuildingBookCalculationTypeData oCalculationTypeData = oCalculationContextData.CurrentCalculationType;
            if (oCalculationTypeData == null)
                return ResultStatus.kNullReference;

            // Searches downwards from nLayerIndex - 1 for the nearest layer that is non-null, has
            // type data, is not a membrane and has at least one part. Example: layers [core,
            // membrane, membrane, insulation] with nLayerIndex 2 give the core at 0 here, skipping
            // the membrane at 1.
            BrxCacheLayerData previousLayerWithWall = null;
            for (int i = nLayerIndex - 1; i >= 0; --i)
            {
                BrxCacheLayerData layerData = cacheWallData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                previousLayerWithWall = layerData;
                break;
            }

            BrxCacheLayerData nextLayerWithWall = null;
            // Same search upwards from nLayerIndex + 1. In the example above it returns the
            // insulation at index 3.
            for (int i = nLayerIndex + 1; i < cacheWallData.Layers.Count; ++i)
            {
                BrxCacheLayerData layerData = cacheWallData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                nextLayerWithWall = layerData;
                break;
            }

            // With no real layer on either side there is nothing to measure against, so the call
            // ends with kOk.
            if (previousLayerWithWall == null && nextLayerWithWall == null)
                return ResultStatus.kOk;

            // The outer side is the union of the previous layer's part gross solids. With no
            // previous layer it is the gross solid of the whole wall.
            Jalranix.BrxGeometry.BrxSolid intersectionSolid;
            if (previousLayerWithWall != null)
            {
                // Only layers with at least one part are chosen as neighbours, so mParts[0] exists
                // here. Null parts and parts without a gross solid (computeSolids allows both) are
                // left out of the union. A failed union is not checked.
                intersectionSolid = previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction;
                for( int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    // While the union is still null, the part's own solid becomes the start, so a
                    // first part without a gross solid does not block the rest.
                    intersectionSolid = intersectionSolid?.boolOper(parts[i].SolidWithoutSubstraction,
                        BrxBoolOperType.kBoolOperUnite) ?? parts[i].SolidWithoutSubstraction;
                }
            }
            else
                intersectionSolid = cacheWallData.SolidWithoutSubtractions;

            // The inner side is built the same way from the next layer, falling back to the whole
            // wall's gross solid.
            Jalranix.BrxGeometry.BrxSolid innerSolid;
            if (nextLayerWithWall != null)
            {
                innerSolid = nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction;
                for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = nextLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    // As above, a null accumulated solid is replaced by this part's solid rather
                    // than united with it.
                    innerSolid = innerSolid?.boolOper(parts[i].SolidWithoutSubstraction,
                        BrxBoolOperType.kBoolOperUnite) ?? parts[i].SolidWithoutSubstraction;
                }
            }
            else
                innerSolid = cacheWallData.SolidWithoutSubtractions;

            // The wall's gross bounding box is used below to recognise horizontal faces lying at
            // the wall's top or bottom. It is read without a null check on the wall solid.
            BrxBoundingBoxXYZ wallBox = cacheWallData.SolidWithoutSubtractions.BoundingBox;

            // These lists are filled by getTouchingAreaOfFaces. Entry i of the outline list and of
            // the area list describe the same face, while the grid outline and grid area lists
            // form a separate pair.
            List<Autodesk.Revit.DB.CurveArrArray> arrFaceCurveArrArray = new List<Autodesk.Revit.DB.CurveArrArray>();
            List<Autodesk.Revit.DB.CurveArrArray> arrFaceGridCurveArrArray = new List<Autodesk.Revit.DB.CurveArrArray>();
            // Filled in the loop below with one entry per outline entry, including null entries,
            // so index i in all face lists refers to the same face.
            List<Autodesk.Revit.DB.Curve> arrFaceCurve = new List<Autodesk.Revit.DB.Curve>();
            List<Autodesk.Revit.DB.XYZ> arrFaceNormal = new List<Autodesk.Revit.DB.XYZ>();
            List<double> arrFaceArea = new List<double>();
            List<double> arrFaceGridArea = new List<double>();

            // The touching faces between the outer and inner neighbour solids give the membrane's
            // area and outlines. The last argument is passed as null. A neighbour none of whose
            // parts has a gross solid touches nothing.
            ResultStatus oStatus = intersectionSolid?.getTouchingAreaOfFaces(
                innerSolid,
                Jalranix.BrxEnums.HatchDetailLevel.kVeryFine,
                false,
                arrFaceArea,
                arrFaceCurveArrArray,
                arrFaceGridArea,
                arrFaceGridCurveArrArray,
                null
            ) ?? ResultStatus.kInvalidInput;

            // Computing the faces normal
            bool linesCollinear = false;
            // For each face outline, picks a reference edge and a direction from the first loop.
            // Faces whose first loop has fewer than two curves get null for both, which the main
            // loop then skips.
            foreach (Autodesk.Revit.DB.CurveArrArray oCurveArrArray in arrFaceCurveArrArray)
            {
                Autodesk.Revit.DB.Curve yCurve = null;
                Autodesk.Revit.DB.XYZ normal = null;
                // Both the outline and its first loop must exist, and the loop needs two curves to
                // span a plane.
                if( oCurveArrArray != null && oCurveArrArray.Size > 0 && oCurveArrArray.get_Item(0).Size > 1 )
                {
                    Autodesk.Revit.DB.Curve yCurve0 = oCurveArrArray.get_Item(0).get_Item(0);
                    Autodesk.Revit.DB.Curve yCurve1 = null;
                    // Looks for the first curve not collinear with the first one. If every curve
                    // is collinear, or a test fails, yCurve1 ends as the last curve of the loop,
                    // and the zero normal this produces is caught by the IsZeroLength check below.
                    for (int i = 1; i < oCurveArrArray.get_Item(0).Size; ++i)
                    {
                        yCurve1 = oCurveArrArray.get_Item(0).get_Item(i);
                        if (yCurve1 != null &&
                            BrxGeometryUtils.isCurvesCollinear(yCurve0, yCurve1, ref linesCollinear) == ResultStatus.kOk &&
                            !linesCollinear)
                            break;
                    }
                    // Only the end points of the curves are used, so arcs are treated as their
                    // chords here.
                    Autodesk.Revit.DB.XYZ vecX = (yCurve0.GetEndPoint(1) - yCurve0.GetEndPoint(0)).Normalize();
                    // vecZ is perpendicular to both edge directions, which makes it the face's
                    // plane normal up to sign.
                    Autodesk.Revit.DB.XYZ vecZ = vecX.CrossProduct((yCurve1.GetEndPoint(1) - yCurve1.GetEndPoint(0)).Normalize());
                    // The stored normal lies in the face plane, at right angles to the first edge.
                    // Example: edges along +X then +Y give vecX (1,0,0), vecZ (0,0,1) and normal
                    // (0,-1,0).
                    normal = vecX.CrossProduct(vecZ).Normalize();
                    yCurve = yCurve0;
                }
                // Both lists get an entry on every pass, null or not, keeping them index-aligned
                // with the outlines.
                arrFaceCurve.Add(yCurve);
                arrFaceNormal.Add(normal);
            }

            // We pass in the wall coordinates. The element should have been updated and faces can be tagged
            // But, this case can generate ambiguities about wraps. If two wraps overlap, it is impossible to identify 
            // which face is more priority than the other one.
            Autodesk.Revit.DB.WallType oWallType = BrxElementId.getElement(cacheWallData.Element.GetTypeId()) as Autodesk.Revit.DB.WallType;
            if (oWallType == null)
                return ResultStatus.kNullReference;

            Autodesk.Revit.DB.CompoundStructure oCompoundStructure = oWallType.GetCompoundStructure();
            if (oCompoundStructure == null)
                return ResultStatus.kNullReference;

            Autodesk.Revit.DB.XYZ offsetPoint = null;
            BrxPlane inPlane = null;

            // nLayerIndex is reused as an index into the compound structure's own layer list.
            IList<Autodesk.Revit.DB.CompoundStructureLayer> layers = oCompoundStructure.GetLayers();
            // If the structure has fewer layers than the cache, the status of the touching-face
            // call is returned, which is kInvalidInput when no outer solid was available.
            if (nLayerIndex >= layers.Count)
                return oStatus;

            // With a location curve, offsetPoint is put at the start of layer nLayerIndex,
            // measured across the wall from the midpoint of the curve.
            if( wallLocationCurve != null )
            {
                double dOffset = 0;
                // Sums the widths of all compound layers before nLayerIndex. Null layers count as
                // zero width.
                for (int i = 0; i < nLayerIndex; ++i)
                {
                    if (layers[i] != null)
                        dOffset += layers[i].Width;
                }
                // Signed distance from the middle of the total width to the start of the layer.
                // Example: total width 0.5 with layers 0.1, 0.2 and 0.2 and nLayerIndex 2 gives
                // 0.25 - 0.3 = -0.05.
                dOffset = oCompoundStructure.GetWidth() * 0.5 - dOffset;

                // Normalized parameter 0.5 is the middle of the location curve. The transform's
                // Origin is the point there and its BasisX is the tangent.
                Autodesk.Revit.DB.Transform transform = wallLocationCurve.ComputeDerivatives(0.5, true);
                if (transform == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.Wall wall = cacheWallData.Element as Autodesk.Revit.DB.Wall;
                if (wall == null)
                    return ResultStatus.kNullReference;

                // The side of the wall the offset runs to follows the wall's Flipped state.
                double dFlippedFactor = wall.Flipped ? 1.0 : -1.0;
                // Tangent × Z is the horizontal direction across the wall. Example: tangent
                // (1,0,0) gives (0,-1,0), and an unflipped wall turns it into (0,1,0).
                Autodesk.Revit.DB.XYZ inwardNormal = dFlippedFactor * transform.BasisX.CrossProduct(Autodesk.Revit.DB.XYZ.BasisZ).Normalize();
                if (inwardNormal == null)
                    return ResultStatus.kNullReference;

                // offsetPoint lies in the vertical boundary plane of the layer. Faces in that
                // plane are found by the projection test in the main loop.
                offsetPoint = transform.Origin + inwardNormal * dOffset;
            }
            else if (arrFaceCurveArrArray.Count > 0)
            {
                // find the first largest plane
                int index = 0;
                // Without a location curve, finds the face with the largest area. With ties the
                // strict comparison keeps the first one. Example: areas [2, 5, 5] give index 1.
                for (int i = 1; i < arrFaceCurveArrArray.Count; ++i)
                {
                    if (arrFaceArea[index] < arrFaceArea[i])
                        index = i;
                }
                // The reference plane is only built when no grid area from index 1 on exceeds the
                // grid area at the chosen index. Otherwise inPlane stays null and no face can
                // match it below.
                bool bLargestGridArea = true;
                for (int i = 1; i < arrFaceGridCurveArrArray.Count; ++i)
                {
                    if (arrFaceGridArea[index] < arrFaceGridArea[i])
                    {
                        bLargestGridArea = false;
                        break;
                    }
                }
                // The plane passes through the first end point of the chosen face's reference
                // edge, with the face's plane normal as computed for grossUpNormal below.
                if (bLargestGridArea && index >= 0)
                    inPlane =
                        new BrxPlane(
                            arrFaceNormal[index].CrossProduct(
                                arrFaceCurve[index].GetEndPoint(1) -
                                arrFaceCurve[index].GetEndPoint(0)).Normalize(),
                            arrFaceCurve[index].GetEndPoint(0));
            }

            // In entry 2 lines building (one for top Plate, the other for the trimmer)
            // the two faces of the wall are always both collected
            // due to the fact that there is no build bottom part in entry with the wall part
            bool bTopBottomFaces = layers[nLayerIndex].LayerCapFlag && oCalculationTypeData.ConsiderWallWrap;

            // Each touching face is registered and counted if it passes the visibility rules for
            // its case. Faces that fail are dropped completely and add no area.
            for (int i = 0; i < arrFaceCurveArrArray.Count; ++i)
            {
                // Entries without an outline, a reference edge or a usable normal are skipped.
                // This includes faces whose edges were all collinear.
                if (arrFaceCurveArrArray[i] == null || arrFaceCurve[i] == null || arrFaceNormal[i] == null || arrFaceNormal[i].IsZeroLength())
                    continue;

                Autodesk.Revit.DB.Curve yReferenceCurve = arrFaceCurve[i];
                // Crossing the in-plane normal with the edge gives the face's plane normal.
                // Example: normal (0,-1,0) and edge (1,0,0) give (0,0,1), the normal of a
                // horizontal face.
                Autodesk.Revit.DB.XYZ grossUpNormal =
                    arrFaceNormal[i].CrossProduct(
                        yReferenceCurve.GetEndPoint(1) - yReferenceCurve.GetEndPoint(0)).Normalize();

                // When one side is the whole wall solid, horizontal faces at the top or bottom of
                // the wall box, within 1e-6, are dropped before the plane test. Which faces count
                // as horizontal is decided by BrxUtil.compare against +Z and -Z.
                bool bInside = false;
                // If there is no Curve, all the air is a place from which the wall could be seen from
                if(wallLocationCurve != null )
                {
                    // if the layer does not have previous layer or next layer, this is the end of the wall, need to check vertical plane
                    if( (previousLayerWithWall == null || nextLayerWithWall == null) &&
                        (
                        (BrxUtil.compare(grossUpNormal, Autodesk.Revit.DB.XYZ.BasisZ) == CompareStatus.kEquals ||
                        BrxUtil.compare(grossUpNormal, -Autodesk.Revit.DB.XYZ.BasisZ) == CompareStatus.kEquals) &&
                        (yReferenceCurve.GetEndPoint(0).Z > wallBox.Max.Z - 1e-06 || 
                        yReferenceCurve.GetEndPoint(0).Z < wallBox.Min.Z + 1e-06))
                        )
                        continue;

                    // A face whose plane already contains offsetPoint lies on the layer boundary,
                    // where projecting the point onto the plane leaves it where it was.
                    BrxPlane oInPlane = new BrxPlane(grossUpNormal, yReferenceCurve.GetEndPoint(0));
                    // The using block disposes the temporary plane once the test is done.
                    using (oInPlane)
                    {
                        if (BrxUtil.compare(oInPlane.project(offsetPoint), offsetPoint) == CompareStatus.kEquals)
                        {
                            bInside = true;
                        }
                    }
                    // With a location curve, boundary faces are not counted at all. Only faces off
                    // that plane can reach the wrap branch below.
                    if (bInside)
                        continue;
                }
                else
                {
                    // Grid case: the face counts as inside only when its plane equals the plane of
                    // the largest face found above. The projection result is not used.
                    BrxPlane oInPlane = new BrxPlane(grossUpNormal, yReferenceCurve.GetEndPoint(0));
                    using (oInPlane)
                    {
                        oInPlane.project(offsetPoint);
                        if (inPlane != null && oInPlane.IsEqualTo(inPlane))
                            bInside = true;
                    }
                    // Inside faces in the grid case are registered as element slices, and their
                    // area and outlines are counted after the next block.
                    if (bInside)
                    {
                        quantityElementBaseData.addFaces(arrFaceCurveArrArray[i], yReferenceCurve, arrFaceNormal[i], EFaceType.kElementSlice, true);
                    }
                }

                // Faces that are not inside are kept only when the compound layer has its cap flag
                // and the current calculation type considers wall wraps. They are registered as
                // wrap slices.
                if (!bInside)
                {
                    // for skirting and non Top/Bottom membrane layers, we only the visible part from the core.
                    if (!bTopBottomFaces)
                        continue;

                    quantityElementBaseData.addFaces(arrFaceCurveArrArray[i], yReferenceCurve, arrFaceNormal[i], EFaceType.kWrapSlice, true);
                }

                // Area and outlines are added only for faces that got this far: inside faces in
                // the grid case, or faces kept as wraps.
                dArea += arrFaceArea[i];
                foreach(Autodesk.Revit.DB.CurveArray oCurveArray in arrFaceCurveArrArray[i] )
                {
                    // Each loop of the face is appended one by one, so curveArrArray grows by the
                    // number of loops in that face.
                    curveArrArray.Append(oCurveArray);
                }
            }

            // Without a location curve, every grid outline is also recorded as face data carrying
            // grid lines. Its area and loops are added on top of what the loop above counted.
            if (wallLocationCurve == null) // Grid line case
            {
                // The face array on the quantity data is created on first use and then shared by
                // later calls.
                if (quantityElementBaseData.Faces == null)
                {
                    quantityElementBaseData.Faces = new BrxFaceDataArray();
                }

                // for grid lines, add all faces
                BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;
                for (int i = 0; i < arrFaceGridCurveArrArray.Count; ++i)
                {
                    // Null grid outline entries are skipped, together with their grid area.
                    if (arrFaceGridCurveArrArray[i] == null)
                        continue;
                    foreach (Autodesk.Revit.DB.CurveArray oCurveArray in arrFaceGridCurveArrArray[i])
                    {
                        BrxFaceData faceData = new BrxFaceData();
                        if (faceData == null)
                            continue;
                        faceData.GridLines = oCurveArray;
                        // The same Info value the floor and ceiling outer-face branches set.
                        faceData.Info = 0x1;

                        faceDataArray.Add(faceData);
                    }
                    // The grid area is added once per grid outline entry, no matter how many loops
                    // it has.
                    dArea += arrFaceGridArea[i];

                    foreach (Autodesk.Revit.DB.CurveArray oCurveArray in arrFaceGridCurveArrArray[i])
                    {
                        curveArrArray.Append(oCurveArray);
                    }
                }
            }

            // Apart from the early exit after the compound-layer check, the touching-face status
            // does not reach the caller.
            return ResultStatus.kOk;
        }

        public ResultStatus getFloorFacesForMembrane(
            BrxCacheFloorData cacheFloorData,
            int nLayerIndex,
            BrxQuantityElementBaseData quantityElementBaseData,
            ref double dSurface,
            Autodesk.Revit.DB.CurveArrArray curveArrArray)
        {
            // Same neighbour search as the wall method. With no real layer before the index, the
            // floor's bottom face is taken; with none after it, the top face. Otherwise the faces
            // touching between the two neighbours are passed to addTouchingFaces. An outer-face
            // branch whose floor gross solid is invalid falls through to the touching-face step,
            // with the whole floor as that side.
            if (cacheFloorData == null)
                return ResultStatus.kNullReference;

            if (quantityElementBaseData == null)
                return ResultStatus.kNullReference;

            // No layers or an out-of-range index gives kOk without touching any output.
            if (cacheFloorData.Layers.Count <= 0)
                return ResultStatus.kOk;

            if (nLayerIndex < 0 || nLayerIndex >= cacheFloorData.Layers.Count)
                return ResultStatus.kOk;

            BrxCacheLayerData previousLayerWithWall = null;
            BrxCacheLayerData nextLayerWithWall = null;

            // Missing calculation context or type gives kNullReference before any geometry is
            // read.
            BrxBuildingBookCalculationContextData oCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (oCalculationContextData == null)
                return ResultStatus.kNullReference;

            BrxBuildingBookCalculationTypeData oCalculationTypeData = oCalculationContextData.CurrentCalculationType;
            if (oCalculationTypeData == null)
                return ResultStatus.kNullReference;

            // Nearest non-null, non-membrane layer with parts below the index. The loop above it
            // finds the nearest one above.
            for (int i = nLayerIndex - 1; i >= 0; --i)
            {
                BrxCacheLayerData layerData = cacheFloorData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                previousLayerWithWall = layerData;
                break;
            }

            for (int i = nLayerIndex + 1; i < cacheFloorData.Layers.Count; ++i)
            {
                BrxCacheLayerData layerData = cacheFloorData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                nextLayerWithWall = layerData;
                break;
            }

            // No real layer below the index: the membrane is on the first side of the floor.
            if (previousLayerWithWall == null)
            {
                // If no previous and no next layer
                if (nextLayerWithWall == null)
                    return ResultStatus.kOk;

                // No previous layer, first layer, enclosed by air
                if (BrxSolid.isValid(cacheFloorData.SolidWithoutSubtractions))
                {
                    // Only Floor elements can give the projection. Any other element type returns
                    // kNullReference.
                    Autodesk.Revit.DB.Floor floor = cacheFloorData.Element as Autodesk.Revit.DB.Floor;
                    if (floor == null)
                        return ResultStatus.kNullReference;

                    // A point inside the gross solid is projected vertically onto the floor's
                    // bottom face. The normal found there picks which faces count.
                    Autodesk.Revit.DB.XYZ pointInside = cacheFloorData.SolidWithoutSubtractions.getPointInsideSolid();
                    Autodesk.Revit.DB.XYZ projectedPoint = floor.GetVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Bottom);
                    if (projectedPoint == null)
                        return ResultStatus.kNullReference;

                    Autodesk.Revit.DB.XYZ normalDir = floor.GetNormalAtVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Bottom);
                    if (normalDir == null)
                        return ResultStatus.kNullReference;

                    // The face array on the quantity data is created on first use.
                    if (quantityElementBaseData.Faces == null)
                    {
                        quantityElementBaseData.Faces = new BrxFaceDataArray();
                    }

                    BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                    Autodesk.Revit.DB.FaceArray faceArray = cacheFloorData.SolidWithoutSubtractions.getFaceArray();
                    if (faceArray == null)
                        return ResultStatus.kNullReference;

                    // The faces of the whole floor gross solid are searched, not only those of
                    // this layer.
                    foreach (Autodesk.Revit.DB.Face face in faceArray)
                    {
                        if (face == null)
                            continue;

                        // GetType() == typeof matches PlanarFace exactly. Curved faces never pass,
                        // so a curved bottom adds nothing here.
                        if( face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) && 
                            BrxGeometryUtils.isVectorsParallel( ((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                        {
                            // A zero projection distance means the projected point lies on this
                            // face. This keeps only the parallel face that actually holds the
                            // point, not every face with that orientation.
                            Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                            if (result == null)
                                continue;

                            if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                                continue;

                            BrxFaceData faceData = new BrxFaceData();
                            if (faceData == null)
                                continue;

                            // The face is added to the array and its area counted without checking
                            // the status of setGeometry.
                            ResultStatus oStatus = faceData.setGeometry(face);
                            faceData.Info = 0x1;
                            faceDataArray.Add(faceData);
                            // The face's full area is added to the caller's running total.
                            dSurface += face.Area;
                            // The face's edge loops are converted and appended to curveArrArray,
                            // which is passed by ref.
                            oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                        }
                    }
                    // Returns straight after the bottom faces, so no touching faces are added in
                    // this case.
                    return ResultStatus.kOk;
                }
            } 
            // No next layer, last layer, enclosed by air
            else if (nextLayerWithWall == null && BrxSolid.isValid(cacheFloorData.SolidWithoutSubtractions))
            {
                // Last layer: same search as above, but against the floor's top face.
                Autodesk.Revit.DB.Floor floor = cacheFloorData.Element as Autodesk.Revit.DB.Floor;
                if (floor == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.XYZ pointInside = cacheFloorData.SolidWithoutSubtractions.getPointInsideSolid();
                Autodesk.Revit.DB.XYZ projectedPoint = floor.GetVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Top);
                if (projectedPoint == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.XYZ normalDir = floor.GetNormalAtVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Top);
                if (normalDir == null)
                    return ResultStatus.kNullReference;

                if (quantityElementBaseData.Faces == null)
                {
                    quantityElementBaseData.Faces = new BrxFaceDataArray();
                }

                BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                Autodesk.Revit.DB.FaceArray faceArray = cacheFloorData.SolidWithoutSubtractions.getFaceArray();
                if (faceArray == null)
                    return ResultStatus.kNullReference;

                foreach (Autodesk.Revit.DB.Face face in faceArray)
                {
                    if (face == null)
                        continue;

                    if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                        BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                    {
                        Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                        if (result == null)
                            continue;

                        if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                            continue;

                        BrxFaceData faceData = new BrxFaceData();
                        if (faceData == null)
                            continue;

                        ResultStatus oStatus = faceData.setGeometry(face);
                        faceData.Info = 0x1;
                        faceDataArray.Add(faceData);
                        dSurface += face.Area;
                        oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                    }
                }
                return ResultStatus.kOk;
            }

            // Manage solids to take into account any area to substract. The substraction factor from other material doesn't
            // depend on the layer functions. In addition for floor/ceiling, the functions are less relevant.
            Jalranix.BrxGeometry.BrxSolid inverseInnerSolid;
            // The lower side is the union of the previous layer's part gross solids, or the whole
            // floor when there is none.
            if ( previousLayerWithWall != null)
            {
                inverseInnerSolid = previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction;
                for (int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    // A null running union is replaced by this part's solid, so parts without a
                    // gross solid are simply left out.
                    inverseInnerSolid = inverseInnerSolid?.boolOper(parts[i].SolidWithoutSubstraction,
                        BrxBoolOperType.kBoolOperUnite) ?? parts[i].SolidWithoutSubstraction;
                }
            }
            else
                inverseInnerSolid = cacheFloorData.SolidWithoutSubtractions;

            Jalranix.BrxGeometry.BrxSolid innerSolid;
            if (nextLayerWithWall != null)
            {
                // The upper side is built the same way from the next layer.
                innerSolid = nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction;
                for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = nextLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    innerSolid = innerSolid?.boolOper(parts[i].SolidWithoutSubstraction,
                        BrxBoolOperType.kBoolOperUnite) ?? parts[i].SolidWithoutSubstraction;
                }
            }
            else
                innerSolid = cacheFloorData.SolidWithoutSubtractions;

            // Touching faces are added to dSurface and curveArrArray by addTouchingFaces, as
            // element slices.
            quantityElementBaseData.addTouchingFaces(inverseInnerSolid, innerSolid,
                // In new system, the aera is now corrected with the visibility of the area
                EFaceType.kElementSlice, ref dSurface, curveArrArray);
            return ResultStatus.kOk;
        }

        public ResultStatus getFloorSubAreaFacesForMembrane(
            BrxCacheFloorData cacheFloorData,
            BrxSolid insertSolid,
            int nLayerIndex,
            BrxQuantityElementBaseData quantityElementBaseData,
            ref double dSurface,
            Autodesk.Revit.DB.CurveArrArray curveArrArray)
        {
            // Variant of getFloorFacesForMembrane for the area covered by insertSolid. Each
            // neighbour union has insertSolid subtracted, touching faces get kNone, and outer
            // faces get no Info value.
            if (cacheFloorData == null)
                return ResultStatus.kNullReference;

            // insertSolid is required here. A null one gives kNullReference before any other
            // check.
            if (insertSolid == null)
                return ResultStatus.kNullReference;

            if (quantityElementBaseData == null)
                return ResultStatus.kNullReference;

            if (cacheFloorData.Layers.Count <= 0)
                return ResultStatus.kOk;

            if (nLayerIndex < 0 || nLayerIndex >= cacheFloorData.Layers.Count)
                return ResultStatus.kOk;

            BrxCacheLayerData previousLayerWithWall = null;
            BrxCacheLayerData nextLayerWithWall = null;

            BrxBuildingBookCalculationContextData oCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (oCalculationContextData == null)
                return ResultStatus.kNullReference;

            BrxBuildingBookCalculationTypeData oCalculationTypeData = oCalculationContextData.CurrentCalculationType;
            if (oCalculationTypeData == null)
                return ResultStatus.kNullReference;

            for (int i = nLayerIndex - 1; i >= 0; --i)
            {
                BrxCacheLayerData layerData = cacheFloorData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                previousLayerWithWall = layerData;
                break;
            }

            for (int i = nLayerIndex + 1; i < cacheFloorData.Layers.Count; ++i)
            {
                BrxCacheLayerData layerData = cacheFloorData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                nextLayerWithWall = layerData;
                break;
            }

            if (previousLayerWithWall == null)
            {
                // If no previous and no next layer
                if (nextLayerWithWall == null)
                    return ResultStatus.kOk;

                // No previous layer, first layer, enclosed by air
                if (BrxSolid.isValid(insertSolid))
                {
                    // The first part's solid is assigned into a new BrxSolid, and the unions are
                    // built on that, not on the cached part solid directly. Null parts and parts
                    // without a gross solid are left out; each part's solid is united with what is
                    // built so far, so an empty start (a first part without one) takes a copy of
                    // the next part's.
                    var solid = new BrxSolid();
                    // The first part's gross solid seeds the union through op_Assign on a new
                    // BrxSolid, and each later part is united with it as the boolOper argument.
                    solid.op_Assign(nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                    for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                    {
                        if (nextLayerWithWall.mParts[i]?.SolidWithoutSubstraction == null)
                            continue;
                        solid = nextLayerWithWall.mParts[i].SolidWithoutSubstraction.boolOper(solid,
                            BrxBoolOperType.kBoolOperUnite);
                    }
                    // Subtracting insertSolid leaves the part of the next layer outside it. If the
                    // result is invalid, for example when insertSolid covers the whole layer,
                    // insertSolid's own faces are searched instead.
                    solid = solid.boolOper(insertSolid, BrxBoolOperType.kBoolOperSubtract);
                    if (!BrxSolid.isValid(solid))
                        solid = insertSolid;

                    Autodesk.Revit.DB.Floor floor = cacheFloorData.Element as Autodesk.Revit.DB.Floor;
                    if (floor == null)
                        return ResultStatus.kNullReference;

                    // The inside point comes from the derived solid, but the projection and normal
                    // come from the floor element's bottom face.
                    Autodesk.Revit.DB.XYZ pointInside = solid.getPointInsideSolid();
                    Autodesk.Revit.DB.XYZ projectedPoint = floor.GetVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Bottom);
                    if (projectedPoint == null)
                        return ResultStatus.kNullReference;

                    Autodesk.Revit.DB.XYZ normalDir = floor.GetNormalAtVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Bottom);
                    if (normalDir == null)
                        return ResultStatus.kNullReference;

                    if (quantityElementBaseData.Faces == null)
                    {
                        quantityElementBaseData.Faces = new BrxFaceDataArray();
                    }

                    BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                    // Only faces of the derived solid are candidates, not those of the whole
                    // floor.
                    Autodesk.Revit.DB.FaceArray faceArray = solid.getFaceArray();
                    if (faceArray == null)
                        return ResultStatus.kNullReference;

                    foreach (Autodesk.Revit.DB.Face face in faceArray)
                    {
                        if (face == null)
                            continue;

                        if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                            BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                        {
                            Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                            if (result == null)
                                continue;

                            if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                                continue;

                            BrxFaceData faceData = new BrxFaceData();
                            if (faceData == null)
                                continue;

                            ResultStatus oStatus = faceData.setGeometry(face);
                            // Unlike the full-floor method, Info is left unset on these faces.
                            faceDataArray.Add(faceData);
                            dSurface += face.Area;
                            oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                        }
                    }
                    return ResultStatus.kOk;
                }
            }
            // No next layer, last layer, enclosed by air
            else if (nextLayerWithWall == null && BrxSolid.isValid(insertSolid))
            {
                // Last-layer case: the previous layer's union minus insertSolid, searched against
                // the floor's top face.
                var solid = new BrxSolid();
                solid.op_Assign(previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                for (int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    solid = parts[i].SolidWithoutSubstraction.boolOper(solid,
                        BrxBoolOperType.kBoolOperUnite);
                }
                // Same fallback as above: an invalid difference is replaced by insertSolid itself.
                solid = solid.boolOper(insertSolid, BrxBoolOperType.kBoolOperSubtract);
                if (!BrxSolid.isValid(solid))
                    solid = insertSolid;

                Autodesk.Revit.DB.Floor floor = cacheFloorData.Element as Autodesk.Revit.DB.Floor;
                if (floor == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.XYZ pointInside = solid.getPointInsideSolid();
                // Projection onto the floor's top face, using a point inside the derived solid.
                Autodesk.Revit.DB.XYZ projectedPoint = floor.GetVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Top);
                if (projectedPoint == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.XYZ normalDir = floor.GetNormalAtVerticalProjectionPoint(pointInside, Autodesk.Revit.DB.FloorFace.Top);
                if (normalDir == null)
                    return ResultStatus.kNullReference;

                if (quantityElementBaseData.Faces == null)
                {
                    quantityElementBaseData.Faces = new BrxFaceDataArray();
                }

                BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                Autodesk.Revit.DB.FaceArray faceArray = solid.getFaceArray();
                if (faceArray == null)
                    return ResultStatus.kNullReference;

                foreach (Autodesk.Revit.DB.Face face in faceArray)
                {
                    if (face == null)
                        continue;

                    if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                        BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                    {
                        Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                        if (result == null)
                            continue;

                        if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                            continue;

                        BrxFaceData faceData = new BrxFaceData();
                        if (faceData == null)
                            continue;

                        ResultStatus oStatus = faceData.setGeometry(face);
                        faceDataArray.Add(faceData);
                        dSurface += face.Area;
                        oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                    }
                }
                return ResultStatus.kOk;
            }

            // Manage solids to take into account any area to substract. The substraction factor from other material doesn't
            // depend on the layer functions. In addition for floor/ceiling, the functions are less relevant.
            Jalranix.BrxGeometry.BrxSolid inverseInnerSolid;
            if (previousLayerWithWall != null)
            {
                // The running union starts from a new BrxSolid seeded by op_Assign, as in the
                // outer-face branches.
                inverseInnerSolid = new BrxSolid();
                inverseInnerSolid.op_Assign(previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                for (int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    inverseInnerSolid = parts[i].SolidWithoutSubstraction.boolOper(inverseInnerSolid,
                        BrxBoolOperType.kBoolOperUnite);
                }
                // boolOper2 is called on the union itself and its return value is not used, unlike
                // the boolOper calls that reassign.
                inverseInnerSolid.boolOper2(insertSolid, BrxBoolOperType.kBoolOperSubtract);
            }
            else
                inverseInnerSolid = cacheFloorData.SolidWithoutSubtractions;

            Jalranix.BrxGeometry.BrxSolid innerSolid;
            if (nextLayerWithWall != null)
            {
                // The upper side is the next layer's union, with insertSolid removed by boolOper2
                // as above.
                innerSolid = new BrxSolid();
                innerSolid.op_Assign(nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = nextLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    innerSolid = parts[i].SolidWithoutSubstraction.boolOper(innerSolid,
                        BrxBoolOperType.kBoolOperUnite);
                }
                innerSolid.boolOper2(insertSolid, BrxBoolOperType.kBoolOperSubtract);
            }
            else
                innerSolid = cacheFloorData.SolidWithoutSubtractions;

            // Touching faces are registered with kNone here, where the full-floor method uses
            // kElementSlice.
            quantityElementBaseData.addTouchingFaces(inverseInnerSolid, innerSolid,
                EFaceType.kNone, ref dSurface, curveArrArray);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Ceiling counterpart of getFloorFacesForMembrane. The projection comes from
        /// getVerticalProjection on the ceiling's gross solid rather than from Floor methods, and
        /// touching faces are kElementSlice.
        /// </summary>
        public ResultStatus getCeilingFacesForMembrane(
            BrxCacheFloorData cacheCeilingData,
            int nLayerIndex,
            BrxQuantityElementBaseData quantityElementBaseData,
            ref double dSurface,
            Autodesk.Revit.DB.CurveArrArray curveArrArray)
        {
            // These are reset to null before each getVerticalProjection call, so a null result is
            // detected by the checks after it.
            Autodesk.Revit.DB.XYZ projectedPoint = null;
            Autodesk.Revit.DB.XYZ normalDir = null;

            if (cacheCeilingData == null)
                return ResultStatus.kNullReference;

            if (quantityElementBaseData == null)
                return ResultStatus.kNullReference;

            // No layers or an out-of-range index gives kOk with no output.
            if (cacheCeilingData.Layers.Count <= 0)
                return ResultStatus.kOk;

            if (nLayerIndex < 0 || nLayerIndex >= cacheCeilingData.Layers.Count)
                return ResultStatus.kOk;

            BrxCacheLayerData previousLayerWithWall = null;
            BrxCacheLayerData nextLayerWithWall = null;

            // Missing calculation context or type gives kNullReference before the layer scan.
            BrxBuildingBookCalculationContextData oCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (oCalculationContextData == null)
                return ResultStatus.kNullReference;

            BrxBuildingBookCalculationTypeData oCalculationTypeData = oCalculationContextData.CurrentCalculationType;
            if (oCalculationTypeData == null)
                return ResultStatus.kNullReference;

            // Same neighbour rule: nearest non-null, non-membrane layer with parts on each side.
            for (int i = nLayerIndex - 1; i >= 0; --i)
            {
                BrxCacheLayerData layerData = cacheCeilingData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                previousLayerWithWall = layerData;
                break;
            }

            for (int i = nLayerIndex + 1; i < cacheCeilingData.Layers.Count; ++i)
            {
                BrxCacheLayerData layerData = cacheCeilingData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                nextLayerWithWall = layerData;
                break;
            }

            if (previousLayerWithWall == null)
            {
                // If no previous and no next layer
                if (nextLayerWithWall == null)
                    return ResultStatus.kOk;

                // No previous layer, first layer, enclosed by air
                if (BrxSolid.isValid(cacheCeilingData.SolidWithoutSubtractions))
                {
                    // The element only has to be a Ceiling; the cast result itself is not used.
                    if (cacheCeilingData.Element as Autodesk.Revit.DB.Ceiling == null)
                        return ResultStatus.kNullReference;

                    Autodesk.Revit.DB.XYZ pointInside = cacheCeilingData.SolidWithoutSubtractions.getPointInsideSolid();

                    projectedPoint = null;
                    normalDir = null;
                    // The first-layer branch passes true and the last-layer branch passes false,
                    // so each picks its own projection of the same inside point.
                    cacheCeilingData.SolidWithoutSubtractions.getVerticalProjection(true,
                        pointInside, ref projectedPoint, ref normalDir);
                    if (projectedPoint == null)
                        return ResultStatus.kNullReference;
                    if (normalDir == null)
                        return ResultStatus.kNullReference;

                    if (quantityElementBaseData.Faces == null)
                    {
                        quantityElementBaseData.Faces = new BrxFaceDataArray();
                    }

                    BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                    Autodesk.Revit.DB.FaceArray faceArray = cacheCeilingData.SolidWithoutSubtractions.getFaceArray();
                    if (faceArray == null)
                        return ResultStatus.kNullReference;

                    // Faces of the whole ceiling gross solid are tested: exactly PlanarFace,
                    // parallel to normalDir and holding the projected point.
                    foreach (Autodesk.Revit.DB.Face face in faceArray)
                    {
                        if (face == null)
                            continue;

                        if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                            BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                        {
                            Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                            if (result == null)
                                continue;

                            if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                                continue;

                            BrxFaceData faceData = new BrxFaceData();
                            if (faceData == null)
                                continue;

                            ResultStatus oStatus = faceData.setGeometry(face);
                            // Outer faces get Info 0x1, as in the floor method.
                            faceData.Info = 0x1;
                            faceDataArray.Add(faceData);
                            dSurface += face.Area;
                            oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                        }
                    }
                    // Returns after the outer faces; touching faces are not added in this case.
                    return ResultStatus.kOk;
                }
            }
            // No next layer, last layer, enclosed by air
            else if (nextLayerWithWall == null && BrxSolid.isValid(cacheCeilingData.SolidWithoutSubtractions))
            {
                // Last-layer case, the same as above with false passed to getVerticalProjection.
                if (cacheCeilingData.Element as Autodesk.Revit.DB.Ceiling == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.XYZ pointInside = cacheCeilingData.SolidWithoutSubtractions.getPointInsideSolid();

                projectedPoint = null;
                normalDir = null;
                cacheCeilingData.SolidWithoutSubtractions.getVerticalProjection(false,
                    pointInside, ref projectedPoint, ref normalDir);
                if (projectedPoint == null)
                    return ResultStatus.kNullReference;
                if (normalDir == null)
                    return ResultStatus.kNullReference;

                if (quantityElementBaseData.Faces == null)
                {
                    quantityElementBaseData.Faces = new BrxFaceDataArray();
                }

                BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                Autodesk.Revit.DB.FaceArray faceArray = cacheCeilingData.SolidWithoutSubtractions.getFaceArray();
                if (faceArray == null)
                    return ResultStatus.kNullReference;

                foreach (Autodesk.Revit.DB.Face face in faceArray)
                {
                    if (face == null)
                        continue;

                    if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                        BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                    {
                        Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                        if (result == null)
                            continue;

                        if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                            continue;

                        BrxFaceData faceData = new BrxFaceData();
                        if (faceData == null)
                            continue;

                        ResultStatus oStatus = faceData.setGeometry(face);
                        faceData.Info = 0x1;
                        faceDataArray.Add(faceData);
                        dSurface += face.Area;
                        oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                    }
                }
                return ResultStatus.kOk;
            }

            // Manage solids to take into account any area to substract. The substraction factor from other material doesn't
            // depend on the layer functions. In addition for floor/ceiling, the functions are less relevant.
            Jalranix.BrxGeometry.BrxSolid inverseInnerSolid;
            if (previousLayerWithWall != null)
            {
                // The lower side is the previous layer's union, with the null-start rule used by
                // the wall method, or the whole ceiling.
                inverseInnerSolid = previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction;
                for (int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    inverseInnerSolid = inverseInnerSolid?.boolOper(parts[i].SolidWithoutSubstraction,
                        BrxBoolOperType.kBoolOperUnite) ?? parts[i].SolidWithoutSubstraction;
                }
            }
            else
                inverseInnerSolid = cacheCeilingData.SolidWithoutSubtractions;

            Jalranix.BrxGeometry.BrxSolid innerSolid;
            if (nextLayerWithWall != null)
            {
                innerSolid = nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction;
                for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = nextLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    innerSolid = innerSolid?.boolOper(parts[i].SolidWithoutSubstraction,
                        BrxBoolOperType.kBoolOperUnite) ?? parts[i].SolidWithoutSubstraction;
                }
            }
            else
                innerSolid = cacheCeilingData.SolidWithoutSubtractions;

            // Touching faces are added as element slices, with area and outlines added to the
            // caller's outputs.
            quantityElementBaseData.addTouchingFaces(inverseInnerSolid, innerSolid, 
                EFaceType.kElementSlice, ref dSurface, curveArrArray);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Ceiling counterpart of getFloorSubAreaFacesForMembrane: neighbour unions minus
        /// insertSolid, outer faces without Info, and touching faces with kNone.
        /// </summary>
        public ResultStatus getCeilingSubAreaFacesForMembrane(
            BrxCacheFloorData cacheCeilingData,
            BrxSolid insertSolid,
            int nLayerIndex,
            BrxQuantityElementBaseData quantityElementBaseData,
            ref double dSurface,
            Autodesk.Revit.DB.CurveArrArray curveArrArray)
        {
            // Declared before the checks. Their values are only set by the scans below.
            BrxCacheLayerData previousLayerWithWall = null;
            BrxCacheLayerData nextLayerWithWall = null;

            if (cacheCeilingData == null)
                return ResultStatus.kNullReference;

            // A null insertSolid gives kNullReference.
            if (insertSolid == null)
                return ResultStatus.kNullReference;

            if (quantityElementBaseData == null)
                return ResultStatus.kNullReference;

            if (cacheCeilingData.Layers.Count <= 0)
                return ResultStatus.kOk;

            if (nLayerIndex < 0 || nLayerIndex >= cacheCeilingData.Layers.Count)
                return ResultStatus.kOk;

            // Missing calculation context or type gives kNullReference.
            BrxBuildingBookCalculationContextData oCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (oCalculationContextData == null)
                return ResultStatus.kNullReference;

            BrxBuildingBookCalculationTypeData oCalculationTypeData = oCalculationContextData.CurrentCalculationType;
            if (oCalculationTypeData == null)
                return ResultStatus.kNullReference;

            // Same nearest-neighbour scans as in the other membrane methods.
            for (int i = nLayerIndex - 1; i >= 0; --i)
            {
                BrxCacheLayerData layerData = cacheCeilingData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                previousLayerWithWall = layerData;
                break;
            }

            for (int i = nLayerIndex + 1; i < cacheCeilingData.Layers.Count; ++i)
            {
                BrxCacheLayerData layerData = cacheCeilingData.Layers[i];
                if (layerData == null)
                    continue;

                if (layerData.mTypeLayerData == null)
                    continue;
                if (layerData.mTypeLayerData.isMembraneLayer())
                    continue;

                if (layerData.mParts.Count <= 0)
                    continue;

                nextLayerWithWall = layerData;
                break;
            }

            if (previousLayerWithWall == null)
            {
                // If no previous and no next layer
                if (nextLayerWithWall == null)
                    return ResultStatus.kOk;

                // No previous layer, first layer, enclosed by air
                if (BrxSolid.isValid(insertSolid))
                {
                    var solid = new BrxSolid();
                    // Seeds a new solid with the next layer's first part and unites the remaining
                    // parts into it.
                    solid.op_Assign(nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                    for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                    {
                        if (nextLayerWithWall.mParts[i]?.SolidWithoutSubstraction == null)
                            continue;
                        solid = nextLayerWithWall.mParts[i].SolidWithoutSubstraction.boolOper(solid,
                            BrxBoolOperType.kBoolOperUnite);
                    }
                    // The next layer minus insertSolid. An invalid result falls back to
                    // insertSolid itself.
                    solid = solid.boolOper(insertSolid, BrxBoolOperType.kBoolOperSubtract);
                    if (!BrxSolid.isValid(solid))
                        solid = insertSolid;

                    if (cacheCeilingData.Element as Autodesk.Revit.DB.Ceiling == null)
                        return ResultStatus.kNullReference;

                    Autodesk.Revit.DB.XYZ pointInside = solid.getPointInsideSolid();

                    Autodesk.Revit.DB.XYZ projectedPoint = null;
                    Autodesk.Revit.DB.XYZ normalDir = null;
                    // The projection is taken from the ceiling's gross solid, while the point and
                    // the candidate faces come from the derived solid.
                    cacheCeilingData.SolidWithoutSubtractions.getVerticalProjection(true, pointInside, ref projectedPoint, ref normalDir);
                    if (projectedPoint == null)
                        return ResultStatus.kNullReference;
                    if (normalDir == null)
                        return ResultStatus.kNullReference;

                    if (quantityElementBaseData.Faces == null)
                    {
                        quantityElementBaseData.Faces = new BrxFaceDataArray();
                    }

                    BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                    Autodesk.Revit.DB.FaceArray faceArray = solid.getFaceArray();
                    if (faceArray == null)
                        return ResultStatus.kNullReference;

                    foreach (Autodesk.Revit.DB.Face face in faceArray)
                    {
                        if (face == null)
                            continue;

                        if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                            BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                        {
                            Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                            if (result == null)
                                continue;

                            if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                                continue;
                            BrxFaceData faceData = new BrxFaceData();
                            if (faceData == null)
                                continue;

                            ResultStatus oStatus = faceData.setGeometry(face);
                            // No Info value is set on these faces, matching the floor sub-area
                            // method.
                            faceDataArray.Add(faceData);
                            dSurface += face.Area;
                            oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                        }
                    }
                    return ResultStatus.kOk;
                }
            }
            // No next layer, last layer, enclosed by air
            else if (nextLayerWithWall == null && BrxSolid.isValid(insertSolid))
            {
                var solid = new BrxSolid();
                // Last-layer case built from the previous layer's parts.
                solid.op_Assign(previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                for (int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    solid = parts[i].SolidWithoutSubstraction.boolOper(solid,
                        BrxBoolOperType.kBoolOperUnite);
                }
                solid = solid.boolOper(insertSolid, BrxBoolOperType.kBoolOperSubtract);
                if (!BrxSolid.isValid(solid))
                    solid = insertSolid;

                if (cacheCeilingData.Element as Autodesk.Revit.DB.Ceiling == null)
                    return ResultStatus.kNullReference;

                Autodesk.Revit.DB.XYZ pointInside = solid.getPointInsideSolid();

                Autodesk.Revit.DB.XYZ projectedPoint = null;
                Autodesk.Revit.DB.XYZ normalDir = null;
                // false selects the other projection, as in getCeilingFacesForMembrane.
                cacheCeilingData.SolidWithoutSubtractions.getVerticalProjection(false, pointInside, ref projectedPoint, ref normalDir);
                if (projectedPoint == null)
                    return ResultStatus.kNullReference;
                if (normalDir == null)
                    return ResultStatus.kNullReference;

                if (quantityElementBaseData.Faces == null)
                {
                    quantityElementBaseData.Faces = new BrxFaceDataArray();
                }

                BrxFaceDataArray faceDataArray = quantityElementBaseData.Faces;

                Autodesk.Revit.DB.FaceArray faceArray = solid.getFaceArray();
                if (faceArray == null)
                    return ResultStatus.kNullReference;

                foreach (Autodesk.Revit.DB.Face face in faceArray)
                {
                    if (face == null)
                        continue;

                    if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace) &&
                        BrxGeometryUtils.isVectorsParallel(((face as Autodesk.Revit.DB.PlanarFace)).FaceNormal, normalDir))
                    {
                        Autodesk.Revit.DB.IntersectionResult result = face.Project(projectedPoint);
                        if (result == null)
                            continue;

                        if (BrxUtilDb.compare(result.Distance, 0.0) != CompareStatus.kEquals)
                            continue;
                        BrxFaceData faceData = new BrxFaceData();
                        if (faceData == null)
                            continue;

                        ResultStatus oStatus = faceData.setGeometry(face);
                        faceDataArray.Add(faceData);
                        dSurface += face.Area;
                        oStatus = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref curveArrArray);
                    }
                }
                return ResultStatus.kOk;
            }

            // Manage solids to take into account any area to substract. The substraction factor from other material doesn't
            // depend on the layer functions. In addition for floor/ceiling, the functions are less relevant.
            Jalranix.BrxGeometry.BrxSolid inverseInnerSolid;
            if (previousLayerWithWall != null)
            {
                inverseInnerSolid = new BrxSolid();
                // Seeds the lower side from the previous layer's first part, as in the floor
                // sub-area method.
                inverseInnerSolid.op_Assign(previousLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                for (int i = 1; i < previousLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = previousLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    inverseInnerSolid = parts[i].SolidWithoutSubstraction.boolOper(inverseInnerSolid,
                        BrxBoolOperType.kBoolOperUnite);
                }
                // insertSolid is removed through boolOper2, whose return value is not used.
                inverseInnerSolid.boolOper2(insertSolid, BrxBoolOperType.kBoolOperSubtract);
            }
            else
                inverseInnerSolid = cacheCeilingData.SolidWithoutSubtractions;

            Jalranix.BrxGeometry.BrxSolid innerSolid;
            if (nextLayerWithWall != null)
            {
                innerSolid = new BrxSolid();
                innerSolid.op_Assign(nextLayerWithWall.mParts[0]?.SolidWithoutSubstraction);
                for (int i = 1; i < nextLayerWithWall.mParts.Count; ++i)
                {
                    BrxCachePartDataArray parts = nextLayerWithWall.mParts;
                    if (parts[i]?.SolidWithoutSubstraction == null)
                        continue;
                    innerSolid = parts[i].SolidWithoutSubstraction.boolOper(innerSolid, BrxBoolOperType.kBoolOperUnite);
                }
                // Same removal on the upper side.
                innerSolid.boolOper2(insertSolid, BrxBoolOperType.kBoolOperSubtract);
            }
            else
                innerSolid = cacheCeilingData.SolidWithoutSubtractions;

            // Touching faces are registered with kNone.
            quantityElementBaseData.addTouchingFaces(inverseInnerSolid, innerSolid,
                EFaceType.kNone, ref dSurface, curveArrArray);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// true stores the net solid on the layer and appends a new part carrying it, so every such
        /// call adds one part and nIndex is not used. false stores the gross solid on the layer and
        /// on the part at nIndex when that index exists. Example: (true, 0, S) then (false, 0, G)
        /// leaves part 0 with S and G. Calling with false first on an empty layer sets only the
        /// layer's gross solid. [MarshalAs(U1)] marshals the bool as one byte.
        /// </summary>
        public void setLayerSolid([MarshalAs(UnmanagedType.U1)] bool bSetNetSolid, int nIndex,
            Jalranix.BrxGeometry.BrxSolid solid)
        {
            if (bSetNetSolid)
            {
                // Setting the layer solid here means a later computeSolids keeps this solid rather
                // than rebuilding it from the parts.
                mSolid = solid;

                BrxCachePartData cachePartData = new BrxCachePartData();
                if (cachePartData != null)
                {
                    mParts.Add(cachePartData);
                    cachePartData.Solid = solid;
                }
            }
            else
            {
                // The layer-wide gross solid is replaced on every call with false, even when
                // nIndex is out of range.
                mSolidWithoutSubstraction = solid;
                if (nIndex >= 0 && nIndex < mParts.Count)
                {
                    BrxCachePartData cachePartData = mParts[nIndex];
                    if (cachePartData != null)
                        cachePartData.SolidWithoutSubstraction = solid;
                }
            }
        }

        /// <summary>
        /// True when the layer's type is kSweep, or when the layer has exactly one part and that
        /// part is flagged as coming from a wall sweep. With several parts only the type decides.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isWallSweep()
        {
            BrxCachePartData cachePart = null;
            if (mTypeLayerData != null && mTypeLayerData.Type == BrxCacheTypeLayerData.EType.kSweep)
                return true;

            // A layer with zero or several parts leaves cachePart null, so the part flag is not
            // consulted.
            if (mParts.Count == 1)
                cachePart = mParts[0];

            if (cachePart != null && cachePart.IsPartFromWallSweep)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the live array, not a copy. Parts added here are seen by computeSolids and by
        /// the neighbour search of other layers.
        /// </summary>
        public BrxCachePartDataArray Parts
        {
            get { return mParts; }
        }

        /// <summary>
        /// Setting null makes this layer invisible to the neighbour search of the membrane methods.
        /// </summary>
        public BrxCacheTypeLayerData TypeLayerData
        {
            get { return mTypeLayerData; }
            set { mTypeLayerData = value; }
        }

        /// <summary>
        /// The setter replaces the solid without disposing the old one. Setting null lets
        /// computeSolids rebuild it from the parts.
        /// </summary>
        public BrxSolid SolidWithoutSubstraction
        {
            get { return mSolidWithoutSubstraction; }
            set { mSolidWithoutSubstraction = value; }
        }

        public BrxSolid SolidWithoutWrap
        {
            get { return mSolidWithoutWrap; }
            set { mSolidWithoutWrap = value; }
        }

        /// <summary>
        /// Net solid; setting null lets the next computeSolids call unite it again from the parts.
        /// </summary>
        public BrxSolid Solid
        {
            get { return mSolid; }
            set { mSolid = value; }
        }

        /// <summary>
        /// Returns the live list, so callers add wraps by modifying it directly.
        /// </summary>
        public List<BrxCacheLayerWrapData> WallWrapDataArray
        {
            get { return mWallWrapDataArray; }
        }

        /// <summary>
        /// Work is only done when bDisposing is true; a call with false releases nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    // The part array is disposed in the finally block, so it is released even if
                    // uninitialize throws.
                    uninitialize();
                }
                finally
                {
                    ((IDisposable)mParts).Dispose();
                }
            }
        }

        public void Dispose()
        {
            // Standard dispose pattern: managed release first, then finalization is suppressed for
            // this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
