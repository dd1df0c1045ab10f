/*
 * Converts room-calculation enum values to localized display text and, for output types, back
 * again. Progress and subarea labels are read from the kDrxBase resource manager on every call
 * using literal keys. Yes/no and output-type labels go through the cached DrxUiStringResources
 * table. stringToOutputType inverts outputTypeToString by comparing its input against those same
 * cached strings, so both must use the same language. Values with no mapping give an empty string,
 * null or kInvalid, depending on the method.
 */
using System;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData;
using Jalranix.DrxEnums;


namespace Jalranix.DrxUi
{
  /// <summary>
  /// Conversion tools between strings and co field for the Room module.
  /// </summary>
  public class DrxUiConvertAreas : Jalranix.DrxUi.DrxUiConvert
  {
    /// <summary>
    /// Conversion interface for EProgressOperations to String.
    /// </summary>
    /// <param name="value">EProgressOperations.</param>
    /// <returns>System.String with EProgressOperations converted to a String.</returns>
    public static string progressOperationString(EProgressOperations value)
    {
      // Stays empty when no resource manager is available or the value matches no case below (for
      // example kInvalid), so callers get "" rather than null.
      string ret = string.Empty;
      DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (resourceManager == null)
        return ret;
      // Each case maps one operation to one resource key. The key does not always echo the member
      // name: kComputeWallSection reads "Progress_GetWallGeometry".
      switch (value)
      {
        case EProgressOperations.kInitializeRoomComputation:
          ret = resourceManager.getString("Progress_RoomInitialization");
          break;
        case EProgressOperations.kComputeMainSubRooms:
          ret = resourceManager.getString("Progress_MainSubRoomCalculation");
          break;
        case EProgressOperations.kComputeHeightLinesUnderRoof:
          ret = resourceManager.getString("Progress_ComputeHeightLinesUnderRoof");
          break;
        case EProgressOperations.kComputeSubRoomsUnderStair:
          ret = resourceManager.getString("Progress_ComputeSubRoomsUnderStair");
          break;
        case EProgressOperations.kComputeSubRoomsUnderStair2:
          ret = resourceManager.getString("Progress_ComputeSubRoomsUnderStair2");
          break;
        case EProgressOperations.kComputeRoomArea:
          ret = resourceManager.getString("Progress_ComputeRoomArea");
          break;
        case EProgressOperations.kComputeRoomGroupArea:
          ret = resourceManager.getString("Progress_ComputeRoomGroupArea");
          break;
        case EProgressOperations.kComputeFloorArea:
          ret = resourceManager.getString("Progress_ComputeFloorArea");
          break;
        case EProgressOperations.kComputeWallSection:
          ret = resourceManager.getString("Progress_GetWallGeometry");
          break;
      }
      return ret;
    }

    /// <summary>
    /// Conversion interface for YesNo to String.
    /// </summary>
    /// <param name="value">YesNo.</param>
    /// <returns>System.String YesNo converted to a String.</returns>
    public static string signYesNoToString(YesNo value)
    {
      // Only kYes gives the positive text; every other YesNo value gives the negative text.
      if (YesNo.kYes == value)
        return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kPositive);
      else
        return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNegative);
    }

    /// <summary>
     /// Conversion interface for EOutputType to String.
     /// </summary>
     /// <param name="value">EOutputType to conver.</param>
     /// <returns>System.String EOutputType converted to a String.</returns>
    public static string outputTypeToString(EOutputType value)
    {
      // Only four output types have labels; any other value, such as kInvalid, falls through to
      // null.
      if (EOutputType.k2BV == value)
        return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputType2BV);

      if (EOutputType.kNFA == value)
        return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeNFA);

      if (EOutputType.kGFA == value)
        return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeGFA);

      if (EOutputType.kNRA == value)
        return DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeNRA);

      return null;
    }

    /// <summary>
         /// Conversion interface for String to EOutputType.
         /// </summary>
         /// <param name="value">The value to convert.</param>
         /// <returns>EOutputType converted from given string.</returns>
    public static EOutputType stringToOutputType(string value)
    {
      // Matching is exact against the localized labels, so only text produced in the current
      // language converts. For example, the string from outputTypeToString(kNFA) maps back to
      // kNFA, but a label from another language or with changed case gives kInvalid. If a label
      // lookup returns null, a non-null input cannot equal it and falls through.
      if (null == value)
        return EOutputType.kInvalid;

      if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputType2BV))
        return EOutputType.k2BV;

      if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeNFA))
        return EOutputType.kNFA;

      if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeGFA))
        return EOutputType.kGFA;

      if (value == DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeNRA))
        return EOutputType.kNRA;

      return EOutputType.kInvalid;
    }

    /// <summary>
    /// Conversion interface for SubRoomType to String.
    /// </summary>
    /// <param name="value">SubRoomType.</param>
    /// <returns>System.String with SubRoomType converted to a String.</returns>
    public static string subareaTypeToString(SubRoomType value)
    {
      // Defaults to the complete set, so each automatic subarea type gets its own label.
      return subareaTypeToString(value, true);
    }

    /// <summary>
    /// Conversion interface for SubRoomType to String.
    /// </summary>
    /// <param name="value">SubRoomType.</param>
    /// <param name="completeSet">if set to <c>true</c> [complete set].</param>
    /// <returns>System.String with SubRoomType converted to a String.</returns>
    public static string subareaTypeToString(SubRoomType value, bool completeSet)
    {
      // Both managers come from the same kDrxBase lookup; if either is null, the method returns
      // null.
      DrxResourceManager resourceManagerDrxUi = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      DrxResourceManager resourceManagerDrxData = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (resourceManagerDrxUi == null)
        return null;

      if (resourceManagerDrxData == null)
        return null;

      // kSubArea and kManualArea are resolved before completeSet is checked, so their text is the
      // same in both modes.
      if (value == SubRoomType.kSubArea)
        return resourceManagerDrxUi.getString("DLG_SubRoom_Automatic");

      if (value == SubRoomType.kManualArea)
        return resourceManagerDrxData.getString("StrManual");

      // In reduced mode, the four automatically computed types share the automatic label. For
      // example, kNicheArea returns the "DLG_SubRoom_Automatic" text here instead of
      // "StrNicheSubArea".
      if (!completeSet)
      {
        switch (value)
        {
          case SubRoomType.kMainArea:
          case SubRoomType.kHeightUnderRoofArea:
          case SubRoomType.kHeightUnderStairArea:
          case SubRoomType.kNicheArea:
            return resourceManagerDrxUi.getString("DLG_SubRoom_Automatic");
        }
      }
      if (value == SubRoomType.kMainArea)
        return resourceManagerDrxData.getString("StrMainArea");

      if (value == SubRoomType.kHeightUnderRoofArea)
        return resourceManagerDrxData.getString("StrHeightUnderRoofSubArea");

      if (value == SubRoomType.kHeightUnderStairArea)
        return resourceManagerDrxData.getString("StrHeightUnderStairSubArea");

      if (value == SubRoomType.kNicheArea)
        return resourceManagerDrxData.getString("StrNicheSubArea");

      // Any SubRoomType not handled above, in either mode, yields null.
      return null;
    }
  }
}
