/*
 * Describes Revit parameter definitions and how each finds or removes its parameter in the current
 * document. The shared variant keeps six per-culture GUID slots indexed by the Culture value, plus
 * visibility, parameter type, built-in category and group settings. It removes its definition from
 * the document's parameter bindings, first asking the parameters manager to check it if no
 * definition is held yet. Its category set is rebuilt on each read from the cached category. The
 * family variant finds its definition by name on the first element it is given, keeps it, and uses
 * it for lookups on every later element.
 */
namespace Jalranix.RrxParameters
{
    using System;
    using System.Collections.Generic;
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    using Autodesk.Revit.DB;

    /*
     * Base Definition for Shared Parameters
     */
    public partial class RrxParameterDefinitionShared : RrxParameterDefinition
    {
        /** protected members */
        protected readonly List<Guid> mGuids = null;
        /// <summary>
        /// Defaults here are overwritten by the constructor, which sets visible and can-create to
        /// true.
        /// </summary>
        protected bool mbVisible = false;
        protected bool mbCanCreateSharedParameterDefinition = false;
        protected bool mbSetAsProjectParameter = false;
        protected ParameterType mType = 0;
        protected BuiltInParameterGroup mRevitParameterGroup = BuiltInParameterGroup.INVALID;
        protected BuiltInCategory mBuiltInCategory = BuiltInCategory.INVALID;

        protected CategorySet mCategorySet = null;

        public RrxParameterDefinitionShared()
        {
            try
            {
                // Six Guid.Empty entries are added below, so only cultures whose integer value is
                // 0 to 5 can be read or written; any other value is rejected by the indexer and
                // getGuid.
                mGuids = new List<Guid>();
                mCategorySet = null;
                mbVisible = true;
                mbCanCreateSharedParameterDefinition = true;
                mbSetAsProjectParameter = false;
                mType = 0;
                mBuiltInCategory = BuiltInCategory.INVALID;
                mRevitParameterGroup = BuiltInParameterGroup.INVALID;
                for (int i = 0; i < 6; i++)
                    mGuids.Add(Guid.Empty);
            }
            catch
            {
                // On failure the partly built object is disposed before the exception is rethrown,
                // so the caller never receives it.
                Dispose(true);
                throw;
            }
        }

        public override ResultStatus getParameter(Element elem, ref Parameter parameter)
        {
            // Delegates to the three-argument overload, passing true.
            return getParameter(elem, true, ref parameter);
        }

        /** RrxParameterBase overrides */

        public override ResultStatus remove()
        {
            ResultStatus res = ResultStatus.kOk;
            // With no definition held yet, the manager is asked to check this definition;
            // mDefinition is then read again below.
            if (mDefinition == null)
            {
                RrxParametersManager.instance().checkDefinitionParameter(this);
            }

            Definition def = mDefinition;
            if (def != null)
            {
                // Only a definition bound in the current document is removed; the field is cleared
                // only on success, so a later call looks the definition up again.
                if (RrxContext.currentContext().document().ParameterBindings.Contains(def) == true)
                {
                    RrxContext.currentContext().document().ParameterBindings.Remove(mDefinition);
                    mDefinition = null;
                }
                else
                {
                    // Both an unbound definition and a missing one give kNotFound, so callers
                    // cannot tell the two cases apart.
                    res = ResultStatus.kNotFound;
                }
            }
            else
            {
                res = ResultStatus.kNotFound;
            }

            return res;
        }

        /*
         * Removes the parameter from the project parameters
         */
        public ResultStatus resetProjectResource()
        {
            return remove();
        }

        /*
         * Sets the passed in culture this parameter belongs to then regenerate the
         * name and guid associations for the newly set culture.
         */
        public ResultStatus setCultureToProjectResource(Culture culture)
        {
            // The result of reset() is ignored; only the name's reset result for the new culture
            // is returned.
            reset();
            return mName.reset(culture);
        }

        /// <summary>
        /// Matches on name, visibility and parameter type only; GUIDs, category, group and the
        /// project-parameter flag are not compared.
        /// </summary>
        public bool equalsTo(RrxParameterDefinitionShared param)
        {
            if (param == null)
            {
                return false;
            }

            string mname;
            string pname = mName.StringValue;

            mname = param.mName.StringValue;
            // A null name on the other definition is never equal; a null name on this one falls to
            // CompareTo(null), which returns nonzero, so it is not equal either.
            if (mname == null)
            {
                return false;
            }

            // String.CompareTo uses the current culture's comparison rules, not an ordinal one.
            if (0 != mname.CompareTo(pname))
            {
                return false;
            }

            if (param.mbVisible != mbVisible)
            {
                return false;
            }

            if (param.mType != mType)
            {
                return false;
            }

            return true;
        }

