/*
 * Interactive selection helpers and curve geometry helpers for a partial RrxPrompt class, plus a
 * set of ISelectionFilter implementations that limit what the user can pick. The selection methods
 * check their inputs and report the outcome through ResultStatus codes rather than exceptions.
 * selectLine narrows a generic model-line pick to a ModelLine. The showElements overloads keep
 * only valid elements before asking the UI document to show them. trimLines and extendLines change
 * Line values in place through ref parameters and array slots, so callers receive the adjusted
 * geometry directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// 
    /// This class was created to merge all Spanish methods (RrxWindows) to the RrxPrompt, 
    /// because we are not using a new dll to encapsulate these methods. 
    /// 
    /// Now if this encapsulation is needed, try to reuse this name.
    /// </summary>
    public partial class RrxPrompt : RrxIFormatQuantityData
    {
        /// <summary>
        /// This shared instance is passed to the language selection dialog as its data object.
        /// </summary>
        public static RrxPrompt mDefaultData = new RrxPrompt();

        public enum TaskDialog : int
        {
            /// <summary>
            /// kNone is -1, so it stays apart from the dialog identifiers that start at zero.
            /// </summary>
            kNone = -1,
            kCannotInvokeCommandInFamilyEditor = 0,
        }

        #region User Language Selection
        /// <summary>
        /// Show a dialog letting the user select a different culture. The user can cancel the dialog box and keep the original
        /// culture.
        /// </summary>
        public static Culture showChangeUiCultureDialog(string helpFileName, string helpPage)
        {
            RrxUiLanguageSelectionDialog selectDialog = new RrxUiLanguageSelectionDialog(mDefaultData, helpFileName, helpPage);
            // The using block disposes the dialog whether the user confirms or cancels.
            using (selectDialog)
            {
                Projects currentProject = RrxResourceManagerProvider.getCurrentProject();
                if (selectDialog.showDialog() == DialogResult.OK)
                {
                    return selectDialog.getSelectedCulture();
                }
                else
                {
                    // User cancelled, so do nothing.
                }
            }
            // On cancel the method returns the out-of-range value -1 cast to Culture, and callers
            // must test for it rather than expect a named culture.
            return ((Culture)(-1));
        }
        #endregion User Language Selection

        /// <summary>
        /// This method prompts the user to select a line on screen, and returns it to the caller.
        /// </summary>
        /// <param name="statusPrompt">The message to display on the Revit UI for the user.</param>
        /// <param name="line">The referenced line if succeeded.</param>
        /// <returns>ResultStatus.kNullReference, if the variable 'statusPrompt' is null.</returns>
        public static ResultStatus selectLine(string statusPrompt, ref ModelLine line)
        {
            ModelLine retLine = null;
            // A null prompt is rejected before any UI interaction starts.
            if (statusPrompt == null)
            {
                return ResultStatus.kNullReference;
            }

            Element element = null;
            ResultStatus retStatus = selectModelLine(statusPrompt, ref element);
            // Any non-OK status from the underlying pick, such as a cancel, is passed back
            // unchanged, and line is left untouched.
            if (retStatus != ResultStatus.kOk)
                return retStatus;

            // This compares exact runtime types, so an element whose type only derives from
            // ModelLine is reported as kNotThatKindOfElement.
            if (element.GetType() != typeof(ModelLine))
                return ResultStatus.kNotThatKindOfElement;
            retLine = (ModelLine)element;

            line = retLine;

            if (retLine != null)
                return ResultStatus.kOk;

            return ResultStatus.kNullReference;
        }

        /// <summary>
        /// This method return a ResultStatus.kTransactionAborted if the user abort the process, and ResultStatus.kFail
        /// if the process fails.
        /// </summary>
        public static ResultStatus selectModelLineChain(bool isInteriour, string statusPrompt, CurveArray curveArray)
        {
            Level level = null;
            // The level found by the full overload is captured in a local variable and then
            // discarded. Only the curves and the status reach the caller.
            return selectModelLineChain(isInteriour, statusPrompt, curveArray, ref level);
        }

        public static ResultStatus showElements(ElementArray elements)
        {
            ResultStatus retStatus = ResultStatus.kOk;
            
            List<ElementId> elementIds = new List<ElementId>();
            // A null array gives kNullReference. An array with no valid elements gives
            // kNoSelection, and in that case the UI is not asked to show anything.
            if (elements == null)
                return ResultStatus.kNullReference;

            foreach (Element element in elements)
            {
                if (RrxUtil.isValidElement(element))
                {
                    elementIds.Add(element.Id);
                }
            }
            
            if(elementIds.Count > 0)
            {
                RrxContext.currentContext().uiDocument().ShowElements(elementIds);
            }
            else
            {
                retStatus = ResultStatus.kNoSelection;
            }
            return retStatus;
        }

        public static ResultStatus showElements(ElementSet elementSet)
        {
            ResultStatus retStatus = ResultStatus.kOk;

            ElementSet elementIds = new ElementSet();
            // Invalid elements are dropped one by one, so a set with any valid member is still
            // shown, limited to that member.
            foreach (Element element in elementSet)
            {
                if (RrxUtil.isValidElement(element))
                {
                    elementIds.Insert(element);
                }
            }

            if (elementIds.Size > 0)
            {
                RrxContext.currentContext().uiDocument().ShowElements(elementIds);
            }
            else
            {
                retStatus = ResultStatus.kNoSelection;
            }
            return retStatus;
        }

        protected static void trimLines(ref Line curve, CurveArray curves)
        {
            IntersectionResult curveIntersection = null;
            // Each curve in the array is trimmed against the current value of curve. Because curve
            // is replaced after every hit, later array entries are tested against the already
            // shortened line, so the order of the array changes the result.
            if (curve != null)
            {
                for (int ii = 0; ii < curves.Size; ii++)
                {
                    Curve testCurve = curves[ii];
                    if (testCurve != null)
                    {
                        curveIntersection = null;
                        SetComparisonResult setResult = SetComparisonResult.Disjoint;
                        IntersectionResultArray pResults = null;
                        setResult = testCurve.Intersect(curve, out pResults);
                        // Only the first intersection point is used. Disjoint or other results
                        // leave both lines unchanged for this entry.
                        if (setResult == SetComparisonResult.Overlap)
                        {
                            if (pResults != null)
                            {
                                curveIntersection = pResults[0];
                            }
                        }

                        if (curveIntersection != null)
                        {
                            double dist1 = testCurve.GetEndPoint(0).DistanceTo(curveIntersection.XYZPoint);
                            double dist2 = testCurve.GetEndPoint(1).DistanceTo(curveIntersection.XYZPoint);
                            Line trimLine1;
                            CompareStatus compareStatus = RrxUtilDb.compare(dist1, dist2);
                            // The piece kept is the one running from the intersection to the
                            // farther endpoint. For example, with testCurve from (0,0) to (10,0)
                            // and an intersection at (2,0), dist1 is 2 and dist2 is 8, so the new
                            // line runs from (2,0) to (10,0).
                            if (compareStatus == CompareStatus.kSmaller)
                            {
                                trimLine1 = Line.CreateBound(curveIntersection.XYZPoint, testCurve.GetEndPoint(1));
                            }
                            else if (compareStatus == CompareStatus.kBigger)
                            {
                                trimLine1 = Line.CreateBound(testCurve.GetEndPoint(0), curveIntersection.XYZPoint);
                            }
                            else
                            {
                                // When both endpoints are equally far from the intersection, it is
                                // unclear which side to keep, so this entry is skipped and neither
                                // line changes.
                                continue;
                            }

                            dist1 = curve.GetEndPoint(0).DistanceTo(curveIntersection.XYZPoint);
                            dist2 = curve.GetEndPoint(1).DistanceTo(curveIntersection.XYZPoint);
                            Line trimLine2;
                            compareStatus = RrxUtilDb.compare(dist1, dist2);
                            if (compareStatus == CompareStatus.kSmaller)
                            {
                                trimLine2 = Line.CreateBound(curveIntersection.XYZPoint, curve.GetEndPoint(1));
                            }
                            else if (compareStatus == CompareStatus.kBigger)
                            {
                                trimLine2 = Line.CreateBound(curve.GetEndPoint(0), curveIntersection.XYZPoint);
                            }
                            else
                            {
                                // Skipping here happens after trimLine1 was built but before
                                // anything is assigned, so an equidistant curve also leaves the
                                // array entry untouched.
                                continue;
                            }

                            curve = trimLine2;
                            curves[ii] = trimLine1;
                        }
                    }
                }
            }
        }

        protected static void extendLines(ref Line line1, ref Line line2)
        {
            // These are bound copies of the inputs. They are made unbound only for the
            // intersection test, and the end parameters are read first so the lines can be bound
            // again afterwards.
            Line line1Unbound = Line.CreateBound(line1.GetEndPoint(0), line1.GetEndPoint(1));
            Line line2Unbound = Line.CreateBound(line2.GetEndPoint(0), line2.GetEndPoint(1));

            double line1StartPoint = line1Unbound.GetEndParameter(0);
            double line1EndPoint = line1Unbound.GetEndParameter(1);
            double line2StartPoint = line2Unbound.GetEndParameter(0);
            double line2EndPoint = line2Unbound.GetEndParameter(1);

            // Keep the same geometry but make it an unbound curves so we can intersect them.
            line1Unbound.MakeUnbound();
            line2Unbound.MakeUnbound();
            IntersectionResultArray intersectResults = null;
            SetComparisonResult intersectionResultType = line1Unbound.Intersect(line2Unbound, out intersectResults);

            // Parallel or disjoint lines skip this block. Both outputs are then rebuilt from the
            // unchanged parameters and replace the inputs with equivalent new lines.
            if (intersectionResultType == SetComparisonResult.Overlap && intersectResults != null)
            {
                if (intersectResults.Size > 0)
                {
                    XYZ intersectionPoint = intersectResults[0].XYZPoint;
                    IntersectionResult intersectionResult1 = line1Unbound.Project(intersectionPoint);
                    double deltaBefore = System.Math.Abs(line1StartPoint - intersectionResult1.Parameter);  // start parameter
                    double deltaAfter = System.Math.Abs(line1EndPoint - intersectionResult1.Parameter);  // end parameter
                    // The end nearer the intersection, measured in parameter space, is moved onto
                    // it, which lengthens or shortens that end. For example, with start 0, end 10
                    // and a projected parameter of 12, deltaBefore is 12 and deltaAfter is 2, so
                    // the end parameter becomes 12.
                    if (deltaBefore < deltaAfter)
                    {
                        line1StartPoint = intersectionResult1.Parameter;
                    }
                    else
                    {
                        line1EndPoint = intersectionResult1.Parameter;
                    }

                    IntersectionResult intersectionResult2 = line2Unbound.Project(intersectionPoint);
                    deltaBefore = System.Math.Abs(line2StartPoint - intersectionResult2.Parameter);  // start parameter
                    deltaAfter = System.Math.Abs(line2EndPoint - intersectionResult2.Parameter);  // end parameter
                    // The second line is adjusted the same way, independently, so both lines end
                    // up meeting at the shared intersection point.
                    if (deltaBefore < deltaAfter)
                    {
                        line2StartPoint = intersectionResult2.Parameter;
                    }
                    else
                    {
                        line2EndPoint = intersectionResult2.Parameter;
                    }
                }
            }

            line1Unbound.MakeBound(line1StartPoint, line1EndPoint);
            line2Unbound.MakeBound(line2StartPoint, line2EndPoint);

            line1 = line1Unbound;
            line2 = line2Unbound;
        }
    }

    #region Selection Filters

    /// <summary>
    /// Accepts every element and every reference, so it places no limit on picking.
    /// </summary>
    public class RrxDefaultElementsFilter : ISelectionFilter
    {
        #region ISelectionFilter Members

        public virtual bool AllowElement(Element element)
        {
            return true;
        }

        public virtual bool AllowReference(Reference reference, XYZ point)
        {
            return true;
        }

        #endregion ISelectionFilter Members
    }

    /// <summary>
    /// Rejects every element and reference, so nothing can be picked while it is active.
    /// </summary>
    public class RrxNoElementsFilter : ISelectionFilter
    {
        #region ISelectionFilter Members

        public virtual bool AllowElement(Element element)
        {
            return false;
        }

        public virtual bool AllowReference(Reference reference, XYZ point)
        {
            return false;
        }

        #endregion ISelectionFilter Members
    }

    /// <summary>
    /// Allows whole elements but refuses references, so picks are limited to whole elements rather
    /// than their sub-element references.
    /// </summary>
    public class RrxPromptElementsFilterNoReference : ISelectionFilter
    {
        #region ISelectionFilter Members

        virtual public bool AllowElement(Element element)
        {
            return true;
        }

        virtual public bool AllowReference(Reference reference, XYZ point)
        {
            return false;
        }

        #endregion ISelectionFilter Members
    }

    public class RrxWallsLinesFilter : ISelectionFilter
    {
        #region ISelectionFilter Members

        virtual public bool AllowElement(Element element)
        {
            if (element == null)
            {
                return false;
            }
            Type theType = element.GetType();
            Category category = element.Category;
            // Walls are matched by category id, while model and detail lines are matched by exact
            // runtime type. Elements with no category can still pass as lines.
            if ((category != null && category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls) || (theType == typeof(ModelLine)) ||
                (theType == typeof(DetailLine)))
            {
                return true;
            }
            return false;
        }

        virtual public bool AllowReference(Reference reference, XYZ point)
        {
            return false;
        }

        #endregion ISelectionFilter Members
    }

    /// <summary>
    /// Keeps the base class's refusal of references and only adds the rejection of null elements.
    /// </summary>
    public class RrxPromptElementsFilter : RrxPromptElementsFilterNoReference
    {
        public override bool AllowElement(Element element)
        {
            return (element != null);
        }
    }
    #endregion Selection filters
}
