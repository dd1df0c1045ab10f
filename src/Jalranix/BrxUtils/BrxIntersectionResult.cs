/*
 * Holds one parameter value for a point on a curve, set by the constructor.
 */
using System.Xml.Serialization;
using System.Security.Permissions;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxUtils
{
  public struct BrxIntersectionResult
  {
    public double ParameterOfPoint;

    public BrxIntersectionResult(double pointParam)
    {
      ParameterOfPoint = pointParam;
    }
  }
}
