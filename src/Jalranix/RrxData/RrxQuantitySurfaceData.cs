/*
 * Holds two kinds of room-surface data records: a room circumference, which has a length, a sign
 * and the wall materials of the room's style, and a furnishing object, which is a numbered group
 * of element ids with comments and type text. Both types follow the same lifecycle from their base
 * class. A dialog first builds a property group with createProperties, then fills it with
 * setDataToDialog, which finds that group again by the same resource string. validateData,
 * resetMaterials and highlight read the owning room's data and the element list. Dispose releases
 * the owned id arrays after the base class has released its own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.RrxUi;
using Jalranix.RrxGeometry;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxData
{  
    /// <summary>
    /// Quantity record for the outline of a room. Its length is read from a model or detail curve
    /// in validateData, and its materials are copied from the wall entry of the owning room's
    /// material style.
    /// </summary>
    public class RrxRoomCircumferenceData : RrxSurfaceData
    {
        /// <summary>
        /// Shared instance built when the type is first used; any caller that reads it sees the
        /// same object.
        /// </summary>
        public static RrxRoomCircumferenceData mDefaultData = new RrxRoomCircumferenceData();

        double mdLength;	        //!  length of the wall;
        YesNo mSignPositive;		//!  true: positive, otherwise negative;
        /// <summary>
        /// Material ids taken from the room style in resetMaterials; copyFrom replaces them with
        /// the source record's ids, and Dispose releases them.
        /// </summary>
        readonly RrxElementIdArray mOriginalMaterials;

        public RrxRoomCircumferenceData()
        {
            // If building the array throws, the partly built object is disposed before the
            // exception is rethrown, so base resources are not left open.
            try
            {
                mOriginalMaterials = new RrxElementIdArray();
            }
            catch (Exception e)
            {
                Dispose(true);
                throw;
            }
        }

        private void releaseResources()
        {
        }

        #region RrxIData

        public override object createNew()
        {
            return new RrxRoomCircumferenceData();
        }

        /// <summary>
        /// Returns kInvalidInput when there is no property collection or grid; otherwise the status
        /// comes from the shared createProperties call, and the sign and length rows are added
        /// after it.
        /// </summary>
        public override ResultStatus createProperties(Jalranix.RrxData.RrxProperties.RrxPropertyArrayArray properties)
        {
            RrxPropertyArray propArray = null;
            if (properties == null || properties.DataGridView == null)
                return ResultStatus.kInvalidInput;

            createContextMenu(properties);

            // The group title string is the key that setDataToDialog later uses to find this group
            // again, so both methods must use the same resource.
            ResultStatus ret = properties.createPropertyArray(ref propArray, RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kCircumferenceSurface_PropGroup), 0);

            if (propArray != null)
            {
                // The numeric arguments pass through to the base property builder as they stand.
                ret = createProperties(propArray, -1, 6, 0, 1, 4, 5, false);

                // Sign
                RrxPropertyUtil.createPropertyStringListSign(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign),
                            propArray, (int)RrxSurfaceBaseData.EProperty.kSign, true);

                // Length
                RrxPropertyFloat.createProperty(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kCircumferenceSurface_PropLength),
                        propArray, (int)RrxSurfaceBaseData.EProperty.kArea, Jalranix.RrxEnums.Units.kLength, true);
            }
            return ret;
        }
        
        /// <summary>
        /// Returns kInvalidInput when the collection is null or the circumference group has not
        /// been created by createProperties; otherwise writes the base rows, then the sign and
        /// length, and returns kOk.
        /// </summary>
        public override ResultStatus setDataToDialog(Jalranix.RrxData.RrxProperties.RrxPropertyArrayArray properties, bool bAdd)
        {
            RrxPropertyParameters properyParameter = null;
            if (properties == null)
                return ResultStatus.kInvalidInput;
            // One parameter object is reused for the length row and is disposed when the block
            // ends, including on the early return.
            using (properyParameter = new RrxPropertyParameters())
            {
                properties.beginSetingData(this, bAdd);
                RrxPropertyArray propArray = null;
                properties.getPropertyArray(ref propArray, RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kCircumferenceSurface_PropGroup));
                if (propArray == null)
                    return ResultStatus.kInvalidInput;

                // Base rows are written before the sign and length rows that this class owns.
                base.setDataToDialog(propArray, bAdd);
      
                // Sign
                RrxPropertyUtil.setPropertyValueStringListSign((mSignPositive == YesNo.kYes), RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign),
                        propArray, bAdd, getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kSign, false, false), false);

                // Length
                properyParameter.setFloatValue(mdLength, bAdd, false, false, null);
                // The length row is found by its display name, which must match the name passed to
                // RrxPropertyFloat.createProperty.
                RrxPropertyBase.setPropertyValue(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kCircumferenceSurface_PropLength), propArray, properyParameter);
             
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns kInvalidInput unless obj is an RrxSelectionData that has a highlight context.
        /// Otherwise it adds highlight geometry or element ids when highlighting is on, then adds
        /// every element to the isolate list when isolation is active, and returns kOk.
        /// </summary>
        public override ResultStatus highlight(Object obj)
        {
            RrxHighlightContext hgltContext;
            RrxBodyTouchData bodyTouchData = null;

            // pCurves
            CurveArray pCurveArray = new CurveArray();
   
            RrxSelectionData selectionData;
            CurveArray pCurve;

            List<XYZ> facePoints = new List<XYZ>();

            selectionData = obj as RrxSelectionData;

            if (selectionData == null)
                return ResultStatus.kInvalidInput;

            hgltContext = selectionData.HighlightContext;

            if (hgltContext == null)
                return ResultStatus.kInvalidInput;

            if (hgltContext.HighlightElements == true)
            {
                if (hgltContext.HighlightMethod == HighlightMethod.kArea)
                {
                    CurveElement curveElement;
                    // Area highlight takes one of two paths. It uses the room profile when one
                    // exists, and otherwise the curves of the elements when Element derives from
                    // CurveElement.
                    if (Profile != null)
                    {
                        // In counting mode each branch adds exactly one face to the total and
                        // draws nothing, so a counting pass and a drawing pass agree on what is
                        // highlighted.
                        if (hgltContext.CountFacesForHighlightEnabled)
                        {
                            hgltContext.TotalCountOfFacesForHighlight = hgltContext.TotalCountOfFacesForHighlight + 1;
                        }
                        else
                        {
                            // Reads Elements[0], so the list must not be empty here.
                            using (RrxElementId elemId = new RrxElementId(Elements[0].Id))
                            {
                                Room pRoom = elemId.getElement() as Room;
                                if (pRoom != null)
                                {
                                    double elevation = 0;
                                    // The hatch plane sits at the room's location height. For a
                                    // room whose location point is (3, 4, 2.5) the plane passes
                                    // through Z = 2.5; when the location is not a point, Z stays
                                    // 0.
                                    LocationPoint locPt = pRoom.Location as LocationPoint;
                                    if (locPt != null) {
                                        elevation = locPt.Point.Z;  
                                    }

                                    using (bodyTouchData = new RrxBodyTouchData())
                                    {
                                        bodyTouchData.Profile = new RrxGeProfile();
                                        bodyTouchData.Profile.addRingsFrom(Profile);

                                        UV pnt = Profile.pointInsideProfile();

                                        // The plane faces down (-Z) through a point inside the
                                        // profile, taking U and V from that point and Z from the
                                        // room's elevation.
                                        bodyTouchData.Plane = Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, new XYZ(pnt.U, pnt.V, elevation));                               
                                        bodyTouchData.PlanePoint = new XYZ(pnt.U, pnt.V, elevation);
                                        bodyTouchData.Transform = Transform.Identity;

                                        using (RrxArray pBodyTouchData = new RrxArray())
                                        {
                                            pBodyTouchData.add(bodyTouchData);

                                            // The hatch lines are generated from a one-item array
                                            // that holds this circumference's body data.
                                            RrxBodyTouchData.generateHashLines(pBodyTouchData, selectionData);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (Element.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.CurveElement)))
                    {
                        if (hgltContext.CountFacesForHighlightEnabled)
                        {
                            hgltContext.TotalCountOfFacesForHighlight = hgltContext.TotalCountOfFacesForHighlight + 1;
                        }
                        else
                        {
                            // Null entries and elements that are not curve elements are skipped;
                            // each remaining curve is sent to the selection in its own array.
                            foreach (Element pElem in Elements) 
                            {
                                if (pElem != null)
                                {
                                    curveElement = pElem as CurveElement;
                                    if (curveElement != null)
                                    {
                                        using (pCurve = new CurveArray())
                                        {
                                            pCurve.Append(curveElement.GeometryCurve);
                                            selectionData.addCurves(pCurve);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                }
                else if (hgltContext.HighlightMethod == HighlightMethod.kElement)
                {
                    // Element highlight adds only the first element, while the isolate step below
                    // adds all of them.
                    selectionData.ElementIds.add(Elements[0]);
                }
            }

            // isolate

            if (selectionData.isIsolateActiveOnSelection() == true)
            {
                int i, iCount;
                iCount = this.Elements.Count;
                for (i = 0; i < iCount; i++)
                {
                    hgltContext.ElementToIsolateIds.add(Elements[i]);
                }
            }

            // end of isolate

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Context -3 copies only base data and leaves length, sign and original materials
        /// untouched. Any other context also copies those three fields when obj has the same type.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            RrxRoomCircumferenceData pData = obj as RrxRoomCircumferenceData;

            if (context == -3)
            {
                base.copyFrom(obj, -3);
                return;
            }

            base.copyFrom(obj, context);

            if (pData != null)
            {
                mdLength = pData.mdLength;
                mSignPositive = pData.mSignPositive;

                RrxRoomCircumferenceData pOriginDatas = obj as RrxRoomCircumferenceData;
                if (pOriginDatas != null)
                {
                    // The original material list is cleared before the source ids are added, so it
                    // ends up equal to the source's list and does not grow.
                    mOriginalMaterials.Clear();
                    mOriginalMaterials.add(pOriginDatas.mOriginalMaterials);
                }
            }
        }

        //!  Get a number that allows to identity which data class is this;
        public override MaterialType getMaterialType()
        {
            return MaterialType.kWall;
        }

        /// <summary>
        /// Returns ROOM CIRCUMFERENCE; the material type is WALL, as the circumference takes the
        /// wall materials of the room's style.
        /// </summary>
        public override RoomSurfaceType getRoomSurfaceType()
        {
            return RoomSurfaceType.kRoomCircumference;
        }

        /// <summary>
        /// Works only for records whose mType is kNone. It sets Length from the element's curve and
        /// resolves the quantity id, returning kInvalidData when there is no element or no curve.
        /// </summary>
        public override ResultStatus validateData()
        {
            Element pElem = Element; 
            ResultStatus ret = ResultStatus.kOk;
            RrxQuantityIdData pQuantityIdData = null;   

            if (mType == SurfaceType.kNone)
            {
                if (pElem == null)
                    return ResultStatus.kInvalidData;

                Curve pCurve = null;
                // Only ModelCurve or DetailCurve subclasses give a curve. For any other element
                // pCurve stays null and the method returns kInvalidData.
                if (pElem.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.ModelCurve)))
                {
                    pCurve = (pElem as ModelCurve).GeometryCurve;
                }
                else if (pElem.GetType().IsSubclassOf(typeof(Autodesk.Revit.DB.DetailCurve)))
                {
                    pCurve = (pElem as DetailCurve).GeometryCurve;
                }
                
                if (pCurve == null)
                    return ResultStatus.kInvalidData;

                Length = pCurve.Length;

                // getOwnerRoomQuantityData() must not be null here, because its Room is read
                // straight away.
                ret = RrxQuantityIdManager.instance().getQuantityId(mnID, pElem, this.getOwnerRoomQuantityData().Room, ref pQuantityIdData);

                // Not finding an existing quantity id counts as success, so a fresh record still
                // validates with status kOk.
                ret = ret == ResultStatus.kNotFound ? ResultStatus.kOk : ret;

                // An imported id that has been requested more than once is swapped for a newly
                // created id, and that becomes the record's only quantity id.
                if (pQuantityIdData != null && pQuantityIdData.IsImported && pQuantityIdData.RequestCount > 1)
                {
                    ret = RrxQuantityIdManager.instance().createQuantityId(mnID, pElem, this.getOwnerRoomQuantityData().Room, ref pQuantityIdData);
                    mQuantityIds.Clear();
                    mQuantityIds.Add(pQuantityIdData.Id);
                }
            }
            
            return ret;
        }

        public override ResultStatus adjustQuantityParameters()
        {
            base.adjustQuantityParameters();
            // The length is adjusted with length units after the base adjustment has run.
            adjustQuantityParameters(ref mdLength, Jalranix.RrxEnums.Units.kLength);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Short description is always disabled and materials are always enabled; every other
        /// property follows the base rule.
        /// </summary>
        protected override bool getPropertyEnabled(RrxSurfaceBaseData.EProperty prop)
        {
            switch (prop)
            {
                case EProperty.kShortDescription:
                    return false;
                case EProperty.kMaterials:
                    return true;
            }
            return base.getPropertyEnabled(prop);
        }

        public override bool useFaceArray()
        {
            return false;
        }

        /// <summary>
        /// For disposing=true the order is releaseResources, then base.Dispose(true), then the
        /// material array. The nested finally blocks still dispose the array if an earlier step
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    //Dispose managed resources.
                    try
                    {
                        releaseResources();
                    }
                    finally
                    {
                        base.Dispose(true);
                    }
                }
                finally
                {
                    mOriginalMaterials.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
        #region RrxSurfaceData

        /// <summary>
        /// The override flag and current materials are cleared first, so a missing style returns
        /// kInvalidInput with the materials already empty.
        /// </summary>
        public override ResultStatus resetMaterials()
        {

            mbHasMaterialsDataOverride = false;
            mMaterialsData.Materials.Clear();

            if (this.Elements != null)
            {
                RrxMaterialStyleData style = null;
                // The style of the circumference's room (its elements are the walls along it).
                style = getOwnerRoomQuantityData() == null ? null : getOwnerRoomQuantityData().MaterialStyle;

                if (style == null)
                    return ResultStatus.kInvalidInput;

                // The circumference always takes the wall entry of the room style; a missing wall
                // entry leaves the materials empty and still returns kOk.
                RrxMaterialsData tempMD = style[MaterialType.kWall];

                if (tempMD != null)
                {
                    mMaterialsData.copyFrom(tempMD);

                    // The style's material ids are added to mOriginalMaterials without clearing it
                    // first.
                    mOriginalMaterials.add(tempMD.Materials);
                }
            }
            return ResultStatus.kOk;
        }
        #endregion

        #region RrxRoomCircumferenceData


        /// <summary>
        /// validateData sets this from the curve length; adjustQuantityParameters adjusts the same
        /// field.
        /// </summary>
        public double Length
        {
            get
            {
                return mdLength;
            }
            set
            {
                mdLength = value;
            }
        }

        /// <summary>
        /// kYes shows as positive in the dialog's sign list.
        /// </summary>
        public YesNo SignPositive
        {
            get
            {
                return mSignPositive;
            }
            set
            {
                mSignPositive = value;
            }
        }

        #endregion
    }



	/*!
      Furnishing object. Union of furnishing faces.
    */	
	public class RrxFurnishingObjectData : RrxSurfaceData
    {

		/// <summary>
		/// Shared default instance, created once when the type is first used.
		/// </summary>
		public static	RrxFurnishingObjectData mDefaultData = new	RrxFurnishingObjectData();
	
        /// <summary>
        /// Number shown in the dialog, limited there to 0 through 1000000.
        /// </summary>
        int mnNumber;						   //!  unique number;
        string msComments;                     //!  comments;
        string msTypeDescription;              //!  TypeDescription;
        string msTypeUniqueId;               //!  TypeUniqueId;
        /// <summary>
        /// Element ids that make up this object; the first id decides the Element property.
        /// </summary>
        RrxArray mElements;

        
		public RrxFurnishingObjectData()
		{
            try
            {
                mnNumber = 0;
                msComments = string.Empty;
                msTypeDescription = string.Empty;
                msTypeUniqueId = string.Empty;
                mElements = new RrxArray();
                // Duplicates are allowed, so the same element id can appear more than once.
                mElements.UniqueItems = false;
            }
            catch (Exception e) {
                Dispose(true);
                throw;
            }
		}

        private void releaseResources()
        {
        }

        #region RrxIData

        public override object createNew()
        {
            return new RrxFurnishingObjectData();
        }

        /// <summary>
        /// Context -3 copies only base data. Any other context also copies number, texts and
        /// element ids when obj is a furnishing record, replacing the current ids.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            RrxFurnishingObjectData pData = obj as RrxFurnishingObjectData;

            if (context == -3)
            {
                base.copyFrom(obj, -3);
                return;
            }

            base.copyFrom(obj, context);

            if (pData != null)
            {
                mnNumber = pData.mnNumber;
                msComments = pData.msComments;
                msTypeDescription = pData.msTypeDescription;
                msTypeUniqueId = pData.msTypeUniqueId;

                mElements.removeAll();
                for (int i = 0; i < pData.mElements.size(); i++)
                {
                    // Each item is cast back to RrxElementId, so the source list must hold only
                    // element ids.
                    RrxElementId elemId = (RrxElementId)(object)pData.mElements.getAt(i);
                    mElements.add(elemId);
                }
            }
        }

        /// <summary>
        /// Builds the furnishing group with number, comments and notes rows and always returns kOk
        /// when the collection and grid exist. The shared builder's status is not returned.
        /// </summary>
        public override ResultStatus createProperties(Jalranix.RrxData.RrxProperties.RrxPropertyArrayArray properties)
        {
            RrxPropertyArray propArray = null;
            if (properties == null || properties.DataGridView == null)
                return ResultStatus.kInvalidInput;
            
            createContextMenu(properties);
            RrxPropertyBase property = null;
            // The grid's highlight menu item is turned off only when the grid is an
            // RrxUiPropertyGridView.
            RrxUiPropertyGridView dataGrid = properties.DataGridView as RrxUiPropertyGridView;
            if (dataGrid != null)
            {
                // disable highlight in data grid for Furnishing
                dataGrid.enableMenuItem(MenuItems.kHighlight, false);
            }

            properties.createPropertyArray(ref propArray, RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kFurnitureSurface_PropGroup), 0);

            if (propArray != null)
            {
                createProperties(propArray, -1, 6, 0, -1, 4, 5, false);

                // Number
                property = RrxPropertyInteger.createProperty(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_PropNumber),
                            propArray, (int)EProperty.kNumber, false);
                // The range is closed on both ends, so 0 and 1000000 are accepted and 1000001 is
                // rejected.
                property.ValidationArray.add(new RrxDataValidationIntRange(0, 1000000, ValidationRangeType.kLeftClosedRightClosed, true, RrxEnums.Units.kInteger), property);

                // Comments
                RrxPropertyString.createProperty(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_Comments),
                        propArray, (int)EProperty.kComments, false);

                // Notes
                RrxPropertyString.createProperty(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_Notes),
                            propArray, (int)EProperty.kNotes, false);                
            }
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Returns kInvalidInput when the collection is null or the furnishing group is missing,
        /// and kOk after the base rows, number, comments and notes are written.
        /// </summary>
        public override ResultStatus setDataToDialog(Jalranix.RrxData.RrxProperties.RrxPropertyArrayArray properties, bool bAdd)
        {
            RrxPropertyParameters propertyParameters = null;
            if (properties == null)
                return ResultStatus.kInvalidInput;
            using (propertyParameters = new RrxPropertyParameters())
            {
                properties.beginSetingData(this, bAdd);
                RrxPropertyArray propArray = null;
                properties.getPropertyArray(ref propArray, RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kFurnitureSurface_PropGroup));
                if (propArray == null)
                    return ResultStatus.kInvalidInput;

                base.setDataToDialog(propArray, bAdd);
                propertyParameters.setIntValue(mnNumber, bAdd, false, false, null);
                RrxPropertyBase.setPropertyValue(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_PropNumber), propArray, propertyParameters);
                // Comments
                string tmp = msComments;
                // An empty or null comment is shown as a single space.
                if (string.IsNullOrEmpty(tmp))
                    tmp = " ";
                propertyParameters.setStringValue(tmp, bAdd, true, false);
                RrxPropertyBase.setPropertyValue(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_Comments), propArray, propertyParameters);

                // Notes
                tmp = msTypeDescription;
                if (string.IsNullOrEmpty(tmp))
                    tmp = " ";
                propertyParameters.setStringValue(tmp, bAdd, true, false);
                RrxPropertyBase.setPropertyValue(RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kSurfaceSubarea_Notes), propArray, propertyParameters);
                
            }
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Only the base properties are read back. Number and comments keep their stored values
        /// whatever is typed into the dialog.
        /// </summary>
        public override ResultStatus getDataFromDialog(Jalranix.RrxData.RrxProperties.RrxPropertyArrayArray properties)
        {          
            RrxPropertyArray propArray = null;
            if (properties == null)
                return ResultStatus.kInvalidInput;
            properties.beginGettingData(this);
            properties.getPropertyArray(ref propArray, RrxUi.RrxUiStringResources.getString(RrxUi.RrxUiStringResources.EStrings.kFurnitureSurface_PropGroup));
            if (propArray != null)
            {
                // base object handle common properties only
                base.getDataFromDialog(propArray);
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified )
		{
            return ResultStatus.kOk;
		}
		
		//!  Get a number that allows to identity which data class is this;
        public override MaterialType getMaterialType()
        {
			return MaterialType.kInvalid;
		}

        public override RoomSurfaceType getRoomSurfaceType()
        {
            return RoomSurfaceType.kInvalid;
        }

          /// <summary>
          /// Records whose mType is kNone need a resolvable first element; all other records always
          /// pass.
          /// </summary>
          public override ResultStatus validateData()
        {
            if (mType == SurfaceType.kNone)
            {
                if (Element == null)
                    return ResultStatus.kInvalidData;
            }

            return ResultStatus.kOk;
        }

        public override bool useFaceArray()
        {
            return false;
        }
        #endregion

        #region	RrxFurnishing
        public int Number
        {
            get
            {
                return mnNumber;
            }
            set
            {
                mnNumber = value;
            }
        }
        public string Comments
        {
            get
            {
                return msComments;
            }
            set
            {
                msComments = value;
            }
        }

        public string TypeDescription
        {
            get
            {
                return msTypeDescription;
            }
            set
            {
                msTypeDescription = value;
            }
        }

        public string TypeUniqueId
        {
            get
            {
                return msTypeUniqueId;
            }
            set
            {
                msTypeUniqueId = value;
            }
        }

        public RrxArray Elements
        {
            get
            {
                return mElements;
            }
            set
            {
                mElements = value;
            }
        }

        /// <summary>
        /// Returns the element of the first stored id, or null when the list is empty.
        /// </summary>
        public override Element Element
        {
            get
            {
                Element elem = null;
                if (mElements.size() != 0)
                {
                    elem = ((RrxElementId)(object)mElements.getAt(0)).getElement();
                }
                return elem;
            }
        }

        /// <summary>
        /// Every property is reported disabled, materials included, and the base rule is never
        /// consulted.
        /// </summary>
        protected override bool getPropertyEnabled(RrxSurfaceBaseData.EProperty prop)
        {
            switch (prop)
            {
                 case EProperty.kMaterials:
                    return false;
            }
            return false;
        }

          /// <summary>
          /// releaseResources runs before base.Dispose(true); the finally block makes sure the base
          /// is released even if that step throws.
          /// </summary>
          protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Dispose managed resources.
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
	}
}
