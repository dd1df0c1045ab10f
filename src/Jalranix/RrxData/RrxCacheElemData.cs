using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
  #region RrxCacheElemData
  /// <summary>
  /// A data element to store a Element, the Element's stacked wall and its body.
  /// </summary>
  public class RrxCacheElemData
  {
    #region Member Variables
    public Element mElement;
    public Element mStackedWall;
    public RrxBody mBody;
    public RrxCacheElementData mCacheData;

    #endregion

    #region Constructors
    public RrxCacheElemData()
    {
      mElement = null;
      mStackedWall = null;
      mBody = null;
      mCacheData = null;
    }

    #endregion
  }
  #endregion
}
