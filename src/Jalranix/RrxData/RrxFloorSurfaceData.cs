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
	/// Floor surface that is composed of several faces.
	/// </summary>
	public class RrxFloorSurfaceData : RrxSurfaceData
	{
		#region Constructor/Destructor

		/// <summary>
		/// Sets the face array's default data, so faces of this surface are created from the floor
		/// face defaults and carry floor face behaviour.
		/// </summary>
		public RrxFloorSurfaceData()
		{
			try
			{
				mFaceArray.DefaultData = RrxFloorFaceData.mDefaultData;
			}
			catch (Exception)
			{
				// If setup fails, the base resources are released before the exception is passed
				// on, so a half-built object never holds them.
				base.Dispose(true);
				throw;
			}
		}
		/// <summary>
		/// Shared prototype instance. Its construction runs when the class is first used, so
		/// RrxFloorFaceData.mDefaultData must already be usable at that point.
		/// </summary>
		public static RrxFloorSurfaceData mDefaultData = new RrxFloorSurfaceData();

		#endregion Constructor/Destructor

		#region IRrxData implementation

		public override RrxEnums.ResultStatus getParameters(RrxPersistencyContext context)
		{
			RrxSurfacePersistencyContext SurfaceContext = context as RrxSurfacePersistencyContext;
			if (SurfaceContext == null)
				return ResultStatus.kInvalidInput;

			// The parent room and the surface back-reference are set on both paths, before the
			// format check, so the base reader also sees them.
			mParentData = SurfaceContext.RoomQuantityData;
			SurfaceContext.SurfaceData = this;
			// In the international 2011 roombook format, one floor face is stored per surface.
			// That face is read first, and the surface takes its description, type and elements
			// from it.
			if (SurfaceContext.IsRoombookInternational2011)
			{
				RrxFloorFaceData RoomData = new RrxFloorFaceData();
				if (RoomData == null)
					return ResultStatus.kInvalidInput;

				// Get the parameters for the RrxFloorFaceData.
				RrxEnums.ResultStatus Result = RoomData.getParameters(context);
				if (Result != ResultStatus.kOk)
					return Result;

				// Set the Surface properties upon RrxFloorFaceData read
				msDescription = RoomData.Description;
				mType = RoomData.Type;
				// Each surface read this way takes the context's next surface ID instead of a
				// stored one.
				mnID = SurfaceContext.NextSurfaceID;
				// Elements are copied even for straight-line surfaces, which never get a face.
				Elements.add(RoomData.Elements);

				// Add the roomdata to the surface array.
				if (mType != SurfaceType.kNone)
					Result = mFaceArray.add(RoomData);
				// For a straight line this is the status from reading the face. Otherwise it is
				// the status from adding the face to the array.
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
			return new RrxFloorSurfaceData();
		}

		/// <summary>
		/// Creates common data properties for any sort of room.
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public override RrxEnums.ResultStatus createProperties(RrxPropertyArrayArray properties)
		{
			// The surface has no properties of its own. It shows the same property set as a floor
			// face.
			RrxFloorFaceData.mDefaultData.createProperties(properties);	// first add the basic entries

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
			using (RrxPropertyParameters Parameters = new RrxPropertyParameters())
			{

				if (properties == null)
					return ResultStatus.kInvalidInput;

				// Must run before any value is written, so the properties are bound to this object
				// for this pass.
				properties.beginSetingData(this, bAdd);


				// Create the Readonly properties
				RrxPropertyArray Array = null;
				// Array stays null if the floor surface group is missing. The threshold row is
				// then skipped, but the base values are still written.
				properties.getPropertyArray(ref Array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFloorSurface_PropGroup));
				if (Array != null)
				{
					// Create Read Only properties
					Parameters.setFloatValue(ThresholdArea, bAdd, true, false, null);
					RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kFloorSurface_PropThresholdArea), Array, Parameters);
				}
				// The base call runs inside the using block, so Parameters is still alive while
				// the base values are written.
				base.setDataToDialog(properties, bAdd);
				return ResultStatus.kOk;
			}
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
			return RoomSurfaceType.kFloor;
		}
		#region To be overwritten by subclass
		/// <summary>
		/// Returns the reference to the active property group name when attached to
		/// the dialog.
		/// </summary>
		/// <returns></returns>
		override protected string getPropertyGroupName()
		{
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

		/// <summary>
		/// Sum of the threshold areas of all non-ignored floor faces. Entries that are not
		/// RrxFloorFaceData are skipped. For example, faces of 0.5, 0.3 and an ignored 0.2 give
		/// 0.8. With no faces the sum is 0.0.
		/// </summary>
		public double ThresholdArea
		{
			get
			{
				double fArea = 0.0;
				// The property is not cached; each read walks the whole face array again.
				for (int i = 0; i < FaceArray.size(); ++i)
				{
					RrxFloorFaceData newFace = FaceArray.getAt(i) as RrxFloorFaceData;
					if (newFace != null)
					{
						if (newFace.Ignore == false)
							fArea += newFace.ThresholdArea;
					}
				}
				return fArea;
			}
		}
	}
}
