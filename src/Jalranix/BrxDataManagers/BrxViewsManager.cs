using System;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Keeps the 3D view the add-in computes geometry in (found by its name, created on demand)
    /// and the view that was active before a command switched views. reset forgets both, so the
    /// next request looks them up again in the current document.
    /// </summary>
    public partial class BrxViewsManager : IDisposable
    {
        public const string TemporaryViewName = "{3D - Jalranix}";

        private static BrxViewsManager mpManager = null;
        private View3D mTemporary3DView;
        private View mOriginalView;

        public static BrxViewsManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new BrxViewsManager();
            }
            return mpManager;
        }

        public void reset()
        {
            mTemporary3DView = null;
            mOriginalView = null;
        }

        /// <summary>
        /// Looks for a non-template 3D view of the temporary name in the current document.
        /// </summary>
        public ResultStatus findTemporary3DView(ref View view)
        {
            view = null;
            Document document = BrxContext.currentContext() != null ? BrxContext.currentContext().document() : null;
            if (document == null)
                return ResultStatus.kNullReference;
            if (mTemporary3DView != null && mTemporary3DView.Document == document)
            {
                view = mTemporary3DView;
                return ResultStatus.kOk;
            }
            FilteredElementCollector collector = new FilteredElementCollector(document);
            foreach (Element element in collector.OfClass(typeof(View3D)))
            {
                View3D view3D = element as View3D;
                if (view3D != null && !view3D.IsTemplate && view3D.Name == TemporaryViewName)
                {
                    mTemporary3DView = view3D;
                    view = view3D;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }

        public ResultStatus getTemporary3DView(ref View view)
        {
            return getTemporary3DView(ref view, ViewDetailLevel.Fine);
        }

        /// <summary>
        /// Finds the temporary 3D view or, while the document can be modified, creates it as an
        /// isometric view; its detail level is set to detailLevel.
        /// </summary>
        public ResultStatus getTemporary3DView(ref View view, ViewDetailLevel detailLevel)
        {
            ResultStatus status = findTemporary3DView(ref view);
            Document document = BrxContext.currentContext() != null ? BrxContext.currentContext().document() : null;
            if (status == ResultStatus.kNotFound && document != null && document.IsModifiable)
            {
                ElementId viewFamilyTypeId = null;
                FilteredElementCollector collector = new FilteredElementCollector(document);
                foreach (Element element in collector.OfClass(typeof(ViewFamilyType)))
                {
                    ViewFamilyType viewFamilyType = element as ViewFamilyType;
                    if (viewFamilyType != null && viewFamilyType.ViewFamily == ViewFamily.ThreeDimensional)
                    {
                        viewFamilyTypeId = viewFamilyType.Id;
                        break;
                    }
                }
                if (viewFamilyTypeId == null)
                    return ResultStatus.kNotFound;
                mTemporary3DView = View3D.CreateIsometric(document, viewFamilyTypeId);
                mTemporary3DView.Name = TemporaryViewName;
                view = mTemporary3DView;
                status = ResultStatus.kOk;
            }
            if (status == ResultStatus.kOk && view != null && document != null && document.IsModifiable && view.DetailLevel != detailLevel)
            {
                view.DetailLevel = detailLevel;
            }
            return status;
        }

        /// <summary>
        /// Remembers the active view so resetToOriginalView can return to it.
        /// </summary>
        public ResultStatus cacheOpenViews()
        {
            Autodesk.Revit.UI.UIDocument uiDocument = BrxContext.currentContext().uiDocument();
            if (uiDocument == null)
                return ResultStatus.kNullReference;
            mOriginalView = uiDocument.ActiveView;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The view active before is kept for resetToOriginalView, unless one is kept already.
        /// </summary>
        public ResultStatus setActiveView(View view)
        {
            Autodesk.Revit.UI.UIDocument uiDocument = BrxContext.currentContext().uiDocument();
            if (uiDocument == null || view == null)
                return ResultStatus.kNullReference;
            if (mOriginalView == null)
                mOriginalView = uiDocument.ActiveView;
            uiDocument.ActiveView = view;
            return ResultStatus.kOk;
        }

        public ResultStatus resetToOriginalView()
        {
            Autodesk.Revit.UI.UIDocument uiDocument = BrxContext.currentContext().uiDocument();
            if (uiDocument == null || mOriginalView == null)
                return ResultStatus.kNotSet;
            uiDocument.ActiveView = mOriginalView;
            mOriginalView = null;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The floor plan views of the current document with the elevation of their level, as
        /// (view id, elevation) pairs; null without a document.
        /// </summary>
        public BrxArray getViewElevationArray()
        {
            Document document = BrxContext.currentContext() != null ? BrxContext.currentContext().document() : null;
            if (document == null)
                return null;
            BrxArray viewElevationArray = new BrxArray();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            foreach (Element element in collector.OfClass(typeof(ViewPlan)))
            {
                ViewPlan viewPlan = element as ViewPlan;
                if (viewPlan == null || viewPlan.IsTemplate || viewPlan.GenLevel == null)
                    continue;
                BrxIntDoubleId viewHeight = new BrxIntDoubleId();
                viewHeight.mnId1 = viewPlan.Id.IntegerValue;
                viewHeight.mdId2 = viewPlan.GenLevel.Elevation;
                viewElevationArray.add(viewHeight);
            }
            return viewElevationArray;
        }

        public static string getDisplayStyleName(DisplayStyle displayStyle)
        {
            return displayStyle.ToString();
        }

        /// <summary>
        /// Inverse of getDisplayStyleName; an unknown name gives HLR, the views' default style.
        /// </summary>
        public static DisplayStyle getDisplayStyleFromString(string displayStyleName)
        {
            DisplayStyle displayStyle;
            if (displayStyleName != null && Enum.TryParse(displayStyleName, out displayStyle))
                return displayStyle;
            return DisplayStyle.HLR;
        }

        public void Dispose()
        {
            reset();
        }
    }
}
