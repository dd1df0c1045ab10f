using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxData.RrxProperties;
using Units = Jalranix.RrxEnums.Units;

namespace Jalranix.RrxData
{
	public class RrxWallFaceData : RrxFaceData
    {
		// static members
		public static RrxWallFaceData mDefaultData = new RrxWallFaceData();
					
		// instance members
		// (de)allocation
		/// <exclude />
		public RrxWallFaceData()
		{
			// If initialising the members throws, the base is disposed before the exception is
			// rethrown, so a half-built object does not keep base resources.
			try
			{
				mdHeight = 0;
				mSubareas.DefaultData = RrxWallSurfaceSubareaData.mDefaultData;;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		// inherited functions
		/// <exclude />
		public override Object createNew()
		{
			return new RrxWallFaceData();
		}
		
		// Properties support functions ********************************************************************

		public override ResultStatus createProperties( RrxPropertyArrayArray properties)
		{
			RrxPropertyArray propertyArray = null;

			if (properties == null)
				return ResultStatus.kInvalidInput;

			createContextMenu(properties);

			ResultStatus retStatus = properties.createPropertyArray(ref propertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropGroup), 0);
			
			if (propertyArray != null)
			{
				retStatus = createProperties(propertyArray, 3, 12, 0, 1, 10, 11, 2, true);

				RrxPropertyFloat.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropHeight),
					propertyArray, 
                    4,
                    Units.kLength,false);
			}

			return retStatus;
		}