        public CategorySet Categoryset
        {
            get
            {
                // Built again on each call from the current document's category: a set cached
                // from the document of an earlier command would bind nothing in another one.
                {
                    Category cat = null;
                    // Any set built by an earlier read is dropped here, so each read gives a new
                    // set holding at most one category.
                    mCategorySet = null;
                    if (RrxContext.currentContext().isApplicationValid())
                    {
                        mCategorySet = RrxContext.currentContext().application().Create.NewCategorySet();
                    }
                    if (mCategorySet == null)
                    {
                        return null;
                    }

                    // Null is returned when the application is invalid or the cache has no
                    // category for mBuiltInCategory, for example while it is still INVALID.
                    RrxCacheManager.instance().getCategory(mBuiltInCategory, ref cat);
                    if (cat == null)
                    {
                        return null;
                    }

                    mCategorySet.Insert(cat);
                }
                return mCategorySet;
            }
        }

        /*
         * Guid method helpers
         * @IndexerName refers to a named index method when using RrxParameterDefinitionShared[RrxEnums.Culture.Culture__enu]
         */

        [System.Runtime.CompilerServices.IndexerName("Guid")]
        public ValueType this[Culture culture]
        {
            get
            {
                return getGuid(culture, true);
            }
            set
            {
                // Example: a culture with integer value 2 writes mGuids[2]; value 6 only logs the
                // debug message and stores nothing.
                if ((int)culture >= 0 && (int)culture < mGuids.Count)
                {
                    // Null is ignored and the old GUID kept; a boxed value that is not a Guid
                    // makes the cast throw InvalidCastException.
                    if (value != null)
                    {
                        mGuids[(int)culture] = (Guid)value;
                    }
                }
                else
                {
                    RrxUtil.dbgMessage("Invalid project culture!");
                }
            }
        }
        /// <summary>
        /// Returns the stored Guid boxed, or null for an out-of-range culture; the flag only
        /// decides whether the debug message is shown.
        /// </summary>
        protected ValueType getGuid(Culture culture, bool bShowErrorMessage)
        {
            if ((int)culture >= 0 && (int)culture < mGuids.Count)
            {
                return mGuids[(int)culture];
            }
            else
            {
                if (bShowErrorMessage)
                {
                    RrxUtil.dbgMessage("Invalid project culture!");
                }
                return null;
            }
        }

        public bool Visible
        {
            get
            {
                return mbVisible;
            }
            set
            {
                mbVisible = value;
            }
        }

        public ParameterType Type
        {
            get
            {
                return mType;
            }
            set
            {
                mType = value;
            }
        }

        /// <summary>
        /// Read by Categoryset to pick the one category that goes into the set.
        /// </summary>
        public BuiltInCategory BuiltInCategory
        {
            get
            {
                return mBuiltInCategory;
            }
            set
            {
                mBuiltInCategory = value;
            }
        }

        public bool CanCreateSharedParameterDefinition
        {
            get
            {
                return mbCanCreateSharedParameterDefinition;
            }
            set
            {
                mbCanCreateSharedParameterDefinition = value;
            }
        }

        public bool SetAsProjectParameter
        {
            get
            {
                return mbSetAsProjectParameter;
            }
            set
            {
                mbSetAsProjectParameter = value;
            }
        }

        /// <summary>
        /// Starts as INVALID until a caller sets a group.
        /// </summary>
        public BuiltInParameterGroup RevitParameterGroup
        {
            get
            {
                return mRevitParameterGroup;
            }
            set
            {
                mRevitParameterGroup = value;
            }
        }

    };


    /*
     * Base Definition for Family Parameters - not shared
     */
    public class RrxParameterDefinitionFamily : RrxParameterDefinition
    {
        public RrxParameterDefinitionFamily()
        {
        }

        public override ResultStatus getParameter(Element elem, ref Parameter parameter)
        {
            // The first lookup needs an element: the definition is found by name on it and kept,
            // so later calls on other elements use that definition and no longer match by name.
            if (mDefinition == null)
            {
                if (elem == null)
                {
                    return ResultStatus.kNotFound;
                }

                // The name lookup writes into the caller's parameter, so it may already be set
                // even when kNotFound is returned below.
                RrxUtil.getParameterByName(elem, mName.StringValue, ref parameter);
                Parameter param = parameter;
                if (param == null)
                {
                    return ResultStatus.kNotFound;
                }

                Definition def = param.Definition;
                mDefinition = def;
                if (def == null)
                {
                    return ResultStatus.kNotFound;
                }
            }
            // Reached with a cached definition, a null element still gives kNotFound rather than
            // throwing.
            if (elem == null)
            {
                return ResultStatus.kNotFound;
            }

            // Yields null when this element lacks the parameter, reported as not found, as on the
            // first lookup.
            parameter = elem.get_Parameter(mDefinition);

            return parameter != null ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
    }
}
