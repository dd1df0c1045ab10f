using System;

using SysUtil = Jalranix.DrxUtils.DrxSysUtil;
using UtilData = Jalranix.DrxUtils.DrxUtilData;
using Array = Jalranix.DrxUtils.DrxArray;
using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;
using DrxUKey = Jalranix.DrxDataManagers.DrxUKey;
using DocData = Jalranix.DrxData.DrxDocumentData;
using PersistencyUtil = Jalranix.DrxUtils.DrxPersistencyUtil;

using DBDocument = Autodesk.Revit.DB.Document;
using Parameter = Autodesk.Revit.DB.Parameter;
using ArrayData = Jalranix.DrxData.DrxData;
using ProjParameters = Autodesk.Revit.DB.ProjectParameters;

namespace Jalranix
{
    namespace DrxParameters
    {
        /// <summary>
        /// Holds no state; Dispose does nothing beyond suppressing finalization.
        /// </summary>
        public class DrxParameterUtil : IDisposable
        {
            public DrxParameterUtil() { }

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
