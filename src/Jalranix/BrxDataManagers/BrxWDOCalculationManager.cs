/*
 * Computes window, door and opening quantities for the current building-book calculation through
 * one shared manager. computeWindowsDoors reads the calculation context from
 * BrxBuildingBookManager and builds one data record per family instance. Each record is measured
 * from the opening-detection cache and added to the building data. For grouped instances,
 * computeOpeningBodiesMadeByWindowAndDoorFamilies copies each group's cached opening bodies, and
 * the approximate method consumes and disposes those copies: it projects them onto the group's
 * highlight plane and keeps the ring whose box best fits the family's nominal width and height.
 * The remaining static and private helpers classify element types, detect wall niches, resolve
 * levels and build or patch profiles from bounding boxes.
 */
using System;
using System.Collections.Generic;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxWDOCalculationManager
    {
        /// <summary>
        /// Single shared manager, created on the first call to instance(); reset() does not clear
        /// it.
        /// </summary>
        private static BrxWDOCalculationManager mpManager = null;

        // constructors

        public BrxWDOCalculationManager()
        {
        }


        // static methods

        public static BrxWDOCalculationManager instance()
        {
            // The first caller creates the manager, and every later caller gets that same object
            // back.
            if (mpManager == null)
            {
                mpManager = new BrxWDOCalculationManager();
            }

            return mpManager;
        }

        // other methods

        public void reset()
        {
            
        }

        // methods to calculate openings

        /// <summary>
        /// The window or door data of the calculation's elements of ids, one each, added to the
        /// building data under category: its name, level (and type and family), quantity id and
        /// host, the width and height of its opening as the opening step
        /// measures them (its opening body, or its own body where the detection made none) with
        /// their area and perimeter, its material and comments; ownFields sets what the kind adds.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeWindowsDoors(Jalranix.BrxData.BrxElementIdArray ids, Jalranix.BrxData.EElementCategory category, Func<Jalranix.BrxData.BrxWDOBaseData> createInstance, Action<Jalranix.BrxData.BrxWDOBaseData, Autodesk.Revit.DB.FamilyInstance> ownFields)
        {
            // The calculation context is global state held by the building book manager. Without a
            // current calculation type there is no building data to add records to, so the call
            // fails with kInvalidInput before any element is read.
            Jalranix.BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (null == ids || null == contextData || null == contextData.CurrentCalculationType)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            Jalranix.BrxData.BrxBuildingData buildingData = contextData.CurrentCalculationType.BuildingData;
            // One opening step serves every element in the loop and is disposed when the loop
            // ends.
            using (BrxAlgorithmBuildingBookWDOOpening openingStep = new BrxAlgorithmBuildingBookWDOOpening())
            {
                for (int i = 0; i < ids.Size; i++)
                {
                    // Ids that are not family instances get a null data record and are skipped.
                    // createInstance is called only for real family instances, and a null from it
                    // also skips the element.
                    Autodesk.Revit.DB.FamilyInstance element = ids.getElementAt(i) as Autodesk.Revit.DB.FamilyInstance;
                    Jalranix.BrxData.BrxWDOBaseData data = null == element ? null : createInstance();
                    if (null == data)
                    {
                        continue;
                    }

                    data.ElementId.setElement(element.Id);
                    data.ElementTypeId.setElement(element.GetTypeId());
                    data.Id = buildingData.NextDataID;
                    // A family instance is named by its category, family and type, as the other
                    // family instances (mullions, isolated foundations) are.
                    string name = string.Empty;
                    // The number passed is the one-based index in ids, not in the kept records, so
                    // skipped elements still use up their numbers.
                    BrxBuildingBookManager.instance().formatElementName(element, i + 1, ref name);
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kType, name);
                    // getLevel falls back through host parameters and location height. kLevel is
                    // written only when a level is found, while the shared level/type/family
                    // string below is built with the level even when it is null.
                    Autodesk.Revit.DB.Level level = null;
                    getLevel(element, ref level);
                    if (null != level)
                    {
                        data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kLevel, level.Id);
                    }
                    data.setSharedStringLevelTypeFamily(element, level, null, buildingData);
                    data.setQuantityId(element, true);

                    Jalranix.BrxData.BrxElementIdArray hosts = null;
                    // The host list is read through the window data's field enum whatever record
                    // kind createInstance made. If the lookup leaves hosts null, or the instance
                    // has no host, no host is stored.
                    data.getFieldValueExt((int)Jalranix.BrxData.BrxWDOWindowData.EFields.kHost, ref hosts);
                    if (null != element.Host && null != hosts)
                    {
                        hosts.add(element.Host);
                    }

                    double width = 0, height = 0, depth = 0;
                    // The body is the first valid cached opening body. Without a cache entry, or
                    // with no valid cached body, it falls back to the element's own solid.
                    Jalranix.BrxData.BrxCacheWDOWindowDoorOpeningData cacheData = contextData.getWDOWindowDoorOpeningCacheData(element);
                    Jalranix.BrxGeometry.BrxSolid body = cacheData?.OpeningBodies.Find(b => Jalranix.BrxGeometry.BrxSolid.isValid(b)) ?? BrxBodyManager.instance().getSolid(element);
                    // Dimensions are computed only when a cache entry exists and the body is
                    // valid. Otherwise width and height stay 0, and area and perimeter are written
                    // as 0.
                    if (null != cacheData && Jalranix.BrxGeometry.BrxSolid.isValid(body))
                    {
                        // Note the argument order: height comes before width.
                        openingStep.ComputeOpeningDimensions(cacheData, body, body.Centroid, ref height, ref width, ref depth);
                    }
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kMeasuredWidth, width);
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kMeasuredHeight, height);
                    // Quantity and area both take width × height, and cost and circumference both
                    // take the perimeter 2 × (width + height). For example, 1.2 by 2.1 gives area
                    // 2.52 and perimeter 6.6.
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kQuantity, width * height);
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kElementArea, width * height);
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kCost, 2 * (width + height));
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kElementCircumference, 2 * (width + height));
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOBaseData.EFields.kOriented, false);

                    Autodesk.Revit.DB.Material material = null;
                    // The material name is stored, or an empty string when no material is found.
                    Jalranix.BrxData.BrxQuantityElementBaseData.getElementMaterial(element, true, ref material);
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOWindowData.EFields.kMaterials, null != material ? material.Name : string.Empty);
                    // A missing comments parameter or a null value is stored as an empty string.
                    data.setFieldValue((int)Jalranix.BrxData.BrxWDOWindowData.EFields.kComments, element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString() ?? string.Empty);
                    // The kind-specific callback runs after every shared field is set, so it can
                    // add fields or overwrite the common ones; a null callback adds nothing.
                    ownFields?.Invoke(data, element);

                    // The parent link is set before the record is handed to the building data
                    // under the given category.
                    data.ParentData = buildingData;
                    buildingData.addQuantityData(category, data);
                }
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Fills each instance group's ComputedOpeningBodies with copies of the opening bodies
        /// the detection cached for the group's first element (the caller disposes them).
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeOpeningBodiesMadeByWindowAndDoorFamilies(Jalranix.BrxData.BrxWDOGroupDataFamily elementsGrouped)
        {
            // Both the group argument and the calculation context are required; either one missing
            // returns kInvalidInput without touching any group.
            if (null == elementsGrouped)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            Jalranix.BrxData.BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (null == contextData)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            foreach (Jalranix.BrxData.BrxWDOGroupDataFamilyType familyTypeIt in elementsGrouped.FamilyTypes)
            {
                if (null == familyTypeIt)
                {
                    continue;
                }

                foreach (Jalranix.BrxData.BrxWDOGroupDataFamilyInstances familyInstanceIt in familyTypeIt.FamilyInstances)
                {
                    // Groups without elements are skipped before the Clear below, so they keep
                    // whatever ComputedOpeningBodies they already held.
                    if (null == familyInstanceIt || familyInstanceIt.Elements.Size == 0)
                    {
                        continue;
                    }

                    familyInstanceIt.ComputedOpeningBodies.Clear();
                    // Only the first element's cache entry is read, so every instance in a group
                    // gets the same opening bodies.
                    Jalranix.BrxData.BrxCacheWDOWindowDoorOpeningData cacheData = contextData.getWDOWindowDoorOpeningCacheData(familyInstanceIt.Elements.getElementAt(0));
                    // With no cache entry the group's list stays empty after the Clear.
                    if (null == cacheData)
                    {
                        continue;
                    }

                    foreach (Jalranix.BrxGeometry.BrxSolid body in cacheData.OpeningBodies)
                    {
                        if (Jalranix.BrxGeometry.BrxSolid.isValid(body))
                        {
                            // Each valid body is copied, so disposing the group's list leaves the
                            // cached bodies intact.
                            familyInstanceIt.ComputedOpeningBodies.Add(new Jalranix.BrxGeometry.BrxSolid(Jalranix.BrxGeometry.BrxSolid.copySolid(body)));
                        }
                    }
                }
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// For each instance group, sets ComputedArea, ComputedCircumference, ComputedWidth and
        /// ComputedHeight from one projected ring. Candidate rings come from each opening body
        /// alone (when there are several) and from their union. The chosen ring is the one whose UV
        /// box lies closest to the family's nominal width and height.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeOpeningAreaAndCircumferenceForWindowAndDoor_ApproximateByWidthHeight(Jalranix.BrxData.BrxWDOGroupDataFamily elementsGrouped)
        {
            if (null == elementsGrouped)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            // Both are reused across groups; rings is cleared and the final profile disposed at
            // the end of each group.
            Jalranix.BrxGeometry.BrxGeProfile profileResult = null;
            List<Jalranix.BrxGeometry.BrxGeRing> rings = new List<Jalranix.BrxGeometry.BrxGeRing>();

            // The group lists are refilled first; the status of that call is not checked.
            this.computeOpeningBodiesMadeByWindowAndDoorFamilies(elementsGrouped);

            foreach (Jalranix.BrxData.BrxWDOGroupDataFamilyType familyTypeIt in elementsGrouped.FamilyTypes)
            {
                if (null == familyTypeIt)
                {
                    continue;
                }

                foreach (Jalranix.BrxData.BrxWDOGroupDataFamilyInstances familyInstanceIt in familyTypeIt.FamilyInstances)
                {
                    if (null == familyInstanceIt)
                    {
                        continue;
                    }

                    double elemWidth = 0;
                    double elemHeight = 0;
                    // Only the first element's family instance supplies the nominal sizes. A group
                    // whose first element is not a family instance gets no computed values.
                    Autodesk.Revit.DB.FamilyInstance familyInstance = familyInstanceIt.Elements.getElementAt(0) as Autodesk.Revit.DB.FamilyInstance;
                    if (familyInstance != null)
                    {
                        Jalranix.BrxUtils.BrxUtil.getWidthHeightForWindowAndDoor(familyInstance, false, ref elemWidth, ref elemHeight);

                        List<Jalranix.BrxGeometry.BrxGeProfile> extraContours = new List<Jalranix.BrxGeometry.BrxGeProfile>();

                        Jalranix.BrxGeometry.BrxSolid openingSolidToTest = null;

                        foreach (Jalranix.BrxGeometry.BrxSolid computedOpeningBodyIt in familyInstanceIt.ComputedOpeningBodies)
                        {
                            if (null == computedOpeningBodyIt)
                            {
                                continue;
                            }

                            // With several bodies, each body's own projection also adds candidate
                            // rings, so a single leaf or pane can match as well as the combined
                            // outline.
                            if (familyInstanceIt.ComputedOpeningBodies.Count > 1)
                            {
                                profileResult = null;
                                Jalranix.BrxUtils.BrxGeometryUtils.projectOnPlane(computedOpeningBodyIt.getSolid(), familyInstanceIt.HighlightPlane, false, ref profileResult);
                                if (profileResult != null)
                                {
                                    for (int i = 0; i < profileResult.RingCount; ++i)
                                    {
                                        Jalranix.BrxGeometry.BrxGeRing ringIt = profileResult[i];
                                        int j = 0;
                                        // A ring counts as a duplicate when its area compares
                                        // equal within tolerance and its segment count matches.
                                        // For example, two rectangles of area 2.52 with 4 segments
                                        // each are kept once.
                                        for (; j < rings.Count; ++j)
                                        {
                                            if (Jalranix.BrxEnums.CompareStatus.kEquals == Jalranix.BrxUtils.BrxUtilDb.compare(ringIt.Area, rings[j].Area) &&
                                                ringIt.SegmentCount == rings[j].SegmentCount)
                                            {
                                                break;
                                            }
                                        }

                                        if (j == rings.Count)
                                        {
                                            rings.Add(ringIt);
                                        }
                                    } 
                                }
                            }

                            // The first body is copied into the test solid and every later body is
                            // united into it, so the union projected below covers all the bodies.
                            if (null == openingSolidToTest)
                            {
                                openingSolidToTest = new Jalranix.BrxGeometry.BrxSolid();
                                openingSolidToTest.setSolid(Jalranix.BrxGeometry.BrxSolid.copySolid(computedOpeningBodyIt.getSolid()));
                            }
                            else
                            {
                                openingSolidToTest.boolOper2(computedOpeningBodyIt, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite);
                            }

                            // Each computed body is disposed after use, so after this loop the
                            // group's ComputedOpeningBodies holds only disposed solids.
                            computedOpeningBodyIt.Dispose();
                        }

                        // A group with no non-null bodies (no cache entry, or no valid cached
                        // body) ends the whole call with kInvalidInput, and later groups are not
                        // computed.
                        if (null == openingSolidToTest)
                        {
                            return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
                        }

                        profileResult = null;
                        // The union's rings are added after any per-body rings and go through the
                        // same duplicate test.
                        Jalranix.BrxUtils.BrxGeometryUtils.projectOnPlane(openingSolidToTest.getSolid(), familyInstanceIt.HighlightPlane, false, ref profileResult);
                        openingSolidToTest.Dispose();
                        if (profileResult != null)
                        {
                            for (int i = 0; i < profileResult.RingCount; ++i)
                            {
                                Jalranix.BrxGeometry.BrxGeRing ringIt = profileResult[i];
                                int j = 0;
                                for (; j < rings.Count; ++j)
                                {
                                    if (Jalranix.BrxEnums.CompareStatus.kEquals == Jalranix.BrxUtils.BrxUtilDb.compare(ringIt.Area, rings[j].Area) &&
                                        ringIt.SegmentCount == rings[j].SegmentCount)
                                    {
                                        break;
                                    }
                                }

                                if (j == rings.Count)
                                {
                                    rings.Add(ringIt);
                                }
                            }
                        }

                        // A ring replaces the current pick only when both its width and height
                        // differences are strictly smaller than the best so far. With nominal 1.0
                        // × 2.0, a 1.1 × 2.1 box (diffs 0.1, 0.1) is taken; a later 0.9 × 2.3 box
                        // (diffs 0.1, 0.3) is then skipped.
                        double minDiffHeight = double.MaxValue;
                        double minDiffWidth = double.MaxValue;
                        Jalranix.BrxGeometry.BrxGeRing ringToUse = null;
                        foreach (Jalranix.BrxGeometry.BrxGeRing ringIt in rings)
                        {
                            using (Jalranix.BrxGeometry.BrxBoundingBoxUV aBoundingBox = new Jalranix.BrxGeometry.BrxBoundingBoxUV())
                            {
                                ringIt.getBox(aBoundingBox);

                                double widthDiff = Math.Abs(aBoundingBox.LengthU - elemWidth);
                                double heightDiff = Math.Abs(aBoundingBox.LengthV - elemHeight);
                                if (widthDiff >= minDiffWidth || heightDiff >= minDiffHeight)
                                {
                                    continue;
                                }

                                // A zero nominal size leaves its best difference at MaxValue, so
                                // only the other size decides. With both sizes zero every ring
                                // passes, and the last one in the list is kept.
                                if (elemWidth > 0)
                                {
                                    minDiffWidth = widthDiff;
                                }

                                if (elemHeight > 0)
                                {
                                    minDiffHeight = heightDiff;
                                }

                                ringToUse = ringIt;
                            }
                        }

                        if (ringToUse != null)
                        {
                            // Area and perimeter come from the ring itself, width and height from
                            // the U and V lengths of its box.
                            familyInstanceIt.ComputedArea = ringToUse.Area;
                            familyInstanceIt.ComputedCircumference = ringToUse.Perimeter;
                            using (Jalranix.BrxGeometry.BrxBoundingBoxUV boundingBox = new Jalranix.BrxGeometry.BrxBoundingBoxUV())
                            {
                                ringToUse.getBox(boundingBox);
                                familyInstanceIt.ComputedWidth = boundingBox.LengthU;
                                familyInstanceIt.ComputedHeight = boundingBox.LengthV;
                            }
                        }

                        rings.Clear();

                        if (profileResult != null)
                        {
                            profileResult.Dispose();
                            profileResult = null;
                        }
                    }
                }
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        // static methods

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool isOpeningWDOElementType(Jalranix.BrxEnums.WDOElementType elemType)
        {
            // True for windows, doors and generic model openings; every other element type gives
            // false.
            switch (elemType)
            {
                case Jalranix.BrxEnums.WDOElementType.kWindow:
                case Jalranix.BrxEnums.WDOElementType.kDoor:
                case Jalranix.BrxEnums.WDOElementType.kOpeningGenericModel:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reports whether a generic model opening forms a niche in the wall, meaning its depth
        /// across the wall is not equal to the wall width. On true, depth holds that depth, and
        /// atExterior tells whether uniting the wall's first layer solid with the insert solid
        /// gives a valid solid.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool isNiche(Autodesk.Revit.DB.Wall wall, Autodesk.Revit.DB.Element element, ref bool atExterior, ref double depth)
        {
            if (null == wall)
            {
                return false;
            }

            if (null == element)
            {
                return false;
            }

            // The outputs are reset only after both null checks, so a null wall or element leaves
            // the caller's values unchanged.
            atExterior = false;
            depth = 0;

            if (!Jalranix.BrxUtils.BrxUtil.isGenericModelOpening(element))
            {
                return false;
            }

            Autodesk.Revit.DB.Element revitElem = wall;

            // Needs the wall's cache data and the insert's cache entry from the current
            // calculation context; either one missing gives false.
            Jalranix.BrxData.BrxCacheWallData cacheWallData = BrxBuildingBookManager.instance().CalculationContextData.getElementCacheData(revitElem.Id, Jalranix.BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheWallData;

            if (null == cacheWallData)
            {
                return false;
            }

            if (null == revitElem.Location)
            {
                return false;
            }

            Autodesk.Revit.DB.LocationCurve curveLoc = revitElem.Location as Autodesk.Revit.DB.LocationCurve;
            if (null == curveLoc)
            {
                return false;
            }

            Autodesk.Revit.DB.Curve curve = curveLoc.Curve;
            if (curve == null)
            {
                return false;
            }

            Jalranix.BrxData.BrxCacheInsertData cacheInsertData = cacheWallData.getInsertCacheData(element.Id);
            if (null == cacheInsertData)
            {
                return false;
            }

            if (null == cacheInsertData.Solid)
            {
                return false;
            }

            Autodesk.Revit.DB.Curve projectedCurve = null;
            // The wall's location curve is offset to the middle of the insert solid, and the box
            // below is measured along that curve.
            Jalranix.BrxUtils.BrxGeometryUtils.getLocationCurveOffset(curve, cacheInsertData.Solid, Jalranix.BrxEnums.Location.kMiddle, 0, false, ref projectedCurve);
            if (projectedCurve == null)
            {
                return false;
            }

            using (Jalranix.BrxGeometry.BrxCurveVectorBox curveVectorBox = new Jalranix.BrxGeometry.BrxCurveVectorBox())
            {
                curveVectorBox.init(projectedCurve, Autodesk.Revit.DB.XYZ.BasisZ);

                curveVectorBox.add(cacheInsertData.Solid);

                // An insert as deep as the wall (equal within compare tolerance) goes right
                // through it and is not a niche. For example, in a 0.3 wall, depth 0.3 gives
                // false, and depth 0.1 is a niche of depth 0.1.
                if (Jalranix.BrxEnums.CompareStatus.kEquals == Jalranix.BrxUtils.BrxUtilDb.compare(curveVectorBox.Depth, wall.Width))
                {
                    return false;
                }

                // Depth is written before the layer checks, so a false return below still leaves
                // it filled.
                depth = curveVectorBox.Depth;

                if (cacheWallData.Layers.Count == 0)
                {
                    return false;
                }

                Jalranix.BrxData.BrxCacheLayerData cacheWallLayerData = cacheWallData.Layers[0];
                if (null == cacheWallLayerData)
                {
                    return false;
                }
                // The layer solids are computed before SolidWithoutSubstraction is read.
                cacheWallLayerData.computeSolids();

                atExterior = Jalranix.BrxGeometry.BrxSolid.isValid(cacheWallLayerData.SolidWithoutSubstraction.boolOper(cacheInsertData.Solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperUnite));

                return true;
            }
        }

        /// <summary>
        /// Tries these sources in order: the general level lookup, the host's FAMILY_LEVEL_PARAM,
        /// the host's FAMILY_BASE_LEVEL_PARAM, then the level at the height of the location point
        /// or curve. kOk does not promise a non-null level, because the id or height lookup may
        /// find no Level.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus getLevel(Autodesk.Revit.DB.Element elem, ref Autodesk.Revit.DB.Level level)
        {
            if (null == elem)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }

            Autodesk.Revit.DB.Level levelPtr = null;
            Jalranix.BrxUtils.BrxUtil.getLevel(elem, ref levelPtr);
            if (levelPtr != null)
            {
                level = levelPtr;
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }

            Autodesk.Revit.DB.FamilyInstance familyInstance = elem as Autodesk.Revit.DB.FamilyInstance;
            if (familyInstance != null)
            {
                if (familyInstance.Host != null && familyInstance.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_LEVEL_PARAM)!=null)
                {
                    level = Jalranix.BrxData.BrxElementId.getElement(familyInstance.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_LEVEL_PARAM).AsElementId()) as Autodesk.Revit.DB.Level;

                    return Jalranix.BrxEnums.ResultStatus.kOk;
                }
                else if (familyInstance.Host != null && familyInstance.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_BASE_LEVEL_PARAM)!=null)
                {
                    level = Jalranix.BrxData.BrxElementId.getElement(familyInstance.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).AsElementId()) as Autodesk.Revit.DB.Level;

                    return Jalranix.BrxEnums.ResultStatus.kOk;
                }
            }

            if (null != elem.Location)
            {
                Autodesk.Revit.DB.LocationPoint locationPoint = elem.Location as Autodesk.Revit.DB.LocationPoint;
                if (locationPoint != null)
                {
                    level = Jalranix.BrxUtils.BrxUtil.getLevelAtHeight(locationPoint.Point.Z);

                    return Jalranix.BrxEnums.ResultStatus.kOk;
                }
                else
                {
                    Autodesk.Revit.DB.LocationCurve locationCurve = elem.Location as Autodesk.Revit.DB.LocationCurve;
                    if (locationCurve != null)
                    {
                        // The height is taken at raw parameter 0 of the location curve.
                        level = Jalranix.BrxUtils.BrxUtil.getLevelAtHeight(locationCurve.Curve.Evaluate(0, false).Z);

                        return Jalranix.BrxEnums.ResultStatus.kOk;
                    }
                }
            }

            // kNotFound leaves the caller's level untouched.
            return Jalranix.BrxEnums.ResultStatus.kNotFound;
        }

        // other methods

        Jalranix.BrxEnums.ResultStatus boundingBoxProfile(Jalranix.BrxGeometry.BrxGeProfile profile, ref Jalranix.BrxGeometry.BrxGeProfile boundingBox)
        {
            // Builds a closed rectangle profile from the profile's UV bounding box at z = 0, going
            // min/min, max/min, max/max, min/max and back. A Revit ApplicationException sets the
            // output to null and returns kError.
            Jalranix.BrxGeometry.BrxBoundingBoxUV aBoundingBox = null;
            Jalranix.BrxEnums.ResultStatus eStatus = Jalranix.BrxEnums.ResultStatus.kOk;
            using (aBoundingBox = new Jalranix.BrxGeometry.BrxBoundingBoxUV())
            {
                profile.getBox(aBoundingBox);
                try
                {
                    Autodesk.Revit.DB.XYZ pt1 = null; 
                    Autodesk.Revit.DB.XYZ pt2 = null; 
                    Autodesk.Revit.DB.XYZ pt3 = null; 
                    Autodesk.Revit.DB.XYZ pt4 = null;
                    pt1 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Min.V, 0);
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Max.U, aBoundingBox.Min.V, 0);
                    pt3 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Max.U, aBoundingBox.Max.V, 0);
                    pt4 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Max.V, 0);

                    Autodesk.Revit.DB.CurveArray curvesArray = new Autodesk.Revit.DB.CurveArray();
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt2, pt3));
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt3, pt4));
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt4, pt1));
                    boundingBox = Jalranix.BrxGeometry.BrxGeProfile.createFromCurves(curvesArray, true);
                    
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException)
                {
                    boundingBox = null;
                    eStatus = Jalranix.BrxEnums.ResultStatus.kError;
                }
            }
            return eStatus;
        }

        /// <summary>
        /// When both bottom corners of the profile's box lie on the profile, a strip 0.1 high is
        /// united along the bottom; likewise for the top, with a strip 0.1 below it. The profile is
        /// then replaced by its outer contour. For example, a box from U 0 to 1 and V 0 to 2 gets a
        /// bottom strip from (0, 0) to (1, 0.1).
        /// </summary>
        Jalranix.BrxEnums.ResultStatus fixWindowDoorProfile(ref Jalranix.BrxGeometry.BrxGeProfile profile)
        {
            Jalranix.BrxGeometry.BrxBoundingBoxUV aBoundingBox = null;
            Jalranix.BrxGeometry.BrxGeProfile initProfile = profile;
            if (null == initProfile)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            Jalranix.BrxGeometry.BrxGeProfile worknProfile = null;
            using (aBoundingBox = new Jalranix.BrxGeometry.BrxBoundingBoxUV())
            {
                profile.getBox(aBoundingBox);

                Autodesk.Revit.DB.XYZ pt1 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Min.V, 0);
                Autodesk.Revit.DB.XYZ pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Max.U, aBoundingBox.Min.V, 0);
                if (Jalranix.BrxUtils.BrxUtilDb.isEqual(profile.distanceFromPointToProfile(pt1), 0) &&
                    Jalranix.BrxUtils.BrxUtilDb.isEqual(profile.distanceFromPointToProfile(pt2), 0))
                {
                    Autodesk.Revit.DB.CurveArray curvesArray = new Autodesk.Revit.DB.CurveArray();
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    pt1 = pt2;
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Max.U, aBoundingBox.Min.V + 0.1, 0);
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    pt1 = pt2;
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Min.V + 0.1, 0);
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    pt1 = pt2;
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Min.V, 0);
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    Jalranix.BrxGeometry.BrxGeProfile profileToFix = Jalranix.BrxGeometry.BrxGeProfile.createFromCurves(curvesArray, true);
                    if (null != profileToFix)
                    {
                        profile = profile.unionWith(profileToFix);
                    }
                }

                pt1 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Max.V, 0);
                pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Max.U, aBoundingBox.Max.V, 0);
                // The top corners are tested against the profile after any bottom union, but their
                // positions come from the box of the original profile.
                if (Jalranix.BrxUtils.BrxUtilDb.isEqual(profile.distanceFromPointToProfile(pt1), 0) &&
                    Jalranix.BrxUtils.BrxUtilDb.isEqual(profile.distanceFromPointToProfile(pt2), 0))
                {
                    Autodesk.Revit.DB.CurveArray curvesArray = new Autodesk.Revit.DB.CurveArray();
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    pt1 = pt2;
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Max.U, aBoundingBox.Max.V - 0.1, 0);
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    pt1 = pt2;
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Max.V - 0.1, 0);
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    pt1 = pt2;
                    pt2 = Jalranix.BrxUtils.BrxContext.currentContext().application().Create.NewXYZ(aBoundingBox.Min.U, aBoundingBox.Max.V, 0);
                    curvesArray.Append(Autodesk.Revit.DB.Line.CreateBound(pt1, pt2));
                    Jalranix.BrxGeometry.BrxGeProfile profileToFix = Jalranix.BrxGeometry.BrxGeProfile.createFromCurves(curvesArray, true);
                    if (null != profileToFix)
                    {
                        profile = profile.unionWith(profileToFix);
                    }
                }

                worknProfile = profile;
                if (null != worknProfile)
                {
                    // When an outer contour is found it replaces the profile and the original
                    // profile is disposed; otherwise the original is restored and the return is
                    // still kOk.
                    Jalranix.BrxGeometry.BrxGeProfile outerContourProfile = worknProfile.getOuterContour();
                    profile = outerContourProfile;
                    if (null != outerContourProfile)
                    {
                        initProfile.Dispose();
                    }
                    else
                    {
                        profile = initProfile;
                    }
                }
                else
                {
                    profile = initProfile;
                }
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
    }
}
