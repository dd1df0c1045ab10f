using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Jalranix.RrxData;

namespace Jalranix.RrxUtils
{
    /// <summary>
    ///描述:          RrxFamilyGroup (Base-Class)
    ///               一个 规范独立 的族文件（和非标准）类型的集合。
    /// 
    /// 某些类型的族（如包络，套装，所有风管/管道附件）文件具有相同的名称，是标准化的特性，规定在各种规格
    /// （AMCA、ASHRAE、国际法规……等等）中。RrxFamilyGroup 类允许
    /// 查找所有规格独立的族共享一个共同的族的名称（对于所有管道配件），并负责从磁盘（和库中）加载这样的族
    /// </summary>
    public class RrxFamilyGroup : RrxArray
    {
        //目前的， RrxFamilyGroup 类型有一个附加标志，类型，可以设置类型的族（通用模型，服务模型……等等）。

        protected RrxFamily.Type         mType;
        protected string                mGroupSignature;
        protected string                mGroupSignatureStandardIndependent;
        protected bool                  mbInitialized;

        protected readonly RrxFamily mDefaultFamily = new RrxFamily();   //默认族（loaded）

        public RrxFamilyGroup()
        {
        }

        /// <summary>
        /// A group whose default family is the family file named by familyName (a base-module
        /// resource, as RrxFamily takes it), matching families by the two signature parameters.
        /// </summary>
        public RrxFamilyGroup(string familyName, string path, RrxFamily.Type type, string signature, string signatureStandardIndependent)
        {
            mDefaultFamily = new RrxFamily(familyName, path, type);
            mType = type;
            mGroupSignature = signature;
            mGroupSignatureStandardIndependent = signatureStandardIndependent;
        }

        //
        // Summary:
        //     Compares the current instance with another object of the same type and returns
        //     an integer that indicates whether the current instance precedes, follows, or
        //     occurs in the same position in the sort order as the other object.
        //
        // Parameters:
        //   obj:
        //     An object to compare with this instance.
        //
        // Returns:
        //     A value that indicates the relative order of the objects being compared. The
        //     return value has these meanings: Value Meaning Less than zero This instance
        //     precedes obj in the sort order. Zero This instance occurs in the same position
        //     in the sort order as obj. Greater than zero This instance follows obj in the
        //     sort order.
        public override int CompareTo(object obj)
        {
            // A non-group object sorts after this one; groups are ordered by their default family
            // names, so both default families must be set.
            RrxFamilyGroup other = (obj as RrxFamilyGroup);
            if (other == null)
                return 1;
            return (int)RrxUtilDb.compare(mDefaultFamily.Name, other.mDefaultFamily.Name);
        }

        ///   
        // Summary:
        //     Override Dispose(bool disposing) to clean up managed/un-managed resources.
        ///   
        [HandleProcessCorruptedStateExceptions]  
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Base disposal runs first, and the finally block disposes the default family even if
            // the base throws.
            if (disposing)
            {
                try
                {
                    // Base class dispose
                    base.Dispose(disposing);
                }
                finally
                {
                    // The default family is owned by the group and is disposed here, so it must
                    // not be shared with another live group.
                    mDefaultFamily.Dispose();
                }
            }
            else
            {
                // Call the base destructor
                base.Dispose(disposing);
            }
        }

        //
        // Summary:
        //     Resets the properties on the project resource.
        //      用 族贴图 重置项目资源
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public Jalranix.RrxEnums.ResultStatus resetProjectResource()
        {
            return mDefaultFamily.resetProjectResource();
        }

        //
        // Summary:
        //     Sets the translation into the project resource based on the culture.
        //
        // Parameters:
        //   culture:
        //     The culture like English, Deutsch, ... etc.
        //
        //   parameterName:
        //     The parameter name which will be translated into the culture based language.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public Jalranix.RrxEnums.ResultStatus setCultureToProjectResource(Jalranix.RrxEnums.Culture culture, string parameterName)
        {
            return mDefaultFamily.setCultureToProjectResource(culture, parameterName);
        }

