using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils {
  /// <summary>
  /// 通用函数类.
  /// </summary>
  public partial class RrxUtil : RrxUtilDb {
    /// <summary>
    /// Returns the string representation of an array of loops. Used mostly for debugging.
    /// </summary>
    /// <param name="boundary">an array of loops</param>
    /// <returns>a string representation</returns>
    public static string toString(IList<IList<BoundarySegment>> boundary) {
      string toStringRes = string.Empty;
      if (boundary == null)
        return toStringRes;
      int i = 0;
      // Element names for segments are looked up in the current context document; with no document
      // nothing is printed.
      Document doc = RrxContext.currentContext().document();
      if (doc == null)
        return toStringRes;
      foreach (IList<BoundarySegment> loop in boundary) {
        // Null loops are skipped without taking a number, so loop numbers count only non-null
        // loops.
        if (loop == null)
          continue;
        ++i;
        toStringRes += "Boundary segment array #" + i + ":" + Environment.NewLine;
        int j = 0;
        foreach (BoundarySegment seg in loop) {
          ++j;
          // Null segments still take a number, so segment numbering matches positions in the loop.
          if (seg == null) {
            toStringRes += "null segment!!!" + Environment.NewLine;
          }
          else {
            toStringRes += "   Segment #" + j + ":" + Environment.NewLine;
            Curve curve = seg.GetCurve();
            toStringRes += "   Start point: " + RrxUtil.toString(curve.GetEndPoint(0)) + Environment.NewLine;
            toStringRes += "   End point: " + RrxUtil.toString(curve.GetEndPoint(1)) + Environment.NewLine;
            Element elem = doc.GetElement(seg.ElementId);
            toStringRes += "   Element:" + RrxUtil.toString(elem) + Environment.NewLine;
            toStringRes += Environment.NewLine;
          }
        }
        toStringRes += "End Boundary segment array #" + i + ":" + Environment.NewLine;
      }
      return toStringRes;
    }

    /// <summary>
    /// Returns the string representation of reference.
    /// </summary>
    /// <param name="reference">a reference</param>
    /// <returns>a string representation</returns>
    public static string toString(Reference reference) {
      if (null == reference)
        return null;

      Document doc = RrxContext.currentContext().document();
      // The reference must belong to an element of the current document; a null element here would
      // throw on the next line.
      Element refElem = doc.GetElement(reference);
      GeometryObject refGeom = refElem.GetGeometryObjectFromReference(reference);

      string toStringRes = String.Format("<reference: element: {0}, ",
                                       RrxUtil.toString(refElem));
      toStringRes += String.Format("refType: {0}, ", reference.ElementReferenceType);
      if (refGeom != null)
        toStringRes += String.Format("geometryObject: {0}, ", refGeom.GetType().Name);
      else
        toStringRes += String.Format("geometryObject: nullptr, ");
      toStringRes += String.Format("globalPoint: {0}, ",
                                   RrxUtil.toString(reference.GlobalPoint));
      // These two fields are fixed placeholder text and carry no separator before the next field.
      toStringRes += String.Format("proximityParameter: not obtained (must be implemented in api 2013)");
      toStringRes += String.Format("transform: not obtained (must be implemented in api 2013)");
      toStringRes += String.Format("UVPoint: {0}, ",
                                   RrxUtil.toString(reference.UVPoint));

      return toStringRes;
    }

    /// <summary>
    /// Returns the string representation of transform.
    /// </summary>
    /// <param name="transform">a 3d transform</param>
    /// <returns>a string representation</returns>
    public static string toString(Transform transform) {
      if (null == transform)
        return null;

      return String.Format(
        "<transform: origin: {0}, basisX: {1}, basisY: {2}, basisZ: {3}>",
         RrxUtil.toString(transform.Origin), RrxUtil.toString(transform.BasisX), RrxUtil.toString(transform.BasisY), RrxUtil.toString(transform.BasisZ));
    }

    /// <summary>
    /// Returns the string representation of box.
    /// </summary>
    /// <param name="box">a bounding box</param>
    /// <returns>a string representation</returns>
    public static string toString(BoundingBoxXYZ box) {
      if (null == box)
        return null;

      return String.Format(
        "<BoundingBoxXYZ: enabled: {0}, Min: {1}, Max: {2}; {3}>",
        box.Enabled == true ? "true" : "false",
        RrxUtil.toString(box.Min),
        RrxUtil.toString(box.Max),
        RrxUtil.toString(box.Transform));
    }

    /// <summary>
    /// Returns the string representation of an element.
    /// </summary>
    /// <param name="elem">an element</param>
    /// <returns>a string representation</returns>
    public static string toString(Element elem) {
      string toStringRes = null;
      // Null gives an empty string, unlike the other overloads, which return null.
      if (null == elem)
        return String.Empty;

      // name:
      try {
        toStringRes = String.Empty;
        toStringRes += "Name: ";
        toStringRes += elem.Name;
      } // try
      catch (System.Exception e) {
        string eMsg = string.Empty;
        eMsg += e.ToString();
        eMsg += Environment.NewLine;
      }

      // id:
      try {
        toStringRes += "; ID: ";
        toStringRes += elem.Id.IntegerValue;
      } // try
      catch (System.Exception e) {
        string eMsg = string.Empty;
        eMsg += e.ToString();
        eMsg += Environment.NewLine;
      }

      // category:
      try {
        toStringRes += "; Category: ";
        if (elem.Category != null)
          toStringRes += elem.Category.Name;
      } // try
      catch (System.Exception e) {
        string eMsg = string.Empty;
        eMsg += e.ToString();
        eMsg += Environment.NewLine;
      }

      // class name:
      try {
        toStringRes += "; ClassName: ";
        toStringRes += elem.GetType().Name;
      } // try
      catch (System.Exception e) {
        string eMsg = string.Empty;
        eMsg += e.ToString();
        eMsg += Environment.NewLine;
      }

      return toStringRes;
    }

    /// <summary>
    /// Returns the string representation of curveArray.
    /// </summary>
    /// <param name="curveArray">a curve array.
    /// </param>
    /// <returns>a string representation</returns>
    public static string toString(CurveArray curveArray) {
      string toStringRes = string.Empty;
      if (curveArray == null)
        return toStringRes;
      int i = 0;
      foreach (Curve curve in curveArray) {
        ++i;
        if (curve == null) {
          toStringRes += "null curve!!!" + Environment.NewLine;
        } else {
          // Curves are numbered by position, counting null entries too.
          toStringRes += "Curve #" + i + ": " + RrxUtil.toString(curve) + Environment.NewLine;
        }
      }
      return toStringRes;
    }

    /// <summary>
    /// Returns the string representation of curve.
    /// </summary>
    /// <param name="curve">a curve.</param>
    /// <returns>a string representation</returns>
    public static string toString(Curve curve) {
      if (null == curve)
        return null;

      string toStringRes = String.Format("<curve: {0}, {1}",
                                         RrxUtil.toString(curve.GetEndPoint(0)),
                                         RrxUtil.toString(curve.GetEndPoint(1)));
      if (toStringRes == null)
        return null;
      // Only exact Arc types get centre and radius added; other curves print end points alone.
      if (curve.GetType() == typeof(Arc)) {
        Arc arc = curve as Arc;
        if (null == arc)
          return null;
        toStringRes += String.Format(", center: {0}, radius: {1}",
                                    RrxUtil.toString(arc.Center), arc.Radius);
        if (toStringRes == null)
          return null;
      }
      return toStringRes + ">";
    }

    /// <summary>
    /// Returns the string representation of point.
    /// </summary>
    /// <param name="point">a 2D point</param>
    /// <returns>a string representation</returns>
    public static string toString(UV point) {
      if (null == point)
        return null;

      // UV points print three decimals, while XYZ points below print fifteen so small geometric
      // differences stay visible.
      return String.Format(
        "<point: {0:F3}, {1:F3}>",
        point.U, point.V);
    }

    /// <summary>
    /// Returns the string representation of point.
    /// </summary>
    /// <param name="point">a 3D point</param>
    /// <returns>a string representation</returns>
    public static string toString(XYZ point) {
      if (null == point)
        return null;

      return String.Format(
        "<point: {0:F15}, {1:F15}, {2:F15}>",
        point.X, point.Y, point.Z);
    }

    /// <summary>
    /// Теоретически, должно закраситься серым, но не работает.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void PaintSolid(Solid s, double value) {
      if (null != s) {
        // The analysis display style must exist before results are shown in the view.
        createAVFDisplayStyle();

        RrxContext context = RrxContext.currentContext();
        Application app = context.application();
        View view = null;
        RrxDataManagers.RrxViewsManager vm = RrxDataManagers.RrxViewsManager.instance();
        // A temporary 3D view is preferred; the current context view is used only when none is
        // available.
        vm.getTemporary3DView(ref view);
        if (view == null)
          view = context.view();
        Autodesk.Revit.DB.Analysis.SpatialFieldManager spatMgr =
          Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(view);
        if (null == spatMgr)
          spatMgr = Autodesk.Revit.DB.Analysis.SpatialFieldManager.CreateSpatialFieldManager(view, 1);

        // The schema is registered again when none is stored yet or when this view's manager does
        // not know the stored id, since ids registered with one manager are not valid for another.
        if (Module1.mnPaintSchemaId == -1 || (false == spatMgr.GetRegisteredResults().Contains(Module1.mnPaintSchemaId))) {
          // Reset first so that if RegisterResult throws, the stored id does not point at a stale
          // registration.
          Module1.mnPaintSchemaId = -1;
          Autodesk.Revit.DB.Analysis.AnalysisResultSchema schema = new Autodesk.Revit.DB.Analysis.AnalysisResultSchema("PaintedSolid", "Description");
          Module1.mnPaintSchemaId = spatMgr.RegisterResult(schema);
        }

        FaceArray fArr = s.Faces;
        Transform identityTransform = Transform.Identity;
        // Add the face as a spatial field primitive
        foreach (Face face in fArr) {
          // Every face gets its own primitive, so calling this twice on the same solid adds a
          // second set of primitives.
          int index = spatMgr.AddSpatialFieldPrimitive(face, identityTransform);
          IList<UV> uvPts = new List<UV>();
          List<double> doubleList = new List<double>();
          IList<Autodesk.Revit.DB.Analysis.ValueAtPoint> valList = new List<Autodesk.Revit.DB.Analysis.ValueAtPoint>();
          BoundingBoxUV bb = face.GetBoundingBox();
          // Only one sample point, the minimum corner of the face's UV box, is given; with one
          // value per face the whole face takes that single value.
          uvPts.Add(bb.Min);
          doubleList.Add(value);
          valList.Add(new Autodesk.Revit.DB.Analysis.ValueAtPoint(doubleList));
          Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV pnts = new Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV(uvPts);
          Autodesk.Revit.DB.Analysis.FieldValues vals = new Autodesk.Revit.DB.Analysis.FieldValues(valList);
          spatMgr.UpdateSpatialFieldPrimitive(index, pnts, vals, Module1.mnPaintSchemaId);
        }
      }
    }

    /// <summary>
    /// Projects every non-lateral face of the solid onto the plane and adds the rings to profile. A
    /// profile passed in non-null is extended rather than replaced; it is only created when profile
    /// is null.
    /// </summary>
    public static ResultStatus projectOnPlane(Solid solid,
                                                Plane plane,
                                                bool bUniteAllRings,
                                                ref RrxGeometry.RrxGeProfile profile) {
      RrxGeometry.RrxGeProfile profileProj = null;
      // 1. Wrong input
      if (solid == null)
        return ResultStatus.kError;
      if (plane == null)
        return ResultStatus.kError;

      // Rotation that turns the plane normal into the z direction.
      XYZ normal = plane.Normal;
      Transform transform = Transform.Identity;
      // Cross product of the plane normal with Z gives the rotation axis; it is zero length when
      // the normal is parallel to Z (either direction), and the identity transform is then kept.
      XYZ axis = normal.CrossProduct(XYZ.BasisZ);
      if (!axis.IsZeroLength())
        transform = Transform.CreateRotationAtPoint(axis, normal.AngleTo(XYZ.BasisZ), XYZ.Zero);

      CurveArrArray curveArrArr = new CurveArrArray();
      // 2. Convert profile
      foreach (Face face in solid.Faces) {
        if (face == null)
          continue;
        // face is an array of face loops.
        EdgeArrayArray edgeArrArr = face.EdgeLoops;
        if (edgeArrArr == null)
          continue;

        Curve curve = null;
        // Apartment of the condition statement below is
        // to ignore lateral faces.
        // Planar lateral face will be projected on plane
        // as a line and then as a point.
        // Circle lateral face will be projected on plane
        // as an ellipse and then as a single point.
        // It's much better to ignore lateral faces.
        // Note, that in other versions of
        // this fuction ignoration of lateral
        // faces is not implemented. It may cause
        // some problems.
        if (face is PlanarFace) {
          PlanarFace pFace = face as PlanarFace;
          // A planar face whose normal is perpendicular to the projection normal would project to
          // a degenerate zero-area loop, so it is skipped before its edges are collected.
          if (pFace != null && isPerpendicular(plane.Normal, pFace.FaceNormal)) {
            continue;
          }
        }

        // The array is reused for each face, so it must be emptied here or the loops of earlier
        // faces would be projected again.
        curveArrArr.Clear();
        // Each face may contain many loops (Loop, which is polygon).
        // Each loop belongs to own face loop.
        // Going throw loops :
        foreach (EdgeArray edgeArr in edgeArrArr) {
          if (edgeArr == null)
            continue;
          CurveArray curveArr = new CurveArray();
          foreach (Edge edge in edgeArr) {
            if (edge == null)
              continue;
            curve = edge.AsCurve();
            if (curve == null)
              continue;
            curveArr.Append(curve);
          }
          curveArrArr.Append(curveArr);
        }

        // Each face is projected on its own; the resulting rings are merged into the caller's
        // profile below.
        ResultStatus result = projectOnPlane(curveArrArr, transform, bUniteAllRings, ref profileProj);
        if (result == ResultStatus.kOk && profileProj != null) {
          // The first successful projection becomes the result profile itself; later ones only
          // hand over their rings.
          if (null == profile)
            profile = profileProj;
          else {
            // After transferRingsFrom the temporary profile is disposed here unless the call
            // cleared the reference, so it is never kept alive past this face.
            result = profile.transferRingsFrom(ref profileProj);
            if (profileProj != null) {
              // it deletes temporary profileProj.
              profileProj.Dispose();
              profileProj = null;
            }
          }
        }
      }
      // Now we need to make unionization of all rings.
      if (null == profile)
        return ResultStatus.kError;
      // Uniting is done once after all faces are merged, not per face, so overlapping rings from
      // different faces are joined.
      if (bUniteAllRings)
        profile.uniteAllRings(true);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Same as the full overload with all rings united.
    /// </summary>
    public static ResultStatus projectOnPlane(Solid solid,
                                              Plane plane,
                                              ref RrxGeometry.RrxGeProfile profile) {
      return projectOnPlane(solid, plane, true, ref profile);
    }

    /// <summary>
    /// Проецирует заданный 2d контур на плоскость, проходящую
    /// через начало координат и с нормалью к ней в z направлении.
    /// </summary>
    /// <param name="curveArrArray">
    /// заданный 2d контур
    /// </param>
    /// <param name="transform">
    /// трансформация, позволяющая спроецировать 2d контур на
    /// плоскость, проходящую через начало координат и с нормалью
    /// к ней в z направлении
    /// </param>
    /// <param name="profile">
    /// результат
    /// </param>
    /// <returns>
    /// результат
    /// </returns>
    public static ResultStatus projectOnPlane(CurveArrArray curveArrArray,
                                              Transform transform,
                                              bool bUniteAllRings,
                                              ref RrxGeometry.RrxGeProfile profile) {
      CurveArrArray curveArrArrayTmp = null;
      RrxGeometry.RrxGeProfile profileProj = null;
      try {
        curveArrArrayTmp = new CurveArrArray();
        profileProj = null;
        // wrong input
        if (null == transform)
          return ResultStatus.kError;
        if (null == curveArrArray)
          return ResultStatus.kError;

        // Unlike the solid overload, this overload always replaces whatever profile the caller
        // passed in.
        profile = null;
        foreach (CurveArray curveArr in curveArrArray) {
          if (curveArr == null)
            continue;
          // Each loop is projected separately so a failed or empty loop is skipped without losing
          // the others.
          ResultStatus result = projectOnPlane(curveArr, transform, ref profileProj);
          if (result == ResultStatus.kOk && profileProj != null) {
            if (null == profile)
              profile = profileProj;
            else {
              result = profile.transferRingsFrom(ref profileProj);
              if (profileProj != null) {
                // it deletes temporary profileProj.
                profileProj.Dispose();
                profileProj = null;
              }
            }
          }
        } // foreach (CurveArray curveArr in curveArrArray)
        if (null == profile)
          return ResultStatus.kError;
        // A null profile here means no loop produced a result, so the caller gets Error and
        // profile stays null.
        if (bUniteAllRings)
          profile.uniteAllRings(true);
        return ResultStatus.kOk;
      } // try
      finally {
        if (curveArrArrayTmp != null) {
          curveArrArrayTmp.Dispose();
          curveArrArrayTmp = null;
        }
      }
    }

    /// <summary>
    /// Same as the full overload with all rings united.
    /// </summary>
    public static ResultStatus projectOnPlane(CurveArrArray curveArrArray,
                                              Transform transform,
                                              ref RrxGeometry.RrxGeProfile profile) {
      return projectOnPlane(curveArrArray, transform, true, ref profile);
    }

    /// <summary>
    /// Проецирует заданный 2d контур на плоскость,
    /// заданную с помощью трансформации.
    /// </summary>
    /// <param name="curveArray">
    /// заданный 2d контур
    /// </param>
    /// <param name="transform">
    /// трансформация, позволяющая спроецировать 2d контур на
    /// плоскость, к которой нормаль получается преобразованием
    /// BasisZ трансформации
    /// </param>
    /// <param name="profile">
    /// результат
    /// </param>
    /// <returns>
    /// результат
    /// </returns>
    public static ResultStatus projectOnPlane(CurveArray curveArray,
                                              Transform transform,
                                              ref RrxGeometry.RrxGeProfile profile) {
      CurveArrArray curveArrArray = null;
      if (null == curveArray)
        return ResultStatus.kError;
      // Only a non-empty array with a usable first curve is projected; anything else returns
      // Warning and leaves profile unchanged.
      if (curveArray.Size > 0 && curveArray[0] != null && curveArray[0].GetEndPoint(0) != null) {
        curveArrArray = new CurveArrArray();
        try {
          // The curves are wrapped in a CurveArrArray because the geometry helpers below work on
          // arrays of loops.
          curveArrArray.Append(curveArray);
          // A null transform projects the curves as they are.
          if (null != transform)
            RrxGeometryUtils.transformCurves(curveArrArray, transform);
          if (curveArrArray.Size > 0 && curveArrArray[0] != null && curveArrArray[0].Size > 0 && curveArrArray[0][0] != null)
            RrxGeometryUtils.getCurveLoops(curveArrArray, true);
          // Overlapping segments are cut before the profile is built, so the loops passed to
          // createFromCurves do not share segments.
          RrxGeometryUtils.cutOverlapingSegmentsFromCurves(curveArrArray);
          profile = RrxGeometry.RrxGeProfile.createFromCurves(curveArrArray);
          if (profile == null)
            return ResultStatus.kError;
          // A profile with zero area, such as a loop lying in a line, is reported as Warning, not
          // success; profile still holds it.
          if (isEqual(profile.Area, 0.0))
            return ResultStatus.kInvalidData;
          // Exterior rings are forced to be solid, so a loop built in reverse order still counts
          // as filled area.
          profile.makeAllExteriorRingsNonVoid();
          return ResultStatus.kOk;
        }
        finally {
          // The wrapper array is disposed whatever path is taken, including the early returns
          // above.
          curveArrArray.Dispose();
        }
      }
      return ResultStatus.kInvalidData;
    }

    public static FamilyInstance createFaceBasedFamily(Face face,
                                                        XYZ location,
                                                        XYZ direction,
                                                        FamilySymbol famSym) {
      FamilyInstance familyInstance = null;
      // wrong input
      if (face == null)
        return null;
      // wrong input
      if (location == null)
        return null;
      if (direction == null)
        return null;
      if (famSym == null)
        return null;

      // Any exception from placement is turned into a null return.
      try {
        familyInstance = RrxContext.currentContext().document().Create.NewFamilyInstance(
                     face,
                     location,
                     direction,
                     famSym);
      }
      catch (System.Exception) {
        return null;
      }

      return familyInstance;
    }

    public static FamilyInstance createFaceBasedFamily(Face face,
                                                        XYZ location,
                                                        FamilySymbol famSym) {
      // When the caller gives no direction, the face's U tangent at the projected location is used.
      XYZ direction = new XYZ(0, 0, 0);
      IntersectionResult projection = (face != null && location != null) ? face.Project(location) : null;
      if (projection != null)
        direction = face.ComputeDerivatives(projection.UVPoint).BasisX;
      return createFaceBasedFamily(face, location, direction, famSym);
    }

    public static ResultStatus createFamilyInstance(XYZ location,
                                                    FamilySymbol famSym,
                                                    Level level,
                                                    StructuralType structuralType,
                                                    ref FamilyInstance familyInstance) {
      ResultStatus result = ResultStatus.kOk;
      // wrong input
      if (famSym == null)
        return ResultStatus.kError;
      // wrong input
      if (location == null)
        return ResultStatus.kError;

      // Cleared first so the caller never gets an instance from an earlier call; if creation
      // throws, kError is returned with a null instance.
      familyInstance = null;
      try {
        // A symbol must be active before instances of it can be placed; if activation leaves it
        // inactive, Err_FAULT is returned and no instance is made.
        if (false == famSym.IsActive)
          famSym.Activate();
        if (famSym.IsActive) {
          // Without a level the overload that places the instance by point and structural type
          // only is used.
          if (level != null) {
            familyInstance = RrxContext.currentContext().document().Create.NewFamilyInstance(
                     location,
                     famSym,
                     level,
                     structuralType);
          } else {
            familyInstance = RrxContext.currentContext().document().Create.NewFamilyInstance(
                     location,
                     famSym,
                    structuralType);
          }
        }
        else
          result = ResultStatus.kError;
      } // try
      catch (System.Exception) {
        result = ResultStatus.kError;
      }

      return result;
    }

    public static ResultStatus getNumberOfPreviousDifferentRooms(RrxMap arr,
                                                  IComparable key,
                                                  ref int value) {
      int index = 0;
      value = 0;
      // Nothing is counted when the key is missing or is the first entry, and value stays 0; both
      // cases return success.
      if (arr.find(key, ref index) && index != 0) {
        // The key is cast to int, so it must hold a boxed int room id or this throws.
        int roomId = (int)key;
        int i = index - 1;
        // Entries before the key are walked backwards; a room is counted only when its id differs
        // from the last counted one, so a run of equal ids counts once. Example: ids A, A, B, key
        // gives 2. Entries that are not rooms are skipped without resetting the run.
        while (i >= 0) {
          ElementId elemId = new ElementId((int)arr.getAt(i));
          Element elem = RrxContext.currentContext().document().GetElement(elemId);
          if (elem is Autodesk.Revit.DB.Architecture.Room
              && elemId.IntegerValue != roomId) {
            ++value;
            roomId = elemId.IntegerValue;
          }
          --i;
        }
        return ResultStatus.kOk;
      }
      else // nothing found
        return ResultStatus.kOk;
    }

    public static bool isElementInPlace(Element elem) {
      if (null == elem)
        return false;
      FamilyInstance fInst = elem as FamilyInstance;
      if (null == fInst)
        return false;
      if (null == fInst.Symbol)
        return false;
      if (null == fInst.Symbol.Family)
        return false;
      return fInst.Symbol.Family.IsInPlace;
    }

    /// <summary>
    /// Checks if element belongs to one of the subcategories
    /// of the given category.
    /// </summary>
    /// <param name="elem">
    /// The element to check.
    /// </param>
    /// <param name="category">
    /// The category whose subcategories are checked.
    /// </param>
    public static bool isOfSubcategory(Element elem, BuiltInCategory category) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      Document doc = elem.Document;
      // Falls back to the current context document when the element has none.
      if (doc == null)
        doc = RrxContext.currentContext().document();
      Categories categs = doc.Settings.Categories;
      if (categs == null)
        return false;
      Category categ = categs[category];
      if (categ == null)
        return false;
      CategoryNameMapIterator iter = categ.SubCategories.ForwardIterator();
      while (iter.MoveNext()) {
        Category categLast = iter.Current as Category;
        // Negative ids are skipped; a match compares the element's category id with each
        // subcategory id of the given built-in category.
        if (null != categLast && categLast.Id != null && categLast.Id.IntegerValue >= 0 && elem.Category.Id.IntegerValue == categLast.Id.IntegerValue)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Checks if element is wall.
    /// </summary>
    /// <param name="elem">
    /// The element to check.
    /// </param>
    public static bool isWall(Element elem) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      // Besides the wall category, two further category ids count as walls; elements of the second
      // are excluded when they are curtain grid lines.
      if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls || elem.Category.Id.IntegerValue == -2003500 || (elem.Category.Id.IntegerValue == -2000321 && elem.GetType() != typeof(CurtainGridLine)))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Проверяет, относится ли заданный элемент к полам.
    /// </summary>
    /// <param name="elem">
    /// Заданный элемент.
    /// </param>
    /// <returns>
    /// true, если элемент относится к полам;
    /// false - в остальных случаях;
    /// </returns>
    public static bool isFloor(Element elem) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors);
    }

    /// <summary>
    /// Проверяет, относится ли заданный элемент к потолкам.
    /// </summary>
    /// <param name="elem">
    /// Заданный элемент.
    /// </param>
    /// <returns>
    /// true, если элемент относится к потолкам;
    /// false - в остальных случаях;
    /// </returns>
    public static bool isCeiling(Element elem) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings);
    }

    /// <summary>
    /// Проверяет, является ли заданный элемент потолком
    /// без составной структуры.
    /// </summary>
    /// <param name="elem">
    /// Заданный элемент.
    /// </param>
    /// <returns>
    /// true, если элемент является потолком без составной структуры;
    /// false - в остальных случаях;
    /// </returns>
    public static bool isBasicCeiling(Element elem) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      if (false == isCeiling(elem))
        return false;
      ElementId elemTypeId = elem.GetTypeId();
      if (elemTypeId == null)
        return false;
      // The type is looked up in the element's own document, not the context document.
      CeilingType ceilingType = elem.Document.GetElement(elemTypeId) as CeilingType;
      if (null == ceilingType)
        return false;
      // A ceiling counts as basic only when its type has no compound structure.
      return (ceilingType.GetCompoundStructure() == null);
    }

    /// <summary>
    /// Проверяет, относится ли заданный элемент к крышам.
    /// </summary>
    /// <param name="elem">
    /// Заданный элемент.
    /// </param>
    /// <returns>
    /// true, если элемент относится к крышам;
    /// false - в остальных случаях;
    /// </returns>
    public static bool isRoof(Element elem) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs);
    }

    /// <summary>
    /// Checks if the element is a column or a structural column.
    /// </summary>
    /// <returns>
    /// true if element is a column;
    /// false otherwise
    /// </returns>
    public static bool isColumn(Element elem) {
      if (null == elem)
        return false;
      if (null == elem.Category)
        return false;
      // Both architectural and structural columns count.
      return ((elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns));
    }
  }
} // namespace Jalranix.RrxUtils
