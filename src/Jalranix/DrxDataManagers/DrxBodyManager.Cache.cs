using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// The body cache's worker and the geometry options.
    /// </summary>
    public partial class DrxBodyManager
    {
        /// <summary>
        /// The element's body of the given type: built (with the given approximation) and cached
        /// on the first call; each call returns the cached body's copy, which the caller owns.
        /// </summary>
        public DrxBody getBody(Element elem, int approx, int type)
        {
            if (elem == null)
                return null;
            DrxCacheBodyData key = new DrxCacheBodyData(elem.Id.IntegerValue, type);
            int index = -1;
            if (mBodyCache.find(key, ref index))
            {
                key.Dispose();
                DrxCacheBodyData cached = mBodyCache.getAt(index) as DrxCacheBodyData;
                return cached == null ? null : cached.Body;
            }
            DrxBody body = new DrxBody();
            body.Approx = approx;
            if (body.setGeometry(elem) != ResultStatus.kOk)
            {
                body.Dispose();
                key.Dispose();
                return null;
            }
            key.Body = body;
            mBodyCache.add(key);
            return key.Body;
        }

        /// <summary>Options for reading element geometry at the manager's detail level.</summary>
        public Options getGeometryOptions()
        {
            Options options = new Options();
            options.DetailLevel = mDetailLevel;
            options.ComputeReferences = true;
            return options;
        }
    }
}
