/*
 * Stores a dictionary's items as one parameter on the active document's project information
 * element; the parameter definition carries the dictionary's name. getParameters and setParameters
 * fill in the base open and save. checkParameterDefinition first finds or adds the definition in
 * the shared group array. A DrxParameterBufferData then reads or writes the whole item collection
 * at once. Loaded items are rebuilt from the work-with data and owned again by this dictionary.
 * Two handles record the last edited and last calculated items, and each is looked up in the
 * collection every time it is read.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;

namespace Jalranix.DrxData
{
    /// <summary>
    /// The fixed Guid gives the class a stable COM identity.
    /// </summary>
    [Guid("195C31A0-8A99-4dc3-AFE5-5247D05F2BF0")]
    public class DrxDictionaryData : DrxDictionaryBaseData
    {
        /// <summary>
        /// Set only by the two-argument constructor. While it is null, checkParameterDefinition
        /// returns kEmptyString, so getParameters loads nothing and setParameters fails.
        /// </summary>
        protected DrxParameterDefinitionGroupArray mParameterDefinitionGroupArray;

        /// <summary>
        /// Cached once found or added; reset clears it, so the next check resolves it again.
        /// </summary>
        protected DrxParameterDefinitionExtended mParameterDefinition;

        /// <summary>
        /// Held as handles, and LastItemEdited looks the item up by handle in the collection on
        /// each read.
        /// </summary>
        readonly protected DrxHandle mLastItemEditedHandle = new DrxHandle(true);

        readonly protected DrxHandle mLastItemCalculatedHandle = new DrxHandle(true);

        /// <summary>
        /// Leaves the name, template and group array unset, so items and parameters need them set
        /// later.
        /// </summary>
        public DrxDictionaryData()
        {
        }

        /// <summary>
        /// The dictionary named dictionaryName, working on workWithData (the area calculation's
        /// dictionaries are made so).
        /// </summary>
        public DrxDictionaryData(string dictionaryName, DrxDictionaryItemData workWithData)
        {
            msDictionaryName = dictionaryName;
            mWorkWithData = workWithData;
            mParameterDefinitionGroupArray = DrxParametersManager.instance().ParameterDefinitionGroupArray;
        }

        /// <summary>
        /// Hides the base toString with the same output; which one runs depends on the static type
        /// of the reference.
        /// </summary>
        public new void toString(ref string str)
        {
            if (str != null)
            {
                int count = this.mDictionaryItems.size();
                for (int num = 0; num < count; num++)
                {
                    if (this.mDictionaryItems.getAt(num) is DrxDictionaryItemData drxDictionaryItemData)
                    {
                        drxDictionaryItemData.toString(ref str);
                        str += Environment.NewLine;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the items stored with the project information (the context's element), in the
        /// dictionary's parameter, as setParameters writes them. Nothing stored leaves the list
        /// empty, and open makes the default item.
        /// </summary>
        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            if (context == null || context.Element == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // With no usable definition or no template there is nothing to read, and that counts
            // as success with the item list left as it is.
            if (checkParameterDefinition(false) != ResultStatus.kOk || mWorkWithData == null)
            {
                return ResultStatus.kOk;
            }
            using (DrxParameterBufferData buffer = new DrxParameterBufferData())
            {
                int version = 0;
                // No stored buffer, or an empty one, is also success with nothing loaded.
                if (buffer.beginGetParameters(context.Element, mParameterDefinition, ref version) != ResultStatus.kOk || buffer.Length == 0)
                {
                    return ResultStatus.kOk;
                }
                // Each item is made from the work-with data and reads itself.
                mDictionaryItems.DefaultData = mWorkWithData;
                ResultStatus resultStatus = buffer.getParameter(mDictionaryItems, context);
                // Loading rebuilds the items, so each is pointed back to this dictionary. The size
                // is read once, after loading.
                for (int i = 0, size = mDictionaryItems.size(); i < size; i++)
                {
                    if (mDictionaryItems.getAt(i) is DrxDictionaryItemData item)
                    {
                        item.OwnerDictionary = this;
                    }
                }
                // endGetParameters runs only after a successful read; a failed read returns its
                // own status and keeps whatever items were loaded.
                return resultStatus == ResultStatus.kOk ? buffer.endGetParameters() : resultStatus;
            }
        }

        /// <summary>
        /// Stores the items with the project information (the context's element), in the
        /// dictionary's parameter: their number, then each item as it writes itself.
        /// </summary>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            if (context == null || context.Element == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // On the first save this can add the missing parameter definition before anything is
            // written.
            ResultStatus resultStatus = checkParameterDefinition(true);
            if (resultStatus != ResultStatus.kOk)
            {
                return resultStatus;
            }
            using (DrxParameterBufferData buffer = new DrxParameterBufferData())
            {
                buffer.beginSetParameters(1);
                resultStatus = buffer.addParameter(mDictionaryItems, context);
                // The buffer is written to the element only if adding the items succeeded.
                return resultStatus == ResultStatus.kOk ? buffer.endSetParameters(context.Element, mParameterDefinition) : resultStatus;
            }
        }

        /// <summary>
        /// Same sequence as the base open; getParameters dispatches to this class's reader.
        /// </summary>
        public override ResultStatus open()
        {
            using (DrxPersistencyContext drxPersistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                drxPersistencyContext.Element = DrxUtils.DrxContext.currentContext().document().ProjectInformation;
                ResultStatus status = getParameters(drxPersistencyContext);
                if (status != ResultStatus.kOk)
                {
                    return status;
                }

                if (this.mbHasDefaultDictionaryItem && this.mDictionaryItems.size() == 0)
                {
                    status = this.createDefaultItem();
                }

                this.mbOpened = true;
                return status;
            }
        }

        public override ResultStatus save()
        {
            // The base save calls setParameters virtually, so this class's writer runs.
            return base.save();
        }

        /// <summary>
        /// Same checks and order as the base: null names, missing source and taken new name each
        /// return before an item is created.
        /// </summary>
        public override ResultStatus duplicateItem(string dictionaryItemName, string dictionaryItemNewName)
        {
            if (dictionaryItemName == null ||
                dictionaryItemNewName == null)
            {
                return ResultStatus.kFail;
            }

            DrxDictionaryItemData drxDictionaryItemData = this.mDictionaryItems.get(dictionaryItemName, -2) as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            if (this.mDictionaryItems.get(dictionaryItemNewName, -2) is DrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }
            DrxDictionaryItemData newItem = this.createNewItem();
            if (newItem == null)
            {
                return ResultStatus.kFail;
            }

            newItem.copyFrom(drxDictionaryItemData, -1);
            newItem.Name = dictionaryItemNewName;
            return this.mDictionaryItems.add(newItem);
        }

        public override ResultStatus deleteItem(string dictionaryItemName)
        {
            if (dictionaryItemName == null)
            {
                return ResultStatus.kFail;
            }

            // Same rule as the base: with a default item, the last item cannot be deleted.
            if (this.mbHasDefaultDictionaryItem && this.mDictionaryItems.size() < 2)
            {
                return ResultStatus.kNotExecutable;
            }

            DrxDictionaryItemData drxDictionaryItemData = this.mDictionaryItems.get(dictionaryItemName, -2) as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            return this.mDictionaryItems.remove(drxDictionaryItemData);
        }

        public override ResultStatus renameItem(string dictionaryItemName, string dictionaryItemNewName)
        {
            if (dictionaryItemName == null ||
                dictionaryItemNewName == null)
            {
                return ResultStatus.kFail;
            }

            DrxDictionaryItemData drxDictionaryItemData = this.mDictionaryItems.get(dictionaryItemName, -2) as DrxDictionaryItemData;
            if (drxDictionaryItemData == null)
            {
                return ResultStatus.kFail;
            }

            if (this.mDictionaryItems.get(dictionaryItemNewName, -2) is DrxDictionaryItemData)
            {
                return ResultStatus.kAlreadyInList;
            }

            // The object keeps its handle across the rename, so LastItemEdited and
            // LastItemCalculated still find it.
            this.mDictionaryItems.remove(drxDictionaryItemData);
            drxDictionaryItemData.Name = dictionaryItemNewName;
            this.mDictionaryItems.add(drxDictionaryItemData);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reports whether the project information already carries a parameter whose name matches
        /// the definition. The lookup uses the definition's name, not the parameter id. Resolving
        /// the definition first may add it to the group array, but that alone does not make this
        /// true.
        /// </summary>
        public override bool isCreated()
        {
            checkParameterDefinition(false);
            if (mParameterDefinition == null)
            {
                return false;
            }

            foreach (Autodesk.Revit.DB.Parameter parameter in DrxUtils.DrxContext.currentContext().document().ProjectInformation.Parameters)
            {
                if (parameter == null)
                {
                    continue;
                }

                if (parameter.Definition == null)
                {
                    continue;
                }

                if (parameter.Definition.Name == this.mParameterDefinition.Name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The base clears the items and the opened flag; dropping the cached definition makes the
        /// next open or save resolve it again.
        /// </summary>
        public override void reset()
        {
            base.reset();
            this.mParameterDefinition = null;
        }

        /// <summary>
        /// Every item is visited, even after one fails, and any status other than kFail counts as
        /// success. Example: items returning kOk, kFail, kOk give kFail. A null array fails at
        /// once.
        /// </summary>
        public virtual ResultStatus updateElementReferences(DrxElementIdClonedArray elementIdClonedArray)
        {
            if (elementIdClonedArray == null)
            {
                return ResultStatus.kFail;
            }

            ResultStatus result = ResultStatus.kOk;
            int itemCount = this.mDictionaryItems.size();
            int itemIndex = 0;
            // The guard keeps an empty dictionary from entering the do loop, so it returns kOk.
            if (0 < itemCount)
            {
                do
                {
                    if (this.mDictionaryItems.getAt(itemIndex) is DrxDictionaryItemData drxDictionaryItemData)
                    {
                        ResultStatus resultStatus;
                        if (drxDictionaryItemData.updateElementReferences(elementIdClonedArray) != ResultStatus.kFail)
                        {
                            resultStatus = result;
                        }
                        else
                        {
                            resultStatus = ResultStatus.kFail;
                        }
                        result = resultStatus;
                    }

                    itemIndex++;
                } while (itemIndex < itemCount);
            }

            return result;
        }

        public DrxParameterDefinitionExtended ParameterDefinition => mParameterDefinition;

        public DrxDictionaryItemData LastItemEdited
        {
            get
            {
                // A null handle gives null without a lookup. Otherwise the entry is fetched by
                // handle and cast, so an entry that is not an item also gives null.
                return !this.mLastItemEditedHandle.isNull() ? this.mDictionaryItems.get(this.mLastItemEditedHandle) as DrxDictionaryItemData : null;
            }
        }

        public DrxHandle LastItemEditedHandle => mLastItemEditedHandle;

        public DrxDictionaryItemData LastItemCalculated
        {
            get
            {
                return !this.mLastItemCalculatedHandle.isNull() ? this.mDictionaryItems.get(this.mLastItemCalculatedHandle) as DrxDictionaryItemData : null;
            }
        }

        public DrxHandle LastItemCalculatedHandle => mLastItemCalculatedHandle;

        /// <summary>
        /// Resolves mParameterDefinition once and caches it. A null name or group array gives
        /// kEmptyString, and a missing group gives kFail. An existing definition of the same name
        /// is reused; otherwise one is added for the project information category with
        /// mParameterId, written straight into the field through ref.
        /// </summary>
        protected ResultStatus checkParameterDefinition(bool bCreateIfNotExist)
        {
            ResultStatus result = ResultStatus.kOk;
            if (this.mParameterDefinition == null)
            {
                if (this.msDictionaryName == null)
                {
                    return ResultStatus.kEmptyString;
                }

                DrxParameterDefinitionGroupArray drxParameterDefinitionGroupArray = this.mParameterDefinitionGroupArray;
                if (drxParameterDefinitionGroupArray == null)
                {
                    return ResultStatus.kEmptyString;
                }

                DrxParameterDefinitionGroup groupByName = drxParameterDefinitionGroupArray.getGroupByName(this.msDictionaryName, true);
                if (groupByName == null)
                {
                    return ResultStatus.kFail;
                }

                DrxParameterDefinition parameterDefinitionByName = this.mParameterDefinitionGroupArray.ParameterDefinitionArray.getParameterDefinitionByName(this.msDictionaryName);
                if (parameterDefinitionByName == null)
                {
                    result = this.mParameterDefinitionGroupArray.ParameterDefinitionArray.addParameterDefinitionExtended(this.msDictionaryName, this.mParameterId, groupByName, Autodesk.Revit.DB.BuiltInCategory.OST_ProjectInformation, ref this.mParameterDefinition);
                }
                else
                {
                    // An existing definition that is not the extended type casts to null, and the
                    // check below then reports kEmptyString.
                    this.mParameterDefinition = parameterDefinitionByName as DrxParameterDefinitionExtended;
                }
            }

            ResultStatus resultStatus;
            // Returns the add's status when a definition exists, and kEmptyString when none does.
            if (this.mParameterDefinition != null)
            {
                resultStatus = result;
            }
            else
            {
                resultStatus = ResultStatus.kEmptyString;
            }

            return resultStatus;
        }

        /// <summary>
        /// The nested finally blocks dispose both handles even if disposing the items throws: first
        /// the calculated handle, then the edited one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        this.mLastItemCalculatedHandle.Dispose();
                    }
                    finally
                    {
                        this.mLastItemEditedHandle.Dispose();
                    }
                }
            }
            else
            {
                // On the finalizer path only the base runs, and it releases nothing there.
                base.Dispose(false);
            }
        }
    }
}
