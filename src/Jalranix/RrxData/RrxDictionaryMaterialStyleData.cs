using System;
using System.Collections.Generic;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;

namespace Jalranix.RrxData
{
  #region RrxDictionaryMaterialStyleData

  /// <summary>
  /// Material style data class derived from RrxDictionaryFamilyGroupData.
  /// </summary>
  public class RrxDictionaryMaterialStyleData : RrxDictionaryFamilyGroupData
  {
    #region Constructions

    /// <summary>
    /// Constructor based on a dictionary's name.
    /// </summary>
    /// <remarks>
    /// This constructor calls the constructor of it's parent class. The constructor of the parent
    /// class sets the Handle of the current document and the object's type.
    /// <br></br><b>Ownership is not transferred.</b>
    /// </remarks>
    /// <param name="dictionaryName">The name of the dictionary this item belongs to.</param>
    public RrxDictionaryMaterialStyleData(string dictionaryName)
      : base(dictionaryName, RrxMaterialStyleData.mDefaultData, new RrxMaterialStyleFamilyGroup()) // Format MaterialStyle
    {
      try
      {
        // This dictionary always reports a default item. The item itself is built lazily in
        // open(), not in createDefaultItem.
        mbHasDefaultDictionaryItem = true;
        msDefaultItemName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_DefaultDictionaryItemName);

        // The parameter depend of the Module
        if (dictionaryName.Equals("DACH_DICTIONARY_RMQ_MATERIAL_STYLE"))
        {
          mParameterId = Parameters.kParRmqDictionaryMaterialType;
          return;
        }

        mParameterId = Parameters.kParRbiDictionaryMaterialType;
      }
      catch { base.Dispose(true); throw; }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <remarks>
    /// This constructor calls the constructor of it's parent class. The constructor of the parent
    /// class sets the Handle of the current document and the object's type.
    /// <br></br><b>Ownership is not transferred.</b>
    /// </remarks>
    public RrxDictionaryMaterialStyleData()
      : base("DACH_DICTIONARY_RBI_MATERIAL_STYLE", RrxMaterialStyleData.mDefaultData, new RrxMaterialStyleFamilyGroup()) // Format MaterialStyle
    {
      try
      {
        mbHasDefaultDictionaryItem = true;
        msDefaultItemName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_DefaultDictionaryItemName);

        // The parameter depend of the Module
        mParameterId = Parameters.kParRbiDictionaryMaterialType;
      }
      catch { base.Dispose(true); throw; }
    }
    #endregion
    #region Destruction

