using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Markup;

using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
	/// <summary>
	/// Slab surface that is composed of several faces.
	/// </summary>
	public class RrxSlabSurfaceData : RrxSurfaceData
	{
		#region Constructor/Destructor

		public RrxSlabSurfaceData()
		{
			try
			{
				// Sets the face array's default data, so faces of this surface are created from
				// the slab face defaults.
				mFaceArray.DefaultData = RrxSlabFaceData.mDefaultData;
			}
			catch (Exception)
			{
				// If setup fails, the base resources are released before the exception is passed
				// on.
				base.Dispose(true);
				throw;
			}
		}
		/// <summary>
		/// Shared prototype instance. Its construction needs RrxSlabFaceData.mDefaultData when this
		/// class is first used.
		/// </summary>
		public static RrxSlabSurfaceData mDefaultData = new RrxSlabSurfaceData();

		#endregion Constructor/Destructor

		#region IRrxData implementation

		public override RrxEnums.ResultStatus getParameters(RrxPersistencyContext context)
		{
			RrxSurfacePersistencyContext SurfaceContext = context as RrxSurfacePersistencyContext;
			if (SurfaceContext == null)
				return ResultStatus.kInvalidInput;

			// The parent room and the surface back-reference are set on both paths, so the base
			// reader also sees them.
			mParentData = SurfaceContext.RoomQuantityData;
			SurfaceContext.SurfaceData = this;
			// In the international 2011 roombook format, one slab face is read per surface. It
			// supplies the description, type and elements.
			if (SurfaceContext.IsRoombookInternational2011)
			{
				RrxSlabFaceData RoomData = new RrxSlabFaceData();
				if (RoomData == null)
					return ResultStatus.kInvalidInput;

				// Get the parameters for the RrxSlabFaceData.
				RrxEnums.ResultStatus Result = RoomData.getParameters(context);
				if (Result != ResultStatus.kOk)
					return Result;

				// Set the Surface properties upon RrxSlabFaceData read
				msDescription = RoomData.Description;
				mType = RoomData.Type;
				// The ID comes from the context counter, not from the stored data.
				mnID = SurfaceContext.NextSurfaceID;
				Elements.add(RoomData.Elements);

				// Add the roomdata to the surface array.
				if (mType != SurfaceType.kNone)
					Result = mFaceArray.add(RoomData);
				// For straight-line surfaces no face is added, and the face read status is
				// returned.
				return Result;
			}

			return base.getParameters(context);
		}

		/// <summary>
		/// Creates an new instance of this class.
		/// </summary>
		/// <returns></returns>
		public override object createNew()
		{
			return new RrxSlabSurfaceData();
		}

		/// <summary>
		/// Creates common data properties for any sort of room.
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public override RrxEnums.ResultStatus createProperties(RrxPropertyArrayArray properties)
		{
			// The slab surface shows the slab face property set. The status from that call is
			// dropped, and success is always returned.
			RrxSlabFaceData.mDefaultData.createProperties(properties);	// first add the basic entries

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Inserts the content from this class to the dialog.
		/// </summary>
		/// <param name="properties"></param>
		/// <param name="bAdd"></param>
		/// <returns></returns>
		public override RrxEnums.ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
		{
			if (properties == null)
				return ResultStatus.kInvalidInput;

			// Unlike the floor and wall surfaces, no read-only rows are added here. Only the base
			// values are written.
			properties.beginSetingData(this, bAdd);
			base.setDataToDialog(properties, bAdd);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Refreshes the access data by using the dialog content.
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public override RrxEnums.ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
		{
			if (properties == null)
				return ResultStatus.kInvalidInput;

			properties.beginGettingData(this);
			base.getDataFromDialog(properties);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Called when a parameter has been changed in the dialog.
		/// </summary>
		/// <param name="propertyModified"></param>
		/// <returns></returns>
		public override RrxEnums.ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
		{
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Called when the user has highlighted this item in the list.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override RrxEnums.ResultStatus highlight(object obj)
		{
			base.highlight(obj);
			return ResultStatus.kOk;

		}

		/// <summary>
		/// Indicate to the calling context, if we prefer to work with the array of
		/// faces.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool useFaceArray()
		{
			return true;
		}
		#endregion IRrxData implementation

		public override RrxEnums.RoomSurfaceType getRoomSurfaceType()
		{
			return RoomSurfaceType.kCeiling;
		}
		#region To be overwritten by subclass
		/// <summary>
		/// Returns the reference to the active property group name when attached to
		/// the dialog.
		/// </summary>
		/// <returns></returns>
		override protected string getPropertyGroupName()
		{
			// The group name is the floor surface group, so slab properties appear under the same
			// group as floor properties.
			return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFloorSurface_PropGroup);
		}
		#endregion To be overwritten by subclass

		#region Implementing Dispose Patterns

		/// <summary>
		/// Takes care of releasing COM handles, and releasing memory (2nd phase).
		/// </summary>
		/// <param name="disposing">if true, then dispose managed objects as well, 
		/// if false dispose only unmanaged objects</param>
		[HandleProcessCorruptedStateExceptions()]
		override protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{

				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion Implementing Dispose Patterns
	}
}
