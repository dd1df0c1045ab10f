namespace Jalranix.BrxEnums
{
  /// <summary>
  /// Field positions the curtain algorithms read; each value is the index its data class stores
  /// that field at (the class's EFields / registerFields order).
  /// </summary>
  public enum EFieldIndex
  {
    kCurtainMullionSimpleFaceIds = 5,           // BrxCurtainMullionData.EFields.kQuantityId
    kCurtainMullionSubareaFaceWidth = 4,        // BrxCurtainMullionSubareaData.EFields.kVolume (its only double besides the length)
    kCurtainMullionSubareaSimpleFaceIds = 5,    // BrxCurtainMullionSubareaData.EFields.kQuantityId
    kCurtainPanelSubareaFaceDWidthLength = 3,   // BrxCurtainPanelSubareaData.EFields.kWidth
    kCurtainPanelSubareaFaceDHeightLength = 4,  // BrxCurtainPanelSubareaData.EFields.kHeight
    kCurtainPanelSubareaFaceLength = 8,         // BrxCurtainPanelSubareaData.EFields.kCircumference
    kCurtainPanelSubareaSimpleFaceIds = 2       // BrxCurtainPanelSubareaData.EFields.kQuantityId
  }
}
