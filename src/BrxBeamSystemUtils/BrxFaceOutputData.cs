/*
 * Holds a face together with a normal vector and a UV evaluation point, all three set together by
 * the constructor.
 */
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxGeometry;

namespace BrxBeamSystemUtils {
    internal struct BrxFaceOutputData {

        public Face FaceRef;

        public XYZ Normal;

        public UV EvalPoint;

        public BrxFaceOutputData(Face f, XYZ normalvec, UV evalpt) {
            FaceRef = f;
            Normal = normalvec;
            EvalPoint = evalpt;
        }
    }
}
