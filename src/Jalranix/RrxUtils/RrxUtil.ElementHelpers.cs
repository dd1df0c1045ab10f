namespace Jalranix.RrxUtils
{
	using System;
	using System.Collections;

	using Autodesk.Revit.DB;

	using Jalranix.RrxEnums;

	/// <summary>
	/// Element, parameter and container helpers the other parts of RrxUtil call.
	/// </summary>
	public partial class RrxUtil
	{
		/// <summary>
		/// A null element, or one deleted from or not part of its document, is not valid.
		/// </summary>
		public static bool isValidElement(Element element)
		{
			return element != null && element.IsValidObject;
		}

		/// <summary>
		/// Deletes the element from the current document; with bRemoveFromCache the cached
		/// lookups are dropped too, so no cache refers to it afterwards.
		/// </summary>
		public static ResultStatus deleteElement(ElementId elementId, bool bRemoveFromCache)
		{
			if (elementId == null || elementId == ElementId.InvalidElementId)
				return ResultStatus.kInvalidInput;
			Document document = RrxContext.currentContext().document();
			if (document == null)
				return ResultStatus.kNullReference;
			document.Delete(elementId);
			if (bRemoveFromCache)
				RrxCacheManager.instance().reset();
			return ResultStatus.kOk;
		}

		public static ResultStatus deleteElement(Element element, bool bRemoveFromCache)
		{
			if (!isValidElement(element))
				return ResultStatus.kInvalidInput;
			return deleteElement(element.Id, bRemoveFromCache);
		}

		/// <summary>
		/// Inverse of convert(Element, ref string, bool): the element of the unique id in document;
		/// the all-zero placeholder id gives null, which only passes with bAllowNullReferences.
		/// </summary>
		public static ResultStatus convert(string elemUniqueId, Document document, ref Element element, bool bAllowNullReferences)
		{
			element = null;
			if (elemUniqueId == null || document == null)
				return ResultStatus.kInvalidInput;
			if (elemUniqueId != "00000000-0000-0000-0000-000000000000-00000000")
				element = document.GetElement(elemUniqueId);
			if (element == null && !bAllowNullReferences)
				return ResultStatus.kFail;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A family of the current document named like familyName without its file extension.
		/// </summary>
		public static ResultStatus isFamilyLoaded(string familyName, ref Family family)
		{
			family = null;
			if (familyName == null)
				return ResultStatus.kInvalidInput;
			Document document = RrxContext.currentContext().document();
			if (document == null)
				return ResultStatus.kNullReference;
			string name = getFileNameWithoutExtension(System.IO.Path.GetFileName(familyName));
			FilteredElementCollector collector = new FilteredElementCollector(document);
			foreach (Element element in collector.OfClass(typeof(Family)))
			{
				if (element.Name == name)
				{
					family = element as Family;
					return ResultStatus.kOk;
				}
			}
			return ResultStatus.kFamilyNotFound;
		}

		/// <summary>
		/// Loads the family file into the current document; a family of that name already there
		/// is returned as it is.
		/// </summary>
		public static ResultStatus loadFamily(string filePath, ref Family family)
		{
			if (filePath == null)
				return ResultStatus.kNullReference;
			if (isFamilyLoaded(filePath, ref family) == ResultStatus.kOk)
				return ResultStatus.kOk;
			if (!System.IO.File.Exists(filePath))
				return ResultStatus.kFileNotFound;
			Document document = RrxContext.currentContext().document();
			if (document.LoadFamily(filePath, out family) && family != null)
				return ResultStatus.kOk;
			return isFamilyLoaded(filePath, ref family);
		}

		/// <summary>
		/// Files curve under the plane it lies in (through its start point, with the given normal);
		/// each plane key of map holds a CurveArray. Without a normal the curve is not filed.
		/// </summary>
		public static ResultStatus addCurveToPlanesMap(Curve curve, XYZ normal, RrxMap map)
		{
			if (curve == null || map == null)
				return ResultStatus.kInvalidInput;
			if (normal == null)
				return ResultStatus.kNullReference;
			Jalranix.RrxGeometry.RrxPlane plane = new Jalranix.RrxGeometry.RrxPlane(normal, curve.GetEndPoint(0));
			CurveArray curves = map.getValue(plane) as CurveArray;
			if (curves == null)
			{
				curves = new CurveArray();
				map.add(plane, curves);
			}
			curves.Append(curve);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Overrides the projection line colour and the surface foreground pattern colour of the
		/// elements in view. Null ids are skipped.
		/// </summary>
		public static ResultStatus setElementsColor(System.Collections.Generic.List<ElementId> ids, Colors color, View view)
		{
			if (view == null || ids == null || ids.Count == 0)
				return ResultStatus.kInvalidInput;

			using (OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings())
			{
				overrideGraphicSettings.SetProjectionLineColor(RrxColor.getColor(color));
				overrideGraphicSettings.SetSurfaceForegroundPatternColor(RrxColor.getColor(color));
				foreach (ElementId elemId in ids)
				{
					if (elemId == null)
						continue;
					view.SetElementOverrides(elemId, overrideGraphicSettings);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Draws a line from point1 to point2 in the given colour: a detail line in planView (the
		/// current view when null) or a model line on a plane through it. With bOwnTransaction the
		/// line is drawn in a transaction of its own when the document is not open for changes.
		/// </summary>
		public static ResultStatus addLineToProject(XYZ point1, XYZ point2, Colors color, View planView, bool detail, bool bOwnTransaction, ref Element curve)
		{
			if (point1 == null || point2 == null)
				return ResultStatus.kNullReference;
			Document document = RrxContext.currentContext().document();
			View view = planView ?? RrxContext.currentContext().view();
			if (document == null || view == null)
				return ResultStatus.kFail;
			Transaction transaction = null;
			if (bOwnTransaction && !document.IsModifiable)
			{
				transaction = new Transaction(document, "Line");
				transaction.Start();
			}
			try
			{
				Line line = Line.CreateBound(point1, point2);
				if (detail)
				{
					curve = document.Create.NewDetailCurve(view, line);
				}
				else
				{
					XYZ direction = line.Direction;
					XYZ normal = direction.CrossProduct(XYZ.BasisZ);
					if (normal.IsZeroLength())
						normal = direction.CrossProduct(XYZ.BasisX);
					SketchPlane sketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(normal.Normalize(), point1));
					curve = document.Create.NewModelCurve(line, sketchPlane);
				}
				if (curve == null)
					return ResultStatus.kFail;
				System.Collections.Generic.List<ElementId> ids = new System.Collections.Generic.List<ElementId>();
				ids.Add(curve.Id);
				setElementsColor(ids, color, view);
				if (transaction != null)
					transaction.Commit();
				return ResultStatus.kOk;
			}
			finally
			{
				if (transaction != null)
					transaction.Dispose();
			}
		}

		/// <summary>
		/// Draws every line and arc of the loops as model curves in the given colour and groups
		/// them; other curve kinds are left out. Without any curve drawn no group is made.
		/// </summary>
		public static ResultStatus addCurvesToProject(CurveArrArray curves, Colors color, ref Group group)
		{
			if (curves == null)
				return ResultStatus.kNullReference;
			System.Collections.Generic.List<ElementId> ids = new System.Collections.Generic.List<ElementId>();
			foreach (CurveArray loop in curves)
			{
				if (loop == null)
					continue;
				foreach (Curve curve in loop)
				{
					Element elem = null;
					ResultStatus status = ResultStatus.kFail;
					if (curve is Line)
						status = addLineToProject(curve.GetEndPoint(0), curve.GetEndPoint(1), color, RrxContext.currentContext().view(), false, ref elem);
					else if (curve is Arc)
						status = addArcToProject((Arc)curve, color, false, ref elem);
					if (status == ResultStatus.kOk && elem != null)
						ids.Add(elem.Id);
				}
			}
			if (ids.Count > 0)
			{
				group = RrxContext.currentContext().document().Create.NewGroup(ids);
				if (group == null)
					return ResultStatus.kFail;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The level of the element: its own level, for a room the room's level. With
		/// bFindByHeight an element without one gets the level at the bottom of its bounding box.
		/// </summary>
		public static ResultStatus getLevel(Element elem, bool bFindByHeight, ref Level level)
		{
			level = null;
			if (elem == null)
				return ResultStatus.kInvalidInput;
			if (elem.LevelId != null && elem.LevelId != ElementId.InvalidElementId)
				level = elem.Document.GetElement(elem.LevelId) as Level;
			Autodesk.Revit.DB.Architecture.Room room = elem as Autodesk.Revit.DB.Architecture.Room;
			if (level == null && room != null)
				level = room.Level;
			if (level == null && bFindByHeight)
			{
				BoundingBoxXYZ box = elem.get_BoundingBox(null);
				if (box != null)
					level = getLevelAtHeight(box.Min.Z);
			}
			return level != null ? ResultStatus.kOk : ResultStatus.kNotFound;
		}

		/// <summary>
		/// The faces of the solids in the geometry: kTop faces whose normal points up by more than
		/// value (its Z component), kBottom those pointing down by more than value, kTopAndBottom
		/// both, kAll every planar face, kAllKind every face. bKeepZeroVolumeSolids also takes the
		/// faces of solids without volume.
		/// </summary>
		public static ResultStatus getFaces(GeometryObject pGeoObj, FaceType faceType, double value, bool bKeepZeroVolumeSolids, FaceArray faces)
		{
			if (pGeoObj == null || faces == null)
				return ResultStatus.kInvalidInput;
			System.Collections.Generic.List<Solid> solids = new System.Collections.Generic.List<Solid>();
			ResultStatus status = RrxGeometryUtils.getSolidsOrdered(pGeoObj, bKeepZeroVolumeSolids, 1E-06, null, solids);
			foreach (Solid solid in solids)
			{
				foreach (Face face in solid.Faces)
				{
					if (faceType == FaceType.kAllKind)
					{
						faces.Append(face);
						continue;
					}
					PlanarFace planarFace = face as PlanarFace;
					if (planarFace == null)
						continue;
					double z = planarFace.FaceNormal.Z;
					bool bTop = z > value;
					bool bBottom = z < -value;
					if (faceType == FaceType.kAll
						|| (faceType == FaceType.kTop && bTop)
						|| (faceType == FaceType.kBottom && bBottom)
						|| (faceType == FaceType.kTopAndBottom && (bTop || bBottom)))
					{
						faces.Append(face);
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Appends copies of the loops of arrFrom to arrTo without clearing it; a null arrTo is
		/// allocated.
		/// </summary>
		public static ResultStatus copy(ref CurveArrArray arrTo, CurveArrArray arrFrom)
		{
			if (arrTo == null)
				arrTo = new CurveArrArray();
			if (arrFrom == null)
				return ResultStatus.kNullReference;
			foreach (CurveArray loop in arrFrom)
			{
				if (loop == null)
					continue;
				CurveArray loopCopy = new CurveArray();
				copy(ref loopCopy, loop);
				arrTo.Append(loopCopy);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The element's parameter of that name, or null with kNotFound.
		/// </summary>
		public static ResultStatus getParameterByName(Element element, string parameterName, ref Parameter parameter)
		{
			parameter = null;
			if (element == null || parameterName == null)
				return ResultStatus.kInvalidInput;
			parameter = element.LookupParameter(parameterName);
			return parameter != null ? ResultStatus.kOk : ResultStatus.kNotFound;
		}

		/// <summary>
		/// Empties a container held as object: the items of a list are disposed when they are
		/// disposable and the list is cleared; Revit curve and face arrays are cleared. The
		/// reference itself is kept.
		/// </summary>
		public static void clearObject(ref object obj)
		{
			IList list = obj as IList;
			if (list != null)
			{
				foreach (object item in list)
				{
					IDisposable disposable = item as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
				if (!list.IsFixedSize && !list.IsReadOnly)
					list.Clear();
				return;
			}
			CurveArrArray curveArrArray = obj as CurveArrArray;
			if (curveArrArray != null)
			{
				curveArrArray.Clear();
				return;
			}
			CurveArray curveArray = obj as CurveArray;
			if (curveArray != null)
			{
				curveArray.Clear();
				return;
			}
			FaceArray faceArray = obj as FaceArray;
			if (faceArray != null)
				faceArray.Clear();
		}

		/// <summary>
		/// The number format for a display accuracy: one decimal place per power of ten below 1,
		/// e.g. "0.00" for 0.01. An accuracy that is not a power of ten (a fraction such as 1/8)
		/// marks the format as special.
		/// </summary>
		public unsafe static string getFormatString(double accuracy, bool* isSpecialFormat)
		{
			int digits = 0;
			bool bSpecial = false;
			if (accuracy > 0.0 && accuracy < 1.0)
			{
				double exponent = -Math.Log10(accuracy);
				digits = (int)Math.Ceiling(exponent - 1e-9);
				bSpecial = Math.Abs(exponent - Math.Round(exponent)) > 1e-9;
			}
			else if (accuracy > 1.0)
			{
				double exponent = Math.Log10(accuracy);
				bSpecial = Math.Abs(exponent - Math.Round(exponent)) > 1e-9;
			}
			if (isSpecialFormat != null)
				*isSpecialFormat = bSpecial;
			return digits > 0 ? "0." + new string('0', digits) : "0";
		}
	}
}
