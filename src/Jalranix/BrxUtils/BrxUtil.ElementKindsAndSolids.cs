/*
 * Sorts Revit elements by built-in category, family and type data, and reads heights, elevations
 * and solid geometry from them for the other BrxUtil helpers. Most predicates follow one pattern:
 * they return false for a null element or null category, then compare Category.Id.IntegerValue
 * with one or two BuiltInCategory values, so missing data never makes them throw. The ElementId
 * overloads first resolve the id through BrxElementId.getElement and then handle nulls the same
 * way. The height and shaft routines read level-constraint parameters and offsets and add them
 * together. The getSolids overloads pass an element, id or geometry object down to a
 * three-argument overload, using geometry options taken from BrxBodyManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxUtils
{
    public partial class BrxUtil : BrxUtilDb
    {
        public BrxUtil() : base()
        {
        }

        //Category Specific
        public static bool isBasicRoof(Element elem)
        {
            // A roof counts as basic only when it passes isRoof and its type id resolves to a
            // RoofType that has a compound structure; if any link in that chain is missing, the
            // result is false.
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            if (!isRoof(elem))
                return false;

            //Check if root is a basic roof
            RoofType rt;
            ElementId rtId = elem.GetTypeId();

            if (rtId == null)
                return false;

            rt = elem.Document.GetElement(rtId) as RoofType;

            if (rt == null)
                return false;

            // The compound structure is the deciding test: a roof type that resolves but has no
            // compound structure gives false.
            return rt.GetCompoundStructure() != null;
        }

        /// <summary>
        /// Reads the open-space-between-stories parameter as an element id and returns true for any
        /// id other than InvalidElementId; an element without the parameter gives false.
        /// </summary>
        public static bool isMultiStoryStair(Element elem)
        {
            if (elem == null)
                return false;

            Parameter para = elem.get_Parameter(BuiltInParameter.STAIRS_IS_OPEN_SPACE_BETWEEN_STORIES);

            if (para == null)
                return false;

            // Only InvalidElementId counts as "not multi-story"; any other stored id, whatever it
            // refers to, gives true.
            return !(para.AsElementId() == ElementId.InvalidElementId);
        }

        public static bool isRoofSoffit(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoofSoffit);
        }

        public static bool isColumn(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns);
        }

        public static bool isColumnOrStructuralColumn(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            // Accepts either the architectural or the structural column category, combining
            // isColumn and isStructuralColumn in one check.
            return ((elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)|| (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns));
        }

        public static bool isRoomBoundary(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoomSeparationLines);
        }

        /// <summary>
        /// Same test as isStructuralFramingSystem below, written with a single combined null guard.
        /// </summary>
        public static bool isBeamSystem(Element element)
        {
            if (element != null && element.Category != null)
            {
                return (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingSystem);
            }

            return false;
        }

        public static bool isElementTruss(Element element)
        {
            if (element != null && element.Category != null)
            {
                return (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Truss);
            }

            return false;
        }

        public static bool isWindow(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows);
        }

        public static bool isDoor(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors);
        }

        public static bool isReveal(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Reveals);
        }

        public static bool isSweep(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sweeps);
        }

        /// <summary>
        /// Resolves the id, then treats a sweep as individual only when its HOST_ID_PARAM holds a
        /// non-null host id; unresolved ids, other categories and sweeps without that parameter all
        /// give false.
        /// </summary>
        public static bool isElementWallSweepIndividual(ElementId elemId)
        {
            Element elem = BrxElementId.getElement(elemId);

            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sweeps)
            {
                Parameter hostIdParam; //For invalid Built-In Parameter may throw
                hostIdParam = elem.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                if (hostIdParam != null)
                {
                    // The raw id is wrapped in a BrxElementId so its isNull check decides the
                    // result; the using block disposes the wrapper on both the return path and the
                    // fall-through path.
                    using (BrxElementId hostId = new BrxElementId(hostIdParam.AsElementId()))
                    {
                        if (hostId.isNull() == false)
                            return true;
                    }
                }
            }

            return false;
        }

        public static bool isGroupElement(Element elem)
        {
            if (elem == null)
                return false;

            // Compares the exact runtime type, so only Group itself matches and a type derived
            // from Group does not.
            return (elem.GetType() == typeof(Group));
        }

        public static bool isOpening(Element elem)
        {
            if (elem == null)
                return false;

            // A short-circuit OR over the opening categories stops at the first match, so the
            // order only affects how many checks run; the trailing false just closes the
            // expression, and when every test misses the result is false.
            return isShaftOpening(elem) ||
                   isCeilingOpening(elem) ||
                   isRoofOpening(elem) ||
                   isFloorOpening(elem) ||
                   isWallOpening(elem) ||
                   isColumnOpening(elem) ||
                   isStructuralFramingOpening(elem) ||
                   isGenericModelOpening(elem) ||
                   false;
        }

        public static bool isShaftOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ShaftOpening);
        }

        public static bool isCeilingOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CeilingOpening);
        }

        public static bool isFloorOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FloorOpening);
        }

        public static bool isRoofOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoofOpening);
        }

        public static bool isWallOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            // Wall openings accept both OST_WallOpening and the general OST_Opening category.
            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_WallOpening) || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Opening);
        }

        public static bool isColumnOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ColumnOpening);
        }

        public static bool isStructuralColumn(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns);
        }

        public static bool isStructuralFramingOpening(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingOpening);
        }

        public static bool isStructuralFraming(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming);
        }

        public static bool isStructuralFramingSystem(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingSystem);
        }

        public static bool isCurtainSystem(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            // Returns true for the walls category as well as for curtain systems, so any element
            // in the walls category passes this test.
            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls) || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainSystem);
        }

        public static bool isCurtainWallPanel(Element elem)
        {
            if (elem == null)
                return false;

            // Null category and non-panel categories both fall through to the final false.
            if (elem.Category != null && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallPanels)
            {
                return true;
            }

            return false;
        }

        public static bool isCurtainWallMullion(Element elem)
        {
            if (elem == null)
                return false;

            return (elem.Category != null && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallMullions);
        }

        public static bool isPart(Element elem)
        {
            if (elem == null)
                return false;

            if (elem.Category == null)
                return false;

            return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Parts);
        }

        /// <summary>
        /// Walks from FamilyInstance to Symbol to Family and returns the family's IsInPlace flag;
        /// an element that is not a FamilyInstance gives false without further checks.
        /// </summary>
        public static bool isElementInPlace(Element elem)
        {
            if (elem == null)
                return false;

            //If element is FamilyInstance...need to check the familyType for inPlace flag...
            FamilyInstance famInstance = elem as FamilyInstance;
            if (famInstance == null)
                return false;

            FamilySymbol famSymbol = famInstance.Symbol;
            if (famSymbol == null)
                return false;

            Family fam = famSymbol.Family;
            if (fam == null)
                return false;

            return fam.IsInPlace;
        }

        public static bool isElementInPlaceVoid(Element elem)
        {
            if (elem == null)
                return false;

            // Only in-place family instances go on to the geometry check, which keeps the body
            // manager call off every other element.
            if (!isElementInPlace(elem))
                return false;

            // Asks the body manager for the element's BrxSolidConst with a false second argument;
            // the result counts only if it exists and BrxSolidConst.isValid accepts it, and the
            // using block disposes it after the test.
            using (BrxSolidConst sc = BrxBodyManager.instance().getSolidConst(elem, false))
            {
                if (sc == null)
                    return false;

                return BrxSolidConst.isValid(sc);
            }
        }

        /// <summary>
        /// Resolves the id and matches either run or landing sketch lines; an unresolved id or
        /// missing category gives false.
        /// </summary>
        public static bool isRunOrLandingSketchLine(ElementId id)
        {
            Element elem = BrxElementId.getElement(id);

            if (elem != null && elem.Category != null)
            {
                return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SketchLineRun) || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SketchLineLanding);
            }

            return false;
        }

        public static bool isBoundarySketchLine(ElementId id)
        {
            Element elem = BrxElementId.getElement(id);

            if (elem != null && elem.Category != null)
            {
                return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SketchLineBoundary);
            }

            return false;
        }

        public static bool isSketchOrRiserLine(ElementId id)
        {
           /* Category (Builtin::ID int32) are enums (BuiltInCategory.OST_  xx )
            OST_Lines = -2000045,
            OST_Riser = -2000068,*/


            Element elem = BrxElementId.getElement(id);

            if (elem != null && elem.Category != null)
            {
                // Matches generic lines as well as risers, so every element that isRiserLine
                // accepts is accepted here too.
                return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Lines) || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Riser);
            }

            return false;
        }

        public static bool isRiserLine(ElementId id)
        {
            Element elem = BrxElementId.getElement(id);

            if (elem != null && elem.Category != null)
            {
                 return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Riser);
            }

            return false;
        }

        public static bool isStairsRailing(ElementId id)
        {
            Element elem = BrxElementId.getElement(id);

            if (elem != null && elem.Category != null)
            {
                return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StairsRailing);
            }

            return false;
        }

        /// <summary>
        /// Appends the resolved elements to the caller's array without clearing it first; null ids
        /// and ids that do not resolve are skipped silently, and a repeated id is appended again.
        /// </summary>
        public static ResultStatus convertElementIdsToElementArray(ICollection<ElementId> elementIds, ElementArray elements)
        {
            ResultStatus returnStatus = ResultStatus.kOk;

            // A null collection or a null target array is the only case that gives kInvalidInput;
            // every other path returns kOk, even when nothing was appended.
            if (elementIds == null ||
               elements == null)
                return ResultStatus.kInvalidInput;

            foreach (ElementId elementId in elementIds)
            {
                if (elementId == null)
                    continue;

                Element elem = BrxElementId.getElement(elementId);
                if (elem == null)
                    continue;

                elements.Append(elem);
            }

            return returnStatus;
        }

        /// <summary>
        /// Fills the bottom and top elevations and returns the height, for walls and columns only;
        /// every other category, and null input, returns 0 with both refs already reset to 0.
        /// </summary>
        public static double getElementHeight(Element elem, ref double dBottomElevation, ref double dTopElevation)
        {
            double dHeight = 0.0;

            dBottomElevation = 0.0;
            dTopElevation = 0.0;

            if (elem == null)
                return 0.0;

            if (elem.Category == null)
                return 0.0;

            if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
            {
                Parameter baseWall = elem.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                // The IntegerValue > 0 test skips InvalidElementId (-1) and any other non-positive
                // id, leaving the bottom at 0 before the offset is added.
                if (baseWall != null && baseWall.AsElementId().IntegerValue > 0)
                {
                    Level lvl = BrxElementId.getElement(baseWall.AsElementId()) as Level;
                    if (lvl != null)
                        dBottomElevation = lvl.Elevation;
                }

                Parameter p = elem.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                // The base offset is added even when no base level was found, so the bottom then
                // equals the offset alone.
                if (p != null)
                    dBottomElevation += p.AsDouble();

                Parameter topWall = elem.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                // With a top level the height is the difference of the two elevations; for
                // example, base level 10 plus base offset 1 gives a bottom of 11, top level 20
                // plus top offset -2 gives a top of 18, and the height is 7.
                if (topWall != null && topWall.AsElementId().IntegerValue > 0)
                {
                    Level lvl = BrxElementId.getElement(topWall.AsElementId()) as Level;
                    if (lvl != null)
                    {
                        dTopElevation = lvl.Elevation;
                    }

                    p = elem.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                    if (p != null)
                        dTopElevation += p.AsDouble();

                    dHeight = dTopElevation - dBottomElevation;
                }
                else
                {
                    // An unconnected wall takes its height straight from the user height
                    // parameter; dTopElevation stays 0 in this case and is not set to bottom plus
                    // height.
                    p = elem.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    if (p != null)
                        dHeight = p.AsDouble();
                }
            }
            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                // Columns repeat the wall logic with the family base and top level parameters,
                // though the variable names still refer to walls.
                Parameter baseWall = elem.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                if (baseWall != null && baseWall.AsElementId().IntegerValue > 0)
                {
                    Level lvl = BrxElementId.getElement(baseWall.AsElementId()) as Level;
                    if (lvl != null)
                        dBottomElevation = lvl.Elevation;
                }

                Parameter p = elem.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                if (p != null)
                    dBottomElevation += p.AsDouble();

                Parameter topWall = elem.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                // A column without a valid top level keeps a height of 0 and a top elevation of 0,
                // because there is no fallback to an unconnected height here.
                if (topWall != null && topWall.AsElementId().IntegerValue > 0)
                {
                    Level lvl = BrxElementId.getElement(topWall.AsElementId()) as Level;
                    if (lvl != null)
                    {
                        dTopElevation = lvl.Elevation;
                    }

                    p = elem.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
                    if (p != null)
                        dTopElevation += p.AsDouble();

                    dHeight = dTopElevation - dBottomElevation;
                }
            }

            return dHeight;
        }

        /// <summary>
        /// Convenience overload for callers that need only the height; the two elevations are
        /// computed and then discarded.
        /// </summary>
        public static double getElementHeight(Element elem)
        {
            double Bottom = 0.0;
            double Top = 0.0;
            return getElementHeight(elem, ref Bottom, ref Top);
        }

        /// <summary>
        /// The opening must not be null because it is dereferenced without a check. Elevations come
        /// from Level.ProjectElevation, whereas getElementHeight uses Level.Elevation. The method
        /// returns kOk on every path.
        /// </summary>
        public static ResultStatus getShaftTopAndBotttomElevation(Element opening, ref double dShaftOpeningTopElevation, ref double dShaftOpeningBottomElevation)
        {
            ResultStatus returnStatus = ResultStatus.kOk;

            dShaftOpeningTopElevation = 0.0;
            dShaftOpeningBottomElevation = 0.0;


            Parameter baseConstraintPara = opening.get_Parameter(BuiltInParameter.OPENING_BASE_CONSTRAINT);
            if (baseConstraintPara != null)
            {
                Element baseConstraint1 = BrxElementId.getElement(baseConstraintPara.AsElementId());
                if (baseConstraint1 != null)
                {
                    //check if the base Constraint is level
                    if (baseConstraint1.GetType() == typeof(Level))
                    {
                        Level level = baseConstraint1 as Level;
                        //get the Elevation
                        if (level != null)
                            dShaftOpeningBottomElevation = level.ProjectElevation;
                    }
                }
            }


            Parameter baseOffsetPara = opening.get_Parameter(BuiltInParameter.OPENING_BASE_OFFSET);
            // The base offset is added whether or not a base level was found.
            if (baseOffsetPara != null)
                dShaftOpeningBottomElevation = baseOffsetPara.AsDouble() + dShaftOpeningBottomElevation;

            Parameter topConstraintPara = opening.get_Parameter(BuiltInParameter.OPENING_TOP_CONSTRAINT);
            if (topConstraintPara != null)
            {
                // When the top constraint resolves, the top is the level's elevation plus the top
                // offset; when it does not resolve, the top is the bottom plus OPENING_HEIGHT. For
                // example, base 10 plus offset 0.5 with a height of 12 gives a top of 22.5.
                Element topConstraint = BrxElementId.getElement(topConstraintPara.AsElementId());
                if (topConstraint!=null)
                {
                    //Check if the top Constraint is level
                    if(topConstraint.GetType() == typeof(Level))
                    {
                        Level level = topConstraint as Level;
                        //Get the Elevation
                        if(level!=null)
                          dShaftOpeningTopElevation = level.ProjectElevation;
                    }

                    //Top Offset is dependant on Top Constraint. So it is inside of top constraint parameter block
                    topConstraintPara = opening.get_Parameter(BuiltInParameter.OPENING_TOP_OFFSET);
                    if (topConstraintPara != null)
                        dShaftOpeningTopElevation = topConstraintPara.AsDouble() + dShaftOpeningTopElevation;
                }
                else
                {
                     // This branch depends on dShaftOpeningBottomElevation already including the
                     // base offset, which is why the bottom is computed before the top.
                     topConstraintPara = opening.get_Parameter(BuiltInParameter.OPENING_HEIGHT);
                    if (topConstraintPara != null)
                        dShaftOpeningTopElevation = topConstraintPara.AsDouble() + dShaftOpeningBottomElevation;
                }
            }
            // If the opening has no top-constraint parameter at all, the top elevation stays 0.
            return returnStatus;
        }

        /// <summary>
        /// Maps view.ViewType to a localized label from the kBrxBase resource manager, checking
        /// each type in turn; a null view gives an empty string, and any type not listed falls
        /// through to a fixed, unlocalized text.
        /// </summary>
        public static string getViewTypeAsString(View view)
        {
            if (view == null)
                return String.Empty;

            string viewTypeString = string.Empty;
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

            if (ViewType.FloorPlan == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Floor");
            else if (ViewType.CeilingPlan == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Ceiling");
            else if (ViewType.Elevation == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Elevation");
            else if (ViewType.ThreeD == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_3d");
            else if (ViewType.Schedule == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Schedule");
            else if (ViewType.DrawingSheet == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_DrawingSheet");
            else if (ViewType.Report == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Report");
            else if (ViewType.DraftingView == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_DraftingView");
            else if (ViewType.Legend == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Legend");
            else if (ViewType.EngineeringPlan == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_EngineeringPlan");
            else if (ViewType.AreaPlan == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_AreaPlan");
            else if (ViewType.Section == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Section");
            else if (ViewType.Detail == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Detail");
            else if (ViewType.CostReport == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_CostReport");
            else if (ViewType.LoadsReport == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_LoadsReport");
            else if (ViewType.PresureLossReport == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_PresureLossReport");
            else if (ViewType.ColumnSchedule == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_ColumnSchedule");
            else if (ViewType.PanelSchedule == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_PanelSchedule");
            else if (ViewType.Walkthrough == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Walkthrough");
            else if (ViewType.Rendering == view.ViewType)
                viewTypeString = resourceManager.getString("ViewType_Rendering");
            else
                viewTypeString = "UnKnOwN ViEw TyPe";
            
            return viewTypeString;
        }

        /// <summary>
        /// The normal is normalized first, so a non-unit plane normal still moves the point by a
        /// true distance; for example, a plane with origin (0,0,5) and normal (0,0,1) maps point
        /// (1,2,8) to (1,2,5), because the dot product 8 minus the origin distance 5 gives 3.
        /// </summary>
        public static XYZ projectPointOnPlane(XYZ point, Plane plane)
        {
            XYZ origin = XYZ.Zero;
            XYZ normal = plane.Normal.Normalize();

            double distPointToPlane = point.DotProduct(normal) - plane.Origin.DistanceTo(origin);

            // The point is moved back along the unit normal by distPointToPlane; the plane origin
            // only enters through its distance from the world origin, not its direction.
            return point - (distPointToPlane * normal);
        }

        /// <summary>
        /// Fixes the boolean flag of the three-argument overload to false; the other getSolids
        /// overloads all end up here.
        /// </summary>
        public static ResultStatus getSolids(GeometryObject pGeoObj, List<Solid> solids)
        {
            return getSolids(pGeoObj, false, solids);
        }

        public static List<Solid> getSolids(GeometryObject geometryObject)
        {
            List<Solid> solids = new List<Solid>();
            // The returned status is ignored, so the caller gets whatever solids were collected,
            // possibly an empty list.
            getSolids(geometryObject, solids);
            return solids;
        }

        public static List<Solid> getSolids(ElementId elemId)
        {
            // The resolved element is passed on as it is, so an id that does not resolve reaches
            // the Element overload as null.
            return getSolids(BrxElementId.getElement(elemId));
        }

        public static List<Solid> getSolids(Element elementRef)
        {
            // Geometry is read with the options shared through BrxBodyManager; the element must
            // not be null because get_Geometry is called on it directly.
            Options op = BrxBodyManager.instance().getGeometryOptions();
            GeometryElement geometryElement = elementRef.get_Geometry(op);
            List<Solid> solids = new List<Solid>();
            getSolids(geometryElement, solids);
            return solids;
        }

        /// <summary>
        /// Collects solids from a geometry element: top-level objects are cast to Solid, and each
        /// GeometryInstance is expanded through its symbol geometry. Valid solids are appended to
        /// the caller's list without clearing it.
        /// </summary>
        public static ResultStatus getSolidsFromSymbolGeometry(GeometryElement pGeoElem, List<Solid> solids)
        {

            foreach (GeometryObject geomObj in pGeoElem)
            {
                GeometryInstance geomInstance = geomObj as GeometryInstance;
                if(geomInstance == null)
                {
                    Solid solid = geomObj as Solid;
                    // Top-level objects that are not instances go straight to the isValid test,
                    // with no null check after the cast, unlike the symbol loop below.
                    if(solid.isValid())
                    {
                        solids.Add(solid);
                    }
                }
                else
                {
                    // GetSymbolGeometry returns the family symbol's geometry in the symbol's own
                    // coordinates, so these solids do not include the instance's placement
                    // transform.
                    GeometryElement geomElem = geomInstance.GetSymbolGeometry();
                    if (geomElem == null)
                        continue;

                    // Only one level is expanded: a GeometryInstance nested inside the symbol
                    // geometry fails the Solid cast and is skipped.
                    foreach (GeometryObject symObj in geomElem)
                    {
                        Solid solid = symObj as Solid;
                        if (solid == null)
                            continue;
                        if (solid.isValid())
                        {
                            solids.Add(solid);
                        }
                    }
                }

            }
            // The method returns kOk on every path, whether or not any solid was added.
            return ResultStatus.kOk;
        }

    }
}
