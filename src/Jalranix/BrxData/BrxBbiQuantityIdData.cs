/*
 * Holds one quantity-id tag record: the model element it labels, the tag and leader points, the
 * family types and plan view used to place it, the material tags stacked beside it, and a
 * lifecycle state. setTagParameters places the tag. When it has no leader point it calls
 * getTagLocation, which derives one from the owner's location point, location curve or bounding
 * box. createNewMaterialTag then offsets each further material tag from the tag point.
 * setParameters and getParameters write and read all fields as one '|'-separated text on a shared
 * parameter, and flushData uses the state to decide whether to create anchor and tag instances
 * before writing. The manager singleton receives each derived location through resolveTagLocation
 * and deletes the elements of records that fail IsValid.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
	// MODEL DATA ITEM

	[Guid("134bf805-a66f-4b3b-9540-bb8fc8ef5e40")]
	public class BrxBbiQuantityIdData : BrxParametersData
	{
		/// <summary>
		/// Element the record's parameters are stored on; getParameters and setParameters point it
		/// at the context element, and flushData points it at the new anchor instance for a new
		/// tag.
		/// </summary>
		private readonly BrxElementId mElementId = new BrxElementId();
		/// <summary>
		/// Quantity id; a value of 0 or less makes IsValid false, and its decimal digit count sets
		/// the horizontal material tag offset.
		/// </summary>
		private int mId;
		/// <summary>
		/// Shared by every instance; createNewMaterialTag rotates each material tag by this angle
		/// about the vertical through its point when the plan view's north parameter is non-zero.
		/// </summary>
		public static double angleBetweenProjectNorthAndTrueNorth = 0.0;
		/// <summary>
		/// Model element the tag labels; its location drives getTagLocation, and IsValid requires
		/// it to resolve to an element.
		/// </summary>
		private readonly BrxElementId mOwningElementId = new BrxElementId();
		private XYZ mTagPosition;
		private XYZ mLeaderPosition;
		private readonly BrxElementId mTagElement = new BrxElementId();
		private readonly BrxElementId mTagType = new BrxElementId();
		private readonly BrxElementId mFinishSurfaceSymbolType = new BrxElementId();
		private readonly BrxElementId mFinishMaterialSymbolType = new BrxElementId();
		private readonly BrxElementId mPlanView = new BrxElementId();
		/// <summary>
		/// Lifecycle read by flushData: kNew creates instances, kExisting rewrites parameters, kOld
		/// and kUndefined do nothing, kDelete fails IsValid.
		/// </summary>
		private BrxIdTagState mState;
		/// <summary>
		/// BrxBbiFinishMaterialData entries for placed material tags; the count before an add
		/// decides how far the next tag is stacked.
		/// </summary>
		private BrxArray mMaterialTags = new BrxArray();
		private bool mbIsImported = false;
		/// <summary>
		/// When set, replaces the X and Y of every location getTagLocation derives, and gives the
		/// height used to find a level for shaft openings.
		/// </summary>
		private XYZ mBodyCentroid = null;
		
		/// <summary>
		/// Context 6 orders by owning element id, against another record's owner or directly
		/// against obj; context 9 orders by the leader point projected to X and Y, against another
		/// record or a UV; any other context falls back to id order.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			if (context == 6)
			{
				BrxBbiQuantityIdData dataItem = obj as BrxBbiQuantityIdData;
				if (dataItem != null)
				{
					return this.mOwningElementId.CompareTo(dataItem.mOwningElementId);
				}
				else
				{
					return this.mOwningElementId.CompareTo(obj);
				}
			}

			if (context == 9)
			{
				UV meUV;
				UV itemUV = null;

				// A null argument sorts before this record, while a record without a leader point
				// sorts before any argument.
				if (obj == null)
					return 1;

				if (this.mLeaderPosition == null)
					return -1;

				meUV = new UV(this.mLeaderPosition.X, this.mLeaderPosition.Y);

				if (meUV == null)
					return -1;

				// Exact type match only, so an instance of a derived type, like any other type,
				// leaves itemUV null and yields 1.
				if (obj.GetType() == typeof(BrxBbiQuantityIdData))
				{
					var item = (obj as BrxBbiQuantityIdData);
					if (item == null)
						return 1;

					if (item.mLeaderPosition == null)
						return 1;

					itemUV = new UV(item.mLeaderPosition.X, item.mLeaderPosition.Y);
				}
				else if (obj.GetType() == typeof(UV))
				{
					itemUV = obj as UV;
				}

				if (itemUV == null)
					return 1;

				return (int)BrxUtil.compare(meUV, itemUV);
			}
			else
			{
				return this.CompareTo(obj);
			}
		}

		/// <summary>
		/// Orders by mId against another record or a boxed int, so a record with id 12 compared
		/// with 7 returns a positive value; null and every other type yield 1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj == null)
				return 1;

			var item = obj as BrxBbiQuantityIdData;
			if (item != null)
			{
				return this.mId.CompareTo(item.mId);
			}
			else if (obj.GetType() == typeof(int))
			{
				return this.mId.CompareTo((int)obj);
			}

			return 1;
		}

		/// <summary>
		/// Context 6 returns the BrxElementId of the element the data is stored on; any other
		/// context returns the quantity id boxed.
		/// </summary>
		public override object getDataId(int context)
		{
			if (context == 6)
			{
				return this.mElementId;
			}

			return this.mId;
		}

		public override object createNew(BrxEnums.NewDataType newDataType)
		{
			return new BrxBbiQuantityIdData();
		}

		/// <summary>
		/// Copies only the id, storage element, body centroid and material tags; positions, types,
		/// view, owner and state stay as they were. The centroid reference is assigned, so both
		/// records hold the same XYZ object.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			if (obj is BrxBbiQuantityIdData from)
			{
				this.mId = from.mId;
				this.mElementId.setElement(from.mElementId);
				this.mBodyCentroid = from.mBodyCentroid;
				this.mMaterialTags.copyFrom(from.mMaterialTags, context);
			}
		}

		/// <summary>
		/// Clears id, owner and tag element and empties the material tag list, leaving
		/// mMaterialTags null until getParameters creates a new one; types, points and state are
		/// left unchanged.
		/// </summary>
		public void reset()
		{
			this.mId = 0;
			this.mOwningElementId.reset();
			this.mTagElement.reset();
			this.mMaterialTags.removeAll();
			this.mMaterialTags = null;
		}

		/// <summary>
		/// A null leader point is derived with getTagLocation, which also gives the direction used
		/// when tagPosition is null: the tag then sits a fixed distance along that direction from
		/// the leader, shifted by a small fixed +Y offset. Types and view are recorded only when
		/// BrxUtil.isValidElement accepts them, so an invalid argument keeps the earlier value.
		/// </summary>
		public void setTagParameters(XYZ tagPosition, XYZ leaderPosition, FamilySymbol tagType,
			FamilySymbol finishSurfaceSymbolType, View planView)
		{
			XYZ direction = null;
			if (leaderPosition == null)
				getTagLocation(ref leaderPosition, ref direction);

			this.mLeaderPosition = leaderPosition;

			if (tagPosition != null)
			{
				this.mTagPosition = tagPosition;
			}
			else
			{
				this.mTagPosition = this.mLeaderPosition + (direction * 1.3123359580052494);
				XYZ tagOffset = new XYZ(0.0, 0.0492125984, 0.0);
				this.mTagPosition = this.mTagPosition.Add(tagOffset);
			}

			if (BrxUtil.isValidElement(tagType))
				this.mTagType.setElement(tagType);

			if (BrxUtil.isValidElement(finishSurfaceSymbolType))
                this.mFinishSurfaceSymbolType.setElement(finishSurfaceSymbolType);

            if (BrxUtil.isValidElement(planView))
                this.mPlanView.setElement(planView);
        }

		/// <summary>
		/// Deletes the model elements of every tag in the list through
		/// BrxBbiFinishMaterialData.deleteElements, then empties the list whatever status that
		/// returns.
		/// </summary>
		public ResultStatus deleteMaterialTags()
		{
			ResultStatus status = BrxBbiFinishMaterialData.deleteElements(this.mMaterialTags);
			this.mMaterialTags.removeAll();
			return status;
		}

		/// <summary>
		/// Bound curves are sampled at normalized parameter 0.5, their midpoint; unbound ones at
		/// raw parameter 0. The derivatives' BasisX is the tangent there, and the returned
		/// direction is its normalized perpendicular from BrxUtil.perpendicular. On a null curve
		/// both ref arguments are left untouched.
		/// </summary>
		private ResultStatus getTagLocation(Curve curve, ref XYZ location, ref XYZ direction)
		{
			if (curve == null)
				return ResultStatus.kError;

			Transform transform;

			if (curve.IsBound)
			{
				location = curve.Evaluate(0.5, true);
				transform = curve.ComputeDerivatives(0.5, true);
			}
			else
			{
				location = curve.Evaluate(0.0, false);
				transform = curve.ComputeDerivatives(0.0, false);
			}

			if (transform == null)
				return ResultStatus.kError;

			direction = BrxUtil.perpendicular(transform.BasisX).Normalize();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Tries three sources in turn and returns on the first that yields a point: the owner's
		/// LocationPoint (not for Panel), its LocationCurve when a level is found, and finally its
		/// bounding box in a temporary 3D view. Each success passes the point by ref, with the
		/// perpendicular of the direction, to the manager's resolveTagLocation. kError comes back
		/// when no temporary 3D view is available, kInvalidInput when there is no owner or no
		/// bounding box.
		/// </summary>
		public ResultStatus getTagLocation(ref XYZ location, ref XYZ direction)
		{
			View checkView = null;
			Level levelForElement = null;
			Level ownLevel = null;
			View temp3DView = null;

			Element owningElement = this.mOwningElementId.getElement();
			XYZ overrideLocation = null;
			XYZ overrideDirection = null;

			if (this.mBodyCentroid != null)
				overrideLocation = this.mBodyCentroid;

			if (owningElement != null)
			{
				// Default direction for owners that supply none.
				direction = XYZ.BasisX;

				// Exact type test: a Panel skips the point branch but can still use its
				// LocationCurve or bounding box.
				if (owningElement.GetType() != typeof(Panel))
				{
					LocationPoint locPoint = owningElement.Location as LocationPoint;
					if (locPoint != null)
					{
						location = locPoint.Point;

                        FamilyInstance owningFI = owningElement as FamilyInstance;
                        if (owningFI != null && owningFI.Symbol != null && owningFI.Symbol.Family != null)
                        {
                            bool isInPlace = owningFI.Symbol.Family.IsInPlace;
                            // In-place families use their bounding box center in X and Y at the
                            // box's bottom Z instead of the insertion point.
                            if (isInPlace)
                            {
								checkView = null;
								BrxViewsManager.instance().getTemporary3DView(ref checkView);

								if (checkView == null)
									return ResultStatus.kError;

								BoundingBoxXYZ itemBBox3D = owningFI.get_BoundingBox(checkView);
								XYZ itemCenter = null;
								if (itemBBox3D != null)
								{
									itemCenter = (itemBBox3D.Min + itemBBox3D.Max) / 2.0;
									location = new XYZ(itemCenter.X, itemCenter.Y, itemBBox3D.Min.Z);
								}
							}
                        }

						// Exact type test again, so this step applies only to instances whose
						// runtime type is FamilyInstance itself.
						if (owningElement.GetType() == typeof(FamilyInstance))
						{
							FamilyInstance familyInstance = owningElement as FamilyInstance;
							levelForElement = null;

							if (familyInstance.FacingOrientation != null)
								direction = familyInstance.FacingOrientation;

							// Tag needs to be located on owning element level.
							BrxUtil.getLevel(familyInstance, ref levelForElement);
							if (levelForElement != null)
							{							
								if ((int)BrxUtilDb.compare(levelForElement.ProjectElevation, location.Z) != -1)
								{
									// Add tag on owning element level.
									location = new XYZ(location.X, location.Y, levelForElement.ProjectElevation);
								}
							}
						}

						// The body centroid replaces X and Y only; the Z derived above is kept.
						if (overrideLocation != null)
						{
							location = new XYZ(overrideLocation.X, overrideLocation.Y, location.Z);

							if (overrideDirection != null)
								direction = overrideDirection;
						}

						BrxBbiQuantityIdManager.instance().resolveTagLocation(ref location, BrxUtil.perpendicular(direction), this);

						return ResultStatus.kOk;
					}
				}

				// Reached for owners without a location point and for Panels; the curve midpoint
				// gives X and Y and the direction.
				LocationCurve locCurve = owningElement.Location as LocationCurve;
				if (locCurve != null)
				{
					this.getTagLocation(locCurve.Curve, ref location, ref direction);

					XYZ offset = new XYZ(0.0, 0.0, location.Z);
					location = location.Add(offset);
                    ownLevel = null;
                    BrxUtil.getElementLevel(owningElement, ref ownLevel);
                    // Without a level the curve result is not returned, and the bounding box
                    // branch below decides the point.
                    if (ownLevel != null)
					{
						// Z ends at the owner's level elevation: with Z 5.0 and elevation 3.0 the
						// offset is -2.0, giving 3.0.
						XYZ lOffset = new XYZ(0.0, 0.0, ownLevel.ProjectElevation - location.Z);
						XYZ gOffset = location.Add(lOffset);
						location = gOffset;

						if (overrideLocation != null)
						{
							location = new XYZ(overrideLocation.X, overrideLocation.Y, gOffset.Z);

							if (overrideDirection != null)
								direction = overrideDirection;
						}

						BrxBbiQuantityIdManager.instance().resolveTagLocation(ref location, BrxUtil.perpendicular(direction), this);

						return ResultStatus.kOk;
					}
				}

				temp3DView = null;
				BrxViewsManager.instance().getTemporary3DView(ref temp3DView);

				if (temp3DView == null)
					return ResultStatus.kError;

				// Bounding box center in X and Y at the box's bottom Z.
				BoundingBoxXYZ bbox3D = owningElement.get_BoundingBox(temp3DView);
				if (bbox3D != null)
				{
					XYZ center = (bbox3D.Min + bbox3D.Max) / 2.0;
					location = new XYZ(center.X, center.Y, bbox3D.Min.Z);

					// For an opening whose host has a location curve, only the direction is taken
					// from the host curve; the point computed there goes into a local and the
					// bounding box location stays.
					if (owningElement.GetType() == typeof(Opening))
					{
						var opening = owningElement as Opening;

						if (opening != null && opening.Host != null)
						{
							var openingLocation = opening.Host.Location as LocationCurve;
							if (openingLocation != null)
							{
								XYZ openingLocPoint = new XYZ();

								this.getTagLocation(openingLocation.Curve, ref openingLocPoint, ref direction);
							}
						}
					}

					if (overrideLocation != null)
					{
						location = new XYZ(overrideLocation.X, overrideLocation.Y, location.Z);

						if (overrideDirection != null)
							direction = overrideDirection;
					}

					BrxBbiQuantityIdManager.instance().resolveTagLocation(ref location, BrxUtil.perpendicular(direction), this);

					return ResultStatus.kOk;
				}
			}

			return ResultStatus.kInvalidInput;
		}

		/// <summary>
		/// Places one material tag instance of finishMaterialSymbolType near mTagPosition and
		/// appends materialTagData, created when null, to mMaterialTags. Returns null when the type
		/// or plan view is missing or the instance cannot be created.
		/// </summary>
		public Element createNewMaterialTag(ref BrxBbiFinishMaterialData materialTagData, FamilySymbol finishMaterialSymbolType,
			[MarshalAs(UnmanagedType.U1)] bool bIsSubareaTag)
		{
			if (finishMaterialSymbolType == null)
				return null;

			using (var singleMaterialTag = new FaceArray())
			{
				FamilyInstance fi = null;
				XYZ multiTagOffset = null;
				Level hostLevel = null;

				View placeInView = this.mPlanView.getElementView();

				if (placeInView == null)
					return null;

				bool isUpDown = false;
				// Captured before the add at the end, so the first tag gets no stacking offset and
				// a tag placed after k others gets k steps.
				int existingTagCount = this.mMaterialTags.size();

				if (materialTagData == null)
					materialTagData = new BrxBbiFinishMaterialData();

				this.mFinishMaterialSymbolType.setElement(finishMaterialSymbolType);

				// A non-zero PLAN_VIEW_NORTH value flips the vertical shift sign and the stacking
				// direction and triggers the rotation after placement.
				Parameter upparam = placeInView.get_Parameter(BuiltInParameter.PLAN_VIEW_NORTH);
				if (upparam != null)
				{
					isUpDown = upparam.AsInteger() == 0 ? false : true;
				}

				// Default main step of 0.375 m, converted to feet, for horizontal leaders;
				// vertical leaders use 0.22405 m instead.
				double yOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.375);
				XYZ startPos = this.mTagPosition;

				XYZ finalPos = startPos;

				// The leader-to-tag direction chooses the layout: mostly along X counts as a
				// horizontal leader, otherwise vertical.
				XYZ unitDir = (startPos - this.mLeaderPosition).Normalize();
				if (Math.Abs(unitDir.X) > Math.Abs(unitDir.Y))
				{
					// Horizontal leader line
					int tagID = this.mId;
					// The digit count of the id sets a sideways offset, e.g. id 1234 has 4 digits
					// giving 0.2 m, plus 0.1 m for a subarea tag, 0.3 m in all, negated when the
					// leader points toward -X; counts outside 3 to 7 give no digit offset.
					var idStr = tagID.ToString();
					int tagCount = idStr.Length;
					double xOffset = 0.0;
					if (tagCount == 3)
					{
						xOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.075);
					}
					else if (tagCount == 4)
					{
						xOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.2);
					}
					else if (tagCount == 5)
					{
						xOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.275);
					}
					else if (tagCount == 6)
					{
						xOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.35);
					}
					else if (tagCount == 7)
					{
						xOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.425);
					}

					if (bIsSubareaTag == true)
					{
						xOffset += BrxContext.currentContext().units().convertMeterToFeetLength(0.1);
					}

					if (unitDir.X < 0.0)
					{
						xOffset = xOffset * -1.0;
					}

					// The small vertical shift is +0.075 m when the north parameter is zero and
					// -0.075 m otherwise, both converted to feet.
					int upDownOffset = -1;
					if (isUpDown == false)
						upDownOffset = -upDownOffset;

					XYZ downOffset = new XYZ(xOffset, BrxContext.currentContext().units().convertMeterToFeetLength(0.075) * upDownOffset, 0.0);

					finalPos = finalPos.Add(downOffset);

					// Only the dominant axis is kept so the main step below runs straight along X
					// or Y.
					unitDir = new XYZ(unitDir.X, 0.0, 0.0);
				}
				else
				{
					unitDir = new XYZ(0.0, unitDir.Y, 0.0);
					yOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.22405);
				}

				// The step scales with the view scale relative to 100: a 1:50 view (scale 50)
				// halves it, so the 0.375 m horizontal step becomes 0.1875 m; dividing by 100.0
				// avoids integer division.
				var scale = placeInView.get_Parameter(BuiltInParameter.VIEW_SCALE).AsInteger();
				var scaleF = scale / 100.0;
				yOffset = scaleF * yOffset;

				unitDir = unitDir.Normalize();

				finalPos = finalPos + (unitDir * yOffset);

				// Each existing tag adds a further 0.1481 m, not scaled by the view: +Y when the
				// main step points along +Y, -Y otherwise, including every horizontal leader, and
				// reversed when the north parameter is non-zero. With two existing tags the new
				// one sits 0.2962 m further.
				if (existingTagCount > 0)
				{
					yOffset = BrxContext.currentContext().units().convertMeterToFeetLength(0.1481);
					if(unitDir.AngleTo(XYZ.BasisY) < 0.001)
					{
						unitDir = XYZ.BasisY;
					}
					else
					{
						unitDir = -XYZ.BasisY;
					}
					if (isUpDown)
						unitDir = -unitDir;

					finalPos = finalPos + (unitDir * yOffset * existingTagCount);
				}

				// Tags go on the view's level; only a view without one falls back to a level found
				// from the owner, and then the Z is moved to that level's elevation.
				hostLevel = placeInView.GenLevel;

				if (hostLevel == null)
				{
					hostLevel = placeInView.GenLevel;

					if (hostLevel == null)
					{
						Element owningElement = this.mOwningElementId.getElement();
						if (owningElement != null)
						{
							// Shaft openings take the highest level at or below the body centroid
							// height, or at height 0 when no centroid is set.
							if (BrxUtil.isShaftOpening(owningElement))
							{
								double height;

								var checkBodyCentroid = this.mBodyCentroid;
								if (checkBodyCentroid != null)
								{
									height = checkBodyCentroid.Z;
								}
								else
								{
									height = 0.0;
								}

								hostLevel = BrxUtil.getHighestLevelBelowOrAtHeight(height);
							}
							else
								BrxUtil.getLevel(owningElement, ref hostLevel);

							if (hostLevel != null)
							{
								finalPos = new XYZ(finalPos.X, finalPos.Y, hostLevel.ProjectElevation);
							}
						}
					}
				}
			
				BrxUtil.createFamilyInstance(finalPos, finishMaterialSymbolType, hostLevel, Autodesk.Revit.DB.Structure.StructuralType.NonStructural, ref fi);

				if (fi == null)
					return null;

				// Rotates the placed instance about a vertical axis through its point by the
				// shared north angle.
				if (isUpDown)
				{
					Line tagRotAxis = Line.CreateBound(finalPos,
						finalPos + XYZ.BasisZ);
					ElementTransformUtils.RotateElement(
						BrxContext.currentContext().document(),
						fi.Id,
						tagRotAxis,
						BrxBbiQuantityIdData.angleBetweenProjectNorthAndTrueNorth);
				}

				// Records the new instance in the caller's data before the data joins the list.
				materialTagData.ElementId.setElement(fi);
				this.mMaterialTags.add(materialTagData);

				return fi;
			}
		}

		/// <summary>
		/// Reads the tag data from the element in context: the fields from the extended-data shared
		/// parameter (written by setParameters), the id from the quantity id parameter. Data read
		/// back is in state kOld until a calculation marks it as existing. Returns kNotFound when the
		/// quantity id parameter is missing on the element (older tags).
		/// </summary>
		public override ResultStatus getParameters(BrxPersistencyContext context)
		{
			if (context == null || context.Element == null)
				return ResultStatus.kInvalidInput;

			Element element = context.Element;
			this.Element = element;
			this.mElementId.setElement(element);

			BrxParameterDefinitionShared extended = null;
			BrxParameterDefinitionShared idDefinition = null;
			BrxBbiQuantityIdManager.instance().getSharedParameterDefinitionBBIQuantityIdExtended(ref extended);
			if (extended == null)
				return ResultStatus.kSharedParameterDefinitionNotFound;

			string text = null;
			ResultStatus result = extended.getParameter(element, ref text);
			if (result != ResultStatus.kOk)
				return result;

			// Fields in setParameters' order, separated by '|'.
			string[] fields = text.Split('|');
			// Fewer than 12 fields rejects the text; extra fields are ignored.
			if (fields.Length < 12)
				return ResultStatus.kInvalidData;

			// An unparsable id leaves mId at 0, which fails IsValid.
			int.TryParse(fields[0], out this.mId);
			setElementFromText(this.mOwningElementId, fields[1]);
			this.mTagPosition = pointFromText(fields[2]);
			this.mLeaderPosition = pointFromText(fields[3]);
			setElementFromText(this.mTagType, fields[4]);
			setElementFromText(this.mFinishSurfaceSymbolType, fields[5]);
			setElementFromText(this.mFinishMaterialSymbolType, fields[6]);
			setElementFromText(this.mPlanView, fields[7]);
			this.mbIsImported = fields[8] == "1";
			this.mBodyCentroid = pointFromText(fields[9]);
			if (this.mMaterialTags == null)
				this.mMaterialTags = new BrxArray();
			this.mMaterialTags.removeAll();
			// Each material tag is 'ownerType:elementId:owningUniqueId:index', e.g. '1:305:12:0',
			// and entries are comma-separated; entries with fewer than four parts are skipped.
			foreach (string tag in fields[10].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = tag.Split(':');
				if (parts.Length < 4)
					continue;
				BrxBbiFinishMaterialData materialData = new BrxBbiFinishMaterialData();
				materialData.OwnerType = (BrxBbiFinishMaterialData.EOwnerType)int.Parse(parts[0]);
				setElementFromText(materialData.ElementId, parts[1]);
				materialData.OwningUniqueId = int.Parse(parts[2]);
				materialData.Index = int.Parse(parts[3]);
				this.mMaterialTags.add(materialData);
			}
			setElementFromText(this.mTagElement, fields[11]);
			this.mState = BrxIdTagState.kOld;

			// The id parameter is only checked for presence; its value is not read, and the fields
			// above stay loaded even when kNotFound comes back.
			BrxBbiQuantityIdManager.instance().getSharedParameterDefinitionBBIQuantityId(ref idDefinition);
			string idText = null;
			if (idDefinition == null || idDefinition.getParameter(element, ref idText) != ResultStatus.kOk)
				return ResultStatus.kNotFound;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Writes the tag data onto the element in context: all fields as one text into the
		/// extended-data shared parameter, the id into the quantity id parameter.
		/// </summary>
		public override ResultStatus setParameters(BrxPersistencyContext context)
		{
			if (context == null || context.Element == null)
				return ResultStatus.kInvalidInput;

			Element element = context.Element;
			this.Element = element;
			this.mElementId.setElement(element);

			BrxParameterDefinitionShared extended = null;
			BrxParameterDefinitionShared idDefinition = null;
			BrxBbiQuantityIdManager.instance().getSharedParameterDefinitionBBIQuantityIdExtended(ref extended);
			if (extended == null)
				return ResultStatus.kSharedParameterDefinitionNotFound;

			var tags = new System.Text.StringBuilder();
			// A null list writes an empty tag field; entries that are not BrxBbiFinishMaterialData
			// are left out.
			for (int i = 0; this.mMaterialTags != null && i < this.mMaterialTags.size(); i++)
			{
				BrxBbiFinishMaterialData materialData = this.mMaterialTags.getAt(i) as BrxBbiFinishMaterialData;
				if (materialData == null)
					continue;
				if (tags.Length > 0)
					tags.Append(',');
				tags.Append((int)materialData.OwnerType).Append(':').Append(elementText(materialData.ElementId)).Append(':')
					.Append(materialData.OwningUniqueId).Append(':').Append(materialData.Index);
			}
			// Field order must match the indexes read in getParameters; points use round-trip
			// invariant text so they read back to the same doubles whatever the current culture.
			string text = string.Join("|", new[] {
				this.mId.ToString(), elementText(this.mOwningElementId), pointText(this.mTagPosition), pointText(this.mLeaderPosition),
				elementText(this.mTagType), elementText(this.mFinishSurfaceSymbolType), elementText(this.mFinishMaterialSymbolType),
				elementText(this.mPlanView), this.mbIsImported ? "1" : "0", pointText(this.mBodyCentroid), tags.ToString(), elementText(this.mTagElement) });

			ResultStatus result = extended.setParameter(element, text);
			if (result != ResultStatus.kOk)
				return result;

			// The id parameter is written only when its definition exists; otherwise the extended
			// write's kOk is returned.
			BrxBbiQuantityIdManager.instance().getSharedParameterDefinitionBBIQuantityId(ref idDefinition);
			if (idDefinition != null)
				result = idDefinition.setParameter(element, this.mId);
			return result;
		}

		/// <summary>
		/// Writes the cached state to the model: a new tag gets its anchor and tag instances and
		/// its parameters, an existing one has its parameters written back; data read from the
		/// model and not touched since (kOld) has nothing pending.
		/// Invalid data (no id or owner, or marked kDelete) has its elements deleted and returns
		/// kRemoved, so the manager drops it.
		/// </summary>
		public ResultStatus flushData()
		{
			Element element = this.mElementId.getElement();
			// A tag recorded as existing whose element is gone is created again.
			if (element == null && this.mState == BrxIdTagState.kExisting)
				this.mState = BrxIdTagState.kNew;

			// Validity is checked before state, so invalid records are deleted even in state kOld
			// or kUndefined.
			if (!this.IsValid)
			{
				BrxBbiQuantityIdManager.instance().deleteQidElements(this, true);
				return ResultStatus.kRemoved;
			}
			if (this.mState == BrxIdTagState.kUndefined || this.mState == BrxIdTagState.kOld)
				return ResultStatus.kOk;

			using (BrxPersistencyContext context = new BrxPersistencyContext(PersistencyType.kElementParameters))
			{
				// A new tag needs the plan view, both types and both points; the anchor goes at
				// the leader point and the tag at the tag point, both on the plan view's level.
				if (this.mState == BrxIdTagState.kNew)
				{
					View planView = this.mPlanView.getElementView();
					FamilySymbol anchorType = this.mFinishSurfaceSymbolType.getElementFamilySymbol();
					FamilySymbol tagType = this.mTagType.getElementFamilySymbol();
					if (planView == null || anchorType == null || tagType == null || this.mTagPosition == null || this.mLeaderPosition == null)
						return ResultStatus.kInvalidInput;

					FamilyInstance anchor = null;
					FamilyInstance tag = null;
					BrxUtil.createFamilyInstance(this.mLeaderPosition, anchorType, planView.GenLevel, StructuralType.NonStructural, ref anchor);
					if (anchor == null)
						return ResultStatus.kError;
					BrxUtil.createFamilyInstance(this.mTagPosition, tagType, planView.GenLevel, StructuralType.NonStructural, ref tag);
					if (tag == null)
						return ResultStatus.kError;
					this.mTagElement.setElement(tag);

					// The tag shows the id, so it gets the quantity id parameter as well.
					BrxParameterDefinitionShared idDefinition = null;
					BrxBbiQuantityIdManager.instance().getSharedParameterDefinitionBBIQuantityId(ref idDefinition);
					if (idDefinition != null)
						idDefinition.setParameter(tag, this.mId);

					// The record's parameters are then written onto the anchor, which
					// setParameters makes the new storage element.
					element = anchor;
					this.mState = BrxIdTagState.kExisting;
				}
				// For kExisting the stored element is used as is.
				context.Element = element;
				return this.setParameters(context);
			}
		}

		/// <summary>
		/// Empty text for a null or empty id, otherwise the integer element id.
		/// </summary>
		private static string elementText(BrxElementId id)
		{
			return (id == null || id.isNull()) ? "" : id.ElementId.IntegerValue.ToString();
		}

		/// <summary>
		/// Empty or non-numeric text resets the id, so a field written by elementText for an empty
		/// id reads back empty.
		/// </summary>
		private static void setElementFromText(BrxElementId id, string text)
		{
			int value;
			if (int.TryParse(text, out value))
				id.setElement(new ElementId(value));
			else
				id.reset();
		}

		/// <summary>
		/// Null gives empty text; otherwise 'x,y,z' with round-trip formatting, e.g. '1.5,-2,0'.
		/// </summary>
		private static string pointText(XYZ point)
		{
			var c = System.Globalization.CultureInfo.InvariantCulture;
			return point == null ? "" : point.X.ToString("R", c) + "," + point.Y.ToString("R", c) + "," + point.Z.ToString("R", c);
		}

		/// <summary>
		/// Anything but exactly three comma-separated parts gives null, so the empty text written
		/// for a null point reads back as null.
		/// </summary>
		private static XYZ pointFromText(string text)
		{
			var c = System.Globalization.CultureInfo.InvariantCulture;
			string[] xyz = text.Split(',');
			if (xyz.Length != 3)
				return null;
			return new XYZ(double.Parse(xyz[0], c), double.Parse(xyz[1], c), double.Parse(xyz[2], c));
		}

		public void markForDelete()
		{
			this.mState = BrxIdTagState.kDelete;
		}

		public void markAsExisting()
		{
			this.mState = BrxIdTagState.kExisting;
		}

		public int Id
		{
			get { return this.mId; }
			set { this.mId = value; }
		}

		public Element TagElement
		{
			get { return this.mTagElement.getElement(); }
			set { this.mTagElement.setElement(value); }
		}

		public Element OwningElement
		{
			get { return this.mOwningElementId.getElement(); }
			set { this.mOwningElementId.setElement(value); }
		}

		public BrxElementId OwningElementId
		{
			get { return this.mOwningElementId; }
		}

		public BrxIdTagState State
		{
			get { return this.mState; }
			set { this.mState = value; }
		}

		public BrxArray MaterialTags
		{
			get { return this.mMaterialTags; }
		}

		public XYZ LeaderPosition
		{
			get { return this.mLeaderPosition; }
		}

		/// <summary>
		/// Needs a positive id, an owner that still resolves to an element, and a state other than
		/// kDelete.
		/// </summary>
		public bool IsValid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.mId > 0 && this.mOwningElementId.getElement() != null && this.mState != BrxIdTagState.kDelete; }
		}

		public bool IsImported
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.mbIsImported; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { this.mbIsImported = value; }
		}

		public BrxElementId ElementId
		{
			get { return this.mElementId; }
		}

		public XYZ BodyCentroid
		{
			get { return this.mBodyCentroid; }
			set { this.mBodyCentroid = value; }
		}

		#region IDisposable

		/// <summary>
		/// Nested try/finally blocks dispose every element id wrapper even when an earlier Dispose
		/// throws, from the plan view down to the storage element id.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.mPlanView.Dispose();
				}
				finally
				{
					try
					{
						this.mFinishMaterialSymbolType.Dispose();
					}
					finally
					{
						try
						{
							this.mFinishSurfaceSymbolType.Dispose();
						}
						finally
						{
							try
							{
								this.mTagType.Dispose();
							}
							finally
							{
								try
								{
									this.mTagElement.Dispose();
								}
								finally
								{
									try
									{
										this.mOwningElementId.Dispose();
									}
									finally
									{
										this.mElementId.Dispose();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs the disposing path and suppresses finalization for this record.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
