using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit;
using Jalranix.RrxEnums;
using Jalranix.RrxData;

namespace Jalranix.RrxUtils
{
    //This class provides access to every elements, which are specified in the vector mTypes 
    //(up to now two elements). The methods getAllElementsInProject loads the information of the elements 
    //into memory (if not already loaded) and afterwards returns each element within the stored in a ElementArray.
    //The class contains a virtual destruct function. This class can be derived
    //in every Automation class trying to get a specifiy type of element in the project.

    public class RrxElementHandle : RrxIElementData, IDisposable
    {
        public RrxElementHandle(Type type, Type type2)
        {
            // One or two element classes are queried, in order; a null second type is skipped.
            mTypes.Add(type);
            if (type2 != null)
                mTypes.Add(type2);
        }

        //filter all elements of the given types in the revit project and return them
        public virtual ResultStatus getAllElementsInProject(ElementArray elements)
        {
            RrxElementIdArray elementIds = null;
            ResultStatus status = new ResultStatus();

            // The output array is cleared first, so it holds only this call's results. The status
            // returned is that of the last class queried.
            elements.Clear();
            for (int i = 0; i < mTypes.Count; i++)
            {
                try
                {
                    elementIds = new RrxData.RrxElementIdArray();
                    status = RrxCacheManager.getElementsByClass(mTypes[i], true, false, elementIds);  //首先得到缓存数

                    for (int j = 0; j < elementIds.Size; j++)
                    {
                        elements.Append(elementIds.getElementAt(j));
                    }
                }
                finally
                {
                    elementIds.Dispose();
                }

                elementIds.Dispose();
            }
            return status;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);

        }
      
        private readonly List<Type> mTypes = new List<Type>();
    }

}
