/*
 * Sums, for each selected room, the boundary length it shares with each bounding element, and
 * stores one circumference entry per element. init moves mContext into the computing phase, and
 * sets one progress step per selected room, only when circumference calculation is enabled. When
 * it is not, runAlgorithmStandard sees kNoComputation and returns at once. The run collects
 * lengths from every boundary loop before adding any entry, then puts mContext back to
 * kNoComputation.
 */
using Jalranix.RrxDiagnosis;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxDataManagers
{
	public partial class RrxAlgorithmComputeRoomCircumference : RrxAlgorithmStandard
	{
		/// <summary>
		/// Tells which phase the circumference step is in; it starts with no computation.
		/// </summary>
		private enum EContext
		{
			kNoComputation,
			kComputeRoomCircumference,
			kCreateRoomQuantityIds
		}

		// The phase field.
		private EContext mContext;

		public RrxAlgorithmComputeRoomCircumference()
		{
			mContext = RrxAlgorithmComputeRoomCircumference.EContext.kNoComputation;
		}

		private void releaseResources()
		{
		}

		public override ResultStatus init()
		{
			RrxData.RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
			if (style == null)
				return ResultStatus.kNullReference;
			base.init();
			// When circumference is switched off, mContext keeps its constructor value and
			// mStepNumber is not set here.
			if (style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kRoomCircumference))
			{
				mContext = EContext.kComputeRoomCircumference;
				mStepNumber = style.Selection.RoomSelection.Size;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The circumference of each selected room, one entry per element bounding it, as long as
		/// the boundary runs along it; the entries take their quantity ids as they are added.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			RrxData.RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
			if (style == null)
				return ResultStatus.kNullReference;
			if (mContext == EContext.kNoComputation)
				return ResultStatus.kOk;
			Autodesk.Revit.DB.Document document = RrxUtils.RrxContext.currentContext().document();
			foreach (Autodesk.Revit.DB.Element element in style.Selection.RoomSelection)
			{
				makeStep();
				Autodesk.Revit.DB.Architecture.Room room = element as Autodesk.Revit.DB.Architecture.Room;
				// A non-Room element gives null data and is skipped before its boundary is read,
				// so room is non-null below.
				RrxData.RrxRoomQuantityData data = room != null ? style.getRoomQuantityData(room, true) : null;
				if (data == null)
					continue;
				mContext = EContext.kComputeRoomCircumference;
				// Old entries are cleared first so a repeated run does not add them twice.
				data.Circumferences.removeAll();
				System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> ids = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>();
				// ids keeps the order in which elements are first met, while lengths, keyed by the
				// id's integer value, accumulates across all loops.
				System.Collections.Generic.Dictionary<int, double> lengths = new System.Collections.Generic.Dictionary<int, double>();
				foreach (System.Collections.Generic.IList<Autodesk.Revit.DB.BoundarySegment> loop in room.GetBoundarySegments(new Autodesk.Revit.DB.SpatialElementBoundaryOptions()))
				{
					foreach (Autodesk.Revit.DB.BoundarySegment segment in loop)
					{
						if (!lengths.ContainsKey(segment.ElementId.IntegerValue))
						{
							ids.Add(segment.ElementId);
							lengths[segment.ElementId.IntegerValue] = 0.0;
						}
						// For example, segments of 3.0 and 2.5 along the same wall give that wall
						// one entry of 5.5.
						lengths[segment.ElementId.IntegerValue] += segment.GetCurve().Length;
					}
				}
				mContext = EContext.kCreateRoomQuantityIds;
				foreach (Autodesk.Revit.DB.ElementId id in ids)
				{
					RrxData.RrxRoomCircumferenceData circumference = null;
					data.addRoomCircumference(document.GetElement(id), SurfaceType.kSurfaceAreaAutomatic, lengths[id.IntegerValue], ref circumference);
				}
			}
			// After this reset, calling the run again without init does nothing.
			mContext = EContext.kNoComputation;
			return ResultStatus.kOk;
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
