/*
 * Revit document helpers for the area calculation. They check that the room tag family is loaded
 * with a type carrying the room-group parameter, place family instances, and colour elements by
 * sending single elements to setElementsColor. They also gather element type ids and look up
 * levels by height or by name. They share no state; each reads the document or view from
 * DrxContext.currentContext() at call time, so results follow whichever context is current.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// The helpers the area calculation calls.
    /// </summary>
    public partial class DrxUtil
    {
        /// <summary>
        /// kOk when the room tag family is loaded and one of its types carries the room-group
        /// parameter.
        /// </summary>
        public static ResultStatus roomFamilyWithRoomGroupParamIsLoaded()
        {
            DrxFamily roomFamily = DrxRoomManager.instance().RoomTagMap.RoomFamily;
            if (roomFamily == null || !roomFamily.isFamilyLoaded() || roomFamily.DBFamily == null)
                return ResultStatus.kNotFound;
            DrxParameterDefinitionShared definition = null;
            // The parameter is matched on each type by the name of its shared definition, so a
            // failed definition lookup ends the check as kNotFound.
            if (DrxParametersManager.instance().getParameterDefinition(Parameters.kParACIRoomGroupName, ref definition) != ResultStatus.kOk || definition == null)
                return ResultStatus.kNotFound;
            Document document = DrxContext.currentContext().document();
            foreach (ElementId typeId in roomFamily.DBFamily.GetFamilySymbolIds())
            {
                Element type = document.GetElement(typeId);
                if (type != null && type.LookupParameter(definition.Name) != null)
                    return ResultStatus.kOk;
            }
            return ResultStatus.kNotFound;
        }

        public static ResultStatus createFamilyInstance(XYZ location, FamilySymbol famSym, Level level, StructuralType structuralType, ref FamilyInstance familyInstance)
        {
            if (famSym == null || location == null)
                return ResultStatus.kError;
            familyInstance = null;
            // Revit requires an active family symbol before an instance can be placed; if
            // activation leaves it inactive, the call stops with kFail and familyInstance null.
            if (!famSym.IsActive)
                famSym.Activate();
            if (!famSym.IsActive)
                return ResultStatus.kFail;
            Document document = DrxContext.currentContext().document();
            // With a level the instance is placed on that level; without one, the overload that
            // takes no level is used.
            familyInstance = level != null
                ? document.Create.NewFamilyInstance(location, famSym, level, structuralType)
                : document.Create.NewFamilyInstance(location, famSym, structuralType);
            return ResultStatus.kOk;
        }

        public static ResultStatus setElementColor(Element elem, Colors color, View view)
        {
            if (elem == null)
                return ResultStatus.kNullReference;
            // The single element is wrapped in a one-item array so both overloads share
            // setElementsColor, and the using block disposes the array after that call returns.
            using (ElementArray elems = new ElementArray())
            {
                elems.Append(elem);
                return setElementsColor(elems, color, view);
            }
        }

        public static ResultStatus setElementColor(Element elem, Colors color)
        {
            return setElementColor(elem, color, DrxContext.currentContext().view());
        }

        /// <summary>
        /// Appends the type of each element (last to first, repeats kept).
        /// </summary>
        public static ResultStatus getElementTypes(DrxElementIdArray elementIds, DrxElementIdArray elementTypeIds)
        {
            if (elementIds == null || elementTypeIds == null)
                return ResultStatus.kError;
            // Walking from the last index down means elementTypeIds receives the types in reverse
            // order. A null element is skipped; an element with no type gives
            // ElementId.InvalidElementId, which is not null and is appended.
            for (int i = elementIds.Size - 1; i >= 0; --i)
            {
                Element el = elementIds.getElementAt(i);
                ElementId typeId = el?.GetTypeId();
                if (typeId != null)
                    elementTypeIds.add(typeId);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The highest level at or below the height; null when every level is above it.
        /// </summary>
        public static Level getLevelAtHeight(double height)
        {
            Level found = null;
            foreach (Element elem in new FilteredElementCollector(DrxContext.currentContext().document()).OfClass(typeof(Level)))
            {
                Level level = elem as Level;
                if (level == null)
                    continue;
                // A level counts when its elevation is not above height under DrxUtilDb.compare's
                // tolerance, and the highest such level is kept. Example: levels at 0, 3 and 6
                // with height 4 keep 0, then 3, and skip 6.
                if (DrxUtilDb.compare(level.ProjectElevation, height) != CompareStatus.kBigger && (found == null || level.ProjectElevation > found.ProjectElevation))
                    found = level;
            }
            return found;
        }

        public static XYZ midPoint(XYZ point1, XYZ point2)
        {
            if (point1 == null || point2 == null)
                return null;
            // Component-wise average, for example (0,0,0) and (2,4,6) give (1,2,3).
            return new XYZ((point1.X + point2.X) * 0.5, (point1.Y + point2.Y) * 0.5, (point1.Z + point2.Z) * 0.5);
        }

        /// <summary>
        /// The level of the current document with that name; null when there is none.
        /// </summary>
        public static ResultStatus getLevelByName(string name, ref Level level)
        {
            level = null;
            foreach (Element elem in new FilteredElementCollector(DrxContext.currentContext().document()).OfClass(typeof(Level)))
            {
                // Names compare with exact, case-sensitive string equality, and the first match in
                // collector order wins.
                if (elem.Name == name)
                {
                    level = elem as Level;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }
    }
}
