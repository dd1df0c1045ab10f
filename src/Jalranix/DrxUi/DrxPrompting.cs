using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalranix.DrxUi
{
  public partial class DrxPrompt : DrxIFormatQuantityData
  {
    public enum TaskDialog
    {
      kNone = -1, // to keep functioning with old command check value
      kCannotInvokeCommandInFamilyEditor
    }

    public static DrxPrompt mDefaultData = new DrxPrompt();

    public static Culture showChangeUiCultureDialog(string helpFileName, string helpPage)
    {
      using (DrxUiLanguageSelectionDialog dlg = new DrxUiLanguageSelectionDialog(DrxPrompt.mDefaultData, helpFileName, helpPage))
      {
        System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.None;
        dialogResult = dlg.showDialog();

        if (dialogResult != System.Windows.Forms.DialogResult.OK)
          return (Culture)(-1);

        return dlg.getSelectedCulture();
      }
    }

    public static ResultStatus selectLine(string statusPrompt, ref ModelLine line)
    {
      // A null prompt is treated as no input rather than passed on to the selection call.
      if (statusPrompt == null)
        return ResultStatus.kNoSelection;

      Element rvtElement = null;
      ResultStatus status = selectModelLine(statusPrompt, ref rvtElement);
      if (status != ResultStatus.kOk)
        return status;

      // The exact type is compared, so an element whose runtime type is a subclass of ModelLine is
      // rejected as the wrong object.
      if (rvtElement.GetType() != typeof(ModelLine))
        return ResultStatus.kNotThatKindOfElement;

      ModelLine modelLine = rvtElement as ModelLine;
      line = modelLine;

      // The ref argument is overwritten here, so on success the caller's previous line is always
      // replaced.
      return (modelLine != null) ? ResultStatus.kOk : ResultStatus.kNoSelection;
    }


    public static ResultStatus selectModelLineChain(bool isInteriour, string statusPrompt, CurveArray curveArray)
    {
      // Callers that do not need the level of the chain get it discarded through this local.
      Level level = null;
      return selectModelLineChain(isInteriour, statusPrompt, curveArray, ref level);
    }

    /// <summary>
    /// Shows the elements in the set and highlights them
    /// </summary>
    /// <param name="elementSet">A set of Revit API elements</param>
    /// <returns>Highlighted ResultStatus</returns>
    public static ResultStatus highlight(ElementSet elementSet)
    {
      // An empty set is reported as a highlight error before the view is changed.
      if (elementSet.Size == 0)
        return ResultStatus.kError;

      // The view is switched to the elements first, so the cross selection runs in a view that
      // shows them.
      DrxContext.currentContext().uiDocument().ShowElements(elementSet);

      using (ElementArray elementArray = new ElementArray())
      {
        foreach (Element element in elementSet)
        {
          if (element != null)
            elementArray.Append(element);
        }

        return runCrossSelectionForHighlight(elementArray);
      }
    }

    public static ResultStatus highlight(ICollection<ElementId> elementIdSet)
    {
      ElementSet elementSet = new ElementSet();

      foreach (ElementId elementId in elementIdSet)
      {
        // Null ids and ids with no element in the current document are skipped; if none remain,
        // the empty set makes the call report a highlight error.
        if (elementId == null)
          continue;

        Element element = DrxContext.currentContext().document().GetElement(elementId);
        if (element == null)
          continue;

        elementSet.Insert(element);
      }

      return highlight(elementSet);
    }

    public static ResultStatus highlight(ElementId elementId)
    {
      // An id not found in the current document returns no input instead of a highlight error.
      Element element = DrxContext.currentContext().document().GetElement(elementId);
      if (element == null)
        return ResultStatus.kNoSelection;

      ElementSet elementSet = new ElementSet();
      elementSet.Insert(element);

      return highlight(elementSet);
    }

    public static ResultStatus highlight(Element element)
    {
      ElementSet elementSet = new ElementSet();
      elementSet.Insert(element);
      return highlight(elementSet);
    }

    /// <summary>
    /// Switches the current view to a view containing the specified elements, ideally the smallest view containing the elements
    /// </summary>
    /// <param name="elementSet">A collection of Revit API elements</param>
    /// <returns>ResultStatus.kInvalidInput if no valid elements were ported in, ResultStatus.kOk otherwise</returns>
    public static ResultStatus showElements(ElementSet elementSet)
    {
      ResultStatus status = ResultStatus.kOk;
      ElementSet eset = new ElementSet();

      // Invalid elements are dropped, and the view is changed only when at least one valid element
      // remains.
      foreach (Element element in elementSet)
        if (DrxUtil.isValidElement(element))
          eset.Insert(element);

      if (eset.Size > 0)
        DrxContext.currentContext().uiDocument().ShowElements(eset);
      else
        status = ResultStatus.kInvalidInput;

      return status;
    }

    /// <summary>
    /// Lets the user pick one element in the current view.
    /// </summary>
    protected static ResultStatus selectModelLine(string statusPrompt, ref Element element)
    {
      element = null;
      UIDocument uiDocument = DrxContext.currentContext() != null ? DrxContext.currentContext().uiDocument() : null;
      if (uiDocument == null)
        return ResultStatus.kNullReference;
      try
      {
        Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, new DrxWallsLinesFilter(), statusPrompt);
        if (reference != null)
          element = uiDocument.Document.GetElement(reference);
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return ResultStatus.kNoSelection;
      }
      return (element != null) ? ResultStatus.kOk : ResultStatus.kNoSelection;
    }

    /// <summary>
    /// Lets the user pick the model lines of a chain; their curves are appended to curveArray and
    /// level is the level of the first line. The side the chain encloses, isInteriour, is not
    /// needed for the picking itself.
    /// </summary>
    public static ResultStatus selectModelLineChain(bool isInteriour, string statusPrompt, CurveArray curveArray, ref Level level)
    {
      if (curveArray == null)
        return ResultStatus.kInvalidInput;
      UIDocument uiDocument = DrxContext.currentContext() != null ? DrxContext.currentContext().uiDocument() : null;
      if (uiDocument == null)
        return ResultStatus.kNullReference;
      IList<Reference> references;
      try
      {
        references = uiDocument.Selection.PickObjects(ObjectType.Element, new DrxWallsLinesFilter(), statusPrompt);
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return ResultStatus.kNoSelection;
      }
      foreach (Reference reference in references)
      {
        ModelCurve modelCurve = uiDocument.Document.GetElement(reference) as ModelCurve;
        if (modelCurve == null || modelCurve.GeometryCurve == null)
          continue;
        curveArray.Append(modelCurve.GeometryCurve);
        if (level == null)
          DrxUtil.getLevel(modelCurve, true, ref level);
      }
      return (curveArray.Size > 0) ? ResultStatus.kOk : ResultStatus.kNoSelection;
    }

    /// <summary>
    /// Selects the elements in the user interface, so they show highlighted.
    /// </summary>
    protected static ResultStatus runCrossSelectionForHighlight(ElementArray elementArray)
    {
      UIDocument uiDocument = DrxContext.currentContext() != null ? DrxContext.currentContext().uiDocument() : null;
      if (uiDocument == null || elementArray == null)
        return ResultStatus.kNullReference;
      List<ElementId> ids = new List<ElementId>();
      foreach (Element element in elementArray)
      {
        if (element != null)
          ids.Add(element.Id);
      }
      uiDocument.Selection.SetElementIds(ids);
      return (ids.Count > 0) ? ResultStatus.kOk : ResultStatus.kError;
    }

    /// <summary>
    /// Intersects the passed line with each curve  in the passed array that is in the same
    /// plane as the passed line.  If an intersection exists then the lines are trimmed back
    /// to the nearest endpoint of the other
    /// </summary>
    protected static void trimLines(ref Line curve, CurveArray curves)
    {
      if (curve == null)
        return;

      // intersect with each curve in the array
      for (int n = 0, nCount = curves.Size; n < nCount; ++n)
      {
        Curve subCurve = curves.get_Item(n);
        if (subCurve == null)
          continue;

        IntersectionResult result = null;

        // Only the first intersection point is used; a curve that does not overlap the line is
        // left unchanged.
        if (subCurve.Intersect(curve, out IntersectionResultArray resultArray) == SetComparisonResult.Overlap && resultArray != null)
        {
          result = resultArray.get_Item(0);
        }

        if (result != null)
        {
            var distance1 = subCurve.GetEndPoint(0).DistanceTo(result.XYZPoint);
            var distance2 = subCurve.GetEndPoint(1).DistanceTo(result.XYZPoint);

            // The endpoint nearer the intersection is cut away and the farther one kept. For a
            // curve from (0,0) to (10,0) meeting the line at (2,0), the result runs from (2,0) to
            // (10,0).
            CompareStatus compareStatus = DrxUtilDb.compare(distance1, distance2);

            Line subCurveLine;

            if (compareStatus == CompareStatus.kSmaller)
            {
                subCurveLine = Autodesk.Revit.DB.Line.CreateBound(result.XYZPoint, subCurve.GetEndPoint(1));
            }
            else if (compareStatus == CompareStatus.kBigger)
            {
                subCurveLine = Autodesk.Revit.DB.Line.CreateBound(subCurve.GetEndPoint(0), result.XYZPoint);
            }
            else
            {
                // When the intersection is about equally far from both ends, as at the midpoint,
                // neither the curve nor the line is changed.
                continue;
            }

            // now modify the passed line
            Autodesk.Revit.DB.Line trim;

            var distance3 = curve.GetEndPoint(0).DistanceTo(result.XYZPoint);
            var distance4 = curve.GetEndPoint(1).DistanceTo(result.XYZPoint);

            CompareStatus distanceComparison = DrxUtilDb.compare(distance3, distance4);

            if (distanceComparison == CompareStatus.kSmaller)
            {
              trim = Autodesk.Revit.DB.Line.CreateBound(result.XYZPoint, curve.GetEndPoint(1));
            }
            else if (distanceComparison == CompareStatus.kBigger)
            {
              trim = Autodesk.Revit.DB.Line.CreateBound(curve.GetEndPoint(0), result.XYZPoint);
            }
            else
            continue;

            // The trimmed line is used for later curves in the array, so the order of the array
            // affects the result.
            curve = trim;

            curves.set_Item(n, (Curve) subCurveLine);
        }
      }
    }



    /// <summary>
    /// Extends both lines such that they intersect.
    /// </summary>
    /// <param name="line1">The first line to extend</param>
    /// <param name="line2">The second line to extend</param>
    protected static void extendLines(ref Line line1, ref Line line2)
    {
      // clone each line
      Line copy1;
      Line copy2;

      // Bound copies are made so that making them unbound does not change the caller's lines until
      // the end.
      copy1 = Autodesk.Revit.DB.Line.CreateBound(line1.GetEndPoint(0), line1.GetEndPoint(1));
      copy2 = Autodesk.Revit.DB.Line.CreateBound(line2.GetEndPoint(0), line2.GetEndPoint(1));

      IntersectionResult result1, result2;
      IntersectionResultArray resultArray = null;

      // store the line's endpoint parameters
      double line1StartParam = copy1.GetEndParameter(0);
      double line1EndParam = copy1.GetEndParameter(1);

      double line2StartParam = copy2.GetEndParameter(0);
      double line2EndParam = copy2.GetEndParameter(1);

      // set each line to be unbounded
      copy1.MakeUnbound();
      copy2.MakeUnbound();

      resultArray = null;
      // Parallel or coincident lines give no single point, and both lines are then returned as
      // unchanged copies.
      if (copy1.Intersect(copy2, out resultArray) == SetComparisonResult.Overlap && resultArray != null && resultArray.Size > 0)
      {
        XYZ intersectionPoint = resultArray.get_Item(0).XYZPoint;

        // use the closer of the ends to the intersection point
        result1 = copy1.Project(intersectionPoint);
        // The parameter nearer the intersection is moved to it, so a line can grow or shrink on
        // that side. For a line with parameters 0 to 10 meeting at 12, the end moves to 12, giving
        // 0 to 12.
        if (System.Math.Abs(line1StartParam - result1.Parameter) < System.Math.Abs(line1EndParam - result1.Parameter))
          line1StartParam = result1.Parameter;
        else
          line1EndParam = result1.Parameter;

        result2 = copy2.Project(intersectionPoint);
        if (System.Math.Abs(line2StartParam - result2.Parameter) < System.Math.Abs(line2EndParam - result2.Parameter))
          line2StartParam = result2.Parameter;
        else
          line2EndParam = result2.Parameter;
      }

      copy1.MakeBound(line1StartParam, line1EndParam);
      copy2.MakeBound(line2StartParam, line2EndParam);

      line1 = copy1;
      line2 = copy2;
    }
  }

  public class DrxDefaultElementsFilter : ISelectionFilter
  {
    //
    // Summary:
    //     Defines whether an element can be selected. The selection results will be only
    //     elements that return true for this function.
    //
    // Parameters:
    //   element:
    //     The element got by ray.
    //
    // Returns:
    //     Return true to allow the passed element to be selected.
    public virtual bool AllowElement(Element element)
    {
      return true;
    }
    //
    // Summary:
    //     A face is ignored when this method returns False.
    //
    // Parameters:
    //   reference:
    //     The surface ray hit.
    //   point:
    //     This picked point is in the selected host document coordinate.
    //
    // Returns:
    //     Return false to ignore this element or face reference for selection.
    public virtual bool AllowReference(Reference reference, XYZ point)
    {
      return true;
    }
  }

  public class DrxNoElementsFilter : ISelectionFilter
  {
    //
    // Summary:
    //     Defines whether an element can be selected. The selection results will be only
    //     elements that return true for this function.
    //
    // Parameters:
    //   element:
    //     The element got by ray.
    //
    // Returns:
    //     Return true to allow the passed element to be selected.
    public virtual bool AllowElement(Element element)
    {
      return false;
    }
    //
    // Summary:
    //     A face is ignored when this method returns False.
    //
    // Parameters:
    //   reference:
    //     The surface ray hit.
    //   point:
    //     This picked point is in the selected host document coordinate.
    //
    // Returns:
    //     Return false to ignore this element or face reference for selection.
    public virtual bool AllowReference(Reference reference, XYZ point)
    {
      return false;
    }
  }

  public class DrxPromptElementsFilterNoReference : ISelectionFilter
  {
    //
    // Summary:
    //     Defines whether an element can be selected. The selection results will be only
    //     elements that return true for this function.
    //
    // Parameters:
    //   element:
    //     The element got by ray.
    //
    // Returns:
    //     Return true to allow the passed element to be selected.
    public virtual bool AllowElement(Element element)
    {
      return true;
    }
    //
    // Summary:
    //     A face is ignored when this method returns False.
    //
    // Parameters:
    //   reference:
    //     The surface ray hit.
    //   point:
    //     This picked point is in the selected host document coordinate.
    //
    // Returns:
    //     Return false to ignore this element or face reference for selection.
    public virtual bool AllowReference(Reference reference, XYZ point)
    {
      return false;
    }
  }

  public class DrxWallsLinesFilter : ISelectionFilter
  {
    //
    // Summary:
    //     Defines whether an element can be selected. The selection results will be only
    //     elements that return true for this function.
    //
    // Parameters:
    //   element:
    //     The element got by ray.
    //
    // Returns:
    //     Return true to allow the passed element to be selected.
    public virtual bool AllowElement(Element element)
    {
      if (element == null)
        return false;

      Type type = element.GetType();

      // Walls are matched by category, and lines only by their exact ModelLine or DetailLine type.
      if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Walls && type != typeof(ModelLine) && type != typeof(DetailLine))
        return false;

      return true;
    }
    //
    // Summary:
    //     A face is ignored when this method returns False.
    //
    // Parameters:
    //   reference:
    //     The surface ray hit.
    //   point:
    //     This picked point is in the selected host document coordinate.
    //
    // Returns:
    //     Return false to ignore this element or face reference for selection.
    public virtual bool AllowReference(Reference reference, XYZ point)
    {
      // All references are rejected, so only whole elements can be picked, not faces or edges.
      return false;
    }
  }
}
