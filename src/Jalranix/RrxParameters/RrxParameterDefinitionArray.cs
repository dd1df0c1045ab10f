/*
 * Collects parameter definitions in an owned RrxArray and builds them from raw arguments. The
 * factory methods create a shared, extended or family definition and set its name resource, id
 * pair and group. Each new definition is then registered both in this array, through
 * addParameterDefinition, and in its group. addParameterDefinition holds the validation rules for
 * entries. Lookups go by id with index 0, by position, or by a linear name search, while reset and
 * remove forward to each stored definition and Dispose releases the array.
 */
using System;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;


namespace Jalranix.RrxParameters
{
    public class RrxParameterDefinitionArray : IDisposable
    {
        /// <summary>
        /// A null definition, null name or null group gives kInvalidInput, and an empty name gives
        /// kNotCompatible. The Type and BuiltInCategory checks use an exact type match, so
        /// subclasses such as RrxParameterDefinitionExtended skip them. A plain shared definition
        /// with an Invalid type or INVALID category is refused with kNotCompatible; otherwise the
        /// status of the RrxArray add is returned.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus addParameterDefinition(RrxParameterDefinition parameterDefinition)
        {
            if (parameterDefinition == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterDefinition.Name == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterDefinition.Name.Length <= 0)
            {
                return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
            }

            if (parameterDefinition.ParameterGroup == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterDefinition.GetType() == typeof(RrxParameterDefinitionShared))
            {
                RrxParameterDefinitionShared pPDefShared = parameterDefinition as RrxParameterDefinitionShared;
                if (pPDefShared != null)
                {
                    if (pPDefShared.Type == ParameterType.Invalid)
                    {
                        return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
                    }

                    if (pPDefShared.BuiltInCategory == BuiltInCategory.INVALID)
                    {
                        return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
                    }
                }
            }

            Jalranix.RrxEnums.ResultStatus retVal = mParameterDefinitionArray.add(parameterDefinition);

            return retVal;
        }

