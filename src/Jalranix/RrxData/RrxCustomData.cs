using System;
using Autodesk.Revit.DB;

using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData
{
	/// <summary>
	/// Base class for concrete custom data class.
	/// A concrete custom data class inherited from this class should handle the persistence (Read/Write). 
	/// This will allow the possibility of serializing custom data as well.
	/// </summary>
	public class RrxCustomData : RrxIPersistency, RrxProperties.RrxIDataProperties, IDisposable
	{
		/// <summary>
		/// -1 until it is set or copied. It is the value that compares, identifies and copies the
		/// base data.
		/// </summary>
		public int Type
		{
			get{return mnType;}
			set{mnType = value;}
		}

		public RrxStandardData ParentStandardData
		{
			get{return mParentStandardData;}
			set{mParentStandardData = value;}
		}

		protected internal int mnType;

		protected internal RrxStandardData mParentStandardData;

		/// <summary>
		/// Constructor
		/// </summary> 
		public RrxCustomData()
		{
			mnType = -1;
			mParentStandardData = null;
		}

		/// <summary>
		/// Null or non-RrxCustomData input returns 1. Only the kRoomOnBuildingTypeType context
		/// compares by type. Any other context returns -1 whatever obj is.
		/// </summary>
		public virtual ResultStatus getParameters(RrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus setParameters(RrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual int CompareTo(object obj, int context)
		{

			if(obj == null)
			{
				return 1;
			}
			if(context == (int)RrxCompareToContext.kRoomOnBuildingTypeType)
			{
				RrxCustomData customData			= obj as RrxCustomData;
				if(customData == null)
				{
					return 1;
				}

				return mnType.CompareTo(customData.mnType);
			}

			return -1;
		}

		/// <summary>
		/// The single-argument form always compares by type.
		/// </summary>
		public virtual int CompareTo(object obj) 
		{
			return CompareTo(obj, (int)RrxCompareToContext.kRoomOnBuildingTypeType);
		}

		/// <summary>
		/// The type is the id for every context.
		/// </summary>
		public virtual object getDataId(int context)
		{
			return mnType;
		}

		/// <summary>
		/// The base returns null, so clone also returns null unless a subclass overrides this.
		/// </summary>
		public virtual object createNew()
		{
			/// each concrete RrxCustomData class needs to override this method.
			return null;
		}

		/// <summary>
		/// Copy data to the internal members from another object:
		///	</summary>
		public virtual void copyFrom(object obj, int context)
		{
			// Null or foreign objects are ignored. The base ignores context, and the parent
			// reference is shared, not duplicated.
			RrxCustomData customData	= obj as RrxCustomData;
			if(customData != null)
			{
				mnType						= customData.mnType;
				mParentStandardData			= customData.mParentStandardData;
			}
		}

		/// <summary>
		/// Create RrxPropertyArrayArray for showing data on the dialog.
		/// </summary>
		public virtual ResultStatus createProperties(RrxPropertyArrayArray properties)
		{
			// Base dialog hooks report failure. Subclasses that show data on a dialog override
			// them.
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Show data for on the dialog.
		/// </summary>
		public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
		{
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Set current property values back.
		/// </summary>
		public virtual ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
		{
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Called when a property has been modified.
		/// </summary>
		public virtual ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
		{
			// Returns kNotImplemented, not kFailure, so callers can tell an unhandled change apart
			// from a failed one.
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus highlight(object obj)
		{
			return ResultStatus.kFail;
		}  		

		public virtual ResultStatus afterSetDataToDialog(RrxPropertyArrayArray properties)
		{
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Clones through createNew plus copyFrom, so extra subclass fields come across only if the
		/// subclass's copyFrom copies them.
		/// </summary>
		public virtual object clone()
		{
			RrxCustomData customDataNew = createNew() as RrxCustomData;

			if(customDataNew == null)
			{
				return null;
			}

			customDataNew.copyFrom(this, (int)RrxCompareToContext.kRoomOnBuildingTypeType);
			return customDataNew;
		}

		public virtual ResultStatus resetToDefault()
		{
			// Nothing to reset in the base, so it reports success.
			return ResultStatus.kOk;
		}

		public virtual ResultStatus process(ProcessType processType, object data) 
		{
			return ResultStatus.kFail;
		}

		public virtual ResultStatus update(RrxCustomData customDataFrom)
		{
			return ResultStatus.kFail;
		}

	    /// <summary>
	    /// The base holds nothing to release.
	    /// </summary>
	    protected virtual void Dispose(bool disposing)
	    {
	    }

		public void Dispose()
	    {
	        Dispose(true);
	        GC.SuppressFinalize(this);
	    }

	}
}
