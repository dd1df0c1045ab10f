/*
 * Rebuilds a level, type and railing output tree from railing data. computeRailingOutputData
 * empties the output array, then, for each railing without the ignore flag, finds or adds the
 * level entry by level text, the item by type name and the railing in that item's quantity array.
 * It then merges the count, IDs, host IDs and name and comment strings into that railing's
 * BrxOutputExtraData. getDetailsListedAtString formats a resource text with the first element's
 * category name, and ExcelTemplates loads its templates on first read while it is empty.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using System;
namespace Jalranix.BrxDataManagers
{
	public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
	{
		private static BrxOutputManager mInstance = null;

		#region BrxIBuildingBookOutputManager implementation
		/// <summary>
		/// Returns kInvalidInput when the railings list, elemDataArr or the resource manager is
		/// missing; otherwise elemDataArr is cleared, so the result reflects only this call.
		/// </summary>
		public ResultStatus computeRailingOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
		{
			if (typeData.BuildingData.Railings == null)
				return ResultStatus.kInvalidInput;

			if (elemDataArr == null)
				return ResultStatus.kInvalidInput;

			ResultStatus status = ResultStatus.kOk;
			BrxOutputExtraData extraData;
			int arrIndex = 0;
			string dataQuantityName = null;
			string quantityText = null;
			string calcTypeName = null;
			Autodesk.Revit.DB.Element level = null;
			Autodesk.Revit.DB.Element revitTypeElement = null;
			BrxOutputLevelData outputLevelData;
			BrxOutputItemData outputItemData;
			bool isNewItem = false;
			BrxRailingData newRailingData = null;
			bool isValueNull = false;
			BrxIntArray hostIds = null;
			BrxIntArray ids = null;
			BrxBbiQuantityIdData quantityIdData = null;
			BrxResourceManager resMng;

			resMng = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (resMng == null)
				return ResultStatus.kInvalidInput;

			// Reset the outputData before each compute
			elemDataArr.removeAll();
			for (int i = 0; i < typeData.BuildingData.Railings.size(); ++i)
			{
				BrxRailingData baseData = typeData.BuildingData.Railings.getAt(i) as BrxRailingData;
				if (baseData == null)
					continue;

				// Skip deleted elements
				status = baseData.getFieldValue((int)BrxRailingData.EFields.kIgnore, ref isValueNull);
				// Only the flag decides the skip; the status returned by this getFieldValue call
				// is not checked.
				if (isValueNull == true)
					continue;

				// Get the level name and the type name of the element
				level = baseData.ElementId.getElement();
				// When the element is not found, both the level text and the type name become the
				// FieldValue_DeletedElement resource text, so all such railings fall under one
				// level and one item.
				if (level != null)
				{
					calcTypeName = BrxUtil.getLevelAsString(level);
					revitTypeElement = BrxElementId.getElement(level.GetTypeId());
					if (revitTypeElement != null)
					{
						dataQuantityName = revitTypeElement.Name;
					}
				}
				else
				{
					calcTypeName = resMng.getString("FieldValue_DeletedElement");
					dataQuantityName = resMng.getString("FieldValue_DeletedElement");
				}

				// Find/add the level output data
				if (elemDataArr.find(calcTypeName, ref arrIndex))
				{
					// find fills arrIndex with the position of the matching level name, which is
					// then read back.
					outputLevelData = elemDataArr.getAt(arrIndex) as BrxOutputLevelData;
				}
				else
				{
					outputLevelData = new BrxOutputLevelData(calcTypeName);
					elemDataArr.add(outputLevelData);
				}
				// Skips the railing when the stored entry is not a BrxOutputLevelData or has no
				// item array.
				if (outputLevelData == null || outputLevelData.Items == null) continue;

				// Find/add the dataQuantity output data
				if (outputLevelData.Items.find(dataQuantityName, ref arrIndex))
				{
					outputItemData = outputLevelData.Items.getAt(arrIndex) as BrxOutputItemData;
				}
				else
				{
					string unitType;
					// New items take their unit text from the type-comments parameter, or "---"
					// when there is no type element or no such parameter.
					if (revitTypeElement != null)
					{
						Autodesk.Revit.DB.Parameter up1Param = revitTypeElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
						if (up1Param != null)
						{
							unitType = up1Param.AsString();
						}
						else
						{
							unitType = "---";
						}
					}
					else
					{
						unitType = "---";
					}
					outputItemData = new BrxOutputItemData(dataQuantityName, unitType, "");
					outputLevelData.Items.add(outputItemData);
				}

				// Find/add the railing data
				status = outputItemData.QuantityDataArray.add(baseData, ref arrIndex);
				// A non-kOk result is treated as an equal railing already stored at arrIndex, and
				// that railing's extra data is merged into. kOk means baseData itself was stored
				// and is a new item.
				if (status != ResultStatus.kOk)
				{
					newRailingData = outputItemData.QuantityDataArray.getAt(arrIndex) as BrxRailingData;
					isNewItem = false;
					extraData = newRailingData.ExtraData as BrxOutputExtraData;
				}
				else
				{
					newRailingData = null;
					isNewItem = true;
					extraData = baseData.ExtraData as BrxOutputExtraData;
				}

				// Missing extra data is created and attached to whichever railing object is stored
				// in the array.
				if (extraData == null)
				{
					extraData = new BrxOutputExtraData();
					if (isNewItem)
						baseData.ExtraData = extraData;
					else
						newRailingData.ExtraData = extraData;

					if (extraData == null) continue;
				}

				// For new items this clears extra data that baseData may still carry from an
				// earlier compute, so counts and IDs do not pile up across calls.
				if (isNewItem)
					extraData.reset();

				// Update all relevant info: the count, hostIds, ids, strings, extrastrings.
				int count = 0;
				// Adds the element-count field when it can be read, and otherwise 1. For example,
				// merged railings with counts 3 and 2 give 5; without the field, two railings give
				// 2.
				if (baseData.getFieldValue((int)BrxRailingData.EFields.kElementCount, ref count) == ResultStatus.kOk)
				{
					extraData.Count += count;
				}
				else
				{
					int valInt = extraData.Count + 1;
					extraData.Count = valInt;
				}

				baseData.getFieldValue((int)BrxRailingData.EFields.kHostQuantityId, ref hostIds);
				baseData.getFieldValue((int)BrxRailingData.EFields.kQuantityId, ref ids);
				// A new item replaces its IDs and host IDs with this railing's; a merged railing
				// appends to the existing ones.
				if (isNewItem)
				{
					if (hostIds != null)
					{
						extraData.HostIDs.Clear();
						extraData.HostIDs.addRange(hostIds, true);
					}
					else
					{
						extraData.HostIDs.Clear();
					}
					if (ids != null)
					{
						extraData.IDs.Clear();
						extraData.IDs.addRange(ids, true);
					}
					else
					{
						extraData.IDs.Clear();
					}

					extraData.Strings.clear();
				}
				else
				{
					if (hostIds != null)
					{
						extraData.HostIDs.addRange(hostIds, true);
					}

					if (ids != null)
					{
						extraData.IDs.addRange(ids, true);
					}
				}

				baseData.getFieldValue((int)BrxRailingData.EFields.kName, ref quantityText);
				// The name goes into Strings with the railing's quantity ID, or with null when the
				// lookup fails, in the order given by the shared string comparer.
				status = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(baseData.ElementId.ElementId, ref quantityIdData);
				if (status == ResultStatus.kOk && quantityIdData != null)
					extraData.Strings.insertSorted(quantityText, quantityIdData.Id, BrxStringArray.getStringComparer());
				else
					extraData.Strings.insertSorted(quantityText, null, BrxStringArray.getStringComparer());

				// Defaults to a single space, which getStringsAsString skips, and is replaced by
				// the instance comment when one is set. ExtraStrings only gets an entry when a
				// quantity ID was found.
				quantityText = " ";
				if (level != null)
				{
					Autodesk.Revit.DB.Parameter up2Param = level.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
					if (up2Param != null && up2Param.HasValue) quantityText = up2Param.AsString();
				}
				if (status == ResultStatus.kOk && quantityIdData != null)
					extraData.ExtraStrings.insertSorted(quantityText, quantityIdData.Id, BrxStringArray.getStringComparer());
			}

			// Returns the last status assigned in the loop, or kOk when there are no railings.
			return status;
		}

		/// <summary>
		/// Only the first element is used. An empty array gives kNotFound, while a null array, a
		/// missing resource manager or a missing first element give kInvalidInput.
		/// </summary>
		public ResultStatus getDetailsListedAtString(BrxElementIdArray elementIds, ref string strFormated)
		{
			if (elementIds == null)
				return ResultStatus.kInvalidInput;

			if (elementIds.Size <= 0)
				return ResultStatus.kNotFound;

			BrxResourceManager resMng = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (resMng == null)
				return ResultStatus.kInvalidInput;

			Autodesk.Revit.DB.Element oneBbiElement = elementIds.getElementAt(0);
			if (oneBbiElement == null)
				return ResultStatus.kInvalidInput;

			string format = resMng.getString("Excel_Details_Listed_At");
			strFormated = string.Format(format, BrxUiCmnStringResources.instance().getElementNameByCategory(oneBbiElement));

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Calls getExcelTemplates on every read while the array is empty.
		/// </summary>
		public BrxArray ExcelTemplates
		{
			get
			{
				if (mExcelTemplates.size() == 0)
				{
					getExcelTemplates();
				}

				return mExcelTemplates;
			}
		}
		#endregion

		/// <summary>
		/// Picks the International or Deu manager singleton from the current standard; any other
		/// standard, or missing options, gives null.
		/// </summary>
		private BrxIBuildingBookOutputManager getOutputManagerForStandard()
		{
			BrxIBuildingBookOutputManager instance = null;

			if (BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData == null)
				return null;

			if ((int)BuildingBookStandard.kInternational == BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard)
			{
				instance = BrxOutputManagerInt.instance();
			}
			else if ((int)BuildingBookStandard.kDeu == BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard)
			{
				instance = BrxOutputManagerDeu.instance();
			}

			return instance;
		}

		public void onDispose0()
		{
		}

		#region IDisposable implementation
		/// <summary>
		/// Disposes mExcelTemplates only on the disposing path.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					mExcelTemplates.Dispose();
				}
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
