/*
 * Produces the German-standard building book export by forwarding each call to a newly built
 * BrxOutputManagerInt and returning its ResultStatus unchanged. instance() supplies one shared
 * object, while initData clears the static format strings and the override flag. None of this
 * class's fields are passed to the international exporter, so each result depends only on the
 * call's arguments and that exporter.
 */
using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
namespace Jalranix.BrxDataManagers
{
	/// <summary>
	/// Exporter for the German standard; every export delegates to a fresh international exporter,
	/// so output matches the international one.
	/// </summary>
	public class BrxOutputManagerDeu : BrxIBuildingBookOutputManager
	{
		/// <summary>
		/// Static, so every instance shares these format strings; initData on any instance resets
		/// them for all.
		/// </summary>
		private static string sFormatLength;
		private static string sFormatArea;
		/// <summary>
		/// Static pointer fields need an unsafe context; initData leaves them as they are.
		/// </summary>
		private static unsafe COleVariant* formatNumberLength;
		private static unsafe COleVariant* formatNumberArea;
		private bool mbIncludeSketch;
		private bool mbHasOverrides;
		/// <summary>
		/// Typed as the interface, so instance() hands callers the interface rather than this
		/// class; it stays null until the first instance() call.
		/// </summary>
		private static BrxIBuildingBookOutputManager mInstance = null;

		#region Public interface
		public BrxOutputManagerDeu()
		{
		}
		/// <summary>
		/// Lazily creates one shared instance, which is not guarded against concurrent first calls.
		/// </summary>
		public static BrxIBuildingBookOutputManager instance()
		{
			// The first call creates the object; later calls return that same object, so its
			// non-static flags keep their values between uses.
			if (mInstance == null)
			{
				mInstance = new BrxOutputManagerDeu();
				if (mInstance == null)
					return null;
			}

			return mInstance;
		}
		#endregion

		#region BrxIBuildingBookOutputManager implementation
		/// <summary>
		/// Clears only the format strings and the override flag; the sketch flag and the pointer
		/// fields keep their values.
		/// </summary>
		public virtual void initData()
		{
			sFormatLength = string.Empty;
			sFormatArea = string.Empty;
			mbHasOverrides = false;
		}

		/// <summary>
		/// The output is the international one, as every export here.
		/// </summary>
		public virtual ResultStatus doOutput(string fileName, BrxBuildingBookCalculationTypeData typeData, BrxCalculationSummaryData summaryData)
		{
			// The delegate is discarded after the call, so nothing it gathers during doOutput is
			// kept on this object.
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.doOutput(fileName, typeData, summaryData);
		}

		/// <summary>
		/// Each delegating call builds its own BrxOutputManagerInt rather than reusing the shared
		/// international instance, so no state carries between calls.
		/// </summary>
		protected ResultStatus exportStackedWallData(BrxOutputLevelDataArray stackedWallDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportStackedWallData(stackedWallDataArr);
		}

		/// <summary>
		/// Each export method here has the same shape: build the delegate, forward the single
		/// argument, and return its status unchanged.
		/// </summary>
		protected ResultStatus exportMultielemData(BrxOutputLevelDataArray multielemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportMultielemData(multielemDataArr);
		}

		protected ResultStatus exportWindowData(BrxOutputLevelDataArray windowDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportWindowData(windowDataArr);
		}
		protected ResultStatus exportDoorData(BrxOutputLevelDataArray doorDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportDoorData(doorDataArr);
		}

		protected ResultStatus exportOpeningData(BrxOutputLevelDataArray openingDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportOpeningData(openingDataArr);
		}

		protected ResultStatus exportCurtainWallData(BrxOutputLevelDataArray cwDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportCurtainWallData(cwDataArr);
		}

		protected ResultStatus exportCurtainSystemData(BrxOutputLevelDataArray csDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportCurtainSystemData(csDataArr);
		}

		protected ResultStatus exportCurtainPanelData(BrxOutputLevelDataArray cpDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportCurtainPanelData(cpDataArr);
		}

		/// <summary>
		/// Mullions take a flat item array rather than per-level data, matching the international
		/// method's parameter.
		/// </summary>
		protected ResultStatus exportCurtainMullionData(BrxOutputItemDataArray cmDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportCurtainMullionData(cmDataArr);
		}
		protected ResultStatus exportBeamSystemData(BrxOutputLevelDataArray beamSystemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportBeamSystemData(beamSystemDataArr);
		}
		protected ResultStatus exportTrussData(BrxOutputLevelDataArray trussDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportTrussData(trussDataArr);
		}

		/// <summary>
		/// The structural flag is passed through unchanged.
		/// </summary>
		protected ResultStatus exportColumnData(bool bStructuralColumn, BrxOutputLevelDataArray columnDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportColumnData(bStructuralColumn, columnDataArr);
		}

		/// <summary>
		/// Framing is a separate export from columns; the structural flag applies only to the
		/// column export.
		/// </summary>
		protected ResultStatus exportStructuralFramingData(BrxOutputLevelDataArray structuralFramingDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportStructuralFramingData(structuralFramingDataArr);
		}

		/// <summary>
		/// Roof data is split into basic, glazing and soffit exports, each forwarded separately
		/// with the same level array type.
		/// </summary>
		protected ResultStatus exportRoofBasicData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportRoofBasicData(elemDataArr);
		}

		protected ResultStatus exportRoofGlazingData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportRoofGlazingData(elemDataArr);
		}

		protected ResultStatus exportRoofSoffitData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportRoofSoffitData(elemDataArr);
		}

		protected ResultStatus exportStructuralFoundationIsolatedData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportStructuralFoundationIsolatedData(elemDataArr);
		}
		/// <summary>
		/// Stairs and ramps are exported by separate methods, though both take a level array.
		/// </summary>
		protected ResultStatus exportStairData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportStairData(elemDataArr);
		}
		protected ResultStatus exportRampData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportRampData(elemDataArr);
		}

		/// <summary>
		/// Railing export goes to the international exporter like all other element kinds.
		/// </summary>
		protected ResultStatus exportRailingData(BrxOutputLevelDataArray elemDataArr)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportRailingData(elemDataArr);
		}

		/// <summary>
		/// The project summary is also delegated, so all sections come from the same exporter.
		/// </summary>
		protected ResultStatus exportProjectSummary(BrxCalculationSummaryData summaryData)
		{
			BrxOutputManagerInt outManInt = new BrxOutputManagerInt();
			return outManInt.exportProjectSummary(summaryData);
		}
		#endregion
	}
}