        //
        // Summary:
        //     Checks whether the family file is aggregate to the group.
        //
        // Parameters:
        //   fam:
        //     The family (already in Revit Project)
        //
        // Returns:
        //     true if the family is compatible with the group; otherwise, false.
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isFamilyCompatibleWithTheGroup(Autodesk.Revit.DB.Family fam)
        {
            if (fam == null)
                return false;
            // Compatibility is judged from a single type of the family, on the assumption that all
            // its types carry the same signature parameter.
            ISet<Autodesk.Revit.DB.ElementId> types = fam.GetFamilySymbolIds();
            if (types == null)
                return false;

            Autodesk.Revit.DB.ElementId eId = null;
            Autodesk.Revit.DB.Parameter parameter = null;

            // The loop stops at the first valid id. If none is valid, eId keeps the last id seen,
            // or stays null when the set is empty, and the symbol lookup below is then expected to
            // yield nothing.
            if (types.Count > 0)
            {
                foreach (ElementId id in types)
                {
                    eId = id;
                    if (RrxUtil.isValidElementId(eId))
                        break;
                }
            }
           
            Autodesk.Revit.DB.FamilySymbol sym = RrxElementId.getElement(eId) as Autodesk.Revit.DB.FamilySymbol;
            if (sym != null)
            {
                // The standard signature takes priority; the standard-independent signature is
                // only checked when the standard one is empty. If both are empty, no family is
                // ever compatible.
                if (!String.IsNullOrEmpty(mGroupSignature))
                {
                    RrxUtil.getParameterByName(sym, mGroupSignature, ref parameter);

                    if (parameter != null)
                        return true;
                }
                else if (!String.IsNullOrEmpty(mGroupSignatureStandardIndependent))
                {
                    RrxUtil.getParameterByName(sym, mGroupSignatureStandardIndependent, ref parameter);

                    if (parameter != null)
                        return true;
                }
            }
            return false;
        }


        //  ResultStatus getFamilies()
        //
        // Summary:
        //     Gets a list of the group compatible families (and sharing the family type or
        //     not specified).
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public Jalranix.RrxEnums.ResultStatus getFamilies()
        {
            // init is a no-op once initialized, so repeated calls only refresh the family types of
            // each member.
            init();

            RrxFamily fam = null;
         
            for (int i = 0; i < size(); i++)
            {
                fam = getAt(i) as RrxFamily;
                if (fam != null)
                {
                    fam.getFamilyTypes();
                }
            }
            return RrxEnums.ResultStatus.kOk;
        }

        // 将看到兼容族的组和 
        // 加载族添加到列表中（完成后， 如果该家庭已经不 内的项目中加载）
        //
        // Summary:
        //     Loads the family from disk.
        //
        // Parameters:
        //   familyPath:
        //     Full path.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public virtual ResultStatus loadFamily(string familyPath, ref Autodesk.Revit.DB.Family family)
        {
            // Every path returns before the final line except an exception. The finally block
            // decides commit or rollback from the status value at that point.
            Jalranix.RrxEnums.ResultStatus status = new ResultStatus();

            //使用说明 ：这个交易被用于当加载的库族，与相当的名称具有已经作为类型加载。
            Autodesk.Revit.DB.SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(RrxContext.currentContext().document());

            Autodesk.Revit.DB.TransactionStatus SubTransStatus = TransactionStatus.Uninitialized;
            if (subTransaction != null)
            {
                try
                {
                    SubTransStatus = subTransaction.Start();

                    // If the sub-transaction cannot start, nothing is committed or rolled back and
                    // keepFamilyLoaded is returned.
                    if (SubTransStatus != Autodesk.Revit.DB.TransactionStatus.Started)
                    {
                        status = RrxEnums.ResultStatus.kTransactionAborted;
                        return status;
                    }
                    //--------------
                    if (RrxUtil.isFamilyLoaded(familyPath, ref family) == ResultStatus.kOk)
                    {
                        // A family with the same path that is already in the project is reported
                        // as AlreadyExists, which commits the empty sub-transaction; an
                        // incompatible one rolls back.
                        if (!isFamilyCompatibleWithTheGroup(family))
                        {
                            status =  RrxEnums.ResultStatus.kNotCompatible;
                            return status;
                        }

                        status = RrxEnums.ResultStatus.kAlreadyInList;
                        return status;
                    }


                    // This load runs inside the sub-transaction, so an incompatible result below
                    // undoes it through the rollback in finally.
                    RrxUtil.loadFamily(familyPath, ref family);  //加载族事务处理  Tansaction Family Load 

                    Autodesk.Revit.DB.Family fam = family;
                    if (fam != null)
                    {
                        if (isFamilyCompatibleWithTheGroup(fam))
                        {
                            // Order matters: reset clears mbInitialized, so init rebuilds the list
                            // from the project and picks up the newly loaded family before
                            // getFamilies reads its types.
                            reset();
                            init();
                            getFamilies();
                            status = RrxEnums.ResultStatus.kOk;
                        }
                        else
                            status = RrxEnums.ResultStatus.kNotCompatible;
                    }
                    else
                        status = RrxEnums.ResultStatus.kAlreadyInList;



                    return status;
                }
                catch (Exception)
                {
                    status = RrxEnums.ResultStatus.kFail;
                }
                finally
                {
                    // Only FamilyNotCompatible and Failed roll back. Succeeded, AlreadyExists and
                    // keepFamilyLoaded all commit when the sub-transaction started.
                    if (status != Jalranix.RrxEnums.ResultStatus.kNotCompatible && status != Jalranix.RrxEnums.ResultStatus.kFail)
                    {
                            if (SubTransStatus == (Autodesk.Revit.DB.TransactionStatus.Started))
                                subTransaction.Commit();
                    }
                    else
                    {
                            if (SubTransStatus == (Autodesk.Revit.DB.TransactionStatus.Started))
                                subTransaction.RollBack();
                    }
                }
            }
            // This is reached only after an exception in the try block.
            return RrxEnums.ResultStatus.kFail;
        }

