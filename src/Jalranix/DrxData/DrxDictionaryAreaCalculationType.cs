using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxUi;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Dictionary of area calculation types, stored under its own key and tied to the area
    /// calculation type parameter, with a default item whose name comes from the localized
    /// resources.
    /// </summary>
    public class DrxDictionaryAreaCalculationType : DrxDictionaryData
    {
        #region Construction Destruction

        public DrxDictionaryAreaCalculationType()
            : base("JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE", DrxAreaCalculationType.mDefaultData)
        {
            mbHasDefaultDictionaryItem = true;
            msDefaultItemName = DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_DefaultDictionaryItemName);
            mParameterId = Parameters.kParACIDictionaryAreaCalculationType;
        }

        private void Dispose()
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                Dispose();
            }
            finally
            {
                base.Dispose(true);
            }
        }

        /// <summary>
        /// New items are copies of the shared default data with their own id. Returns null if the
        /// copy is not an area calculation type.
        /// </summary>
        public override DrxDictionaryItemData createNewItem()
        {
            //duplicate the default item
            DrxAreaCalculationType loItemData = (DrxAreaCalculationType.mDefaultData.createNew()) as DrxAreaCalculationType;
            if (loItemData == null)		//if bad item creation --> error
                return null;
            //set new handle
            loItemData.getHandle().setNewId();
            // A new type puts out on the default item's template (the plain template shipped
            // beside the add-in): no property of the type chooses another, and Output writes no
            // workbook without one.
            loItemData.OutputTemplate = DrxAreaCalculationType.mDefaultData.OutputTemplate;
            return loItemData;            
        }

        /// <summary>
        /// The base result is ignored; success depends only on whether a default item of the right
        /// type now exists.
        /// </summary>
        public override ResultStatus createDefaultItem()
        {
            base.createDefaultItem();
            if (mDictionaryItems.get(msDefaultItemName, -2) as DrxAreaCalculationType != null)
                return ResultStatus.kOk;
            else
                return ResultStatus.kNotSet;
        }
        #endregion
    }
}
