/*
 * Gathers what one highlight pass produces and needs: the element ids it creates, which of them to
 * delete, isolate or make transparent, the curves drawn so far, and the options that steer the
 * pass. addCurves draws curves through BrxUtil.addCurvesToStream and files the new ids into these
 * lists. highlightQuantityDataArray hands the whole context to a quantity array so it can add its
 * own results. checkElementLimit asks the user once whether to go on when drawn lines plus ids
 * pass 10000, and keeps the answer in mCancel. reset empties the object for reuse, and Dispose
 * frees the owned arrays and view id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
    public partial class BrxHighlightContext : IDisposable
    {
        /// <summary>
        /// Algorithm the pass works for; op_Assign copies only this reference.
        /// </summary>
        protected          BrxAlgorithm              mAlgorithm                  = null;
        protected          HighlightMethod           mHighlightMethod            = HighlightMethod.kArea;
        protected          HighlightIsolateMethod    mHighlightIsolateMethod     = HighlightIsolateMethod.kRelatedElements;
        protected          HatchDetailLevel          mHatchDetailLevel           = HatchDetailLevel.kHatchDensity0;
        /// <summary>
        /// The four id lists are readonly, so their references stay fixed; reset clears them and
        /// op_Assign copies into them instead of replacing them.
        /// </summary>
        protected readonly BrxElementIdArray         mElementIds                 = new BrxElementIdArray();
        protected readonly BrxElementIdArray         mElementToDeleteIds         = new BrxElementIdArray();
        protected readonly BrxElementIdArray         mElementToIsolateIds        = new BrxElementIdArray();
        protected readonly BrxElementIdArray         mElementToSetTransparencyIds = new BrxElementIdArray();
        /// <summary>
        /// Curves drawn so far; its Size counts toward the 10000 limit in checkElementLimit
        /// together with mElementIds.
        /// </summary>
        protected readonly CurveArray                mHighlightLines             = new CurveArray();
        /// <summary>
        /// highlightQuantityDataArray can swap this flag for the length of one call.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] protected bool mbHighlightElements         = true;
        /// <summary>
        /// Together with mHighlightIsolateMethod being kRelatedElements, decides whether addCurves
        /// also puts new ids into mElementToIsolateIds.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] protected bool mbIsolateElements           = true;
        [MarshalAs(UnmanagedType.U1)] protected bool mbHighlightForGrid          = true;
        protected readonly  BrxElementId             mViewId                     = new BrxElementId();
        protected           BrxUiDialog              mDialog                     = null;
        /// <summary>
        /// Tri-state answer of the element limit prompt: kNone means not asked yet, kNo means the
        /// user chose to continue, kYes means the user chose to return. Only kNone lets
        /// checkElementLimit ask.
        /// </summary>
        protected           YesNo                    mCancel                     = YesNo.kNone;
        [MarshalAs(UnmanagedType.U1)] protected bool mbCountFacesForHighlightEnabled = false;
        protected           int                      mnTotalCountOfFacesForHighlight = 0;
        protected           DisplayStyle             mDisplayStyle = DisplayStyle.Undefined;

        private void  initializeMembers()
        {
          try
          {
          }
          finally {   }
        }

        /// <summary>
        /// Copies the algorithm reference and the contents of the four id lists; flags, methods,
        /// drawn lines, view id, dialog and cancel state keep their current values. A null argument
        /// leaves everything unchanged.
        /// </summary>
        public void op_Assign(BrxHighlightContext data)
        {
          if (data != null)
          {
            mAlgorithm = data.mAlgorithm;
            mElementIds.copyFrom(data.mElementIds);
            mElementToDeleteIds.copyFrom(data.mElementToDeleteIds);
            mElementToIsolateIds.copyFrom(data.mElementToIsolateIds);
            mElementToSetTransparencyIds.copyFrom(data.mElementToSetTransparencyIds);
          }
        }

        /// <summary>
        /// Draws the curves in blue through BrxUtil.addCurvesToStream, which receives
        /// mHighlightLines by ref and fills ids. The ids go into the element and to-delete lists
        /// whatever status came back.
        /// </summary>
        public ResultStatus addCurves(CurveArray curves, [MarshalAs(UnmanagedType.U1)] bool wideLine, int numSteps)
        {
          if (curves == null)
            return ResultStatus.kInvalidInput;

          List<ElementId> ids = new List<ElementId>();
          CurveArray curveArray = mHighlightLines;
          ResultStatus stat = BrxUtils.BrxUtil.addCurvesToStream(curves, BrxUtils.Colors.kBlue,  null, wideLine, numSteps, ids, ref curveArray);

          mElementIds.add(ids);
          mElementToDeleteIds.add(ids);

          // New ids are isolated only when isolating is on and the isolate method is
          // kRelatedElements; with any other method they are recorded but not isolated.
          if (mbIsolateElements && (mHighlightIsolateMethod == HighlightIsolateMethod.kRelatedElements))
          {
              mElementToIsolateIds.add(ids);
          }

          return stat;
        }

        /// <summary>
        /// Overload that draws lines that are not wide.
        /// </summary>
        public ResultStatus addCurves(CurveArray curves, int numSteps)
        {
          return addCurves(curves, false, numSteps);
        }

        /// <summary>
        /// Lets a quantity array highlight itself into this context, optionally overriding
        /// HighlightElements for that one call. For example, with bSetHighlightElements true,
        /// bHighlightElements false and the flag previously true, quantityDataArray.highlight sees
        /// false and the flag is true again on return.
        /// </summary>
        public ResultStatus highlightQuantityDataArray(
            BrxQuantityDataArray quantityDataArray,
            [MarshalAs(UnmanagedType.U1)] bool bSetHighlightElements,
            [MarshalAs(UnmanagedType.U1)] bool bHighlightElements)
        {
          if (quantityDataArray == null)
            return ResultStatus.kInvalidInput;

          bool bPrevHighlighElements = mbHighlightElements;
          if (bSetHighlightElements)
          {
            mbHighlightElements = bHighlightElements;
          }

          ResultStatus stat = quantityDataArray.highlight(this);

          if (bSetHighlightElements)
          {
            mbHighlightElements = bPrevHighlighElements;
          }

          return stat;
        }

        /// <summary>
        /// Prompts at most once until mCancel returns to kNone: the check runs only while mCancel
        /// is kNone and drawn lines plus element ids exceed 10000. For example, 9000 lines and 1500
        /// ids give 10500 and trigger it, while exactly 10000 does not.
        /// </summary>
        public void checkElementLimit()
        {
          if (mCancel == YesNo.kNone && mHighlightLines.Size + mElementIds.Size > 10000)
          {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            string text = string.Format(resourceManager.getString("TaskDialog_Highlight_Lines_Limit_MainInstructions"), 10000);

            // Without a resource manager or message text no dialog is shown and mCancel stays
            // kNone, so the next call checks again.
            if (resourceManager != null && text != null)
            {
              // The dialog is parented to the current UI dialog; only the Yes command link counts
              // as continuing, and any other result, cancel included, is taken as returning.
              if (BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(
                    BrxUiManager.instance().getCurrentDialog(),
                    resourceManager.getString("TaskDialog_Title_Highlight_Element_Limit"),
                    text,
                    null,
                    TaskDialogButtons.kYes,
                    resourceManager.getString("TaskDialog_Continue"),
                    resourceManager.getString("TaskDialog_Highlight_Element_Limit_Continue"),
                    resourceManager.getString("TaskDialog_Return"),
                    resourceManager.getString("TaskDialog_Highlight_Element_Limit_Return"),
                    null,
                    null,
                    null,
                    null,
                    TaskDialogButtons.kCancel) == TaskDialogButtons.kYes)
              {
                mCancel = YesNo.kNo;
              }
              else
                mCancel = YesNo.kYes;
            }
          }
        }

        /// <summary>
        /// Clears all lists and lines and returns the options to start values. The highlight
        /// method, isolate method and hatch level become undefined rather than the kArea,
        /// kRelatedElements and kHatchDensity0 of the field initializers. mViewId is not touched.
        /// </summary>
        public void reset()
        {
          mAlgorithm                      = null;
          mbHighlightElements             = true;
          mbIsolateElements               = true;
          mHighlightMethod                = HighlightMethod.kUndefined;
          mHighlightIsolateMethod         = HighlightIsolateMethod.kUndefined;
          mHatchDetailLevel               = HatchDetailLevel.kUndefined;
          mDialog                         = null;
          mCancel                         = YesNo.kNone;
          mbCountFacesForHighlightEnabled = false;
          mnTotalCountOfFacesForHighlight = 0;
          mDisplayStyle                   = DisplayStyle.Undefined;
          mbHighlightForGrid              = true;

          mElementIds.clear();
          mElementToDeleteIds.clear();
          mElementToIsolateIds.clear();
          mElementToSetTransparencyIds.clear();
          mHighlightLines.Clear();
        }

        public BrxAlgorithm  Algorithm
        {
          get { return this.mAlgorithm; }
          set { this.mAlgorithm = value; }
        }

        /// <summary>
        /// The list properties have no setter; callers can change the contents of the shared lists
        /// directly.
        /// </summary>
        public BrxElementIdArray  ElementIds
        {
          get { return this.mElementIds; }
        }

        public BrxElementIdArray ElementToDeleteIds
        {
          get { return this.mElementToDeleteIds; }
        }

        public BrxElementIdArray ElementToIsolateIds
        {
          get { return this.mElementToIsolateIds; }
        }

        public BrxElementIdArray ElementToSetTransparencyIds
        {
          get { return mElementToSetTransparencyIds; }
        }

        public CurveArray  HighlightLines
        {
          get { return this.mHighlightLines; }
        }

        public bool  HighlightElements
        {
          get { return this.mbHighlightElements; }
          set { this.mbHighlightElements = value; }
        }

        public bool IsolateElements
        {
            get { return mbIsolateElements; }
            set { mbIsolateElements = value; }
        }

        public HighlightMethod  HighlightMethod
        {
          get { return this.mHighlightMethod; }
          set { this.mHighlightMethod = value; }
        }

        public HighlightIsolateMethod  HighlightIsolateMethod
        {
          get { return this.mHighlightIsolateMethod; }
          set { this.mHighlightIsolateMethod = value; }
        }

        public DisplayStyle DisplayStyle
        {
          get { return this.mDisplayStyle; }
          set { this.mDisplayStyle = value; }
        }

        public HatchDetailLevel  HatchDetailLevel
        {
          get { return this.mHatchDetailLevel; }
          set { this.mHatchDetailLevel = value; }
        }

        public BrxElementId  ViewId
        {
          get { return this.mViewId; }
        }

        public BrxUiDialog  Dialog
        {
          get { return this.mDialog; }
          set { this.mDialog = value; }
        }

        /// <summary>
        /// Callers can also set this, for example back to kNone so checkElementLimit asks again.
        /// </summary>
        public YesNo  Cancel
        {
          get { return this.mCancel; }
          set { this.mCancel = value; }
        }

        public bool CountFacesForHighlightEnabled
        {
          get { return mbCountFacesForHighlightEnabled; }
          set { mbCountFacesForHighlightEnabled = value; }
        }
        
        public int TotalCountOfFacesForHighlight
        {
          get { return mnTotalCountOfFacesForHighlight; }
          set { mnTotalCountOfFacesForHighlight = value; }
        }
        
        public bool HighlightForGrid
        {
            get { return mbHighlightForGrid; }
            set { mbHighlightForGrid = value; }
        }
        
        /// <summary>
        /// Each owned object is disposed inside nested finally blocks, so a failure in one disposal
        /// still lets the rest run. The order is view id, lines, transparency, isolate, delete,
        /// then element ids.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    mViewId.Dispose();
                }
                finally
                {
                    try
                    {
                        mHighlightLines.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mElementToSetTransparencyIds.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mElementToIsolateIds.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mElementToDeleteIds.Dispose();
                                }
                                finally
                                {
                                    mElementIds.Dispose();
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
          Dispose(true);
          GC.SuppressFinalize(this);
        }
    }
}
