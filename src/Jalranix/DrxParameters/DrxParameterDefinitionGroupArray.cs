using System;
using System.Collections.Generic;

using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxParameters
{
    /// <summary>
    /// The parameter definition groups, and one array holding the definitions of all groups,
    /// searchable by id.
    /// </summary>
    public class DrxParameterDefinitionGroupArray : List<DrxParameterDefinitionGroup>, IDisposable
    {
        private readonly DrxParameterDefinitionArray mParameterDefinitionArray = new DrxParameterDefinitionArray();

        /// <summary>
        /// definition is null when no definition has the id.
        /// </summary>
        public ResultStatus getDefinition(Parameters paramId, ref DrxParameterDefinition definition)
        {
            definition = mParameterDefinitionArray.get_ItemById(paramId);
            return ResultStatus.kOk;
        }

        public DrxParameterDefinitionArray ParameterDefinitionArray
        {
            get { return mParameterDefinitionArray; }
        }

        /// <summary>
        /// Resets every group; the groups stay in the list.
        /// </summary>
        public void reset()
        {
            foreach (DrxParameterDefinitionGroup parameterDefinitionGroup in this)
            {
                if (parameterDefinitionGroup != null)
                    parameterDefinitionGroup.reset();
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; with bCreateIfNotExist a missing group is added under
        /// that plain name.
        /// </summary>
        public DrxParameterDefinitionGroup getGroupByName(string groupName, bool bCreateIfNotExist)
        {
            if (groupName == null)
                return null;

            foreach (DrxParameterDefinitionGroup parameterDefinitionGroup in this)
            {
                if (parameterDefinitionGroup != null && parameterDefinitionGroup.Name == groupName)
                    return parameterDefinitionGroup;
            }

            if (bCreateIfNotExist)
            {
                DrxParameterDefinitionGroup newParameterDefinitionGroup = new DrxParameterDefinitionGroup();
                newParameterDefinitionGroup.ResourceName.set(groupName, false, Modules.kNone, Culture.kInvalid);
                Add(newParameterDefinitionGroup);
                return newParameterDefinitionGroup;
            }

            return null;
        }

        public DrxParameterDefinitionGroup getGroup(ParameterGroups group)
        {
            foreach (DrxParameterDefinitionGroup parameterDefinitionGroup in this)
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
        public ResultStatus createGroup(ParameterGroups group, string groupName, out DrxParameterDefinitionGroup parameterDefinitionGroup)
        {
            parameterDefinitionGroup = null;
            if (groupName == null)
                return ResultStatus.kInvalidInput;

            parameterDefinitionGroup = getGroup(group);
            if (parameterDefinitionGroup != null)
                return ResultStatus.kAlreadyInList;

            parameterDefinitionGroup = new DrxParameterDefinitionGroup();
            parameterDefinitionGroup.ResourceName.set(groupName, true, Modules.kDrxBase, DrxResourceManagerProvider.getProjectCulture());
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
