/*
 * Decides whether a Revit face counts as a side face and returns kOk or kInvalidData. For
 * kSideNoEndPointFaces with no curve set yet, validate takes the curve from the element passed in
 * interpretedValue, caches it and derives tangent directions at both ends, and later calls reuse
 * them. Only faces of type PlanarFace can pass. Both types reject horizontal faces, and
 * kSideNoEndPointFaces also rejects faces whose normal runs along either end tangent.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;

namespace Jalranix.RrxUtils
{
    public class RrxRevitFaceValidation : Jalranix.RrxData.RrxProperties.RrxIDataValidation
    {
        public enum EType : int
        {
            kInvalid = -1,
            kSideNoEndPointFaces, // any side faces for certain families 
            kSideFaces,            // any side faces
        };

        protected Autodesk.Revit.DB.Curve mCurve;
        protected EType mType;
        /// <summary>
        /// Tangent direction at the curve's start, filled by validate; a face with a normal
        /// parallel to it is treated as an end face.
        /// </summary>
        protected Autodesk.Revit.DB.XYZ mNormalStartPoint;
        protected Autodesk.Revit.DB.XYZ mNormalEndPoint;

        public RrxRevitFaceValidation(EType type)
        {
            mType = type;
            mCurve = null;
            mNormalStartPoint = null;
            mNormalEndPoint = null;
        }

      
        public virtual Jalranix.RrxEnums.ResultStatus validate(object value, ref object interpretedValue)
        {
            Autodesk.Revit.DB.Face face = value as Autodesk.Revit.DB.Face;
            if (face == null)
                return Jalranix.RrxEnums.ResultStatus.kInvalidData;
            // This block runs only while no curve is cached, so the element is read once; setting
            // Curve beforehand skips it and leaves the end tangents as they were.
            if (mCurve == null && mType == EType.kSideNoEndPointFaces)
            {
                // In this case interpretedValue serves as input, the element whose location curve
                // defines the path, and it is not written back.
                Autodesk.Revit.DB.Element elementA = interpretedValue as Autodesk.Revit.DB.Element;
                if ( elementA == null )
                    return Jalranix.RrxEnums.ResultStatus.kInvalidData;
                Autodesk.Revit.DB.LocationCurve locationCurve = elementA.Location as Autodesk.Revit.DB.LocationCurve;
                if (locationCurve != null)
                {
                    mCurve = locationCurve.Curve;
                }
                if (mCurve == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidData;
                if ( mType == EType.kSideNoEndPointFaces )
                {
                    // With normalized set to true, 0.0 is the curve's start and 1.0 its end;
                    // BasisX of the returned transform is the first derivative, that is, the
                    // tangent direction.
                    Autodesk.Revit.DB.Transform transform = mCurve.ComputeDerivatives(0.0, true);
                    if (transform == null) 
                        return RrxEnums.ResultStatus.kInvalidData;
                    mNormalStartPoint = transform.BasisX;
                    Autodesk.Revit.DB.Transform endDerivatives = mCurve.ComputeDerivatives(1.0, true);
                    if (endDerivatives == null)
                        return RrxEnums.ResultStatus.kInvalidData;
                    mNormalEndPoint = endDerivatives.BasisX;
                }
            }
            // This is an exact runtime type comparison, so any face that is not a PlanarFace falls
            // through to kInvalidData at the end.
            if (face.GetType() == typeof(Autodesk.Revit.DB.PlanarFace))
            {
                if (face == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidData;
                Autodesk.Revit.DB.PlanarFace planarFace = face as Autodesk.Revit.DB.PlanarFace;
                if ((mType == EType.kSideNoEndPointFaces) || (mType == EType.kSideFaces))
                {
                    // A normal parallel to the Z axis marks a horizontal face, which is not a side
                    // face.
                    if (RrxGeometryUtils.isVectorsParallel(planarFace.FaceNormal, XYZ.BasisZ))
                    {
                        return RrxEnums.ResultStatus.kInvalidData;
                    }
                }
                if (mType == EType.kSideNoEndPointFaces)
                {
                    // A face whose normal runs along an end tangent caps that end; for a straight
                    // element along X, both tangents lie along X and so do the normals of its end
                    // faces.
                    if (RrxGeometryUtils.isVectorsParallel(
                        planarFace.FaceNormal, mNormalStartPoint) || RrxGeometryUtils.isVectorsParallel(planarFace.FaceNormal, mNormalEndPoint))
                    {
                        return RrxEnums.ResultStatus.kInvalidData;
                    }
                }
                // kOk is returned when the face passes every check.
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
            return RrxEnums.ResultStatus.kInvalidData;
        }
        
        public Autodesk.Revit.DB.Curve Curve
        {
            get{ return mCurve; }
            set { mCurve = value; }
        }
        
    }
}
