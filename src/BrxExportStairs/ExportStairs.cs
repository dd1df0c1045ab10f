/*
 * Deletes material elements from the document of the current context and holds per-stair data for
 * export. BrxParamWithMaterialPairDeleter passes the material id from a parameter-to-material pair
 * on to BrxMaterialDeleter, so it can be applied to each entry of such a map.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxGeometry;

namespace BrxExportStairs {

    internal struct BrxMaterialDeleter {

        public void op_FunctionCall(ElementId mtlId) {
            // Null and the invalid id are skipped, so no delete is attempted for them; an
            // ApplicationException thrown during lookup or Delete is caught and discarded, so the
            // caller carries on.
            if (mtlId != null && mtlId != ElementId.InvalidElementId) {
                try {
                    var brxDoc = Jalranix.BrxUtils.BrxContext.currentContext().document();
                    brxDoc.Delete(mtlId);
                }
                catch (ApplicationException) {
                }
            }
        }
    }

    internal struct BrxParamWithMaterialPairDeleter {

        public void op_FunctionCall(System.Collections.Generic.KeyValuePair<BuiltInParameter, ElementId> kvp) {
            BrxMaterialDeleter del = new BrxMaterialDeleter();
            del.op_FunctionCall(kvp.Value);
        }
    }

    internal class BrxStairProcessData {

        public Element StairElement;

        public Stairs Stair;

        public int GeometryInstancesSingleStair;

        public int GeometryInstancesMultistoryStair;

        public double Height;

        public Jalranix.BrxGeometry.BrxGeProfile FootprintProfile;

        public Level BaseLevel;

        public Level MultistoryTopLevel;

        public System.Collections.Generic.List<double> ProfileElevations;

        /// <summary>
        /// Stair is null when the element is not a Stairs instance; both geometry instance counts
        /// start at one, and ProfileElevations starts as an empty list.
        /// </summary>
        public BrxStairProcessData(Element e) {
            this.StairElement = e;
            this.Stair = e as Stairs;
            this.GeometryInstancesSingleStair = 1;
            this.GeometryInstancesMultistoryStair = 1;
            this.ProfileElevations = new System.Collections.Generic.List<double>();
        }
    }
}
