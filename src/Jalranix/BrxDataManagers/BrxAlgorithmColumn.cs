/*
 * Computes column quantities from Revit geometry. removeTouchingPlanarFaces sums the area of a
 * column's faces, but where two planar faces lie on the same plane only their non-overlapping
 * parts count. The faces and leftover curves that count are added to the column data as girthed
 * area, and the total is stored in a field of that data.
 * getColumnAndStructuralFramingElementGeometry gathers columns, structural columns, structural
 * framing and truss members from the calculation context. It fills each element's cache entry from
 * its Revit parts. The ComputeColumns flag is on by default and can be switched off by the code
 * that creates the algorithm.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxApplication;

namespace Jalranix.BrxDataManagers
{
    public class BrxAlgorithmColumn : BrxAlgorithmStandard
    {
        /// <summary>
        /// Set to true by the constructor and exposed through ComputeColumns; the building-book
        /// chain turns it off on its second column instance.
        /// </summary>
        protected bool mbComputeColumns;
        public BrxAlgorithmColumn() : base()
        {
            mbComputeColumns = true;
        }
        #region BrxAlgorithm
        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmColumn();
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData == null || registerContextData.Type != BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData != null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiColumn, new BrxAlgorithmColumn());
                }
            }
            else
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
        }

        /// <summary>
        /// Reports a single progress step and does not call the base init.
        /// </summary>
        public override ResultStatus init()
        {
            mStepNumber = 1;
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        public bool ComputeColumns
        {
            get
            {
                return mbComputeColumns;
            }
            set
            {
                mbComputeColumns = value;
            }
        }

        /// <summary>
        /// Null faces or a null filterDirection give kInvalidInput before columnData is touched;
        /// otherwise the summed area goes to field 5 of columnData and the status of that write is
        /// returned.
        /// </summary>
        protected ResultStatus removeTouchingPlanarFaces(FaceArray faces, XYZ filterDirection, ref BrxColumnData columnData)
        {
            if (faces == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (filterDirection == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Running total: every face or leftover profile added to the girthed area is added
            // here as well, so both stay in step.
            double areaCount = 0;

            // Profiles, intersections and subtraction results are registered with this instance,
            // whose lifetime is the using block spanning all faces.
            using (BrxObjectInstance brxObjectInstance = new BrxObjectInstance())
            {
                // Indexes of faces already consumed as one side of a coincident pair; a face found
                // here is not counted again on its own.
                BrxIntSortedArray indexes = new BrxIntSortedArray();

                for (int i = 0; i < faces.Size; i++)
                {
                    Autodesk.Revit.DB.Face face1 = faces[i];

                    if (face1 == null)
                    {
                        continue;
                    }

                    // The exact type test sends every non-planar face into the girthed area in
                    // full, and such a face never takes part in the pairing.
                    if (face1.GetType() != typeof(Autodesk.Revit.DB.PlanarFace))
                    {
                        columnData.addFacesGirthedArea(face1);
                        areaCount += face1.Area;
                        continue;
                    }

                    PlanarFace planarFace1 = face1 as PlanarFace;

                    Autodesk.Revit.DB.Plane Plane1 = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(planarFace1.FaceNormal, planarFace1.Origin);
                    // Projecting the world origin onto the plane gives the foot of its
                    // perpendicular. That point is the same for two coincident planes even when
                    // their normals point opposite ways, so it serves as a placement key for
                    // comparing planes.
                    XYZ projectionOrigin1 = BrxGeometryUtils.projectPointOnPlane(XYZ.Zero, Plane1);


                    Transform to2d = null;
                    CurveArrArray edgeStruct1 = new CurveArrArray();
                    CurveArrArray edgeStruct2 = new CurveArrArray();

                    var profile1 = new BrxGeProfile();
                    var profile2 = new BrxGeProfile();
                    brxObjectInstance.add(profile1);
                    brxObjectInstance.add(profile2);

                    bool foundFace1 = false;
                    int j;
                    // Only later faces are searched, so each pair is tested once from its lower
                    // index; the loop stops at the first partner found and j keeps that index.
                    for (j = i + 1; j < faces.Size; j++)
                    {
                        Autodesk.Revit.DB.Face face2 = faces[j];
                        if (face2 == null)
                        {
                            continue;
                        }

                        if ((face1 == face2) || (face2.GetType() != typeof(Autodesk.Revit.DB.PlanarFace)))
                        {
                            continue;
                        }

                        PlanarFace planarFace2 = face2 as PlanarFace;

                        Autodesk.Revit.DB.Plane Plane2 = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(planarFace2.FaceNormal, planarFace2.Origin);
                        XYZ projectionOrigin2 = BrxGeometryUtils.projectPointOnPlane(XYZ.Zero, Plane2);

                        double distV = projectionOrigin1.DistanceTo(projectionOrigin2);

                        // Feet more than 0.01 apart mean the planes differ; for example, two
                        // parallel faces 0.5 apart give feet 0.5 apart and are skipped.
                        if (distV > 0.01) // not on same placement
                        {
                            continue;
                        }

                        // The 2D transform is built once per face1, when its first coincident
                        // candidate appears, and is reused for all later candidates.
                        if(to2d == null)
                        {
                            // The rotation turns face1's normal onto +Z. None is needed when the
                            // normal already is +Z, and a half turn about X is used when it is -Z,
                            // because the cross product with Z would be zero there. Otherwise it
                            // turns about normal × Z by the angle between them.
                            if (Plane1.Normal.IsAlmostEqualTo(XYZ.BasisZ))
                            {
                                to2d = Transform.Identity;
                            }
                            else if (Plane1.Normal.IsAlmostEqualTo(-XYZ.BasisZ))
                            {
                                to2d = Transform.CreateRotationAtPoint(XYZ.BasisX, Plane1.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
                            }
                            else
                            {
                                to2d = Transform.CreateRotationAtPoint(Plane1.Normal.CrossProduct(XYZ.BasisZ), Plane1.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
                            }

                            edgeStruct1 = new CurveArrArray();
                            BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face1.EdgeLoops, face1, false, ref edgeStruct1);
                            Module1.projectOnPlane(edgeStruct1, to2d, profile1);

                            if (edgeStruct1.Size > 0 && edgeStruct1[0].Size > 0)
                            {
                                // After face1's loops are projected, a shift by minus the Z of the
                                // first curve's start point is composed onto the rotation; face2's
                                // projection and the later inverse both use the combined
                                // transform.
                                to2d = Transform.CreateTranslation((-edgeStruct1[0][0].GetEndPoint(0).Z) * XYZ.BasisZ) * to2d;
                            }
                        }

                        edgeStruct2 = new CurveArrArray();
                        BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face2.EdgeLoops, face2, false, ref edgeStruct2);

                        Module1.projectOnPlane(edgeStruct2, to2d, profile2);

                        profile2?.joinCollinearSegments(false);

                        BrxGeProfile intersection = null;
                        // min profiles areas, not to remove some legit touching faces
                        if (profile1 != null && profile2 != null &&
                                    profile1.Area > 0.1076391041670972 &&
                                    profile2.Area > 0.1076391041670972
                                )
                        {
                            // Reached only when both profiles exceed the minimum area. Otherwise
                            // the candidate is passed over, and if no candidate qualifies, face1
                            // is counted whole.
                            intersection = profile1.intersectWith(profile2);
                            brxObjectInstance.add(intersection);

                            if (intersection != null)
                            {
                                foundFace1 = true;
                                break;
                            }
                            else 
                            {
                                // When the first intersection is empty but the two areas differ by
                                // less than 0.001, the test is repeated with the shared 2D length
                                // tolerance tightened to 0.00001. Engine2DTolLen is static, so the
                                // old value is put back right after the call.
                                if (Math.Abs(profile1.Area - profile2.Area) < 0.001)
                                {
                                    double tolLen = BrxGeProfile.Engine2DTolLen;
                                    BrxGeProfile.Engine2DTolLen = 0.00001;
                                    intersection = profile1.intersectWith(profile2);
                                    brxObjectInstance.add(intersection);
                                    BrxGeProfile.Engine2DTolLen = tolLen;
                                }
                            }

                            if (intersection != null)
                            {
                                foundFace1 = true;
                                break;
                            }
                        }
                    }

                    // With no partner, face1 is counted whole unless an earlier iteration already
                    // consumed it, in which case its area is already in that pair's leftovers.
                    if (!foundFace1)
                    {
                        int index = 0;
                        if (!indexes.find(i, 0, ref index))
                        {
                            columnData.addFacesGirthedArea(face1);
                            areaCount += face1.Area;
                        }
                        continue;
                    }

                    // Each side keeps only what the other does not cover. For two coincident faces
                    // of 6 overlapping on 4, each subtraction has area 2, so the pair adds 4
                    // instead of 12.
                    BrxGeProfile substraction1 = profile1.subtractProfile(profile2);
                    BrxGeProfile substraction2 = profile2.subtractProfile(profile1);

                    brxObjectInstance.add(substraction1);
                    brxObjectInstance.add(substraction2);


                    if (substraction1 != null)
                    {
                        // Iterating backwards keeps the indexes of rings not yet visited valid
                        // while near-zero voids, with an absolute area under 0.001, are removed.
                        for (int k = substraction1.ringCount() - 1; k >= 0; k--)
                        {
                            BrxGeRing ring = substraction1.ring(k);
                            if (ring != null && ring.IsVoid)
                            {
                                if (Math.Abs(ring.Area) < 0.001)
                                {
                                    substraction1.removeRingAt(k);
                                }
                            }
                        }

                        edgeStruct2.Clear();
                        substraction1.getCurves(edgeStruct2);
                        // The leftover curves are taken back to model space with the inverse of
                        // the 2D transform before they are stored as girthed area.
                        BrxGeometryUtils.transformCurves(edgeStruct2, to2d.Inverse);
                        columnData.addFacesGirthedArea(edgeStruct2);
                        areaCount += substraction1.Area;
                    }

                    if (substraction2 != null)
                    {
                        for (int k = substraction2.ringCount() - 1; k >= 0; k--)
                        {
                            BrxGeRing ring = substraction2.ring(k);
                            if (ring != null && ring.IsVoid)
                            {
                                if (Math.Abs(ring.Area) < 0.001)
                                {
                                    substraction2.removeRingAt(k);
                                }
                            }
                        }

                        edgeStruct2.Clear();
                        substraction2.getCurves(edgeStruct2);
                        BrxGeometryUtils.transformCurves(edgeStruct2, to2d.Inverse);
                        columnData.addFacesGirthedArea(edgeStruct2);
                        areaCount += substraction2.Area;
                    }
                    // Both faces of the pair are recorded, so when the outer loop reaches j and
                    // finds no partner for it, j is not counted a second time.
                    indexes.addSorted(i);
                    indexes.addSorted(j);
                }
            }

            // The accumulated total becomes field 5 of the column data.
            return columnData.setFieldValue(5, areaCount);
        }

        #endregion BrxAlgorithm
        /// <summary>
        /// Gives every column, structural column, structural framing and truss member its column
        /// cache data (with its body) and reads the element's parts into it: parts of one material
        /// are grouped, their solids united and their volumes and areas summed; an excluded part
        /// marks the element as having excluded parts. The calling algorithm is not changed.
        /// </summary>
        public static ResultStatus getColumnAndStructuralFramingElementGeometry(BrxAlgorithmStandard algorithm)
        {
            // Without a calculation context nothing is collected and kInvalidInput is returned.
            BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (contextData == null)
                return ResultStatus.kInvalidInput;

            Document document = BrxContext.currentContext().document();
            var elementIds = new System.Collections.Generic.List<ElementId>();
            // The ids of the three element lists are merged into one list; a null list is passed
            // over by the loop condition.
            foreach (BrxElementIdArray ids in new[] { contextData.ColumnIds, contextData.StructuralColumnIds, contextData.StructuralFramingIds })
            {
                for (int i = 0; ids != null && i < ids.Size; i++)
                    elementIds.Add(ids.getElementIdAt(i));
            }
            // Trusses are not added themselves; only the member ids of each element that is a
            // Truss are.
            for (int i = 0; contextData.TrussIds != null && i < contextData.TrussIds.Size; i++)
            {
                if (contextData.TrussIds.getElementAt(i) is Truss truss)
                    elementIds.AddRange(truss.Members);
            }

            foreach (ElementId elementId in elementIds)
            {
                // An element with no cache data, or whose cache already holds parts, is skipped,
                // so once its parts are read a repeated id or a second call leaves it unchanged.
                BrxCacheColumnData columnData = BrxCacheColumnData.getCacheColumnData(elementId, true);
                if (columnData == null || columnData.Parts.Count > 0)
                    continue;

                // With these flags the Revit call returns all descendant parts except parts that
                // are themselves divided; OriginalWithParts records whether any were found.
                System.Collections.Generic.ICollection<ElementId> partIds = PartUtils.GetAssociatedParts(document, elementId, false, true);
                columnData.OriginalWithParts = partIds.Count > 0;
                foreach (ElementId partId in partIds)
                {
                    Part part = BrxElementId.getElement(partId, document) as Part;
                    if (part == null)
                        continue;

                    // Parts without a material share one group under InvalidElementId.
                    Material material = null;
                    BrxUtil.getElementMaterial(part, false, false, ref material);
                    ElementId materialId = material != null ? material.Id : ElementId.InvalidElementId;

                    BrxCachePartData partData = null;
                    // Linear search for an existing group of the same material; the first match is
                    // used.
                    foreach (BrxCachePartData existing in columnData.Parts)
                    {
                        if (existing != null && existing.Material.CompareTo(materialId) == 0)
                        {
                            partData = existing;
                            break;
                        }
                    }
                    // A new group takes the exclusion flag of its first part and a later
                    // non-excluded part clears it, so a group stays excluded only when all its
                    // parts are.
                    if (partData == null)
                    {
                        partData = new BrxCachePartData();
                        partData.Material = new BrxElementId(materialId);
                        partData.IsExcluded = part.Excluded;
                        columnData.Parts.Add(partData);
                    }
                    else if (!part.Excluded)
                    {
                        partData.IsExcluded = false;
                    }
                    // Every part, excluded or not, is listed in its group before the exclusion
                    // check.
                    partData.PartIds.add(part);

                    // Excluded parts add no solid, volume or area to their group.
                    if (part.Excluded)
                    {
                        columnData.HasExcludedParts = true;
                        continue;
                    }

                    // A part whose solid is not valid stays listed but adds nothing to the sums.
                    BrxSolid partSolid = BrxBodyManager.instance().getSolid(part);
                    if (!BrxSolid.isValid(partSolid))
                        continue;
                    // The group solid is the union of its parts' solids, while volume and area are
                    // plain sums: parts of 0.5 and 0.3 in one material give Volume 0.8.
                    partData.Solid = BrxAlgorithmDetectElements.unite(partData.Solid, partSolid);
                    partData.Volume += partSolid.Volume;
                    partData.Area += partSolid.SurfaceArea;
                }
            }
            // kOk is returned even when elements or parts were skipped.
            return ResultStatus.kOk;
        }
    }
}
