using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using Autodesk.Revit;
using Autodesk.Revit.DB;

using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData
{
  #region RrxSelectionData class

  /// <summary>
  /// Data container to store properties of element ids of based on selection or user options on highlight dialog
  /// </summary>
  public partial class RrxSelectionData: IDisposable
  {
#region Public Functions
    /// <summary>
    /// A selection of the given highlight context; the caller adds it to the context's selection
    /// data.
    /// </summary>
    public RrxSelectionData(RrxHighlightContext highlightContext)
    {
      mHighlightContext = highlightContext;
      mColor = Colors.kNone;
      mbIsRoom = false;
    }

    /// <summary>
    /// Copies the held items, element ids, colour, material and room flag from another selection. A
    /// null argument leaves this instance unchanged.
    /// </summary>
    public void op_Assign(RrxSelectionData data)
    {
      if (data != null)
      {
        // Cleared first so the copy replaces the current items instead of being appended to them.
        mData.Clear();
        for (int i = 0; i < data.mData.Count; i++)
          mData.Add(data.mData[i]);
        
        mElementIds.copyFrom(data.mElementIds);
        mColor = data.mColor;
        mMaterialId.setElement(data.mMaterialId);
        mbIsRoom = data.mbIsRoom;
        mPlaneToCurveArrayMap.deleteAll();
      }
    }

    /// <summary>
    /// Add given curves to highlight lines.
    /// </summary>
    /// <param name="curves">CurveArray which contains Curves which will be stored in variable mHighlightLines</param>
    /// <returns>Result of Add_Curves (ResultStatus.kOk - if it added given curves to lines, ResultStatus.kError - otherwise ) </returns>
    public ResultStatus addCurves(CurveArray curves)
    {
      if (curves == null)
        return ResultStatus.kError;

      // Collinear curves are joined before the plane is taken from them and before they are added
      // to the map and line list.
      ResultStatus resultStatus = RrxGeometryUtils.joinCollinearCurves(curves);

      // Lines are kept for every selection under Show_All. Under ShowSelectedRoomsOnly they are
      // kept only when this selection is not a room. Any other filter, including the unset value
      // -1, keeps none.
      if ((!mbIsRoom && mHighlightContext.HighlightFilter == HighlightFilter.kSelectedOnly)
        || mHighlightContext.HighlightFilter == HighlightFilter.kRoomAndSelected)
      {
        // This flag skips both the plane map and the line list, but the section box below still
        // receives the curves.
        if(!mHighlightContext.DoNotGenerateLines)
        {
          Plane plane = null;
          resultStatus = RrxGeometryUtils.getPlaneFromCurves(curves, ref plane);
          // Stays null when no plane can be found from the curves, and is then passed to
          // addCurveToPlanesMap as null.
          XYZ normal = null;
          if (plane != null)
            normal = plane.Normal;

          foreach (Curve curve in curves)
          {
            if (curve == null)
              continue;

            // this must be done first since planes to lines map is indexed using line plane
            resultStatus = RrxUtil.addCurveToPlanesMap(curve, normal, mPlaneToCurveArrayMap);
            mHighlightLines.Append(curve);
          }
        }
      }

      // Applies whatever the filter says, so the section box can cover curves that were not kept
      // as lines.
      if (mHighlightContext.isSectionBoxEnabled())
        mHighlightContext.SectionBox.add(curves);

      return resultStatus;
    }

    /// <summary>
    /// Determine whether Isolate is isolate on selection
    /// </summary>
    /// <returns>true if Isolate is selected based on inputs specified on user interface</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool isIsolateActiveOnSelection()
    {
      if (!mHighlightContext.IsolateElements)
        return false;

      IsolateAndSectionBox isolateAndSectionBox = mHighlightContext.IsolateAndSectionBox;

      // Selection modes exclude rooms, while room-separator modes apply to every selection. Any
      // other mode, including the unset value -1, gives false.
      if (isolateAndSectionBox == IsolateAndSectionBox.kSelectedIsolateOnly
        || IsolateAndSectionBox.kSelectedIsolateAndSectionBox == isolateAndSectionBox)
        return !mbIsRoom;
      else if (isolateAndSectionBox == IsolateAndSectionBox.kRoomIsolateOnly
        || IsolateAndSectionBox.kRoomIsolateAndSectionBox == isolateAndSectionBox)
        return true;

      return false;
    }

#endregion

#region Properties
    public RrxHighlightContext HighlightContext
    {
      get { return mHighlightContext; }
    }

    /// <summary>
    /// Get access to mData member variable which returns list of references to objects that are selected
    /// </summary>
    public List<RrxIHighlight> Data
    {
      get { return mData; }
    }

    /// <summary>
    /// Get selected element ids which will be highlighted. IMPORTANT: This property is cleared based on condition that are set based on properties specified on UI.
    /// </summary>
    public RrxElementIdArray ElementIds
    {
      get { return mElementIds; }
    }

    /// <summary>
    /// Get CurveArray object of lines that are generated on highlight i.e. CurveArray object that represents actual geometry of 'Highlight' or 'Geometry and Hatch' in resultant view.
    /// </summary>
    public CurveArray HighlightLines
    {
      get { return mHighlightLines; }
    }

    public RrxMap PlaneToCurveArrayMap
    {
      get { return mPlaneToCurveArrayMap; }
    }

    /// <summary>
    /// Get and Set Color for selection data.
    /// </summary>
    public Colors Color
    {
      get { return mColor; }
      set { mColor = value; }
    }

    /// <summary>
    /// Get Element id of material associated with this selection data
    /// </summary>
    public RrxElementId MaterialId
    {
      get { return mMaterialId; }
    }

    /// <summary>
    /// Get material associated with this selection data
    /// </summary>
    public Material Material
    {
      // Returns null when the element behind the material id is not a Material.
      get { return mMaterialId.getElement() as Material; }
    }

    /// <summary>
    /// Get and Set whether this selection data is of Room type or not
    /// </summary>
    public bool IsRoom
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return mbIsRoom; }
      [param: MarshalAs(UnmanagedType.U1)]
      set 
      {
        // Setting this flag also overwrites Color: yellow for rooms, black otherwise. Set Color
        // after IsRoom to keep another colour.
        mbIsRoom = value;
        if (value)
          mColor = Colors.kYellow;
        else
          mColor = Colors.kBlack;
      }
    }

