using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Jalranix.DrxData;

namespace Jalranix.DrxUtils
{
    /// <summary>
    ///描述:          DrxFamilyGroup (Base-Class)
    ///               一个 规范独立 的族文件（和非标准）类型的集合。
    /// 
    /// 某些类型的族（如包络，套装，所有风管/管道附件）文件具有相同的名称，是标准化的特性，规定在各种规格
    /// （AMCA、ASHRAE、国际法规……等等）中。DrxFamilyGroup 类允许
    /// 查找所有规格独立的族共享一个共同的族的名称（对于所有管道配件），并负责从磁盘（和库中）加载这样的族
    /// </summary>
    public class DrxFamilyGroup : DrxArray
    {
        //目前的， DrxFamilyGroup 类型有一个附加标志，类型，可以设置类型的族（通用模型，服务模型……等等）。

        protected DrxFamily.Type         mType;
        protected string                mGroupSignature;
        protected string                mGroupSignatureStandardIndependent;
        protected bool                  mbInitialized;

        protected readonly DrxFamily mDefaultFamily = new DrxFamily();   //默认族（loaded）

        public DrxFamilyGroup()
        {
        }

        /// <summary>
        /// A group whose default family is the family file named by familyName (a project
        /// resource, as DrxFamily.init takes it), matching families by the signature parameter.
        /// </summary>
        public DrxFamilyGroup(string familyName, string path, DrxFamily.Type type, string signature, bool bSignatureIsStringResource, FamilyId familyId)
        {
            init(familyName, path, type, signature, bSignatureIsStringResource, familyId);
        }

        /// <summary>
        /// Points the group at another default family and signature; the group is read again on
        /// its next init(). A signature that is a string resource is read from the project
        /// resources, as the family name is.
        /// </summary>
        public void init(string familyName, string path, DrxFamily.Type type, string signature, bool bSignatureIsStringResource, FamilyId familyId)
        {
            mbInitialized = false;
            mDefaultFamily.init(familyName, path, type, familyId);
            mType = type;
            DrxStringResource signatureText = new DrxStringResource();
            signatureText.set(signature, bSignatureIsStringResource, Modules.kDrxBase_Project, DrxDataManagers.DrxResourceManagerProvider.getProjectCulture());
            mGroupSignature = signatureText.StringValue;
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
            DrxFamilyGroup other = (obj as DrxFamilyGroup);
            if (other == null)
                return 1;
            return (int)DrxUtilDb.compare(mDefaultFamily.Name, other.mDefaultFamily.Name);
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
        public Jalranix.DrxEnums.ResultStatus resetProjectResource()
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
        /// <summary>
        /// True when a family of that name (with or without its file extension) is loaded in the
        /// document and fits the group.
        /// </summary>
        public bool isFamilyLoadedAndCompatibleWithTheGroup(string familyName)
        {
            Autodesk.Revit.DB.Family family = null;
            if (DrxUtil.isFamilyLoaded(familyName, ref family) != Jalranix.DrxEnums.ResultStatus.kOk || family == null)
                return false;
            return isFamilyCompatibleWithTheGroup(family);
        }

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
                    if (DrxUtil.isValidElementId(eId))
                        break;
                }
            }
           
