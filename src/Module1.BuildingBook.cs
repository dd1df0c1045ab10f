using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxData;
using Jalranix.BrxUtils;

/// <summary>
/// The schedule filter dialog's check flags and the width of a stair run.
/// </summary>
internal partial class Module1
{
	/// <summary>Set while the schedule filter dialog changes a parent node's check itself.</summary>
	internal static bool mAfterCheckOccuring1;

	/// <summary>Set while the schedule filter dialog passes a check down to child nodes.</summary>
	internal static bool mAfterCheckOccuring2;

	/// <summary>The width of a stair run; null when the id is not a run.</summary>
	internal static double? getStairRunWidth(ElementId runId)
	{
		StairsRun run = BrxElementId.getElement(runId) as StairsRun;
		if (run == null)
			return null;
		return run.ActualRunWidth;
	}
}
