/*
 * Dictionary of building book calculation types that keeps a named default item. The constructor
 * gives the base its dictionary key and the shared default data, and sets the default item name
 * and parameter id. createNewItem builds fresh entries from that default data. createDefaultItem
 * checks that the default entry exists after the base has created it.
 */
using Jalranix;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
	public class BrxDictionaryBuildingBookCalculationType : BrxDictionaryData
	{
		public BrxDictionaryBuildingBookCalculationType() : base("JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE", BrxBuildingBookCalculationTypeData.mDefaultData)
		{
			bool flag = false;
			try
			{
				this.mbHasDefaultDictionaryItem = true;
				this.msDefaultItemName = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_DefaultDictionaryItemName);
				this.mParameterId = Parameters.kBbiDictionaryCalculationType;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.Destructor();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		public override BrxDictionaryItemData createNewItem()
		{
			// The new instance is cast; if createNew yields another type or null, no item is
			// returned.
			BrxBuildingBookCalculationTypeData brxBuildingBookCalculationTypeData = BrxBuildingBookCalculationTypeData.mDefaultData.createNew(NewDataType.kNewInstance) as BrxBuildingBookCalculationTypeData;
			if (brxBuildingBookCalculationTypeData == null)
			{
				return null;
			}
			// A new item gets its own handle id, an initialised selection filter and an empty
			// output template.
			brxBuildingBookCalculationTypeData.getHandle().setNewId();
			brxBuildingBookCalculationTypeData.SelectionFilter.initData();
			brxBuildingBookCalculationTypeData.OutputTemplate = new BrxFileInfo("", "");
			return brxBuildingBookCalculationTypeData;
		}

		public override ResultStatus createDefaultItem()
		{
			// The base result is ignored: kOk only when the item stored under the default name is
			// a calculation type, otherwise kInvalidInput.
			base.createDefaultItem();
			ResultStatus result;
			if (this.mDictionaryItems.get(this.msDefaultItemName, -2) as BrxBuildingBookCalculationTypeData != null)
			{
				result = ResultStatus.kOk;
			}
			else
			{
				result = ResultStatus.kInvalidInput;
			}
			return result;
		}

		public override void reset()
		{
			base.reset();
			// The default item name is read again from the string resources after the base reset,
			// as in the constructor.
			this.msDefaultItemName = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookType_DefaultDictionaryItemName);
		}

		private void Destructor()
		{
		}
	}
}
