/*
 * Holds one room's element id together with its projected profiles at up to three height lines;
 * disposing releases only the room id, not the profile fields.
 */
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using System;

using System.Runtime.ExceptionServices;
using System.Security;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
	public class DrxCacheRoomRoofDataProfiles : IDisposable
	{
		public readonly DrxElementId mRoom = new DrxElementId();
		public DrxGeProfile mProfileAtHeightLine0;
		public DrxGeProfile mProfileAtHeightLine1;
		public DrxGeProfile mProfileAtHeightLine2;

		#region Dispose
		public void releaseResources() {
		}

		// Dispose() calls Dispose(true)
		[HandleProcessCorruptedStateExceptions]

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) {
				try {
					;
				} finally {
					mRoom.Dispose();
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
