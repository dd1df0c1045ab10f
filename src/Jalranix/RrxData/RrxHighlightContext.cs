using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using Autodesk.Revit;
using Autodesk.Revit.DB;

using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxData
{
  #region RrxHighlightContext class

  /// <summary>
  /// Most important data container that stores variable necessary for performing Highlight or Remove Stamp functionality.
  /// </summary>
  public partial class RrxHighlightContext: IDisposable
  {
#region Private Variables

    protected RrxAlgorithm mAlgorithm;
    protected HighlightMethod mHighlightMethod;
    protected IsolateAndSectionBox mIsolateAndSectionBox;

    // these arrays are needed to be defined for each context since deletion and creation of elements
    // should be parallel

    /// <summary>
    /// All the elements are copied to list mFurnitureElementIds to easily Delete them from a View (in method RrxTranUtilities.deleteElements)
    /// </summary>
    protected readonly RrxElementIdArray mFurnitureElementIds = new RrxElementIdArray();


    protected readonly RrxElementIdArray mElementToDeleteIds = new RrxElementIdArray();
    protected readonly RrxElementIdArray mElementToIsolateIds = new RrxElementIdArray();

    protected bool mbHighlightElements;
    protected bool mbIsolateElements;

    protected readonly RrxElementId mViewId = new RrxElementId();

    /// <summary>
    /// (YesNo)(-1) means the user has not been asked yet. checkElementLimit asks only in that state
    /// and then stores RRX_NO for Continue or RRX_YES for Return.
    /// </summary>
    protected Jalranix.RrxEnums.YesNo mCancel;

    protected bool mbCountFacesForHighlightEnabled;
    protected int mnTotalCountOfFacesForHighlight;
    protected readonly List<RrxSelectionData> mSelectionData = new List<RrxSelectionData>();

    /// <summary>
    /// Instance of RrxBoundingBoxXYZ that holds bounding boxes of section box and it is built based on click for Remove Stamping (RrxCommand41) in Isolate mode or Isolate and Section Box mode, but only if the select element is only one.
    /// </summary>
    protected readonly RrxBoundingBoxXYZ mSectionBox = new RrxBoundingBoxXYZ();

    /// <summary>
    /// This is a list of pairs, not a dictionary, so the same plane can appear more than once and
    /// the pairs keep the order they were added in.
    /// </summary>
    protected List<KeyValuePair<Autodesk.Revit.DB.Plane, HighLightCurves>> mCurvesDict;

    /// <summary>
    /// Detail level of highlight.
    /// </summary>
    protected HatchDetailLevel mHatchDetailLevel;

    protected HighlightFilter mHighlightFilter;

    /// <summary>
    /// Highlight mode as individual elements or as one single merged entity.
    /// </summary>
    protected HighlightMode mHighlightMode;

    protected bool mbDoNotGenerateLines;

    protected bool mbCheckViewVisibility;
#endregion

#region Private Functions
    /// <summary>
    /// Disposes each selection but leaves it in the list. Null entries are skipped.
    /// </summary>
    private void disposeSelectionData()
    {
      for (int i = 0; i < mSelectionData.Count; i++)
      {
        RrxSelectionData selectionData = mSelectionData[i];
        if (selectionData != null)
          selectionData.Dispose();
      }
    }
#endregion

#region Public Functions
    /// <summary>
    /// Counts highlight lines plus element ids across all selections. For example, 6,000 lines and
    /// 4,500 ids give 10,500, which is above 10,000 and leads to the prompt. A total of exactly
    /// 10,000 does not.
    /// </summary>
    public void checkElementLimit()
    {
      int nElementCount = 0;
      for (int i = 0; i < mSelectionData.Count; i++)
      {
        RrxSelectionData selectionData = mSelectionData[i];
        if (selectionData != null)
          nElementCount += selectionData.HighlightLines.Size + selectionData.ElementIds.Size;
      }

      // The prompt is shown at most once between resets, because any answer moves mCancel off -1.
      if( mCancel == (YesNo)(-1) && nElementCount > 10000)
      {
        RrxResourceManager resourceManager = RrxResourceManagerProvider
                                            .getResourceManager(Modules.kRrxBase);
        // The limit is formatted into the main instruction text.
        string caption = string.Format(resourceManager.getString("TaskDialog_Highlight_Element_Limit_MainInstructions"), 10000);

        if (resourceManager != null && caption != null)
        {
          // Only an Ok result counts as Continue. Any other result, including closing the dialog,
          // counts as Return.
          if (RrxUiManager.instance().showTaskDialog_OptionsCommandLinks(RrxUiManager.instance().getCurrentDialog(),
                    resourceManager.getString("TaskDialog_Title_Highlight_Element_Limit"),
                    caption,
                    null,
                    TaskDialogButtons.kOk,
                    resourceManager.getString("TaskDialog_Continue"),
                    resourceManager.getString("TaskDialog_Highlight_Element_Limit_Continue"),
                    resourceManager.getString("TaskDialog_Return"),
                    resourceManager.getString("TaskDialog_Highlight_Element_Limit_Return"),
                    null, null, null, null, TaskDialogButtons.kCancel) == TaskDialogButtons.kOk)
            mCancel = YesNo.kNo;
          else
            mCancel = YesNo.kYes;
        }
      }
    }

    /// <summary>
    /// Determine whether context has any element ids added to one of any SelectionData objects. Function considers SelectionData objects from the front of the list to the input
    /// </summary>
    /// <returns> true if some element is added else returns false</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasSelection()
    {
      // Counts element ids only, not highlight lines, so selections holding only lines report
      // false. An empty list or a list of nulls also gives false.
      int nElementCount = 0;

      int i = 0;
      int count = mSelectionData.Count;
      if (count > 0)
      {
        for (; i < count; i++)
        {
          RrxSelectionData selectionData = mSelectionData[i];
          if (selectionData != null)
            nElementCount += selectionData.ElementIds.Size;
        }

        return nElementCount > 0 ? true : false;
      }

      return false;
    }

    /// <summary>
    /// Copies the algorithm, the three id lists and the DoNotGenerateLines flag. The highlight
    /// options, such as filter, mode, method and section box, are not copied.
    /// </summary>
    public void op_Assign(RrxHighlightContext data)
    {
      if(data != null)
      {
        mAlgorithm = data.mAlgorithm;
        mFurnitureElementIds.copyFrom(data.mFurnitureElementIds);
        mElementToDeleteIds.copyFrom(data.mElementToDeleteIds);
        mElementToIsolateIds.copyFrom(data.mElementToIsolateIds);
        mbDoNotGenerateLines = data.mbDoNotGenerateLines;
        
        for (int i = 0; i < data.mSelectionData.Count; i++)
        {
          RrxSelectionData selectionData = data.mSelectionData[i];
          if (selectionData != null)
          {
            RrxSelectionData selData = new RrxSelectionData(this);
            if (selData != null)
            {
              selData.op_Assign(selectionData);
              mSelectionData.Add(selData);
            }
          }
        }
      }
    }

    /// <summary>
    /// True in the modes that build a section box, around the room or the selection.
    /// </summary>
    public bool isSectionBoxEnabled()
    {
      return mIsolateAndSectionBox == IsolateAndSectionBox.kRoomIsolateAndSectionBox
        || mIsolateAndSectionBox == IsolateAndSectionBox.kRoomSectionBoxOnly
        || mIsolateAndSectionBox == IsolateAndSectionBox.kSelectedIsolateAndSectionBox
        || mIsolateAndSectionBox == IsolateAndSectionBox.kSelectedSectionBoxOnly;
    }

    /// <summary>
    /// Add given lines to highlight lines. Also if user passes parameter to build Section box, build a section box.
    /// </summary>
    /// <param name="plane">Plane on which the given curves lie</param>
    /// <param name="highlightCurves">Curves which will be stored in variable mCurvesDict</param>
    /// <returns>ResultStatus.kOk - if curves were processed, ResultStatus.kError - otherwise</returns>
    public ResultStatus addCurves(Plane plane, HighLightCurves highlightCurves)
    {
      if (plane == null)
        return ResultStatus.kError;

      if (highlightCurves == null)
        return ResultStatus.kError;

      // Same filter rule as for selection lines: Show_All keeps every pair, and
      // ShowSelectedRoomsOnly keeps only non-room curves.
      if ((!highlightCurves.isRoom && mHighlightFilter == HighlightFilter.kSelectedOnly) || mHighlightFilter == HighlightFilter.kRoomAndSelected)
      {
        KeyValuePair<Autodesk.Revit.DB.Plane, HighLightCurves> pair = new KeyValuePair<Autodesk.Revit.DB.Plane, HighLightCurves>(plane, highlightCurves);
        mCurvesDict.Add(pair);
      }

      // The section box grows from every call that passes the null checks, whatever the filter.
      if (isSectionBoxEnabled())
        mSectionBox.add(highlightCurves.cArrArray);

      return ResultStatus.kOk;
    }


    /// <summary>
    /// Enum options are set to -1 to mean not chosen, and highlight and isolate both default to
    /// true. Selection entries are only removed from the list here, not disposed.
    /// </summary>
    public void reset()
    {
      mAlgorithm = null;
      mbHighlightElements = true;
      mbIsolateElements = true;

      mHighlightMethod = (HighlightMethod)(-1);
      mIsolateAndSectionBox = (IsolateAndSectionBox)(-1);
      mCancel = (YesNo)(-1);
      mbCountFacesForHighlightEnabled = false;
      mnTotalCountOfFacesForHighlight = 0;
      mHatchDetailLevel = (HatchDetailLevel)(-1);
      mHighlightFilter = (HighlightFilter)(-1);
      mHighlightMode = (HighlightMode)(-1);

      mbDoNotGenerateLines = false;

      // The readonly containers are emptied in place, so references obtained earlier through the
      // properties stay attached to this context.
      mSectionBox.reset();
      mElementToIsolateIds.clear();
      mSelectionData.Clear();
      mElementToDeleteIds.clear();
      mFurnitureElementIds.clear();

      // reset to initial state
      if (mCurvesDict != null)
      {
        var curvesDict = mCurvesDict as IDisposable;
        if (curvesDict != null)
          curvesDict.Dispose();
        mCurvesDict = null;
      }

      // A new list is assigned, so a list taken earlier from CurvesDict keeps its old pairs.
      mCurvesDict = new List<KeyValuePair<Autodesk.Revit.DB.Plane, HighLightCurves>>();
    }

#endregion

#region Properties

    /// <summary>
    /// Get and Set pointer to instance of RrxAlgorithm class that defines feature related functionality and data structures
    /// </summary>
    public RrxAlgorithm Algorithm
    {
      get { return mAlgorithm; }
      set { mAlgorithm = value; }
    }

    
    /// <summary>
    /// Get all the elements used to make 'Highlight' or 'Geometry and Hatch' visible in a resultant view.
    /// </summary>
    public RrxElementIdArray FurnitureElementIds
    {
      get { return mFurnitureElementIds; }
    }

    /// <summary>
    /// Get all the elements that are going to be deleted as part of a execution of RrxHighlightCommand class.
    /// </summary>
    public RrxElementIdArray ElementToDeleteIds
    {
      get { return mElementToDeleteIds; }
    }

    /// <summary>
    /// Get all the elements that are going to be isolated as part of a execution of RrxHighlightCommand class.
    /// </summary>
    public RrxElementIdArray ElementToIsolateIds
    {
      get { return mElementToIsolateIds; }
    }

    /// <summary>
    /// Get and Set flag whether elements are highlighted or not
    /// </summary>
    public bool HighlightElements
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbHighlightElements; }
      [param:MarshalAs(UnmanagedType.U1)]
      set { mbHighlightElements = value; }
    }

    /// <summary>
    /// Get and Set flag whether elements are isolated or not
    /// </summary>
    public bool IsolateElements
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbIsolateElements; }
      [param:MarshalAs(UnmanagedType.U1)]
      set { mbIsolateElements = value;}
    }

    /// <summary>
    /// Get and Set HighlightMethod flag efines what highlight method is selected on the ui.
    /// </summary>
    public HighlightMethod HighlightMethod
    {
      get { return mHighlightMethod; }
      set { mHighlightMethod = value; }
    }

    /// <summary>
    /// Get and Set IsolateAndSectionBox defines whether Isolate mode or Isolate and Section box mode and in what context is active i.e. on ALL, on Selection, on Selected Room Separator.
    /// </summary>
    public IsolateAndSectionBox IsolateAndSectionBox
    {
      get { return mIsolateAndSectionBox; }
      set { mIsolateAndSectionBox = value; }
    }

    /// <summary>
    /// Get Element which represents 3d View where stamping is performed
    /// </summary>
    public RrxElementId ViewId
    {
      get { return mViewId; }
    }

    /// <summary>
    /// Get and Set whether user selects 'Continue' or 'Return' after seeing the dialog if Element Count Limit exceeds.
    /// </summary>
    public YesNo Cancel
    {
      get { return mCancel; }
      set { mCancel = value; }
    }

    /// <summary>
    /// Get and Set whether normal count is counted also
    /// </summary>
    public bool CountFacesForHighlightEnabled
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbCountFacesForHighlightEnabled; }
      [param:MarshalAs(UnmanagedType.U1)]
      set { mbCountFacesForHighlightEnabled = value;}
    }

    /// <summary>
    /// Get and Set total number of faces due to which Revit elements like floors, roofs, etc were highlighted
    /// </summary>
    public int TotalCountOfFacesForHighlight
    {
      get { return mnTotalCountOfFacesForHighlight; }
      set { mnTotalCountOfFacesForHighlight = value; }
    }

    /// <summary>
    /// Get SelectionData objects (list of property data for the element ids which are being stamped by the RrxHighlightCommand instance).
    /// Property data contains information on Element categories that are forming single highlight entity, as well as material, color and type of highlight lines
    /// </summary>
    public List<RrxSelectionData> SelectionData
    {
      get {return mSelectionData;}
    }

    /// <summary>
    /// Get dictionary of planes and highlight lines which belong to elements that lie on specified planes in a dictionary as list of pairs.
    /// </summary>
    public List<KeyValuePair<Autodesk.Revit.DB.Plane, HighLightCurves>> CurvesDict
    {
      // Assigning here replaces the list until the next reset, which installs a new empty one.
      get { return mCurvesDict; }
      set { mCurvesDict = value; }
    }

    /// <summary>
    /// Get instance of RrxBoundingBoxXYZ that holds bounding boxes of section box and it is built based on click for Remove Stamping (RrxCommand41) in Isolate mode or Isolate and Section Box mode, but only if the select element is only one.
    /// </summary>
    public RrxBoundingBoxXYZ SectionBox
    {
      get { return mSectionBox; }
    }

    /// <summary>
    /// Get and Set detail level of highlight.
    /// </summary>
    public HatchDetailLevel HatchDetailLevel
    {
      get { return mHatchDetailLevel; }
      set { mHatchDetailLevel = value; }
    }

    public HighlightFilter HighlightFilter
    {
      get { return mHighlightFilter; }
      set { mHighlightFilter = value; }
    }

    /// <summary>
    /// Get and Set highlight mode as individual elements or as one single merged entity.
    /// </summary>
    public HighlightMode HighlightMode
    {
      get { return mHighlightMode; }
      set { mHighlightMode = value; }
    }

    public bool CheckViewVisibility
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbCheckViewVisibility; }
      [param: MarshalAs(UnmanagedType.U1)]
      set { mbCheckViewVisibility = value; }
    }

    public bool DoNotGenerateLines
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbDoNotGenerateLines; }
      [param: MarshalAs(UnmanagedType.U1)]
      set { mbDoNotGenerateLines = value; }
    }
#endregion

#region Dispose Function
    /// <summary>
    /// Selections are disposed first, then the section box, the view id and the three id arrays.
    /// Each step runs even if an earlier one throws. The curve list and the algorithm are not
    /// disposed here.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (!disposing)
        return;

      try
      {
        disposeSelectionData();
      }
      finally
      {
        try
        {
          mSectionBox.Dispose();
        }
        finally
        {
          try
          {
            mViewId.Dispose();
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
                mFurnitureElementIds.Dispose();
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
#endregion
  } // RrxHighlightContext class
  #endregion
} // namespace Jalranix.RrxData
