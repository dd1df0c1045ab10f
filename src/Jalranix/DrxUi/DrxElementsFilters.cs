/*
 * Selection filters that decide which picked elements are accepted. Each filter rejects null and
 * compares exact runtime types with GetType(), so subclasses of the listed types are rejected.
 * Filters that take lines also ask the room manager to exclude lines that are representation lines
 * or part of a representation group.
 */
namespace Jalranix.DrxUi {
    using System;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    public class DrxRoomsAndRoomGroupsElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts rooms, room tags, and annotation symbols that the room group manager reports as
        /// a room group. The manager is asked only about annotation symbols, and any answer other
        /// than kYes rejects the element.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if ((type != typeof(Autodesk.Revit.DB.Architecture.Room))
                && (type != typeof(Autodesk.Revit.DB.Architecture.RoomTag))
                && ((type != typeof(AnnotationSymbol)) || (Jalranix.DrxDataManagers.DrxRoomGroupManager.instance().isRoomGroup(element) != Jalranix.DrxEnums.YesNo.kYes))) {
                return false;
            }
            return true;
        }
    }

    public class DrxRoomsElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts rooms and room tags only; unlike the previous filter, room groups are excluded.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if ((type != typeof(Autodesk.Revit.DB.Architecture.Room))
                && (type != typeof(Autodesk.Revit.DB.Architecture.RoomTag))) {
                return false;
            }
            return true;
        }
    }

    public class DrxRoomGroupsElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts only annotation symbols that the room group manager confirms as room groups.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            if ((element.GetType() == typeof(AnnotationSymbol)) && (Jalranix.DrxDataManagers.DrxRoomGroupManager.instance().isRoomGroup(element) == Jalranix.DrxEnums.YesNo.kYes)) {
                return true;
            }
            return false;
        }
    }

    public class DrxSubRoomElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts model lines and model arcs unless the room manager marks them as representation
        /// lines or as members of a representation group; detail lines and arcs are rejected.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if (((type == typeof(Autodesk.Revit.DB.ModelLine)) || (type == typeof(Autodesk.Revit.DB.ModelArc))) && !Jalranix.DrxDataManagers.DrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element)) {
                return true;
            }
            return false;
        }
    }

    public class DrxGFAAutomaticDetectionElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts walls, curtain systems, and model or detail lines and arcs that are not
        /// representation lines. For example, a wall passes without the room manager being asked, a
        /// detail arc that is not a representation passes, and a model line that is a
        /// representation fails.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if ((((type != typeof(Autodesk.Revit.DB.ModelLine))
                        && (type != typeof(Autodesk.Revit.DB.ModelArc))
                        && (type != typeof(Autodesk.Revit.DB.DetailLine))
                        && (type != typeof(Autodesk.Revit.DB.DetailArc)))
                    || Jalranix.DrxDataManagers.DrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element))
                && (type != typeof(Autodesk.Revit.DB.Wall))
                && (type != typeof(Autodesk.Revit.DB.CurtainSystem))) {
                return false;
            }
            return true;
        }
    }

    public class DrxGFAClosedContoursElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts model and detail lines and arcs that are neither representation lines nor in a
        /// representation group.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if (((type == typeof(Autodesk.Revit.DB.ModelLine))
                    || (type == typeof(Autodesk.Revit.DB.ModelArc))
                    || (type == typeof(Autodesk.Revit.DB.DetailLine))
                    || (type == typeof(Autodesk.Revit.DB.DetailArc))) && !Jalranix.DrxDataManagers.DrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element)) {
                return true;
            }
            return false;
        }
    }

    public class DrxCFAConstructionElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Accepts walls, curtain systems, and family instances in the columns or structural
        /// columns category. The category is read only for family instances, so elements of other
        /// types never touch element.Category.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if (((type != typeof(Autodesk.Revit.DB.Wall))
                    && (((type != typeof(Autodesk.Revit.DB.FamilyInstance)) || (element.Category.Id.IntegerValue != (int)Autodesk.Revit.DB.BuiltInCategory.OST_Columns)))
                    && (((type != typeof(Autodesk.Revit.DB.FamilyInstance)) || (element.Category.Id.IntegerValue != (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns)))
                    && (type != typeof(Autodesk.Revit.DB.CurtainSystem)))) {
                return false;
            }
            return true;
        }
    }

    public class DrxCFAClosedContoursElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Applies the same test as the GFA closed contour filter.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if (((type == typeof(Autodesk.Revit.DB.ModelLine))
                    || (type == typeof(Autodesk.Revit.DB.ModelArc))
                    || (type == typeof(Autodesk.Revit.DB.DetailLine))
                    || (type == typeof(Autodesk.Revit.DB.DetailArc))) && !Jalranix.DrxDataManagers.DrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element)) {
                return true;
            }
            return false;
        }
    }

    public class DrxCFAAutomaticDetectionElementsFilter : DrxPromptElementsFilterNoReference {
        /// <summary>
        /// Applies the same test as the closed contour filters: model or detail lines and arcs that
        /// are not representation lines.
        /// </summary>
        public override bool AllowElement(Autodesk.Revit.DB.Element element) {
            if (element == null) {
                return false;
            }
            Type type = element.GetType();
            if (((type == typeof(Autodesk.Revit.DB.ModelLine))
                    || (type == typeof(Autodesk.Revit.DB.ModelArc))
                    || (type == typeof(Autodesk.Revit.DB.DetailLine))
                    || (type == typeof(Autodesk.Revit.DB.DetailArc))) && !Jalranix.DrxDataManagers.DrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element)) {
                return true;
            }
            return false;
        }
    }
}
