/*
 * Extends DrxBody with an element id, a list of referenced element ids and a DrxCurveVectorBox of
 * planar geometry, all created with the body and owned by it. copyFrom copies the base state and,
 * when the source is also planar, these three parts. Dispose releases the base first and then the
 * three parts in turn.
 */
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxGeometry;

namespace Jalranix.DrxUtils
{
    public class DrxBodyPlanar : DrxBody
    {
        public void copyFrom(DrxBody body)
        {
            // Copying a body onto itself is skipped, and a plain DrxBody source copies only the
            // base state, leaving this body's id, references and geometry as they were.
            if (body != null && this != body)
            {
                this.op_Assign(body);
                DrxBodyPlanar v = body as DrxBodyPlanar;
                if (v != null)
                {
                    mElementId.setElement(v.mElementId);
                    // The references are cleared and then refilled, so the result matches the
                    // source instead of merging with it.
                    mElementReferences.clear();
                    mElementReferences.add(v.mElementReferences);
                    // The geometry copy clones the curve but shares the vector, and does not bring
                    // over face geometry or collected points.
                    mPlanarGeometry.copyFrom(v.mPlanarGeometry);
                }
            }
        }

        public DrxElementId ElementId
        {
            get
            {
                return mElementId;
            }
        }

        public DrxElementIdArray ElementReferences
        {
            get
            {
                return mElementReferences;
            }
        }

        public DrxCurveVectorBox PlanarGeometry
        {
            get
            {
                return mPlanarGeometry;
            }
        }

        #region " Private Member Methods "

        private readonly DrxElementId mElementId = new DrxElementId();
        private readonly DrxElementIdArray mElementReferences = new DrxElementIdArray();
        private readonly DrxCurveVectorBox mPlanarGeometry = new DrxCurveVectorBox();

        #endregion

        #region " Protected Member Methods "

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The chained finally blocks make sure each later part is disposed even if an
                    // earlier Dispose throws; with disposing false only the base is called.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            mPlanarGeometry.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mElementReferences.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mElementId.Dispose();
                                }
                                finally
                                {
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