        /// <summary>
        /// Shared by the public factories, this fills a freshly created definition and registers
        /// it. The name resource is resolved in the project culture, and bParamNameIsResourceName
        /// decides in SetSource whether paramName is treated as a resource key.
        /// </summary>
        private Jalranix.RrxEnums.ResultStatus addParameterDefinitionShared(RrxParameterDefinitionShared newParameterDefinitionShared, string paramName, bool bParamNameIsResourceName, Parameters paramId, int paramIdIndex, RrxParameterDefinitionGroup parameterGroup,
            bool visible, ParameterType paramType, BuiltInCategory builtInCategory)
        {
            if (newParameterDefinitionShared == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (paramName == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            // The name is set before the id is checked, so a rejected definition still carries its
            // name.
            newParameterDefinitionShared.ResourceName.SetSource(paramName, bParamNameIsResourceName, Jalranix.RrxEnums.Modules.kRrxBase, RrxResourceManagerProvider.getProjectCulture());

            // Only ids from 0 through 101 are accepted; for example, paramId 5 with paramIdIndex 2
            // gives the id pair (5, 2). Any id outside the range logs a debug message and returns
            // kNotCompatible with nothing registered.
            if ((int)paramId >= 0 && (int)paramId <= 101)
            {
                newParameterDefinitionShared.Id.Id1 = (int)paramId;
                newParameterDefinitionShared.Id.Id2 = paramIdIndex;
                newParameterDefinitionShared.ParameterGroup = parameterGroup;
                newParameterDefinitionShared.Visible = visible;
                newParameterDefinitionShared.Type = paramType;
                newParameterDefinitionShared.BuiltInCategory = builtInCategory;
                
                // If the array rejects the definition its status is returned and the group is left
                // untouched; otherwise the caller gets the group's status.
                Jalranix.RrxEnums.ResultStatus arrayStatus = addParameterDefinition(newParameterDefinitionShared);
                if (arrayStatus != Jalranix.RrxEnums.ResultStatus.kOk)
                {
                    return arrayStatus;
                }
                
                return parameterGroup.addParameterDefinition(newParameterDefinitionShared);
            }

            RrxUtil.dbgMessage("RrxParameterDefinitionArray::addParameterDefinitionShared(); invalid parameter id!");
            
            return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
        }

        public Jalranix.RrxEnums.ResultStatus addParameterDefinitionShared(string paramName, bool bParamNameIsResourceName, Parameters paramId, int paramIdIndex, RrxParameterDefinitionGroup parameterGroup,
            bool visible, ParameterType paramType, BuiltInCategory builtInCategory, ref RrxParameterDefinitionShared parameterDefinitionShared)
        {
            if (paramName == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            // After the null checks the new definition is assigned to the ref argument before any
            // validation. On a later failing status the caller therefore still holds a new object
            // that is in neither the array nor the group.
            parameterDefinitionShared = new RrxParameterDefinitionShared();
            if (parameterDefinitionShared == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            return addParameterDefinitionShared(parameterDefinitionShared, paramName, bParamNameIsResourceName, paramId, paramIdIndex, parameterGroup, visible, paramType, builtInCategory);
        }

        /// <summary>
        /// Registers a hidden text definition: the name is taken literally rather than as a
        /// resource key, the id index is 0 and visibility is false. The created object is not
        /// handed back, so callers find it through get_ItemById or by name.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus addParameterDefinitionExtended(string paramName, Parameters paramId, RrxParameterDefinitionGroup parameterGroup, BuiltInCategory builtInCategory)
        {
            if (paramName == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            RrxParameterDefinitionExtended parameterDef = new RrxParameterDefinitionExtended();

            if (parameterDef == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            return addParameterDefinitionShared(parameterDef, paramName, false, paramId, 0, parameterGroup, false, ParameterType.Text, builtInCategory);
        }

        /// <summary>
        /// Family definitions skip the id range check, always use index 0, and read the name
        /// literally in the neutral culture. The status returned is the group's add status.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus addParameterDefinitionFamily(string paramName, Jalranix.RrxEnums.Parameters paramId, RrxParameterDefinitionGroup parameterGroup)
        {
            if (paramName == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            RrxParameterDefinitionFamily newParameterDefinitionFamily = new RrxParameterDefinitionFamily();

            if (newParameterDefinitionFamily == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            newParameterDefinitionFamily.ResourceName.SetSource(paramName, false, Jalranix.RrxEnums.Modules.kRrxBase, Jalranix.RrxEnums.Culture.kNeutral);

            newParameterDefinitionFamily.Id.Id1 = (int)paramId;
            newParameterDefinitionFamily.Id.Id2 = 0;
            newParameterDefinitionFamily.ParameterGroup = parameterGroup;

            addParameterDefinition(newParameterDefinitionFamily);
            
            return parameterGroup.addParameterDefinition(newParameterDefinitionFamily);
        }

        /// <summary>
        /// The temporary key always carries index 0 and is disposed when the lookup finishes. The
        /// found entry is cast with as, so an entry that is not a definition comes back as null.
        /// </summary>
        public RrxParameterDefinition get_ItemById(Parameters paramId)
        {
            using (RrxIntIntId id = new RrxIntIntId((int)paramId, 0))
            {
                return mParameterDefinitionArray.get(id) as RrxParameterDefinition;
            }
        }

        /// <summary>
        /// Positional access over the underlying array; entries that are not definitions yield
        /// null.
        /// </summary>
        public RrxParameterDefinition this[int index]
        {
            get
            {
                return mParameterDefinitionArray.getAt(index) as RrxParameterDefinition;
            }
        }

        /// <summary>
        /// A linear scan that returns the first definition whose resolved name equals name under
        /// ordinal, case-sensitive string equality. A null name or no match gives null.
        /// </summary>
        public RrxParameterDefinition getParameterDefinitionByName(string name)
        {
            int dbgOffset = 0;
            RrxParameterDefinition pParameterDefinition;
            int count = mParameterDefinitionArray.size();

            if(name == null)
            {
                return null;
            }

            if (count > 0)
            {
                for (dbgOffset = 0; dbgOffset < count; dbgOffset++)
                {
                    pParameterDefinition = mParameterDefinitionArray.getAt(dbgOffset) as RrxParameterDefinition;
                    if ( (pParameterDefinition != null) && (pParameterDefinition.Name == name))
                    {
                        return pParameterDefinition;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the cached Revit Definition on every stored definition; the array keeps all its
        /// entries.
        /// </summary>
        public void reset()
        {
            int dbgOffset = 0;
            RrxParameterDefinition pParameterDefinition = null;
            int count = mParameterDefinitionArray.size();

            if (count > 0)
            {
                for (dbgOffset = 0; dbgOffset < count; dbgOffset++)
                {
                    pParameterDefinition = mParameterDefinitionArray.getAt(dbgOffset) as RrxParameterDefinition;
                    if (pParameterDefinition != null)
                    {
                        pParameterDefinition.reset();
                    }
                }
            }
        }


        /// <summary>
        /// Asks each definition to remove itself. The individual statuses are not collected, this
        /// method always returns kOk, and the entries stay in the array.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus remove()
        {
            int dbgOffset = 0;
            RrxParameterDefinition pParameterDefinition = null;
            int count = mParameterDefinitionArray.size();

            if (count > 0)
            {
                for (dbgOffset = 0; dbgOffset < count; dbgOffset++)
                {
                    pParameterDefinition = mParameterDefinitionArray.getAt(dbgOffset) as RrxParameterDefinition;
                    if (pParameterDefinition != null)
                    {
                        pParameterDefinition.remove();
                    }
                }
            }

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Entry count of the underlying array, the same bound used by the index loops in this
        /// class.
        /// </summary>
        public int Count
        {
            get
            {
                return mParameterDefinitionArray.size();
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Releases the owned RrxArray when called with disposing set to true.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (mParameterDefinitionArray != null)
                    {
                        mParameterDefinitionArray.Dispose();
                    }
                }
                finally
                {
                    // Free any other managed objects here.
                }
            }
        }
        /// <summary>
        /// Suppresses finalization once the owned array has been released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        // ---------------------------------------------------------------------
        // Protected Members
        // ---------------------------------------------------------------------
        private readonly RrxArray mParameterDefinitionArray = new RrxArray();
    }
}
