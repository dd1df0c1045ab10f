/*
 * Static helpers for a Revit add-in: they draw or recolour curves and elements in a view, answer
 * small geometry questions, pull curves out of elements and faces, find the level at a given
 * height, turn element and integer lists into strings and back, build folder paths and collect
 * printable views. Most methods report success or failure as a ResultStatus code and hand their
 * real result back through a ref or pointer parameter, so callers must check the code before
 * reading that value. Methods that take no document, application or view read them from
 * RrxContext.currentContext(), which must already be set up. Distance and angle tests go through
 * the shared compare and isSmaller helpers rather than direct == or <.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security;
using System.Drawing;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Location = Jalranix.RrxEnums.Location;

namespace Jalranix.RrxUtils
{
    public partial class RrxUtil : RrxUtilDb
    {
        /// <summary>
        /// Sorts each curve by kind: bound lines are only collected into highlightLines, while
        /// unbound lines, arcs, ellipses and Hermite splines are drawn in the project through the
        /// add*ToProject helpers. Ids of the drawn elements go into elemIdList. Curves of any other
        /// type are skipped. Returns kOk once the loop ends, whatever the helpers did.
        /// </summary>
        public static ResultStatus addCurvesToStream(CurveArray curves, Colors color, View view, List<ElementId> elemIdList, ref CurveArray highlightLines)
        {
            if (curves == null)
                return ResultStatus.kNullReference;

            if (elemIdList == null)
                return ResultStatus.kNullReference;

            // The caller may pass a null highlightLines; a new array is created and handed back
            // through the ref so bound lines have somewhere to go.
            if (highlightLines == null)
            {
                highlightLines = new CurveArray();
                if (highlightLines == null)
                    return ResultStatus.kNullReference;
            }

            int count = curves.Size;
            Element elem = null;

            for (int index = 0; index < count; index++)
            {
                Curve curve = curves[index];
                elem = null;

                if (curve == null)
                    continue;

                Line line = curve as Line;

                if (line != null && line.IsBound)
                    highlightLines.Append(line);    
                else if (curve.GetType() == typeof(Line))
                {
                    XYZ start = line.Origin;
                    XYZ end = start + line.Direction * 10000.0;
                    addLineToProject(start, end, color, view, false, ref elem);
                }
                else if (curve.GetType() == typeof(Arc))
                {
                    Arc arc = curve as Arc;

                    if (arc == null)
                        continue;

                    addArcToProject(arc, color, false, ref elem);
                }
                else if (curve.GetType() == typeof(Ellipse))
                {
                    Ellipse ellipse = curve as Ellipse;
                    if (ellipse == null)
                        continue;

                    addEllipseToProject(ellipse, color, false, ref elem);
                }
                else if (curve.GetType() == typeof(HermiteSpline))
                {
                    HermiteSpline rrxSpline = curve as HermiteSpline;

                    if (rrxSpline == null)
                        continue;

                    addHermiteSplineToProject(rrxSpline, color, ref elem);
                }

                // elem is reset for each curve, so only an element made for this curve has its
                // id added.
                if (elem != null)
                    elemIdList.Add(elem.Id);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Wraps a single element's id in a list and passes on the status from the list overload.
        /// </summary>
        public static ResultStatus setElementColor(Element elem, Colors color, View view)
        {
            List<ElementId> ids = new List<ElementId>();;

            if (elem == null)
                return ResultStatus.kNullReference;

            ids.Add(elem.Id);

            return setElementsColor(ids, color, view);
        }

        /// <summary>
        /// Colours the element in the current context's view and returns kOk after a non-null
        /// element, whatever the inner call reports.
        /// </summary>
        public static ResultStatus setElementColor(Element elem, Colors color)
        {
            List<ElementId> ids = new List<ElementId>();

            if (elem == null)
                return ResultStatus.kNullReference;

            ids.Add(elem.Id);

            setElementsColor(ids, color, RrxContext.currentContext().view());

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds an id list from the array, skipping null entries. An array with only nulls gives
        /// an empty list, which the list overload decides how to handle.
        /// </summary>
        public static ResultStatus setElementsColor(ElementArray elems, Colors color, View view)
        {
            List<ElementId> ids = new List<ElementId>();;

            foreach (Element elem in elems) 
            {
                if (elem == null)
                    continue;

                ids.Add(elem.Id);
            }

            return setElementsColor(ids, color, view);
        }

        /// <summary>
        /// Rejects a null view and a null or empty id array as kInvalidInput before converting the
        /// ids into a plain list.
        /// </summary>
        public static ResultStatus setElementsColor(RrxElementIdArray ids, Colors color, View view)
        {
            if (view == null || ids == null || ids.Count == 0)
                return ResultStatus.kInvalidInput;

            List<ElementId> list = new List<ElementId>();
            ids.convertToElementIdList(list);

            return setElementsColor(list, color, view);
        }

        /// <summary>
        /// Same as the view overload, but uses the current context's view and always returns kOk.
        /// </summary>
        public static ResultStatus setElementsColor(ElementArray elems, Colors color)
        {
            List<ElementId> ids = new List<ElementId>();

            foreach (Element elem in elems)
            {
                if (elem == null)
                    continue;

                ids.Add(elem.Id);
            }

            setElementsColor(ids, color, RrxContext.currentContext().view());

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds one set of graphic overrides (projection line colour, surface foreground pattern
        /// colour and projection line weight) and applies it to every non-null id in the given
        /// view.
        /// </summary>
        public static ResultStatus setElementsColorAndLineWeight(List<ElementId> ids, Colors color, int lineWeight, View view)
        {
            if (view == null || ids == null || ids.Count == 0)
                return ResultStatus.kInvalidInput;

            // The settings object is disposable, so it is released once every id has been given
            // its overrides.
            using (OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings()) 
            {
                overrideGraphicSettings.SetProjectionLineColor(RrxColor.getColor(color));
                overrideGraphicSettings.SetSurfaceForegroundPatternColor(RrxColor.getColor(color));
                overrideGraphicSettings.SetProjectionLineWeight(lineWeight);

                int count = ids.Count;
                for (int i = 0; i < count; i++)
                {
                    ElementId elemId = ids[i];

                    if (elemId == null)
                        continue;

                    view.SetElementOverrides(elemId, overrideGraphicSettings);
                }

            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes to indexClosestPoint the position of the intersection result nearest to point.
        /// The first result always sets the index, and later ones replace it only when strictly
        /// smaller, so ties keep the earlier index. For distances 5, 3, 3 the index becomes 1.
        /// </summary>
        public unsafe static ResultStatus closestPoint(IntersectionResultArray intersectionResult, XYZ point, int* indexClosestPoint)
        {
            if (intersectionResult == null)
                return ResultStatus.kNullReference;

            if (point == null)
                return ResultStatus.kNullReference;

            double minDistance = 0.0;
            int index = 0;
            bool set = true;

            // An empty array returns kNullReference without writing to indexClosestPoint, so the
            // pointed-to value is then unchanged.
            if (intersectionResult.Size == 0)
                return ResultStatus.kNullReference;

            foreach (IntersectionResult result in intersectionResult)
            {
                double distance = point.DistanceTo(result.XYZPoint);

                if (set)
                {
                    *indexClosestPoint = index;
                    minDistance = distance;
                    set = false;
                }
                else if (compare(distance, minDistance) == CompareStatus.kSmaller)
                {
                    *indexClosestPoint = index;
                    minDistance = distance;
                }
                
                index++;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Turns direction by the angle about an axis through the origin, using the normal as that
        /// axis. Returns null when either input is null.
        /// </summary>
        public static XYZ rotate(XYZ direction, double angleInRadians, XYZ normal)
        {
            if (direction == null)
                return direction;

            if (normal == null)
                return normal;

            Transform transform = Transform.CreateRotationAtPoint(normal, angleInRadians, XYZ.Zero);

            if (transform == null)
                return null;

            // OfVector applies only the rotation part of the transform, so the result is a
            // direction and not a moved point.
            return transform.OfVector(direction);
        }

        /// <summary>
        /// Gives the direction turned a quarter turn about Z. For example, (1,0,0) becomes (0,1,0).
        /// </summary>
        public static XYZ perpendicular(XYZ direction)
        {
            if (direction == null)
                return direction;

            // A vector along Z would not change when turned about Z, so such vectors are turned
            // about X instead. For example, (0,0,1) becomes (0,-1,0).
            if (compare(direction.X, 0.0) == CompareStatus.kEquals && compare(direction.Y, 0.0) == CompareStatus.kEquals)
                return rotate(direction, Math.PI / 2.0, XYZ.BasisX);

            return rotate(direction, Math.PI / 2.0, XYZ.BasisZ);
        }

        /// <summary>
        /// Returns only the first intersection point. An empty array is reported as kNullReference
        /// and leaves point as it was.
        /// </summary>
        public static ResultStatus getPoint(IntersectionResultArray intResArray, ref XYZ point)
        {
            if (intResArray == null)
                return ResultStatus.kNullReference;

            if (intResArray.Size <= 0)
                return ResultStatus.kNullReference;

            point = intResArray[0].XYZPoint;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Linear search for the list entry nearest to point. Only a strictly smaller distance
        /// replaces the current best, so the first of equally near points wins. An empty list gives
        /// kError and leaves *index untouched.
        /// </summary>
        public unsafe static ResultStatus getClosestPoint(XYZ point, List<XYZ> points, int* index)
        {
            if (points == null)
            {
                return ResultStatus.kNullReference;
            }

            if (point == null)
            {
                return ResultStatus.kNullReference;
            }

            int count = points.Count;

            if (count <= 0)
            {
                return ResultStatus.kError;
            }

            *index = 0;
            
            double dist = point.DistanceTo(points[0]);

            double distance;
            for (int currentIndex = 1; currentIndex < count; currentIndex++)
            {
                distance = point.DistanceTo(points[currentIndex]);

                if (compare(dist, distance) == CompareStatus.kBigger)
                {
                    *index = currentIndex;
                    dist = distance;
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Drops the Z coordinate. For example, (2,3,7) becomes UV (2,3).
        /// </summary>
        public static UV XYZtoUV(XYZ point)
        {
            if (point == null)
            {
                return null;
            }

            return RrxContext.currentContext().application().Create.NewUV(point.X, point.Y);
        }

        /// <summary>
        /// Places the UV on the plane Z = 0. For example, UV (2,3) becomes (2,3,0).
        /// </summary>
        public static XYZ UVtoXYZ(UV point)
        {
            if (point == null)
            {
                return null;
            }

            return RrxContext.currentContext().application().Create.NewXYZ(point.U, point.V, 0.0);
        }

        /// <summary>
        /// Tells on which side of axis the vector lies, seen from above. AngleOnPlaneTo measures
        /// the angle about BasisZ in the range 0 to 2π. An angle of 0 or π means the two are
        /// parallel, so the vector is on the axis; π or more means left, and anything else means
        /// right. For example, an angle of π/2 gives kRight and 3π/2 gives kLeft.
        /// </summary>
        public static Location getLocation(XYZ vector, XYZ axis)
        {
            if (vector == null)
            {
                return Location.kInvalid;
            }
            if (axis == null)
            {
                return Location.kInvalid;
            }

            double angle = vector.AngleOnPlaneTo(axis, XYZ.BasisZ);

            if (compare(angle, 0.0) == CompareStatus.kEquals)
            {
                return Location.kOnAxis;
            }
            if (compare(angle, Math.PI) == CompareStatus.kEquals)
            {
                return Location.kOnAxis;
            }
            if (compare(angle, Math.PI) != CompareStatus.kSmaller)
            {
                return Location.kLeft;
            }

            return Location.kRight;
        }

        /// <summary>
        /// Decides the direction of an arc from its centre, start and end. The start radius (start
        /// - center) is turned a quarter turn, and its cross product with the chord (end - start)
        /// points up for a counterclockwise arc. For example, centre (0,0,0), start (1,0,0) and end
        /// (0,1,0) give the cross product (0,0,1), so the result is false.
        /// </summary>
        public unsafe static ResultStatus IsArcClockwise(XYZ center, XYZ start, XYZ end, bool *isClockWise)
        {
            if (center == null)
                return ResultStatus.kNullReference;

            if (start == null)
                return ResultStatus.kNullReference;

            if (end == null)
                return ResultStatus.kNullReference;

            XYZ v1 = end - start;
            XYZ v2 = start - center;
            XYZ cross = perpendicular(v2).CrossProduct(v1);
            cross = cross.Normalize();

            // When the cross product compares equal to zero, the chord lies along the turned
            // radius and no side can be picked, so the result defaults to false.
            if (compare(cross, XYZ.Zero) == CompareStatus.kEquals)
            {
                *isClockWise = false;
            }
            else
            {
                bool isZUp = compare(cross.Z, 0.0) == CompareStatus.kBigger;	
                *isClockWise = !isZUp;
            }	

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the geometry curve of model and detail curve elements, or the location curve of a
        /// wall. Any other element returns kOk with curve left unchanged. Curve is assigned before
        /// its null check, so a kNullReference result from a matching branch also leaves curve set
        /// to null.
        /// </summary>
        public static ResultStatus getCurveFromElement(Element element, ref Curve curve)
        {
            if (element == null)
                return ResultStatus.kNullReference;

            // IsSubclassOf matches only derived classes, such as ModelLine or ModelArc, and not an
            // object whose type is exactly ModelCurve.
            if (element.GetType().IsSubclassOf(typeof(ModelCurve)))
            {
                ModelCurve curveElement = element as ModelCurve;

                if (curveElement == null)
                    return ResultStatus.kNullReference;

                Curve mdlCurve = curveElement.GeometryCurve;

                curve =  mdlCurve;

                if (mdlCurve == null)
                    return ResultStatus.kNullReference;
            }

            if (element.GetType().IsSubclassOf(typeof(DetailCurve)))
            {
                DetailCurve detailCurveElem = element as DetailCurve;

                if (detailCurveElem == null)
                    return ResultStatus.kNullReference;

                Curve detailCurve = detailCurveElem.GeometryCurve;

                curve = detailCurve;

                if (detailCurve == null)
                    return ResultStatus.kNullReference;
            }

            if (element.GetType() == typeof(Wall))
            {
                Wall wall = element as Wall;

                if (wall == null)
                    return ResultStatus.kNullReference;

                LocationCurve wallLocation = wall.Location as LocationCurve;

                if (wallLocation == null)
                    return ResultStatus.kNullReference;

                Curve locationCurve = wallLocation.Curve;

                curve = locationCurve;

                if (locationCurve == null)
                    return ResultStatus.kNullReference;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only an object whose exact type is Edge is converted. Its points at normalized
        /// parameters 0 and 1 are joined with a straight line, so a curved edge becomes its chord.
        /// Other objects return kOk with curve unchanged.
        /// </summary>
        public static ResultStatus getCurveFromGeometryObject(GeometryObject obj, ref Curve curve)
        {
            Line line = null;

            if (obj == null)
                return ResultStatus.kNullReference;

            if (obj.GetType() == typeof(Edge))
            {
                line = null;

                Edge edge = obj as Edge;

                if (edge == null)
                    return ResultStatus.kNullReference;

                RrxGeometryUtils.createNewLine(edge.Evaluate(0.0), edge.Evaluate(1.0), ref line);

                curve = line;

                if (line == null)
                    return ResultStatus.kNullReference;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the curve of every edge in every loop of the face, outer and inner alike. The
        /// curves array is not cleared first, so the caller's existing entries stay in front.
        /// </summary>
        public static ResultStatus getCurvesFromPlanarFace(PlanarFace face, CurveArray curves)
        {
            if (face == null)
                return ResultStatus.kNullReference;

            if (face.EdgeLoops == null)
                return ResultStatus.kNullReference;

            if (curves == null)
                return ResultStatus.kNullReference;

            foreach (EdgeArray array in face.EdgeLoops)
            {
                if (array == null)
                    continue;

                foreach (Edge edge in array)
                {
                    if (edge == null)
                        continue;

                    curves.Append(edge.AsCurve());
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the highest level whose elevation is at or below height, or null when there are
        /// no levels or height is below the lowest one.
        /// </summary>
        public static Level getLevelAtHeight(double height)
        {
            Level level;

            using (RrxElementIdArray levelIds = new RrxElementIdArray())
            {
                RrxElementIdArray ids = levelIds;
                List<Level> levels = new List<Level>();
                RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Levels, true, false, ids);
                foreach (Element element in ids)
                {
                    int index = 0;

                    level = element as Level;
                    if (level == null)
                        continue;

                    int count = levels.Count;

                    // Insertion sort by elevation: index counts the levels already stored that
                    // this one is strictly higher than. Inserting there keeps the list ascending,
                    // and a level equal to an existing one goes in front of it.
                    for (int i = 0; i < count; i++)
                    {
                        if (compare(level.ProjectElevation, levels[i].ProjectElevation) == CompareStatus.kBigger)
                            index++;
                    }

                    levels.Insert(index, level);
                }

                if (levels.Count == 0)
                    return null;

                level = levels[0];
                Level maxLevel = level;

                if (isSmaller(height, level.ProjectElevation))
                {
                    return null;
                }

                int countLevels = levels.Count;

                // Walks up the sorted levels and stops at the first one above height. For levels
                // at 0, 10 and 20, a height of 15 returns the level at 10, and a height of 25 runs
                // through the loop and returns the level at 20.
                for (int index = 1; index < countLevels; index++)
                {
                    level = levels[index];

                    if (level == null)
                        continue;

                    if (isSmaller(height, level.ProjectElevation))
                        return maxLevel;

                    maxLevel = level;
                }

                return level;
            }
        }

        /// <summary>
        /// Searches by name through the caller's index itself, so on kOk it holds the matching
        /// position. On kNotFound it equals the array size and is not a valid index. CompareTo is a
        /// culture-sensitive comparison.
        /// </summary>
        public unsafe static ResultStatus getElementFromArrayByName(ElementArray elements, string name, int* index)
        {
            if (elements == null)
                return ResultStatus.kNullReference;

            if (name == null)
                return ResultStatus.kNullReference;

            int size = elements.Size;

            *index = 0;

            for (; *index < size; (*index)++)
            {
                if (elements[*index] == null)
                    continue;

                if (elements[*index].Name.CompareTo(name) == 0)
                    return ResultStatus.kOk;
            }

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Goes two folder levels up from getRevitExtendedApplicationPath() and adds an Export
        /// folder with a trailing backslash.
        /// </summary>
        public static string getExportPath()
        {
            DirectoryInfo di = Directory.GetParent(getRevitExtendedApplicationPath());
            di = di.Parent;

            return di.FullName + @"\Export\";
        }

        /// <summary>
        /// Uses the same two levels up as getExportPath but adds a Temp folder instead.
        /// </summary>
        public static string getTempPath()
        {
            DirectoryInfo di = Directory.GetParent(getRevitExtendedApplicationPath());
            di = di.Parent;

            return di.FullName + @"\Temp\";
        }

        /// <summary>
        /// Joins the compressed unique ids of non-null elements with ';', the format that
        /// convertStringToElementArray reads back. str must not be null on entry even though it is
        /// replaced.
        /// </summary>
        public static ResultStatus convertElementArrayToString(ElementArray elements, ref string str)
        {
            if (elements == null)
                return ResultStatus.kNullReference;

            if (str == null)
                return ResultStatus.kNullReference;

            ResultStatus status = ResultStatus.kOk;

            bool first = true;
            str = string.Empty;

            foreach (Element elem in elements)
            {
                if (elem == null)
                    continue;

                if (!first)
                    str += ';';

                str += compressUniqueId(elem.UniqueId);

                first = false;
            }

            return status;
        }

        /// <summary>
        /// Splits on ';', expands each part with decompressUniqueId and looks it up in the current
        /// document. Ids that do not resolve are skipped, so the array can end up shorter than the
        /// number of parts.
        /// </summary>
        public static ResultStatus convertStringToElementArray(string str, ElementArray elements)
        {
            if (str == null)
                return ResultStatus.kNullReference;

            if (elements == null)
                return ResultStatus.kNullReference;

            elements.Clear();

            int count = str.Length;

            int index = 0;
            // Each part runs from intIndex to the next ';' or the end of the string, and the next
            // part starts just past that separator. For "a;b" the parts are "a" (0 to 1) and "b"
            // (2 to 3).
            for (int intIndex = 0; intIndex < count; intIndex = index + 1)
            {
                int number = str.IndexOf(';', intIndex);
                if (number == -1)
                    number = count;
                index = number;

                string id = decompressUniqueId(str.Substring(intIndex, index - intIndex));

                Element elem = RrxContext.currentContext().document().GetElement(id);
                if (elem != null)
                    elements.Append(elem);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the integers separated by ", ". For example, [1, 2, 3] becomes "1, 2, 3". An
        /// empty list gives an empty string.
        /// </summary>
        public static ResultStatus convertIntListToString(List<int> elements, ref string str)
        {
            if (elements == null)
                return ResultStatus.kNullReference;

            if (str == null)
                return ResultStatus.kNullReference;


            bool first = true;
            str = string.Empty;

            foreach (int elem in elements)
            {
                if (!first)
                    str += ", ";

                str += System.Convert.ToString(elem);

                first = false;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the format written by convertIntListToString. Each number ends at the next comma,
        /// and the step of 2 skips both the comma and the space after it. For example, "1, 22"
        /// gives "1" from 0 to 1 and then "22" from 3 to 5. Text that is not a number makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public static ResultStatus convertStringToIntList(string str, List<int> elements)
        {
            if (str == null)
                return ResultStatus.kNullReference;

            if (elements == null)
                return ResultStatus.kNullReference;

            elements.Clear();

            int count = str.Length;

            int index = 0;
            for (int intIndex = 0; intIndex < count; intIndex = index + 2)
            {
                int number = str.IndexOf(',', intIndex);
                if (number == -1)
                    number = count;

                index = number;

                int id = System.Convert.ToInt32(str.Substring(intIndex, index - intIndex));

                elements.Add(id);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds to views every element of objectType in the current document that can be printed,
        /// creating the set when null is passed. Views already in the set are kept.
        /// </summary>
        public static ResultStatus getFilteredViews(Type objectType, ref ViewSet views)
        {
            if (views == null)
                views = RrxContext.currentContext().application().Create.NewViewSet();

            FilteredElementCollector coll = new FilteredElementCollector(RrxContext.currentContext().document()).OfClass(objectType);

            FilteredElementIterator iter = coll.GetElementIterator();

            if (iter == null)
                return ResultStatus.kNotFound;

            iter.Reset();
            while (iter.MoveNext())
            {
                View view = iter.Current as View;
                if (view.CanBePrinted)
                    views.Insert(view);
            }

            return ResultStatus.kOk;
        }
    }
}
