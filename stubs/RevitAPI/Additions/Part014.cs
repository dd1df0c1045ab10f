// Revit API stand-in: members part 014 calls.
namespace Autodesk.Revit.DB
{
    public partial class Wall
    {
        /// <summary>The stacked wall this wall is a member of; InvalidElementId for a wall on its own.</summary>
        public ElementId StackedWallOwnerId { get; internal set; } = ElementId.InvalidElementId;

        public bool IsStackedWallMember => StackedWallOwnerId != null && StackedWallOwnerId != ElementId.InvalidElementId;
    }
}
