/*
 * Holds a property's initial, current and custom values plus a set of status bits, and orders
 * instances by their current value. CompareTo unwraps another RrxPropertyValue to its current
 * value, compares only matching primitive types, and returns -10 when it cannot compare. A single
 * shared string marks a multiple value and is recognised by reference identity. Dispose releases
 * the status flags.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData;

public class RrxPropertyValue : RrxIData, IDisposable
{
	/// <summary>
	/// Shared marker; isValueMultiple matches this exact instance, not its text.
	/// </summary>
	protected static string msValueMultiple = "VARIABLE";

	protected object mValueInitial;

	protected object mValueCurrent;

	protected object mValueCustom;

	protected readonly RrxBitFlag mStatus;

	/// <summary>
	/// The status bits run from kNone to kIgnoreValidation, the range the Status indexer reaches.
	/// </summary>
	public RrxPropertyValue()
	{
		mStatus = new RrxBitFlag((uint)PropertyStatus.kIgnoreValidation);
	}

	/// <summary>
	/// The value becomes both the initial and the current value.
	/// </summary>
	public RrxPropertyValue(object value)
		: this()
	{
		mValueInitial = value;
		mValueCurrent = value;
	}

	[IndexerName("Status")]
	public bool this[PropertyStatus status]
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// The uint cast turns a negative status into a large number, so it fails this test;
			// any status above 12 reads as false.
			if ((uint)status <= 12u)
			{
				bool result = mStatus.isModified((uint)status);
				GC.KeepAlive(this);
				return result;
			}
			return false;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			// Out-of-range statuses are ignored, so setting one has no effect.
			if ((uint)status <= 12u)
			{
				mStatus.setModified((uint)status, value);
				GC.KeepAlive(this);
			}
		}
	}

	public object ValueInitial
	{
		get
		{
			return mValueInitial;
		}
		set
		{
			mValueInitial = value;
		}
	}

	public object ValueCurrent
	{
		get
		{
			return mValueCurrent;
		}
		set
		{
			mValueCurrent = value;
		}
	}

	public object ValueCustom
	{
		get
		{
			return mValueCustom;
		}
		set
		{
			mValueCustom = value;
		}
	}

	public RrxBitFlag StatusFlags => mStatus;

	public virtual int CompareTo(object obj, int context)
	{
		return CompareTo(obj);
	}

	public virtual int CompareTo(object obj)
	{
		checked
		{
			object value = obj;
			if (obj == null)
			{
				return -10;
			}
			if (mValueCurrent == null)
			{
				return -10;
			}
			// Exact type match: an object of a derived type is not unwrapped and stays as itself,
			// which none of the branches below accept, so it yields -10.
			if (obj.GetType() == typeof(RrxPropertyValue))
			{
				value = ((RrxPropertyValue)obj).mValueCurrent;
				if (value == null)
				{
					return -10;
				}
			}
			// The text comparison needs both sides to be strings; a string current value against
			// an int gives -10.
			if (mValueCurrent.GetType() == typeof(string))
			{
				string text = (string)mValueCurrent;
				string otherText = value as string;
				if (text == null)
				{
					GC.KeepAlive(this);
					return -10;
				}
				if (otherText == null)
				{
					GC.KeepAlive(this);
					return -10;
				}
				CompareStatus result = RrxUtilDb.compare(text, otherText);
				GC.KeepAlive(this);
				return (int)result;
			}
			// The numeric branches need identical types, so int 3 against double 3.0 falls through
			// to -10.
			if (mValueCurrent.GetType() == typeof(int) && value.GetType() == typeof(int))
			{
				int current = (int)mValueCurrent;
				int other = (int)value;
				CompareStatus result = RrxUtilDb.compare(current, other);
				GC.KeepAlive(this);
				return (int)result;
			}
			if (mValueCurrent.GetType() == typeof(double) && value.GetType() == typeof(double))
			{
				double current = (double)mValueCurrent;
				double other = (double)value;
				CompareStatus result = RrxUtilDb.compare(current, other);
				GC.KeepAlive(this);
				return (int)result;
			}
			if (mValueCurrent.GetType() == typeof(bool) && value.GetType() == typeof(bool))
			{
				bool current = (bool)mValueCurrent;
				bool other = (bool)value;
				// bool.CompareTo orders false before true, so false against true gives a negative
				// result.
				int boolResult = current.CompareTo(other);
				GC.KeepAlive(this);
				return boolResult;
			}
			GC.KeepAlive(this);
			return -10;
		}
	}

	public virtual object getDataId(int context)
	{
		return mValueCurrent;
	}

	public virtual object createNew()
	{
		return null;
	}

	public virtual void copyFrom(object obj, int context)
	{
		RrxPropertyValue rrxPropertyValue = obj as RrxPropertyValue;
		if (rrxPropertyValue != null)
		{
			mValueInitial = rrxPropertyValue.mValueInitial;
			mValueCurrent = rrxPropertyValue.mValueCurrent;
			mValueCustom = rrxPropertyValue.mValueCustom;
			// mStatus is readonly, so the other instance's flags are assigned into the existing
			// object instead of replacing the reference.
			mStatus.op_Assign(rrxPropertyValue.mStatus);
			GC.KeepAlive(this);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool isValueMultiple(object value)
	{
		if (value == null)
		{
			return false;
		}
		// Identity, not equality: a string assembled at runtime with the same characters returns
		// false.
		if (object.ReferenceEquals(msValueMultiple, value))
		{
			return true;
		}
		return false;
	}

	public static string getValueMultiple()
	{
		return msValueMultiple;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			((IDisposable)mStatus).Dispose();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
