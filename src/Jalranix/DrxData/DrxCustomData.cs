using System;
using Autodesk.Revit.DB;

using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
	/// <summary>
	/// Base class for concrete custom data class.
	/// A concrete custom data class inherited from this class should handle the persistence (Read/Write). 
	/// This will allow the possibility of serializing custom data as well.
	/// </summary>
	public class DrxCustomData : DrxIPersistency, DrxProperties.DrxIDataProperties, IDisposable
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

		public DrxStandardData ParentStandardData
		{
			get{return mParentStandardData;}
			set{mParentStandardData = value;}
		}

		protected int mnType;

		protected DrxStandardData mParentStandardData;

		/// <summary>
		/// Constructor
		/// </summary> 
		public DrxCustomData()
		{
			mnType = -1;
			mParentStandardData = null;
		}

		/// <summary>
		/// Null or non-DrxCustomData input returns 1. Only the default context (-1)
		/// compares by type. Any other context returns -1 whatever obj is.
		/// </summary>
		public virtual ResultStatus getParameters(DrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus setParameters(DrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual int CompareTo(object obj, int context)
		{

			if(obj == null)
			{
				return 1;
			}
			if(context == -1)
			{
				DrxCustomData customData			= obj as DrxCustomData;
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
			return CompareTo(obj, -1);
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
			/// each concrete DrxCustomData class needs to override this method.
			return null;
		}

		/// <summary>
		/// Copy data to the internal members from another object:
		///	</summary>
		public virtual void copyFrom(object obj, int context)
		{
			// Null or foreign objects are ignored. The base ignores context, and the parent
			// reference is shared, not duplicated.
			DrxCustomData customData	= obj as DrxCustomData;
			if(customData != null)
			{
				mnType						= customData.mnType;
				mParentStandardData			= customData.mParentStandardData;
			}
		}

		/// <summary>
		/// Create DrxPropertyArrayArray for showing data on the dialog.
		/// </summary>
		public virtual ResultStatus createProperties(DrxPropertiesContext context)
		{
			// Base dialog hooks report failure. Subclasses that show data on a dialog override
			// them.
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Show data for on the dialog.
		/// </summary>
		public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
		{
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Set current property values back.
		/// </summary>
		public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
		{
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Called when a property has been modified.
		/// </summary>
		public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
		{
			// Returns kNotImplemented, not kFailure, so callers can tell an unhandled change apart
			// from a failed one.
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus highlight(object obj)
		{
			return ResultStatus.kFail;
		}  		

		public virtual ResultStatus afterSetDataToDialog(DrxPropertiesContext context)
		{
			return ResultStatus.kFail;
		}

		/// <summary>
		/// Clones through createNew plus copyFrom, so extra subclass fields come across only if the
		/// subclass's copyFrom copies them.
		/// </summary>
		public virtual object clone()
		{
			DrxCustomData customDataNew = createNew() as DrxCustomData;

			if(customDataNew == null)
			{
				return null;
			}

			customDataNew.copyFrom(this, -1);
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

		public virtual ResultStatus update(DrxCustomData customDataFrom)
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
