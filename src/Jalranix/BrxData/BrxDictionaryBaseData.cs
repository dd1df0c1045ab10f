/*
 * Holds a named dictionary of items stored in a BrxArrayContext and looked up by name, and builds
 * new items by cloning a template item (the work-with data) with a fresh id and this dictionary as
 * owner. open and save go through getParameters and setParameters with a persistency context bound
 * to the current document's project information. Here both return kInvalidInput, so they succeed
 * only when a derived class overrides them. When the dictionary is flagged as having a default
 * item, open adds one if loading left the list empty, and deleteItem refuses to shrink the list
 * below one entry. Several family-related members only return fixed defaults here.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
   public class BrxDictionaryBaseData : BrxIPersistency, BrxIData, BrxIProjectResourceHandler, IDisposable
   {
      //
      // members
      //
      protected bool mbIsReadOnly;
      /// <summary>
      /// Key for ordering and identity: CompareTo and getDataId both use it, so it must be set
      /// before the dictionary is compared or sorted.
      /// </summary>
      protected internal string msDictionaryName;
      protected Parameters mParameterId;
      /// <summary>
      /// Template item; createNewItem asks it for a new instance, so no item can be created, added
      /// or duplicated while it is null.
      /// </summary>
      protected BrxDictionaryItemData mWorkWithData;
      /// <summary>
      /// Readonly, so the same container is kept for the object's life; copyFrom fills it in place
      /// and Dispose disposes it.
      /// </summary>
      protected readonly BrxArrayContext mDictionaryItems = new BrxArrayContext(true, -1, true, -2);
      /// <summary>
      /// When set, open creates the default item in an empty list and deleteItem keeps at least one
      /// entry.
      /// </summary>
      protected bool mbHasDefaultDictionaryItem;
      /// <summary>
      /// Set by a successful open and cleared by reset; copyFrom copies it too.
      /// </summary>
      protected bool mbOpened;
      protected internal string msDefaultItemName;
      /// <summary>
      /// Only copied in this class; the family accessors below do not read it and return fixed
      /// defaults.
      /// </summary>
      protected string msActiveFamilyDictionary;

      //
      // methods
      //

      // dtor - Destructor
      private void destroy()
      {
      }

      public virtual int CompareTo(object obj, int context)
      {
         return CompareTo(obj);
      }
      /// <summary>
      /// Compares names with string.CompareTo, which is culture-sensitive, against either another
      /// dictionary or a bare string. Any other object, including null, gives -1, so this
      /// dictionary sorts before it. msDictionaryName must not be null here.
      /// </summary>
      public virtual int CompareTo(object obj)
      {
         BrxDictionaryBaseData data = obj as BrxDictionaryBaseData;
         if (data != null)
            return msDictionaryName.CompareTo(data.msDictionaryName);
         string nameString = obj as string;
         if (nameString != null)
            return msDictionaryName.CompareTo(nameString);
         return -1;
      }
      public virtual object getDataId(int context)
      {
         return msDictionaryName;
      }
      public virtual object createNew(NewDataType newDataType)
      {
         return null;
      }
      public virtual void copyFrom(object obj, int context)
      {
         // Copies field by field from another dictionary; any other object, or null, leaves this
         // one unchanged. The template reference is shared rather than cloned, and mbIsReadOnly is
         // not copied.
         BrxDictionaryBaseData data = obj as BrxDictionaryBaseData;
         if (data != null)
         {
            msDictionaryName = data.msDictionaryName;
            mWorkWithData = data.mWorkWithData;
            mDictionaryItems.copyFrom(data.mDictionaryItems, context);
            mbHasDefaultDictionaryItem = data.mbHasDefaultDictionaryItem;
            mbOpened = data.mbOpened;
            msDefaultItemName = data.msDefaultItemName;
            msActiveFamilyDictionary = data.msActiveFamilyDictionary;
            mParameterId = data.mParameterId;
         }
      }
      /// <summary>
      /// These base persistency hooks return kInvalidInput, which makes open and save fail at their
      /// first step unless a derived class overrides them.
      /// </summary>
      public virtual ResultStatus getParameters(BrxPersistencyContext context)
      {
         return ResultStatus.kInvalidInput;
      }
      public virtual ResultStatus setParameters(BrxPersistencyContext context)
      {
         return ResultStatus.kInvalidInput;
      }
      public virtual ResultStatus resetProjectResource()
      {
         return ResultStatus.kInvalidInput;
      }
      public virtual ResultStatus purgeProjectResource()
      {
         return ResultStatus.kInvalidInput;
      }
      public virtual ResultStatus setCultureToProjectResource(Culture culture)
      {
         return ResultStatus.kInvalidInput;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool isCreated([MarshalAs(UnmanagedType.U1)]bool bCheckForOneCulture, ref Culture culture)
      {
         return false;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool isReadOnly()
      {
         return mbIsReadOnly;
      }
      public virtual void setIsReadOnly([MarshalAs(UnmanagedType.U1)]bool value)
      {
         mbIsReadOnly = value;
      }
      /// <summary>
      /// The item is only built, not added to mDictionaryItems, so callers decide where it goes.
      /// Returns null when there is no template or when the template's createNew does not yield a
      /// BrxDictionaryItemData.
      /// </summary>
      public virtual BrxDictionaryItemData createNewItem()
      {
         BrxDictionaryItemData item;
         BrxDictionaryItemData data = mWorkWithData;
         if (data == null)
            return null;
         item = data.createNew(NewDataType.kNewInstance) as BrxDictionaryItemData;
         if (item == null)
            return null;
         
         // New items always are created with an NEW GUID
         item.getHandle().setNewId();

         // set Parent data
         item.OwnerDictionary = this;

         return item;
      }
      /// <summary>
      /// Adds an item named msDefaultItemName without checking for an existing item of that name;
      /// open calls it only when the list is empty. The result of add is discarded, so kOk is
      /// returned once the item is built.
      /// </summary>
      public virtual ResultStatus createDefaultItem()
      {
         if (mWorkWithData == null)
            return ResultStatus.kNotFound;
         BrxDictionaryItemData item = createNewItem();
         if (item == null)
            return ResultStatus.kNotFound;
         item.Name = msDefaultItemName;
         mDictionaryItems.add(item);
         return ResultStatus.kOk;
      }
      public virtual ResultStatus open()
      {
         BrxPersistencyContext context = null;
         ResultStatus resultStatus;
         // The context is created before the try, so once the try is entered the finally block
         // always has an object to dispose.
         BrxPersistencyContext newContext = new BrxPersistencyContext(PersistencyType.kElementParameters);
         try
         {
            context = newContext;
            // Parameters are read from the current document's project information element, so a
            // current context with a document is required.
            context.Element = BrxContext.currentContext().document().ProjectInformation;
            resultStatus = getParameters(context);
            if (resultStatus == ResultStatus.kOk)
            {
               // Example: a dictionary with mbHasDefaultDictionaryItem set that loads zero items
               // gets one item named msDefaultItemName. If that creation fails, its status is
               // returned, but mbOpened is still set.
               if (mbHasDefaultDictionaryItem && mDictionaryItems.size() == 0)
               {
                  resultStatus = createDefaultItem();
               }
               mbOpened = true;
            }
         }
         finally
         {
            // Runs even when getParameters throws, so the persistency context is released on every
            // path.
            context.Dispose();
         }
         return resultStatus;
      }
      /// <summary>
      /// Writes through setParameters to the same project information element; mbOpened is neither
      /// checked nor changed.
      /// </summary>
      public virtual ResultStatus save()
      {
         BrxPersistencyContext context = null;
         ResultStatus resultStatus;
         BrxPersistencyContext newContext = new BrxPersistencyContext(PersistencyType.kElementParameters);
         try
         {
            context = newContext;
            context.Element = BrxContext.currentContext().document().ProjectInformation;
            resultStatus = setParameters(context);
            if (resultStatus == ResultStatus.kOk)
               return ResultStatus.kOk;
         }
         finally
         {
            context.Dispose();
         }
         return resultStatus;
      }
      /// <summary>
      /// The new item comes from the template, then dictionaryItemData is copied into it with
      /// context -1, and the name argument is applied last, so it replaces whatever name the copy
      /// brought. An existing item of that name gives kAlreadyInList.
      /// </summary>
      public virtual ResultStatus addItem(string dictionaryItemName, BrxDictionaryItemData dictionaryItemData)
      {
         if (mDictionaryItems.get(dictionaryItemName, -2) is BrxDictionaryItemData)
            return ResultStatus.kAlreadyInList;
         BrxDictionaryItemData item = createNewItem();
         if (item == null)
            return ResultStatus.kNotFound;
         item.copyFrom(dictionaryItemData, -1);
         item.Name = dictionaryItemName;
         return mDictionaryItems.add(item);
      }
      /// <summary>
      /// The order of the checks decides the status: a missing source gives kNotFound before the
      /// target name is checked, so duplicating an absent item onto a taken name reports kNotFound.
      /// </summary>
      public virtual ResultStatus duplicateItem(string dictionaryItemName, string dictionaryItemNewName)
      {
         if (dictionaryItemName == null)
            return ResultStatus.kNotFound;
         if (dictionaryItemNewName == null)
            return ResultStatus.kNotFound;
         BrxDictionaryItemData itemOrg = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
         if (itemOrg == null)
            return ResultStatus.kNotFound;
         if (mDictionaryItems.get(dictionaryItemNewName, -2) is BrxDictionaryItemData)
            return ResultStatus.kAlreadyInList;
         BrxDictionaryItemData item = createNewItem();
         if (item == null)
            return ResultStatus.kNotFound;
         item.copyFrom(itemOrg, -1);
         item.Name = dictionaryItemNewName;
         return mDictionaryItems.add(item);
      }
      public virtual ResultStatus deleteItem(string dictionaryItemName)
      {
         if (dictionaryItemName == null)
            return ResultStatus.kNotFound;
         // The guard counts items rather than looking at which one is named. With a default item
         // and one entry, any name, even an absent one, gives kNotExecutable. With three entries,
         // the default item itself can be deleted.
         if (mbHasDefaultDictionaryItem && mDictionaryItems.size() < 2)
            return ResultStatus.kNotExecutable;
         BrxDictionaryItemData item = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
         if (item == null)
            return ResultStatus.kNotFound;
         return mDictionaryItems.remove(item);
      }
      public virtual ResultStatus renameItem(string dictionaryItemName, string dictionaryItemNewName)
      {
         if (dictionaryItemName == null)
            return ResultStatus.kNotFound;
         if (dictionaryItemNewName == null)
            return ResultStatus.kNotFound;
         // Renaming an item to its own name is refused with kAlreadyInList, because the lookup of
         // the new name finds the item itself.
         BrxDictionaryItemData item = mDictionaryItems.get(dictionaryItemName, -2) as BrxDictionaryItemData;
         if (item == null)
            return ResultStatus.kNotFound;
         if (mDictionaryItems.get(dictionaryItemNewName, -2) is BrxDictionaryItemData)
            return ResultStatus.kAlreadyInList;
         // Removed and re-added instead of renamed in place, because the array looks items up by
         // name. The remove and add results are ignored.
         mDictionaryItems.remove(item);
         item.Name = dictionaryItemNewName;
         mDictionaryItems.add(item);
         return ResultStatus.kOk;
      }
      /// <summary>
      /// Names are collected in array order; entries that are not BrxDictionaryItemData are
      /// skipped.
      /// </summary>
      public virtual BrxArray getItemNames([MarshalAs(UnmanagedType.U1)]bool bForEditing)
      {
         BrxArray items = new BrxArray();
         if (items == null)
            return null;
         BrxDictionaryItemData item;
         for (int ii = 0; ii < mDictionaryItems.size(); ++ii)
         {
            item = mDictionaryItems.getAt(ii, -2) as BrxDictionaryItemData;
            if (item != null)
            {
               items.add(item.Name);
            }
         }
         return items;
      }
      public virtual BrxArray getFamilyNames()
      {
         return null;
      }
      /// <summary>
      /// Empties the list and clears mbOpened but keeps the name, template and flags, so a later
      /// open loads afresh.
      /// </summary>
      public virtual void reset()
      {
         mDictionaryItems.deleteAll();
         mbOpened = false;
      }
      /// <summary>
      /// Appends each item's text followed by Environment.NewLine to str; a null str is left null
      /// and nothing is appended.
      /// </summary>
      public void toString(ref string str)
      {
         if (str != null)
         {
            BrxDictionaryItemData item;
            for (int ii = 0; ii < mDictionaryItems.size(); ++ii)
            {
               item = mDictionaryItems.getAt(ii) as BrxDictionaryItemData;
               if (item != null)
               {
                  item.toString(ref str);
                  str += Environment.NewLine;
               }
            }
         }
      }
      /// <summary>
      /// The family members from here on return fixed answers: no switch, an empty name, no
      /// dictionary, no item, not a group, and kError on load.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool changeActiveFamilyDictionary(string familyDictionaryName)
      {
         return false;
      }
      public virtual string getActiveFamilyDictionaryName()
      {
         return string.Empty;
      }
      public virtual BrxDictionaryBaseData getActiveFamilyDictionary()
      {
         return null;
      }
      public virtual BrxDictionaryItemData getDictionaryItemByName(string name)
      {
         return null;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool isFamilyGroup()
      {
         return false;
      }
      public virtual ResultStatus loadFamilyInFamilyGroup(string familyPath)
      {
         return ResultStatus.kError;
      }
      /// <summary>
      /// Returns the live container, not a copy, so changes made through it bypass the duplicate
      /// and minimum-count checks above.
      /// </summary>
      public virtual BrxArrayContext getDictionaryItems()
      {
         return mDictionaryItems;
      }
      /// <summary>
      /// A null argument is ignored, so once the template is set it cannot be cleared through this
      /// method.
      /// </summary>
      public void setWorkWithData(BrxDictionaryItemData data)
      {
         if (data != null)
            mWorkWithData = data;
      }
      public bool Opened
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get { return mbOpened; }
      }
      public bool HasDefaultItem
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get { return mbHasDefaultDictionaryItem; }
      }
      public BrxDictionaryItemData WorkWithData
      {
         get { return mWorkWithData; }
      }
      public string DictionaryName
      {
         get { return msDictionaryName; }
         set { msDictionaryName = value; }
      }
      public string DefaultItemName
      {
         get { return msDefaultItemName; }
         set { msDefaultItemName = value; }
      }
      public Parameters ParameterId
      {
         get { return mParameterId; }
         set { mParameterId = value; }
      }
      //
      // protected
      //

      // methods
      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
      {
         // Nothing is released on the finalizer path; the item container is disposed only when
         // called through Dispose().
         if(disposing == false)
         {
            return;
         }
         try
         {
            destroy();
         }
         finally
         {
            // In finally, so the item container is disposed even if destroy throws.
            mDictionaryItems.Dispose();
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }  // End of class BrxDictionaryBaseData
}  // End of namespace Jalranix.BrxData
