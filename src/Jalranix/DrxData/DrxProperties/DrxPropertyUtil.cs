using System;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
  /// <summary>
  /// Yes/no string-list properties.
  /// </summary>
  public class DrxPropertyUtil
  {
    /// <summary>
    /// The list holds the yes text first, then the no text.
    /// </summary>
    public static DrxPropertyStringList createPropertyStringListYesNo(string name, DrxPropertyArray properties, int index, bool multiEdit)
    {
      using (DrxArray entries = new DrxArray(false, true, -1))
      {
        entries.add(DrxUiConvert.boolToYesNo(true));
        entries.add(DrxUiConvert.boolToYesNo(false));
        return DrxPropertyStringList.createProperty(name, properties, index, entries, multiEdit);
      }
    }

    /// <summary>
    /// value is written only when the lookup returns kOk.
    /// </summary>
    public static ResultStatus getPropertyValueStringListYesNo(ref bool value, string name, DrxPropertyArray properties)
    {
      String strValue = null;
      ResultStatus stat = DrxPropertyStringList.getPropertyValue(ref strValue, name, properties);
      if (stat != ResultStatus.kOk)
        return stat;
      value = DrxUiConvert.yesNoToBool(strValue);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// The value is set editable and available.
    /// </summary>
    public static ResultStatus setPropertyValueStringListYesNo(bool value, string name, DrxPropertyArray properties, bool bAdd)
    {
      DrxPropertyParameters parameters = new DrxPropertyParameters();
      parameters.setStringValue(DrxUiConvert.boolToYesNo(value), bAdd, false, false);
      return DrxPropertyBase.setPropertyValue(name, properties, parameters);
    }
  }
}