        //
        // Summary:
        //     Resets the group, all projectVertices are deleted and only the default family
        //     is added to the list.
        //     组已经重置了, 全部 projectVertices 被删除和默认族已被添加到列表中
        public void reset()
        {
            // Clearing the flag forces the next init to rescan the project.
            mbInitialized = false;
            removeAll();
            mDefaultFamily.reset();
        }
        
        //  void setSignature(string strSignature)
        //
        // Summary:
        //     Sets the group signature.
        //
        // Parameters:
        //   strSignature:
        //     The signature string, usually the shared parameter name.
        public void setSignature(string strSignature)
        {
            mGroupSignature = strSignature;
        }

        // 初始化的组首先获取族的组为有效标志的类型设置。兼容的族在项目中
        // （同时共享同样的家庭名称）正在添加到列表中

        //  bool init()
        //
        // Summary:
        //     Initializes the family list
        //
        // Returns:
        //     true if it succeeds, false if it fails.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool init()
        {
            RrxElementIdArray families = null;
            if (mbInitialized == true)
                return true;

            removeAll();

            // The default family is always at index 0, before any scanned family, and callers rely
            // on that position.
            add(mDefaultFamily);    //默认族总是第一个！

            try
            {
                families = new RrxData.RrxElementIdArray();
                RrxCacheManager.getElementsByClass(typeof(Autodesk.Revit.DB.Family), true, false, families);  //首先得到家庭缓存的组数  RrxCacheManager 缓存管理初始化

                for (int i = 0; i < families.Size; i++)
                {
                    Autodesk.Revit.DB.Family fam = families.getElementAt(i) as Autodesk.Revit.DB.Family;
                    if (fam != null)
                    {
                        // Project families whose name matches the default family file name without
                        // its extension are skipped, so the default family is not added a second
                        // time.
                        if (RrxUtil.getFileNameWithoutExtension(mDefaultFamily.Name).CompareTo(fam.Name) == 0)
                            continue;

                        if (isFamilyCompatibleWithTheGroup(fam))
                        {
                            RrxFamily rrxfam = new RrxFamily(fam, mType);
                            add(rrxfam);
                        }
                    }
                }
                mbInitialized = true;
            }
            finally
            {
                // The finally block disposes the id array on both normal and exceptional exit.
                families.Dispose();
            }

            families.Dispose();
            return true;

        }//  bool initialize(); 

        // Summary:
        //     Returns the default family in the group. The default family is initial family
        //     created and added to a list (on first initialization)/
        //
        // Returns:
        //     The default family of the family group.
        public RrxFamily DefaultFamily { get { return mDefaultFamily; } }

    }//RrxFamilyGroup

}
