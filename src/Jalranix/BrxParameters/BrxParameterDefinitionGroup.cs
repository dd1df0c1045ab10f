/*
 * A named, numbered group of parameter definitions that is itself a definition array, and that
 * also serves as a project resource handler and a sort key. The name is a string resource owned by
 * the group and disposed with it. Groups sort by name through BrxUtilDb.compare. Resetting the
 * project resource resets the inherited array contents, and setting a culture resets the name
 * resource for that culture.
 */
using System;
using BrxEnums = Jalranix.BrxEnums;
using BrxDataManagers = Jalranix.BrxDataManagers;
using BrxData = Jalranix.BrxData;
using BrxUtils = Jalranix.BrxUtils;
using BrxUtilDb = Jalranix.BrxUtils.BrxUtilDb;

namespace Jalranix.BrxParameters
{
	public class BrxParameterDefinitionGroup : BrxParameterDefinitionArray, Jalranix.BrxData.BrxIProjectResourceHandler, System.IComparable
	{
		/// <summary>
		/// This flag is only stored and reported here; nothing in this class checks it before
		/// changing the group.
		/// </summary>
		protected bool mbIsReadOnly = false;

		private readonly BrxUtils.BrxStringResource mName; // destroyed in the destructor
		private int mnId;
		private BrxEnums.ParameterGroups mParameterGroup;

		/// <summary>
		/// A group made this way has id -1 until Id is set.
		/// </summary>
		public BrxParameterDefinitionGroup() : this(-1)
		{
		}

		/// <summary>
		/// A group with the id, an empty name and no parameter group yet.
		/// </summary>
		public BrxParameterDefinitionGroup(int nId)
		{
			mnId = nId;
			mName = new BrxUtils.BrxStringResource();
			// kInvalid marks a group not tied to a parameter group, so a group-array lookup for
			// kInvalid would match such groups.
			mParameterGroup = BrxEnums.ParameterGroups.kInvalid;
		}

		public int Id
		{
			get
			{
				return mnId;
			}
			set
			{
				mnId = value;
			}
		}

		public string Name
		{
			get
			{
				return mName.StringValue;
			}
		}

		public BrxUtils.BrxStringResource ResourceName
		{
			get
			{
				return mName;
			}
		}

		public BrxEnums.ParameterGroups ParameterGroup
		{
			get
			{
				return mParameterGroup;
			}
			set
			{
				mParameterGroup = value;
			}
		}

		public void releaseMembers()
		{
		}

		// this is called by the destructor; so no calls to virtual functions are allowed
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			// The name resource is disposed last, in finally, even if the base array's dispose
			// throws.
			if (bDisposing)
			{
				try
				{
				releaseMembers();
				}
				finally
				{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					this.mName.Dispose();
				}
				}
			}
			else
			base.Dispose(false);
		}

		//#####################################################################################################################

		public virtual int CompareTo(object obj)
		{
			// Returning 1 for null or non-group objects makes this group sort after them.
			if(obj == null)
				return 1;

			BrxParameterDefinitionGroup brxParameterDefinitionGroup = obj as BrxParameterDefinitionGroup;
			if(brxParameterDefinitionGroup == null)
				return 1;

			// Only the sign of the name comparison matters to sorting; ids and parameter groups
			// play no part.
			return (int)BrxUtilDb.compare(mName.StringValue, brxParameterDefinitionGroup.mName.StringValue);
		}

		public virtual BrxEnums.ResultStatus resetProjectResource()
		{
			reset();
			return BrxEnums.ResultStatus.kOk;
		}

		public virtual BrxEnums.ResultStatus purgeProjectResource()
		{
			return BrxEnums.ResultStatus.kOk;
		}

		public virtual BrxEnums.ResultStatus setCultureToProjectResource(BrxEnums.Culture culture)
		{
			mName.reset(culture);
			return BrxEnums.ResultStatus.kOk;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		virtual public bool isCreated([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCheckForOneCulture, ref BrxEnums.Culture culture)
		{
  			// Always reports the group as not created and leaves culture unchanged.
  			return false;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		virtual public bool isReadOnly()
		{
			return mbIsReadOnly;
		}

		virtual public void setIsReadOnly([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
		{
			mbIsReadOnly = value;
		}

	}
}