#endregion

#region Private Data
    /// <summary>
    /// Must be set before addCurves or isIsolateActiveOnSelection runs, since both read it.
    /// </summary>
    protected RrxHighlightContext mHighlightContext = null;

    protected readonly List<RrxIHighlight> mData = new List<RrxIHighlight>();
    protected readonly RrxElementIdArray mElementIds = new RrxElementIdArray();
    protected readonly CurveArray mHighlightLines = new CurveArray();
    protected readonly RrxMap mPlaneToCurveArrayMap = new RrxMap();
    protected Colors mColor;
    protected readonly RrxElementId mMaterialId = new RrxElementId();
    protected bool mbIsRoom;
#endregion

#region Dispose function
    /// <summary>
    /// Only explicit disposal releases anything; with disposing false nothing is touched. The
    /// nested finally blocks make every Dispose call run even if an earlier one throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (!disposing)
        return;

      try
      {
        mMaterialId.Dispose();
      }
      finally
      {
        try
        {
          mPlaneToCurveArrayMap.Dispose();
        }
        finally
        {
          try
          {
            mHighlightLines.Dispose();
          }
          finally
          {
            mElementIds.Dispose();
          }
        }
      }
    }

    public void Dispose()
    {
        Dispose(true);
        // Explicit disposal has already released the held objects, so finalization is skipped.
        GC.SuppressFinalize(this);
    }
#endregion
  } // RrxSelectionData class
  #endregion
} // namespace Jalranix.RrxData
