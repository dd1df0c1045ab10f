/*
 * Holds the quantity data for one wall layer: flags for where the layer came from, its name index
 * and layer function, an original part element, and an indexed field set whose field 1 (kSubareas)
 * holds the layer's subarea records. registerFields defines fields 0 to 7 with data indexes that
 * match EFields, and the getGeneralFieldValueExt overloads map external numbers such as 476, 480,
 * 481 and 482 onto data indexes 2 to 5. highlight reads the subareas to build faces, a combined
 * solid or reveal hatching, then hands the subarea array and the parent wall to the context,
 * restoring the context's method and isolate flags after each nested call. copyFrom, update and
 * addSubareaNumerical set each subarea's ParentData to this layer. An edit to the volume or reveal
 * fields reprocesses the parent wall and redraws its dialog row.
 */
namespace Jalranix.BrxData {
    /// <summary>
    /// The Guid attribute gives this type a fixed GUID rather than one the runtime generates.
    /// </summary>
    [System.Runtime.InteropServices.Guid("32188BB6-6E69-4F9D-90F4-80F9C3BEBC8F")]
    public class BrxWallLayerData : BrxQuantityElementBaseData {
        /// <summary>
        /// Returned by getDataId in place of mnId when the caller asks with context 2.
        /// </summary>
        protected int mnLayerIndex;
        /// <summary>
        /// Printed after the type text in getLayerName, so a layer with name index 3 reads
        /// "&lt;type text&gt; 3".
        /// </summary>
        protected int mnNameIndex;
        /// <summary>
        /// When false, getLayerName uses string resource 27 and never appends a function, and
        /// general field 493 stays an empty string.
        /// </summary>
        protected bool mbIsLayer;
        /// <summary>
        /// Selects string resource 126 in getLayerName and uses msPartConstruction as the name
        /// suffix. With highlight method 5 it makes the original part element, not the parent wall,
        /// the one that is highlighted.
        /// </summary>
        protected bool mbIsFromOriginalPart;
        /// <summary>
        /// Suppresses the function suffix in getLayerName. With highlight method 0 it switches the
        /// subarea merge from adding loops to every face to adding them to one matching face.
        /// </summary>
        protected bool mbIsInPlace;
        /// <summary>
        /// Stored as a byte; getLayerName and general field 493 cast it through int to a Revit
        /// MaterialFunctionAssignment, and CompareTo compares it directly.
        /// </summary>
        protected byte mLayerFunction;
        /// <summary>
        /// Name suffix for layers that come from an original part; general field 493 prefers it
        /// over the converted layer function whenever it is non-empty.
        /// </summary>
        protected string msPartConstruction;
        /// <summary>
        /// Readonly, so copyFrom changes the element it refers to through setElement instead of
        /// swapping the object; Dispose disposes it when disposing is true.
        /// </summary>
        protected readonly BrxElementId mOriginalPartElement = new BrxElementId();

        /// <summary>
        /// Has no body; Dispose calls it before disposing the base and mOriginalPartElement.
        /// </summary>
        private void releaseResources() {
        }

        public override Jalranix.BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context) {
            return base.setDataToDialog(context);
        }

        /// <summary>
        /// Each null check returns status 3 before the base runs, so a context without a properties
        /// grid gets no rows at all.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus createProperties(BrxPropertiesContext context) {
            if (context == null) return (Jalranix.BrxEnums.ResultStatus)3;
            if (context.Properties == null) return (Jalranix.BrxEnums.ResultStatus)3;
            if (context.Properties.DataGridView == null) return (Jalranix.BrxEnums.ResultStatus)3;

            // Any non-zero base status is passed back unchanged, and the invisible columns are
            // then not added.
            Jalranix.BrxEnums.ResultStatus rs = base.createProperties(context);
            if (rs != 0) return rs;

