using System;

using Autodesk.Revit.DB;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// Keeps the 3D view the add-in computes geometry in (found by its name, created on demand)
    /// and the view that was active before a command switched views. reset forgets both, so the
    /// next request looks them up again in the current document.
    /// </summary>
    public class RrxViewsManager : IDisposable
    {
        public const string TemporaryViewName = "{3D - Jalranix}";

        private static RrxViewsManager mpManager = null;
        private View3D mTemporary3DView;
        private View mOriginalView;

        public static RrxViewsManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new RrxViewsManager();
            }
            return mpManager;
        }

        public void reset()
        {
            mTemporary3DView = null;
            mOriginalView = null;
        }

        /// <summary>
        /// The non-template views of the current document, as the dialogs list them: the name
        /// shown is the view's name.
        /// </summary>
        public System.Collections.Generic.List<RrxViewData> Views
        {
            get
            {
                var views = new System.Collections.Generic.List<RrxViewData>();
                Document document = RrxContext.currentContext() != null ? RrxContext.currentContext().document() : null;
                if (document == null)
                    return views;
                foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(View)))
                {
                    if (element is View v && !v.IsTemplate)
                    {
                        views.Add(new RrxViewData { viewName = v.Name, nameForUi = v.Name, uniqueId = v.UniqueId, viewType = v.ViewType,
                            elementId = v.Id, displayStyle = v.DisplayStyle });
                    }
                }
                return views;
            }
        }

        /// <summary>
        /// The room book shows its surfaces in plans, sections, elevations and 3D views; other
        /// modules and view types are not supported.
        /// </summary>
        public ResultStatus checkViewSupportByModule(ViewType viewType, Modules module)
        {
            if (module != Modules.kRoomQuantities && module != Modules.kRoomBookInternational && module != Modules.kRoomBookInternational_Excel)
                return ResultStatus.kNotImplementedYet;
            if (viewType == ViewType.FloorPlan || viewType == ViewType.CeilingPlan || viewType == ViewType.ThreeD
                || viewType == ViewType.Section || viewType == ViewType.Elevation)
                return ResultStatus.kOk;
            return ResultStatus.kInvalidInput;
        }

        /// <summary>The name the dialogs list the active view under; empty without an active view.</summary>
        public string getActiveViewNameForUi()
        {
            Autodesk.Revit.UI.UIDocument uiDocument = RrxContext.currentContext() != null ? RrxContext.currentContext().uiDocument() : null;
            return (uiDocument != null && uiDocument.ActiveView != null) ? uiDocument.ActiveView.Name : string.Empty;
        }

        /// <summary>
        /// Looks for a non-template 3D view of the temporary name in the current document.
        /// </summary>
        public ResultStatus findTemporary3DView(ref View view)
        {
            view = null;
            Document document = RrxContext.currentContext() != null ? RrxContext.currentContext().document() : null;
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
            Document document = RrxContext.currentContext() != null ? RrxContext.currentContext().document() : null;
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

        public ResultStatus setTemporary3DViewSectionBoxEnable(bool bEnable)
        {
            View view = null;
            ResultStatus status = findTemporary3DView(ref view);
            View3D view3D = view as View3D;
            if (view3D != null)
                view3D.IsSectionBoxActive = bEnable;
            return status;
        }

        /// <summary>
        /// Remembers the active view so resetToOriginalView can return to it.
        /// </summary>
        public ResultStatus cacheOpenViews()
        {
            Autodesk.Revit.UI.UIDocument uiDocument = RrxContext.currentContext().uiDocument();
            if (uiDocument == null)
                return ResultStatus.kNullReference;
            mOriginalView = uiDocument.ActiveView;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// With bRememberActiveView the view active before is kept for resetToOriginalView, unless
        /// one is kept already.
        /// </summary>
        public ResultStatus setActiveView(View view, bool bRememberActiveView)
        {
            Autodesk.Revit.UI.UIDocument uiDocument = RrxContext.currentContext().uiDocument();
            if (uiDocument == null || view == null)
                return ResultStatus.kNullReference;
            if (bRememberActiveView && mOriginalView == null)
                mOriginalView = uiDocument.ActiveView;
            uiDocument.ActiveView = view;
            return ResultStatus.kOk;
        }

        public ResultStatus resetToOriginalView()
        {
            Autodesk.Revit.UI.UIDocument uiDocument = RrxContext.currentContext().uiDocument();
            if (uiDocument == null || mOriginalView == null)
                return ResultStatus.kNotSet;
            uiDocument.ActiveView = mOriginalView;
            mOriginalView = null;
            return ResultStatus.kOk;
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
