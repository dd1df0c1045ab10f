/*
 * Finds furnishing elements that sit inside each room's bounding box and adds them to that room's
 * quantity data, and separately merges matching furnishing records into one. run calls
 * runAlgorithm, which reads the current calculation style. For each furniture type enabled in its
 * calculation range, it collects that category's instances from the active document with
 * getCategoryFromDocument and keeps those whose location point PointInside places within the room
 * box. After that pass, run asks the calculation manager to update the style and returns that
 * status. groupFurnishingObjects is static and works on any array of furnishing records, and
 * getDocumentForLinkInstance finds the open document behind a link instance by comparing file
 * paths.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    public class RrxAlgorithmComputeFurnishingObjects : RrxAlgorithmStandard
    {
        #region Constructors
        public RrxAlgorithmComputeFurnishingObjects()
        {
        }
        #endregion

        #region Public member functions
        /// <summary>
        /// Compares each open document's PathName with the user-visible form of the link type's
        /// absolute path, and writes the first match to doc. A null instance and a path with no
        /// matching open document both return kOk with doc left as passed in. Only a link type
        /// without an external file reference returns kNotSet.
        /// </summary>
        public ResultStatus getDocumentForLinkInstance(RevitLinkInstance instance, ref Document doc)
        {
            ResultStatus res = ResultStatus.kOk;
            if (instance == null)
                return res;
            ElementId typeId = instance.GetTypeId();
            RevitLinkType linkType = RrxContext.currentContext().document().GetElement(typeId) as RevitLinkType;
            ExternalFileReference extRef = linkType.GetExternalFileReference();
            if (extRef == null)
            {
                return ResultStatus.kNotSet;
            }
            string filePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(extRef.GetAbsolutePath());
            foreach (Document linkDoc in RrxContext.currentContext().application().Documents)
            {
                if (linkDoc.PathName.Equals(filePath))
                {
                    doc = linkDoc;
                    return res;
                }
            }
            return res;
        }

        /// <summary>
        /// Appends every non-type instance of the category in doc, so callers can pass a fresh list
        /// or gather several categories into one list. With a null list nothing is added and kOk is
        /// still returned.
        /// </summary>
        public ResultStatus getCategoryFromDocument(BuiltInCategory category, Document doc, List<Element> elements)
        {
            ResultStatus res = ResultStatus.kOk;

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            if (collector == null)
            {
                return ResultStatus.kNotSet;
            }
            collector.WhereElementIsNotElementType()
                .OfCategory(category);

            if (elements != null)
            {
                foreach (Element elem in collector.ToElements())
                {
                    elements.Add(elem);
                }
            }

            return res;
        }

        /// <summary>
        /// The box is closed on all six faces, so a point exactly on Min or Max counts as inside.
        /// For a box from (0,0,0) to (10,8,3), the point (10,4,1) is inside while (10.01,4,1) is
        /// outside.
        /// </summary>
        public bool PointInside(RrxBoundingBoxXYZ box, XYZ point)
        {
            return !(point.X < box.Min.X || point.X > box.Max.X ||
                     point.Y < box.Min.Y || point.Y > box.Max.Y ||
                     point.Z < box.Min.Z || point.Z > box.Max.Z);
        }

        /// <summary>
        /// Merges records that describe the same kind of object into the first such record, then
        /// rebuilds objects from the records that remain. A pair merges when Type matches, neither
        /// has the kFirst flag, both family names and both type names are non-empty and equal, and
        /// Comments are equal. The absorbed index goes into added, so it is skipped later both as a
        /// target and as a source. Example: three records of family Chair, type A, same comments,
        /// Number 1 each, become one record with Number 3, all their QuantityIds, and the element
        /// ids of the two absorbed records added to its Elements.
        /// </summary>
        public static ResultStatus groupFurnishingObjects(ref RrxArray objects)
        {
            ResultStatus res = ResultStatus.kOk;

            using (RrxArray arr = new RrxArray())
            using (RrxArray added = new RrxArray())
            {
                Element elem1 = null;
                string value1 = null;
                string valueElemType1 = null;
                int size = objects.size();
                for (int i = 0; i < size; i++)
                {
                    RrxFurnishingObjectData furnishingObj1 = objects.getAt(i) as RrxFurnishingObjectData;
                    if (furnishingObj1 == null)
                        continue;

                    // The family name is read before the null-element check. A record with a null
                    // element is skipped below and does not reach the result.
                    RrxUiUtil.getElementFamilyName(furnishingObj1.Element, ref value1);

                    elem1 = null;
                    if (furnishingObj1.Element != null)
                    {
                        if (furnishingObj1.Element.GetTypeId() != null)
                            elem1 = furnishingObj1.Element.Document.GetElement(furnishingObj1.Element.GetTypeId());
                        if (elem1 != null)
                        {
                            valueElemType1 = elem1.Name;
                        }
                    }
                    else
                    {
                        continue;
                    }

                    // Records already absorbed, and records with the kFirst flag, leave here
                    // before arr.add, so neither is carried into the rebuilt array. Flagged
                    // records are also never absorbed by the inner loop.
                    if (added.find(i) || furnishingObj1[RoomSurfaceModifiedFields.kFirst])
                    {
                        continue;
                    }

                    for (int j = 0; j < size; j++)
                    {
                        if (added.find(j) || j == i)
                        {
                            continue;
                        }
                        RrxFurnishingObjectData furnishingObj2 = objects.getAt(j) as RrxFurnishingObjectData;
                        if (furnishingObj2 == null || furnishingObj2.Element == null)
                            continue;

                        if (furnishingObj2.Type != furnishingObj1.Type ||
                            furnishingObj2[RoomSurfaceModifiedFields.kFirst])
                        {
                            continue;
                        }

                        string value2 = null;
                        string valueElemType2 = null;
                        RrxUiUtil.getElementFamilyName(furnishingObj2.Element, ref value2);

                        Element elem2 = null;
                        if (furnishingObj2.Element.GetTypeId() != null)
                            elem2 = furnishingObj2.Element.Document.GetElement(furnishingObj2.Element.GetTypeId());
                        if (elem2 != null)
                        {
                            valueElemType2 = elem2.Name;
                        }

                        // When any of the four names is empty the pair is left unmerged, so
                        // records lacking a family or type name stay as separate entries.
                        if (!String.IsNullOrEmpty(value1) &&
                            !String.IsNullOrEmpty(valueElemType1) &&
                            !String.IsNullOrEmpty(value2) &&
                            !String.IsNullOrEmpty(valueElemType2))
                        {
                            if (value1 != value2 || 
                                valueElemType1 != valueElemType2 ||
                                furnishingObj2.Comments != furnishingObj1.Comments)
                            {
                                continue;
                            }
                            // group the objects
                            {
                                furnishingObj1.Number += furnishingObj2.Number;
                                for (int id = 0; id < furnishingObj2.QuantityIds.Count; id++)
                                {
                                        furnishingObj1.QuantityIds.Add(furnishingObj2.QuantityIds[id]);
                                }
                                RrxElementId elementId = new RrxElementId();
                                elementId.setElement(furnishingObj2.Element);
                                furnishingObj1.Elements.add(elementId);
                            }
                            added.add(j);
                        }
                    }
                    arr.add(furnishingObj1);
                }
                // objects is emptied and refilled in the order the surviving records were first
                // met. formatName receives the partly rebuilt objects array, so each record is
                // formatted against the records already re-added before it.
                objects.removeAll();
                int newArrSize = arr.size();
                for (int i = 0; i < newArrSize; i++)
                {
                    RrxFurnishingObjectData furnishingObj = arr.getAt(i) as RrxFurnishingObjectData;
                    if (furnishingObj != null)
                    {
                        furnishingObj.formatName(objects, -1);
                        objects.add(arr.getAt(i));
                    }
                }
            }
            return ResultStatus.kOk;
        }
        #endregion

        // The categories of the furniture types, in FurnitureType order (kFirst is kCasework).
        private static readonly BuiltInCategory[] mFurnitureCategories = {
            BuiltInCategory.OST_Casework, BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures,
            BuiltInCategory.OST_Entourage, BuiltInCategory.OST_Furniture, BuiltInCategory.OST_FurnitureSystems,
            BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_Parking,
            BuiltInCategory.OST_Planting, BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Site,
            BuiltInCategory.OST_SpecialityEquipment };

        /// <summary>
        /// Adds to each room's quantity data the furnishing objects placed inside the room's box,
        /// of the furniture types the calculation range selects.
        /// </summary>
        private ResultStatus runAlgorithm()
        {
            // A missing style is the only failure. When furniture objects are not selected for
            // calculation, the method succeeds without touching any room.
            RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
            if (style == null)
                return ResultStatus.kFail;
            if (!style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFurnitureObjects))
                return ResultStatus.kOk;
            Document doc = RrxContext.currentContext().document();
            for (int index = 0; index < style.RoomQuantityDataArray.size(); index++)
            {
                RrxRoomQuantityData data = style.RoomQuantityDataArray.getAt(index) as RrxRoomQuantityData;
                // get_BoundingBox(null) asks for the model-space box rather than a view's box.
                // Rooms without data, without a Room, or without a box are skipped.
                BoundingBoxXYZ roomBox = data == null || data.Room == null ? null : data.Room.get_BoundingBox(null);
                if (roomBox == null)
                    continue;
                using (RrxBoundingBoxXYZ box = new RrxBoundingBoxXYZ())
                {
                    box.add(roomBox.Min);
                    box.add(roomBox.Max);
                    // The loop index maps to FurnitureType as an offset from kFirst, so index 0
                    // checks kCasework and mFurnitureCategories must keep the enum's order. Each
                    // enabled category is collected again for every room.
                    for (int type = 0; type < mFurnitureCategories.Length; type++)
                    {
                        if (!style.CalculationRangeStyle[(FurnitureType)(type + (int)FurnitureType.kFirst)])
                            continue;
                        List<Element> elements = new List<Element>();
                        getCategoryFromDocument(mFurnitureCategories[type], doc, elements);
                        foreach (Element elem in elements)
                        {
                            // Only elements placed by a single point are tested; elements with a
                            // curve location or no location are never added. An element whose
                            // point lies in several room boxes is added to each of those rooms.
                            LocationPoint location = elem.Location as LocationPoint;
                            if (location == null || !PointInside(box, location.Point))
                                continue;
                            RrxFurnishingObjectData furnishingData = null;
                            data.addFurnishingObjects(elem, SurfaceType.kSurfaceAreaAutomatic, ref furnishingData);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        #region Override Functions
        public override ResultStatus run()
        {
            // The status of runAlgorithm is dropped. run reports only updateCalculationStyle's
            // result, which runs even when runAlgorithm returned kFail.
            runAlgorithm();
            return RrxRoomQuantityCalculationManager.instance().updateCalculationStyle();
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Both branches end in base.Dispose, and the finally makes it run with true when
        /// disposing. This class holds nothing of its own to release.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    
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
