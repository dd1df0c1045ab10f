/*
 * Holds one Revit parameter's name, storage type and boxed value. getParameters fills it from a
 * Parameter passed in the context's AdditionalData, and setParameters writes it back to a
 * Parameter passed the same way. The storage type recorded at capture decides which As accessor
 * reads the value and which Set overload writes it. Writing happens only when the target has that
 * same storage type. CompareTo orders items by name, against another item or a bare string.
 */
using System;

using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;
using DrxUtilDb = Jalranix.DrxUtils.DrxUtilDb;

using Document = Autodesk.Revit.DB.Document;
using Parameter = Autodesk.Revit.DB.Parameter;
using DBStorageType = Autodesk.Revit.DB.StorageType;
using DBElementId = Autodesk.Revit.DB.ElementId;
using DefintionType = Autodesk.Revit.DB.InternalDefinition;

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
            /// <summary>
            /// Boxed as a double, int, string or ElementId to match mStorageType; it is null for
            /// any other storage type or when the string value itself is null.
            /// </summary>
            private object mValue;
            
            /// <summary>
            /// Zero after construction and not exposed by any member here.
            /// </summary>
            private int mnId;
            
            /// <summary>
            /// A fresh item has None storage and a null value, so its setParameters returns
            /// kNotModified until getParameters or the setters fill it.
            /// </summary>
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
                // A null argument sorts before every item.
                if (obj == null)
                    return 1;

                if (obj.GetType() == typeof(DrxParameterData))
                    return (int)DrxUtilDb.compare(msName, ((DrxParameterData)obj).msName);
                if (obj.GetType() == typeof(string))
                    return (int)DrxUtilDb.compare(msName, (string)obj);

                // Any other object type also yields 1.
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

            /// <summary>
            /// No resources are held, so disposing only suppresses finalization.
            /// </summary>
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

            /// <summary>
            /// Reads name, storage type and value of the Revit parameter the array hands over in
            /// the context's AdditionalData.
            /// </summary>
            public virtual EnumDefs.ResultStatus getParameters(Jalranix.DrxData.DrxPersistencyContext context)
            {
                // The as cast gives a wrong AdditionalData type the same kInvalidInput result as a
                // missing one.
                Parameter parameter = (context != null) ? context.AdditionalData as Parameter : null;
                if (parameter == null || parameter.Definition == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                msName = parameter.Definition.Name;
                mStorageType = parameter.StorageType;
                // Example: a text parameter with no value gives String storage and a null from
                // AsString, so setParameters later returns kNotModified for it.
                switch (mStorageType)
                {
                    case DBStorageType.Double: mValue = parameter.AsDouble(); break;
                    case DBStorageType.Integer: mValue = parameter.AsInteger(); break;
                    case DBStorageType.String: mValue = parameter.AsString(); break;
                    case DBStorageType.ElementId: mValue = parameter.AsElementId(); break;
                    // None storage, and any other kind, keeps the name and storage type but stores
                    // no value.
                    default: mValue = null; break;
                }
                return EnumDefs.ResultStatus.kOk;
            }

            /// <summary>
            /// Writes the stored value back to the Revit parameter handed over in AdditionalData;
            /// read-only parameters and values of another storage type are left alone.
            /// </summary>
            public virtual EnumDefs.ResultStatus setParameters(Jalranix.DrxData.DrxPersistencyContext context)
            {
                Parameter parameter = (context != null) ? context.AdditionalData as Parameter : null;
                if (parameter == null)
                    return EnumDefs.ResultStatus.kInvalidInput;
                // These checks run before any cast: a Double item aimed at an Integer parameter
                // returns kNotModified and is not converted.
                if (parameter.IsReadOnly || parameter.StorageType != mStorageType || mValue == null)
                    return EnumDefs.ResultStatus.kNotModified;

                // Value must hold the boxed type that matches StorageType, because the unboxing
                // casts below throw InvalidCastException otherwise, e.g. an int stored under
                // Double.
                switch (mStorageType)
                {
                    case DBStorageType.Double: parameter.Set((double)mValue); break;
                    case DBStorageType.Integer: parameter.Set((int)mValue); break;
                    case DBStorageType.String: parameter.Set((string)mValue); break;
                    case DBStorageType.ElementId: parameter.Set((DBElementId)mValue); break;
                    default: return EnumDefs.ResultStatus.kNotModified;
                }
                return EnumDefs.ResultStatus.kOk;
            }
        }
    }
}
