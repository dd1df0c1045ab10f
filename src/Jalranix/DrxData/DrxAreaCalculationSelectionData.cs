/*
 * Keeps the rooms and room groups picked for an area calculation, a working selection of rooms,
 * two flags for adding new rooms and groups to the selection, and a list of room-group ids.
 * updateRoomSelection rebuilds the selection from the rooms by passing them through a sorted
 * array. backupRoomGroupSelection rebuilds the id list from the room groups. copyFrom and the
 * Rooms and RoomGroups setters clear the target array and copy into it, so each instance keeps the
 * same array objects for its whole life, and Dispose releases all four.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{	
	//----------------------------------------------------------------------------------
	//
	public class DrxAreaCalculationSelectionData : IDisposable
	{		
		// protected
		//
		readonly Autodesk.Revit.DB.ElementArray mRooms;
		readonly Autodesk.Revit.DB.ElementArray mRoomGroups;

		// transient
		//
		readonly Autodesk.Revit.DB.ElementArray mRoomSelection;
		/// <summary>
		/// Marshalled as a single byte when passed to unmanaged code, like the other flag and the
		/// accessors of both flag properties.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		bool mbAddAllNewRoomsToSelection;
		[MarshalAs(UnmanagedType.U1)]
		bool mbAddAllNewRoomGroupsToSelection;

		/// <summary>
		/// copyFrom does not touch this list; it changes through backupRoomGroupSelection or
		/// through callers holding the RoomGroupIds reference.
		/// </summary>
		readonly DrxElementIdArray mRoomGroupIds = new DrxElementIdArray();

		////////////////////////////////////////////////////////////////////////////
		//
		//--------------------------------------------------------------------------
		//
		// Makes the empty arrays the readonly fields hold.
		public DrxAreaCalculationSelectionData()
		{
			mRooms = new Autodesk.Revit.DB.ElementArray();
			mRoomGroups = new Autodesk.Revit.DB.ElementArray();
			mRoomSelection = new Autodesk.Revit.DB.ElementArray();
			mRoomGroupIds = new DrxElementIdArray();
		}

		public void copyFrom(DrxAreaCalculationSelectionData data)
		{
			// do not forget the transient data
			//
			if(data != null)
			{
				// Going through the setters clears this instance's arrays and copies the elements
				// in, rather than sharing the other instance's arrays.
				Rooms = data.mRooms;
				RoomGroups = data.mRoomGroups;

				// Cleared first so the copied selection replaces the old one instead of being
				// appended to it.
				mRoomSelection.Clear();
				DrxUtil.copy(mRoomSelection, data.mRoomSelection);

				mbAddAllNewRoomsToSelection = data.mbAddAllNewRoomsToSelection;
				mbAddAllNewRoomGroupsToSelection = data.mbAddAllNewRoomGroupsToSelection;
			}
		}
		//
		//////////////////////////////////////////////////////////////////////////////
		//
		public DrxEnums.ResultStatus updateRoomSelection()
		{
			// Cleared up front because the sorted array below is the only source of the new
			// selection, so rooms no longer in mRooms drop out of it.
			mRoomSelection.Clear();

			// before adding to the regular selection we need to 
			// sort the array by element id - 
			// this is required since the room tags do not seem to be sorted in this way
			//
			using(DrxElementSortedArray pElementArray = new DrxElementSortedArray())
			{
				// copy over the array - note will hold Elements not ElementIds
				//
				DrxUtil.copy(pElementArray, this.mRooms);

				// copy it back into the selection array
				//
				DrxUtil.copy(mRoomSelection, pElementArray);
			}

			// No failure status is produced by the steps above, so the result is kOk unless an
			// exception is thrown.
			return DrxEnums.ResultStatus.kOk;
		}		
		//
		///////////////////////////////////////////////////////////////////
		//
		public DrxEnums.ResultStatus backupRoomGroupSelection()
		{
			mRoomGroupIds.Clear();					
			// The id list is rebuilt from whatever room groups are held at the moment this runs.
			mRoomGroupIds.add(mRoomGroups);
		
			return DrxEnums.ResultStatus.kOk;
		}

		/////////////////////////////////////////////////////////////////////////////
		//
		#region public properties
		//
		public Autodesk.Revit.DB.ElementArray Rooms
		{
			get { return mRooms; }
			set 
			{
				// Clearing before the copy keeps mRooms the same object, so references obtained
				// from the getter stay valid and see the new contents.
				mRooms.Clear();
				DrxUtil.copy(mRooms, value);
			}
		}

		////////////////////////////////////////////////////////////////////
		//
		public Autodesk.Revit.DB.ElementArray RoomSelection
		{
			// There is no setter; the selection is filled by updateRoomSelection and copyFrom, or
			// by callers changing the returned array.
			get { return mRoomSelection; }
		}

		/////////////////////////////////////////////////////////////////////
		//
		public Autodesk.Revit.DB.ElementArray RoomGroups
		{
			get { return mRoomGroups; }
			set 
			{
				mRoomGroups.Clear();
				DrxUtil.copy(mRoomGroups, value);				
			}
		}
		//
		////////////////////////////////////////////////////////////////
		//
		public bool AddAllNewRoomsToSelection
		{			
			[return:MarshalAs(UnmanagedType.U1)]
			get { return mbAddAllNewRoomsToSelection; }
			[param:MarshalAs(UnmanagedType.U1)]
			set { mbAddAllNewRoomsToSelection = value; }
		}
		//
		//////////////////////////////////////////////////////////
		//
		public bool AddAllNewRoomGroupsToSelection
		{				
			[return:MarshalAs(UnmanagedType.U1)]
			get { return mbAddAllNewRoomGroupsToSelection; }
			[param:MarshalAs(UnmanagedType.U1)]
			set { mbAddAllNewRoomGroupsToSelection = value; }
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public DrxElementIdArray RoomGroupIds
		{
			get { return mRoomGroupIds;	}
		}	
		#endregion

		/////////////////////////////////////////////////////////////////////////////
		//
		/// <summary>
		/// releases the owned arrays
		/// </summary>
		//
		//--------------------------------------------------------------------------
		//
		protected virtual void Dispose(bool disposing)
		{
			// With disposing false nothing is released here.
			if(disposing)
			{
				try
				{
					// Each Dispose sits in its own try with the rest in finally, so an exception
					// from one array still lets the later ones be released; the order is ids,
					// selection, groups, rooms.
					mRoomGroupIds.Dispose();
				}
				finally
				{
					try
					{
						mRoomSelection.Dispose();
					}
					finally
					{
						try
						{
							mRoomGroups.Dispose();
						}
						finally
						{
							mRooms.Dispose();
						}
					}
				}
			}
		}

		//
		//////////////////////////////////////////////////////////////
		//
		public void Dispose()
		{
			Dispose(true);
			// Tells the garbage collector not to finalize this object, since its arrays have just
			// been released.
			GC.SuppressFinalize(this);
		}
	}
}