    /// <summary>
    /// Destructor.
    /// </summary>
    /// <remarks>
    /// This destructor releases memory occupied by class members.
    /// <br></br><b>Ownership is not transferred.</b>
    /// </remarks>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
      else
      {
        base.Dispose(disposing);
      }
    }
    #endregion
    /// <summary>
    /// Create a new data item. This new item is saved to the map of data items.
    /// </summary>
    /// <returns>
    /// <para>Returns a data item on success.</para>
    /// <para>Returns null on failure.</para>
    /// </returns>
    public override RrxDictionaryItemData createNewItem()
    {
      RrxMaterialStyleData newItemMaterialStyle = new RrxMaterialStyleData();
      if (newItemMaterialStyle == null)
        return null;

      // Each new item receives a fresh id on its handle, so separately created items never share
      // an id.
      newItemMaterialStyle.getHandle().setNewId();

      return newItemMaterialStyle;
    }

    /// <summary>
    /// Override the createDefaultItem.
    /// </summary>
    /// <remarks>
    /// <i>This method is not used with this dictionary type. Creation of default data item is done in "open()".</i></remarks>
    /// <returns>
    /// <para>Returns kOk.</para>
    /// </returns>
    public override ResultStatus createDefaultItem()
    {
      // This deliberately does nothing. open() builds the default item so that it is created only
      // once.
      return ResultStatus.kOk;
    }

    /// <summary>Opens the dictionary and creates the default material style item.</summary>
    /// <returns>
    /// <para>Returns <b>kOk</b> on success.</para>
    /// <para>Returns another appropriate return value on failure.</para>
    /// </returns>
    public override ResultStatus open()
    {
      // create default data
      if (mDefaultMaterialStyleData == null)
      {
        mDefaultMaterialStyleData = createNewItem() as RrxMaterialStyleData;
        if (mDefaultMaterialStyleData != null)
        {
          mDefaultMaterialStyleData.Name = msDefaultItemName;

          // All four material slots of the default style are set to the standard source.
          mDefaultMaterialStyleData[Jalranix.RrxEnums.MaterialType.kWall].Source = Jalranix.RrxEnums.MaterialSource.kByElement;
          mDefaultMaterialStyleData[Jalranix.RrxEnums.MaterialType.kFloor].Source = Jalranix.RrxEnums.MaterialSource.kByElement;
          mDefaultMaterialStyleData[Jalranix.RrxEnums.MaterialType.kSlab].Source = Jalranix.RrxEnums.MaterialSource.kByElement;
          mDefaultMaterialStyleData[Jalranix.RrxEnums.MaterialType.kCircumference].Source = Jalranix.RrxEnums.MaterialSource.kByElement;

        }
      }

      return base.open();
    }

    /// <summary>
    /// Get a data item by its name. 
    /// </summary>
    /// <param name="name">The name of the item to get.</param>
    /// <returns>
    /// <para>Returns a reference to the data item if found.</para>
    /// <para>Otherwise returns null.</para>
    /// </returns>
    public override RrxDictionaryItemData getDictionaryItemByName(string name)
    {
      RrxDictionaryItemData pItem = null;
      if (name == null)
        return null;

      // Default MaterialStyle
      if (mDefaultMaterialStyleData.Name.CompareTo(name) == 0)
        return mDefaultMaterialStyleData;

      //Check for Object in Array
      string sFamilyName = string.Empty;
      string sTypeName = string.Empty;

      // Check if the parent style exist
      string sActFamily = msActiveFamilyDictionary;

      if (name == null)
        return null;

      if (!string.IsNullOrEmpty(name))
      {
        // Names have the form "<type> : <family>". The part before the separator is passed to
        // changeActiveFamilyDictionary and the part after it is looked up as the item. A separator
        // at index 0, or no separator at all, treats the whole name as the type. For example,
        // "Wall : Brick" gives type "Wall" and item "Brick".
        int nFind = name.IndexOf(" : ");
        if (nFind < 1)
        {
          sTypeName = name;
          sFamilyName = "";
        }
        else
        {
          sTypeName = name.Substring(0, nFind);
          sFamilyName = name.Substring(nFind);
        }

        sFamilyName = sFamilyName.Replace(" : ", string.Empty);

        if (sTypeName == null)
          return null;
        if (sFamilyName == null)
          return null;
      }

      // The active family dictionary is switched temporarily for the lookup and restored
      // afterwards, so callers see no change in the active family.
      if (changeActiveFamilyDictionary(sTypeName))
      {
        if (!string.IsNullOrEmpty(sFamilyName) && mDictionaryItems.get(sFamilyName, -2) != null)
        {
          pItem = mDictionaryItems.get(sFamilyName, -2) as RrxDictionaryItemData;
        }
        else
        {
          // An empty or unknown family name falls back to the default style instead of returning
          // null.
          pItem = mDefaultMaterialStyleData;
        }

        // Restore Active Family Dictionary
        changeActiveFamilyDictionary(sActFamily);

        return pItem;
      }
      else
      {
        // pItem is always null in this branch, so a failed switch always returns the default
        // style.
        if (pItem == null)
          return mDefaultMaterialStyleData;

        return pItem;
      }
    }

    /// <summary>
    /// Gets a string array of all item names.
    /// </summary>
    /// <remarks>
    /// <i><b>PURE</b> virtual function. You must implement this method.</i>
    /// <para>This method also makes sure that the data items of this dictionary
    /// are loaded into memory before retrieving the names.</para></remarks>
    /// <param name="bForEditing">true if retrieving names for editing data, i.e. populating the editing dialog.</param>
    /// <returns>
    /// <para>Returns a valid array of item names.</para>
    /// <para>Returns null in case of error.</para>
    /// </returns>
    public override RrxArray getItemNames(bool bForEditing)
    {
      RrxArray pArray = base.getItemNames(bForEditing);
      if (pArray == null)
        return null;

      if (!bForEditing)
      {
        // Add  Default Material Style
        string lang = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kMaterialType_DefaultDictionaryItemName);
        // The localized name is fetched again and written back, so the default item's name follows
        // the current UI language. It is added only for non-editing lists, which keeps it out of
        // the editing dialog.
        msDefaultItemName = lang;
        mDefaultMaterialStyleData.Name = lang;
        pArray.add(mDefaultMaterialStyleData.Name);
      }
      return pArray;
    }
    #region Members
    private RrxMaterialStyleData mDefaultMaterialStyleData;
    #endregion

  };

  #endregion
}
