/*
 * Describes a group of field definitions: its FieldGroups value, an Index that
 * BrxFieldDefinitionData.getProperty uses to pick the group's property array, a tree depth, and
 * references to three field definitions with special roles. Only the name resource is owned and
 * disposed; the referenced definitions are left to their owners.
 */
using System;
using Jalranix.BrxUtils;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	public class BrxFieldDefinitionGroupData : IDisposable
	{
		private readonly BrxStringResource mName = new BrxStringResource();
		private FieldGroups mFieldGroup;
		/// <summary>
		/// Must match the position of this group's array in BrxPropertyArrayArray, because
		/// getProperty passes this value to getPropertyArray to find the group's properties.
		/// </summary>
		private int mnIndex;
		private int mnTreeLevels;
		/// <summary>
		/// Not owned: Dispose never releases these three definition references.
		/// </summary>
		private BrxFieldDefinitionData mIgnoreFieldDefinitionData;
		private BrxFieldDefinitionData mChildDataArrayFieldDefinitionData;
		private BrxFieldDefinitionData mChildDataTypeFieldDefinitionData;

		public int Index
		{
			get
			{
				return mnIndex;
			}
			set
			{
				mnIndex = value;
			}
		}

		public int TreeLevels
		{
			get
			{
				return mnTreeLevels;
			}
			set
			{
				mnTreeLevels = value;
			}
		}

		public BrxStringResource Name
		{
			get
			{
				return mName;
			}
		}

		public BrxFieldDefinitionData IgnoreFieldDefinitionData
		{
			get
			{
				return mIgnoreFieldDefinitionData;
			}
			set
			{
				mIgnoreFieldDefinitionData = value;
			}
		}

		public BrxFieldDefinitionData ChildDataArrayFieldDefinitionData
		{
			get
			{
				return mChildDataArrayFieldDefinitionData;
			}
			set
			{
				mChildDataArrayFieldDefinitionData = value;
			}
		}

		public BrxFieldDefinitionData ChildDataTypeFieldDefinitionData
		{
			get
			{
				return mChildDataTypeFieldDefinitionData;
			}
			set
			{
				mChildDataTypeFieldDefinitionData = value;
			}
		}

		public FieldGroups FieldGroup
		{
			get
			{
				return mFieldGroup;
			}
			set
			{
				mFieldGroup = value;
			}
		}

		/// <summary>
		/// The empty try puts the name release in a finally block, matching the disposal shape of
		/// the other data classes. Only explicit disposal frees the name.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					((IDisposable)mName).Dispose();
				}
			}
		}

		/// <summary>
		/// Releases the owned name, then calls GC.SuppressFinalize so the garbage collector skips
		/// finalisation for this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
