/*
 * A list of parameter definition groups with linear lookups by name, by parameter group and by id,
 * plus a separate definition array used for lookups by parameter id. Groups are added either from
 * a three-field record (GROUP, id, name) or for a parameter group with a localized name, and both
 * paths refuse duplicates. Lookups skip null entries and return the first match. Disposing
 * releases the separate definition array; the groups in the list are not disposed here.
 */
using System;
using System.Collections.Generic;

using BrxEnums = Jalranix.BrxEnums;
using BrxDataManagers = Jalranix.BrxDataManagers;
using BrxUtils = Jalranix.BrxUtils;
using BrxUtilDb = Jalranix.BrxUtils.BrxUtilDb;

namespace Jalranix.BrxParameters
{
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class BrxParameterDefinitionGroupArray : List<BrxParameterDefinitionGroup>, IDisposable
	{
		private readonly BrxParameterDefinitionArray mParameterDefinitionArray = new BrxParameterDefinitionArray();

		/// <summary>
		/// Always returns kOk, so the status does not show whether a definition was found; callers
		/// must check definition itself.
		/// </summary>
		public BrxEnums.ResultStatus getDefinition(BrxEnums.Parameters paramId, ref BrxParameterDefinition definition)
		{
			definition = mParameterDefinitionArray.get_ItemById(paramId);
			return BrxEnums.ResultStatus.kOk;
		}


		public BrxParameterDefinitionArray ParameterDefinitionArray
		{
			get
			{
				return mParameterDefinitionArray;
			}
		}

		public void reset()
		{
			// Null entries are skipped; each group resets its inherited definition array.
			foreach ( BrxParameterDefinitionGroup parameterDefinitionGroup in this )
			{
				if ( parameterDefinitionGroup != null )
					parameterDefinitionGroup.reset();
			}
		}

		/// <summary>
		/// Matching uses string ==, which is exact and case-sensitive. A null name returns null
		/// even when creation is allowed. A created group keeps id -1 and stores its name with no
		/// module and no culture.
		/// </summary>
		public BrxParameterDefinitionGroup getGroupByName(string groupName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCreateIfNotExist)
		{
			if ( groupName == null )
				return null;

			foreach ( BrxParameterDefinitionGroup parameterDefinitionGroup in this )
			{
				if ( parameterDefinitionGroup != null && parameterDefinitionGroup.Name == groupName )
					return parameterDefinitionGroup;
			}

			if ( bCreateIfNotExist )
			{
				BrxParameterDefinitionGroup newParameterDefinitionGroup = new BrxParameterDefinitionGroup();
				newParameterDefinitionGroup.ResourceName.set(groupName, false, BrxEnums.Modules.kNone, BrxEnums.Culture.kInvalid);
				Add(newParameterDefinitionGroup);
				return newParameterDefinitionGroup;
			}

			return null;
		}

		public BrxParameterDefinitionGroup getGroup(BrxEnums.ParameterGroups group)
		{
			foreach ( BrxParameterDefinitionGroup parameterDefinitionGroup in this )
			{
				if ( parameterDefinitionGroup != null && parameterDefinitionGroup.ParameterGroup == group )
					return parameterDefinitionGroup;
			}

			return null;
		}

		public BrxParameterDefinitionGroup getGroupById(int nId)
		{
			foreach ( BrxParameterDefinitionGroup parameterDefinitionGroup in this )
			{
				if ( parameterDefinitionGroup != null && parameterDefinitionGroup.Id == nId )
					return parameterDefinitionGroup;
			}

			return null;
		}

		public BrxEnums.ResultStatus createGroup(string[] strArray) // expects: GROUP, id, name
		{
			BrxEnums.ResultStatus resultStatus = BrxEnums.ResultStatus.kOk;

			// The marker comparison is case-sensitive: {"GROUP","7","Walls"} adds group 7 named
			// Walls, while "group" gives kInvalidInput.
			if ( strArray != null && strArray.Length == 3 && String.Compare(strArray[0], "GROUP", false) == 0 )
			{
				// A non-numeric id makes Convert.ToInt32 throw before the duplicate check; a null
				// id converts to 0.
				int nId = Convert.ToInt32(strArray[1]);
				// Duplicates are detected by name only, so a second record with an existing id but
				// a new name is still added.
				if ( getGroupByName(strArray[2], false) == null )
				{
					// The id -2 given to the constructor is overwritten with the parsed id right
					// after.
					BrxParameterDefinitionGroup parameterDefinitionGroup = new BrxParameterDefinitionGroup(-2);
					parameterDefinitionGroup.ResourceName.set(strArray[2], false, BrxEnums.Modules.kNone, BrxEnums.Culture.kInvalid);
					parameterDefinitionGroup.Id = nId;
					Add(parameterDefinitionGroup);
				}
				else
					resultStatus = BrxEnums.ResultStatus.kAlreadyInList;
			}
			else
				resultStatus = BrxEnums.ResultStatus.kInvalidInput;

			return resultStatus;
		}

		public BrxEnums.ResultStatus createGroup(BrxEnums.ParameterGroups group, string groupName, ref BrxParameterDefinitionGroup parameterDefinitionGroup)
		{
			if ( groupName == null )
				return BrxEnums.ResultStatus.kFail;

			// Duplicates here are detected by parameter group, not by name; the existing group is
			// returned through the ref argument together with kAlreadyInList.
			parameterDefinitionGroup = getGroup(group);
			if ( parameterDefinitionGroup != null )
				return BrxEnums.ResultStatus.kAlreadyInList;

			parameterDefinitionGroup = new BrxParameterDefinitionGroup();
			// Unlike groups created by name, this name is stored as a kBrxBase module resource in
			// the current project culture.
			parameterDefinitionGroup.ResourceName.set(groupName, true, BrxEnums.Modules.kBrxBase, BrxDataManagers.BrxResourceManagerProvider.getProjectCulture());
			parameterDefinitionGroup.ParameterGroup = group;
			Add(parameterDefinitionGroup);

			return BrxEnums.ResultStatus.kOk;
		}

		public void releaseMembers()
		{
		}

		// this is called by the destructor; so no calls to virtual functions are allowed
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bDisposing)
		{
			if (bDisposing)
			{
				try
				{
				releaseMembers();
				}
				finally
				{
				// Only the separate definition array is disposed; the groups held in the list are
				// left as they are.
				this.mParameterDefinitionArray.Dispose();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
