/*
 * Static helpers on the partial RrxUtil class. They pick a floor plan view for an elevation from
 * the cached view-elevation list, turn Revit edges into curves, gather solids from geometry, and
 * do membership, copy and removal work on element arrays, matching elements by ElementId. They
 * also load families from the application's library paths, test angles between curves, and pack
 * 45-character unique-id strings into 10 chars or 20 bytes and back. Most methods report through
 * ResultStatus and hand results back through ref parameters or collections the caller supplies.
 */
namespace Jalranix.RrxUtils
{
    using Jalranix.RrxData;
    using Jalranix.RrxEnums;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public partial class RrxUtil : RrxUtilDb
    {
        /// <summary>
        /// Chooses a view from the cached list of view-id/elevation pairs. An entry at exactly
        /// height wins, and among exact matches a smaller id or a non-site-suspect view replaces
        /// the current pick. Until an exact match turns up, the pick moves toward the closest
        /// elevation below height, or down to the lowest one above it. Example with height 10 and
        /// entries 12, 8, 9: 12 is taken first, 8 replaces it because 12 is above height, and 9
        /// replaces 8 as the nearer one below, so the view at 9 is returned.
        /// </summary>
        public static ResultStatus getFirstFloorPlanViewByHeight(double height, ref View view)
        {
            bool bExactFound = false;
            RrxArray viewElevationArray = RrxCacheManager.instance().getViewElevationArray();
            if (viewElevationArray == null)
            {
                return ResultStatus.kNullReference;
            }
            // An empty cache returns kIgnoreElement and leaves view untouched. A missing cache
            // instead returns kNullReference.
            if (viewElevationArray.size() == 0)
            {
                return ResultStatus.kIgnoreElement;
            }
            // mdId and bSiteSuspect describe the current pick: its elevation, and whether its view
            // passed viewIsSiteSuspect. index holds its id, and -1 means nothing has been picked
            // yet.
            double mdId = 0.0;
            bool bSiteSuspect = false;
            int index = -1;
            int count = viewElevationArray.size();
            for (int i = 0; i < count; i++)
            {
                RrxIntDoubleId id = viewElevationArray.getAt(i) as RrxIntDoubleId;
                if (id == null)
                {
                    continue;
                }
                // Replaces the pick on an exact height match when nothing is picked yet, or when
                // this entry has a smaller id. It also replaces the pick when the current pick
                // came from the nearest-height branch (its elevation differs from height) or is
                // site suspect.
                if ((RrxUtilDb.compare(id.mdId, height) == CompareStatus.kEquals) && ((index < 0) || ((index > 0) && (id.mnId < index)) || !RrxUtilDb.isEqual(mdId, height) || bSiteSuspect))
                {
                    index = id.mnId;
                    mdId = id.mdId;
                    bSiteSuspect = viewIsSiteSuspect(RrxElementId.getElement(index) as View);
                    // Once any exact match is found, bExactFound stops the nearest-height branch below
                    // from replacing it.
                    bExactFound = true;
                }
                else if (!bExactFound && ((index < 0) || ((RrxUtilDb.compare(mdId, height) == CompareStatus.kBigger) && (RrxUtilDb.compare(id.mdId, mdId) == CompareStatus.kSmaller)) || ((RrxUtilDb.compare(mdId, height) == CompareStatus.kSmaller) && (RrxUtilDb.compare(id.mdId, height) == CompareStatus.kSmaller) && (RrxUtilDb.compare(id.mdId, mdId) == CompareStatus.kBigger)) || (RrxUtilDb.isEqual(mdId, id.mdId) && (bSiteSuspect || (id.mnId < index)))))
                {
                    // The nearest-height branch takes the first entry, or descends from a pick
                    // above height. It also climbs toward height from below without passing it. On
                    // a tie in elevation, it prefers a smaller id or replaces a site-suspect pick.
                    index = id.mnId;
                    mdId = id.mdId;
                    bSiteSuspect = viewIsSiteSuspect(RrxElementId.getElement(index) as View);
                }
            }
            view = RrxElementId.getElement(index) as View;
            return ResultStatus.kOk;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool viewIsSiteSuspect(View view)
        {
            if (view == null)
            {
                return false;
            }
            if (view.IsTemplate)
            {
                return false;
            }
            if (view.ViewType != ViewType.FloorPlan)
            {
                return false;
            }
            ViewPlan plan = view as ViewPlan;
            if (plan == null)
            {
                return false;
            }
            Parameter parameter = plan.get_Parameter((BuiltInParameter) (-1005154));
            if ((parameter == null) || (parameter.AsElementId() != ElementId.InvalidElementId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a face, the curve is taken from the edge following that face's orientation; without
        /// one, the edge's own curve is used. Null edge returns kNullReference and leaves curve
        /// untouched.
        /// </summary>
        public static ResultStatus convertEdgeToCurve(Edge edge, Autodesk.Revit.DB.Face face, ref Curve curve)
        {
            if (edge == null)
            {
                return ResultStatus.kNullReference;
            }
            if (face != null)
            {
                curve = edge.AsCurveFollowingFace(face);
            }
            else
            {
                curve = edge.AsCurve();
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reuses the caller's CurveArray after clearing it, or allocates one when it is null.
        /// Edges that yield no curve are skipped, so the result can be shorter than edges.
        /// </summary>
        public static ResultStatus convertEdgeArrayToCurveArray(EdgeArray edges, Autodesk.Revit.DB.Face face, ref CurveArray curves)
        {
            Curve curve = null;
            if (edges == null)
            {
                return ResultStatus.kNullReference;
            }
            if (curves == null)
            {
                curves = new CurveArray();
            }
            else
            {
                curves.Clear();
            }
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Edge edge in edges)
            {
                if ((convertEdgeToCurve(edge, face, ref curve) == ResultStatus.kOk) && (curve != null))
                {
                    curves.Append(curve);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds one CurveArray per EdgeArray and drops any that fail. The outer array is cleared
        /// or allocated first, as in convertEdgeArrayToCurveArray.
        /// </summary>
        public static ResultStatus convertEdgeArrayArrayToCurveArrayArray(EdgeArrayArray edges, Autodesk.Revit.DB.Face face, ref CurveArrArray curves)
        {
            CurveArray array = null;
            if (edges == null)
            {
                return ResultStatus.kNullReference;
            }
            if (curves == null)
            {
                curves = new CurveArrArray();
            }
            else
            {
                curves.Clear();
            }
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (EdgeArray current in edges)
            {
                // Resetting to null makes convertEdgeArrayToCurveArray allocate a new CurveArray
                // each pass. Without it, the array already appended would be cleared and refilled
                // by the next loop.
                array = null;
                if ((convertEdgeArrayToCurveArray(current, face, ref array) == ResultStatus.kOk) && (array != null))
                {
                    curves.Append(array);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Forwards with false for the extra flag of the fuller getFaces overload.
        /// </summary>
        public static ResultStatus getFaces(GeometryObject pGeoObj, FaceType faceType, double value, FaceArray faces)
        {
            return getFaces(pGeoObj, faceType, value, false, faces);
        }

        /// <summary>
        /// Both getSolids overloads delegate to getSolidsOrdered with the flag false and tolerance
        /// 1E-06. This overload passes trans, the next passes no transform.
        /// </summary>
        public static ResultStatus getSolids(GeometryObject pGeoObj, Transform trans, List<Solid> solids)
        {
            return RrxGeometryUtils.getSolidsOrdered(pGeoObj, false, 1E-06, trans, solids);
        }

        public static ResultStatus getSolids(GeometryObject pGeoObj, List<Solid> solids)
        {
            return RrxGeometryUtils.getSolidsOrdered(pGeoObj, false, 1E-06, null, solids);
        }

        /// <summary>
        /// Appends to solids without clearing it. Each GeometryInstance is opened one level into
        /// its symbol geometry, and top-level objects are kept when they are valid solids. When
        /// bTransformed is true, the symbol geometry is moved into the instance's placement;
        /// otherwise it stays in symbol coordinates.
        /// </summary>
        public static ResultStatus getSolidsFromSymbolGeometry(GeometryElement pGeoElem, [MarshalAs(UnmanagedType.U1)] bool bTransformed, List<Solid> solids)
        {
            if (pGeoElem == null)
            {
                return ResultStatus.kNullReference;
            }
            IEnumerator<GeometryObject> enumerator = pGeoElem.GetEnumerator();
            if (enumerator == null)
            {
                return ResultStatus.kNullReference;
            }
            while (enumerator.MoveNext())
            {
                GeometryInstance instance = enumerator.Current as GeometryInstance;
                if (instance != null)
                {
                    GeometryElement symbolGeometry;
                    if (bTransformed)
                    {
                        symbolGeometry = instance.SymbolGeometry.GetTransformed(instance.Transform);
                    }
                    else
                    {
                        symbolGeometry = instance.SymbolGeometry;
                    }
                    // Only Solid objects directly inside the symbol geometry are taken, so
                    // instances nested within it add nothing.
                    IEnumerator<GeometryObject> symbolEnumerator = symbolGeometry.GetEnumerator();
                    if ((symbolEnumerator != null) && symbolEnumerator.MoveNext())
                    {
                        do
                        {
                            Solid item = symbolEnumerator.Current as Solid;
                            if (RrxGeometryUtils.isValidSolid(item))
                            {
                                solids.Add(item);
                            }
                        }
                        while (symbolEnumerator.MoveNext());
                    }
                }
                else
                {
                    Solid solid = enumerator.Current as Solid;
                    if (RrxGeometryUtils.isValidSolid(solid))
                    {
                        solids.Add(solid);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public static ResultStatus getSolidsFromSymbolGeometry(GeometryElement pGeoElem, List<Solid> solids)
        {
            return getSolidsFromSymbolGeometry(pGeoElem, false, solids);
        }

        /// <summary>
        /// Returns the first index whose point compares equal to point, or -1 for null input or no
        /// match.
        /// </summary>
        public static int contains(List<XYZ> pointList, XYZ point)
        {
            if (pointList == null)
            {
                return -1;
            }
            if (point == null)
            {
                return -1;
            }
            int count = pointList.Count;
            for (int index = 0; index < count; index++)
            {
                if (RrxUtil.compare(pointList[index], point) == CompareStatus.kEquals)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Matches by ElementId rather than by reference, so a separately fetched copy of the same
        /// element is found.
        /// </summary>
        public static int contains(ElementArray elems, Element elem)
        {
            if (elems == null)
            {
                return -1;
            }
            if (elem == null)
            {
                return -1;
            }
            int size = elems.Size;
            for (int index = 0; index < size; index++)
            {
                if (elems[index].Id == elem.Id)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds each non-null element of elems2 that elems lacks. It returns kOk even when some
        /// were already present, because per-element statuses are ignored.
        /// </summary>
        public static ResultStatus addUnique(ElementArray elems, ElementArray elems2)
        {
            if (elems == null)
            {
                return ResultStatus.kNullReference;
            }
            if (elems2 == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Element element in elems2)
            {
                if (element == null)
                {
                    continue;
                }
                addUnique(elems, element);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns kAlreadyInList, leaving elems unchanged, when an element with the same Id is
        /// present.
        /// </summary>
        public static ResultStatus addUnique(ElementArray elems, Element elem)
        {
            if (elems == null)
            {
                return ResultStatus.kNullReference;
            }
            if (elem == null)
            {
                return ResultStatus.kNullReference;
            }
            if (contains(elems, elem) >= 0)
            {
                return ResultStatus.kAlreadyInList;
            }
            elems.Append(elem);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends clones of the source curves, so later edits to arrTo do not touch arrFrom. arrTo
        /// is not cleared, and it is allocated even when arrFrom turns out to be null.
        /// </summary>
        public static ResultStatus copy(ref CurveArray arrTo, CurveArray arrFrom)
        {
            if (arrTo == null)
            {
                arrTo = new CurveArray();
                if (arrTo == null)
                {
                    return ResultStatus.kNullReference;
                }
            }
            if (arrFrom == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Curve current in arrFrom)
            {
                if (current == null)
                {
                    continue;
                }
                Curve clone = current.Clone();
                if (clone == null)
                {
                    continue;
                }
                arrTo.Append(clone);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the Ids of non-null elements to arrTo without clearing it first.
        /// </summary>
        public static ResultStatus copy(List<ElementId> arrTo, ElementArray arrFrom)
        {
            if (arrTo == null)
            {
                return ResultStatus.kNullReference;
            }
            if (arrFrom == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Element element in arrFrom)
            {
                if (element == null)
                {
                    continue;
                }
                arrTo.Add(element.Id);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the same element objects, skipping nulls; arrTo keeps its existing contents.
        /// </summary>
        public static ResultStatus copy(ElementArray arrTo, ElementArray arrFrom)
        {
            if (arrTo == null)
            {
                return ResultStatus.kNullReference;
            }
            if (arrFrom == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Element element in arrFrom)
            {
                if (element == null)
                {
                    continue;
                }
                arrTo.Append(element);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Rebuilds elems from a temporary array of the entries whose Id differs from elem's. Every
        /// matching entry goes, and null entries are dropped too. The temporary array is disposed
        /// by the using block after its contents are copied back.
        /// </summary>
        public static ResultStatus remove(ElementArray elems, Element elem)
        {
            if (elems == null)
            {
                return ResultStatus.kNullReference;
            }
            if (elem == null)
            {
                return ResultStatus.kNullReference;
            }
            using (ElementArray arrFrom = new ElementArray())
            {
                foreach (Element current in elems)
                {
                    if ((current != null) && (current.Id != elem.Id))
                    {
                        arrFrom.Append(current);
                    }
                }
                elems.Clear();
                return copy(elems, arrFrom);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isFamilyLoaded(string familyName)
        {
            Family family = null;
            return (isFamilyLoaded(familyName, ref family) == ResultStatus.kOk);
        }

        /// <summary>
        /// Returns at once if a family named fileName is already loaded, with family filled in by
        /// isFamilyLoaded. Otherwise it joins the "Roombook Library" root, libraryPath and fileName
        /// exactly as given. Any path separators must therefore already be in those strings.
        /// </summary>
        public static ResultStatus loadFamily(string libraryPath, string fileName, ref Family family)
        {
            IDictionary<string, string> libraryPaths = RrxContext.currentContext().application().GetLibraryPaths();
            if (libraryPath == null)
            {
                return ResultStatus.kNullReference;
            }
            if (fileName == null)
            {
                return ResultStatus.kNullReference;
            }
            if (libraryPaths == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = isFamilyLoaded(fileName, ref family);
            if (status == ResultStatus.kOk)
            {
                return status;
            }
            // kIgnoreElement signals that the application has no library path under that key.
            if (!libraryPaths.ContainsKey("Roombook Library"))
            {
                return ResultStatus.kIgnoreElement;
            }
            string str = libraryPaths["Roombook Library"];
            return loadFamily(str += libraryPath + fileName, ref family);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool loadFamily(string libraryPath, string fileName)
        {
            Family family = null;
            return (loadFamily(libraryPath, fileName, ref family) == ResultStatus.kOk);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool loadFamily(string fileName)
        {
            Family family = null;
            return (loadFamily(fileName, ref family) == ResultStatus.kOk);
        }

        /// <summary>
        /// Clears types, then fills it with every AnnotationSymbolType in the current document
        /// whose family name equals familyName exactly (case-sensitive). Returns kIgnoreElement
        /// when none match. A missing application or document also returns kIgnoreElement, and then
        /// types is left uncleared.
        /// </summary>
        public static ResultStatus getFamilyAnnotationTypes(string familyName, RrxElementIdArray types)
        {
            if (familyName == null)
            {
                return ResultStatus.kNullReference;
            }
            if (types == null)
            {
                return ResultStatus.kNullReference;
            }
            if ((RrxContext.currentContext().application() == null) || (RrxContext.currentContext().document() == null))
            {
                return ResultStatus.kIgnoreElement;
            }
            types.clear();
            FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document());
            if (collector == null)
            {
                return ResultStatus.kNullReference;
            }
            // Only FamilySymbol elements are collected. Those that do not cast to
            // AnnotationSymbolType are skipped in the loop.
            ICollection<ElementId> collection = collector.OfClass(typeof(FamilySymbol)).ToElementIds();
            if (collection == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (ElementId current in collection)
            {
                if (current == null)
                {
                    continue;
                }
                AnnotationSymbolType element = RrxElementId.getElement(current) as AnnotationSymbolType;
                if ((element == null) || (element.Family == null))
                {
                    continue;
                }
                if (familyName == element.Family.Name)
                {
                    types.add(element);
                }
            }
            if (types.Size != 0)
            {
                return ResultStatus.kOk;
            }
            return ResultStatus.kIgnoreElement;
        }

        /// <summary>
        /// Degrees to radians; for example, 90 gives π/2.
        /// </summary>
        public static double transformToRadian(double angle) => 
            ((angle * Math.PI) / 180.0);

        /// <summary>
        /// True when both arrays have the same size and every element of elems1 has an Id present
        /// in elems2. Repeats are not counted, so [A, A] equals [A, B] because A is found twice.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool equals(ElementArray elems1, ElementArray elems2)
        {
            if (elems1 == null)
            {
                return false;
            }
            if (elems2 == null)
            {
                return false;
            }
            if (elems1.Size != elems2.Size)
            {
                return false;
            }
            foreach (Element elem in elems1)
            {
                if (find(elems2, elem) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The counter also advances on null entries, so the returned index is the element's
        /// position in the array.
        /// </summary>
        public static int find(ElementArray elems, Element elem)
        {
            if (elems == null)
            {
                return -1;
            }
            if (elem == null)
            {
                return -1;
            }
            int num = -1;
            foreach (Element current in elems)
            {
                num++;
                if ((current != null) && (current.Id == elem.Id))
                {
                    return num;
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes a new XYZ with the same coordinates, so later changes to xyzHandle's reference do
        /// not involve xyz.
        /// </summary>
        public static void getXYZHandle(XYZ xyz, ref XYZ xyzHandle)
        {
            xyzHandle = new XYZ(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// Uses the chord between the curve's two endpoints as its direction, so for an arc it is
        /// the endpoint chord, not a tangent. AngleTo returns radians from 0 to π, so parallel
        /// means within 1E-06 of 0 (same direction) or π (opposite).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isParallel(Curve firstLine, Curve seccondLine)
        {
            XYZ firstDirection = firstLine.GetEndPoint(0) - firstLine.GetEndPoint(1);
            XYZ secondDirection = seccondLine.GetEndPoint(0) - seccondLine.GetEndPoint(1);
            firstDirection = firstDirection.Normalize();
            secondDirection = secondDirection.Normalize();
            return ((Math.Abs(firstDirection.AngleTo(secondDirection) - Math.PI) < 1E-06) || (firstDirection.AngleTo(secondDirection) < 1E-06));
        }

        /// <summary>
        /// Compares the angle from AngleTo, in radians, against a quarter and a three-quarter turn,
        /// with tolerance 1E-06.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isPerpendicular(XYZ v1, XYZ v2)
        {
            double offQuarterTurn = Math.Abs(v1.AngleTo(v2) - 1.5707963267948966);
            double offThreeQuarterTurn = Math.Abs(v1.AngleTo(v2) - 4.7123889803846897);
            return ((offQuarterTurn < 1E-06) || (offThreeQuarterTurn < 1E-06));
        }

        /// <summary>
        /// Uses each curve's endpoint chord as its direction, as isParallel does.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isPerpendicular(Curve firstLine, Curve seccondLine)
        {
            XYZ firstDirection = firstLine.GetEndPoint(0) - firstLine.GetEndPoint(1);
            XYZ secondDirection = seccondLine.GetEndPoint(0) - seccondLine.GetEndPoint(1);
            firstDirection = firstDirection.Normalize();
            secondDirection = secondDirection.Normalize();
            return isPerpendicular(firstDirection, secondDirection);
        }

        public static void dbgMessage(string str)
        {
        }

        /// <summary>
        /// Adds point only if no stored point lies strictly closer than tol. With tol 0.01, a point
        /// 0.005 away from an existing one is not added.
        /// </summary>
        public static void appendUnique(XYZ point, List<XYZ> pointArray, double tol)
        {
            foreach (XYZ current in pointArray)
            {
                if (point.DistanceTo(current) < tol)
                {
                    return;
                }
            }
            pointArray.Add(point);
        }

        /// <summary>
        /// Packs a 45-character hex id into one char per four hex digits. At a dash, index drops by
        /// 3 and then rises by 4, so it moves just past the dash. For example, the digits "0a1f"
        /// become the char 0x0A1F. Any other length gives "".
        /// </summary>
        public static string compressUniqueId(string id)
        {
            if (id.Length != 0x2d)
            {
                return "";
            }
            string str = "";
            int index = 0;
            do
            {
                if (0 == id[index].CompareTo('-'))
                {
                    index -= 3;
                }
                else
                {
                    byte digit0 = Convert.ToByte(id[index].ToString(), 0x10);
                    byte digit1 = Convert.ToByte(id[index + 1].ToString(), 0x10);
                    byte digit2 = Convert.ToByte(id[index + 2].ToString(), 0x10);
                    // Builds the 16-bit value from four hex digits in order, most significant
                    // first.
                    ushort packed = (ushort)(Convert.ToByte(id[index + 3].ToString(), 0x10) + ((((digit0 * 0x10) + digit1) * 0x10) + digit2) * 0x10);
                    str = str + ((char) packed);
                }
                index += 4;
            }
            while (index < 0x2d);
            return str;
        }

        /// <summary>
        /// Packs hex digit pairs into bytes, using net +1 steps over dashes like compressUniqueId.
        /// A 45-character id with 40 hex digits fills all 20 bytes. Any other length returns null.
        /// </summary>
        public static byte[] compressUniqueIdToBytes(string id)
        {
            byte[] buffer = new byte[20];
            if (buffer == null)
            {
                return null;
            }
            if (id.Length != 0x2d)
            {
                return null;
            }
            int index = 0;
            int byteIndex = 0;
            while (index < 0x2d)
            {
                if (0 == id[index].CompareTo('-'))
                {
                    index--;
                }
                else
                {
                    byte high = Convert.ToByte(id[index].ToString(), 0x10);
                    byte low = Convert.ToByte(id[index + 1].ToString(), 0x10);
                    buffer[byteIndex] = (byte) ((high * 0x10) + low);
                    byteIndex++;
                }
                index += 2;
            }
            return buffer;
        }

        /// <summary>
        /// Reverses compressUniqueId: each of the 10 chars expands into four lowercase hex digits.
        /// Dashes go before chars 2 through 5 and char 8, giving the 8-4-4-4-4-8-8 digit layout of
        /// 45 characters. Input not exactly 10 chars long gives "".
        /// </summary>
        public static string decompressUniqueId(string id)
        {
            if (id.Length != 10)
            {
                return "";
            }
            string str = "";
            int index = 0;
            do
            {
                if (((index >= 2) && (index <= 5)) || (8 == index))
                {
                    str = str + "-";
                }
                ushort value = id[index];
                // Each shift pair isolates one nibble, from the top down. The cast to ushort after
                // a left shift drops the higher bits, so the right shift by 12 leaves just that
                // nibble.
                str = str + Convert.ToString((byte) (value >> 12), 0x10) + Convert.ToString((byte) ((ushort)(value << 4) >> 12), 0x10) + Convert.ToString((byte) ((ushort)(value << 8) >> 12), 0x10) + Convert.ToString((byte) ((ushort)(value << 12) >> 12), 0x10);
                index++;
            }
            while (index < 10);
            return str;
        }

        /// <summary>
        /// Reverses compressUniqueIdToBytes: each byte becomes two lowercase hex digits. Dashes go
        /// before bytes 4, 6, 8, 10 and 16, giving the same 45-character layout as
        /// decompressUniqueId. Null input or a length other than 20 gives an empty string.
        /// </summary>
        public static string decompressUniqueIdFromBytes(byte[] id)
        {
            string empty = string.Empty;
            if (id == null)
            {
                return empty;
            }
            if (id.Length != 0x14)
            {
                return empty;
            }
            int index = 0;
            do
            {
                if (((((4 == index) || (6 == index)) || (8 == index)) || (10 == index)) || (0x10 == index))
                {
                    empty = empty + "-";
                }
                byte value = id[index];
                byte high = (byte) (value >> 4);
                // Casting the left shift back to byte drops the high nibble, so shifting right by
                // 4 leaves the low one.
                value = (byte) (value << 4);
                byte low = (byte) (value >> 4);
                empty = empty + Convert.ToString(high, 0x10) + Convert.ToString(low, 0x10);
                index++;
            }
            while (index < 20);
            return empty;
        }

        /// <summary>
        /// Forwards with false for the extra flag of the fuller getLevel overload.
        /// </summary>
        public static ResultStatus getLevel(Element elem, ref Level level)
        {
            return getLevel(elem, false, ref level);
        }

        /// <summary>
        /// Resolves elem.GroupId to a Group. When the id exists but resolves to no Group, group is
        /// overwritten with null and kNotFound is returned. When GroupId is null, group is left as
        /// it was.
        /// </summary>
        public static ResultStatus getGroup(Element elem, ref Group group)
        {
            if (elem == null)
            {
                return ResultStatus.kNullReference;
            }
            Group groupElement = null;
            ElementId groupId = elem.GroupId;
            if (groupId != null)
            {
                groupElement = RrxElementId.getElement(groupId) as Group;
                group = groupElement;
                if (group != null)
                {
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }
    }
}