            // Same five-flag column set and group name that setAdditionalDataToDialog uses, so
            // both paths hide the same columns.
            BrxInvisibleColumnsData columns = new BrxInvisibleColumnsData(true, true, true, true, true);
            createInvisiblePropertiesToDialog("FieldGroupBbiWall", context, columns);
            return 0;
        }

        /// <summary>
        /// Only context 5 refines the base result; any other context returns the base comparison
        /// unchanged.
        /// </summary>
        public override int CompareTo(object obj, int context) {
            int num = base.CompareTo(obj, context);
            // In context 5 the fields are checked in order: area, volume, inner and outer reveals,
            // ignore flag, quantity type, layer name, layer function, material name, subarea
            // count, then each subarea pair. The first difference returns the base result num.
            // When everything matches the method returns 0, even if the base reported a
            // difference.
            if (context == 5) {
                BrxWallLayerData e = obj as BrxWallLayerData;
                // An object that is not a wall layer keeps the base result.
                if (e == null) return num;
                double v1 = 0.0, v2 = 0.0;

                // Field indexes follow EFields: 2 kArea, 3 kVolume, 4 kInnerReveals, 5
                // kOuterReveals. For example, areas 12.5 and 12.5 pass, then volumes 3.0 and 3.1
                // return num at the next check.
                base.getFieldValue(2, ref v1);
                e.getFieldValue(2, ref v2);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(v1, v2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                base.getFieldValue(3, ref v1);
                e.getFieldValue(3, ref v2);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(v1, v2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                base.getFieldValue(4, ref v1);
                e.getFieldValue(4, ref v2);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(v1, v2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                base.getFieldValue(5, ref v1);
                e.getFieldValue(5, ref v2);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(v1, v2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                // The ignore flag (kIgnore) is compared as 0 or 1 so the same integer compare
                // helper can be used.
                bool b1 = false, b2 = false;
                base.getFieldValue(6, ref b1);
                e.getFieldValue(6, ref b2);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(b1 ? 1 : 0, b2 ? 1 : 0) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                int i1 = 0, i2 = 0;
                base.getFieldValue(7, ref i1);
                e.getFieldValue(7, ref i2);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(i1, i2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                // The names are built without an element and without the function, so only the
                // type text and the name index take part here; the function is compared as a byte
                // below.
                string n1 = getLayerName(null, false);
                string n2 = e.getLayerName(null, false);
                if (Jalranix.BrxUtils.BrxUtilDb.compare(n1, n2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                if (Jalranix.BrxUtils.BrxUtilDb.compare(mLayerFunction, e.mLayerFunction) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                // The material (kMaterial) is compared by element name, not by id. An element that
                // cannot be resolved yields an empty name, so two unresolved materials count as
                // equal.
                Autodesk.Revit.DB.ElementId elementId = null;
                base.getFieldValue(0, ref elementId);
                BrxElementId ei1 = new BrxElementId(elementId);
                Autodesk.Revit.DB.Element el1 = ei1.getElement();
                string elName1 = el1 != null ? el1.Name : string.Empty;
                // The same elementId variable is reused for the other layer's material,
                // overwriting the first value after its name has been taken.
                e.getFieldValue(0, ref elementId);
                BrxElementId ei2 = new BrxElementId(elementId);
                Autodesk.Revit.DB.Element el2 = ei2.getElement();
                string elName2 = el2 != null ? el2.Name : string.Empty;
                if (Jalranix.BrxUtils.BrxUtilDb.compare(elName1, elName2) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                BrxQuantityDataArray arr1 = null;
                BrxQuantityDataArray arr2 = null;
                base.getFieldValue(1, ref arr1);
                e.getFieldValue(1, ref arr2);
                // If either layer lacks a subarea array, the result is -1 regardless of num or of
                // which side has no array.
                if (arr1 == null || arr2 == null) return -1;
                // Differing subarea counts, such as 2 against 3, stop the comparison before any
                // pair is examined.
                if (Jalranix.BrxUtils.BrxUtilDb.compare(arr1.size(), arr2.size()) != Jalranix.BrxEnums.CompareStatus.kEquals) return num;
                int size = arr1.size();
                for (int j = 0; j < size; j++) {
                    BrxWallLayerSubareaData s1 = arr1.getAt(j) as BrxWallLayerSubareaData;
                    BrxWallLayerSubareaData s2 = arr2.getAt(j) as BrxWallLayerSubareaData;
                    // A pair in which either entry is not a subarea is skipped, so it never counts
                    // as a difference.
                    if (s1 == null || s2 == null) continue;
                    // Subareas are compared pairwise by position with the same context 5, so the
                    // same subareas in a different order count as different.
                    if (s1.CompareTo(s2, 5) != 0) return num;
                }
                // Reached only when every check above matched, so 0 here overrides any difference
                // the base comparison reported.
                return 0;
            }
            return num;
        }

        /// <summary>
        /// Type 0 gives a plain instance of this class. Any other type asks the standard manager
        /// for data type 2, which may return a derived class. Without a manager, or when the
        /// manager's result is not a wall layer, it logs a debug message and returns null.
        /// </summary>
        public override object createNew(Jalranix.BrxEnums.NewDataType newDataType) {
            if (newDataType == 0) {
                return new BrxWallLayerData();
            }
            Jalranix.BrxDataManagers.BrxIStandardManager manager = Jalranix.BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (manager == null) {
                Jalranix.BrxUtils.BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxWallLayerData"));
                return null;
            }
            BrxIData instance = null;
            // Data type 2 is the same value getDataType returns and registerFields uses for the
            // field group.
            manager.createData(ref instance, (Jalranix.BrxEnums.DataType)2);
            BrxWallLayerData result = instance as BrxWallLayerData;
            if (result == null) {
                Jalranix.BrxUtils.BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxWallLayerData"));
                return null;
            }
            return result;
        }

        /// <summary>
        /// The base copy runs first, so the layer-specific fields below are written on top of
        /// whatever the base copied. For an object that is not a wall layer, only the base copy
        /// happens.
        /// </summary>
        public override void copyFrom(object obj, int context) {
            BrxWallLayerData c = obj as BrxWallLayerData;
            base.copyFrom(obj, context);
            if (c != null) {
                mnLayerIndex = c.mnLayerIndex;
                mnNameIndex = c.mnNameIndex;
                mbIsLayer = c.mbIsLayer;
                mbIsFromOriginalPart = c.mbIsFromOriginalPart;
                mbIsInPlace = c.mbIsInPlace;
                mLayerFunction = c.mLayerFunction;
                msPartConstruction = c.msPartConstruction;
                // mOriginalPartElement is readonly, so the source's element is set into this
                // layer's own holder.
                mOriginalPartElement.setElement(c.mOriginalPartElement);

                // After the base copy, every subarea in this layer's field 1 gets its ParentData
                // set to this layer, so the subareas point at the copy and not at the source.
                BrxQuantityDataArray arr = null;
                base.getFieldValue(1, ref arr);
                if (arr != null) {
                    int size = arr.size();
                    for (int j = 0; j < size; j++) {
                        BrxWallLayerSubareaData sub = arr.getAt(j) as BrxWallLayerSubareaData;
                        if (sub != null) {
                            sub.ParentData = this;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Context 2 returns the layer index; every other context, including -1, returns mnId.
        /// </summary>
        public override object getDataId(int context) {
            if (context == 2)
                return mnLayerIndex;
            return mnId;
        }

        /// <summary>
        /// A context that is not a BrxHighlightContext returns status 3. The curve array cur is
        /// scratch space that methods 6 and 7 refill for every reveal face before each addCurves
        /// call, and it is disposed at the end.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus highlight(object obj) {
            BrxHighlightContext c = obj as BrxHighlightContext;
            if (c == null) return (Jalranix.BrxEnums.ResultStatus)3;

            using (Autodesk.Revit.DB.CurveArray cur = new Autodesk.Revit.DB.CurveArray()) {
                // Cleared only by highlight method 5, which highlights whole elements and so skips
                // the base highlight at the end.
                bool callBaseHighlight = true;

                // A face-counting pass draws nothing. For method 6 it adds each subarea's inner
                // reveal face count, and for method 7 the outer count, to the running total. For
                // example, subareas with 3 and 2 inner reveal faces add 5. It then calls the base
                // highlight and returns 0.
                if (c.CountFacesForHighlightEnabled) {
                    if (c.HighlightMethod == (Jalranix.BrxEnums.HighlightMethod)6) {
                        BrxQuantityDataArray arr = null;
                        base.getFieldValue(1, ref arr);
                        if (arr != null) {
                            int size = arr.size();
                            for (int j = 0; j < size; j++) {
                                BrxWallLayerSubareaData subarea = arr.getAt(j) as BrxWallLayerSubareaData;
                                if (subarea != null) {
                                    c.TotalCountOfFacesForHighlight = subarea.FacesInnerReveals.Count + c.TotalCountOfFacesForHighlight;
                                }
                            }
                        }
                    } else if (c.HighlightMethod == (Jalranix.BrxEnums.HighlightMethod)7) {
                        BrxQuantityDataArray arr = null;
                        base.getFieldValue(1, ref arr);
                        if (arr != null) {
                            int size = arr.size();
                            for (int j = 0; j < size; j++) {
                                BrxWallLayerSubareaData subarea = arr.getAt(j) as BrxWallLayerSubareaData;
                                if (subarea != null) {
                                    c.TotalCountOfFacesForHighlight = subarea.FacesOuterReveals.Count + c.TotalCountOfFacesForHighlight;
                                }
                            }
                        }
                    }
                    // Runs for every counting pass, including methods other than 6 and 7, which
                    // add nothing here.
                    base.highlight(obj);
                    return 0;
                }

                if (c.HighlightElements) {
                    bool isDeuStandard = false;
                    // Without options data the standard counts as not 202. Then subarea fields 14
                    // and 15 are never read, and countsAreaVob and countsVolumeVob stay true.
                    BrxBuildingBookOptionsData opts = Jalranix.BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
                    if (opts != null) isDeuStandard = opts.CurrentStandard == 202;

                    // Method 5 adds one element id to the context: the original part element for a
                    // layer from an original part, otherwise the parent wall's element. A layer
                    // without a parent wall adds nothing.
                    if (c.HighlightMethod == (Jalranix.BrxEnums.HighlightMethod)5) {
                        callBaseHighlight = false;
                        if (mbIsFromOriginalPart) {
                            c.ElementIds.add(mOriginalPartElement.ElementId);
                        } else {
                            BrxWallData parent = mParentData as BrxWallData;
                            if (parent != null) c.ElementIds.add(parent.ElementId.ElementId);
                        }
                    } else {
                        // Method 0 rebuilds this layer's faces from subarea 0 and then adds the
                        // loops of each later subarea that is not ignored. It does this only when
                        // there are subareas and the current faces are absent, empty, or start
                        // with a face whose Info is not 3.
                        if (c.HighlightMethod == 0) {
                            BrxQuantityDataArray arr = null;
                            base.getFieldValue(1, ref arr);
                            if (arr != null && arr.size() > 0 && (Faces == null || Faces.Count == 0 || Faces[0].Info != 3)) {
                                if (Faces == null) Faces = new Jalranix.BrxGeometry.BrxFaceDataArray();
                                // Subarea 0 is the base: its faces are copied into the cleared
                                // Faces, and only subareas from index 1 onward add loops.
                                BrxWallLayerSubareaData q = arr.getAt(0) as BrxWallLayerSubareaData;
                                Faces.Clear();
                                if (q.Faces != null) Faces.copyFrom(q.Faces);
                                bool isInPlace = IsInPlace;

                                bool loopsAdded = false;
                                // Guarded by 1 < sz, so a layer with a single subarea keeps only
                                // subarea 0's faces.
                                int i = 1;
                                int sz = arr.size();
                                if (1 < sz) {
                                    do {
                                        BrxWallLayerSubareaData w = arr.getAt(i) as BrxWallLayerSubareaData;
                                        if (w != null) {
                                            bool isIgnored = false, countsAreaVob = true;
                                            // Field 11 is the subarea's ignore flag. Field 14 is
                                            // read only under standard 202; otherwise
                                            // countsAreaVob stays true and only the ignore flag
                                            // decides.
                                            w.getFieldValue(11, ref isIgnored);
                                            if (isDeuStandard) w.getFieldValue(14, ref countsAreaVob);
                                            if (!isIgnored && countsAreaVob && w.Faces != null) {
                                                loopsAdded = true;
                                                // Not in place: every loop of every face of the
                                                // subarea is added to every layer face whose Info is
                                                // 1. Two such faces and one subarea face with 2
                                                // loops give 4 new loops.
                                                if (!isInPlace) {
                                                    foreach (Jalranix.BrxGeometry.BrxFaceData srcFace in Faces) {
                                                        if (srcFace.Info == 1) {
                                                            foreach (Jalranix.BrxGeometry.BrxFaceData innerFace in w.Faces)
                                                                foreach (Jalranix.BrxGeometry.BrxLoop loop in innerFace.Loops)
                                                                    srcFace.Loops.Add(new Jalranix.BrxGeometry.BrxLoop(loop.CurveArray));
                                                        }
                                                    }
                                                } else {
                                                    // In place: each subarea face adds its loops only to
                                                    // the first layer face with Info 1 that lies on the
                                                    // same surface, judged by the plane or arc tests
                                                    // below.
                                                    foreach (Jalranix.BrxGeometry.BrxFaceData innerFace in w.Faces) {
                                                        using (Jalranix.BrxGeometry.BrxPlane curvePlane = new Jalranix.BrxGeometry.BrxPlane())
                                                        using (Jalranix.BrxGeometry.BrxPlane cp = new Jalranix.BrxGeometry.BrxPlane()) {
                                                            Autodesk.Revit.DB.Arc cur1 = null;
                                                            // Exact type checks with GetType, so only a curve
                                                            // whose runtime type is exactly Line or Arc selects
                                                            // a test.
                                                            bool isLine = innerFace.Curve != null && innerFace.Curve.GetType() == typeof(Autodesk.Revit.DB.Line);
                                                            bool isArc = innerFace.Curve != null && innerFace.Curve.GetType() == typeof(Autodesk.Revit.DB.Arc);
                                                            if (isLine) {
                                                                // The plane passes through the line's start point
                                                                // with normal direction × face normal. A line along
                                                                // (1,0,0) on a face with normal (0,0,1) gives normal
                                                                // (0,-1,0).
                                                                curvePlane.set((innerFace.Curve as Autodesk.Revit.DB.Line).Direction.CrossProduct(innerFace.Normal), innerFace.Curve.GetEndPoint(0));
                                                            }
                                                            if (isArc) {
                                                                cur1 = innerFace.Curve as Autodesk.Revit.DB.Arc;
                                                            }
                                                            // Collects the indexes of all matching candidates;
                                                            // only the first one receives loops.
                                                            System.Collections.Generic.List<int> sames = new System.Collections.Generic.List<int>();
                                                            int n = Faces.Count;
                                                            for (int k = 0; k < n; k++) {
                                                                Jalranix.BrxGeometry.BrxFaceData cand = Faces[k];
                                                                if (cand.Info == 1) {
                                                                    // A subarea face whose curve is neither a line nor an
                                                                    // arc, or a candidate without a curve, passes both
                                                                    // tests and is treated as a match; a candidate whose
                                                                    // curve is not of the subarea edge's kind is not.
                                                                    if (isLine && cand.Curve != null) {
                                                                        // When the subarea edge is a line, a candidate with
                                                                        // a non-line curve is rejected. A line candidate
                                                                        // must produce an equal plane from its own
                                                                        // direction, normal and start point.
                                                                        if (cand.Curve is not Autodesk.Revit.DB.Line) continue;
                                                                        cp.set((cand.Curve as Autodesk.Revit.DB.Line).Direction.CrossProduct(cand.Normal), cand.Curve.GetEndPoint(0));
                                                                        if (!curvePlane.IsEqualTo(cp)) continue;
                                                                    }
                                                                    if (isArc && cand.Curve != null) {
                                                                        Autodesk.Revit.DB.Arc cur2 = cand.Curve as Autodesk.Revit.DB.Arc;
                                                                        if (cur2 == null) continue;
                                                                        // An arc candidate matches when the radii are equal,
                                                                        // the normals are parallel or opposite, and the
                                                                        // centers differ only along cur1's normal. Radius 2
                                                                        // and 2, normals (0,0,1) and (0,0,-1), centers
                                                                        // (0,0,0) and (0,0,3): the difference normalizes to
                                                                        // (0,0,-1) = -normal, so it matches.
                                                                        if (Jalranix.BrxUtils.BrxUtilDb.compare(cur1.Radius, cur2.Radius) != Jalranix.BrxEnums.CompareStatus.kEquals ||
                                                                            (Jalranix.BrxUtils.BrxUtil.compare(cur1.Normal, cur2.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals) &&
                                                                            (Jalranix.BrxUtils.BrxUtil.compare(cur1.Normal, -cur2.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals) ||
                                                                            (Jalranix.BrxUtils.BrxUtil.compare((cur1.Center - cur2.Center).Normalize(), cur1.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals &&
                                                                             Jalranix.BrxUtils.BrxUtil.compare((cur1.Center - cur2.Center).Normalize(), -cur1.Normal) != Jalranix.BrxEnums.CompareStatus.kEquals))
                                                                            continue;
                                                                    }
                                                                    // Reached by each Info-1 candidate that no test
                                                                    // rejected.
                                                                    sames.Add(k);
                                                                }
                                                            }
                                                            // A subarea face with no matching layer face adds
                                                            // nothing in the in-place case.
                                                            if (sames.Count > 0) {
                                                                Jalranix.BrxGeometry.BrxFaceData targetFace = Faces[sames[0]];
                                                                foreach (Jalranix.BrxGeometry.BrxLoop inner in innerFace.Loops) {
                                                                    targetFace.Loops.Add(new Jalranix.BrxGeometry.BrxLoop(inner.CurveArray));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Advances even when the entry is not a subarea, so such
                                        // entries are simply passed over.
                                        i = i + 1;
                                    } while (i < sz);

                                    // Only when at least one subarea contributed, the loops of
                                    // each Info-1 face are collected into one CurveArrArray and
                                    // passed together to cutOverlapingSegmentsFromCurvesOfLoops.
                                    if (loopsAdded) {
                                        foreach (Jalranix.BrxGeometry.BrxFaceData srcFace in Faces) {
                                            if (srcFace.Info == 1) {
                                                using (Autodesk.Revit.DB.CurveArrArray ca = new Autodesk.Revit.DB.CurveArrArray()) {
                                                    foreach (Jalranix.BrxGeometry.BrxLoop loop in srcFace.Loops) ca.Append(loop.CurveArray);
                                                    Jalranix.BrxUtils.BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(ca);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } else if (c.HighlightMethod == (Jalranix.BrxEnums.HighlightMethod)4) {
                            // Method 4 needs at least two subareas and a solid in subarea 0. It
                            // starts from subarea 0's first solid and applies boolean operation
                            // type 1 with every solid of each later subarea that is not ignored
                            // (gated by field 15 under standard 202). It then replaces Solids with
                            // the result.
                            BrxQuantityDataArray arr = null;
                            base.getFieldValue(1, ref arr);
                            if (arr != null && arr.size() > 1) {
                                BrxWallLayerSubareaData first = arr.getAt(0) as BrxWallLayerSubareaData;
                                if (first.SolidSolids.Count > 0) {
                                    // solids is a fresh BrxSolid given the first solid's value
                                    // through op_Assign, and boolOper2 accumulates into it.
                                    Jalranix.BrxGeometry.BrxSolid solids = new Jalranix.BrxGeometry.BrxSolid();
                                    solids.op_Assign(first.SolidSolids[0]);
                                    int sz = arr.size();
                                    if (1 < sz) {
                                        for (int p = 1; p < sz; p++) {
                                            BrxWallLayerSubareaData w = arr.getAt(p) as BrxWallLayerSubareaData;
                                            if (w != null) {
                                                bool isIgnored = false;
                                                bool countsVolumeVob = true;
                                                w.getFieldValue(11, ref isIgnored);
                                                if (isDeuStandard) w.getFieldValue(15, ref countsVolumeVob);
                                                if (!isIgnored && countsVolumeVob) {
                                                    foreach (Jalranix.BrxGeometry.BrxSolid otherSolid in w.SolidSolids) {
                                                        solids.boolOper2(otherSolid, (Jalranix.BrxEnums.BrxBoolOperType)1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Solids is cleared before setGeometry, so only the combined
                                    // solid remains in it.
                                    Solids.Clear();
                                    Solids.setGeometry(solids);
                                }
                            }
                        } else if (c.HighlightMethod == (Jalranix.BrxEnums.HighlightMethod)6) {
                            // Method 6 starts at subarea 0, unlike methods 0 and 4. For each inner
                            // reveal face of an included subarea, it generates hash lines into cur
                            // and adds them to the context with argument 1.
                            BrxQuantityDataArray arr = null;
                            base.getFieldValue(1, ref arr);
                            if (arr != null) {
                                int size = arr.size();
                                for (int jj = 0; jj < size; jj++) {
                                    BrxWallLayerSubareaData w = arr.getAt(jj) as BrxWallLayerSubareaData;
                                    if (w != null) {
                                        bool isIgnored = false, countsVolumeVob = true;
                                        w.getFieldValue(11, ref isIgnored);
                                        // Reveal hatching is gated by the volume flag, field 15,
                                        // not by the area flag, field 14.
                                        if (isDeuStandard) w.getFieldValue(15, ref countsVolumeVob);
                                        if (!isIgnored && countsVolumeVob) {
                                            foreach (Jalranix.BrxGeometry.BrxFaceData rv in w.FacesInnerReveals) {
                                                rv.generateHashLines(c, cur);
                                                c.addCurves(cur, 1);
                                            }
                                        }
                                    }
                                }
                            }
                        } else if (c.HighlightMethod == (Jalranix.BrxEnums.HighlightMethod)7) {
                            // Method 7 does the same as method 6, but with each subarea's outer
                            // reveal faces.
                            BrxQuantityDataArray arr = null;
                            base.getFieldValue(1, ref arr);
                            if (arr != null) {
                                int size = arr.size();
                                for (int jj = 0; jj < size; jj++) {
                                    BrxWallLayerSubareaData w = arr.getAt(jj) as BrxWallLayerSubareaData;
                                    if (w != null) {
                                        bool isIgnored = false, countsVolumeVob = true;
                                        w.getFieldValue(11, ref isIgnored);
                                        if (isDeuStandard) w.getFieldValue(15, ref countsVolumeVob);
                                        if (!isIgnored && countsVolumeVob) {
                                            foreach (Jalranix.BrxGeometry.BrxFaceData rv in w.FacesOuterReveals) {
                                                rv.generateHashLines(c, cur);
                                                c.addCurves(cur, 1);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // For all methods but 5, the subarea array is highlighted with the method set
                    // to -1 and isolation off, then both values are restored.
                    if (c.HighlightMethod != (Jalranix.BrxEnums.HighlightMethod)5) {
                        Jalranix.BrxEnums.HighlightMethod savedMethod = c.HighlightMethod;
                        c.HighlightMethod = unchecked((Jalranix.BrxEnums.HighlightMethod)(-1));
                        bool savedIsolate = c.IsolateElements;
                        c.IsolateElements = false;
                        BrxQuantityDataArray fa = null;
                        base.getFieldValue(1, ref fa);
                        c.highlightQuantityDataArray(fa, false, false);
                        c.HighlightMethod = savedMethod;
                        c.IsolateElements = savedIsolate;
                        // A call that arrives with method -1 stops after the subareas. Otherwise
                        // the parent wall is highlighted under the same temporary -1 and
                        // isolation-off settings, which are restored afterwards.
                        if (c.HighlightMethod != unchecked((Jalranix.BrxEnums.HighlightMethod)(-1))) {
                            BrxWallData pd = mParentData as BrxWallData;
                            if (pd != null) {
                                savedMethod = c.HighlightMethod;
                                c.HighlightMethod = unchecked((Jalranix.BrxEnums.HighlightMethod)(-1));
                                savedIsolate = c.IsolateElements;
                                c.IsolateElements = false;
                                pd.highlight(c);
                                c.HighlightMethod = savedMethod;
                                c.IsolateElements = savedIsolate;
                            }
                        }
                    }
                }

                // In isolate mode 1, the subareas are highlighted with the isolate argument true.
                // The parent wall is then highlighted with HighlightElements turned off for that
                // call, and the flag is restored after.
                if (c.IsolateElements && c.HighlightIsolateMethod == (Jalranix.BrxEnums.HighlightIsolateMethod)1) {
                    BrxQuantityDataArray fa = null;
                    base.getFieldValue(1, ref fa);
                    c.highlightQuantityDataArray(fa, true, false);
                    BrxWallData pd = mParentData as BrxWallData;
                    if (pd != null) {
                        bool savedElements = c.HighlightElements;
                        c.HighlightElements = false;
                        pd.highlight(c);
                        c.HighlightElements = savedElements;
                    }
                }

                // Method 5 returns here after the isolate step, so the base highlight never runs
                // for it.
                if (!callBaseHighlight) return 0;
                base.highlight(obj);
                return 0;
            }
        }

        /// <summary>
        /// Any non-zero base status is returned before the layer reacts to the edit.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus onPropertyModified(Jalranix.BrxData.BrxProperties.BrxPropertyBase propertyModified, BrxPropertiesContext context) {
            Jalranix.BrxEnums.ResultStatus r = base.onPropertyModified(propertyModified, context);
            if (r != 0) return r;
            if (context != null && propertyModified != null) {
                // Only context types 2 and 12 react. Fields 10, 94 and 95 are the ids
                // registerFields gives to the volume, inner reveal and outer reveal definitions.
                if (context.Type == (Jalranix.BrxEnums.PropertiesContextType)2 || context.Type == (Jalranix.BrxEnums.PropertiesContextType)12) {
                    Jalranix.BrxEnums.Fields f = propertyModified.DataField;
                    if (f == (Jalranix.BrxEnums.Fields)10 || f == (Jalranix.BrxEnums.Fields)94 || f == (Jalranix.BrxEnums.Fields)95) {
                        // Under type 12 the dialog values are read into this layer first, so the
                        // wall is reprocessed with the edited value.
                        if (context.Type == (Jalranix.BrxEnums.PropertiesContextType)12) {
                            getDataFromDialog(context);
                        }
                        BrxWallData wd = ParentData as BrxWallData;
                        if (wd != null) {
                            // The parent wall is reprocessed with process type 6. Its row is then
                            // selected by its id, shown with context type 15, and the previously
                            // current row index is restored.
                            wd.process((Jalranix.BrxEnums.ProcessType)6, null);
                            Jalranix.BrxData.BrxProperties.BrxPropertyArrayArray props = context.Properties;
                            // Returns status 3 after the wall was already reprocessed, when the
                            // context has no property grid.
                            if (props == null) return (Jalranix.BrxEnums.ResultStatus)3;
                            int savedIndex = props.CurrentRow;
                            props.setCurrentRowById(wd.getDataId(-1));
                            context.Type = (Jalranix.BrxEnums.PropertiesContextType)15;
                            wd.setDataToDialog(context);
                            props.setCurrentRowByIndex(savedIndex);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Context type 0 only raises the priority to 1 and registers no fields. Any other type,
        /// and a null context, builds the configuration, registers with it, and calls
        /// registerFields.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData) {
            if (registerContextData != null && registerContextData.Type == 0) {
                registerContextData.Priority = (BrxRegisterContextData.EPriority)1;
            } else {
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData configuration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (configuration != null) {
                    // Eight fields are added, all for standard 201: material, subareas, field 9,
                    // volume, inner and outer reveals, ignore and quantity type.
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerMaterial);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerSubareas);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, (Jalranix.BrxEnums.Fields)9);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerVolume);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerInnerReveals);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerOuterReveals);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerIgnore);
                    configuration.addField((Jalranix.BrxEnums.BuildingBookStandard)201, Jalranix.BrxEnums.Fields.kBbiWallLayerQuantityType);
                }
                registerData(registerContextData, configuration);
                registerFields();
            }
        }

        /// <summary>
        /// Process types not listed here, such as 6, which update and onPropertyModified send,
        /// return 0 without any work in this class.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus process(Jalranix.BrxEnums.ProcessType processType, BrxProcessContextData context) {
            Jalranix.BrxEnums.ResultStatus c = 0;
            if (processType == Jalranix.BrxEnums.ProcessType.kCalculateFieldValues) {
                c = base.calculateAllFieldValues(null, null);
            } else if (processType == Jalranix.BrxEnums.ProcessType.kRebuildElement) {
                // FoundData is set before the base rebuild runs; context is dereferenced without a
                // null check on this path and on types 14 and kMoveOut.
                context.FoundData = true;
                c = base.process(Jalranix.BrxEnums.ProcessType.kRebuildElement, context);
            } else if (processType == (Jalranix.BrxEnums.ProcessType)14) {
                // Type 14 only reports 1 through IntValue and returns at once.
                context.IntValue = 1;
                return 0;
            } else if (processType == Jalranix.BrxEnums.ProcessType.kMoveOut) {
                // With IntValue 5, the result is status 79 when the parent wall's element cannot
                // be resolved, and otherwise 0. The base move-out is not called on this path.
                if (context.IntValue == 5) {
                    BrxWallData wd = ParentData as BrxWallData;
                    if (wd != null && wd.ElementId.getElement() == null) return (Jalranix.BrxEnums.ResultStatus)79;
                    return c;
                }
                BrxWallData parentWall = ParentData as BrxWallData;
                // Any other move-out returns status 80 for a parent wall that is not valid, and
                // otherwise delegates to the base move-out.
                if (parentWall != null && !parentWall.IsValid) return (Jalranix.BrxEnums.ResultStatus)80;
                return base.process(Jalranix.BrxEnums.ProcessType.kMoveOut, context);
            }
            return c;
        }

        /// <summary>
        /// Type 2 ties this class to the cache prototype in createInstance, the standard manager
        /// request in createNew, and the field group in registerFields.
        /// </summary>
        public override Jalranix.BrxEnums.DataType getDataType() {
            return (Jalranix.BrxEnums.DataType)2;
        }

        /// <summary>
        /// Only 485 is answered, with the subarea array in field 1; every other index returns
        /// status 5.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr) {
            if (nIndex == 485) {
                return base.getFieldValueExt(1, ref arr);
            }
            return (Jalranix.BrxEnums.ResultStatus)5;
        }

        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue) {
            // Indexes 491 and 492 are answered by the parent wall. Without a parent wall they fall
            // through and end at status 5.
            if (nIndex == 491 || nIndex == 492) {
                BrxWallData wd = mParentData as BrxWallData;
                if (wd != null) return wd.getGeneralFieldValueExt(nIndex, ref sValue);
            }
            // Index 493 yields the part construction when set, otherwise the layer function
            // converted through the parent wall's element. It stays empty for a non-layer, and the
            // method returns kNotSet (a computed value, kOk through getGeneralFieldValue).
            if (nIndex == 493) {
                // sValue is cleared first, so a non-layer or an unresolved wall element yields an
                // empty string.
                sValue = "";
                if (IsLayer) {
                    if (!string.IsNullOrEmpty(PartConstruction)) {
                        sValue = PartConstruction;
                    } else {
                        BrxWallData wd = mParentData as BrxWallData;
                        if (wd != null) {
                            Autodesk.Revit.DB.Element e = wd.ElementId.getElement();
                            if (e != null) {
                                // The byte layer function is widened to int and cast to
                                // MaterialFunctionAssignment, then turned into text using the
                                // parent wall's element.
                                Jalranix.BrxUtils.BrxUtil.convertMaterialFunctionToString(e, (Autodesk.Revit.DB.MaterialFunctionAssignment)(int)LayerFunction, ref sValue);
                            }
                        }
                    }
                }
                return Jalranix.BrxEnums.ResultStatus.kNotSet;
            }
            return (Jalranix.BrxEnums.ResultStatus)5;
        }

        /// <summary>
        /// 476, 480, 481 and 482 map to data indexes 2 to 5: area, volume, inner reveals and outer
        /// reveals. Any other index returns status 5.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue) {
            if (nIndex == 476) return base.getFieldValueExt(2, ref dValue);
            if (nIndex == 480) return base.getFieldValueExt(3, ref dValue);
            if (nIndex == 481) return base.getFieldValueExt(4, ref dValue);
            if (nIndex == 482) return base.getFieldValueExt(5, ref dValue);
            return (Jalranix.BrxEnums.ResultStatus)5;
        }

        public override Jalranix.BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue) {
            // 484 maps to data index 6, the ignore flag.
            if (nIndex == 484) return base.getFieldValueExt(6, ref bValue);
            // 491 is answered by the parent wall; without one the result is status 5.
            if (nIndex == 491) {
                BrxWallData wd = mParentData as BrxWallData;
                if (wd != null) return wd.getGeneralFieldValueExt(491, ref bValue);
                return (Jalranix.BrxEnums.ResultStatus)5;
            }
            // 494 is true when the layer has more than one subarea, so 3 subareas give true and 1
            // gives false. With no subarea array it stays false and returns status 3.
            if (nIndex == 494) {
                bValue = false;
                BrxQuantityDataArray a = null;
                base.getFieldValue(1, ref a);
                if (a == null) return (Jalranix.BrxEnums.ResultStatus)3;
                bool v = a.size() > 1;
                bValue = v;
                return 0;
            }
            return (Jalranix.BrxEnums.ResultStatus)5;
        }

        public override Jalranix.BrxEnums.ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context) {
            // The element row shows the layer name with its function suffix, built without an
            // element.
            string layerName = getLayerName(null, true);
            Jalranix.BrxUtils.BrxBuildingbookUtil.stringParameterSetDataToDialog(context, layerName, "FieldElement", "FieldGroupBbiWall", false, true, false);
            // The level row is always written empty. Its status is what the method returns, and
            // the element row's status is dropped.
            Jalranix.BrxEnums.ResultStatus r = Jalranix.BrxUtils.BrxBuildingbookUtil.stringParameterSetDataToDialog(context, "", "FieldLevel", "FieldGroupBbiWall", false, true, true);
            BrxInvisibleColumnsData columns = new BrxInvisibleColumnsData(true, true, true, true, true);
            addInvisiblePropertiesToDialog("FieldGroupBbiWall", context, columns);
            return r;
        }

        /// <summary>
        /// Both out values are nulled first, so every status-3 exit leaves them null. The method
        /// needs a parent wall with an int array in field 7, a building above that wall, this
        /// layer's subarea array, and a new subarea instance.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus addSubareaNumerical(ref BrxWallLayerSubareaData wallLayerSubareaData, ref BrxBbiQuantityIdData quantityIdData) {
            wallLayerSubareaData = null;
            quantityIdData = null;
            BrxWallData parentWallData = mParentData as BrxWallData;
            if (parentWallData == null) return (Jalranix.BrxEnums.ResultStatus)3;
            Jalranix.BrxUtils.BrxIntArray ids = null;
            parentWallData.getFieldValue(7, ref ids);
            if (ids == null) return (Jalranix.BrxEnums.ResultStatus)3;
            BrxBuildingData buildingData = parentWallData.ParentData as BrxBuildingData;
            if (buildingData == null) return (Jalranix.BrxEnums.ResultStatus)3;
            BrxQuantityDataArray subareaArray = null;
            Jalranix.BrxEnums.ResultStatus r = base.getFieldValue(1, ref subareaArray);
            if (subareaArray == null) return (Jalranix.BrxEnums.ResultStatus)3;
            BrxWallLayerSubareaData newSubarea = BrxWallLayerSubareaData.createInstance();
            if (newSubarea == null) return (Jalranix.BrxEnums.ResultStatus)3;
            newSubarea.ParentData = this;
            wallLayerSubareaData = newSubarea;
            // The id comes from the building's NextDataID.
            wallLayerSubareaData.Id = buildingData.NextDataID;
            // The name is chosen before the subarea is added, so getUserAreaName compares only
            // against existing subareas.
            string userArea = getUserAreaName(subareaArray);
            Jalranix.BrxUtils.BrxIntArray listOfIds = new Jalranix.BrxUtils.BrxIntArray();
            int id = -1;
            Autodesk.Revit.DB.Element element = parentWallData.ElementId.getElement();
            if (element != null) {
                Autodesk.Revit.DB.Level level = null;
                Jalranix.BrxUtils.BrxUtil.getLevel(element, ref level);
                // A quantity id is created only when the wall's element resolves. Otherwise r
                // keeps the status from reading field 1.
                r = Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().createQuantityId(element, level, ref quantityIdData);
            }
            // When r is 0 and a quantity id exists, the id list holds its Id; otherwise it holds
            // -1.
            if (r == 0) {
                BrxBbiQuantityIdData qid = quantityIdData;
                if (qid != null) id = qid.Id;
            }
            listOfIds.Add(id);
            // Fields 3 to 9 start at zero, field 10 holds the one-entry id list, field 11 (ignore)
            // is false, and field 12 is quantity type 5. Field 13 is given the wall's field-7
            // array object itself.
            wallLayerSubareaData.setFieldValue(0, 1);
            wallLayerSubareaData.setFieldValue(1, userArea);
            wallLayerSubareaData.setFieldValue(2, false);
            wallLayerSubareaData.setFieldValue(3, 0.0);
            wallLayerSubareaData.setFieldValue(4, 0.0);
            wallLayerSubareaData.setFieldValue(5, 0.0);
            wallLayerSubareaData.setFieldValue(6, 0.0);
            wallLayerSubareaData.setFieldValue(7, 0.0);
            wallLayerSubareaData.setFieldValue(8, 0.0);
            wallLayerSubareaData.setFieldValue(9, 0.0);
            wallLayerSubareaData.setFieldValue(10, listOfIds);
            wallLayerSubareaData.setFieldValue(11, false);
            // Quantity type 5 is what update looks for when it carries subareas from old layer
            // data into new.
            wallLayerSubareaData.setFieldValue(12, 5);
            wallLayerSubareaData.setFieldValue(13, ids);
            // Under standard 202 the area and volume flags, fields 14 and 15, start true;
            // otherwise they are not set here.
            if (Jalranix.BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard == 202) {
                wallLayerSubareaData.setFieldValue(14, true);
                wallLayerSubareaData.setFieldValue(15, true);
            }
            // Appended last, so the new subarea takes the highest index in the array.
            subareaArray.add(wallLayerSubareaData);
            return 0;
        }

        /// <summary>
        /// result holds only the status of the last add call, so earlier failures are overwritten.
        /// Null string resource or fields manager return status 3, and a null group returns the
        /// current result.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus registerFields() {
            Jalranix.BrxEnums.ResultStatus result = 0;
            Jalranix.BrxDataManagers.BrxFieldsManager fieldsManager = Jalranix.BrxDataManagers.BrxFieldsManager.instance();
            Jalranix.BrxUtils.BrxStringResource stringResource = new Jalranix.BrxUtils.BrxStringResource();
            if (stringResource == null) return (Jalranix.BrxEnums.ResultStatus)3;
            // This single resource is shown in place of an unset value for volume, inner reveals
            // and outer reveals; the area definition does not get it.
            stringResource.set("StrValueNotAvailable", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
            if (fieldsManager == null) return (Jalranix.BrxEnums.ResultStatus)3;
            BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
            if (groupData == null) return result;
            groupData.Name.set("FieldGroupBbiWallLayer", false, unchecked((Jalranix.BrxEnums.Modules)(-1)), unchecked((Jalranix.BrxEnums.Culture)(-1)));
            // The group is registered under field group 5 for data type 2, the type getDataType
            // returns.
            groupData.Index = 1;
            groupData.TreeLevels = 1;
            result = fieldsManager.addFieldDefinitionGroup((Jalranix.BrxEnums.FieldGroups)5, (Jalranix.BrxEnums.DataType)2, groupData);

            // Material: data index 0 (kMaterial), UI position 4, field id 7, shown read-only.
            BrxFieldDefinitionDataElementId matData = new BrxFieldDefinitionDataElementId();
            matData.Name.set("FieldMaterial", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
            matData.UiGroupData = groupData;
            matData.UiIndex = 4;
            matData.DataIndex = 0;
            matData.UiEditable = true;
            matData.UiReadOnly = true;
            matData.UiFormatType = (BrxFieldDefinitionDataElementId.EFormatType)1;
            result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)7, matData);

            // Subareas: data index 1 (kSubareas), UI position 5, field id 8. Rows default to data
            // type 3, and the cell text is "...".
            BrxFieldDefinitionQuantityDataArray arrData = new BrxFieldDefinitionQuantityDataArray();
            arrData.Name.set("FieldSubareas", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
            arrData.UiGroupData = groupData;
            arrData.UiIndex = 5;
            arrData.DataIndex = 1;
            arrData.UiEditable = true;
            arrData.DefaultDataType = (Jalranix.BrxEnums.DataType)3;
            arrData.FormatType = (BrxFieldDefinitionQuantityDataArray.EFormatType)1;
            arrData.UiReadOnly = false;
            arrData.UiProcessReadOnly = true;
            arrData.UIColumnCanBeHidden = false;
            arrData.UiText.set("...", false, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
            result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)8, arrData);
            // The subarea array definition becomes the group's child array definition.
            groupData.ChildDataArrayFieldDefinitionData = arrData;

            // Area
            BrxFieldDefinitionDataDouble areaData = new BrxFieldDefinitionDataDouble();
            // Each calculation object is linked back to its definition before that definition
            // stores it, so each side refers to the other.
            BrxFieldCalculationData calcArea = BrxFieldCalculationData.getFieldCalculationData((Jalranix.BrxEnums.Fields)20, 0);
            if (calcArea != null) calcArea.ParentFieldDefinitionData = areaData;
            if (areaData != null) {
                areaData.Name.set("FieldArea", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
                areaData.UiGroupData = groupData;
                areaData.UiIndex = 6;
                // Area: data index 2 (kArea), UI position 6, field id 9, units 8. Only this
                // definition sets UiProcessNotAvailable.
                areaData.DataIndex = 2;
                areaData.UiEditable = true;
                areaData.UiProcessReadOnly = true;
                areaData.UiProcessModified = true;
                areaData.UiCanBeOverriden = true;
                areaData.UiProcessCanBeOverriden = true;
                areaData.UiReadOnly = true;
                areaData.UiUnits = (Jalranix.BrxEnums.Units)8;
                areaData.UiProcessNotAvailable = true;
                areaData.UiValidationArray.add(fieldsManager.ValidatorArea);
                // Area, volume, and inner and outer reveals each apply to sub-data field 5 with
                // process type 6.
                areaData.UiApplyToSubDataField = (Jalranix.BrxEnums.Fields)5;
                areaData.UiApplyToSubDataProcessType = (Jalranix.BrxEnums.ProcessType)6;
                areaData.FieldCalculationData = calcArea;
                result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)9, areaData);
            }

            // Volume
            BrxFieldDefinitionDataDouble volData = new BrxFieldDefinitionDataDouble();
            // Volume: data index 3 (kVolume), UI position 7, field id 10, units 9.
            BrxFieldCalculationData calcVol = BrxFieldCalculationData.getFieldCalculationData((Jalranix.BrxEnums.Fields)21, 0);
            if (calcVol != null) calcVol.ParentFieldDefinitionData = volData;
            if (volData != null) {
                volData.Name.set("FieldVolume", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
                volData.UiGroupData = groupData;
                volData.UiIndex = 7;
                volData.DataIndex = 3;
                volData.UiEditable = true;
                volData.UiProcessModified = true;
                volData.UiCanBeOverriden = true;
                volData.UiProcessCanBeOverriden = true;
                volData.UiReadOnly = true;
                volData.UiProcessReadOnly = true;
                volData.UiUnits = (Jalranix.BrxEnums.Units)9;
                volData.UiValidationArray.add(fieldsManager.ValidatorVolume);
                volData.UiApplyToSubDataField = (Jalranix.BrxEnums.Fields)5;
                volData.UiApplyToSubDataProcessType = (Jalranix.BrxEnums.ProcessType)6;
                volData.FieldCalculationData = calcVol;
                volData.UiShowWhenValueNotSet = stringResource;
                result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)10, volData);
            }

            // InnerReveals
            BrxFieldDefinitionDataDouble innerData = new BrxFieldDefinitionDataDouble();
            // Reveals use calculation type 1, unlike area and volume, which use type 0.
            BrxFieldCalculationData calcInner = BrxFieldCalculationData.getFieldCalculationData((Jalranix.BrxEnums.Fields)96, (BrxFieldCalculationData.EType)1);
            if (calcInner != null) calcInner.ParentFieldDefinitionData = innerData;
            if (innerData != null) {
                innerData.Name.set("FieldInnerReveals", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
                innerData.UiGroupData = groupData;
                innerData.UiIndex = 8;
                // Inner reveals: data index 4 (kInnerReveals), UI position 8, field id 94, units
                // 8.
                innerData.DataIndex = 4;
                innerData.UiEditable = true;
                innerData.UiProcessModified = true;
                innerData.UiCanBeOverriden = true;
                innerData.UiProcessCanBeOverriden = true;
                innerData.UiReadOnly = true;
                innerData.UiProcessReadOnly = true;
                innerData.UiUnits = (Jalranix.BrxEnums.Units)8;
                innerData.UiValidationArray.add(fieldsManager.ValidatorArea);
                innerData.UiApplyToSubDataField = (Jalranix.BrxEnums.Fields)5;
                innerData.UiApplyToSubDataProcessType = (Jalranix.BrxEnums.ProcessType)6;
                innerData.FieldCalculationData = calcInner;
                innerData.UiShowWhenValueNotSet = stringResource;
                result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)94, innerData);
            }

            // OuterReveals
            BrxFieldDefinitionDataDouble outerData = new BrxFieldDefinitionDataDouble();
            BrxFieldCalculationData calcOuter = BrxFieldCalculationData.getFieldCalculationData((Jalranix.BrxEnums.Fields)97, (BrxFieldCalculationData.EType)1);
            if (calcOuter != null) calcOuter.ParentFieldDefinitionData = outerData;
            if (outerData != null) {
                outerData.Name.set("FieldOuterReveals", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
                outerData.UiGroupData = groupData;
                outerData.UiIndex = 9;
                // Outer reveals: data index 5 (kOuterReveals), UI position 9, field id 95, units
                // 8.
                outerData.DataIndex = 5;
                outerData.UiEditable = true;
                outerData.UiProcessModified = true;
                outerData.UiCanBeOverriden = true;
                outerData.UiProcessCanBeOverriden = true;
                outerData.UiReadOnly = true;
                outerData.UiProcessReadOnly = true;
                outerData.UiUnits = (Jalranix.BrxEnums.Units)8;
                outerData.UiValidationArray.add(fieldsManager.ValidatorArea);
                outerData.UiApplyToSubDataField = (Jalranix.BrxEnums.Fields)5;
                outerData.UiApplyToSubDataProcessType = (Jalranix.BrxEnums.ProcessType)6;
                outerData.FieldCalculationData = calcOuter;
                outerData.UiShowWhenValueNotSet = stringResource;
                result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)95, outerData);
            }

            // Ignore
            BrxFieldDefinitionDataBoolean ignoreData = new BrxFieldDefinitionDataBoolean();
            if (ignoreData != null) {
                ignoreData.Name.set("FieldIgnore", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
                ignoreData.UiGroupData = groupData;
                ignoreData.UiIndex = 12;
                // Ignore: data index 6 (kIgnore), UI position 12, field id 12. It is editable, can
                // be edited on several rows at once, and its column cannot be hidden.
                ignoreData.DataIndex = 6;
                ignoreData.UiEditable = true;
                ignoreData.UiReadOnly = false;
                ignoreData.UiProcessReadOnly = true;
                ignoreData.UiProcessModified = true;
                ignoreData.UiMultiEdit = true;
                ignoreData.UiValidationArray.add(fieldsManager.ValidatorBool);
                ignoreData.UiFormatType = (BrxFieldDefinitionDataBoolean.EFormatType)1;
                ignoreData.UiApplyToSubDataField = (Jalranix.BrxEnums.Fields)5;
                ignoreData.UIColumnCanBeHidden = false;
                result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)12, ignoreData);
                // The ignore definition is also stored on the group as its ignore field
                // definition.
                groupData.IgnoreFieldDefinitionData = ignoreData;
            }

            // QuantityType
            BrxFieldDefinitionDataInteger qtypeData = new BrxFieldDefinitionDataInteger();
            if (qtypeData != null) {
                qtypeData.Name.set("FieldQuantityType", true, Jalranix.BrxEnums.Modules.kBuildingBookInternational, Jalranix.BrxEnums.Culture.kInvalid);
                qtypeData.UiGroupData = groupData;
                qtypeData.UiIndex = 13;
                // Quantity type: data index 7 (kQuantityType), UI position 13, field id 13. It is
                // not editable and is shown through a building-part-type enum handler.
                qtypeData.DataIndex = 7;
                qtypeData.UiEditable = false;
                qtypeData.UiFormatType = (BrxFieldDefinitionDataInteger.EFormatType)1;
                Jalranix.BrxUi.BrxBuildingPartTypeEnumHandleData handleData = new Jalranix.BrxUi.BrxBuildingPartTypeEnumHandleData();
                qtypeData.EnumHandleData = handleData;
                result = fieldsManager.addFieldDefinition((Jalranix.BrxEnums.Fields)13, qtypeData);
            }
            return result;
        }

        /// <summary>
        /// A cached prototype of data type 2 must exist, or the result is null. The prototype's
        /// createNew(1) then goes through the standard manager, not the plain constructor.
        /// </summary>
        public static BrxWallLayerData createInstance() {
            BrxWallLayerData result = Jalranix.BrxUtils.BrxCacheManager.getObject((Jalranix.BrxEnums.DataType)2) as BrxWallLayerData;
            if (result == null) return null;
            return result.createNew((Jalranix.BrxEnums.NewDataType)1) as BrxWallLayerData;
        }

        /// <summary>
        /// The base update runs before any check, so a null or wrong-type old object still has the
        /// base update applied before status 3 returns.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context) {
            BrxWallLayerData oldLayerData = oldData as BrxWallLayerData;
            int quantityType = -1;
            string userAreaName = null;
            base.update(oldData, context);
            if (oldLayerData == null) return (Jalranix.BrxEnums.ResultStatus)3;
            BrxQuantityDataArray subareas = null;
            base.getFieldValue(1, ref subareas);
            if (subareas == null) return (Jalranix.BrxEnums.ResultStatus)3;
            BrxQuantityDataArray oldSubareas = null;
            Jalranix.BrxEnums.ResultStatus result = oldLayerData.getFieldValue(1, ref oldSubareas);
            if (oldSubareas == null) return (Jalranix.BrxEnums.ResultStatus)3;
            int position = 0;
            int size = oldSubareas.size();
            // Only old subareas with quantity type 5, the type addSubareaNumerical sets, are
            // carried into this layer's array. quantityType keeps its last value if a read does
            // not set it.
            for (int j = 0; j < size; j++) {
                BrxWallLayerSubareaData subarea = oldSubareas.getAt(j) as BrxWallLayerSubareaData;
                if (subarea == null) continue;
                result = subarea.getFieldValue(12, ref quantityType);
                if (quantityType == 5) {
                    // Adding 100000 to the id separates a carried subarea from ids already in the
                    // new array, for example 42 becomes 100042.
                    subarea.Id = subarea.Id + 100000;
                    subareas.add(subarea);
                    Jalranix.BrxUtils.BrxIntArray ids = null;
                    subarea.getFieldValue(10, ref ids);
                    if (ids != null && ids.Count > 0) {
                        BrxBbiQuantityIdData quantityIdData = null;
                        // The first id in field 10 is looked up and marked as existing in the
                        // quantity id manager.
                        Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(ids[0], ref quantityIdData);
                        if (quantityIdData != null) {
                            quantityIdData.markAsExisting();
                        }
                    }
                    // Unless field 15 is among the subarea's modified fields, its name is rebuilt
                    // with the current user-area text. The first run of digits is kept, so "<old
                    // text> 3" becomes "<current text> 3".
                    if (!subarea.ModifiedFields.find(15, 0, ref position)) {
                        subarea.getFieldValue(1, ref userAreaName);
                        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(userAreaName, "(\\d+)");
                        if (match.Success) {
                            userAreaName = Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kCalculationResults_UserArea) + " " + match.Groups[1].Value;
                            subarea.setFieldValue(1, userAreaName);
                        }
                    }
                    // Carried subareas are re-parented to this layer after being moved out of the
                    // old array.
                    subarea.ParentData = this;
                }
            }
            // Sent with a null context; this class's process does not handle type 6 itself.
            process((Jalranix.BrxEnums.ProcessType)6, null);
            return result;
        }

        /// <summary>
        /// The type text is resource 126 for a layer from an original part, 129 for an in-place
        /// layer, 125 for other layers, and 27 for non-layers.
        /// </summary>
        public string getLayerName(Autodesk.Revit.DB.Element elem, bool bIncludeFunction) {
            string typeName;
            string function = null;
            if (mbIsLayer) {
                if (mbIsFromOriginalPart) {
                    Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                    typeName = Jalranix.BrxUi.BrxUiCmnStringResources.getString((Jalranix.BrxUi.BrxUiCmnStringResources.EStrings)126);
                } else if (mbIsInPlace) {
                    Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                    typeName = Jalranix.BrxUi.BrxUiCmnStringResources.getString((Jalranix.BrxUi.BrxUiCmnStringResources.EStrings)129);
                } else {
                    Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                    typeName = Jalranix.BrxUi.BrxUiCmnStringResources.getString((Jalranix.BrxUi.BrxUiCmnStringResources.EStrings)125);
                }
            } else {
                Jalranix.BrxUi.BrxUiCmnStringResources.instance();
                typeName = Jalranix.BrxUi.BrxUiCmnStringResources.getString((Jalranix.BrxUi.BrxUiCmnStringResources.EStrings)27);
            }
            string name;
            // The suffix is added only when asked, only for layers, and never for in-place ones.
            // It is the part construction for an original part, with null shown as empty, or else
            // the layer function converted using elem.
            if (bIncludeFunction && mbIsLayer && !mbIsInPlace) {
                if (mbIsFromOriginalPart) {
                    function = msPartConstruction;
                    if (function == null) {
                        function = "";
                    }
                } else {
                    Jalranix.BrxUtils.BrxUtil.convertMaterialFunctionToString(elem, (Autodesk.Revit.DB.MaterialFunctionAssignment)(int)mLayerFunction, ref function);
                }
                // With name index 3 and function text F the result is "<type text> 3: F"; without
                // the suffix it is "<type text> 3".
                name = string.Format("{0} {1}: {2}", typeName, mnNameIndex, function);
            } else {
                name = string.Format("{0} {1}", typeName, mnNameIndex);
            }
            return name;
        }

        /// <summary>
        /// Returns "&lt;prefix&gt; n" for the smallest n from 1 that no subarea in the array has as
        /// its field-1 name. For example, names 1 and 2 give 3, only name 2 gives 1, and an empty
        /// array gives 1.
        /// </summary>
        public string getUserAreaName(BrxQuantityDataArray quantityDataArray) {
            string prefix = Jalranix.BrxUi.BrxUiStringResources.getString(Jalranix.BrxUi.BrxUiStringResources.EStrings.kCalculationResults_UserArea);
            string name = null;
            int number = 1;
            do {
                name = string.Concat(prefix, " ") + number;
                int size = quantityDataArray.size();
                if (size <= 0) break;
                bool found = false;
                for (int j = 0; j < size; j++) {
                    BrxWallLayerSubareaData subarea = quantityDataArray.getAt(j) as BrxWallLayerSubareaData;
                    if (subarea != null) {
                        string existingName = null;
                        subarea.getFieldValue(1, ref existingName);
                        // string.Compare here is case-sensitive, so a name differing only in case
                        // does not count as taken.
                        if (string.Compare(name, existingName) == 0) {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found) break;
                number = number + 1;
            } while (number > 0);
            return name;
        }

        public int LayerIndex {
            get { return mnLayerIndex; }
            set { mnLayerIndex = value; }
        }

        public int NameIndex {
            get { return mnNameIndex; }
            set { mnNameIndex = value; }
        }

        public bool IsLayer {
            get { return mbIsLayer; }
            set { mbIsLayer = value; }
        }

        public bool IsFromOriginalPart {
            get { return mbIsFromOriginalPart; }
            set { mbIsFromOriginalPart = value; }
        }

        public bool IsInPlace {
            get { return mbIsInPlace; }
            set { mbIsInPlace = value; }
        }

        /// <summary>
        /// Layer function as the raw byte; readers cast it through int to
        /// MaterialFunctionAssignment.
        /// </summary>
        public byte LayerFunction {
            get { return mLayerFunction; }
            set { mLayerFunction = value; }
        }

        public string PartConstruction {
            get { return msPartConstruction; }
            set { msPartConstruction = value; }
        }

        /// <summary>
        /// Get-only; returns the readonly holder itself, so callers change the referenced element
        /// through it rather than replacing it.
        /// </summary>
        public BrxElementId OriginalPartElement {
            get { return mOriginalPartElement; }
        }

        /// <summary>
        /// Data indexes used with getFieldValue and getFieldValueExt in this class and with
        /// DataIndex in registerFields. kSize 8 counts indexes 0 to 7, and kIsCoreBoundary takes 9
        /// by implicit numbering.
        /// </summary>
        public enum EFields : int {
            kNone = -1,
            kMaterial = 0,
            kSubareas = 1,
            kArea = 2,
            kVolume = 3,
            kInnerReveals = 4,
            kOuterReveals = 5,
            kIgnore = 6,
            kQuantityType = 7,
            kSize = 8,
            kIsCoreBoundary
        }

        /// <summary>
        /// A second range that starts at 8 and reports size 9.
        /// </summary>
        public enum EFieldsDEU : int {
            kFirst = 8,
            kSize = 9,
        }

        /// <summary>
        /// With disposing true, releaseResources runs, then through the finally blocks
        /// base.Dispose(true) and then mOriginalPartElement.Dispose(). The element holder is
        /// disposed even if the base throws. The return means base.Dispose(false) is not reached on
        /// that path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    releaseResources();
                    return;
                } finally {
                    try {
                        base.Dispose(true);
                    } finally {
                        mOriginalPartElement.Dispose();
                    }
                }
            }
            // With disposing false only the base is called, and mOriginalPartElement is left
            // alone.
            base.Dispose(false);
        }
    }
}
