/*
 * Describes one family in a working set: a numeric id, a family name and a loaded flag. Records
 * are ordered and matched by id alone. getDataId hands out that id boxed, so a collection can
 * search with a plain int, which CompareTo accepts. createNew and copyFrom let a container make
 * blank records and fill them from another record.
 */
using System;

using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;

namespace Jalranix
{
    namespace DrxData
    {
        public class DrxWorkingFamilyData : DrxIData, DrxIPersistency, IDisposable
        {
            protected int mnId;
            protected string msFamilyName;
            protected bool mbIsLoaded;

            public DrxWorkingFamilyData()
            {
                // -1 marks a record not yet given an id; CompareTo orders it before any record
                // whose id is 0 or more.
                mnId = -1;
                msFamilyName = null;
                mbIsLoaded = false;
            }

            /// <summary>
            /// The context argument is ignored; ordering is always by id.
            /// </summary>
            public virtual int CompareTo(object obj, int context)
            {
                return CompareTo(obj);
            }

            public virtual int CompareTo(object obj)
            {
                if (obj == null)
                    return 1;

                // These are exact type checks: a derived class or an id boxed as another numeric
                // type, such as long, is not matched and falls through to the final return of 1.
                if (obj.GetType() == typeof(DrxWorkingFamilyData))
                    return mnId.CompareTo(((DrxWorkingFamilyData)obj).mnId);

                if (obj.GetType() == typeof(int))
                {
                    int nId = (int)obj;
                    return mnId.CompareTo(nId);
                }

                return 1;
            }

            public virtual object getDataId(int context)
            {
                return mnId;
            }

            public virtual object createNew()
            {
                return new DrxWorkingFamilyData();
            }

            /// <summary>
            /// Only the id and the name are copied, so the target keeps its own IsLoaded value. An
            /// object of any other type leaves the record unchanged.
            /// </summary>
            public virtual void copyFrom(object obj, int context)
            {
                DrxWorkingFamilyData data = obj as DrxWorkingFamilyData;
                if (data != null)
                {
                    mnId = data.mnId;
                    msFamilyName = data.msFamilyName;
                }
            }

            public int Id
            {
                get
                {
                    return mnId;
                }
                set
                {
                    mnId = value;
                }
            }

            public string FamilyName
            {
                get
                {
                    return msFamilyName;
                }
                set
                {
                    msFamilyName = value;
                }
            }

            public bool IsLoaded
            {
                get
                {
                    return mbIsLoaded;
                }
                set
                {
                    mbIsLoaded = value;
                }
            }

            /// <summary>
            /// A working family record holds nothing of its own in the project: reading and
            /// writing report kNotImplementedYet, as the family's data bases do.
            /// </summary>
            public virtual EnumDefs.ResultStatus getParameters(DrxPersistencyContext context)
            {
                return EnumDefs.ResultStatus.kNotImplementedYet;
            }

            public virtual EnumDefs.ResultStatus setParameters(DrxPersistencyContext context)
            {
                return EnumDefs.ResultStatus.kNotImplementedYet;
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
