/*
 * Holds a wall side, a base distance and per-parameter weights, and turns them into a distance for
 * a given filling element.
 */
namespace Jalranix.BrxData;

using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class BrxCacheRefPlaneWrapData : IDisposable
{
	public int mWallSide;

	public double mDistFrom;

	public bool locked;

	public readonly Dictionary<string, double> mParamMap = new Dictionary<string, double>();

	public BrxCacheRefPlaneWrapData()
	{
		this.mWallSide = 0;
		this.mDistFrom = 0.0;
		this.locked = false;
	}

	private void cleanup()
	{
	}

	/// <summary>
	/// A null source leaves this object unchanged; the map is cleared in place because the field is
	/// readonly, and the source keys are unique, so Add cannot collide.
	/// </summary>
	public void copyFrom(BrxCacheRefPlaneWrapData data)
	{
		if (data != null)
		{
			this.mWallSide = data.mWallSide;
			this.mDistFrom = data.mDistFrom;
			this.locked = data.locked;
			this.mParamMap.Clear();
			foreach (string key in data.mParamMap.Keys)
			{
				this.mParamMap.Add(key, data.mParamMap[key]);
			}
		}
	}

	public void negateParamMap()
	{
		// Keys are copied into a list first so the dictionary is not being enumerated while its
		// values are written.
		foreach (string str in new List<string>(this.mParamMap.Keys))
		{
			this.mParamMap[str] = this.mParamMap[str] * -1.0;
		}
	}

	/// <summary>
	/// Returns mDistFrom plus each map weight times the matching Double parameter, looked up on the
	/// instance first and then on its type; missing or non-Double parameters add nothing. Example:
	/// mDistFrom 0.1, weight 0.5 and parameter 2.0 give 0.1 + 1.0 = 1.1.
	/// </summary>
	public double getDistance(Element filling)
	{
		Parameter parameter = null;
		if (filling == null)
		{
			return this.mDistFrom;
		}

		double num = this.mDistFrom;
		foreach (string str in this.mParamMap.Keys)
		{
			double num2 = this.mParamMap[str];
			parameter = null;
			if (filling.ParametersMap.Contains(str))
			{
				BrxUtil.getParameterByName(filling, str, ref parameter);
			}
			else
			{
				ElementId typeId = filling.GetTypeId();
				if (typeId == null)
				{
					continue;
				}

				Element element = BrxElementId.getElement(typeId);
				if (element == null)
				{
					continue;
				}

				if (element.ParametersMap.Contains(str))
				{
					BrxUtil.getParameterByName(element, str, ref parameter);
				}
			}

			if (parameter != null && parameter.StorageType == StorageType.Double)
			{
				num = parameter.AsDouble() * num2 + num;
			}
		}
		return num;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			cleanup();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