            Autodesk.Revit.DB.FamilySymbol sym = DrxElementId.getElement(eId) as Autodesk.Revit.DB.FamilySymbol;
            if (sym != null)
            {
                // The standard signature takes priority; the standard-independent signature is
                // only checked when the standard one is empty. If both are empty, no family is
                // ever compatible.
                if (!String.IsNullOrEmpty(mGroupSignature))
                {
                    DrxUtil.getParameterByName(sym, mGroupSignature, ref parameter);

                    if (parameter != null)
                        return true;
                }
                else if (!String.IsNullOrEmpty(mGroupSignatureStandardIndependent))
                {
                    DrxUtil.getParameterByName(sym, mGroupSignatureStandardIndependent, ref parameter);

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
        public Jalranix.DrxEnums.ResultStatus getFamilies()
        {
            // init is a no-op once initialized, so repeated calls only refresh the family types of
            // each member.
            init();

            DrxFamily fam = null;
         
            for (int i = 0; i < size(); i++)
            {
                fam = getAt(i) as DrxFamily;
                if (fam != null)
                {
                    fam.getFamilyTypes();
                }
            }
            return (DrxEnums.ResultStatus)DrxEnums.ResultStatus.kOk;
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
            Jalranix.DrxEnums.ResultStatus status = new ResultStatus();

            //使用说明 ：这个交易被用于当加载的库族，与相当的名称具有已经作为类型加载。
            Autodesk.Revit.DB.SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(DrxContext.currentContext().document());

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
                        status = DrxEnums.ResultStatus.kTransactionAborted;
                        return status;
                    }
                    //--------------
                    if (DrxUtil.isFamilyLoaded(familyPath, ref family) == ResultStatus.kOk)
                    {
                        // A family with the same path that is already in the project is reported
                        // as AlreadyExists, which commits the empty sub-transaction; an
                        // incompatible one rolls back.
                        if (!isFamilyCompatibleWithTheGroup(family))
                        {
                            status =  DrxEnums.ResultStatus.kNotCompatible;
                            return status;
                        }

                        status = DrxEnums.ResultStatus.kAlreadyInList;
                        return status;
                    }


                    // This load runs inside the sub-transaction, so an incompatible result below
                    // undoes it through the rollback in finally.
                    DrxUtil.loadFamily(familyPath, ref family);  //加载族事务处理  Tansaction Family Load 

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
                            status = DrxEnums.ResultStatus.kOk;
                        }
                        else
                            status = DrxEnums.ResultStatus.kNotCompatible;
                    }
                    else
                        status = DrxEnums.ResultStatus.kAlreadyInList;



                    return status;
                }
                catch (Exception)
                {
                    status = DrxEnums.ResultStatus.kFail;
                }
                finally
                {
                    // Only FamilyNotCompatible and Failed roll back. Succeeded, AlreadyExists and
                    // keepFamilyLoaded all commit when the sub-transaction started.
                    if (status != Jalranix.DrxEnums.ResultStatus.kNotCompatible && status != Jalranix.DrxEnums.ResultStatus.kFail)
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
            return DrxEnums.ResultStatus.kFail;
        }

        //
        // Summary:
        //     Resets the group, all projectVertices are deleted and only the default family
        //     is added to the list.
        //     组已经重置了, 全部 projectVertices 被删除和默认族已被添加到列表中
        public virtual void reset()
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
            DrxElementIdArray families = null;
            if (mbInitialized == true)
                return true;

            removeAll();

            // The default family is always at index 0, before any scanned family, and callers rely
            // on that position.
            add(mDefaultFamily);    //默认族总是第一个！

            try
            {
                families = new DrxData.DrxElementIdArray();
                DrxCacheManager.getElementsByClass(typeof(Autodesk.Revit.DB.Family), true, false, families);  //首先得到家庭缓存的组数  DrxCacheManager 缓存管理初始化

                for (int i = 0; i < families.Size; i++)
                {
                    Autodesk.Revit.DB.Family fam = families.getElementAt(i) as Autodesk.Revit.DB.Family;
                    if (fam != null)
                    {
                        // Project families whose name matches the default family file name without
                        // its extension are skipped, so the default family is not added a second
                        // time.
                        if (DrxUtil.getFileNameWithoutExtension(mDefaultFamily.Name).CompareTo(fam.Name) == 0)
                            continue;

                        if (isFamilyCompatibleWithTheGroup(fam))
                        {
                            DrxFamily rrxfam = new DrxFamily();
                            rrxfam.init(fam.Name, string.Empty, mType, FamilyId.kInvalid);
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
        public DrxFamily DefaultFamily { get { return mDefaultFamily; } }

    }//DrxFamilyGroup

}
