/*
 * Keeps double keys and attached objects in two parallel lists, with the uniqueness flag set to
 * true on construction. The class offers only disposal, which releases nothing.
 */
using System;
using System.Collections.Generic;

using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;

using Document = Autodesk.Revit.DB.Document;
using DrxElemId = Jalranix.DrxData.DrxElementId;
using IElemId = Autodesk.Revit.DB.ElementId;

namespace Jalranix
{
    namespace DrxUtils
    {
        public class DrxSortedDoubleList : IDisposable
        {
            /// <summary>
            /// mKeys and mInfos are parallel lists: an entry's key and its object share the same
            /// index.
            /// </summary>
            private readonly List<double> mKeys = new List<double>();
            private readonly List<object> mInfos = new List<object>();
            private bool mbUniqueNames;

            public DrxSortedDoubleList()
            {
                mbUniqueNames = true;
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
                System.GC.SuppressFinalize(this);
            }
        }
    }
}
