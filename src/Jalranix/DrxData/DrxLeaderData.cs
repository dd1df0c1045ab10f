/*
 * Captures and restores the leader points of a Revit annotation symbol. getLeaderDataFromElement
 * empties the caller's array and adds one DrxLeaderData per non-null leader, keeping end and elbow
 * points in the order GetLeaders returns them. setLeaderDataToElement removes or adds leaders
 * until the tag's count equals the array size, reads the leaders again, and writes each entry's
 * end point to the leader at the same index. Entries and leaders are matched only by position, so
 * an array read from one tag can be written back to it or to another tag.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.DrxData
{
/// <summary>
/// Description of DrxLeaderData.
/// </summary>
public class DrxLeaderData : IComparable, IDisposable
{
	
	protected XYZ mPointEnd;
	protected XYZ mPointElbow;

	public DrxLeaderData()
	{
		mPointEnd = null;
		mPointElbow = null;
	}

	private void Free()
	{
	}
	#region IComparable implementation

	public virtual int CompareTo(object obj)
	{
		return -1;
	}
	#endregion
	#region Element Access

	static public DrxEnums.ResultStatus getLeaderDataFromElement(Element elem, DrxUtils.DrxArray leaderDataArray)
	{
		DrxLeaderData data;

		AnnotationSymbol tag = elem as AnnotationSymbol;
		if (tag == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		if (leaderDataArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;
		// The array is emptied before the leader list is checked, so a kInvalidInput from the next
		// test still leaves the caller's array empty.
		leaderDataArray.removeAll();

		System.Collections.Generic.IList<Autodesk.Revit.DB.Leader> leaders = tag.GetLeaders();
		if (leaders == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		foreach (Leader leader in leaders)
		{
			if (leader == null)
				continue;

			data = new DrxLeaderData();
			if (data == null)
				continue;

			data.mPointEnd = leader.End;
			data.mPointElbow = leader.Elbow;

			leaderDataArray.add(data);
		}
		return DrxEnums.ResultStatus.kOk;
	}

	static public DrxEnums.ResultStatus setLeaderDataToElement(Element elem, DrxUtils.DrxArray leaderDataArray)
	{
		AnnotationSymbol tag = elem as AnnotationSymbol;
		if(tag == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		if(leaderDataArray == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		System.Collections.Generic.IList<Autodesk.Revit.DB.Leader> leaders = tag.GetLeaders();
		if(leaders == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		int arraySize = leaderDataArray.size();

		// we will remove or add leaders depending on the result of the comparison.
		int documentLeadersCount = leaders.Count;

		// Example: with 3 leaders on the tag and 1 entry, 2 leaders are removed and
		// documentLeadersCount ends at 1; with 1 leader and 3 entries, 2 are added. The count is
		// kept in step so the copy loop walks as many leaders as the array has entries.
		if(arraySize < documentLeadersCount)
		{
			for (int i = documentLeadersCount - arraySize; i > 0; i--)
			{
				documentLeadersCount--;
				tag.removeLeader();
			}
		}
		if(documentLeadersCount < arraySize)
		{
			for (int i = arraySize - documentLeadersCount; i > 0; i--)
			{
				documentLeadersCount++;
				tag.addLeader();
			}
		}

		// get the leaders again.
		leaders = tag.GetLeaders();
		if (leaders == null)
			return DrxEnums.ResultStatus.kInvalidInput;

		// we can now copy the list.
		int index = 0;
		// The list is read again first because the earlier one was taken before any leader was
		// added or removed.
		for (; index < documentLeadersCount; index++)
		{
			Leader leader = leaders[index];
			if(leader == null)
				continue;

			DrxLeaderData leaderData = leaderDataArray.getAt(index) as DrxLeaderData;
			if(leaderData == null)
				continue;

			leader.End = leaderData.mPointEnd;
		}

		return DrxEnums.ResultStatus.kOk;
	}
	#endregion
	#region Acessors
	#region Access Functions


	public XYZ PointEnd
	{
		get
		{
			return mPointEnd;
		}
		set { mPointEnd = value; }
	}

	public XYZ PointElbow
	{
		get
		{
			return mPointElbow;
		}
		set { mPointElbow = value; }
	}
	#endregion
	#endregion
	#region IDisposable implementation

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Free();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion


}
}
