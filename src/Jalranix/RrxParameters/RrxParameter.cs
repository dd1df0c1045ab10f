/*
 * Describes one parameter entry (name, group, visibility, type and target built-in category) and
 * lazily turns that category into a Revit CategorySet. The Categoryset getter needs a valid
 * application from the current RrxContext to create the set, and the current document to resolve
 * the category. Resolved categories are cached in one static sorted array shared by all instances.
 * equalsTo compares entries on their descriptive fields, and addParameterToList overwrites an
 * existing list slot instead of appending.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxParameters
{
    public class RrxParameter
    {
        public string msName;

        public System.Guid mGuid;

        public int mParameterGroup;

        public bool mbVisible;

        public bool mbChecked;

        public ParameterType mType;

        public BuiltInCategory mBuiltInCategory;

        private Autodesk.Revit.DB.CategorySet mCategorySet;

        /// <summary>
        /// Keyed by the integer value of the BuiltInCategory and shared by every instance; the
        /// constructor sets it back to null, so each new RrxParameter discards whatever was cached.
        /// </summary>
        private static RrxIntInfoSortedArray mCategoriesCache;

        public Autodesk.Revit.DB.CategorySet Categoryset
        {
            get
            {
                // The set is built once and then returned as is; without a valid application the
                // field stays null and a later read tries again.
                if (this.mCategorySet == null)
                {
                    Autodesk.Revit.DB.Category category = null;
                    if (Jalranix.RrxUtils.RrxContext.currentContext().isApplicationValid())
                    {
                        this.mCategorySet = Jalranix.RrxUtils.RrxContext.currentContext().application().Create.NewCategorySet();
                    }
                    if (this.mCategorySet == null)
                    {
                        Autodesk.Revit.DB.CategorySet categorySets = null;
                        return categorySets;
                    }
                    else
                    {
                        if (RrxParameter.mCategoriesCache == null)
                        {
                            RrxParameter.mCategoriesCache = new RrxIntInfoSortedArray();
                        }
                        if (RrxParameter.mCategoriesCache != null)
                        {
                            int num = 0;
                            // getAt returns null on a miss; num is passed by reference and not
                            // read afterwards.
                            object at = RrxParameter.mCategoriesCache.getAt((int)this.mBuiltInCategory, ref num);
                            if (at == null)
                            {
                                category = Jalranix.RrxUtils.RrxContext.currentContext().document().Settings.Categories[this.mBuiltInCategory];
                                if (category != null)
                                {
                                    // Only categories that the document resolves are cached, so a
                                    // missing category is looked up again on every build.
                                    RrxParameter.mCategoriesCache.insertSorted((int)this.mBuiltInCategory, category);
                                }
                            }
                            else
                            {
                                category = at as Autodesk.Revit.DB.Category;
                            }
                            if (category != null)
                            {
                                var status = this.mCategorySet.Insert(category);
                            }
                        }
                    }
                    // With no category found, the document is asked again; if it still has none,
                    // the half-built set is dropped and null is returned, so the next read starts
                    // over.
                    if (category == null)
                    {
                        Autodesk.Revit.DB.Category documentCategory = Jalranix.RrxUtils.RrxContext.currentContext().document().Settings.Categories[this.mBuiltInCategory];
                        if (documentCategory == null)
                        {
                            this.mCategorySet = null;
                            Autodesk.Revit.DB.CategorySet categorySets3 = null;
                            return categorySets3;
                        }
                        else
                        {
                            var status = this.mCategorySet.Insert(documentCategory);
                        }
                    }
                }
                return this.mCategorySet;
            }
        }

        public RrxParameter()
        {
            this.mCategorySet = null;
            RrxParameter.mCategoriesCache = null;
            this.msName = string.Empty;
            this.mGuid = System.Guid.Empty;
            this.mParameterGroup = 0;
            this.mbVisible = true;
            this.mbChecked = false;
            this.mType = ParameterType.Invalid;
        }

        /// <summary>
        /// Returns false for null, otherwise requires an equal name (culture-sensitive CompareTo),
        /// group, visibility and type; mGuid, mbChecked and mBuiltInCategory are ignored. U1
        /// marshals the result as a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool equalsTo(RrxParameter param)
        {
            bool flag;
            if (param == null)
            {
                flag = false;
                return flag;
            }
            else if (param.msName.CompareTo(this.msName) != 0)
            {
                flag = false;
                return flag;
            }
            else if (param.mParameterGroup != this.mParameterGroup)
            {
                flag = false;
                return flag;
            }
            else if (param.mbVisible != this.mbVisible)
            {
                flag = false;
                return flag;
            }
            else
            {
                flag = param.mType == this.mType;
            }
            return flag;
        }

        /// <summary>
        /// Overwrites the item at index rather than appending: a null list or null item gives
        /// kInvalidInput, an index outside 0..Count-1 gives kError (a list of 3 rejects index 3),
        /// otherwise kOk.
        /// </summary>
        public static ResultStatus addParameterToList(List<RrxParameter> parameterList, int index, string name,
            int group, [MarshalAs(UnmanagedType.U1)] bool visible, ParameterType type,
            BuiltInCategory builtInCategory)
        {
            if (parameterList == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (index >= 0 && index < parameterList.Count)
            {
                RrxParameter item = parameterList[index];
                if (item == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                item.msName = name;
                item.mParameterGroup = group;
                item.mbVisible = visible;
                item.mType = type;
                // mCategorySet is not cleared here, so a set already built for the previous
                // category is still what Categoryset returns.
                item.mBuiltInCategory = builtInCategory;
                return ResultStatus.kOk;
            }
            return ResultStatus.kError;
        }
    }
}
