using System;

using Jalranix.PrilavelData;

namespace Jalranix.DrxData
{
/// <summary>
/// DRx array of rooms data
/// </summary>
public class DrxRoomDataArray : Jalranix.DrxUtils.DrxArray
{
	public DrxRoomDataArray()
	{
		mbIsSorted = false;
		UniqueItems = false;
	}

	/// <summary>
	/// Rebuilds the array in ascending room-number order using the shared string comparer. Entries
	/// that are not PrilavelRoomData are dropped, because only rooms are put back after removeAll.
	/// </summary>
	public Jalranix.DrxEnums.ResultStatus sort()
	{
		Jalranix.DrxEnums.ResultStatus result = Jalranix.DrxEnums.ResultStatus.kFail;

		Jalranix.DrxUtils.DrxStringArray sortInfoArray = new Jalranix.DrxUtils.DrxStringArray();

		for (int i = 0; i < size(); ++i)
		{
			PrilavelRoomData roomData = getAt( i ) as PrilavelRoomData;
			if (roomData != null)
				result = sortInfoArray.insertSorted(roomData.Number, roomData, Jalranix.DrxUtils.DrxStringArray.getStringComparer());
		}

		// The rooms survive only as tags in sortInfoArray from here on, so the array must be
		// refilled from it before returning.
		removeAll();

		for (int j = 0; j < sortInfoArray.Count; ++j)
		{
			string data = null;
			object tag = null;
			result = sortInfoArray.getAt(j, ref data, ref tag);

			PrilavelRoomData room = tag as PrilavelRoomData;
			if (room != null)
				add( room );
		}

		// Returns the status of the last insert or read. It stays ResultFailed when the array
		// holds no room data.
		return result;
	}

	/// <summary>
	/// Clears the given list, then appends the Revit element of each room in array order. Rooms
	/// with no element are skipped, so the list can be shorter than the array.
	/// </summary>
	public Jalranix.DrxEnums.ResultStatus getAllRooms(Autodesk.Revit.DB.ElementArray rooms)
	{
		if (rooms == null)
			return Jalranix.DrxEnums.ResultStatus.kInvalidInput;

		rooms.Clear();

		for (int i = 0; i < size(); ++i)
		{
			PrilavelRoomData room = getAt(i) as PrilavelRoomData;
			if ((room != null) && (room.Element != null))
				rooms.Append(room.Element);
		}

		return Jalranix.DrxEnums.ResultStatus.kOk;
	}
}

/// <summary>
/// Room data for export.
/// </summary>
public class DrxRoomDataForExport : PrilavelRoomData
{
	#region Members

	private readonly DrxElementId mGroupId = new DrxElementId();

	#endregion
	#region Construction
	#endregion
	#region Intects
	#region IComparable

	/// <summary>
	/// Orders export rows first by group id, then by the base room ordering. Any non-export object
	/// sorts before this one.
	/// </summary>
	public override int CompareTo(object obj)
	{
		if (obj == null)
			return 1;

		int result;

		DrxRoomDataForExport data = obj as DrxRoomDataForExport;
		if (data == null)
			return 1;
		result = mGroupId.CompareTo(data.mGroupId);
		if (result == 0)
			result = base.CompareTo(obj);

		return result;
	}

	#endregion
	#endregion
	#region Properties

	public DrxElementId GroupId { get { return mGroupId; } }

	#endregion

	#region Implementation

	public void Free()
	{
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				// release any managed acquired resources.
				Free();
			}
			finally
			{
				// release any unmanaged resources.
				try
				{
					base.Dispose(true);
				}
				finally
				{
					((IDisposable)this.mGroupId).Dispose();
				}
			}

		}
		else
		{
			// release any unmanaged resources.
			base.Dispose(false);
		}
	}

	#endregion
}


} // namespace Jalranix.DrxData
