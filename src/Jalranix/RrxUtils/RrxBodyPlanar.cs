/*
 * Planar body that adds an element id, a set of referenced element ids and a planar curve geometry
 * box to the base body, and copies them between bodies.
 */
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxGeometry;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils {
  public class RrxBodyPlanar : RrxBody {
    private readonly RrxElementId mElementId = new RrxElementId();
    private readonly RrxElementIdArray mElementReferences = new RrxElementIdArray();
    private readonly RrxCurveVectorBox mPlanarGeometry = new RrxCurveVectorBox();
    public override void copyFrom( RrxBody body ) {
      // Null and self-copy are skipped; base state is assigned first, then the planar fields only
      // when the source is also planar.
      if( body != null && this != body ) {
        op_Assign( body );
        RrxBodyPlanar bodyPlanar = body as RrxBodyPlanar;
        if( bodyPlanar != null ) {
          mElementId.setElement( bodyPlanar.mElementId );
          // Cleared before adding so earlier references are replaced rather than appended.
          mElementReferences.clear();
          mElementReferences.add( bodyPlanar.mElementReferences );
          mPlanarGeometry.copyFrom( bodyPlanar.mPlanarGeometry );
        }
      }
    }
    public RrxElementId ElementId {
      get { return mElementId; }
    }
    public RrxElementIdArray ElementReferences {
      get { return mElementReferences; }
    }
    public RrxCurveVectorBox PlanarGeometry {
      get { return mPlanarGeometry; }
    }
  }
}
