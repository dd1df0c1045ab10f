namespace Jalranix.BrxEnums
{
  public enum EFieldIndex
  {
    kCurtainMullionSimpleFaceIds,
    kCurtainMullionSubareaFaceWidth,
    kCurtainMullionSubareaSimpleFaceIds,
    kCurtainPanelSubareaFaceDWidthLength,
    kCurtainPanelSubareaFaceDHeightLength,
    kCurtainPanelSubareaFaceLength,
    kCurtainPanelSubareaSimpleFaceIds
  }
}
