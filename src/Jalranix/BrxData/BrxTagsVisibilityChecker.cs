namespace Jalranix.BrxData
{
    /// <summary>
    /// Says whether the quantity id tag of an element is shown; the module's checker decides it
    /// from its options.
    /// </summary>
    public abstract class BrxTagsVisibilityChecker
    {
        public abstract unsafe Jalranix.BrxEnums.ResultStatus checkQIDVisibility(Autodesk.Revit.DB.Element elem, bool* isVisible);
    }
}
