/*
 * Works out building-book quantities for beam systems, openings, railings, ramps, stairs and
 * trusses from Revit elements. Many methods read a parameter first and fall back to measuring
 * geometry (solids, faces, bounding boxes, profiles) when it is absent, then write results into
 * output data objects through numbered field slots. Stairs pass through a shared
 * BrxStairProcessData: prepareRegularStairs or SortProcessMultistairs fills its height,
 * elevations, footprint and base level, and createSketchedStairData or createComponentStairData
 * later reads them. Ramp processing deletes ramps inside a rollback subtransaction to learn their
 * dependent elements, filters railings from them, then measures each ramp. Opening bodies are
 * extruded prisms that are intersected with, and subtracted from, host bodies.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

internal partial class Module1
{
	/// <summary>
	/// Parameter ids kept as raw casts; each is read with get_Parameter from an element or its
	/// type, and its name says how it is used below.
	/// </summary>
	private const BuiltInParameter CurveLengthParameter = (BuiltInParameter)(-1004005);
	private const BuiltInParameter RailingHeightAdjustmentEnabledParameter = (BuiltInParameter)(-1008628);
	private const BuiltInParameter RailingHeightAdjustmentParameter = (BuiltInParameter)(-1008629);
	private const BuiltInParameter RampThicknessParameter = (BuiltInParameter)(-1008304);
	private const BuiltInParameter RampWidthParameter = (BuiltInParameter)(-1007204);
	private const BuiltInParameter StairsTreadCountParameter = (BuiltInParameter)(-1007246);
	private const BuiltInParameter StairsTreadCountAdjustmentParameter = (BuiltInParameter)(-1007258);
	private const BuiltInParameter StairsRiserHeightParameter = (BuiltInParameter)(-1007206);
	private const BuiltInParameter StairsTreadDepthParameter = (BuiltInParameter)(-1007250);
	private const BuiltInParameter FunctionParameter = (BuiltInParameter)(-1001006);
	private const BuiltInParameter SupportMaterialParameter = (BuiltInParameter)(-1151808);
	private const BuiltInParameter TrussLengthParameter = (BuiltInParameter)(-1140700);
	private const BuiltInParameter TrussHeightParameter = (BuiltInParameter)(-1140712);
	private const BuiltInParameter StairsBaseLevelParameter = (BuiltInParameter)(-1007200);

	/// <summary>
	/// RailingCategory filters ramp dependents in getAssociatedRailings; StairsRunCategory is
	/// compared against an element's category in isStairsRun.
	/// </summary>
	private const BuiltInCategory RailingCategory = (BuiltInCategory)(-2000126);
	private const BuiltInCategory StairsRunCategory = (BuiltInCategory)(-2000919);

	/// <summary>
	/// getOverlappedLayers examines only compound-structure segments whose orientation equals this
	/// value.
	/// </summary>
	private const RectangularGridSegmentOrientation LayerBoundarySegmentOrientation = (RectangularGridSegmentOrientation)1;

	/// <summary>
	/// getRailingTypeHeight tries these in array order, and the first double value greater than
	/// zero wins, so the order sets priority.
	/// </summary>
	private static readonly BuiltInParameter[] RailingHeightParameters = new BuiltInParameter[]
	{
		(BuiltInParameter)(-1008602),
		(BuiltInParameter)(-1150328),
		(BuiltInParameter)(-1150335),
		(BuiltInParameter)(-1150331)
	};

	/// <summary>
	/// Read from a stairs run type by addRunMaterialPostProcessData; each entry that holds
	/// InvalidElementId becomes one post-processing entry.
	/// </summary>
	private static readonly BuiltInParameter[] RunMaterialParameters = new BuiltInParameter[]
	{
		(BuiltInParameter)(-1007239),
		(BuiltInParameter)(-1007242),
		(BuiltInParameter)(-1007244)
	};

	/// <summary>
	/// Read from a landing type by addLandingMaterialPostProcessData, under the same
	/// partial-assignment rule as the run parameters.
	/// </summary>
	private static readonly BuiltInParameter[] LandingMaterialParameters = new BuiltInParameter[]
	{
		(BuiltInParameter)(-1152162),
		(BuiltInParameter)(-1152163)
	};

	/// <summary>
	/// Fills Area, Circumference, Height and Width of beamSysInfo. The profile is first rotated so
	/// its plane becomes horizontal, which lets the profile area and perimeter be measured flat.
	/// The depth and width then come from a box aligned with the beam direction and the profile
	/// plane normal. The calculation context is not read.
	/// </summary>
	internal static void computeBeamSystemDimensions(BrxBuildingBookCalculationContextData calcContext, ref BrxBeamSystemUtils.beamSystemCreationData_t beamSysInfo)
	{
		BrxGeometryUtils.getPlaneFromCurves(beamSysInfo.BeamSys.Profile, ref beamSysInfo.ProfilePlane);
		// Without a plane the method returns at once, and every output field keeps whatever value
		// it held before.
		if (beamSysInfo.ProfilePlane == null)
			return;

		using (CurveArray flatProfile = new CurveArray())
		{
			CurveArray profile = beamSysInfo.BeamSys.Profile;
			XYZ startPoint = null;
			// The rotation axis is normal × Z and the angle is the angle between them, so the
			// rotation turns the normal onto +Z. When the two are parallel that cross product is
			// zero, so the curves are cloned unchanged instead.
			if (!BrxGeometryUtils.isVectorsParallel(beamSysInfo.ProfilePlane.Normal, XYZ.BasisZ))
			{
				XYZ axis = beamSysInfo.ProfilePlane.Normal.CrossProduct(XYZ.BasisZ).Normalize();
				double angle = beamSysInfo.ProfilePlane.Normal.AngleTo(XYZ.BasisZ);
				Transform rotation = Transform.CreateRotation(axis, angle);
				if (rotation != null)
				{
					for (int index = 0; index < profile.Size; index++)
					{
						Curve curve = profile[index];
						if (curve == null)
							continue;
						Curve rotated = curve.CreateTransformed(rotation);
						if (rotated == null)
							continue;
						flatProfile.Append(rotated);
						// startPoint is the first end point of the first usable curve, taken in
						// the flattened coordinates. Null curves and failed transforms are
						// skipped.
						if (startPoint == null)
							startPoint = rotated.GetEndPoint(0);
					}
				}
			}
			else
			{
				for (int index = 0; index < profile.Size; index++)
				{
					Curve curve = profile[index];
					if (curve == null)
						continue;
					Curve copy = curve.Clone();
					if (copy == null)
						continue;
					flatProfile.Append(copy);
					if (startPoint == null)
						startPoint = copy.GetEndPoint(0);
				}
			}

			// If no profile can be built, Area and Circumference keep their earlier values.
			BrxGeProfile flatShape = BrxGeProfile.createFromCurves(flatProfile, true);
			if (flatShape != null)
			{
				beamSysInfo.Area = flatShape.Area;
				beamSysInfo.Circumference = flatShape.Perimeter;
			}

			XYZ direction = beamSysInfo.BeamSys.Direction.Normalize();
			using (BrxCurveVectorBox box = new BrxCurveVectorBox())
			{
				if (startPoint != null)
				{
					// The temporary 3D view is used only to get the beam system's bounding box.
					View view = null;
					BoundingBoxXYZ bounds = null;
					Line axisLine = null;
					BrxViewsManager.instance().getTemporary3DView(ref view);
					if (view != null)
						bounds = beamSysInfo.BeamSys.get_BoundingBox(view);
					if (bounds != null && direction != null)
					{
						// The axis runs along the beam direction through startPoint and reaches
						// one bounding-box diagonal each way. For example, a box from (0,0,0) to
						// (3,4,0) gives extent 5 and a 10-unit line. Diagonals of 0.0012 or less
						// produce no line, and the box is then not initialised.
						double extent = bounds.Min.DistanceTo(bounds.Max);
						if (extent > 0.0012)
							BrxGeometryUtils.createNewLine(startPoint - direction * extent, startPoint + direction * extent, ref axisLine);
						if (axisLine != null)
							box.init(axisLine, beamSysInfo.ProfilePlane.Normal);
					}
				}
				else
				{
					// With no usable profile curve, the box falls back to an axis running 1000
					// units from the origin along the beam direction.
					box.init(Line.CreateBound(XYZ.Zero, direction * 1000d), beamSysInfo.ProfilePlane.Normal);
				}
				// The box measures the beam system's own profile curves against the axis. Depth
				// becomes Height and Width becomes Width.
				box.add(beamSysInfo.BeamSys.Profile);
				beamSysInfo.Height = box.Depth;
				beamSysInfo.Width = box.Width;
			}
		}
	}

	/// <summary>
	/// Only component beams whose cached column data is in-place or has parts count as
	/// subcomponents. Beams with no cache data are skipped. The list is recorded in the context map
	/// under the beam system id before being passed to addElementSubcomponents.
	/// </summary>
	internal static void addBeamSystemSubcomponents(BrxBuildingBookCalculationContextData calcContext, ref BrxBeamSystemUtils.beamSystemCreationData_t beamSysCreateData, BrxElementIdArray beamSystemsIds, BrxQuantityDataArray quantityArray, BrxBeamSystemData newBeamSysData)
	{
		using (BrxElementIdArray componentIds = new BrxElementIdArray())
		{
			foreach (ElementId beamId in beamSysCreateData.ComponentBeams)
			{
				BrxCacheColumnData columnData = BrxCacheColumnData.getCacheColumnData(beamId, false);
				if (columnData == null)
					continue;
				if (columnData.IsInPlace || columnData.Parts.Count > 0)
					componentIds.add(beamId);
			}
			calcContext.ElementHostIdToSubComponentIdsMap.add(beamSysCreateData.BeamSysId, componentIds);
			BrxAlgorithmCurtainWall.addElementSubcomponents(newBeamSysData, beamSystemsIds, componentIds, quantityArray, calcContext.CurrentCalculationType, false);
		}
	}

	/// <summary>
	/// Replaces the rings of profile with those of curveArrArray after transform is applied.
	/// Exterior rings are made non-void first. Null input returns kInvalidInput before the profile
	/// is touched. A failed profile build returns the same status, but only after the profile has
	/// already been emptied.
	/// </summary>
	internal static ResultStatus projectOnPlane(CurveArrArray curveArrArray, Transform transform, BrxGeProfile profile)
	{
		if (transform == null || curveArrArray == null || profile == null)
			return ResultStatus.kInvalidInput;

		profile.removeAllRings();
		BrxGeometryUtils.transformCurves(curveArrArray, transform);
		BrxGeProfile projected = BrxGeProfile.createFromCurves(curveArrArray);
		if (projected == null)
			return ResultStatus.kInvalidInput;

		projected.makeAllExteriorRingsNonVoid();
		// The rings are moved out of projected, which is then disposed here because it is no
		// longer needed.
		profile.transferRingsFrom(ref projected);
		if (projected != null)
			projected.Dispose();
		return ResultStatus.kOk;
	}

	/// <summary>
	/// Builds cutting prisms for an opening by extruding its boundary. The size and placement of
	/// each prism depend on the opening kind. Opening kinds not listed return null, and so does a
	/// missing or empty boundary.
	/// </summary>
	internal static List<BrxSolid> getOpeningBodies(Opening openingElement)
	{
		if (openingElement == null)
			return null;

		Element host = null;
		BrxUtil.getElementHost(openingElement, ref host);
		Panel panel = host as Panel;
		// For an opening hosted by a curtain panel, the panel's own host is used as the opening
		// host.
		if (panel != null && panel.Host != null)
			host = panel.Host;

		CurveArray boundary = null;
		XYZ extrusion = null;
		BrxUtil.getOpeningBoundaryCurves(openingElement, host, null, ref boundary, ref extrusion);
		if (boundary == null || extrusion == null || boundary.Size == 0)
			return null;

		double offset = 0d;
		if (BrxUtil.isWallOpening(openingElement) || BrxUtil.isStructuralFramingOpening(openingElement) || BrxUtil.isColumnOpening(openingElement))
		{
			// The boundary is moved 50 extrusion lengths backwards, and the extrusion becomes -50
			// × -2 = 100 times the original vector. For a unit direction (0,1,0) the prism covers
			// y−50 to y+50, which is symmetric about the boundary.
			extrusion = extrusion * -50d;
			boundary = BrxGeometryUtils.TransformCurvesCollection(boundary, Transform.CreateTranslation(extrusion));
			extrusion = extrusion * -2d;
		}
		else if (BrxUtil.isShaftOpening(openingElement))
		{
			double top = 0d;
			// The shaft bottom is read into offset. With bottom 10 and top 20, height is 10, the
			// extrusion is 30 upward and the start is 0, so the prism reaches one shaft height
			// below and one above.
			BrxUtil.getShaftTopAndBotttomElevation(openingElement, ref top, ref offset);
			double height = top - offset;
			extrusion = new XYZ(0d, 0d, height * 3d);
			offset = offset - height;
		}
		else if (BrxUtil.isFloorOpening(openingElement) || BrxUtil.isCeilingOpening(openingElement))
		{
			// The direction is normalised to 500 units and turned to point upward, with an offset
			// of -250 passed to extrudeUnite.
			extrusion = extrusion.Normalize() * 500d;
			if (extrusion.DotProduct(XYZ.BasisZ) < 0d)
				extrusion = extrusion.Negate();
			offset = -250d;
		}
		else if (BrxUtil.isRoofOpening(openingElement))
		{
			// Same result as the floor case, except that the flip happens before normalising.
			// Normalising does not change the sign, so the order has no effect.
			if (extrusion.DotProduct(XYZ.BasisZ) < 0d)
				extrusion = extrusion.Negate();
			extrusion = extrusion.Normalize() * 500d;
			offset = -250d;
		}
		else
		{
			return null;
		}

		CurveArray profileCurves = new CurveArray();
		foreach (Curve curve in boundary)
		{
			// Unbound periodic curves, such as full circles, are split at half their period into
			// two bound halves. This ensures every profile curve passed on is bound.
			if (curve.IsCyclic && !curve.IsBound)
			{
				Curve firstHalf = curve.Clone();
				Curve secondHalf = curve.Clone();
				double period = curve.Period;
				double half = period * 0.5;
				firstHalf.MakeBound(0d, half);
				secondHalf.MakeBound(half, period);
				profileCurves.Append(firstHalf);
				profileCurves.Append(secondHalf);
			}
			else
			{
				profileCurves.Append(curve);
			}
		}

		using (BrxSolid extrusionSolid = new BrxSolid())
		{
			List<Solid> solids = new List<Solid>();
			extrusionSolid.extrudeUnite(profileCurves, extrusion, offset, solids);
			if (solids.Count == 0)
				return null;

			List<BrxSolid> bodies = new List<BrxSolid>(solids.Count);
			// Each resulting Revit solid is wrapped in its own BrxSolid. The temporary
			// extrusionSolid is disposed when the using block ends.
			for (int index = 0; index < solids.Count; index++)
				bodies.Add(new BrxSolid(solids[index]));
			return bodies;
		}
	}

	/// <summary>
	/// Fills openingBodies with the parts of the host's bodies that the opening cuts, and subtracts
	/// the cut from those host bodies in place. Later cut bodies and callers therefore see the
	/// reduced bodies. The list is cleared first, and it stays empty when the element is not an
	/// Opening or yields no prisms.
	/// </summary>
	internal static void collectOpeningBodiesFromHost(Element hostElement, BrxArray hostOpeningBodies, Element openingElement, List<BrxSolid> openingBodies)
	{
		if (openingElement == null || hostOpeningBodies == null || openingBodies == null)
			return;

		openingBodies.Clear();
		Opening opening = openingElement as Opening;
		if (opening == null)
			return;

		List<BrxSolid> cutBodies = getOpeningBodies(opening);
		if (cutBodies == null)
			return;

		for (int hostIndex = 0; hostIndex < hostOpeningBodies.size(); hostIndex++)
		{
			BrxSolid hostBody = hostOpeningBodies.getAt(hostIndex) as BrxSolid;
			if (!BrxSolid.isValid(hostBody))
				continue;

			for (int cutIndex = 0; cutIndex < cutBodies.Count; cutIndex++)
			{
				BrxSolid cutBody = cutBodies[cutIndex];
				BrxBodyInterferenceType interference = hostBody.bodyInterfere3(cutBody);
				// A host body fully inside the prism is added whole, and it is not subtracted.
				if (interference == BrxBodyInterferenceType.kContained)
				{
					openingBodies.Add(hostBody);
				}
				else if (interference == BrxBodyInterferenceType.kBodiesInterfere)
				{
					// If the direct intersection fails, the intersection is tried again on the
					// host element's whole solid united with this body.
					BrxSolid common = hostBody.boolOper(cutBody, BrxBoolOperType.kBoolOperIntersect);
					if (!BrxSolid.isValid(common))
					{
						BrxSolid hostSolid = BrxBodyManager.instance().getSolid(hostElement);
						hostSolid = hostSolid.boolOper(hostBody, BrxBoolOperType.kBoolOperUnite);
						common = hostSolid.boolOper(cutBody, BrxBoolOperType.kBoolOperIntersect);
					}
					if (BrxSolid.isValid(common))
						openingBodies.Add(common);
					// Subtracting after collecting the common part means a second overlapping cut
					// body cannot collect the same volume again.
					hostBody.boolOper2(cutBody, BrxBoolOperType.kBoolOperSubtract);
				}
			}
		}
	}

	/// <summary>
	/// Returns false (keep) in two cases: the host has a level that is in the filter's
	/// SelectedLevels, or the host has no level and NonAssociatedLevelChecked is set. Every other
	/// case returns true.
	/// </summary>
	internal static bool CheckIfShaftOpeningHostNeedsIgnored(Element openingHost, BrxBuildingBookCalculationContextData contextData)
	{
		Level level = null;
		BrxUtil.getElementLevel(openingHost, ref level);
		bool needsIgnored = true;
		if (level == null)
		{
			if (contextData.CurrentCalculationType.SelectionFilter.NonAssociatedLevelChecked)
				needsIgnored = false;
		}
		else
		{
			BrxElementIdArray selectedLevels = contextData.CurrentCalculationType.SelectionFilter.SelectedLevels;
			int position = -1;
			needsIgnored = !selectedLevels.find(level, ref position);
		}
		return needsIgnored;
	}

	/// <summary>
	/// Appends one two-element group per segment that has the boundary orientation and exactly two
	/// adjacent regions. Each group holds the two regions' layer indices in the order the regions
	/// are returned. indexGroups is not cleared first. A structure that returns no segment ids
	/// gives kInvalidInput.
	/// </summary>
	internal static ResultStatus getOverlappedLayers(CompoundStructure structure, List<BrxIntArray> indexGroups)
	{
		if (structure == null || indexGroups == null)
			return ResultStatus.kInvalidInput;

		IList<int> segmentIds = structure.GetSegmentIds();
		if (segmentIds == null)
			return ResultStatus.kInvalidInput;

		foreach (int segmentId in segmentIds)
		{
			if (structure.GetSegmentOrientation(segmentId) != LayerBoundarySegmentOrientation)
				continue;
			IList<int> regions = structure.GetAdjacentRegions(segmentId);
			if (regions == null || regions.Count != 2)
				continue;

			BrxIntArray layers = new BrxIntArray();
			foreach (int regionId in regions)
				layers.Add(structure.GetLayerAssociatedToRegion(regionId));
			indexGroups.Add(layers);
		}
		return ResultStatus.kOk;
	}

	/// <summary>
	/// Checks positions 1 and later only. With groups [[2,3]], index 3 gives true and index 2 gives
	/// false.
	/// </summary>
	internal static bool isInGroupButNotFirst(int index, List<BrxIntArray> indexGroups)
	{
		if (indexGroups == null)
			return false;

		foreach (BrxIntArray group in indexGroups)
		{
			for (int position = 1; position < group.Count; position++)
			{
				if (group[position] == index)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks every position. With [[2,3]], both 2 and 3 give true, and any other index gives
	/// false.
	/// </summary>
	internal static bool isInGroup(int index, List<BrxIntArray> indexGroups)
	{
		if (indexGroups == null)
			return false;

		foreach (BrxIntArray group in indexGroups)
		{
			for (int position = 0; position < group.Count; position++)
			{
				if (group[position] == index)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first element of the first group that holds index at position 1 or later. With
	/// [[2,3],[3,5]], index 5 gives 3, index 3 gives 2, and index 2 gives -1 because 2 appears only
	/// as a first element.
	/// </summary>
	internal static int getFirstInGroup(int index, List<BrxIntArray> indexGroups)
	{
		if (indexGroups == null)
			return -1;

		foreach (BrxIntArray group in indexGroups)
		{
			for (int position = 1; position < group.Count; position++)
			{
				if (group[position] == index)
					return group[0];
			}
		}
		return -1;
	}

	/// <summary>
	/// Reads the height from the railing's type, not the instance. A missing type, or no positive
	/// double among RailingHeightParameters, gives null. The comparison with zero goes through
	/// BrxUtilDb.compare.
	/// </summary>
	internal static double? getRailingTypeHeight(Element railingElement)
	{
		ElementId typeId = railingElement.GetTypeId();
		if (typeId == null)
			return null;

		Element railingType = BrxElementId.getElement(typeId);
		if (railingType == null)
			return null;

		foreach (BuiltInParameter parameterId in RailingHeightParameters)
		{
			Parameter parameter = railingType.get_Parameter(parameterId);
			if (parameter != null && parameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
			{
				double height = parameter.AsDouble();
				if (BrxUtilDb.compare(height, 0d) == CompareStatus.kBigger)
					return height;
			}
		}
		return null;
	}

	/// <summary>
	/// True only for hosted railings. A ramp host counts directly. A stairs host counts when the XY
	/// centre of the railing's bounding box falls inside some run's bounding box, so a railing
	/// centred over a landing gives false.
	/// </summary>
	internal static bool isRailingOnRampOrStairsRun(Element railingElem)
	{
		Railing railing = railingElem as Railing;
		if (railing == null || !railing.HasHost)
			return false;

		Element host = BrxElementId.getElement(railing.HostId);
		if (host == null)
			return false;
		if (BrxUtil.isElementRamp(host))
			return true;

		Stairs stairs = host as Stairs;
		if (stairs == null)
			return false;

		ICollection<ElementId> runIds = stairs.GetStairsRuns();
		BoundingBoxXYZ railingBounds = railing.get_BoundingBox(null);
		XYZ railingCenter = 0.5 * (railingBounds.Max + railingBounds.Min);
		foreach (ElementId runId in runIds)
		{
			Element run = BrxElementId.getElement(runId);
			if (run == null)
				continue;
			if (BrxGeometryUtils.isPointInAABBXY(railingCenter, run.get_BoundingBox(null)))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Writes field 3 (total length), field 2 (height per element) and field 1 (total area). Length
	/// comes from the length parameter, or else from the sum of the railing path curves. For
	/// example, count 2, length 10, type height 3 and adjustment 0.5 give field 3 = 20, field 2 =
	/// 3.5 and field 1 = 70.
	/// </summary>
	internal static bool computeRailingQuantities(Element railing, BrxRailingData railingData)
	{
		Parameter lengthParameter = railing.get_Parameter(CurveLengthParameter);
		double length = 0d;
		if (lengthParameter != null && lengthParameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
		{
			length = lengthParameter.AsDouble();
		}
		else
		{
			Railing railingElement = railing as Railing;
			if (railingElement != null)
			{
				IList<Curve> path = railingElement.GetPath();
				for (int index = 0; index < path.Count; index++)
					length = path[index].Length + length;
			}
		}
		railingData.setFieldValue(3, railingData.ElementCount * length);

		double? typeHeight = getRailingTypeHeight(railing);
		// Without a type height the method returns false, but field 3 has already been written.
		if (!typeHeight.HasValue)
			return false;

		double heightAdjustment = 0d;
		// The type's height adjustment applies only when the enabled flag is non-zero and the
		// railing is not on a ramp or stairs run; otherwise it stays 0.
		if (!isRailingOnRampOrStairsRun(railing))
		{
			Element railingType = BrxElementId.getElement(railing.GetTypeId());
			if (railingType != null)
			{
				Parameter adjustmentEnabled = railingType.get_Parameter(RailingHeightAdjustmentEnabledParameter);
				if (adjustmentEnabled != null && adjustmentEnabled.AsInteger() != 0)
				{
					Parameter adjustment = railingType.get_Parameter(RailingHeightAdjustmentParameter);
					if (adjustment != null && adjustment.StorageType == Autodesk.Revit.DB.StorageType.Double)
						heightAdjustment = adjustment.AsDouble();
				}
			}
		}

		railingData.setFieldValue(2, typeHeight.Value + heightAdjustment);
		double area = (typeHeight.Value + heightAdjustment) * length;
		railingData.setFieldValue(1, railingData.ElementCount * area);
		setRailingAttributes(railing, railingData, typeHeight.Value);
		return true;
	}

	/// <summary>
	/// Fields are written only for non-zero values, so zero results leave earlier values in place.
	/// Height is the Z extent of the first solid and is not multiplied by count. Area uses the
	/// already-multiplied length. For example, an XY corner distance of 5 with count 2 gives length
	/// 10, and with height 3 the area is 30.
	/// </summary>
	internal static void computeRailingQuantitiesFromGeometry(FamilyInstance familyInstance, BrxRailingData railingdata)
	{
		Options options = BrxBodyManager.instance().getGeometryOptions();
		GeometryElement geometry = familyInstance.get_Geometry(options);
		List<Solid> solids = new List<Solid>();
		BrxUtil.getSolids(geometry, solids);
		if (solids.Count == 0)
			return;

		BoundingBoxXYZ bounds = solids[0].GetBoundingBox();
		XYZ projectedMin = BrxGeometryUtils.ProjectPointOnPlane(bounds.Min, XYZ.BasisZ, XYZ.Zero);
		// Length is the XY distance between the bounding-box corners of the first solid. It is
		// therefore not the true path length.
		double length = (BrxGeometryUtils.ProjectPointOnPlane(bounds.Max, XYZ.BasisZ, XYZ.Zero) - projectedMin).GetLength() * railingdata.ElementCount;
		if (!BrxUtil.isZero(length))
			railingdata.setFieldValue(3, length);

		double height = Math.Abs(bounds.Max.Z - bounds.Min.Z);
		if (!BrxUtil.isZero(height))
			railingdata.setFieldValue(2, height);

		double area = height * length;
		if (!BrxUtil.isZero(area))
			railingdata.setFieldValue(1, area);
	}

	/// <summary>
	/// Records the railing as a subcomponent of its host when that host is a floor. Unhosted
	/// railings and railings with other hosts are ignored.
	/// </summary>
	internal static void registerFloorHostedRailing(BrxElementIdArray railingIds, BrxBuildingBookCalculationContextData contextData, BrxBuildingBookCalculationTypeData typeData, Railing railing, BrxRailingData railingData)
	{
		if (railing != null && railing.HasHost)
		{
			Element host = BrxElementId.getElement(railing.HostId);
			if (BrxUtil.isFloor(host))
				contextData.ElementHostIdToSubComponentIdsMap.add(host, railing);
		}
	}

	/// <summary>
	/// Maps each ramp id to the ids Document.Delete reports as deleted with it, which include
	/// dependent elements. The deletions run in a subtransaction created with the Rollback
	/// disposition. A ramp whose deletion throws gets no entry. If the subtransaction is not
	/// available, an empty dictionary is returned.
	/// </summary>
	internal static Dictionary<ElementId, ICollection<ElementId>> deleteRampsTemporarily(BrxElementIdArray rampIds)
	{
		Dictionary<ElementId, ICollection<ElementId>> deletedElements = new Dictionary<ElementId, ICollection<ElementId>>();
		using (BrxScopedSubtransaction subtransaction = new BrxScopedSubtransaction(TransactionDisposition.Rollback))
		{
			if (subtransaction.op_Implicit() == null)
				return deletedElements;

			for (int index = 0; index < rampIds.Size; index++)
			{
				ElementId rampId = rampIds.getElementIdAt(index);
				try
				{
					ICollection<ElementId> deleted = BrxContext.currentContext().document().Delete(rampId);
					deletedElements[rampId] = deleted;
				}
				catch (Autodesk.Revit.Exceptions.ApplicationException)
				{
				}
			}
		}
		return deletedElements;
	}

	/// <summary>
	/// Gives every ramp an entry, which may be empty. The entry lists the non-type elements of the
	/// railing category among the ids deleted with that ramp. The collector is limited to those
	/// ids.
	/// </summary>
	internal static Dictionary<ElementId, ICollection<ElementId>> getAssociatedRailings(Dictionary<ElementId, ICollection<ElementId>> rampsWithAssociatedElements)
	{
		Dictionary<ElementId, ICollection<ElementId>> railings;
		using (ElementCategoryFilter railingFilter = new ElementCategoryFilter(RailingCategory))
		{
			railings = new Dictionary<ElementId, ICollection<ElementId>>();
			foreach (KeyValuePair<ElementId, ICollection<ElementId>> ramp in rampsWithAssociatedElements)
			{
				using (FilteredElementCollector collector = new FilteredElementCollector(BrxContext.currentContext().document(), ramp.Value))
				{
					ICollection<ElementId> railingIds = collector.WhereElementIsNotElementType().WherePasses(railingFilter).ToElementIds();
					railings[ramp.Key] = railingIds;
				}
			}
		}
		return railings;
	}

	/// <summary>
	/// Unites the loops of each face whose normal, taken at the centre of its UV box, has a
	/// positive Z component. A failed profile or union returns null. A solid with no such faces
	/// also returns null.
	/// </summary>
	internal static BrxGeProfile getRampTopProfile(Solid rampSolid)
	{
		BrxGeProfile topProfile = null;
		FaceArray faces = rampSolid.Faces;
		for (int index = 0; index < faces.Size; index++)
		{
			Face face = faces[index];
			BoundingBoxUV bounds = face.GetBoundingBox();
			UV center = 0.5 * (bounds.Min + bounds.Max);
			if (face.ComputeNormal(center).DotProduct(XYZ.BasisZ) > 0d)
			{
				CurveArrArray loops = null;
				BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref loops);
				BrxGeProfile faceProfile = BrxGeProfile.createFromCurves(loops);
				if (faceProfile == null)
					return null;
				if (topProfile == null)
					topProfile = faceProfile;
				else
					topProfile = topProfile.unionWith(faceProfile);
				if (topProfile == null)
					return null;
			}
		}
		return topProfile;
	}

	/// <summary>
	/// Prefers the type's thickness parameter when it has a value. Otherwise a vertical segment
	/// 100000 units above and below the middle of the first path curve is intersected with the
	/// body's faces. The last face in iteration order that it hits is kept. The thickness is then
	/// the length of the segment inside the solid, measured along that face's normal from the hit
	/// point.
	/// </summary>
	internal static double? getRampThickness(Element rampElement, BrxSolid rampBody, CurveArray pathLines)
	{
		Element rampType = BrxElementId.getElement(rampElement.GetTypeId());
		if (rampType != null)
		{
			Parameter thickness = rampType.get_Parameter(RampThicknessParameter);
			if (thickness != null && thickness.HasValue)
				return thickness.AsDouble();
		}

		if (pathLines == null || pathLines.Size == 0)
			return null;

		// The parameter 0.5 is normalised (the true argument), so this is the curve's midpoint in
		// parameter space.
		XYZ pathMiddle = pathLines[0].Evaluate(0.5, true);
		Line verticalRay = Line.CreateBound(pathMiddle + XYZ.BasisZ * 100000d, pathMiddle - XYZ.BasisZ * 100000d);
		FaceArray faces = rampBody.getFaceArray();
		Face hitFace = null;
		IntersectionResult hit = null;
		foreach (Face face in faces)
		{
			IntersectionResultArray results = null;
			if (face.Intersect(verticalRay, out results) == SetComparisonResult.Overlap && results.Size != 0)
			{
				hitFace = face;
				hit = results[0];
			}
		}

		if (hitFace == null || hit == null)
			return null;

		XYZ normal = hitFace.ComputeNormal(hit.UVPoint);
		Curve segment = BrxGeometryUtils.GetRaySegmentInsideSolidObject(rampBody, hit.XYZPoint, normal);
		if (segment != null)
			return segment.Length;
		return null;
	}

	/// <summary>
	/// Prefers the instance width parameter. Otherwise it shoots the same vertical segment and
	/// needs at least two face hits. It then measures through the solid from the midpoint of the
	/// first two hits, in a direction across the path. The direction comes from a Line or an Arc;
	/// other curve types leave it null.
	/// </summary>
	internal static double? getRampWidth(Element rampElement, BrxSolid rampBody, CurveArray pathLines)
	{
		Parameter width = rampElement.get_Parameter(RampWidthParameter);
		if (width != null && width.HasValue)
			return width.AsDouble();

		if (pathLines == null || pathLines.Size == 0)
			return null;

		Curve pathLine = pathLines[0];
		XYZ pathMiddle = pathLine.Evaluate(0.5, true);
		FaceArray faces = rampBody.getFaceArray();
		List<IntersectionResult> hits = new List<IntersectionResult>();
		List<Face> hitFaces = new List<Face>();
		Line verticalRay = Line.CreateBound(pathMiddle + XYZ.BasisZ * 100000d, pathMiddle - XYZ.BasisZ * 100000d);
		foreach (Face face in faces)
		{
			BoundingBoxUV bounds = face.GetBoundingBox();
			// Face UV bounds are compared against world X and Y, and a face outside them is
			// skipped.
			if (pathMiddle.X < bounds.Min.U || pathMiddle.X > bounds.Max.U || pathMiddle.Y < bounds.Min.V || pathMiddle.Y > bounds.Max.V)
				continue;

			IntersectionResultArray results = null;
			if (face.Intersect(verticalRay, out results) == SetComparisonResult.Overlap && results.Size != 0)
			{
				hitFaces.Add(face);
				hits.Add(results[0]);
			}
		}

		if (hits.Count < 2)
			return null;

		// Averaging the first two hits places the start point between them inside the slab, not on
		// a face.
		XYZ midPoint = 0.5 * (hits[0].XYZPoint + hits[1].XYZPoint);
		XYZ across = null;
		Line line = pathLine as Line;
		if (line != null)
		{
			XYZ lineDirection = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
			// The face normal crossed with the path direction gives a vector perpendicular to
			// both, pointing across the ramp.
			across = hitFaces[0].ComputeNormal(hits[0].UVPoint).CrossProduct(lineDirection);
		}
		else
		{
			Arc arc = pathLine as Arc;
			if (arc != null)
			{
				Transform derivatives = arc.ComputeDerivatives(0.5, true);
				across = derivatives.BasisZ.CrossProduct(derivatives.BasisX).Normalize();
			}
		}

		Curve segment = BrxGeometryUtils.GetRaySegmentInsideSolidObject(rampBody, midPoint, across);
		if (segment != null)
			return segment.Length;
		return null;
	}

	/// <summary>
	/// Collects the ramp's associated elements plus the ramp itself. Add is called on the
	/// collection stored in rampsWithAssocElems, so the ramp id is also appended there. Slab-style
	/// quantities are produced only when field 3 holds a subcomponent array. The ramp's flight
	/// count is passed along with them.
	/// </summary>
	internal static void computeRampSubcomponents(Element ramp, Dictionary<ElementId, ICollection<ElementId>> rampsWithAssocElems, BrxBuildingBookCalculationContextData calcContext, BrxElementIdArray rampIds, BrxRampData rampOutputData)
	{
		ICollection<ElementId> componentIds = null;
		rampsWithAssocElems.TryGetValue(ramp.Id, out componentIds);
		if (componentIds == null)
			componentIds = new List<ElementId>();
		componentIds.Add(ramp.Id);

		BrxQuantityDataArray subcomponents = null;
		rampOutputData.getFieldValue(3, ref subcomponents);
		if (subcomponents != null)
		{
			BrxRampMaterialsRetriever materialsRetriever = default(BrxRampMaterialsRetriever);
			BrxStairSubcomponentData.createQuantitiesForSlabComponentData(componentIds, rampOutputData, calcContext, subcomponents, materialsRetriever, rampOutputData.RampFlightCount);
		}
	}

	/// <summary>
	/// Writes field 0 as the summed area of each solid's top profile, with solids lacking one
	/// contributing nothing. It then adds one footprint face per profiled solid. The face is lifted
	/// by the ramp's bounding-box bottom plus the matching instance transform origin, when such a
	/// transform exists for that index. The method returns true on every path.
	/// </summary>
	internal static bool computeRampFootprint(List<Solid> rampSolids, BrxRampData rampOutputData)
	{
		Options options = BrxBodyManager.instance().getGeometryOptions();
		GeometryElement geometry = BrxElementId.getElement(rampOutputData.ElementId.ElementId).get_Geometry(options);
		List<Transform> instanceTransforms = new List<Transform>();
		BrxGeometryUtils.ExtractInstanceTransformsFromGeometry(geometry, instanceTransforms);

		List<BrxGeProfile> profiles = new List<BrxGeProfile>();
		for (int index = 0; index < rampSolids.Count; index++)
		{
			BrxGeProfile profile = getRampTopProfile(rampSolids[index]);
			profiles.Add(profile);
		}

		double area = 0d;
		for (int index = 0; index < profiles.Count; index++)
			if (profiles[index] != null)
				area = profiles[index].Area + area;
		rampOutputData.setFieldValue(0, area);

		double baseElevation = BrxElementId.getElement(rampOutputData.ElementId.ElementId).get_BoundingBox(null).Min.Z;
		for (int index = 0; index < rampSolids.Count; index++)
		{
			CurveArrArray loops = new CurveArrArray();
			// profiles is indexed by solid index, and a solid with no top profile is skipped.
			if (profiles[index] == null)
				continue;
			profiles[index].getCurves(loops);
			CurveArrArray placedLoops = loops;
			if (index < instanceTransforms.Count)
				placedLoops = BrxGeometryUtils.TransformCurvesCollection(loops, Transform.CreateTranslation(XYZ.BasisZ * baseElevation + instanceTransforms[index].Origin));

			if (placedLoops.Size < 1)
				continue;

			// The footprint face's reference line starts at the first curve's start point and runs
			// 1000 units along that curve. Its normal is horizontal and perpendicular to the line.
			Curve firstCurve = placedLoops[0][0];
			XYZ direction = (firstCurve.GetEndPoint(1) - firstCurve.GetEndPoint(0)).Normalize();
			XYZ normal = direction.CrossProduct(XYZ.BasisZ);
			Line baseLine = Line.CreateBound(firstCurve.GetEndPoint(0), firstCurve.GetEndPoint(0) + direction * 1000d);
			BrxFaceData faceData = new BrxFaceData();
			faceData.Info = 1;
			faceData.Curve = baseLine;
			faceData.Normal = normal;
			foreach (CurveArray loop in placedLoops)
				faceData.addLoop(loop);
			rampOutputData.FacesFootprintArea.Add(faceData);
		}
		return true;
	}

	/// <summary>
	/// Returns false when the ramp has no solids. It also returns false when it has no path lines,
	/// after fields 4 and 9 may already be set. The flight count equals the number of solids.
	/// Height, thickness and width are all measured on the first solid only.
	/// </summary>
	internal static bool computeRampQuantities(Element ramp, Dictionary<ElementId, CurveArray> rampsWithAssociatedPathLines, Options geometryOpts, BrxRampData rampOutputData)
	{
		GeometryElement geometry = ramp.get_Geometry(geometryOpts);
		List<Solid> solids = new List<Solid>();
		BrxUtil.getSolids(geometry, solids);
		if (solids.Count == 0)
			return false;

		rampOutputData.RampFlightCount = solids.Count;
		using (BrxSolid rampBody = new BrxSolid(solids[0]))
		{
			rampOutputData.setFieldValue(4, rampBody.BoundingBox.Height);

			CurveArray pathLines = null;
			rampsWithAssociatedPathLines.TryGetValue(ramp.Id, out pathLines);
			double? thickness = getRampThickness(ramp, rampBody, pathLines);
			if (thickness.HasValue)
				rampOutputData.setFieldValue(9, thickness.Value);

			if (pathLines == null)
				return false;

			// Overlapping path segments are cut before summing, so a stretch shared by two path
			// curves is counted once in field 5.
			BrxGeometryUtils.cutOverlapingSegmentsFromCurves(pathLines);
			double pathLength = 0d;
			foreach (Curve pathLine in pathLines)
				pathLength = pathLine.Length + pathLength;
			rampOutputData.setFieldValue(5, pathLength);

			double? width = getRampWidth(ramp, rampBody, pathLines);
			if (width.HasValue)
				rampOutputData.setFieldValue(8, width.Value);

			computeRampFootprint(solids, rampOutputData);
		}
		return true;
	}

	/// <summary>
	/// Builds a map from formatted family and type name to material id to component ids. Components
	/// with no materials are filed under InvalidElementId. A component with several materials
	/// appears in several lists. The empty material collection returned by the retriever gets
	/// InvalidElementId added to it.
	/// </summary>
	internal static Dictionary<string, Dictionary<ElementId, List<ElementId>>> groupRampComponentsByTypeAndMaterial(ICollection<ElementId> componentIds, BrxRampMaterialsRetriever matRetriever)
	{
		Dictionary<string, Dictionary<ElementId, List<ElementId>>> groups = new Dictionary<string, Dictionary<ElementId, List<ElementId>>>();
		foreach (ElementId componentId in componentIds)
		{
			Element component = BrxElementId.getElement(componentId);
			string typeName = null;
			BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(component, ref typeName);
			ICollection<ElementId> materialIds = matRetriever.op_FunctionCall(component);

			Dictionary<ElementId, List<ElementId>> byMaterial = null;
			groups.TryGetValue(typeName, out byMaterial);
			if (byMaterial == null)
				byMaterial = new Dictionary<ElementId, List<ElementId>>();

			if (materialIds.Count == 0)
				materialIds.Add(ElementId.InvalidElementId);

			foreach (ElementId materialId in materialIds)
			{
				List<ElementId> members = null;
				byMaterial.TryGetValue(materialId, out members);
				if (members == null)
					members = new List<ElementId>();
				members.Add(componentId);
				byMaterial[materialId] = members;
			}
			groups[typeName] = byMaterial;
		}
		return groups;
	}

	/// <summary>
	/// Unites the outer loops of every face the upward predicate accepts, over all solids of the
	/// element. Overlapping loop segments are cut before each face profile is built. Faces whose
	/// profile cannot be built are skipped. The result starts as a new empty profile, so no
	/// accepted faces gives an empty profile rather than null.
	/// </summary>
	internal static BrxGeProfile getUpwardFacesProfile(Element element)
	{
		List<Solid> solids = BrxUtil.getSolids(element);
		List<Face> upwardFaces = new List<Face>();
		BrxFaceUpwardsOrientedPredicate isUpward = default(BrxFaceUpwardsOrientedPredicate);
		foreach (Solid solid in solids)
		{
			foreach (Face face in solid.Faces)
			{
				if (isUpward.op_FunctionCall(face))
					upwardFaces.Add(face);
			}
		}

		BrxGeProfile profile = new BrxGeProfile();
		CurveArrArray loops = new CurveArrArray();
		foreach (Face face in upwardFaces)
		{
			BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, true, ref loops);
			BrxGeometryUtils.cutOverlapingSegmentsFromCurves(loops);
			BrxGeProfile faceProfile = BrxGeProfile.createFromCurves(loops);
			if (faceProfile != null)
			{
				if (profile == null)
					profile = faceProfile;
				else
					profile = profile.unionWith(faceProfile);
			}
		}
		return profile;
	}

	/// <summary>
	/// Uses the prepared footprint from spd and returns early without one. Field 0 is the area
	/// times the flight count, so area 12 with 3 flights gives 36. One footprint face is then added
	/// per profile elevation, each a copy of the loops lifted to that Z.
	/// </summary>
	internal static void computeStairFootprint(BrxProcessUtils.BrxStairProcessData spd, BrxStairData stairData)
	{
		BrxGeProfile footprint = spd.FootprintProfile;
		if (footprint == null)
			return;

		stairData.setFieldValue(0, footprint.Area * stairData.MultistoryStairFlightCount);
		CurveArrArray footprintLoops = new CurveArrArray();
		spd.FootprintProfile.getCurves(footprintLoops);

		for (int index = 0; index < spd.ProfileElevations.Count; index++)
		{
			XYZ elevation = XYZ.BasisZ * spd.ProfileElevations[index];
			CurveArrArray placedLoops = BrxGeometryUtils.TransformCurvesCollection(footprintLoops, Transform.CreateTranslation(elevation));
			// The reference line and normal come from the first curve of the first loop, in the
			// same way as in computeRampFootprint.
			Curve firstCurve = placedLoops[0][0];
			XYZ direction = (firstCurve.GetEndPoint(1) - firstCurve.GetEndPoint(0)).Normalize();
			XYZ normal = direction.CrossProduct(XYZ.BasisZ);
			Line baseLine = Line.CreateBound(firstCurve.GetEndPoint(0), firstCurve.GetEndPoint(0) + direction * 1000d);
			BrxFaceData faceData = new BrxFaceData();
			faceData.Info = 1;
			faceData.Curve = baseLine;
			faceData.Normal = normal;
			foreach (CurveArray loop in placedLoops)
				faceData.addLoop(loop);
			stairData.FacesFootprintArea.Add(faceData);
		}
	}

	/// <summary>
	/// Returns false unless there is at least one run, the united run and landing footprint has
	/// positive area, and the summed run and landing path length is positive. The union here serves
	/// only as that check, because computeStairFootprint writes the area of spd.FootprintProfile.
	/// </summary>
	internal static bool computeStairRunsAndLandings(BrxProcessUtils.BrxStairProcessData spd, ICollection<ElementId> stairRuns, ICollection<ElementId> stairLandings, BrxStairData stairData)
	{
		Tuple<List<CurveLoop>, BrxGeProfile> runs = getStairRunsPathAndProfile(stairRuns);
		if (runs == null)
			return false;

		// The width is taken from the first id in the run collection.
		IEnumerator<ElementId> runEnumerator = stairRuns.GetEnumerator();
		runEnumerator.MoveNext();
		double? runValue = getStairRunWidth(runEnumerator.Current);
		if (runValue.HasValue)
			stairData.setFieldValue(11, runValue.Value);

		Tuple<List<CurveLoop>, BrxGeProfile> landings = getStairLandingsPathAndProfile(stairLandings);
		BrxGeProfile footprint;
		if (landings != null)
			footprint = runs.Item2.unionWith(landings.Item2);
		else
			footprint = runs.Item2;

		if (footprint == null || BrxUtilDb.compare(footprint.Area, 0d) != CompareStatus.kBigger)
			return false;

		computeStairFootprint(spd, stairData);

		List<CurveLoop>[] paths = new List<CurveLoop>[2];
		paths[0] = runs.Item1;
		if (landings != null)
			paths[1] = landings.Item1;
		else
			paths[1] = null;

		double pathLength = 0d;
		for (int groupIndex = 0; groupIndex < paths.Length; groupIndex++)
		{
			List<CurveLoop> pathGroup = paths[groupIndex];
			if (pathGroup == null)
				continue;
			for (int index = 0; index < pathGroup.Count; index++)
				pathLength = pathGroup[index].GetExactLength() + pathLength;
		}

		if (BrxUtilDb.compare(pathLength, 0d) != CompareStatus.kBigger)
			return false;

		// Field 5 receives the path length, and field 4 the height prepared earlier in spd.
		stairData.setFieldValue(5, pathLength);
		stairData.setFieldValue(4, spd.Height);
		return true;
	}

	/// <summary>
	/// A Stairs element reports ActualTreadsNumber directly. Otherwise the tread-count parameter is
	/// read and reduced by one when the type's adjustment flag is non-zero, so 12 becomes 11. No
	/// parameter gives null.
	/// </summary>
	internal static int? getStairTreadCount(Element stairElement)
	{
		Stairs stairs = stairElement as Stairs;
		if (stairs != null)
			return stairs.ActualTreadsNumber;

		Parameter treadCount = stairElement.get_Parameter(StairsTreadCountParameter);
		if (treadCount == null)
			return null;

		int count = treadCount.AsInteger();
		Element stairType = BrxElementId.getElement(stairElement.GetTypeId());
		if (stairType == null)
			return count;

		Parameter adjustment = stairType.get_Parameter(StairsTreadCountAdjustmentParameter);
		if (adjustment != null && adjustment.AsInteger() != 0)
			count = count - 1;
		return count;
	}

	/// <summary>
	/// Fields 8, 9 and 10 are set only when the tread count, riser height and tread depth are
	/// available. The function text comes from the type's integer function parameter, converted
	/// through WallFunction.
	/// </summary>
	internal static void setStairAttributes(Element stairElement, BrxStairData stairData)
	{
		int? treadCount = getStairTreadCount(stairElement);
		if (treadCount.HasValue)
			stairData.setFieldValue(8, treadCount.Value);

		Parameter riserHeight = stairElement.get_Parameter(StairsRiserHeightParameter);
		if (riserHeight != null && riserHeight.HasValue)
		{
			double height = riserHeight.AsDouble();
			stairData.setFieldValue(9, height);
		}

		Parameter treadDepth = stairElement.get_Parameter(StairsTreadDepthParameter);
		if (treadDepth != null && treadDepth.HasValue)
		{
			double depth = treadDepth.AsDouble();
			stairData.setFieldValue(10, depth);
		}

		Element stairType = BrxElementId.getElement(stairElement.GetTypeId());
		if (stairType != null)
		{
			Parameter function = stairType.get_Parameter(FunctionParameter);
			if (function != null && function.HasValue)
				BrxUtil.convertWallFunctionToString((WallFunction)function.AsInteger(), ref stairData.Function);
		}
	}

	/// <summary>
	/// The railing's attributes, as setStairAttributes sets a stair's: the function its type
	/// states. typeHeight (the type's height) is not needed for it.
	/// </summary>
	internal static void setRailingAttributes(Element railing, BrxRailingData railingData, double typeHeight)
	{
		// A railing with no type leaves Function unchanged.
		Element railingType = BrxElementId.getElement(railing.GetTypeId());
		if (railingType == null)
			return;
		Parameter function = railingType.get_Parameter(FunctionParameter);
		if (function != null && function.HasValue)
			BrxUtil.convertWallFunctionToString((WallFunction)function.AsInteger(), ref railingData.Function);
	}

	/// <summary>The longest line of the sketched stair's sketch (its references); null when it has none.</summary>
	private static Curve getLongestSketchCurve(ICollection<ElementId> references)
	{
		Curve longest = null;
		foreach (ElementId referenceId in references)
		{
			Curve curve = (BrxElementId.getElement(referenceId) as ModelCurve)?.GeometryCurve;
			// Elements that are not model curves are skipped. Ties keep the first curve found.
			if (curve != null && (longest == null || curve.Length > longest.Length))
				longest = curve;
		}
		return longest;
	}

	/// <summary>
	/// The length of a sketched stair: its longest sketch line (a run boundary), else the larger
	/// horizontal side of its bounding box.
	/// </summary>
	internal static double getSketchedStairLength(Element stairElement, ICollection<ElementId> references)
	{
		Curve longest = getLongestSketchCurve(references);
		if (longest != null)
			return longest.Length;
		// Without sketch lines, the larger XY side of the bounding box is used, so a 4 × 9 box
		// gives 9. No bounding box gives 0.
		BoundingBoxXYZ bounds = stairElement.get_BoundingBox(null);
		if (bounds == null)
			return 0d;
		return Math.Max(bounds.Max.X - bounds.Min.X, bounds.Max.Y - bounds.Min.Y);
	}

	/// <summary>
	/// The width of a sketched stair: the greatest distance between its longest sketch line and
	/// the sketch lines parallel to it (the other boundary); null when no line runs parallel.
	/// </summary>
	internal static double? getSketchedStairWidth(Element stairElement, ICollection<ElementId> references)
	{
		Curve longest = getLongestSketchCurve(references);
		if (longest == null)
			return null;
		List<ElementId> parallelIds = new List<ElementId>();
		// Keeps the references that the predicate judges parallel to the longest line.
		copyElementIdsIf(references, parallelIds, new BrxProcessUtils.ParallelCurvesPredicate(longest));
		Line axis = Line.CreateUnbound(longest.GetEndPoint(0), longest.GetEndPoint(1) - longest.GetEndPoint(0));
		double? width = null;
		foreach (ElementId parallelId in parallelIds)
		{
			Curve curve = (BrxElementId.getElement(parallelId) as ModelCurve).GeometryCurve;
			XYZ mid = curve.Evaluate(0.5, true);
			XYZ onAxis = axis.Project(mid).XYZPoint;
			// The distance is measured in XY only, from each parallel line's midpoint to the
			// infinite axis of the longest line. For example, an axis along X and a midpoint at
			// (5, 1.2) gives 1.2. Lines lying on the axis measure 0 and are dropped by the 1e-9
			// threshold.
			double distance = new XYZ(mid.X - onAxis.X, mid.Y - onAxis.Y, 0d).GetLength();
			if (distance > 1e-9 && (!width.HasValue || distance > width.Value))
				width = distance;
		}
		return width;
	}

	/// <summary>
	/// False for ids that resolve to no element or to an element without a category.
	/// </summary>
	internal static bool isStairsRun(ElementId refEid)
	{
		Element element = BrxElementId.getElement(refEid);
		return element != null && element.Category != null && element.Category.BuiltInCategory == StairsRunCategory;
	}

	/// <summary>
	/// Parameters that are missing or have no value are left out, so the map can hold fewer entries
	/// than paramCollection.
	/// </summary>
	internal static Dictionary<BuiltInParameter, ElementId> getMaterialParameterValues(Element stairElementType, BuiltInParameter[] paramCollection)
	{
		Dictionary<BuiltInParameter, ElementId> values = new Dictionary<BuiltInParameter, ElementId>();
		foreach (BuiltInParameter parameterId in paramCollection)
		{
			Parameter parameter = stairElementType.get_Parameter(parameterId);
			if (parameter != null && parameter.HasValue)
				values[parameterId] = parameter.AsElementId();
		}
		return values;
	}

	/// <summary>
	/// Queues one entry for each material parameter that is set to InvalidElementId, but only when
	/// some of the type's materials are set and some are not. For example, with three run
	/// parameters and one invalid, one entry is queued and the method returns true. With all three
	/// invalid, or none invalid, nothing is queued and it returns false.
	/// </summary>
	internal static bool addMissingMaterialPostProcessData(BrxStairData stairOutputData, Element elem, List<BrxStairSubcomponentPostProcessData> postProcessData, GeometryInstance geometryInst, BuiltInParameter[] materialParamNames)
	{
		Element elementType = BrxElementId.getElement(elem.GetTypeId());
		if (elementType == null)
			return false;

		Dictionary<BuiltInParameter, ElementId> materials = getMaterialParameterValues(elementType, materialParamNames);
		List<BuiltInParameter> missingMaterials = new List<BuiltInParameter>();
		foreach (KeyValuePair<BuiltInParameter, ElementId> material in materials)
		{
			if (material.Value == ElementId.InvalidElementId)
				missingMaterials.Add(material.Key);
		}

		if (missingMaterials.Count == 0 || missingMaterials.Count == materials.Count)
			return false;

		foreach (BuiltInParameter parameterId in missingMaterials)
		{
			BrxStairSubcomponentPostProcessData data = default(BrxStairSubcomponentPostProcessData);
			data.ParamToSet = parameterId;
			data.StairData = stairOutputData;
			data.Subcomponent = elem;
			if (geometryInst != null)
				data.GeometryWCS = geometryInst.GetInstanceGeometry();
			postProcessData.Add(data);
		}
		return true;
	}

	internal static bool addRunMaterialPostProcessData(BrxStairData stairOutputData, Element elem, List<BrxStairSubcomponentPostProcessData> postProcessData, GeometryInstance geometryInst)
	{
		return addMissingMaterialPostProcessData(stairOutputData, elem, postProcessData, geometryInst, RunMaterialParameters);
	}

	internal static bool addLandingMaterialPostProcessData(BrxStairData stairOutputData, Element elem, List<BrxStairSubcomponentPostProcessData> postProcessData, GeometryInstance geometryInst)
	{
		return addMissingMaterialPostProcessData(stairOutputData, elem, postProcessData, geometryInst, LandingMaterialParameters);
	}

	/// <summary>
	/// Queues a single entry when the type's support material parameter has a value equal to
	/// InvalidElementId. A missing type or parameter, or an assigned material, returns false.
	/// </summary>
	internal static bool addSupportMaterialPostProcessData(BrxStairData stairOutputData, Element elem, List<BrxStairSubcomponentPostProcessData> postProcessData, GeometryInstance geometryInst)
	{
		Element elementType = BrxElementId.getElement(elem.GetTypeId());
		if (elementType == null)
			return false;

		Parameter supportMaterial = elementType.get_Parameter(SupportMaterialParameter);
		if (supportMaterial == null || !supportMaterial.HasValue)
			return false;
		if (supportMaterial.AsElementId() != ElementId.InvalidElementId)
			return false;

		BrxStairSubcomponentPostProcessData data = default(BrxStairSubcomponentPostProcessData);
		data.GeometryWCS = geometryInst.GetInstanceGeometry();
		data.StairData = stairOutputData;
		data.Subcomponent = elem;
		data.ParamToSet = SupportMaterialParameter;
		postProcessData.Add(data);
		return true;
	}

	/// <summary>
	/// Builds stair data for a stair whose quantities come from its referenced sketch lines, and
	/// returns null when references or stair data are missing. MultistoryStairFlightCount must be
	/// set before computeStairFootprint, because the footprint area is multiplied by it.
	/// </summary>
	internal static BrxStairData createSketchedStairData(int index, BrxProcessUtils.BrxStairProcessData spd, BrxBuildingBookCalculationContextData calcContext, List<BrxStairSubcomponentPostProcessData> runsPostProcessData)
	{
		ICollection<ElementId> references = BrxUtil.getAllElementReferences(spd.StairElement);
		if (references == null)
			return null;

		BrxStairData stairData = BrxAlgorithmUtils.createStairData(index, spd.StairElement, calcContext.CurrentCalculationType);
		if (stairData == null)
			return null;

		Level topLevel = spd.MultistoryTopLevel;
		if (topLevel != null)
		{
			stairData.setFieldValue(12, topLevel.Id);
			// This is integer division, so 6 multistory instances over 2 single-stair instances
			// gives 3 flights. Uneven counts round down.
			stairData.MultistoryStairFlightCount = spd.GeometryInstancesMultistoryStair / spd.GeometryInstancesSingleStair;
		}

		computeStairFootprint(spd, stairData);
		double? runValue = getSketchedStairWidth(spd.StairElement, references);
		if (runValue.HasValue)
			stairData.setFieldValue(11, runValue.Value);

		double stairLength = getSketchedStairLength(spd.StairElement, references);
		stairData.setFieldValue(5, stairLength);
		setStairAttributes(spd.StairElement, stairData);
		computeStairSubcomponents(spd, stairData, calcContext, runsPostProcessData);
		stairData.setFieldValue(4, spd.Height);
		return stairData;
	}

	internal static BrxStairData createComponentStairData(int index, BrxProcessUtils.BrxStairProcessData spd, BrxBuildingBookCalculationContextData calcContext, List<BrxStairSubcomponentPostProcessData> runsPostProcessData)
	{
		// Builds stair data from the runs and landings of spd.Stair. It returns null when
		// computeStairRunsAndLandings rejects them.
		BrxStairData stairData = BrxAlgorithmUtils.createStairData(index, spd.Stair, calcContext.CurrentCalculationType);
		if (stairData == null)
			return null;

		Level topLevel = spd.MultistoryTopLevel;
		if (topLevel != null)
		{
			stairData.setFieldValue(12, topLevel.Id);
			stairData.MultistoryStairFlightCount = spd.GeometryInstancesMultistoryStair / spd.GeometryInstancesSingleStair;
		}

		ICollection<ElementId> landingIds = spd.Stair.GetStairsLandings();
		ICollection<ElementId> runIds = spd.Stair.GetStairsRuns();
		if (!computeStairRunsAndLandings(spd, runIds, landingIds, stairData))
			return null;

		setStairAttributes(spd.Stair, stairData);
		BrxQuantityDataArray subcomponents = null;
		stairData.getFieldValueExt(3, ref subcomponents);
		computeStairSubcomponents(spd, stairData, calcContext, runsPostProcessData);
		return stairData;
	}

	internal static void prepareRegularStairs(ICollection<BrxProcessUtils.BrxStairProcessData> regularStairs)
	{
		foreach (BrxProcessUtils.BrxStairProcessData stair in regularStairs)
		{
			// Height is the element's full Z extent, and its single profile elevation is the box
			// bottom. A stair without a bounding box keeps its earlier height and elevations.
			BoundingBoxXYZ bounds = stair.StairElement.get_BoundingBox(null);
			if (bounds != null)
			{
				stair.Height = Math.Abs(bounds.Max.Z - bounds.Min.Z);
				stair.ProfileElevations.Add(bounds.Min.Z);
			}
			stair.FootprintProfile = getUpwardFacesProfile(stair.StairElement);
			stair.BaseLevel = BrxElementId.getElement(stair.StairElement.get_Parameter(StairsBaseLevelParameter).AsElementId()) as Level;
		}
	}

	/// <summary>
	/// Prepares multistory stairs: each run instance of the stair geometry counts as one flight,
	/// its lowest box gives the height, every box bottom an elevation for the footprint; the
	/// list is then ordered by the lowest elevation.
	/// </summary>
	internal static void SortProcessMultistairs(List<BrxProcessUtils.BrxStairProcessData> multistairs)
	{
		foreach (BrxProcessUtils.BrxStairProcessData stair in multistairs)
		{
			List<BoundingBoxXYZ> runBoxes = new List<BoundingBoxXYZ>();
			// Counts the geometry instances and collects a bounding box for each one through the
			// callback. The count is stored only when it is positive.
			int instanceCount = forEachGeometryInstance(stair.StairElement, new BrxComputeAABBGeometryInstance(runBoxes, true));
			if (instanceCount > 0)
				stair.GeometryInstancesMultistoryStair = instanceCount;
			if (runBoxes.Count > 0)
			{
				// Folds the boxes with the min-Z selector, seeded with the first box, so the
				// height comes from the lowest box.
				BoundingBoxXYZ lowest = accumulateBoundingBoxes(runBoxes, new BrxGetBoundingBoxWithZAxisMin(), runBoxes[0]);
				stair.Height = Math.Abs(lowest.Max.Z - lowest.Min.Z);
				foreach (BoundingBoxXYZ box in runBoxes)
					stair.ProfileElevations.Add(box.Min.Z);
				stair.ProfileElevations.Sort();
			}
			stair.FootprintProfile = getUpwardFacesProfile(stair.StairElement);
			Parameter baseLevel = stair.StairElement.get_Parameter(StairsBaseLevelParameter);
			if (baseLevel != null)
				stair.BaseLevel = BrxElementId.getElement(baseLevel.AsElementId()) as Level;
		}
		// Orders stairs by their lowest profile elevation. Stairs with no elevations sort as if at
		// 0.
		multistairs.Sort((a, b) => (a.ProfileElevations.Count > 0 ? a.ProfileElevations[0] : 0d).CompareTo(b.ProfileElevations.Count > 0 ? b.ProfileElevations[0] : 0d));
	}

	/// <summary>
	/// The stair's subcomponents, as computeRampSubcomponents makes a ramp's: the elements it
	/// references and the stair itself become slab-like component quantities (counted once per
	/// flight); runs whose type leaves some materials unset are queued for post-processing.
	/// </summary>
	internal static void computeStairSubcomponents(BrxProcessUtils.BrxStairProcessData spd, BrxStairData stairData, BrxBuildingBookCalculationContextData calcContext, List<BrxStairSubcomponentPostProcessData> runsPostProcessData)
	{
		ICollection<ElementId> references = BrxUtil.getAllElementReferences(spd.StairElement);
		// The references are copied so that adding the stair's own id does not change the
		// collection returned by getAllElementReferences.
		List<ElementId> componentIds = references != null ? new List<ElementId>(references) : new List<ElementId>();
		componentIds.Add(spd.StairElement.Id);

		BrxQuantityDataArray subcomponents = null;
		stairData.getFieldValue(3, ref subcomponents);
		if (subcomponents != null)
		{
			BrxSimpleMaterialRetriever materialsRetriever = default(BrxSimpleMaterialRetriever);
			BrxStairSubcomponentData.createQuantitiesForSlabComponentData(componentIds, stairData, calcContext, subcomponents, materialsRetriever, stairData.MultistoryStairFlightCount);
		}

		// Only components in the stairs-run category are checked for unset run materials. The
		// post-processing entries are queued with no instance geometry.
		foreach (ElementId componentId in componentIds)
		{
			if (!isStairsRun(componentId))
				continue;
			Element run = BrxElementId.getElement(componentId);
			if (run != null)
				addRunMaterialPostProcessData(stairData, run, runsPostProcessData, null);
		}
	}

	/// <summary>
	/// Returns each run's stairs path together with the union of their profiles. A run's profile
	/// comes from its upward faces, or from its footprint boundary when that gives null. Any failed
	/// profile or union returns null, and so does a collection with no stairs runs.
	/// </summary>
	internal static Tuple<List<CurveLoop>, BrxGeProfile> getStairRunsPathAndProfile(ICollection<ElementId> stairComponents)
	{
		List<CurveLoop> paths = null;
		BrxGeProfile profile = null;
		foreach (ElementId componentId in stairComponents)
		{
			StairsRun run = BrxElementId.getElement(componentId) as StairsRun;
			if (run == null)
				continue;

			if (paths == null)
				paths = new List<CurveLoop>();
			paths.Add(run.GetStairsPath());

			BrxGeProfile runProfile = getUpwardFacesProfile(run);
			if (runProfile == null)
			{
				CurveLoop boundary = run.GetFootprintBoundary();
				using (CurveArray boundaryCurves = new CurveArray())
				{
					foreach (Curve curve in boundary)
						boundaryCurves.Append(curve);
					runProfile = BrxGeProfile.createFromCurves(boundaryCurves, true);
				}
				if (runProfile == null)
					return null;
			}

			if (profile == null)
				profile = runProfile;
			else
				profile = profile.unionWith(runProfile);
			if (profile == null)
				return null;
		}

		if (paths == null)
			return null;
		return new Tuple<List<CurveLoop>, BrxGeProfile>(paths, profile);
	}

	/// <summary>
	/// Same as for runs, but for StairsLanding elements. A stair with no landings returns null,
	/// which the caller treats as runs only.
	/// </summary>
	internal static Tuple<List<CurveLoop>, BrxGeProfile> getStairLandingsPathAndProfile(ICollection<ElementId> stairComponents)
	{
		List<CurveLoop> paths = null;
		BrxGeProfile profile = null;
		foreach (ElementId componentId in stairComponents)
		{
			StairsLanding landing = BrxElementId.getElement(componentId) as StairsLanding;
			if (landing == null)
				continue;

			if (paths == null)
				paths = new List<CurveLoop>();
			paths.Add(landing.GetStairsPath());

			BrxGeProfile landingProfile = getUpwardFacesProfile(landing);
			if (landingProfile == null)
			{
				CurveLoop boundary = landing.GetFootprintBoundary();
				using (CurveArray boundaryCurves = new CurveArray())
				{
					foreach (Curve curve in boundary)
						boundaryCurves.Append(curve);
					landingProfile = BrxGeProfile.createFromCurves(boundaryCurves, true);
				}
				if (landingProfile == null)
					return null;
			}

			if (profile == null)
				profile = landingProfile;
			else
				profile = profile.unionWith(landingProfile);
			if (profile == null)
				return null;
		}

		if (paths == null)
			return null;
		return new Tuple<List<CurveLoop>, BrxGeProfile>(paths, profile);
	}

	/// <summary>
	/// Counts only the top-level GeometryInstance objects in the element's geometry. An element
	/// with no geometry gives 0.
	/// </summary>
	internal static int countGeometryInstances(Element inputElement, NullGeometryInstanceCallback geomInstanceCallback)
	{
		Options options = BrxBodyManager.instance().getGeometryOptions();
		GeometryElement geometry = inputElement.get_Geometry(options);
		int count = 0;
		if (geometry != null)
		{
			foreach (GeometryObject geometryObject in geometry)
			{
				if (geometryObject is GeometryInstance)
					count = count + 1;
			}
		}
		return count;
	}

	internal static void copyElementIdsIf(IEnumerable<ElementId> inputCollection, ICollection<ElementId> outputCollection, BrxProcessUtils.ParallelCurvesPredicate predicate__)
	{
		foreach (ElementId elementId in inputCollection)
		{
			if (predicate__.op_FunctionCall(elementId))
				outputCollection.Add(elementId);
		}
	}

	/// <summary>
	/// Invokes the callback once per top-level geometry instance and returns how many there were.
	/// </summary>
	internal static int forEachGeometryInstance(Element inputElement, BrxComputeAABBGeometryInstance geomInstanceCallback)
	{
		Options options = BrxBodyManager.instance().getGeometryOptions();
		GeometryElement geometry = inputElement.get_Geometry(options);
		int count = 0;
		if (geometry != null)
		{
			foreach (GeometryObject geometryObject in geometry)
			{
				GeometryInstance instance = geometryObject as GeometryInstance;
				if (instance != null)
				{
					count = count + 1;
					geomInstanceCallback.op_FunctionCall(instance);
				}
			}
		}
		return count;
	}

	/// <summary>
	/// A left fold over the boxes. With an empty sequence, initialValue is returned as it is.
	/// </summary>
	internal static BoundingBoxXYZ accumulateBoundingBoxes(IEnumerable<BoundingBoxXYZ> inputCollection, BrxGetBoundingBoxWithZAxisMin func__, BoundingBoxXYZ initialValue)
	{
		BoundingBoxXYZ result = initialValue;
		foreach (BoundingBoxXYZ bounds in inputCollection)
			result = func__.op_FunctionCall(result, bounds);
		return result;
	}

	/// <summary>
	/// Same grouping as groupRampComponentsByTypeAndMaterial, but with the simple material
	/// retriever: type name to material to component ids, with material-less components under
	/// InvalidElementId.
	/// </summary>
	internal static Dictionary<string, Dictionary<ElementId, List<ElementId>>> groupComponentsByTypeAndMaterial(ICollection<ElementId> componentIds, BrxSimpleMaterialRetriever matRetriever)
	{
		Dictionary<string, Dictionary<ElementId, List<ElementId>>> groups = new Dictionary<string, Dictionary<ElementId, List<ElementId>>>();
		foreach (ElementId componentId in componentIds)
		{
			Element component = BrxElementId.getElement(componentId);
			string typeName = null;
			BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(component, ref typeName);
			ICollection<ElementId> materialIds = matRetriever.op_FunctionCall(component);

			Dictionary<ElementId, List<ElementId>> byMaterial = null;
			groups.TryGetValue(typeName, out byMaterial);
			if (byMaterial == null)
				byMaterial = new Dictionary<ElementId, List<ElementId>>();

			if (materialIds.Count == 0)
				materialIds.Add(ElementId.InvalidElementId);

			foreach (ElementId materialId in materialIds)
			{
				List<ElementId> members = null;
				byMaterial.TryGetValue(materialId, out members);
				if (members == null)
					members = new List<ElementId>();
				members.Add(componentId);
				byMaterial[materialId] = members;
			}
			groups[typeName] = byMaterial;
		}
		return groups;
	}

	/// <summary>
	/// Uses the profile of the truss curves when it has non-zero area and perimeter and a base
	/// curve exists. Height and length then come from a box along the base curve with a Z normal.
	/// Otherwise length and height are read from parameters and treated as a rectangle. For
	/// example, length 10 and height 2 give area 20 and perimeter 24. A missing parameter keeps the
	/// earlier field value.
	/// </summary>
	internal static void computeTrussGeometry(Truss trussElement, Curve baseCurve, BrxTrussGeometryUtils.trussGeometryData_t trussGeomData)
	{
		BrxGeProfile trussProfile = BrxGeometryUtils.MakeProfileFromCurves(trussElement.Curves);
		if (trussProfile != null && baseCurve != null && !BrxUtil.isZero(trussProfile.Area) && !BrxUtil.isZero(trussProfile.Perimeter))
		{
			trussGeomData.Area = trussProfile.Area;
			trussGeomData.Perimeter = trussProfile.Perimeter;
			XYZ normal = XYZ.BasisZ;
			using (BrxCurveVectorBox box = new BrxCurveVectorBox())
			{
				box.init(baseCurve, normal);
				box.add(trussElement.Curves);
				trussGeomData.Height = box.Height;
				trussGeomData.Length = box.Width;
			}
		}
		else
		{
			Parameter lengthParameter = trussElement.get_Parameter(TrussLengthParameter);
			if (lengthParameter != null && lengthParameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
				trussGeomData.Length = lengthParameter.AsDouble();

			Parameter heightParameter = trussElement.get_Parameter(TrussHeightParameter);
			if (heightParameter != null && heightParameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
				trussGeomData.Height = heightParameter.AsDouble();

			double length = trussGeomData.Length;
			double height = trussGeomData.Height;
			trussGeomData.Area = height * length;
			trussGeomData.Perimeter = (height + length) * 2d;
		}
	}

	internal static void getTrussOutsideContour(CurveArray trussCurves, ref CurveArrArray outsideCurve)
	{
		// The curves are copied into a new array so the truss curves are not altered.
		CurveArray curves = new CurveArray();
		foreach (Curve curve in trussCurves)
			curves.Append(curve);

		outsideCurve.Clear();
		Plane plane = null;
		BrxGeometryUtils.getPlaneFromCurves(curves, ref plane);
		if (plane == null)
			return;

		Transform toHorizontal = Transform.CreateRotationAtPoint(plane.Normal.CrossProduct(XYZ.BasisZ), plane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
		using (BrxPlane trussPlane = new BrxPlane(plane.Normal, plane.Origin))
		{
			// The translation is applied first, shifting the plane to pass through the origin, and
			// the rotation then turns its normal onto Z. The contour found there is mapped back
			// with the inverse transform. The output is left empty when there is no plane or no
			// contour.
			toHorizontal = toHorizontal * Transform.CreateTranslation(-trussPlane.project(XYZ.Zero));
			BrxGeProfile contour = null;
			BrxGeometryUtils.projectOnPlaneOuterContour(curves, toHorizontal, ref contour);
			if (contour == null)
				return;
			contour.getCurves(outsideCurve);
			BrxGeometryUtils.transformCurves(outsideCurve, toHorizontal.Inverse);
		}
	}

	/// <summary>
	/// Measures the opening body in a frame built from its boundary. The x direction comes from the
	/// first non-degenerate line, or the axes of the first ellipse or arc. For a line, y is the
	/// boundary plane's normal crossed with x. No usable curve or plane gives null.
	/// </summary>
	internal static BrxCurveVectorBox getFloorOpeningBox(Opening floorCeilOpening, BrxSolid openingBody)
	{
		if (floorCeilOpening == null || openingBody == null)
			return null;

		CurveArray boundary = null;
		BrxGeometryUtils.getOpeningBoundary(floorCeilOpening, ref boundary);
		if (boundary == null)
			return null;

		XYZ xDirection = null;
		XYZ yDirection = null;
		for (int index = 0; index < boundary.Size; index++)
		{
			Curve curve = boundary[index];
			Line line = curve as Line;
			if (line != null)
			{
				xDirection = line.GetEndPoint(1) - line.GetEndPoint(0);
				if (!xDirection.IsZeroLength())
					break;
				continue;
			}

			Ellipse ellipse = curve as Ellipse;
			if (ellipse != null)
			{
				xDirection = ellipse.XDirection;
				yDirection = ellipse.YDirection;
				break;
			}

			Arc arc = curve as Arc;
			if (arc != null)
			{
				xDirection = arc.XDirection;
				yDirection = arc.YDirection;
				break;
			}
		}

		if (xDirection == null)
			return null;

		xDirection = xDirection.Normalize();
		if (yDirection == null)
		{
			Plane plane = null;
			BrxGeometryUtils.getPlaneFromCurves(boundary, ref plane);
			if (plane == null)
				return null;
			yDirection = plane.Normal.CrossProduct(xDirection);
		}

		BrxCurveVectorBox box = new BrxCurveVectorBox();
		box.init(XYZ.Zero, xDirection, yDirection);
		box.add(openingBody);
		return box;
	}

	internal static BrxSolid getShaftOpeningBody(BrxCacheWDOWindowDoorOpeningData openingElemData, BrxSolid openingBody)
	{
		CurveArray boundary = null;
		XYZ extrusion = null;
		BrxUtil.getOpeningBoundaryCurves(openingElemData.Element, openingElemData.Host.getElement(), null, ref boundary, ref extrusion);
		if (boundary == null || extrusion == null || boundary.Size == 0)
			return null;

		double bottom = 0d;
		double top = 0d;
		BrxUtil.getShaftTopAndBotttomElevation(openingElemData.Element, ref top, ref bottom);
		double height = top - bottom;
		// Same shaft extrusion as in getOpeningBodies: bottom 10 and top 20 give a 30-unit prism
		// starting at 0.
		extrusion = new XYZ(0d, 0d, height * 3d);
		bottom = bottom - height;

		CurveArray profileCurves = new CurveArray();
		foreach (Curve curve in boundary)
		{
			if (curve.IsCyclic && !curve.IsBound)
			{
				Curve firstHalf = curve.Clone();
				Curve secondHalf = curve.Clone();
				double period = curve.Period;
				double half = period * 0.5;
				firstHalf.MakeBound(0d, half);
				secondHalf.MakeBound(half, period);
				profileCurves.Append(firstHalf);
				profileCurves.Append(secondHalf);
			}
			else
			{
				profileCurves.Append(curve);
			}
		}

		using (BrxSolid extrusionSolid = new BrxSolid())
		{
			List<Solid> solids = new List<Solid>();
			extrusionSolid.extrudeUnite(profileCurves, extrusion, bottom, solids);
			if (solids.Count == 0)
				return null;

			BrxSolid shaftBody = new BrxSolid();
			for (int index = 0; index < solids.Count; index++)
			{
				// The first solid seeds the body, and each later solid is united into it.
				if (!BrxSolid.isValid(shaftBody))
					shaftBody.setSolid(solids[index]);
				else
					shaftBody.boolOper2(new BrxSolid(solids[index]), BrxBoolOperType.kBoolOperUnite);
			}

			using (BrxArray pieces = new BrxArray())
			{
				shaftBody.splitInDistinctBodyArray(pieces);
				// When the union splits into separate pieces, only the pieces that interfere with
				// openingBody are kept. A single piece is kept as it is.
				if (pieces.size() > 1)
				{
					shaftBody.reset();
					for (int index = 0; index < pieces.size(); index++)
					{
						if (openingBody.bodyInterfere2((BrxSolid)pieces.getAt(index)) == BrxBodyInterferenceType.kBodiesInterfere)
							shaftBody.boolOper2((BrxSolid)pieces.getAt(index), BrxBoolOperType.kBoolOperUnite);
					}
				}

				if (BrxSolid.isValid(shaftBody))
					return shaftBody;
				return null;
			}
		}
	}

	/// <summary>
	/// Returns the subcomponent's existing quantity id when there is one. Otherwise it creates one
	/// on the subcomponent's level, falling back to the owning stair's or ramp's level. Null is
	/// returned when neither level is found.
	/// </summary>
	internal static BrxBbiQuantityIdData getSubcomponentQuantityId(Element owningElement, Element subcomponentElement)
	{
		BrxBbiQuantityIdData quantityId = null;
		BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(subcomponentElement.Id, ref quantityId);
		if (quantityId != null)
			return quantityId;

		Level level = null;
		BrxUtil.getElementLevel(subcomponentElement, ref level);
		if (level == null)
		{
			level = BrxUtil.getLevelStairOrRampElement(owningElement);
			if (level == null)
				return null;
		}

		BrxBbiQuantityIdManager.instance().createQuantityId(subcomponentElement, level, ref quantityId);
		return quantityId;
	}

	/// <summary>
	/// Sorts the stair subcomponents with BrxStairSubcomponentComparator and puts them back in that
	/// order. Each gets a 1-based ComponentIndex, so three items become 1, 2 and 3. Entries that
	/// are not BrxStairSubcomponentData become null in the list before sorting.
	/// </summary>
	internal static void sortStairSubcomponents(BrxQuantityDataArray quantityDataArray)
	{
		quantityDataArray.IsSorted = false;
		List<BrxStairSubcomponentData> subcomponents = new List<BrxStairSubcomponentData>();
		for (int index = 0; index < quantityDataArray.size(); index++)
			subcomponents.Add(quantityDataArray.getAt(index) as BrxStairSubcomponentData);

		subcomponents.Sort(new BrxStairSubcomponentComparator());
		quantityDataArray.removeAll();
		for (int index = 0; index < subcomponents.Count; index++)
		{
			BrxStairSubcomponentData subcomponent = subcomponents[index];
			subcomponent.ComponentIndex = index + 1;
			quantityDataArray.add(subcomponent);
		}
	}
}
