/*
 * Bundles a face, its normal, a body thickness and a ray hit point stored as RayHitPointWCS and as
 * face UV parameters.
 */
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;

namespace BrxFaceHitUtils {
    internal struct BodyReconstructionData {
        public double BodyThickness;

        public Face Face;

        public XYZ FaceNormal;

        public XYZ RayHitPointWCS;

        public UV RayHitPointFaceParams;
    }
}
