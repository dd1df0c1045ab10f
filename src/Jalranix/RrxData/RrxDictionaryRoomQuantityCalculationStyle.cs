/*
 * Holds the room quantity calculation style dictionary, with
 * RrxRoomQuantityCalculationStyle.mDefaultData as its default data. Both constructors mark the
 * dictionary as having a default item, whose name comes from a localized string, and choose the
 * parameter the dictionary is bound to. createNewItem makes a style with a new id and an empty
 * output template. createDefaultItem lets the base create the default item and then fills that
 * item's room selection with the rooms of the project.
 */
using System;

using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxData
{
    public class RrxDictionaryRoomQuantityCalculationStyle : RrxDictionaryData
    {
        public RrxDictionaryRoomQuantityCalculationStyle(string dictionaryName)
            : base(dictionaryName, RrxRoomQuantityCalculationStyle.mDefaultData)
        {
            // bSuccess stays false only when a line below throws, and the finally then disposes
            // the half-built object while the exception propagates.
            bool bSuccess = false;
            try
            {
                mbHasDefaultDictionaryItem = true;
                msDefaultItemName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_DefaultDictionaryItemName);
                // The comparison is exact and case-sensitive, so any other name, such as
                // "DACH_DICTIONARY_RBI_CALCULATION_STYLE", gets the RBI parameter. A null name
                // throws here, which triggers the disposal in finally.
                if (dictionaryName.Equals("DACH_DICTIONARY_RMQ_CALCULATION_STYLE"))
                {
                    mParameterId = Parameters.kParRmqDictionaryCalculationType;                    
                }
                else
                {
                    mParameterId = Parameters.kParRbiDictionaryCalculationType;
                }
                bSuccess = true;
            }
            finally
            {
                if (!bSuccess)
                {
                    Dispose(true);
                }
            }
        }
        public RrxDictionaryRoomQuantityCalculationStyle()
            : base("DACH_DICTIONARY_RBI_CALCULATION_STYLE", RrxRoomQuantityCalculationStyle.mDefaultData)
        {
            // Same setup as the other constructor, except that the dictionary name is fixed to the
            // RBI one and the RBI parameter is always used.
            bool bSuccess = false;
            try
            {
                mbHasDefaultDictionaryItem = true;
                msDefaultItemName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_DefaultDictionaryItemName);
                mParameterId = Parameters.kParRbiDictionaryCalculationType;
                bSuccess = true;
            }
            finally
            {
                if (!bSuccess)
                {
                    Dispose(true);
                }
            }
        }

        private void releaseResources()
        {
        }

        /*
         * Dispose resources
         */
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    // base.Dispose(true) is in a finally block so the base cleanup runs even if
                    // releaseResources throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /*
         * Create a new dictionary item for this dictionary
         */
        public override RrxDictionaryItemData createNewItem()
        {
            RrxRoomQuantityCalculationStyle dictData = new RrxRoomQuantityCalculationStyle();
            if (null == dictData)
            {
                return null;
            }
            // Each created item gets a fresh id on its handle before it is returned.
            dictData.getHandle().setNewId();

            dictData.OutputTemplate = "";
            return dictData;
        }

        /*
         * Create default item(s)
         */
        public override ResultStatus createDefaultItem()
        {
            // The base call's status is not used; a missing default item is caught by the lookup
            // below instead.
            base.createDefaultItem();

            // The default item is looked up by its localized name. If it is absent or not a
            // calculation style, the method returns kNullReference without filling any rooms.
            RrxRoomQuantityCalculationStyle defaultDictData = mDictionaryItems.get(msDefaultItemName, -2) as RrxRoomQuantityCalculationStyle;
            if (null == defaultDictData)
            {
               return ResultStatus.kNullReference;
            }

            /*
             * Default calc style at loading time has ALL rooms in its selection
             */
            RrxRoomQuantityCalculationManager.instance().getAllRoomsInProject(defaultDictData.Selection.Rooms, false);
            // kOk is returned whatever getAllRoomsInProject did, because its result is not
            // examined.
            return ResultStatus.kOk;
        }
    }
}
