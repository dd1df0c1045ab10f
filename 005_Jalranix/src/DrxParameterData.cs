using System;

using SysUtil = Jalranix.DrxUtils.DrxSysUtil;
using UtilData = Jalranix.DrxUtils.DrxUtilData;
using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;
using DrxUtilDb = Jalranix.DrxUtils.DrxUtilDb;
using DrxUKey = Jalranix.DrxDataManagers.DrxUKey;
using DocData = Jalranix.DrxData.DrxDocumentData;
using DBUnit = Jalranix.DrxUtils.DrxUtilDb.DBUnit;

using Document = Autodesk.Revit.DB.Document;
using Parameter = Autodesk.Revit.DB.Parameter;
using ArrayData = Jalranix.DrxData.DrxData;
using DBStorageType = Autodesk.Revit.DB.StorageType;
using DBElementId = Autodesk.Revit.DB.ElementId;
using DefintionType = Autodesk.Revit.DB.InternalDefinition;
using PersistencyUtil = Jalranix.DrxUtils.DrxPersistencyUtil;

using FlagType = Autodesk.Revit.DB.ParameterType;

namespace Jalranix
{
    namespace DrxParameters
    {
        /// <summary>
        /// One stored parameter value, ordered by name so arrays can look it up by name.
        /// </summary>
        public class DrxParameterData : IComparable, Jalranix.DrxData.DrxIPersistency, IDisposable
        {
            private string msName;
            private DBStorageType mStorageType;
            private object mValue;
            
            /// <summary>
            /// Zero after construction and not exposed by any member here.
            /// </summary>
            private int mnId;
            
            public DrxParameterData()
            {
                msName = null;
                mStorageType = DBStorageType.None;
                mValue = null;
                mnId = 0;
            }

            /// <summary>
            /// Accepts another DrxParameterData or a plain string name; the exact type test means
            /// subclasses compare as greater.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                if (obj == null)
                    return 1;

                if (obj.GetType() == typeof(DrxParameterData))
                    return (int)DrxUtilDb.compare(msName, ((DrxParameterData)obj).msName);
                if (obj.GetType() == typeof(string))
                    return (int)DrxUtilDb.compare(msName, (string)obj);

                return 1;
            }

            public string Name
            {
                get
                {
                    return msName;
                }
                set
                {
                    msName = value;
                }
            }

            public DBStorageType StorageType
            {
                get
                {
                    return mStorageType;
                }
                set
                {
                    mStorageType = value;
                }
            }

            public object Value
            {
                get
                {
                    return mValue;
                }
                set
                {
                    mValue = value;
                }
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
