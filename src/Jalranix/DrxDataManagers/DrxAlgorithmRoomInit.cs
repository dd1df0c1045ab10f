/*
 * Keeps a list of rooms for a step-based run: set replaces the stored rooms, init needs a room
 * manager and takes one step per room, and end defers to the base class.
 */
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Architecture;

namespace Jalranix.DrxDataManagers
{
	public class DrxAlgorithmRoomInit : DrxAlgorithmStandard
	{
		protected DrxRoomManager mRoomManager;

		protected readonly DrxElementIdArray mRooms = new DrxElementIdArray();

		#region Dispose
		private void releaseResources() {
		}

		// Dispose() calls Dispose(true)
		[HandleProcessCorruptedStateExceptions]

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				try
				{
					this.releaseResources();
				}
				finally
				{
					try
					{
						// The base is disposed before mRooms, and the finally block still releases
						// mRooms if this throws.
						base.Dispose(true);
					}
					finally
					{
						mRooms.Dispose();
					}
				}
			else
				base.Dispose(false);
		}
		#endregion

		/// <summary>
		/// Takes one step for each room; the room manager must be set first.
		/// </summary>
		public override ResultStatus init()
		{
			// Without a room manager, init returns before the step count is set.
			if (mRoomManager == null)
				return ResultStatus.kNullReference;

			mStepNumber = mRooms.Size;

			ResultStatus result = ResultStatus.kOk;

			return result;
		}

		public override ResultStatus end()
		{
			base.end();

			return ResultStatus.kOk;
		}
		public void set(DrxElementIdArray rooms)
		{
			// A null list leaves the stored rooms unchanged; otherwise the old rooms are cleared
			// before the new ones are added.
			if (rooms != null) {
				mRooms.Clear();

				mRooms.add(rooms);
			}
		}
	}
}
