/*
 * Static helpers for Revit add-in code, grouped by task. They colour elements in a view through
 * graphic overrides and convert between integer lists and text, and Revit edges and curves. They
 * also keep element arrays free of duplicate ids, find or load families, and give a total order
 * for elements, documents, curves and points. That order lets getBoundarySegmentElement find a
 * room boundary segment by its curve. Many helpers take their document or view from
 * DrxContext.currentContext(), so that context must be set before they are called; most report the
 * outcome as a ResultStatus rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// Static helpers of the Drx family; partial, so another part can add the members its own
    /// callers use.
    /// </summary>
    public partial class DrxUtil
    {
            /// <summary>
            /// Collects the ids of the non-null elements and hands them to the
            /// List&lt;ElementId&gt; overload. That overload does the colouring and returns
            /// kInvalidInput when the view is null or no ids were collected.
            /// </summary>
            public static ResultStatus setElementsColor(ElementArray elems, Colors color, View view)
            {
                // The id list is built fresh on each call. The caller's ElementArray is only read,
                // never changed.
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
            /// Checks its input before converting, so a null view or an empty id array returns
            /// kInvalidInput without converting anything or touching the view.
            /// </summary>
            public static ResultStatus setElementsColor(DrxElementIdArray ids, Colors color, View view)
            {
                if (view == null || ids == null || ids.Count == 0)
                    return ResultStatus.kInvalidInput;
    
                List<ElementId> list = new List<ElementId>();
                // convertToElementIdList fills the list passed in. The list overload then applies
                // the same override to each id.
                ids.convertToElementIdList(list);
    
                return setElementsColor(list, color, view);
            }
    
            /// <summary>
            /// Uses the view of the current context. The list overload's status is discarded, so
            /// this returns kOk even when nothing was coloured, for example when the array held
            /// only nulls.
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
    
                setElementsColor(ids, color, DrxContext.currentContext().view());
    
                return ResultStatus.kOk;
            }
    
            /// <summary>
            /// Drops the Z coordinate: XYZ(3, 4, 5) becomes UV(3, 4). A null point gives null
            /// rather than throwing.
            /// </summary>
            public static UV XYZtoUV(XYZ point)
            {
                if (point == null)
                {
                    return null;
                }
    
                return new UV(point.X, point.Y);
            }
    
            /// <summary>
            /// Joins the integers with ", " as separator: [1, 2, 3] gives "1, 2, 3" and an empty
            /// list gives an empty string. convertStringToIntList reads this format back.
            /// </summary>
            public static ResultStatus convertIntListToString(List<int> elements, ref string str)
            {
                if (elements == null)
                    return ResultStatus.kNullReference;
    
                // The incoming string must be non-null even though its contents are replaced. A
                // null str returns kNullReference and str is left null.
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
            /// Parses the ", "-separated form written by convertIntListToString into elements. The
            /// list is cleared first, so an empty string leaves it empty. A piece that is not an
            /// integer makes Convert.ToInt32 throw a FormatException.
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
                // Each step starts two characters past the previous comma, which skips the ", "
                // separator. For "1, 2, 3" the pieces start at 0, 3 and 6 and read "1", "2" and
                // "3". After the last piece the start is 9, which ends the loop.
                for (int intIndex = 0; intIndex < count; intIndex = index + 2)
                {
                    int number = str.IndexOf(',', intIndex);
                    // With no further comma the piece runs to the end of the string.
                    if (number == -1)
                        number = count;
    
                    index = number;
    
                    int id = System.Convert.ToInt32(str.Substring(intIndex, index - intIndex));
    
                    elements.Add(id);
                }
    
                return ResultStatus.kOk;
            }
    
            /// <summary>
            /// Replaces the contents of curves with one curve per convertible edge. A passed-in
            /// array is cleared and reused; a null one is replaced by a new array. An edge whose
            /// conversion fails or yields null is skipped, so the result can hold fewer curves than
            /// there are edges.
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
                    // The curve variable is reused across iterations. convertEdgeToCurve
                    // overwrites it for every non-null edge and returns kNullReference for a null
                    // edge, so a stale curve from the previous edge is never appended.
                    if ((convertEdgeToCurve(edge, face, ref curve) == ResultStatus.kOk) && (curve != null))
                    {
                        curves.Append(curve);
                    }
                }
                return ResultStatus.kOk;
            }
    
            /// <summary>
            /// Builds one CurveArray per EdgeArray and appends each to curves, which is cleared or
            /// created first. Inner arrays that fail to convert are left out, so indexes need not
            /// match those of edges.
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
                    // Resetting to null makes each inner call create a new CurveArray. Otherwise
                    // the call would clear and refill the array already appended to curves.
                    array = null;
                    if ((convertEdgeArrayToCurveArray(current, face, ref array) == ResultStatus.kOk) && (array != null))
                    {
                        curves.Append(array);
                    }
                }
                return ResultStatus.kOk;
            }
    

    
            /// <summary>
            /// Appends each non-null element of elems2 whose id is not yet in elems. Duplicates are
            /// skipped silently, and the overall status is kOk whatever the per-element results
            /// were.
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
            /// An element already present is detected by id through contains, which returns
            /// kAlreadyInList. insertSorted_ElementArray uses this to keep each key's ElementArray
            /// free of repeated ids.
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
            /// Appends a clone of each non-null curve of arrFrom to arrTo without clearing arrTo
            /// first. arrTo is created before arrFrom is checked, so a null arrTo comes back as a
            /// new empty array even when the status is kNullReference.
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
            /// Appends the ids of the non-null elements to arrTo. Existing entries are kept, so
            /// calling it twice doubles the ids.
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
            /// Appends the non-null elements of arrFrom to arrTo, again without clearing arrTo or
            /// checking for repeated ids.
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
            /// Removes every entry whose id matches elem's id and drops null entries as well; the
            /// remaining order is kept. The survivors are gathered into a temporary array, elems is
            /// cleared, and they are copied back. The result is the status of that copy.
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
    
            /// <summary>
            /// Returns true only when isFamilyLoaded finds a family. The found family itself is
            /// discarded.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public static bool isFamilyLoaded(string familyName)
            {
                Family family = null;
                return (isFamilyLoaded(familyName, ref family) == ResultStatus.kOk);
            }
    
            /// <summary>
            /// If the family is already loaded it is returned with kOk and nothing is loaded.
            /// Otherwise the file path is the "Roombook Library" library path + libraryPath +
            /// fileName, joined with no separators added. For "base\" + "sub\" + "name.rfa" the
            /// file is "base\sub\name.rfa", so the parts must carry their own separators.
            /// </summary>
            public static ResultStatus loadFamily(string libraryPath, string fileName, ref Family family)
            {
                // The library paths are read from the application before any argument is checked,
                // so this needs a current context even for a call that then returns
                // kNullReference.
                IDictionary<string, string> libraryPaths = DrxContext.currentContext().application().GetLibraryPaths();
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
                // Without a "Roombook Library" entry the family cannot be located, and
                // kIgnoreElement is returned rather than an error status.
                if (!libraryPaths.ContainsKey("Roombook Library"))
                {
                    return ResultStatus.kIgnoreElement;
                }
                string str = libraryPaths["Roombook Library"];
                return loadFamily(str += libraryPath + fileName, ref family);
            }
    
            /// <summary>
            /// Wraps the library-path overload and returns true only for kOk, which includes the
            /// case where the family was already loaded.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public static bool loadFamily(string libraryPath, string fileName)
            {
                Family family = null;
                return (loadFamily(libraryPath, fileName, ref family) == ResultStatus.kOk);
            }
    
            /// <summary>
            /// Wraps the full-path overload. A missing file or a failed load both give false.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public static bool loadFamily(string fileName)
            {
                Family family = null;
                return (loadFamily(fileName, ref family) == ResultStatus.kOk);
            }
    
            /// <summary>
            /// Fills types with the annotation symbol types whose family name equals familyName
            /// exactly, using ordinal string equality. types is cleared first. kIgnoreElement means
            /// there is no application or document, or no type matched.
            /// </summary>
            public static ResultStatus getFamilyAnnotationTypes(string familyName, ElementArray types)
            {
                if (familyName == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (types == null)
                {
                    return ResultStatus.kNullReference;
                }
                if ((DrxContext.currentContext().application() == null) || (DrxContext.currentContext().document() == null))
                {
                    return ResultStatus.kIgnoreElement;
                }
                types.Clear();
                FilteredElementCollector collector = new FilteredElementCollector(DrxContext.currentContext().document());
                if (collector == null)
                {
                    return ResultStatus.kNullReference;
                }
                // Collects all FamilySymbol elements of the document. The loop then keeps only
                // those that cast to AnnotationSymbolType.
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
                    AnnotationSymbolType element = DrxElementId.getElement(current) as AnnotationSymbolType;
                    if ((element == null) || (element.Family == null))
                    {
                        continue;
                    }
                    if (familyName == element.Family.Name)
                    {
                        types.Append(element);
                    }
                }
                if (types.Size != 0)
                {
                    return ResultStatus.kOk;
                }
                return ResultStatus.kIgnoreElement;
            }
    
            public static void dbgMessage(string str)
            {
            }
    
            /// <summary>
            /// Adds point unless an existing point lies closer than tol, so the check is a linear
            /// scan. The test is strict: with tol 0.01 a point 0.005 away is skipped, but one
            /// exactly 0.01 away is added.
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
            /// Same as getLevel with bCheckHost false, so only the element's own LevelId is used.
            /// </summary>
            public static ResultStatus getLevel(Element elem, ref Level level)
            {
                return getLevel(elem, false, ref level);
            }
    
    		/// <summary>
    		/// Makes the button's image transparent in the colour of the given pixel (the floor area
    		/// dialog calls it).
    		/// </summary>
    		public static ResultStatus makeTransparentBitmapButton(System.Windows.Forms.Button button, int usePixelColorFromX, int usePixelColorFromY)
    		{
    			// The transparent colour is taken from the pixel at the given coordinates, which
    			// must lie inside the bitmap for GetPixel. A null button, or an image that is not
    			// a Bitmap, returns kInvalidInput.
    			if (button == null)
    				return ResultStatus.kInvalidInput;
    			System.Drawing.Bitmap bitmap = button.Image as System.Drawing.Bitmap;
    			if (bitmap == null)
    				return ResultStatus.kInvalidInput;
    			bitmap.MakeTransparent(bitmap.GetPixel(usePixelColorFromX, usePixelColorFromY));
    			// The bitmap is assigned back to the button so that the button picks up the
    			// changed image.
    			button.Image = bitmap;
    			return ResultStatus.kOk;
    		}

    		public static Assembly getCommonAssembly()
    		{
    			// Returns the assembly that holds this code, not the assembly of the caller.
    			return Assembly.GetExecutingAssembly();
    		}
    
    		/// <summary>
    		/// Cuts at the last dot: "a.b.rfa" gives "a.b", a name with no dot comes back
    		/// unchanged, and null gives null. Directory separators are not considered, so
    		/// isFamilyLoaded strips the directory with Path.GetFileName first.
    		/// </summary>
    		public static string getFileNameWithoutExtension(string fileName)
    		{
    			if (fileName == null)
    			{
    				return null;
    			}
    
    			int dotIndex = fileName.LastIndexOf('.');
    			if (dotIndex < 0)
    			{
    				return fileName;
    			}
    
    			return fileName.Substring(0, dotIndex);
    		}
    
    		/// <summary>
    		/// Returns the element's type, or null when the element is null, has no type id, or its
    		/// type id is not positive. InvalidElementId has a negative value, so it ends here too.
    		/// </summary>
    		public static ElementType getElementType(Element elem)
    		{
    			Element element = null;
    			ElementType elementType = null;
    
    			if (elem == null)
    				return elementType;
    
    			ElementId typeId = elem.GetTypeId();
    			if (typeId == null)
    				return elementType;
    
    			// The lookup is skipped for ids not above zero, so GetElement is never called with
    			// them.
    			if (typeId.IntegerValue <= 0)
    				return elementType;
    
    
    			element = elem.Document.GetElement(typeId) as ElementType;
    
    			return element as ElementType;
    		}
    
    		/// <summary>
    		/// Returns false for anything that is not a Wall, and for a wall carrying any of the
    		/// five built-in parameter ids tested below. Every other wall gives true.
    		/// </summary>
    		[return: MarshalAs(UnmanagedType.U1)]
    		public static bool isWallReplacementOfDemolishedFilling(Element elem)
    		{
    			Wall wall = elem as Wall;
    
    			if (wall == null)
    				return false;
    
    
    			bool bFound1 = false;
    			bool bFound2 = false;
    			bool bFound3 = false;
    			bool bFound4 = false;
    			bool bFound5 = false;
    
    
    			if (wall.Parameters == null)
    				return false;
    
    			ParameterSetIterator iterator = wall.Parameters.ForwardIterator();
    
    			if (iterator == null)
    				return false;
    
    			// The iterator is reset before the first MoveNext so that the walk starts at the
    			// first parameter.
    			iterator.Reset();
    
    			while (iterator.MoveNext())
    			{
    				Parameter parameter = iterator.Current as Parameter;
    
    				if (parameter == null || parameter.Definition == null)
    					continue;
    
    				Autodesk.Revit.DB.InternalDefinition internalDefinition = parameter.Definition as Autodesk.Revit.DB.InternalDefinition;
    				// Only internal definitions carry a BuiltInParameter. Shared and project
    				// parameters have other definition types and are skipped.
    				if (internalDefinition != null)
    				{
    					if ((int)internalDefinition.BuiltInParameter == -1001107)
    					{
    						bFound1 = true;
    					}
    
    					if ((int)internalDefinition.BuiltInParameter == -1001108)
    					{
    						bFound2 = true;
    					}
    	
    					if ((int)internalDefinition.BuiltInParameter == -1001103)
    					{
    						bFound3 = true;
    					}
    	
    					if ((int)internalDefinition.BuiltInParameter == -1001109)
    					{
    						bFound4 = true;
    					}
    	
    					if ((int)internalDefinition.BuiltInParameter == -1001007)
    					{
    						bFound5 = true;
    					}
    				}
    			}
    
    
    			// One matching parameter is enough to return false. Because all parameters are
    			// scanned first, the order in which they appear does not matter.
    			if (bFound1 == true || bFound2 == true || bFound3 == true || bFound4 == true || bFound5 == true)
    			{
    				return false;
    			}
    
    			return true;
    		}
    
            /// <summary>
            /// If the segment's ElementId names an element, that element is returned with kOk.
            /// Otherwise the segment is located in boundary by comparing curves, and the nearest
            /// Wall segments are searched forward and then backward around the loop. segmentElement
            /// is set to null at the start of that search, so read it together with the status.
            /// </summary>
            public static ResultStatus getBoundarySegmentElement( BoundarySegment segment, IList<BoundarySegment> boundary, ref Element segmentElement )
            {
                Document doc = DrxContext.currentContext().document();
                if ( null == doc )
                    return ResultStatus.kInvalidInput;
                if ( null == segment )
                    return ResultStatus.kInvalidInput;
                // segmentElement is assigned before the null test, so on every path except the
                // first two checks it starts as the looked-up element or null.
                Element element = DrxContext.currentContext().document().GetElement( segment.ElementId );
                segmentElement = element;
                if ( null == element )
                {
                    Curve segmentCurve = segment.GetCurve();
                    if ( null == segmentCurve )
                        return ResultStatus.kInvalidInput;
                    if ( null == boundary )
                        return ResultStatus.kInvalidInput;
                    if ( false == segmentCurve.IsBound )
                        return ResultStatus.kNotFound;
                    // segmentDir runs from the start to the end of the segment. Each candidate
                    // wall's tangent angle is measured against it.
                    XYZ segmentDir = ( segmentCurve.GetEndPoint( 1 ) - segmentCurve.GetEndPoint( 0 ) );
                    BoundarySegment segmentOnBoundary = null;
                    int i = 0;
                    int count = boundary.Count;
                    for ( ; i < count; i++ )
                    {
                        segmentOnBoundary = boundary[i];
                        if ( null == segmentOnBoundary )
                            continue;
                        Curve curve = segmentOnBoundary.GetCurve();
                        // The segment's position i is found by curve equality, because it has no
                        // element. compare(Curve, Curve) treats reversed copies of the same curve
                        // as equal.
                        if ( CompareStatus.kEquals == compare( curve, segmentCurve ) )
                            break;
                    }
                    // When the loop ends with i == count, no curve matched, and the result is
                    // kNotFound.
                    if ( ( null == segmentOnBoundary ) || ( i == count ) )
                        return ResultStatus.kNotFound;
                    int nOffset = 0;
                    // dir is 1 for the forward pass. The loop condition then makes it -1 for the
                    // backward pass and -3 to stop, so there are exactly two passes.
                    int dir = 1;
                    do
                    {
                        int segIndex = dir + i;
                        // The index wraps around the closed boundary. With count 4 and i 3, the
                        // forward pass starts at 0 and the backward pass at 2.
                        if ( segIndex == count )
                            segIndex = 0;
                        else if ( segIndex == -1 )
                            segIndex = count - 1;
                        int curOffset = 0;
                        // With a one-segment boundary the first neighbour is i itself, and the
                        // pass is skipped.
                        if ( segIndex != i )
                        {
                            Element curElement = null;
                            Transform curDerivatives = null;
                            do
                            {
                                segmentOnBoundary = boundary[segIndex];
                                curElement = doc.GetElement( segmentOnBoundary.ElementId );
                                // Only elements whose runtime type is exactly Wall qualify,
                                // because GetType is compared and not tested with is. The wall's
                                // curve must also be bound.
                                if ( ( null != segmentOnBoundary ) && ( null != curElement ) && ( typeof( Wall ) == curElement.GetType() ) )
                                {
                                    Curve curCurve = segmentOnBoundary.GetCurve();
                                    if ( ( null != curCurve ) && ( true == curCurve.IsBound ) )
                                    {
                                        // The derivatives are taken at the start of the curve
                                        // (normalized parameter 0). Their BasisX is the tangent
                                        // compared below.
                                        curDerivatives = curCurve.ComputeDerivatives( 0.0, true );
                                        if ( null != curDerivatives )
                                            break;
                                    }
                                }
                                segIndex += dir;
                                if ( segIndex == count )
                                    segIndex = 0;
                                else if ( segIndex == -1 )
                                    segIndex = count - 1;
                                // curOffset counts how many segments were passed before the wall
                                // was found, so a wall right next to i has offset 0.
                                curOffset++;
                            } while ( segIndex != i );
    
                            if ( null != curDerivatives )
                            {
                                XYZ curDir = curDerivatives.BasisX;
                                // The plane normal is -Z on the forward pass and +Z on the
                                // backward pass. This makes one angle test serve both directions.
                                double angle = segmentDir.AngleOnPlaneTo( curDir, ( double ) ( -dir ) * ( XYZ.BasisZ ) );
                                if ( -1 == ( int ) DrxUtilDb.compare( angle, Math.PI ) )
                                {
                                    // The backward pass picks the closer qualifying wall. A forward
                                    // hit wins ties, because it is replaced only when its offset is
                                    // strictly larger. The result is reported as DrxInvalidParameter.
                                    if ( dir != 1 )
                                    {
                                        if ( ( null == segmentElement ) || ( nOffset > curOffset ) )
                                            segmentElement = curElement;
    
                                        return ResultStatus.kInvalidInput;
                                    }
                                    // A forward hit is only recorded. The search then continues
                                    // backward, and if the backward pass finds no wall, kNotFound
                                    // is returned with segmentElement still holding the forward
                                    // wall.
                                    segmentElement = curElement;
                                    nOffset = curOffset;
                                }
                            }
                        }
                    } while ( ( dir -= 2 ) > ( -2 ) );
    
                    // Reached when the backward pass finds no qualifying wall, whatever the
                    // forward pass found.
                    return ResultStatus.kNotFound;
                }
                return ResultStatus.kOk;
            }
    
            /// <summary>
            /// A beam is a family instance in the structural framing category, or in the second
            /// listed category id, whose StructuralType is Beam.
            /// </summary>
            public static bool isElementBeam( Element elem )
            {
                if ( null == elem )
                    return false;
                if ( null == elem.Category )
                    return false;
    
                // Both category ids pass, so any other category is rejected before the
                // FamilyInstance cast.
                if ( ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_StructuralFraming ) &&
                     ( elem.Category.Id.IntegerValue != -2001327 ) )
                    return false;
    
                FamilyInstance instance = elem as FamilyInstance;
                if ( null == instance )
                    return false;
    
                return ( ( StructuralType.Beam == instance.StructuralType ) );
            }
    
            /// <summary>
            /// Same test as isElementBeam, except that the StructuralType must be Brace.
            /// </summary>
            public static bool isElementBrace( Element elem )
            {
                if ( null == elem )
                    return false;
                if ( null == elem.Category )
                    return false;
    
                if ( ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_StructuralFraming ) &&
                     ( elem.Category.Id.IntegerValue != -2001327 ) )
                    return false;
    
                FamilyInstance instance = elem as FamilyInstance;
                if ( null == instance )
                    return false;
    
                return ( ( StructuralType.Brace == instance.StructuralType ) );
            }
    

    

    
            /// <summary>
            /// Null sorts before any value and two nulls are equal. Otherwise the integer values of
            /// the element ids decide.
            /// </summary>
            public static CompareStatus compare(DrxParametersData x, DrxParametersData y)
            {
                if (x == null)
                    return y == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
                else if (y == null)
                    return CompareStatus.kBigger;
    
               return DrxUtilDb.compare(x.ElementId.IntegerValue, y.ElementId.IntegerValue);
            }
    
            /// <summary>
            /// An int or ElementId in y is compared with x's id. Any other y is treated as an
            /// Element through as, so a non-Element y becomes null and sorts below a non-null x.
            /// </summary>
            public static CompareStatus compare(Element x, object y)
            {
                if (y != null)
                {
                    if (y.GetType() == typeof(int))
                        return DrxUtilDb.compare(x.Id.IntegerValue, (int)y);
                    else if (y.GetType() == typeof(ElementId))
                        return DrxUtilDb.compare(x.Id.IntegerValue, (y as ElementId).IntegerValue);
                }
    
                return compare(x, y as Element); 
            }
    
            /// <summary>
            /// Null ordering matches the other compare overloads: null sorts first and two nulls
            /// are equal.
            /// </summary>
            public static CompareStatus compare(Document x, Document y)
            {
                if (x == null)
                    return y == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
                else if (y == null)
                    return CompareStatus.kBigger;
    
                else
                {
                    // The document comparison is delegated to DrxDocumentId. Its CompareTo result is
                    // cast to CompareStatus, and the wrapper is disposed once the comparison returns.
                    using (var context = new DrxDocumentId(x))
                    {
                        return (CompareStatus)context.CompareTo(y);
    					}
                }
            }
    
            /// <summary>
            /// Elements are ordered by the integer value of their ids, with nulls first. contains
            /// and addUnique test id equality instead.
            /// </summary>
            public static CompareStatus compare(Element x, Element y)
            {
                if (x == null)
                    return y == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
                else if (y == null)
                    return CompareStatus.kBigger;
    
               return DrxUtilDb.compare(x.Id.IntegerValue, y.Id.IntegerValue);
            }
    
            /// <summary>
            /// Orders curves by length, then by their lower endpoint, then by their higher one,
            /// then by runtime type. Arcs are further ordered by radius, centre and midpoint. Any
            /// type other than Line or Arc gives kInvalid once everything else is equal.
            /// </summary>
            public static CompareStatus compare(Curve c1, Curve c2)
            {
                if (c1 == null)
                    return c2 == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
                else if (c2 == null)
                    return CompareStatus.kBigger;
    
                CompareStatus diff;
                //compare curve length
                if ((diff = DrxUtilDb.compare(c1.Length, c2.Length)) != CompareStatus.kEquals)
                    return diff;
    
    
                int startPoint1 = 0, endPoint1 = 1, startPoint2 = 0, endPoint2 = 1;
                // Each curve's endpoints are put in XYZ order first. So the segment from (0,0,0)
                // to (1,0,0) and the same segment reversed compare their start points as (0,0,0)
                // and (0,0,0), and come out equal.
                if (compare(c1.GetEndPoint(0), c1.GetEndPoint(1)) == CompareStatus.kBigger)
                {
                    startPoint1 = 1;
                    endPoint1 = 0;
                }
    
                if (compare(c2.GetEndPoint(0), c2.GetEndPoint(1)) == CompareStatus.kBigger)
                {
                    startPoint2 = 1;
                    endPoint2 = 0;
                }
              
                //compare start points
                if ((diff = compare(c1.GetEndPoint(startPoint1), c2.GetEndPoint(startPoint2))) != CompareStatus.kEquals)
                    return diff;
    
                //compare end points
                if ((diff = compare(c1.GetEndPoint(endPoint1), c2.GetEndPoint(endPoint2))) != CompareStatus.kEquals)
                    return diff;
    
                int retVal;
                //compare runtime type
                if ((retVal = (c1.GetType().GUID.CompareTo(c2.GetType().GUID))) != 0)
                    return (CompareStatus)retVal;
    
                // Two lines with equal length and endpoints are equal, with no further checks.
                if (c1.GetType() == typeof(Line))
                    return CompareStatus.kEquals;
                else if (c1.GetType() == typeof(Arc))
                {
                    //compare arc radius
                    Arc arc1 = c1 as Arc;
                    Arc arc2 = c2 as Arc;
                    if (arc1 == null)
                        return arc2 == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
                    else if (arc2 == null)
                        return CompareStatus.kBigger;
    
                    if ((diff = DrxUtilDb.compare(arc1.Radius, arc2.Radius)) != CompareStatus.kEquals)
                        return diff;
    
                    //compare arc origin
                    if ((diff = compare(arc1.Center, arc2.Center)) != CompareStatus.kEquals)
                        return diff;
                    //compare midpoint
                    return compare(arc1.Evaluate(0.5, true), arc2.Evaluate(0.5, true));
                }
                else
                    return CompareStatus.kInvalid;
               
            }
    
            /// <summary>
            /// Compares U and then V through DrxUtilDb.compare. The first coordinate that differs
            /// decides, so for (1, 5) against (1, 3) the V values decide.
            /// </summary>
            public static CompareStatus compare(UV p1, UV p2)
            {
                CompareStatus diff;
                for (int i = 0; i<2; ++i)
                {
                    if ((diff = DrxUtilDb.compare(p1[i], p2[i])) != CompareStatus.kEquals)
                        return diff;
                }
                return CompareStatus.kEquals;
            }
    
            /// <summary>
            /// Compares X, then Y, then Z. This is the order that compare(Curve, Curve) and
            /// contains(List&lt;XYZ&gt;, XYZ) rely on.
            /// </summary>
            public static CompareStatus compare(XYZ p1, XYZ p2)
            {
                CompareStatus diff;
                for (int i = 0; i < 3; ++i)
                {
                    if ((diff = DrxUtilDb.compare(p1[i], p2[i])) != CompareStatus.kEquals)
                        return diff;
                }
                return CompareStatus.kEquals;
            }

        /// <summary>
        /// With a face the curve comes from AsCurveFollowingFace, oriented along that face. Without
        /// one it comes from the edge's own AsCurve.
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
        /// Returns the index of the first point that compares equal to point, or -1 when the list
        /// or the point is null, or no point matches.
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
                        if (compare(pointList[index], point) == CompareStatus.kEquals)
                        {
                            return index;
                        }
                    }
                    return -1;
                }
        
        /// <summary>
        /// Matches by id rather than by object identity, so two Element objects for the same id
        /// count as the same element. Returns the first such index or -1.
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
        /// One OverrideGraphicSettings, with projection line and surface foreground pattern colours
        /// from DrxColor.getColor, is set as the override of each non-null id in the view. Changing
        /// the view this way needs an open Revit transaction.
        /// </summary>
        static public ResultStatus setElementsColor(List<ElementId> ids, Colors color, View view)
        		{
        			// A null view, a null list or an empty list returns kInvalidInput, and no
        			// override is set.
        			if (view != null && ids != null && ids.Count >= 1)
        			{
        				OverrideGraphicSettings graphicSetting = new OverrideGraphicSettings();
        				{
        					graphicSetting.SetProjectionLineColor(DrxColor.getColor(color));
        					graphicSetting.SetSurfaceForegroundPatternColor(DrxColor.getColor(color));
        
        					foreach (ElementId id in ids)
        					{
        						if (id == null)
        							continue;
        
        						view.SetElementOverrides(id, graphicSetting);
        					}
        
        					return ResultStatus.kOk;
        				}
        			}
        
        			return ResultStatus.kInvalidInput;
        		}

        /// <summary>
        /// Finds a loaded family by name, with or without its file extension.
        /// </summary>
        public static ResultStatus isFamilyLoaded(string familyName, ref Family family)
        {
            // family is reset first, so it is null on every status except kOk.
            family = null;
            Document document = DrxContext.currentContext() != null ? DrxContext.currentContext().document() : null;
            if (familyName == null || document == null)
                return ResultStatus.kInvalidInput;
            // Directory and extension are stripped, so both "dir\Door.rfa" and "Door" find a
            // family named "Door". The raw argument is also tried as it stands.
            string name = getFileNameWithoutExtension(Path.GetFileName(familyName));
            foreach (Family candidate in new FilteredElementCollector(document).OfClass(typeof(Family)))
            {
                // The first family whose name matches is returned, so the collector's order
                // decides between families with the same name.
                if (candidate.Name == name || candidate.Name == familyName)
                {
                    family = candidate;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kFamilyNotFound;
        }

        /// <summary>
        /// Loads the family file into the current document.
        /// </summary>
        public static ResultStatus loadFamily(string fileName, ref Family family)
        {
            // Loads from the full path and returns kFileNotFound when the file does not exist.
            // Unlike the library-path overload, it does not first check whether the family is
            // already loaded.
            family = null;
            Document document = DrxContext.currentContext() != null ? DrxContext.currentContext().document() : null;
            if (fileName == null || document == null)
                return ResultStatus.kInvalidInput;
            if (!File.Exists(fileName))
                return ResultStatus.kFileNotFound;
            // A false return from Document.LoadFamily becomes kFail. Like other document changes,
            // loading needs an open Revit transaction.
            return document.LoadFamily(fileName, out family) ? ResultStatus.kOk : ResultStatus.kFail;
        }

        /// <summary>
        /// The element's level; with bCheckHost an element without a level of its own takes its
        /// host's level, or a view's element (a group or floor area tag) the level of the plan it
        /// stands in.
        /// </summary>
        public static ResultStatus getLevel(Element elem, bool bCheckHost, ref Level level)
        {
            // The level is looked up in order: the element's own LevelId, then the host's level,
            // then the GenLevel of the view that owns the element. The last two are tried only
            // when bCheckHost is true, and the first non-null result wins.
            level = null;
            if (elem == null || elem.Document == null)
                return ResultStatus.kInvalidInput;
            level = elem.Document.GetElement(elem.LevelId) as Level;
            if (level == null && bCheckHost && elem is FamilyInstance instance && instance.Host != null)
                level = elem.Document.GetElement(instance.Host.LevelId) as Level;
            if (level == null && bCheckHost && elem.OwnerViewId != null)
                level = (elem.Document.GetElement(elem.OwnerViewId) as View)?.GenLevel;
            return (level != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

            /// <summary>
            /// Packs a 45-character string of hex digits and dashes into 20 bytes, two hex digits
            /// per byte. Any other length returns null.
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
                    if (0 == ((char) id[index]).CompareTo('-'))
                    {
                        // At a dash, index drops by one and then rises by two, so the next pair
                        // starts right after the dash. Five dashes and 40 hex digits make up the
                        // 45 characters.
                        index--;
                    }
                    else
                    {
                        byte highNibble = Convert.ToByte(id[index].ToString(), 0x10);
                        byte lowNibble = Convert.ToByte(id[index + 1].ToString(), 0x10);
                        // High digit times 16 plus low digit: "a7" gives 10 * 16 + 7 = 167.
                        buffer[byteIndex] = (byte) ((highNibble * 0x10) + lowNibble);
                        byteIndex++;
                    }
                    index += 2;
                }
                return buffer;
            }
    
            /// <summary>
            /// Reverses compressUniqueIdToBytes. It writes two lower-case hex digits per byte and
            /// inserts a dash before bytes 4, 6, 8, 10 and 16, giving 45 characters. Null or any
            /// length other than 20 gives an empty string.
            /// </summary>
            public static string decompressUniqueIdFromBytes(byte[] id)
            {
                string uniqueId = string.Empty;
                if (id == null)
                {
                    return uniqueId;
                }
                if (id.Length != 0x14)
                {
                    return uniqueId;
                }
                int index = 0;
                do
                {
                    if (((((4 == index) || (6 == index)) || (8 == index)) || (10 == index)) || (0x10 == index))
                    {
                        uniqueId = uniqueId + "-";
                    }
                    byte value = id[index];
                    byte highNibble = (byte) (value >> 4);
                    // Shifting left within a byte discards the high nibble, and the shift back
                    // leaves only the low nibble: 0xA7 gives high a and low 7, written "a7".
                    value = (byte) (value << 4);
                    byte lowNibble = (byte) (value >> 4);
                    uniqueId = uniqueId + Convert.ToString(highNibble, 0x10) + Convert.ToString(lowNibble, 0x10);
                    index++;
                }
                while (index < 20);
                return uniqueId;
            }

        /// <summary>
        /// Only a wall in the Walls category whose WallType is of the Curtain kind is passed on.
        /// The cache manager then decides whether it is embedded, and the host it reports is
        /// discarded.
        /// </summary>
        public static bool isElementEmbededCurtainWall( Element elem )
            {
                if ( null == elem )
                    return false;
                if ( null == elem.Category )
                    return false;
    
                if ( elem.Category.Id.IntegerValue != ( int ) BuiltInCategory.OST_Walls )
                    return false;
    
                WallType type = DrxElementId.getElement( elem.GetTypeId() ) as WallType;
                if ( ( null != type ) && ( type.Kind == WallKind.Curtain ) )
                {
                    Element hostElem = null;
                    if ( ResultStatus.kOk == DrxCacheManager.instance().isEmbeddedCurtainWall( elem, ref hostElem ) )
                        return true;
                }
                return false;
            }

        /// <summary>
        /// Empties a collection handed over as object and drops the reference.
        /// </summary>
        public static void clearObject(ref object obj)
        {
            // Known collection types are emptied in place, so other holders of the same collection
            // see it empty. Any other object is only dropped.
            if (obj is IList list)
                list.Clear();
            else if (obj is CurveArray curveArray)
                curveArray.Clear();
            else if (obj is CurveArrArray curveArrArray)
                curveArrArray.Clear();
            else if (obj is ElementArray elementArray)
                elementArray.Clear();
            // The caller's reference is set to null for every input, including types that were not
            // cleared.
            obj = null;
        }

        public static void documentRegenerate(Document document)
        {
            // A null document falls back to the current context's document. If there is none, the
            // call does nothing, without reporting it.
            if (document == null)
            {
                document = DrxContext.currentContext().document();
                if (document == null)
                {
                    return;
                }
            }
            document.Regenerate();
        }

        /// <summary>
        /// Deletes the element from its document; bRegenerate regenerates the document afterwards.
        /// </summary>
        public static ResultStatus deleteElement(Element element, bool bRegenerate)
        {
            // Deletes by id through the element's own document. Document.Delete needs an open
            // Revit transaction, and regenerating afterwards is optional.
            if (element == null)
                return ResultStatus.kInvalidInput;
            Document document = element.Document;
            if (document == null)
                return ResultStatus.kNullReference;
            document.Delete(element.Id);
            if (bRegenerate)
                document.Regenerate();
            return ResultStatus.kOk;
        }

        public static bool isValidElementId(ElementId elemId)
        {
            if (elemId == null)
                return false;
            // Compare returns 0 only for the same id value, so any id other than InvalidElementId
            // counts as valid, whether or not an element exists for it.
            return elemId.Compare(ElementId.InvalidElementId) != 0;
        }

        public static bool isValidElement(Element element)
        {
            // IsValidObject is false once the element is deleted or its document is closed. This
            // check therefore catches stale references as well as null.
            return element != null && element.IsValidObject;
        }

        /// <summary>
        /// The element's parameter of that name; parameter is null when there is none.
        /// </summary>
        public static ResultStatus getParameterByName(Element element, string name, ref Parameter parameter)
        {
            // parameter is reset first, so it is null for every status other than kOk, including
            // kInvalidInput for a null element or an empty name.
            parameter = null;
            if (element == null || string.IsNullOrEmpty(name))
                return ResultStatus.kInvalidInput;
            parameter = element.LookupParameter(name);
            return (parameter != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }

        /// <summary>
        /// The view an element is shown in: the current context's view.
        /// </summary>
        public static ResultStatus getView(Element element, Modules module, ref View view)
        {
            // Returns kNotFound when the current context has no view.
            view = DrxContext.currentContext().view();
            return (view != null) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
    }
}
