/// <summary>
/// Returns an element's level: curtain wall panels go through getElementLevel with an out
/// reference, and all other elements go through getLevelForElement.
/// </summary>
internal class LevelUtilities
{
  internal static Autodesk.Revit.DB.Level GetLevelOfElement(Autodesk.Revit.DB.Element element)
  {
    Autodesk.Revit.DB.Level levelOut = null;
    if (Jalranix.BrxUtils.BrxUtil.isCurtainWallPanel(element))
    {
      levelOut = null;
      Jalranix.BrxUtils.BrxUtil.getElementLevel(element, ref levelOut);
      return levelOut;
    }
    return Jalranix.BrxUtils.BrxUtil.getLevelForElement(element);
  }
}
