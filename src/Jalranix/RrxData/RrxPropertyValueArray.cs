/*
 * Array of RrxPropertyValue entries: add admits only that type, and contains searches by the
 * entries' current values.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData;

public class RrxPropertyValueArray : RrxArray
{
	public RrxPropertyValueArray()
		: base(false, false, -1)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool contains(RrxPropertyValue propertyValue)
	{
		int count = size();
		for (int i = 0; i < count; i++)
		{
			// Linear scan calling CompareTo on the probe, so a match means equal current values; a
			// -10 result counts as no match.
			if (propertyValue.CompareTo(getAt(i)) == 0)
			{
				return true;
			}
		}
		GC.KeepAlive(this);
		return false;
	}

	public RrxPropertyValue getValueAt(int index)
	{
		return getAt(index) as RrxPropertyValue;
	}

	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			base.Dispose(true);
		}
		else
		{
			base.Dispose(false);
		}
	}

	public override ResultStatus add(IComparable key)
	{
		// A null key also fails this test and gets kNullReference.
		if (!(key is RrxPropertyValue))
		{
			return ResultStatus.kNullReference;
		}
		return base.add(key);
	}
}
