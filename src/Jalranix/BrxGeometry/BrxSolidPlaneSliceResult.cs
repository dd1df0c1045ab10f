/*
 * Bundles three values into one struct: a face, loops of curves as a CurveArrArray, and a
 * BrxGeProfile, each stored exactly as the constructor receives it.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxGeometry
{
  public struct BrxSolidPlaneSliceResult
  {
    public Face SliceFace;
    public CurveArrArray SliceProfile;
    public BrxGeProfile SliceProfileXOY;

    public BrxSolidPlaneSliceResult(Face sliceFace, CurveArrArray sliceProf, BrxGeProfile sliceProfXOY)
    {
      SliceFace = sliceFace;
      SliceProfile = sliceProf;
      SliceProfileXOY = sliceProfXOY;
    }
  }
}
