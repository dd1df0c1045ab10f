/*
 * Groups one ray hit on a face: hit point, face parameters, normal and thickness.
 */
using Autodesk.Revit.DB;

namespace BrxBodyReconstructionUtils
{
    struct BodyReconstructionData
    {
        public double BodyThickness;
        public Face Face;
        public XYZ FaceNormal;
        public XYZ RayHitPointWCS;
        public UV RayHitPointFaceParams;
    }
}
