using Jalranix.BrxData;
using Jalranix.BrxEnums;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Group of families sharing a Default Family, which is there to hide the component family of
    /// the current Assembly. This allows new family types to be shared across several families.
    /// </summary>
    public class BrxFamilyGroup : BrxArray, BrxIProjectResourceHandler
    {
        /// <summary>
        /// Member to set whether the Family is read only or not
        /// </summary>
        protected bool mbIsReadOnly;
        /// <summary>
        /// Type of family
        /// </summary>
        protected BrxFamily.Type mType;
        /// <summary>
        /// CustomData on Family to distinguish its Type from other Revit Families
        /// </summary>
        protected readonly BrxStringResource wellaRiaSignature = new BrxStringResource();
        /// <summary>
        /// Whether or not this is initialized
        /// </summary>
        protected bool mbInitialized;
        /// <summary>
        /// Default Family
        /// </summary>
        protected readonly BrxFamily mDefaultFamily;


        /// <summary>
        /// Given another object, tells if this BrxFamilyGroup object is greater or not.
        /// </summary>
        /// 
        /// <param name="obj">The object to compare</param>
        /// 
        /// <returns>-1 if ascending; 0 if same; 1 if descending</returns>
        public override int CompareTo(object obj)
        {
            // Any non-group object sorts before this group.
            if (!(obj is BrxFamilyGroup otherGroup))
            {
                return 1;
            }

            // Groups are ordered by the names of their default families.
            return (int)BrxUtilDb.compare(mDefaultFamily.Name, otherGroup.mDefaultFamily.Name);
        }

        /// <summary>
        /// Reset project resource
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public virtual ResultStatus resetProjectResource()
        {
            // init fills the member list if needed so every member family is reset, not only the
            // default.
            if (init())
            {
                int i;
                for (i = 0; i < size(); i++)
                {
                    (getAt(i) as BrxFamily)?.resetProjectResource();
                }
            }

            mDefaultFamily.resetProjectResource();
            // Clears the list and the initialized flag so the next access rebuilds the members.
            reset();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Purge project resource
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public virtual ResultStatus purgeProjectResource()
        {
            // Only the default family is purged; the other members are left alone.
            mDefaultFamily.purgeProjectResource();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets culture from BrxCommon
        /// </summary>
        /// 
        /// <param name="culture">The current culture</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            // Members are dropped before the culture changes, since the signature name and default
            // family depend on culture.
            reset();
            mDefaultFamily.setCultureToProjectResource(culture);
            wellaRiaSignature.reset(culture);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Whether the project resource has been created or not
        /// </summary>
        /// 
        /// <param name="bCheckForOneCulture">True will check the current culture only; false all culture</param>
        /// <param name="culture">Current culture to check for if bCheckForOneCulture is true or 
        /// [in/out] name of culture that has project resource created - value should be set to 
        /// RcNone before calling function</param>
        /// 
        /// <returns>True if the project resource is created; false otherwise</returns>
        public virtual bool isCreated(bool bCheckForOneCulture, ref Culture culture)
        {
            // This group never reports its resource as created.
            return false;
        }

        /// <summary>
        /// Whether this dictionary is read only or not
        /// </summary>
        /// 
        /// <returns>True if it is read only; otherwise, false</returns>
        public virtual bool isReadOnly()
        {
            return mbIsReadOnly;
        }

        /// <summary>
        /// Sets whether or not the Dictionary should be read only
        /// </summary>
        /// 
        /// <param name="value">True sets it read only; otherwise, false</param>
        public virtual void setIsReadOnly(bool value)
        {
            mbIsReadOnly = value;
        }

        /// <summary>
        /// Determines if the passed family contains at least one symbol with the JalranixSignature; thus making this
        /// family a valid candidate for being part of the FamilyGroup.
        /// </summary>
        /// 
        /// <param name="fam">The family to check</param>
        /// 
        /// <returns>True if compatible; otherwise, false</returns>
        /// <summary>
        /// True when a family of that name is loaded in the document and fits the group.
        /// </summary>
        public bool isFamilyLoadedAndCompatibleWithTheGroup(string familyName)
        {
            Autodesk.Revit.DB.Family family = null;
            if (BrxUtil.isFamilyLoaded(familyName, ref family) != ResultStatus.kOk || family == null)
                return false;
            return isFamilyCompatibleWithTheGroup(family);
        }

        /// <summary>
        /// Loads the family file into the document inside a sub-transaction and takes it into the
        /// group when it fits: kAlreadyInList when already loaded, kNotCompatible (rolled back) when
        /// it does not fit.
        /// </summary>
        public virtual ResultStatus loadFamily(string familyPath, ref Autodesk.Revit.DB.Family family)
        {
            ResultStatus status = ResultStatus.kOk;
            Autodesk.Revit.DB.SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(BrxContext.currentContext().document());
            Autodesk.Revit.DB.TransactionStatus subTransStatus = Autodesk.Revit.DB.TransactionStatus.Uninitialized;
            try
            {
                subTransStatus = subTransaction.Start();
                if (subTransStatus != Autodesk.Revit.DB.TransactionStatus.Started)
                    return status = ResultStatus.kTransactionAborted;
                if (BrxUtil.isFamilyLoaded(familyPath, ref family) == ResultStatus.kOk)
                    return status = isFamilyCompatibleWithTheGroup(family) ? ResultStatus.kAlreadyInList : ResultStatus.kNotCompatible;
                BrxUtil.loadFamily(familyPath, ref family);
                if (family == null)
                    return status = ResultStatus.kAlreadyInList;
                if (!isFamilyCompatibleWithTheGroup(family))
                    return status = ResultStatus.kNotCompatible;
                reset();
                init();
                getFamilies();
                return status = ResultStatus.kOk;
            }
            catch (Exception)
            {
                return status = ResultStatus.kFail;
            }
            finally
            {
                if (subTransStatus == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    if (status != ResultStatus.kNotCompatible && status != ResultStatus.kFail)
                        subTransaction.Commit();
                    else
                        subTransaction.RollBack();
                }
            }
        }

        public virtual bool isFamilyCompatibleWithTheGroup(Autodesk.Revit.DB.Family fam)
        {
            if (fam == null)
            {
                return false;
            }

            // Only the first valid symbol id is used; the other symbols are not examined.
            ISet<ElementId> familySymbolIds = fam.GetFamilySymbolIds();
            if (familySymbolIds == null)
            {
                return false;
            }

            ElementId symbolId = null;
            if (familySymbolIds.Count > 0)
            {
                foreach (ElementId item in familySymbolIds)
                {
                    symbolId = item;
                    if (BrxUtil.isValidElementId(symbolId))
                    {
                        break;
                    }
                }
            }

            // symbolId stays null for a family without symbols, or holds the last id when none is
            // valid; the lookup then decides.
            if (BrxElementId.getElement(symbolId) is FamilySymbol symbol
                && !string.IsNullOrEmpty(wellaRiaSignature.StringValue))
            {
                Parameter param = null;
                // A family is compatible when that symbol has a parameter named after the
                // signature.
                BrxUtil.getParameterByName(symbol, wellaRiaSignature.StringValue, ref param);
                if (param != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets all BrxFamilies and inserts them into this array
        /// </summary>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public ResultStatus getFamilies()
        {
            // Builds the member list once and then reloads the types of every member family.
            init();
            int i;
            for (i = 0; i < size(); i++)
            {
                BrxFamily family = getAt(i) as BrxFamily;
                family?.getFamilyTypes();
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Resets this instance
        /// </summary>
        public void reset()
        {
            mbInitialized = false;
            // Members are cleared together with the flag so that init rebuilds them from the
            // project.
            removeAll();
            mDefaultFamily.reset();
        }

        /// <summary>
        /// Sets the default family name
        /// </summary>
        /// 
        /// <param name="familyName">Name of the family</param>
        /// <param name="bIsStringResource">Whether or not this is a string resource</param>
        /// 
        /// <returns>Success if passed; otherwise, error code</returns>
        public ResultStatus setDefaultFamily(string familyName, bool bIsStringResource)
        {
            if (familyName == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Any members found under the previous default family are dropped before the name
            // changes.
            reset();
            mDefaultFamily.FamilyName.set(familyName, bIsStringResource, Modules.kNone, Culture.kInvalid);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the default family instance
        /// </summary>
        public BrxFamily DefaultFamily => mDefaultFamily;

        /// <summary>
        /// Initializes
        /// </summary>
        /// 
        /// <returns>True if passed; otherwise, false</returns>
        protected bool init()
        {
            BrxElementIdArray elementIds = null;
            // Once initialized the member list is kept until reset clears the flag.
            if (mbInitialized)
            {
                return true;
            }

            removeAll();
            // The default family is always the first member, index 0.
            add(mDefaultFamily);
            using (BrxElementIdArray ids = new BrxElementIdArray())
            {
                elementIds = ids;
                BrxCacheManager.instance();
                // Collects every Family element in the project through the shared cache.
                BrxCacheManager.getElementsByClass(typeof(Autodesk.Revit.DB.Family), true, false, elementIds);
                for (int i = 0; i < elementIds.Size; i++)
                {
                    if (elementIds.getElementAt(i) is Autodesk.Revit.DB.Family family
                        && BrxUtil.getFileNameWithoutExtension(mDefaultFamily.Name).CompareTo(family.Name) != 0
                        && isFamilyCompatibleWithTheGroup(family))
                    {
                        // Each compatible family is wrapped with the group's type and the default
                        // family's id.
                        BrxFamily item = new BrxFamily(family, mType, mDefaultFamily.FamilyId);
                        add(item);
                    }
                }

                // Set even when no other family matched, so the search does not run again until
                // reset.
                mbInitialized = true;
                return true;
            }
        }

        // Virtual dispose method.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        // Nested finally blocks release the default family and the signature even
                        // if an earlier dispose throws.
                        mDefaultFamily.Dispose();
                    }
                    finally
                    {
                        wellaRiaSignature.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
