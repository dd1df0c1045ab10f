/*
 * Builds, reads and writes string-list properties in an RrxPropertyArray that stand for a boolean
 * (Yes/No or sign entries) or for a dictionary item. Each boolean kind has a create, get and set
 * method: create fills two entries from RrxUiConvert, get reads the chosen string and converts it
 * back, and set wraps the converted string in RrxPropertyParameters for
 * RrxPropertyBase.setPropertyValue. The dictionary-item methods find the item's dictionary through
 * RrxDictionaryManager: create lists its item names, set writes the item's display name, and get
 * maps a modified choice back onto the handle. The class holds no state.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.UI;

using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData.RrxProperties
{
  public class RrxPropertyUtil : IDisposable
  {
    public RrxPropertyUtil()
    {
    }

    public static RrxPropertyStringList createPropertyStringListYesNo( string name, RrxPropertyArray properties, int index, bool multiEdit )
    {
      // The entries array is disposed when this block ends, so createProperty has to take what it
      // needs from it during the call; true is listed first and false second.
      using ( RrxArray entries = new RrxArray(false, true, -1) )
      {
        entries.add( RrxUiConvert.boolToYesNo( true ) );
        entries.add( RrxUiConvert.boolToYesNo( false ) );
        RrxPropertyStringList newProp = RrxPropertyStringList.createProperty(name, properties, index, entries, multiEdit);
        if ( newProp == null )
          return null;
        return newProp;
      }
    }

    public static ResultStatus getPropertyValueStringListYesNo( ref bool value, string name, RrxPropertyArray properties )
    {
      String strValue = null;
      ResultStatus stat = RrxPropertyStringList.getPropertyValue( ref strValue, name, properties );
      if ( stat != ResultStatus.kOk )
        return stat;
      // The caller's bool changes only on kOk; any other status from the lookup is returned with
      // value left as passed in.
      value = RrxUiConvert.yesNoToBool( strValue );
      return ResultStatus.kOk;
    }

    public static ResultStatus setPropertyValueStringListYesNo( bool value, string name, RrxPropertyArray properties, bool bAdd, bool bReadOnly, bool bNotAvailable )
    {
      RrxPropertyParameters parameters = new RrxPropertyParameters();
      // The flags pass through unchanged, and the bool is stored as its display text, so the get
      // method can convert it back with yesNoToBool.
      parameters.setStringValue( RrxUiConvert.boolToYesNo( value ), bAdd, bReadOnly, bNotAvailable );

      return RrxPropertyBase.setPropertyValue( name, properties, parameters );
    }

    public static RrxPropertyStringList createPropertyStringListSign( string name, RrxPropertyArray properties, int index, bool multiEdit )
    {
      using ( RrxArray entries = new RrxArray(false, true, -1) )
      {
        entries.add( RrxUiConvert.signToString( true ) );
        entries.add( RrxUiConvert.signToString( false ) );
        RrxPropertyStringList newProp = RrxPropertyStringList.createProperty(name, properties, index, entries, multiEdit);
        if ( newProp == null )
          return null;
        return newProp;
      }
    }

    public static ResultStatus getPropertyValueStringListSign( ref bool value, string name, RrxPropertyArray properties )
    {
      String strValue = null;
      ResultStatus stat = RrxPropertyStringList.getPropertyValue( ref strValue, name, properties );
      if ( stat != ResultStatus.kOk )
        return stat;
      // As with Yes/No, value is only written after a successful lookup.
      value = RrxUiConvert.stringToSign( strValue );
      return ResultStatus.kOk;
    }

    public static ResultStatus setPropertyValueStringListSign( bool value, string name, RrxPropertyArray properties, bool bAdd, bool bReadOnly, bool bNotAvailable )
    {
      RrxPropertyParameters parameters = new RrxPropertyParameters();
      // The sign is stored as text from signToString, the same form stringToSign reads back in the
      // get method.
      parameters.setStringValue(RrxUiConvert.signToString(value), bAdd, bReadOnly, bNotAvailable);

      return RrxPropertyBase.setPropertyValue( name, properties, parameters );
    }

    //
    // Dictionary items
    //

    public static RrxPropertyStringList createPropertyStringListDictionaryItems(string name, RrxPropertyArray properties, int index, RrxHandle value, bool multiEdit)
    {
      if ( name == null )
        return null;
      if ( properties == null )
        return null;

      // An existing string-list property of this name is returned unchanged and value is not read,
      // so the entries are built only when the property is first created.
      RrxPropertyStringList newProp = properties.get(name) as RrxPropertyStringList;
      if ( newProp == null )
      {
        if ( value == null )
          return null;
        RrxDictionaryItemData dictItemData = value.ObjectData as RrxDictionaryItemData;
        if ( dictItemData == null )
          return null;
        RrxDictionaryBaseData dictData = RrxDictionaryManager.instance().getDictionary(dictItemData.dictionaryName());
        if ( dictData == null )
          return null;
        RrxArray keys = dictData.getItemNames(false);
        if ( keys == null )
          return null;

        newProp = new RrxPropertyStringList();
        if ( newProp == null )
          return null;
        newProp.Name = name;
        newProp.Index = index;
        newProp.ControlName = name;
        newProp.MultiEdit = multiEdit;

        // add a string entry for each item name
        for (int t = 0, tSize = keys.size(); t < tSize; t++)
        {
          string strEnum = keys.getAt(t) as string;
          if ( strEnum != null )
            newProp.StringEntries.Add(strEnum);
        }
        properties.add(newProp);
      }
      return newProp;
    }

    public static ResultStatus getPropertyValueStringListDictionaryItems( RrxHandle value, string name, RrxPropertyArray properties )
    {
      if ( name == null )
        return ResultStatus.kInvalidInput;
      if ( properties == null )
        return ResultStatus.kInvalidInput;

      RrxPropertyStringList propertyStringList = properties.get(name) as RrxPropertyStringList;
      if ( propertyStringList == null )
        return ResultStatus.kInvalidInput;

      // An unmodified property returns kNotModified with the handle untouched, so callers can tell
      // "no change" apart from kInvalidInput.
      if ( !propertyStringList.Value[ PropertyStatus.kModified ] )
        return ResultStatus.kNotModified;
      string path = propertyStringList.Value.ValueCurrent as string;
      if ( path == null )
        return ResultStatus.kInvalidInput;
      // The handle must already point at a dictionary item, since its dictionary is the one
      // searched for the chosen name.
      if ( value == null )
        return ResultStatus.kInvalidInput;
      RrxDictionaryItemData dictItemData = value.ObjectData as RrxDictionaryItemData;
      if ( dictItemData == null )
        return ResultStatus.kInvalidInput;
      RrxDictionaryBaseData dict = RrxDictionaryManager.instance().getDictionary(dictItemData.dictionaryName());
      if ( dict == null )
        return ResultStatus.kInvalidInput;
      // family group dictionary requires call version getDictionaryItemByName
      if (dict.isFamilyGroup())
        dictItemData = dict.getDictionaryItemByName( path );
      else
        dictItemData = dict.DictionaryItems.get(path, -2) as RrxDictionaryItemData;

      // If neither lookup finds the name, kInvalidInput is returned and the handle keeps its old
      // item.
      if ( dictItemData == null )
        return ResultStatus.kInvalidInput;

      // The handle is updated in place to the selected item rather than replaced, so the caller's
      // reference sees the change.
      value.setHandle( dictItemData.getHandle() );
      return ResultStatus.kOk;
    }

    public static ResultStatus setPropertyValueStringListDictionaryItems( RrxHandle value, string name, RrxPropertyArray properties, bool bAdd )
    {
      if ( name == null )
        return ResultStatus.kInvalidInput;
      if ( properties == null )
        return ResultStatus.kInvalidInput;
      if ( value == null )
        return ResultStatus.kInvalidInput;
      RrxDictionaryItemData dictItemData = value.ObjectData as RrxDictionaryItemData;
      if ( dictItemData == null )
        return ResultStatus.kInvalidInput;

      RrxDictionaryBaseData dictData = RrxDictionaryManager.instance().getDictionary(dictItemData.dictionaryName());
      if ( dictData == null )
        return ResultStatus.kInvalidInput;
      RrxArray keys = dictData.getItemNames(false);
      if ( keys == null )
        return ResultStatus.kInvalidInput;

      RrxPropertyStringList propertyStringList = properties.get(name) as RrxPropertyStringList;
      if ( propertyStringList == null )
        return ResultStatus.kInvalidInput;

      RrxPropertyParameters parameters = new RrxPropertyParameters();
      ResultStatus stat;
      // Family group items are shown as owner and name, e.g. owner "Doors" and item "Single" give
      // "Doors : Single"; for family groups the get method hands the selected text to
      // getDictionaryItemByName.
      if (dictData.isFamilyGroup() && dictItemData.OwnerDictionary != null)
        stat = parameters.setStringValue( dictItemData.OwnerDictionary.DictionaryName + " : " + dictItemData.Name, bAdd, false, false );
      else
        stat = parameters.setStringValue( dictItemData.Name, bAdd, false, false );
      // The value is applied even when setStringValue reports a failure, and that status is what
      // the caller receives.
      propertyStringList.setValue( parameters );
      return stat;
    }

    #region IDisposable Members

    /// <summary>
    /// Nothing is released here; overriding classes can hook cleanup into this virtual method.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }

}
