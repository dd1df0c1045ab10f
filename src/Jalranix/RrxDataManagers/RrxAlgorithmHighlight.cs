/*
 * Base class for highlight algorithms. It holds the per-instance highlight context and static
 * hatch state (family symbol, placed instance, family document and two temporary material ids)
 * that every instance shares. init and end refuse to run until a context has been assigned.
 * resetFillHighlight removes that shared state from the model. hideFillHatchIfNeeded hides the
 * placed hatch in the context's view whenever the mode is not fill.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxDataManagers
{
    public class RrxAlgorithmHighlight : RrxAlgorithm
    {
        /// <summary>
        /// Assign this through HighlightContext before calling init or end. Both return
        /// kNullReference while it is null and do not reach the base class.
        /// </summary>
        protected RrxHighlightContext mHighlightContext = null;
        /// <summary>
        /// These hatch fields are static, so one symbol, instance and family document is shared by
        /// all highlight algorithm instances until resetFillHighlight clears them.
        /// </summary>
        public static FamilySymbol mHatchSymbolType = null;
        public static FamilyInstance mHatchInstance = null;
        public static Document mHatchDocument = null;
        /// <summary>
        /// This Id is a new Material Id temporary cretaed in the RrxDynamic renderization.
        /// That means, the MaterialId of RoomInnerColors in the Rendering.
        /// </summary>
        public static ElementId mRoomMatId = null;
        /// <summary>
        /// Same that mRoomMatId, but a solution for Elements.
        /// </summary>
        public static ElementId mElementMatId = null;

        public RrxAlgorithmHighlight() : base()
        {
        }

        public override ResultStatus init()
        {
            if (mHighlightContext == null)
                return ResultStatus.kNullReference;

            base.init();
            // This is assigned after base.init, so it overrides any step number the base sets.
            mStepNumber = 500;
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            if (mHighlightContext == null)
                return ResultStatus.kNullReference;

            base.end();

            return ResultStatus.kOk;
        }

        public RrxHighlightContext HighlightContext
        {
            get { return mHighlightContext; }
            set { mHighlightContext = value; }
        }

        public static void resetFillHighlight()
        {
            if (mHatchInstance != null)
            {
                // The instance is deleted from the current context's document, not from
                // mHatchDocument.
                RrxContext.currentContext().document().Delete(mHatchInstance.Id);
            }
            if (mHatchDocument != null)
            {
                // Closes the family document without saving it. The field is nulled at once so a
                // second reset does not close it again.
                mHatchDocument.Close(false);
                mHatchDocument = null;
            }
            // These four fields are cleared even when nothing was placed, so the next highlight
            // starts from no cached state.
            mHatchSymbolType = null;
            mHatchInstance = null;
            mRoomMatId = null;
            mElementMatId = null;
        }

        protected string getFamilyPath()
        {
            string retFamilyPath = string.Empty;

            IDictionary<string, string> libPaths = RrxContext.currentContext().application().GetLibraryPaths();
            // If no library path is registered under this key, the method returns an empty string.
            if (!libPaths.ContainsKey("Roombook Library"))
                return retFamilyPath;

            // The backslash is appended so callers can concatenate a family file name directly.
            retFamilyPath = libPaths["Roombook Library"] + "\\";
            return retFamilyPath;
        }

        protected void hideFillHatchIfNeeded()
        {
            if (mHatchInstance != null)
            {
                if (mHighlightContext != null && mHighlightContext.ViewId != null)
                {
                    View theView = mHighlightContext.ViewId.getElement() as View;
                    // The hatch is hidden only when the current mode is not kFill. In fill mode it
                    // stays visible, and nothing happens without a view element or a placed
                    // instance.
                    if (theView != null && mHighlightContext.HighlightMode != HighlightMode.kFill)
                    {
                        List<ElementId> elementIds = new List<ElementId>();
                        elementIds.Add(mHatchInstance.Id);
                        theView.HideElements(elementIds);
                    }
                }
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // This class holds no disposable resources of its own, so both paths only forward the
            // flag to the base class.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
