/*
 * Collects every element of one or two Revit classes into an ElementArray, using DrxCacheManager
 * to find the element ids of each class. The classes are fixed at construction.
 * getAllElementsInProject empties the output array first, then appends the elements class by
 * class, in the order the types were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EnumDefs = Jalranix.DrxEnums;

using DBDocument = Autodesk.Revit.DB.Document;
using ElemArray = Autodesk.Revit.DB.ElementArray;

using DrxElementIdArray = Jalranix.DrxData.DrxElementIdArray;

namespace Jalranix
{
    namespace DrxUtils
    {
        public class DrxElementHandle : DrxIElementHandler, IDisposable
        {
            private readonly System.Collections.Generic.List<System.Type> mTypes = new System.Collections.Generic.List<System.Type>();

            /// <summary>
            /// The second type is optional; passing null leaves a single class to search.
            /// </summary>
            public DrxElementHandle(System.Type type, System.Type type2)
            {
                mTypes.Add(type);
                if (type2 != null)
                    mTypes.Add(type2);
            }

            public virtual EnumDefs.ResultStatus getAllElementsInProject(ElemArray elements)
            {
                DrxElementIdArray eleIds = null;
                EnumDefs.ResultStatus nResult = EnumDefs.ResultStatus.kOk;
                elements.Clear();
                int i = 0;
                int nSize = mTypes.Count;

                while (i < nSize)
                {
                    // A new id array is made for each class and disposed at the end of that pass,
                    // so ids from one class never carry into the next.
                    using (DrxElementIdArray monoEleIds = new DrxElementIdArray())
                    {
                        eleIds = monoEleIds;
                        DrxCacheManager.instance();
                        nResult = DrxCacheManager.getElementsByClass(mTypes[i], true, false, eleIds);
                        int j = 0;
                        if (0 < eleIds.Size)
                        {
                            while (j < eleIds.Size)
                            {
                                elements.Append(eleIds.getElementAt(j));
                                ++j;
                            }
                        }
                    }
                    ++i;
                }
                // This is the status of the last class queried; elements found for earlier classes
                // stay in the array either way.
                return nResult;
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