		/// <summary>
		/// Fill dialog box with the data
		/// </summary>
        /// <param name="properties">properties</param>
        /// <param name="bAdd">adding to the control</param>
		public override ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
		{
			RrxPropertyArray propertyArray = null;

			using (RrxPropertyParameters pParameters = new RrxPropertyParameters())
			{
				if (properties == null)
					return ResultStatus.kInvalidInput;

				properties.beginSetingData(this, bAdd, 1); // init
				properties.getPropertyArray(ref propertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropGroup)); // Get the group
				// A missing wall-surface group is not an error; the dialog simply shows no height.
				if (propertyArray == null)
					return ResultStatus.kOk;

				setDataToDialog(propertyArray,  bAdd);

				// The height must be placed in the parameters before setPropertyValue is called,
				// because that call reads it from pParameters.
				pParameters.setFloatValue(this.mdHeight, bAdd, true, false, null);  // do this first since we need it in setPropertyValue()
				RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropHeight), propertyArray, pParameters);
			}

			return ResultStatus.kOk;
		}

		// Get the objects values from the dialog box control
		public override ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
		{
			RrxPropertyArray propertyArray = null;

			if (properties == null)
				return ResultStatus.kInvalidInput;

			properties.beginGettingData(this);
			properties.getPropertyArray(ref propertyArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropGroup));// Get the group
			// Without the group nothing is read, so mdHeight keeps its value.
			if (propertyArray != null) // not all objects will have a material group
			{
				getDataFromDialog(propertyArray);

				RrxPropertyFloat.getPropertyValue(ref mdHeight, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropHeight), propertyArray);				
			}

			return ResultStatus.kOk;
		}

		// Handles the property being changed
		public override ResultStatus onPropertyModified( RrxPropertyBase propertyModified)
		{		
			return ResultStatus.kOk;
		}

		public override ResultStatus highlight(Object obj)
		{
			base.highlight(obj);
			return ResultStatus.kOk;
		}

		public override void copyFrom(Object obj, int context)
		{
			RrxWallFaceData surfaceData = obj as RrxWallFaceData;

			// Context -3 copies only what the base class copies; the height fields are left
			// unchanged.
			if (context == -3)
			{
				base.copyFrom(obj, -3);

				return;
			}

			// Context -6 copies only the height and sets both height fields from the source's
			// mdHeight, so the height without reduction becomes equal to the reduced height.
			// Unlike the other branch there is no null check here, so obj must be a
			// RrxWallFaceData for this context.
			if (context == -6)
			{		
				double	dHeight = surfaceData.mdHeight;
				mdHeight = dHeight;
				mdHeightWoReduction = dHeight;
			}
			else
			{
				// Any other context copies the base data first. The heights are taken over only
				// when obj is a RrxWallFaceData; otherwise they keep their current values.
				base.copyFrom(obj, context);
				if (surfaceData != null)
				{
					mdHeight = surfaceData.mdHeight;
                    mdHeightWoReduction = surfaceData.mdHeightWoReduction;
                }
			}
		}

		public override MaterialType getMaterialType()
		{
			return MaterialType.kWall;
		}
		public override RoomSurfaceType getRoomSurfaceType()
		{
			return RoomSurfaceType.kWall;
		}
		
		public override ResultStatus update(RrxFaceData surfaceData, 
			bool bUpdateArea, 
			bool bUpdateSubareas, 
			RrxMap surfaceMap)
		{
            RrxWallFaceData wallFaceData = surfaceData as RrxWallFaceData;
            // The base update runs before the type check. A non-wall face therefore still gets the
            // base update, but the caller receives kInvalidParameters instead of the base status.
            ResultStatus retStatus = base.update(surfaceData, bUpdateArea, bUpdateSubareas, surfaceMap);

            if (wallFaceData == null)
                return ResultStatus.kInvalidInput;

			return retStatus;
		}

		public override ResultStatus validateData()
		{
			// A failed base validation returns before the face values are overwritten from the
			// main subarea.
			ResultStatus retStatus = base.validateData();
			if (retStatus != ResultStatus.kOk)
				return retStatus;
			// Area and height of the face, each with and without reduction, are taken from the
			// automatic main subarea. If there is no such subarea, the current values stay as
			// they are.
			RrxWallSurfaceSubareaData wallSurfaceSubareaData = getSubAreaAutomaticMain() as RrxWallSurfaceSubareaData;
			if (wallSurfaceSubareaData != null)
			{
				mdArea = wallSurfaceSubareaData.Area; 
                mdAreaWoReduction = wallSurfaceSubareaData.AreaWoReduction;
				mdHeight = wallSurfaceSubareaData.Height;
				mdHeightWoReduction = wallSurfaceSubareaData.HeightWoReduction;
			}

            return ResultStatus.kOk;
		}

		/// <summary>
		/// Modifies the quantity parameters.
		/// The member variables of the derived objects are always in English units
		/// </summary>
		public override ResultStatus adjustQuantityParameters()
		{
			base.adjustQuantityParameters();

			// Both height fields are converted as feet/inches quantities, matching the unit used
			// when the height property is created.
			RrxSurfaceBaseData.adjustQuantityParameters(ref mdHeight, Units.kLength);
			RrxSurfaceBaseData.adjustQuantityParameters(ref mdHeightWoReduction, Units.kLength); 

            return ResultStatus.kOk;
		}
		/// <summary>
		/// create the wall manual subareas
		/// </summary>
		/// <param name="subAreas">the sub areas vector where the sub areas are created</param>
		/// <param name="elems">elements of the distinct name</param>
		/// <param name="propertyName">the property name</param>
		/// <param name="newDataArray">new data array</param>
		/// <param name="itemCount">number of items created</param>
		/// <returns></returns>
		public static ResultStatus createManualSubareas(RrxArray subAreas,
														ElementArray elems,
														RrxPropertyString propertyName,
														RrxArray newDataArray,
														ref int itemCount)
		{
			// Elements that are not columns or structural framing are collected here. They are
			// later grouped by contour connectivity into shared subareas.
			ElementArray	projectElements = null;
			RrxWallSurfaceSubareaData pSubData = null;

			using ( projectElements = new ElementArray())
            {
                {
					if (elems == null)
						return ResultStatus.kInvalidInput;
					if (newDataArray == null)
						return ResultStatus.kInvalidInput;
					if (subAreas == null)
						return ResultStatus.kInvalidInput;

					// find the Room in TDataManager for receiving QuantityId
					pSubData = null;

					// get the id vector for tag assignment
					List<int> lQuantityIds = new List<int>();

					RrxSurfaceSubareaDataArray subDataArray = subAreas as RrxSurfaceSubareaDataArray;
					RrxRoomQuantityData roomQuantityData = null;
					Room room = null;
					if (subDataArray != null &&
						subDataArray.ParentData != null)
					{
						roomQuantityData = subDataArray.ParentData.getOwnerRoomQuantityData();
					}
					if (roomQuantityData != null)
					{
						room = roomQuantityData.Room;
					}

					// itemCount is reset, so it reports only the items created in this call.
					itemCount = 0;
					if (elems.Size > 0)
					{
						foreach (Element pElem in elems)
						{
							if (pElem == null)
								continue;
							// Columns, structural columns and structural framing each get their
							// own manual subarea, built from the element's wall-type surface
							// faces.
							if (!RrxUtil.isColumnorStructColumn(pElem) &&
								!RrxUtil.isStructuralFraming(pElem) &&
								!RrxUtil.isStructuralFramingSystem(pElem))
							{
								projectElements.Append(pElem);
							}
							else
							{
								double dArea = 0;
								double dAreaWoReduction = 0;
								double dLength = 0;
								double dMaxWidth = 0;
								double dOriginalPerimeter = 0;
								double dMaxHeight = 0;

								using (RrxArray pPolygons = new RrxArray(false, false, -1))
								{
									ResultStatus retStatus = RrxRoomQuantityCalculationManager.instance().getElementSurfaceAreaByRoomSurfaceType(pElem, RoomSurfaceType.kWall, false, true,
										ref dArea,
										ref dAreaWoReduction,
										ref dLength,
										ref dMaxWidth,
										ref dOriginalPerimeter,
										ref dMaxHeight,
										pPolygons);

									// The subarea area and length come from the calculation
									// manager. Its status is overwritten and not checked, so a
									// failed calculation still creates a subarea, with whatever
									// values the ref arguments hold.
									retStatus = createSubarea(subAreas, null, pElem, null, SurfaceType.kComponentAreaByObject,
										dArea, dLength, 0.0, YesNo.kYes,
										propertyName, newDataArray, null, false, ref pSubData);
									// itemCount counts the component subarea itself.
									// addFacesAsComponentAreas then increases it further for each
									// face area it adds.
									itemCount++;
									// pSubData is used without a null check. A failed
									// createSubarea would therefore throw at this point.
									newDataArray.add(pSubData);
									retStatus = pSubData.addFacesAsComponentAreas(pElem, pPolygons, SurfaceType.kComponentAreaAutomatic,
										mDefaultData, true, ref itemCount);

									lQuantityIds.AddRange(pSubData.QuantityIds);

									pSubData.EcsTransform = RrxBody.getTransform(pElem, null);
								}
							}
						}

						// separate elements to multiple groups with connectivity
						List<ElementArray> elementArrayList = new List<ElementArray>();
						List<RrxGeRing> Bboxes = new List<RrxGeRing>();

						if (RrxContourDetectionManager.instance().filterCurveCountours(projectElements, elementArrayList, Bboxes) == ResultStatus.kOk)
						{
							if (Bboxes.Count > 0)
							{
								for (int i = 0; i < Bboxes.Count; i++)
								{
									// Each ring corresponds to the element group at the same
									// index. The first element of that group carries the subarea,
									// and the whole group is stored as its overlapped elements.
									// The area is taken as an absolute value because a ring's area
									// can be signed by its orientation.
									createSubarea(subAreas, null, elementArrayList[i][0], elementArrayList[i], SurfaceType.kComponentAreaByObject,
										Math.Abs(Bboxes[i].Area), Bboxes[i].Perimeter, 0.0, YesNo.kYes,
										propertyName, newDataArray, null, false, ref pSubData);

									if (pSubData != null)
									{										
										// Quantity ids are assigned here explicitly because
										// createSubarea was called with bSetQuantityId false.
										pSubData.setQuantityId(elementArrayList[i][0], room, 
											RoomSurfaceType.kWall, SurfaceType.kComponentAreaByObject, true, pSubData.QuantityIds);
										newDataArray.add(pSubData);
										itemCount++;

										lQuantityIds.AddRange(pSubData.QuantityIds);
									}
								}
							}
						}
						// The temporary lists are cleared and released before tags are flushed.
						Bboxes.Clear();
						object bboxesObject = Bboxes;
						RrxUtil.clearObject(ref bboxesObject);				
						elementArrayList.Clear();
						object elementArrayListObject = elementArrayList;
						RrxUtil.clearObject(ref elementArrayListObject);
					}

					// Assign tags
					RrxQuantityIdManager.instance().flushTagData(lQuantityIds);
					ResultStatus status = RrxUtil.transactionComitAndNew(RrxUiCmnStringResources.getTransactionName("TransactionRoombookCalculations"));

					return status;
                }
            }
        }
		/// <summary>
		///  Add a new wall subarea. Controlled from the AreaItem dialog box
		/// </summary>
		///<param name="subAreas"> the sub areas vector where the sub areas creates </param>
		///<param name="parentData"> the parent data </param>
		/// <param name="pElem"> duct element of the subarea </param>
		/// <param name="pAdditionalElems"> subarea's overlapped elements </param>
		/// <param name="eSurfaceType"> subarea's surface type </param>
		/// <param name="dArea"> subarea's area </param>
		/// <param name="dLength"> subarea's length </param>
		/// <param name="dHeight"> subarea's height </param>
		/// <param name="signPositive"> subarea's sign positive </param>
		/// <param name="wallSurfaceSubareaData"></param>
		/// <param name="touchingProfile">touching openings and linear elements</param>
		/// <param name="bSetQuantityId">quantity Id</param>
		/// <returns></returns>
		public static ResultStatus addSubarea(RrxArray subAreas,
											RrxFaceData parentData, // NULL for PseudoFaces
											Element pElem,   // duct element of the subarea
											ElementArray pAdditionalElems,   // subarea's overlapped elements
											SurfaceType eSurfaceType,
											double dArea,
											double dLength,
											double dHeight,
											YesNo signPositive,
											RrxArray touchingProfile,
											bool bSetQuantityId,
											ref RrxWallSurfaceSubareaData wallSurfaceSubareaData)
		{
			ResultStatus status = createSubarea(subAreas, parentData, pElem, pAdditionalElems, eSurfaceType,
				dArea, dLength, dHeight, signPositive, 
				null, null, touchingProfile, bSetQuantityId, ref wallSurfaceSubareaData);
			// The subarea is added to subAreas only when it was created. A null result yields
			// kInvalidParameters even if createSubarea returned a more specific status.
			RrxWallSurfaceSubareaData pRetData = wallSurfaceSubareaData;
			if (pRetData == null)
				return ResultStatus.kInvalidInput;
			if (subAreas != null)
			{
				subAreas.add(pRetData);
			}
			return status;
		}
		public static ResultStatus addSubarea(RrxArray subAreas,
											RrxFaceData parentData, // NULL for PseudoFaces
											Element pElem,   // duct element of the subarea
											ElementArray pAdditionalElems,   // subarea's overlapped elements
											SurfaceType eSurfaceType,
											double dArea,
											double dLength,
											double dHeight,
											YesNo signPositive,
											ref RrxWallSurfaceSubareaData wallSurfaceSubareaData)
		{
			// Without a touching profile, the quantity id is always set.
			return addSubarea(subAreas, parentData, pElem, pAdditionalElems, eSurfaceType,
				dArea, dLength, dHeight, signPositive, null, true, ref wallSurfaceSubareaData);
		}
		public ResultStatus addSubarea(Element pElem,   // duct element of the subarea
										   ElementArray pAdditionalElems,   // subarea's overlapped elements
										   SurfaceType eSurfaceType,
										   double dArea,
										   double dLength,
										   double dHeight,
										   YesNo signPositive,
										   RrxArray touchingProfile,
										   ref RrxWallSurfaceSubareaData wallSurfaceSubareaData)
		{
			return addSubarea(mSubareas, this, pElem, pAdditionalElems, eSurfaceType,
				dArea, dLength, dHeight, signPositive,
				touchingProfile, true, ref wallSurfaceSubareaData);
		}
		public ResultStatus addSubarea(Element pElem,   // duct element of the subarea
										   ElementArray pAdditionalElems,   // subarea's overlapped elements
										   SurfaceType eSurfaceType,
										   double dArea,
										   double dLength,
										   double dHeight,
										   YesNo signPositive,
										   ref RrxWallSurfaceSubareaData wallSurfaceSubareaData)
		{
			return addSubarea(mSubareas, this, pElem, pAdditionalElems, eSurfaceType,
				dArea, dLength, dHeight, signPositive, ref wallSurfaceSubareaData);
		}
		/// <summary>
		///  Create a new wall subarea.
		/// </summary>
		/// <param name="subAreas"> the sub areas vector where the sub areas creates </param>
		/// <param name="parentData"> the parent data </param>
		/// <param name="pElem"> duct element of the subarea </param>
		/// <param name="pAdditionalElems"> subarea's overlapped elements </param>
		/// <param name="eSurfaceType"> subarea's surface type </param>
		/// <param name="dArea"> subarea's area </param>
		/// <param name="dLength"> subarea's length </param>
		/// <param name="dHeight"> subarea's height </param>
		/// <param name="signPositive"> subarea's sign positive </param>
		/// <param name="propertyName"> subarea's property name </param>
		/// <param name="newDataArray"> subarea's new data array </param>
		/// <param name="touchingProfile">RrxArray of touching geometry</param>
		/// <param name="bSetQuantityId">Set the quantityId flag</param>
		/// <param name="wallSurfaceSubareaData"> the created subarea </param>
		// create a wallSurfaceSubareaData and set the dialog modified flag.
		public static ResultStatus createSubarea(RrxArray subAreas,
												RrxFaceData parentData,
												Element pElem,   // duct element of the subarea
												ElementArray pAdditionalElems,   // subarea's overlapped elements
												SurfaceType eSurfaceType,
												double dArea,
												double dLength,
												double dHeight,
												YesNo signPositive,
												RrxPropertyString propertyName,
												RrxArray newDataArray,
												RrxArray touchingProfile,
												bool bSetQuantityId,
												ref RrxWallSurfaceSubareaData wallSurfaceSubareaData)
		{
			// Only pseudo subareas may have no element. A missing subAreas collection is always
			// rejected.
			if ((eSurfaceType != SurfaceType.kSubAreaAutomatic && pElem == null) ||
				subAreas == null)
				return ResultStatus.kInvalidInput;

			ResultStatus retStatus;
			// With no parent given, the parent is taken from the first existing subarea. An empty
			// collection gives kNoDataSetYet, because nothing exists to take the parent from.
			if (parentData == null)
			{
				if (subAreas.size() == 0)
					return ResultStatus.kNotSet;

				RrxWallSurfaceSubareaData firstSubAreaData = subAreas.getAt(0) as RrxWallSurfaceSubareaData;
				if (firstSubAreaData == null)
					return ResultStatus.kInvalidInput;
				parentData = firstSubAreaData.ParentData;
				if (parentData == null)
					return ResultStatus.kInvalidInput;
			}

			RrxRoomQuantityData roomQuantityData = parentData.getOwnerRoomQuantityData();
			if (roomQuantityData == null)
				return ResultStatus.kInvalidInput;

			RrxStandardData subareaData = null;
            // The calculation manager creates the subarea object. If it is not a
            // RrxWallSurfaceSubareaData, the ref output is null and no fields are set.
            retStatus = RrxRoomQuantityCalculationManager.instance().createData(ref subareaData, 2);
			RrxWallSurfaceSubareaData surfaceSubareaData = subareaData as RrxWallSurfaceSubareaData;
			wallSurfaceSubareaData = surfaceSubareaData;
			if (surfaceSubareaData != null)
			{
				if (pElem != null)
				{
					surfaceSubareaData.Elements.add(pElem);
				}
				if (pAdditionalElems != null)
				{
					wallSurfaceSubareaData.Elements.add(pAdditionalElems);
				}
				// Area and height start out equal to their values without reduction. Reductions
				// are applied later and only change the reduced values.
				wallSurfaceSubareaData.Area = dArea;
				wallSurfaceSubareaData.AreaWoReduction = dArea;
				wallSurfaceSubareaData.Length = dLength;
				wallSurfaceSubareaData.Height = dHeight;
				wallSurfaceSubareaData.HeightWoReduction = dHeight;
				wallSurfaceSubareaData.Type = eSurfaceType;
				// Manual and pseudo subareas are marked as edited in the dialog, and they take
				// over the parent face's materials further below.
				if (eSurfaceType == SurfaceType.kSubAreaAutomatic ||
					eSurfaceType == SurfaceType.kComponentAreaByObject)
					wallSurfaceSubareaData.DataModifiedInDialog = true;
				wallSurfaceSubareaData.SignPositive = signPositive;
				wallSurfaceSubareaData.ParentData = parentData;
				// Each new subarea uses the room's next surface id. The id is assigned before
				// formatName, which runs with index -1.
				wallSurfaceSubareaData.ID = roomQuantityData.NextSurfaceID;
				retStatus = wallSurfaceSubareaData.formatName(subAreas,
					-1, propertyName, newDataArray);
                wallSurfaceSubareaData.TouchingProfile = touchingProfile;

                // Finish faces, ducts and framing-hole areas share the parent's quantity ids.
                // Pseudo subareas get none. Every other type gets its own id, but only when
                // bSetQuantityId is set.
                switch (eSurfaceType)
                {
                    case SurfaceType.kSubAreaByObject:
                    case SurfaceType.kComponentAreaByObject:
                    case SurfaceType.kSubAreaAutomaticAreaCalculation:
                        wallSurfaceSubareaData.QuantityIds.AddRange(parentData.QuantityIds);
                        break;
                    case SurfaceType.kSubAreaAutomatic:
                        break;
                    default:
                        if (bSetQuantityId)
                            retStatus = wallSurfaceSubareaData.setQuantityId();
                        break;
                }

                if (wallSurfaceSubareaData.Type == SurfaceType.kSubAreaAutomatic ||
					wallSurfaceSubareaData.Type == SurfaceType.kComponentAreaByObject)
					wallSurfaceSubareaData.ParentData.getMaterials(wallSurfaceSubareaData.MaterialsData.Materials);
			}

			return retStatus;
		}
		public static ResultStatus createSubarea(RrxArray subAreas,
												RrxFaceData parentData, // null for PsuedoFaces
												Element pElem,   // duct element of the subarea
												ElementArray pAdditionalElems,   // subarea's overlapped elements
												SurfaceType eSurfaceType,
												double dArea,
												double dLength,
												double dHeight,
												YesNo signPositive,
												 RrxPropertyString propertyName,
												 RrxArray newDataArray,
                                                 ref RrxWallSurfaceSubareaData wallSurfaceSubareaData)
		{   
			return createSubarea(subAreas, parentData, pElem, pAdditionalElems, eSurfaceType, 
				dArea, dLength, dHeight, signPositive, 
				propertyName, newDataArray, null, true, ref wallSurfaceSubareaData);
		}

		///<summary>
		/// Get and set the Height property
		///</summary>
		public double Height
		{
			get
			{
				return mdHeight;
			}
			set
			{
				mdHeight = value;
            }
		}

        ///<summary>
		/// Get and set the Height without reduction property
		///</summary>
		public double HeightWoReduction
		{
			get
			{
				return mdHeightWoReduction;
			}
			set
			{
				mdHeightWoReduction = value;
			}
		}

		protected override ResultStatus exportToSchedule(Element exportToScheduleElement)
		{
			RrxScheduleParametersManager parameterManager = RrxScheduleParametersManager.instance();
			// Export to Schedule
			double dPerimeter = 0;
			// The perimeter comes from the main subarea's Length and stays 0 when there is no main
			// subarea.
			RrxWallSurfaceSubareaData pAutoMainSubarea = getSubAreaAutomaticMain() as RrxWallSurfaceSubareaData;
			if (pAutoMainSubarea != null)
				dPerimeter = pAutoMainSubarea.Length;
			if (exportToScheduleElement == null)
				return ResultStatus.kInvalidInput;
			if (parameterManager == null)
				return ResultStatus.kInvalidInput;
			// The perimeter and height are written into the kHoststhickness and kTotalThickness
			// schedule parameters, and kCladcount is always set to 0.
			parameterManager.setParameter(exportToScheduleElement, Parameters.kRbiScheduleMeasurements, dPerimeter);
			parameterManager.setParameter(exportToScheduleElement, Parameters.kRbiScheduleHeightDepth, mdHeight);
			parameterManager.setParameter(exportToScheduleElement, Parameters.kRbiScheduleCount, 0.0);

			return ResultStatus.kOk;
		}

		// dtor
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDispose)
		{
			// Disposal is left entirely to the base class; this class holds only value fields.
			base.Dispose(bDispose);
		}

		// instance data
		private double		mdHeight;
        private double      mdHeightWoReduction;
    }
}
