using System;
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;

using Jalranix.BrxData;
using System.Windows.Forms;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;
using Jalranix.BrxUi;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows;
using Autodesk.Revit.UI;
using WinForms = System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.IO;
using System.Drawing.Drawing2D;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;


namespace Jalranix.BrxUtils
{
	using ElementRec = Tuple<BrxElementId, double[]>;
	using Location = Jalranix.BrxEnums.Location;
	using View = Autodesk.Revit.DB.View;

	public partial class BrxUtil : BrxUtilDb
	{
		////////////////////////////////////////////////////////////////////////////////
		// addSolidToProject()
		// 
		// Adds the solids to the project.
		//
		static public ResultStatus addSolidToProject(GeometryObject pGeoObj, Colors color)
		{
			CurveArrArray curveArrArray = null;
			Face f;

			ResultStatus resultStatus = ResultStatus.kOk;

			if (pGeoObj == null)
				return ResultStatus.kNullReference;

			// Type checks are exact, so only objects whose runtime type is exactly
			// GeometryElement, GeometryInstance or Solid are handled; any other geometry falls
			// through and still reports kSuccess.
			if (pGeoObj.GetType() == typeof(GeometryElement))
			{
				GeometryElement geomElem = (GeometryElement)pGeoObj;

				foreach (GeometryObject o in geomElem)
				{
					// Each child overwrites resultStatus, so the caller sees only the status of
					// the last child.
					resultStatus = addSolidToProject(o, color);
				}

				return resultStatus;
			}
			else if (pGeoObj.GetType() == typeof(GeometryInstance))
			{
				// The instance geometry has the instance transform applied, so the curves are
				// drawn where the instance stands.
				return addSolidToProject(((GeometryInstance)pGeoObj).GetInstanceGeometry(), color);
			}
			else if (pGeoObj.GetType() == typeof(Solid))
			{
				Solid solid = (Solid)pGeoObj;

				if (solid == null)
					return ResultStatus.kNullReference;

				foreach (Face f1 in solid.Faces)
				{
					f = f1;

					if (f == null)
						continue;

					// A fresh CurveArrArray per face keeps loops of different faces apart, and the
					// using block disposes it once that face has been drawn.
					using (curveArrArray = new CurveArrArray())
					{
                        resultStatus = convertEdgeArrayArrayToCurveArrayArray(f.EdgeLoops, f, true, ref curveArrArray);
						// The conversion status is overwritten here, and the Solid branch returns
						// kSuccess whatever the per-face results were.
						resultStatus = addCurvesToProject(curveArrArray, color);
					}
				}
			}

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// addCurvesToProject()
		// 
		// Adds the curves in the form of ModelCurve to the project.
		//
		static public ResultStatus addCurvesToProject(CurveArray curves, Plane plane, List<ElementId> elemIdList)
		{
			if (curves == null)
				return ResultStatus.kNullReference;

			if (elemIdList == null)
				return ResultStatus.kNullReference;

			if (plane == null)
				return ResultStatus.kNullReference;

			if (curves.Size < 1)
				return ResultStatus.kEmptyArray;

			Curve curve;
			Element elem;

			// One sketch plane is created for the whole array, so every curve is expected to lie
			// on "plane"; a curve that does not makes NewModelCurve throw and drops into the
			// fallback below.
			SketchPlane skPlane = SketchPlane.Create(BrxContext.currentContext().document(), plane);
			if (skPlane == null)
				return ResultStatus.kNullReference;

			foreach (Curve c in curves)
			{
				curve = c;

				try
				{
					elem = BrxContext.currentContext().document().Create.NewModelCurve(curve, skPlane);

					if (elem != null)
						elemIdList.Add(elem.Id);
				}
				catch (Exception e)
				{
					dbgMessage(e.ToString());

					// Fallback for lines only: build a plane through the line's start point with a
					// normal from the line direction crossed with a perpendicular of it, so the
					// line lies in that plane. Curves of any other type are skipped after the
					// message.
					try
					{
						if (curve.GetType() == typeof(Line))
						{
							// Normalize gives a unit vector; the null checks that follow only
							// guard against a missing result.
							XYZ direction = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();

							if (direction == null)
								continue;

							// Example: for a line along (1,0,0) this gives (0,1,0), and the cross
							// product gives the normal (0,0,1), a horizontal plane.
							XYZ direction2 = perpendicular(direction);

							if (direction2 == null)
								continue;

							XYZ normal = direction.CrossProduct(direction2);

							if (normal == null)
								continue;

							Plane tempPlane = Plane.CreateByNormalAndOrigin(normal, curve.GetEndPoint(0));

							if (tempPlane == null)
								continue;

							SketchPlane sketchPlane = SketchPlane.Create(BrxContext.currentContext().document(), tempPlane);

							if (sketchPlane == null)
								continue;

							elem = BrxContext.currentContext().document().Create.NewModelCurve(curve, sketchPlane);

							if (elem != null)
								elemIdList.Add(elem.Id);
						}
					}
					catch (Exception ex)
					{
						dbgMessage(ex.ToString());
					}
				}
			}

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// addCurvesToProject()
		// 
		// Adds the curves in the form of ModelCurve to the project.
		//
		static public ResultStatus addCurvesToProject(CurveArrArray curves, Colors color)
		{
			if (curves == null)
				return ResultStatus.kNullReference;

			if (curves.Size < 1)
				return ResultStatus.kEmptyArray;

			List<ElementId> elemIlIdSet = new List<ElementId>();

			foreach (CurveArray c in curves)
			{
				CurveArray curveArray = c;

				if (curveArray == null)
					continue;

				// Every curve from every loop is added to the one shared id list, so all of them
				// end up in a single group.
				ResultStatus resultStatus = addCurvesToProject(curveArray, color, BrxContext.currentContext().view(), elemIlIdSet);
			}

			// NewGroup is called even when no model curve was created and the list is empty.
			BrxContext.currentContext().document().Create.NewGroup(elemIlIdSet);

			return ResultStatus.kOk;
		}
		static public ResultStatus addCurvesToProject(CurveArrArray curves)
		{
			return addCurvesToProject(curves, Colors.kBlack);
		}

		////////////////////////////////////////////////////////////////////////////////
		// setElementColor()
		// 
		// Changes the elements color to the specified color "color".
		//
		static public ResultStatus setElementColor(Element elem, Colors color, View view)
		{
			List<ElementId> entitySet = new List<ElementId>();

			if (elem == null)
				return ResultStatus.kNullReference;

			entitySet.Add(elem.Id);
			return setElementsColor(entitySet, color, view);
		}
		static public ResultStatus setElementColor(Element elem, Colors color)
		{
			List<ElementId> entitySet = new List<ElementId>();

			if (elem == null)
				return ResultStatus.kNullReference;

			entitySet.Add(elem.Id);
			setElementsColor(entitySet, color, BrxContext.currentContext().view());

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// setElementsColor()
		// 
		// Changes the elements color to the specified color "color".
		//
		static public ResultStatus setElementsColor(ElementArray elems, Colors color, View view)
		{
			List<ElementId> ids = new List<ElementId>();
			foreach (Element e in elems)
			{
				if (e == null)
					continue;

				ids.Add(e.Id);
			}

			return setElementsColor(ids, color, view);
		}

		////////////////////////////////////////////////////////////////////////////////
		// setElementsColor()
		// 
		// Changes the elements color to the specified color "color".
		//
		static public ResultStatus setElementsColor(List<ElementId> ids, Colors color, View view)
		{
			if (view != null && ids != null && ids.Count >= 1)
			{
				using (OverrideGraphicSettings graphicSetting = new OverrideGraphicSettings())
				{
					// The same colour goes to projection lines and to the surface foreground
					// pattern, and one settings object is reused for every id.
					graphicSetting.SetProjectionLineColor(BrxColor.getColor(color));
					graphicSetting.SetSurfaceForegroundPatternColor(BrxColor.getColor(color));

					foreach (ElementId id in ids)
					{
						if (id == null)
							continue;

						view.SetElementOverrides(id, graphicSetting);
					}

					return ResultStatus.kOk;
				}
			}

			// A null view, a null list or an empty list all give kInvalidInput; nothing is
			// overridden.
			return ResultStatus.kInvalidInput;
		}
		static public ResultStatus setElementsColor(ElementArray elems, Colors color)
		{
			List<ElementId> ids = new List<ElementId>();
			foreach (Element e in elems)
			{
				if (e == null)
					continue;

				ids.Add(e.Id);
			}

			// The status of the list overload is discarded, so this overload reports kSuccess even
			// for an empty array.
			setElementsColor(ids, color, BrxContext.currentContext().view());

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// closestPoint()
		// 
		// Returns the index of the point that is the closet to the specified point in the array "intersectionResult".
		// If the array is empty, it returns kEmptyInput.
		//
		static public unsafe ResultStatus closestPoint(IntersectionResultArray intersectionResult, XYZ point, int* indexClosestPoint)
		{
			if (intersectionResult == null)
				return ResultStatus.kNullReference;

			if (point == null)
				return ResultStatus.kNullReference;

			double minimumDistance = 0;
			double distance;
            
            int count = 0;
			bool bFirst = true;
			
			if (intersectionResult.Size < 1)
				return ResultStatus.kEmptyArray;
			
			foreach (IntersectionResult element in intersectionResult)
			{
				distance = point.DistanceTo(element.XYZPoint);
				
				// The first result seeds the minimum; later results replace it only when strictly
				// closer, so on a tie the earliest index wins.
				if (bFirst)
				{
					*indexClosestPoint = count;
					minimumDistance = distance;
					bFirst = false;
				}
				else
				{
					if (compare(distance, minimumDistance) == CompareStatus.kSmaller)
					{
						*indexClosestPoint = count;
						minimumDistance = distance;
					}
				}
			
                count++;
			}
			
			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// rotate()
		// 
		// Rotates the vector "direction" by the specified radians about the axis "normal".
		//
		static public XYZ rotate(XYZ direction, double angleInRadians, XYZ normal)
		{
			if (direction == null)
				return direction;

			if (normal == null)
				return normal;

			// The rotation is about an axis through the origin, which is right for a direction
			// vector; OfVector ignores translation anyway.
			Transform transform = Transform.CreateRotationAtPoint(normal, angleInRadians, XYZ.Zero);

			if (transform == null)
				return null;

			return transform.OfVector(direction);
		}

		////////////////////////////////////////////////////////////////////////////////
		// perpendicular()
		// 
		// Returns a vector that is perpendicular to the vector "direction".
		//
		static public XYZ perpendicular(XYZ direction)
		{
			if (direction == null)
				return direction;

			// A vector along Z is rotated a quarter turn about X instead, because rotating about Z
			// would leave it unchanged. Example: (0,0,1) becomes (0,-1,0); (1,0,0) becomes (0,1,0)
			// about Z.
			if (compare(direction.X, 0) == CompareStatus.kEquals && compare(direction.Y, 0) == CompareStatus.kEquals)
				return rotate(direction, Math.PI / 2, XYZ.BasisX);
			else
				return rotate(direction, Math.PI / 2, XYZ.BasisZ);
		}

		////////////////////////////////////////////////////////////////////////////////
		// getPoint()
		// 
		// Returns the point of intersection contained in the array "intResArray".
		// If the array is empty, it returns kEmptyInput.
		//
		static public ResultStatus getPoint(IntersectionResultArray intResArray, ref XYZ point)
		{
			if (intResArray == null)
				return ResultStatus.kNullReference;

			if (intResArray.Size <= 0)
				return ResultStatus.kEmptyArray;

			point = intResArray[0].XYZPoint;

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// getClosestPoint()
		// 
		// Returns the index of the point that is the closet to the specified point in the collection "points".
		// If there are no points in the collection, it returns kEmptyCollection.
		//
		static public unsafe ResultStatus getClosestPoint(XYZ point, List<XYZ> points, int* index)
		{
			if (points == null)
				return ResultStatus.kNullReference;

			if (point == null)
				return ResultStatus.kNullReference;

			int count = points.Count;

			if (count <= 0)
				return ResultStatus.kEmptyArray;

			*index = 0;
			double minimumDistance = point.DistanceTo(points[0]);
			double distance;

			for (int i = 1; i < count; ++i)
			{
				distance = point.DistanceTo(points[i]);

				// Strict comparison: a later point at an equal distance does not replace the
				// current one, so the lowest index is kept on ties.
				if (compare(minimumDistance, distance) == CompareStatus.kBigger)
				{
					*index = i;
					minimumDistance = distance;
				}
			}

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// XYZtoUV()
		// 
		// Converts the "XYZ" object to the "UV" object, forcing the z axis to be 0.0.
		//
		static public UV XYZtoUV(XYZ point)
		{
			if (point == null)
				return null;

			// The Z value is dropped; example (3,4,7) becomes UV (3,4).
			return BrxContext.currentContext().application().Create.NewUV(point.X, point.Y);
		}

		////////////////////////////////////////////////////////////////////////////////
		// UVtoXYZ()
		// 
		// Converts the "UV" object to the "XYZ" object, forcing the z axis to be 0.0.
		//
		static public XYZ UVtoXYZ(UV point)
		{
			if (point == null)
				return null;

			return BrxContext.currentContext().application().Create.NewXYZ(point.U, point.V, 0.0);
		}

		////////////////////////////////////////////////////////////////////////////////
		// getLocation()
		// 
		// Returns the location of the vector "vector" with respect to the vector "axis".
		// If the vector is to the left of the axis, it returns "Left".
		// If the vector is to the right of the axis, it returns "Right".
		// Otherwise, it returns "External".
		//
		static public Location getLocation(XYZ vector, XYZ axis)
		{
			if (vector == null)
				return Location.kInvalid;

			if (axis == null)
				return Location.kInvalid;

			double angle;
			CompareStatus status;

			// AngleOnPlaneTo measures counterclockwise about +Z from "vector" to "axis", in the
			// range 0 to 2π. An angle of 0 or π means the two are parallel in plan, more than π
			// puts the vector to the left of the axis, and less puts it to the right. Example:
			// vector (0,1,0), axis (1,0,0) gives 3π/2, so kLeft.
			angle = vector.AngleOnPlaneTo(axis, XYZ.BasisZ);

			if (compare(angle, 0) == CompareStatus.kEquals)
				return Location.kOnAxis;

			status = compare(angle, Math.PI);

			if (status == CompareStatus.kEquals)
				return Location.kOnAxis;
			else if (status == CompareStatus.kBigger)
				return Location.kLeft;
			else
				return Location.kRight;
		}

		////////////////////////////////////////////////////////////////////////////////
		// IsArcClockwise()
		// 
		// Returns a Boolean variable indicating whether the arc is clockwise.
		//
		static public unsafe ResultStatus IsArcClockwise(XYZ center, XYZ start, XYZ end, bool* isClockWise)
		{
			if (center == null)
				return ResultStatus.kNullReference;

			if (start == null)
				return ResultStatus.kNullReference;

			if (end == null)
				return ResultStatus.kNullReference;

			// endVec runs from start to end, while startVec is the radius at the start; the sign
			// of the Z part of the cross product below decides the direction.
			XYZ endVec = end - start;
			XYZ startVec = start - center;

			XYZ star = perpendicular(startVec);
			XYZ crossVec = star.CrossProduct(endVec);

			crossVec = crossVec.Normalize();

			// A zero cross product, where the chord is parallel to the start tangent, is reported
			// as counterclockwise rather than as an error.
			if (compare(crossVec, XYZ.Zero) == CompareStatus.kEquals)
				*isClockWise = false;
			else
				*isClockWise = (compare(crossVec.Z, 0) == CompareStatus.kBigger) ? false : true;
			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// getCurveFromElement()
		// 
		// Returns the curve that is associated with the Element "element".
		// If the element is a model curve or a detail curve, the curve is its own geometry curve.
		// If the element is a wall, it returns the location curve of the wall.
		// Otherwise, the curve is left unchanged.
		//
		static public ResultStatus getCurveFromElement(Element element, ref Curve curve)
		{
			if (element == null)
				return ResultStatus.kNullReference;

			Curve c1;
			LocationCurve c2;

			// IsSubclassOf is false for the exact type itself, so only derived curve types match;
			// any element that matches no branch leaves "curve" as it was and still returns
			// kSuccess.
			if (element.GetType().IsSubclassOf(typeof(ModelCurve)))
			{
				ModelCurve modelCurve = (ModelCurve)element;

				if (modelCurve == null)
					return ResultStatus.kNullReference;

				c1 = modelCurve.GeometryCurve;

				curve = c1;

				if (c1 == null)
					return ResultStatus.kNullReference;
			}
			else if (element.GetType().IsSubclassOf(typeof(DetailCurve)))
			{
				DetailCurve detailCurve = (DetailCurve)element;

				if (detailCurve == null)
					return ResultStatus.kNullReference;

				Curve c3 = detailCurve.GeometryCurve;

				curve = c3;

				if (c3 == null)
					return ResultStatus.kNullReference;
			}
			else if (element.GetType() == typeof(Wall))
			{
				Wall wall = (Wall)element;

				if (wall == null)
					return ResultStatus.kNullReference;

				// The cast throws if the wall's location is not a LocationCurve.
				c2 = (LocationCurve)wall.Location;

				if (c2 == null)
					return ResultStatus.kNullReference;

				c1 = c2.Curve;

				curve = c1;

				if (c1 == null)
					return ResultStatus.kNullReference;
			}

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// getCurveFromGeometryObject()
		// 
		// Returns the curve that is associated with the GeometryObject "obj".
		// If the GeometryObject is an Edge, it returns a line created from the start/end points of the edge.
		//
		static public ResultStatus getCurveFromGeometryObject(GeometryObject obj, ref Curve curve)
		{
			if (obj == null)
				return ResultStatus.kNullReference;

			Line line = null;
			Edge edge;

			if (obj.GetType() == typeof(Edge))
			{
				line = null;
				edge = (Edge)obj;

				if (edge == null)
					return ResultStatus.kNullReference;

				// Evaluate takes a normalized parameter, so 0 and 1 are the edge's two end points;
				// a curved edge is replaced by its straight chord.
				BrxGeometryUtils.createNewLine(edge.Evaluate(0), edge.Evaluate(1), ref line);
				curve = line;

				if (line == null)
					return ResultStatus.kNullReference;
			}

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// getCurvesFromPlanarFace()
		// 
		// Returns the curves in the form of Autodesk.Revit.DB.Curve in the variable "curves".
		//
		static public ResultStatus getCurvesFromPlanarFace(PlanarFace face, CurveArray curves)
		{
			if (face == null)
				return ResultStatus.kNullReference;

			if (face.EdgeLoops == null)
				return ResultStatus.kNullReference;

			if (curves == null)
				return ResultStatus.kNullReference;

			foreach (EdgeArray edges in face.EdgeLoops)
			{
				if (edges == null)
					continue;

				foreach (Edge edge in edges)
				{
					if (edge == null)
						continue;

					// Loops are flattened into one array, so outer and inner boundaries are no
					// longer told apart.
					Curve curve = edge.AsCurve();

					if (curve == null)
						continue;

					curves.Append(curve);
				}
			}

			return ResultStatus.kOk;
		}

		////////////////////////////////////////////////////////////////////////////////
		// getLevelAtHeight()
		// 
		// Returns the level at the specified height of the model.
		//
		static public Level getLevelAtHeight(double height)
		{
			using (BrxElementIdArray idArray = new BrxElementIdArray())
			{
				BrxArray levelElevationArray;
				int foundIndexHigh = 0;

				levelElevationArray = BrxCacheManager.instance().getLevelElevationArray();

				if (levelElevationArray == null)
					return null;

				if (levelElevationArray.size() == 0)
					return null;

                // When the height has no exact match, the index is moved down by one so the level
                // below is used; at index 0 it stays on the lowest level, even for heights below
                // every level.
                bool ret = levelElevationArray.find(height, ref foundIndexHigh);
                if(!ret)
                    {
					if (foundIndexHigh > 0)
						foundIndexHigh--;
				}

				BrxIntDoubleId intDoubleId = levelElevationArray.getAt(foundIndexHigh) as BrxIntDoubleId;

				if (intDoubleId == null)
					return null;

				Level level = BrxElementId.getElement(intDoubleId.Id1) as Level;

				return level;
			}
		}

		////////////////////////////////////////////////////////////////////////////////
		// readLevelFromParam()
		// 
		// Returns the level of the specified parameter of the specified element
		//
		static public Level readLevelFromParam(Element elem, BuiltInParameter param_id)
		{
			Parameter para = elem.get_Parameter(param_id);

			if (para == null)
				return null;

			ElementId baseLevelElemId = para.AsElementId();

			if (baseLevelElemId == null)
				return null;

			return BrxElementId.getElement(baseLevelElemId) as Level;
		}

		////////////////////////////////////////////////////////////////////////////////
		// getStairRampMinElevation()
		// 
		// Returns the minimum elevation between the base level and second level of the specified element
		//
		static public double getStairRampMinElevation(Element stairOrRamp)
		{
			Level baseLevel = readLevelFromParam(stairOrRamp, BuiltInParameter.STAIRS_BASE_LEVEL_PARAM);

			// A missing level gives 0.0, which cannot be told apart from a real elevation of 0.
			if (baseLevel == null)
				return 0.0;

			Level secondLevel = readLevelFromParam(stairOrRamp, BuiltInParameter.STAIRS_TOP_LEVEL_PARAM);

			if (secondLevel == null)
				return 0.0;

			// The lower of the two is returned, so a run whose top level lies below its base still
			// gets the lower elevation.
			return Math.Min(baseLevel.Elevation, secondLevel.Elevation);
		}

		////////////////////////////////////////////////////////////////////////////////
		// getLevelStairOrRampElement()
		// 
		// Returns the base level of the specified Element, whether it's a Ramp, a StairsRun, or a StairsLanding
		//
		static public Level getLevelStairOrRampElement(Element rampOrStairElem)
		{
			if (rampOrStairElem == null)
				return null;

			Level level = null;

			// check first the base_constraint
			getElementLevel(rampOrStairElem, ref level);

			if (level == null)
			{
				// Then the base level
				Parameter param = rampOrStairElem.get_Parameter(BuiltInParameter.STAIRS_BASE_LEVEL_PARAM);

				if (param != null)
					level = BrxElementId.getElement(param.AsElementId()) as Level;
			}

			return level;
		}
		
		////////////////////////////////////////////////////////////////////////////////
		// getLevelRailingElement()
		// 
		// Returns the level of the specified railing element
		//
		static public Level getLevelRailingElement(Element railingElement)
		{
			Railing railingInst = railingElement as Railing;

			if (railingInst == null)
				return null;

			Level baseLevel = null;

			// strategy: read the base level parameter, then the host level
			Parameter para = railingInst.get_Parameter(BuiltInParameter.STAIRS_RAILING_BASE_LEVEL_PARAM);

            if (para != null)
                baseLevel = BrxElementId.getElement(para.AsElementId()) as Level;

			if (baseLevel != null)
				return baseLevel;

			if (railingInst.HasHost)
            { 
                baseLevel = getLevelStairOrRampElement(BrxElementId.getElement(railingInst.HostId));
            }

            if (baseLevel == null)
				getElementLevel(railingInst, ref baseLevel);

			return baseLevel;
		}
		
		////////////////////////////////////////////////////////////////////////////////
		// getHighestLevelBelowOrAtHeight()
		// 
		// Returns the highest level below or at the specified height
		//
		static public Level getHighestLevelBelowOrAtHeight(double limitHeight)
		{
			BrxArray levelElevationArray = BrxCacheManager.instance().getLevelElevationArray();
			int lb_index = -1;
			int ub_index = -1;

			// no levels
			if (levelElevationArray == null)
				return null;

			if (levelElevationArray.size() == 0)
				return null;
			
			// get the interval containing the limit height to avoid conflict as levels ar so close
			if (ResultStatus.kOk == levelElevationArray.getInterval(limitHeight, ref lb_index, ref ub_index))
			{
				// A negative lower bound means the height lies below every level, so there is no
				// level to return.
				if (lb_index < 0)
					return null;

				BrxIntDoubleId intDoubleId = levelElevationArray.getAt(lb_index) as BrxIntDoubleId;

				if (intDoubleId == null)
					return null;

				return (BrxElementId.getElement(intDoubleId.Id1) as Level);
			}

			return null;
		}		
		
		////////////////////////////////////////////////////////////////////////////////
		// getElementFromArrayByName()
		// 
		// Returns the index and element that matches the specified name
		//
		static public unsafe ResultStatus getElementFromArrayByName(ElementArray elements, string name, int* index)
		{
			if (elements == null)
				return ResultStatus.kNullReference;

			if (name == null)
				return ResultStatus.kNullReference;

			// On kNoEntry *index is left equal to size; it is only a valid index on kSuccess.
			int size = elements.Size;
			*index = 0;

			while (*index < size)
			{
				if (elements[*index] != null)
				{
					// String.CompareTo uses the current culture, so the match is case-sensitive
					// and culture-dependent.
					if (elements[*index].Name.CompareTo(name) == 0)
						return ResultStatus.kOk;
				}

				(*index)++;
			}

			return ResultStatus.kNotFound;
		}

        static public string getExportPath()
        {
            // Goes two directories up from the application path and appends Export. Example: X\Y\Z
            // gives X\Export\, with a trailing backslash so a file name can be appended directly.
            DirectoryInfo path = Directory.GetParent(getRevitExtendedApplicationPath());

            path = path.Parent;

            return path.FullName + @"\Export\";

        }

    }
}
