using System;
using System.Collections.Generic;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxParameters
{
    /// <summary>
    /// The parameter definition groups, and one array holding the definitions of all groups,
    /// searchable by id.
    /// </summary>
    public class RrxParameterDefinitionGroupArray : List<RrxParameterDefinitionGroup>, IDisposable
    {
        private readonly RrxParameterDefinitionArray mParameterDefinitionArray = new RrxParameterDefinitionArray();

        /// <summary>
        /// definition is null when no definition has the id.
        /// </summary>
        public ResultStatus getDefinition(Parameters paramId, ref RrxParameterDefinition definition)
        {
            definition = mParameterDefinitionArray.get_ItemById(paramId);
            return ResultStatus.kOk;
        }

        public RrxParameterDefinitionArray ParameterDefinitionArray
        {
            get { return mParameterDefinitionArray; }
        }

        /// <summary>
        /// Resets every group; the groups stay in the list.
        /// </summary>
        public void reset()
        {
            foreach (RrxParameterDefinitionGroup parameterDefinitionGroup in this)
            {
                if (parameterDefinitionGroup != null)
                    parameterDefinitionGroup.reset();
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; with bCreateIfNotExist a missing group is added under
        /// that plain name.
        /// </summary>
        public RrxParameterDefinitionGroup getGroupByName(string groupName, bool bCreateIfNotExist)
        {
            if (groupName == null)
                return null;

            foreach (RrxParameterDefinitionGroup parameterDefinitionGroup in this)
            {
                if (parameterDefinitionGroup != null && parameterDefinitionGroup.Name == groupName)
                    return parameterDefinitionGroup;
            }

            if (bCreateIfNotExist)
            {
                RrxParameterDefinitionGroup newParameterDefinitionGroup = new RrxParameterDefinitionGroup();
                newParameterDefinitionGroup.ResourceName.SetSource(groupName, false, Modules.kNone, Culture.kInvalid);
                Add(newParameterDefinitionGroup);
                return newParameterDefinitionGroup;
            }

            return null;
        }

        public RrxParameterDefinitionGroup getGroup(ParameterGroups group)
        {
            foreach (RrxParameterDefinitionGroup parameterDefinitionGroup in this)
            {
                if (parameterDefinitionGroup != null && parameterDefinitionGroup.ParameterGroup == group)
                    return parameterDefinitionGroup;
            }

            return null;
        }

        /// <summary>
        /// The group name is a resource of the base module in the project culture. When the group
        /// exists already it is returned with kAlreadyInList.
        /// </summary>
        public ResultStatus createGroup(ParameterGroups group, string groupName, out RrxParameterDefinitionGroup parameterDefinitionGroup)
        {
            parameterDefinitionGroup = null;
            if (groupName == null)
                return ResultStatus.kInvalidInput;

            parameterDefinitionGroup = getGroup(group);
            if (parameterDefinitionGroup != null)
                return ResultStatus.kAlreadyInList;

            parameterDefinitionGroup = new RrxParameterDefinitionGroup();
            parameterDefinitionGroup.ResourceName.SetSource(groupName, true, Modules.kRrxBase, RrxResourceManagerProvider.getProjectCulture());
            parameterDefinitionGroup.ParameterGroup = group;
            Add(parameterDefinitionGroup);

            return ResultStatus.kOk;
        }

        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                mParameterDefinitionArray.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
