using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Jalranix.BrxUi
{
  /// <summary>
  /// A class that handles interaction with the user through the UI.
  ///
  /// This class initiates the dialogs to direct the user to select on
  /// elements in the ActiveView.
  /// Each of the selection routines is used to return handles to elements in the model
  /// that correspond to the items being selected.
  /// </summary>
  public partial class BrxPrompt : BrxIFormatQuantityData
  {
    #region Enums

    /// <summary>
    /// Enumeration as simple interface to some of the common TaskDialog problems.
    /// </summary>
    public enum TaskDialog
    {
      kNone = -1,
      kCannotInvokeCommandInFamilyEditor = 0,
    }
    #endregion

    #region Declarations

    /// <summary>
    /// Shared default instance passed to dialogs that need a BrxIFormatQuantityData.
    /// </summary>
    public static BrxPrompt mDefaultData = new BrxPrompt();

    /// <summary>
    /// Shows the build (assembly version) of the running modules; called from a dialog's system
    /// menu.
    /// </summary>
    public ResultStatus showBuildNumber()
    {
        System.Windows.Forms.MessageBox.Show(typeof(BrxPrompt).Assembly.GetName().Version.ToString());
        return ResultStatus.kOk;
    }
    public static BrxHighlightViewData mPreviousViewData = null;
    #endregion

    #region Functions

    /// <summary>
    /// Choose a culture to display the dialog in.
    /// </summary>
    /// <param name="helpFileName">[in] The file to display in a help dialog.</param>
    /// <param name="helpPage">[in] Optional page to show in the help dialog.</param>
    /// <returns>The selected culture.  If cancelled, -1 is returned.</returns>
    public static Culture showChangeUiCultureDialog(string helpFileName, string helpPage)
    {
      using (Jalranix.CyvivikUi.CyvivikUiLanguageSelectionDialog languageDialog = new Jalranix.CyvivikUi.CyvivikUiLanguageSelectionDialog(mDefaultData, helpFileName, helpPage))
      {
        if (languageDialog.showDialog() != DialogResult.OK)
        {
          return Culture.kInvalid;
        }

        return languageDialog.getSelectedCulture();
      }
    }
    /// <summary>
    /// Select a Line.
    /// </summary>
    /// <param name="statusPrompt">[in] Text to display in the status area (pass a null pointer to use the default prompt).</param>
    /// <param name="line">[out] The selected line.</param>
    /// <returns>Returns one of the following to indicate success or failure:
    /// -eOk selected successfully.
    /// -eError improperly selected - not a line.
    /// -eFailed No model line chain was selected.
    /// -eCancel No model line chain was selected.</returns>
    public static ResultStatus selectLine(string statusPrompt, ref ModelLine line)
    {
      // A null prompt fails at once; no default prompt is put in its place.
      if (statusPrompt == null)
      {
        return ResultStatus.kFail;
      }

      Element element = null;
      ResultStatus status = selectModelLine(statusPrompt, ref element);
      if (status != ResultStatus.kOk)
      {
        return status;
      }

      // The exact type is compared, so a subclass of ModelLine is reported as Wrong.
      if (element.GetType() != typeof(ModelLine))
      {
        return ResultStatus.kError;
      }

      line = (ModelLine)element;
      return (line != null) ? ResultStatus.kOk : ResultStatus.kFail;
    }

    /// <summary>
    /// Select a chain of Model Lines.
    /// </summary>
    /// <param name="isInteriour">[in] A bool to indicate if this chain is interior or exterior.</param>
    /// <param name="statusPrompt">[in] Text to display in the status area (pass a null pointer to use the default prompt).</param>
    /// <param name="curveArray">[out] Provided CurveArray to add ModelLines - If a segment is deleted, it will be removed from the CurveArray.</param>
    /// <returns>Returns one of the following to indicate success or failure:
    /// -eOk selected successfully.
    /// -eError improperly selected - not a model line.
    /// -eFailed No model line chain was selected.
    /// -eCancel No model line chain was selected.</returns>
    public static ResultStatus selectModelLineChain(bool isInteriour, string statusPrompt, CurveArray curveArray)
    {
      // For callers who do not need the level, which is discarded.
      Level dummyLevel = null;
      return selectModelLineChain(isInteriour, statusPrompt, curveArray, ref dummyLevel);
    }

    /// <summary>
    /// Highlight element(s) in the current active view.
    /// </summary>
    /// <param name="highlightContext">[in] The highlight context instance.</param>
    /// <param name="elementIdSet">[in] The highlight set collection of element ids to highlight.</param>
    /// <param name="elementsToIsolate">[in] The optional element ids to isolate.</param>
    /// <param name="elementsToSetTransparency">[in] The optional element ids to set transparency.</param>
    public static ResultStatus highlight(BrxHighlightContext highlightContext, ICollection<ElementId> elementIdSet, IList<ElementId> elementsToIsolate, IList<ElementId> elementsToSetTransparency)
    {
      // elementSet will be deleted in Dispose()
      using (ElementArray elementSet = new ElementArray())
      {
        // Null ids and ids whose element cannot be found are skipped, so an empty set still
        // reaches the highlight call.
        foreach (ElementId elementId in elementIdSet)
        {
          if (elementId == null)
          {
            continue;
          }
          Element element = BrxElementId.getElement(elementId);
          if (element == null)
          {
            continue;
          }

          elementSet.Append(element);
        }

        return highlight(highlightContext, elementSet, elementsToIsolate, elementsToSetTransparency);
      }
    }

    /// <summary>
    /// Highlight element in the current active view.
    /// </summary>
    /// <param name="highlightContext">[in] The highlight context instance.</param>
    /// <param name="elementId">[in] The element id to highlight.</param>
    /// <param name="elementsToIsolate">[in] The optional element ids to isolate.</param>
    /// <param name="elementsToSetTransparency">[in] The optional element ids to set transparency.</param>
    public static ResultStatus highlight(BrxHighlightContext highlightContext, ElementId elementId, IList<ElementId> elementsToIsolate, IList<ElementId> elementsToSetTransparency)
    {
      // Unlike the set overload, an id that cannot be resolved fails here instead of highlighting
      // nothing.
      Element element = BrxElementId.getElement(elementId);
      if (element == null)
      {
        return ResultStatus.kFail;
      }

      // elementSet will be deleted in Dispose()
      using (ElementArray elementSet = new ElementArray())
      {
        elementSet.Append(element);

        return highlight(highlightContext, elementSet, elementsToIsolate, elementsToSetTransparency);
      }
    }

    /// <summary>
    /// Highlight element in the current active view.
    /// </summary>
    /// <param name="highlightContext">[in] The highlight context instance.</param>
    /// <param name="element">[in] The element to highlight.</param>
    /// <param name="elementsToIsolate">[in] The optional element ids to isolate.</param>
    /// <param name="elementsToSetTransparency">[in] The optional element ids to set transparency.</param>
    public static ResultStatus highlight(BrxHighlightContext highlightContext, Element element, IList<ElementId> elementsToIsolate, IList<ElementId> elementsToSetTransparency)
    {
      // elementSet will be deleted in Dispose()
      using (ElementArray elementSet = new ElementArray())
      {
        elementSet.Append(element);

        return highlight(highlightContext, elementSet, elementsToIsolate, elementsToSetTransparency);
      }
    }

    /// <summary>
    /// Display the given element(s) with a zoom if needed.
    /// </summary>
    /// <param name="elements">[in] The elements to display.</param>
    /// <returns>Upon success, bStatus::eOk is returned.  Otherwise, an error status is returned.</returns>
    public static ResultStatus showElements(ElementArray elements)
    {
      ResultStatus status = ResultStatus.kOk;

      using (ElementSet set = new ElementSet())
      {
        foreach (Element e in elements)
        {
          // Invalid elements are dropped; if none are left, NoSolution is returned and the view is
          // not changed.
          if (BrxUtil.isValidElement(e))
          {
            set.Insert(e);
          }
        }

        if (set.Size > 0)
        {
          BrxContext.currentContext().uiDocument().ShowElements(set);
        }
        else
        {
          status = ResultStatus.kFail;
        }
      }

      return status;
    }

    /// <summary>
    /// Trim the incoming lines based on the intersect points found in the given array of curves.
    /// </summary>
    /// <param name="curve">[in,out] A pointer to the line to trim.</param>
    /// <param name="curves">[in] An array of curves to check for intersections.</param>
    /// <returns>Nothing.</returns>
    protected static void trimLines(ref Autodesk.Revit.DB.Line curve, CurveArray curves)
    {
      // Each curve in curves that crosses the line is cut at the first intersection point, and the
      // line is cut at the same point; the line keeps any cut made by earlier curves when it is
      // checked against later ones.
      if (curve == null)
      {
        return;
      }

      for (int i = 0, iEnd = curves.Size; i < iEnd; ++i)
      {
        Curve baseLine = curves[i];
        if (baseLine == null)
        {
          continue;
        }

        // Determine the smallest distance along the curve from the start and end points.

        IntersectionResult intersect = null;
        IntersectionResultArray intersects = null;
        // Only the first intersection point is used, even when the curves cross more than once.
        if (SetComparisonResult.Overlap == baseLine.Intersect(curve, out intersects) && intersects != null)
        {
          intersect = intersects[0];
        }

        if (intersect != null)
        {
          // Break the base curve in two. Delete the curve between the two intersection points.
          double length = baseLine.GetEndPoint(0).DistanceTo(intersect.XYZPoint);
          double leftLength = baseLine.GetEndPoint(1).DistanceTo(intersect.XYZPoint);

          // The longer side of the base curve is kept. For example, a 10 ft curve crossed at 3 ft
          // from its start becomes the 7 ft piece from the intersection point to its end.
          CompareStatus comparison = BrxUtilDb.compare(length, leftLength);
          Autodesk.Revit.DB.Line leftCurve;
          if (CompareStatus.kSmaller == comparison)
          {
            leftCurve = Autodesk.Revit.DB.Line.CreateBound(intersect.XYZPoint, baseLine.GetEndPoint(1));
          }
          else if (CompareStatus.kBigger == comparison)
          {
            leftCurve = Autodesk.Revit.DB.Line.CreateBound(baseLine.GetEndPoint(0), intersect.XYZPoint);
          }
          else
          {
            // An intersection exactly at the midpoint leaves no longer side, so this curve is
            // skipped with nothing changed.
            continue;
          }

          length = curve.GetEndPoint(0).DistanceTo(intersect.XYZPoint);
          leftLength = curve.GetEndPoint(1).DistanceTo(intersect.XYZPoint);

          // The same rule applies to the line: it keeps its longer side from the intersection
          // point.
          comparison = BrxUtilDb.compare(length, leftLength);
          Autodesk.Revit.DB.Line rightCurve;
          if (CompareStatus.kSmaller == comparison)
          {
            rightCurve = Autodesk.Revit.DB.Line.CreateBound(intersect.XYZPoint, curve.GetEndPoint(1));
          }
          else if (CompareStatus.kBigger == comparison)
          {
            rightCurve = Autodesk.Revit.DB.Line.CreateBound(curve.GetEndPoint(0), intersect.XYZPoint);
          }
          else
          {
            continue;
          }

          // Both are replaced only after both sides are known, so skipping on a tie never leaves
          // one of them half cut.
          curve = rightCurve;
          curves[i] = leftCurve;
        }
      }
    }

    /// <summary>
    /// Extend the incoming lines based on the intersect points.
    /// </summary>
    /// <param name="line1">[in,out] A pointer to the first line to trim\extend.</param>
    /// <param name="line2">[in,out] A pointer to the second line to trim\extend.</param>
    /// <returns>Nothing.</returns>
    protected static void extendLines(ref Autodesk.Revit.DB.Line line1, ref Autodesk.Revit.DB.Line line2)
    {
      // Fresh bound copies are made so the callers' lines are not changed in place.
      Autodesk.Revit.DB.Line leftLine = Autodesk.Revit.DB.Line.CreateBound(line1.GetEndPoint(0), line1.GetEndPoint(1));
      Autodesk.Revit.DB.Line rightLine = Autodesk.Revit.DB.Line.CreateBound(line2.GetEndPoint(0), line2.GetEndPoint(1));

      Autodesk.Revit.DB.Line left = leftLine;
      Autodesk.Revit.DB.Line right = rightLine;

      // The end parameters are read before MakeUnbound, because an unbound line has no end
      // parameters to read.
      double fromLeftStart = left.GetEndParameter(0);
      double fromLeftEnd = left.GetEndParameter(1);

      double fromRightStart = right.GetEndParameter(0);
      double fromRightEnd = right.GetEndParameter(1);

      // Unbounding lets lines that only meet when extended still produce an intersection point.
      left.MakeUnbound();
      right.MakeUnbound();

      IntersectionResultArray intersects = null;
      if (SetComparisonResult.Overlap == left.Intersect(right, out intersects) && intersects != null)
      {
        if (intersects.Size > 0)
        {
          Autodesk.Revit.DB.XYZ intersectPoint = intersects[0].XYZPoint;

          IntersectionResult result = left.Project(intersectPoint);
          // The end closer to the intersection point, measured in parameter, is moved onto it, so
          // one end is trimmed or extended and the other end stays where it was.
          if (Math.Abs(fromLeftStart - result.Parameter) < Math.Abs(fromLeftEnd - result.Parameter))
          {
            fromLeftStart = result.Parameter;
          }
          else
          {
            fromLeftEnd = result.Parameter;
          }

          IntersectionResult rightProjection = right.Project(intersectPoint);
          if (Math.Abs(fromRightStart - rightProjection.Parameter) < Math.Abs(fromRightEnd - rightProjection.Parameter))
          {
            fromRightStart = rightProjection.Parameter;
          }
          else
          {
            fromRightEnd = rightProjection.Parameter;
          }
        }
      }

      // Parallel lines or a failed intersection leave the original parameters, so both lines come
      // back with their old ends.
      left.MakeBound(fromLeftStart, fromLeftEnd);
      right.MakeBound(fromRightStart, fromRightEnd);

      line1 = leftLine;
      line2 = rightLine;
    }
    #endregion
  }
}
