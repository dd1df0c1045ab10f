using System;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;


namespace Jalranix.DrxParameters
{
    /// <summary>
    /// Registry of parameter definitions, searchable by id, position or name. Definitions added
    /// through the helpers below are also added to their group.
    /// </summary>
    public class DrxParameterDefinitionArray : IDisposable
    {
        public Jalranix.DrxEnums.ResultStatus addParameterDefinition(DrxParameterDefinition parameterDefinition)
        {
            if (parameterDefinition == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterDefinition.Name == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // An empty name is reported as not settable, while a null name counts as an invalid
            // parameter.
            if (parameterDefinition.Name.Length <= 0)
            {
                return Jalranix.DrxEnums.ResultStatus.kNotCompatible;
            }

            if (parameterDefinition.ParameterGroup == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // This is an exact type test, so only a plain DrxParameterDefinitionShared gets the
            // Type and BuiltInCategory checks. DrxParameterDefinitionExtended is passed in as a
            // shared definition but is stored without them.
            if (parameterDefinition.GetType() == typeof(DrxParameterDefinitionShared))
            {
                DrxParameterDefinitionShared pPDefShared = parameterDefinition as DrxParameterDefinitionShared;
                if (pPDefShared != null)
                {
                    if (pPDefShared.Type == ParameterType.Invalid)
                    {
                        return Jalranix.DrxEnums.ResultStatus.kNotCompatible;
                    }

                    if (pPDefShared.BuiltInCategory == BuiltInCategory.INVALID)
                    {
                        return Jalranix.DrxEnums.ResultStatus.kNotCompatible;
                    }
                }
            }

            Jalranix.DrxEnums.ResultStatus retVal = mParameterDefinitionArray.add(parameterDefinition);

            return retVal;
        }

        private Jalranix.DrxEnums.ResultStatus addParameterDefinitionShared(DrxParameterDefinitionShared newParameterDefinitionShared, string paramName, bool bParamNameIsResourceName, Parameters paramId, int paramIdIndex, DrxParameterDefinitionGroup parameterGroup,
            bool visible, ParameterType paramType, BuiltInCategory builtInCategory)
        {
            if (newParameterDefinitionShared == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            if (paramName == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // The name source is set before the id range check, so a definition rejected below
            // still carries its name.
            newParameterDefinitionShared.ResourceName.SetSource(paramName, bParamNameIsResourceName, Jalranix.DrxEnums.Modules.kRrxBase, DrxResourceManagerProvider.getProjectCulture());

            // Id1 must lie in 0..101 inclusive. Outside that range nothing is stored in the array
            // or in the group.
            if ((int)paramId >= 0 && (int)paramId <= 101)
            {
                newParameterDefinitionShared.Id.Id1 = (int)paramId;
                newParameterDefinitionShared.Id.Id2 = paramIdIndex;
                newParameterDefinitionShared.ParameterGroup = parameterGroup;
                newParameterDefinitionShared.Visible = visible;
                newParameterDefinitionShared.Type = paramType;
                newParameterDefinitionShared.BuiltInCategory = builtInCategory;
                
                // The array's status is not returned, and the caller gets the group's status
                // instead.
                addParameterDefinition(newParameterDefinitionShared);
                
                return parameterGroup.addParameterDefinition(newParameterDefinitionShared);
            }

            DrxUtil.dbgMessage("DrxParameterDefinitionArray::addParameterDefinitionShared(); invalid parameter id!");
            
            return Jalranix.DrxEnums.ResultStatus.kNotCompatible;
        }

        public Jalranix.DrxEnums.ResultStatus addParameterDefinitionShared(string paramName, bool bParamNameIsResourceName, Parameters paramId, int paramIdIndex, DrxParameterDefinitionGroup parameterGroup,
            bool visible, ParameterType paramType, BuiltInCategory builtInCategory, ref DrxParameterDefinitionShared parameterDefinitionShared)
        {
            if (paramName == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // The new definition goes back through the ref argument before it is validated, so the
            // caller holds it even when registration fails.
            parameterDefinitionShared = new DrxParameterDefinitionShared();
            if (parameterDefinitionShared == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            return addParameterDefinitionShared(parameterDefinitionShared, paramName, bParamNameIsResourceName, paramId, paramIdIndex, parameterGroup, visible, paramType, builtInCategory);
        }

        public Jalranix.DrxEnums.ResultStatus addParameterDefinitionExtended(string paramName, Parameters paramId, DrxParameterDefinitionGroup parameterGroup, BuiltInCategory builtInCategory)
        {
            if (paramName == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            DrxParameterDefinitionExtended parameterDef = new DrxParameterDefinitionExtended();

            if (parameterDef == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // Extended definitions are always Text, hidden and index 0. Their name is taken
            // literally, not as a resource key.
            return addParameterDefinitionShared(parameterDef, paramName, false, paramId, 0, parameterGroup, false, ParameterType.Text, builtInCategory);
        }

        public Jalranix.DrxEnums.ResultStatus addParameterDefinitionFamily(string paramName, Jalranix.DrxEnums.Parameters paramId, DrxParameterDefinitionGroup parameterGroup)
        {
            if (paramName == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameterGroup == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            DrxParameterDefinitionFamily newParameterDefinitionFamily = new DrxParameterDefinitionFamily();

            if (newParameterDefinitionFamily == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // Family names are literal, belong to the Generic module and are fixed to the USA
            // culture. Shared names use the project culture instead.
            newParameterDefinitionFamily.ResourceName.SetSource(paramName, false, Jalranix.DrxEnums.Modules.kRrxBase, Jalranix.DrxEnums.Culture.kNeutral);

            // Family ids skip the 0..101 check applied to shared ids, and Id2 is always 0.
            newParameterDefinitionFamily.Id.Id1 = (int)paramId;
            newParameterDefinitionFamily.Id.Id2 = 0;
            newParameterDefinitionFamily.ParameterGroup = parameterGroup;

            addParameterDefinition(newParameterDefinitionFamily);
            
            return parameterGroup.addParameterDefinition(newParameterDefinitionFamily);
        }

        public DrxParameterDefinition get_ItemById(Parameters paramId)
        {
            // The key is (paramId, 0), so a shared definition registered with a nonzero index
            // cannot be found here. The temporary key is disposed after the lookup.
            using (DrxIntIntId id = new DrxIntIntId((int)paramId, 0))
            {
                return mParameterDefinitionArray.get(id) as DrxParameterDefinition;
            }
        }

        public DrxParameterDefinition this[int index]
        {
            get
            {
                return mParameterDefinitionArray.getAt(index) as DrxParameterDefinition;
            }
        }

        public DrxParameterDefinition getParameterDefinitionByName(string name)
        {
            int dbgOffset = 0;
            DrxParameterDefinition pParameterDefinition;
            int count = mParameterDefinitionArray.size();

            if(name == null)
            {
                return null;
            }

            if (count > 0)
            {
                for (dbgOffset = 0; dbgOffset < count; dbgOffset++)
                {
                    pParameterDefinition = mParameterDefinitionArray.getAt(dbgOffset) as DrxParameterDefinition;
                    // This is a linear scan with an ordinal, case-sensitive comparison on Name,
                    // and the first match wins. A null name returns null before the scan.
                    if ( (pParameterDefinition != null) && (pParameterDefinition.Name == name))
                    {
                        return pParameterDefinition;
                    }
                }
            }

            return null;
        }

        public void reset()
        {
            int dbgOffset = 0;
            DrxParameterDefinition pParameterDefinition = null;
            int count = mParameterDefinitionArray.size();

            if (count > 0)
            {
                // Only each cached Revit Definition is cleared, and the entries stay in the array.
                for (dbgOffset = 0; dbgOffset < count; dbgOffset++)
                {
                    pParameterDefinition = mParameterDefinitionArray.getAt(dbgOffset) as DrxParameterDefinition;
                    if (pParameterDefinition != null)
                    {
                        pParameterDefinition.reset();
                    }
                }
            }
        }


        public Jalranix.DrxEnums.ResultStatus remove()
        {
            int dbgOffset = 0;
            DrxParameterDefinition pParameterDefinition = null;
            int count = mParameterDefinitionArray.size();

            if (count > 0)
            {
                for (dbgOffset = 0; dbgOffset < count; dbgOffset++)
                {
                    pParameterDefinition = mParameterDefinitionArray.getAt(dbgOffset) as DrxParameterDefinition;
                    if (pParameterDefinition != null)
                    {
                        // Per-definition statuses are not collected. The method always returns
                        // DRX_SUCCESS and leaves the entries in the array.
                        pParameterDefinition.remove();
                    }
                }
            }

            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        public int Count
        {
            get
            {
                return mParameterDefinitionArray.size();
            }
        }

        #region IDisposable Members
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
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        // ---------------------------------------------------------------------
        // Protected Members
        // ---------------------------------------------------------------------
        private readonly DrxArray mParameterDefinitionArray = new DrxArray();
    }
}
