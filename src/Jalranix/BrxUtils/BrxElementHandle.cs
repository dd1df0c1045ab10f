using Jalranix.BrxData;
using Jalranix.BrxEnums;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Default implementation of an element handler
    /// </summary>
    public class BrxElementHandle : BrxIElementHandler, IDisposable
    {
        private readonly List<Type> mTypes = new List<Type>();
        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        /// <param name="type">The element type</param>
        /// <param name="type2">The second element type</param>
        public BrxElementHandle(Type type, Type type2)
        {
            // The first type is always kept; the second only when given.
            mTypes.Add(type);
            if (type2 != null)
            {
                mTypes.Add(type2);
            }
        }


        /// <summary>
        /// Gets all known elements in project
        /// </summary>
        /// 
        /// <param name="elements">Element array</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public virtual ResultStatus getAllElementsInProject(ElementArray elements)
        {
            BrxElementIdArray elementIds = null;
            ResultStatus rStatus = ResultStatus.kOk;
            // Elements of both types are gathered into one array; results from an earlier call are
            // cleared first.
            elements.Clear();
            for (int i = 0; i < mTypes.Count; i++)
            {
                using (BrxElementIdArray ids = new BrxElementIdArray())
                {
                    elementIds = ids;
                    BrxCacheManager.instance();
                    // Only the status of the last type searched is returned.
                    rStatus = BrxCacheManager.getElementsByClass(mTypes[i], true, false, elementIds);
                    for (int j = 0; j < elementIds.Size; j++)
                    {
                        elements.Append(elementIds.getElementAt(j));
                    }
                }
            }

            return rStatus;
        }

        // Virtual dispose method.
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
